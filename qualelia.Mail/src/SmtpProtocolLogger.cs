/*
 * Passes the raw SMTP exchange of one account to the application logger, tagging each entry with
 * the account name and with whether it came from the client or the server.
 */
using System;
using System.Text;
using MailKit;
using qualelia.Logging;

namespace qualelia.Mail
{
    internal class SmtpProtocolLogger : IProtocolLogger, IDisposable
    {
        readonly string accountName;
        readonly IXplorerLogger emailLogger;

        public SmtpProtocolLogger(string accountName, IXplorerLogger emailLogger)
        {
            this.accountName = accountName;
            this.emailLogger = emailLogger;
        }

        public void LogConnect(Uri uri)
        {
            // Every method tolerates a null logger and then writes nothing.
            emailLogger?.Log(null, false, $"{accountName}: protocol logger - connect uri: {uri}");
        }

        public void LogClient(byte[] buffer, int offset, int count)
        {
            LogMessage("client", buffer, offset, count);
        }
        private void LogMessage(string place, byte[] buffer, int offset, int count)
        {
            // The bytes are decoded as ASCII, so any non-ASCII byte appears as '?' in the log.
            string msg = Encoding.ASCII.GetString(buffer, offset, count);
            emailLogger?.Log(null, false, accountName + ": " + place + " protocol logger:\n" + msg);
        }

        public void LogServer(byte[] buffer, int offset, int count)
        {
            LogMessage("server", buffer, offset, count);
        }

        public void Dispose()
        {
            // Nothing to dispose
        }

        /// <inheritdoc />
        public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }
    }
}
