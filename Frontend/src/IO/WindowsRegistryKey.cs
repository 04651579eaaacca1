/*
 * Wraps one Microsoft.Win32 registry key; keys it opens are wrapped the same way.
 */
using Microsoft.Win32;

namespace Frontend.IO
{
    public sealed class WindowsRegistryKey : IRegistryKey
    {
        private readonly RegistryKey _key;

        public WindowsRegistryKey(RegistryKey key)
        {
            _key = key;
        }

        public string[] GetSubKeyNames()
        {
            return _key.GetSubKeyNames();
        }

        /// <summary>
        /// Returns null when the sub key does not exist.
        /// </summary>
        public IRegistryKey OpenKey(string name)
        {
            var key = _key.OpenSubKey(name);
            return key == null ? null : new WindowsRegistryKey(key);
        }

        public object GetValue(string name)
        {
            return _key.GetValue(name);
        }

        public void Dispose()
        {
            _key.Dispose();
        }
    }
}
