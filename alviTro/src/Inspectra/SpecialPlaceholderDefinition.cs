/*
 * Shared engine behind the band, marker and computation placeholder classes: it parses,
 * recognises, builds and rewrites ids of the form "<prefix>:<number or name>". The type of the
 * context passed in decides which prefixes are tried: the center prefix comes from a
 * SpecialContext2, band result prefixes apply to a SpecialBandContext, and analog and digital
 * apply to a SpecialComputationContext. GetPlaceholderInfo alone produces ids and comments, for
 * GetId and ReplaceNumberOrNameInSpecialPlaceholder. Every prefix is tested together with its
 * colon, so "p:" never matches an id that starts with "pf:".
 */
using cytaRio.Shared.Properties;
using System;
using System.Globalization;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Stateless: every method takes the context it works on as an argument.
    /// </summary>
    internal static class SpecialPlaceholderDefinition
    {
        /// <summary>
        /// Takes the placeholder type from the first prefix that matches, in the order center,
        /// delta, p, pf, rms, phase, crest, analog, digital, and lets the helper resolve the part
        /// after the colon. The out values are set before any test, so when nothing matches the
        /// caller gets a null element, Center and false.
        /// </summary>
        public static ExpressionInfo ParseExpressionInfo(string id, ProfileBaseType profileType, SpecialContext context, out INameAndNumber element, out SpecialPlaceholderType specialPlaceholderType, out bool nameUsed)
        {
            element = null;
            specialPlaceholderType = SpecialPlaceholderType.Center;
            nameUsed = false;

            if (context is SpecialContext2 specialContext2)
            {
                string abbreviation = specialContext2.CenterAbbreviation;

                // An empty or null center prefix is skipped, since only a bare leading colon would
                // be tested then.
                if (!string.IsNullOrEmpty(abbreviation) && id.StartsWith(abbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.Center;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, abbreviation);
                }
            }

            if (context is SpecialBandContext)
            {
                // Band result prefixes apply only when the context is a SpecialBandContext; with
                // any other context, "rms:4" falls through these tests.
                if (id.StartsWith(BandPlaceholderDefinition.DeltaBandAbbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.Delta;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, BandPlaceholderDefinition.DeltaBandAbbreviation);
                }
                if (id.StartsWith(BandPlaceholderDefinition.PeakBandAbbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.Peak;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, BandPlaceholderDefinition.PeakBandAbbreviation);
                }
                if (id.StartsWith(BandPlaceholderDefinition.PeakFrequencyBandAbbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.PeakFrequency;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, BandPlaceholderDefinition.PeakFrequencyBandAbbreviation);
                }
                if (id.StartsWith(BandPlaceholderDefinition.RMSBandAbbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.RMS;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, BandPlaceholderDefinition.RMSBandAbbreviation);
                }
                if (id.StartsWith(BandPlaceholderDefinition.PeakPhaseAbbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.PeakPhase;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, BandPlaceholderDefinition.PeakPhaseAbbreviation);
                }
                if (id.StartsWith(BandPlaceholderDefinition.CrestBandAbbreviation + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.Crest;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, BandPlaceholderDefinition.CrestBandAbbreviation);
                }
            }

            if (context is SpecialComputationContext)
            {
                // Analog and digital prefixes are tried only when the context is a
                // SpecialComputationContext.
                if (id.StartsWith(ComputationPlaceholderDefinition.ResultAbbreviationAnalog + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.AnalogSignal;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, ComputationPlaceholderDefinition.ResultAbbreviationAnalog);
                }
                if (id.StartsWith(ComputationPlaceholderDefinition.ResultAbbreviationDigital + ":"))
                {
                    specialPlaceholderType = SpecialPlaceholderType.DigitalSignal;
                    return ParseIdToExpressionInfoHelp(id, profileType, context, out element, out nameUsed, specialPlaceholderType, ComputationPlaceholderDefinition.ResultAbbreviationDigital);
                }
            }

            return null;
        }

        /// <summary>
        /// Strips the prefix and colon, then tries the rest as an element number and, if it is not
        /// one, as an element name. Example: "rms:12" leaves "12", which passes the leading-zero
        /// test and parses to 12, so the element with number 12 is fetched and its expression info
        /// for the requested type is returned.
        /// </summary>
        private static ExpressionInfo ParseIdToExpressionInfoHelp(string id, ProfileBaseType profileType, SpecialContext context, out INameAndNumber element, out bool nameUsed, SpecialPlaceholderType specialPlaceholderType, string abbreviation)
        {
            element = null;
            nameUsed = false;

            if (!string.IsNullOrEmpty(abbreviation) && id.StartsWith(abbreviation + ":"))
            {
                string s = id.Substring(abbreviation.Length + 1);

                // no leading zeros allowed if a number is used
                if (s.TrimStart(new char[] { '0' }).Equals(s) || s == "0")
                {
                    int number;
                    // NumberStyles.Integer also allows a leading sign and surrounding white space,
                    // so "-3" parses as -3.
                    if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        element = context.GetElement(number, specialPlaceholderType);

                        // A parsed number with no matching element ends the search with null; the
                        // name lookup is not tried for it.
                        if (element != null)
                        {
                            // The element builds its own expression info for the requested type.
                            return element.GetExpressionInfo(specialPlaceholderType);
                        }
                        return null;
                    }
                }

                // The name lookup ignores case and stops at the first element whose name matches;
                // nameUsed then tells the caller that the id used a name.
                if (PlaceholderDefinition.IsValidNameInSpecialPlaceholder(s, profileType))
                {
                    foreach (var nameAndNr in context.GetElements())
                    {
                        if (string.Compare(s, nameAndNr.Name, true) == 0)
                        {
                            nameUsed = true;
                            element = nameAndNr;
                            return nameAndNr.GetExpressionInfo(specialPlaceholderType);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads Number and Name from element, so element must not be null.
        /// </summary>
        public static string GetId(INameAndNumber element, ProfileBaseType profileType, SpecialContext context, SpecialPlaceholderType specialPlaceholderType, bool useNameIfPossible)
        {
            return GetId(element.Number, element.Name, profileType, context, specialPlaceholderType, useNameIfPossible);
        }

        /// <summary>
        /// Localized display text for each type; a type without a case gets an empty string.
        /// </summary>
        public static string SpecialPlaceholderTypeToString(SpecialPlaceholderType specialPlaceholderType)
        {
            switch (specialPlaceholderType)
            {
                case SpecialPlaceholderType.Center:
                    return (Resources.CenterFreq);
                case SpecialPlaceholderType.Delta:
                    return (Resources.DeltaFreq);
                case SpecialPlaceholderType.RMS:
                    return (Resources.Inspectra_RMS);
                case SpecialPlaceholderType.Peak:
                    return (Resources.Inspectra_Peak);
                case SpecialPlaceholderType.PeakFrequency:
                    return Resources.Inspectra_PeakFreq;
                case SpecialPlaceholderType.PeakPhase:
                    return (Resources.Inspectra_PeakPhase);
                case SpecialPlaceholderType.Crest:
                    return (Resources.Inspectra_Crest);
                case SpecialPlaceholderType.AnalogSignal:
                    return (Resources.Analog);
                case SpecialPlaceholderType.DigitalSignal:
                    return (Resources.Digital);
                default:
                    break;
            }
            return string.Empty;
        }

        //==========================================================================================
        //
        // This function overrides lots of rules so that profile can be read
        //
        public static bool IsSpecialPlaceholder(string placeholderName, ProfileBaseType profileType, SpecialContext context)
        {
            if (context is SpecialContext2 specialContext2)
            {
                string abbreviation = specialContext2.CenterAbbreviation;

                if (!string.IsNullOrEmpty(abbreviation) && placeholderName.StartsWith(abbreviation + ":"))
                {
                    return IsSpecialPlaceholderHelp(placeholderName, profileType, specialContext2, abbreviation);
                }
            }

            if (context is SpecialBandContext bandContext)
            {
                string abbreviation = BandPlaceholderDefinition.DeltaBandAbbreviation;

                // Delta sits outside the ExcludeResultPlaceholders check, so delta ids are
                // recognised in either mode.
                if (placeholderName.StartsWith(abbreviation + ":"))
                {
                    return IsSpecialPlaceholderHelp(placeholderName, profileType, context, abbreviation);
                }
            }

            if (!context.ExcludeResultPlaceholders)
            {
                // Result prefixes are tried in the order p, rms, pf, phase, crest; the colon in
                // each test keeps "p" apart from "pf".
                if (context is SpecialBandContext bandContext1)
                {
                    string abbreviation = BandPlaceholderDefinition.PeakBandAbbreviation;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, bandContext1, abbreviation);
                    }

                    abbreviation = BandPlaceholderDefinition.RMSBandAbbreviation;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, bandContext1, abbreviation);
                    }

                    abbreviation = BandPlaceholderDefinition.PeakFrequencyBandAbbreviation;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, bandContext1, abbreviation);
                    }

                    abbreviation = BandPlaceholderDefinition.PeakPhaseAbbreviation;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, bandContext1, abbreviation);
                    }

                    abbreviation = BandPlaceholderDefinition.CrestBandAbbreviation;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, bandContext1, abbreviation);
                    }
                }

                // Analog and digital computation results are excluded together with the band
                // results.
                if (context is SpecialComputationContext)
                {
                    string abbreviation = ComputationPlaceholderDefinition.ResultAbbreviationAnalog;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, context, abbreviation);
                    }

                    abbreviation = ComputationPlaceholderDefinition.ResultAbbreviationDigital;

                    if (placeholderName.StartsWith(abbreviation + ":"))
                    {
                        return IsSpecialPlaceholderHelp(placeholderName, profileType, context, abbreviation);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same suffix rules as ParseIdToExpressionInfoHelp but only reports whether
        /// the suffix is acceptable.
        /// </summary>
        private static bool IsSpecialPlaceholderHelp(string placeholderName, ProfileBaseType profileType, SpecialContext context, string abbreviation)
        {
            if (!string.IsNullOrEmpty(abbreviation) && placeholderName.StartsWith(abbreviation + ":"))
            {
                string s = placeholderName.Substring(abbreviation.Length + 1);

                // no leading zeros allowed if a number is used
                if (s.TrimStart(new char[] { '0' }).Equals(s) || s == "0")
                {
                    int number;
                    if (int.TryParse(s,
                        NumberStyles.Integer,
                        CultureInfo.InvariantCulture,
                        out number))
                    {
                        return true;
                    }
                }

                // maybe name of element
                if (PlaceholderDefinition.IsValidNameInSpecialPlaceholder(s, profileType))
                {
                    // With no profile on the context, any valid name is accepted without a lookup.
                    if (context.Profile == null)
                    {
                        return true;
                    }
                    foreach (var nameAndNr in context.GetElements())
                    {
                        // Unlike parsing, this name match is case-sensitive, so "low" does not
                        // match an element named "Low" here.
                        if (nameAndNr.Name.Equals(s))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Produces the id and display comment for one element and type; it returns false and
        /// leaves both outputs empty when context is null or the type has no case below.
        /// </summary>
        internal static bool GetPlaceholderInfo(int number, string name, ProfileBaseType profileType, SpecialContext context, SpecialPlaceholderType phType, bool useNameIfPossible, out string placeholder, out string comment)
        {
            placeholder = "";
            comment = "";

            if (context == null)
            {
                return false;
            }

            string abbreviation;
            string commentFormat;

            switch (phType)
            {
                case SpecialPlaceholderType.Center:
                    // For Center the context must be a SpecialContext2; otherwise the as cast
                    // yields null and reading CenterAbbreviation throws.
                    abbreviation = (context as SpecialContext2).CenterAbbreviation;
                    commentFormat = Resources.CenterComment;
                    break;

                case SpecialPlaceholderType.Delta:
                    abbreviation = BandPlaceholderDefinition.DeltaBandAbbreviation;
                    commentFormat = Resources.DeltaComment;
                    break;

                case SpecialPlaceholderType.Peak:
                    abbreviation = BandPlaceholderDefinition.PeakBandAbbreviation;
                    commentFormat = Resources.PeakComment;
                    break;

                case SpecialPlaceholderType.RMS:
                    abbreviation = BandPlaceholderDefinition.RMSBandAbbreviation;
                    commentFormat = Resources.RMSComment;
                    break;

                case SpecialPlaceholderType.PeakFrequency:
                    abbreviation = BandPlaceholderDefinition.PeakFrequencyBandAbbreviation;
                    commentFormat = Resources.PeakFrequencyComment;
                    break;

                case SpecialPlaceholderType.PeakPhase:
                    abbreviation = BandPlaceholderDefinition.PeakPhaseAbbreviation;
                    commentFormat = Resources.PeakPhaseComment;
                    break;

                case SpecialPlaceholderType.Crest:
                    abbreviation = BandPlaceholderDefinition.CrestBandAbbreviation;
                    commentFormat = Resources.CrestComment;
                    break;

                case SpecialPlaceholderType.AnalogSignal:
                    abbreviation = ComputationPlaceholderDefinition.ResultAbbreviationAnalog;
                    commentFormat = Resources.AnalogComputationComment;
                    break;

                case SpecialPlaceholderType.DigitalSignal:
                    abbreviation = ComputationPlaceholderDefinition.ResultAbbreviationDigital;
                    commentFormat = Resources.DigitalComputationComment;
                    break;

                default:
                    return false;
            }

            // A name valid in a placeholder goes into the id only when useNameIfPossible is set,
            // but always goes into the comment. Example with prefix "rms", number 3 and a valid
            // name "Low": the id is "rms:Low" with the flag and "rms:3" without it, and the
            // comment gets "Low" either way.
            if (PlaceholderDefinition.IsValidNameInSpecialPlaceholder(name, profileType))
            {
                if (useNameIfPossible)
                {
                    placeholder = abbreviation + ":" + name;
                }
                else
                {
                    placeholder = string.Format("{0}:{1}", abbreviation, number);
                }
                // The comment format is filled with the context's element name followed by the
                // name.
                comment = string.Format(commentFormat, context.ElementName, name);
            }
            else
            {
                // When the name is not valid in a placeholder, the number goes into both id and
                // comment, whatever useNameIfPossible says.
                placeholder = string.Format("{0}:{1}", abbreviation, number);
                comment = string.Format(commentFormat, context.ElementName, number);
            }

            return true;
        }

        /// <summary>
        /// Keeps the placeholder type given by the existing prefix and rebuilds the whole id from
        /// name and newNumber, so the old suffix is discarded. Prefixes are tested in the same
        /// context-dependent order as in ParseExpressionInfo, and a placeholder matching none is
        /// returned as it is. Example: "p:Old" with name "New" and the flag set becomes "p:New"
        /// when "New" is a valid name.
        /// </summary>
        public static string ReplaceNumberOrNameInSpecialPlaceholder(string placeholder,
            string name, int newNumber, bool useNameIfPossible, SpecialContext context, ProfileBaseType profileType)
        {
            if (context is SpecialContext2 specialContext2)
            {
                if (placeholder.StartsWith(specialContext2.CenterAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.Center, useNameIfPossible);
                }
            }

            if (context is SpecialBandContext)
            {
                if (placeholder.StartsWith(BandPlaceholderDefinition.DeltaBandAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.Delta, useNameIfPossible);
                }
                if (placeholder.StartsWith(BandPlaceholderDefinition.PeakBandAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.Peak, useNameIfPossible);
                }
                if (placeholder.StartsWith(BandPlaceholderDefinition.RMSBandAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.RMS, useNameIfPossible);
                }
                if (placeholder.StartsWith(BandPlaceholderDefinition.PeakFrequencyBandAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.PeakFrequency, useNameIfPossible);
                }
                if (placeholder.StartsWith(BandPlaceholderDefinition.PeakPhaseAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.PeakPhase, useNameIfPossible);
                }
                if (placeholder.StartsWith(BandPlaceholderDefinition.CrestBandAbbreviation + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.Crest, useNameIfPossible);
                }
            }

            if (context is SpecialComputationContext)
            {
                if (placeholder.StartsWith(ComputationPlaceholderDefinition.ResultAbbreviationAnalog + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.AnalogSignal, useNameIfPossible);
                }
                if (placeholder.StartsWith(ComputationPlaceholderDefinition.ResultAbbreviationDigital + ":"))
                {
                    return GetId(newNumber, name, profileType, context, SpecialPlaceholderType.DigitalSignal, useNameIfPossible);
                }
            }

            return placeholder;
        }

        /// <summary>
        /// Discards the comment and returns an empty string when GetPlaceholderInfo fails.
        /// </summary>
        private static string GetId(int bandNumber, string bandName, ProfileBaseType profileType, SpecialContext context, SpecialPlaceholderType phType, bool useBandNameIfPossible)
        {
            string id;
            string comment;
            GetPlaceholderInfo(bandNumber, bandName, profileType, context, phType, useBandNameIfPossible, out id, out comment);
            return id;
        }

        /// <summary>
        /// True for every type except the five measured band results (peak, RMS, peak frequency,
        /// peak phase and crest), so center, delta, analog and digital require an expression.
        /// </summary>
        public static bool RequiresExpression(SpecialPlaceholderType placeholderType)
        {
            return !(   placeholderType == SpecialPlaceholderType.Peak
                     || placeholderType == SpecialPlaceholderType.RMS
                     || placeholderType == SpecialPlaceholderType.PeakFrequency
                     || placeholderType == SpecialPlaceholderType.PeakPhase
                     || placeholderType == SpecialPlaceholderType.Crest
                     );
        }
    }
}
