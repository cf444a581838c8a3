/*
 * Imports a .dat$ measurement file into an HD store. It opens the file, optionally through a UNC
 * share, and turns each usable channel into a writer signal carrying module, group and info-field
 * metadata. It then settles that configuration against the server before any data moves. Writing
 * runs on two threads that start together through a pair of events: a reader walks the channels'
 * blocks into a shared queue of pooled blobs bounded by MaxQueueSize, and a writer drains that
 * queue, decodes each file format into run-length or Rle3 data and passes it through a
 * TimeDataFactory to the store writer. Write and WriteAsync need the reader that a successful Init
 * leaves open, and the file is closed once the read thread ends; with remainOpen the writer
 * survives for the next Init, which reuses it when the new configuration is equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using qualelia.Logging;
using qualelia.HD.Common;
using qualelia.HD.Core;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Client.Files.Properties;
using qualelia.qualeliaFilesLiteDotNet;

namespace qualelia.HD.Client.Files
{
  /// <summary>
  /// Instances keep per-file state between calls, so Init, a write and Close must not overlap; the
  /// public methods refuse to start while either worker thread is alive.
  /// </summary>
  public class DatFileWriter : IDisposable
  {
    private readonly   HdWriterOrigin             m_origin;
    private            UncPath                    m_uncPath;        // currently open UNC share
    private            DatFileWriterOptions       m_options;        // options
    private            int                        m_headerVersion;
    private            long                       m_fileLength;     // length of currently open .dat$ file
    private            int                        m_fileVersion;    // file version
    private            string                     m_fileName;       // current file name
    private            DatDataFormat              m_fileFormat;     // general format
    private            QualeliaFileReader              m_reader;         // open file handler
    /// <summary>
    /// Refill target of 256 KiB for the read thread; it is filled from m_stream at the current
    /// channel's file position.
    /// </summary>
    private readonly   byte[]                     m_readBuffer;
    private            FileStream                 m_stream;
    private            HdStoreId                  m_storeId;
    private            string                     m_username;
    private            string                     m_password;
    private            HdWriterSummary            m_summary;        // needed for end-result summary
    private            HdStoreConfig              m_storeConfig;
    private readonly   List<ChannelItem>          m_channels;       // needed during online phase
    /// <summary>
    /// Shared stop flag, set by AbortWrite, by a failed thread start and by either worker on error;
    /// both workers poll it in their loops.
    /// </summary>
    private            bool                       m_abort;
    /// <summary>
    /// Sum of the capacity (Bytes.Length, not Count) of all queued blobs; added on enqueue and
    /// subtracted by the same amount on dequeue under m_lock, so it stays exact even though the
    /// writer later swaps blobs.
    /// </summary>
    private            long                       m_queueSize;
    private            Exception                  m_exception;
    private readonly   BlobPool                   m_pool;
    private            TimeDataFactory            m_timeFactory;
    private            LengthDataFactory          m_lengthFactory;
    private readonly   RLEncoder<RunBool,  bool>  m_boolEncoder;
    private readonly   RLEncoder<RunFloat, float> m_floatEncoder;
    private            StoreWriter                m_writer;
    /// <summary>
    /// Raw bytes taken from the queue before decoding, read by callers as progress.
    /// </summary>
    private            long                       m_writeBytes;
    private            int                        m_bufferPct;      // buffer pct
    private            WriterBucket               m_bucket;
    /// <summary>
    /// When true, the writer, bucket and configuration survive the end of a write so the next Init
    /// can reuse them.
    /// </summary>
    private            bool                       m_remainOpen;
    /// <summary>
    /// Set from m_remainOpen at the end of each write, and cleared by Init when no writer exists or
    /// the new configuration differs from the writer's.
    /// </summary>
    private            bool                       m_reuseConfig;
    private            bool                       m_flushing;
    /// <summary>
    /// When set, the write thread waits after its last write until the writer's buffer is empty;
    /// m_flushing reports that phase.
    /// </summary>
    private            bool                       m_waitFlush;
    private            Thread                     m_readThread;
    private            Thread                     m_writeThread;
    /// <summary>
    /// Ticks of the file's start time, set by the read thread before the first block; every block
    /// time is this plus a reader offset.
    /// </summary>
    private            long                       m_startTicks;
    /// <summary>
    /// Extra text signals built from DatFileInfoField options; their values come from the file's
    /// info fields after all channel data.
    /// </summary>
    private readonly   List<ChannelItem>          m_infoChannels = new List<ChannelItem>();
    /// <summary>
    /// Guards the queue, m_queueSize and the close and clear steps, which both worker threads and
    /// the calling thread reach.
    /// </summary>
    private readonly   object                     m_lock         = new object();
    private readonly   Queue<DataBlock>           m_queue        = new Queue<DataBlock>();
    /// <summary>
    /// Start handshake: each worker sets its own event, then waits for the other's, so neither
    /// begins until both run; the abort paths set both so a waiting thread is released.
    /// </summary>
    private readonly   ManualResetEvent           m_readReady    = new ManualResetEvent(false);
    private readonly   ManualResetEvent           m_writeReady   = new ManualResetEvent(false);

    public int InfoFieldModuleNr  = 8190;
    /// <summary>
    /// Module number that every expression channel is moved to, both in channel ids and in the MOD
    /// info fields.
    /// </summary>
    public int ExpressionModuleNr = 8191;

    /// <summary>
    /// Decides when buffered text is flushed (at half of it) and when the read buffer must be
    /// refilled.
    /// </summary>
    public  static readonly int BlobSize                = 16 * 1024;
    public  static readonly int BlobPoolSize            = 64 * 1024 * 1024;
    /// <summary>
    /// The read thread sleeps in 5 ms steps while m_queueSize is at or above this limit, which
    /// bounds the memory held by unread blocks.
    /// </summary>
    public  static readonly int MaxQueueSize            = 32 * 1024 * 1024;

    /// <summary>
    /// Indexed by the ordinal of a DatDataFormat to give the Y type for equidistant channels. Both
    /// tables have 23 entries, so a format at index 23 or above yields no type and its channel is
    /// skipped.
    /// </summary>
    private static readonly List<DataTypeY> s_runTypes = new List<DataTypeY>()
    {
      DataTypeY.Bool, DataTypeY.Int16, DataTypeY.RunFloat, DataTypeY.Int32, DataTypeY.Int64,
      DataTypeY.Float, DataTypeY.Double, DataTypeY.RunBool, DataTypeY.RunBool, DataTypeY.RunInt16,
      DataTypeY.RunFloat, DataTypeY.RunInt32, DataTypeY.RunInt64, DataTypeY.RunFloat, DataTypeY.RunDouble,
      DataTypeY.String, DataTypeY.String, DataTypeY.RunBool, DataTypeY.RunInt16, DataTypeY.RunFloat,
      DataTypeY.RunInt32, DataTypeY.RunFloat, DataTypeY.RunDouble
    };

    /// <summary>
    /// Same indexing as s_runTypes, used for non-equidistant channels, whose data the write thread
    /// re-encodes into Rle3 form.
    /// </summary>
    private static readonly List<DataTypeY> s_rle3Types = new List<DataTypeY>()
    {
      DataTypeY.Rle3Bool, DataTypeY.Rle3Int16, DataTypeY.Rle3Float, DataTypeY.Rle3Int32, DataTypeY.Rle3Int64,
      DataTypeY.Rle3Float, DataTypeY.Rle3Double, DataTypeY.Rle3Bool, DataTypeY.Rle3Bool, DataTypeY.Rle3Int16,
      DataTypeY.Rle3Float, DataTypeY.Rle3Int32, DataTypeY.Rle3Int64, DataTypeY.Rle3Float, DataTypeY.Rle3Double,
      DataTypeY.String, DataTypeY.String, DataTypeY.Rle3Bool, DataTypeY.Rle3Int16, DataTypeY.Rle3Float,
      DataTypeY.Rle3Int32, DataTypeY.Rle3Float, DataTypeY.Rle3Double
    };

    /// <summary>
    /// One group or vector found while scanning channel info fields; FieldCount counts its members
    /// so far and gives the next position for groups known only by name.
    /// </summary>
    private class GroupInfo
    {
      public int Nr;
      public string Name;
      public int Image;
      public int FieldCount;

      public GroupInfo(int nr, string name, int image)
      {
        Name = name;
        Nr = nr;
        Image = image;
        FieldCount = 0;
      }
    }

    /// <summary>
    /// Leaves the writer closed, with -1 sentinels for file length and versions; the pool and both
    /// reusable encoders are created once here and shared by every later write.
    /// </summary>
    public DatFileWriter(HdWriterOrigin hdOrigin)
    {
      m_origin = hdOrigin;
      m_uncPath = null;
      m_fileName = string.Empty;
      m_fileLength = -1;
      m_headerVersion = -1;
      m_fileVersion = -1;
      m_reader = null;
      m_fileFormat = DatDataFormat.Undefined;
      m_stream = null;
      m_readBuffer = new byte[256 * 1024];
      m_summary = null;
      m_storeId = null;
      m_storeConfig = null;
      m_channels = new List<ChannelItem>();
      m_queueSize = 0;
      m_abort = false;
      m_exception = null;
      m_writer = null;
      m_writeBytes = 0;
      m_bufferPct = 0;
      m_bucket = new WriterBucket();
      m_remainOpen = false;
      m_reuseConfig = false;
      m_waitFlush = false;
      m_flushing = false;
      m_timeFactory = null;
      m_lengthFactory = null;
      m_pool = new BlobPool("DatFileWriterPool", BlobPoolSize, false);
      m_boolEncoder = RLEncoder<RunBool, bool>.Create(RLEncoderOptions.Reusable);
      m_floatEncoder = RLEncoder<RunFloat, float>.Create(RLEncoderOptions.Reusable);
      m_readThread = null;
      m_writeThread = null;
    }

    /// <summary>
    /// Aborts a running write first and waits for it, then closes the file, disposes the reader and
    /// drops the configuration, writer and bucket. After Dispose it returns at once because
    /// m_bucket is null.
    /// </summary>
    public void Close()
    {
      if (m_bucket == null)
        return;
      if (IsWriting())
        AbortWrite();
      CloseFile(true);
      ClearState(true);
      return;
    }

    public void Dispose()
    {
      Close();
      // A null bucket marks the object as disposed; every public entry point checks it and throws
      // ObjectDisposedException.
      m_bucket = null;
      return;
    }

    /// <summary>
    /// Failures are not thrown but added as error messages to m_summary, so the caller must create
    /// the summary first and check its error count afterwards.
    /// </summary>
    private void OpenFile(UncPath path, string name, string password, bool connect)
    {
      if (connect)
      {
        string error;
        // m_uncPath is set only on a successful connect, so CloseFile disconnects only a share
        // that this object connected; after a failed connect the open is still tried.
        if (HdClient.Instance.Connect(path, out error))
          m_uncPath = new UncPath(path);
        else
        {
          garroVik.DebugFormat("Cannot connect to UNC share {0}: {1}", path.Dir, error);
          m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error, 
                                    string.Format(Resources.UncShareConnectFailed, path.Dir, error)));
        }
      }
      try
      {
        // The reader object survives CloseFile(false) and is only reopened here, so BeginRead and
        // Init can reuse it.
        if (m_reader == null)
          m_reader = new QualeliaFileReader();
        m_fileName = Path.Combine(path.Dir, name);
        m_reader.Open(m_fileName, password);
        // Reset so that CreateConfig reads the header version from this file instead of keeping
        // the previous one.
        m_headerVersion = -1; // initialize
        m_fileFormat = DatFileHelper.GetFileFormat(m_reader);
        m_fileLength = new FileInfo(m_fileName).Length;
        m_fileVersion = DatFileHelper.GetFileVersion(m_reader);
        // A second, read-only stream on the same file feeds the read buffer in ReadThread
        // alongside the reader's own access.
        m_stream = new FileStream(m_fileName, FileMode.Open, FileAccess.Read);
      }
      catch (Exception ex)
      {
        garroVik.DebugFormat("Cannot open file '{0}': {1}", Path.Combine(path.Dir, name), ex.Message);
        m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error,
                                  string.Format(Resources.FileOpenFailed, Path.Combine(path.Dir, name), ex.Message)));
      }
    }

    /// <summary>
    /// bIncludeReader false only closes the reader and keeps the object for the next OpenFile; true
    /// also disposes it. Both modes close the stream, reset length and versions to -1 and
    /// disconnect the share. The read thread calls this from its finally block, so a finished write
    /// always leaves the file closed.
    /// </summary>
    private void CloseFile(bool bIncludeReader = true)
    {
      lock (m_lock)
      {
        if (m_reader != null)
        {
          // Close errors are swallowed so that the stream and the share are still released.
          try { m_reader.Close(); if (bIncludeReader) { m_reader.Dispose(); m_reader = null; } } catch { }
        }
        if (m_stream != null)
        {
          try { m_stream.Close(); m_stream.Dispose(); } catch { }
          m_stream = null;
        }
        m_fileLength = -1;
        m_headerVersion = -1;
        m_fileVersion = -1;
        if (m_uncPath != null)
        {
          HdClient.Instance.Disconnect(m_uncPath);
          m_uncPath = null;
        }
      }
    }
    
    /// <summary>
    /// Queued blobs go back to the pool before the queue is emptied, otherwise their pool memory
    /// would stay taken. bIncludeConfig false keeps the writer, the reuse flag and the bucket, so a
    /// later Init can reuse the activated configuration.
    /// </summary>
    private void ClearState(bool bIncludeConfig = true)
    {
      lock (m_lock)
      {
        m_summary = null;
        m_storeId = null;
        m_storeConfig = null;
        m_channels.Clear();
        m_infoChannels.Clear();
        foreach (DataBlock block in m_queue)
          m_pool.Release(block.Blob);
        m_queue.Clear();
        m_queueSize = 0;
        if (bIncludeConfig)
        {
          m_writer = null;
          m_reuseConfig = false;
          m_bucket.Dispose();
        }
      }
    }

//------------------------------------------------------------------------------
// functions for reading the .dat$ file into HD channels

    private static DataTypeY GetDataTypeY(DatDataFormat format, int mode)
    {
      // A mode below 3 selects s_runTypes and any other mode selects s_rle3Types;
      // CreateChannelItem passes 1 for equidistant and 3 for non-equidistant channels. Example:
      // the format with ordinal 0 gives Bool for mode 1 and Rle3Bool for mode 3. A null result
      // makes the channel be skipped.
      if (format == DatDataFormat.FileDefault || format == DatDataFormat.Undefined)
        return null;
      int i = (int)format;
      if (mode < 3)
      {
        if (i < s_runTypes.Count)
          return s_runTypes[i];
      }
      else if (i < s_rle3Types.Count)
        return s_rle3Types[i];
      return null;
    }

    /// <summary>
    /// Returns -1 for an invalid id and ExpressionModuleNr for an expression; other modules are
    /// shifted by the options' ModuleOffset, so module 3 with offset 100 becomes 103, and stays 3
    /// when no options are set.
    /// </summary>
    private int GetModuleNumber(ChannelID id)
    {
      if (!id.Valid)
        return -1;
      if (id.IsExpression)
        return ExpressionModuleNr;
      return id.ModuleNumber + (m_options == null ? 0 : m_options.ModuleOffset);
    }

    /// <summary>
    /// Looks up the unshifted module number: first the module's own "name" info field, then the
    /// file-wide field Module_name_&lt;n&gt;. The second if is nested in the first, so a missing
    /// module goes straight to the file field.
    /// </summary>
    private string GetModuleName(ChannelID id)
    {
      if (!id.Valid)
        return null;
      if (id.IsExpression)
        return Resources.ExpressionModuleName;
      QualeliaModuleReader module;
      string s;
      if (m_reader.Modules.TryGetValue(id.ModuleNumber, out module))
      if (module.InfoFields.TryGetValue("name", out s))
        return s;
      return DatFileHelper.GetInfoField(m_reader, "Module_name_" + id.ModuleNumber.ToString());
    }

    /// <summary>
    /// Only the module's imageIndex info field is used, with no file-wide fallback, so null means
    /// no MOD_T field gets added.
    /// </summary>
    private string GetModuleImage(ChannelID id)
    {
      if (!id.Valid)
        return null;
      if (id.IsExpression)
        return "33";
      QualeliaModuleReader module;
      string s;
      if (m_reader.Modules.TryGetValue(id.ModuleNumber, out module))
      if (module.InfoFields.TryGetValue("imageIndex", out s))
        return s;
      return null;
    }

    /// <summary>
    /// Builds the id string with the module offset applied: the offset is added to the id, the id
    /// is formatted and the offset is taken off again, so the id passed in ends as it came.
    /// Expressions are renumbered as channels of ExpressionModuleNr, keeping their expression
    /// number and digital flag.
    /// </summary>
    private string GetChannelId(ChannelID id)
    {
      if (!id.Valid)
        return null;
      if (id.IsExpression)
        return new ChannelID(ExpressionModuleNr, id.ExpressionNumber, id.Digital).ToString();
      int off = (m_options == null ? 0 : m_options.ModuleOffset);
      id.ModuleNumber += off;
      string s = id.ToString();
      id.ModuleNumber -= off;
      return s;
    }

    /// <summary>
    /// Returns null for each channel that cannot be imported: no x base matching the store type, a
    /// length x type, a camera channel that is not time-analog, or a format without a Y type. An
    /// equidistant channel whose x base is too large for int throws, and CreateConfig reports that
    /// as the channel's error.
    /// </summary>
    private ChannelItem CreateChannelItem(QualeliaFileChannelReader ch)
    {
      DataTypeX typeX = null;
      LogicalType logicalType = null;
      if (m_storeConfig.Type == HdStoreType.Time)
      {
        if (ch.HasXBaseType(XBaseType.Time))
        {
          if (ch.Digital)
            logicalType = LogicalType.TimeDigital;
          else if (ch.Analog)
            logicalType = LogicalType.TimeAnalog;
          else if (ch.Text)
            logicalType = LogicalType.TimeText;
          // In a time store, text channels are always treated as non-equidistant, whatever their
          // own flag says.
          if (ch.Text || ch.NonEquidistant)
            typeX = DataTypeX.NequiTime;
          else
            typeX = DataTypeX.EquiTime;
        }
      }
      else if (m_storeConfig.Type == HdStoreType.Length && ch.HasXBaseType(XBaseType.Length))
      {
        if (ch.Digital)
          logicalType = LogicalType.LengthDigital;
        else if (ch.Analog)
          logicalType = LogicalType.LengthAnalog;
        else if (ch.Text)
          logicalType = LogicalType.LengthText;
        if (ch.NonEquidistant)
          typeX = DataTypeX.NequiLength;
        else
          typeX = DataTypeX.EquiLength;
      }
      if (logicalType == null || typeX == null)
        return null;
      // Length x types end here, so the length branch above sets its types but never yields an
      // item; only time channels reach signal creation.
      if (typeX.IsLength())
        return null; // channel is length ==> skip

      ChannelItem item = new ChannelItem(ch);
      ChannelID chId = ch.GetID();
      string s = GetChannelId(chId);
      item.Format = DatFileHelper.GetChannelFormat(ch, m_fileVersion);
      // Channels that name no format of their own use the format of the whole file.
      if (item.Format == DatDataFormat.FileDefault)
        item.Format = m_fileFormat;
      if (DatFileHelper.HasChannelInfo(ch, "$PDA_Camera"))
      {
        if (logicalType != LogicalType.TimeAnalog)
          return null;
        logicalType = LogicalType.TimeCamera;
      }
      // Equidistant channels pick from s_runTypes and non-equidistant ones from s_rle3Types.
      DataTypeY typeY = GetDataTypeY(item.Format, (typeX.IsEquidistant ? 1 : 3));
      if (typeY == null)
        return null;
      // The x base in seconds is converted to 100 ns ticks and rounded, so 0.001 s gives 10,000
      // ticks. Only values up to Int32.MaxValue fit the signal; a larger value is replaced by
      // 100000 for non-equidistant channels.
      double xb = Math.Round(ch.GetXBase(typeX.IsLength() ? XBaseType.Length : XBaseType.Time) * TimeSpan.TicksPerSecond);
      if (xb > Int32.MaxValue)
      {
        if (ch.NonEquidistant)
          xb = Math.Round(100000d);
        else // this is a strange one... let's not allow it
          throw new Exception(Resources.InvalidXBase);
      }
      int xbase = (int)xb;
      HdSegmentText segmentText = DatFileHelper.GetSegmentText(ch, item.GetName());
      // Non-equidistant time signals get the fixed value 1250000 instead of the channel's own x
      // base.
      if (m_storeConfig.Type == HdStoreType.Time)
        item.Signal = new TimeWriterSignal(s, HdWriterProfile.AutoProfile.Id, logicalType, new DataType(typeX, typeY),
                                        (typeX == DataTypeX.NequiTime) ? 1250000 : xbase, segmentText);
      else if (m_storeConfig.Type == HdStoreType.Length)
        item.Signal = new LengthWriterSignal(s, logicalType, new DataType(typeX, typeY), xbase, segmentText);
      double pMin, pMax;
      string sCamera;
      // The two outputs of TryGetGainOffset become Gain and Offset. Only when that call fails is a
      // ScalingRange kept, and DecodeAnalog16 needs that range to turn codes into floats.
      if (DatFileHelper.TryGetGainOffset(ch, item.Format, out pMin, out pMax))
      {
        item.Signal.Gain   = pMin;
        item.Signal.Offset = pMax;
      }
      else
      {
        double pMinNe, pMaxNe;
        if (DatFileHelper.TryGetScaling(ch, item.Format, out pMin, out pMax, out pMinNe, out pMaxNe))
          item.Scaling = new ChannelItem.ScalingRange(pMin, pMax, pMinNe, pMaxNe);
      }

      // Invariant culture keeps "." as the decimal separator whatever the machine's locale, so 1.5
      // is written as "1.5".
      if (DatFileHelper.TryGetVisibleRange(ch, out pMin, out pMax))
      {
        item.Signal.AddInfoField("VISMIN", pMin.ToString(CultureInfo.InvariantCulture));
        item.Signal.AddInfoField("VISMAX", pMax.ToString(CultureInfo.InvariantCulture));
      }
      if (DatFileHelper.TryGetChannelInfo(ch, "$PDA_Camera", out sCamera))
      {
        item.Signal.AddInfoField("Camera", sCamera);
        // Videoserver is a module info field, so we can only guess...
        string sVS = null;
        QualeliaModuleReader module;
        if (m_reader.Modules.TryGetValue(chId.ModuleNumber, out module))
          module.InfoFields.TryGetValue("Capture.Videoserver", out sVS);
        // Falls back to the file-wide field Module_<n>.CaptureCAM.Videoserver; if both are
        // missing, the field is added with a null value.
        if (string.IsNullOrEmpty(sVS))
          sVS = DatFileHelper.GetInfoField(m_reader, string.Format("Module_{0}.CaptureCAM.Videoserver", chId.ModuleNumber));
        item.Signal.AddInfoField("VideoServer", sVS);
      }
      return item;
    }

    /// <summary>
    /// Sets each item's Index to its place in the returned array, and the write thread hands that
    /// index to the data factory, so m_channels must keep its order between here and the write. The
    /// cast requires every signal to be a TSignal.
    /// </summary>
    private TSignal[] CreateSignals<TSignal>()
      where TSignal : BaseWriterSignal
    {
      ushort nr = 0;
      TSignal[] signals = new TSignal[m_channels.Count];
      foreach (ChannelItem item in m_channels)
      {
        item.Index = nr;
        signals[nr++] = (TSignal)item.Signal;
      }
      return signals;
    }
    
    /// <summary>
    /// Registers each distinct module number once in the configuration, with the HashSet filtering
    /// repeats, and links every signal to its module by number.
    /// </summary>
    private void AddModuleInfoFields(HdWriterConfig conf)
    {
      if (conf == null)
        return;
      string moduleImage = null;
      var allMods = new HashSet<int>();
      foreach (ChannelItem c in m_channels)
      {
        ChannelID chId = c.Channel.GetID();
        int moduleNr = GetModuleNumber(chId);
        if (allMods.Add(moduleNr))
        {
          string moduleName = GetModuleName(chId); // module name
          conf.AddInfoField("MOD", moduleNr, moduleName);
          moduleImage = GetModuleImage(chId);
        }
        c.Signal.AddLinkedField("MOD", moduleNr);
        if (moduleImage != null)
          c.Signal.AddInfoField("MOD_T", moduleImage);
        if (chId.IsSubChannel)
        {
          // Sub-channels get a label made of module number, number in module and connector name;
          // module 5, channel 2 and connector "A" give "5.2 A".
          string subName = DatFileHelper.GetChannelInfo(c.Channel, "connectorname");
          string subModName = string.Format("{0}.{1} {2}", moduleNr, chId.NumberInModule, subName);
          c.Signal.AddInfoField("SUBMOD", subModName);
          c.Signal.AddInfoField("SUBMOD_T", "50");
        }
      }
      return;
    }

    /// <summary>
    /// Turns the channels' group and vector info fields, with keys compared without regard to case,
    /// into GRP or 2D configuration fields plus per-signal links and positions. Each kind is looked
    /// up both by number and by name.
    /// </summary>
    private void AddGroupInfoFields(HdWriterConfig conf)
    {
      if (conf == null)
        return;
      var groupMap = new Dictionary<int, GroupInfo>();
      var groupMapn = new Dictionary<string, GroupInfo>();
      var vectorMap = new Dictionary<int, GroupInfo>();
      var vectorMapn = new Dictionary<string, GroupInfo>();
      foreach (ChannelItem c in m_channels)
        foreach (var kvp in c.Channel.InfoFields)
        {
          bool isGroup = string.Compare(kvp.Key, "group", true) == 0;
          bool isVector = !isGroup && string.Compare(kvp.Key, "vector", true) == 0;
          if (isGroup || isVector)
          {
            string fld       = isGroup ? "GRP"         : "2D";
            string fldPos    = isGroup ? "GRPOS"       : "2DPOS";
            string fldName   = isGroup ? "group_name_" : "vector_name_";
            string fldImage  = "Group_imageIndex_";
            // Groups and vectors are numbered apart, so each kind has its own maps.
            var map  = isGroup ? groupMap  : vectorMap;
            var mapn = isGroup ? groupMapn : vectorMapn;
            GroupInfo group;
            int groupNr = -1, groupPos = -1;
            string[] arr = kvp.Value.Split(new char[] { '.' });
            // A value "n.p" names group n at position p. The group's name comes from the file
            // field group_name_n or vector_name_n, and its image from Group_imageIndex_n, which
            // stays -1 when that field is missing or is not a number.
            if (arr.Length == 2 && int.TryParse(arr[0], out groupNr) && int.TryParse(arr[1], out groupPos))
            {
              if (!map.TryGetValue(groupNr, out group))
              {
                string groupName = DatFileHelper.GetInfoField(m_reader, fldName + groupNr.ToString());
                conf.AddInfoField(fld, groupNr, groupName);
                int iImage = -1;
                string sImage = DatFileHelper.GetInfoField(m_reader, fldImage + groupNr.ToString());
                if (!string.IsNullOrEmpty(sImage))
                  int.TryParse(sImage, out iImage);
                group = new GroupInfo(groupNr, groupName, iImage);
                map[groupNr] = group;
                mapn[groupName] = group;
              }
            }
            else
            {
              // Any other value is the group name itself. A new name is numbered by how many names
              // the map already holds, so names are numbered in order of first appearance,
              // starting at position 0; a repeated name takes its member count as its position.
              // Example: names A, B, A give A nr 0 pos 0, B nr 1 pos 0, then A pos 1.
              string groupName = kvp.Value;
              if (!mapn.TryGetValue(groupName, out group))
              {
                groupNr = mapn.Count;
                groupPos = 0;
                conf.AddInfoField(fld, groupNr, groupName);
                group = new GroupInfo(groupNr, groupName, -1);
                map[groupNr] = group;
                mapn[groupName] = group;
              }
              else
              {
                groupNr = group.Nr;
                groupPos = group.FieldCount;
              }
            }
            c.Signal.AddLinkedField(fld, groupNr);
            c.Signal.AddInfoField(fldPos, groupPos.ToString());
            c.Signal.AddInfoField("GRP_T", group.Image.ToString());
            // Every member is counted, in numbered groups too, which keeps the next position for
            // name-only groups correct.
            group.FieldCount++;
          }
        }
      return;
    }

    /// <summary>
    /// Runs only for time stores with ImportFields set and at least one field. Each field becomes a
    /// text signal "[module:channel]" under FieldsModuleNumber, appended after the file's channel
    /// signals. An id that is already present is reported as an error, and any error here makes
    /// CreateConfig return null.
    /// </summary>
    private void AddFileInfoFieldSignals(HdWriterConfig conf)
    {
      if (m_options == null || !m_options.ImportFields || 
          m_options.Fields == null || m_options.Fields.Count <= 0)
        return;
      if (m_storeConfig.Type != HdStoreType.Time)
        return;
      TimeWriterConfig timeConfig = conf as TimeWriterConfig;
      if (timeConfig == null)
        return;

      try
      {
        timeConfig.AddInfoField("MOD", m_options.FieldsModuleNumber, m_options.FieldsModuleName);
      }
      catch
      {
        // A failure to add the module is only recorded; the loop still runs, so duplicates are
        // reported as well.
        m_summary.Errors.Add(new HdValidationMessage(HdValidationType.Error, Resources.FieldsModuleFailed));
      }

      List<TimeWriterSignal> signals = new List<TimeWriterSignal>(timeConfig.Signals);
      foreach (DatFileInfoField field in m_options.Fields)
      {
        HdSegmentText segmentText = new HdSegmentText(field.ChannelName, string.Empty, string.Empty, string.Empty);
        string signalId = string.Format("[{0}:{1}]", m_options.FieldsModuleNumber, field.ChannelNumber);
        if (signals.Exists(s => s.Id == signalId)) // matches custom field name
        {
          m_summary.Errors.Add(new HdValidationMessage(HdValidationType.Error, 
                                    string.Format(Resources.DuplicateFieldSignal, signalId, field.ChannelName)));
        }
        else
        {
          TimeWriterSignal signal = new TimeWriterSignal(signalId, HdWriterProfile.AutoProfile.Id, LogicalType.TimeText, 
                                  new DataType(DataTypeX.NequiTime, DataTypeY.String),
                                  (int)TimeSpan.FromMilliseconds(125d).Ticks, segmentText);
          signal.AddLinkedField("MOD", m_options.FieldsModuleNumber);
          signals.Add(signal);
          ChannelItem item = new ChannelItem(null);
          item.Signal = signal;
          item.InfoField = field;
          item.Format = DatDataFormat.Text;
          // Index follows the file channels: with 10 channel signals the first field gets index
          // 10, matching its place in timeConfig.Signals.
          item.Index = (ushort)(signals.Count - 1);
          m_infoChannels.Add(item);
        }
      }
      timeConfig.Signals = signals;
    }

    /// <summary>
    /// Start and end are set in two steps, so an error reading the end still keeps the start; an
    /// error reading the start leaves the result invalid, and Init rejects any invalid range.
    /// </summary>
    private TimeRangeUtc GetTimeRange()
    {
      TimeRangeUtc result = TimeRangeUtc.Invalid;
      try
      {
        result = new TimeRangeUtc(DatFileHelper.GetStartTime(m_reader).Ticks, result.StopTicks, true);
        result = new TimeRangeUtc(result.StartTicks, DatFileHelper.GetEndTime(m_reader).Ticks, true);
      }
      catch
      { /* ignore error... */ }
      return result;
    }

    /// <summary>
    /// A channel that throws while being converted is reported and skipped, so one bad channel does
    /// not stop the others. After the metadata is added, any error in the summary, including errors
    /// from before this call, makes the result null. m_storeConfig must already be set, either by
    /// BeginRead or by Init from the server.
    /// </summary>
    private HdWriterConfig CreateConfig()
    {
      m_headerVersion = DatFileHelper.GetHeaderVersion(m_reader);

      foreach (QualeliaChannelReader channel in m_reader.Channels)
      {
        QualeliaFileChannelReader fileChannel = (QualeliaFileChannelReader)channel;
        try
        {
          ChannelItem item = CreateChannelItem(fileChannel);
          if (item != null)
            m_channels.Add(item);
        }
        catch (Exception ex)
        {
          string channelId = "?";
          try 
          { 
            channelId = fileChannel.GetID().ToString(); 
          }
          catch
          {
            // ignore
          }
          m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error, 
                                    string.Format(Resources.ChannelReadFailed, channelId, ex.Message)));
        }
      }
      HdWriterConfig conf = null;
      if (m_storeConfig.Type == HdStoreType.Time)
        conf = new TimeWriterConfig(m_origin, m_storeId, CreateSignals<TimeWriterSignal>(),
                          new HdWriterProfile[0], m_reader.StartTime.Ticks, true);
      else if (m_storeConfig.Type == HdStoreType.Length)
        conf = new LengthWriterConfig(m_origin, m_storeId, CreateSignals<LengthWriterSignal>(),
                          m_reader.StartTime.Ticks, true);
                  
      if (conf == null)
        m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error, Resources.UnsupportedStoreType));
      else
      { 
        AddModuleInfoFields(conf);
        AddGroupInfoFields(conf);
      }
      AddFileInfoFieldSignals(conf);

      if (m_summary.Errors.Count > 0)
        conf = null;
      if (conf != null)
      {
        conf.Username = m_username;
        conf.Password = m_password;
      }

      return conf;
    }
    
//------------------------------------------------------------------------------

    public static TimeRangeUtc ReadTimeRangeFromHeader(UncPath datPath, string datName)
    {
      // Reads only the short header, without opening a reader; a busy file, a missing header or
      // any error gives TimeRangeUtc.Invalid.
      TimeRangeUtc result = TimeRangeUtc.Invalid;
      try
      {
        QualeliaShortFileInfo info = QualeliaFileReader.ReadShortFileInfo(Path.Combine(datPath.Dir, datName));
        if (info != null && !info.FileIsBusy)
        {
          long utcOffset = info.UtcOffset;
          // Without a stored offset, the local zone's offset at the start time is used. Example:
          // an offset of 60 minutes is 60 × 600,000,000 = 36,000,000,000 ticks, so both times move
          // back one hour to UTC.
          if (!info.UtcOffsetValid)
            utcOffset = (long)(info.StartTime - info.StartTime.ToUniversalTime()).TotalMinutes;
          long offsetTicks = utcOffset * TimeSpan.TicksPerMinute;
          return new TimeRangeUtc(info.StartTime.Ticks - offsetTicks, info.EndTime.Ticks - offsetTicks, true);
        }
      }
      catch (Exception ex)
      {
        garroVik.DebugFormat("DatFileWriter.ReadHeader failed: {0}", ex);
      }
      return result;
    }

    /// <summary>
    /// Opens the file for reading its configuration only; the caller supplies the store type
    /// instead of it being fetched from the server. The reader object and any reusable
    /// configuration are kept. Errors go into the summary rather than being thrown; ReadInfoFields
    /// and ReadConfig then read from this file, and EndRead closes it.
    /// </summary>
    public void BeginRead(UncPath datPath, string datName, string datPwd,
                          HdStoreId storeId, HdStoreType storeType, bool connectUncShare = true)
    {
      if (m_bucket == null)
        throw new ObjectDisposedException("DatFileWriter");
      if (IsWriting())
        throw new InvalidOperationException("Write in progress");

      CloseFile(false);
      ClearState(false);
      
      m_storeId = storeId;
      m_summary = new HdWriterSummary(m_origin, storeId);
      m_storeConfig = new HdStoreConfig(storeId.StoreName, storeType);
      OpenFile(datPath, datName, datPwd, connectUncShare);
    }

    /// <summary>
    /// Reads the Info Fields out of the freshly opened .dat$ file.
    /// Does not close the file afterwards.
    /// </summary>
    /// <returns>Info Field collection.</returns>
    public Dictionary<string, string> ReadInfoFields()
    {
      // The first value seen for a key wins; with no file open, or on a read error, the result is
      // empty or holds what was read so far.
      var result = new Dictionary<string, string>();
      try
      {
        foreach (KeyValuePair<string, string> kvp in m_reader.InfoFields)
        {
          if (!result.ContainsKey(kvp.Key))
            result.Add(kvp.Key, kvp.Value);
        }
      }
      catch
      {
        // fail silently
      }
      return result;
    }

    // Die Konfigurationskomponente ruft diese Methode zur Erstellung
    // des Speicher-Konfigurationsobjektes auf.
    public HdWriterConfig ReadConfig(DatFileWriterOptions options = null)
    {
      // Options are stored before building because CreateConfig reads module offsets and field
      // imports from them; any exception, like any recorded error, yields null.
      m_options = options;
      try
      {
        return CreateConfig();
      }
      catch
      {
        // fail silently
      }
      return null;
    }

    /// <summary>
    /// Closes the file and the share but keeps the reader object and any reusable writer
    /// configuration.
    /// </summary>
    public void EndRead()
    {
      CloseFile(false);
      ClearState(false);
    }

    /// <summary>
    /// Prepares one import: opens the file, checks its time range, finds the target store on the
    /// server, builds the configuration, and then either reuses the previous writer or validates a
    /// new configuration in the bucket. Each step runs only if no earlier step recorded an error.
    /// On any result other than Successful, the file, reader and configuration are dropped, so
    /// Write then throws "Not initialized".
    /// </summary>
    public HdWriterReport Init(UncPath datPath, string datName, string datPwd,
                                HdStoreId storeId, string username, string password,
                                DatFileWriterOptions options,
                                bool remainOpen = false, bool waitFlush = false,
                                bool connectUncShare = true,
                                HdValidatorMulti validator = null)
    {
      if (m_bucket == null)
        throw new ObjectDisposedException("DatFileWriter");
      if (IsWriting())
        throw new InvalidOperationException("Write in progress");

      m_abort = false;
      m_writeBytes = 0;
      m_bufferPct = 0;
      m_exception = null;
      CloseFile(false);
      ClearState(!m_reuseConfig); // only clear config if we cannot reuse it

      m_storeId = storeId;
      m_username = username;
      m_password = password;
      m_options = options;
      m_flushing = false;
      m_remainOpen = remainOpen;
      m_waitFlush = waitFlush;
      m_summary = new HdWriterSummary(m_origin, storeId);

      try
      {
        OpenFile(datPath, datName, datPwd, connectUncShare);
      }
      catch (Exception ex)
      {
        garroVik.DebugFormat("Unexpected error: {0}", ex);
        m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error,
                                  string.Format(Resources.UnexpectedError, ex.Message)));
      }
      if (m_summary.Errors.Count == 0)
      {
        var range = GetTimeRange();
        if (!range.IsValid())
        {
          garroVik.DebugFormat("Invalid data range: {0}", range);
          m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error, Resources.InvalidTimeRange));
        }
      }

      if (m_summary.Errors.Count == 0)
      {
        using (var c = new HdServerConnection(storeId.ServerHost, storeId.ServerPort, true))
        {
          var stores = c.GetStoreConfigs();
          if (stores == null)
          {
            garroVik.DebugFormat("Cannot retrieve store configuration");
            m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error, Resources.StoreConfigUnavailable));
          }
          else
          {
            // The store is matched by name only; its type decides between time and length handling
            // in CreateConfig.
            m_storeConfig = Array.Find<HdStoreConfig>(stores, delegate(HdStoreConfig item) { return item.Name == storeId.StoreName; });
            if (m_storeConfig == null)
            {
              garroVik.DebugFormat(string.Format("Unkown destination store: {0}", storeId));
              m_summary.AddMessage(new HdValidationMessage(HdValidationType.Error, string.Format(Resources.UnknownStore, storeId)));
            }
          }
        }
      }

      if (m_summary.Errors.Count == 0)
      {
        // Reuse needs a writer left over from an earlier write made with remainOpen.
        m_reuseConfig &= m_writer != null;

        var config = CreateConfig();
        // A configuration that differs drops the old writer and the bucket's contents, so a fresh
        // configuration is validated below.
        if (m_reuseConfig && config != null && !m_writer.Config.Equals(config, true))
        {
          m_reuseConfig = false;
          m_bucket.Dispose();
          m_writer = null;
        }

        if (m_reuseConfig)
        {
          // Nothing is revalidated when reusing; the summary only records whether the new
          // configuration could be built.
          m_summary.Activatable = (config != null); 
        }
        else
        {
          if (config == null)
            config = CreateConfig();
          if (config != null)
          {
            // SetConfig returns the updated summary; validation messages pass through the given
            // validator, or through one that ignores them.
            m_bucket.StartConfig();
            if (validator == null)
              validator = new HdValidatorMulti(HdValidationMessage.Ignore);
            m_summary = m_bucket.SetConfig(config, m_summary, validator) as HdWriterSummary;

            int passes = 0;
            // Conflicts are settled by accepting every suggestion and validating again. The loop
            // ends when the result is clean, or after more than 4 passes with conflicts still
            // left.
            while (m_summary.Result == WriterConfigResult.Conflict ||
                    (m_summary.Result == WriterConfigResult.Warning && m_summary.HasInfoConflicts()))
            {
              foreach (HdWriterConflict conflict in m_summary.Conflicts)
                conflict.Solution = HdWriterSolution.AcceptSuggestion;
              m_summary = m_bucket.SetConfig(config, m_summary, validator) as HdWriterSummary;
              passes++;
              if (m_summary.Conflicts.Count == 0 || passes > 4)
                break;
            }
            m_bucket.EndConfig();
          }
        }
      }

      HdWriterReport report = m_summary.CreateReport();
      if (m_summary.Result != WriterConfigResult.Successful)
      {
        CloseFile(true);
        ClearState(true);
      }
      return report;
    }

    /// <summary>
    /// True while either worker thread is alive; the public methods use it to refuse a second
    /// write, or an Init during a write.
    /// </summary>
    public bool IsWriting()
    {
      return ((m_readThread != null && m_readThread.IsAlive) || (m_writeThread != null && m_writeThread.IsAlive));
    }

    public long WriteBytes { get { return m_writeBytes; } }
    public int WriteBufferPct { get { return m_bufferPct; } }
    public bool IsFlushing() { return m_flushing; }
    public Bitrate WriteThroughput 
    { 
      get 
      { 
        if (m_writer != null) 
          return m_writer.Throughput; 
        return Bitrate.Zero; 
      } 
    }

    /// <summary>
    /// Keeps only the first error set and ignores later ones, so after AbortWrite the abort message
    /// stays even if a worker fails afterwards.
    /// </summary>
    public Exception Exception
    {
      get { return m_exception; }
      private set { if (m_exception == null) m_exception = value; }
    }

    /// <summary>
    /// Blocking form of WriteAsync: it polls every 50 ms until both threads end, then rethrows the
    /// first recorded error.
    /// </summary>
    public void Write()
    {
      if (m_bucket == null)
        throw new ObjectDisposedException("DatFileWriter");
      if (m_reader == null)
        throw new InvalidOperationException("Not initialized");
      if (IsWriting())
        throw new InvalidOperationException("Write already in progress");
      WriteAsync();
      while (IsWriting())
        Thread.Sleep(50);
      if (m_exception != null)
        throw m_exception;
    }

    /// <summary>
    /// Both threads are created before either starts, and each then waits for the other through the
    /// ready events.
    /// </summary>
    public void WriteAsync()
    {
      if (m_bucket == null)
        throw new ObjectDisposedException("DatFileWriter");
      if (m_reader == null)
        throw new InvalidOperationException("Not initialized");
      if (IsWriting())
        throw new InvalidOperationException("Write already in progress");
      try
      {
        m_readThread = new Thread(ReadThread);
        m_readThread.Name = "DatFileWriter.Read";
        m_writeThread = new Thread(WriteThread);
        m_writeThread.Name = "DatFileWriter.Write";
        m_readReady.Reset();
        m_writeReady.Reset();
        m_readThread.Start();
        m_writeThread.Start();
      }
      catch (Exception ex)
      {
        // If starting fails after one thread is already running, setting both events releases it
        // from its wait, and m_abort makes it stop.
        m_abort = true;
        m_readReady.Set();
        m_writeReady.Set();
        Exception = ex;
        CloseFile(true);
        ClearState(true);
      }
    }

    /// <summary>
    /// Sets the stop flag, releases both start events and records the abort error, then waits in 50
    /// ms steps until both threads have ended.
    /// </summary>
    public void AbortWrite()
    {
      if (m_bucket == null)
        throw new ObjectDisposedException("DatFileWriter");
      if (!IsWriting())
        throw new InvalidOperationException("Cannot abort because write is not in progress");
      m_abort = true;
      m_readReady.Set();
      m_writeReady.Set();
      Exception = new Exception("Operation aborted");
      while (IsWriting())
        Thread.Sleep(50);
    }

//------------------------------------------------------------------------------
// these are the reading and writing worker functions (run in dedicated threads)

    private unsafe Blob CreateDummyBlob(DataType type, Blob blob)
    {
      // A negative Count marks a placeholder blob. The count is turned into a byte count, and the
      // blob is filled with a repeated value for the Y type: NaN for float and double, and false
      // or zero for the other types. A blob too small for the count is swapped for a larger one
      // from the pool.
      blob.Count = -blob.Count;
      if (blob.Count > blob.Bytes.Length)
      {
        m_pool.Release(blob);
        blob = m_pool.Acquire(blob.Count, false);
      }
      byte[] dummy = null;
      if (type.Y == DataTypeY.Float)
        dummy = BitConverter.GetBytes(float.NaN);
      else if (type.Y == DataTypeY.Double)
        dummy = BitConverter.GetBytes(double.NaN);
      else if (type.Y == DataTypeY.Bool)
        dummy = BitConverter.GetBytes(false);
      else if (type.Y == DataTypeY.Int16)
        dummy = BitConverter.GetBytes((short)0);
      else if (type.Y == DataTypeY.Int32)
        dummy = BitConverter.GetBytes(0);
      else if (type.Y == DataTypeY.Int64)
        dummy = BitConverter.GetBytes((long)0);
      // The pattern repeats up to the end and may stop mid-value, so a float blob of 10 bytes gets
      // two full NaNs and the first 2 bytes of a third.
      fixed (byte* pDummy = dummy)
      {
        fixed (byte* pBlob = blob.Bytes)
        {
          byte* dst = pBlob;
          byte* end = dst + blob.Count;
          while (dst < end)
            for (int i = 0; i < dummy.Length && dst < end; ++i)
              *dst++ = pDummy[i];
        }
      }
      return blob;
    }

    /// <summary>
    /// The block start is the file start plus the reader's offset, or 0 for a non-equidistant
    /// reader. An empty blob is returned to the pool and nothing is queued.
    /// </summary>
    private void ReadEquiBlock(ChannelItem item)
    {
      long offset = 0;
      if (!item.Reader.IsNonEquidistant())
        offset = m_startTicks + item.Reader.Offset;
      EquiTime et = new EquiTime(offset, item.Reader.Period);
      Blob bl = item.Reader.ReadBlob(m_pool);
      if (bl.Count == 0)
      {
        m_pool.Release(bl);
        return; // should not happen...
      }
      if (bl.Count < 0) // this is a dummy blob ==> fill with NaN's etc
        bl = CreateDummyBlob(item.Signal.TypeData, bl);
      lock (m_lock)
      {
        // Capacity rather than Count is added, so that the write thread can subtract the same
        // amount when it dequeues.
        m_queueSize += bl.Bytes.Length;
        m_queue.Enqueue(new EquiDataBlock(item, et, bl));
      }
    }

    /// <summary>
    /// Queues the raw sample records with the block's start time; the write thread later turns
    /// their own offsets into time deltas in EncodeRle3.
    /// </summary>
    private void ReadNequiBlock(ChannelItem item)
    {
      Blob bl = item.Reader.ReadBlob(m_pool);
      if (bl.Count == 0)
      {
        m_pool.Release(bl);
        return; // should not happen...
      }
      long time = m_startTicks + item.Reader.TimeOffset;
      lock (m_lock)
      {
        m_queueSize += bl.Bytes.Length;
        m_queue.Enqueue(new NequiDataBlock(item, time, bl));
      }
    }

    /// <summary>
    /// Moves a channel's buffered text values and times into one queued block. That happens on a
    /// final call when anything is buffered, or otherwise once both together exceed half of
    /// BlobSize, which is 8,192 bytes. Clearing item.Text makes the next value start a new buffer
    /// at its own time.
    /// </summary>
    private unsafe void FlushText(ChannelItem item, bool final)
    {
      if (item.Text == null)
        return;
      bool flush = false;
      NequiTime times = item.Text.Times;
      RLEncoder<RunString, string> values = item.Text.Values;
      if (final)
        flush = times.ByteSize + values.ByteSize > 0;
      else
        flush = times.ByteSize + values.ByteSize > BlobSize / 2;
      if (flush)
      {
        Blob bl = m_pool.Acquire(values.ByteSize, false);
        bool overflow = false;
        fixed (byte* pb = bl.Bytes)
        {
          byte* qb = pb;
          values.Serialize(ref qb, ref overflow);
        }
        lock (m_lock)
        {
          m_queueSize += bl.Bytes.Length;
          m_queue.Enqueue(new NequiDataBlock(item, times, bl));
        }
        item.Text = null;
      }
    }

    /// <summary>
    /// Reads one text sample, drops one trailing zero byte, and decodes it as UTF-8 or, for other
    /// text formats, with the system's default code page. Empty text is kept only while the reader
    /// has more data, and a value earlier than the last buffered one is dropped. The blob is always
    /// returned to the pool, and the rest is flushed once the reader is exhausted.
    /// </summary>
    private unsafe void ReadTextBlock(ChannelItem item)
    {
      Blob bl = item.Reader.ReadBlob(m_pool);
      if (bl.Count > 0)
      {
        string text = string.Empty;
        long time = m_startTicks + item.Reader.TimeOffset;
        if (bl.Bytes[bl.Count - 1] == 0)
          bl.Count--;
        fixed (byte* pb = bl.Bytes)
        {
          if (item.Format == DatDataFormat.TextUtf8)
            text = new string((sbyte*)pb, 0, bl.Count, Encoding.UTF8);
          else
            text = new string((sbyte*)pb, 0, bl.Count);
        }
        if (item.Reader.HasData() || !string.IsNullOrEmpty(text))
        {
          if (item.Text == null)
          {
            item.Text = new ChannelItem.TextBuffer(time);
            item.Text.Values.Add(text);
          }
          else
          {
            // Times are stored as deltas from the last kept value: with that value at 1,000 ticks,
            // a value at 1,500 adds 500.
            long delta = time - item.Text.LastTime;
            if (delta >= 0)
            {
              item.Text.Times.Offsets.Add(delta);
              item.Text.Values.Add(text);
              item.Text.LastTime = time;
            }
          }
          FlushText(item, false);
        }
      }
      m_pool.Release(bl);
      if (!item.Reader.HasData())
        FlushText(item, true);
    }

    /// <summary>
    /// Emits a single text value at the file start time, taken from the file info field that the
    /// option names; a missing field emits nothing.
    /// </summary>
    private void ReadInfoFieldValue(ChannelItem item)
    {
      string value;
      if (!m_reader.InfoFields.TryGetValue(item.InfoField.Key, out value))
        return;
      long time = m_startTicks;
      item.Text = new ChannelItem.TextBuffer(time);
      item.Text.Values.Add(value);
      FlushText(item, true);
    }

    /// <summary>
    /// Producer side: builds a reader for each channel, then reads the next block from whichever
    /// pending channel sorts first, putting it back while it has data, so the channels advance
    /// interleaved. The file is closed in finally, so it is closed after every write, whether or
    /// not the write succeeded.
    /// </summary>
    private void ReadThread()
    {
      try
      {
        m_readReady.Set();
        m_writeReady.WaitOne();

        SortedSet<ChannelItem> pending = new SortedSet<ChannelItem>();
        foreach (ChannelItem item in m_channels)
        {
          item.Reader = new ChannelDataReader(item.Channel);
          item.Reader.Init(item.Signal.TypeData.X);
          if (item.Reader.HasData())
            pending.Add(item);
        }
        // Set before any block is read, because every block time is built from it.
        m_startTicks = DatFileHelper.GetStartTime(m_reader).Ticks;
        long bufferEnd = 0;
        ChannelItem current = pending.Count == 0 ? null : pending.Min;
        long fileLength = m_stream.Length;
        long bufferLength = m_readBuffer.Length;

        while (current != null && !m_abort)
        {
          // Back-pressure: at or above MaxQueueSize the thread waits in 5 ms steps for the writer
          // to drain the queue.
          if (m_queueSize < MaxQueueSize)
          {
            // current is pending.Min, so this removes it; it is added back after the read, so its
            // new position is sorted in again.
            pending.Remove(pending.Min);
            long position = current.Reader.FilePosition;
            // The 256 KiB buffer is refilled from the channel's position when the next BlobSize
            // bytes would pass the buffer's end and a full buffer still fits before the end of the
            // file.
            if (position + BlobSize > bufferEnd && fileLength >= position + bufferLength)
            {
              m_stream.Seek(position, SeekOrigin.Begin);
              m_stream.Read(m_readBuffer, 0, m_readBuffer.Length);
              bufferEnd = m_stream.Position;
            }
            if (current.Signal.TypeData.X == DataTypeX.EquiTime)
              ReadEquiBlock(current);
            else if (current.Signal.TypeData.X == DataTypeX.NequiTime)
            {
              if (current.Signal.TypeData.Y.IsString())
                ReadTextBlock(current);
              else
                ReadNequiBlock(current);
            }
            if (current.Reader.HasData())
              pending.Add(current);
            else
              current.Reader.Close();
            current = pending.Count == 0 ? null : pending.Min;
          }
          else
            Thread.Sleep(5);
        }
        // Info-field values are queued last, after every data channel is exhausted.
        if (m_infoChannels.Count > 0 && !m_abort)
        {
          foreach (ChannelItem item in m_infoChannels)
            ReadInfoFieldValue(item);
        }
      }
      catch (COMException)
      {
        m_abort = true;
        Exception = new Exception(Resources.FileReadFailed);
      }
      catch (Exception ex)
      {
        m_abort = true;
        Exception = ex;
      }
      finally
      {
        CloseFile(true);
      }
    }

    /// <summary>
    /// Each 16-bit word holds a count in its low 14 bits and the value in its top two bits, true
    /// only when both bits are set. Counts above RunBool.MaxRunCount are split into full runs plus
    /// a remainder. Example: 0xC005 gives 5 true and 0x4005 gives 5 false. The encoded result
    /// replaces the block's blob.
    /// </summary>
    private unsafe void DecodeDigitalRuns(DataBlock block)
    {
      m_boolEncoder.Clear();
      int lim;
      bool value;
      Blob bl;
      fixed (byte* pb = block.Blob.Bytes)
      {
        ushort* pu = (ushort*)(pb + block.Blob.Offset);
        ushort* ends = pu + block.Blob.Count / 2;
        for (; pu < ends; pu++)
        {
          lim = *pu & 0x3FFF;
          value = (*pu & 0xC000) == 0xC000;
          for (; lim > RunBool.MaxRunCount; lim -= RunBool.MaxRunCount)
            m_boolEncoder.Add(new RunBool(RunBool.MaxRunCount, value));
          if (lim > 0)
            m_boolEncoder.Add(new RunBool((byte)lim, value));
        }
      }
      bl = m_pool.Acquire(m_boolEncoder.ByteSize, false);
      bool overflow = false;
      fixed (byte* qb = bl.Bytes)
      {
        byte* pq = qb + bl.Offset;
        m_boolEncoder.Serialize(ref pq, ref overflow);
      }
      m_pool.Release(block.Blob);
      block.Blob = bl;
    }

    /// <summary>
    /// Turns signed 16-bit codes into floats: code + 32768 is scaled across 65535 steps of the
    /// range, so -32768 gives Min and 32767 gives Max. A set lowest bit selects the odd range and
    /// is cleared first. The counted format reads 3-byte records of a count byte followed by the
    /// code, while the plain format uses a count of 1; a partial record at the end is ignored.
    /// </summary>
    private unsafe void DecodeAnalog16(DataBlock block)
    {
      int code;
      float value;
      byte count = 1;
      DatDataFormat format = block.Item.Format;
      ChannelItem.ScalingRange scaling = block.Item.Scaling;
      double step = (scaling.Max - scaling.Min) / 65535d;
      double oddStep = (scaling.OddMax - scaling.OddMin) / 65535d;
      m_floatEncoder.Clear();
      Blob bl;
      fixed (byte* pb = block.Blob.Bytes)
      {
        byte* pu = pb + block.Blob.Offset;
        byte* ends = pu + block.Blob.Count;
        while (ends - pu >= ((format == DatDataFormat.Analog16) ? 2 : 3))
        {
          if (format == DatDataFormat.Analog16)
            code = *((short*)pu);
          else
          {
            count = *pu;
            code = *((short*)(pu + 1));
          }

          // Example with Min 0 and Max 65535: code 100 gives 0 + 32868 × 1 = 32868, while code 101
          // uses OddMin and OddMax with code 100.
          if ((code & 0x0001) != 0)
          {
            code ^= 0x0001;
            value = (float)(scaling.OddMin + (code + 0x00008000) * oddStep);
          }
          else
            value = (float)(scaling.Min + (code + 0x00008000) * step);
          m_floatEncoder.Add(new RunFloat(count, value));
          pu += ((format == DatDataFormat.Analog16) ? 2 : 3);
        }
      }
      bl = m_pool.Acquire(m_floatEncoder.ByteSize, false);
      bool overflow = false;
      fixed (byte* qb = bl.Bytes)
      {
        byte* pq = qb + bl.Offset;
        m_floatEncoder.Serialize(ref pq, ref overflow);
      }
      m_pool.Release(block.Blob);
      block.Blob = bl;
    }

    /// <summary>
    /// Treats the data as 5-byte records and keeps only the low 7 bits of each record's first byte.
    /// </summary>
    private unsafe void ClearRunFlags(DataBlock block)
    {
      fixed (byte* pb = block.Blob.Bytes)
      {
        byte* pu = pb + block.Blob.Offset;
        for (byte* ends = pu + block.Blob.Count; pu < ends; pu += 5)
          *pu = (byte)(*pu & 0x7F);
      }
    }

    /// <summary>
    /// Expands packed records into plain ones made of a count byte plus a size-byte value. A head
    /// with its top bit set carries n following values, each becoming a run of 1; head 0x7F carries
    /// one value and a 16-bit repeat count; any other head is itself a count before one value. A
    /// first pass sums the output length and stops at a truncated record; if no packed record
    /// occurs, the blob is left unchanged.
    /// </summary>
    private unsafe void UnpackRuns(DataBlock block, int size)
    {
      int length = 0;
      bool packed = false;
      fixed (byte* pb = block.Blob.Bytes)
      {
        byte* pu = pb + block.Blob.Offset;
        byte* ends = pu + block.Blob.Count;
        while (pu < ends)
        {
          byte head = *pu;
          if ((head & 0x80) != 0)
          {
            int n = head & 0x7F;
            // Example with size 2: head 0x83 is followed by three 2-byte values, 7 bytes in, and
            // becomes three runs of 1, 9 bytes out.
            if (ends - pu < 1 + (long)n * size)
              break;
            packed = true;
            length += n * (size + 1);
            pu += 1 + n * size;
          }
          else if (head == 0x7F)
          {
            if (ends - pu < size + 3)
              break;
            packed = true;
            int n = *((ushort*)(pu + 1 + size));
            // Repeats are split into runs of at most 255, so n = 600 gives runs of 255, 255 and
            // 90, and (600 + 254) / 255 = 3.
            length += (n + 254) / 255 * (size + 1);
            pu += size + 3;
          }
          else
          {
            if (ends - pu < size + 1)
              break;
            length += size + 1;
            pu += size + 1;
          }
        }
        // Copying stops where the scan stopped, so a truncated last record is left out.
        ends = pu;
        if (!packed)
          return;

        Blob bl = m_pool.Acquire(length, false);
        fixed (byte* qb = bl.Bytes)
        {
          byte* dst = qb + bl.Offset;
          byte* src = pb + block.Blob.Offset;
          while (src < ends)
          {
            byte head = *src;
            if ((head & 0x80) != 0)
            {
              int n = head & 0x7F;
              src++;
              for (int i = 0; i < n; i++, dst += size, src += size)
              {
                *dst++ = 1;
                switch (size)
                {
                case 2: *((short*)dst) = *((short*)src); break;
                case 4: *((int*)dst)   = *((int*)src);   break;
                case 8: *((long*)dst)  = *((long*)src);  break;
                }
              }
            }
            else if (head == 0x7F)
            {
              int n = *((ushort*)(src + 1 + size));
              src++;
              for (; n >= 255; dst += size, n -= 255)
              {
                *dst++ = 255;
                switch (size)
                {
                case 2: *((short*)dst) = *((short*)src); break;
                case 4: *((int*)dst)   = *((int*)src);   break;
                case 8: *((long*)dst)  = *((long*)src);  break;
                }
              }
              if (n > 0)
              {
                *dst++ = (byte)n;
                switch (size)
                {
                case 2: *((short*)dst) = *((short*)src); break;
                case 4: *((int*)dst)   = *((int*)src);   break;
                case 8: *((long*)dst)  = *((long*)src);  break;
                }
                dst += size;
              }
              // Skips the value and its 16-bit count; together with the head byte skipped above,
              // that is 1 + size + 2 bytes, as the first pass counted.
              src += size + 2;
            }
            else
            {
              *dst++ = *src++;
              switch (size)
              {
              case 2: *((short*)dst) = *((short*)src); break;
              case 4: *((int*)dst)   = *((int*)src);   break;
              case 8: *((long*)dst)  = *((long*)src);  break;
              }
              dst += size;
              src += size;
            }
          }
        }
        m_pool.Release(block.Blob);
        block.Blob = bl;
      }
    }

    /// <summary>
    /// Words with both top bits set are bit vectors: bits 10 to 13 give how many low bits are used,
    /// read from the highest used bit down, and equal neighbours merge into runs. Other words are
    /// counted runs whose value is true only when the top bits are 01, unlike the digital-runs
    /// format.
    /// </summary>
    private unsafe void DecodeDigitalVectors(DataBlock block)
    {
      m_boolEncoder.Clear();
      int lim;
      bool value;
      Blob bl;
      ushort mask;
      RunBool run;
      fixed (byte* pb = block.Blob.Bytes)
      {
        ushort* pu = (ushort*)(pb + block.Blob.Offset);
        ushort* ends = pu + block.Blob.Count / 2;
        for (; pu < ends; pu++)
        {
          if (((*pu >> 14) & 3) == 3)
          { // vector
            // Example: a vector word with a count of 4 and low bits 1001 gives runs of 1 true, 2
            // false and 1 true.
            lim = (*pu >> 10) & 15;
            mask = (ushort)(1 << (lim - 1));
            run = new RunBool(1, (*pu & mask) != 0);
            mask >>= 1;
            for (; mask != 0; mask >>= 1)
            {
              value = (*pu & mask) != 0;
              if (value == run.Value)
                run.Count++;
              else
              {
                m_boolEncoder.Add(run);
                run = new RunBool(1, value);
              }
            }
            m_boolEncoder.Add(run);
          }
          else
          {
            lim = *pu & 0x3FFF;
            value = (*pu & 0xC000) == 0x4000;
            for (; lim > RunBool.MaxRunCount; lim -= RunBool.MaxRunCount)
              m_boolEncoder.Add(new RunBool(RunBool.MaxRunCount, value));
            if (lim > 0)
              m_boolEncoder.Add(new RunBool((byte)lim, value));
          }
        }
      }
      bl = m_pool.Acquire(m_boolEncoder.ByteSize, false);
      bool overflow = false;
      fixed (byte* qb = bl.Bytes)
      {
        byte* pq = qb + bl.Offset;
        m_boolEncoder.Serialize(ref pq, ref overflow);
      }
      m_pool.Release(block.Blob);
      block.Blob = bl;
    }

    private static long MicrosecondsToTicks(uint value)
    {
      // This works in long, so deltas above about 429 s (uint.MaxValue / 10 microseconds) do not
      // wrap around.
      return value * 10L;
    }

    /// <summary>
    /// Reads fixed-size records of a 32-bit offset and a value. Each positive change of offset is
    /// scaled by MicrosecondsToTicks and appended to the block's times, and every value goes to an
    /// Rle3 encoder of the matching type. The signal's type is switched to the Rle3 form so the
    /// factory receives the matching type; for a type not covered here, the blob is left unchanged.
    /// </summary>
    private unsafe void EncodeRle3(NequiDataBlock block)
    {
      IRLEncoder encoder = null;
      // last starts at 0 for each block, so the first record's offset counts as its delta from the
      // block start time. Example: offsets 0, 20, 20, 50 add deltas of 200 and 300 ticks, and the
      // repeated 20 adds none.
      uint last = 0;
      uint delta;
      Blob bl;
      bool overflow;
      int written;
      fixed (byte* pb = block.Blob.Bytes)
      {
        DataTypeY typeY = block.Item.Signal.TypeData.Y;
        if (typeY.IsFloat())
        {
          NeFloat* pu = (NeFloat*)pb;
          Rle3Encoder_float rle = new Rle3Encoder_float(block.Blob.Bytes.Length / sizeof(NeFloat));
          encoder = rle;
          // The loop ends before any record that would run past Count, so a partial record is
          // ignored.
          for (; (byte*)(pu + 1) - pb <= block.Blob.Count; pu++)
          {
            delta = pu->Offset - last;
            if (delta > 0)
              block.Times.Offsets.Add(MicrosecondsToTicks(delta));
            last = pu->Offset;
            rle.Add(pu->Value);
          }
          block.Item.Signal.TypeData = new DataType(DataTypeX.NequiTime, DataTypeY.Rle3Float);
        }
        else if (typeY.IsDouble())
        {
          NeDouble* pu = (NeDouble*)pb;
          Rle3Encoder_double rle = new Rle3Encoder_double(block.Blob.Bytes.Length / sizeof(NeDouble));
          encoder = rle;
          for (; (byte*)(pu + 1) - pb <= block.Blob.Count; pu++)
          {
            delta = pu->Offset - last;
            if (delta > 0)
              block.Times.Offsets.Add(MicrosecondsToTicks(delta));
            last = pu->Offset;
            rle.Add(pu->Value);
          }
          block.Item.Signal.TypeData = new DataType(DataTypeX.NequiTime, DataTypeY.Rle3Double);
        }
        else if (typeY.IsInt16())
        {
          NeInt16* pu = (NeInt16*)pb;
          Rle3Encoder_short rle = new Rle3Encoder_short(block.Blob.Bytes.Length / sizeof(NeInt16));
          encoder = rle;
          for (; (byte*)(pu + 1) - pb <= block.Blob.Count; pu++)
          {
            delta = pu->Offset - last;
            if (delta > 0)
              block.Times.Offsets.Add(MicrosecondsToTicks(delta));
            last = pu->Offset;
            rle.Add(pu->Value);
          }
          block.Item.Signal.TypeData = new DataType(DataTypeX.NequiTime, DataTypeY.Rle3Int16);
        }
        else if (typeY.IsInt32())
        {
          NeInt32* pu = (NeInt32*)pb;
          Rle3Encoder_int rle = new Rle3Encoder_int(block.Blob.Bytes.Length / sizeof(NeInt32));
          encoder = rle;
          for (; (byte*)(pu + 1) - pb <= block.Blob.Count; pu++)
          {
            delta = pu->Offset - last;
            if (delta > 0)
              block.Times.Offsets.Add(MicrosecondsToTicks(delta));
            last = pu->Offset;
            rle.Add(pu->Value);
          }
          block.Item.Signal.TypeData = new DataType(DataTypeX.NequiTime, DataTypeY.Rle3Int32);
        }
        else if (typeY.IsBool())
        {
          NeBool* pu = (NeBool*)pb;
          Rle3Encoder_bool rle = new Rle3Encoder_bool(block.Blob.Bytes.Length / sizeof(NeBool));
          encoder = rle;
          for (; (byte*)(pu + 1) - pb <= block.Blob.Count; pu++)
          {
            delta = pu->Offset - last;
            if (delta > 0)
              block.Times.Offsets.Add(MicrosecondsToTicks(delta));
            last = pu->Offset;
            rle.Add(pu->Value);
          }
          block.Item.Signal.TypeData = new DataType(DataTypeX.NequiTime, DataTypeY.Rle3Bool);
        }
      }
      if (encoder == null)
        return;
      bl = m_pool.Acquire(encoder.ByteSize, false);
      encoder.Serialize(bl.Bytes, bl.Offset, out overflow, out written);
      m_pool.Release(block.Blob);
      block.Blob = bl;
    }

    /// <summary>
    /// Consumer side: activates a new writer unless the previous one is reused, then dequeues
    /// blocks, decodes them by file format and collects them in the time factory. It writes
    /// whenever the factory holds more than 65,536 bytes, and writes the rest at the end. At exit
    /// it logs the outcome, clears the factories and keeps the writer only when remainOpen was set
    /// and no error occurred.
    /// </summary>
    private void WriteThread()
    {
      try
      {
        m_writeReady.Set();
        m_readReady.WaitOne();
        if (!m_abort)
        {
          if (m_readThread.IsAlive || m_queue.Count > 0)
          {
            if (!m_reuseConfig)
            {
              m_bucket.StartCreate();
              m_writer = m_bucket.CreateWriter(m_summary, true, new HdValidatorMulti(HdValidationMessage.Ignore)) as StoreWriter;
              m_bucket.EndCreate();
            }
          }
        }
        // A missing writer, or one that is not running (a reused one included), ends the write
        // with an error.
        if (m_writer == null || m_writer.Status != HdWriterStatus.Running)
          throw new Exception("Failed to activate writer configuration");
        m_writer.AddMessage(new HdValidationMessage(HdValidationType.Information, string.Format("start import '{0}'", m_fileName)));
        bool dequeued;
        DataTypeX typeX;
        DatDataFormat format;
        DataBlock block = null;

        if (m_storeConfig.Type == HdStoreType.Time)
        {
          // Factories are created once and kept; only their contents are cleared at the end of
          // each write.
          if (m_timeFactory == null)
          {
            m_timeFactory = new TimeDataFactory(m_pool);
            m_timeFactory.EquiMode = TimeDataFactory.EquiAddMode.Merge;
            m_timeFactory.Version = m_writer.WriteVersion;
          }
        }
        else if (m_storeConfig.Type == HdStoreType.Length)
        {
          if (m_lengthFactory == null)
          {
            m_lengthFactory = new LengthDataFactory(m_pool);
            m_lengthFactory.Version = m_writer.WriteVersion;
          }
        }
        else
          throw new Exception("Failed to create data factory");

        // Runs until an abort, or until the reader has ended and the queue is empty. Checking
        // IsAlive before the queue count means blocks queued just before the reader ends are still
        // seen.
        while (!m_abort && (m_readThread.IsAlive || m_queue.Count > 0))
        {
          dequeued = false;
          lock (m_lock)
            if (m_queue.Count > 0)
            {
              dequeued = true;
              block = m_queue.Dequeue();
              // Subtracts the capacity that was added at enqueue, before any decoder replaces the
              // blob.
              m_queueSize -= block.Blob.Bytes.Length;
            }
          if (dequeued)
          {
            try
            {
              ChannelItem item = block.Item;
              format = item.Format;
              typeX = item.Signal.TypeData.X;

              // Counted before decoding, so it measures bytes as read from the file.
              m_writeBytes += block.Blob.Count;
              // Formats not listed here are passed on as read.
              switch (format)
              {
              case DatDataFormat.DigitalRuns: DecodeDigitalRuns(block); break;
              case DatDataFormat.Analog16:
              case DatDataFormat.Analog16Counted: DecodeAnalog16(block); break;
              case DatDataFormat.RunInt32: ClearRunFlags(block); break;
              case DatDataFormat.DigitalVector: DecodeDigitalVectors(block); break;
              case DatDataFormat.PackedInt16: UnpackRuns(block, 2); break;
              case DatDataFormat.PackedInt32:
              case DatDataFormat.PackedFloat: UnpackRuns(block, 4); break;
              case DatDataFormat.PackedDouble: UnpackRuns(block, 8); break;
              case DatDataFormat.PackedAnalog16: UnpackRuns(block, 2); DecodeAnalog16(block); break;
              }
              ArraySegment<byte> segment = new ArraySegment<byte>(block.Blob.Bytes, block.Blob.Offset, block.Blob.Count);
              if (typeX == DataTypeX.EquiTime)
                m_timeFactory.Add(item.Signal.TypeData, item.Index, (block as EquiDataBlock).Time, segment);
              else if (typeX == DataTypeX.NequiTime)
              {
                if (!item.Signal.TypeData.Y.IsString())
                {
                  NequiDataBlock nequiBlock = block as NequiDataBlock;
                  // Non-equidistant blocks that are not strings are re-encoded to Rle3 here, and
                  // the segment is rebuilt over the new blob; text blocks were already built by
                  // FlushText.
                  EncodeRle3(nequiBlock);
                  segment = new ArraySegment<byte>(block.Blob.Bytes, block.Blob.Offset, block.Blob.Count);
                }
                m_timeFactory.Add(item.Signal.TypeData, item.Index, (block as NequiDataBlock).Times, segment);
              }
              if (typeX.IsTime())
              {
                if (m_timeFactory.CurDataSize() > 65536)
                {
                  TimeWriterData data = m_timeFactory.GetData(false);
                  try
                  {
                    // With a DataCap above zero, writing waits in 50 ms steps while throughput is
                    // above the cap.
                    if (m_options != null && m_options.DataCap.Bps > Bitrate.Zero.Bps)
                    {
                      while (m_writer.Throughput.Bps > m_options.DataCap.Bps)
                        Thread.Sleep(50);
                    }
                    m_bufferPct = m_writer.Write(data);
                    if (m_writer.Status == HdWriterStatus.Error)
                      throw new Exception(m_writer.ErrorStatusMessage);
                    // Back-off once the writer's buffer is over half full: after a 10 ms pause,
                    // sleeps of 50, 51, … 249 ms follow until the buffer is at most 25 %, the
                    // writer stops running or all 200 sleeps are used, which is at most 29,900 ms.
                    if (m_bufferPct > 50)
                    {
                      int sleepMs = 50;
                      Thread.Sleep(10);
                      m_bufferPct = m_writer.BufferPct;
                      while (m_bufferPct > 25 && m_writer.Status == HdWriterStatus.Running && sleepMs < 250)
                      {
                        Thread.Sleep(sleepMs++);
                        m_bufferPct = m_writer.BufferPct;
                      }
                    }
                  }
                  finally
                  {
                    m_timeFactory.Release(data);
                  }
                }
              }
            }
            finally
            {
              // Releases whichever blob the block holds now; each decoder has already returned the
              // blob it replaced.
              m_pool.Release(block.Blob);
            }
            continue;
          }
          Thread.Sleep(5);
        }
        if (!m_abort)
        {
          if ((m_timeFactory != null) && m_timeFactory.HasData())
          { 
            // GetData(true) takes everything left in the factory, including data below the
            // 65,536-byte limit.
            TimeWriterData finalData = m_timeFactory.GetData(true);
            try
            {
              m_bufferPct = m_writer.Write(finalData);
            }
            finally
            {
              m_timeFactory.Release(finalData);
            }
          }
          // Polls every 200 ms until the buffer is empty or the writer leaves Running.
          if (m_waitFlush)
          {
            m_flushing = true;
            m_bufferPct = m_writer.BufferPct;
            while (m_bufferPct > 0 && m_writer.Status == HdWriterStatus.Running)
            {
              Thread.Sleep(200);
              m_bufferPct = m_writer.BufferPct;
            }
          }
        }
      }
      catch (Exception ex)
      {
        m_abort = true;
        Exception = ex;
      }
      if (m_writer != null)
        m_writer.AddMessage(new HdValidationMessage(HdValidationType.Information, 
                    string.Format("import '{0}' {1}", m_fileName, (Exception == null ? "succeeded" : "failed (" + Exception.Message + ")"))));
      m_flushing = false;
      if (m_timeFactory != null)
        m_timeFactory.Clear();
      if (m_lengthFactory != null)
        m_lengthFactory.Clear();

      // The writer and configuration stay for the next Init only when remainOpen was set and no
      // error occurred; otherwise ClearState drops them.
      m_reuseConfig = m_remainOpen;
      ClearState(Exception != null || !m_remainOpen);
      return;
    }
  }
}
