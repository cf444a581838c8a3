/*
 * Packs an output number and a signal number into one int: output 3 with signal 42 gives 30042,
 * which splits back by division and remainder while signals stay below 10000.
 */
namespace cytaRio.Shared.Inspectra
{
    public class AINumbers
    {
        public const int OutputNrOffset = 10000;
        public const int GeneralOffset = 100000;

        public static int GetOutputNumber(int number)
        {
            return number / OutputNrOffset;
        }

        public static int GetSignalNrWithinOutput(int number)
        {
            return number % OutputNrOffset;
        }

        public static int ComposeNumber(int outputNumber, int signalNrWithinOutput)
        {
            return OutputNrOffset * outputNumber + signalNrWithinOutput;
        }
    }
}
