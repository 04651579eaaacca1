/*
 * Returns file or directory wrappers for the given paths.
 */
namespace Frontend.IO
{
    public interface IFileSystem
    {
        IFile GetFile(FilePath path);
        IDirectory GetDirectory(DirectoryPath path);
    }
}
