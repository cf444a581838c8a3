using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUPowerType
{
    /// <summary>
    /// Members without a Description show no translated label.
    /// </summary>
    Active,
    Reactive,
    Apparent,
    [Description("PQUNotSpecified")]
    NotSpecified = 1000
}
