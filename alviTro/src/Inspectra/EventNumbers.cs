/*
 * Encodes a band event as an integer event number and decodes it again. The number is the
 * monitoring mode's numeric value times two, plus one for the second event of a pair (ALARM or
 * UPP), plus an offset when the event mode is LowerUpper. The offset is 1024 for cycle teach and 4
 * otherwise. TeachEventNumbers holds the encoding and decoding around an abstract offset, and its
 * two singleton subclasses take their offsets from EventNumbers.
 */
namespace cytaRio.Shared.Inspectra
{
    public static class EventNumbers
    {

        public static int GetLowerUpperEventNumberOffset(bool bCycle)
        {
            // Decoding treats every number at or above this offset as LowerUpper, so an AlertAlarm
            // number has to stay below it. With 4, only modes whose numeric value is 0 or 1 decode
            // back to the same mode.
            return bCycle ? 1024 : 4;
        }

        public static int GetEventNumber(InspectraEventMode mode, InspectraTeachMonitoringMode teachMonitoringMode, bool bFirstFalseSecondTrue, bool bCycle)
        {
            // Example: a mode with numeric value 3, second event, LowerUpper, cycle gives 3*2=6,
            // then +1=7, then +1024=1031.
            int eventNrOrigin = (int)teachMonitoringMode * 2;
            if (bFirstFalseSecondTrue) ++eventNrOrigin;

            if (mode == InspectraEventMode.LowerUpper)
            {
                eventNrOrigin += GetLowerUpperEventNumberOffset(bCycle);
            }
            return eventNrOrigin;
        }
    }

    /// <summary>
    /// Base class that encodes and decodes event numbers against a single LowerUpper offset, which
    /// each subclass supplies.
    /// </summary>
    public abstract class TeachEventNumbers
    {
        public abstract int LowerUpperEventNumberOffset
        {
            get;
        }

        public int GetEventNumber(InspectraEventMode mode, InspectraTeachMonitoringMode teachMonitoringMode, BandEventType eventType)
        {
            return GetEventNumber(mode, teachMonitoringMode, eventType, this.LowerUpperEventNumberOffset);
        }

        public int GetEventNumber(InspectraEventMode mode, InspectraTeachMonitoringMode teachMonitoringMode, bool bFirstFalseSecondTrue)
        {
            return GetEventNumber(mode, teachMonitoringMode, bFirstFalseSecondTrue, this.LowerUpperEventNumberOffset);
        }

        public static int GetEventNumber(InspectraEventMode mode, InspectraTeachMonitoringMode teachMonitoringMode, BandEventType eventType, int eventNumberOffset)
        {
            int eventNrOrigin = (int)teachMonitoringMode * 2;
            // ALARM and UPP take the odd slot and ALERT and LOW the even one, matching the parity
            // test in GetEventType.
            if (eventType == BandEventType.ALARM || eventType == BandEventType.UPP) ++eventNrOrigin;

            if (mode == InspectraEventMode.LowerUpper)
            {
                eventNrOrigin += eventNumberOffset;
            }
            return eventNrOrigin;
        }

        public static int GetEventNumber(InspectraEventMode mode, InspectraTeachMonitoringMode teachMonitoringMode, bool bFirstFalseSecondTrue, int eventNumberOffset)
        {
            int eventNrOrigin = (int)teachMonitoringMode * 2;
            if (bFirstFalseSecondTrue) ++eventNrOrigin;

            if (mode == InspectraEventMode.LowerUpper)
            {
                eventNrOrigin += eventNumberOffset;
            }
            return eventNrOrigin;
        }

        public InspectraEventMode GetEventMode(int eventNumber)
        {
            // Event numbers are compared against the offset only, so any non-negative number below
            // it counts as AlertAlarm.
            if (eventNumber >= this.LowerUpperEventNumberOffset)
            {
                return InspectraEventMode.LowerUpper;
            }
            return InspectraEventMode.AlertAlarm;
        }

        public InspectraTeachMonitoringMode GetTeachMonitoringMode(int eventNumber)
        {
            // The remainder strips the LowerUpper offset and halving drops the first/second bit.
            // For 1031 with offset 1024: 1031 % 1024 = 7, and 7 / 2 = 3.
            return (InspectraTeachMonitoringMode)((eventNumber % this.LowerUpperEventNumberOffset) / 2);
        }

        public BandEventType GetEventType(int eventNumber)
        {
            // The mode comes from the offset and first or second from parity. For example, 1031 is
            // at least 1024 and odd, so it decodes as UPP.
            InspectraEventMode mode = GetEventMode(eventNumber);
            if (InspectraEventMode.AlertAlarm == mode)
            {
                if ((eventNumber % 2) == 0)
                {
                    return BandEventType.ALERT;
                }

                else
                {
                    return BandEventType.ALARM;
                }
            }
            else
            {
                if ((eventNumber % 2) == 0)
                {
                    return BandEventType.LOW;
                }
                else
                {
                    return BandEventType.UPP;
                }
            }
        }

        public static int GetLowerUpperEventNumberOffset(bool bCycle)
        {
            // Goes through the singletons so that the 1024 and 4 values are defined only in
            // EventNumbers.
            return bCycle ? CycleTeachEventNumbers.Instance.LowerUpperEventNumberOffset : SpectrumTeachEventNumbers.Instance.LowerUpperEventNumberOffset;
        }

        public static BandEventType GetEventType(bool bCycle, int eventNumber)
        {
            return bCycle ? CycleTeachEventNumbers.Instance.GetEventType(eventNumber) : SpectrumTeachEventNumbers.Instance.GetEventType(eventNumber);
        }

        public static TeachEventNumbers GetInstance(bool bCycle)
        {
            return bCycle ? (TeachEventNumbers)CycleTeachEventNumbers.Instance : (TeachEventNumbers)SpectrumTeachEventNumbers.Instance;
        }

    }


    public class SpectrumTeachEventNumbers : TeachEventNumbers
    {
        /// <summary>
        /// Shared instance used by the static helpers on TeachEventNumbers. The class keeps no
        /// state; its offset is a computed property.
        /// </summary>
        public static SpectrumTeachEventNumbers Instance = new SpectrumTeachEventNumbers();

        public override int LowerUpperEventNumberOffset
        {
            get { return EventNumbers.GetLowerUpperEventNumberOffset(false); }
        }
    }

    public class CycleTeachEventNumbers : TeachEventNumbers
    {
        public static CycleTeachEventNumbers Instance = new CycleTeachEventNumbers();

        public override int LowerUpperEventNumberOffset
        {
            get { return EventNumbers.GetLowerUpperEventNumberOffset(true); }
        }
    }



}
