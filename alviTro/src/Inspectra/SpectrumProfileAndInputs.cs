/*
 * Groups a spectrum profile with an id and its data and advance ids.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
    public class SpectrumProfileAndInputs
    {
        public Guid Id;
        public String DataId, AdvanceId;
        public InspectraSpectrumProfile Profile;
    }
}
