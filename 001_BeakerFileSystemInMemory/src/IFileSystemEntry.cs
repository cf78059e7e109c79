using System.Threading;
using System.Threading.Tasks;

namespace Beaker.FileSystem
{
    /// <summary>
    /// Represents an entry of a file system: a folder or a file.
    /// </summary>
    public interface IFileSystemEntry
    {
        /// <summary>
        /// Gets the name of the entry.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the folder that holds the entry, or <c>null</c> for a root.
        /// </summary>
        IFolder ParentFolder { get; }

        /// <summary>
        /// Gets the metadata of the entry.
        /// </summary>
        IFileSystemEntryMetadata GetMetadata();

        /// <summary>
        /// Gets the metadata of the entry asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The token that cancels the request.</param>
        Task<IFileSystemEntryMetadata> GetMetadataAsync(CancellationToken cancellationToken);
    }
}
