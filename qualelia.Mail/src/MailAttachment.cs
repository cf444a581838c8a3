/*
 * Records one attachment file path and whether a send attempt has already added it to the message.
 */
namespace qualelia.Mail
{
    public class MailAttachment
    {
        public bool Attached;
        public string Path;

        public MailAttachment(string path)
        {
            Attached = false;
            Path = path;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
