using System;

namespace qualelia.View.FFT.Dialogs
{
    	/// <summary>
		/// This class represents the curve shown in the comboboxes
		/// </summary>
    public class CurveForCombo
    {
        public Guid CurveId;
        public string Name;
        public CurveForCombo(Guid id, string name)
        {
            CurveId = id;
            Name = name;
        }

        /// <summary>
        /// Combo boxes display the curve's name instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
