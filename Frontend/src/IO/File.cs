/*
 * Passes each file query and operation to one FileInfo, built from the path's full text when the
 * wrapper is created.
 */
namespace Frontend.IO
{
    using SysIO = System.IO;

    /// <summary>
    /// Thin wrapper over FileInfo; like Directory, Exists, Hidden and Length come from state that
    /// FileInfo caches at the first read.
    /// </summary>
    internal sealed class File : IFile
    {
        private readonly SysIO.FileInfo _file;

        public FilePath Path { get; }

        Path IFileSystemInfo.Path => Path;

        public bool Exists => _file.Exists;

        public bool Hidden => (_file.Attributes & SysIO.FileAttributes.Hidden) == SysIO.FileAttributes.Hidden;

        public long Length => _file.Length;

        public File(FilePath path)
        {
            Path = path;

            // FileInfo resolves a relative path against the working directory at this moment, so a
            // later change of WorkingDirectory does not move the wrapper.
            _file = new SysIO.FileInfo(Path.FullPath);
        }

        public void Copy(FilePath destination, bool overwrite)
        {
            _file.CopyTo(destination.FullPath, overwrite);
        }

        public void Move(FilePath destination)
        {
            // FileInfo.MoveTo repoints _file at the destination while Path keeps the old text, so
            // later Exists, Length and Delete act on the moved file.
            _file.MoveTo(destination.FullPath);
        }

        public void Delete()
        {
            _file.Delete();
        }

        public SysIO.Stream Open(SysIO.FileMode fileMode, SysIO.FileAccess fileAccess, SysIO.FileShare fileShare)
        {
            return _file.Open(fileMode, fileAccess, fileShare);
        }
    }
}
