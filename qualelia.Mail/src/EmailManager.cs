/*
 * Queues e-mail messages per configured SMTP account and sends them from a single background
 * thread; it also offers one-off test sends and credential checks. Initialize builds one MailKit
 * SmtpClient per account, indexes it by account GUID, attaches queued messages to their account's
 * client, and starts the thread. Each round, Run copies the message maps under lockMessages. For
 * each message whose TryGetCurrentMessage yields a MIME message, it reconnects, authenticates
 * through ConnectAndAuthenticate and sends within one timeout, and failed sends stay queued for
 * the next round. Stop, directly or through Dispose, flushes pending messages for up to ten
 * seconds, ends the thread and disposes every client and message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using qualelia.Logging;
using qualelia.Mail.Common;
using qualelia.Mail.Properties;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Identity.Client;
using MimeKit;

namespace qualelia.Mail
{
    /// <summary>
    /// Subclasses supply only TranslateField; the send thread, queue and SMTP handling all live
    /// here. Stop and Dispose run the same shutdown.
    /// </summary>
    public abstract class EmailManager : IDisposable
    {
        private Thread thread; //Thread for sending messages
        private AutoResetEvent waitEvent; //Interrupt waiting during the pause
        private bool bStopThread; //Stop signal

        private readonly Dictionary<EmailMessage, ISmtpClient> msgDict; //All messages with their SmtpClient
        private readonly Dictionary<Guid, ISmtpClient> smtpDict; //All SmtpClients
        /// <summary>
        /// Reverse index from each client to the account it was built for. It is filled together
        /// with smtpDict, so both hold the same clients, and TryAddEmailMessage uses it to find a
        /// message's settings.
        /// </summary>
        private readonly Dictionary<ISmtpClient, EmailAccountSettings> settingsIndex;
        /// <summary>
        /// Settings per queued message. It has the same keys as msgDict because every add, remove
        /// and clear touches both under lockMessages, which lets Run index it without a check.
        /// </summary>
        private readonly Dictionary<EmailMessage, EmailAccountSettings> accSettingsDict;

        private readonly object lockMessages; //Lock for the lists above

        /// <summary>
        /// Never null after construction, because a missing logger is replaced by a garroVik
        /// instance.
        /// </summary>
        protected IXplorerLogger emailLogger;

        /// <summary>
        /// Holds the token source of a running credential test so that
        /// CancelTestSmtpServerCredentials, called from another thread, can cancel it; it is null
        /// when no test is running.
        /// </summary>
        private CancellationTokenSource testSmtpServerCredentialsCancellationToken;

        protected EmailManager(IXplorerLogger logger)
        {
            this.msgDict = new Dictionary<EmailMessage, ISmtpClient>();
            this.accSettingsDict = new Dictionary<EmailMessage, EmailAccountSettings>();
            this.smtpDict = new Dictionary<Guid, ISmtpClient>();
            this.settingsIndex = new Dictionary<ISmtpClient, EmailAccountSettings>();

            this.lockMessages = new object();
            this.emailLogger = logger ?? new garroVik();
        }

        /// <summary>
        /// Implemented by the subclass and reached from this assembly through TranslateEmailField
        /// with a field text, its property, a timestamp and caller data.
        /// </summary>
        public abstract string TranslateField(string currentField, EmailProperty property, long triggerTimestamp, object data);

        /// <summary>
        /// Must run before anything can be sent. Each account gets its own client. A second account
        /// with the same GUID makes Dictionary.Add throw ArgumentException after the earlier
        /// accounts were added and before the thread starts.
        /// </summary>
        public void Initialize(List<EmailAccountSettings> accountList, List<EmailMessage> messages = null)
        {
            lock (this.lockMessages)
            {
                foreach (var accSettings in accountList)
                {
                    // With protocol logging on, the client writes its SMTP conversation through
                    // SmtpProtocolLogger under the account name.
                    var smtpClient = accSettings.ProtocolLogging
                        ? new SmtpClient(new SmtpProtocolLogger(accSettings.AccountName, this.emailLogger))
                        : new SmtpClient();
                    smtpClient.CheckCertificateRevocation = accSettings.CheckCertificateRevocation;
                    // The timeout is in milliseconds, and Run reuses it as the whole budget for
                    // connecting, authenticating and sending one message.
                    smtpClient.Timeout = accSettings.TimeOut;

                    this.smtpDict.Add(accSettings.GUID, smtpClient);
                    this.settingsIndex.Add(smtpClient, accSettings);
                }

                if (messages != null)
                {
                    foreach (var emailMessage in messages)
                    {
                        // The lock is reentrant, so the nested lock in TryAddEmailMessage does not
                        // block. Messages whose account is unknown are dropped, and the false
                        // result is ignored.
                        this.TryAddEmailMessage(emailMessage);
                    }
                }
            }

            this.emailLogger.Log(null, false, "Starting the acquisition");

            this.bStopThread = false;
            // Created before Start so that Run always has an event to wait on.
            this.waitEvent = new AutoResetEvent(false);

            //Start thread
            this.thread = new Thread(this.Run);
            this.thread.Name = "E-mail output manager";
            // As a background thread it does not keep the process alive, but Stop still joins it
            // for an orderly end.
            this.thread.IsBackground = true;
            this.thread.Priority = ThreadPriority.Normal;
            this.thread.Start();
        }

        /// <summary>
        /// Links a message to the client of the account named by its AccountID. It returns false
        /// and adds nothing when no such account exists. Adding the same message twice throws
        /// ArgumentException from Dictionary.Add.
        /// </summary>
        public bool TryAddEmailMessage(EmailMessage message)
        {
            lock (this.lockMessages)
            {
                if (this.smtpDict.TryGetValue(message.MessageSettings.AccountID, out var smtpClient))
                {
                    this.msgDict.Add(message, smtpClient);
                    this.accSettingsDict.Add(message, this.settingsIndex[smtpClient]);
                    return true;
                }
            }

            return false;
        }

        public void RemoveEmailMessage(EmailMessage message)
        {
            lock (this.lockMessages)
            {
                // Removing an unknown message does nothing. A message that Run already copied in
                // its current round can still be sent in that round.
                this.msgDict.Remove(message);
                this.accSettingsDict.Remove(message);
            }
        }

        public IEnumerable<EmailMessage> GetEmailMessages()
        {
            lock (this.lockMessages)
            {
                // Returns a copy, so callers can enumerate it without holding the lock while the
                // thread or other callers change the map.
                return this.msgDict.Keys.ToList();
            }
        }

        public List<EmailAccountSettings> GetAccountSettings()
        {
            lock (this.lockMessages)
            {
                // A copy of the settings of each configured account, in no guaranteed order.
                return this.settingsIndex.Values.ToList();
            }
        }

        /// <summary>
        /// Try to connect to the smtp server and authenticate using qualeliaAnalyzer's auth specific workflow.
        /// </summary>
        private bool ConnectAndAuthenticate(IGarroVikCallback cb, ISmtpClient client, EmailAccountSettings accSettings,
            CancellationToken cancellation)
        {
            // Security modes other than the three listed keep None.
            SecureSocketOptions secureSocketOption = SecureSocketOptions.None;
            switch (accSettings.SecurityMode)
            {
                case EmailConnSecurity.No:
                    secureSocketOption = SecureSocketOptions.None;
                    break;
                case EmailConnSecurity.Starttls:
                    secureSocketOption = SecureSocketOptions.StartTls;
                    break;
                case EmailConnSecurity.Tls:
                    secureSocketOption = SecureSocketOptions.SslOnConnect;
                    break;
            }

            var protocolLogging = accSettings.ProtocolLogging;

            Log("Connecting to the SMTP server...");
            if (!Connect())
            {
                Log("Connection failed");
                return false;
            }
            Log("Connection successful");


            // Only Required makes a failed login fatal. With Optional, or for Office 365 with any
            // other method, most login failures still end in true, though a failed token request
            // or reconnect returns false.
            var authRequired = accSettings.AuthenticationMethod == EmailAuthMethod.Required;

            // Office 365 always enters this block, whatever AuthenticationMethod says, because it
            // logs in with an OAuth2 token.
            if (accSettings.AuthenticationMethod == EmailAuthMethod.Optional 
                || accSettings.AuthenticationMethod == EmailAuthMethod.Required
                || (accSettings.Provider == EmailProvider.MicrosoftOffice365))
            {
                if (accSettings.Provider == EmailProvider.MicrosoftOffice365)
                    Log("OAuth2 Authentication is required for Microsoft Exchange Online");
                else if (authRequired)
                    Log("Authentication is required");
                else
                    Log("Authentication is optional. First try using authentication.");
                if (client.AuthenticationMechanisms?.Any() is true)
                    emailLogger.Log(null, false, "{0}: Available AUTH mechanisms: {1}", accSettings.AccountName, string.Join(", ", client.AuthenticationMechanisms));
                // Capabilities and mechanisms are the ones MailKit read from the server while
                // connecting. Without the Authentication flag, the else branch at the end decides.
                if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                {
                    // Only mechanisms MailKit can create are kept for SaslMechanism.Create below.
                    // For example, advertised PLAIN, LOGIN, NTLM give [PLAIN, LOGIN, NTLM], which
                    // becomes [NTLM, PLAIN, LOGIN] after the move.
                    var authMethodsAvailable = new List<string>(client.AuthenticationMechanisms.Where(el => SaslMechanism.IsSupported(el)));

                    // 1. NTLM
                    // Try moving NTLM in first try slot if supported, to support on-premise fail-over backup strategies, like large cloud providers with hybrid setups may expect.
                    MoveListEntryToFront(authMethodsAvailable, "NTLM");

                    // An empty list is fatal only when authentication is required. Otherwise the
                    // loop below does nothing and the client stays unauthenticated, though for
                    // Office 365 a token is still requested first.
                    if (authMethodsAvailable.Count == 0)
                    {
                        if (authRequired)
                        {
                            emailLogger.Log(cb, false, Resources.EmailAuthenticationNotAvailable, accSettings.AccountName);
                            LogErr("Authentication is required, but has failed.");
                            return false;
                        }
                        else
                        {
                            emailLogger.Log(cb, false, Resources.EmailFallbackToNoAuthentication, accSettings.AccountName);
                        }
                    }

                    // Construct a common place for auth credentials to be multiplexed/switched on, this then not need to be repeated.
                    NetworkCredential credentials = null;

                    // Duplicate options split between cases for readability.
                    if (accSettings.Provider == EmailProvider.MicrosoftOffice365)
                    {
                        // For Office 365, the Hostname setting holds the tenant, Username the
                        // application client ID and Password its client secret; Connect uses a
                        // fixed SMTP host instead.
                        var tenantName = accSettings.Hostname;
                        var tenantAuthority = "https://login.microsoftonline.com/" + tenantName + "/v2.0";

                        // Microsoft documentation was misleading on using or not using WithTenantId
                        // during this type of authentication since we are using a common tenant endpoint we should
                        // not use tenantid
                        try
                        {
                            var app = ConfidentialClientApplicationBuilder
                                        .Create(accSettings.Username)
                                        .WithAuthority(tenantAuthority, true)
                                        .WithClientSecret(accSettings.Password)
                                        .Build();

                            var outlookDotComDefaultScope = new[] {"https://outlook.office365.com/.default"};
                            AuthenticationResult resultMicrosoftAsync;

                            // Client-credentials flow run synchronously on the calling thread. The
                            // token request shares the connection's cancellation token, so it
                            // counts against the same timeout.
                            resultMicrosoftAsync = app.AcquireTokenForClient(outlookDotComDefaultScope)
                                               .ExecuteAsync(cancellation)
                                               .ConfigureAwait(false)
                                               .GetAwaiter()
                                               .GetResult();

                            // XOAUTH2 takes the mailbox address as user name and the access token
                            // as password, so EmailAddress is used here rather than Username.
                            credentials = new NetworkCredential(accSettings.EmailAddress, resultMicrosoftAsync.AccessToken);
                            // 2. XOAUTH2
                            MoveListEntryToFront(authMethodsAvailable, "XOAUTH2");
                        }
                        catch (Exception ex)
                        {
                            // Any failure getting the token ends the attempt with false, even when
                            // authentication is only optional.
                            LogErr($"Unable to retrieve OAuth token for client=[{accSettings.Username}], authority=[{tenantAuthority}]: {ex.Message}");
                            return false;
                        }

                    }
                    else
                    {
                        // Password credentials only needed in this max-up case.
                        credentials = new NetworkCredential(accSettings.Username, accSettings.Password);
                    }

                    // 3...x All others that MailKit supports are just attempted.
                    for (int i = 0; i < authMethodsAvailable.Count; i++)
                    {
                        // Mechanisms are tried in list order, and the last one, or any error
                        // marked final below, decides the outcome. For example, with [XOAUTH2,
                        // NTLM, PLAIN], an AuthenticationException on XOAUTH2 reconnects and tries
                        // NTLM, and an SmtpCommandException there stops the loop.
                        var isLastEntry = i == authMethodsAvailable.Count - 1;
                        var mechanism = authMethodsAvailable[i];
                        SaslMechanism saslMechanism = SaslMechanism.Create(mechanism, credentials);

                        try
                        {
                            Log($"Trying to authenticate using {mechanism}");
                            // Success leaves the loop, and the checks after it confirm
                            // IsAuthenticated.
                            client.Authenticate(saslMechanism);
                            Log($"Successfully authenticated using {mechanism}");
                            break;
                        }
                        catch (InvalidOperationException)
                        {
                            // MailKit throws InvalidOperationException when the client is already
                            // authenticated, so this counts as success and returns at once.
                            Log("The SMTP client was already authenticated. Authentication successful.");
                            return true;
                        }
                        catch (Exception authEx)
                        {
                            // Connection, support, command and protocol errors set isLastEntry so
                            // that no further mechanism is tried. SASL, credential, I/O,
                            // cancellation and other errors let the next mechanism run if one is
                            // left.
                            if (authEx is ServiceNotConnectedException)
                            {
                                LogErr("The SMTP client is not connected.");
                                isLastEntry = true;
                            }
                            else if (authEx is NotSupportedException)
                            {
                                LogErr("The SMTP server doesn't support authentication.");
                                isLastEntry = true;
                            }
                            else if (authEx is SmtpCommandException)
                            {
                                //  auth expects a code 2XX else throw this. This should not happen unless SMTP server is faulty.
                                LogErr("The SMTP command failed");
                                isLastEntry = true;
                            }
                            else if (authEx is SmtpProtocolException)
                            {
                                LogErr("An SMTP protocol error occurred");
                                isLastEntry = true;
                            }
                            else if (authEx is SaslException)
                            {
                                LogErr("A SASL authentication error occurred.");
                            }
                            else if (authEx is AuthenticationException)
                            {
                                LogErr("Authentication using the supplied credentials has failed.");
                            }
                            else if (authEx is System.IO.IOException)
                            {
                                LogErr("An I/O error occurred.");
                            }
                            else if (authEx is OperationCanceledException)
                            {
                                LogErr("The authentication was interrupted. The operation was canceled.");
                            }
                            else
                            {
                                LogErr($"Something went wrong during the authentication. {authEx}");
                            }

                            //if no more retries left to perform
                            if (isLastEntry)
                            {
                                // Only the final failure is reported through cb, with a message
                                // chosen by exception type; the Quit variants are used when
                                // authentication is required.
                                if (authEx is AuthenticationException authexc)
                                {
                                    if (authRequired)
                                    {
                                        emailLogger.LogError(cb, Resources.EmailInvalidUserNameOrPasswordQuit, accSettings.AccountName, authexc.Message);
                                        LogErr("Authentication is required, but has failed.");
                                    }
                                    else
                                        emailLogger.LogError(cb, Resources.EmailInvalidUserNameOrPassword, accSettings.AccountName);
                                }
                                else if (authEx is SmtpCommandException cmdex)
                                {
                                    if (authRequired)
                                    {
                                        emailLogger.LogError(cb, Resources.EmailErrorAuthenticateQuit, accSettings.AccountName, cmdex.Message, cmdex.StatusCode);
                                        LogErr("Authentication is required, but has failed.");
                                    }
                                    else
                                        emailLogger.LogError(cb, Resources.EmailErrorAuthenticate, accSettings.AccountName, cmdex.Message, cmdex.StatusCode);
                                }
                                else if (authEx is SmtpProtocolException protex)
                                {
                                    if (authRequired)
                                    {
                                        emailLogger.LogError(cb, Resources.EmailProtocolErrorAuthentQuit, accSettings.AccountName, protex.Message);
                                        LogErr("Authentication is required, but has failed.");
                                    }
                                    else
                                        emailLogger.LogError(cb, Resources.EmailProtocolErrorAuthent, accSettings.AccountName, protex.Message);
                                }
                                else
                                {
                                    if (authRequired)
                                        emailLogger.Log(cb, false, Resources.EmailAuthenticationNotAvailable, accSettings.AccountName);
                                    else
                                        emailLogger.Log(cb, false, Resources.EmailFallbackToNoAuthentication, accSettings.AccountName);
                                    LogErr(authEx.ToString());
                                }

                                // Optional authentication leaves the loop and falls through to the
                                // final checks, which return true.
                                if (authRequired)
                                    return false;

                                break;
                            }
                            else
                            {
                                // Discard existing failed connection, retry on a new one
                                client.Disconnect(true);
                                // If reconnecting fails, the method returns false even when
                                // authentication was only optional.
                                if (!Connect())
                                {
                                    Log("Connection failed");
                                    return false;
                                }
                                Log("Connection successful");
                            }
                        }
                    }
                }
                else
                {
                    // The server advertises no AUTH. This is fatal when authentication is
                    // required; otherwise it is reported through cb and the session continues
                    // unauthenticated.
                    if (authRequired)
                    {
                        emailLogger.LogError(cb, Resources.EmailRequestedAuthNotSupportedQuit, accSettings.AccountName);
                        LogErr("Authentication is required, but has failed.");
                        return false;
                    }
                    else
                    {
                        emailLogger.LogError(cb, Resources.EmailRequestedAuthNotSupported, accSettings.AccountName);
                    }
                }
            }

            // Final guard for Required: whatever path reached here, an unauthenticated client
            // fails.
            if (authRequired && !client.IsAuthenticated)
            {
                emailLogger.LogError(cb, Resources.EmailNotAuthenticated, accSettings.AccountName);
                LogErr("Authentication is required, but has failed.");
                return false;
            }
            if (!client.IsAuthenticated && accSettings.AuthenticationMethod == EmailAuthMethod.Optional)
            {
                Log("The client is not authenticated, which is OK, because authentication was optional");
            }
            // True means connected, and authenticated where required. TestSmtpServerCredentials
            // ignores this result and reads the client state itself.
            return true;


            // Used for the first connection and for each reconnect between mechanisms. It takes
            // the security option chosen above and the shared cancellation token, and turns every
            // exception into a logged false.
            bool Connect()
            {
                try
                {
                    var providerHostName = accSettings.Hostname.Trim();

                    if (accSettings.Provider == EmailProvider.MicrosoftOffice365)
                    {
                        // For Office 365 the Hostname setting holds the tenant, so it is not used
                        // as the connection host.
                        providerHostName = @"smtp.office365.com";
                    }

                    // The port comes from the settings for every provider.
                    client.Connect(providerHostName, accSettings.Port, secureSocketOption, cancellation);
                    return true;

                }
                catch (SmtpCommandException ex)
                {
                    emailLogger.LogError(cb, Resources.EmailConnectCommandError, accSettings.AccountName, ex.StatusCode, ex.Message);
                }
                catch (SmtpProtocolException ex)
                {
                    emailLogger.LogError(cb, Resources.EmailConnectProtocolError, accSettings.AccountName, ex.Message);
                }
                catch (Exception ex)
                {
                    emailLogger.LogError(cb, Resources.EmailConnectProtocolError, accSettings.AccountName, ex.Message);
                }

                return false;
            }

            // Progress messages go to the log only when protocol logging is on, and never to the
            // callback.
            void Log(string msg)
            {
                if (protocolLogging)
                    emailLogger.Log(null, false, accSettings.AccountName + ": " + msg);
            }

            void LogErr(string msg)
            {
                if (protocolLogging)
                    emailLogger.LogError(null, accSettings.AccountName + ": " + msg);
            }
        }

        /// <summary>
        /// Moves the first occurrence of item to index 0 and keeps the order of the rest. Nothing
        /// changes when item is absent (index -1) or already first (index 0).
        /// </summary>
        private static void MoveListEntryToFront<TList>(List<TList> list, TList item)
        {
            var idx = list.IndexOf(item);

            if (idx > 0)
            {
                list.RemoveAt(idx);
                list.Insert(0, item);
            }
        }

        /// <summary>
        /// Delegates to Stop, so disposing runs the full shutdown.
        /// </summary>
        public void Dispose()
        {
            this.Stop();
        }

        /// <summary>
        /// Order matters here. Messages are flushed while the thread still runs so it can send
        /// them; then the flag is set and the event wakes the thread from its pause. Join can still
        /// wait for a send in progress, up to that client's timeout. A second call finds no thread
        /// and empty maps.
        /// </summary>
        public virtual void Stop()
        {
            if (this.thread != null)
            {
                this.emailLogger.Log(null, false, "Stopping the acquisition");

                this.FlushMessages(); //flush messages
                this.bStopThread = true; //stop signal for thread

                this.waitEvent?.Set(); //cancel any pause
                this.thread.Join(); //wait for thread termination
                this.thread = null; //release thread

                this.emailLogger.Log(null, false, "Send thread is finished");
            }

            this.StopServersAndMessages(); //can be called by external if the thread failed to start

            this.waitEvent?.Dispose(); //may throw an exception without a stop signal
            this.waitEvent = null;
        }

        /// <summary>
        /// A message counts as pending when its own IsMessagePending says so. The list is taken
        /// under the lock because the thread and callers keep changing the map.
        /// </summary>
        private List<EmailMessage> GetPendingMessages()
        {
            lock (this.lockMessages)
            {
                return this.msgDict.Keys.Where(msg => msg.IsMessagePending()).ToList();
            }
        }

        /// <summary>
        /// Polls every 100 ms until no message is pending or more than 10000 ms have passed, which
        /// is about 100 polls at most. It then logs each message still pending as cancelled. It
        /// only waits for the send thread and sends nothing itself.
        /// </summary>
        private void FlushMessages()
        {
            this.waitEvent?.Set(); //cancel any pause

            var sw = new Stopwatch();
            sw.Start();


            while (this.GetPendingMessages().Count > 0)
            {
                //wait max 10 seconds: SMTP is about to timeout soon anyway...
                if (sw.ElapsedMilliseconds > 10000)
                    break;
                Thread.Sleep(100);
            }

            //Abort any uncompleted messages
            foreach (var msg in this.GetPendingMessages())
            {
                var exTxt = msg.Name + ": " + Resources.EmailCancelled;
                this.emailLogger.LogError(null, exTxt);
                garroVik.Log(Level.Exception, exTxt);
            }
        }

        /// <summary>
        /// Disposes every client and message and empties all four maps under the lock. Afterwards,
        /// GetEmailMessages and GetAccountSettings return empty lists.
        /// </summary>
        private void StopServersAndMessages()
        {
            lock (this.lockMessages)
            {
                foreach (var smtpClient in this.smtpDict.Values)
                    smtpClient.Dispose();

                foreach (var msg in this.msgDict.Keys)
                    msg.Dispose();

                this.msgDict.Clear();
                this.accSettingsDict.Clear();
                this.smtpDict.Clear();
                this.settingsIndex.Clear();
            }
        }

        /// <summary>
        /// Gives code in this assembly access to the subclass's TranslateField with the same
        /// arguments and result.
        /// </summary>
        internal string TranslateEmailField(string field, EmailProperty property, long timeStamp, object data)
        {
            return this.TranslateField(field, property, timeStamp, data);
        }

        /// <summary>
        /// Body of the send thread. Each round copies both maps under the lock, so sending, which
        /// can take up to a client timeout, never holds lockMessages. A failed message stays queued
        /// and is offered again in the next round, five seconds later or sooner when waitEvent is
        /// set.
        /// </summary>
        private void Run()
        {
            try
            {
                while (!this.bStopThread)
                {
                    {
                        //copying current set of messages
                        Dictionary<EmailMessage, ISmtpClient> cpyDic;
                        Dictionary<EmailMessage, EmailAccountSettings> accSettingsCpyDic;
                        lock (this.lockMessages)
                        {
                            cpyDic = this.msgDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                            accSettingsCpyDic = this.accSettingsDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                        }

                        foreach (var msg in cpyDic.Keys)
                        {
                            // The message decides from the local time whether something is due.
                            // The returned sendTime is passed to SendComplete only after a
                            // successful send.
                            if (msg.TryGetCurrentMessage(DateTime.Now, this.emailLogger, out var mimemsg, out var sendTime))
                            {
                                try
                                {
                                    if (cpyDic.TryGetValue(msg, out var client))
                                    {
                                        //Maximum time allowed to connect and send
                                        var timeout = TimeSpan.FromMilliseconds(client.Timeout);
                                        var success = false;
                                        // This one token source bounds connecting, authenticating
                                        // and sending together. With a client Timeout of 30000,
                                        // the whole exchange gets 30 s rather than 30 s per step.
                                        using (var cancellationTokenSrc = new CancellationTokenSource(timeout))
                                        {
                                            CancellationToken cancellation = cancellationTokenSrc.Token;

                                            // A connection left open by an earlier failed round is
                                            // closed first, so ConnectAndAuthenticate starts from
                                            // a disconnected client.
                                            try
                                            {
                                                //Try to reconnect after an error
                                                if (client.IsConnected)
                                                    client.Disconnect(false);

                                                // A null callback means failures are only logged.
                                                // Any exception here leaves success false and the
                                                // message queued.
                                                success = this.ConnectAndAuthenticate(null, client, accSettingsCpyDic[msg], cancellation);
                                            }
                                            catch
                                            {
                                                // Non fatal because we try again
                                            }

                                            if (success)
                                            {
                                                //Send the message
                                                var emailSendTask = client.SendAsync(mimemsg, cancellation);
                                                try
                                                {
                                                    // Waiting with the token throws
                                                    // OperationCanceledException when the timeout
                                                    // elapses, while a faulted send surfaces as
                                                    // AggregateException. Both are rethrown so the
                                                    // handler below logs them under the message name.
                                                    emailSendTask.Wait(cancellation);
                                                }
                                                catch (OperationCanceledException)
                                                {
                                                    //Task cancelled
                                                    throw new Exception(this.bStopThread ? Resources.EmailCancelled : Resources.EmailTimeout);
                                                }
                                                catch (AggregateException ex)
                                                {
                                                    //Unpack aggregate exception
                                                    throw ex.InnerException ?? ex;
                                                }
                                            }
                                        }

                                        if (success)
                                        {
                                            this.emailLogger.Log(null, false, $"Successfully sent message from {msg.Name}");
                                            // This is the only place the message is told it was
                                            // sent; an exception before this point leaves it to be
                                            // retried.
                                            msg.SendComplete(sendTime);

                                            // A failing Disconnect is caught and logged below, but
                                            // SendComplete has already run.
                                            client.Disconnect(true);
                                        }
                                    }
                                    else
                                    {
                                        //Shouldn't come here
                                        throw new Exception("Unexpected error in E-mail thread");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors go to both the manager's logger and garroVik.Log,
                                    // prefixed with the message name.
                                    string exTxt = msg.Name + ": " + ex.Message;
                                    this.emailLogger.LogError(null, exTxt);
                                    garroVik.Log(Level.Exception, exTxt);
                                }

                                //If some error or timeout occurred, the message stays in the list
                                //to be retried after the pause...
                                if (this.bStopThread)
                                    break; //Stop signal received
                            }
                        }

                        // Checked again after the round, so a stop during sending skips the pause.
                        if (this.bStopThread)
                            break; //Stop signal

                        //Wait some time
                        this.waitEvent.WaitOne(5000);
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything that escapes the per-message handler, such as a failure while copying
                // the maps, ends the thread after logging; no new thread is started.
                this.emailLogger.LogError(null, "Unexpected error in E-mail thread: {0}", ex);
            }
        }

        /// <summary>
        /// Test clients get a "[TEST] " prefix in their protocol log name. Callers set the timeout
        /// and other options themselves.
        /// </summary>
        private SmtpClient CreateSmtpClient(EmailAccountSettings accSettings)
        {
            return accSettings.ProtocolLogging
                ? new SmtpClient(new SmtpProtocolLogger("[TEST] " + accSettings.AccountName, this.emailLogger))
                : new SmtpClient();
        }

        /// <summary>
        /// Sends one test message synchronously on a new client, apart from the queued clients and
        /// the thread, and reports through cb. Every path, including the early return on null
        /// settings, ends in cb.Finished when cb is not null.
        /// </summary>
        public void SendTestMail(EmailAccountSettings accSettings, EmailMessageSettings msgSettings, IGarroVikCallback cb)
        {
            string address = null; // the address being read, named when it is not valid
            try
            {
                if (msgSettings == null || accSettings == null)
                    return;

                using (var client = this.CreateSmtpClient(accSettings))
                {
                    client.CheckCertificateRevocation = accSettings.CheckCertificateRevocation;
                    client.Timeout = accSettings.TimeOut;
                    //Prepare message

                    using (var cancellationTokenSrc = new CancellationTokenSource(TimeSpan.FromMilliseconds(client.Timeout)))
                    {
                        // Connecting and authenticating get their own token. The send below starts
                        // a new timeout, so the total can reach twice TimeOut.
                        if (!this.ConnectAndAuthenticate(cb, client, accSettings, cancellationTokenSrc.Token))
                            return;
                    }

                    var message = new MimeMessage();

                    var builder = new BodyBuilder();

                    if (string.IsNullOrWhiteSpace(accSettings.EmailAddress))
                    {
                        this.emailLogger.LogError(cb, Resources.EmailTestEmptySender);
                        return;
                    }

                    message.From.Add(new MailboxAddress(accSettings.FullName, address = accSettings.EmailAddress));

                    // Recipients are split on ';' and blank parts are skipped, so two addresses
                    // with an empty part between them give two To entries. A null field throws
                    // NullReferenceException, which the general handler reports.
                    foreach (var adr in msgSettings.ToField.Split(';'))
                    {
                        if (!string.IsNullOrWhiteSpace(adr))
                            message.To.Add(MailboxAddress.Parse(address = adr));
                    }

                    foreach (var adr in msgSettings.CcField.Split(';'))
                    {
                        if (!string.IsNullOrWhiteSpace(adr))
                            message.Cc.Add(MailboxAddress.Parse(address = adr));
                    }

                    foreach (var adr in msgSettings.BccField.Split(';'))
                    {
                        if (!string.IsNullOrWhiteSpace(adr))
                            message.Bcc.Add(MailboxAddress.Parse(address = adr));
                    }

                    // The subject is prefixed with "[TEST] ", and the body is plain text.
                    message.Subject = "[TEST] " + msgSettings.Subject;
                    builder.TextBody = msgSettings.Body;
                    message.Body = builder.ToMessageBody();

                    this.emailLogger.Log(cb, false, Resources.EmailTestFormattedMessage, message.From, message.To, message.Cc, message.Bcc, message.Subject, msgSettings.Body, msgSettings.Attachment);

                    //Send
                    try
                    {
                        using (var cancellationTokenSrc = new CancellationTokenSource(TimeSpan.FromMilliseconds(accSettings.TimeOut)))
                        {
                            CancellationToken cancellation = cancellationTokenSrc.Token;

                            var emailSendTask = client.SendAsync(message, cancellation);
                            try
                            {
                                // OperationCanceledException means the timeout elapsed and ends
                                // the test without disconnecting, though the using block still
                                // disposes the client. A faulted send is logged, and execution
                                // continues to the disconnect.
                                emailSendTask.Wait(cancellation);
                                this.emailLogger.Log(cb, false, Resources.EmailTestEmailSuccess);
                            }
                            catch (OperationCanceledException)
                            {
                                //Task cancelled
                                this.emailLogger.LogError(cb, Resources.EmailTimeoutOccurred);
                                return;
                            }
                            catch (AggregateException ex)
                            {
                                //Unpack aggregate exception
                                var inner = ex.InnerException ?? ex;
                                this.emailLogger.LogError(cb, inner?.Message ?? "");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logging is wrapped so a failing logger cannot escape, and the test then
                        // ends.
                        try
                        {
                            this.emailLogger.LogError(cb, ex.Message);
                        }
                        catch (Exception)
                        {
                            // Ignore
                        }

                        return;
                    }

                    try
                    {
                        // Disconnect errors are ignored because the outcome has already been
                        // reported.
                        if (client.IsConnected)
                            client.Disconnect(true);
                    }
                    catch
                    {
                        /* Ignore */
                    }
                }
            }
            catch (ParseException)
            {
                try
                {
                    // ParseException comes from MailboxAddress.Parse, so address holds the failing
                    // recipient, trimmed for the message.
                    this.emailLogger.LogError(cb, Resources.EmailTestInvalidAddress, address.Trim());
                }
                catch (Exception)
                {
                    // Ignore
                }

            }
            catch (Exception ex)
            {
                try
                {
                    this.emailLogger.LogError(cb, Resources.EmailTestFailed, ex.Message);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
            finally
            {
                // Runs on every path, and errors from the callback itself are swallowed.
                if (cb != null)
                {
                    try
                    {
                        cb.Finished();
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }
            }
        }

        /// <summary>
        /// Checks connecting and logging in only, without sending anything. cb must not be null,
        /// since it is used without a check. Success means connected and authenticated, so an
        /// account with optional authentication that did not log in is reported as an
        /// authentication failure.
        /// </summary>
        public void TestSmtpServerCredentials(EmailAccountSettings accSettings, IGarroVikCallback cb)
        {
            bool success = false;

            cb.Report(Level.Info, string.Format(Resources.TestSmtpServerCredentialsStartTest, accSettings.AccountName), false);
            //Prepare message

            try
            {
                using (var smtp = this.CreateSmtpClient(accSettings))
                {
                    smtp.Timeout = accSettings.TimeOut;
                    // The token source is stored in the field so CancelTestSmtpServerCredentials
                    // can cancel this attempt from another thread.
                    using (var cancellationTokenSrc = this.testSmtpServerCredentialsCancellationToken =
                        new CancellationTokenSource(TimeSpan.FromMilliseconds(accSettings.TimeOut)))
                    {
                        this.ConnectAndAuthenticate(cb, smtp, accSettings, this.testSmtpServerCredentialsCancellationToken.Token);
                        success = smtp.IsConnected && smtp.IsAuthenticated;
                    }

                    // Cleared once the source is disposed, so a later cancel finds null.
                    this.testSmtpServerCredentialsCancellationToken = null;
                    // A connection failure is reported ahead of an authentication failure, so at
                    // most one of the two is shown.
                    if (!smtp.IsConnected)
                        cb.Report(Level.Exception, Resources.TestSmtpServerCredentialsFailureConnect, false);
                    else if (!smtp.IsAuthenticated)
                        cb.Report(Level.Exception, Resources.TestSmtpServerCredentialsFailureAuthenticate, false);

                    try
                    {
                        if (smtp.IsConnected)
                            smtp.Disconnect(true);
                    }
                    catch (Exception ex)
                    {
                        cb.Report(Level.Exception, Resources.TestSmtpServerCredentialsCloseConnectionFailed + ": " + ex.Message, false);
                    }
                }
            }
            catch (Exception ex)
            {
                cb.Report(Level.Exception, Resources.TestSmtpServerCredentialsExceptionOccured + ": " + ex.Message, false);
            }

            if (success)
                cb.Report(Level.Info, Resources.TestSmtpServerCredentialsSuccess, false);

            // Reached on every path, after any success message.
            cb.Finished();
        }

        /// <summary>
        /// Cancels a running credential test, if any. Exceptions from Cancel, such as when the
        /// source was disposed between the read and the call, are ignored.
        /// </summary>
        public void CancelTestSmtpServerCredentials()
        {
            try
            {
                this.testSmtpServerCredentialsCancellationToken?.Cancel();
            }
            catch
            {
                // Ignore
            }
        }
    }
}
