/*
 * Declares the named reader and writer features, each a Feature built from a tag string, a version
 * (0 for every one here) and a display text taken from the localized resources. The features are
 * then grouped into lists: one for the whole set and others for particular clients. Display texts
 * are copied once when each type initializes and can be refreshed later through the
 * UpdateLocalization methods. A small backup helper derives a base name from a file path and hands
 * the work to the inherited backup routine.
 */
using System;
using System.Collections.Generic;
using qualelia.Utilities;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Each reader feature is one shared static instance declared below. Because the constructor is
	/// protected, new features appear only as fields here or in derived classes.
	/// </summary>
	public class ReaderFeature : Feature
	{
		/// <summary>
		/// The static fields copy resource strings when the type initializes, so this reassigns
		/// Text on the listed instances from Resources again, for example after the UI culture
		/// changes. EncryptedCommunication, TimePeriodNotNullInfoFields and
		/// ExternalTimePeriodDatabases are not reassigned here, so they keep the text read at
		/// initialization.
		/// </summary>
		public static void UpdateLocalization()
		{
			ReaderFeature.Time.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderTime;
			ReaderFeature.TimeOffline.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderTimeOffline;
			ReaderFeature.TimeMaxBytes.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderTimeMax;
			ReaderFeature.TimeLiveCut.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderTimeCut;
			ReaderFeature.Event.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderEvent;
			ReaderFeature.EventAck.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderEventAck;
            ReaderFeature.EventNote.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderEventNote;
			ReaderFeature.EventQuery.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderEventQuery;
			ReaderFeature.Length.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderLength;
			ReaderFeature.License.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderLicense;
			ReaderFeature.LicenseRead.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderLicenseRead;
			ReaderFeature.Diagnostic.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderDiagnostic;
			ReaderFeature.FileTransfer.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderFileTransfer;
			ReaderFeature.UserManagement.Text = qualelia.HD.Common.Properties.Resources.FeatureUserManagement;
            ReaderFeature.UserVersioning.Text = qualelia.HD.Common.Properties.Resources.FeatureUserManagementVersioning;
			ReaderFeature.Authentication.Text = qualelia.HD.Common.Properties.Resources.FeatureAuthentication;
			ReaderFeature.Notification.Text = qualelia.HD.Common.Properties.Resources.FeatureNotification;
			ReaderFeature.AdvanceCleanup.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderCleanup;
			ReaderFeature.UpdateSignals.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderUpdateSignals;
			ReaderFeature.ComputedValue.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderComputedValue;
			ReaderFeature.ADUsers.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderADUsers;
			ReaderFeature.ADUsersDisplayNames.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderADUsersDisplayNames;
			ReaderFeature.SignalTreeChunks.Text = qualelia.HD.Common.Properties.Resources.FeatureSignalTreeChunks;
            ReaderFeature.DynEvent.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderDynEvents;
			ReaderFeature.SupportFileProgress.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderSupportFile;
			ReaderFeature.FieldsEventQuery.Text = qualelia.HD.Common.Properties.Resources.FeatureFixedFieldsEventQuery;
			ReaderFeature.TimePeriod.Text = qualelia.HD.Common.Properties.Resources.FeatureReadTimePeriod;
			ReaderFeature.TimePeriodSignalSubset.Text = qualelia.HD.Common.Properties.Resources.FeatureReadTimePeriodsSubset;
			ReaderFeature.HdQueryUM.Text = qualelia.HD.Common.Properties.Resources.FeatureHdQueryUM;
			ReaderFeature.NonEqui.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderNonEqui;
			ReaderFeature.StoreInfo.Text = qualelia.HD.Common.Properties.Resources.FeatureStoreInfo;
			ReaderFeature.GlobalInfoField.Text = qualelia.HD.Common.Properties.Resources.FeatureGlobalInfoFields;
			ReaderFeature.TimePeriodRename.Text = qualelia.HD.Common.Properties.Resources.FeatureTimePeriodRename;
			ReaderFeature.SystemInformation.Text = qualelia.HD.Common.Properties.Resources.FeatureSystemInformation;
			ReaderFeature.ServerInstanceId.Text = qualelia.HD.Common.Properties.Resources.FeatureServerInstanceId;
			ReaderFeature.StoreMigration.Text = qualelia.HD.Common.Properties.Resources.FeatureStoreMigration;
			ReaderFeature.GetStoreDataRanges.Text = qualelia.HD.Common.Properties.Resources.FeatureGetStoreDataRanges;
		}

		/// <summary>
		/// Passes tag, version and text straight to Feature without further checks.
		/// </summary>
		protected ReaderFeature(string tag, int version, string text)
			: base(tag, version, text)
		{
		}

		/// <summary>
		/// Tags are passed to Feature exactly as written, with mixed casing such as "eventquery",
		/// "FieldsEventQuery" and "HdNonEqui". Several tags, such as "time", "event" and "adusers",
		/// also occur among the writer features, which are instances of a different class.
		/// </summary>
		public static ReaderFeature Time = new ReaderFeature("time", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderTime);
		public static ReaderFeature TimeOffline = new ReaderFeature("timeOffline", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderTimeOffline);
		public static ReaderFeature TimeMaxBytes = new ReaderFeature("timeMaxBytes", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderTimeMax);
		public static ReaderFeature TimeLiveCut = new ReaderFeature("timeLiveCut", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderTimeCut);
		public static ReaderFeature Event = new ReaderFeature("event", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderEvent);
		public static ReaderFeature EventAck = new ReaderFeature("eventAck", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderEventAck);
        public static ReaderFeature EventNote = new ReaderFeature("eventNote", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderEventNote);
		public static ReaderFeature EventQuery = new ReaderFeature("eventquery", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderEventQuery);
		public static ReaderFeature Length = new ReaderFeature("length", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderLength);
		public static ReaderFeature License = new ReaderFeature("license", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderLicense);
		public static ReaderFeature LicenseRead = new ReaderFeature("licenseRead", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderLicenseRead);
		public static ReaderFeature Diagnostic = new ReaderFeature("diagnostic", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderDiagnostic);
		public static ReaderFeature FileTransfer = new ReaderFeature("fileTransfer", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderFileTransfer);
		public static ReaderFeature UserManagement = new ReaderFeature("userManagement", 0, qualelia.HD.Common.Properties.Resources.FeatureUserManagement);
		public static ReaderFeature UserVersioning = new ReaderFeature("userVersioning", 0, qualelia.HD.Common.Properties.Resources.FeatureUserManagementVersioning);
		public static ReaderFeature Authentication = new ReaderFeature("authentication", 0, qualelia.HD.Common.Properties.Resources.FeatureAuthentication);
		public static ReaderFeature Notification = new ReaderFeature("notification", 0, qualelia.HD.Common.Properties.Resources.FeatureNotification);
		public static ReaderFeature AdvanceCleanup = new ReaderFeature("advanceCleanup", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderCleanup);
		public static ReaderFeature UpdateSignals = new ReaderFeature("updateSignals", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderUpdateSignals);
		public static ReaderFeature ComputedValue = new ReaderFeature("computedValue", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderComputedValue);
		public static ReaderFeature ADUsers = new ReaderFeature("adusers", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderADUsers);
		public static ReaderFeature ADUsersDisplayNames = new ReaderFeature("adusersdisplaynames", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderADUsersDisplayNames);
		public static ReaderFeature SignalTreeChunks = new ReaderFeature("signalTreeChunks", 0, qualelia.HD.Common.Properties.Resources.FeatureSignalTreeChunks);
        public static ReaderFeature DynEvent = new ReaderFeature("dynEvent", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderDynEvents);
        public static ReaderFeature SupportFileProgress = new ReaderFeature("supportFileProgress", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderSupportFile);
        public static ReaderFeature FieldsEventQuery = new ReaderFeature("FieldsEventQuery", 0, qualelia.HD.Common.Properties.Resources.FeatureFixedFieldsEventQuery);
        public static ReaderFeature TimePeriod = new ReaderFeature("TimePeriod", 0, qualelia.HD.Common.Properties.Resources.FeatureReadTimePeriod);
        /// <summary>
        /// Reuses the FeatureAuthentication resource, so this feature shows the same text as
        /// Authentication.
        /// </summary>
        public static ReaderFeature EncryptedCommunication = new ReaderFeature("EncryptedCommunication", 0, qualelia.HD.Common.Properties.Resources.FeatureAuthentication);
		public static ReaderFeature TimePeriodSignalSubset = new ReaderFeature("TimePeriodSubset", 0, qualelia.HD.Common.Properties.Resources.FeatureReadTimePeriodsSubset);
		public static ReaderFeature TimePeriodNotNullInfoFields = new ReaderFeature("TimePeriodNotNullInfoFields", 0, qualelia.HD.Common.Properties.Resources.FeatureTimePeriodNotNullInfoField);
		public static ReaderFeature HdQueryUM = new ReaderFeature("HdQueryUM", 0, qualelia.HD.Common.Properties.Resources.FeatureHdQueryUM);
		/// <summary>
		/// The field is named NonEqui but carries the tag "HdNonEqui", while the writer tag
		/// "NonEqui" belongs to WriterFeature.TimeNequi.
		/// </summary>
		public static ReaderFeature NonEqui = new ReaderFeature("HdNonEqui", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderNonEqui);
		public static ReaderFeature StoreInfo = new ReaderFeature("HdStoreInfo", 0, qualelia.HD.Common.Properties.Resources.FeatureStoreInfo);
		public static ReaderFeature GlobalInfoField = new ReaderFeature("GlobalInfoFields", 0, qualelia.HD.Common.Properties.Resources.FeatureGlobalInfoFields);
        /// <summary>
        /// Takes its text from the resource ExternalTimePeriodDatabases, which has no Feature
        /// prefix like the others.
        /// </summary>
        public static ReaderFeature ExternalTimePeriodDatabases = new ReaderFeature("ExternalTimePeriodDatabases", 0, qualelia.HD.Common.Properties.Resources.ExternalTimePeriodDatabases);
		public static ReaderFeature TimePeriodRename = new ReaderFeature("TimePeriodRename", 0, qualelia.HD.Common.Properties.Resources.FeatureTimePeriodRename);
		public static ReaderFeature SystemInformation = new ReaderFeature("SystemInformation", 0, qualelia.HD.Common.Properties.Resources.FeatureSystemInformation);
		public static ReaderFeature ServerInstanceId = new ReaderFeature("ServerInstanceId", 0, qualelia.HD.Common.Properties.Resources.FeatureServerInstanceId);
		public static ReaderFeature StoreMigration = new ReaderFeature("StoreMigration", 0, qualelia.HD.Common.Properties.Resources.FeatureStoreMigration);
		public static ReaderFeature GetStoreDataRanges = new ReaderFeature("GetStoreDataRanges", 0, qualelia.HD.Common.Properties.Resources.FeatureGetStoreDataRanges);

        /// <summary>
        /// Static field initializers run in textual order, so this list must stay below every field
        /// it names; placed above them, it would collect nulls. It holds all 40 reader features,
        /// and a new field is included only if it is added here by hand. AdvanceCleanup comes
        /// before Notification here, unlike the order of the declarations.
        /// </summary>
        public static List<ReaderFeature> All = new List<ReaderFeature>
        {
            Time, TimeOffline, TimeMaxBytes, TimeLiveCut, Event,
            EventAck, EventNote, EventQuery, Length, License, LicenseRead, Diagnostic, FileTransfer,
            UserManagement, UserVersioning, Authentication, AdvanceCleanup, Notification, UpdateSignals, ComputedValue, ADUsers, ADUsersDisplayNames,
            SignalTreeChunks, DynEvent, SupportFileProgress, FieldsEventQuery, TimePeriod, EncryptedCommunication, TimePeriodSignalSubset, TimePeriodNotNullInfoFields,
            HdQueryUM, NonEqui, StoreInfo, GlobalInfoField, ExternalTimePeriodDatabases, TimePeriodRename, SystemInformation, ServerInstanceId, StoreMigration, GetStoreDataRanges
        };

        /// <summary>
        /// An 18-entry subset of the reader features. It includes ExternalTimePeriodDatabases and
        /// TimePeriodRename but leaves out, among others, TimeOffline, Authentication,
        /// EncryptedCommunication, StoreInfo and TimePeriodNotNullInfoFields.
        /// </summary>
        public static List<ReaderFeature> PdaClient = new List<ReaderFeature>
        {
            Time, Event, EventNote, EventQuery,Length, License, Diagnostic, UserManagement, ADUsers, ADUsersDisplayNames,
            TimePeriod, TimePeriodSignalSubset,
            HdQueryUM, NonEqui, GlobalInfoField, ExternalTimePeriodDatabases, TimePeriodRename, SystemInformation
        };

		/// <summary>
		/// A five-entry subset. TimeOffline appears here but not in PdaClient.
		/// </summary>
		public static List<ReaderFeature> Analyzer = new List<ReaderFeature>
        {
            TimeOffline, ADUsers, TimePeriodSignalSubset, NonEqui, SystemInformation
        };
	}

	/// <summary>
	/// Mirrors ReaderFeature for writers. Because it is a separate class, a shared tag such as
	/// "time" yields two distinct instances of different types.
	/// </summary>
	public class WriterFeature : Feature
	{
        /// <summary>
        /// Reassigns every writer feature's Text except EncryptedCommunication, which keeps its
        /// initial text. ADUsers takes the reader resource FeatureReaderADUsers, the same one its
        /// initializer uses.
        /// </summary>
        public static void UpdateLocalization()
        {
            WriterFeature.Async.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterAsync;
            WriterFeature.Time.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterTime;
            WriterFeature.Event.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterEvent;
            WriterFeature.EventNoop.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterEventNoop;
            WriterFeature.EventVariable.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterEventVariable;
            WriterFeature.Length.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterLength;
            WriterFeature.Proto.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterProto;
            WriterFeature.Offline.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterOffline;
            WriterFeature.Log.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterLog;
            WriterFeature.UserAuthentication.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterUserAuthentication;
            WriterFeature.ComputedValue.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterComputedValue;
			WriterFeature.ADUsers.Text = qualelia.HD.Common.Properties.Resources.FeatureReaderADUsers;
			WriterFeature.DynEvent.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterDynEvents;
            WriterFeature.TimePeriod.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterTimePeriod;
			WriterFeature.TimeTriggeredRecording.Text = qualelia.HD.Common.Properties.Resources.FeatureTimeTriggeredRecording;
			WriterFeature.TimePeriodNotNullInfoFields.Text = qualelia.HD.Common.Properties.Resources.FeatureTimePeriodNotNullInfoField;
			WriterFeature.TimeNequi.Text = qualelia.HD.Common.Properties.Resources.FeatureWriterTimeNequi;
        }

		/// <summary>
		/// Passes tag, version and text to Feature, as in ReaderFeature.
		/// </summary>
		protected WriterFeature(string tag, int version, string text)
			: base(tag, version, text)
		{
		}

		public static WriterFeature Async = new WriterFeature("async", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterAsync);
		public static WriterFeature Time = new WriterFeature("time", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterTime);
		public static WriterFeature Event = new WriterFeature("event", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterEvent);
		public static WriterFeature EventNoop = new WriterFeature("eventNoop", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterEventNoop);
		public static WriterFeature EventVariable = new WriterFeature("eventVariable", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterEventVariable);
		public static WriterFeature Length = new WriterFeature("length", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterLength);
		public static WriterFeature Proto = new WriterFeature("proto", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterProto);
		public static WriterFeature Offline = new WriterFeature("offline", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterOffline);
		public static WriterFeature Log = new WriterFeature("log", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterLog);
		public static WriterFeature UserAuthentication = new WriterFeature("userAuthentication", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterUserAuthentication);
		public static WriterFeature ComputedValue = new WriterFeature("computedValue", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterComputedValue);
		/// <summary>
		/// Uses the reader resource FeatureReaderADUsers, so its text matches
		/// ReaderFeature.ADUsers.
		/// </summary>
		public static WriterFeature ADUsers = new WriterFeature("adusers", 0, qualelia.HD.Common.Properties.Resources.FeatureReaderADUsers);
		public static WriterFeature DynEvent = new WriterFeature("dynEvent", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterDynEvents);
		public static WriterFeature TimePeriod = new WriterFeature("TimePeriod", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterTimePeriod);
        /// <summary>
        /// Shares the FeatureAuthentication text with ReaderFeature.EncryptedCommunication and
        /// ReaderFeature.Authentication.
        /// </summary>
        public static WriterFeature EncryptedCommunication = new WriterFeature("EncryptedCommunication", 0, qualelia.HD.Common.Properties.Resources.FeatureAuthentication);
		public static WriterFeature TimeTriggeredRecording = new WriterFeature("TimeTriggeredRecording", 0, qualelia.HD.Common.Properties.Resources.FeatureTimeTriggeredRecording);
		public static WriterFeature TimePeriodNotNullInfoFields = new WriterFeature("TimePeriodNotNullInfoFields", 0, qualelia.HD.Common.Properties.Resources.FeatureTimePeriodNotNullInfoField);
		/// <summary>
		/// The field is named TimeNequi but its tag is "NonEqui", which differs from the reader tag
		/// "HdNonEqui".
		/// </summary>
		public static WriterFeature TimeNequi = new WriterFeature("NonEqui", 0, qualelia.HD.Common.Properties.Resources.FeatureWriterTimeNequi);
		

        /// <summary>
        /// Lists all 18 writer features in declaration order. The textual-order rule for static
        /// initializers applies here as well, so this list must stay below the fields.
        /// </summary>
        public static List<WriterFeature> All = new List<WriterFeature>
        {
            Async, Time, Event, EventNoop, EventVariable, Length, Proto, Offline, Log, UserAuthentication, ComputedValue, ADUsers, DynEvent, TimePeriod, EncryptedCommunication, TimeTriggeredRecording, TimePeriodNotNullInfoFields, TimeNequi
        };


    }
	
	/// <summary>
	/// Adds an overload that needs only the file path and fills in the target directory and base
	/// name itself.
	/// </summary>
	public class HdFileBackup : Utility.FileBackup
	{
		/// <summary>
		/// Derives a base name from backupFile and forwards it, with DirHelper.DataBackupDir as the
		/// directory and maxBackups, maxZipBackups and bCopy unchanged, to the inherited Backup
		/// overload.
		/// </summary>
		public static void Backup(string backupFile, int maxBackups, int maxZipBackups, bool bCopy = false)
		{
			string basename = backupFile;
			//chop off path
			int i = basename.LastIndexOf('\\');
			if (i > -1)
				basename = basename.Substring(i + 1);
			//chop off extension
			i = basename.LastIndexOf('.');
			if (i > -1)
				basename = basename.Substring(0, i);
			Backup(backupFile, DirHelper.DataBackupDir, basename, maxBackups, maxZipBackups, bCopy);
		}
	}
}
