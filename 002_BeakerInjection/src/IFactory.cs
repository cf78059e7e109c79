using System.Diagnostics.Contracts;

namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that can be used to create some type of service.
    /// </summary>
    /// <typeparam name="TService">The type of service that this factory class will create.</typeparam>
    [ContractClass(typeof(FactoryContracts<>))]
    public interface IFactory<out TService> where TService : class
    {
        /// <summary>
        /// Creates an instance of TService.
        /// </summary>
        /// <returns>An instance of the service of type <typeparamref name="TService"/>.</returns>
        TService Create();
    }

    #region Contract Class

    /// <summary>
    /// The open generic form ties this contract class to every closed IFactory type.
    /// </summary>
    [ContractClassFor(typeof(IFactory<>))]
    internal abstract class FactoryContracts<TService> : IFactory<TService> where TService : class
    {
        /// <summary>
        /// Create carries no stated pre- or postcondition, so a null result is not ruled out by the
        /// contract.
        /// </summary>
        public TService Create()
        {
            throw new System.NotImplementedException();
        }
    }

    #endregion // Contract Class
}
