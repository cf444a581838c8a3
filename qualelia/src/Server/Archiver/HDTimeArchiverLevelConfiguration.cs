/*
 * Configures an HD time archiver level: its signals, a default profile, start and stop triggers
 * with pre- and post-trigger times, and a list of time periods, each with its own trigger, data
 * and buffer settings and an optional signal subset. The level's SaveToXml writes the base data
 * first and then its own elements, and leaves several of them out when they hold default values.
 * LoadFromXml reads them back with the current values as fallbacks, so the values set by the
 * constructor are what a file without those elements produces. Text channels read during loading
 * are held until ConvertTechnostrings merges them into Signals. IsSame and
 * GetVersionCompatibilityNumber both recurse into the triggers and every time period.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

using qualelia.Utility;
using qualelia.IoConfiguration;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Level configuration for HDTime.
    /// Level configuration consists of a list of signals and a number of groups.
    /// Each group has a list of signals (which are a subset from all signals in level), 
    /// a data configuration, buffer configuration, and a trigger configuration.
    /// </summary>
    [Serializable]
    public class HDTimeArchiverLevelConfiguration : HDArchiverLevelConfiguration
    {
      #region class members

      private bool startTriggerUnconditional;
      private bool triggerOnTimePeriods;

      /// <summary>
      /// Readonly: both trigger objects are created once in the constructor and then loaded and
      /// saved in place, never replaced.
      /// </summary>
      private readonly TriggerConfiguration startTrigger;

      private TriggerHandlingMode triggerHandlingMode;

      private TimeSpan preTriggerTime;
      private bool bufferPreTriggerInFile;
      private string preTriggerFilePath;

      private bool stopTriggerAfterTime;
      private TimeSpan stopTriggerAfterTimeSpan;

      private readonly TriggerConfiguration stopTrigger;
      private TimeSpan postTriggerTime;

      //various useful constants
      public const int MaxMemoryPreTriggerSamples = 125000000;
      
      public List<ArchiverSignal> Signals; //DigitalSignals are not supported
      public List<HDTimePeriodArchiverConfiguration> TimePeriods;
      /// <summary>
      /// Set through a ref argument while loading and consumed, then nulled, by
      /// ConvertTechnostrings; it is not saved back to XML.
      /// </summary>
      protected List<ArchiverTextChannel> textChannels;
      public Profile DefaultProfile;

      public bool WriteDig512SignalsAsBitDecodedValues = true; //true means mixed mode: dig512 bits stored as bits until 'complete' signal is selected; applies only to dig512 signals, dig16 signals are NEVER split
      
      #endregion

      #region constructor/destructor
      public HDTimeArchiverLevelConfiguration()
      {
        Signals = new List<ArchiverSignal>();
        TimePeriods = new List<HDTimePeriodArchiverConfiguration>();
        textChannels = null;
        DefaultProfile = null;

        startTrigger = new TriggerConfiguration();
        stopTrigger = new TriggerConfiguration();

        // These defaults must agree with what SaveToXml treats as default: a StopTriggerAfterTime
        // of true and a span of 10 minutes are not written, so changing them here changes how
        // older files load.
        StartTriggerUnconditional = true; //start immediately
        StopTriggerAfterTime = true;

        StopTriggerAfterTimeSpan = TimeSpan.FromMinutes(10);
      }
      #endregion

      #region properties
      public override DataStoreType StoreType { get { return DataStoreType.HdTime; } }

      //startup
      public TimeSpan PreTriggerTime
      {
        get { return preTriggerTime; }
        // A negative span is ignored and the old value is kept; LoadFromXml goes through this
        // setter, so a negative value in a file is dropped as well.
        set { if (value.Ticks >= 0) preTriggerTime = value; }
      }

      /// <summary>
      /// A pre-trigger exists only when the start is conditional and the time is non-zero; for
      /// example, 5 s with an unconditional start gives false.
      /// </summary>
      public bool HasPreTrigger { get { return !StartTriggerUnconditional && PreTriggerTime != TimeSpan.Zero; } }

      public bool HasPostTrigger { get { return PostTriggerTime != TimeSpan.Zero; } }

      public TimeSpan PostTriggerTime
      {
        get { return postTriggerTime; }
        set { if (value.Ticks >= 0) postTriggerTime = value; }
      }

      public TimeSpan StopTriggerAfterTimeSpan
      {
        get { return stopTriggerAfterTimeSpan; }
        // Zero and negative spans are ignored, so the stored span stays positive and starts at the
        // 10 minutes set in the constructor.
        set { if (value.Ticks > 0) stopTriggerAfterTimeSpan = value; }
      }

      //startup trigger
      public TriggerConfiguration StartTrigger { get { return startTrigger; } }
      public TriggerConfiguration StopTrigger { get { return stopTrigger; } }

      public bool StartTriggerUnconditional
      {
        get { return startTriggerUnconditional; }
        set { startTriggerUnconditional = value; }
      }

      public bool StopTriggerAfterTime
      {
        get { return stopTriggerAfterTime; }
        set { stopTriggerAfterTime = value; }
      }

      public bool BufferPreTriggerInFile
      {
        get { return bufferPreTriggerInFile; }
        set { bufferPreTriggerInFile = value; }
      }

      public string PreTriggerFilePath
      {
        get { return preTriggerFilePath; }
        set { preTriggerFilePath = value; }
      }

      public bool TriggerOnTimePeriods
      {
        get { return triggerOnTimePeriods; }
        set { triggerOnTimePeriods = value; }
      }

      public TriggerHandlingMode TriggerHandlingMode
      {
        get { return triggerHandlingMode; }
        set
        {
          // Values other than DiscardTrigger and StartNew are silently dropped and the previous
          // mode is kept, and that includes values read from XML.
          if (value == TriggerHandlingMode.DiscardTrigger || value == TriggerHandlingMode.StartNew)
            triggerHandlingMode = value;
        }
      }

      /// <summary>
      /// Auto-property that this class neither saves, loads nor compares in IsSame.
      /// </summary>
      public bool SignalsChanged { get; set; }
      #endregion

      #region methodss
      public override void SaveToXml(XmlWriter xmlOut, bool bFull)
      {
        base.SaveToXml(xmlOut, bFull);
        ArchiverLevelConfiguration.SaveSignalsToXml(xmlOut, Signals);

        // The profile is stored only by name, as an empty string when there is none; LoadFromXml
        // maps an empty name back to null and any other name through archConfig.GetProfile.
        XmlHelper.AddElement(xmlOut, "DefaultProfile", DefaultProfile != null ? DefaultProfile.Name : "");
        XmlHelper.AddElement(xmlOut, "WriteDig512SignalsAsBitDecodedValues", WriteDig512SignalsAsBitDecodedValues);

        // Elements passed through IfNotDefault may be left out; when one is missing, LoadFromXml
        // keeps the field's current value, so a value that is left out must match what a fresh
        // instance holds.
        XmlHelper.IfNotDefault(PreTriggerTime, () => XmlHelper.AddElement(xmlOut, "PreTriggerTime", PreTriggerTime));
        XmlHelper.IfNotDefault(PostTriggerTime, () => XmlHelper.AddElement(xmlOut, "PostTriggerTime", PostTriggerTime));
        XmlHelper.IfNotDefault(BufferPreTriggerInFile, () => XmlHelper.AddElement(xmlOut, "BufferPreTriggerInFile", BufferPreTriggerInFile));
        XmlHelper.IfNotDefault(PreTriggerFilePath, () => XmlHelper.AddElement(xmlOut, "PreTriggerFilePath", PreTriggerFilePath));
        XmlHelper.AddElement(xmlOut, "StartTriggerUnconditional", StartTriggerUnconditional);
        XmlHelper.IfNotDefault(TriggerOnTimePeriods, () => XmlHelper.AddElement(xmlOut, "TriggerOnTimePeriods", TriggerOnTimePeriods));
        // For DiscardTrigger no element is written, and the loader then keeps whatever mode the
        // instance already has.
        if (TriggerHandlingMode != TriggerHandlingMode.DiscardTrigger)
          XmlHelper.AddElementEnum(xmlOut, "TriggerHandlingMode", TriggerHandlingMode);

        // Each trigger is nested in its own element, and LoadFromXml hands exactly that child node
        // (levelNode["StartTrigger"]) to the trigger's loader.
        xmlOut.WriteStartElement("StartTrigger");
        StartTrigger.SaveToXml(xmlOut);
        xmlOut.WriteEndElement();

        XmlHelper.IfNotDefault(StopTriggerAfterTimeSpan, () => XmlHelper.AddElement(xmlOut, "StopTriggerAfterTimeSpan", StopTriggerAfterTimeSpan),
          TimeSpan.FromMinutes(10));
        XmlHelper.IfNotDefault(StopTriggerAfterTime, () => XmlHelper.AddElement(xmlOut, "StopTriggerAfterTime", StopTriggerAfterTime),
          true);
        xmlOut.WriteStartElement("StopTrigger");
        StopTrigger.SaveToXml(xmlOut);
        xmlOut.WriteEndElement();

        // The TimePeriods wrapper is written even when the list is empty, with one TimePeriod
        // child per period in list order.
        xmlOut.WriteStartElement("TimePeriods");
        foreach (HDTimePeriodArchiverConfiguration tp in TimePeriods)
        {
          xmlOut.WriteStartElement("TimePeriod");
          tp.SaveToXml(xmlOut);
          xmlOut.WriteEndElement();
        }
        xmlOut.WriteEndElement();
        
      }

      /// <summary>
      /// The order matters: signals are loaded before the WriteDig512 fallback because that
      /// fallback scans them, and text channels are read into textChannels for a later
      /// ConvertTechnostrings call.
      /// </summary>
      public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
      {
        base.LoadFromXml(archConfig, levelNode, version);
        ArchiverLevelConfiguration.LoadSignalsFromXml(levelNode, Signals, archConfig);
        ArchiverLevelConfiguration.LoadTextSignalsFromXml(levelNode, ref textChannels, archConfig);

        string str = XmlHelper.LoadElementString(levelNode, "DefaultProfile", "");
        if (! String.IsNullOrEmpty(str)) DefaultProfile = archConfig.GetProfile(str);
        else DefaultProfile = null;

        if (levelNode["WriteDig512SignalsAsBitDecodedValues"] == null) //do not load -> we decide by which signals are selected 
        {
          WriteDig512SignalsAsBitDecodedValues = true;
          foreach (ArchiverSignal signal in Signals)
          {
            if (signal.SignalId.IsSubSignal)
            {
              WriteDig512SignalsAsBitDecodedValues = false;
              break;
            }
          }
        }
        else
          WriteDig512SignalsAsBitDecodedValues = XmlHelper.LoadElementBool(levelNode, "WriteDig512SignalsAsBitDecodedValues", WriteDig512SignalsAsBitDecodedValues);

        // Every value is assigned through its property setter, so negative times, non-positive
        // stop spans and unsupported handling modes from the file are dropped instead of stored.
        this.PreTriggerTime = XmlHelper.LoadElementTimeSpan(levelNode, "PreTriggerTime", this.PreTriggerTime);
        this.PostTriggerTime = XmlHelper.LoadElementTimeSpan(levelNode, "PostTriggerTime", this.PostTriggerTime);
        this.BufferPreTriggerInFile = XmlHelper.LoadElementBool(levelNode, "BufferPreTriggerInFile", this.BufferPreTriggerInFile);
        this.PreTriggerFilePath = XmlHelper.LoadElementString(levelNode, "PreTriggerFilePath", this.PreTriggerFilePath);
        this.StartTriggerUnconditional = XmlHelper.LoadElementBool(levelNode, "StartTriggerUnconditional", StartTriggerUnconditional);
        this.TriggerOnTimePeriods = XmlHelper.LoadElementBool(levelNode, "TriggerOnTimePeriods", TriggerOnTimePeriods);
        this.TriggerHandlingMode = XmlHelper.LoadElementEnum(levelNode, "TriggerHandlingMode", this.TriggerHandlingMode);
        // levelNode["StartTrigger"] is null when the element is missing, and that null goes to the
        // trigger's LoadFromXml as it is.
        this.StartTrigger.LoadFromXml(archConfig, levelNode["StartTrigger"]);

        this.StopTriggerAfterTimeSpan = XmlHelper.LoadElementTimeSpan(levelNode, "StopTriggerAfterTimeSpan", this.StopTriggerAfterTimeSpan);
        this.StopTriggerAfterTime = XmlHelper.LoadElementBool(levelNode, "StopTriggerAfterTime", this.StopTriggerAfterTime);
        this.StopTrigger.LoadFromXml(archConfig, levelNode["StopTrigger"]);

        // The list is cleared and rebuilt, so loading into an existing instance replaces its
        // periods rather than adding to them; every child node of TimePeriods becomes a period,
        // whatever its name.
        this.TimePeriods.Clear();
        XmlNode node = levelNode["TimePeriods"];
        if (node != null)
        {
          foreach (XmlNode tpNode in node.ChildNodes)
          {
            // It starts with empty names, which its LoadFromXml then replaces with the HdName and
            // PdaName attributes.
            HDTimePeriodArchiverConfiguration hdTp = new HDTimePeriodArchiverConfiguration("", "");
            hdTp.LoadFromXml(archConfig, tpNode, version);
            TimePeriods.Add(hdTp);
          }
        }
      }

      /// <summary>
      /// This runs only when text channels were loaded; nulling them afterwards makes a second call
      /// do nothing.
      /// </summary>
      public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
      {
        if (textChannels != null)
        {
          ArchiverLevelConfiguration.ConvertTextChannels(convert, textChannels, Signals);
          textChannels = null;
        }
      }

      /// <summary>
      /// The base comparison runs first, and a level of any other type is never the same; signals
      /// are compared by position, and every Profile is dereferenced.
      /// </summary>
      public override bool IsSame(HDArchiverLevelConfiguration level)
      {
        if (!base.IsSame(level)) return false;

        HDTimeArchiverLevelConfiguration hdLevel = level as HDTimeArchiverLevelConfiguration;
        if (hdLevel == null) return false;

        if (this.Signals.Count != hdLevel.Signals.Count) return false;
        for (int i = 0; i < Signals.Count; i++)
        {
          ArchiverSignal sig = Signals[i];
          ArchiverSignal sig2 = hdLevel.Signals[i];
          if (sig.SignalId != sig2.SignalId) return false;
          if (sig.Profile.Name != sig2.Profile.Name) return false;

          if (sig.Profile.UseAbsoluteTimebase != sig2.Profile.UseAbsoluteTimebase) return false;
          // A timebase is compared only when the absolute timebase is in use; two relative-only
          // profiles with different Timebase values still match here.
          if (sig.Profile.UseAbsoluteTimebase && sig.Profile.Timebase != sig2.Profile.Timebase) return false;
          if (sig.Profile.UseRelativeTimebase != sig2.Profile.UseRelativeTimebase) return false;
          if (sig.Profile.UseRelativeTimebase && sig.Profile.RelativeTimeFactor != sig2.Profile.RelativeTimeFactor) return false;

          if (sig.Profile.ProfileType != sig2.Profile.ProfileType) return false;
          // The extra mode and non-equidistant checks run only when the other profile casts to the
          // same class; ProfileType was compared just before.
          if (sig.Profile is HDTimeProfile)
          {
            HDTimeProfile hDTimeProfile = sig.Profile as HDTimeProfile;
            HDTimeProfile hDTimeProfile2 = sig2.Profile as HDTimeProfile;
            if (hDTimeProfile2 != null)
            {
              if (hDTimeProfile.Mode != hDTimeProfile2.Mode) return false;
              // Non-equidistant settings count only in NonEquidistant mode; in any other mode
              // differing NequiProfile values are ignored.
              if (hDTimeProfile.Mode == HdTimeMode.NonEquidistant && !hDTimeProfile.NequiProfile.IsSame(hDTimeProfile2.NequiProfile)) return false;
            }
          }
          else if(sig.Profile is NEProfile)
          {
            NEProfile neProfile = sig.Profile as NEProfile;
            NEProfile nPProfile2 = sig2.Profile as NEProfile;
            if (nPProfile2 != null && !neProfile.IsSame(nPProfile2)) return false;
          }
        }

        // With null-conditional access, two levels without a default profile compare equal, while
        // one null and one named profile differ.
        if (this.DefaultProfile?.Name != hdLevel.DefaultProfile?.Name) return false;
        if (this.WriteDig512SignalsAsBitDecodedValues != hdLevel.WriteDig512SignalsAsBitDecodedValues) return false;
        
        if (this.StopTriggerAfterTimeSpan != hdLevel.StopTriggerAfterTimeSpan) return false;

        if (this.PreTriggerTime != hdLevel.PreTriggerTime) return false;
        if (this.PostTriggerTime != hdLevel.PostTriggerTime) return false;
        if (this.StopTriggerAfterTime != hdLevel.StopTriggerAfterTime) return false;
        if (this.StartTriggerUnconditional != hdLevel.StartTriggerUnconditional) return false;
        // The counts are checked here so that the per-period loop below can index
        // hdLevel.TimePeriods safely.
        if (this.TimePeriods.Count != hdLevel.TimePeriods.Count) return false;
        if (this.TriggerOnTimePeriods != hdLevel.TriggerOnTimePeriods) return false;
        if (this.TriggerHandlingMode != hdLevel.TriggerHandlingMode) return false;
        if(!this.StartTrigger.IsSame(hdLevel.StartTrigger)) return false;
        if(!this.StopTrigger.IsSame(hdLevel.StopTrigger)) return false;
        if (this.BufferPreTriggerInFile != hdLevel.BufferPreTriggerInFile) return false;
        if (this.PreTriggerFilePath != hdLevel.PreTriggerFilePath) return false;
        for (int i = 0; i < TimePeriods.Count; i++)
        {
          HDTimePeriodArchiverConfiguration timePeriod = TimePeriods[i];
          HDTimePeriodArchiverConfiguration timePeriod2 = hdLevel.TimePeriods[i];
          if (!timePeriod.IsSame(timePeriod2)) return false;
        }
        return true;
      }

      public override void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
      {
        if (Active)
          stats.UpdateProcessingStats(ioconfig, this.Signals);
      }

      /// <summary>
      /// nr is passed through the base, both triggers and each time period in turn; after that,
      /// loading always applies the (8, 14, 0) update, while saving applies (8, 4, 0) only for a
      /// conditional start and (8, 14, 0) only for a handling mode other than DiscardTrigger.
      /// </summary>
      internal override int GetVersionCompatibilityNumber(bool bLoading)
      {
        int nr = base.GetVersionCompatibilityNumber(bLoading);
        nr = this.startTrigger.UpdateVersionCompatibilityNumber(bLoading, nr);
        nr = this.stopTrigger.UpdateVersionCompatibilityNumber(bLoading, nr);
        foreach (var timePeriods in this.TimePeriods)
        {
          nr = timePeriods.UpdateVersionCompatibilityNumber(bLoading, nr);
        }

        if (bLoading)
          return VersionCompatibility.UpdateNumber(nr, 8, 14, 0);
        else
        {
          if (!this.StartTriggerUnconditional)
            nr = VersionCompatibility.UpdateNumber(nr, 8, 4, 0);

          if (this.TriggerHandlingMode != TriggerHandlingMode.DiscardTrigger)
            nr = VersionCompatibility.UpdateNumber(nr, 8, 14, 0);

          return nr;
        }
      }
    }
      #endregion

    /// <summary>
    /// The configuration for one time period within the measurement group
    /// </summary>
    public class HDTimePeriodArchiverConfiguration : IArchiverLevelBufferConfiguration
    {
      #region unique identifiers
      public bool Active { get; set; }
      public bool TempDisabled { get; set; }
      public string HDTimePeriodName { get; set; } //recording name
      public string DataStorageName { get; set; } //pda folder name
      #endregion

      #region configuration
      public HDTimePeriodTriggerConfiguration TriggerConfiguration { get; set; }
      public HDTimePeriodDataConfiguration DataConfiguration { get; set; }

      //new since 8.1 stuff
      public ArchiverBufferConfiguration BufferConfig { get; set; }
      #endregion

      /// <summary>
      /// Joins the period name and the Guid from DataConfiguration with an underscore, so replacing
      /// DataConfiguration also changes this name.
      /// </summary>
      public string BufferFileName
      {
        get { return string.Format("{0}_{1}", HDTimePeriodName, Id); }
      }

      /// subsignal selection of high speed level
      /// null = all signals, otherwise subset of signal ids
      public List<string> SignalsSubset { get; set; }
      /// <summary>
      /// An integer that is saved, loaded and compared here but not interpreted by this class.
      /// </summary>
      public int SignalsSubsetMode { get; set; }
      public bool SignalsSubsetChanged { get; set; }

      public ArchiverDiagCommandType DiagCommand
      {
        get { return ArchiverDiagCommandType.GetHdTpBufferSize; }
      }

      /// <summary>
      /// Delegates to DataConfiguration, so it throws if DataConfiguration has been set to null.
      /// </summary>
      public Guid Id { get { return DataConfiguration.Id; } }

      public bool Locked { get { return false; } }
      #region constructor/destructor
      public HDTimePeriodArchiverConfiguration(string hdTimePeriodName, string dataStorageName)
      {
        Active = true;
        TempDisabled = false;
        HDTimePeriodName = hdTimePeriodName;
        DataStorageName = dataStorageName;

        TriggerConfiguration = new HDTimePeriodTriggerConfiguration();
        DataConfiguration = new HDTimePeriodDataConfiguration();
        BufferConfig = new ArchiverBufferConfiguration();

        SignalsSubsetChanged = false;
        SignalsSubset = null;
        SignalsSubsetMode = 0;
      }
      #endregion

      #region methodss

      public void SaveToXml(XmlWriter xmlOut)
      {
        // The two names are written as attributes and everything else as child elements; Active is
        // stored under the name Enabled.
        XmlHelper.WriteAttribute(xmlOut, "HdName", HDTimePeriodName);
        XmlHelper.WriteAttribute(xmlOut, "PdaName", DataStorageName);
        XmlHelper.AddElement(xmlOut, "Enabled", Active);
        XmlHelper.AddElement(xmlOut, "TempDisabled", TempDisabled);

        TriggerConfiguration.SaveToXml(xmlOut);
        DataConfiguration.SaveToXml(xmlOut);
        BufferConfig.SaveToXml(xmlOut);

        XmlHelper.AddElement(xmlOut, "SigSubsetChanged", SignalsSubsetChanged);

        XmlHelper.AddElement(xmlOut, "SigSubsetMode", SignalsSubsetMode);
        // A null subset writes no SigSubset element and loads back as null, while an empty list
        // writes an empty element and loads back as an empty list, so the two cases stay distinct.
        if (SignalsSubset != null)
        {
          xmlOut.WriteStartElement("SigSubset");
          foreach (string id in SignalsSubset)
            XmlHelper.AddElement(xmlOut, "Id", id);
          xmlOut.WriteEndElement();
        }
      }

      public void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
      {
        HDTimePeriodName = XmlHelper.LoadAttributeString(levelNode, "HdName", HDTimePeriodName);
        DataStorageName = XmlHelper.LoadAttributeString(levelNode, "PdaName", DataStorageName);
        // A missing Enabled element gives true rather than the current Active value, unlike the
        // other fields.
        Active = XmlHelper.LoadElementBool(levelNode, "Enabled", true);
        TempDisabled = XmlHelper.LoadElementBool(levelNode, "TempDisabled", TempDisabled);

        TriggerConfiguration.LoadFromXml(archConfig, levelNode, version);
        // DataConfiguration always receives 21, whatever version was passed in, while the trigger
        // and buffer settings get the caller's version.
        DataConfiguration.LoadFromXml(archConfig, levelNode, 21);
        BufferConfig.LoadFromXml(levelNode, version);

        this.SignalsSubsetChanged = XmlHelper.LoadElementBool(levelNode, "SigSubsetChanged", this.SignalsSubsetChanged);

        this.SignalsSubsetMode = XmlHelper.LoadElementInt(levelNode, "SigSubsetMode", this.SignalsSubsetMode);
        XmlNode subsetNode = levelNode["SigSubset"];
        if (subsetNode != null)
        {
          SignalsSubset = new List<string>();
          // Only direct Id children are read, each one's inner text in document order.
          XmlNodeList idNodes = subsetNode.SelectNodes("child::Id");
          if (idNodes != null)
          {
            foreach (XmlNode idNode in idNodes)
            {
              SignalsSubset.Add(idNode.InnerText);
            }
          }
        }
        else
          SignalsSubset = null;
      }

      /// <summary>
      /// TempDisabled is not part of the comparison.
      /// </summary>
      public bool IsSame(HDTimePeriodArchiverConfiguration timePeriod)
      {
        if (timePeriod == null) return false;
        if(Active != timePeriod.Active) return false;
        if(HDTimePeriodName != timePeriod.HDTimePeriodName) return false;
        if(DataStorageName != timePeriod.DataStorageName) return false;
        if (!TriggerConfiguration.IsSame(timePeriod.TriggerConfiguration)) return false;
        if (!DataConfiguration.IsSame(timePeriod.DataConfiguration)) return false;
        if (!BufferConfig.IsSame(timePeriod.BufferConfig)) return false;
        if (this.SignalsSubsetMode != timePeriod.SignalsSubsetMode) return false;
        // The sizes must match and no entry of this subset may be missing from the other; if both
        // are null, the counts match and the ?? true branch applies, so they are the same.
        // Duplicates are not counted: ["a","a","b"] and ["a","b","b"] count as the same.
        if(!((this.SignalsSubset?.Count == timePeriod.SignalsSubset?.Count
             && (!this.SignalsSubset?.Except(timePeriod.SignalsSubset)?.Any() ?? true))))return false;
        return true;
      }

      /// <summary>
      /// (8, 1, 0) and the trigger's update are always applied; (8, 3, 0) is applied on every load,
      /// but on save only when a signal subset is set.
      /// </summary>
      internal int UpdateVersionCompatibilityNumber(bool bLoading, int nr)
      {
        nr = VersionCompatibility.UpdateNumber(nr, 8, 1, 0);
        nr = TriggerConfiguration.UpdateVersionCompatibilityNumber(bLoading, nr);
        if (bLoading)
          nr = VersionCompatibility.UpdateNumber(nr, 8, 3, 0);
        else
        {
          if (this.SignalsSubset != null)
            nr = VersionCompatibility.UpdateNumber(nr, 8, 3, 0);
        }

        return nr;
      }
      #endregion
    }
}
