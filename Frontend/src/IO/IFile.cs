/*
 * A file contract for size, copy, move, delete and opening a stream with explicit System.IO mode,
 * access and share flags.
 */
using System.IO;

namespace Frontend.IO
{
    public interface IFile : IFileSystemInfo
    {
        FilePath Path { get; }
        long Length { get; }
        void Copy(FilePath destination, bool overwrite);
        void Move(FilePath destination);
        void Delete();
        Stream Open(FileMode fileMode, FileAccess fileAccess, FileShare fileShare);
    }
}
