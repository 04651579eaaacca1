/*
 * The machine's file system, handing out the File and Directory wrappers.
 */
namespace Frontend.IO
{
    public sealed class FileSystem : IFileSystem
    {
        public IFile GetFile(FilePath path)
        {
            return new File(path);
        }

        public IDirectory GetDirectory(DirectoryPath path)
        {
            return new Directory(path);
        }
    }
}
