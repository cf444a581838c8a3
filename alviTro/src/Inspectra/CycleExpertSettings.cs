/*
 * Builds expert cycle settings by passing profile, timebase, unit and vector size to the base
 * constructor, then calling InitDict.
 */
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared.Inspectra
{
    public class CycleExpertSettings : CycleSettingsBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CycleExpertSettings(InspectraCycleProfile profile, int timebase, string unit, int vectorSize)
            : base(profile, timebase, unit, vectorSize)
        {
            InitDict();
        }
    }
}
