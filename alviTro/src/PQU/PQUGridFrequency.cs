/*
 * Picks the grid frequency: Net_50Hz is 0, Net_60Hz is 1 and Custom is 2.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUGridFrequency
{
    [Description(@"PQU.50")]
    Net_50Hz,
    [Description(@"PQU.60")]
    Net_60Hz,
    [Description(@"PQU.Custom")]
    Custom
}
