// Stand-in for the phone maker's registry library: the members that MainPage calls, handing on to
// Microsoft.Win32.Registry, which Mono keeps in files. Each write opens its own key, so Init and
// Deinit have nothing to do.
namespace HTC.Shell.Registry
{
    using Microsoft.Win32;

    public class HTCRegistry
    {
        public enum E_HKEY
        {
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE
        }

        public HTCRegistry(string owner)
        {
        }

        public void Init()
        {
        }

        public void Deinit()
        {
        }

        public void RegistrySetDWORD(E_HKEY hive, string keyPath, string valueName, uint value)
        {
            Set(hive, keyPath, valueName, unchecked((int)value), RegistryValueKind.DWord);
        }

        public void RegistrySetString(E_HKEY hive, string keyPath, string valueName, string value)
        {
            Set(hive, keyPath, valueName, value, RegistryValueKind.String);
        }

        static void Set(E_HKEY hive, string keyPath, string valueName, object value, RegistryValueKind kind)
        {
            RegistryKey root = hive == E_HKEY.HKEY_LOCAL_MACHINE ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;
            using (RegistryKey key = root.CreateSubKey(keyPath))
                key.SetValue(valueName, value, kind);
        }
    }
}
