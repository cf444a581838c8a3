/*
 * Holds the small shared types for drives, notifications and local event signals, most of them
 * able to write themselves to XML and read themselves back. CommunicationTrigger keeps a fixed set
 * of static trigger instances. Callers look a trigger up by tag through All, then turn it into
 * text with NotificationSettings supplying the numbers. Enumeration gives subclasses equality
 * based on an integer index and the runtime type. ControlEventTreeData pairs an EventWriterSignal
 * with an optional LocalEventData, and Copy clones both under a new id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using qualelia.Logging;
using qualelia.Utilities;

namespace qualelia.HD.Common
{
	/// <summary>
	/// The data members are the private fields, so serialization reads and writes the fields
	/// directly while callers only see read-only properties.
	/// </summary>
	[DataContract]
	public class HdDriveInfo
	{
		[DataMember] private string root;
		[DataMember] private DriveType type;

		public HdDriveInfo(string root, DriveType type)
		{
			this.root = root;
			this.type = type;
		}

		public string Root
		{
			get { return this.root; }
		}

		public DriveType Type
		{
			get { return this.type; }
		}
	}

	public class CommunicationTrigger
	{
		public string Tag;
		public string Text;
		public int Version;
		public Level Level { get; set; } //only Info, Warning & Exception
		public bool Configurable;

		/// <summary>
		/// The constructor is protected, so triggers are made only by this class and its
		/// subclasses. In this class that means the static fields below.
		/// </summary>
		protected CommunicationTrigger(string tag, int version, string text, Level level, bool configurable)
		{
			this.Tag = tag;
			this.Text = text;
			this.Version = version;
			this.Level = level;
			this.Configurable = configurable;
		}

		public override string ToString()
		{
			return Escaper.Merge(Tag, Version.ToString(), Text);
		}

		/// <summary>
		/// Scans All in order and returns the first trigger whose tag matches exactly
		/// (case-sensitive), or null when no trigger matches.
		/// </summary>
		public static CommunicationTrigger FromTag(string tag)
		{
			foreach (CommunicationTrigger ct in All)
				if (ct.Tag == tag)
					return ct;
			return null;
		}

		/// <summary>
		/// With no settings, returns the raw text. Otherwise HdWarning and HdException get their
		/// threshold as placeholder {0} and their range as {1}, and every other trigger returns its
		/// text unchanged.
		/// </summary>
		public static string GetTriggerText(CommunicationTrigger trigger,
			NotificationSettings notificationConfig)
		{
			if (notificationConfig == null)
				return trigger.Text;

			// This is reference equality, since the class defines no == operator, so only the
			// static instances themselves match.
			if (trigger == CommunicationTrigger.HdWarning)
				return String.Format(trigger.Text, notificationConfig.WarningThreshold,
					notificationConfig.WarningRange);
			if (trigger == CommunicationTrigger.HdException)
				return String.Format(trigger.Text, notificationConfig.ErrorThreshold,
					notificationConfig.ErrorRange);

			return trigger?.Text ?? "";
		}

		/// <summary>
		/// Every trigger here has version 0. Only HdException, HdWarning and DiskSpace are marked
		/// configurable.
		/// </summary>
		public static CommunicationTrigger WriterException =
			new CommunicationTrigger("writerEx", 0, Properties.Resources.CommTrigWriterEx, Level.Exception,
				false);

		public static CommunicationTrigger HdException =
			new CommunicationTrigger("hdEx", 0, Properties.Resources.CommTrigHdEx, Level.Exception, true);

		public static CommunicationTrigger HdWarning =
			new CommunicationTrigger("hdWarn", 0, Properties.Resources.CommTrigHdWarning, Level.Warning,
				true);

		public static CommunicationTrigger DiskSpace =
			new CommunicationTrigger("diskSpace", 0, Properties.Resources.CommTrigDiskWarning, Level.Warning,
				true);

		public static CommunicationTrigger ServiceStop =
			new CommunicationTrigger("serviceOffline", 0, Properties.Resources.ServiceOffline, Level.Info,
				false);

		public static CommunicationTrigger ServiceStart =
			new CommunicationTrigger("serviceOnline", 0, Properties.Resources.ServiceOnline, Level.Info,
				false);

		public static CommunicationTrigger QualeliaHDLicense =
			new CommunicationTrigger("licence", 0, Properties.Resources.CommTrigLicense, Level.Info,
				false);

		public static CommunicationTrigger BackupResult =
			new CommunicationTrigger("backupRes", 0, Properties.Resources.BackupResult, Level.Info, false);

		public static CommunicationTrigger SegmentRemovedFromIndex =
			new CommunicationTrigger("segmentRemovedFromIndex", 0, Properties.Resources.CommTrigSegmentRemoved,
				Level.Warning, false);

		public static CommunicationTrigger FileMoveToUnknownData =
			new CommunicationTrigger("fileMovedToUnknownData", 0,
				Properties.Resources.CommTrigFileMovedToUnknownData, Level.Warning, false);


		/// <summary>
		/// Static initializers run in textual order, so this list has to stay below the trigger
		/// fields. Declared above them, it would hold nulls.
		/// </summary>
		public static List<CommunicationTrigger> All = new List<CommunicationTrigger>()
		{
			WriterException,
			HdException,
			HdWarning,
			DiskSpace,
			SegmentRemovedFromIndex,
			FileMoveToUnknownData,
			QualeliaHDLicense,
			ServiceStop,
			ServiceStart,
			BackupResult
		};
	}

	[DataContract]
	public class NotificationSettings
	{
		[DataMember]
		public int WarningThreshold { get; set; }
		[DataMember]
		public int WarningRange { get; set; }
		[DataMember]
		public int ErrorThreshold { get; set; }
		[DataMember]
		public int ErrorRange { get; set; }
		[DataMember]
		public int FreeDiskGb { get; set; }

		/// <summary>
		/// The defaults hold when no XML is loaded or when an element is missing: thresholds of 3,
		/// ranges of 60 and 5 GB of free disk.
		/// </summary>
		public NotificationSettings()
		{
			WarningThreshold = 3;
			WarningRange = 60;
			ErrorThreshold = 3;
			ErrorRange = 60;
			FreeDiskGb = 5;
		}

		/// <summary>
		/// Looks for a NotificationSettings child and returns without changes if there is none.
		/// Each value read passes the current value as its fallback, so a missing element leaves
		/// the default in place.
		/// </summary>
		public void LoadFromXml(XmlNode xmlIn)
		{
			xmlIn = xmlIn["NotificationSettings"];
			if (xmlIn == null)
				return;

			WarningThreshold = XmlHelper.LoadElementInt(xmlIn, "WarningThres", WarningThreshold);
			WarningRange = XmlHelper.LoadElementInt(xmlIn, "WarningRange", WarningRange);
			ErrorThreshold = XmlHelper.LoadElementInt(xmlIn, "ErrorThres", ErrorThreshold);
			ErrorRange = XmlHelper.LoadElementInt(xmlIn, "ErrorRange", ErrorRange);
			FreeDiskGb = XmlHelper.LoadElementInt(xmlIn, "FreeDisk", FreeDiskGb);
		}

		/// <summary>
		/// The element names here must match the names LoadFromXml reads, including the shortened
		/// "WarningThres" and "ErrorThres".
		/// </summary>
		public void SaveToXml(XmlDocument doc, XmlElement parent)
		{
			XmlElement node = doc.CreateElement("NotificationSettings");
			parent.AppendChild(node);
			XmlHelper.AddElement(node, "WarningThres", WarningThreshold);
			XmlHelper.AddElement(node, "WarningRange", WarningRange);
			XmlHelper.AddElement(node, "ErrorThres", ErrorThreshold);
			XmlHelper.AddElement(node, "ErrorRange", ErrorRange);
			XmlHelper.AddElement(node, "FreeDisk", FreeDiskGb);
		}
	}


	/// <summary>
	/// a basic implementation of the 'Enumeration' design pattern
	/// </summary>
	[DataContract]
	public abstract class Enumeration : IEquatable<Enumeration>
	{
		/// <summary>
		/// Equality and hashing depend only on this value and the runtime type, so two members of
		/// one subclass must never share an index.
		/// </summary>
		[DataMember]
		protected int index; //this value should be set by this class and its subclasses only

		public override int GetHashCode()
		{
			return index;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Enumeration);
		}

		/// <summary>
		/// A subclass value and a value of a different subclass with the same index are not equal,
		/// because the runtime types must match as well.
		/// </summary>
		public bool Equals(Enumeration other)
		{
			return other != null && other.index == index && other.GetType() == GetType();
		}

		/// <summary>
		/// Handles a null left side first, so first.Equals is never called on null. Two nulls
		/// compare equal.
		/// </summary>
		public static bool operator ==(Enumeration first, Enumeration second)
		{
			if (first is null)
				return second is null;
			return first.Equals(second);
		}

		public static bool operator !=(Enumeration first, Enumeration second)
		{
			return !(first == second);
		}

		public static explicit operator int(Enumeration enumeration)
		{
			return enumeration.index;
		}

		/// <summary>
		/// The cast keeps only the low 8 bits in an unchecked context. For example, index 300
		/// becomes 44.
		/// </summary>
		public static explicit operator byte(Enumeration enumeration)
		{
			return (byte)enumeration.index;
		}
	}

	public class LocalEventData
	{
		public readonly string Id;
		public readonly string StoreName;
		public System.Collections.Generic.List<System.Tuple<string, string>> NumericChannels = new System.Collections.Generic.List<System.Tuple<string, string>>();
		public System.Collections.Generic.List<System.Tuple<string, string>> TextChannels = new System.Collections.Generic.List<System.Tuple<string, string>>();
		public ICloneable Tag;
		public bool Active { get; set; }
		public bool IsAutomaticallyGenerated { get; set; }

		public LocalEventData(string id, string storeName)
		{
			this.Id = id;
			this.StoreName = storeName;
		}

		/// <summary>
		/// The new object uses the same channel list instances as the source, so adding a channel
		/// to one shows up in the other. The Tag, by contrast, is cloned.
		/// </summary>
		public LocalEventData(string id, LocalEventData other)
		{
			this.Id = id;
			this.StoreName = other.StoreName;
			this.NumericChannels = other.NumericChannels;
			this.TextChannels = other.TextChannels;
			this.Tag = (ICloneable) other.Tag?.Clone();
			this.Active = other.Active;
		}

		/// <summary>
		/// Writes the AutoGen attribute only when it is true. LoadFromXml defaults it to false, so
		/// both states come back the same.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut, bool outerTag)
		{
			xmlOut.WriteStartElement("LocalSignal");
			if (IsAutomaticallyGenerated)
				XmlHelper.WriteAttribute(xmlOut, "AutoGen", IsAutomaticallyGenerated);
			XmlHelper.AddElement(xmlOut, "Id", Id);
			XmlHelper.AddElement(xmlOut, "StoreName", StoreName);
			XmlHelper.AddElement(xmlOut, "Active", Active);

			xmlOut.WriteStartElement("FloatFields");
			foreach (var fn in NumericChannels)
			{
				xmlOut.WriteStartElement("FloatField");
				XmlHelper.AddElement(xmlOut, "Name", fn.Item1);
				XmlHelper.AddElement(xmlOut, "Channel", fn.Item2);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
			
			xmlOut.WriteStartElement("TextFields");
			foreach (var tn in TextChannels)
			{
				xmlOut.WriteStartElement("TextField");
				XmlHelper.AddElement(xmlOut, "Name", tn.Item1);
				XmlHelper.AddElement(xmlOut, "Channel", tn.Item2);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();

			// IXmlSerializable is checked first and wrapped in a Tag element. An XmlNode is
			// written raw and unwrapped, and any other tag type is not written at all.
			switch (Tag)
			{
				case IXmlSerializable tag:
					xmlOut.WriteStartElement("Tag");
					tag.WriteXml(xmlOut);
					xmlOut.WriteEndElement();
					break;
				case XmlNode node:
					xmlOut.WriteRaw(node.OuterXml);
					break;
			}

			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Reads the fields written by SaveToXml. A missing FloatFields or TextFields element
		/// leaves the empty lists from construction in place.
		/// </summary>
		public static LocalEventData LoadFromXml(System.Xml.XmlNode xmlIn)
		{
			string storeName = XmlHelper.LoadElementString(xmlIn, "StoreName", "");
			LocalEventData result =
				new LocalEventData(XmlHelper.LoadElementString(xmlIn, "Id", ""),
					storeName);
			result.Active = XmlHelper.LoadElementBool(xmlIn, "Active", false);
			result.IsAutomaticallyGenerated = XmlHelper.LoadAttributeBool(xmlIn, "AutoGen", false);

			var xmlFloatFields = xmlIn["FloatFields"];
			if (xmlFloatFields != null)
			{
				var floatFields = new System.Collections.Generic.List<System.Tuple<string, string>>();
				var xmlList = xmlFloatFields.SelectNodes("FloatField");
				foreach (System.Xml.XmlNode xmlFloat in xmlList)
				{
					string name = XmlHelper.LoadElementString(xmlFloat, "Name", "");
					string channel = XmlHelper.LoadElementString(xmlFloat, "Channel", "");
					floatFields.Add(System.Tuple.Create(name, channel));
				}
				result.NumericChannels = floatFields;
			}

			XmlNode xmlTextFields = xmlIn["TextFields"];
			if (xmlTextFields != null)
			{
				var textFields = new System.Collections.Generic.List<System.Tuple<string, string>>();
				var xmlList = xmlTextFields.SelectNodes("TextField");
				foreach (System.Xml.XmlNode xmlText in xmlList)
				{
					string name = XmlHelper.LoadElementString(xmlText, "Name", "");
					string channel = XmlHelper.LoadElementString(xmlText, "Channel", "");
					textFields.Add(System.Tuple.Create(name, channel));
				}
				result.TextChannels = textFields;
			}

			// The Tag comes back as the Tag element itself. Saving it again takes the XmlNode
			// branch, whose OuterXml already includes the Tag wrapper, so the tag keeps the same
			// shape across round trips.
			result.Tag = xmlIn["Tag"];
			return result;
		}
	}

	/// <summary>
	/// The id starts as the signal's id but can later be set on its own through Id.
	/// </summary>
	public class ControlEventTreeData 
	{
		private EventWriterSignal hdServerData;
		private LocalEventData localEventData;
		private string id;

		public ControlEventTreeData(EventWriterSignal eventWriterSignal)
		{
			EventWriterSignal = eventWriterSignal;
		}

		public EventWriterSignal EventWriterSignal
		{
			get { return hdServerData; }
			// Setting a signal also overwrites id with value.Id, so a null signal throws here.
			set
			{
				hdServerData = value;
				this.id = value.Id;
			}
		}

		public LocalEventData LocalEventData { get
			{
				return localEventData;
			}
			set
			{
				localEventData = value;
			}
		}

		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Builds a new signal from the current one under newID and then sets id to newID directly.
		/// Local data, when present, is copied under the same id.
		/// </summary>
		public ControlEventTreeData Copy(string newID)
		{
			ControlEventTreeData result = new ControlEventTreeData(new EventWriterSignal(EventWriterSignal, newID));
			result.id = newID;
			if (localEventData != null)
				result.localEventData = new LocalEventData(newID, localEventData);
			return result;
		}
	}
}
