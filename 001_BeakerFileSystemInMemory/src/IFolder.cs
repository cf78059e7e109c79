namespace Beaker.FileSystem
{
    /// <summary>
    /// Represents a folder of a file system.
    /// </summary>
    public interface IFolder : IFileSystemEntry
    {
    }
}
