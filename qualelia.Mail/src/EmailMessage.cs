/*
 * Builds templated emails and hands them out for sending with timed retries. Enqueue fills each
 * template property from the message settings by replacing bracketed field tokens with values from
 * the manager. LocateFields finds those tokens once, in the constructor. Enqueue then parks the
 * built email as the current message or, if one is already held, as the next one. A sender polls
 * TryGetCurrentMessage, which promotes a waiting newer message, applies the retry period and the
 * total retry time, and rebuilds the body with attachments on every attempt. SendComplete must
 * follow a successful send. msgLock guards the current and next message slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using qualelia.Logging;
using MimeKit;
using qualelia.Mail.Common;
using qualelia.Mail.Properties;
using System.Text;

namespace qualelia.Mail
{
    public class EmailMessage : IDisposable
    {
        readonly EmailAccountSettings accSettings;
        /// <summary>
        /// The message being attempted; it stays here across retries until SendComplete, a timeout
        /// or a newer message clears it.
        /// </summary>
        QueuedEmail currMsg;
        /// <summary>
        /// Holds at most one newer message; each Enqueue made while a current message exists
        /// replaces the previous waiting one.
        /// </summary>
        QueuedEmail nextMsg;
        readonly object msgLock;
        /// <summary>
        /// One list per EmailProperty, indexed by its int value, holding the token occurrences
        /// found in that property's template text.
        /// </summary>
        protected readonly List<EmailField>[] fields;
        readonly MailboxAddress senderAddress;

        /// <summary>
        /// Returns false when nothing is due: there is no message, the retry is not yet due, or the
        /// message was dropped after TotalRetryTime. Example with a RetryPeriod of 5 min and a
        /// TotalRetryTime of 30 min: the first call at 0 sets nextRetry to 5. A call at 3 returns
        /// false. At 5 it marks the message delayed and moves nextRetry to 10. Any call after 30
        /// discards the message.
        /// </summary>
        internal bool TryGetCurrentMessage(DateTime currentTime, IXplorerLogger logger, out MimeMessage message, out DateTime enqueueTime)
        {
            message = null;
            enqueueTime = DateTime.MinValue;
            lock (msgLock)
            {
                // A newer message replaces the one still being retried, and its retry timing
                // restarts because ResetCurrentMessage sets bFirstTry.
                if (nextMsg != null)
                {
                    //remove the old message
                    if (!IgnoreOverwrites)
                    {
                        logger.LogError(null, string.Format(Resources.EmailMsgDiscardedOldMsg, Name));
                    }
                    ResetCurrentMessage();
                    currMsg = nextMsg;
                    nextMsg = null;
                }
            }

            if (currMsg == null)
                return false;

            if (bFirstTry)
            {
                firstTry = currentTime;
                nextRetry = firstTry;
                bFirstTry = false;
            }
            else
            {
                if (currentTime > firstTry + MessageSettings.TotalRetryTime)
                {
                    //too many retries remove the pending email
                    ResetCurrentMessage();
                    logger.LogError(null, string.Format(Resources.EmailMsgDiscardedTimeout, Name));
                    return false;
                }

                if (currentTime < nextRetry)
                    return false;

                //retry the email, mark as delayed		
                currMsg.MarkDelayed();
                logger.Log(null, false, string.Format(Resources.EmailRetrySend, currMsg.TriggerTime));
            }

            // Advanced from the previous due time, not from currentTime, so attempts keep a fixed
            // schedule counted from the first try.
            nextRetry += MessageSettings.RetryPeriod;

            MimeMessage mail = currMsg.Message;
            BodyBuilder builder = new BodyBuilder();
            if (currMsg.Attachments.Length > 0)
            {
                // Files marked Attached on an earlier attempt are added again to this attempt's body.
                foreach (MailAttachment att in currMsg.Attachments)
                {
                    if (att.Attached)
                    {
                        try
                        {
                            builder.Attachments.Add(att.Path.Trim());
                        }
                        catch (Exception)
                        {
                            att.Attached = false;
                            // A single failed re-add sends every file not yet attached through the
                            // waiting loop below.
                            bAttachOk = false;
                        }
                    }
                }
                // On a message's first attempt bAttachOk is false and no file is marked Attached
                // yet, so this loop always runs then.
                if (!bAttachOk)
                {
                    //if attachments failed we try again, may be it has succeeded now
                    bAttachOk = true;
                    foreach (MailAttachment att in currMsg.Attachments)
                    {
                        if (!att.Attached)
                        {
                            // Up to 30 tries one second apart, so each missing file can block this
                            // call for about 30 seconds.
                            int retries = 30;
                            string path = att.Path.Trim();
                            while (!att.Attached && (retries > 0))
                            {
                                try
                                {
                                    // A file that does not exist yet uses up one try without
                                    // throwing an exception.
                                    if (!File.Exists(path))
                                    {
                                        retries--;
                                        Thread.Sleep(1000);
                                        continue;
                                    }
                                    builder.Attachments.Add(path);
                                    att.Attached = true;
                                }
                                catch (Exception)
                                {
                                    retries--;
                                    Thread.Sleep(1000);
                                }
                            }

                            if (!att.Attached)
                            {
                                bAttachOk = false;
                                string msg = string.Format(Resources.EmailAttachFailed, Name, att);
                                logger.LogError(null, msg);
                            }
                        }
                    }
                }
                if (!bAttachOk)
                {
                    // The body text then lists the files left out, and the message is still
                    // returned for sending.
                    currMsg.AddMissingAttachmentsWarning();
                }
            }

            // A new BodyBuilder is used on every attempt; it holds the files attached during this
            // call and those marked Attached on an earlier call.
            builder.TextBody = currMsg.BodyText;
            mail.Body = builder.ToMessageBody();

            message = mail;
            enqueueTime = currMsg.TriggerTime;
            return true;
        }

        /// <summary>
        /// Clearing bAttachOk makes the next message's first attempt run the full attachment loop.
        /// </summary>
        void ResetCurrentMessage()
        {
            currMsg = null;
            bFirstTry = true;
            bAttachOk = false;
        }

        /// <summary>
        /// Called after the message returned by TryGetCurrentMessage has been sent; enqueueTime is
        /// passed through unchanged to EmailSent handlers.
        /// </summary>
        internal void SendComplete(DateTime enqueueTime)
        {
            ResetCurrentMessage();
            EmailSent?.Invoke(this, enqueueTime);
        }

        private bool bFirstTry;
        private DateTime firstTry;
        private DateTime nextRetry;
        private bool bAttachOk;

        /// <summary>
        /// accSettings may be null, which leaves no sender address; the template tokens are located
        /// once, here.
        /// </summary>
        public EmailMessage(string msgName, EmailMessageSettings msgSettings, EmailAccountSettings accSettings, List<EmailFieldConfig> mailFields, object trigger)
        {
            this.MessageSettings = msgSettings;
            this.accSettings = accSettings;
            this.Name = msgName;
            this.Trigger = trigger;

            msgLock = new object();

            if (accSettings != null)
                senderAddress = new MailboxAddress(accSettings.FullName, accSettings.EmailAddress);

            fields = new List<EmailField>[6];
            LocateFields(mailFields);
            bFirstTry = true;
        }

        public void Dispose()
        {
            lock (msgLock)
            {
                currMsg = nextMsg = null;
            }
        }

        public object Trigger { get; }
        public string Name { get; }
        public long LastTriggerTime { get; set; }
        public bool IgnoreOverwrites { get; set; }

        public event EventHandler<DateTime> EmailSent;

        public EmailMessageSettings MessageSettings { get; }

        /// <summary>
        /// Does nothing when the account or the message is disabled. Substitution example: the
        /// template "Alarm [TAG] at [TIME]" has tokens at positions 6 and 15. The loop appends
        /// "Alarm ", the TAG value, " at " (from 11 to 15), the TIME value, then the empty tail
        /// from 21.
        /// </summary>
        public void Enqueue(EmailManager manager, DateTime enqueueTime, long triggerTimestamp, object data = null)
        {
            if (!accSettings.Enabled || !MessageSettings.Enabled)
                return;

            MimeMessage mail = new MimeMessage();
            mail.From.Add(senderAddress);

            string emailBodyText = null, attachPath = null;

            LastTriggerTime = triggerTimestamp;

            for (int i = 0; i < fields.Length; i++)
            {
                EmailProperty fieldType = (EmailProperty)i;
                List<EmailField> names = fields[i];

                string rawProperty = GetRawProperty(fieldType);
                StringBuilder sb = new StringBuilder(rawProperty.Length);
                int lastEnd = 0;

                // Relies on names being in ascending Position order, so each copied gap has a
                // non-negative length.
                for (int j = 0; j < names.Count; j++)
                {
                    int nameStart = names[j].Position;
                    string currField = names[j].Field;
                    string replacementValue = manager.TranslateEmailField(currField, fieldType, triggerTimestamp, data);

                    sb.Append(rawProperty.Substring(lastEnd, nameStart - lastEnd));
                    sb.Append(replacementValue);
                    // Skips past the token itself; currField is the upper-cased token, which has
                    // the same length as the text it matched.
                    lastEnd = nameStart + currField.Length;
                }

                sb.Append(rawProperty.Substring(lastEnd));

                switch (fieldType)
                {
                    case EmailProperty.TO:
                        // Recipients are separated by ';'. Blank pieces, such as one after a
                        // trailing ';', are skipped, and a piece that MailboxAddress.Parse rejects
                        // throws out of Enqueue before anything is queued.
                        string[] emails = sb.ToString().Split(';');
                        foreach (string email in emails)
                        {
                            if (!string.IsNullOrWhiteSpace(email))
                                mail.To.Add(MailboxAddress.Parse(email));
                        }
                        break;
                    case EmailProperty.CC:
                        string[] emailsCc = sb.ToString().Split(';');
                        foreach (string email in emailsCc)
                        {
                            if (!string.IsNullOrWhiteSpace(email))
                                mail.Cc.Add(MailboxAddress.Parse(email));
                        }
                        break;
                    case EmailProperty.BCC:
                        string[] emailsBcc = sb.ToString().Split(';');
                        foreach (string email in emailsBcc)
                        {
                            if (!string.IsNullOrWhiteSpace(email))
                                mail.Bcc.Add(MailboxAddress.Parse(email));
                        }
                        break;
                    case EmailProperty.SUBJECT:
                        mail.Subject = sb.ToString();
                        break;
                    case EmailProperty.BODY:
                        emailBodyText = sb.ToString();
                        break;
                    case EmailProperty.ATTACHMENT:
                        attachPath = sb.ToString();
                        break;
                }
            }

            // A message already being retried is not replaced here. The new one waits in nextMsg,
            // overwriting any earlier waiting one, and TryGetCurrentMessage does the swap.
            lock (msgLock)
            {
                if (currMsg == null)
                    currMsg = new QueuedEmail(mail, attachPath, emailBodyText, enqueueTime, MessageSettings.MarkDelayed);
                else nextMsg = new QueuedEmail(mail, attachPath, emailBodyText, enqueueTime, MessageSettings.MarkDelayed);
            }
        }

        public bool IsMessagePending()
        {
            lock (msgLock)
            {
                return currMsg != null || nextMsg != null;
            }
        }

        /// <summary>
        /// Matching ignores case because both the template and the token "[" + name + "]" are
        /// upper-cased. Inactive fields are ignored, and every occurrence is recorded, with the
        /// search continuing after each match.
        /// </summary>
        protected virtual void LocateFields(List<EmailFieldConfig> emailFields)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                List<EmailField> newFields = new List<EmailField>();
                string emailPropertyValueToSearch = GetRawProperty((EmailProperty)i).ToUpperInvariant();

                foreach (EmailFieldConfig field in emailFields)
                {
                    if (field.Active)
                    {
                        int index = 0;
                        string fieldName = "[" + field.Name.ToUpperInvariant() + "]";
                        int fieldLength = fieldName.Length;

                        while (true)
                        {
                            int nextIndex = emailPropertyValueToSearch.IndexOf(fieldName, index);
                            if (nextIndex <= -1)
                                break;
                            newFields.Add(new EmailField(nextIndex, fieldName));
                            index = nextIndex + fieldLength;
                        }
                    }
                }
                // Occurrences of different fields are merged into one list, so it is sorted to
                // give Enqueue their order in the text.
                newFields.Sort();
                fields[i] = newFields;
            }
        }

        /// <summary>
        /// Returns null for any value outside the six handled properties.
        /// </summary>
        protected string GetRawProperty(EmailProperty fieldType)
        {
            switch (fieldType)
            {
                case EmailProperty.TO: return MessageSettings.ToField;
                case EmailProperty.CC: return MessageSettings.CcField;
                case EmailProperty.BCC: return MessageSettings.BccField;
                case EmailProperty.SUBJECT: return MessageSettings.Subject;
                case EmailProperty.BODY: return MessageSettings.Body;
                case EmailProperty.ATTACHMENT: return MessageSettings.Attachment;
            }
            return null;
        }
    }
}
