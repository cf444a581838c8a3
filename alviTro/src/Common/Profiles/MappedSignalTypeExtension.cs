/*
 * Turns a mapping signal type into the text shown to users, taking the Numeric, Digital and Text
 * labels from resource strings.
 */
namespace cytaRio.Shared.Common.Profiles
{
    public static class MappedSignalTypeExtension
    {
        public static string ToDisplayName(this MappingSignalType signalType)
        {
            switch (signalType)
            {
                case MappingSignalType.Numeric:
                    return Properties.Resources.Numeric;
                case MappingSignalType.Digital:
                    return Properties.Resources.Digital;
                case MappingSignalType.Text:
                    return Properties.Resources.Text;
                // Any other member, such as Invalid or Analog, shows its enum name.
                default:
                    return signalType.ToString();
            }
        }
    }
}
