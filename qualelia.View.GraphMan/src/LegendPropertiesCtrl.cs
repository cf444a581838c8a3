/*
 * Edits the legend and tooltip settings of a PrefGraphMan, which is either a preferences object or
 * the Config of a GraphManager. LoadDatasource stores that object in config and copies its values
 * into the controls. SaveDatasource writes the controls back into the same object and, for a graph
 * whose caller asks for it, replaces the matching global Preferences entry with a clone.
 * UpdateEnabled lets each legend format's inputs be edited only while that format's radio button
 * is checked. LoadDatasource must run before SaveDatasource, because config is null until then.
 * The TextSignal legend format is kept out of preferences: loading a preferences object resets it,
 * and UpdatePreferences substitutes the previous preference format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.GraphMan.Common;
using qualelia.View.Properties;
using qualelia.View.Utility;
using qualelia.Utilities.Forms;

namespace qualelia.View.GraphMan
{
    internal partial class LegendPropertiesCtrl : UserControl, IViewPropertiesNode, IViewPreferencesNodeWithHelp
    {
        /// <summary>
        /// Channel tree that takes the place of the designer's placeholder combo box at run time;
        /// in TextSignal mode it supplies the signal whose text is shown as the legend.
        /// </summary>
        private readonly ChannelTreeCombobox customLegendTextSignalTree;
        /// <summary>
        /// Set by LoadDatasource; SaveDatasource writes the edits straight into this same object.
        /// </summary>
        private PrefGraphMan config;
        /// <summary>
        /// True when config came from preferences; SaveDatasource then stops after writing config.
        /// </summary>
        private bool bPreferences;

        public LegendPropertiesCtrl(IViewHost host, int providerId)
        {
            InitializeComponent();
            Nodes = new List<IViewPreferencesNode>();
            // The tree only lists signals and starts with no channel selected.
            customLegendTextSignalTree = ChannelTreeCombobox.ReplaceControl(cbLegendTextSignalPlaceholderDummy, ChannelTreeFilter.Signal, string.Empty, host);
            if (providerId == -3)
                customLegendTextSignalTree.UseParentHostAsFallback = true;
            if (customLegendTextSignalTree.Tree is IChannelTree2 tree)
            {
                // Provider choice: GraphManager.HdProviderId gives HD only, 0 gives local files
                // only, and any other id gives both. This only applies when the tree implements
                // IChannelTree2.
                if (providerId == GraphManager.HdProviderId)
                    tree.Providers = DataProviderType.HD;
                else if (providerId == 0)
                    tree.Providers = DataProviderType.LocalFile;
                else
                    tree.Providers = DataProviderType.LocalFile | DataProviderType.HD;
            }

            // Item order matters: LoadDatasource and SaveDatasource cast LegendStyle to and from
            // the selected index, and index 1 shows the opacity panel.
            cbLegendStyle.Items.Add(Properties.Resources.LegendTransparent);
            cbLegendStyle.Items.Add(Properties.Resources.LegendOpaque);
            cbLegendStyle.Items.Add(Properties.Resources.LegendInvisible);

            // Called directly with a null sender to set the initial enabled states before any data
            // is loaded.
            RadioCheckedChanged(null, EventArgs.Empty);
            CustomTooltipCheckedChanged(null, EventArgs.Empty);

            btDigitalColor.Left = ckDigitalColor.Right + 6;
            AutoSelectionHelper.Register(this.Controls);

            ttFormatHelp.SetToolTip(spPrecision, Resources.PrecisionExplanation);
            ttFormatHelp.SetToolTip(spWidth, Resources.WidthExplanation);
            ttFormatHelp.SetToolTip(cbShowLeadingZeros, Resources.ShowLeadingZerosExplanation);
        }

        private void RadioCheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        /// <summary>
        /// Example: with rbLegendNameValueCustomFormat checked, precision, width and leading zeros
        /// become editable, while the custom text box and the signal tree are disabled.
        /// </summary>
        private void UpdateEnabled()
        {
            tbLegendCustomString.Enabled = rbLegendCustom.Checked;
            customLegendTextSignalTree.Enabled = rbLegendTextSignal.Checked;
            cbShowLeadingZeros.Enabled = rbLegendNameValueCustomFormat.Checked;
            spPrecision.Enabled = rbLegendNameValueCustomFormat.Checked;
            spWidth.Enabled = rbLegendNameValueCustomFormat.Checked;
        }

        private void CustomTooltipCheckedChanged(object sender, EventArgs e)
        {
            tbTTCustomString.Enabled = rbTTCustom.Checked;
        }

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            if (bPreferences)
            {
                // A datasource that is not a PrefGraphMan makes this cast throw. TextSignal is
                // replaced because its radio button is disabled further down for preferences.
                config = (PrefGraphMan)datasource;
                if (config.LegendFormat == LegendFormat.TextSignal)
                    config.LegendFormat = LegendFormat.NamesAndValuesWithDefaultFormatting;
                config.CustomLegendTextSignalId = string.Empty;
            }
            else
            {
                // A datasource that is not a GraphManager, or one with no Config, makes the method
                // return below and leaves the controls unchanged.
                GraphManager graphManager = datasource as GraphManager;
                config = graphManager?.Config;
            }
            if (config == null) return;
            // Outside PLR mode the checkbox is hidden; the legend group shrinks by its height and
            // the tooltip group moves up by the same amount to close the gap.
            if (!config.PlrMode)
            {
                ckHideInvisibleSignals.Visible = false;
                gbLegend.Height -= ckHideInvisibleSignals.Height;
                gbToolTip.Location = new Point(gbToolTip.Location.X,
                    gbToolTip.Location.Y - ckHideInvisibleSignals.Height);
            }
            ckHideInvisibleSignals.Enabled = !config.AnalyzerMode;
            rbTTCustom.Checked = config.UseCustomTooltip;
            rbTTComments.Checked = !rbTTCustom.Checked;
            tbLegendCustomString.Text = config.CustomLegendString;
            tbTTCustomString.Text = config.CustomTooltipString;
            // Relies on the LegendStyle values matching the item order added in the constructor.
            cbLegendStyle.SelectedIndex = (int)config.LegendStyle;
            spOpacity.SetIntValue(config.LegendOpacity);
            ckDigitalColor.Checked = config.UseFixedLegendColorForDigitals;
            btDigitalColor.SelectedColor = config.LegendColorForDigitals;
            ckHideInvisibleSignals.Checked = config.HideInvisibleSignalsWithDynamicVisibility;
            customLegendTextSignalTree.ChannelId = config.CustomLegendTextSignalId;

            // A format with no case here leaves the radio buttons as they were.
            switch (config.LegendFormat)
            {
                case LegendFormat.Names: rbLegendName.Checked = true; break;
                case LegendFormat.NamesAndValuesWithDefaultFormatting: rbLegendNameValueDefaultFormat.Checked = true; break;
                case LegendFormat.Custom: rbLegendCustom.Checked = true; break;
                case LegendFormat.NamesAndValuesWithCustomFormatting: rbLegendNameValueCustomFormat.Checked = true; break;
                case LegendFormat.TextSignal: rbLegendTextSignal.Checked = true; break;
            }

            // Placed after the switch so it overrides any TextSignal selection for preferences.
            if (bPreferences)
            {
                rbLegendTextSignal.Checked = false;
                rbLegendTextSignal.Enabled = false;
            }

            cbShowLeadingZeros.Checked = config.NamesAndValuesCustomFormatting_ShowLeadingZeros;
            // Clamped because NumericUpDown.Value throws outside Minimum..Maximum. Example: a
            // stored precision of 300 with a Maximum of 250 loads as 250.
            spPrecision.Value = Math.Max(Math.Min(config.NamesAndValuesCustomFormatting_Precision, spPrecision.Maximum), spPrecision.Minimum);
            spWidth.Value = Math.Max(Math.Min(config.NamesAndValuesCustomFormatting_Width, spWidth.Maximum), spWidth.Minimum);

            // Runs again so the enabled states match the final radio selection even when no
            // CheckedChanged event fired.
            UpdateEnabled();
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            config.CustomTooltipString = tbTTCustomString.Text;
            config.CustomLegendString = tbLegendCustomString.Text;
            config.UseCustomTooltip = rbTTCustom.Checked;
            // When no radio button is checked, LegendFormat keeps its previous value.
            if (rbLegendName.Checked)
                config.LegendFormat = LegendFormat.Names;
            else if (rbLegendNameValueDefaultFormat.Checked)
                config.LegendFormat = LegendFormat.NamesAndValuesWithDefaultFormatting;
            else if (rbLegendCustom.Checked)
                config.LegendFormat = LegendFormat.Custom;
            else if (rbLegendNameValueCustomFormat.Checked)
                config.LegendFormat = LegendFormat.NamesAndValuesWithCustomFormatting;
            else if (rbLegendTextSignal.Checked)
                config.LegendFormat = LegendFormat.TextSignal;

            // A signal id is only kept for TextSignal, so no stale id is saved with other formats.
            if (config.LegendFormat == LegendFormat.TextSignal)
                config.CustomLegendTextSignalId = customLegendTextSignalTree.ChannelId;
            else
                config.CustomLegendTextSignalId = string.Empty;

            config.NamesAndValuesCustomFormatting_ShowLeadingZeros = cbShowLeadingZeros.Checked;
            config.NamesAndValuesCustomFormatting_Precision = decimal.ToInt32(spPrecision.Value);
            config.NamesAndValuesCustomFormatting_Width = decimal.ToInt32(spWidth.Value);

            config.LegendStyle = (LegendStyle)cbLegendStyle.SelectedIndex;
            config.LegendOpacity = spOpacity.GetIntValue();
            config.UseFixedLegendColorForDigitals = ckDigitalColor.Checked;
            config.LegendColorForDigitals = btDigitalColor.SelectedColor;
            config.HideInvisibleSignalsWithDynamicVisibility = ckHideInvisibleSignals.Checked;

            // The target is chosen by HdMode first, then PlrMode, then AnalyzerMode. Example:
            // HdMode with PlrMode off updates Preferences.HdGraphMan; PlrMode with AnalyzerMode
            // and no HdMode updates Preferences.PlrAnalyzerGraphMan.
            if (bPreferences || !bApplyToPreferences) return;

            if (config.HdMode)
            {
                if (config.PlrMode)
                    UpdatePreferences(config, ref Preferences.PlrHdGraphMan);
                else
                    UpdatePreferences(config, ref Preferences.HdGraphMan);
                return;
            }

            if (config.PlrMode)
            {
                if (config.AnalyzerMode)
                    UpdatePreferences(config, ref Preferences.PlrAnalyzerGraphMan);
                else
                    UpdatePreferences(config, ref Preferences.PlrGraphMan);
                return;
            }

            UpdatePreferences(config, ref Preferences.GraphMan);
        }

        /// <summary>
        /// Stores a clone of config, so the preference does not share the instance with the graph.
        /// TextSignal is replaced by the previous preference's format, or by names and values with
        /// default formatting if that was also TextSignal, and the signal id is cleared before the
        /// ref target is replaced.
        /// </summary>
        private static void UpdatePreferences(PrefGraphMan config, ref PrefGraphMan preferences)
        {
            PrefGraphMan newPreferences = config.Clone();
            if (newPreferences.LegendFormat == LegendFormat.TextSignal)
            {
                newPreferences.LegendFormat = preferences.LegendFormat == LegendFormat.TextSignal ?
                    LegendFormat.NamesAndValuesWithDefaultFormatting :
                    preferences.LegendFormat;
                newPreferences.CustomLegendTextSignalId = string.Empty;
            }
            preferences = newPreferences;
        }

        public string NodeName
        {
            get
            {
                return Properties.Resources.Legend;
            }
        }

        public Image NodeImage
        {
            get { return Preferences.ImageList.Images[10]; }
        }

        public Control PreferencesControl
        {
            get
            {
                return this;
            }
        }

        public List<IViewPreferencesNode> Nodes { get; }

        /// <summary>
        /// Both text boxes share this handler, and the help is always placed 10 px to the right of
        /// tbLegendCustomString. Its location is converted from its parent's coordinates to this
        /// control's coordinates via screen coordinates.
        /// </summary>
        private void TextfieldEnter(object sender, EventArgs e)
        {
            Control ctrl = tbLegendCustomString;
            if (ctrl == null) return;
            Point topLeft = PointToClient(ctrl.Parent.PointToScreen(ctrl.Location));
            Point pos = new Point(topLeft.X + ctrl.Width + 10, topLeft.Y);
            ttFormatHelp.Show(Properties.Resources.LegendTooltip, this, pos);
        }

        private void TextfieldLeave(object sender, EventArgs e)
        {
            ttFormatHelp.Hide(this);
        }

        private void cbLegendStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The opacity panel is visible only for index 1, the second item added in the
            // constructor.
            pnlOpacity.Visible = cbLegendStyle.SelectedIndex == 1;
        }

        #region IViewPreferencesNodeWithHelp Members

        /// <summary>
        /// The setter ignores assigned values, so the topic stays fixed.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic
        {
            get { return HelpTopic; }
            set { }
        }

        internal static string HelpTopic { get; } = "iPDA_TrendView_Legend";

        #endregion
    }
}
