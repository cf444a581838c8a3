/*
 * Generates harmonic bands or markers from a base element: the user picks how many lower and upper
 * harmonics to make, whether to use even, odd or both orders, and a name template with
 * %-placeholders. GenerateBands and GenerateMarkers get the signed harmonic orders from
 * GetHarmonics, build a name with GetName and an expression for each order, and insert the results
 * into the profile. Each run's inserted elements are pushed as one batch onto a history list, and
 * the Undo methods pop and remove the newest batch. The constructor loads the settings through
 * AppProfiler, and SaveToRegistry writes them back. Any edit to the inputs raises
 * ConfigurationChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using qualelia.Utilities.Interfaces;
using qualelia.Utility;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.Controls.BMWizard
{
    internal partial class BMWizardHarmonicControl : UserControl, IInspectraGenerate, ISaveToRegistry
    {
        private const string RegistrySection = "HarmonicBandWizard";
        private const string RegistryType = "Type";
        private const string RegistryName = "Name";
        private const string RegistryUpperHarmonics = "UpperHarmonics";
        private const string RegistryLowerHarmonics = "LowerHarmonics";

        /// <summary>
        /// One entry per generation run, holding only the elements the profile accepted; the last
        /// entry is the batch the Undo methods act on.
        /// </summary>
        private readonly List<List<CInspectraBand>> generatedBandsHistory;
        private readonly List<List<CInspectraMarker>> generatedMarkersHistory;

        /// <summary>
        /// Four entries fixed by the static constructor; GetName switches on each entry's Index, so
        /// indices 0 to 3 must keep their meanings.
        /// </summary>
        private static readonly Placeholder[] Placeholders;
        private static readonly string bandNameTooltipText;

        public event EventHandler ConfigurationChanged;
        public event EventHandler BandsInProfileChanged;
        public event EventHandler MarkersInProfileChanged;
        public event ChangeInsertPositionHandler ChangeInsertPosition;

        /// <summary>
        /// LoadFromRegistry runs last so saved values override the defaults set above; the name
        /// template set here is kept unless a stored name replaces it.
        /// </summary>
        internal BMWizardHarmonicControl()
        {
            InitializeComponent();

            // DropDownList stops free text, so GetCurrentType and SaveToRegistry only ever compare
            // against the three resource strings added here.
            comboType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboType.Items.Add(Resources.Both);
            comboType.Items.Add(Resources.Even);
            comboType.Items.Add(Resources.Odd);
            comboType.SelectedItem = Resources.Both;

            // Both counts allow 0 to 32; 0 turns off that side of the harmonic list.
            udUpper.Maximum = 32;
            udUpper.Minimum = 0;
            udUpper.DecimalPlaces = 0;
            udUpper.Value = 1;

            udLower.Maximum = 32;
            udLower.Minimum = 0;
            udLower.DecimalPlaces = 0;
            udLower.Value = 1;

            generatedBandsHistory = new List<List<CInspectraBand>>();
            generatedMarkersHistory = new List<List<CInspectraMarker>>();

            lbNbLower.TabIndex = 0;
            udLower.TabIndex = 1;
            lbNbUpper.TabIndex = 2;
            udUpper.TabIndex = 3;
            lbType.TabIndex = 4;
            comboType.TabIndex = 5;
            lbName.TabIndex = 6;
            tbName.TabIndex = 7;

            char placeholderChar = '%';
            // The default template puts placeholder 0 and placeholder 3 around an underscore, for
            // example "B_4" for base name "B" and harmonic 4.
            tbName.Text = placeholderChar + Placeholders[0].Abbreviation + "_" + placeholderChar + Placeholders[3].Abbreviation;

            LoadFromRegistry();
        }

        static BMWizardHarmonicControl()
        {
            Placeholders = new Placeholder[4];
            // The resource texts hold "\r\n" as literal backslash sequences, and Replace turns
            // them into real line breaks before the text reaches the tooltip.
            Placeholders[0] = new Placeholder(0, "name",
                Resources.NamePlaceholderShortComment.Replace("\\r\\n", "\r\n"),
                Resources.NamePlaceholderLongComment.Replace("\\r\\n", "\r\n"));
            Placeholders[1] = new Placeholder(1, "number",
                Resources.NumberPlaceholderShortComment.Replace("\\r\\n", "\r\n"),
                Resources.NumberPlaceholderLongComment.Replace("\\r\\n", "\r\n"));
            Placeholders[2] = new Placeholder(2, "ul",
                Resources.UpperLowerHarmonicPlaceholderShortComment.Replace("\\r\\n", "\r\n"),
                Resources.UpperLowerHarmonicPlaceholderLongComment.Replace("\\r\\n", "\r\n"));
            Placeholders[3] = new Placeholder(3, "factor",
                Resources.FactorHarmonicPlaceholderShortComment.Replace("\\r\\n", "\r\n"),
                Resources.FactorHarmonicPlaceholderLongComment.Replace("\\r\\n", "\r\n"));

            bandNameTooltipText = Resources.Parameters + ":\n";
            // The flag puts "\n" only between entries, so the tooltip has no blank line at the
            // start or end.
            bool first = true;
            foreach (Placeholder placeholder in Placeholders)
            {
                if (first)
                    first = false;
                else
                    bandNameTooltipText += "\n";
                bandNameTooltipText += "%" + placeholder.Abbreviation + ": " + placeholder.ShortComment;
            }
        }

        private InternalType GetCurrentType()
        {
            // Any selection other than Both or Even, including none, is treated as Odd.
            if (comboType.SelectedItem as string == Resources.Both)
                return InternalType.Both;
            if (comboType.SelectedItem as string == Resources.Even)
                return InternalType.Even;
            return InternalType.Odd;
        }

        /// <summary>
        /// Returns the lower orders as negative numbers first, then the upper orders as positive
        /// numbers; order 1 is never produced. With lower 2 and upper 3: Both (step 1) gives
        /// -2,-3,2,3,4; Even (step 2) gives -2,-4,2,4,6; Odd (step 2, offset 1) gives -3,-5,3,5,7.
        /// </summary>
        private List<int> GetHarmonics()
        {
            List<int> harmonics = new List<int>();
            InternalType type = GetCurrentType();
            int oddOffset = type == InternalType.Odd ? 1 : 0;
            int step = type == InternalType.Both ? 1 : 2;

            // The bound is step times the count, so the loop runs exactly count times whatever the
            // step is.
            for (int i = 0; i < step * udLower.Value; i += step)
                harmonics.Add(-i - 2 - oddOffset);
            for (int i = 0; i < step * udUpper.Value; i += step)
                harmonics.Add(i + 2 + oddOffset);

            return harmonics;
        }

        public void GenerateBands(InspectraProfileWithMarkersAndBands profile, IConfig config, CInspectraBand baseBand, CInspectraBand insertionBand, out int nbInsertedBands)
        {
            List<int> harmonics = GetHarmonics();
            // -1 means the bands were appended at the end, and then placeholder numbers are not
            // shifted below.
            int insertionNumber = insertionBand == null ? -1 : insertionBand.Number;
            List<CInspectraBand> generatedBands = new List<CInspectraBand>();
            nbInsertedBands = 0;

            foreach (int harmonic in harmonics)
            {
                string bandName = GetName(baseBand, harmonic, tbName.Text);
                // updatePlaceholders is false for each band; placeholder numbers are shifted once
                // after the loop instead of once per band.
                CInspectraBand band = GenerateBand(bandName, harmonic, baseBand, insertionBand, profile, false, config);
                if (band != null)
                {
                    generatedBands.Add(band);
                    nbInsertedBands++;
                }
            }

            // The batch is recorded even when it is empty, so an undo can pop a run that inserted
            // nothing.
            generatedBandsHistory.Add(generatedBands);

            // Shifts by the number of bands actually inserted, so rejected bands do not count
            // toward the shift.
            if (insertionNumber >= 0)
                profile.IncreaseBandNumberOfPlaceholders(config, insertionNumber, nbInsertedBands);

            // Subscribers get null for both sender and event args.
            BandsInProfileChanged?.Invoke(null, null);
        }

        public CInspectraBand GenerateBand(string bandName, int harmonic, CInspectraBand baseBand, CInspectraBand insertionBand, InspectraProfileWithMarkersAndBands profile, bool updatePlaceholders, IConfig config)
        {
            // Positive harmonics use the operator at index 0 of FunctionTable.Operators and
            // negative ones the operator at index 1; the factor is always the absolute value. For
            // harmonic -3 the suffix is operator 1 followed by "3".
            string operatorName = harmonic > 0
                ? ((PluginFunctionInfo)FunctionTable.Operators[0]).Name
                : ((PluginFunctionInfo)FunctionTable.Operators[1]).Name;
            string factor = Math.Abs(harmonic).ToString();
            string factorExpression = operatorName + factor;

            CInspectraBand band = new CInspectraBand();
            band.EventMode = profile.EventMode;
            // With no insertion band the new band is numbered after the last existing one;
            // otherwise it takes the insertion band's number.
            band.Number = insertionBand == null ? profile.ProfileBands.Count : insertionBand.Number;
            band.BandName = bandName;
            band.IsUsed = baseBand.IsUsed;
            // The center is the bracketed placeholder for the base band's center with the operator
            // and factor appended, so it follows later changes to the base band.
            band.CenterExpressionInfo.Expression = PlaceholderDefinition.GetPlaceholderStringWithBrackets(
                BandPlaceholderDefinition.GetBandId(baseBand.Number, baseBand.BandName, profile.ProfileType, SpecialPlaceholderType.Center, true)) + factorExpression;
            // The delta refers to the base band's delta with no factor, so every harmonic band has
            // the same width as its base.
            band.DeltaExpressionInfo.Expression = PlaceholderDefinition.GetPlaceholderStringWithBrackets(
                BandPlaceholderDefinition.GetBandId(baseBand.Number, baseBand.BandName, profile.ProfileType, SpecialPlaceholderType.Delta, true));

            // A rejected insert returns null, and the caller leaves that band out of the batch and
            // out of the count.
            if (profile.InsertBand(band, updatePlaceholders, config))
                return band;
            return null;
        }

        public void GenerateMarkers(InspectraProfileWithMarkersAndBands profile, IConfig config, CInspectraMarker baseMarker, CInspectraMarker insertionMarker, out int nbInsertedMarkers)
        {
            List<int> harmonics = GetHarmonics();
            int insertionNumber = insertionMarker == null ? -1 : insertionMarker.MarkerNumber;
            List<CInspectraMarker> generatedMarkers = new List<CInspectraMarker>();
            nbInsertedMarkers = 0;

            foreach (int harmonic in harmonics)
            {
                string markerName = GetName(baseMarker, harmonic, tbName.Text);
                CInspectraMarker marker = GenerateMarker(markerName, harmonic, baseMarker, insertionMarker, profile, false, config);
                if (marker != null)
                {
                    generatedMarkers.Add(marker);
                    nbInsertedMarkers++;
                }
            }

            generatedMarkersHistory.Add(generatedMarkers);

            if (insertionNumber >= 0)
                profile.IncreaseMarkerNumberOfPlaceholders(config, insertionNumber, nbInsertedMarkers);

            MarkersInProfileChanged?.Invoke(null, null);
        }

        /// <summary>
        /// Works like GenerateBand but for a marker: it sets no EventMode and no delta, and only
        /// the center expression carries the factor.
        /// </summary>
        public CInspectraMarker GenerateMarker(string markerName, int harmonic, CInspectraMarker baseMarker, CInspectraMarker insertionMarker, InspectraProfileWithMarkersAndBands profile, bool updatePlaceholders, IConfig config)
        {
            string operatorName = harmonic > 0
                ? ((PluginFunctionInfo)FunctionTable.Operators[0]).Name
                : ((PluginFunctionInfo)FunctionTable.Operators[1]).Name;
            string factor = Math.Abs(harmonic).ToString();
            string factorExpression = operatorName + factor;

            CInspectraMarker marker = new CInspectraMarker();
            marker.MarkerNumber = insertionMarker == null ? profile.ProfileMarkers.Count : insertionMarker.MarkerNumber;
            marker.MarkerName = markerName;
            marker.IsUsed = baseMarker.IsUsed;
            marker.CenterExpressionInfo.Expression = PlaceholderDefinition.GetPlaceholderStringWithBrackets(
                MarkerPlaceholderDefinition.GetCenterMarkerId(baseMarker.MarkerNumber, baseMarker.MarkerName, profile.ProfileType, true)) + factorExpression;

            if (profile.InsertMarker(marker, updatePlaceholders, config))
                return marker;
            return null;
        }

        /// <summary>
        /// Fills each placeholder in the template from the base element and the signed harmonic.
        /// With template "%name_%factor" and base name "B", harmonic 4 gives "B_4" and harmonic -3
        /// gives "B_1/3".
        /// </summary>
        private static string GetName(INameAndNumber baseElement, int harmonicSigned, string newElementNameWithPlaceholders)
        {
            string result = newElementNameWithPlaceholders;
            List<PlaceholderInstance> instances = PlaceholderInstance.ParseStringWithPlaceholders(newElementNameWithPlaceholders, Placeholders, '%', null);

            // Placeholders are replaced from last to first so that a replacement of a different
            // length does not move the StartIndex of those still to be handled.
            for (int i = instances.Count - 1; i >= 0; i--)
            {
                PlaceholderInstance instance = instances[i];
                result = result.Remove(instance.StartIndex, instance.Length);

                // A placeholder index not handled below gets an empty replacement, so it is simply
                // removed from the name.
                string replacement = string.Empty;
                switch (instance.Placeholder.Index)
                {
                    case 0:
                        // When the base element has no name, its number is used instead.
                        replacement = !string.IsNullOrEmpty(baseElement.Name) ? baseElement.Name : baseElement.Number.ToString();
                        break;
                    case 1:
                        replacement = baseElement.Number.ToString();
                        break;
                    case 2:
                        replacement = harmonicSigned > 0 ? Resources.Upper : Resources.Lower;
                        break;
                    case 3:
                        replacement = harmonicSigned > 0 ? harmonicSigned.ToString() : "1/" + Math.Abs(harmonicSigned).ToString();
                        break;
                }

                result = result.Insert(instance.StartIndex, replacement);
            }

            return result;
        }

        public void ResetUndoHistory()
        {
            generatedBandsHistory.Clear();
            generatedMarkersHistory.Clear();
        }

        /// <summary>
        /// Removes the elements of the newest batch that are still in the profile, then shifts the
        /// placeholder numbers above the highest removed number down by the count removed. The
        /// batch is popped even if none of its bands remain.
        /// </summary>
        public void UndoBands(InspectraProfileWithMarkersAndBands profile, IConfig config)
        {
            if (generatedBandsHistory.Count <= 0)
                return;

            List<CInspectraBand> lastGenerated = generatedBandsHistory[generatedBandsHistory.Count - 1];
            int maxNumber = -1;
            int removedCount = 0;
            int firstIndex = -1;

            foreach (CInspectraBand band in lastGenerated)
            {
                int index = profile.ProfileBands.IndexOf(band);
                // IndexOf matches by Equals; the reference check makes sure the object found is
                // the band this control generated, not an equal one.
                if (index >= 0 && ReferenceEquals(band, profile.ProfileBands[index]))
                {
                    if (firstIndex < 0)
                        firstIndex = index;
                    if (band.Number > maxNumber)
                        maxNumber = band.Number;
                    removedCount++;
                    // The index and number are read before RemoveBand, because removal can change
                    // both for later bands.
                    profile.RemoveBand(band.Number, false, config);
                }
            }

            generatedBandsHistory.RemoveAt(generatedBandsHistory.Count - 1);
            // If nothing was removed, maxNumber stays -1, so the call gets start 0 and count 0.
            profile.DecreaseBandNumberOfPlaceholders(config, maxNumber + 1, removedCount);

            // The insert position moves back to where the first removed band was, but only if that
            // index still exists after removal.
            if (firstIndex >= 0 && firstIndex < profile.ProfileBands.Count)
                ChangeInsertPosition?.Invoke(firstIndex);

            BandsInProfileChanged?.Invoke(null, null);
        }

        /// <summary>
        /// True only if at least one band of the newest batch is still in the profile by reference;
        /// older batches are not looked at.
        /// </summary>
        public bool CanUndoBands(InspectraProfileWithMarkersAndBands profile)
        {
            if (generatedBandsHistory.Count > 0)
            {
                foreach (CInspectraBand band in generatedBandsHistory[generatedBandsHistory.Count - 1])
                {
                    int index = profile.ProfileBands.IndexOf(band);
                    if (index >= 0 && ReferenceEquals(band, profile.ProfileBands[index]))
                        return true;
                }
            }
            return false;
        }

        public void UndoMarkers(InspectraProfileWithMarkersAndBands profile, IConfig config)
        {
            if (generatedMarkersHistory.Count <= 0)
                return;

            List<CInspectraMarker> lastGenerated = generatedMarkersHistory[generatedMarkersHistory.Count - 1];
            int maxNumber = -1;
            int removedCount = 0;
            int firstIndex = -1;

            foreach (CInspectraMarker marker in lastGenerated)
            {
                // Unlike UndoBands, presence is checked with Contains alone, with no
                // reference-equality check.
                if (profile.ProfileMarkers.Contains(marker))
                {
                    if (firstIndex < 0)
                        firstIndex = profile.ProfileMarkers.IndexOf(marker);
                    if (marker.MarkerNumber > maxNumber)
                        maxNumber = marker.MarkerNumber;
                    removedCount++;
                    profile.RemoveMarker(marker.MarkerNumber, false, config);
                }
            }

            generatedMarkersHistory.RemoveAt(generatedMarkersHistory.Count - 1);
            profile.DecreaseMarkerNumberOfPlaceholders(config, maxNumber + 1, removedCount);

            if (firstIndex >= 0 && firstIndex < profile.ProfileMarkers.Count)
                ChangeInsertPosition?.Invoke(firstIndex);

            MarkersInProfileChanged?.Invoke(null, null);
        }

        public bool CanUndoMarkers(InspectraProfileWithMarkersAndBands profile)
        {
            if (generatedMarkersHistory.Count > 0)
            {
                foreach (CInspectraMarker marker in generatedMarkersHistory[generatedMarkersHistory.Count - 1])
                {
                    int index = profile.ProfileMarkers.IndexOf(marker);
                    if (index >= 0 && ReferenceEquals(marker, profile.ProfileMarkers[index]))
                        return true;
                }
            }
            return false;
        }

        public void SaveToRegistry()
        {
            IProfiler profiler = AppProfiler.Instance;

            // The stored codes 0, 1 and 2 match the values of InternalType Even, Odd and Both;
            // LoadFromRegistry reads them back with the same mapping.
            if (comboType.SelectedItem as string == Resources.Both)
                profiler.WriteProfileInt(RegistrySection, RegistryType, 2);
            else if (comboType.SelectedItem as string == Resources.Even)
                profiler.WriteProfileInt(RegistrySection, RegistryType, 0);
            else if (comboType.SelectedItem as string == Resources.Odd)
                profiler.WriteProfileInt(RegistrySection, RegistryType, 1);

            profiler.WriteProfileString(RegistrySection, RegistryName, tbName.Text);
            profiler.WriteProfileInt(RegistrySection, RegistryUpperHarmonics, (int)udUpper.Value);
            profiler.WriteProfileInt(RegistrySection, RegistryLowerHarmonics, (int)udLower.Value);
        }

        private void LoadFromRegistry()
        {
            IProfiler profiler = AppProfiler.Instance;

            // -1 is the value for a missing entry; it and any other unknown code leave the type
            // selected by the constructor in place.
            int type = profiler.ReadProfileInt(RegistrySection, RegistryType, -1);
            if (type == 2)
                comboType.SelectedItem = Resources.Both;
            else if (type == 0)
                comboType.SelectedItem = Resources.Even;
            else if (type == 1)
                comboType.SelectedItem = Resources.Odd;

            // The template set in the constructor is the fallback, so a missing entry keeps
            // "%name_%factor"-style defaults.
            string defaultName = tbName.Text;
            tbName.Text = profiler.ReadProfileString(RegistrySection, RegistryName, defaultName);
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
            // the stored counts must lie between 0 and 32.
            udUpper.Value = profiler.ReadProfileInt(RegistrySection, RegistryUpperHarmonics, 1);
            udLower.Value = profiler.ReadProfileInt(RegistrySection, RegistryLowerHarmonics, 1);
        }

        /// <summary>
        /// Counts the elements one generation will try to insert.
        /// </summary>
        public int GetNumberOfBands()
        {
            // Equals the length of the list from GetHarmonics, since each count adds exactly that
            // many orders; elements the profile rejects are still counted here.
            return (int)udUpper.Value + (int)udLower.Value;
        }

        /// <summary>
        /// Markers use the same counts as bands, so the two totals are always the same.
        /// </summary>
        public int GetNumberOfMarkers()
        {
            return GetNumberOfBands();
        }

        private void udLower_ValueChanged(object sender, EventArgs e)
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void udUpper_ValueChanged(object sender, EventArgs e)
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        private void tbName_Enter(object sender, EventArgs e)
        {
            if (sender is Control control)
            {
                // Left and Bottom are in the parent's coordinates, so the point goes through the
                // parent to screen coordinates and then into this control's coordinates, which
                // ToolTip.Show needs.
                Point location = PointToClient(control.Parent.PointToScreen(new Point(control.Left, control.Bottom)));
                // The tooltip is placed 10 pixels below the text box so it does not cover the text
                // being typed.
                Point tooltipLocation = new Point(location.X, location.Y + 10);
                ttFormatHelp.Show(bandNameTooltipText, this, tooltipLocation);
            }
        }

        /// <summary>
        /// The numeric values are the codes SaveToRegistry and LoadFromRegistry store.
        /// </summary>
        internal enum InternalType
        {
            Even = 0,
            Odd = 1,
            Both = 2,
        }
    }
}
