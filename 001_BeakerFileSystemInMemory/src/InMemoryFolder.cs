namespace Beaker.FileSystem.InMemory
{
    internal sealed class InMemoryFolder :
        InMemoryFileSystemEntry, IFolder
    {
        /// <summary>
        /// A null parent folder makes a root folder.
        /// </summary>
        public InMemoryFolder(InMemoryFolder parentFolder, string name)
            : base(parentFolder, name)
        {
        }
    }
}
