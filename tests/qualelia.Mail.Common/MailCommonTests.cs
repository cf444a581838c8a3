using System;
using System.Xml;
using qualelia.Mail.Common;
using qualelia.Utilities;
using Xunit;

namespace qualelia.Tests.MailCommon
{
    public class MailCommonTests
    {
        /// <summary>The host's encryptor, as a program would supply it: StaticCrypt for secrets.</summary>
        private class Encryptor : IMailEncryptor
        {
            public string Encrypt(string value) { return StaticCrypt.Instance().Encrypt(value); }
            public string Decrypt(string encryptedValue) { return StaticCrypt.Instance().Decrypt(encryptedValue); }
            public void AddElementUserCrypted(XmlNode parent, string key, string defaultVal) { XmlHelperWithoutSignalId.AddElement(parent, key + "C", Encrypt(defaultVal)); }
            public string LoadElementUserCrypted(XmlNode parent, string key, string defaultVal) { return parent[key + "C"] == null ? defaultVal : Decrypt(parent[key + "C"].InnerText); }
        }

        private static XmlElement NewNode()
        {
            var doc = new XmlDocument();
            return (XmlElement)doc.AppendChild(doc.CreateElement("Email"));
        }

        [Fact]
        public void AccountTemplateAndFieldsLoadBackEqual()
        {
            var account = new EmailAccountSettings("Plant mail")
            {
                Hostname = "smtp.example.org", Port = 587, SecurityMode = EmailConnSecurity.TLS, AuthenticationMethod = EmailAuthMethod.Required,
                Username = "operator", Password = "s3cret!", Provider = EmailProvider.MicrosoftExchangeOnline, TimeOut = 30000,
                FullName = "Line 1", EmailAddress = "line1@example.org", ProtocolLogging = true, CheckCertificateRevocation = false, Enabled = false
            };
            XmlElement node = NewNode();
            account.SaveToXml(node, new Encryptor());
            Assert.DoesNotContain("s3cret!", node.OuterXml);
            var loaded = new EmailAccountSettings("");
            loaded.LoadFromXml(node, new Encryptor());
            Assert.Equal(account, loaded);
            Assert.Equal(new object[] { "Plant mail", "smtp.example.org", 587, EmailConnSecurity.TLS, EmailAuthMethod.Required, "operator", "s3cret!", EmailProvider.MicrosoftExchangeOnline, 30000, "Line 1", "line1@example.org", true, false, false },
                new object[] { loaded.AccountName, loaded.Hostname, loaded.Port, loaded.SecurityMode, loaded.AuthenticationMethod, loaded.Username, loaded.Password, loaded.Provider, loaded.TimeOut, loaded.FullName, loaded.EmailAddress, loaded.ProtocolLogging, loaded.CheckCertificateRevocation, loaded.Enabled });

            var message = new EmailMessageSettings
            {
                AccountID = account.GUID, ToField = "a@example.org", CcField = "b@example.org", BccField = "c@example.org", Subject = "Alarm [NAME]",
                Body = "Value [NAME]", HtmlBody = "<b>[NAME]</b>", Attachment = "x.txt;y.txt", Trigger = "{m:1:2}", DeadTime = 60,
                RetryPeriod = TimeSpan.FromMinutes(2), TotalRetryTime = TimeSpan.FromHours(3), MarkDelayed = false, Enabled = false
            };
            node = NewNode();
            message.SaveToXml(node);
            var m = new EmailMessageSettings();
            m.LoadFromXml(node);
            Assert.Equal(new object[] { account.GUID, "a@example.org", "b@example.org", "c@example.org", "Alarm [NAME]", "Value [NAME]", "<b>[NAME]</b>", "x.txt;y.txt", "{m:1:2}", 60, TimeSpan.FromMinutes(2), TimeSpan.FromHours(3), false, false },
                new object[] { m.AccountID, m.ToField, m.CcField, m.BccField, m.Subject, m.Body, m.HtmlBody, m.Attachment, m.Trigger, m.DeadTime, m.RetryPeriod, m.TotalRetryTime, m.MarkDelayed, m.Enabled });

            var field = new EmailFieldConfig("NAME", "Name", "{m:0:1}", "", true);
            node = NewNode();
            field.SaveToXml(node, true);
            var f = new EmailFieldConfig();
            f.LoadFromXml(node["Field"]);
            Assert.True(field.IsSame(f));
        }

        [Fact]
        public void LegacySecurityAndAuthAreReadWhenNewFieldsAreMissing()
        {
            XmlElement node = NewNode();
            new EmailAccountSettings("old") { SecurityMode = EmailConnSecurity.STARTTLS, AuthenticationMethod = EmailAuthMethod.Auto }.SaveToXml(node, new Encryptor());
            node.RemoveChild(node["SecurityMode"]);
            node.RemoveChild(node["AuthenticationMethod"]);
            var loaded = new EmailAccountSettings("");
            loaded.LoadFromXml(node, new Encryptor());
            Assert.Equal(EmailConnSecurity.STARTTLS, loaded.SecurityMode);
            Assert.Equal(EmailAuthMethod.Auto, loaded.AuthenticationMethod);
        }

        [Fact]
        public void LegacyTlsAndRequiredAuthAreReadBack()
        {
            XmlElement node = NewNode();
            new EmailAccountSettings("old") { SecurityMode = EmailConnSecurity.TLS, AuthenticationMethod = EmailAuthMethod.Required }.SaveToXml(node, new Encryptor());
            node.RemoveChild(node["SecurityMode"]);
            node.RemoveChild(node["AuthenticationMethod"]);
            var loaded = new EmailAccountSettings("");
            loaded.LoadFromXml(node, new Encryptor());
            Assert.Equal(EmailConnSecurity.TLS, loaded.SecurityMode);
            Assert.Equal(EmailAuthMethod.Required, loaded.AuthenticationMethod);
        }
    }
}
