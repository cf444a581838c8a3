// Example: the two mail controls edit an SMTP account and a message template; "Send" queues the
// message with its [TIME] field filled in and the mail manager sends it. The mail parts log into
// MailExample.log (protocol logging of an account adds its SMTP exchange), which "Open log" shows.
// Run under Mono:
//   mono bin/MailExample.exe   (set the account to your SMTP server, e.g. 127.0.0.1 port 2525)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using qualelia.Logging;
using qualelia.Mail;
using qualelia.Mail.Common;
using qualelia.Mail.Forms;
using MimeKit;

namespace MailExample
{
    public class DataSource : IMailDataSource
    {
        public List<EmailAccountSettings> AccountList { get; } = new List<EmailAccountSettings>();
        public Guid DefaultAccount { get; set; }
        public EmailAccountSettings GetAccountSettings(Guid guid) => AccountList.Find(a => a.GUID == guid);
        public List<EmailFieldConfig> Fields { get; } = new List<EmailFieldConfig> { new EmailFieldConfig("Time", null, null, true) };
        public string SenderApplicationName => "example";
    }

    /// <summary>
    /// The template editor's field list: the fields the example's mails fill; a double-click hands the
    /// field to the editor, which puts it at the caret.
    /// </summary>
    public class FieldList : ListBox, IEmailFieldsTreeCtrl
    {
        public FieldList(IEnumerable<EmailFieldConfig> fields)
        {
            Items.AddRange(fields.ToArray());
            DoubleClick += (s, e) => FieldDoubleClick?.Invoke(SelectedItem, EventArgs.Empty);
        }

        public event EventHandler FieldDoubleClick;

        public IEnumerable<EmailFieldConfig> AdditionalFields => new EmailFieldConfig[0];
    }

    /// <summary>
    /// The example's log file: the mail parts log through garroVik (as in the client's Program).
    /// </summary>
    public static class LogFile
    {
        public static void Start(string path)
        {
            garroVik.Logger = Logger.CreateFileLogger(path, "{ts} [{ln}] {msg}");
            garroVik.Logger.Open();
        }

        /// <summary>Shows the file as it is now (the logger keeps it open for writing).</summary>
        public static Form Show(string path)
        {
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var form = new Form { Text = path, Width = 760, Height = 580,
                    Controls = { new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, WordWrap = false, Text = reader.ReadToEnd() } } };
                form.Show();
                return form;
            }
        }
    }

    public class Sender : EmailManager
    {
        public Sender() : base(null) { }
        public override string TranslateField(string field, EmailProperty property, long time, object data) => DateTime.Now.ToString();
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "qualelia", "MailExample.log");
            LogFile.Start(logPath);
            var data = new DataSource();
            var account = new EmailAccountSettings("Local server") { Hostname = "127.0.0.1", Port = 2525, EmailAddress = "example@localhost" };
            data.AccountList.Add(account);
            data.DefaultAccount = account.GUID;
            var message = new EmailMessageSettings { AccountID = account.GUID, ToField = "ops@localhost", Subject = "Report [Time]", Body = "Sent at [Time]." };

            var accounts = new EmailAccountsCtrl { Dock = DockStyle.Fill };
            var editor = new EmailMsgCtrl { Dock = DockStyle.Fill };

            accounts.LoadDataSource(data);
            editor.LoadData(data, message);
            editor.SetEmailFieldsTree(new FieldList(data.Fields));

            var tester = new Sender();
            accounts.TestSmtpServerCredentials += (s, e) => Task.Run(() => tester.TestSmtpServerCredentials(accounts.GetConfigFromForm(), accounts));
            accounts.CancelTestSmtpServerCredentials += (s, e) => tester.CancelTestSmtpServerCredentials();
            accounts.OpenLog += (s, e) => LogFile.Show(logPath);
            editor.SendTestEmail = cb => { accounts.SaveDataSource(); Task.Run(() => tester.SendTestMail(data.GetAccountSettings(message.AccountID), message, cb)); };

            var send = new Button { Text = "Send", Dock = DockStyle.Bottom };
            send.Click += (s, e) =>
            {
                accounts.SaveDataSource();
                editor.SaveData();
                var sender = new Sender();
                var mail = new EmailMessage("Example", message, data.GetAccountSettings(message.AccountID), data.Fields, null);
                mail.EmailSent += (m, t) => send.BeginInvoke((Action)(() => send.Text = "Sent at " + t));
                try
                {
                    mail.Enqueue(sender, DateTime.Now, 0);
                }
                catch (ParseException ex)
                {
                    // An address that can't be read: the mail is not queued.
                    send.Text = "Not sent: " + ex.Message;
                    return;
                }
                sender.Initialize(data.AccountList, new List<EmailMessage> { mail });
            };

            var tabs = new TabControl { Dock = DockStyle.Fill };
            tabs.TabPages.Add(new TabPage("Accounts") { Controls = { accounts } });
            tabs.TabPages.Add(new TabPage("Message") { Controls = { editor } });
            var form = new Form { Text = "Mail example", Width = 760, Height = 580, Controls = { tabs, send } };
            Application.Run(form);
        }
    }
}
