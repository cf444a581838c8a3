using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT.Dialogs
{
    /// <summary>
    /// A band function as an entry of a combo box, shown by its localized name.
    /// </summary>
    public class BandSpectrumFunctionForCombo
    {
        public BandSpectrumFunctionForCombo(InspectraAnalogSignalFunction function)
        {
            Function = function;
        }

        public InspectraAnalogSignalFunction Function { get; }

        public override string ToString()
        {
            string text = EnumUtilityShared.GetStringByEnum(Function, "", out bool ok);
            return ok && !string.IsNullOrEmpty(text) ? text : Function.ToString();
        }
    }
}
