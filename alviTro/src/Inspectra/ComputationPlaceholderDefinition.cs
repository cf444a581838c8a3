/*
 * Front end for computation result placeholders written as "analog:<number or name>" or
 * "digital:<number or name>", forwarding to SpecialPlaceholderDefinition with one shared
 * computation context. Parsing and recognition put the profile on that context for the call only
 * and clear it again afterwards.
 */
using qualelia.Processing;
using cytaRio.Shared;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
    // class responsible for the kind of hard coded expression on Computation numbers
	public static class ComputationPlaceholderDefinition
	{
        /// <summary>
        /// Prefixes tested before the colon; SpecialPlaceholderDefinition reads these fields
        /// directly, so changing them changes the syntax both parsed and produced.
        /// </summary>
        public static string ResultAbbreviationAnalog = "analog";
        public static string ResultAbbreviationDigital = "digital";

        /// <summary>
        /// Shared by all methods; unlike the band and marker contexts, it is created without a
        /// center prefix.
        /// </summary>
        private static readonly SpecialContext specialContext;

        static ComputationPlaceholderDefinition()
        {
            specialContext = new SpecialComputationContext();
            specialContext.ElementName = Resources.Computation;
        }

        //==========================================================================================
        //
        // identifier must be known
        //
        public static ExpressionInfo ParseIdToExpressionInfo(string id, InspectraProfileBase profile,
             ref Computation c, ref SpecialPlaceholderType markerPlaceholderType, ref bool markerNameUsed)
        {
            // The ref arguments are forwarded as out, so their incoming values are discarded.
            return ParseExpressionInfo(id, profile, out c, out markerPlaceholderType, out markerNameUsed);
        }

        //==========================================================================================
        //
        // Parse Identifier (doesn't need to be known)
        //
        public static ExpressionInfo ParseExpressionInfo(string id, InspectraProfileBase profile,
            out Computation c, out SpecialPlaceholderType specialPlaceholderType, out bool bSignalNameUsed)
        {
            specialContext.Profile = profile;
            INameAndNumber element;
            // An id that names no existing computation yields null and leaves c null.
            var result = SpecialPlaceholderDefinition.ParseExpressionInfo(id, profile.ProfileType, specialContext,
                out element, out specialPlaceholderType, out bSignalNameUsed);
            specialContext.Profile = null;
            c = element as Computation;
            return result;
        }

        //==========================================================================================
        //
        // Normal computation numbering, no arrays
        //
        public static string GetId(ProfileBaseType profileType,
            Computation c, SpecialPlaceholderType specialPlaceholderType, bool bUseSignalNameIfPossible)
        {
            // c must not be null; its Number and Name form the id.
            return SpecialPlaceholderDefinition.GetId(c, profileType, specialContext, specialPlaceholderType,
                bUseSignalNameIfPossible);
        }

        //==========================================================================================
        //
        // This function overrides lots of rules so that profile can be read
        //
        public static bool IsComputationPlaceholder(string placeholderName, ProfileBaseType profileType, InspectraProfileBase profile)
        {
            // With profile null, any valid name is accepted without a lookup, and a well-formed
            // number is accepted whether or not such a computation exists.
            specialContext.Profile = profile;
            var result = SpecialPlaceholderDefinition.IsSpecialPlaceholder(placeholderName, profileType, specialContext);
            specialContext.Profile = null;
            return result;
        }

        public static PlaceholderDefinition CreatePlaceholderDefinition(int cNumber, string cName, ProfileBaseType profileType, SpecialPlaceholderType phType)
        {
            var pd = new PlaceholderDefinition(PlaceholderValueType.Numeric);
            string id;
            string comment;
            // Uses the computation name when it is valid in a placeholder, otherwise the number,
            // and keeps the comment for display.
            SpecialPlaceholderDefinition.GetPlaceholderInfo(cNumber, cName, profileType, specialContext, phType, true, out id, out comment);
            pd.PlaceholderString = id;
            pd.Comment = comment;
            return pd;
        }

    }
}
