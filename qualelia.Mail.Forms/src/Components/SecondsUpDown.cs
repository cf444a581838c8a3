using System;
using System.Windows.Forms;

namespace qualelia.Mail.Forms.Components
{
    /// <summary>
    /// A number box of whole seconds that reads and writes a TimeSpan. With OnlyIncrementMultiples the
    /// arrows step to the next multiple of Increment.
    /// </summary>
    public class SecondsUpDown : NumericUpDown
    {
        public bool OnlyIncrementMultiples { get; set; }

        public TimeSpan TimeSpanValue
        {
            get { return TimeSpan.FromSeconds((double)Value); }
            set { Value = Math.Max(Minimum, Math.Min(Maximum, (decimal)Math.Round(value.TotalSeconds))); }
        }

        public override void UpButton()
        {
            if (OnlyIncrementMultiples && Increment > 0)
                Value = Math.Min(Maximum, (Math.Floor(Value / Increment) + 1) * Increment);
            else
                base.UpButton();
        }

        public override void DownButton()
        {
            if (OnlyIncrementMultiples && Increment > 0)
                Value = Math.Max(Minimum, (Math.Ceiling(Value / Increment) - 1) * Increment);
            else
                base.DownButton();
        }
    }
}
