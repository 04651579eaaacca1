/*
 * Typed paths: a file path or a directory path, each holding the path text as given.
 */
namespace Frontend.IO
{
    using SysIO = System.IO;

    public abstract class Path
    {
        public string FullPath { get; }

        protected Path(string path)
        {
            FullPath = path;
        }

        public override string ToString()
        {
            return FullPath;
        }
    }

    public sealed class FilePath : Path
    {
        public FilePath(string path) : base(path)
        {
        }

        public DirectoryPath GetDirectory()
        {
            // GetDirectoryName gives null for a root such as "C:\", and the implicit conversion
            // then yields a DirectoryPath whose FullPath is null.
            return SysIO.Path.GetDirectoryName(FullPath);
        }

        /// <summary>
        /// Lets plain strings, such as the results of System.IO calls, be returned where a FilePath
        /// is expected.
        /// </summary>
        public static implicit operator FilePath(string path)
        {
            return new FilePath(path);
        }
    }

    public sealed class DirectoryPath : Path
    {
        public DirectoryPath(string path) : base(path)
        {
        }

        public FilePath CombineWithFilePath(FilePath path)
        {
            // Path.Combine keeps only the second part when it is rooted: "C:\a" combined with
            // "D:\b.txt" gives "D:\b.txt".
            return SysIO.Path.Combine(FullPath, path.FullPath);
        }

        public static implicit operator DirectoryPath(string path)
        {
            return new DirectoryPath(path);
        }
    }
}
