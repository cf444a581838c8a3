/*
 * Describes file transfers: uploads of one or more paths, downloads in three modes, and zip
 * downloads that bundle several download requests, each paired with a zip directory string. Before
 * a request is used, Resolve expands the leading folder placeholders in its paths through the
 * shared static Resolve. BackupType is a two-value enumeration, Hot or Cold, built on Enumeration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    [KnownType(typeof(FileDownloadRequest))]
    [KnownType(typeof(FileUploadRequest))]
    [KnownType(typeof(ZipDownloadRequest))]
    public abstract class TransferRequest
    {
        /// <summary>
        /// Rewrites the request's own paths in place, replacing placeholders with real folders.
        /// </summary>
        public abstract void Resolve();
        /// <summary>
        /// Expands one leading placeholder. Null, empty or unprefixed paths come back unchanged.
        /// "{PROGFILES_x86}" does not match "{PROGFILES}" because of the closing brace, so the
        /// check order is harmless. Example: "{TEMPFILES}\a.zip" becomes the temp path, then
        /// "qualeliaHD", then "\a.zip".
        /// </summary>
        public static string Resolve(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (path.StartsWith(@"{PROGFILES}"))
                {
                    path = path.Remove(0, @"{PROGFILES}".Length);
                    path = path.Insert(0, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles));
                }
                else if (path.StartsWith(@"{PROGFILES_x86}"))
                {
                    path = path.Remove(0, @"{PROGFILES_x86}".Length);
                    // A 32-bit OS has no separate x86 program files folder, so the normal program
                    // files folder is used there.
                    var specialFolder = System.Environment.Is64BitOperatingSystem ? System.Environment.SpecialFolder.ProgramFilesX86 : System.Environment.SpecialFolder.ProgramFiles;
                    path = path.Insert(0, System.Environment.GetFolderPath(specialFolder));
                }
                else if (path.StartsWith(@"{TEMPFILES}"))
                {
                    path = path.Remove(0, @"{TEMPFILES}".Length);
                    path = path.Insert(0, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "qualeliaHD").TrimEnd('\\'));
                }
            }
            return path;
        }
    }

    [DataContract]
    public class FileUploadRequest : TransferRequest
    {
        [DataMember]
        public bool Unzip;
        [DataMember]
        public List<string> Paths;
        /// <summary>
        /// A single path becomes a one-element list, so Paths is handled the same way whichever
        /// constructor is used.
        /// </summary>
        public FileUploadRequest(string path, bool unzip = false) :this(new List<String>() { path }, unzip)
        {

        }

        public FileUploadRequest(List<string> paths, bool unzip = false)
        {
            Unzip = unzip;
            Paths = paths;
        }

        public override void Resolve()
        {
            // Replaces each entry in place; Paths must not be null.
            for (int i = 0; i < Paths.Count; ++i)
                Paths[i] = Resolve(Paths[i]);
        }
    }

    [DataContract]
    public class FileDownloadRequest : TransferRequest
    {
        /// <summary>
        /// Set only by the constructors: 0 uses Path, 1 uses StoreName and SegmentId, and 2 uses
        /// StoreName, EventId, StampUtc and the blob fields. The fields of the other modes stay at
        /// their defaults.
        /// </summary>
        [DataMember]
        public int Mode;
        [DataMember]
        public string Path;
        [DataMember]
        public string SegmentId;
        [DataMember]
        public string StoreName;
        [DataMember]
        public string EventId;
        [DataMember]
        public long StampUtc;
        [DataMember]
        public string FieldBlob;
        [DataMember]
        public string FieldBlobName;

        public FileDownloadRequest(string path)
        {
            Mode = 0;
            Path = path;
        }

        public FileDownloadRequest(string storeName, string segmentId)
        {
            Mode = 1;
            StoreName = storeName;
            SegmentId = segmentId;
        }
        public FileDownloadRequest(string storeName, string eventId, long stampUtc, string fieldBlob, string fieldBlobName)
        {
            Mode = 2;
            StoreName = storeName;
            EventId = eventId;
            StampUtc = stampUtc;
            FieldBlob = fieldBlob;
            FieldBlobName = fieldBlobName;
        }

        /// <summary>
        /// Mode 1 gives "store/segment" and mode 2 gives "store/event/blob"; any other Mode gives
        /// "".
        /// </summary>
        public override string ToString()
        {
            switch (Mode)
            {
                case 0:
                    return Path;
                case 1:
                    return StoreName + "/" + SegmentId;
                case 2:
                    return StoreName + "/" + EventId + "/" + FieldBlob;
            }
            return "";
        }

        /// <summary>
        /// Only Path is expanded; in modes 1 and 2 Path is null, and the static Resolve returns
        /// null unchanged.
        /// </summary>
        public override void Resolve()
        {
            Path = Resolve(Path);
        }
    }

    [DataContract]
    public class ZipDownloadRequest : TransferRequest
    {
        /// <summary>
        /// Each pair holds a download request and the zipDir string that Add attaches to it.
        /// </summary>
        [DataMember]
        public List<KeyValuePair<FileDownloadRequest, string>> SubRequests;

        public ZipDownloadRequest()
        {
            SubRequests = new List<KeyValuePair<FileDownloadRequest, string>>();
        }

        public void Add(FileDownloadRequest fileReq, string zipDir)
        {
            SubRequests.Add(new KeyValuePair<FileDownloadRequest, string>(fileReq, zipDir));
        }

        /// <summary>
        /// Resolves each nested download request; the zipDir strings are left unchanged.
        /// </summary>
        public override void Resolve()
        {
            foreach (var item in SubRequests)
            {
                item.Key.Resolve();
            }
        }
    }

    /// <summary>
    /// Instances come only from Hot (index 0), Cold (index 1) or the explicit int cast, because the
    /// constructor is private.
    /// </summary>
    [DataContract]
    public class BackupType : Enumeration
    {
        private BackupType(int index)
        {
            this.index = index;
        }
        /// <summary>
        /// Builds a new instance with any int index, not only 0 or 1.
        /// </summary>
        public static explicit operator BackupType(int index)
        {
            return new BackupType(index);
        }
        public static BackupType Hot = new BackupType(0);
        public static BackupType Cold = new BackupType(1);
    }

}
