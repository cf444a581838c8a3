using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.ClientHost;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HdServer.Stub;
using qualelia.LiveData.Stub;
using Xunit;

namespace qualelia.Tests.StandIns
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    public class HdServerStandInTests
    {
        private long now = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc).Ticks;
        private readonly ViewHost host = new ViewHost();

        private static string Sample(string name, [CallerFilePath] string here = "") =>
            Path.Combine(Path.GetDirectoryName(here), "..", "..", "examples", "data", name);

        // The client's File > Connect: the HD data file's reader and its user service go to the host.
        private IHdReaderWF Connect()
        {
            var reader = new HdReader(HdDataFile.Load(Sample("plant.hd.xml"), () => now));
            Assert.Equal(HdConnectResult.Connected, reader.ConnectEx("localhost", 9180, null));
            host.AddService(typeof(IHdReaderWF), reader);
            host.AddService(typeof(IUserInfoProvider), new HdUserInfoProvider(reader));
            return (IHdReaderWF)host.GetService(typeof(IHdReaderWF));
        }

        [Fact]
        public void HdDataFileLoadsAndReaderReturnsTheSamplesOfARange()
        {
            var reader = Connect();
            Assert.Equal(new[] { "Line1", "Alarms" }, reader.Stores.Select(s => s.Id.StoreName));
            Assert.Equal(new[] { "Speed", "Running" }, reader.GetStore("Line1").GetSignals().Select(s => s.Text.Name));

            var id = HdId.GetId("localhost", "Line1", HdChannelType.TimeAnalog, "[1:1]");
            var channel = (IHdTimeChannel)reader.ChannelManager.AddReferences(new[] { id })[0];
            IHdTimeIterator answer = null;
            // The window reaches a minute into the future: only what is recorded up to now comes back.
            channel.ExecuteRequest(channel.AddRequest(now - TimeSpan.TicksPerMinute, now + TimeSpan.TicksPerMinute, 1, false, (r, it) => answer = it));
            Assert.Equal(13, answer.SampleCount);
            Assert.Equal(now - TimeSpan.TicksPerMinute, answer.XStart);
            Assert.Equal(now + 5 * TimeSpan.TicksPerSecond, answer.XStop); // the last probe (5 s) ends after now
            Assert.Equal("m/min", answer.Details.Unit);
        }

        [Fact]
        public void EventsArriveLiveAndOneIsAcknowledgedWithCommentAndUser()
        {
            var reader = Connect();
            int subset = -1;
            long advance = 0;
            var events = new List<EventReaderData>();
            reader.Advance += (stores, stamps) => advance = stamps[stores.IndexOf("Alarms")];
            reader.EventManager.AddSubset(new EventStoreSubset("Alarms", null, null), (store, id) => subset = id);

            long received = TimeRangeUtc.Infinite.StartTicks;
            void Live()
            {
                ((HdReader)reader).RaiseAdvance();
                int request = reader.EventManager.AddLiveRequest(subset, new TimeRangeUtc(received + 1, advance), 100);
                reader.EventManager.SendRequest(request, r => events.AddRange(r.Events));
                received = advance;
            }
            Live();
            Assert.Equal(4, events.Count);
            now += TimeSpan.FromSeconds(30).Ticks;
            Live();
            Assert.Equal(5, events.Count);
            var last = events.Last();
            Assert.Equal("Ann", last.TextValues["Operator"]);

            EventAckResponse acknowledged = null;
            reader.Acknowledged += r => acknowledged = r;
            var user = ((IUserInfoProvider)host.GetService(typeof(IUserInfoProvider))).CurrentUserHd;
            var ack = new EventAckRequest { UserHd = user.Name, RawComment = "motor checked" };
            ack.Add(last);
            Assert.True(reader.EventManager.Acknowledge(ack));
            Assert.Equal(new[] { "operator", "motor checked" }, new[] { acknowledged.User, acknowledged.Comment });
            Assert.Equal(last.Id, acknowledged.Items.Single().EventId);

            // The alarm list now leaves the acknowledged alarm out.
            var alarms = new List<EventReaderData>();
            reader.EventManager.SendRequest(reader.EventManager.AddAlarmLiveRequest(subset, TimeRangeUtc.Infinite, false), r => alarms.AddRange(r.Events));
            Assert.Equal(3, alarms.Count);
            Assert.DoesNotContain(alarms, a => a.UtcTicks == last.UtcTicks);
        }

        private class PeriodCallback : IHdTimePeriodCallback
        {
            public readonly List<TimePeriodRequestResponse> Responses = new List<TimePeriodRequestResponse>();
            public void Response(TimePeriodRequestResponse response) => Responses.Add(response);
            public void Validate(HdValidationMessage[] messages) { }
            public void SetAsyncReport(HdWriterReport report) { }
            public void RemoveOperationFinished() { }
            public void Disconnect(string message, bool disableAutoReconnect = false) { }
        }

        [Fact]
        public void StoredQueriesReturnTheMatchingEventsAndPeriods()
        {
            var reader = Connect();
            var query = reader.EventManager.GetQueries().Single(q => q.Name == "High current");
            List<EventReaderData> found = null;
            reader.EventManager.SendRequest(reader.EventManager.AddQueryRequest(query), r => found = r.Events);
            Assert.Equal(new[] { 15.0, 12.3 }, found.Select(e => e.FloatValues["Current"]));

            var periodQuery = reader.GetQueries(HdQueryType.TimePeriod).Single();
            var callback = new PeriodCallback();
            var open = (Func<IHdTimePeriodCallback, IHdTimePeriodContract>)((IServiceProvider)reader).GetService(typeof(Func<IHdTimePeriodCallback, IHdTimePeriodContract>));
            open(callback).Request(new TimePeriodQueryRequest(7, RequestMode.Query, periodQuery, 100, null, HdSortOrder.Ascending));
            var response = callback.Responses.Single();
            Assert.True(response.Final);
            Assert.Equal(new[] { "B1", "B3" }, response.Data.Select(p => p.Name));
            Assert.Null(response.Data[1].EndTime);
        }

        [Fact]
        public void LiveChannelSamplesReachAViewAsTimeAdvances()
        {
            long local = DateTime.Now.Ticks;
            host.DataProvider = LiveDataProvider.Load(Sample("live.xml"), () => local);
            var info = host.DataProvider.AddReferences(new[] { "0:1" })[0];
            Assert.Equal("Pressure", info.Channel.Name);

            // What a trend view does on every AdvanceTime: read what arrived since the last time.
            long last = local;
            List<double> Advance(double seconds)
            {
                local += TimeSpan.FromSeconds(seconds).Ticks;
                var range = new TimeRange(last, local + 1);
                var values = new List<double>();
                for (var it = info.Data.Read(ref range); !it.IsEob(); it.Next())
                    values.Add(it.CurrentDouble);
                last = range.End;
                return values;
            }
            Assert.Equal(new[] { 50.0 }, Advance(0));
            Assert.Equal(10, Advance(1).Count);
            var next = Advance(0.5);
            Assert.Equal(5, next.Count);
            Assert.Equal(50 + 10 * Math.Sin(11 * 2 * Math.PI / 50), next[0], 2);
        }
    }
}
