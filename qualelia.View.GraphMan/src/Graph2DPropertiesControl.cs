/*
 * Edits the title settings of a 2D graph (text, colours, font, alignment), either for one Graph2D
 * or for the global graph preferences, and hosts a data page chosen by the graph's channel type.
 * LoadDatasource must run before SaveDatasource: it sets bPreferences and either prefGraph or
 * graph, and SaveDatasource writes the controls back to that same target. In graph mode the data
 * page is a Graph2DTraverseVectorControl when the graph has a traverse vector channel, and a
 * Graph2DVectorControl otherwise. Whichever page is active is kept in vectorPropControl and gets
 * its own load and save calls. The static DisplayName, Image and HelpTopic back the
 * preferences-node members.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Icons;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.Client.View;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    public partial class Graph2DPropertiesControl : UserControl, IViewPropertiesNode, IViewPreferencesNodeWithHelp, IViewPreferencesNode
    {
        /// <summary>
        /// The host is handed on to each vector control this page creates. It is also cast to
        /// IViewHost3 for the title editor, so a host that does not implement that interface fails
        /// here.
        /// </summary>
        public Graph2DPropertiesControl(IViewHost host, HD.View.HdSignalTree.Properties hdProp)
        {
            InitializeComponent();
            InitializeControlIcons();
            this.host = host;
            this.hdProp = hdProp;

            // ReplaceControl puts an editor in place of the designer placeholder and returns it.
            // From here on, edFont and titleEditor are the controls that are read and written, not
            // tbFontDummy or tbTitle.
            edFont = ReplaceUtil.ReplaceControl(tbFontDummy, new GenericValueEditor(typeof(Font)));
            titleEditor = ReplaceUtil.ReplaceControl(tbTitle, new UserStringCombobox((IViewHost3)host));

            AutoSelectionHelper.Register(this.Controls);
        }

        /// <summary>
        /// Sets the 16-pixel icons of the three alignment radio buttons. It must run after
        /// InitializeComponent, which creates the buttons.
        /// </summary>
        void InitializeControlIcons()
        {
            rbAlignLeft  .Image = Icons.Gui.All.Images.AlignTextLeft  (16);
            rbAlignRight .Image = Icons.Gui.All.Images.AlignTextRight (16);
            rbAlignMiddle.Image = Icons.Gui.All.Images.AlignTextCenter(16);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the vector control not currently parented is disposed here. The one inside
                // gbData is disposed along with the control tree.
                if (vectorControl != null && vectorControl.Parent == null)
                    vectorControl.Dispose();
                if (traverseVectorControl != null && traverseVectorControl.Parent == null)
                    traverseVectorControl.Dispose();

                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private readonly qualelia.Client.View.IViewHost host;

        private readonly qualelia.HD.View.HdSignalTree.Properties hdProp;

        protected GenericValueEditor edFont;
        /// <summary>
        /// Set by LoadDatasource and read by SaveDatasource to pick the target of the edits.
        /// </summary>
        private bool bPreferences;

        /// <summary>
        /// Stays null in preferences mode. Otherwise it is the graph being edited.
        /// </summary>
        private Graph2D graph;
        private PrefGraph prefGraph;

        private Graph2DVectorControl vectorControl;
        private Graph2DTraverseVectorControl traverseVectorControl;
        /// <summary>
        /// The vector control currently shown in gbData, or null before the first graph load. It is
        /// compared by reference to decide whether gbData must be refilled.
        /// </summary>
        private IVectorPropertiesControl vectorPropControl;
        private readonly UserStringCombobox titleEditor;


        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;

            if (bPreferences)
            {
                // In this mode SaveDatasource writes the edits into the object obtained here, not
                // into a copy made by this class.
                prefGraph = Preferences.Graph;
                graph = null;

                pnlTitleText.Visible = false;

                btColor.SelectedColor = prefGraph.TitleColor;
                btBackgroundColor.SelectedColor = prefGraph.TitleBackgroundColor;
                // In preferences mode the settings are the global graph preferences, and the title
                // text and data group are hidden.
                edFont.Value = prefGraph.ScaledFont.ActualFont;
                switch (prefGraph.Alignment)
                {
                    case ContentAlignment.MiddleLeft:
                        rbAlignLeft  .Checked = true;
                        break;
                    case ContentAlignment.MiddleCenter:
                        rbAlignMiddle.Checked = true;
                        break;
                    case ContentAlignment.MiddleRight:
                        rbAlignRight .Checked = true;
                        break;
                }

                gbData.Visible = false; // Not supported in this version
            }
            else
            {
                Graph2D g = datasource as Graph2D;
                // A datasource that is not a Graph2D leaves the page and all its fields as they
                // were.
                if (g == null)
                    return;

                graph = g;

                // The title text is edited only in graph mode, because pnlTitleText is hidden in
                // preferences mode.
                titleEditor.UserString = graph.titleString;
                btColor.SelectedColor = graph.GraphConfig.TitleColor;
                btBackgroundColor.SelectedColor = graph.GraphConfig.TitleBackgroundColor;
                edFont.Value = graph.GraphConfig.ScaledFont.ActualFont;
                switch (graph.GraphConfig.Alignment)
                {
                    case ContentAlignment.MiddleLeft:
                        rbAlignLeft  .Checked = true;
                        break;
                    case ContentAlignment.MiddleCenter:
                        rbAlignMiddle.Checked = true;
                        break;
                    case ContentAlignment.MiddleRight:
                        rbAlignRight .Checked = true;
                        break;
                }

                IVectorPropertiesControl newControl;

                // The data page depends on the channel type. Each kind of control is created once,
                // then reused across loads.
                if (graph.HasTraverseChannel)
                {
                    if (traverseVectorControl == null)
                    {
                        traverseVectorControl = new Graph2DTraverseVectorControl(host, hdProp);
                        traverseVectorControl.Dock = DockStyle.Fill;
                    }
                    newControl = traverseVectorControl;
                }
                else
                {
                    if (vectorControl == null)
                    {
                        vectorControl = new Graph2DVectorControl(host, hdProp);
                        vectorControl.Dock = DockStyle.Fill;
                    }
                    newControl = vectorControl;
                }

                // gbData is swapped only when the control kind changes. This avoids rebuilding the
                // page on every load of the same graph type.
                if (newControl != vectorPropControl)
                {
                    gbData.Controls.Clear();
                    gbData.Controls.Add(newControl as Control);
                    vectorPropControl = newControl;
                }

                // This runs on every load, even when the control was reused, so the page always
                // shows the channel of the current graph.
                vectorPropControl.LoadDatasource(datasource, false);
            }
        }

        /// <summary>
        /// Writes the controls back to whichever target the last LoadDatasource chose.
        /// bApplyToPreferences only matters in graph mode.
        /// </summary>
        public void SaveDatasource(bool bApplyToPreferences)
        {
            if (bPreferences)
            {
                prefGraph.TitleColor = btColor.SelectedColor;
                prefGraph.TitleBackgroundColor = btBackgroundColor.SelectedColor;
                prefGraph.ScaledFont.ActualFont = (Font)edFont.Value;
                // When no radio button is checked, the result falls through to MiddleRight.
                if (rbAlignLeft.Checked)
                    prefGraph.Alignment = ContentAlignment.MiddleLeft;
                else if (rbAlignMiddle.Checked)
                    prefGraph.Alignment = ContentAlignment.MiddleCenter;
                else
                    prefGraph.Alignment = ContentAlignment.MiddleRight;
            }
            else
            {
                graph.titleString = titleEditor.UserString;
                graph.GraphConfig.TitleColor = btColor.SelectedColor;
                graph.GraphConfig.TitleBackgroundColor = btBackgroundColor.SelectedColor;
                graph.GraphConfig.ScaledFont.ActualFont = (Font)edFont.Value;
                // When no alignment button is checked, the result falls through to MiddleRight.
                if (rbAlignLeft.Checked)
                    graph.GraphConfig.Alignment = ContentAlignment.MiddleLeft;
                else if (rbAlignMiddle.Checked)
                    graph.GraphConfig.Alignment = ContentAlignment.MiddleCenter;
                else
                    graph.GraphConfig.Alignment = ContentAlignment.MiddleRight;

                // The data page saves its own settings and receives the same apply flag.
                vectorPropControl?.SaveDatasource(bApplyToPreferences);

                // The preferences slot is chosen from the manager's HD, Plr and analyzer modes. A
                // clone is stored so later edits to the graph do not change the preferences.
                if (bApplyToPreferences)
                {
                    // AnalyzerMode is checked only when HdMode is off and PlrMode is on. For
                    // example, HdMode false, PlrMode true and AnalyzerMode true store the clone in
                    // PlrAnalyzerGraph, while HdMode true with PlrMode true stores it in
                    // PlrHdGraph whatever AnalyzerMode is.
                    if (graph.manager.Config.HdMode)
                    {
                        if (graph.manager.Config.PlrMode)
                            Preferences.PlrHdGraph = graph.GraphConfig.Clone();
                        else
                            Preferences.HdGraph = graph.GraphConfig.Clone();
                    }
                    else
                    {
                        if (graph.manager.Config.PlrMode)
                        {
                            if (graph.manager.Config.AnalyzerMode)
                                Preferences.PlrAnalyzerGraph = graph.graphConfig.Clone();
                            else
                                Preferences.PlrGraph = graph.graphConfig.Clone();
                        }
                        else
                            Preferences.Graph = graph.graphConfig.Clone();
                    }
                }
            }
        }

        // IPreferencesNode properties

        public string NodeName
        {
            get
            {
                return DisplayName;
            }
        }

        public Image NodeImage
        {
            get
            {
                return Image;
            }
        }

        /// <summary>
        /// The control itself serves as the preferences page.
        /// </summary>
        public Control PreferencesControl
        {
            get
            {
                return this;
            }
        }


        /// <summary>
        /// Static, so the name and icon can be used without an instance. NodeName and NodeImage
        /// return these values.
        /// </summary>
        internal static string DisplayName
        {
            get
            {
                return Properties.Resources.Recorder_Graph2D;
            }
        }

        internal static Image Image
        {
            get
            {
                // The icon is taken by a fixed index in the shared preferences image list.
                return Preferences.ImageList.Images[7];
            }
        }

        string IViewPreferencesNodeWithHelp.HelpTopic
        {
            get
            {
                return HelpTopic;
            }
            set
            {
                // Empty, since this class doesn't have the concept of a help topic set at runtime. This information instead comes is defined in the compilation
            }
        }

        /// <summary>
        /// A fixed topic, returned through the explicit interface getter.
        /// </summary>
        internal static string HelpTopic
        {
            get { return "iPDA_Preferences_TrendView"; }
        }

        /// <summary>
        /// Starts empty, and nothing in this class adds to it, so the node has no children unless a
        /// caller fills the list.
        /// </summary>
        public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();


    }
}
