using System;
using System.Globalization;

namespace qualelia.HD.Client
{
    /// <summary>
    /// How a number field of an event is shown: a .NET numeric format string ("G" when empty).
    /// </summary>
    [Serializable]
    public class EventFloatFormat
    {
        private string format;

        public EventFloatFormat() : this("") { }

        public EventFloatFormat(string format)
        {
            this.format = format ?? "";
        }

        public void CopyFormat(EventFloatFormat other)
        {
            format = other?.format ?? "";
        }

        public string Format(double value)
        {
            try
            {
                return value.ToString(format.Length == 0 ? "G" : format, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return value.ToString(CultureInfo.CurrentCulture);
            }
        }

        public override string ToString() => format;
    }
}
