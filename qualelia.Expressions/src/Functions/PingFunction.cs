/*
 * Sends an ICMP echo to the address in text argument 0 when the boolean argument 1 changes to
 * true. The optional arguments are timeout in seconds (argument 2, default 5) and payload size
 * (argument 3, default 32). Every sample outputs the latest result: 0 before any reply, the
 * round-trip time in milliseconds on success, or -1 on failure. The send is asynchronous, and
 * OnPingCompleted updates the result and clears the busy flag.
 */
using System;
using qualelia.Utility;
using qualelia.Expressions.Data;
using System.Net.NetworkInformation;

namespace qualelia.Expressions.Functions
{
    class PingFunction : ExpressionFunction
    {
        ITextChannelDataIterator addressIter;
        bool bArmed;
        double result;
        bool bPingBusy;
        byte[] sendBuffer;

        private Ping ping;


        public PingFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            addressIter = arguments[0] as ITextChannelDataIterator;
            if (addressIter == null)
                throw new ExpressionArgumentException(Info.type, 0);

            // Edge detection: a false trigger re-arms, and firing disarms, so a trigger held true
            // sends only once.
            bArmed = true;
            result = 0;
            bPingBusy = false;

            ping = new Ping();
            ping.PingCompleted += OnPingCompleted;
        }


        protected override void OnSample()
        {
            if (args[1].CurrentBool)
            {
                if (bArmed)
                {
                    bArmed = false;
                    string address = addressIter.CurrentString;
                    int nTimeout = args.Length > 2 ? (int)args[2].CurrentDouble : 5;
                    int nSize = args.Length > 3 ? (int)args[3].CurrentDouble : 32;
                    StartPing(address, nTimeout, nSize);
                }
            }
            else
            {
                bArmed = true;
            }
            ins.Add(result);
        }

        private void StartPing(string address, int timeout, int size)
        {
            // A trigger edge that arrives while a ping is outstanding is dropped, not queued.
            if (bPingBusy)
                return;
            // An empty address or a non-positive size reports -1 without sending.
            if (string.IsNullOrEmpty(address) || size <= 0)
            {
                result = -1;
                return;
            }

            try
            {
                // Size is capped at 65000. The buffer is reused while the size stays the same and
                // is filled with the repeating letters 'a' to 'w'.
                size = Math.Min(size, 65000);
                if (sendBuffer == null || sendBuffer.Length != size)
                {
                    sendBuffer = new byte[size];
                    for (int i = 0; i < size; i++)
                    {
                        sendBuffer[i] = (byte)('a' + i % 23);
                    }
                }

                bPingBusy = true;
                // The timeout argument is in seconds, so it is converted to milliseconds here.
                ping.SendAsync(address, timeout * 1000, sendBuffer, null);
            }
            catch (Exception)
            {
                // A synchronous exception from SendAsync reports -1.
                result = -1;
            }
        }

        private void OnPingCompleted(object sender, PingCompletedEventArgs e)
        {
            bPingBusy = false;
            if (e.Reply != null && e.Reply.Status == IPStatus.Success)
                result = (e.Reply.RoundtripTime == 0) ? 0.5 : e.Reply.RoundtripTime;
            else
                result = -1;
        }

        /// <summary>
        /// Disposes the ping object, ignoring any errors during disposal.
        /// </summary>
        public override void Reset()
        {
            if (ping != null)
            {
                try
                {
                    ping.Dispose();
                }
                catch (Exception)
                {
                }
                ping = null;
            }
        }
    }
}
