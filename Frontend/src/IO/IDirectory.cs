/*
 * A directory contract for creating, deleting, and listing subdirectories or files by filter,
 * either at this level or recursively.
 */
using System.Collections.Generic;

namespace Frontend.IO
{
    public interface IDirectory : IFileSystemInfo
    {
        DirectoryPath Path { get; }
        void Create();
        void Delete(bool recursive);
        IEnumerable<IDirectory> GetDirectories(string filter, SearchScope scope);
        IEnumerable<IFile> GetFiles(string filter, SearchScope scope);
    }
}
