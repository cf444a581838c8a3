// Stand-in for the native .dat file library's file model: parses the plain text stand-in format
// (signature line "QDAT <version>", file info fields, [module n] and [channel m:n] sections).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace qualeliaFilesLite
{
    internal sealed class QdatSection
    {
        public string Id;
        public readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public string[] Values = new string[0];
        public double[] Times;
        public IntPtr Native;
    }

    /// <summary>The parsed file; owns the native memory of the file, module and channel structs.</summary>
    internal sealed class QdatModel
    {
        public int Version;
        public string Password;
        public readonly QdatSection File = new QdatSection();
        public readonly List<QdatSection> Modules = new List<QdatSection>();
        public readonly List<QdatSection> Channels = new List<QdatSection>();
        private readonly List<IntPtr> m_blocks = new List<IntPtr>();
        private readonly List<GCHandle> m_handles = new List<GCHandle>();

        public static QdatModel Load(string path, bool headerOnly)
        {
            string[] lines = System.IO.File.ReadAllLines(path);
            int version;
            if (lines.Length == 0 || !lines[0].StartsWith("QDAT ") || !int.TryParse(lines[0].Substring(5), out version))
                throw new InvalidDataException("Not a .dat file: " + path);
            QdatModel m = new QdatModel { Version = version };
            QdatSection sec = m.File;
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    if (headerOnly)
                        break;
                    string[] parts = line.Substring(1, line.Length - 2).Split(new[] { ' ' }, 2);
                    sec = new QdatSection { Id = parts.Length > 1 ? parts[1].Trim() : "" };
                    if (parts[0] == "module")
                        m.Modules.Add(sec);
                    else if (parts[0] == "channel")
                        m.Channels.Add(sec);
                    else
                        throw new InvalidDataException(string.Format("{0} line {1}: unknown section", path, i + 1));
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    throw new InvalidDataException(string.Format("{0} line {1}: key=value expected", path, i + 1));
                string key = line.Substring(0, eq).Trim(), val = line.Substring(eq + 1);
                if (key == "values")
                    sec.Values = val.Length == 0 ? new string[0] : val.Split(';');
                else if (key == "times")
                    sec.Times = Array.ConvertAll(val.Length == 0 ? new string[0] : val.Split(';'), s => double.Parse(s, CultureInfo.InvariantCulture));
                else if (key == "$password" && sec == m.File)
                    m.Password = val;
                else
                    sec.Fields.Add(new KeyValuePair<string, string>(key, val));
            }
            return m;
        }

        public IntPtr Alloc(int size)
        {
            IntPtr p = Marshal.AllocHGlobal(size);
            for (int i = 0; i < size; i++)
                Marshal.WriteByte(p, i, 0);
            m_blocks.Add(p);
            return p;
        }

        public IntPtr Handle(object o)
        {
            GCHandle h = GCHandle.Alloc(o);
            m_handles.Add(h);
            return GCHandle.ToIntPtr(h);
        }

        public void Free()
        {
            foreach (IntPtr p in m_blocks)
                Marshal.FreeHGlobal(p);
            foreach (GCHandle h in m_handles)
                h.Free();
            m_blocks.Clear();
            m_handles.Clear();
        }

        public static string Field(QdatSection s, string key)
        {
            foreach (KeyValuePair<string, string> kv in s.Fields)
                if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase))
                    return kv.Value;
            return null;
        }

        public static long Ticks(QdatSection s, string key)
        {
            string v = Field(s, key);
            return v == null ? 0 : DateTime.Parse(v, CultureInfo.InvariantCulture).Ticks;
        }
    }
}
