using System;

namespace Beaker.FileSystem
{
    /// <summary>
    /// Represents the metadata of a file system entry.
    /// </summary>
    public interface IFileSystemEntryMetadata
    {
        /// <summary>
        /// Gets the time the entry was created.
        /// </summary>
        DateTime CreationTime { get; }

        /// <summary>
        /// Gets the time the entry was last written.
        /// </summary>
        DateTime LastWriteTime { get; }

        /// <summary>
        /// Gets a value indicating whether the entry is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets a value indicating whether the entry is hidden.
        /// </summary>
        bool IsHidden { get; }
    }
}
