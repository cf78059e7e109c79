namespace Beaker.Injection
{
    /// <summary>
    /// Represents a class that must perform cleaning up its services.
    /// </summary>
    public interface ICleanup
    {
        /// <summary>
        /// Cleanups the instance. This is normally called when a container is disposed.
        /// </summary>
        void Cleanup();
    }
}
