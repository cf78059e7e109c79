using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Beaker.Injection
{
    /// <summary>
    /// Represents a container that builds managed service implementations.
    /// </summary>
    [ContractClass(typeof(ContainerBuilderContracts))]
    public interface IContainerBuilder
    {
        #region Registration

        /// <summary>
        /// Registers TConcrete instance creation when TConcrete is requested.
        /// </summary>
        /// <typeparam name="TConcrete">The service type and its implementation.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void Register<TConcrete>() where TConcrete : class;

        /// <summary>
        /// Registers TService -> TImplementation instance creation when TService is requested.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <typeparam name="TImplementation">The implementation of the service.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void Register<TService, TImplementation>() where TService : class where TImplementation : class, TService;

        /// <summary>
        /// Registers a callback that is used when the TService is requested.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <param name="instanceCreator">An instance of that service.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void Register<TService>(Func<TService> instanceCreator) where TService : class;


        /// <summary>
        /// Registers type TConcrete instance creation when concreteType is requested.
        /// </summary>
        /// <param name="concreteType">The concrete type being requested.</param>
        void Register(Type concreteType);

        /// <summary>
        /// Registers type instance creation when serviceType is requested.
        /// </summary>
        /// <param name="serviceType">The service type the container requests.</param>
        /// <param name="implementation">The implementation type the container should initialize.</param>
        void Register(Type serviceType, Type implementation);

        /// <summary>
        /// Registers a callback that is used when the serviceType is requested.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <param name="instanceCreator">An instance of that service.</param>
        void Register(Type serviceType, Func<object> instanceCreator);

        /// <summary>
        /// Registers a singleton instance of TConcrete when TConcrete is requested.
        /// </summary>
        /// <typeparam name="TConcrete">The service type and its implementation.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterSingleton<TConcrete>() where TConcrete : class;

        /// <summary>
        /// Registers a singleton instance of TImplementation when TService is requested.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <typeparam name="TImplementation">The implementation of the service.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterSingleton<TService, TImplementation>() where TService : class where TImplementation : class, TService;

        /// <summary>
        /// Registers the specified instance of TService when TService is requesteed.
        /// </summary>
        /// <typeparam name="TService">The service type to register.</typeparam>
        /// <param name="instance">An instance of the service to register.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterSingleton<TService>(TService instance) where TService : class;

        /// <summary>
        /// Registers a callback that is used when the TService is requested.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <param name="instanceCreator">An instance of that service.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterSingleton<TService>(Func<TService> instanceCreator) where TService : class;

        /// <summary>
        /// Registers type singleton instance creation when concreteType is requested.
        /// </summary>
        /// <param name="serviceType">The service type the container request.</param>
        /// <param name="implementation">The singleton implementation to register.</param>
        void RegisterSingleton(Type serviceType, Type implementation);

        /// <summary>
        /// Registers a callback that is used when the serviceType is requested.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <param name="instanceCreator">An instance of that service.</param>
        void RegisterSingleton(Type serviceType, Func<object> instanceCreator);

        /// <summary>
        /// Registers the specified instance when serviceType is requested.
        /// </summary>
        /// <param name="serviceType">The service type to register.</param>
        /// <param name="instance">An instance of the service to register.</param>
        void RegisterSingleton(Type serviceType, object instance);

        /// <summary>
        /// Registers a single item of implementation type TImplementation with the requested interface type TService.
        /// </summary>
        /// <typeparam name="TService">The service type to register.</typeparam>
        /// <typeparam name="TImplementation">The concrete type that implements the service.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterAnother<TService, TImplementation>() where TService : class;

        /// <summary>
        /// Registers a single singleton item of implementation type TImplementation with the 
        /// requested interface type TService.
        /// </summary>
        /// <typeparam name="TService">The service type to register.</typeparam>
        /// <typeparam name="TImplementation">The concrete type that implements the service.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterAnotherSingleton<TService, TImplementation>() where TService : class;

        /// <summary>
        /// Registers a single item of implementation type TImplementation with the requested interface type TService.
        /// </summary>
        /// <typeparam name="TService">The service type to register.</typeparam>
        /// <param name="implementation">The concrete type being registered.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterAnother<TService>(Type implementation) where TService : class;

        /// <summary>
        /// Registers a single singleton item of implementation type TImplementation with the 
        /// requested interface type TService.
        /// </summary>
        /// <typeparam name="TService">The service type to register.</typeparam>
        /// <param name="implementation">The concrete type being registered.</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterAnotherSingleton<TService>(Type implementation) where TService : class;

        #endregion // Registration

        /// <summary>
        /// Gets the physical container that was used to initialize this building class.
        /// </summary>
        /// <value>
        /// The physical container.
        /// </value>
        object PhysicalContainer { get; }

        #region Convenience Methods

        /// <summary>
        /// Registers TSpecific instance creation when TBase is requested.
        /// </summary>
        /// <typeparam name="TBase">The base type (do not use interfaces).</typeparam>
        /// <typeparam name="TSpecific">The derived type.</typeparam>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "This design was explicitly chosen.")]
        void RegisterDefault<TBase, TSpecific>() where TBase : class where TSpecific : class, TBase;

        #endregion // Convenience Methods
    }

    #region Contract Class

    /// <summary>
    /// Code Contracts reads the Requires calls in this class and applies them to every
    /// implementation of IContainerBuilder. The class is never instantiated, so the method bodies
    /// only throw.
    /// </summary>
    [ContractClassFor(typeof(IContainerBuilder))]
    internal abstract class ContainerBuilderContracts : IContainerBuilder
    {
        /// <summary>
        /// No precondition is stated here because the generic constraint already fixes the type.
        /// The same holds for the other overloads that take no arguments.
        /// </summary>
        public void Register<TConcrete>() where TConcrete : class
        {
            throw new NotImplementedException();
        }

        public void Register<TService, TImplementation>() where TService : class where TImplementation : class, TService
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null callback is rejected at registration time, because otherwise the failure would
        /// appear only when the service is first resolved.
        /// </summary>
        public void Register<TService>(Func<TService> instanceCreator) where TService : class
        {
            // The string names the parameter reported in the ArgumentNullException and must match
            // the parameter name.
            Contract.Requires<ArgumentNullException>(instanceCreator != null, "instanceCreator");

            throw new NotImplementedException();
        }

        /// <summary>
        /// Only null is checked; whether the type can actually be constructed is left to the
        /// implementation.
        /// </summary>
        public void Register(Type concreteType)
        {
            Contract.Requires<ArgumentNullException>(concreteType != null, "concreteType");

            throw new NotImplementedException();
        }

        /// <summary>
        /// Both types must be non-null. Nothing here checks that the implementation derives from
        /// the service type, unlike the generic overload, whose constraint enforces it.
        /// </summary>
        public void Register(Type serviceType, Type implementation)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");
            Contract.Requires<ArgumentNullException>(implementation != null, "implementation");

            throw new NotImplementedException();
        }

        /// <summary>
        /// The callback returns object, so the shown contracts place no check on whether its result
        /// is assignable to serviceType.
        /// </summary>
        public void Register(Type serviceType, Func<object> instanceCreator)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");
            Contract.Requires<ArgumentNullException>(instanceCreator != null, "instanceCreator");

            throw new NotImplementedException();
        }

        /// <summary>
        /// Singleton overloads carry the same null rules as their transient counterparts. Only the
        /// lifetime differs.
        /// </summary>
        public void RegisterSingleton<TConcrete>() where TConcrete : class
        {
            throw new NotImplementedException();
        }

        public void RegisterSingleton<TService, TImplementation>() where TService : class where TImplementation : class, TService
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null instance is refused because a registered singleton must be a real object to hand
        /// back on every resolve.
        /// </summary>
        public void RegisterSingleton<TService>(TService instance) where TService : class
        {
            Contract.Requires<ArgumentNullException>(instance != null, "instance");

            throw new NotImplementedException();
        }

        public void RegisterSingleton<TService>(Func<TService> instanceCreator) where TService : class
        {
            Contract.Requires<ArgumentNullException>(instanceCreator != null, "instanceCreator");

            throw new NotImplementedException();
        }

        /// <summary>
        /// As with Register(Type, Type), compatibility between the two types is not part of this
        /// contract.
        /// </summary>
        public void RegisterSingleton(Type serviceType, Type implementation)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");
            Contract.Requires<ArgumentNullException>(implementation != null, "implementation");

            throw new NotImplementedException();
        }

        public void RegisterSingleton(Type serviceType, Func<object> instanceCreator)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");
            Contract.Requires<ArgumentNullException>(instanceCreator != null, "instanceCreator");

            throw new NotImplementedException();
        }

        /// <summary>
        /// Both the key type and the fixed instance must be non-null. The instance's runtime type
        /// is not compared to serviceType here.
        /// </summary>
        public void RegisterSingleton(Type serviceType, object instance)
        {
            Contract.Requires<ArgumentNullException>(serviceType != null, "serviceType");
            Contract.Requires<ArgumentNullException>(instance != null, "instance");

            throw new NotImplementedException();
        }

        /// <summary>
        /// TImplementation has no constraint on this interface, so any relation to TService is not
        /// checked by the compiler for these overloads.
        /// </summary>
        public void RegisterAnother<TService, TImplementation>() where TService : class
        {
            throw new NotImplementedException();
        }

        public void RegisterAnotherSingleton<TService, TImplementation>() where TService : class
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Type-based "another" registrations only require a non-null implementation; TService
        /// is fixed by the type argument.
        /// </summary>
        public void RegisterAnother<TService>(Type implementation) where TService : class
        {
            Contract.Requires<ArgumentNullException>(implementation != null, "implementation");

            throw new NotImplementedException();
        }

        public void RegisterAnotherSingleton<TService>(Type implementation) where TService : class
        {
            Contract.Requires<ArgumentNullException>(implementation != null, "implementation");

            throw new NotImplementedException();
        }

        public void RegisterAnother<TService>(TService instance) where TService : class
        {
            Contract.Requires<ArgumentNullException>(instance != null, "instance");

            throw new NotImplementedException();
        }

        public void RegisterAnotherSingleton<TService>(TService instance) where TService : class
        {
            Contract.Requires<ArgumentNullException>(instance != null, "instance");

            throw new NotImplementedException();
        }

        /// <summary>
        /// The property has no postcondition, so callers cannot rely on a non-null value from the
        /// contract alone.
        /// </summary>
        public object PhysicalContainer
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The constraint only requires TSpecific to derive from TBase; the interface's own remark
        /// says not to pass interfaces as TBase.
        /// </summary>
        public void RegisterDefault<TBase, TSpecific>() where TBase : class where TSpecific : class, TBase
        {
            throw new NotImplementedException();
        }
    }

    #endregion // Contract Class
}
