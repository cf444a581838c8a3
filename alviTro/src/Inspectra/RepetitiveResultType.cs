using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

// Don't use null for nullable enums because the config file was written
// without the parameter
// Changing the default enum from 0=Normal to 0=Null would break all teach tables
[Serializable]
[Obfuscation(Exclude = true)]
public enum RepetitiveResultType
{
    /// <summary>
    /// Normal must remain 0, since entries written without this parameter deserialize as 0.
    /// </summary>
    Normal,
    Null,
    Hold,
    Invalid,
    Progress,

    // Members named by the parts that use this enum; new values follow the stored ones.
    Start = 5,
    Stop = 6,

}
