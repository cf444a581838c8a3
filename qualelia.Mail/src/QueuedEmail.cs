/*
 * Holds one built email with its body text and its attachment paths split from a ';' list.
 * EmailMessage reuses it across retries, marking the subject as delayed and appending a
 * missing-attachment notice.
 */
using System;
using System.IO;
using MimeKit;
using qualelia.Mail.Properties;

namespace qualelia.Mail
{
    public class QueuedEmail
    {
        private bool bDelayed;
        private readonly string originalBody;
        private readonly bool bMarkDelayed;

        public MimeMessage Message { get; }
        public string BodyText { get; private set; }
        public DateTime TriggerTime { get; }
        public MailAttachment[] Attachments { get; }

        public QueuedEmail(MimeMessage mail, string attachPath, string bodyText, DateTime enqueueTime, bool bMarkDelayed)
        {
            Message = mail;
            TriggerTime = enqueueTime;

            // Empty pieces are dropped, so "a.txt;;b.txt;" yields two attachments.
            string[] arr = attachPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            Attachments = new MailAttachment[arr.Length];
            for (int i = 0; i < Attachments.Length; i++)
            {
                Attachments[i] = new MailAttachment(arr[i]);
            }

            BodyText = originalBody = bodyText;

            this.bMarkDelayed = bMarkDelayed;
        }

        public void AddMissingAttachmentsWarning()
        {
            // Built from originalBody each time, so repeated calls replace the notice instead of
            // stacking it.
            string body = originalBody + "\r\n\r\n" + Resources.EmailMissingAttachments;
            foreach (MailAttachment att in Attachments)
            {
                if (!att.Attached)
                    body += "\r\n" + att.Path;
            }

            BodyText = body;
        }

        public void MarkDelayed()
        {
            if (!bMarkDelayed)
                return;

            // The prefix is added at most once, however many retries follow.
            if (bDelayed)
                return;

            bDelayed = true;
            Message.Subject = string.Format(Resources.EmailRetrySubjectPrefix, TriggerTime) + " "+
                              Message.Subject;
        }
    }
}
