using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraRMSMethod
    {
        /// <summary>
        /// Values are explicit and persisted, so keep them fixed.
        /// </summary>
        [Description("Mathematical")]
        Mathematical = 0,

        [Description("TrueRMS")]
        TrueRMS = 1,

        [Description("DominantRMS")]
        DominantRMS = 2,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Calc = 3,
        One_Sided = 4,
        Two_Sided = 5,

    }
}
