using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace qualelia
{
    /// <summary>
    /// The exception that is thrown when login fails.
    /// </summary>
    [Serializable]
    public class QualeliaLoginException : System.Exception
    {
        public QualeliaLoginException(string msg) : base(msg) { }
        protected QualeliaLoginException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The exception that is thrown when login fails because the user does not have permission.
    /// </summary>
    [Serializable]
    public class QualeliaAccessDeniedException : System.Exception
    {
        public QualeliaAccessDeniedException(string msg) : base(msg) { }
        protected QualeliaAccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class QualeliaIncompatibleVersionException : System.Exception
    {
        public string Version;

        public QualeliaIncompatibleVersionException(string msg, string version)
            : base(msg)
        {
            Version = version;
        }
        /// <summary>
        /// Reads the "VersionStr" key, which must match the key written in GetObjectData.
        /// </summary>
        protected QualeliaIncompatibleVersionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Version = info.GetString("VersionStr");
        }

        /// <summary>
        /// Without this override Version would be lost, because it is not part of the base
        /// exception's data.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("VersionStr", Version);
        }

    }

    [Serializable]
    public class QualeliaNoMoreClientLicenseException : System.Exception
    {
        public ClientInfo[] Clients;
        public bool IsPasswordProtected;

        public QualeliaNoMoreClientLicenseException(string msg, ClientInfo[] clients, bool isPasswordProtected)
            : base(msg)
        {
            Clients = clients;
            IsPasswordProtected = isPasswordProtected;
        }
        /// <summary>
        /// The keys "Clients" and "Password" must match GetObjectData. The as cast yields null if
        /// the stored type differs.
        /// </summary>
        protected QualeliaNoMoreClientLicenseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Clients = info.GetValue("Clients", typeof(ClientInfo[])) as ClientInfo[];
            IsPasswordProtected = info.GetBoolean("Password");
        }

        /// <summary>
        /// IsPasswordProtected is stored under the key "Password" and not under its field name.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Clients", Clients);
            info.AddValue("Password", IsPasswordProtected);
        }
    }

    /// <summary>
    /// The message type to be added to tree view. This is a small class that
    /// tells what kind of message to add and what text to display.
    /// </summary>
    [Serializable]
    public class ValidationMessage
    {
        /// <summary>
        /// the level how deep node will be.
        /// </summary>
        public int level;
        /// <summary>
        /// error or warning.
        /// </summary>
        public qualeliaMessageType type;
        /// <summary>
        /// the given message.
        /// </summary>
        public string message;
        /// <summary>
        /// the image index of the treenode.
        /// </summary>
        public int imageIndex;
        /// <summary>
        /// if the given node (message) with the imageIndex should overwrite the previouse imageIndex.
        /// </summary>
        public bool overwrite;
        /// <summary>
        /// the id of the actual treenode.
        /// </summary>
        public int subTreeId;
        /// <summary>
        /// the id of the parenttreenode. ( the node that contains the subnode will be used).
        /// </summary>
        public int parentSubTreeId;

        /// <summary>
        /// Initializes an instance of the message.
        /// </summary>
        /// <param name="level">the level of the node / message</param>
        /// <param name="type">the type of the message error or warning</param>
        /// <param name="msg">the message</param>
        /// <param name="index">the image index.</param>
        public ValidationMessage(int level, qualeliaMessageType type, string msg, int index)
            : this(level, type, msg, index, false, 0)
        { }

        /// <summary>
        /// Initializes an instance of the message.
        /// </summary>
        /// <param name="level">the level of the node / message</param>
        /// <param name="type">the type of the message error or warning</param>
        /// <param name="msg">the message</param>
        /// <param name="index">the image index.</param>
        /// <param name="overwrite">if the given node (message) with the imageIndex should overwrite the previouse imageIndex.</param>
        public ValidationMessage(int level, qualeliaMessageType type, string msg, int index, bool overwrite)
            : this(level, type, msg, index, overwrite, 0)
        { }

        /// <summary>
        /// Initializes an instance of the message.
        /// </summary>
        /// <param name="level"> the level of the node / message.</param>
        /// <param name="type">the type of the message error or warning</param>
        /// <param name="msg">the message</param>
        /// <param name="index">the image index.</param>
        /// <param name="overwrite">if the given node (message) with the imageIndex should overwrite the previouse imageIndex.</param>
        /// <param name="subTreeId">the id of the actual treenode.</param>
        public ValidationMessage(int level, qualeliaMessageType type, string msg, int index, bool overwrite, int subTreeId)
        {
            // parentSubTreeId is always 0 after construction and has to be set afterwards.
            this.level = level;
            this.type = type;
            message = msg;
            imageIndex = index;
            this.overwrite = overwrite;
            this.subTreeId = subTreeId;
            this.parentSubTreeId = 0;
        }
    }


    /// <summary>
    /// The info about a client.
    /// The client will be ask for the clientinfo and if the client do not return the info
    /// the server can not check if the client has enough licenses.
    /// </summary>
    [Serializable]
    public class ClientInfo : ISerializable
    {
        /// <summary>
        /// the pc name of the client.
        /// will be obtained from the operation system.
        /// </summary>
        public string ClientName;
        /// <summary>
        /// the user currently logged onto the client PC and executing this program.
        /// </summary>
        public string UserName;
        /// <summary>
        /// the connection time.
        /// </summary>
        public DateTime ConnectionTime;
        /// <summary>
        /// the requested signals.
        /// </summary>
        public SignalId[] RequestedSignals;
        /// <summary>
        /// return true if viewer is running in lite mode
        /// </summary>
        public bool LiteMode;

        /// <summary>
        /// The ilicenseIDs used by client.
        /// </summary>
        public int[] AcquiredLicenses;

        /// <summary>
        /// the ip address.
        /// </summary>
        public string IPAddress;
        /// <summary>
        /// true if the client is running locally. else false. (AccessViaRemoting)
        /// </summary>
        public bool LocalClient;
        /// <summary>
        /// the version of the client.
        /// </summary>
        public string ClientVersion;

        /// <summary>
        /// the security for the main connections
        /// </summary>
        public bool MainSecure;
        /// <summary>
        /// the security for the non-blocking data connection
        /// </summary>
        public bool DataSecure;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInfo"/> class.
        /// </summary>
        public ClientInfo()
        {
        }

        /// <summary>
        /// Every field declared on ClientInfo is written by reflection, with version 1. Fields of
        /// subclasses are not included because the type is fixed to ClientInfo.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(ClientInfo), info);
        }

        /// <summary>
        /// A field missing from the stream keeps its default value, so older senders that lack
        /// newer fields still deserialize.
        /// </summary>
        protected ClientInfo(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(ClientInfo), info);
        }
    }

    /// <summary>
    /// Info about the license key.
    /// </summary>
    [Serializable]
    public class LicenseInfo
    {
        /// <summary>
        /// Checks if the licens state is ok,
        /// or if the maximum runtime is exceeded.
        /// </summary>
        public bool LicenseOk;

        /// <summary>
        /// True if the software key is connected at the computer,
        /// else false.
        /// </summary>
        public bool DongleFound;

        /// <summary>
        /// The customer, wo had got the software key.
        /// </summary>
        public string Customer;

        /// <summary>
        /// The serial number of the software key.
        /// </summary>
        public string SerialNr;

        /// <summary>
        /// The days remaining for the licens.
        /// </summary>
        public int DaysRemaining;

        /// <summary>
        /// The days remaining  for the demo.
        /// </summary>
        public int DemoDaysRemaining;

        /// <summary>
        /// The options of the licens.
        /// </summary>
        public byte[] Options;

        /// <summary>
        /// The options of the demo licens.
        /// </summary>
        public byte[] DemoOptions;

        public string HWid;

        public DateTime QdrDongleReplaceTime;

        public string DongleType;

        public int EupDays;
        public int EupBuildDays;
        public int EupTrialDays;
        public bool EupTrialActivated;

        /// <summary>
        /// Counts days from 1 January 2016 UTC. For example, 365 gives 31 December 2016. A negative
        /// value gives MinValue.
        /// </summary>
        public DateTime EupDate
        {
            get
            {
                if (EupDays >= 0) return new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromDays(EupDays);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// No check for negative values here, so a negative EupBuildDays gives a date before 2016.
        /// </summary>
        public DateTime EupBuildDate
        {
            get { return new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc) + TimeSpan.FromDays(EupBuildDays); }
        }

        /// <summary>
        /// Requires a dongle, a date earlier than the build date, a non-negative trial day count
        /// and the trial flag, all at once.
        /// </summary>
        public bool IsEupTrialActive
        {
            get { return DongleFound && EupDays < EupBuildDays && EupTrialDays >= 0 && EupTrialActivated; }
        }

        /// <summary>
        /// 65535 acts as the threshold: only values below it count as inside the region.
        /// </summary>
        public bool InEupRegion
        {
            get { return EupDays < 65535; }
        }

        public LicenseInfo()
        {
            QdrDongleReplaceTime = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Information about the version of the server.
    /// </summary>
    [Serializable]
    public class PdaServerVersionInfo : ISerializable
    {
        /// <summary>
        /// The program (complete) version.
        /// </summary>
        public string MainVersion;

        /// <summary>
        /// The version of the dongle driver.
        /// </summary>
        public string DongleVersion;

        /// <summary>
        /// The version of the Windows driver package
        /// </summary>
        public string DriverVersion;

        /// <summary>
        /// Dlls that the server has loaded
        /// </summary>
        public LoadedDll[] Dlls;

        /// <summary>
        /// True if the PDA Server is 64 bit
        /// </summary>
        public bool Is64Bit;

        public PdaServerVersionInfo()
        {
            // Starts empty rather than null, so a reader can iterate without a check.
            // Deserialization leaves it empty when the key is missing.
            Dlls = Array.Empty<LoadedDll>();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(PdaServerVersionInfo), info);
        }

        /// <summary>
        /// Same reflection scheme as ClientInfo, so renaming a field breaks compatibility with
        /// older peers.
        /// </summary>
        protected PdaServerVersionInfo(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(PdaServerVersionInfo), info);
        }

        [Serializable]
        public struct LoadedDll
        {
            public string Name;
            public string Version;
        }
    }

    /// <summary>
    /// information about a file on PDA Server.
    /// Fields are not read-only to simplify serialization
    /// </summary>
    [Serializable]
    public class ServerFileInfo
    {
        public string LocalFileName;
        public string UNCFileName;
        public DateTime LastWriteTimeUtc;
        public long FileSize;

        /// <summary>
        /// Reads the file from disk. Length throws if the file does not exist.
        /// </summary>
        public ServerFileInfo(string fileName)
        {
            LocalFileName = fileName;
            // Also converts the path to a UNC path through the shares helper.
            UNCFileName = Utility.Shares.PathToUnc(fileName, true);
            System.IO.FileInfo fi = new(fileName);
            LastWriteTimeUtc = fi.LastWriteTimeUtc;
            FileSize = fi.Length;
        }

        public ServerFileInfo(string fileName, DateTime lastWrite, long size)
        {
            LocalFileName = fileName;
            UNCFileName = Utility.Shares.PathToUnc(fileName, true);
            LastWriteTimeUtc = lastWrite;
            FileSize = size;
        }
    }

    [Serializable]
    public class FileSystemEntry
    {
        public string Name;
        public bool IsFile;

        public FileSystemEntry(string name, bool isFile)
        {
            Name = name;
            IsFile = isFile;
        }
    }

    /// <summary>
    /// information about project on PDA Server, returned by GetProjectInformation
    /// </summary>
    [Serializable]
    public class PdaProjectInformation
    {
        /// <summary>
        /// list of consumers/userdefinitions
        /// </summary>
        public List<string> Users;

        /// <summary>
        /// true iff .qualeliaUserMgmt is part of project
        /// </summary>
        public bool UserManagementIncluded;

        /// <summary>
        /// true iff .qualeliaSac is part of project
        /// </summary>
        public bool SACIncluded;

        /// <summary>
        /// server plugins in project
        /// </summary>
        public List<ProjectServerPluginInfo> ServerPlugins;

        /// <summary>
        /// list of retentive modules in project
        /// </summary>
        public List<string> RetentiveModules;

        /// <summary>
        /// information about the included Address books
        /// </summary>
        public List<ProjectAddressBookInfo> AddressBooks;

        /// <summary>
        /// true iff .qualeliaServerLay is part of project
        /// </summary>
        public bool ServerLayoutsIncluded;
    }

    [Serializable]
    public class ProjectAddressBookInfo
    {
        public string Name;
        public AddressBookFileInfo ProjectFile;
        public AddressBookFileInfo LoadedFile;
    }

    [Serializable]
    public class AddressBookFileInfo
    {
        public long Size;
        public DateTime Created;

        public AddressBookFileInfo(long size, DateTime time)
        {
            Size = size;
            Created = time;
        }
    }

    /// <summary>
    /// information about server plugin in project
    /// </summary>
    [Serializable]
    public class ProjectServerPluginInfo
    {
        public string Name;
        public PluginFileInfo ProjectFile;
        public PluginFileInfo LoadedFile;
    }

    [Serializable]
    public class PluginFileInfo
    {
        public int Size;
        //only store "normal" version
        //for example only store "1.1.7" and not "1.1.7.12345"
        public string Version;

        //store this variable for legacy plugins before version 1.1.7
        public DateTime LastWriteTimeUtc;

        public PluginFileInfo(string fileName)
        {
            System.IO.FileInfo file = new(fileName);
            // Cast to int, so files of 2 GB or more overflow.
            Size = (int)file.Length;
            // A null FileVersion becomes an empty string, which sends comparisons to the
            // LastWriteTimeUtc fallback.
            Version = FileVersionInfo.GetVersionInfo(fileName).FileVersion ?? "";
            LastWriteTimeUtc = file.LastWriteTimeUtc;
        }
        public string GetVersion()
        {
            if (!String.IsNullOrEmpty(Version))
                return Version;
            else
                return LastWriteTimeUtc.ToLocalTime().ToString("g"); //old plugins store LastWriteTimeUtc!
        }
        /// <summary>
        /// A non-empty Version compares only the versions. If only the other side has a version,
        /// the result is false. If both are empty, the write times are compared.
        /// </summary>
        public bool IsSameVersion(PluginFileInfo other)
        {
            if (other == null)
                return false;
            if (!String.IsNullOrEmpty(Version))
                return Version == other.Version;
            if (!String.IsNullOrEmpty(other.Version)) //only "this" is empty
                return false;
            
            return LastWriteTimeUtc == other.LastWriteTimeUtc;            
        }
    }

    [Serializable]
    public class PdaProjectSettings
    {
        public string LastSavedFile;

        public PdaProjectSettings()
        {
            // Null means reset to the default startup configuration, as described for
            // PdaProjectOptions.ProjectSettings.
            this.LastSavedFile = null;
        }
        public PdaProjectSettings(string lastSavedFile)
        {
            this.LastSavedFile = lastSavedFile;
        }
    }

    /// <summary>
    /// optional options for project actions
    /// </summary>
    [Serializable]
    public class PdaProjectOptions
    {
        /// <summary>
        /// load/save user layouts
        /// </summary>
        public bool UserLayouts;

        /// <summary>
        /// load/save user management
        /// </summary>
        public bool UserManagement;

        /// <summary>
        /// load/save remote desktop session list
        /// </summary>
        public bool SAC;

        /// <summary>
        /// load/save server plugins
        /// </summary>
        public bool ServerPlugins;

        /// <summary>
        /// load/save retentive values
        /// </summary>
        public bool LoadRetentiveValues;

        /// <summary>
        /// true if LoadRetentiveValues cannot be set (set by e.g. command line options)
        /// </summary>
        public bool LoadRetentiveValuesIgnoreOption;

        /// <summary>
        /// load/save server address books
        /// </summary>
        public bool AddressBooks;

        /// <summary>
        /// startup configuration
        /// 
        /// set to null for no change, LastSavedFile to null for reset to default, LastSavedFile to file name for file
        /// </summary>
        public PdaProjectSettings ProjectSettings;

        /// <summary>
        /// list of addressbooks if you want to load them
        /// </summary>
        public string[] AddressBooksToLoad;

        /// <summary>
        /// list of userlayouts if you want to load them
        /// </summary>
        public List<string> UserLayoutsToLoad;

        /// <summary>
        /// load/save server layouts
        /// </summary>
        public bool LoadServerLayouts;
    }

    [Serializable]
    public class CProfinetInfo
    {
        public int SecondsRemaining;
        public bool AllOk;
        public bool AutoDisable;

        public List<ProfinetNode> Nodes;

        public CProfinetInfo()
        {
            // Holds a tree, with each ProfinetNode having its own child list.
            Nodes = new List<ProfinetNode>(1);
        }
        [Serializable]
        public class ProfinetNode
        {
            public string Text;
            public int ImageIndex;
            public List<ProfinetNode> Nodes;

            public ProfinetNode(string text, int imageIndex)
            {
                Text = text;
                ImageIndex = imageIndex;
                Nodes = new List<ProfinetNode>();
            }
        }
    }

}
