using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MailExample;
using qualelia.Logging;
using qualelia.Mail.Common;
using qualelia.Mail.Forms;
using Xunit;

namespace qualelia.Tests.MailSending
{
    /// <summary>The mail example as the parts' host: its log file and the template editor's field list.</summary>
    public class MailExampleTests
    {
        private class ClickedFieldList : FieldList
        {
            public ClickedFieldList(IEnumerable<EmailFieldConfig> fields) : base(fields) { }
            public void DoubleClickOn(int index) { SelectedIndex = index; OnDoubleClick(EventArgs.Empty); }
        }

        [Fact]
        public void ProtocolLogOfATestMailIsShownByOpenLog()
        {
            string path = Path.GetTempFileName();
            LogFile.Start(path);
            try
            {
                using (var server = new SmtpResponder("mailer", "secret"))
                using (var sender = new Sender())
                {
                    var account = new EmailAccountSettings("Local") { Hostname = "127.0.0.1", Port = server.Port, Username = "mailer", Password = "secret",
                        AuthenticationMethod = EmailAuthMethod.Required, EmailAddress = "example@localhost", ProtocolLogging = true };
                    sender.SendTestMail(account, new EmailMessageSettings { ToField = "ops@localhost", Subject = "Hello" }, null);
                }
                using (Form log = LogFile.Show(path))
                {
                    string text = log.Controls[0].Text;
                    Assert.Contains("server protocol logger:\n220 localhost ESMTP test", text);
                    Assert.Contains("client protocol logger:\nEHLO", text);
                    Assert.Contains("client protocol logger:\nAUTH PLAIN", text);
                    Assert.Contains("client protocol logger:\nQUIT", text);
                }
            }
            finally
            {
                garroVik.Logger.Close();
                garroVik.Logger = null;
                File.Delete(path);
            }
        }

        [Fact]
        public void DoubleClickedFieldGoesToTheCaret()
        {
            var data = new DataSource();
            data.AccountList.Add(new EmailAccountSettings("Local"));
            var settings = new EmailMessageSettings { AccountID = data.AccountList[0].GUID, Subject = "Report" };
            using (var form = new Form())
            {
                var editor = new EmailMsgCtrl();
                var fields = new ClickedFieldList(data.Fields);
                form.Controls.Add(editor);
                form.Show();
                editor.LoadData(data, settings);
                editor.SetEmailFieldsTree(fields);

                var subject = (RichTextBox)editor.Controls.Find("rtbSubject", true).Single();
                subject.Focus();
                subject.Select(0, 0);
                fields.Focus();
                fields.DoubleClickOn(0);
                editor.SaveData();

                Assert.Equal("[Time]Report", settings.Subject);
            }
        }
    }
}
