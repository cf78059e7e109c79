using System.Diagnostics.CodeAnalysis;

namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that will coordinate the use of injection modules.
    /// </summary>
    public interface IInjectionManager
    {
        /// <summary>
        /// Gets the query container. Calling this property will initialize the container if needed.
        /// </summary>
        /// <param name="skipVerify">If set to <c>true</c> then exectuion will skip the verification step. If incorrect registrations
        /// are present (like missing services, or multiple unspecified services) then this exception will throw. If that is the desire
        /// then call with <c>false</c>, but if there will always be unspecified registrations set this value to <c>true</c>.</param>
        /// <returns>An instance to <see cref="IQueryContainer"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        IQueryContainer SearchAndRegisterModules(bool skipVerify = false);

        /// <summary>
        /// Gets the query container. Calling this property will initialize the container if needed.
        /// </summary>
        /// <param name="folderPath">The root folder of the code base. This argument can be empty which causes the entire hierarchy to be iterated.</param>
        /// <param name="skipVerify">If set to <c>true</c> then exectuion will skip the verification step. If incorrect registrations
        /// are present (like missing services, or multiple unspecified services) then this exception will throw. If that is the desire
        /// then call with <c>false</c>, but if there will always be unspecified registrations set this value to <c>true</c>.</param>
        /// <returns>An instance to <see cref="IQueryContainer"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        IQueryContainer SearchAndRegisterModules(string folderPath, bool skipVerify = false);

        /// <summary>
        /// Initializes the modules and call into any that are <see cref="IInitialization"/>.
        /// </summary>
        /// <param name="container">The container to search for all instances of <see cref="IInitialization"/>.</param>
        void InitializeModules(IQueryContainer container);

        /// <summary>
        /// Cleanups the modules and call into any that are <see cref="ICleanup"/>.
        /// </summary>
        /// <param name="container">The container to search for all instances of <see cref="ICleanup"/>.</param>
        void CleanupModules(IQueryContainer container);
    }
}
