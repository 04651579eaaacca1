/*
 * Exposes the machine-wide registry hive through the IRegistry abstraction by wrapping
 * Microsoft.Win32.Registry.LocalMachine.
 */
using Microsoft.Win32;

namespace Frontend.IO
{
    /// <summary>
    /// Represents the Windows registry.
    /// </summary>
    public sealed class WindowsRegistry : IRegistry
    {
        /// <summary>
        /// Gets the local machine registry root key.
        /// </summary>
        /// <value>The local machine registry root key.</value>
        public IRegistryKey LocalMachine
        {
            get
            {
                // Each read creates a new wrapper around the same root key.
                return new WindowsRegistryKey(Microsoft.Win32.Registry.LocalMachine);
            }
        }
    }
}
