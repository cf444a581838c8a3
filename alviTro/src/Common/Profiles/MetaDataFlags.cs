using System;

namespace cytaRio.Shared.Common.Profiles
{
    [Flags]
    public enum MetaDataFlags : uint
    {
        None = 0,
        Name = 1,
        Unit = 2,
        Comment1 = 4,
        Comment2 = 8,
        /// <summary>
        /// All sets every bit, including those not yet assigned, so flags added later are included
        /// automatically.
        /// </summary>
        All = 0xFFFFFFFF,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Comm1Flag = Comment1,
        Comm2Flag = Comment2,
        NameFlag = Name,
        UnitFlag = Unit,

    }
}
