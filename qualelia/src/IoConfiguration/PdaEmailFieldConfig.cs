/*
 * Holds an email field whose channel falls back to the unassigned signal ID, plus an
 * EventFloatFormat and a test value, which are written to and read from XML after the base fields
 * and included in IsSame.
 */
using System;

using qualelia.Mail.Common;
using qualelia.HD.Client;
using System.Xml;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
	public class PdaEmailFieldConfig : EmailFieldConfig
	{
		static PdaEmailFieldConfig()
		{
			// Both placeholders are derived from SignalId.Unassigned; the text form wraps it in
			// "{t:" and "}".
			InvalidChannelId = SignalId.Unassigned.ToString();
			InvalidTextChannelId = "{t:" + SignalId.Unassigned.ToString() + "}";
		}


		public PdaEmailFieldConfig() : base()
		{
			this.Channel = InvalidChannelId;
			Format = new EventFloatFormat();
		}

		/// <summary>
		/// A null or empty channel is stored as InvalidChannelId, and the format string is parsed
		/// into an EventFloatFormat.
		/// </summary>
		public PdaEmailFieldConfig(string name, string channel, string format, bool active)
			: base(name, string.IsNullOrEmpty(channel) ? InvalidChannelId : channel, format, active)
		{
			this.Format = new EventFloatFormat(format);
		}

		public EventFloatFormat Format
		{
			get;
			set;
		}

		public string TestValue
		{
			get;
			set;
		}

		public override void SaveToXml(XmlElement node, bool outerTag)
		{
			XmlElement fieldElement = node;

			if (outerTag)
			{
				var doc = node.OwnerDocument;
				// When the node has no owner document, no "Field" element is created and the
				// fields are written straight into node.
				if (doc != null)
				{
					fieldElement = doc.CreateElement("Field");
					node.AppendChild(fieldElement);
				}
			}
			base.SaveToXml(fieldElement, false);
			XmlHelper.AddElement(fieldElement, "Format", Format.ToString());
			XmlHelper.AddElement(fieldElement, "TestValue", TestValue);
		}

		public override void LoadFromXml(XmlNode node)
		{
			base.LoadFromXml(node);

			// A missing element keeps the current value, since that value is passed in as the
			// default.
			Format = new EventFloatFormat(XmlHelper.LoadElementString(node, "Format", Format.ToString()));
			TestValue = XmlHelper.LoadElementString(node, "TestValue", TestValue);

		}

		public override bool IsSame(EmailFieldConfig config)
		{
            PdaEmailFieldConfig pdaConfig = config as PdaEmailFieldConfig;
            // A null argument or one that is not a PdaEmailFieldConfig is never the same.
            if (config == null || pdaConfig == null)
                return false;
            if (!base.IsSame(config))
                return false;
            if (Format.ToString() != pdaConfig.Format.ToString())
                return false;
            if (!string.Equals(TestValue, pdaConfig.TestValue))
                return false;
            return true;
		}
	}
}
