namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that must perform initialization on its services.
    /// </summary>
    public interface IInitialization
    {
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <remarks>
        /// Consider as the post-construction step in an object's life cycle. This is different from
        /// injecting when a class wants to initialize after objects are constructed.
        /// </remarks>
        void Initialize();
    }
}
