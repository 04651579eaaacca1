/*
 * Gives access to the registry, exposing only the local machine root key.
 */
namespace Frontend.IO {
    public interface IRegistry {
        IRegistryKey LocalMachine { get; }
    }
}
