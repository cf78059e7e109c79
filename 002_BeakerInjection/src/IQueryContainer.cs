using System;
using System.Collections.Generic;

using System.Diagnostics.Contracts;

namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that allows querying the backend DI container.
    /// </summary>
    [ContractClass(typeof(QueryContainerContracts))]
    public interface IQueryContainer
    {
        /// <summary>
        /// Gets the instance of the specified type requested.
        /// </summary>
        /// <typeparam name="TService">The requested service.</typeparam>
        /// <returns>
        /// An implementation of <typeparamref name="TService" /> that was registered, otherwise
        /// an exception will be thrown if no implementations are found.
        /// </returns>
        TService GetInstance<TService>()
            where TService : class;

        /// <summary>
        /// Gets the instance of the specified type requested.
        /// </summary>
        /// <param name="serviceType">The requested service.</param>
        /// <returns>
        /// An implementation of <paramref name="serviceType" /> that was registered, otherwise
        /// an exception will be thrown if no implementations are found.
        /// </returns>
        object GetInstance(Type serviceType);

        /// <summary>
        /// Gets all the instances of the specified type requested.
        /// </summary>
        /// <typeparam name="TService">The requested service.</typeparam>
        /// <returns>
        /// All instances of <typeparamref name="TService" /> that was registered, otherwise
        /// empty if no implementations are found.
        /// </returns>
        IEnumerable<TService> GetAllInstances<TService>();

        /// <summary>
        /// Gets all the instances of the specified type requested.
        /// </summary>
        /// <param name="serviceType">The requested service.</param>
        /// <returns>
        /// All instances of <paramref name="serviceType" /> that was registered, otherwise
        /// empty if no implementations are found.
        /// </returns>
        IEnumerable<object> GetAllInstances(Type serviceType);
    }

    #region Contract Class

    /// <summary>
    /// These preconditions apply to every query container, whatever DI backend sits behind it.
    /// </summary>
    [ContractClassFor(typeof(IQueryContainer))]
    internal abstract class QueryContainerContracts : IQueryContainer
    {
        /// <summary>
        /// The generic form has no argument to validate; the class constraint already excludes
        /// value types.
        /// </summary>
        public TService GetInstance<TService>() where TService : class
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null type is rejected before any lookup. What happens when nothing is registered is up
        /// to the implementation; the interface documents an exception for that case.
        /// </summary>
        public object GetInstance(Type serviceType)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");

            throw new NotImplementedException();
        }

        /// <summary>
        /// No class constraint here, unlike GetInstance&lt;TService&gt;, so value types are
        /// accepted by the signature.
        /// </summary>
        public IEnumerable<TService> GetAllInstances<TService>()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The interface documents an empty sequence, not an exception, when no implementations are
        /// registered.
        /// </summary>
        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");

            throw new NotImplementedException();
        }
    }

    #endregion // Contract Class
}
