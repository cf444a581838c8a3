using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace qualelia.Tests.MailSending
{
    /// <summary>
    /// A minimal SMTP server on 127.0.0.1 (a free port) for the tests: it needs AUTH PLAIN with the
    /// given user and password before MAIL FROM (without a user it offers no AUTH), and keeps the
    /// envelope and data of each mail.
    /// </summary>
    public sealed class SmtpResponder : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string user, password;
        public readonly List<string> Recipients = new List<string>();
        public readonly List<string> Mails = new List<string>();
        public readonly AutoResetEvent Received = new AutoResetEvent(false);
        /// <summary>The number of mails still to be refused with a temporary error after their data.</summary>
        public int Refuse;

        public SmtpResponder(string user, string password)
        {
            this.user = user;
            this.password = password;
            listener.Start();
            new Thread(() => { try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                bool authed = false;
                writer.WriteLine("220 localhost ESMTP test");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string cmd = line.ToUpperInvariant();
                    if (cmd.StartsWith("EHLO")) writer.Write(user == null ? "250 localhost\r\n" : "250-localhost\r\n250 AUTH PLAIN\r\n");
                    else if (cmd.StartsWith("AUTH PLAIN"))
                    {
                        string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(11).Trim())).Split('\0');
                        authed = parts.Length == 3 && parts[1] == user && parts[2] == password;
                        writer.WriteLine(authed ? "235 2.7.0 Authentication successful" : "535 5.7.8 Authentication credentials invalid");
                    }
                    else if (cmd.StartsWith("MAIL FROM")) writer.WriteLine(authed ? "250 OK" : "530 5.7.0 Authentication required");
                    else if (cmd.StartsWith("RCPT TO")) { lock (Mails) Recipients.Add(line.Substring(8)); writer.WriteLine("250 OK"); }
                    else if (cmd == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.Append(line).Append('\n');
                        if (Refuse > 0) { Refuse--; writer.WriteLine("451 4.3.0 Try again later"); continue; }
                        lock (Mails) Mails.Add(data.ToString());
                        writer.WriteLine("250 OK queued");
                        Received.Set();
                    }
                    else if (cmd == "QUIT") { writer.WriteLine("221 Bye"); break; }
                    else writer.WriteLine(cmd == "RSET" || cmd == "NOOP" ? "250 OK" : "500 Unknown command");
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
