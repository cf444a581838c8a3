using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.Mail.Common;
using qualelia.Mail.Forms;
using Xunit;

namespace qualelia.Tests.MailForms
{
    public class MailFormsTests
    {
        private class DataSource : IMailDataSource
        {
            public List<EmailAccountSettings> AccountList { get; } = new List<EmailAccountSettings>();
            public Guid DefaultAccount { get; set; }
            public EmailAccountSettings GetAccountSettings(Guid guid) => AccountList.Find(a => a.GUID == guid);
            public List<EmailFieldConfig> Fields { get; } = new List<EmailFieldConfig> { new EmailFieldConfig("Tag", null, null, true) };
            public string SenderApplicationName => "app";
        }

        private class FieldList : ListBox, IEmailFieldsTreeCtrl
        {
            public event EventHandler FieldDoubleClick;
            public IEnumerable<EmailFieldConfig> AdditionalFields => new EmailFieldConfig[0];
            public void DoubleClickOn(EmailFieldConfig field) => FieldDoubleClick?.Invoke(field, EventArgs.Empty);
        }

        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static DataSource NewSource()
        {
            var data = new DataSource();
            data.AccountList.Add(new EmailAccountSettings("First"));
            data.DefaultAccount = data.AccountList[0].GUID;
            return data;
        }

        [Fact]
        public void AccountEditsReachTheSettings()
        {
            var data = NewSource();
            using (var form = new Form())
            {
                var ctrl = new EmailAccountsCtrl();
                form.Controls.Add(ctrl);
                form.Show();
                ctrl.LoadDataSource(data);

                Find<TextBox>(ctrl, "tbServerName").Text = "mail.plant.example.com";
                Find<ComboBox>(ctrl, "cbConnSecurity").SelectedIndex = 1;
                Find<ComboBox>(ctrl, "cbAuthMethod").SelectedIndex = 2;
                Find<TextBox>(ctrl, "tbServerUser").Text = "mailer";
                Find<TextBox>(ctrl, "tbServerPassDummy").Text = "secret";
                Find<Button>(ctrl, "btnAdd").PerformClick();
                ctrl.SaveDataSource();

                var first = data.AccountList[0];
                Assert.Equal(2, data.AccountList.Count);
                Assert.Equal("E-mail account 2", data.AccountList[1].AccountName);
                Assert.Equal("mail.plant.example.com", first.Hostname);
                Assert.Equal(587, first.Port);
                Assert.Equal(EmailConnSecurity.STARTTLS, first.SecurityMode);
                Assert.Equal(EmailAuthMethod.Required, first.AuthenticationMethod);
                Assert.Equal("secret", first.Password);
                Assert.Equal("app@example.com", first.EmailAddress);
                Assert.Equal(first.GUID, data.DefaultAccount);
            }
        }

        [Fact]
        public void AnEmptiedAccountNameIsMadeFromTheHostAndRenamesNoOtherAccount()
        {
            var data = NewSource();
            using (var form = new Form())
            {
                var ctrl = new EmailAccountsCtrl();
                form.Controls.Add(ctrl);
                form.Show();
                ctrl.LoadDataSource(data);

                Find<TextBox>(ctrl, "tbServerName").Text = "mail.plant.example.com";
                Find<TextBox>(ctrl, "tbAccountName").Text = "";
                Find<Button>(ctrl, "btnAdd").PerformClick();
                ctrl.SaveDataSource();

                Assert.Equal(new[] { "mail.plant.example.com:25", "E-mail account 2" }, data.AccountList.Select(a => a.AccountName));
            }
        }

        [Fact]
        public void TemplateEditsAndDoubleClickedFieldsReachTheSettings()
        {
            var data = NewSource();
            var settings = new EmailMessageSettings { AccountID = data.AccountList[0].GUID, Subject = "Alarm", Body = "Value: " };
            using (var form = new Form())
            {
                var ctrl = new EmailMsgCtrl();
                var fields = new FieldList();
                form.Controls.Add(ctrl);
                form.Show();
                ctrl.LoadData(data, settings);
                ctrl.SetEmailFieldsTree(fields);

                var body = Find<RichTextBox>(ctrl, "rtbBody");
                Find<RichTextBox>(ctrl, "rtbTo").Text = "ops@example.com";
                body.Focus();
                body.Select(body.TextLength, 0);
                Find<RichTextBox>(ctrl, "rtbSubject").Focus();
                fields.DoubleClickOn(data.Fields[0]);
                ctrl.SaveData();

                Assert.Equal("ops@example.com", settings.ToField);
                Assert.Equal("Value: [Tag]", settings.Body);
                Assert.Equal(data.AccountList[0].GUID, settings.AccountID);
            }
        }
    }
}
