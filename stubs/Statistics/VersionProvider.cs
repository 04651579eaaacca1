/*
 * Stand-in for the maker's shared logging library (not available): supplies the version that
 * statistics are recorded under.
 */
using System.Reflection;

namespace Tobii.Tech.NETCommon.Logging
{
    public interface IVersionProvider
    {
        string Version { get; }
    }

    /// <summary>
    /// The version of the program's entry assembly, or of this library when there is none.
    /// </summary>
    public sealed class AssemblyVersionProvider : IVersionProvider
    {
        public string Version => (Assembly.GetEntryAssembly() ?? typeof(AssemblyVersionProvider).Assembly).GetName().Version.ToString();
    }
}
