using System.Diagnostics.Contracts;

namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that can register services with the injection container.
    /// </summary>
    [ContractClass(typeof(InjectionModuleContracts))]
    public interface IInjectionModule
    {
        /// <summary>
        /// Registers the specified container.
        /// </summary>
        /// <param name="builder">The injection builder that will be used to register objects.</param>
        void Register(IContainerBuilder builder);
    }

    #region Contracts Class

    /// <summary>
    /// Rewritten Code Contracts checks from this class run at entry to every module's Register,
    /// ahead of the module's own code.
    /// </summary>
    [ContractClassFor(typeof(IInjectionModule))]
    internal abstract class InjectionModuleContracts : IInjectionModule
    {
        public void Register(IContainerBuilder builder)
        {
            // Modules may rely on builder being non-null once this precondition is in force.
            Contract.Requires<System.ArgumentNullException>(builder != null, "container");

            throw new System.NotImplementedException();
        }
    }

    #endregion // Contracts Class
}
