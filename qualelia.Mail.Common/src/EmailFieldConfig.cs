/*
 * Describes one mapped email field by name, display label, channel id and active flag, and
 * persists name, channel and active as XML elements. DisplayName is neither saved nor compared, so
 * LoadFromXml does not restore it and IsSame ignores it.
 */
using System;
using System.Xml;
using qualelia.Utilities;

namespace qualelia.Mail.Common
{
    /// <summary>
    /// Aliases in several spellings share the values of the first seven names.
    /// </summary>
    public enum EmailProperty
    {
        Subject = 0,
        Body,
        Cc,
        Bcc,
        Attachment,
        To,
        HtmlBody,
        SUBJECT = Subject,
        BODY = Body,
        CC = Cc,
        BCC = Bcc,
        ATTACHMENT = Attachment,
        TO = To,
        CcField = Cc,
        BccField = Bcc,
        ToField = To,
    }

    [Serializable]
    public class EmailFieldConfig
    {
        private string name;
        private string displayName;
        private string channel;
        private bool active;

        /// <summary>
        /// Stored by the constructors in place of a null or empty channel; the Channel setter does
        /// no such replacement.
        /// </summary>
        public static string InvalidChannelId = "";
        public static string InvalidTextChannelId = "{t:}";

        /// <summary>
        /// displayName stays null here, so ToString returns null until DisplayName is set.
        /// </summary>
        public EmailFieldConfig()
        {
            name = "";
            channel = InvalidChannelId;
            active = true;
        }

        /// <summary>
        /// DisplayName takes the raw name, so a null name leaves DisplayName null while Name
        /// becomes empty.
        /// </summary>
        public EmailFieldConfig(string name, string channel, String format, bool active)
        {
            this.name = name ?? "";
            this.channel = String.IsNullOrEmpty(channel) ? InvalidChannelId : channel;
            this.active = active;
            this.displayName = name;
        }
        
        public EmailFieldConfig(string name, string displayName, string channel, String format, bool active)
        {
            this.name = name ?? "";
            this.channel = String.IsNullOrEmpty(channel) ? InvalidChannelId : channel;
            this.active = active;
            this.displayName = displayName;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public string Channel
        {
            get { return channel; }
            set { channel = value; }
        }


        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// True when name is null or empty; the Name setter can store null.
        /// </summary>
        public bool IsEmty()
        {
            return String.IsNullOrEmpty(name);
        }

        /// <summary>
        /// With outerTag a new Field element is appended and filled; otherwise the elements go
        /// straight into node. An empty name or channel is not written, so a later load leaves that
        /// value as it was.
        /// </summary>
        public virtual void SaveToXml(XmlElement node, bool outerTag)
        {
            var fieldNode = node;
            if (outerTag)
            {
                fieldNode = node.OwnerDocument.CreateElement("Field");
                node.AppendChild(fieldNode);
            }
            if(!String.IsNullOrEmpty(name))
                XmlHelperWithoutSignalId.AddElement(fieldNode, "Name", name);
            if(!String.IsNullOrEmpty(channel))
                XmlHelperWithoutSignalId.AddElement(fieldNode, "Channel", channel);
            XmlHelperWithoutSignalId.AddElement(fieldNode, "Active", active);
        }

        /// <summary>
        /// Each absent element keeps the current value.
        /// </summary>
        public virtual void LoadFromXml(XmlNode node)
        {
            Name = XmlHelperWithoutSignalId.LoadElementString(node, "Name", Name);
            Channel = XmlHelperWithoutSignalId.LoadElementString(node, "Channel", Channel);
            Active = XmlHelperWithoutSignalId.LoadElementBool(node, "Active", Active);
        }

        /// <summary>
        /// Null gives false; a differing DisplayName alone still counts as the same.
        /// </summary>
        public virtual bool IsSame(EmailFieldConfig config)
        {
            if (config == null) return false;
            if (this.Name != config.Name) return false;
            if (this.Channel != config.Channel) return false;
            if (this.Active != config.Active) return false;
            return true;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
