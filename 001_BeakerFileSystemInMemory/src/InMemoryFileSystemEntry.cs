/*
 * Base for in-memory file system entries: it keeps a name, an optional parent folder and metadata
 * created once in the constructor, and exposes them through IFileSystemEntry, where the async
 * metadata call hands the synchronous GetMetadata to AsyncHelper.
 */
using System;
using System.Diagnostics.Contracts;
using System.Threading;
using System.Threading.Tasks;

namespace Beaker.FileSystem.InMemory
{
    internal abstract class InMemoryFileSystemEntry :
        IFileSystemEntry
    {
        private readonly FileSystemEntryMetadata _metadata;
        private readonly string _name;
        private readonly InMemoryFolder _parentFolder;

        protected InMemoryFileSystemEntry(InMemoryFolder parentFolder, string name)
        {
            // A null or empty name is rejected, but parentFolder may be null, which ToString
            // treats as a root entry.
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(name));

            // Two separate DateTime.Now reads, so the timestamps can differ slightly.
            _metadata = new FileSystemEntryMetadata(DateTime.Now, DateTime.Now, false, false);
            _name = name;
            _parentFolder = parentFolder;
        }

        #region IFileSystemEntry Members

        public string Name
        {
            get { return _name; }
        }

        public IFolder ParentFolder
        {
            get { return _parentFolder; }
        }

        public IFileSystemEntryMetadata GetMetadata()
        {
            return _metadata;
        }

        public Task<IFileSystemEntryMetadata> GetMetadataAsync(CancellationToken cancellationToken)
        {
            return AsyncHelper.ToTask(GetMetadata, cancellationToken);
        }
        #endregion

        public override string ToString()
        {
            // Recurses up the parents: entry "b" under root folder "a" yields "a\b".
            var value = (_parentFolder != null ? _parentFolder.ToString() + "\\" + Name : Name);

            Contract.Ensures(Contract.Result<string>() != null);

            return value;
        }
    }
}
