/*
 * Reads and writes the tab-separated reference curve files that hold an envelope (one band per row
 * plus tagged metadata lines), and defines the lists of analog signal functions chosen for cycle
 * and spectrum bands. InspectraEnvelopeHolder pairs a module number with an InspectraEnvelope.
 * ParseEnvelopeFile fills that envelope from a file, checks the file against an optional profile,
 * module number and input timebase, and returns a ParseEnvelopReport of what was found and what
 * differed. CreateEnvelopeFile produces text in the same layout the parser reads, and SaveToDisk
 * writes it through a temporary file. The function list classes keep an ordered list of chosen
 * functions that can be cloned, compared and stored in or read from XML.
 */
using cytaRio.Shared.Properties;
using cytaRioServerInterfaces.Shared.Inspectra;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using cytaRio.Shared.Inspectra;
using cytaRioServerInterfaces.Shared;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Holds one envelope together with the module it belongs to; sorting via CompareTo orders by
    /// module number first, then by condition number and name.
    /// </summary>
    public class InspectraEnvelopeHolder : IComparable<InspectraEnvelopeHolder>
    {
        /// <summary>
        /// Filled in place by ParseEnvelopeFile, which clears and overwrites its values rather than
        /// replacing the object.
        /// </summary>
        public InspectraEnvelope Envelope;
        /// <summary>
        /// Parsing can set this to -1 for negative file values, to 0 when the file value is not an
        /// integer, or to the modNr argument when it matches.
        /// </summary>
        public int ModuleNr;

        public InspectraEnvelopeHolder(int moduleNr, InspectraEnvelope envelope)
        {
            ModuleNr = moduleNr;
            Envelope = envelope;
        }

        /// <summary>
        /// Starts with an empty envelope, ready for ParseEnvelopeFile to fill.
        /// </summary>
        public InspectraEnvelopeHolder(int moduleNr)
        {
            ModuleNr = moduleNr;
            Envelope = new InspectraEnvelope();
        }

        /// <summary>
        /// Builds a new holder with the same module number and the result of the envelope's own
        /// Clone.
        /// </summary>
        public InspectraEnvelopeHolder Clone()
        {
            return new InspectraEnvelopeHolder(ModuleNr, Envelope.Clone())
            {
                ModuleNr = ModuleNr
            };
        }

        /// <summary>
        /// Formats as the condition number in parentheses, followed by the name when one is set,
        /// e.g. "(3) Pump" or just "(3)".
        /// </summary>
        public override string ToString()
        {
            string condition = "(" + Envelope.ConditionNumber + ")";
            if (!string.IsNullOrEmpty(Envelope.Name))
                condition += " " + Envelope.Name;
            return condition;
        }

        /// <summary>
        /// true if moduleNr and conditionEnvelope are equal, but not other parameters,
        /// false if moduleNr or condition envelope is different</summary>
        public bool EqualsNotOverride(InspectraEnvelopeHolder other)
        {
            if (ModuleNr != other.ModuleNr)
                return false;
            return Envelope.EqualsNotOverride(other.Envelope);
        }

        /// <summary>
        /// Parses a single reference curve file.
        /// Values are saved directly into the object
        /// </summary>
        public ParseEnvelopReport ParseEnvelopeFile(string fileName, ITeachProfile p = null, int? modNr = null, int? inputTimebase = null)
        {
            // Any exception from opening or reading the file is turned into a report with
            // FileError set to the message, so callers check the report instead of catching. The
            // envelope may then be partly filled, because the internal parser clears it before
            // reading.
            try
            {
                return ParseEnvelopeFileInternal(fileName, p, modNr, inputTimebase);
            }
            catch (Exception ex)
            {
                return new ParseEnvelopReport() { FileError = ex.Message };
            }
        }

        private ParseEnvelopReport ParseEnvelopeFileInternal(string fileName, ITeachProfile p = null, int? modNr = null, int? inputTimebase = null)
        {
            var report = new ParseEnvelopReport();

            // Reset before reading so no values from an earlier parse survive; -1 marks the RMS
            // and averaging counts as not given by the file.
            Envelope.Values.Clear();
            Envelope.LearningInfoDataList.Clear();
            Envelope.RMSOverall = -1.0;
            Envelope.NrAveragesToLearnGoal = -1;
            Envelope.NrAveragesLearned = -1;

            using StreamReader sr = new StreamReader(fileName);

            // The first non-empty line is taken as the column header line.
            string columnsLine = null;
            while (!sr.EndOfStream)
            {
                string l = sr.ReadLine();
                if (!string.IsNullOrEmpty(l))
                {
                    columnsLine = l;
                    break;
                }
            }

            // An empty file returns a report with no presence flags set, so HasNoData and
            // AnyMismatch are true.
            if (columnsLine == null)
                return report;

            string[] columns = columnsLine.Split('\t');
            // Lowercased so the column name tests below do not depend on the case used in the
            // file.
            columns = columns.Select(x => x.ToLowerInvariant()).ToArray();

            // A first field with no letters means the file has no header and starts with data;
            // e.g. "0\t1.5\t1.0\t2.0" gets the default columns number, average, lower, upper, std.
            bool noColumnNames = columns.Length == 0 || !columns[0].Any(x => char.IsLetter(x));

            if (noColumnNames)
                columns = new string[] { "number", "average", "lower", "upper", "std" };
            else if (columns.Length < 3)
            {
                // invalid columns
                return report;
            }

            // A first column of "begin" or "number" marks begin/end bands with a Cycle source, and
            // anything else marks Spectrum. A later "source" line or a matching profile can still
            // change Source.
            Envelope.BeginEndBands = columns[0] == "begin" || columns[0] == "number";
            Envelope.Source = Envelope.BeginEndBands ? EnvelopeSource.Cycle : EnvelopeSource.Spectrum;

            bool valuesFound = false;
            // For a headerless file the header line is itself the first data row, so it is
            // processed once more before any further line is read.
            bool useLine = noColumnNames;
            while (!sr.EndOfStream)
            {
                string line;
                if (useLine)
                {
                    line = columnsLine;
                    useLine = false;
                }
                else
                {
                    line = sr.ReadLine();
                }
                
                // Lines that are empty or hold only tabs are skipped while metadata is read. After
                // the first band row they end the read, so anything after the band block is
                // ignored.
                if (string.IsNullOrEmpty(line.Replace("\t", "")))
                {
                    if (valuesFound)
                        break;
                    continue;
                }

                // handle individual entries
                if (line.StartsWith("signalDuringLearning"))
                {
                    // Needs at least eight fields: tag, name, unit, count, min, max, avg, std. A
                    // number that does not parse leaves that field at its default.
                    string[] p2 = line.Split('\t');
                    if (p2.Length >= 8)
                    {
                        var hsData = new EnvelopeHelpSignalData();
                        Envelope.LearningInfoDataList.Add(hsData);

                        hsData.Name = p2[1];
                        hsData.Unit = p2[2];
                        if (long.TryParse(p2[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out long count))
                            hsData.Count = count;
                        if (double.TryParse(p2[4], NumberStyles.Float, CultureInfo.InvariantCulture, out double min))
                            hsData.Min = min;
                        if (double.TryParse(p2[5], NumberStyles.Float, CultureInfo.InvariantCulture, out double max))
                            hsData.Max = max;
                        if (double.TryParse(p2[6], NumberStyles.Float, CultureInfo.InvariantCulture, out double avg))
                            hsData.Avg = avg;
                        if (double.TryParse(p2[7], NumberStyles.Float, CultureInfo.InvariantCulture, out double std))
                            hsData.Std = std;
                    }
                }
                else if (line.StartsWith("moduleNr"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // A failed parse sets ModuleNr to 0, and any negative value is stored as
                        // -1. A mismatch is flagged only when the caller passed modNr.
                        int.TryParse(elements[1], out ModuleNr);
                        if (ModuleNr < 0)
                            ModuleNr = -1;
                        if (modNr != null && modNr != ModuleNr)
                            report.ModuleNrMismatch = true;
                    }
                }
                else if (line.StartsWith("source"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // A missing or unparsable number parses as 0 and so maps to Spectrum;
                        // every other integer maps to Cycle.
                        int.TryParse(elements[1], out int source);
                        var eSource = source == 0 ? EnvelopeSource.Spectrum : EnvelopeSource.Cycle;

                        if (p != null && p.Source != eSource)
                            report.SourceMismatch = true;

                        Envelope.Source = eSource;
                    }
                }
                else if (line.StartsWith("inputTimebase"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // delivered in [s]
                        int inputTimebase100ns = 0;
                        // The file gives seconds and the envelope stores 100 ns units, e.g. 0.001
                        // s becomes 10000. A zero, negative or unparsable value stores 0 and never
                        // raises a mismatch.
                        double.TryParse(elements[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double inputTimebaseS);
                        if (inputTimebaseS > 0)
                            inputTimebase100ns = (int)(inputTimebaseS * 10_000_000);

                        if (inputTimebase100ns > 0 && inputTimebase != null && inputTimebase != inputTimebase100ns)
                            report.InputTimebaseMismatch = true;
                        Envelope.GenerationInputTimebase = inputTimebase100ns;
                    }
                }
                else if (line.StartsWith("condition"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // A value that is not an integer marks the condition as -1.
                        if (int.TryParse(elements[1], out int cond))
                            Envelope.ConditionNumber = cond;
                        else
                            Envelope.ConditionNumber = -1;
                    }
                }
                else if (line.StartsWith("name"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // Takes only the text up to the next tab; a "name" line with no tab clears
                        // the name.
                        Envelope.Name = elements[1];
                    }
                    else
                    {
                        Envelope.Name = string.Empty;
                    }
                }
                else if (line.StartsWith("profileName"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // Compared only when the profile is a ProfileBase; the file's value is
                        // stored either way.
                        if (p is ProfileBase pb && pb.Name != elements[1])
                            report.ProfileNameMismatch = true;
                        Envelope.ProfileName = elements[1];
                    }
                }
                else if (line.StartsWith("profileHash"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        if (p is ProfileBase pb && pb.GetHashValue() != elements[1])
                            report.ProfileHashMismatch = true;
                        Envelope.ProfileHash = elements[1];
                    }
                }
                else if (line.StartsWith("nrSpectrumsLearned"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        if (int.TryParse(elements[1], out int spec))
                        {
                            // Zero or negative counts become -1; an unparsable value leaves the -1
                            // set at the start.
                            Envelope.NrAveragesLearned = spec <= 0 ? -1 : spec;
                        }
                    }
                }
                else if (line.StartsWith("nrSpectrumsToLearnGoal"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // Missing, unparsable, zero and negative goals all become -1 before being
                        // compared with the profile's FixedNrAverages. For example, a file goal of
                        // 0 against a profile value of 50 raises NrAveragesToLearnGoalMismatch.
                        int specToLearn = 0;
                        if (int.TryParse(elements[1], out int s))
                            specToLearn = s;

                        if (specToLearn <= 0)
                            specToLearn = -1;

                        if (p != null && specToLearn != p.FixedNrAverages)
                            report.NrAveragesToLearnGoalMismatch = true;

                        Envelope.NrAveragesToLearnGoal = specToLearn;
                    }
                }
                else if (line.StartsWith("lastLearningTime"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        Envelope.LastLearningTime = elements[1];
                    }
                    else
                    {
                        Envelope.LastLearningTime = "";
                    }
                }
                else if (line.StartsWith("rmsOverall"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // An unparsable value leaves RMSOverall at the -1 set at the start.
                        if (double.TryParse(elements[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double rmsOverall))
                            Envelope.RMSOverall = rmsOverall;
                    }
                }
                else if (line.StartsWith("exponentialLearningAveragingPercentage"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // Falls back to 10 when the value does not parse. The mismatch is checked
                        // only when the profile uses exponential averaging.
                        double expPerc;
                        if (double.TryParse(elements[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                            expPerc = d;
                        else
                            expPerc = 10;

                        if (p != null && p.LearningAveragingType == InspectraAveragingType.Exponential && p.ExponentialLearningPercentage != expPerc)
                            report.ExponentialLearningPercentageMismatch = true;

                        Envelope.ExponentialLearningAveragingPercentage = expPerc;
                    }
                }
                else if (line.StartsWith("exponentialLearningAveraging"))
                {
                    var elements = line.Split('\t');
                    if (elements.Length > 1)
                    {
                        // Case-insensitive match against "true"; any other text reads as false.
                        // The check compares whether the profile uses exponential averaging with
                        // this flag.
                        bool expAv = elements[1].ToLower() == true.ToString().ToLower();

                        if (p != null && p.LearningAveragingType == InspectraAveragingType.Exponential != expAv)
                            report.ExponentialAveragingMismatch = true;

                        Envelope.ExponentialLearningAveraging = expAv;
                    }
                }
                else // handle complete bands
                {
                    var elements = line.Split('\t');
                    // A row is a band when its field count equals the header's. Without a header,
                    // rows of two to four fields also count. For example, with header "begin end
                    // average lower upper std", a 6-field row is a band but a 5-field row is
                    // ignored.
                    if (columns.Length == elements.Length || (noColumnNames && elements.Length > 1 && elements.Length < columns.Length))
                    {
                        // Presence flags are set once, from the first band row only. Without a
                        // header they follow the field count, so a 3-field row marks average and
                        // lower as present but not upper or std.
                        if (!valuesFound)
                        {
                            valuesFound = true;
                            if (noColumnNames)
                            {
                                report.AveragePresent = elements.Length >= 2;
                                report.LowerPresent = elements.Length >= 3;
                                report.UpperPresent = elements.Length >= 4;
                                report.StdPresent = elements.Length >= 5;
                            }
                            else
                            {
                                report.AveragePresent = columns.Contains("average");
                                report.LowerPresent = columns.Contains("lower");
                                report.UpperPresent = columns.Contains("upper");
                                report.StdPresent = columns.Contains("std");
                            }
                        }

                        // Defaults hold for columns the file lacks: average and std 0, lower at
                        // double.MaxValue and upper at double.MinValue.
                        EnvelopeBand data = new EnvelopeBand();
                        data.AverageValue = 0;
                        data.UpperValue = double.MinValue;
                        data.LowerValue = double.MaxValue;
                        data.StdValue = 0;
                        Envelope.Values.Add(data);

                        // Reads only as many fields as both the row and the header have, so short
                        // headerless rows leave the later values at their defaults.
                        for (int i = 0; i < Math.Min(elements.Length, columns.Length); i++)
                        {
                            string c = columns[i].ToLowerInvariant();
                            string e = elements[i];
                            if (c == "centerfrequency" || c == "center" || c == "begin")
                            {
                                data.CenterOrBegin = e;
                            }
                            else if (c == "deltafrequency" || c == "delta" || c == "end")
                            {
                                data.DeltaOrEnd = e;
                            }
                            else if (c == "number" || c == "time")
                            {
                                // A plain band index gives begin n and end n+1, e.g. "7" becomes
                                // begin "7" and end "8". A non-integer leaves the end empty.
                                data.CenterOrBegin = e;
                                if (int.TryParse(e, out int n))
                                    data.DeltaOrEnd = (n + 1).ToString();
                                else
                                    data.DeltaOrEnd = string.Empty;
                            }
                            else if (c == "average")
                            {
                                if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                                    data.AverageValue = value;
                                continue;
                            }
                            else if (c == "lower")
                            {
                                if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                                    data.LowerValue = value;
                                continue;
                            }
                            else if (c == "upper")
                            {
                                if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                                    data.UpperValue = value;
                            }
                            else if (c == "std")
                            {
                                if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                                    data.StdValue = value;
                            }
                        }
                    }
                }
            }

            // When a profile is given, each setting that did not mismatch is taken from the
            // profile. This also fills settings whose lines were missing from the file.
            if (p is ProfileBase)
            {
                if (!report.SourceMismatch)
                    Envelope.Source = p.Source;
                if (!report.NrAveragesToLearnGoalMismatch)
                    Envelope.NrAveragesToLearnGoal = p.FixedNrAverages;
                if (!report.ExponentialAveragingMismatch)
                    Envelope.ExponentialLearningAveraging = p.LearningAveragingType == InspectraAveragingType.Exponential;
                if (!report.ExponentialLearningPercentageMismatch)
                    Envelope.ExponentialLearningAveragingPercentage = p.ExponentialLearningPercentage;

                if (!report.ProfileHashMismatch)
                    Envelope.ProfileHash = (p as ProfileBase).GetHashValue();
                if (!report.ProfileNameMismatch)
                    Envelope.ProfileName = (p as ProfileBase).Name;
            }

            // The caller's module number and timebase likewise replace the parsed values unless
            // they differed from the file.
            if (modNr != null && !report.ModuleNrMismatch)
                ModuleNr = modNr.Value;
            if (inputTimebase != null && !report.InputTimebaseMismatch)
                Envelope.GenerationInputTimebase = inputTimebase.Value;

            // Caps the learned count at the goal when both are positive, e.g. 120 learned with a
            // goal of 100 is stored as 100.
            if (Envelope.NrAveragesLearned > 0 && Envelope.NrAveragesToLearnGoal > 0)
            {
                if (Envelope.NrAveragesLearned > Envelope.NrAveragesToLearnGoal)
                    Envelope.NrAveragesLearned = Envelope.NrAveragesToLearnGoal;
            }
            
            return report;
        }

        public void SaveToDisk(string fileName)
        {
            string file = CreateEnvelopeFile();

            try
            {
                // Creates the target directory when needed. Write errors are logged and then
                // rethrown to the caller.
                string dir = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // Writing to a temporary file first leaves an existing file unchanged if the write
                // fails; only then is the old file deleted and replaced by the new one.
                string tempFileName = fileName + ".tmp";
                File.WriteAllText(tempFileName, file);
                // replace original file once the new content is written
                if (File.Exists(fileName))
                    File.Delete(fileName);
                File.Move(tempFileName, fileName);
                qualelia.Logging.garroVik.DebugFormat("Learned reference curve was written to disk: " + fileName);
            }
            catch (Exception ex)
            {
                qualelia.Logging.garroVik.Log("Error during saving reference curve to disk: " + fileName, ex);
                throw;
            }
        }

        /// <summary>
        /// Builds the file in the layout ParseEnvelopeFile reads: a header line, two blank lines,
        /// metadata lines, signalDuringLearning lines, then one row per band.
        /// </summary>
        public string CreateEnvelopeFile()
        {
            StringBuilder sb = new StringBuilder();
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;

            // The first header name decides how a re-read sets BeginEndBands: "begin" sets it and
            // "center" clears it.
            if (Envelope.BeginEndBands)
            {
                sb.Append("begin" + "\t" + "end");
            }
            else
            {
                sb.Append("center" + "\t" + "delta");
            }

            sb.Append("\taverage");
            sb.Append("\tlower");
            sb.Append("\tupper");

            // std is not used in exponential learning averaging mode
            if (!Envelope.ExponentialLearningAveraging)
            {
                sb.Append("\tstd");
            }

            sb.AppendLine();

            // The parser skips these blank lines because they come before the first band row.
            sb.AppendLine();

            sb.AppendLine();

            sb.AppendLine("source" + "\t" + (int)Envelope.Source);

            sb.AppendLine("moduleNr" + "\t" + ModuleNr.ToString());
            // Converts the stored 100 ns units back to seconds, e.g. 10000 is written as 0.001.
            sb.AppendLine("inputTimebase" + "\t" + (Envelope.GenerationInputTimebase / 10_000_000.0).ToString(invariantCulture));
            sb.AppendLine("name" + "\t" + Envelope.Name);
            sb.AppendLine("profileName" + "\t" + Envelope.ProfileName);
            sb.AppendLine("profileHash" + "\t" + Envelope.ProfileHash);
            sb.AppendLine("condition" + "\t" + Envelope.ConditionNumber.ToString());
            sb.AppendLine("nrSpectrumsLearned" + "\t" + Envelope.NrAveragesLearned.ToString());
            sb.AppendLine("exponentialLearningAveraging" + "\t" + Envelope.ExponentialLearningAveraging.ToString(CultureInfo.InvariantCulture));
            sb.AppendLine("exponentialLearningAveragingPercentage" + "\t" + Envelope.ExponentialLearningAveragingPercentage.ToString(CultureInfo.InvariantCulture));
            // Goal and last learning time are written only when the learned count is zero or more.
            // Without them, a re-read leaves the goal at -1 unless a profile supplies it.
            if (Envelope.NrAveragesLearned >= 0)
            {
                sb.AppendLine("nrSpectrumsToLearnGoal" + "\t" + Envelope.NrAveragesToLearnGoal.ToString());
                sb.AppendLine("lastLearningTime" + "\t" + Envelope.LastLearningTime);
            }
            sb.AppendLine("rmsOverall" + "\t" + Envelope.RMSOverall.ToString(invariantCulture));

            foreach (var data in Envelope.LearningInfoDataList)
            {
                sb.Append("signalDuringLearning");
                sb.Append('\t');
                sb.Append(data.Name);
                sb.Append('\t');
                sb.Append(data.Unit);
                sb.Append('\t');
                sb.Append(data.Count.ToString(invariantCulture));
                sb.Append('\t');
                sb.Append(data.Min.ToString(invariantCulture));
                sb.Append('\t');
                sb.Append(data.Max.ToString(invariantCulture));
                sb.Append('\t');
                sb.Append(data.Avg.ToString(invariantCulture));
                sb.Append('\t');
                sb.Append(data.Std.ToString(invariantCulture));
                sb.AppendLine();
            }

            // Null bands are skipped. Each row has as many fields as the header (five in
            // exponential mode, otherwise six), so the parser accepts it as a band row.
            for (int i = 0; i < Envelope.Values.Count; i++)
            {
                var band = Envelope.Values[i];
                if (band != null)
                {
                    sb.Append(band.CenterOrBegin);
                    sb.Append('\t');
                    sb.Append(band.DeltaOrEnd);
                    sb.Append('\t');
                    sb.Append(band.AverageValue.ToString(invariantCulture));
                    sb.Append('\t');
                    sb.Append(band.LowerValue.ToString(invariantCulture));
                    sb.Append('\t');
                    sb.Append(band.UpperValue.ToString(invariantCulture));

                    // std is not used in exponential learning averaging mode
                    if (!Envelope.ExponentialLearningAveraging)
                    {
                        sb.Append('\t');
                        sb.Append(band.StdValue.ToString(invariantCulture));
                    }

                   sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// returns name of the reference curve file, 
        /// using the passed condition number and profile hash
        /// </summary>
        public static string GetFileName(int conditionNumber, string profileHash)
        {
            // Combines condition number and profile hash, e.g. 3 and "abc" give "3_abc.txt".
            return conditionNumber + "_" + profileHash + ".txt";
        }

        /// <summary>
        /// Orders by module number first. Envelopes that EqualsNotOverride treats as equal compare
        /// as 0; otherwise condition number, then name, and finally the holders' hash codes decide.
        /// </summary>
        public int CompareTo(InspectraEnvelopeHolder other)
        {
            if (ModuleNr != other.ModuleNr)
                return ModuleNr.CompareTo(other.ModuleNr);

            if (Envelope.EqualsNotOverride(other.Envelope))
                return 0;

            if (Envelope.ConditionNumber != other.Envelope.ConditionNumber)
                return Envelope.ConditionNumber.CompareTo(other.Envelope.ConditionNumber);

            if (Envelope.Name != other.Envelope.Name)
                return Envelope.Name.CompareTo(other.Envelope.Name);

            return GetHashCode().CompareTo(other.GetHashCode());
        }

        /// <summary>
        /// Result of ParseEnvelopeFile: which value columns were found and which file settings
        /// differ from the profile or caller arguments.
        /// </summary>
        public class ParseEnvelopReport
        {
            public string FileError = string.Empty;
            /// <summary>
            /// True when no band row was read, for example a file with a header and metadata but no
            /// matching rows.
            /// </summary>
            public bool HasNoData => !LowerPresent && !UpperPresent && !AveragePresent && !StdPresent;
            public bool LowerPresent;
            public bool UpperPresent;
            public bool AveragePresent;
            public bool StdPresent;
            public bool ModuleNrMismatch;
            public bool InputTimebaseMismatch;
            public bool SourceMismatch;
            public bool ExponentialAveragingMismatch;
            public bool ExponentialLearningPercentageMismatch;
            public bool ProfileHashMismatch;
            public bool ProfileNameMismatch;
            public bool NrAveragesToLearnGoalMismatch;

            /// <summary>
            /// Any read error, missing band data or single mismatch makes this true.
            /// </summary>
            public bool AnyMismatch => !string.IsNullOrEmpty(FileError) || HasNoData
                || ModuleNrMismatch || InputTimebaseMismatch || SourceMismatch
                || ExponentialAveragingMismatch || ExponentialLearningPercentageMismatch
                || ProfileHashMismatch || ProfileNameMismatch || NrAveragesToLearnGoalMismatch;
        }
    }

    /// <summary>
    /// Ordered list of chosen signal functions. Each subclass supplies the functions that can be
    /// offered and a default selection made in its constructor.
    /// </summary>
    [Serializable]
    public abstract class InspectraAnalogFunctionList
    {
        public abstract InspectraAnalogFunctionList Clone();
        protected List<InspectraAnalogSignalFunction> chosenFunctions = new List<InspectraAnalogSignalFunction>();

        protected InspectraAnalogFunctionList()
        { }

        public List<InspectraAnalogSignalFunction> ChosenFunctions
        {
            get { return chosenFunctions; }
            set { chosenFunctions = value; }
        }

        /// <summary>
        /// Builds a new list on each call, leaving out Invalid entries and keeping the order.
        /// </summary>
        public List<InspectraAnalogSignalFunction> ValidChosenFunctions
        {
            get
            {
                List<InspectraAnalogSignalFunction> functions = new List<InspectraAnalogSignalFunction>();
                foreach (var func in ChosenFunctions)
                {
                    if (func != InspectraAnalogSignalFunction.Invalid)
                        functions.Add(func);
                }
                return functions;
            }
        }

        /// <summary>
        /// Joins the display names with ", ", e.g. "Peak, RMSFreq". An empty selection shows the
        /// localized None text in angle brackets.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < chosenFunctions.Count; ++i)
            {
                if (i > 0)
                    sb.Append(", ");
                sb.Append(EnumUtilityShared.GetStringByEnum(chosenFunctions[i]));
            }

            string ret = sb.ToString();
            if (string.IsNullOrEmpty(ret))
                ret = "<" + Resources.None + ">";
            return ret;
        }

        public abstract List<InspectraAnalogSignalFunction> GetAvailableFunctions();

        /// <summary>
        /// Order-sensitive: the same functions in a different order are not equal.
        /// </summary>
        public bool EqualsNotOverride(InspectraAnalogFunctionList l)
        {
            if (chosenFunctions.Count != l.ChosenFunctions.Count)
                return false;
            for (int i = 0; i < chosenFunctions.Count; ++i)
            {
                if (chosenFunctions[i] != l.ChosenFunctions[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Adds one child element named xmlName, holding one Function element per chosen function
        /// with its integer value. Nothing is written when the element has no owner document.
        /// </summary>
        public void SaveToXml(XmlElement calculationPropertiesEl, string xmlName)
        {
            var el = calculationPropertiesEl.OwnerDocument?.CreateElement(xmlName);
            if (el == null)
                return;
            calculationPropertiesEl.AppendChild(el);

            for (int i = 0; i < chosenFunctions.Count; ++i)
            {
                XmlHelper.AddElement(el, "Function", (int)chosenFunctions[i]);
            }
        }

        /// <summary>
        /// The current selection is cleared only when the named element exists; otherwise it is
        /// kept unchanged.
        /// </summary>
        public void LoadFromXml(XmlNode calculationPropertiesEl, string xmlName)
        {
            var el = calculationPropertiesEl[xmlName];
            if (el == null)
                return;

            chosenFunctions.Clear();

            // Functions are read back in document order, so the order written by SaveToXml is
            // restored and EqualsNotOverride can match.
            var functions = el.SelectNodes("child::Function");
            if (functions != null)
            {
                foreach (XmlNode function in functions)
                {
                    // Text that is not an integer is skipped. Any integer is cast to the enum
                    // whether or not it names a defined member.
                    if (int.TryParse(function.InnerText, out var funcInt))
                    {
                        chosenFunctions.Add((InspectraAnalogSignalFunction)funcInt);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Function list for cycle bands; CycleMinimum, CycleMaximum and CycleAverage are chosen by
    /// default.
    /// </summary>
    [Serializable]
    public class CycleBandFunctionList : InspectraAnalogFunctionList
    {
        /// <summary>
        /// Built once by the static constructor and shared by all instances.
        /// </summary>
        protected static List<InspectraAnalogSignalFunction> availableFunctions;

        static CycleBandFunctionList()
        {
            availableFunctions = new List<InspectraAnalogSignalFunction>();
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleMinimum);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleMinimumPosition);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleMaximum);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleMaximumPosition);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleAverage);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleRMS);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleStandardDeviation);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleMinMaxRange);
            availableFunctions.Add(InspectraAnalogSignalFunction.CycleChange);
        }

        public CycleBandFunctionList()
        {
            chosenFunctions.Add(InspectraAnalogSignalFunction.CycleMinimum);
            chosenFunctions.Add(InspectraAnalogSignalFunction.CycleMaximum);
            chosenFunctions.Add(InspectraAnalogSignalFunction.CycleAverage);
        }

        /// <summary>
        /// The constructor adds the default functions, so the copy is cleared before the source
        /// selection is copied into it.
        /// </summary>
        public override InspectraAnalogFunctionList Clone()
        {
            CycleBandFunctionList l = new CycleBandFunctionList();
            l.chosenFunctions.Clear();
            l.chosenFunctions.AddRange(chosenFunctions);
            return l;
        }

        /// <summary>
        /// Returns the shared static list itself, so any change a caller makes to it is seen by
        /// every instance.
        /// </summary>
        public static List<InspectraAnalogSignalFunction> GetAvailableFunctionsStatic()
        {
            return availableFunctions;
        }

        public override List<InspectraAnalogSignalFunction> GetAvailableFunctions()
        {
            return GetAvailableFunctionsStatic();
        }
    }

    /// <summary>
    /// Function list for spectrum bands; Peak, PeakFrequency and RMSFreq are chosen by default.
    /// </summary>
    [Serializable]
    public class SpectrumBandFunctionList : InspectraAnalogFunctionList 
    {
        protected static List<InspectraAnalogSignalFunction> availableFunctions;

        static SpectrumBandFunctionList()
        {
            availableFunctions = new List<InspectraAnalogSignalFunction>();
            availableFunctions.Add(InspectraAnalogSignalFunction.Peak);
            availableFunctions.Add(InspectraAnalogSignalFunction.PeakFrequency);
            availableFunctions.Add(InspectraAnalogSignalFunction.RMSFreq);
            availableFunctions.Add(InspectraAnalogSignalFunction.PeakPhaseFreq);
            availableFunctions.Add(InspectraAnalogSignalFunction.CrestFreq);
        }

        public SpectrumBandFunctionList()
        {
            chosenFunctions.Add(InspectraAnalogSignalFunction.Peak);
            chosenFunctions.Add(InspectraAnalogSignalFunction.PeakFrequency);
            chosenFunctions.Add(InspectraAnalogSignalFunction.RMSFreq);
        }

        /// <summary>
        /// Clears the defaults added by the constructor before copying, as in the cycle list.
        /// </summary>
        public override InspectraAnalogFunctionList Clone()
        {
            SpectrumBandFunctionList l = new SpectrumBandFunctionList();
            l.chosenFunctions.Clear();
            l.chosenFunctions.AddRange(chosenFunctions);
            return l;
        }

        /// <summary>
        /// Like the cycle list, returns the one shared static list rather than a copy.
        /// </summary>
        public static List<InspectraAnalogSignalFunction> GetAvailableFunctionsStatic()
        {
            return availableFunctions;
        }

        public override List<InspectraAnalogSignalFunction> GetAvailableFunctions()
        {
            return GetAvailableFunctionsStatic();
        }
    }
}
