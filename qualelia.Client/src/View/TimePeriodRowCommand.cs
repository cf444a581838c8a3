/*
 * Carries one time period row as a view command. It holds the server and store, the config name,
 * id and name, a start and optional end, triggers, a comment, named info fields, and PreSpanX and
 * PostSpanX.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Client.View
{
    public class TimePeriodRowCommand : IViewCommand
    {

        public TimePeriodRowCommand()
        {
            // InfoFields starts as an empty list so AddInfoField works at once. Assigning null
            // through the setter makes AddInfoField throw.
            InfoFields = new List<InfoFieldData>();
            PreSpanX = TimeSpan.Zero;
            PostSpanX = TimeSpan.Zero;
        }

        public string Server { get; set; }

        public string StoreName { get; set; }

        public string TimePeriodConfigName { get; set; }

        public long Id { get; set; }

        public string Name { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Nullable, so consumers must handle a period without an end.
        /// </summary>
        public DateTime? EndTime { get; set; }

        public double StartTrigger { get; set; }

        public double StopTrigger { get; set; }

        public string Comment { get; set; }

        public List<InfoFieldData> InfoFields{ get; set; }

        public ViewCommandType Type => ViewCommandType.TimePeriodRow;

        public TimeSpan PreSpanX { get; set; }

        public TimeSpan PostSpanX { get; set; }

        /// <summary>
        /// Appends without checking names, so a repeated name gives two entries in insertion order.
        /// </summary>
        public void AddInfoField(string name, object value)
        {
            InfoFields.Add(new InfoFieldData( name, value));
        }
    }

    public class InfoFieldData
    {
        public InfoFieldData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
