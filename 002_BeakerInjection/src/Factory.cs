namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that can be used to create some type of service.
    /// </summary>
    /// <typeparam name="T">The type of service that this factory class will create.</typeparam>
    public sealed class Factory<T> : IFactory<T> where T : class
    {
        /// <summary>
        /// Every Create call goes through this container, so the lifetime of each result (new
        /// instance or shared singleton) follows the registration for T, not this factory.
        /// </summary>
        private readonly IQueryContainer _queryContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Factory{T}"/> class.
        /// </summary>
        /// <param name="queryContainer">The query container to use while creating instances.</param>
        public Factory(IQueryContainer queryContainer)
        {
            // The argument is stored as given; a null container surfaces only later, when Create
            // is first called.
            _queryContainer = queryContainer;
        }

        /// <summary>
        /// Creates an instance of the specified service.
        /// </summary>
        /// <returns>An instance of the service of type <typeparamref name="T"/>.</returns>
        public T Create()
        {
            // Resolution happens on each call rather than once here, so a transient registration
            // yields a fresh instance every time.
            return _queryContainer.GetInstance<T>();
        }
    }
}
