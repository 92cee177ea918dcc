using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Shares its name with Microsoft.Win32.Registry, so the framework class is always fully
    /// qualified here.
    /// </summary>
    public static class Registry
    {
        /// <summary>
        /// Names are matched as case-sensitive prefixes of the path. Because this is CLASSES_ROOT
        /// and not HKEY_CLASSES_ROOT, "HKEY_CLASSES_ROOT\..." paths resolve to UNDEFINED, and
        /// abbreviations such as HKLM are never recognised.
        /// </summary>
        private enum RegistryRoot
        {
            CLASSES_ROOT,
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE,
            HKEY_USERS,
            HKEY_CURRENT_CONFIG,
            UNDEFINED = 9999
        }

        private static RegistryRoot GetRegistryRoot(string path)
        {
            foreach (RegistryRoot root in Enum.GetValues(typeof(RegistryRoot)))
            {
                if (path.StartsWith(root.ToString()))
                {
                    return root;
                }
            }

            return RegistryRoot.UNDEFINED;
        }

        private static string RemoveRegistryRootFromPath(string path)
        {
            RegistryRoot root = GetRegistryRoot(path);
            // Replace removes the root plus separator wherever it appears in the path, not just at
            // the start.
            return path.Replace(root.ToString() + "\\", "");
        }

        public static bool SubKeyExists(string path)
        {
            RegistryRoot root = GetRegistryRoot(path);

            if (root == RegistryRoot.UNDEFINED)
            {
                // Unrecognised roots count as missing rather than throwing.
                return false;
            }

            string subpath = RemoveRegistryRootFromPath(path);

            bool exists = false;

            switch (root)
            {
                case RegistryRoot.CLASSES_ROOT:
                    exists = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(subpath) != null;
                    break;
                case RegistryRoot.HKEY_CURRENT_USER:
                    exists = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subpath) != null;
                    break;
                case RegistryRoot.HKEY_LOCAL_MACHINE:
                    exists = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subpath) != null;
                    break;
                case RegistryRoot.HKEY_USERS:
                    exists = Microsoft.Win32.Registry.Users.OpenSubKey(subpath) != null;
                    break;
                case RegistryRoot.HKEY_CURRENT_CONFIG:
                    exists = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(subpath) != null;
                    break;
            }

            return exists;
        }

        /// <summary>
        /// The last segment is the value name and the rest is the full key. Example:
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\App\Dir" reads value "Dir" of key
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\App". A missing key gives null and a missing value gives
        /// defaultValue. Non-string values give null because of the cast.
        /// </summary>
        public static string GetKeyValue(string path, string defaultValue = "")
        {
            List<string> parts = new List<string>(path.Split("\\".ToCharArray()));
            string name = parts.Last();
            parts.RemoveAt(parts.Count - 1);

            return Microsoft.Win32.Registry.GetValue(string.Join("\\", parts), name, defaultValue) as string;
        }

        /// <summary>
        /// Returns null for a missing key or an unrecognised root. Otherwise it maps every value
        /// name to its string value, and non-string values become null.
        /// </summary>
        public static Dictionary<string, object> GetObject(string path)
        {
            RegistryRoot root = GetRegistryRoot(path);
            string subpath = RemoveRegistryRootFromPath(path);

            if (!SubKeyExists(path))
            {
                return null;
            }

            string[] names = new string[0];

            switch (root)
            {
                case RegistryRoot.CLASSES_ROOT:
                    names = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(subpath).GetValueNames();
                    break;
                case RegistryRoot.HKEY_CURRENT_USER:
                    names = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subpath).GetValueNames();
                    break;
                case RegistryRoot.HKEY_LOCAL_MACHINE:
                    names = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subpath).GetValueNames();
                    break;
                case RegistryRoot.HKEY_USERS:
                    names = Microsoft.Win32.Registry.Users.OpenSubKey(subpath).GetValueNames();
                    break;
                case RegistryRoot.HKEY_CURRENT_CONFIG:
                    names = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(subpath).GetValueNames();
                    break;
            }

            Dictionary<string, object> obj = new Dictionary<string, object>();

            foreach (var item in names)
            {
                // The unnamed default value has the name "", so its path ends in "\" and it is
                // read as the default value.
                obj.Add(item, GetKeyValue((root == RegistryRoot.CLASSES_ROOT ? "HKEY_" + path : path) + "\\" + item));
            }

            return obj;
        }
    }
}
