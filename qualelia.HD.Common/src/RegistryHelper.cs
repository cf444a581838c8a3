/*
 * Reads and writes typed settings under one registry key, in the local machine or current user
 * hive and optionally in the 32-bit view. Every typed read and write goes through ReadObject or
 * WriteObject, which open the base key or a section below it via GetKey and close it after each
 * access. Apart from WriteInt, the typed writers store strings in a fixed text form that the
 * matching Read method parses back, using the caller's default when the value is absent. Failures
 * to open a key or read a value are swallowed and yield the default or no write.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;

using Microsoft.Win32;

namespace qualelia.HD.Common
{
    public class RegistryHelper
    {
        public RegistryHelper(string baseKey, bool localMachine, bool forceView32 = false)
        {
            this.baseKey = baseKey;
            RegistryHive hive = localMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            RegistryView view = forceView32 ? RegistryView.Registry32 : RegistryView.Default;
            // rootKey is the opened hive root, while baseKey is kept as a path and joined with
            // each section on every call.
            this.rootKey = RegistryKey.OpenBaseKey(hive, view);
        }

        #region Write methods
        public void WriteInt(string entry, int val)
        {
            // An int passed as object is stored by SetValue as a DWORD.
            WriteObject(string.Empty, entry, val);
        }

        public void WriteInt(string section, string entry, int val)
        {
            WriteObject(section, entry, val);
        }

        /// <summary>
        /// long and ulong are written as decimal text, which ReadLong and ReadUInt64 turn back into
        /// numbers with Convert.
        /// </summary>
        public void WriteLong(string section, string entry, long val) { WriteObject(section, entry, val.ToString()); }
        public void WriteUInt64(string section, string entry, ulong val) { WriteObject(section, entry, val.ToString()); }

        public void WriteBool(string section, string entry, bool val)
        {
            // ReadBool treats only the string "1" as true.
            WriteObject(section, entry, val ? "1" : "0");
        }

        public void WriteColor(string section, string entry, Color cl)
        {
            // Stores eight hex digits of the ARGB value, so opaque red becomes "FFFF0000".
            // ReadColor parses that with Int32.Parse and HexNumber to -65536, which FromArgb turns
            // back into the same colour.
            string val = cl.ToArgb().ToString("X8");
            WriteObject(section, entry, val);
        }

        public void WriteSize(string section, string entry, Size s)
        {
            var c = new SizeConverter();
            // Uses the invariant culture, the same form that ReadSize reads back.
            string val = c.ConvertToInvariantString(s);
            WriteObject(section, entry, val);

        }

        public void WriteString(string section, string entry, string val)
        {
            WriteObject(section, entry, val);
        }

        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        private static readonly System.Globalization.NumberFormatInfo ni;

        static RegistryHelper()
        {
            ni = new System.Globalization.NumberFormatInfo();
            // A fresh NumberFormatInfo with "." as decimal separator makes doubles independent of
            // the current culture: 1.5 is stored as "1.5", not "1,5".
            ni.NumberDecimalSeparator = ".";
        }

        public void WriteDouble(string section, string entry, double val)
        {
            WriteObject(section, entry, val.ToString(ni));
        }

        public void WriteObject(string entry, object val)
        {
            WriteObject(String.Empty, entry, val);
        }

        public void WriteObject(string section, string entry, object val)
        {
            // If the key can't be opened or created, the write is dropped without an error.
            RegistryKey? key = GetKey(section, true);
            if (key == null)
                return;
            key.SetValue(entry, val);
            key.Close();
        }
        #endregion

        #region Read methods

        public int ReadInt(string entry, int defaultVal)
        {
            // Convert.ToInt32 accepts both the DWORD that WriteInt stores and a numeric string.
            return Convert.ToInt32(ReadObject(string.Empty, entry, defaultVal));
        }

        public int ReadInt(string section, string entry, int defaultVal)
        {
            return Convert.ToInt32(ReadObject(section, entry, defaultVal));
        }

        public long ReadLong(string entry, long defaultVal)
        {
            return Convert.ToInt64(ReadObject(string.Empty, entry, defaultVal));
        }

        public long ReadLong(string section, string entry, long defaultVal) { return Convert.ToInt64(ReadObject(section, entry, defaultVal)); }

        public ulong ReadUInt64(string entry, ulong defaultVal)
        {
            return Convert.ToUInt64(ReadObject(string.Empty, entry, defaultVal));
        }

        public ulong ReadUInt64(string section, string entry, ulong defaultVal) { return Convert.ToUInt64(ReadObject(section, entry, defaultVal)); }
        
        public bool ReadBool(string section, string entry, bool defaultVal)
        {
            return (string)ReadObject(section, entry, defaultVal ? "1" : "0") == "1";
        }

        public Color ReadColor(string section, string entry, Color defCl)
        {
            var s = (string)ReadObject(section, entry, String.Empty);
            // An absent value comes back as the empty default, so defCl is returned.
            if (String.IsNullOrEmpty(s))
                return defCl;
            return Color.FromArgb(Int32.Parse(s, NumberStyles.HexNumber));
        }

        public Size ReadSize(string section, string entry, Size defSize)
        {
            var s = (string)ReadObject(section, entry, String.Empty);
            if (String.IsNullOrEmpty(s))
                return defSize;
            var c = new SizeConverter();
            return (Size)c.ConvertFromInvariantString(s)!;  //via UISerializeVisitor size is saved with culture invariant ;
        }

        public string ReadString(string section, string entry, string defaultVal)
        {
            return (string)ReadObject(section, entry, defaultVal);
        }

        public double ReadDouble(string section, string entry, double defaultVal)
        {
            var s = (string)ReadObject(section, entry, String.Empty);
            if (String.IsNullOrEmpty(s))
                return defaultVal;
            // Parsed with the same ni that WriteDouble uses.
            return Double.Parse(s, ni);
        }
        #endregion

        #region Read/Write object
        /// <summary>
        /// Reads an object from the registry at the base key.
        /// </summary>
        /// <param name="entry">The value entry name</param>
        /// <param name="defaultVal">The default value</param>
        /// <returns>The registry object</returns>
        public object? ReadObject(string entry, object defaultVal)
        {
            return ReadObject(String.Empty, entry, defaultVal);
        }

        /// <summary>
        /// Reads an object from a sub section within the registry at the base key.
        /// </summary>
        /// <param name="section">The sub key</param>
        /// <param name="entry">The value entry name</param>
        /// <param name="defaultVal">The default value</param>
        /// <returns>The registry object</returns>
        public object? ReadObject(string section, string entry, object? defaultVal)
        {
            // The key is opened read-only with create, so reading from a missing section creates it
            // empty.
            RegistryKey? key = GetKey(section, false);
            if (key == null)
                return defaultVal;
            object? res = defaultVal;
            // Exceptions from GetValue are ignored, and res keeps the default.
            try
            {
                // GetValue returns defaultVal when the entry is missing.
                res = key.GetValue(entry, defaultVal);
            }
            catch (Exception)
            {
            }
            key.Close();
            return res;
        }

        public string[]? GetValueNames(string? section)
        {
            try
            {
                string rootKeyString = this.baseKey;
                if (!String.IsNullOrEmpty(section))
                    rootKeyString = rootKeyString + "\\" + section;
                // Opens read-only without creating, unlike GetKey, so a missing section gives null
                // rather than a new key.
                var key = this.rootKey.OpenSubKey(rootKeyString, false);
                if (key != null)
                    return key.GetValueNames();
            }
            catch (Exception)
            {
                //nothing
            }
            return null;
        }

        /// <summary>
        /// Deletes a sub key within the registry at the base key.
        /// </summary>
        /// <param name="section">The sub key</param>
        public void Delete(string section)
        {
            try
            {
                string rootKeyString = this.baseKey;
                // With an empty section, the whole base key and everything under it is deleted. A
                // missing key or any other error is ignored.
                if (!String.IsNullOrEmpty(section))
                    rootKeyString = rootKeyString + "\\" + section;
                this.rootKey.DeleteSubKeyTree(rootKeyString);
            }
            catch
            {
            }
        }

        private RegistryKey? GetKey(string? section, bool writeable)
        {
            try
            {
                string rootKeyString = this.baseKey;
                if (!String.IsNullOrEmpty(section))
                    rootKeyString = rootKeyString + "\\" + section;
                // CreateSubKey also creates any missing parent keys along the path.
                RegistryKey? key = this.rootKey.OpenSubKey(rootKeyString, writeable);
                if (key == null)
                    key = this.rootKey.CreateSubKey(rootKeyString);
                return key;
            }
            catch (Exception)
            {
                // ignored
            }
            return null;
        }
        #endregion

        private readonly string baseKey;
        private readonly RegistryKey rootKey;
    }
}
