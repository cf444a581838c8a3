using System;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;
using qualelia.Utilities.Interfaces;

namespace qualelia.Utilities
{
    /// <summary>
    /// IProfiler over the registry: sections are sub keys of baseKey in HKEY_CURRENT_USER (or
    /// HKEY_LOCAL_MACHINE). Ints are DWORDs, bools "1"/"0", doubles invariant text, colours
    /// ARGB as eight hex digits, fonts FontConverter's invariant text.
    /// </summary>
    public class Profiler : IProfiler
    {
        private readonly string baseKey;
        private readonly RegistryKey rootKey;

        public Profiler(string baseKey, bool localMachine)
        {
            this.baseKey = baseKey ?? string.Empty;
            this.rootKey = localMachine ? Registry.LocalMachine : Registry.CurrentUser;
        }

        private string Path(string section)
        {
            if (string.IsNullOrEmpty(section))
                return baseKey;
            return string.IsNullOrEmpty(baseKey) ? section : baseKey + "\\" + section;
        }

        private object Read(string section, string key)
        {
            try
            {
                using (RegistryKey k = rootKey.OpenSubKey(Path(section), false))
                    return k?.GetValue(key);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Write(string section, string key, object value, RegistryValueKind kind)
        {
            using (RegistryKey k = rootKey.CreateSubKey(Path(section)))
                k.SetValue(key, value, kind);
        }

        public string ReadProfileString(string section, string key, string defaultValue)
        {
            object o = Read(section, key);
            return o == null ? defaultValue : Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        public int ReadProfileInt(string section, string key, int defaultValue)
        {
            try
            {
                object o = Read(section, key);
                return o == null ? defaultValue : Convert.ToInt32(o, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public bool ReadProfileBool(string section, string key, bool defaultValue)
        {
            object o = Read(section, key);
            if (o == null)
                return defaultValue;
            string s = Convert.ToString(o, CultureInfo.InvariantCulture);
            if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase))
                return true;
            if (s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase))
                return false;
            return defaultValue;
        }

        public double ReadProfileDouble(string section, string key, double defaultValue)
        {
            double d;
            object o = Read(section, key);
            if (o != null && double.TryParse(Convert.ToString(o, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return defaultValue;
        }

        public Color ReadProfileColor(string section, string key, Color defaultValue)
        {
            int argb;
            string s = Read(section, key) as string;
            if (s != null && int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                return Color.FromArgb(argb);
            return defaultValue;
        }

        public Font ReadProfileFont(string section, string key, Font defaultValue)
        {
            string s = Read(section, key) as string;
            if (string.IsNullOrEmpty(s))
                return defaultValue;
            try
            {
                return (Font)new FontConverter().ConvertFromInvariantString(s) ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public object ReadProfileObject(string section, string key, object defaultValue)
        {
            return Read(section, key) ?? defaultValue;
        }

        public string[] ReadProfileMultiString(string section, string key)
        {
            object o = Read(section, key);
            if (o is string[] a)
                return a;
            return o is string s ? new[] { s } : new string[0];
        }

        public void WriteProfileString(string section, string key, string value)
        {
            Write(section, key, value ?? string.Empty, RegistryValueKind.String);
        }

        public void WriteProfileInt(string section, string key, int value)
        {
            Write(section, key, value, RegistryValueKind.DWord);
        }

        public void WriteProfileBool(string section, string key, bool value)
        {
            Write(section, key, value ? "1" : "0", RegistryValueKind.String);
        }

        public void WriteProfileDouble(string section, string key, double value)
        {
            Write(section, key, value.ToString("R", CultureInfo.InvariantCulture), RegistryValueKind.String);
        }

        public void WriteProfileColor(string section, string key, Color value)
        {
            Write(section, key, value.ToArgb().ToString("X8"), RegistryValueKind.String);
        }

        public void WriteProfileObject(string section, string key, object value)
        {
            using (RegistryKey k = rootKey.CreateSubKey(Path(section)))
                k.SetValue(key, value);
        }

        public void WriteProfileMultiString(string section, string key, string[] value)
        {
            Write(section, key, value ?? new string[0], RegistryValueKind.MultiString);
        }

        public string[] GetKeyNames(string section)
        {
            try
            {
                using (RegistryKey k = rootKey.OpenSubKey(Path(section), false))
                    return k?.GetSubKeyNames() ?? new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        public string[] GetValueNames(string section)
        {
            try
            {
                using (RegistryKey k = rootKey.OpenSubKey(Path(section), false))
                    return k?.GetValueNames() ?? new string[0];
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        public void Delete(string section)
        {
            try
            {
                rootKey.DeleteSubKeyTree(Path(section), false);
            }
            catch (Exception)
            {
            }
        }

        public void DeleteValue(string section, string key)
        {
            try
            {
                using (RegistryKey k = rootKey.OpenSubKey(Path(section), true))
                    k?.DeleteValue(key, false);
            }
            catch (Exception)
            {
            }
        }
    }
}
