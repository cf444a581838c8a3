/*
 * Shows the add-channel and drop-channels modes as two groups of radio buttons and writes the
 * choice back into the shared advanced preferences. LoadDatasource checks the button that matches
 * each mode of a PrefAdvanced object, and SaveDatasource maps the checked buttons back to mode
 * values. The remaining members give the preferences tree the node's caption, image, hosting
 * control and help topic.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.View.GraphMan.Common;
using qualelia.Client.View;
using System.Drawing;

namespace qualelia.View.GraphMan
{
    public partial class AdvancedPropertiesControl : UserControl, IViewPropertiesNode, IViewPreferencesNodeWithHelp
    {
        public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();

        public AdvancedPropertiesControl()
        {
            InitializeComponent();
            qualelia.View.Utility.AutoSelectionHelper.Register(this.Controls);
        }

        #region IViewPropertiesNode Members

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            // Any datasource that is not a PrefAdvanced, including null, is ignored and the
            // buttons keep their current state.
            PrefAdvanced pref = datasource as PrefAdvanced;
            if (pref == null)
                return;

            // Each button is set from its own comparison, so a mode value with no matching button
            // leaves the whole group unchecked.
            rbAddAuto.Checked = (pref.AddChannelMode == AddChannelMode.Auto);
            rbAddGraph.Checked = (pref.AddChannelMode == AddChannelMode.NewGraph);
            rbAddYAxis.Checked = (pref.AddChannelMode == AddChannelMode.NewYAxis);
            rbAddSingleYAxis.Checked = (pref.AddChannelMode == AddChannelMode.SingleYAxis);

            rbDropAuto.Checked = (pref.DropChannelsMode == DropChannelsMode.Auto);
            rbDropGraph.Checked = (pref.DropChannelsMode == DropChannelsMode.GraphForEach);
            rbDropYAxis.Checked = (pref.DropChannelsMode == DropChannelsMode.YAxisForEach);
            rbDropSingleYAxis.Checked = (pref.DropChannelsMode == DropChannelsMode.SingleYAxis);
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            // Writes straight into Preferences.Advanced rather than into the object passed to
            // LoadDatasource; if no button in a group is checked, that group's mode keeps its
            // previous value.
            PrefAdvanced pref = Preferences.Advanced;
            if (rbAddAuto.Checked)
                pref.AddChannelMode = AddChannelMode.Auto;
            else if (rbAddGraph.Checked)
                pref.AddChannelMode = AddChannelMode.NewGraph;
            else if (rbAddYAxis.Checked)
                pref.AddChannelMode = AddChannelMode.NewYAxis;
            else if (rbAddSingleYAxis.Checked)
                pref.AddChannelMode = AddChannelMode.SingleYAxis;


            if (rbDropAuto.Checked)
                pref.DropChannelsMode = DropChannelsMode.Auto;
            else if (rbDropGraph.Checked)
                pref.DropChannelsMode = DropChannelsMode.GraphForEach;
            else if (rbDropYAxis.Checked)
                pref.DropChannelsMode = DropChannelsMode.YAxisForEach;
            else if (rbDropSingleYAxis.Checked)
                pref.DropChannelsMode = DropChannelsMode.SingleYAxis;
        }

        #endregion

        #region IViewPreferencesNode Members

        public string NodeName
        {
            get { return qualelia.View.Properties.Resources.Advanced; }
        }

        public Image NodeImage
        {
            // Takes a fixed entry from the image list shared through Preferences, so the node's
            // icon depends on that list's order.
            get { return Preferences.ImageList.Images[4]; }
        }

        public System.Windows.Forms.Control PreferencesControl
        {
            get { return this; }
        }

        /// <summary>
        /// Explicit implementation: the getter returns the static topic, and any value assigned
        /// through the interface is discarded.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic
        {
            get { return HelpTopic; }
            set { }
        }

        /// <summary>
        /// Static so the topic can be read without an instance of the control.
        /// </summary>
        internal static string HelpTopic
        {
            get { return "iPDA_TrendView_Extended"; }
        }

        #endregion
    }
}
