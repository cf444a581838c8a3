/*
 * Holds the image-trigger archiving settings as a tree: a global list of per-module server
 * settings, each with numbered camera folders and a list of trigger channels. It also holds plain
 * argument and result objects for testing a connection and listing buckets. Each level of the tree
 * has IsSame for change detection, SaveToXml and LoadFromXml that nest inside the parent's
 * elements, and a technostring conversion pass. The server level ties the parts together:
 * UpdateTriggerFileConfigs copies its directories and folder settings into every trigger's file
 * configuration, adding the trigger's camera folder and quota, and it runs after triggers are
 * loaded and before they are saved. Server and trigger lists are sorted by module number and by
 * signal id.
 */
using qualelia.IoConfiguration;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Servers stay sorted by ModuleNr after AddServer and LoadFromXml; the list is handed out
    /// directly through Servers, and items added through it are not sorted.
    /// </summary>
    [Serializable]
    public class GlobalImageTriggerConfig
    {
        protected List<ImageTriggerServerConfig> servers;

        public GlobalImageTriggerConfig()
        {
            servers = new List<ImageTriggerServerConfig>();
        }

        public List<ImageTriggerServerConfig> Servers
        {
            get { return servers; }
        }

        /// <summary>
        /// Linear search that returns the first server whose ModuleNr matches, or null when none
        /// does; IsSame uses the null to find modules that exist on only one side.
        /// </summary>
        public ImageTriggerServerConfig GetServer(int moduleNr)
        {
            foreach (ImageTriggerServerConfig cfg in servers)
                if (cfg.ModuleNr == moduleNr)
                    return cfg;

            return null;
        }

        /// <summary>
        /// Either grows an existing server's camera list or inserts a new server built from the
        /// module. The loop visits every entry instead of stopping at the first match, so if two
        /// entries share the module number, both are updated. A new server is followed by Sort to
        /// keep module-number order, e.g. adding module 2 to [1, 5] gives [1, 2, 5].
        /// </summary>
        public void AddServer(CModule module)
        {
            bool bExisting = false;
            foreach (ImageTriggerServerConfig cfg in servers)
            {
                if (cfg.ModuleNr == module.ModuleNr)
                {
                    bExisting = true;
                    cfg.UpdateCameraConfigs(module);
                }
            }

            if (!bExisting)
            {
                servers.Add(new ImageTriggerServerConfig(module));
                servers.Sort();
            }
        }
        #region Save/Load

        /// <summary>
        /// Two configurations count as equal when their servers that have triggers match; a server
        /// with no triggers counts the same as a missing one. srvCopy starts with all of the other
        /// side's servers, and each matched one is removed, so what remains are servers only the
        /// other side has. Example: this side has module 3 with no triggers and the other side
        /// lacks module 3, so it is skipped; the other side has module 5 with two triggers that
        /// this side lacks, so it stays in srvCopy and the result is false.
        /// </summary>
        public virtual bool IsSame(GlobalImageTriggerConfig globalTriggerConfig)
        {
            if (globalTriggerConfig == null)
                return false;

            var srvCopy = new List<ImageTriggerServerConfig>(globalTriggerConfig.Servers);

            for (int i = 0; i < servers.Count; ++i)
            {
                ImageTriggerServerConfig srv = servers[i];
                ImageTriggerServerConfig compSrv = globalTriggerConfig.GetServer(srv.ModuleNr);
                if (compSrv == null)
                {
                    if (srv.Triggers.Count > 0)
                        return false;
                    continue;
                }
                srvCopy.Remove(compSrv);

                // Two empty sides count as equal even if user name, paths or camera folders
                // differ, which matches SaveToXml writing nothing for such servers.
                if (srv.Triggers.Count == 0 && compSrv.Triggers.Count == 0)
                    continue;

                if (!srv.IsSame(compSrv))
                    return false;
            }
            foreach (var srv in srvCopy)
                if (srv.Triggers.Count > 0)
                    return false;

            return true;
        }

        /// <summary>
        /// Servers without triggers are left out, so a reload yields only servers that had
        /// triggers. Each server gets its own ImageTriggersServer element here because
        /// ImageTriggerServerConfig.SaveToXml writes only child elements.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            xmlOut.WriteStartElement("ImageTriggersServers");
            foreach (ImageTriggerServerConfig srv in servers)
            {
                if (srv.Triggers.Count == 0)
                    continue;
                xmlOut.WriteStartElement("ImageTriggersServer");
                srv.SaveToXml(xmlOut, bFull);
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// A node with another name leaves the current servers untouched. Otherwise the list is
        /// replaced: each child node becomes a server from the parameterless constructor (module 0,
        /// sixteen default cameras), which is then overwritten from XML, and the final Sort
        /// restores module-number order.
        /// </summary>
        public virtual void LoadFromXml(XmlNode imageTriggerNode, int version)
        {
            if (imageTriggerNode == null) return;

            if (imageTriggerNode.Name != "ImageTriggersServers") return;

            servers.Clear();
            foreach (XmlNode node in imageTriggerNode.ChildNodes)
            {
                ImageTriggerServerConfig srv = new ImageTriggerServerConfig();
                srv.LoadFromXml(node, version);
                servers.Add(srv);
            }
            servers.Sort();
        }
        #endregion

        /// <summary>
        /// Hands the conversion to every server, which applies it to its own file configuration and
        /// to each trigger's file configuration.
        /// </summary>
        public void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            foreach (var s in Servers)
                s.ConvertTechnostrings(convert);
        }
    }

    /// <summary>
    /// Settings for one module: credentials, a base file configuration, camera folders indexed by
    /// camera number, and trigger channels. A trigger's CameraIndex is used directly as an index
    /// into cameraConfigs, so the camera list has to reach every camera index that the triggers
    /// use.
    /// </summary>
    [Serializable]
    public class ImageTriggerServerConfig : IComparable<ImageTriggerServerConfig>
    {
        public List<ImageTriggerChannelConfiguration> Triggers
        {
            get { return triggers; }
        }

        #region Members

        protected int moduleNr;
        protected String userName;
        protected String password;
        protected String loginData;

        /// <summary>
        /// fileConf is the server-wide template; UpdateTriggerFileConfigs and
        /// GetFileConfigForCleanup derive per-camera directories and settings from it.
        /// </summary>
        protected ArchiverFileConfiguration fileConf;
        protected List<ImageTriggerCameraConfig> cameraConfigs;

        protected List<ImageTriggerChannelConfiguration> triggers;
        #endregion

        public ImageTriggerServerConfig()
            : this(null)
        {
        }

        public ImageTriggerServerConfig(CModule module)
        {
            userName = "admin";
            password = "";
            fileConf = new ArchiverFileConfiguration(0);
            if (module != null)
            {
                moduleNr = module.ModuleNr;
                // The module's name becomes a subfolder under ImageData, passed to
                // AppendPathToDefaultBaseDir; with no module only ImageData is passed.
                string newPath = System.IO.Path.Combine("ImageData", module.Name);
                fileConf.AppendPathToDefaultBaseDir(newPath);
            }
            else
            {
                moduleNr = 0;
                fileConf.AppendPathToDefaultBaseDir("ImageData");
            }

            // Creates at least 16 cameras, or more when the module's last analog signal has a
            // higher number: a last SignalNr of 23 gives 24 cameras (0 to 23), while 5 gives 16.
            // The null check short-circuits before Analog is read.
            int count = Math.Max(16, module != null && module.Analog.Length > 0 ? (int)module.Analog[module.Analog.Length - 1].Id.SignalNr + 1 : 16);

            cameraConfigs = new List<ImageTriggerCameraConfig>();
            // Each camera starts with a folder named after its index. When the module has an
            // analog signal with the same number and a non-empty name, that name replaces the
            // default, e.g. signal 2 named "Line A" makes camera 2's Directory "Line A".
            for (int i = 0; i < count; ++i)
            {
                cameraConfigs.Add(new ImageTriggerCameraConfig(i));
                if (module != null)
                {
                    var signal = module.Analog.FirstOrDefault(s => s.Id.SignalNr == i);
                    if (!String.IsNullOrEmpty(signal?.Name))
                        cameraConfigs[i].Directory = signal.Name;
                }
            }

            triggers = new List<ImageTriggerChannelConfiguration>();
        }

        public int ModuleNr
        {
            get { return moduleNr; }
            set { moduleNr = value; }
        }

        public String UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public String Password
        {
            get { return password; }
            set { password = value; }
        }

        public String LoginData
        {
            get { return loginData; }
            set { loginData = value; }
        }

        public ArchiverFileConfiguration FileConfig
        {
            get { return fileConf; }
            set { fileConf = value; }
        }

        public List<ImageTriggerCameraConfig> CameraConfigs
        {
            get { return cameraConfigs; }
        }
        #region Save/Load

        /// <summary>
        /// Every field must match, and cameras and triggers are compared position by position, so
        /// the same entries in a different order count as different; LoadFromXml sorts triggers to
        /// keep that order stable.
        /// </summary>
        public virtual bool IsSame(ImageTriggerServerConfig imageTriggerSrvConfig)
        {
            if (imageTriggerSrvConfig == null)
                return false;

            if (userName != imageTriggerSrvConfig.UserName)
                return false;

            if (password != imageTriggerSrvConfig.Password)
                return false;

            if (loginData != imageTriggerSrvConfig.LoginData)
                return false;

            if (moduleNr != imageTriggerSrvConfig.ModuleNr)
                return false;

            if (!fileConf.IsSame(imageTriggerSrvConfig.FileConfig))
                return false;

            if (cameraConfigs.Count != imageTriggerSrvConfig.CameraConfigs.Count)
                return false;
            for (int i = 0; i < cameraConfigs.Count; ++i)
            {
                if (!cameraConfigs[i].IsSame(imageTriggerSrvConfig.CameraConfigs[i]))
                    return false;
            }

            if (triggers.Count != imageTriggerSrvConfig.triggers.Count)
                return false;

            for (int i = 0; i < triggers.Count; ++i)
            {
                if (!triggers[i].IsSame(imageTriggerSrvConfig.triggers[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when at least one active trigger points at the camera; inactive triggers are
        /// ignored.
        /// </summary>
        public bool HasActiveTriggersForCamera(int cameraIndex)
        {
            foreach (var t in triggers)
                if (t.Active && t.CameraIndex == cameraIndex)
                    return true;
            return false;
        }

        /// <summary>
        /// Collects the distinct file extensions of the camera's active triggers and joins them
        /// with ';' in sorted order, or returns null when there are none. Example: active triggers
        /// with png, jpg and png give "jpg;png". The result fits the fileExtensions argument of
        /// ImageTriggerCameraConfig.GetFileConfigForCleanup.
        /// </summary>
        public String GetFileExtensionsForCamera(int cameraIndex)
        {
            var set = new System.Collections.Generic.SortedSet<string>();
            foreach (var t in triggers)
                if (t.Active && t.CameraIndex == cameraIndex)
                    set.Add(t.FileConfig.FileExtension);

            if (set.Count == 0)
                return null;

            var st = new System.Text.StringBuilder();
            foreach (var e in set)
            {
                if (st.Length > 0)
                    st.Append(';');
                st.Append(e);
            }
            return st.ToString();
        }

        /// <summary>
        /// Writes only child elements; the caller supplies the surrounding element.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            xmlOut.AddElement("ModuleNr", moduleNr);
            xmlOut.AddElementCryptedUser("UserName", UserName);
            xmlOut.AddElementCrypted("Password", Password);
            // loginData holds an XML fragment and is written raw, so its markup goes out as
            // elements, the counterpart of reading InnerXml in LoadFromXml; nothing is written
            // when it is null or empty.
            if (!String.IsNullOrEmpty(loginData))
            {
                xmlOut.WriteStartElement("CaptureLoginData");
                xmlOut.WriteRaw(loginData);
                xmlOut.WriteEndElement();
            }

            fileConf.SaveToXml(xmlOut, "FileConfiguration", bFull, FileConfigModeEnum.Server);

            xmlOut.WriteStartElement("Cameras");
            for (int i = 0; i < cameraConfigs.Count; ++i)
            {
                xmlOut.WriteStartElement("Camera");
                cameraConfigs[i].SaveToXml(xmlOut, bFull);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            // Refreshing first means the saved trigger file configurations carry the server's
            // current directories, folder settings and camera quotas.
            UpdateTriggerFileConfigs();
            xmlOut.WriteStartElement("Triggers");
            foreach (ImageTriggerChannelConfiguration trigger in triggers)
                trigger.SaveToXml(xmlOut, bFull);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// ModuleNr and UserName fall back to their current values when missing, while a missing
        /// Password becomes empty. Cameras are loaded before triggers because
        /// UpdateTriggerFileConfigs reads the camera folders and quotas.
        /// </summary>
        public virtual void LoadFromXml(XmlNode parentNode, int version)
        {
            if (parentNode == null)
                return;

            ModuleNr = parentNode.LoadElementInt("ModuleNr", ModuleNr);
            UserName = parentNode.LoadElementStringCryptedUser("UserName", UserName);
            Password = parentNode.LoadElementStringCrypted("Password", "");
            // A missing CaptureLoginData element clears earlier login data rather than keeping it.
            XmlNode nodeIt = parentNode["CaptureLoginData"];
            if (nodeIt != null)
                loginData = nodeIt.InnerXml;
            else
                loginData = null;

            fileConf.LoadFromXml(parentNode["FileConfiguration"], version, FileConfigModeEnum.Server);

            XmlNode camerasNode = parentNode["Cameras"];
            // Without a Cameras element, the existing camera list stays in place, such as the
            // sixteen defaults from the parameterless constructor.
            if (camerasNode != null)
            {
                cameraConfigs.Clear();
                foreach (XmlNode node in camerasNode.ChildNodes)
                {
                    ImageTriggerCameraConfig cam = new ImageTriggerCameraConfig();
                    cam.LoadFromXml(node, version);
                    cameraConfigs.Add(cam);
                }
            }

            XmlNode triggersNode = parentNode["Triggers"];
            // Triggers are replaced only when the element exists. Sorting by signal id gives the
            // order that IsSame compares, and the refresh recomputes their file configurations
            // from the loaded server and camera settings.
            if (triggersNode != null)
            {
                triggers.Clear();
                foreach (XmlNode node in triggersNode.ChildNodes)
                {
                    ImageTriggerChannelConfiguration trigger = new ImageTriggerChannelConfiguration();
                    trigger.LoadFromXml(node, version);
                    triggers.Add(trigger);
                }

                triggers.Sort();
                UpdateTriggerFileConfigs();
            }
        }
        #endregion

        /// <summary>
        /// Camera folders do not pass through the conversion; only the server and trigger file
        /// configurations do.
        /// </summary>
        public void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            fileConf.ConvertTechnostrings(convert);
            foreach (var t in triggers)
                t.FileConfig.ConvertTechnostrings(convert);
        }

        /// <summary>
        /// Rebuilds each trigger's file configuration from server settings. Base and backup
        /// directories become the server's directories joined with the camera folder and end in a
        /// backslash, folder organisation and drive credentials are copied, and cleanup is set to
        /// quota mode with the camera's quota. Example: base D:\Img and camera folder Camera 2 give
        /// D:\Img\Camera 2\.
        /// </summary>
        public void UpdateTriggerFileConfigs()
        {
            foreach (var channel in triggers)
            {
                int index = channel.CameraIndex;
                var cam = cameraConfigs[index];
                // When Path.Combine throws, CPathCleaner.CleanDirectory cleans the server
                // directory and the camera folder, the cleaned values are stored back into the
                // server and camera settings, and the join is retried; an exception from the retry
                // is not caught.
                try
                {
                    channel.FileConfig.BaseDirectory = System.IO.Path.Combine(fileConf.BaseDirectory, cam.Directory);
                }
                catch (Exception)
                {
                    fileConf.BaseDirectory = Utility.CPathCleaner.CleanDirectory(fileConf.BaseDirectory);
                    cam.Directory = Utility.CPathCleaner.CleanDirectory(cam.Directory);
                    channel.FileConfig.BaseDirectory = System.IO.Path.Combine(fileConf.BaseDirectory, cam.Directory);
                }

                try
                {
                    channel.FileConfig.BackupDirectory = System.IO.Path.Combine(fileConf.BackupDirectory, cam.Directory);
                }
                catch (Exception)
                {
                    fileConf.BackupDirectory = Utility.CPathCleaner.CleanDirectory(fileConf.BackupDirectory);
                    cam.Directory = Utility.CPathCleaner.CleanDirectory(cam.Directory);
                    channel.FileConfig.BackupDirectory = System.IO.Path.Combine(fileConf.BackupDirectory, cam.Directory);
                }

                if (!channel.FileConfig.BaseDirectory.EndsWith("\\"))
                    channel.FileConfig.BaseDirectory += @"\";
                if (!channel.FileConfig.BackupDirectory.EndsWith("\\"))
                    channel.FileConfig.BackupDirectory += @"\";
                channel.FileConfig.DriveUserName = fileConf.DriveUserName;
                channel.FileConfig.DrivePassword = fileConf.DrivePassword;
                channel.FileConfig.MaxSubdirs = fileConf.MaxSubdirs;
                channel.FileConfig.SubDirOrg = fileConf.SubDirOrg;
                channel.FileConfig.StartOfDay = fileConf.StartOfDay;
                channel.FileConfig.FirstDayOfWeek = fileConf.FirstDayOfWeek;
                channel.FileConfig.WeekRule = fileConf.WeekRule;
                channel.FileConfig.SplitSubdirs = fileConf.SplitSubdirs;
                channel.FileConfig.ResetFileIndexOnNewDir = fileConf.ResetFileIndexOnNewDir;
                channel.FileConfig.Use4NumberYears = fileConf.Use4NumberYears;
                // These cleanup settings are set here whatever the trigger's own file
                // configuration held before.
                channel.FileConfig.AutoCleanup = true;
                channel.FileConfig.CleanupMode = CleanupModeEnum.Quota;
                channel.FileConfig.Quota = cam.Quota;
                channel.FileConfig.KeepMinFiles = false;
            }
        }

        /// <summary>
        /// Only appends cameras: a list that is already long enough is left as it is, and existing
        /// camera folders are never renamed. New cameras get default or signal-name folders the
        /// same way as in the constructor.
        /// </summary>
        public void UpdateCameraConfigs(CModule module)
        {
            // The count uses the same rule as the constructor: at least 16, or the last analog
            // SignalNr + 1. Unlike the constructor, there is no guard for a null module.
            int count = Math.Max(16, module.Analog.Length > 0 ? (int)module.Analog[module.Analog.Length - 1].Id.SignalNr + 1 : 16);

            if (cameraConfigs.Count >= count)
                return;

            for (int i = cameraConfigs.Count; i < count; ++i)
            {
                cameraConfigs.Add(new ImageTriggerCameraConfig(i));
                var signal = module.Analog.FirstOrDefault(s => s.Id.SignalNr == i);
                if (!String.IsNullOrEmpty(signal?.Name))
                    cameraConfigs[i].Directory = signal.Name;
            }
        }

        /// <summary>
        /// Orders by module number; the Sort calls on the server list use it.
        /// </summary>
        public int CompareTo(ImageTriggerServerConfig other)
        {
            return moduleNr - other.moduleNr;
        }
    }

    /// <summary>
    /// Folder name and quota for one camera; the quota becomes the Quota of the cleanup
    /// configurations derived for that camera.
    /// </summary>
    [Serializable]
    public class ImageTriggerCameraConfig
    {
        protected String directory;
        protected int quota;

        /// <summary>
        /// Used when loading from XML, where the directory is read afterwards; a missing Directory
        /// element leaves it empty.
        /// </summary>
        public ImageTriggerCameraConfig()
        {
            directory = "";
            quota = 1000;
        }

        /// <summary>
        /// The default folder for camera n is "Camera n", e.g. index 3 gives "Camera 3".
        /// </summary>
        public ImageTriggerCameraConfig(int index)
        {
            directory = "Camera " + index;
            quota = 1000;
        }

        public String Directory
        {
            get { return directory; }
            set { directory = value; }
        }

        public int Quota
        {
            get { return quota; }
            set { quota = value; }
        }
        #region Save/Load

        public virtual bool IsSame(ImageTriggerCameraConfig other)
        {
            if (other == null)
                return false;

            if (directory != other.directory)
                return false;

            if (quota != other.quota)
                return false;

            return true;
        }

        /// <summary>
        /// Builds a separate configuration for cleaning up this camera's folder. It uses the same
        /// directory joining and copied settings as UpdateTriggerFileConfigs, but without path
        /// cleaning or a trailing backslash, and with FileExtension set to the given list, such as
        /// the "jpg;png" from GetFileExtensionsForCamera. The server configuration passed in is
        /// only read.
        /// </summary>
        public ArchiverFileConfiguration GetFileConfigForCleanup(ArchiverFileConfiguration serverFileConfig, String fileExtensions)
        {
            return new ArchiverFileConfiguration(0)
            {
                BaseDirectory = System.IO.Path.Combine(serverFileConfig.BaseDirectory, Directory),
                BackupDirectory = System.IO.Path.Combine(serverFileConfig.BackupDirectory, Directory),
                DriveUserName = serverFileConfig.DriveUserName,
                DrivePassword = serverFileConfig.DrivePassword,
                MaxSubdirs = serverFileConfig.MaxSubdirs,
                SubDirOrg = serverFileConfig.SubDirOrg,
                StartOfDay = serverFileConfig.StartOfDay,
                FirstDayOfWeek = serverFileConfig.FirstDayOfWeek,
                WeekRule = serverFileConfig.WeekRule,
                SplitSubdirs = serverFileConfig.SplitSubdirs,
                ResetFileIndexOnNewDir = serverFileConfig.ResetFileIndexOnNewDir,
                Use4NumberYears = serverFileConfig.Use4NumberYears,
                AutoCleanup = true,
                CleanupMode = CleanupModeEnum.Quota,
                Quota = quota,
                KeepMinFiles = false,
                FileExtension = fileExtensions
            };
        }

        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            xmlOut.AddElement("Directory", directory);
            xmlOut.AddElement("Quota", quota);
        }

        /// <summary>
        /// Missing elements keep the current values, so a camera loaded without Quota keeps the
        /// constructor's default.
        /// </summary>
        public virtual void LoadFromXml(XmlNode node, int version)
        {
            directory = node.LoadElementString("Directory", directory);
            quota = node.LoadElementInt("Quota", quota);
        }
        #endregion

    }

    /// <summary>
    /// One trigger channel: the Id carries the camera index inside its SignalNr, and the channel
    /// has its own start condition and file configuration.
    /// </summary>
    [Serializable]
    public class ImageTriggerChannelConfiguration : IComparable<ImageTriggerChannelConfiguration>
    {
        #region Members

        protected bool active;
        protected String name;
        protected SignalId id;
        protected TimeSpan preTriggerTime;
        protected TimeSpan triggerDeadTime;
        protected ImageTriggerConfiguration startTrigger;
        protected int maxRetries;
        private ArchiverFileConfiguration fileConfig;
        protected bool tempDisabled;
        #endregion

        public ImageTriggerChannelConfiguration()
        {
            active = true;
            name = "Image trigger";
            // Signal number 400 decodes to camera 0, last digit 0, under CameraIndex.
            id = new SignalId(0, 400, true);
            preTriggerTime = TimeSpan.FromSeconds(0);
            startTrigger = new ImageTriggerConfiguration();
            triggerDeadTime = TimeSpan.FromSeconds(1);
            maxRetries = 3;
            tempDisabled = false;
            fileConfig = new ArchiverFileConfiguration(0);
        }

        /// <summary>
        /// Copies a template channel under a new signal number: index becomes the SignalNr on the
        /// template's module and is also passed to the new file configuration. Only the naming
        /// fields and the extension are copied from the template's file configuration; directories
        /// and cleanup settings keep the new configuration's values until UpdateTriggerFileConfigs
        /// sets them, and TempDisabled is reset.
        /// </summary>
        public ImageTriggerChannelConfiguration(ImageTriggerChannelConfiguration src, int index)
        {
            active = src.Active;
            name = src.Name;
            id = new SignalId((int)src.Id.ModuleNr, index, true);
            preTriggerTime = src.PreTriggerTime;
            triggerDeadTime = src.TriggerDeadTime;
            // The copy gets its own ImageTriggerConfiguration object, so later edits to one
            // channel's type or level do not change the template.
            startTrigger = new ImageTriggerConfiguration(src.StartTrigger);

            maxRetries = src.maxRetries;
            tempDisabled = false;
            fileConfig = new ArchiverFileConfiguration(index);
            fileConfig.BaseFileName = src.FileConfig.BaseFileName;
            fileConfig.MaxFileNumber = src.FileConfig.MaxFileNumber;
            fileConfig.CurrentFileIndex = src.FileConfig.CurrentFileIndex;
            fileConfig.resetFileIndex = src.FileConfig.resetFileIndex;
            fileConfig.FileNaming = src.FileConfig.FileNaming;
            fileConfig.ReuseTechnoFileName = src.FileConfig.ReuseTechnoFileName;
            fileConfig.TechnoFileName = src.FileConfig.TechnoFileName;
            fileConfig.TrimAll = src.FileConfig.TrimAll;
            fileConfig.FileExtension = src.FileConfig.FileExtension;

        }

        public SignalId Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The camera index is packed into SignalNr as 400 + camera * 10 + last digit. Reading
        /// subtracts 400 and divides by 10, e.g. 437 gives camera 3. Setting clamps the value to
        /// 0..99 and keeps the last digit: setting camera 5 on 437 gives 457, and 150 is clamped to
        /// 99, giving 1397.
        /// </summary>
        public int CameraIndex
        {
            get { return (int)(id.SignalNr - 400) / 10; }
            set
            {
                int ci = Math.Max(0, Math.Min(99, value));
                id.SignalNr = (uint)((int)id.SignalNr % 10 + ci * 10 + 400);
            }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool TempDisabled
        {
            get { return tempDisabled; }
            set { tempDisabled = value; }
        }

        public String Name
        {
            get { return name; }
            // Null or empty values are ignored and the previous name stays.
            set
            {
                if (!String.IsNullOrEmpty(value)) name = value;
            }
        }

        public TimeSpan PreTriggerTime
        {
            get { return preTriggerTime; }
            set { preTriggerTime = value; }
        }

        public TimeSpan TriggerDeadTime
        {
            get { return triggerDeadTime; }
            set { triggerDeadTime = value; }
        }

        public ImageTriggerConfiguration StartTrigger
        {
            get { return startTrigger; }
            set { startTrigger = value; }
        }

        public ArchiverFileConfiguration FileConfig
        {
            get { return fileConfig; }
            set { fileConfig = value; }
        }

        public Int32 MaxRetries
        {
            get { return maxRetries; }
            set { maxRetries = value; }
        }

        #region Save/Load

        /// <summary>
        /// Unlike the server level, this writes its own ImageTriggerChannel element, which
        /// LoadFromXml and DeserializeFromString expect. Pre-trigger and dead times are stored
        /// inside StartTrigger next to the trigger condition. TempDisabled is not written.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            xmlOut.WriteStartElement("ImageTriggerChannel");
            xmlOut.AddElement("Id", Id.ToString());
            xmlOut.AddElement("Name", Name);
            xmlOut.AddElement("Active", Active);

            //startrigger
            xmlOut.WriteStartElement("StartTrigger");
            xmlOut.AddElement("PreTriggerTime", preTriggerTime);
            xmlOut.AddElement("TriggerDeadTime", triggerDeadTime);
            xmlOut.AddElement("TriggerSignal", startTrigger.TriggerSignal.ToString());
            // The trigger type is written as its integer value and is cast back to TriggerType
            // when loaded.
            xmlOut.AddElement("TriggerType", (int)startTrigger.Type);
            xmlOut.AddElement("TriggerLevel", startTrigger.Level);
            xmlOut.WriteEndElement();

            fileConfig.SaveToXml(xmlOut, "FileConfiguration", bFull, FileConfigModeEnum.Trigger);

            xmlOut.AddElement("MaxRetries", MaxRetries);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// A node with any other name is ignored, and the channel keeps its values. Missing
        /// elements keep the current values, and the StartTrigger block is read only when present.
        /// </summary>
        public virtual void LoadFromXml(XmlNode videoNode, int version)
        {
            if (videoNode.Name != "ImageTriggerChannel") return;

            // When Id is missing, the fallback is the current Id's string form, which
            // SignalId.Parse reads back.
            Id = SignalId.Parse(videoNode.LoadElementString("Id", Id.ToString()));
            Name = videoNode.LoadElementString("Name", Name);
            Active = videoNode.LoadElementBool("Active", Active);

            XmlNode starTriggerNode = videoNode["StartTrigger"];
            if (null != starTriggerNode)
            {
                preTriggerTime = starTriggerNode.LoadElementTimeSpan("PreTriggerTime", preTriggerTime);
                triggerDeadTime = starTriggerNode.LoadElementTimeSpan("TriggerDeadTime", triggerDeadTime);
                startTrigger.TriggerSignal = SignalId.Parse(starTriggerNode.LoadElementString("TriggerSignal", startTrigger.TriggerSignal.ToString()));
                startTrigger.Type = (TriggerType)starTriggerNode.LoadElementInt("TriggerType", (int)startTrigger.Type);
                startTrigger.Level = starTriggerNode.LoadElementDouble("TriggerLevel", startTrigger.Level);
            }

            fileConfig.LoadFromXml(videoNode["FileConfiguration"], version, FileConfigModeEnum.Trigger);

            MaxRetries = videoNode.LoadElementInt("MaxRetries", MaxRetries);
        }

        /// <summary>
        /// Writes the channel with bFull false; closing the writer flushes the output into the
        /// StringBuilder before it is read.
        /// </summary>
        public String SerializeToString()
        {
            System.Text.StringBuilder st = new System.Text.StringBuilder();
            var xmlWriter = XmlWriter.Create(st);
            SaveToXml(xmlWriter, false);
            xmlWriter.Close();
            return st.ToString();
        }

        /// <summary>
        /// Returns null for null or empty input, for input that fails to parse or load, or for XML
        /// whose root is not ImageTriggerChannel. The version passed to LoadFromXml is fixed.
        /// </summary>
        public static ImageTriggerChannelConfiguration DeserializeFromString(String input)
        {
            if (String.IsNullOrEmpty(input)) return null;

            try
            {
                var xmlDocument = new System.Xml.XmlDocument();
                xmlDocument.LoadXml(input);
                var node = xmlDocument["ImageTriggerChannel"];
                if (node == null) return null;
                ImageTriggerChannelConfiguration n = new ImageTriggerChannelConfiguration();
                n.LoadFromXml(node, 21);
                return n;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
        /// <summary>
        /// TempDisabled is not compared, so two channels that differ only there count as the same.
        /// </summary>
        public virtual bool IsSame(ImageTriggerChannelConfiguration channel)
        {
            if (channel == null)
                return false;

            if (Id != channel.Id)
                return false;
            if (Name != channel.Name)
                return false;
            if (Active != channel.Active)
                return false;
            if (preTriggerTime != channel.PreTriggerTime)
                return false;
            if (triggerDeadTime != channel.TriggerDeadTime)
                return false;

            if (!StartTrigger.IsSame(channel.StartTrigger))
                return false;

            if (!fileConfig.IsSame(channel.fileConfig))
                return false;

            if (MaxRetries != channel.MaxRetries)
                return false;

            return true;
        }

        /// <summary>
        /// Orders by SignalId; LoadFromXml's triggers.Sort uses it.
        /// </summary>
        public int CompareTo(ImageTriggerChannelConfiguration other)
        {
            return id.CompareTo(other.id);
        }
    }

    /// <summary>
    /// The condition that starts a trigger: a signal, a TriggerType and a level.
    /// </summary>
    [Serializable]
    public class ImageTriggerConfiguration
    {
        #region Members

        protected SignalId triggerSignal;
        protected TriggerType type;
        protected double level;
        #endregion

        /// <summary>
        /// By default the trigger watches signal 0 on module 0 for a rising edge at level 0.
        /// </summary>
        public ImageTriggerConfiguration()
        {
            triggerSignal = new SignalId(0, 0, true);
            type = TriggerType.RisingEdge;
            level = 0;
        }

        /// <summary>
        /// Copies the three values from src.
        /// </summary>
        public ImageTriggerConfiguration(ImageTriggerConfiguration src)
        {
            triggerSignal = src.TriggerSignal;
            type = src.Type;
            level = src.Level;
        }

        public SignalId TriggerSignal
        {
            get { return triggerSignal; }
            set { triggerSignal = value; }
        }

        public TriggerType Type
        {
            get { return type; }
            set { type = value; }
        }

        public double Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// Level is compared with exact double equality, e.g. 0.1 and 0.10000001 count as
        /// different.
        /// </summary>
        public bool IsSame(ImageTriggerConfiguration config)
        {
            if (TriggerSignal != config.TriggerSignal)
                return false;

            if (Type != config.Type)
                return false;

            if (Level != config.Level)
                return false;

            return true;
        }
    }

    #region configuration windows

    /// <summary>
    /// Carries connection settings and a dialog callback to a connection test; the constructor
    /// leaves the bucket fields unset, and callers fill them afterwards.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation]
    public class InfluxTestConnectionArgs
    {
        public String DataBucketName;
        public String StaticBucketName;
        public bool UseStaticBucket;

        public InfluxConnectionConfig Settings;
        public IQualeliaDialogCallback2 Cb;

        public InfluxTestConnectionArgs(InfluxConnectionConfig conSettings, IQualeliaDialogCallback2 cb)
        {
            Cb = cb;
            Settings = conSettings;
        }
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public class InfluxTestConnectionResult
    {
        /// <summary>
        /// Result of a connection test: a health flag and a version string.
        /// </summary>
        public Boolean Health;
        public String Version;
        public InfluxTestConnectionResult() { }
    }

    //for handling bucket list
    [Serializable]
    [System.Reflection.Obfuscation]
    public class BucketInfo
    {
        /// <summary>
        /// ToString returns this Name, so lists that display items through ToString show the bucket
        /// name.
        /// </summary>
        public String Name;
        public override String ToString()
        {
            return Name;
        }

        public BucketInfo()
        {
        }
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public class InfluxBucketConfigurationResult
    {
        /// <summary>
        /// Result of a bucket query: a message and a bucket list.
        /// </summary>
        public String Message;

        public List<BucketInfo> Buckets;
        /// <summary>
        /// The list is created empty here, so AddInfo can append right away.
        /// </summary>
        public InfluxBucketConfigurationResult()
        {
            Buckets = new List<BucketInfo>();
        }

        /// <summary>
        /// Appends a BucketInfo holding only the given name; duplicate names are not checked.
        /// </summary>
        public void AddInfo(String bucketName, Int64 retentionTime)
        {
            BucketInfo bucket = new BucketInfo()
            {
                Name = bucketName
            };
            Buckets.Add(bucket);
        }
    }
    #endregion
}
