/*
 * Parses text for placeholder markers, and copies profile settings from a loaded source into a
 * target spectrum profile. ParseStringWithPlaceholders scans a string for the marker character
 * followed by optional width and precision digits, an abbreviation matched against a Placeholder
 * array, and optional colon-separated extra text. It returns one PlaceholderInstance per full
 * match, holding its position and length in the string. CLoadedInspectraSpectrumProfile pairs a
 * loaded element with one flag per setting. Its ApplyToProfile copies each flagged setting into a
 * target profile and records in a second loaded-profile object which settings that target has
 * already received.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace cytaRio.Shared.Inspectra
{

    /// <summary>
    /// Describes one abbreviation the parser can recognize; of its fields,
    /// ParseStringWithPlaceholders compares only Abbreviation, and the others are just carried into
    /// the instances it builds.
    /// </summary>
    public class Placeholder
    {
        /// <summary>
        /// The parser does not read this constant itself; it uses whatever marker character is
        /// passed to it.
        /// </summary>
        public const char PlaceholderCharacter = '%';
        public int Index;
        public string Abbreviation;
        public string ShortComment;
        public string LongComment;

        public Placeholder( int index, string abbreviation, string shortComment, string longComment )
		{
            Index = index;
            Abbreviation = abbreviation;
            ShortComment = shortComment;
            LongComment = longComment;
		}

        /// <summary>
        /// The short comment is reused as the long one, so both comment fields hold the same text.
        /// </summary>
        public Placeholder( int index, string abbreviation, string shortComment )
        {
            Index = index;
            Abbreviation = abbreviation;
            ShortComment = shortComment;
            LongComment = shortComment;
        }
    }

    /// <summary>
    /// One match found in a parsed string. StartIndex points at the marker character, and Length
    /// covers the marker, the width and precision digits, the abbreviation and any colon-separated
    /// extra text, so Substring(StartIndex, Length) returns the whole placeholder text.
    /// </summary>
    public class PlaceholderInstance
    {
        public Placeholder Placeholder;
        public int StartIndex;
        public int Length;
        /// <summary>
        /// Width and Precision are -1 when their digits were absent or did not fit in an int.
        /// </summary>
        public int Width;
        public int Precision;
        /// <summary>
        /// Stays null unless a colon follows the abbreviation; then it holds the non-empty
        /// colon-separated parts.
        /// </summary>
        public string[] AdditionalInfo;
        public const char AdditionalInfoCharacter = ':';

        public PlaceholderInstance(Placeholder placeholder, int start, int length, int width, int precision )
        {
            Placeholder = placeholder;
            StartIndex = start;
            Length = length;
            Width = width;
            Precision = precision;
        }

        /// <summary>
        /// Returns matches in the order they occur in the string. A null string throws at the
        /// Length check, since it is dereferenced before any other test. When a creator callback is
        /// passed, it builds each instance in place of the constructor and gets the same five
        /// arguments; AdditionalInfo and Length are adjusted on whatever it returns.
        /// </summary>
        public static List<PlaceholderInstance> ParseStringWithPlaceholders(string stringWithPlaceholders, Placeholder[] placeholders, char placeholderChar, PlaceholderInstanceCreator placeholderInstanceCreater = null )
        {
            List<PlaceholderInstance> lPlaceholderInstances = new List<PlaceholderInstance>();
            if( stringWithPlaceholders.Length == 0 )
                return lPlaceholderInstances;

            int position = 0;

            while( position < stringWithPlaceholders.Length )
            {
                // position is advanced past the character just read, so inside the marker branch
                // it indexes the character after the marker.
                char c = stringWithPlaceholders[position++];
                
                if( c == placeholderChar )
                {
                    // A marker as the last character ends the scan without an instance.
                    if(position >= stringWithPlaceholders.Length )
                        break;

                    c = stringWithPlaceholders[position];
                    // For a doubled placeholder character, position is moved past the second one,
                    // so "%%X" yields no instance for "%X".
                    if( c == placeholderChar )
                    {
                        position++;
                        continue;
                    }

                    Placeholder currentPlaceholder = null;
                    int startOfAbbreviation,startOfPlaceholderInstance;
                    string sAbbreviationTemp = string.Empty;
                    // -2 means the value has not been parsed yet, so each digit run is parsed
                    // once. -1 marks a run that int.TryParse rejected, for example "99999999999",
                    // which overflows an int.
                    int widthAsInt = -2;
                    int precisionAsInt = -2;
                    string sWidth = string.Empty;
                    string sPrecision = string.Empty;
                    bool bPrecision = false;

                    // startOfPlaceholderInstance stays on the character after the marker, while
                    // startOfAbbreviation moves right past each width or precision character and
                    // so ends on the first abbreviation character.
                    startOfPlaceholderInstance = position;
                    startOfAbbreviation = startOfPlaceholderInstance;

                    for(; position < stringWithPlaceholders.Length; position++ )
                    {
                        c = stringWithPlaceholders[position];

                        // Digits and dots count as width or precision only before the first
                        // abbreviation character; once the abbreviation has begun, they are
                        // matched as part of it.
                        if( sAbbreviationTemp.Length == 0 && char.IsDigit( c ) )
                        {
                            if(bPrecision)
                                sPrecision += c.ToString();
                            else
                                sWidth += c.ToString();
                            startOfAbbreviation++;
                        }
                        else if( sAbbreviationTemp.Length == 0 && c == '.' )
                        {
                            // A dot closes the width run: in "%12.3X" the width 12 is parsed here,
                            // and the digits after the dot go to precision.
                            if( sWidth.Length > 0 && !int.TryParse( sWidth, out widthAsInt ) )
                                widthAsInt = -1;
                            bPrecision = true;
                            startOfAbbreviation++;
                        }
                        else
                        {
                            // The first character that is neither a digit nor a dot closes any
                            // digit run still pending; for example, "%7X" has no dot, so its width
                            // 7 is parsed here.
                            if( sPrecision.Length > 0 && precisionAsInt == -2 && !int.TryParse( sPrecision, out precisionAsInt ) )
                                precisionAsInt = -1;
                            if( sWidth.Length > 0 && widthAsInt == -2 && !int.TryParse( sWidth, out widthAsInt ) )
                                widthAsInt = -1;

                            sAbbreviationTemp += c.ToString();

                            // Array.Find returns the first placeholder, in array order, whose
                            // abbreviation starts with the text read so far, ignoring case. The
                            // scan stops at the first character that leaves no candidate, and that
                            // character is not consumed.
                            Placeholder placeholderFound = Array.Find( placeholders, x => x.Abbreviation.StartsWith( 
                                sAbbreviationTemp, StringComparison.InvariantCultureIgnoreCase ) );

                            if( placeholderFound == null )
                                break;
                            else
                                currentPlaceholder = placeholderFound;
                        }
                    }

                    // position now sits on the character that stopped the scan, or at the string
                    // end, so this counts only the abbreviation characters read.
                    int lengthOfAbbreviation = position - startOfAbbreviation;
                    
                    if( currentPlaceholder != null )
                    {
                        // An instance is made only if the last candidate's full abbreviation
                        // equals the text read, ignoring case. Trace "%5.2D x" with abbreviation
                        // "D": width 5, precision 2, startOfAbbreviation 4; the space stops the
                        // scan at position 5, the substring "D" matches, and the instance gets
                        // StartIndex 0 and Length 5. If "DT" precedes "D" in the array, "%D "
                        // keeps "DT" as the candidate and yields nothing.
                        if( string.Compare( currentPlaceholder.Abbreviation, 
                            stringWithPlaceholders.Substring( startOfAbbreviation, lengthOfAbbreviation ),
                            true ) == 0 )
                        {
                            if( startOfAbbreviation - 1 >= 0 )
                            {
                                PlaceholderInstance pl;
                                // Stepping back one position includes the marker itself, and the
                                // +1 in the length counts it.
                                int startIndex = startOfPlaceholderInstance - 1;
                                int length = position - startOfPlaceholderInstance + 1;
                                if( placeholderInstanceCreater == null )
                                    pl = new PlaceholderInstance( currentPlaceholder, startIndex, length, widthAsInt < 0 ? -1 : widthAsInt, precisionAsInt < 0 ? -1 : precisionAsInt );
                                else
                                    pl = placeholderInstanceCreater( currentPlaceholder, startIndex, length, widthAsInt < 0 ? -1 : widthAsInt, precisionAsInt < 0 ? -1 : precisionAsInt );

                                // Extra text can only begin directly after the abbreviation, with
                                // the colon as its first character.
                                int additionalInfoStartPos = startOfAbbreviation + lengthOfAbbreviation;
                                // Extra text runs from this colon to the nearest tab, carriage
                                // return, space or marker character after it.
                                if( additionalInfoStartPos < stringWithPlaceholders.Length && stringWithPlaceholders[additionalInfoStartPos] == PlaceholderInstance.AdditionalInfoCharacter )
                                {
                                    // add parameters
                                    int pos1 = stringWithPlaceholders.IndexOf( "\t", startOfAbbreviation + lengthOfAbbreviation );
                                    int pos2 = stringWithPlaceholders.IndexOf( "\r", startOfAbbreviation + lengthOfAbbreviation );
                                    int pos3 = stringWithPlaceholders.IndexOf( " ", startOfAbbreviation + lengthOfAbbreviation );
                                    int pos4 = stringWithPlaceholders.IndexOf( placeholderChar, startOfAbbreviation + lengthOfAbbreviation );

                                    // With none of those four characters found, the extra text
                                    // runs to the end of the string.
                                    int endSearch = int.MaxValue;
                                    if( pos1 >= 0 )
                                        endSearch = Math.Min( endSearch, pos1 );
                                    if( pos2 >= 0 )
                                        endSearch = Math.Min( endSearch, pos2 );
                                    if( pos3 >= 0 )
                                        endSearch = Math.Min( endSearch, pos3 );
                                    if( pos4 >= 0 )
                                        endSearch = Math.Min( endSearch, pos4 );
                                    if( endSearch == int.MaxValue )
                                        endSearch = stringWithPlaceholders.Length;

                                    // parameters keeps its leading colon, so Split yields an empty
                                    // first part that the loop drops. For example, ":a::b" gives
                                    // ["a","b"], and a lone ":" gives an empty array rather than
                                    // null.
                                    string parameters = endSearch <= additionalInfoStartPos ? string.Empty : stringWithPlaceholders.Substring( additionalInfoStartPos, endSearch - additionalInfoStartPos );
                                    if( !string.IsNullOrEmpty( parameters ) )
                                    {
                                        string[] substrings = parameters.Split( PlaceholderInstance.AdditionalInfoCharacter );
                                        List<string> substringsFinal = new List<string>();
                                        for( int i = 0; i < substrings.Length; i++ )
                                        {
                                            if( !string.IsNullOrEmpty( substrings[i] ) )
                                            {
                                                substringsFinal.Add( substrings[i] );
                                            }
                                        }
                                        pl.AdditionalInfo = substringsFinal.ToArray();
                                    }

                                    // The extra text, colon included, is added to Length. For
                                    // example, "%D:a:b x" gets Length 2 + 4 = 6.
                                    pl.Length += Math.Max( 0, endSearch - additionalInfoStartPos );
                                }
                                // Scanning resumes at the character that stopped the abbreviation,
                                // so the outer loop reads the extra text again. That text ends
                                // before any marker, so a placeholder that directly follows it is
                                // still found.
                                lPlaceholderInstances.Add( pl );
                            }
                        }
                    }

                }
                
            }
            return lPlaceholderInstances;
        }
    }

    /// <summary>
    /// Pairs a loaded element with its index; Index stays -1 until a caller sets it.
    /// </summary>
    public class CLoadedElement
    {
        public int Index;
        public IProtectableElement Element;
        public string ElementToCopyFrom;

        public CLoadedElement()
        {
            Index = -1;
        }
    }

    /// <summary>
    /// Keeps the raw text of bands, markers and placeholders, plus one flag per profile setting
    /// telling whether the loaded element supplied it. ApplyToProfile reads the flags on this
    /// object and sets them on the loadedProfile it is given.
    /// </summary>
    public class CLoadedInspectraSpectrumProfile : CLoadedElement
    {
        public string Bands;
        public string UsedBands;
        public string Markers;
        public string UsedMarkers;
        public string Placeholders;

        public bool NameLoaded; 
        public bool SensorTypeLoaded; 
        public bool SensorUnitLoaded; 
        public bool SpectrumTypeLoaded; 
        public bool MultiplicationFactorLoaded; 
        public bool NumberOfLinesLoaded; 
        public bool OverlapPercentageLoaded;  
        public bool SuppressDCLoaded; 
        public bool DetrendLoaded; 
        public bool WindowTypeLoaded; 
        public bool NormalizedLoaded; 
        public bool SpectrumMethodLoaded; 
        public bool RMSMethodLoaded; 
        public bool AveragingTypeLoaded; 
        public bool EvaluationMethodLoaded; 
        public bool AverageSignalsLoaded; 
        public bool ExpressionTimebaseLoaded; 
        public bool SpeedTypeLoaded; 
        public bool SpeedSignalUnitLoaded; 
        public bool OrderEnableLoaded; 
        public bool OrderResolutionLoaded; 
        public bool OrderPulsesPerRevolutionLoaded; 
        public bool OrderModeLoaded; 
        public bool StartLengthLoaded; 
        public bool AnalogEventSignalsLoaded; 
        public bool MaxNumberOfBandsLoaded;
        public bool InputDelayMsLoaded;
        public bool SpeedAvgWindowLoaded;
        public bool OrderResamplingModeLoaded;

        public bool BandsLoaded; 
        public bool MarkersLoaded;
        public bool PlaceholdersLoaded;

        /// <summary>
        /// Write-only: the assigned value is ignored, and any assignment sets every flag to true.
        /// </summary>
        public bool AllLoaded
        {
            set
            {
                NameLoaded = true; 
                SensorTypeLoaded = true; 
                SensorUnitLoaded = true; 
                SpectrumTypeLoaded = true; 
                MultiplicationFactorLoaded = true; 
                NumberOfLinesLoaded = true; 
                OverlapPercentageLoaded = true; 
                SuppressDCLoaded = true; 
                DetrendLoaded = true; 
                WindowTypeLoaded = true; 
                NormalizedLoaded = true; 
                SpectrumMethodLoaded = true; 
                RMSMethodLoaded = true; 
                AveragingTypeLoaded = true; 
                EvaluationMethodLoaded = true;
                AverageSignalsLoaded = true; 
                ExpressionTimebaseLoaded = true; 
                OrderEnableLoaded = true; 
                SpeedTypeLoaded = true; 
                SpeedSignalUnitLoaded = true; 
                OrderResolutionLoaded = true; 
                OrderPulsesPerRevolutionLoaded = true; 
                OrderModeLoaded = true; 
                StartLengthLoaded = true; 
                AnalogEventSignalsLoaded = true; 
                MaxNumberOfBandsLoaded = true;
                InputDelayMsLoaded = true;
                SpeedAvgWindowLoaded = true;
                OrderResamplingModeLoaded = true;

                BandsLoaded = true;
                MarkersLoaded = true;
                PlaceholdersLoaded = true;
            }
        }

        /// <summary>
        /// Null when Element is not an InspectraSpectrumProfile. ApplyToProfile reads it for every
        /// flagged setting except placeholders, so Element must be of that type whenever any such
        /// flag is set.
        /// </summary>
        public InspectraSpectrumProfile SpectrumProfile
        {
            get
            {
                return Element as InspectraSpectrumProfile;
            }
        }

        /// <summary>
        /// Each setting flagged on this object is copied from its element into profile. If overrule
        /// is false and loadedProfile already has that flag, the copy is skipped; otherwise the
        /// flag is then set on loadedProfile. Applying several loaded objects in turn with the same
        /// loadedProfile and overrule false therefore lets the first one that supplies a setting
        /// keep it. A null loadedProfile copies every flagged setting and records nothing.
        /// </summary>
        public void ApplyToProfile( CLoadedInspectraSpectrumProfile loadedProfile, InspectraSpectrumProfile profile, bool overruleLoadedSettingsOfLoadedProfile )
        {
            if( SensorTypeLoaded )
            {
                // Same three-way test as in every block below: no tracking object, forced
                // overwrite, or the target has not yet received this setting.
                if ( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SensorTypeLoaded)
                {
                    profile.SensorType = SpectrumProfile.SensorType;
                    if( loadedProfile != null )
                        loadedProfile.SensorTypeLoaded = true;
                }
            }

            if( SensorUnitLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SensorUnitLoaded )
                {
                    profile.SensorUnit = SpectrumProfile.SensorUnit;
                    if( loadedProfile != null )
                        loadedProfile.SensorUnitLoaded = true;
                }
            }

            if( SpectrumTypeLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SpectrumTypeLoaded )
                {
                    profile.SpectrumType = SpectrumProfile.SpectrumType;
                    if( loadedProfile != null )
                        loadedProfile.SpectrumTypeLoaded = true;
                }
            }

            if( MultiplicationFactorLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.MultiplicationFactorLoaded )
                {
                    profile.MultiplicationFactor = SpectrumProfile.MultiplicationFactor;
                    if( loadedProfile != null )
                        loadedProfile.MultiplicationFactorLoaded = true;
                }
            }

            if( NumberOfLinesLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.NumberOfLinesLoaded )
                {
                    profile.NumberOfLines = SpectrumProfile.NumberOfLines;
                    if( loadedProfile != null )
                        loadedProfile.NumberOfLinesLoaded = true;
                }
            }

            if( OverlapPercentageLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.OverlapPercentageLoaded )
                {
                    profile.OverlapPercentage = SpectrumProfile.OverlapPercentage;
                    if( loadedProfile != null )
                        loadedProfile.OverlapPercentageLoaded = true;
                }
            }

            if( InputDelayMsLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.InputDelayMsLoaded )
                {
                    // Copied through nested objects, so CalculationProperties and
                    // OrderCalculationProperties must be non-null on both profiles.
                    profile.CalculationProperties.OrderCalculationProperties.InputDelayMs = SpectrumProfile.CalculationProperties.OrderCalculationProperties.InputDelayMs;
                    if( loadedProfile != null )
                        loadedProfile.InputDelayMsLoaded = true;
                }
            }

            if( SpeedAvgWindowLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SpeedAvgWindowLoaded )
                {
                    profile.CalculationProperties.SpeedAvgWindow = SpectrumProfile.CalculationProperties.SpeedAvgWindow;
                    if( loadedProfile != null )
                        loadedProfile.SpeedAvgWindowLoaded = true;
                }
            }

            if( OrderResamplingModeLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.OrderResamplingModeLoaded )
                {
                    profile.OrderResamplingMode = SpectrumProfile.OrderResamplingMode;
                    if( loadedProfile != null )
                        loadedProfile.OrderResamplingModeLoaded = true;
                }
            }

            if( SuppressDCLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SuppressDCLoaded )
                {
                    profile.SuppressDC = SpectrumProfile.SuppressDC;
                    if( loadedProfile != null )
                        loadedProfile.SuppressDCLoaded = true;
                }
            }

            if( DetrendLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.DetrendLoaded )
                {
                    profile.RemoveLinearTrend = SpectrumProfile.RemoveLinearTrend;
                    if( loadedProfile != null )
                        loadedProfile.DetrendLoaded = true;
                }
            }

            if( WindowTypeLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.WindowTypeLoaded )
                {
                    profile.WindowType = SpectrumProfile.WindowType;
                    if( loadedProfile != null )
                        loadedProfile.WindowTypeLoaded = true;
                }
            }

            if( NormalizedLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.NormalizedLoaded )
                {
                    profile.Normalized = SpectrumProfile.Normalized;
                    if( loadedProfile != null )
                        loadedProfile.NormalizedLoaded = true;
                }
            }

            if( SpectrumMethodLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SpectrumMethodLoaded )
                {
                    profile.SpectrumMethod = SpectrumProfile.SpectrumMethod;
                    if( loadedProfile != null )
                        loadedProfile.SpectrumMethodLoaded = true;
                }
            }

             if( RMSMethodLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.RMSMethodLoaded )
                {
                    profile.RMSMethod = SpectrumProfile.RMSMethod;
                    if( loadedProfile != null )
                        loadedProfile.RMSMethodLoaded = true;
                }
            }

             if( AveragingTypeLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.AveragingTypeLoaded )
                {
                    profile.AveragingType = SpectrumProfile.AveragingType;
                    if( loadedProfile != null )
                        loadedProfile.AveragingTypeLoaded = true;
                }
            }

             if( EvaluationMethodLoaded )
             {
                 if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.EvaluationMethodLoaded )
                 {
                     profile.EvaluationAveragingType = SpectrumProfile.EvaluationAveragingType;
                     if( loadedProfile != null )
                         loadedProfile.EvaluationMethodLoaded = true;
                 }
             }

             if( AverageSignalsLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.AverageSignalsLoaded )
                {
                    profile.AverageSignals = SpectrumProfile.AverageSignals;
                    if( loadedProfile != null )
                        loadedProfile.AverageSignalsLoaded = true;
                }
            }

             if( ExpressionTimebaseLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.ExpressionTimebaseLoaded )
                {
                    profile.ExpressionTimebase = SpectrumProfile.ExpressionTimebase;
                    if( loadedProfile != null )
                        loadedProfile.ExpressionTimebaseLoaded = true;
                }
            }

             if( OrderEnableLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.OrderEnableLoaded )
                {
                    // OrderEnable is copied only when this object does not also flag
                    // OrderResamplingMode, yet the flag on loadedProfile is set in both cases.
                    if( !OrderResamplingModeLoaded )
                    {
                        profile.OrderEnable = SpectrumProfile.OrderEnable;
                    }
                    if( loadedProfile != null )
                        loadedProfile.OrderEnableLoaded = true;
                }
            }

             if( SpeedTypeLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SpeedTypeLoaded )
                {
                    profile.SpeedType = SpectrumProfile.SpeedType;
                    if( loadedProfile != null )
                        loadedProfile.SpeedTypeLoaded = true;
                }
            }

             if( SpeedSignalUnitLoaded )
             {
                 if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.SpeedSignalUnitLoaded )
                 {
                     profile.SpeedSignalUnit = SpectrumProfile.SpeedSignalUnit;
                     if( loadedProfile != null )
                         loadedProfile.SpeedSignalUnitLoaded = true;
                 }
             }

             if( OrderResolutionLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.OrderResolutionLoaded )
                {
                    profile.OrderResolution = SpectrumProfile.OrderResolution;
                    if( loadedProfile != null )
                        loadedProfile.OrderResolutionLoaded = true;
                }
            }

             if( OrderPulsesPerRevolutionLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.OrderPulsesPerRevolutionLoaded )
                {
                    profile.OrderPulsesPerRevolution = SpectrumProfile.OrderPulsesPerRevolution;
                    if( loadedProfile != null )
                        loadedProfile.OrderPulsesPerRevolutionLoaded = true;
                }
            }

            if( OrderModeLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.OrderModeLoaded )
                {
                    profile.OrderMode = SpectrumProfile.OrderMode;
                    if( loadedProfile != null )
                        loadedProfile.OrderModeLoaded = true;
                }
            }
            if( StartLengthLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.StartLengthLoaded )
                {
                    profile.StartLength = SpectrumProfile.StartLength;
                    if( loadedProfile != null )
                        loadedProfile.StartLengthLoaded = true;
                }
            }
            if( AnalogEventSignalsLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.AnalogEventSignalsLoaded )
                {
                    profile.AnalogEventSignals = SpectrumProfile.AnalogEventSignals;
                    if( loadedProfile != null )
                        loadedProfile.AnalogEventSignalsLoaded = true;
                }
            }
            if( MaxNumberOfBandsLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.MaxNumberOfBandsLoaded )
                {
                    profile.CurrentMaximumNumberOfBands = SpectrumProfile.CurrentMaximumNumberOfBands;
                    if( loadedProfile != null )
                        loadedProfile.MaxNumberOfBandsLoaded = true;
                }
            }
            if( BandsLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.BandsLoaded )
                {
                    // Bands and markers are copied as whole collections by static helpers, not
                    // field by field.
                    InspectraSpectrumProfile.CloneBands( SpectrumProfile, profile );
                    if( loadedProfile != null )
                        loadedProfile.BandsLoaded = true;
                }
            }
            if( MarkersLoaded )
            {
                if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.MarkersLoaded )
                {
                    InspectraProfileWithMarkers.CloneMarkers( SpectrumProfile, profile );
                    if( loadedProfile != null )
                        loadedProfile.MarkersLoaded = true;
                }
            }
            if( PlaceholdersLoaded )
            {
                // Placeholders come from Element viewed as InspectraProfileBase. If that cast
                // fails, nothing is copied and loadedProfile's flag stays as it was.
                InspectraProfileBase profileWithPlaceholders = Element as InspectraProfileBase;
                if( profileWithPlaceholders != null )
                {
                    if( loadedProfile == null || overruleLoadedSettingsOfLoadedProfile || !loadedProfile.PlaceholdersLoaded )
                    {
                        ProfileWithPlaceholders.ClonePlaceholders( profileWithPlaceholders, profile );
                        if( loadedProfile != null )
                            loadedProfile.PlaceholdersLoaded = true;
                    }
                }
            }
        }

        public void ApplyToProfile(CLoadedInspectraSpectrumProfile loadedProfile, InspectraSpectrumProfile profile)
        {
            // Always overwrites: every setting flagged on this object is copied, whatever
            // loadedProfile already holds.
            ApplyToProfile(loadedProfile, profile, true);
        }

    }
}
