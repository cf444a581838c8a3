using System.Drawing;

namespace qualelia.Utilities.Interfaces
{
    /// <summary>
    /// Settings store organised in sections (sub key paths, "" is the base) and named values.
    /// Every Read returns the default when the value is missing or unreadable.
    /// </summary>
    public interface IProfiler
    {
        string ReadProfileString(string section, string key, string defaultValue);
        int ReadProfileInt(string section, string key, int defaultValue);
        bool ReadProfileBool(string section, string key, bool defaultValue = false);
        double ReadProfileDouble(string section, string key, double defaultValue);
        Color ReadProfileColor(string section, string key, Color defaultValue);
        Font ReadProfileFont(string section, string key, Font defaultValue);
        object ReadProfileObject(string section, string key, object defaultValue);
        string[] ReadProfileMultiString(string section, string key);

        void WriteProfileString(string section, string key, string value);
        void WriteProfileInt(string section, string key, int value);
        void WriteProfileBool(string section, string key, bool value);
        void WriteProfileDouble(string section, string key, double value);
        void WriteProfileColor(string section, string key, Color value);
        void WriteProfileObject(string section, string key, object value);
        void WriteProfileMultiString(string section, string key, string[] value);

        /// <summary>Names of the sub sections of a section (empty when it does not exist).</summary>
        string[] GetKeyNames(string section);
        /// <summary>Names of the values of a section (empty when it does not exist).</summary>
        string[] GetValueNames(string section);
        /// <summary>Deletes a section with all its sub sections.</summary>
        void Delete(string section);
        void DeleteValue(string section, string key);
    }
}
