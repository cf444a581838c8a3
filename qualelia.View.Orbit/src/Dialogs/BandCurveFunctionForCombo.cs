/*
 * Holds one analog signal function value and returns its display string from ToString, so lists
 * showing the object show that text.
 */
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit.Dialogs
{
    class BandCurveFunctionForCombo
    {
        public InspectraAnalogSignalFunction Function;
        public BandCurveFunctionForCombo(InspectraAnalogSignalFunction f)
        {
            Function = f;
        }
        public override string ToString()
        {
            // The text comes from the shared enum lookup.
            return cytaRio.Shared.EnumUtilityShared.GetStringByEnum(Function);
        }
    }
}
