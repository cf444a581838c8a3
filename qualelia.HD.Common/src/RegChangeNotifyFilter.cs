using System;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Specifies the types of changes to report
    /// </summary>
    [Flags]
    public enum RegChangeNotifyFilter
    {
        /// <summary>
        /// Notify the calling thread on any change to a key's attributes. This includes changes to a key's security descriptor, last access time, and last write time.
        /// </summary>
        Attribute = 0x00000002,
        /// <summary>
        /// Notify the calling thread of any change to the key or subtree including adding or deleting subkeys.
        /// </summary>
        Key = 0x00000001,
        /// <summary>
        /// Notify the calling thread on any change to a value's attributes. This includes changes to a value's security descriptor, last access time, and last write time.
        /// </summary>
        Security = 0x00000008,
        /// <summary>
        /// Notify the calling thread of any change to the data of any value in the key or subtree. The calling thread is notified of changes to values' data even if the value still exists and has the same data.
        /// </summary>
        Value = 0x00000004
    }
}
