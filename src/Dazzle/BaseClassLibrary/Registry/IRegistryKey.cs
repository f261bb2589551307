using Microsoft.Win32;

namespace Dazzle.BaseClassLibrary.Registry
{
    /// <summary>
    /// A registry key as the stores see it.
    /// </summary>
    public interface IRegistryKey
    {
        /// <summary>
        /// The full name, e.g. HKEY_CURRENT_USER\Software\Obrotro\Dazzle.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// An IRegistryKey over a key of the machine's registry.
    /// </summary>
    public class LiveRegistryKey : IRegistryKey
    {
        readonly RegistryKey key;

        LiveRegistryKey(RegistryKey key)
        {
            this.key = key;
        }

        /// <summary>
        /// Null for a null key.
        /// </summary>
        public static IRegistryKey Wrap(RegistryKey key)
        {
            return key == null ? null : new LiveRegistryKey(key);
        }

        public string Name => key.Name;
    }
}
