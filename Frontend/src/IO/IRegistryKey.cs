/*
 * A registry key wrapper; it is disposable, so every key that is opened must be disposed.
 */
using System;

namespace Frontend.IO {
    public interface IRegistryKey : IDisposable {
        string[] GetSubKeyNames();
        IRegistryKey OpenKey( string name );
        object GetValue( string name );
    }
}
