/*
 * Holds a single static GenericLocalizer, created once with fixed resource names.
 */
using qualelia.Utility;

namespace cytaRio.Shared
{
    public static class AlviTroLocalizer
    {
        public static GenericLocalizer instance = new GenericLocalizer("alviTro", "cytaRio.Shared.Properties.Resources");
    }
}
