/*
 * Holds one email template (recipients, subject, bodies, attachment, trigger, account link, retry
 * timing), copies it, and persists it as XML child elements. The account is referenced only
 * through AccountID, a GUID like the identity of EmailAccountSettings. Trigger is stored under the
 * element name ChannelID and MarkDelayed under MarkDelayedInSubject, so the file format follows
 * those names, not the property names. Clone, SaveToXml and LoadFromXml go through the virtual
 * Trigger property, so a subclass override takes part in copying and persistence.
 */
using System;
using System.Xml;
using qualelia.Utilities;

namespace qualelia.Mail.Common
{
    [Serializable]
    [System.Reflection.Obfuscation]
    public class EmailMessageSettings
    {
        /// <summary>
        /// Protected fields let subclasses write values without the setters' trimming.
        /// </summary>
        protected bool enabled;
        protected Guid accountId;
        protected string toField;
        protected string ccField;
        protected string bccField;
        protected string subject;
        protected string body;
        protected string htmlBody;
        protected string attachment;
        /// <summary>
        /// Set here and again by the constructor through the Trigger property.
        /// </summary>
        protected string trigger = "";
        protected int deadTime;
        protected TimeSpan retryPeriod;
        protected TimeSpan totalRetryTime;
        protected bool bMarkDelayed;

        /// <summary>
        /// Defaults go through the setters, so a subclass Trigger override runs here too;
        /// RetryPeriod starts at 5 minutes and TotalRetryTime at 1 hour.
        /// </summary>
        public EmailMessageSettings()
        {
            this.Enabled = true;
            this.AccountID = Guid.Empty;
            this.ToField = "";
            this.CcField = "";
            this.BccField = "";
            this.Subject = "";
            this.Body = "";
            this.Attachment = "";
            this.HtmlBody = "";
            this.Trigger = "";
            this.DeadTime = 0;
            this.RetryPeriod = TimeSpan.FromMinutes(5);
            this.TotalRetryTime = TimeSpan.FromHours(1);
            this.MarkDelayed = true;
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        public Guid AccountID
        {
            get { return accountId; }
            set { accountId = value; }
        }

        public String ToField
        {
            get { return toField; }
            // Trimmed, with null turned into empty, e.g. " x " becomes "x"; Cc and Bcc behave the
            // same.
            set { toField = value?.Trim() ?? ""; }
        }

        public String CcField
        {
            get { return ccField; }
            set { ccField = value?.Trim() ?? ""; }
        }

        public String BccField
        {
            get { return bccField; }
            set { bccField = value?.Trim() ?? ""; }
        }

        public String Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public String Body
        {
            get { return body; }
            set { body = value; }
        }

        public String HtmlBody
        {
            get { return htmlBody; }
            set { htmlBody = value; }
        }

        public String Attachment
        {
            get { return attachment; }
            set { attachment = value; }
        }

        public virtual String Trigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        public Int32 DeadTime
        {
            get { return deadTime; }
            set { deadTime = value; }
        }

        public TimeSpan RetryPeriod
        {
            get { return retryPeriod; }
            set { retryPeriod = value; }
        }

        public TimeSpan TotalRetryTime
        {
            get { return totalRetryTime; }
            set { totalRetryTime = value; }
        }

        public bool MarkDelayed
        {
            get { return bMarkDelayed; }
            set { bMarkDelayed = value; }
        }

        public override string ToString()
        {
            return subject;
        }

        /// <summary>
        /// Copies every setting, AccountID included, so the copy refers to the same account; the
        /// result is always the base type, even when called on a subclass.
        /// </summary>
        public EmailMessageSettings Clone()
        {
            return new EmailMessageSettings()
            {
                Enabled = Enabled,
                AccountID = AccountID,
                ToField = this.toField,
                CcField = this.ccField,
                BccField = this.bccField,
                Subject = this.subject,
                Body = Body,
                Attachment = Attachment,
                HtmlBody = HtmlBody,
                Trigger = Trigger,
                DeadTime = DeadTime,
                RetryPeriod = RetryPeriod,
                TotalRetryTime = TotalRetryTime,
                MarkDelayed = MarkDelayed
            };
        }

        /// <summary>
        /// Writes one child element per setting under pParent, with no null check on the node.
        /// </summary>
        public void SaveToXml(XmlNode pParent)
        {
            XmlHelperWithoutSignalId.AddElement(pParent, "Enabled", Enabled);
            XmlHelperWithoutSignalId.AddElement(pParent, "AccountID", AccountID.ToString());
            XmlHelperWithoutSignalId.AddElement(pParent, "ToField", ToField);
            XmlHelperWithoutSignalId.AddElement(pParent, "CcField", CcField);
            XmlHelperWithoutSignalId.AddElement(pParent, "BccField", BccField);
            XmlHelperWithoutSignalId.AddElement(pParent, "Subject", Subject);
            XmlHelperWithoutSignalId.AddElement(pParent, "Body", Body);
            XmlHelperWithoutSignalId.AddElement(pParent, "Attachment", Attachment);
            XmlHelperWithoutSignalId.AddElement(pParent, "HtmlBody", HtmlBody);
            XmlHelperWithoutSignalId.AddElement(pParent, "ChannelID", Trigger);
            XmlHelperWithoutSignalId.AddElement(pParent, "DeadTime", DeadTime);
            // TimeSpans are written as tick counts, e.g. the default 5 minutes is 3,000,000,000
            // ticks and 1 hour is 36,000,000,000.
            XmlHelperWithoutSignalId.AddElement(pParent, "RetryPeriod", RetryPeriod.Ticks);
            XmlHelperWithoutSignalId.AddElement(pParent, "TotalRetryTime", TotalRetryTime.Ticks);
            XmlHelperWithoutSignalId.AddElement(pParent, "MarkDelayedInSubject", MarkDelayed);
        }

        /// <summary>
        /// A null node changes nothing; otherwise each absent element keeps the current value,
        /// except AccountID.
        /// </summary>
        public void LoadFromXml(XmlNode pParent)
        {
            if (pParent == null) return;
            Enabled = XmlHelperWithoutSignalId.LoadElementBool(pParent, "Enabled", Enabled);
            // An absent or malformed AccountID ends as Guid.Empty instead of keeping the current
            // id.
            if(!Guid.TryParse(XmlHelperWithoutSignalId.LoadElementString(pParent, "AccountID", ""), out accountId)) AccountID = Guid.Empty;
            ToField = XmlHelperWithoutSignalId.LoadElementString(pParent, "ToField", ToField);
             CcField = XmlHelperWithoutSignalId.LoadElementString(pParent, "CcField", CcField);
              BccField = XmlHelperWithoutSignalId.LoadElementString(pParent,"BccField", BccField);
            Subject = XmlHelperWithoutSignalId.LoadElementString(pParent,"Subject", Subject);
            Body = XmlHelperWithoutSignalId.LoadElementString(pParent,"Body", Body);
            Attachment = XmlHelperWithoutSignalId.LoadElementString(pParent,"Attachment", Attachment);
            HtmlBody = XmlHelperWithoutSignalId.LoadElementString(pParent,"HtmlBody", HtmlBody);
            // Reads ChannelID, matching the name SaveToXml writes for Trigger.
            Trigger = XmlHelperWithoutSignalId.LoadElementString(pParent,"ChannelID", Trigger);
            DeadTime = XmlHelperWithoutSignalId.LoadElementInt(pParent,"DeadTime", DeadTime);
            RetryPeriod = XmlHelperWithoutSignalId.LoadElementTimeSpan(pParent, "RetryPeriod", RetryPeriod);
            TotalRetryTime = XmlHelperWithoutSignalId.LoadElementTimeSpan(pParent, "TotalRetryTime", TotalRetryTime);
            MarkDelayed = XmlHelperWithoutSignalId.LoadElementBool(pParent, "MarkDelayedInSubject", MarkDelayed);
        }
    }
}
