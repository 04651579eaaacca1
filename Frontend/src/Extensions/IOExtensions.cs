/*
 * Adds shortcut overloads on the file and file-system abstractions: opening with preset access and
 * sharing, reading every line eagerly, and existence checks where a null lookup counts as absent.
 * Each method first rejects a null receiver.
 */
using Frontend.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Frontend.Extensions
{
    public static class FileExtensions
    {
        public static Stream Open(this IFile file, FileMode mode)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // .NET file streams accept Append only with write-only access, so Append opens
            // write-only and other modes read-write; FileShare.None keeps others out while the
            // stream is open.
            return file.Open(mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite,
                FileShare.None);
        }

        public static Stream Open(this IFile file, FileMode mode, FileAccess access)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            return file.Open(mode, access, FileShare.None);
        }

        public static Stream OpenRead(this IFile file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Read access with read sharing lets several readers hold the file at once.
            return file.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public static Stream OpenWrite(this IFile file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Create truncates an existing file or makes a new one.
            return file.Open(FileMode.Create, FileAccess.Write, FileShare.None);
        }

        public static IEnumerable<string> ReadLines(this IFile file, Encoding encoding)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // All lines are collected before returning, so the file is closed by the time the
            // caller enumerates; an empty file yields an empty list.
            using (var stream = file.OpenRead())
            using (var reader = new StreamReader(stream, encoding))
            {
                var result = new List<string>();
                // ReadLine gives null at end of stream, failing the pattern and ending the loop.
                while (reader.ReadLine() is string line)
                {
                    result.Add(line);
                }
                return result;
            }
        }
    }

    public static class FileSystemExtensions
    {
        public static bool Exist(this IFileSystem fileSystem, FilePath path)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }

            var file = fileSystem.GetFile(path);
            return file != null && file.Exists;
        }

        public static bool Exist(this IFileSystem fileSystem, DirectoryPath path)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }

            var directory = fileSystem.GetDirectory(path);
            return directory != null && directory.Exists;
        }
    }
}
