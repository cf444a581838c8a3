using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using System.Drawing;

namespace qualelia.Client.View
{
  /// <summary>
  /// Process-wide static flag; any plug-in can read or set it, and it is never reset in this code.
  /// </summary>
  public static class HostApp
  {
    /// <summary>
    /// Starts false, so nothing is treated as a forced close until some code sets it.
    /// </summary>
    public static bool ForcedClose = false;
  }


  /// <summary>
  /// Scaled views
  /// </summary>
  public interface IScaledView
  {    
    void SetScaleFactor(float f);
    
    void ResetScaleFactor();
  }

	/// <summary>
	/// Interface for the main View
	/// </summary>
	public interface IView : IDisposable
	{
		Control		MainControl { get; }
		// The type of the view (PlayerChart in qualeliaDataScope, DataAccess, etc.)
		string		ViewType { get; }
		// The name of the view (Chart 1, Chart 2, etc.)
		string		ViewName { get; set; }
    bool Locked { get; set; }
    bool Hidden { get; set; }
    bool Realtime { get; set; }
    TimeSpan UpdateTime { get; }
		void		AdvanceTime(long timeRef, bool bTimeResync);
		void		HandleBeginDrag();
		void		HandleEndDrag();
		// Event that is thrown when begin dragging
		event EventHandler		BeginDrag;
		// Event that is thrown when end dragging
		event EventHandler		EndDrag;

    void OnChannelsUpdated();

    void SaveToXml(XmlTextWriter xmlOut);
    void LoadFromXml(XmlNode xmlIn);

    void AddChannel(string id);

    void GetChannels(List<string> channels);
	}

  /// <summary>
  /// Versioned extension of IView; hosts test for it with a type check, so views that implement
  /// only IView keep working.
  /// </summary>
  public interface IView2 : IView, IDisposable
  {
    bool CanClose { get; }
    SortedDictionary<string, EventHandler> ContextMenuEntries { get; }
  }

  public interface IView3 : IView, IDisposable
  {
    /// <summary>
    /// Overload taking the XmlWriter base class, so callers are not tied to XmlTextWriter as in
    /// IView.SaveToXml.
    /// </summary>
    void SaveToXml(XmlWriter xmlOut);
  }


  /// <summary>
	/// Interface for anything that's allowed to be moved around using the MoveableControl
	/// </summary>
	public interface IMoveableView
	{
    bool Moveable { get; set; }
    bool HideScrollbars { get; set; }
	}

  public interface IResizeableView
  {    
    void ChangeControlSize(System.Drawing.SizeF nativeSize, System.Drawing.Size currentSize);
  }

  public interface IAutosizeView
  {
    void Autosize();
  }

  public interface IInteractiveView
  {
    bool AllowInteraction { get; set; }
  }


  /// <summary>
  /// Interface for the main View
  /// </summary>
  public interface IViewContainer
  {
    List<ContainedView> GetContainedViews(string viewType);

    ContainedView GetContainedView(Guid guid);

    Image GetContainedImage(string viewType);

    ContainedView GetActiveView();

    void SetActiveView(ContainedView view);    
  }
  
  public interface ILicensedView
  {
    int RequiredLicense { get; }

    bool Licensed { get; set; }    
  }

  //interfaces for different commands which can be send to specific views

  /// <summary>
  /// Inteface for views with time based commands
  /// </summary>
  public interface ICommandableView
  {
    ViewCommandType SupportedCommandTypes { get; }

    void ExecuteCommand (IViewCommand command);
  }

  public interface ICommandingView
  {
    string ParentGUIDPrefix { get; set; }
  }

  public interface IViewCommand
  {
    ViewCommandType Type { get; }
  }

  public interface IOfflineView : IMaxMemoryPerSignal
  {
    bool SkipOfflineUpdates { get; set; }
    void SetOfflineRange(TimeRange timeRange);
    void SetOfflineZoomRange(TimeRange timeRange);
    void SetCurrentTime(long currentTime);
    TimeRange CurrentOfflineRange { get; }
    void SetOfflinePrintRange(TimeRange timeRange);

    int GetNumberOfSignals(); 
  }

  /// <summary>
  /// An interface for views that require results
  /// </summary>
  public interface IDisplayResultsView
  {    
    OfflineResultCollection Results { get; set; }
    long X { get; }
  }

  /// <summary>
  /// An interface for views that have to reset scaling when new data arrives
  /// </summary>
  public interface IInnerView : IView, IDisposable, IDisplayResultsView
  {
    void ResetScaling();
    void ReloadOfflineSettings();
    event EventHandler UpdateTimeChanged;

    System.Drawing.Image  Image { get; }
    string ViewTypeName { get; }
  }

  /// <summary>
  /// Flags, so a tree or filter can cover both live providers at once; None (0) selects no
  /// provider.
  /// </summary>
  [Flags]
  public enum DataProviderType
  {
    None = 0,
    cytaRio_Live = 1,
    qualeliaHD_Live = 2,
    HD = 4,
    LocalFile = 8,
    Archive = LocalFile,
    Online = cytaRio_Live,
    RealtimeService = 16,
    Undefined = None,
  }

  /// <summary>
  /// Note that the default filter for a channel tree is Analog | Digital
  /// </summary>
  [Flags]
	public enum ChannelTreeFilter
	{
		None = 0,
    Analog = 1,
    Digital = 2,
		Technostring = 4,
    SpecialNodes = 8,
    Invalid = 16,
    TempDisabled = 32,
    Vector = 64,
    Camera = 128,
    OnlyWriteable = 256,
    Inspectra = 512,
    Placeholders = 1024,
    PQU = 2048,
    Orbit = 4096,
    Event = 8192,
    EventNumericField = 16384,
    EventTextField = 32768,
    InCycle = 65536,
    TimePeriods = 131072,
    /// <summary>
    /// Not a single bit: 3145728 is 0x300000, so it sets bits 20 and 21 together and overlaps no
    /// lower member.
    /// </summary>
    Infofield = 3145728,
    /// <summary>
    /// Equals Analog | Digital (1 | 2); changing it changes every tree that relies on the default
    /// filter.
    /// </summary>
    Default = 3, //default for backwards compatibility
    AnalogDigital = Analog | Digital,
    AnalogNumeric = Analog,
    FormulaOrAnalog = Analog,
    FFT = 1 << 22,
    Mode_CycleCalc = 1 << 23,
    NoInSpectraSpectra = 1 << 24,
    StatusTool = 1 << 25,
    BinaryFile = 1 << 26,
    Text = Technostring,
    Image = Camera,
    Video = 1 << 18,
    Reference = 1 << 19,
    CommandStatus = 1 << 30,
    Other = 1 << 31,
    Pi = 1 << 27,
    Plr = Pi,
    Log = 1 << 28,
    Mean = 1 << 29,
    Minimum = Mean,
    Maximum = Mean,
    AnalogChannels = Analog,
    AnalogAndDigitalChannels = Analog | Digital,
    BoolAnalogAndDigitalChannels = Analog | Digital,
    AnaTimeBase = Analog,
    AllYAxis = Analog | Digital,
    YAxis = Analog,
    GraphToolYAxis = Analog,
    GraphToolPreferences = Analog,
    Preferences = Analog,
    Trend = Analog | Digital,
    Signal = Analog | Digital | Technostring,
    Numerical = Analog,
    Discrete = Digital,
    CalculationSignals = Analog,
    // Names the orbit view (qualelia.View.Orbit) filters by.
    Visible = Analog | Digital,
    Numeric = Analog,
    All = Analog | Digital | Technostring,
    OrbitSignals = Orbit,
    IOChannels = Analog | Digital,
    Circle = Inspectra,
    BinarySignals = Digital,
    BinarySystemSignals = Digital,
    Axis = Analog,
	}

  [Flags]
  public enum SignalTreeDisplayMode
  {
    Modules = 0x01,
    Groups = 0x02,
    Signals = 0x04,
    /// <summary>
    /// Computes to 7 (0x01 | 0x02 | 0x04), so adding a mode means extending All as well.
    /// </summary>
    All = Modules | Groups | Signals,
  }

  /// <summary>
  /// The sender is the layout tree and id identifies the affected layout node.
  /// </summary>
  public delegate void LayoutNodeEventHandler(ILayoutTree sender, string id);

  
	public interface IChannelTree
	{
    Control Control { get; }

    bool AllowDrag { get; set; }

    ChannelTreeFilter Filter { get; set; }

    string SelectedChannel { get; set; }    

    event ChannelNodeEventHandler AfterSelect;

    bool MultiSelect { get; set; }

    string[] GetSelectedChannels();

    void SelectChannels(string[] channels);

    event EventHandler AfterSelectionChanged;

    string AddSpecialNode(string text, Image image);

    event ChannelNodeEventHandler DoubleClick;

  }

  /// <summary>
  /// Each IChannelTreeN adds members to the one before it; the host checks for the highest version
  /// a tree supports.
  /// </summary>
  public interface IChannelTree2 : IChannelTree
  {
    DataProviderType Providers { get; set; }
  }

  public interface IChannelTree3 : IChannelTree2
  {
    void SetBorderStyle(TreeBorderStyle borderStyle);

    /// <summary>
    /// Allows to dynamically change nodes attached in context menu since it's pretty static.
    /// </summary>
    event EventHandler<ContextMenuEventArgs> BeforeShowContextMenu;

    List<ISignalSearchResult> Search(string searchPattern, bool searchInComments);

    ImageList ImageList { get; }

    void BeginStateChange();
    /// <summary>
    /// Called after BeginStateChange; doAction defaults to true, and false ends the state change
    /// without running its action.
    /// </summary>
    void EndStateChange(bool doAction = true);
  }

  public interface IChannelTree4 : IChannelTree3
  {
    bool CheckBoxes { get; set; }
    bool AllowContextMenuNode { get; set; }
    bool SaveInRegistry { get; set; }

    /// <summary>
    /// Checked keys are kept per provider, so a call with a combined DataProviderType value may not
    /// match any one stored set.
    /// </summary>
    List<string> GetCheckedKeys(DataProviderType dataProviderType);

    void SetCheckedKeys(DataProviderType dataProviderType, List<string> keys);

    void SetSignalIdFilter(DataProviderType dataProviderType, List<string> keys);

    SignalTreeDisplayMode GetSignalTreeDisplayMode(DataProviderType dataProviderType);

    void SetSignalTreeDisplayMode(DataProviderType dataProviderType, SignalTreeDisplayMode signalTreeDisplayMode);

    bool ShowSubSignals { get; set; }
  }

  public interface IChannelTree5 : IChannelTree4
  {
    System.Drawing.Font Font { get; set; }
  }

  public interface IChannelTree6 : IChannelTree5
  {
    NodeCollection GetNodes();
        void ForceConfigReload();
      void ForceHdSignalsReload();
  }

  public interface IChannelTree7 : IChannelTree6
  {
    event Action ExpandStateChanged;

    void ExpandAll();

    void CollapseAll();

    void SetExpandedNodes(List<string> expandedNodes);
    List<string> GetExpandedNodes();
  }

  public interface IClientPath
  {
    string GetRelativePath(string absPath);

    string GetAbsolutePath(string relPath);
  }

  public interface IMarkerOffline
	{
		long	MarkerTime { get; set; }
	}

  /// <summary>
  /// Second marker; views that implement only IMarkerOffline have just the first marker time.
  /// </summary>
  public interface IMarkerOffline2: IMarkerOffline
  {
		long	MarkerTime2 { get; set; }
	}

  public interface IMarkerOffline3 : IMarkerOffline2
  {
    Color MarkerColor { get; set; }
    Color MarkerColor2 { get; set; }
  }

  public interface IHideableView
  {
    /// <summary>
    /// When true, the host keeps calling AdvanceTime even while the view is hidden.
    /// </summary>
    bool RequireAdvanceTimeWhenHidden { get; }
  }
  /// <summary>
  /// ViewHost is injected into views and is used as an interface to the outer world
  /// Plugins need a base implementation of this interface in their IViewPlugin.SetHost
  /// </summary>
  public interface IViewHost
  {
    ITimeSynchronizer TimeSynchronizer { get; }
    IDataProvider DataProvider { get; }
    ImageList GetChannelImageList();

    /// <summary>
    /// Gets channel id from text of clipboard data. Can be null.
    /// </summary>
    /// <returns>null if data does not identify a channel</returns>
    string GetChannelIdFromClipboard(IDataObject dataObject);
    void Style(object control);

    string HelpNamespace { get; } 
  }

  public interface IViewHost2 : IViewHost
  {
    IChannelTree CreateChannelTree();
  }

  public interface IViewHost3 : IViewHost2
  {
    object GetService(Type type);
  }

  public interface IViewHost4 : IViewHost3
  {
    /// <summary>
    /// ParentHost is an IViewHost3 rather than IViewHost4, so code walking up the chain of hosts
    /// must type check for IViewHost4 at each level.
    /// </summary>
    IViewHost3 ParentHost { get; }
  }

  public interface IViewHostNameProvider
  {
    string GetHostName();
  }

  public interface IAttachedToClient
  {
    bool IsAttachedToClient(Control c);
  }

  /// <summary>
  /// Notifies view that it is asked to change layout
  /// (this can be very irritating from the user point of view, but it is 
  ///  needed to save the layout correctly)
  /// </summary>
  public interface IDesigningProvider
  {
    /// <summary>
    /// bRecursive decides whether nested containers are checked for design mode as well.
    /// </summary>
    bool IsDesigning(bool bRecursive);
    void StartDesign();
  }

  public interface ILayoutTree
  {
    Control Control { get; }

    bool ShowTabbedLayouts { get; set; }

    /// <summary>
    /// Abspath denoted in Guids such that the path will be still valid after renames.
    /// Be careful if you want to persist this path as strings (like in registry or xml):
    /// you will have to populate guids in strings every time you read/write them.
    /// </summary>
    string SelectedGuidPath { get; set; }

    /// <summary>
    /// Abspath denoted in Names (exclude root) such that it is convenient to read
    /// but the path will not be valid if someone changes names.
    /// </summary>
    string SelectedNamePath { get; set; }

    event EventHandler AfterSelectionChanged;

    event LayoutNodeEventHandler AfterSelect;

    event LayoutNodeEventHandler DoubleClick;

    Guid SelectedGuid { get; }

    string SelectedName { get; }

    void FilterTreeForTabbedLayouts(List<Guid> validGuids);

    bool CollapseNodesExceptSelected { get; set; }

    bool AutoSelectFirstNode { get; set; }

  }

  public interface IJoystickView
  {    
    bool SupportsJoystick { get; }
    bool JoystickActive { get; }
    void SetJoystickActive(bool bActive, bool bActivateLast);
  }

  public interface IJoystickManager
  {
    void AutoSelectJoystickView();
    void ActivateNextJoystickView(IView currentView);
    void ActivatePrevJoystickView(IView currentView);
    void ActivateJoystickView(IView viewToActivate);
  }

  public interface IExternalViewManager
  {
    IView AddExternalView(string viewType);
    void RemoveExternalViews(IView[] views);
  }

  public interface IViewLayoutManager
  {
    /// <summary>
    /// Obsolete; use GetLayoutsForCurrentUser or GetAllLayouts instead.
    /// </summary>
    [Obsolete] Dictionary<Guid, string> GetLayouts();
    [Obsolete] Dictionary<Guid, string> GetLayouts(string guidPath);

    Dictionary<Guid, string> GetLayoutsForCurrentUser();
    Dictionary<Guid, string> GetAllLayouts();

    Dictionary<Guid, string> GetLayoutsForTabbedLayout(string guidPath);

    ILayoutTree GetLayoutTree();

    /// <summary>
    /// specificHost allows a layout to be loaded under a host other than the default one.
    /// </summary>
    IView LoadLayout(Guid layoutGuid, Guid tabbedItemGuid, IViewHost3 specificHost, bool bLockLayouts);

    Dictionary<Guid, HashSet<Guid>> GetEditableLayouts(Guid callerGuid, List<Guid> allowedLayouts);

    void RefreshLayout();

    void SaveCurrentSubLayouts(IViewContainer container);

    /// <summary>
    /// Both results are returned through out parameters, so the implementation must assign them on
    /// every path.
    /// </summary>
    void GetNestedLayoutPath(string viewPrefix, out string originalLayout, out string replacementPath);

    Guid GetCurrentLayoutGuid();
  }

  public interface ILanguageManager
  {
    IList<System.Globalization.CultureInfo> GetSupportedCultures();
    IList<System.Globalization.CultureInfo> GetMostCommonCultures();
    void ChangeLanguage(string cultureCode);
    event EventHandler LanguageChanged;
  }

  /// <summary>
  /// Interface for views capable of showing its properties
  /// </summary>
  public interface IViewWithProperties
  {
    void ShowProperties(IWin32Window parent);
  }
  public interface IViewWithProperties2 : IViewWithProperties
  {
    event DynamicPropertiesEventHandler BeforePropertiesShown;
    event DynamicPropertiesEventHandler PropertiesShown;
    event DynamicPropertiesEventHandler PropertiesApplied;
  }
  /// <summary>
  /// Carries both the preferences node and the view whose properties it edits.
  /// </summary>
  public delegate void DynamicPropertiesEventHandler(IViewPreferencesNode prefNode, IView view);

  public interface IBrowserView
  {
    void OnBeforeDisposing();
    void OnAncestorsChanged();
  }

  public interface ITabbedView
  {
    void SetTabVisibility(Visibility visibility);
    void SetTabBordersVisibility(Visibility visibility);
  }

  /// <summary>
  /// Numbering starts at 1, so default(Visibility), which is 0, matches neither member.
  /// </summary>
  public enum Visibility
  {
    Hide = 1,
    Show = 2
  }

  //settings panel
  public interface IViewPreferences
  {
    List<IViewPreferencesNode> Nodes { get; }

    void LoadPreferences();
    void SavePreferences();

    /// <summary>
    /// Declared here directly because IViewPreferences does not inherit IDisposable.
    /// </summary>
    void Dispose();

  }

  public interface IViewPreferences2 : IViewPreferences
  {
    void CancelPreferences();
    void ClosePreferences();
  }

  public interface IViewPreferences3 : IViewPreferences2
  {
    /// <summary>
    /// Added in IViewPreferences3 alongside Load, Save, Cancel and Close of the earlier versions.
    /// </summary>
    void SafeToPreferences();
  }
  
  public interface IViewPreferencesNode
  {
    string NodeName { get; }

    System.Drawing.Image NodeImage { get; }

    Control PreferencesControl { get; }

    List<IViewPreferencesNode> Nodes { get; }

  }

  public interface IViewPreferencesNodeWithViewType : IViewPreferencesNode
  {
    string ViewType { get; set; }
  }
  public interface IViewPreferencesNodeWithHelp : IViewPreferencesNode
  {
    string HelpTopic { get; set; }
  }
  public interface IApplyToPreferencesControl
  {
    /// <summary>
    /// Call this only after CanApplyToPreferences has returned true.
    /// </summary>
    void ApplyToPreferences();

    /// <returns>Wether an expensive (sometimes even irreversible) operation can be done to apply values to preferences</returns>
    bool CanApplyToPreferences();

  }

  public interface IViewPreferenceExpandableNode : IViewPreferencesNode
  {
    bool CollapseOnCreation { get; }
  }

  //end of settings panel

  public interface IUserStringDictionary
  {
    string GetString(string key);
    string GetString(string cultureCode, string key);
    void UpdateString(string cultureCode, string key, string userString);
    void RemoveString(string cultureCode, string key);
    void AddCulture(string cultureCode);
    /// <summary>
    /// Creates the new culture with its strings copied from copySourceCultureCode.
    /// </summary>
    void AddCulture(string cultureCode, string copySourceCultureCode);
    void RemoveCulture(string cultureCode);

    List<string> GetCultureCodes();

    ISet<string> GetKeys();
  }

  public interface IServerConnectedProvider
  {
    bool IsServerConnected();
  }

  public interface IServerConnectedProvider2 : IServerConnectedProvider
  {
    event EventHandler ServerConnected;
    event EventHandler ServerDisconnected;
  }

  /// <summary>
  /// Pass this to plugins for save/load/imports/exports
  /// such that they can encrypt passwords
  /// </summary>
  public interface IProtectedSaveAndLoad
  {
    string GetProtectedSpectrumCalculationProperties(object spectrumCalculationProperties);

    object LoadProtectedSpectrumCalculationProperties(string s);

    string GetProtectedCycleCalculationProperties(object cycleCalculationProperties);

    object LoadProtectedCycleCalculationProperties(string s);

    string GetProtectedString(string str);

    string LoadProtectedString(string protectedString);

    void ExportSpectrumCalculationPropertiesToIO(object spectrumCalculationProperties, string fileName, string profileName);

    object ImportSpectrumCalculationPropertiesFromIO(string fileName);
  }

  public interface IShortcutManager
  {
    bool RegisterShortcut(Shortcut shortcut);
    bool UnregisterShortcut(Shortcut shortcut);
    Shortcut GetRegisteredShortcut(Keys key);
  }

  public interface IEncryptionService
  {
    string Encrypt(string value);
    string Decrypt(string value);
  }

  /// <summary>
  /// Gets paths for backups of the main layout saving
  /// Use this whenever you want to store some stuff which you think 
  /// is valuable and should not be lost.
  /// </summary>
  public interface ILayoutFileBackupStorage
  {
    System.IO.Stream Load(string fileName);

    /// <summary>
    /// The callback receives the stream together with a bool flag.
    /// </summary>
    System.Threading.Tasks.Task LoadAsync(string fileName, Action<System.IO.Stream, bool> callback);
    System.Threading.Tasks.Task LoadAsyncAlways(string fileName, Action<System.IO.Stream, bool> callback);

    void AddBackup(string fileName);
    void AddBackup(string fileName, byte[] content);
  }

  /// <summary>
  /// Gets notified when client launches autosave
  /// </summary>
  public interface ILayoutFileBackupSaving
  {
    void BackupFile(string fileName);

    void BeginSaveLayout();
    /// <summary>
    /// Called after BeginSaveLayout, to end the save that it started.
    /// </summary>
    List<string> EndSaveLayout();
  }

  /// <summary>
  /// Provides help for Offline calculations
  /// </summary>
  public interface IResultAsSignalsSynchronization
  {
    void OnChannelsAvailable(IOfflineView v);
    
    void OnChannelDataChanged(IOfflineView v);
  }

  /// <summary>
  /// Provides help for Offline calculations
  /// </summary>
  public interface IResultsAsSignalsOffline
  {
    IEnumerable<IChannel> GetAllChannels();

    IChannel GetChannel(string id);

    /// <summary>
    /// Returns false when no data is available; the out arrays are always assigned because C#
    /// requires it.
    /// </summary>
    bool GetChannelData(string id, out long[] timeStamps, out double[] values);

    bool GetChannelDataStr(string id, out long[] timeStamps, out string[] values);
  }

  public interface IMarkerSynchronization
  {
    void ChangeMarkerTime1(long newMarkerTime, IView source);
    /// <summary>
    /// bDoPanning controls whether the source view pans to the new marker time.
    /// </summary>
    void ChangeMarkerTime1(long newMarkerTime, IView source, bool bDoPanning);
    long GetMarkerTime1();

    void ChangeMarkerTime2(long newMarkerTime, IView source);
    void ChangeMarkerTime2(long newMarkerTime, IView source, bool bDoPanning);
    long GetMarkerTime2();
  }

  public interface IViewObserver
  {
    List<ContainedView> ObservedViews { get; }
    void UpdateObservedViews();
    void RemoveObservedView(ContainedView cView);
  }

  public interface IOfflineSendKeys
  {
    bool SendKeys(Control c, Keys keys);
  }

  /// <summary>
  /// Explicit values starting at 1; values are passed to IHostCommand.DoCommand, so existing
  /// numbers must not be reassigned.
  /// </summary>
  public enum HostCommand
  {
    Close = 1,
    GetLayouts = 2,
    SwitchLayout = 3,
    Pause = 4,
    Resume = 5,
    GetSystemInfo = 6,
    EnterDesign = 7,
    PreviousLayout = 8,
    LoadLayoutsFromServer = 9,
    OpenUserMgmt = 10,
    ConnectToServer = 11,
    ChangeWindowState = 12,
    ChangeDisplayStyle = 13,
    LogoutFromServer = 14,
    PreventLayoutSwitching = 15,
    ResumeLayoutSwitching = 16,
    EnumerateViewPlugins = 17,
    SaveLayoutsOnServer = 18,
    ChangeUnitSystem = 19,
    SwitchUser = 20,
    LockView = 21,
    UnlockView = 22,
    PreferencesDialogOpened = 21,
    PreferencesDialogClosed = 22,
  }

  /// <summary>
  /// Explicit values starting at 1, so default(SystemInfo), which is 0, is no valid request.
  /// </summary>
  public enum SystemInfo
  {
    PDAVersion = 1,
    ConnectedServer = 2,
    ConnectedUser = 3,
    ConnectedHdServer = 4,
    ConnectedHdUser = 5,
    LocalPCName = 6,
    ActiveUnitSystem = 7,
  }

  public enum UserType
  {
    Pda,
    Hd
  }

  public interface ILayoutSavingHelper
  {
    bool PeriodicSave { get; }
  }

  /// <summary>
  /// Manages unit conversion between arbitrary unit systems.
  /// A UnitSystem is meant to be real unit system like "Metric", "Imperial", "HouseSystem", ...
  /// A StoreName is a category like temperature, length, pressure.
  /// A UnitId is representing an actual unit like "m" (meters), "pa" (pascal), "°C" (degrees celsius).
  /// </summary>
  public interface IUnitSystemManager
  {
    event EventHandler UnitSystemChanging;
    event EventHandler UnitSystemChanged;

    bool UnitSystemEnabled { get; }

    string GetActiveUnitSystemName();

    IList<string> GetUnitSystemNames();

    void ChangeUnitSystem(string unitSystemName);

    void ApplyUnitSystem(IChannelInfo2 channel);

    void ApplyUnitSystem(IEnumerable<IChannelInfo2> channels);

    void SetDatFileUnitTable(object unitTable);

    /// <summary>
    /// A value in the active system is derived as value * unitFactor + unitOffset, e.g. factor 1.8
    /// and offset 32 turn 100 into 212.
    /// </summary>
    bool GetUnitInActiveUnitSystem(string storeName, string unitId, out string scaledUnit, out double unitFactor, out double unitOffset);
  }

  public interface IMaxMemoryPerSignal
  {
    /// <summary>
    /// The limit is given in megabytes per signal.
    /// </summary>
    void SetMaxVisualizationMemoryPerSignal(int nrMegabytes);

    int GetMaxVisualizationMemoryPerSignal();
  }

  /// <summary>
  /// Maximum number of samples that will be allocated for array per signal
  /// </summary>
  public interface IMaxMemoryPerSignal2 : IMaxMemoryPerSignal
  {
    /// <summary>
    /// The limit counts samples per signal, not bytes.
    /// </summary>
    void SetMaxNumberInputSamplesPerSignal(int nrSamples);

    int GetMaxNumberOfInputSamplesPerSignal();
  }

  public interface IOfflineInputs
  {
    int GetNrOfflineInspectraInputs();

    void RemoveInput(string inspectraId);

    void AddMainSignals(List<string> mainIds);
    void ReplaceMainSignals(List<string> mainIds);
  }

  public interface IViewWithUnits
  {
    void OnUnitSystemChanged();
  }

  public interface IInspectraView
  {
    void AdvanceInspectraTime(long inspectraRefTime);
  }

  public interface ITransparencyView
  {
    void UpdateTransparentBackground();
  }

  public interface ITransparencyView2 : ITransparencyView
  {
    void SetTransparentViewsUpdateTimerMode(bool bResume);
  }

  public interface ITransparencyViewContainer
  {
    void SetTransparentViewsUpdateTimerMode(bool bResume);
  }



  public interface IControlView
  {
    void GraphSetPlay(bool play);

    bool GraphGetPlay();

    void GraphAutoColor();

    void GraphAutoScale();

    void GraphZoomOut(bool all);

    void AddChannel(string id, bool newGraph, bool newYAxis);

    void DeleteAllChannels();

    bool ShowToolbar { set; }
  }

  public interface IScreenResolution
  {
    System.Drawing.Size GetScreenResolution(System.Windows.Forms.Control control);
  }

  public interface IScreenResolutionScaledView
  {
    void OnScreenResolutionChanged(Size oldResolution, Size newResolution);

    void SetAutomaticResolutionScaling(bool enable);

    void ChangeNativeResolution(Size newResolution);
  }

  public interface ICalculationErrorHandler
  {
    void HandleCalculationError(IView v, string errorMessageSingleline);
  }

  public interface IOfflineCalculationsInInnerView
  {
    void UpdateInnerCalculations(TimeRange timeRange, bool bPrintMode);
  }

  public delegate void EventHandlerWithName(object sender, string name);

  public interface ITrackingMarkerInnerView
  {
    event EventHandler FundamentalTrackingMarkerChanged;
    event EventHandlerWithName FundamentalTrackingMarkerSave;

    Dictionary<long, double> GetFundamentalTrackingMarkerYValues();
    Dictionary<long, double> GetFundamentalTrackingMarkerXValues();

    string MainCurveInspectraId { get; }
    bool TrackingMarkerEnabled { get; }
  }

}
