// Stand-in for the native .dat file library's C++ structs and functions that qualeliaFilesLiteDotNet
// calls: only the members it uses, over the plain text stand-in format (see QdatModel).
// The structs live in unmanaged memory at the native offsets (module count at +140,
// writable flag at +32972, info field count at header +8).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using qualeliaFilesLite;

/// <summary>Native info field block of the file, a module or a channel.</summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct CHeader
{
    [FieldOffset(0)] internal IntPtr m_fields;
    [FieldOffset(8)] public int InfoFieldCount;

    private List<KeyValuePair<string, string>> Fields
    {
        get { return (List<KeyValuePair<string, string>>)GCHandle.FromIntPtr(m_fields).Target; }
    }

    public string key(int index) { return Fields[index].Key; }

    public string value(int index) { return Fields[index].Value; }

    /// <summary>Index of the field (keys compare case-insensitively), or -1.</summary>
    public int find(string key)
    {
        List<KeyValuePair<string, string>> f = Fields;
        for (int i = 0; i < f.Count; i++)
            if (string.Equals(f[i].Key, key, StringComparison.OrdinalIgnoreCase))
                return i;
        return -1;
    }

    public void set(string key, string value)
    {
        int i = find(key);
        if (i < 0)
            Fields.Add(new KeyValuePair<string, string>(key, value));
        else
            Fields[i] = new KeyValuePair<string, string>(Fields[i].Key, value);
        InfoFieldCount = Fields.Count;
    }

    public bool remove(string key)
    {
        int i = find(key);
        if (i >= 0)
            Fields.RemoveAt(i);
        InfoFieldCount = Fields.Count;
        return i >= 0;
    }

    internal void Init(QdatModel m, QdatSection s)
    {
        m_fields = m.Handle(s.Fields);
        InfoFieldCount = s.Fields.Count;
    }
}

/// <summary>Native open file; starts with the file's info field block.</summary>
[StructLayout(LayoutKind.Explicit, Size = 32976)]
public struct CQualeliaFile
{
    [FieldOffset(0)] public CHeader m_header;
    [FieldOffset(16)] internal IntPtr m_model;
    [FieldOffset(24)] internal long m_start;
    [FieldOffset(32)] internal long m_end;
    [FieldOffset(40)] internal int m_version;
    [FieldOffset(44)] internal byte m_raw;
    [FieldOffset(45)] internal byte m_preload;
    [FieldOffset(46)] internal byte m_busy;
    [FieldOffset(47)] internal byte m_password;
    [FieldOffset(140)] public int m_moduleCount;
    [FieldOffset(32972)] public byte m_writable;

    internal QdatModel Model { get { return (QdatModel)GCHandle.FromIntPtr(m_model).Target; } }

    public int file_version() { return m_version; }
    /// <summary>Local start time in ticks.</summary>
    public long start_time() { return m_start; }
    public long end_time() { return m_end; }
    public bool raw_mode() { return m_raw != 0; }
    public void raw_mode(bool on) { m_raw = (byte)(on ? 1 : 0); }
    public bool preload() { return m_preload != 0; }
    public void preload(bool on) { m_preload = (byte)(on ? 1 : 0); }
    /// <summary>True while the file is still being written (it has no end time yet).</summary>
    public bool busy() { return m_busy != 0; }
    public bool password_protected() { return m_password != 0; }
}

[StructLayout(LayoutKind.Sequential)]
public struct CModule
{
    public CHeader m_header;
    public int m_number;
}

/// <summary>Native channel: its info fields, its ID and its samples.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct CChannelReader
{
    public CHeader m_header;
    internal IntPtr m_channel;
    public int m_module;
    public int m_number;
    public byte m_digital;

    private QdatSection Channel { get { return (QdatSection)GCHandle.FromIntPtr(m_channel).Target; } }

    public int count() { return Channel.Values.Length; }

    /// <summary>Sample as a number (NaN where it is no number).</summary>
    public double value(int index)
    {
        double d;
        return double.TryParse(Channel.Values[index], NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN;
    }

    public string text(int index) { return Channel.Values[index]; }

    /// <summary>True where every sample has its own time stamp (non-equidistant and text channels).</summary>
    public bool has_times() { return Channel.Times != null; }

    /// <summary>Time stamp of a sample in seconds from the file start.</summary>
    public double time(int index) { return Channel.Times[index]; }
}

namespace std
{
    /// <summary>Native module iterator: the index of the current module.</summary>
    public struct module_iterator
    {
        public int m_index;
    }
}

public static unsafe class Module1
{
    /// <summary>The module with this number, or null.</summary>
    public static CModule* FindModule(CQualeliaFile* file, int moduleNr)
    {
        foreach (QdatSection s in file->Model.Modules)
            if (((CModule*)s.Native)->m_number == moduleNr)
                return (CModule*)s.Native;
        return null;
    }

    /// <summary>Frees an ANSI string buffer (allocated with Marshal.StringToHGlobalAnsi).</summary>
    public static void FreeAnsiString(void* p)
    {
        if (p != null)
            Marshal.FreeHGlobal((IntPtr)p);
    }

    /// <summary>Frees a native object (allocated with Marshal.AllocHGlobal).</summary>
    public static void delete(void* p, uint size)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }
}

public static unsafe class NativeFunctions
{
    public static string LibraryVersion()
    {
        return "qualeliaFilesLite stand-in 1.0";
    }

    /// <summary>
    /// Opens a file; headerOnly reads the file info fields only and skips the password check.
    /// Throws IOException/InvalidDataException on a bad file, UnauthorizedAccessException on a wrong password.
    /// </summary>
    public static CQualeliaFile* OpenFile(string path, string password, bool forUpdate, bool headerOnly)
    {
        QdatModel m = QdatModel.Load(path, headerOnly);
        if (!headerOnly && m.Password != null && m.Password != (password ?? ""))
            throw new UnauthorizedAccessException("Wrong password for " + path);
        CQualeliaFile* f = (CQualeliaFile*)m.Alloc(sizeof(CQualeliaFile));
        f->m_model = m.Handle(m);
        f->m_header.Init(m, m.File);
        f->m_version = m.Version;
        f->m_start = QdatModel.Ticks(m.File, "starttime");
        f->m_end = QdatModel.Ticks(m.File, "endtime");
        f->m_busy = (byte)(f->m_end == 0 ? 1 : 0);
        if (f->m_end == 0)
            f->m_end = f->m_start;
        f->m_password = (byte)(m.Password != null ? 1 : 0);
        f->m_writable = (byte)(forUpdate ? 1 : 0);
        f->m_moduleCount = m.Modules.Count;
        foreach (QdatSection s in m.Modules)
        {
            CModule* mod = (CModule*)(s.Native = m.Alloc(sizeof(CModule)));
            mod->m_header.Init(m, s);
            mod->m_number = int.Parse(s.Id, CultureInfo.InvariantCulture);
        }
        foreach (QdatSection s in m.Channels)
        {
            CChannelReader* c = (CChannelReader*)(s.Native = m.Alloc(sizeof(CChannelReader)));
            c->m_header.Init(m, s);
            c->m_channel = m.Handle(s);
            int sep = s.Id.IndexOfAny(new[] { ':', '.' });
            c->m_module = int.Parse(s.Id.Substring(0, sep), CultureInfo.InvariantCulture);
            c->m_number = int.Parse(s.Id.Substring(sep + 1), CultureInfo.InvariantCulture);
            c->m_digital = (byte)(s.Id[sep] == '.' ? 1 : 0);
        }
        return f;
    }

    public static void CloseFile(CQualeliaFile* file)
    {
        if (file != null)
            file->Model.Free();
    }

    public static int ChannelCount(CQualeliaFile* file)
    {
        return file->Model.Channels.Count;
    }

    public static CChannelReader* ChannelAt(CQualeliaFile* file, int index)
    {
        return (CChannelReader*)file->Model.Channels[index].Native;
    }

    public static CModule* ModuleAt(CQualeliaFile* file, int index)
    {
        return (CModule*)file->Model.Modules[index].Native;
    }

    /// <summary>The channel of this name (ANSI string), or null.</summary>
    public static CChannelReader* FindChannel(CQualeliaFile* file, sbyte* name)
    {
        string n = new string(name);
        foreach (QdatSection s in file->Model.Channels)
            if (QdatModel.Field(s, "name") == n)
                return (CChannelReader*)s.Native;
        return null;
    }
}
