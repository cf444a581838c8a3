/*
 * Holds the settings of one import task: a Configuration with the store id, credentials and DAT
 * writer options, kept both as an object and as an XML string. The config field is marked
 * NonSerialized, so binary serialization carries only configAsString, and Config rebuilds the
 * object from it lazily; the XmlSerializerIsCrap property does the same conversion in both
 * directions for XML serialization. The task creates its ImportControl and ImportWorker on first
 * request and reuses them. Configuration writes the password through the host's encryption
 * service, except in the compare form that IsSame uses.
 */
using System;
using System.Windows.Forms;
using qualelia.DatCoordinator.Plugin;
using qualelia.DatCoordinator.Plugin.Services;
using Icons = qualelia.Icons;
using qualelia.HD.Common;
using System.IO;
using System.Security;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.HD.Client.Files;
using System.Security.Cryptography;
using qualelia.HD.Core;
using System.Xml;
using qualelia.DatCoordinator.Plugin.Models;

namespace qualelia.HD.DatCo
{
    [Serializable]
    public class ImportTask : IPluginTaskData, ICloneable, IPluginTaskDataIsSame
    {
        /// <summary>
        /// DongleBitPos returns this value, and Plugin puts it into the published task info.
        /// </summary>
        internal const int LicenseBitPos = -1; // no need for dongle license

        private string name;
        private IJobData job;

        [NonSerialized]
        private ImportWorker worker;
        [NonSerialized]
        private ImportControl control;
        [NonSerialized]
        Configuration config;
        string configAsString;

        /// <summary>
        /// Yields null while the task has no parent job, as with the parameterless constructor.
        /// </summary>
        internal string FileEncryptionPassword { get { return job?.FileEncryptionPassword; } }

        #region Constructor
        /// <summary>
        /// Gives an empty name, no parent job and a default Configuration.
        /// </summary>
        public ImportTask() : this("", null) { }
        public ImportTask(string name, IJobData job)
        {
            this.job = job;
            this.name = name;
            worker = null;
            control = null;
            configAsString = null;
            config = new Configuration();
        }

        #endregion

        #region Serialisation

        /// <summary>
        /// The getter first regenerates the string from the live config, so it never returns stale
        /// text; the setter replaces config, giving a default Configuration for a null or empty
        /// string and a parsed one otherwise.
        /// </summary>
        public string XmlSerializerIsCrap
        {
            get
            {
                if (config != null)
                    configAsString = config.SaveToString();
                return configAsString;
            }
            set
            {
                configAsString = value;
                if (string.IsNullOrEmpty(value))
                    config = new Configuration();
                else
                    config = Configuration.LoadFromString(value);
            }
        }

        #endregion

        public Configuration Config
        {
            get
            {
                // After binary deserialization config is null, because NonSerialized fields are
                // skipped and the constructor does not run, so it is rebuilt here from
                // configAsString.
                if (config == null)
                {
                    if (string.IsNullOrEmpty(configAsString))
                        config = new Configuration();
                    else
                        config = Configuration.LoadFromString(configAsString);
                }
                return config;
            }
        }

        public void SerializeConfig()
        {
            // Going through Config guarantees that a Configuration exists before it is written
            // out.
            configAsString = Config.SaveToString();
        }

        public int DongleBitPos
        {
            get
            {
                return LicenseBitPos;
            }
        }

        #region IPluginTaskData Support
        public string NameInfo
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public void Reset(IDatCoServiceProvider host)
        {
        }

        public void SetParentJob(IJobData job)
        {
            this.job = job;
        }

        /// <summary>
        /// Only one control exists per task, and repeated calls return that same instance.
        /// </summary>
        public IPluginControl GetControl()
        {
            if (control == null)
                control = new ImportControl();
            return control;
        }

        public IPluginTaskWorker GetWorker()
        {
            if (worker == null)
                worker = new ImportWorker(this);
            return worker;
        }

        public void SetWorker(IPluginTaskWorker worker)
        {
            // A worker of another type makes the cast yield null, and the next GetWorker then
            // creates a new ImportWorker.
            this.worker = worker as ImportWorker;
        }

        public object Clone()
        {
            // The clone has no parent job, worker or control; only the name and configuration
            // carry over.
            ImportTask clone = new ImportTask(name, null);
            // Serializing first makes the copied string reflect the current edits to Config.
            SerializeConfig();
            clone.configAsString = configAsString;
            // Parsing the string gives the clone its own Configuration objects, so edits to one
            // task do not reach the other; the round trip encrypts and decrypts the password
            // through the host service.
            clone.config = Configuration.LoadFromString(configAsString);
            return clone;
        }

        public bool IsSame(IPluginTaskDataIsSame data)
        {
            // Compares the compare-form XML of both tasks; when data is not an ImportTask the
            // comparison is against an empty string, which never matches because the output always
            // contains a Config element.
            return Config.SaveToString(true).Equals((data as ImportTask)?.Config.SaveToString(true) ?? "");
        }

        #endregion

        public class Configuration
        {
            public HdStoreId StoreId;
            public string Username;
            public string Password;
            public DatFileWriterOptions Options;

            public Configuration()
            {
                // The default store has an empty host and store name on port 9180, with empty
                // credentials.
                StoreId = new HdStoreId("", 9180, "");
                Username = string.Empty;
                Password = string.Empty;
                Options = new DatFileWriterOptions();
            }

            #region Serialization
            /// <summary>
            /// outerTag wraps the content in a Config element, and bForCompare writes the password
            /// as PasswordPlain instead of encrypting it into PasswordCrypted.
            /// </summary>
            private void SaveToXml(XmlWriter xmlOut, bool outerTag, bool bForCompare)
            {
                if (outerTag)
                    xmlOut.WriteStartElement("Config");

                StoreId.SaveToXml(xmlOut, true);
                xmlOut.WriteElementString("Username", Username);
                if (bForCompare)
                    xmlOut.WriteElementString("PasswordPlain", Password);
                else
                    xmlOut.WriteElementString("PasswordCrypted", Plugin.Host.GetService<IDatCoEncryptionService>().Encrypt(Password));
                Options.SaveToXml(xmlOut, true);
                
                if (outerTag)
                    xmlOut.WriteEndElement(); //Config
            }

            public string SaveToString(bool bForCompare = false)
            {
                string s = null;
                using (StringWriter sw = new StringWriter())
                using (XmlTextWriter xmlOut = new XmlTextWriter(sw))
                {
                    // No indentation is written, so equal settings give identical strings, which
                    // IsSame relies on.
                    xmlOut.Formatting = System.Xml.Formatting.None;
                    this.SaveToXml(xmlOut, true, bForCompare);
                    s = sw.ToString();
                }
                return s;
            }

            /// <summary>
            /// xmlIn is the Config element itself, and elements that are missing keep the defaults
            /// of the new Configuration.
            /// </summary>
            private static Configuration LoadFromXml(XmlNode xmlIn, bool outerTag)
            {
                Configuration config = new Configuration();

                config.StoreId = HdStoreId.LoadFromXml(xmlIn, true);
                config.Username = XmlHelper.LoadElementString(xmlIn, "Username", config.Username);
                // PasswordCrypted is decrypted when present; otherwise a Base64 Password element
                // is read, and its default is the encoded empty password, so a missing element
                // gives an empty password.
                if (xmlIn["PasswordCrypted"] != null)
                    config.Password = Plugin.Host.GetService<IDatCoEncryptionService>().Decrypt(XmlHelper.LoadElementString(xmlIn, "PasswordCrypted", ""));
                else
                    config.Password = NonObfuscatedSecurity.Base64Decode(XmlHelper.LoadElementString(xmlIn, "Password", NonObfuscatedSecurity.Base64Encode(config.Password)));
                config.Options = DatFileWriterOptions.LoadFromXml(xmlIn, true);
                return config;
            }

            public static Configuration LoadFromString(string s)
            {
                Configuration config = null;
                using (StringReader sr = new StringReader(s))
                {
                    var doc = new XmlDocument();
                    // With no resolver the parser does not fetch external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(sr);
                    // FirstChild is the Config element in strings written by SaveToString, which
                    // adds no XML declaration.
                    config = ImportTask.Configuration.LoadFromXml(doc.FirstChild, false);
                }
                return config;
            }
            #endregion
        }
    }
}
