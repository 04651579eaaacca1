/*
 * Adapts System.IO.DirectoryInfo to the IDirectory abstraction for one DirectoryPath, fixed at
 * construction from its FullPath. Existence, the hidden flag, creation and deletion go straight to
 * that DirectoryInfo. The two search methods turn SearchScope into a SearchOption and wrap each
 * match as a new Directory or File built from its full name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Frontend.IO
{
    using SysIO = System.IO;

    internal sealed class Directory : IDirectory
    {
        private readonly SysIO.DirectoryInfo _directory;

        public DirectoryPath Path { get; }

        Path IFileSystemInfo.Path => Path;

        public bool Exists => _directory.Exists;

        /// <summary>
        /// True only when the Hidden bit is set; other attribute bits such as ReadOnly or System do
        /// not affect the result.
        /// </summary>
        public bool Hidden => (_directory.Attributes & SysIO.FileAttributes.Hidden) == SysIO.FileAttributes.Hidden;

        public Directory(DirectoryPath path)
        {
            Path = path;

            _directory = new SysIO.DirectoryInfo(Path.FullPath);
        }

        public void Create()
        {
            _directory.Create();
        }

        public void Delete(bool recursive)
        {
            _directory.Delete(recursive);
        }

        public IEnumerable<IDirectory> GetDirectories(string filter, SearchScope scope)
        {
            // Top means this directory only; any other SearchScope value searches every
            // subdirectory.
            var searchOption = (scope == SearchScope.Top) ? SysIO.SearchOption.TopDirectoryOnly : SysIO.SearchOption.AllDirectories;

            return _directory.GetDirectories(filter, searchOption).Select(directory => new Directory(directory.FullName));
        }

        public IEnumerable<IFile> GetFiles(string filter, SearchScope scope)
        {
            var searchOption = (scope == SearchScope.Top) ? SysIO.SearchOption.TopDirectoryOnly : SysIO.SearchOption.AllDirectories;

            return _directory.GetFiles(filter, searchOption).Select(file => new File(file.FullName));
        }
    }
}
