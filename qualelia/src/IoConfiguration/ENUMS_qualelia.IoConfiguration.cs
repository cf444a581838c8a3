using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// bRemoveMissing controls whether names that cannot be resolved are left out of the returned
    /// list.
    /// </summary>
    public delegate List<SignalId> ConvertTechnostringFunc(IEnumerable<string> names, bool bRemoveMissing);

    public interface ITechnoItfSettings
    {
        void SaveToXml(XmlNode pParent);
        void LoadFromXml(XmlNode pParent);

        /// <summary>
        /// check if the 2 itf's use the same hardware configuration (e.g.: use the same IP number in custom techno)
        /// </summary>
        bool UseSameHardware(ITechnoItfSettings itf2);
        /// <summary>
        /// compare itf settings and decide if the interfaces could be treated as the same interface
        /// </summary>
        bool IsInterfaceEqual(ITechnoItfSettings itf2);
    }


    public enum QualeliaNetEConflictType
    {
        /// <summary>
        /// Zero is reserved as Invalid so an unset value is never mistaken for a real conflict
        /// type.
        /// </summary>
        Invalid = 0,
        OwnerStampMismatch,
        OwnerStampMismatchNoAcq,
        OwnerStampMismatchAcqRunning
    }

    public enum QualeliaNetEConflictResult
    {
        /// <summary>
        /// Zero is Invalid so a default value is never read as an answer.
        /// </summary>
        Invalid = 0,
        Yes,
        No
    }

    public interface IQualeliaNetEConflictCallback
    {
        /// <summary>
        /// Call to resolve issues with the qualeliaNet-E settings (mainly owner stamp mismatches)
        /// </summary>
        /// <param name="timeoutMs">Timeout in ms</param>
        QualeliaNetEConflictResult ResolveQualeliaNetEConflict(int timeoutMs, QualeliaNetEConflictType type, params object[] args);
        /// <summary>
        /// Call to resolve multiple issues with the qualeliaNet-E settings
        /// </summary>
        /// <param name="timeoutMs">Timeout in ms</param>
        QualeliaNetEConflictResult[] ResolveAllQualeliaNetEConflicts(int timeoutMs, QualeliaNetEConflictType[] types, params object[][] args);
    }

    public enum SignalNameMode
    {
        /// <summary>
        /// The Name of the signal, used if there is no number in the techno string
        /// </summary>
        Default,
        /// <summary>
        /// Comment1 and Comment2 show only that comment text instead of the signal name.
        /// </summary>
        Comment1,
        Comment2,
        /// <summary>
        /// SignalName - Comment1
        /// </summary>
        NameAndComment1,
        /// <summary>
        /// SignalName - Comment2
        /// </summary>
        NameAndComment2
    }

    public enum CustomTechnoType
    {
        Text,
        Signal,
        Techno
    }

    public enum CustomTechnoFormatType
    {
        Number,
        Ascii,
        String
    }

    public enum CustomTechnoPlusSign
    {
        ShowSpace,
        ShowPlus,
        DoNotShow,
        Minus
    }

    public enum TechnostringInterfaceType
    {
        /// <summary>
        /// COM takes the implicit value 0; the rest are numbered explicitly, so existing values
        /// must stay unchanged when adding members.
        /// </summary>
        COM,
        TCPIP = 1,
        Text = 2,
        RM = 3,
        Simadyn_D = 4,
        TDC = 5,
        OPC = 6,
        ScramNet = 7,
        Eip = 8,
        Custom = 9,
        QPanel = 10,
        BachmannM1 = 11,
        S7Analyzer = 12,
        ShiftRegister = 13,
        MachineVision = 14,
        TwinCATXplorer = 15,
        PVIXplorer = 16,
        OpcUAClient = 17,
    }
}
