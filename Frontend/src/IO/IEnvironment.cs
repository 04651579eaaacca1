/*
 * Gives access to the process environment: special folders, the application root, environment
 * variables, the working directory, OS bitness, whether the platform is Unix, and the target
 * framework.
 */
using System.Collections.Generic;
using System.Runtime.Versioning;

namespace Frontend.IO
{
    /// <summary>
    /// Each member is a folder kind that GetSpecialPath resolves to a DirectoryPath.
    /// </summary>
    public enum SpecialPath
    {
        ApplicationData,
        CommonApplicationData,
        LocalApplicationData,
        ProgramFiles,
        ProgramFilesX86,
        Windows,
        LocalTemp
    }

    public interface IEnvironment
    {
        DirectoryPath WorkingDirectory { get; set; }
        bool Is64BitOperativeSystem();
        bool IsUnix();
        DirectoryPath GetSpecialPath(SpecialPath path);
        DirectoryPath GetApplicationRoot();
        string GetEnvironmentVariable(string variable);
        IDictionary<string, string> GetEnvironmentVariables();
        /// <summary>
        /// Returns a FrameworkName, which holds the framework identifier and version.
        /// </summary>
        FrameworkName GetTargetFramework();
    }
}
