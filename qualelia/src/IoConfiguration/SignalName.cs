/*
 * Picks the display text for a signal according to a SignalNameMode, falling back to the plain
 * Name when the selected comment is null or empty.
 */
namespace qualelia.IoConfiguration
{
    public static class SignalName
    {
        public static string GetName(CSignal signal, SignalNameMode mode)
        {
            switch (mode)
            {
                // A null or empty comment breaks out of the switch, so the method returns
                // signal.Name.
                case SignalNameMode.Comment1:
                    if (!string.IsNullOrEmpty(signal.Comment1))
                        return signal.Comment1;
                    break;
                case SignalNameMode.Comment2:
                    if (!string.IsNullOrEmpty(signal.Comment2))
                        return signal.Comment2;
                    break;
                // The combined modes always keep the name: Name "T1" with comment "Oven" gives "T1
                // (Oven)", and an empty comment gives "T1".
                case SignalNameMode.NameAndComment1:
                    return CombineNameAndComment(signal.Name, signal.Comment1);
                case SignalNameMode.NameAndComment2:
                    return CombineNameAndComment(signal.Name, signal.Comment2);
            }

            // Any mode not listed in the switch also ends here with the plain name.
            return signal.Name;
        }


        private static string CombineNameAndComment(string name, string comment)
        {
            if (!string.IsNullOrEmpty(comment))
                return name + " (" + comment + ")";

            return name;
        }
    }
}
