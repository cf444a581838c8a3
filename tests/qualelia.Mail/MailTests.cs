using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using qualelia.Logging;
using qualelia.Logging.Loggers;
using qualelia.Mail;
using qualelia.Mail.Common;
using Xunit;

namespace qualelia.Tests.MailSending
{
    public class MailTests
    {
        /// <summary>The host's manager: fields are looked up in the data given to Enqueue.</summary>
        private class FieldManager : EmailManager
        {
            public FieldManager() : base(null) { }

            public override string TranslateField(string currentField, EmailProperty property, long triggerTimestamp, object data)
            {
                return ((Dictionary<string, string>)data)[currentField];
            }
        }

        private class Callback : IGarroVikCallback
        {
            public readonly List<string> Reports = new List<string>();
            public bool IsFinished;
            public void Report(Level level, string message, bool overwrite) { Reports.Add(level + ": " + message); }
            public void Finished() { IsFinished = true; }
        }

        private static EmailAccountSettings Account(int port, string password)
        {
            return new EmailAccountSettings("Local") { Hostname = "127.0.0.1", Port = port, Username = "mailer", Password = password,
                AuthenticationMethod = EmailAuthMethod.Required, FullName = "Plant", EmailAddress = "plant@example.com" };
        }

        [Fact]
        public void QueuedTemplateArrivesWithFieldsReplaced()
        {
            using (var server = new SmtpResponder("mailer", "secret"))
            using (var manager = new FieldManager())
            {
                var account = Account(server.Port, "secret");
                var settings = new EmailMessageSettings { AccountID = account.GUID, ToField = "[Operator]@example.com; boss@example.com",
                    Subject = "Alarm [TAG]", Body = "Value of [tag] is [VALUE]." };
                var fields = new List<EmailFieldConfig> { new EmailFieldConfig("Operator", null, null, true),
                    new EmailFieldConfig("Tag", null, null, true), new EmailFieldConfig("Value", null, null, true) };
                var message = new EmailMessage("Alarm", settings, account, fields, null);
                var sent = new ManualResetEvent(false);
                message.EmailSent += (s, t) => sent.Set();

                message.Enqueue(manager, DateTime.Now, 0, new Dictionary<string, string> { { "[OPERATOR]", "anna" }, { "[TAG]", "T1" }, { "[VALUE]", "42" } });
                manager.Initialize(new List<EmailAccountSettings> { account }, new List<EmailMessage> { message });

                Assert.True(sent.WaitOne(20000));
                Assert.Equal(new[] { "<anna@example.com>", "<boss@example.com>" }, server.Recipients.Select(r => r.Substring(r.IndexOf('<'))).ToArray());
                Assert.Contains("Subject: Alarm T1\n", server.Mails[0]);
                Assert.Contains("From: Plant <plant@example.com>\n", server.Mails[0]);
                Assert.Contains("Value of T1 is 42.", server.Mails[0]);
            }
        }

        [Fact]
        public void RetriedMailKeepsItsAttachment()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "report line");
            using (var server = new SmtpResponder("mailer", "secret") { Refuse = 1 })
            using (var manager = new FieldManager())
            {
                var account = Account(server.Port, "secret");
                var settings = new EmailMessageSettings { AccountID = account.GUID, ToField = "ops@example.com", Subject = "Report", Body = "See attachment.",
                    Attachment = file, RetryPeriod = TimeSpan.FromSeconds(1) };
                var message = new EmailMessage("Report", settings, account, new List<EmailFieldConfig>(), null);
                var sent = new ManualResetEvent(false);
                message.EmailSent += (s, t) => sent.Set();

                message.Enqueue(manager, DateTime.Now, 0, new Dictionary<string, string>());
                manager.Initialize(new List<EmailAccountSettings> { account }, new List<EmailMessage> { message });

                Assert.True(sent.WaitOne(30000));
                Assert.Contains(Path.GetFileName(file), server.Mails.Single());
            }
            File.Delete(file);
        }

        [Fact]
        public void TestMailIsSentWithProgressReports()
        {
            using (var server = new SmtpResponder("mailer", "secret"))
            using (var manager = new FieldManager())
            {
                var cb = new Callback();
                manager.SendTestMail(Account(server.Port, "secret"), new EmailMessageSettings { ToField = "ops@example.com", Subject = "Hello", Body = "Test body" }, cb);

                Assert.True(cb.IsFinished);
                Assert.Equal("Info: Test email was successful.", cb.Reports.Last());
                Assert.Contains(cb.Reports, r => r.Contains("\nTo: ops@example.com\n"));
                Assert.DoesNotContain(cb.Reports, r => r.StartsWith("Exception"));
                Assert.Contains("Subject: [TEST] Hello\n", server.Mails.Single());
                Assert.Contains("Test body", server.Mails.Single());
            }
        }

        [Fact]
        public void CredentialTestPassesGoodAndRefusesWrongPassword()
        {
            using (var server = new SmtpResponder("mailer", "secret"))
            using (var manager = new FieldManager())
            {
                var good = new Callback();
                manager.TestSmtpServerCredentials(Account(server.Port, "secret"), good);
                var bad = new Callback();
                manager.TestSmtpServerCredentials(Account(server.Port, "wrong"), bad);

                Assert.True(good.IsFinished && bad.IsFinished);
                Assert.Equal("Info: The SMTP server credentials are valid.", good.Reports.Last());
                Assert.DoesNotContain(good.Reports, r => r.StartsWith("Exception"));
                Assert.Contains("Exception: Could not authenticate at the SMTP server.", bad.Reports);
                Assert.DoesNotContain(bad.Reports, r => r.Contains("are valid"));
            }
        }

        [Fact]
        public void FailedTestsTellWhy()
        {
            using (var server = new SmtpResponder(null, null))
            using (var manager = new FieldManager())
            {
                var mail = new Callback();
                manager.SendTestMail(Account(server.Port, "secret"), new EmailMessageSettings { ToField = "ops@example.com" }, mail);
                var credentials = new Callback();
                manager.TestSmtpServerCredentials(Account(server.Port, "secret"), credentials);
                var address = new Callback();
                var account = Account(server.Port, "secret");
                account.AuthenticationMethod = EmailAuthMethod.None;
                manager.SendTestMail(account, new EmailMessageSettings { ToField = "ops@example.com; not an address" }, address);

                const string noAuth = "Exception: Test encountered CRAM-MD5, NTLM, OAUTH2, DIGEST-MD5, LOGIN nor PLAIN SASL authentication mechanisms are not supported by the sending SMTP server.";
                Assert.StartsWith(noAuth, mail.Reports.Single());
                Assert.StartsWith(noAuth, credentials.Reports[1]);
                Assert.Equal("Exception: Could not authenticate at the SMTP server.", credentials.Reports.Last());
                Assert.Equal("Exception: 'not an address' is not a valid email address.", address.Reports.Single());
            }
        }

        [Fact]
        public void ProtocolLogRecordsTheExchange()
        {
            string path = Path.GetTempFileName();
            garroVik.Logger = new FileLogger(path, "{msg}");
            try
            {
                using (var server = new SmtpResponder("mailer", "secret"))
                using (var manager = new FieldManager())
                {
                    var account = Account(server.Port, "secret");
                    account.ProtocolLogging = true;
                    manager.TestSmtpServerCredentials(account, new Callback());
                }
            }
            finally
            {
                garroVik.Logger.Close();
                garroVik.Logger = null;
            }
            string log = File.ReadAllText(path);
            File.Delete(path);
            Assert.Contains("[TEST] Local: server protocol logger:\n220 localhost ESMTP test", log);
            Assert.Contains("[TEST] Local: client protocol logger:\nEHLO", log);
            Assert.Contains("250 AUTH PLAIN", log);
            Assert.Contains("Local: Successfully authenticated using PLAIN", log);
        }
    }
}
