/*
 * Members shared by files and directories: path, existence and hidden flag; SearchScope sets how
 * deep a listing goes.
 */
namespace Frontend.IO
{
    public enum SearchScope
    {
        Top,
        Recursive
    }

    public interface IFileSystemInfo
    {
        Path Path { get; }
        bool Exists { get; }
        bool Hidden { get; }
    }
}
