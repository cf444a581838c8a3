/*
 * Maps a channel id string to a ChannelType by testing it against the PdaId id checks in a fixed
 * order, then falling back to SignalId parsing for analog or digital signals; ids matching nothing
 * yield InvalidId.
 */
using qualelia;
using qualelia.Client.Data;

namespace cytaRio.QuadaRo.Data
{
    public static class PdaChannelType
    {
        public static ChannelType GetType(string id)
        {
            // The first matching check returns, so if an id satisfies several checks, this order
            // decides its type.
            if (PdaId.IsTextId(id))
                return ChannelType.Text;

            if (PdaId.IsVectorId(id))
                return ChannelType.Vector;

            if (PdaId.IsCameraId(id))
                return ChannelType.Camera;

            if (PdaId.IsInspectraId(id))
                return ChannelType.Inspectra;

            if (PdaId.IsPQUId(id))
                return ChannelType.PQU;

            if (PdaId.IsWagoId(id))
                return ChannelType.Wago;

            // Parsing happens only after every PdaId check has failed; a parsed signal's Digital
            // flag chooses Digital over Analog.
            var sigId = SignalId.Parse(id, out var validId);
            if (validId)
            {
                if (!sigId.Digital)
                    return ChannelType.Analog;
                else
                    return ChannelType.Digital;
            }

            return ChannelType.InvalidId;
        }
    }
}
