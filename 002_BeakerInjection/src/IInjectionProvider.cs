using CommonServiceLocator;

using System.Diagnostics.Contracts;

namespace Beaker.Injection
{
    /// <summary>
    /// Represents a provider of injectors.
    /// </summary>
    [ContractClass(typeof(InjectionProviderContracts))]
    public interface IInjectionProvider
    {
        /// <summary>
        /// Creates the container builder.
        /// </summary>
        /// <returns>A ready to go <see cref="IContainerBuilder"/> instance.</returns>
        IContainerBuilder CreateContainerBuilder();

        /// <summary>
        /// Registers that allows obtaining registered items through the uses of locators (instead of
        /// regular injection).
        /// </summary>
        /// <param name="builder">The builder that will get new service locator initializations.</param>
        /// <param name="locator">The locator allow to fetch objects.</param>
        void RegisterServiceLocator(IContainerBuilder builder, IServiceLocator locator);

        /// <summary>
        /// Registers the framework for a factory.
        /// </summary>
        /// <param name="builder">The builder that will get new factory initializations.</param>
        void RegisterFactory(IContainerBuilder builder);

        /// <summary>
        /// Builds the specified builder and locks it from further registrations.
        /// </summary>
        /// <param name="builder">The builder containing configuration registrations.</param>
        /// <param name="skipVerify">If set to <c>true</c> then exectuion will skip the verification step. If incorrect registrations
        /// are present (like missing services, or multiple unspecified services) then this exception will throw. If that is the desire
        /// then call with <c>false</c>, but if there will always be unspecified registrations set this value to <c>true</c>.</param>
        /// <returns>An instance to <see cref="IQueryContainer"/> that can resolve all instances.</returns>
        IQueryContainer BuildAndLock(IContainerBuilder builder, bool skipVerify);
    }

    #region Contract Class

    /// <summary>
    /// Preconditions here bind every provider. CreateContainerBuilder has none, so its result is
    /// not guaranteed non-null by contract.
    /// </summary>
    [ContractClassFor(typeof(IInjectionProvider))]
    internal abstract class InjectionProviderContracts : IInjectionProvider
    {
        public IContainerBuilder CreateContainerBuilder()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The builder and the locator are both required. These checks pass no parameter name to
        /// the exception.
        /// </summary>
        public void RegisterServiceLocator(IContainerBuilder builder, IServiceLocator locator)
        {
            Contract.Requires<System.ArgumentNullException>(builder != null);
            Contract.Requires<System.ArgumentNullException>(locator != null);

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Only the builder is checked; what factory registrations get added is left to each
        /// provider.
        /// </summary>
        public void RegisterFactory(IContainerBuilder builder)
        {
            Contract.Requires<System.ArgumentNullException>(builder != null);

            throw new System.NotImplementedException();
        }

        /// <summary>
        /// skipVerify needs no check as a bool. Only the builder must be present before it is built
        /// and locked.
        /// </summary>
        public IQueryContainer BuildAndLock(IContainerBuilder builder, bool skipVerify)
        {
            Contract.Requires<System.ArgumentNullException>(builder != null, "builder");

            throw new System.NotImplementedException();
        }
    }

    #endregion // Contract Class
}
