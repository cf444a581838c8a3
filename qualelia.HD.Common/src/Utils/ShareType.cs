using System;

namespace qualelia.HD.Common.Utils
{
    [Flags]
    enum ShareType : int
    {
        Disk = 0,
        Printer = 1,
        Device = 2,
        IPC = 3,
        /// <summary>
        /// The unchecked cast is needed because 0x80000000 exceeds int; the result is negative.
        /// </summary>
        Special = unchecked((int)0x80000000)
    }
}
