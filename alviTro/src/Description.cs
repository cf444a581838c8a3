using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace cytaRio.Shared
{
    public enum VariableType
    {
        Unassigned = 0,

        /// <summary>  Constant value, it's not changed </summary>
        Static = 1,

        /// <summary> signal value that can be exchanged in the expression by a value given by the user </summary>
        Placeholder = 2,

        /// <summary> value given by a signal in the data file </summary>
        Signal = 3,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Channel = Signal,
        Constant = Static,

    };

    public enum VariableFunction
    {
        None = 0,

        Signal = 1,

        /// <summary> Determines the minimum value in the dynamic range</summary>
        Min = 2,

        /// <summary> Determines the maximum value in the dynamic range</summary>
        Max = 3,

        /// <summary> Determines the standard (RMS) value in the dynamic range</summary>
        Std = 4,
    }

    public enum ConditionValidation
    {
        /// <summary>
        /// The Description attributes give the display text, which differs from the member name.
        /// </summary>
        [Description("Snapshotwise")]
        Snapshot = 0,
        [Description("Sectionwise")]
        Section = 1,

        // Members named by the parts that use this enum; new values follow the stored ones.
        ReplacePreviousSnapshot = 2,

    }

    internal enum EncryptionType
    {
        IoXml = 0,
        IoElements = 1,
        DongleInfo = 2,
        View = 3,
    }

    /// <summary>
    /// Raised with both the old and the new profile so listeners can unhook from the old one.
    /// </summary>
    public delegate void ProfileChangedHandler(IProfileResponsible sender, ProfileBase oldProfile, ProfileBase newProfile);

    public delegate bool ShouldBeBoldInPropertyGridHandler(Object obj);

    /// <summary>
    /// The two delegates check either a stored hash or plain text, and report the result as a
    /// ProtectionProblem rather than a bool.
    /// </summary>
    public delegate ProtectionProblem CheckHashedPassword(byte[] hashedPassword);

    public delegate ProtectionProblem CheckPassword(string password);

    /// <summary>
    /// A plain public field, not an event, so any caller can replace or invoke it.
    /// </summary>
    public static class Execution
    {
        /// <summary>Event: gets thrown when cytaRio shuts down</summary>
        public static EventHandler Execute;
    }

    public interface IProfileGetter
    {
        ProfileBase GetProfile(string profileName, ProfileBaseType profileType);
    }

    /// <summary>
    /// The ref overload also returns the profile's position, for use with GetProfile(int).
    /// </summary>
    public interface IProfileManager : IProfileGetter
    {
        /// <summary>
        /// Returns a profile with a given index.
        /// </summary>
        /// <param name="index">The index of the profile in the collection.</param>
        /// <returns>The profile.</returns>
        ProfileBase GetProfile(int index);

        /// <summary>
        /// get a profile with name and type
        /// </summary>
        ProfileBase GetProfile(string profileName, ProfileBaseType profileType, ref int profileIndex);

        /// <summary>
        /// gets the profile index
        /// </summary>
        /// <param name="profile"> the profile</param>
        /// <returns> index in the profile list</returns>
        int GetProfileIndex(ProfileBase profile);

        /// <summary>
        /// Enumerates all profiles of this manager.
        /// </summary>
        IReadOnlyList<ProfileBase> Profiles { get; }

        /// <summary>
        /// Add profile to list of profiles
        /// </summary>
        void AddProfile(ProfileBase p);

        /// <summary>
        /// indicates if list contains given profile
        /// </summary>
        bool ContainsProfile(ProfileBase p);

        /// <summary>
        /// remove profile from list of profiles
        /// </summary>
        void RemoveProfile(ProfileBase p);
    }

    /// <summary>
    /// Represents a GUI table that allows opening a wizard to automatically fill the data table.
    /// </summary>
    public interface ITableWithWizard
    {
        /// <summary>
        /// Opens the wizard dialog.
        /// </summary>
        void OpenWizard();
    }

    /// <summary>
    /// Represents an cytaRio module or something similar that user profiles and thus needs to be able to provide profiles to that module.
    /// </summary>
    public interface IProfileResponsible
    {
        /// <summary>
        /// Fires an event indicating that the profile has changed.
        /// </summary>
        /// <param name="oldProfile">The profile before the change.</param>
        /// <param name="newProfile">The profile after the change.</param>
        void FireProfileChanged(ProfileBase oldProfile, ProfileBase newProfile);

        /// <summary>
        /// The profile of the module has changed.
        /// </summary>
        event ProfileChangedHandler ProfileChanged;
    }

    /// <summary>
    /// Adds the type that is managed and whether changes are allowed.
    /// </summary>
    public interface IProfileResponsible2 : IProfileResponsible
    {
        ProfileBaseType ProfileType { get; }

        bool IsReadOnly { get; }
    }

    public interface IProfileUser
    {
        /// <summary>
        /// Checks if the module that contains the profile is using the profile right now.
        /// </summary>
        /// <param name="p">The profile.</param>
        /// <returns>True if profile is used.</returns>
        bool IsUsingProfile(ProfileBase p);

        /// <summary>
        /// Unsets the specified profile from the module, and reverts back to using the internal private profile.
        /// </summary>
        /// <param name="p">The profile.</param>
        void DoNotUseProfile(ProfileBase p);

        /// <summary>
        /// Returns a list of profiles that this object uses.
        /// </summary>
        /// <returns>The list of profiles (or an empty list).</returns>
        List<ProfileBase> GetUsedProfiles();

        /// <summary>
        /// Indicate whether protected profiles are used in this object.
        /// </summary>
        bool HasProtectedProfiles();
    }

    /// <summary>
    /// Profile is declared again with a setter, hiding the read-only IProfile.Profile.
    /// </summary>
    public interface IWithProfile : IProfileUser, IProfile
    {
        /// <summary>
        /// Gets or sets a MeasureModeProfile.
        /// </summary>
        ProfileBase Profile { get; set; }

        /// <summary>
        /// Gets the type of the profile
        /// </summary>
        ProfileBaseType ProfileType { get; }

        /// <summary>
        /// Gets whether the profile that is being used is a public profile (not in the pda client anymore, but in global/program data).
        /// </summary>
        bool PublicProfile { get; }
    }

    /// <summary>
    /// A configuration is also a protection scheme source, so elements can be looked up through it.
    /// </summary>
    public interface IConfig : IProtectionScheme
    {
        qualelia.ISignal GetSignalWithSignalId(qualelia.SignalId signalId);

        qualelia.ISignal GetSignalWithName(string name);

        qualelia.IoConfiguration.CIoConfig CreateConfiguration();

        /// <summary>
        /// Enumerates input signals (no preprocessors)
        /// </summary>
        IEnumerable<qualelia.ISignal> EnumerateInputSignals();

        List<string> GetPreprocessors(bool bForExpressionsOnly, bool bPublicProfilesOnly);

        CExpressionCompilerBase CreateCompiler(bool bCheckCircularReferences);

        List<qualelia.ISignal> GetIntellisenseSignals(bool bAnalog, bool bDigital);

        CircularReferenceCacheBase CreateCircularCache(bool bCacheAllSignals);
    }

    public interface ISignalSearcher
    {
        qualelia.Expressions.Data.IChannelDataIterator Search(string id);

        string GetUnit(string id);
    }

    /// <summary>
    /// Adds a lookup by vector id, which returns several signals.
    /// </summary>
    public interface ISignalSearcher2 : ISignalSearcher
    {
        List<VectorSignal> SearchVector(string vectorId);
    }

    public interface IOfflineConfigurationProvider
    {
        List<int> AvailableInputFiles();

        qualelia.IoConfiguration.CIoConfig GetIoConfig(int fileNr);

        string TranslateToAnalyzerId(int file, qualelia.SignalId id);

        /// <summary>
        /// The inverse of TranslateToAnalyzerId; returns false when the id does not resolve.
        /// </summary>
        bool TranslateFromAnalyzerId(string id, out int fileNr, out string signalId);

        string GetFileName(int fileNr);
    }

    public interface IEventSignal : qualelia.ISignal2, qualelia.ISignal
    {
        ExpressionInfo LimitExpressionInfo { get; set; }
        ExpressionInfo TimeExpressionInfo { get; set; }
        ExpressionInfo DeadBandExpressionInfo { get; set; }

        Inspectra.InspectraToMonitor ToMonitor { get; }

        Inspectra.BandEventType EventType { get; }

        void GenerateAndCompileExpression(CExpressionCompilerBase compiler);

        bool HasCompilationErrors { get; }
    }

    public enum ImportConflictResolution
    {
        /// <summary>
        /// Overwrite an existing element
        /// </summary>
        Replace,

        /// <summary>
        /// Skip this profile.
        /// </summary>
        Skip,

        /// <summary>
        /// Create a new profile with a new profile number
        /// </summary>
        AddWithNewNumber,

        /// <summary>
        /// Copy the profile but keep the old profile number.
        /// </summary>
        AddWithOldNumber,

        /// <summary>
        /// Merge both elements (union or intersection)
        /// </summary>
        Merge,

        /// <summary>
        /// Cancel
        /// </summary>
        Cancel = 10,

        /// <summary>
        /// Not an option
        /// </summary>
        None = 100,

        // Members named by the parts that use this enum; new values follow the stored ones.
        AddAsCopy = 101,
        AddAsNew = AddWithNewNumber,
        NotSet = None,
        Overwrite = Replace,

    }

    /// <summary>
    /// Indicates the severity of a test/validation.
    /// </summary>
    public enum ValidationSeverity
    {
        /// <summary>
        /// Ordered by severity, so a larger value is stricter.
        /// </summary>
        Disabled = 0,
        Warning = 1,
        Error = 2
    }

    [Serializable]
    public enum ProfileBaseType
    {
        /// <summary>
        /// The numbers are implicit, and the note below forbids reordering; new types go at the
        /// end.
        /// </summary>
        [Description("None")]
        None,

        // not stored in file so don't reorder

        /// <summary>InSpectra Spectrum</summary>
        [Description("Spectrum")]
        Spectrum,

        /// <summary>InSpectra Orbit</summary>
        [Description("Orbit")]
        Orbit,

        /// <summary>InSpectra Spectrum-Teach</summary>
        [Description("Teach")]
        SpectrumTeach,

        /// <summary>ProcessCondition</summary>
        [Description("ProcessCondition")]
        ProcessCondition,

        /// <summary>Cycle</summary>
        [Description("Cycle")]
        Cycle,

        /// <summary>Cycle Teach</summary>
        [Description("Teach")]
        CycleTeach,

        /// <summary>ParameterSet</summary>
        [Description("ParameterSet")]
        ParameterSet,

        /// <summary>InSpectra Maps</summary>
        [Description("Maps")]
        Maps,

        [Description("LookupTable")]
        LookupTable,

        [Description("Computation")]
        Computation,

        /// <summary>InSpectra CycleAI</summary>
        [Description("CycleAI")]
        CycleAI,

        [Description("Snapshot")]
        Snapshot,

        /// <summary>InSpectra SnapshotSpectrum</summary>
        [Description("SnapshotSpectrum")]
        SnapshotSpectrum,

        /// <summary>InSpectra SnapshotComputation</summary>
        [Description("SnapshotComputation")]
        SnapshotComputation,

        [Description("MultiDecoder")]
        MultiDecoder,

        /// <summary>InSpectra SpectrumAI</summary>
        [Description("SpectrumAI")]
        SpectrumAI,

        /// <summary>Signal mapper</summary>
        [Description("SignalMapper")]
        SignalMapper,

        // Members named by the parts that use this enum; new values follow the stored ones.
        BendPress = 18,
        BendPressSimple = 19,
        Cepstrum = 20,
        Circle = 21,
        Computations = 22,
        ConfigurationProfile = 23,
        CursorData = 24,
        CycleDataExpert = 25,
        CycleDataTeach = 26,
        IndentationBand = 27,
        Inspectra = 28,
        InspectraExpert = 29,
        InspectraExpertOffline = 30,
        InspectraXStatic = 31,
        Line = 32,
        MonitoringCycle = 33,
        MonitoringFft = 34,
        OPP_Loc_Spectrum = 35,
        Online = 36,
        OpenEnd = 37,
        OrbitPlot = 38,
        OrbitTeach = 39,
        Pda = 40,
        PdaProfile = 41,
        PropertyNodeProfile = 42,
        SafetyBand = 43,
        StationaryLength = 44,
        Teach = 45,
        TeachCycle = 46,
        TeachFft = 47,
        Unknown = 48,
        WeldBand = 49,
        WeldSpot = 50,
        XBand = 51,

    }

    #region password protection

    /// <summary>
    /// The numbers are explicit and not continuous, so they can be stored; never reuse a number.
    /// Several members share the Description "None".
    /// </summary>
    public enum ProtectionElementType
    {
        /// <summary>none</summary>
        [Description("None")]
        _None_ = 0,

        /// <summary>inSpectra Spectrum Profile</summary>
        [Description("InSpectraProfile")]
        _InspectraSpectrumProfile_ = 1,

        /// <summary>inSpectra Orbit Profile</summary>
        [Description("InSpectraOrbitProfile")]
        _InspectraOrbitProfile_ = 2,

        /// <summary>InSpectra Spectrum-Teach Profile</summary>
        [Description("InSpectraTeachProfile")]
        _InspectraTeachProfile_ = 3,

        /// <summary>inSpectra Process Condition Profile</summary>
        [Description("InSpectraProcessConditionProfile")]
        _InspectraProcessCondProfile_ = 8,

        /// <summary>inSpectra Cycle Profile</summary>
        [Description("InCycleProfile")]
        _InspectraCycleProfile_ = 9,

        /// <summary>inSpectra Cycle Teach Profile</summary>
        [Description("InCycleTeachProfile")]
        _InspectraCycleTeachProfile_ = 11,

        /// <summary>Parameter Set Profile</summary>
        [Description("ParameterSetProfile")]
        _ParameterSetProfile_ = 13,

        /// <summary>Lookup Table Profile</summary>
        [Description("LookupTableProfile")]
        _LookupTableProfile_ = 14,

        /// <summary>Computation Profile</summary>
        [Description("ComputationProfile")]
        _ComputationProfile = 15,
        /// <summary>inSpectra CycleAI Profile</summary>
        [Description("InCycleAIProfile")]
        _InspectraCycleAIProfile_ = 16,

        /// <summary>Snapshot</summary>
        [Description("SnapshotProfile")]
        _SnapshotProfile_ = 18,

        [Description("SnapshotSpectrumProfile")]
        _SnapshotSpectrumProfile_ = 19,

        [Description("SnapshotComputationProfile")]
        _SnapshotComputationProfile_ = 20,

        [Description("MultiDecoderProfile")]
        _MultiDecoderProfile_ = 21,

        [Description("InSpectraAIProfile")]
        _InspectraAIProfile_ = 22,

        /// <summary>inSpectra signal mapping Profile</summary>
        [Description("SignalMapperProfile")]
        _SignalMapperProfile_ = 23,

        /// <summary>inSpectra Spectrum Configuration</summary>
        [Description("None")]
        _InspectraCalculationConfiguration_ = 5,

        /// <summary>inSpectra Cycle Configuration</summary>
        [Description("None")]
        _InspectraCycleCalculationConfiguration_ = 10,

        [Description("Preprocessor")]
        _Preprocessor = 25,

        // Members named by the parts that use this enum; new values follow the stored ones.
        BaseProfile = 26,
        ClassificationTable = 27,
        DiagnosticProfile = 28,
        DiagnosticSpectrum = 29,
        Inspectra3 = 30,
        Inspectra3Preprocessor = 31,
        LegacyTable = 32,
        Mapping7Profile = 33,
        None = _None_,
        Preprocessor = _Preprocessor,
        PrtMapProfile = 34,
        SpectrumColorscheme = 35,
        StrProfileSymbol = 36,
        Symbol = 37,
        TwoDProfile = 38,
        TwoDTable = 39,

    }

    public enum ProtectionHashType
    {
        /// <summary>
        /// Stored values without a hash type read as 0.
        /// </summary>
        Default = 0,

        // Members named by the parts that use this enum; new values follow the stored ones.
        SHA256 = 1,

    }

    public enum ProtectionProblem
    {
        /// <summary>
        /// Zero means success, so a default value reads as no problem.
        /// </summary>
        NoProblem = 0,
        ProtectionNotAvailable = 1,
        PasswordIncorrect = 2,
        PasswordNotUsable = 3,

        // Members named by the parts that use this enum; new values follow the stored ones.
        IncorrectPassword = PasswordIncorrect,
        NoPassword = 4,
        OK = NoProblem,

    }

    public interface IProtectionManager
    {
        void ClearProtection();
        CProtectionScheme GetProtectionScheme(IProtectableElement protectableElement);
        void AddProtectedElement(IProtectableElement protectableElement, CProtectionScheme protectionScheme);
        void AddProtectableElementWithoutScheme(IProtectableElement element);
        void RemoveProtectedElement(IProtectableElement protectableElement);
        bool IsProtected(IProtectableElement protectableElement);
        IProtectableElement GetProtectableElement(Guid identifier);
        IReadOnlyList<IProtectableElement> GetProtectableElements();
        IReadOnlyList<IProtectableElement> GetProtectableElements(ProtectionElementType t);
        void AddProtectionScheme(CProtectionScheme scheme);
        List<CProtectionScheme> GetProtectionSchemes();
        CProtectionScheme GetProtectionScheme(string schemeId);
        Dictionary<IProtectableElement, CProtectionScheme> GetProtectedElements();
        Dictionary<IProtectableElement, CProtectionScheme> CloneProtectedElements();

        /// <summary>
        /// returns an element with given type and name
        /// </summary>
        IProtectableElement GetElement(ProtectionElementType t, string name);
    }

    public interface IProtectableElement
    {
        /// <summary>
        /// Unlocked is runtime state that callers can set; the interface does not say whether it is
        /// persisted.
        /// </summary>
        bool Unlocked { get; set; }

        string Name { get; set; }

        ProtectionElementType ProtectionType { get; }

        Guid Identifier { get; set; }

        XmlElement SaveToXml(XmlDocument d);

        void LoadFromXml(XmlNode n);
    }

    public interface IProtectableGUIElement
    {
        IProtectableElement ProtectableElement { get; }
        bool Locked { get; }
        void Lock();
        void Unlock();
    }

    public interface ISimpleProfileGetter
    {
        ProfileBase GetProfile();
    }

    public interface IProtectionScheme
    {
        CProtectionScheme GetProtectionScheme(IProtectableElement protectableElement);

        CProtectionScheme GetProtectionScheme(Guid id);

        void AddProtectedElement(IProtectableElement protectableElement, CProtectionScheme protectionScheme);
    }

    public interface IConfirmExportWithoutProtection
    {
        DialogResult GetPasswordConfirmation(CProtectionScheme scheme, List<IProtectableElement> elements);
        DialogResult GetPasswordConfirmation(CProtectionScheme scheme);
    }

    internal interface IConfirmExportToTextWithoutProtection
    {
        ProtectionProblem GetPasswordConfirmation(CProtectionInfo scheme, List<IProtectableElement> elements);
        ProtectionProblem GetPasswordConfirmation(CProtectionInfo scheme);
    }

    public interface ILimitModeGetter
    {
        Inspectra.TeachLimitMode LimitMode { get; }
    }

    public interface IInputTimebase
    {
        int GetInputSignalTimebase();
    }

    public interface INumberOfSamples
    {
        int NumberOfSamples { get; }
    }

    public interface IProfile
    {
        ProfileBase Profile { get; }
    }

    public interface IContainsText
    {
        /// <summary>
        /// indicates if text should be shown (false -> signal name)
        /// </summary>
        bool IsText { get; }

        /// <summary>
        /// gets the text
        /// </summary>
        string Text { get; set; }
    }

    /// <summary>
    /// represents a gui element that can copy/paste
    /// </summary>
    public interface ICopyPasteHandler
    {
        bool CanCopy();

        bool CanPaste();

        void Copy();

        void Paste();
    }

    public interface IEditorGui
    {
        object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
    }

    public interface IChanged
    {
        event EventHandler Changed;
    }

    public interface ICircularReferenceSignal : qualelia.ISignal
    {
        /// <summary>
        /// Returns the id's of all signals that are needed for calculating this signal.
        /// Here should also be included the signals from ICircularReferenceModule
        /// </summary>
        IEnumerable<string> GetSignalIdsForCircRefCheck();
    }

    public interface ICircularReferenceModule
    {
        /// <summary>
        /// Returns the id's of all signals that are needed for calculating module.
        /// </summary>
        IEnumerable<string> GetSignalIdsForCircRefCheck();
    }

    public interface IIntegerRetriever
    {
        int[] GetIntegers();
    }

    #endregion password protection
}
