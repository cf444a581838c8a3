/*
 * A single static method reports whether an InspectraUnit is one of the ten UnitOfInputSignal
 * members, so callers can tell when a unit must be resolved against the input signal's base unit.
 */
namespace cytaRio.Shared.Inspectra
{
     public static class CInspectraUnit
    {
         /// <summary>
         /// Gets if the unit depens on the base unit of the input signal.
         /// </summary>
         /// <param name="unit"></param>
         /// <returns></returns>
        public static bool UnitDependsOnInputSignal(InspectraUnit unit)
        {
            // Any new enum member that depends on the input signal must be added to this list, or
            // it will be reported as independent.
            if (unit == InspectraUnit.UnitOfInputSignal
                || unit == InspectraUnit.UnitOfInputSignalPerSec
                || unit == InspectraUnit.UnitOfInputSignalPerSec2
                || unit == InspectraUnit.UnitOfInputSignalPerSec2Squared
                || unit == InspectraUnit.UnitOfInputSignalPerSecSquared
                || unit == InspectraUnit.UnitOfInputSignalSec
                || unit == InspectraUnit.UnitOfInputSignalSec2
                || unit == InspectraUnit.UnitOfInputSignalSec2Squared
                || unit == InspectraUnit.UnitOfInputSignalSecSquared
                || unit == InspectraUnit.UnitOfInputSignalSquared)
            {
                return true;
            }

            // All other values fall through to false, including integers cast to the enum that
            // match no named member.
            return false;
        }
    }
}
