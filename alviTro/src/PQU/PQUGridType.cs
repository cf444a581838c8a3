/*
 * Picks the grid type by order: StarWithNPE is 0 and the default, GridWithoutNPE is 1 and
 * SinglePhase is 2.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUGridType
{
    [Description("PQUStarWithNPE")]
    StarWithNPE,
    [Description(@"PQUGridWithoutNPE")]
    GridWithoutNPE,
    [Description(@"PQUSinglePhase")]
    SinglePhase
}
