/*
 * The process environment over System.Environment, with platform facts from Machine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;

namespace Frontend.IO
{
    public sealed class Environment : IEnvironment
    {
        /// <summary>
        /// The getter's string converts implicitly to DirectoryPath; the setter changes the current
        /// directory of the whole process, which every relative path resolved afterwards depends
        /// on.
        /// </summary>
        public DirectoryPath WorkingDirectory
        {
            get { return System.Environment.CurrentDirectory; }
            set { System.Environment.CurrentDirectory = value.FullPath; }
        }

        public bool Is64BitOperativeSystem()
        {
            return Machine.Is64BitOperativeSystem();
        }

        public bool IsUnix()
        {
            return Machine.IsUnix();
        }

        /// <summary>
        /// LocalTemp comes from GetTempPath, whose result ends with a separator; any SpecialPath
        /// member without a SpecialFolder of the same name makes Enum.Parse throw
        /// ArgumentException.
        /// </summary>
        public DirectoryPath GetSpecialPath(SpecialPath path)
        {
            // Every name but LocalTemp is also a System.Environment.SpecialFolder name.
            return path == SpecialPath.LocalTemp
                ? System.IO.Path.GetTempPath()
                : System.Environment.GetFolderPath((System.Environment.SpecialFolder)Enum.Parse(typeof(System.Environment.SpecialFolder), path.ToString()));
        }

        /// <summary>
        /// This is the directory of the assembly that holds this class, which need not be the
        /// started executable's directory.
        /// </summary>
        public DirectoryPath GetApplicationRoot()
        {
            return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public string GetEnvironmentVariable(string variable)
        {
            return System.Environment.GetEnvironmentVariable(variable);
        }

        public IDictionary<string, string> GetEnvironmentVariables()
        {
            // Keys are compared ignoring case, as on Windows; two variables whose names differ
            // only in case make ToDictionary throw ArgumentException.
            return System.Environment.GetEnvironmentVariables().Cast<DictionaryEntry>()
                .ToDictionary(entry => (string)entry.Key, entry => (string)entry.Value, StringComparer.OrdinalIgnoreCase);
        }

        public FrameworkName GetTargetFramework()
        {
            // Reads this assembly's TargetFrameworkAttribute; FrameworkName parses its text, such
            // as ".NETFramework,Version=v4.5", into identifier and version.
            var attribute = typeof(Environment).Assembly.GetCustomAttribute<TargetFrameworkAttribute>();
            return new FrameworkName(attribute.FrameworkName);
        }
    }
}
