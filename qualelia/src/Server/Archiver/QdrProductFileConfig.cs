/*
 * Settings of a QDR product file: an active flag, a name, trigger and leave signal ids, a password
 * and a nested ArchiverFileConfiguration. Three static SignalId values serve as markers:
 * IsEntryCoilTrigger and IsDynamicLeave compare the configured ids with them by ==. Saving,
 * loading and IsSame go through the members one by one, and the password passes through the
 * crypted XML helpers.
 */
using System.Xml;
using qualelia.Data;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    public class QdrProductFileConfig
    {
        /// <summary>
        /// New instances trigger on entry coil, never leave, and put files under QDR\Product below
        /// the default base directory, with Techno naming that reuses the techno file name and info
        /// fields instead of taking them at start.
        /// </summary>
        public QdrProductFileConfig()
        {
            bActive = true;
            name = "Product file";
            triggerSignal = TriggerOnEntryCoil;
            leaveSignal = NeverLeaving;
            password = "";
            fileConfig = new ArchiverFileConfiguration(0);
            fileConfig.AppendPathToDefaultBaseDir(@"QDR\Product");
            fileConfig.TechnoFileNameAtStart = false;
            fileConfig.ReuseTechnoFileName = true;
            fileConfig.InfoFieldsAtStart = false;
            fileConfig.ReuseInfoFields = true;
            fileConfig.FileNaming = FileNamingEnum.Techno;
        }

        /// <summary>
        /// Marker ids that TriggerSignal and LeaveSignal are compared against by ==.
        /// </summary>
        public static readonly SignalId TriggerOnEntryCoil = new SignalId(0xFFFE, 0x3F5D4, false);
        public static readonly SignalId AlwaysLeaving = new SignalId(0xFFFE, 0x3F5D5, true);
        public static readonly SignalId NeverLeaving = new SignalId(0xFFFE, 0x3F5D6, true);


        protected bool bActive;
        public bool Active
        {
            get { return bActive; }
            set { bActive = value; }
        }
        protected string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        protected SignalId triggerSignal;
        public SignalId TriggerSignal
        {
            get { return triggerSignal; }
            set { triggerSignal = value; }
        }
        public bool IsEntryCoilTrigger
        {
            get { return triggerSignal == TriggerOnEntryCoil; }
        }
        protected SignalId leaveSignal;
        public SignalId LeaveSignal
        {
            get { return leaveSignal; }
            set { leaveSignal = value; }
        }
        public bool IsDynamicLeave
        {
            // Any leave signal other than the two markers counts as dynamic, SignalId.Unassigned
            // included.
            get { return leaveSignal != AlwaysLeaving && leaveSignal != NeverLeaving; }
        }
        protected ArchiverFileConfiguration fileConfig;
        public ArchiverFileConfiguration FileConfig
        {
            get { return fileConfig; }
            set { fileConfig = value; }
        }
        protected string password;
        public string Password
        {
            get { return password; }
            // Null is stored as an empty string, so saving and IsSame never see a null password.
            set { password = (value == null)?"":value; }
        }

        public void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config)
        {
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", TriggerSignal);
            XmlHelper.AddElement(xmlOut, "LeaveSignal", LeaveSignal);
            XmlHelper.AddElementCrypted(xmlOut, "Password", password);
            // The nested file configuration is written as a FileConfig element in Full mode, with
            // bFull passed on.
            fileConfig.SaveToXml(xmlOut, "FileConfig", bFull, FileConfigModeEnum.Full);
        }

        public void LoadFromXml(XmlNode node, int version)
        {
            Active = XmlHelper.LoadElementBool(node, "Active", Active);
            Name = XmlHelper.LoadElementString(node, "Name", Name);

            // Missing elements keep the current values as defaults.
            TriggerSignal = XmlHelper.LoadElementSignalId(node, nameof(TriggerSignal), TriggerSignal);
            LeaveSignal = XmlHelper.LoadElementSignalId(node, nameof(LeaveSignal), LeaveSignal);

            // The setter turns a null result into an empty string.
            Password = XmlHelper.LoadElementStringCrypted(node, "Password", password);
            XmlNode fileNode = node["FileConfig"];
            // The existing file configuration is loaded in place; without a FileConfig node it
            // stays unchanged.
            if (fileNode != null)
                fileConfig.LoadFromXml(fileNode, version, FileConfigModeEnum.Full);
        }

        /// <summary>
        /// other and both FileConfig objects are dereferenced without null checks, so callers pass
        /// non-null instances.
        /// </summary>
        public bool IsSame(QdrProductFileConfig other)
        {
            if (Active != other.Active) return false;
            if (Name != other.Name) return false;

            if (TriggerSignal != other.TriggerSignal) return false;
            if (LeaveSignal != other.LeaveSignal) return false;

            if (Password != other.Password) return false;
            if (!FileConfig.IsSame(other.FileConfig)) return false;

            return true;
        }
    }
}
