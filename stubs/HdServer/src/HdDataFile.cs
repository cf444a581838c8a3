// Stand-in for the HD server's storage: loads the stores, users and stored queries of the HD server
// stand-in from a plain XML data file. Format (times: a number is seconds relative to the moment of
// loading, negative = past; anything else is an ISO 8601 UTC date-time):
//   <HdData host="localhost" port="9180">
//     <User name="operator" password="op" current="true"/>
//     <Store name="Line1" type="Time">
//       <Signal id="[1:1]" name="Speed" unit="m/min" comment1="" comment2="" digital="false" module="Drive">
//         <Samples start="-600" step="1">1.5 2 2.5 ...</Samples>          (equidistant, step in seconds)
//       </Signal>
//       <TimePeriods name="Batch">
//         <Period name="B1" start="-3600" end="-1800" startTrigger="1" stopTrigger="0" comment="">
//           <Info name="Product" value="A"/>
//         </Period>
//       </TimePeriods>
//     </Store>
//     <Store name="Alarms" type="Event">
//       <Signal id="[1:1]" name="Motor overload" comment1="" priority="High" alarm="true" module="Drive" sound="alarm.wav"
//               textFields="Operator" floatFields="Current">
//         <Info name="TrendSignal" value="hd|localhost|Line1|1|[1:1]"/>     (info strings; a name given twice holds two values)
//       </Signal>
//       <Event signal="[1:1]" t="-30" message="Overload" out="false"><Text name="Operator" value="Bob"/><Float name="Current" value="12.3"/></Event>
//     </Store>
//     <EventQueries><MultiQuery>...</MultiQuery></EventQueries>         (MultiEventQuery XML)
//     <HdQueries><MultiHdQuery>...</MultiHdQuery></HdQueries>           (MultiHdQuery XML, time period queries)
//   </HdData>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public static class HdDataFile
    {
        public static HdServer Load(string path, Func<long> clock = null)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return Load(doc, clock);
        }

        public static HdServer Load(XmlDocument doc, Func<long> clock = null)
        {
            var server = new HdServer();
            if (clock != null)
                server.Clock = clock;
            long loaded = server.Now;
            XmlElement root = doc.DocumentElement;
            server.Host = Attr(root, "host", "localhost");
            server.Port = int.Parse(Attr(root, "port", "9180"), CultureInfo.InvariantCulture);

            foreach (XmlElement user in root.SelectNodes("User"))
            {
                var hdUser = new PdaClientUser(user.GetAttribute("name"));
                server.Users.Add(hdUser);
                server.Passwords[hdUser.UserName] = user.GetAttribute("password");
                if (Attr(user, "current", "false") == "true")
                    server.CurrentUser = hdUser;
            }

            foreach (XmlElement store in root.SelectNodes("Store"))
                server.Stores.Add(LoadStore(server, store, loaded));

            foreach (XmlElement q in root.SelectNodes("EventQueries/MultiQuery"))
                server.EventQueries.Add(MultiEventQuery.LoadFromXml(q, false));
            foreach (XmlElement q in root.SelectNodes("HdQueries/MultiHdQuery"))
                server.HdQueries.Add(MultiHdQuery.LoadFromXml(q, false));
            return server;
        }

        private static HdStoreData LoadStore(HdServer server, XmlElement node, long loaded)
        {
            var id = new HdStoreId(server.Host, server.Port, node.GetAttribute("name"));
            var data = new HdStoreData();
            if (Attr(node, "type", "Time") == "Event")
            {
                var signals = new List<EventReaderSignal>();
                data.Store = new EventReaderStore(id, signals);
                foreach (XmlElement s in node.SelectNodes("Signal"))
                {
                    var signal = new EventReaderSignal(s.GetAttribute("id"), Text(s), s.GetAttribute("priority"), s.GetAttribute("format"),
                        List(s, "textFields"), List(s, "floatFields"), List(s, "floatFields").Select(f => "").ToArray(), new string[0], true, true, false);
                    AddModule(signal, s);
                    foreach (XmlElement info in s.SelectNodes("Info"))
                        signal.AddInfo(info.GetAttribute("name"), info.GetAttribute("value"));
                    signals.Add(signal);
                    if (Attr(s, "alarm", "false") == "true")
                        data.AlarmIds.Add(signal.Id);
                }
                foreach (XmlElement e in node.SelectNodes("Event"))
                {
                    var signal = data.GetEventSignal(e.GetAttribute("signal"));
                    if (signal == null)
                        throw new FormatException("Event of unknown signal '" + e.GetAttribute("signal") + "' in store " + data.Name);
                    var ev = new EventReaderData(server.Host, data.Name, signal.Id, Time(e.GetAttribute("t"), loaded), signal.Text, signal.Priority)
                    {
                        Message = e.GetAttribute("message"),
                        Signal = signal,
                        TriggerIn = Attr(e, "out", "false") != "true",
                        TriggerOut = Attr(e, "out", "false") == "true",
                    };
                    foreach (XmlElement f in e.SelectNodes("Text"))
                        ev.TextValues[f.GetAttribute("name")] = f.GetAttribute("value");
                    foreach (XmlElement f in e.SelectNodes("Float"))
                        ev.FloatValues[f.GetAttribute("name")] = Number(f.GetAttribute("value"));
                    data.Events.Add(ev);
                }
                data.Events.Sort();
            }
            else
            {
                var signals = new List<TimeReaderSignal>();
                var store = new TimeReaderStore(id, signals);
                data.Store = store;
                foreach (XmlElement s in node.SelectNodes("Signal"))
                {
                    bool digital = Attr(s, "digital", "false") == "true";
                    var signal = new TimeReaderSignal(s.GetAttribute("id"), digital ? LogicalType.TimeDigital : LogicalType.TimeAnalog, Text(s),
                        true, true, false, DataTypeX.EquiTime, digital ? DataTypeY.Bool : DataTypeY.Double);
                    AddModule(signal, s);
                    signals.Add(signal);
                    var samples = new HdSampleSignal { Signal = signal };
                    foreach (XmlElement block in s.SelectNodes("Samples"))
                    {
                        long start = Time(block.GetAttribute("start"), loaded);
                        long step = TimeSpan.FromSeconds(Number(Attr(block, "step", "1"))).Ticks;
                        var values = block.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < values.Length; i++)
                        {
                            samples.X.Add(start + i * step);
                            samples.Y.Add(Number(values[i]));
                        }
                    }
                    data.Samples[signal.Id] = samples;
                }
                foreach (XmlElement tp in node.SelectNodes("TimePeriods"))
                {
                    string name = tp.GetAttribute("name");
                    var periods = new List<TimePeriod>();
                    var meta = new Dictionary<string, TimePeriodMetaData>();
                    foreach (XmlElement p in tp.SelectNodes("Period"))
                    {
                        var infos = new List<TimePeriodInfoField>();
                        foreach (XmlElement info in p.SelectNodes("Info"))
                        {
                            string field = info.GetAttribute("name"), text = info.GetAttribute("value");
                            bool numeric = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
                            infos.Add(new TimePeriodInfoField(field, numeric ? (object)number : text));
                            if (!meta.ContainsKey(field))
                                meta[field] = new TimePeriodMetaData(field, field, "", "", "", "", numeric ? SqlDialect.DbDataType.dtDouble : SqlDialect.DbDataType.dtString, false, null) { Id = meta.Count };
                        }
                        string end = p.GetAttribute("end");
                        var period = new TimePeriod(p.GetAttribute("name"), new DateTime(Time(p.GetAttribute("start"), loaded), DateTimeKind.Utc),
                            end == "" ? (DateTime?)null : new DateTime(Time(end, loaded), DateTimeKind.Utc),
                            Number(Attr(p, "startTrigger", "0")), Number(Attr(p, "stopTrigger", "0")), p.GetAttribute("comment"), false, false, 0, infos)
                        { Id = periods.Count + 1 };
                        periods.Add(period);
                    }
                    data.Periods[name] = periods;
                    store.AddTimePeriods(new List<TimeReaderPeriod> { new TimeReaderPeriod(name, meta.Values.ToList(), true) });
                }
            }
            return data;
        }

        private static void AddModule(HdReaderSignal signal, XmlElement node)
        {
            if (node.HasAttribute("module"))
                signal.AddInfo("MOD", node.GetAttribute("module"));
            if (node.HasAttribute("sound"))
                signal.AddInfo("Sound", node.GetAttribute("sound"));
        }

        private static HdSegmentText Text(XmlElement s) =>
            new HdSegmentText(s.GetAttribute("name"), s.GetAttribute("comment1"), s.GetAttribute("comment2"), s.GetAttribute("unit"));

        private static string[] List(XmlElement node, string name) =>
            node.GetAttribute(name).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();

        private static string Attr(XmlElement node, string name, string defaultValue) =>
            node.HasAttribute(name) ? node.GetAttribute(name) : defaultValue;

        private static double Number(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>
        /// A number is seconds relative to the moment of loading; anything else an ISO 8601 UTC date-time.
        /// </summary>
        public static long Time(string text, long loaded)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                return loaded + TimeSpan.FromSeconds(seconds).Ticks;
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).Ticks;
        }
    }
}
