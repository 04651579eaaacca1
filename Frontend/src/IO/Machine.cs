/*
 * Reports facts about the host platform: whether the operating system is 64-bit, and whether the
 * runtime reports a Unix-like platform through its numeric platform identifier.
 */
using System;
using System.Security.Principal;

namespace Frontend.IO
{
    public static class Machine
    {
        public static bool Is64BitOperativeSystem()
        {
            return System.Environment.Is64BitOperatingSystem;
        }

        public static bool IsUnix()
        {
            // https://msdn.microsoft.com/en-us/library/system.environment.osversion(v=vs.110).aspx
            var platform = (int)System.Environment.OSVersion.Platform;
            switch (platform)
            {
                case 4: // Unix
                case 6: // MacOSX
                case 128: // Unix (older Mono)
                    return true;
                // Any other value, including the Windows identifiers, yields false.
                default:
                    return false;
            }
        }
    }
}
