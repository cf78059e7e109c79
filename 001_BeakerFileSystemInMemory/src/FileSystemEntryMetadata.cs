/*
 * Holds an entry's creation and last-write times and its read-only and hidden flags, set once by
 * the constructor and only read afterwards through the interface properties.
 */
using System;

namespace Beaker.FileSystem
{
    /// <summary>
    /// Fixed metadata of a file system entry.
    /// </summary>
    public sealed class FileSystemEntryMetadata : IFileSystemEntryMetadata
    {
        private readonly DateTime _creationTime;
        private readonly DateTime _lastWriteTime;
        private readonly bool _isReadOnly;
        private readonly bool _isHidden;

        /// <summary>
        /// Stores the values as given; no time is checked against the other, and each DateTime
        /// keeps whatever Kind the caller gave it.
        /// </summary>
        public FileSystemEntryMetadata(DateTime creationTime, DateTime lastWriteTime, bool isReadOnly, bool isHidden)
        {
            _creationTime = creationTime;
            _lastWriteTime = lastWriteTime;
            _isReadOnly = isReadOnly;
            _isHidden = isHidden;
        }

        #region IFileSystemEntryMetadata Members

        public DateTime CreationTime
        {
            get { return _creationTime; }
        }

        public DateTime LastWriteTime
        {
            get { return _lastWriteTime; }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
        }
        #endregion
    }
}
