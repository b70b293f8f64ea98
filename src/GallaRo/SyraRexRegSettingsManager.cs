/*
 * Reads and writes typed values under one subkey of HKEY_CURRENT_USER whose path is fixed at
 * construction. Setters open the key with CreateSubKey, so the first write creates it. Getters
 * open it read-only and return null, an empty list, a default or -1 components when the key or
 * value is missing. The two delete methods catch every exception and report the outcome on the
 * console instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GallaRo
{
    public class SyraRexRegSettingsManager
    {
        private readonly string baseRegistryKeyPath;

        public SyraRexRegSettingsManager(string baseRegistryKeyPath)
        {
            this.baseRegistryKeyPath = baseRegistryKeyPath;
        }

        public void DeleteRegistryValue(string keyName, string valueName)
        {
            try
            {
                // keyName here is a full path under HKEY_CURRENT_USER, not a name under the base
                // path used by every other method.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, true)) // Open with write access
                {
                    if (key != null)
                    {
                        key.DeleteValue(valueName, false); // 'false' avoids an exception if value doesn't exist
                        Console.WriteLine($"ZEUS CAST: Value '{valueName}' deleted successfully.");
                    }
                    else
                    {
                        Console.WriteLine($"ZEUS CAST: Registry key '{keyName}' not found.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ZEUS CAST: Error deleting registry value: {ex.Message}");
            }
        }

        public void DeleteRegistryKey(string keyName)
        {
            try
            {
                // keyName is a child of the base key, and its whole subtree is removed.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(baseRegistryKeyPath, true)) // Open with write access
                {
                    if (key != null)
                    {
                        key.DeleteSubKeyTree(keyName, false); // 'false' avoids an exception if key doesn't exist
                        Console.WriteLine($"ZEUS CAST: Key '{keyName}' deleted successfully.");
                    }
                    else
                    {
                        Console.WriteLine($"ZEUS CAST: Base registry key '{baseRegistryKeyPath}' not found.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ZEUS CAST: Error deleting registry key: {ex.Message}");
            }
        }

        public void SetColorValue(string keyName, int red, int green, int blue, int alpha)
        {
            // Red takes the low byte and alpha the high one. Example: red 255, green 128, blue 0
            // and alpha 255 give 0xFF0080FF, a negative int that still stores as a DWORD.
            // Components are not masked, so a value above 255 spills into the next channel.
            int colorValue = (alpha << 24) | (blue << 16) | (green << 8) | red;
            SetDWordValue(keyName, colorValue);
        }

        public (int red, int green, int blue, int alpha) GetColorValue(string keyName)
        {
            var colorValue = GetDWordValue(keyName);
            if (colorValue.HasValue)
            {
                // Each & 0xFF masks a single byte, so the sign bits that >> carries in from a
                // negative value do not leak, and alpha 255 comes back as 255.
                int red = colorValue.Value & 0xFF;
                int green = (colorValue.Value >> 8) & 0xFF;
                int blue = (colorValue.Value >> 16) & 0xFF;
                int alpha = (colorValue.Value >> 24) & 0xFF;
                return (red, green, blue, alpha);
            }
            // All four components are -1 when the value is missing or is not a DWORD.
            return (-1, -1, -1, -1);
        }

        public void SetStringValue(string keyName, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(baseRegistryKeyPath))
            {
                key.SetValue(keyName, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// A one-argument call binds here rather than to the overload below, because C# prefers the
        /// candidate that needs no default argument. A non-string value reads as null.
        /// </summary>
        public string GetStringValue(string keyName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(baseRegistryKeyPath))
            {
                if (key != null)
                {
                    return key.GetValue(keyName) as string;
                }
                return null;
            }
        }


        /// <summary>
        /// Unlike the overload above, an empty string is treated as missing and replaced by
        /// defaultValue.
        /// </summary>
        public string GetStringValue(string keyName, string defaultValue = null)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(baseRegistryKeyPath))
            {
                if (key != null)
                {
                    string value = key.GetValue(keyName) as string;

                    // Check if value is null or empty, return default if so
                    if (string.IsNullOrEmpty(value))
                    {    
                        return defaultValue;
                    }

                    return value;
                }
            }

            return defaultValue; // Return default value if the key is missing
        }



        public void SetDWordValue(string keyName, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(baseRegistryKeyPath))
            {
                key.SetValue(keyName, value, RegistryValueKind.DWord);
            }
        }

        public int? GetDWordValue(string keyName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(baseRegistryKeyPath))
            {
                if (key != null)
                {
                    object value = key.GetValue(keyName);
                    // Only a boxed int counts, which is how a DWORD reads back. A QWORD comes back
                    // as long and a string as string, and both give null.
                    if (value is int)
                    {
                        return (int)value;
                    }
                }
                return null;
            }
        }

        public void SetBinaryValue(string keyName, byte[] value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(baseRegistryKeyPath))
            {
                key.SetValue(keyName, value, RegistryValueKind.Binary);
            }
        }

        public byte[] GetBinaryValue(string keyName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(baseRegistryKeyPath))
            {
                if (key != null)
                {
                    return key.GetValue(keyName) as byte[];
                }
                return null;
            }
        }

        public List<string> GetStringList(string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(baseRegistryKeyPath))
            {
                if (key != null)
                {
                    // A value of another kind, such as a plain string, makes this cast throw
                    // InvalidCastException. A missing value yields an empty list, never null.
                    string[] stringArray = (string[])key.GetValue(valueName);
                    if (stringArray != null)
                    {
                        return stringArray.ToList();
                    }
                }
                return new List<string>();
            }
        }

        public void SetStringList(string valueName, List<string> stringList)
        {
            string[] stringArray = stringList.ToArray();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(baseRegistryKeyPath))
            {
                key.SetValue(valueName, stringArray, RegistryValueKind.MultiString);
            }
        }
    }
}
