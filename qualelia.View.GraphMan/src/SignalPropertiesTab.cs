/*
 * Edits how a graph's signals are drawn, along with its title appearance and height, using a
 * DevExpress grid and a few title controls. LoadDatasource picks one of two modes. In preferences
 * mode the datasource is a PrefGraph, and the grid shows three fixed rows (analog, digital, text)
 * whose paint style and pen width are edited. In graph mode the datasource is a Graph, and each of
 * its ChannelRefs becomes a ChannelRefInfo row that can be pointed at another channel, restyled or
 * removed. Edits stay in the ChannelRefInfo copies until SaveDatasource writes them back.
 * ChannelRefInfo's static palette, background color and id parser are shared by every row of every
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.View;
using qualelia.Utilities.Forms;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Properties;
using qualelia.View.Utility;
using Icons.Gui.All;
using Icons.Gui.Standard;
using DevExpress.XtraGrid.Views.Grid;
using GridColumn = DevExpress.XtraGrid.Columns.GridColumn;

namespace qualelia.View.GraphMan
{
	class SignalPropertiesTab : UserControl, qualelia.View.GraphMan.Common.IViewPropertiesNode,
		qualelia.Client.View.IViewPreferencesNodeWithHelp, qualelia.Client.View.IViewPreferencesNode
    {
		/// <summary>
		/// Color picker for the ColorIndex column; its SelectedIndexChanged handler closes the
		/// editor, so a picked color is committed to the row at once.
		/// </summary>
		protected qualelia.View.Utility.RepositoryItemColorComboEdit repComboEdit;
		protected RepositoryItemPaintStyleComboEdit repPaintStyleEdit;
        /// <summary>
        /// The dynamic color, width and visibility pickers are only created by
        /// CreateColEditorsForPlr in PLR graph mode, so they stay null otherwise; Dispose uses
        /// null-conditional calls for that reason.
        /// </summary>
        protected qualelia.View.Utility.RepositoryItemChannelTreeEdit repDynColorEdit;
		protected qualelia.View.Utility.RepositoryItemChannelTreeEdit repDynWidthEdit;
		protected qualelia.View.Utility.RepositoryItemChannelTreeEdit repVisibilityEdit;
        protected qualelia.View.Utility.RepositoryItemChannelTreeEdit repChannelEdit;
		/// <summary>
		/// Created only when the graph's x axis is a PlrLengthAxis; see CreateColEditorLength.
		/// </summary>
		protected qualelia.View.Utility.RepositoryItemChannelTreeEdit repLengthChannelEdit;
		/// <summary>
		/// Font editor the constructor puts in place of the designer placeholder tbFontDummy.
		/// </summary>
		protected qualelia.View.Utility.GenericValueEditor edFont;
		private readonly qualelia.View.Utility.UserStringCombobox titleEditor;

        #region Private ChannelRefInfo class

        /// <summary>
        /// One grid row: a detached, editable copy of a ChannelRef's settings in graph mode, or of
        /// one channel-type default in preferences mode. Nothing reaches the real ChannelRef or
        /// PrefGraph until SaveDatasource copies it over.
        /// </summary>
        internal class ChannelRefInfo
		{
            /// <summary>
            /// When set, IsText, IsDigital and IsHdEvent ask the parser for the type of the current
            /// id instead of using the fixed channelType. LoadDatasource sets it from the host in
            /// graph mode and clears it in preferences mode.
            /// </summary>
            public static qualelia.Client.Data.IChannelIdParser ChannelIdParser;
            /// <summary>
            /// Palette indexed by ColorIndex, shared by all rows; GetColor falls back to blue when
            /// it is null.
            /// </summary>
            public static System.Drawing.Color[] Colors;
			public static System.Drawing.Color BackgroundColor;

            /// <summary>
            /// Kept apart from Name: Name is fixed at construction, while id follows edits made
            /// through the grid's "Id" column.
            /// </summary>
            private string id;
			/// <summary>
			/// The ChannelRef the row was built from, or null for preferences rows. SaveDatasource
			/// compares its Id with the row's Id to find re-pointed rows, and replaces it after
			/// re-creating the reference.
			/// </summary>
			public ChannelRef Channel;

			/// <summary>
			/// The setters below map null or empty to Util.InvalidId; the ChannelRef constructor
			/// copies the values as they are.
			/// </summary>
			private string dynamicColorId;
			private string dynamicWidthId;
			private string dynamicVisibilityId;
			private string lengthChannelId;

			public string Name { get; }

			public string Id
			{
				get
				{
					return id;
				}
				set
				{
					// A null id is ignored, so clearing the picker leaves the row on its previous
					// channel.
					if (value == null)
					{
						return;
					}
				    // The type is classified before and after the change, and PaintStyle is only
				    // adjusted when that classification flips. Without a parser, IsText and
				    // IsDigital use the fixed channelType, so the style is never touched.
				    bool oldIsText = IsText();
					bool oldIsDigital = IsDigital();
					id = value;
					bool newIsText = IsText();
					bool newIsDigital = IsDigital();
					// Text ids force the Text style. Digital ids keep any non-text style but swap
					// text styles for FilledLine. Any other id keeps the Line/FilledLine variants
					// and otherwise falls back to Line. Example: a Text-styled row re-pointed to
					// an analog id is neither text nor digital now, and Text is not in the line
					// set, so it becomes Line.
					if (oldIsText != newIsText || oldIsDigital != newIsDigital)
					{
						if (newIsText)
						{
							PaintStyle = ChannelPaintStyle.Text;
						}
						else if (newIsDigital)
						{
							if (PaintStyle == ChannelPaintStyle.Text || PaintStyle == ChannelPaintStyle.TextBold || PaintStyle == ChannelPaintStyle.TextItalic || PaintStyle == ChannelPaintStyle.TextBoldItalic)
							{
								PaintStyle = ChannelPaintStyle.FilledLine;
							}
						}
						else
						{
							if (PaintStyle == ChannelPaintStyle.Line || PaintStyle == ChannelPaintStyle.FilledLine || PaintStyle == ChannelPaintStyle.FilledLineTop || PaintStyle == ChannelPaintStyle.FilledLineBottom)
							{
								// ok
							}
							else
							{
								PaintStyle = ChannelPaintStyle.Line;
							}
						}
					}
				}
			}

			/// <summary>
			/// Index into Colors, bound to the ColorIndex column; an index out of range is drawn
			/// blue by GetColor.
			/// </summary>
			public int ColorIndex
			{
				get; set;
			}

			/// <summary>
			/// Bound to the PenWidth column, whose spin editor is set in InitializeComponent to
			/// whole numbers from 1 to 10.
			/// </summary>
			public int PenWidth
			{
				get; set;
			}

			public string DynamicColorId
			{
				get
				{
					return dynamicColorId;
				}
				set
				{
					// An empty pick becomes Util.InvalidId, which the dynamic color picker lists
					// as its "disabled" special node.
					if(string.IsNullOrEmpty(value))
					{
						dynamicColorId = Util.InvalidId;
						return;
					}

					dynamicColorId = value;
				}
			}

			public string DynamicWidthId
			{
				get
				{
					return dynamicWidthId;
				}
				set
				{
					// Same mapping as DynamicColorId; the dynamic width picker shows InvalidId as
					// its "disabled" node.
					if(string.IsNullOrEmpty(value))
					{
						dynamicWidthId = Util.InvalidId;
						return;
					}

					dynamicWidthId = value;
				}
			}

			public string DynamicVisibilityId
			{
				get
				{
					return dynamicVisibilityId;
				}
				set
				{
					// Empty becomes Util.InvalidId; the visibility picker's own special nodes are
					// Util.VisibleId and Util.InvisibleId.
					if(string.IsNullOrEmpty(value))
					{
						dynamicVisibilityId = Util.InvalidId;
						return;
					}

					dynamicVisibilityId = value;
				}
			}

			public string LengthChannelId
			{
				get => lengthChannelId;
				set
				{
					// Util.InvalidId is the length picker's special node labelled with the
					// UseXAxisLength resource.
					if (string.IsNullOrEmpty(value))
					{
						lengthChannelId = Util.InvalidId;
						return;
					}

					lengthChannelId = value;
				}
			}

			/// <summary>
			/// Bound to the colLengthRes spin editor, which steps by 0.1.
			/// </summary>
			public float LengthResolution
			{
				get; set;
			}

			public ChannelPaintStyle PaintStyle
			{
				get; set;
			}

			/// <summary>
			/// The paint-style column binds here instead of to PaintStyle, so its editor receives
			/// the whole row. The setter discards what it is given, so a style change reaches the
			/// row only through PaintStyle.
			/// </summary>
			public ChannelRefInfo PaintStyleEditValue
			{
				get => this;
			    set { }
            }

			/// <summary>
			/// Returns blue when no palette is set or the index is out of range. Example: with 8
			/// colors, ColorIndex 8 or -1 gives blue.
			/// </summary>
			public System.Drawing.Color GetColor()
			{
				if (Colors == null)
				{
					return System.Drawing.Color.Blue;
				}
				if (ColorIndex < 0 || ColorIndex >= Colors.Length)
				{
					return System.Drawing.Color.Blue;
				}
				return Colors[ColorIndex];
			}

			/// <summary>
			/// Fixed type used when no parser is set. Rows built from a ChannelRef get Unknown, so
			/// without a parser all three type checks return false for them.
			/// </summary>
			private readonly qualelia.Client.Data.ChannelType channelType;
		    private readonly bool bIsHd;


			/// <summary>
			/// The parser takes precedence over the stored type, so the answer follows the edited
			/// id rather than the row's origin.
			/// </summary>
			public bool IsDigital()
			{
				ChannelType type = channelType;
				if (ChannelIdParser != null)
				{
					type = ChannelIdParser.GetChannelType(id);
				}

				return type == ChannelType.Digital;
			}

			public bool IsText()
			{
				ChannelType type = channelType;
				if (ChannelIdParser != null)
				{
					type = ChannelIdParser.GetChannelType(id);
				}

				return type == ChannelType.Text;
			}

			public bool IsHdEvent()
			{
				ChannelType type = channelType;
				if (ChannelIdParser != null)
				{
					type = ChannelIdParser.GetChannelType(id);
				}

				return type == ChannelType.HdEvent;
			}

		    /// <summary>
		    /// Rows with a ChannelRef decide by whether it implements IHdChannelRef. Preferences
		    /// rows use the flag given to the constructor, which LoadDatasource sets when HD tree
		    /// properties exist.
		    /// </summary>
		    public bool IsHd()
		    {
                if (Channel != null)
                {
                    return Channel is IHdChannelRef;
                }
                return bIsHd;
            }

			/// <summary>
			/// Builds a preferences row: the id starts equal to the display name, every dynamic and
			/// length id is Util.InvalidId, and there is no ChannelRef.
			/// </summary>
			public ChannelRefInfo(string name, ChannelType channelType, bool bIsHd, int colorIndex,
                ChannelPaintStyle paintStyle, int penWidth, float lengthRes)
			{
				Name = name;
				id = name;
				this.channelType = channelType;
			    this.bIsHd = bIsHd;
				ColorIndex = colorIndex;
				PaintStyle = paintStyle;
				PenWidth = penWidth;
				dynamicColorId = Util.InvalidId;
				dynamicWidthId = Util.InvalidId;
				dynamicVisibilityId = qualelia.View.GraphMan.Utility.Util.InvalidId;
				lengthChannelId = Util.InvalidId;
				LengthResolution = lengthRes;
				Channel = null;
			}

			/// <summary>
			/// Copies every editable setting from the reference and keeps it in Channel for
			/// SaveDatasource. The type is left Unknown, so type checks depend on ChannelIdParser.
			/// </summary>
			public ChannelRefInfo(ChannelRef channel)
			{
				Name = channel.Name;
				id = channel.Id;
				ColorIndex = channel.ColorIndex;
				PaintStyle = channel.PaintStyle;
				PenWidth = channel.PenWidth;
				dynamicColorId = channel.DynamicColorId;
				dynamicWidthId = channel.DynamicWidthId;
				dynamicVisibilityId = channel.DynamicVisibilityId;
				lengthChannelId = channel.LengthChannelId;
				LengthResolution = channel.LengthResolution;
				Channel = channel;
				channelType = ChannelType.Unknown;
			}

			/// <summary>
			/// The grid shows the paint-style cell through this text, because that column is bound
			/// to the row object itself.
			/// </summary>
			public override string ToString()
			{
				return ChannelPaintStyleExtension.GetDescription(PaintStyle);
			}
		}
		#endregion

		/// <summary>
		/// Returns the host's default tree when there are no HD properties, otherwise an
		/// HdSignalTree configured with hdProp. Each call builds a new tree, so every picker column
		/// filters its own tree independently.
		/// </summary>
		private static qualelia.Client.View.IChannelTree CreateTree(
            qualelia.Client.View.IViewHost3 host3, qualelia.HD.View.HdSignalTree.Properties hdProp)
		{
		    if (hdProp == null)
		    {
		        return host3.CreateChannelTree();
		    }
		    var hdTree = new qualelia.HD.View.HdSignalTree(
		        host3.GetService(typeof(IHdReaderWF)) as qualelia.HD.Client.Forms.Reader.IHdReaderWF, false);
		    hdTree.Apply(hdProp);
		    return hdTree;
		}

		/// <summary>
		/// Graph height captured at load; SaveDatasource only writes forcedHeight when nudHeight
		/// differs from it, so an untouched field leaves forcedHeight as it was.
		/// </summary>
		private int originalHeight;
		/// <summary>
		/// Grid data source of ChannelRefInfo rows. In preferences mode it holds exactly analog,
		/// digital and text at indices 0 to 2, which SaveDatasource reads by position.
		/// </summary>
		protected ArrayList channels = new ArrayList();
		/// <summary>
		/// Rows removed through the context menu; their ChannelRefs are only removed from the axis
		/// and disposed in SaveDatasource.
		/// </summary>
		protected List<ChannelRefInfo> deletedChannels = new List<ChannelRefInfo>();
		protected List<qualelia.Client.View.IViewPreferencesNode> nodes = new List<qualelia.Client.View.IViewPreferencesNode>();

		/// <summary>
		/// Key for GraphManPropertiesTab.GetInstance in OnParentChanged; set to "NotPreference" in
		/// graph mode.
		/// </summary>
		private string graphPrefName;
		protected PrefGraph prefGraph;
		/// <summary>
		/// Set by LoadDatasource; selects the branch in SaveDatasource and disables the
		/// remove-signal menu when true.
		/// </summary>
		protected bool bPreferences;
		protected qualelia.HD.View.HdSignalTree.Properties hdProp;
		protected bool bShowLengthChannel;
		protected Graph bv;
		protected qualelia.Client.View.IViewHost3 host3;

		protected ContextMenuStrip contextMenu;
		protected ToolStripItem removeSignalMenuItem;

		/// <summary>
		/// Designer constructor: builds only the layout and icons, without grid editors, the
		/// context menu or a host.
		/// </summary>
		public SignalPropertiesTab()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			InitializeControlIcons();
		}

		public SignalPropertiesTab(qualelia.Client.View.IViewHost host, qualelia.HD.View.HdSignalTree.Properties hdProp)
		{
		    // This call is required by the Windows.Forms Designer.
			InitializeComponent();

            InitializeControlIcons();

			if (DesignMode)
			{
				return;
			}
		    this.hdProp = hdProp;
            
			colName.Caption = qualelia.View.Properties.Resources.strName;
			colColor.Caption = qualelia.View.Properties.Resources.strColor;
			colWidth.Caption = qualelia.View.Properties.Resources.strPenWidth;

			colDynColor.Caption = qualelia.View.Properties.Resources.strDynamicColor;
			colDynWidth.Caption = qualelia.View.Properties.Resources.strDynamicWidth;
			colDynVisibility.Caption = qualelia.View.Properties.Resources.strDynamicVisibility;
			// The resource strings hold the line break as literal backslash sequences; replacing
			// them gives two-line column headers.
			colLength.Caption = qualelia.View.Properties.Resources.strLengthChannel.Replace("\\r\\n", "\r\n");
			colLengthRes.Caption = qualelia.View.Properties.Resources.strLengthResolution.Replace("\\r\\n", "\r\n");

			colPaintStyle.Caption = qualelia.View.Properties.Resources.strStyle;
			repComboEdit = new RepositoryItemColorComboEdit();
			colColor.ColumnEdit = repComboEdit;
			repComboEdit.SelectedIndexChanged += new EventHandler(repComboEdit_SelectedIndexChanged);

			repPaintStyleEdit = new RepositoryItemPaintStyleComboEdit();
			colPaintStyle.ColumnEdit = repPaintStyleEdit;

			// When the host is not an IViewHost3, the channel picker gets no tree and no parser.
			host3 = host as qualelia.Client.View.IViewHost3;
			repChannelEdit = new RepositoryItemChannelTreeEdit();

		    if (host3 != null)
		    {
                repChannelEdit.ChannelTree = CreateTree(host3, hdProp);
			    repChannelEdit.ChannelIdParser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
			}
			repChannelEdit.DrawImages = false;
			repChannelEdit.EditValueChanged += repChannelEdit_EditValueChanged;
			// Lets the channel picker narrow its tree to the focused row's channel kind before it
			// opens.
			gridView1.ShowingEditor += new System.ComponentModel.CancelEventHandler(gridView1_ShowingEditor);

			contextMenu = new ContextMenuStrip();
			// Single menu item; gridView1_MouseUp stores the affected rows in its Tag, and
			// OnRemoveSignal reads them back.
			removeSignalMenuItem = contextMenu.Items.Add(qualelia.View.Properties.Resources.RemoveSignal,
                Icons.Gui.Standard.Images.Delete(16), new EventHandler(OnRemoveSignal));

			// Puts real editors in place of the designer placeholder text boxes and keeps the
			// returned editors for loading and saving.
			edFont = ReplaceUtil.ReplaceControl(tbFontDummy, new GenericValueEditor(typeof(Font)));
			titleEditor = ReplaceUtil.ReplaceControl(tbTitle, new UserStringCombobox((qualelia.Client.View.IViewHost3)host));
		}

		/// <summary>
		/// Sets the statics shared by every row and gives the same palette to the color combo, so
		/// stored indices and shown swatches match.
		/// </summary>
		public void UpdateColors(Color backGround, Color[] signalColors)
		{
			ChannelRefInfo.BackgroundColor = backGround;
			ChannelRefInfo.Colors = signalColors;
			repComboEdit.Colors = signalColors;
		}

		private void InitializeControlIcons()
		{
			rbAlignLeft.Image = Icons.Gui.All.Images.AlignTextLeft(16);
			rbAlignRight.Image = Icons.Gui.All.Images.AlignTextRight(16);
			rbAlignMiddle.Image = Icons.Gui.All.Images.AlignTextCenter(16);
		}

		/// <summary>
		/// Runs only once per control because of the null guard on repDynColorEdit. Each picker
		/// gets its own tree: dynamic color and width allow analog, PI and PLR channels without
		/// mean, minimum and maximum, and visibility also allows digital. The color picker copies
		/// ChannelRefInfo.ChannelIdParser, so LoadDatasource sets that static before calling this
		/// method.
		/// </summary>
		private void CreateColEditorsForPlr()
		{
			if (repDynColorEdit != null)
				return;
			repDynColorEdit = new RepositoryItemChannelTreeEdit();
			if (host3 != null)
			{
				repDynColorEdit.ChannelTree = CreateTree(host3, hdProp);
				repDynColorEdit.ChannelIdParser = ChannelRefInfo.ChannelIdParser;
				repDynColorEdit.AddSpecialNode(Util.InvalidId, qualelia.View.Properties.Resources.strDisabled, qualelia.View.Properties.Resources.staticColorImage);
				if (repDynColorEdit.ChannelTree != null)
					repDynColorEdit.ChannelTree.Filter = (ChannelTreeFilter.Analog | ChannelTreeFilter.Pi | ChannelTreeFilter.Plr) &
					~ChannelTreeFilter.Mean & ~ChannelTreeFilter.Minimum & ~ChannelTreeFilter.Maximum; // =9
			}
			repDynColorEdit.DrawImages = false;
			colDynColor.ColumnEdit = repDynColorEdit;

			repDynWidthEdit = new RepositoryItemChannelTreeEdit();
			if (host3 != null)
			{
				repDynWidthEdit.ChannelTree = CreateTree(host3, hdProp);
				repDynWidthEdit.ChannelIdParser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
				repDynWidthEdit.AddSpecialNode(Util.InvalidId, qualelia.View.Properties.Resources.strDisabled, qualelia.View.Properties.Resources.staticWidthImage);
				if (repDynWidthEdit.ChannelTree != null)
					repDynWidthEdit.ChannelTree.Filter = (ChannelTreeFilter.Analog | ChannelTreeFilter.Pi | ChannelTreeFilter.Plr) &
					~ChannelTreeFilter.Mean & ~ChannelTreeFilter.Minimum & ~ChannelTreeFilter.Maximum; // =9
			}
			repDynWidthEdit.DrawImages = false;
			colDynWidth.ColumnEdit = repDynWidthEdit;

			repVisibilityEdit = new RepositoryItemChannelTreeEdit();
			if (host3 != null)
			{
				repVisibilityEdit.ChannelTree = CreateTree(host3, hdProp);
				repVisibilityEdit.ChannelIdParser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
				repVisibilityEdit.AddSpecialNode(Util.VisibleId, qualelia.View.Properties.Resources.strVisible, Icons.Gui.Standard.Images.Visible(16));
				repVisibilityEdit.AddSpecialNode(Util.InvisibleId, qualelia.View.Properties.Resources.strInvisible, Icons.Gui.Standard.Images.Invisible(16));
				if (repVisibilityEdit.ChannelTree != null)
					repVisibilityEdit.ChannelTree.Filter = (ChannelTreeFilter.Analog | ChannelTreeFilter.Pi | ChannelTreeFilter.Plr | ChannelTreeFilter.Digital) &
					~ChannelTreeFilter.Mean & ~ChannelTreeFilter.Minimum & ~ChannelTreeFilter.Maximum; // =10
			}
			repVisibilityEdit.DrawImages = false;
			colDynVisibility.ColumnEdit = repVisibilityEdit;
		}

		/// <summary>
		/// Runs once per control; the special Util.InvalidId node means the x axis length is used.
		/// </summary>
		private void CreateColEditorLength()
		{
			if (repLengthChannelEdit != null)
				return;
			repLengthChannelEdit = new RepositoryItemChannelTreeEdit();
			if (host3 != null)
			{
				repLengthChannelEdit.ChannelTree = CreateTree(host3, hdProp);
				repLengthChannelEdit.ChannelIdParser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
				repLengthChannelEdit.AddSpecialNode(Util.InvalidId, qualelia.View.Properties.Resources.UseXAxisLength, Icons.Gui.All.Images.CheckmarkGreen(16));
				if (repLengthChannelEdit.ChannelTree != null)
					repLengthChannelEdit.ChannelTree.Filter = (ChannelTreeFilter.Analog | ChannelTreeFilter.Pi | ChannelTreeFilter.Plr) &
						~ChannelTreeFilter.Mean & ~ChannelTreeFilter.Minimum & ~ChannelTreeFilter.Maximum; // =9
			}
			repLengthChannelEdit.DrawImages = false;
			colLength.ColumnEdit = repLengthChannelEdit;
		}

		/// <summary>
		/// Closing the editor pushes the picked id into the row's Id setter at once, which may also
		/// adjust its PaintStyle.
		/// </summary>
		private void repChannelEdit_EditValueChanged(object sender, EventArgs e)
		{
			gridView1.CloseEditor();
		}

        private void repComboEdit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            gridView1.CloseEditor();
        }

        /// <summary>
        /// The two statics cleared here belong to ChannelRefInfo, so clearing them affects every
        /// row, not only this tab's rows.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                repDynColorEdit?.Dispose();
                repDynWidthEdit?.Dispose();
                repVisibilityEdit?.Dispose();
                repChannelEdit.Dispose();
                repLengthChannelEdit?.Dispose();
                repComboEdit.Dispose();
                repPaintStyleEdit.Dispose();
                contextMenu.Dispose();
                ChannelRefInfo.ChannelIdParser = null;
                ChannelRefInfo.Colors = null;

                if (components != null)
                    components.Dispose();
            }
		    // Done outside the disposing check, so the host reference is dropped on both dispose
		    // paths.
		    host3 = null;

            base.Dispose( disposing );
        }

		/// <summary>
		/// Fills the grid and title controls from either a PrefGraph (bPreferences true) or a
		/// Graph, and resets both row lists. It must run before SaveDatasource, which relies on the
		/// mode, source and rows set here.
		/// </summary>
		public virtual void LoadDatasource(object datasource, bool bPreferences)
		{
			this.bPreferences = bPreferences;
			if (bPreferences)
			{
				// The PrefGraph is matched by reference against the known preference slots to find
				// its PrefGraphMan; any other instance falls back to GraphMan.
				prefGraph = (PrefGraph)datasource;
			    PrefGraphMan graphMan;
				if (prefGraph == Preferences.Graph)
				{
                    graphMan = Preferences.GraphMan;
				}
				else if (prefGraph == Preferences.HdGraph)
				{
                    graphMan = Preferences.HdGraphMan;
                }
				else if (prefGraph == Preferences.PlrGraph)
				{
                    graphMan = Preferences.PlrGraphMan;
				}
				else if (prefGraph == Preferences.PlrHdGraph)
				{
                    graphMan = Preferences.PlrHdGraphMan;
                }
				else if (prefGraph == Preferences.PlrAnalyzerGraph)
				{
                    graphMan = Preferences.PlrAnalyzerGraphMan;
                }
                else
				{
				    graphMan = Preferences.GraphMan;
				}
                graphPrefName = graphMan.GetGraphName();
				UpdateColors(graphMan.BackgroundColor, graphMan.SignalColors);
				repComboEdit.Colors = ChannelRefInfo.Colors;
                // Without a parser, preferences rows keep the fixed types they are constructed
                // with.
                ChannelRefInfo.ChannelIdParser = null;

				// The default rows only edit paint style and pen width, so the color and dynamic
				// columns are hidden.
				colColor.Visible = false;
				colDynColor.Visible = false;
				colDynWidth.Visible = false;
				colDynVisibility.Visible = false;

				deletedChannels.Clear();
				channels.Clear();
				ChannelType analogType = ChannelType.Analog;
				ChannelType digitalType = ChannelType.Digital;
				ChannelType textType = ChannelType.Text;
				bool hd = hdProp != null;
				// no deletion of channel allowed...
				channels.Add(new ChannelRefInfo(qualelia.View.Properties.Resources.Analog,
					analogType, hd, 0, prefGraph.AnalogPaintStyle, prefGraph.AnalogPenWidth, Preferences.PlrXAxis.LengthResolution));
				channels.Add(new ChannelRefInfo(qualelia.View.Properties.Resources.Digital,
					digitalType, hd, 0, prefGraph.DigitalPaintStyle, prefGraph.DigitalPenWidth, Preferences.PlrXAxis.LengthResolution));
				channels.Add(new ChannelRefInfo(qualelia.View.Properties.Resources.Text,
					textType, hd, 0, prefGraph.TextPaintStyle, prefGraph.TextPenWidth, Preferences.PlrXAxis.LengthResolution));
				
				// The name column is rebound in both branches, because the same control can be
				// reloaded in the other mode; here it is read-only text bound to Name.
				colName.ColumnEdit = repositoryItemTextEdit1;
				colName.FieldName = "Name";
				colName.OptionsColumn.AllowEdit = false;
				colName.OptionsColumn.ReadOnly = true;

				bShowLengthChannel = false;
				colLength.Visible = bShowLengthChannel;
				colLengthRes.Visible = bShowLengthChannel;

				gridControl1.DataSource = channels;
				pnlTitleText.Visible = false;
				btColor.SelectedColor = prefGraph.TitleColor;
				btBackgroundColor.SelectedColor = prefGraph.TitleBackgroundColor;
				edFont.Value = prefGraph.ScaledFont.ActualFont;
				// An alignment other than these three leaves the radio buttons as they were.
				switch (prefGraph.Alignment)
				{
					case ContentAlignment.MiddleLeft:
						rbAlignLeft.Checked = true;
						break;
					case ContentAlignment.MiddleCenter:
						rbAlignMiddle.Checked = true;
						break;
					case ContentAlignment.MiddleRight:
						rbAlignRight.Checked = true;
						break;
				}
				nudHeight.Enabled = false;
				nudHeight.Text = string.Empty;

			}
			else
			{
                graphPrefName = "NotPreference";
				if (bv == null)
				{
					// Grows the title group by one pixel only on the first graph load, so repeated
					// loads do not keep adding to it.
					gbTitle.Height += 1;
				}
				bv = datasource as Graph;
				// Minimum height is five axis-font heights, truncated; e.g. a font height of 13
				// gives 65.
				nudHeight.Minimum = (int)(5f * bv.gdi.axisFontSize.Height);
				// Horizontal layouts measure height and others measure width, whichever is larger
				// of that and forcedHeight. Example: forcedHeight 0 and rectAll 200×120 in a
				// horizontal layout gives 120.
				if (bv.manager.IsLayoutHorizontal)
					originalHeight =  Math.Max(bv.forcedHeight, bv.rectAll.Height);
				else
					originalHeight =  Math.Max(bv.forcedHeight, bv.rectAll.Width);
				NumericUpDownHelper.SetIntValue(nudHeight, originalHeight);
				bv.manager.UpdateChannelTreeProviders(repChannelEdit.ChannelTree);
				// Only filled if nothing set a palette yet, so colors pushed by OnParentChanged
				// win; the clone keeps row edits off the config's array.
				if (ChannelRefInfo.Colors == null)
				{
					ChannelRefInfo.Colors = (Color[])bv.manager.Config.SignalColors.Clone();
				}
				repComboEdit.Colors = ChannelRefInfo.Colors;
				ChannelRefInfo.BackgroundColor = bv.manager.Config.BackColor.Colors[0];
                // Must come before CreateColEditorsForPlr, whose dynamic color picker copies this
                // static parser.
                ChannelRefInfo.ChannelIdParser = host3.GetService(typeof(qualelia.Client.Data.IChannelIdParser)) as qualelia.Client.Data.IChannelIdParser;

                if (bv.manager.PlrMode)
				{
					CreateColEditorsForPlr();

					bv.manager.UpdateChannelTreeProviders(repDynColorEdit.ChannelTree);
					bv.manager.UpdateChannelTreeProviders(repDynWidthEdit.ChannelTree);
					bv.manager.UpdateChannelTreeProviders(repVisibilityEdit.ChannelTree);

					colDynColor.Visible = true;
					colDynWidth.Visible = true;
					colDynVisibility.Visible = true;
				}
				else
				{
					colDynColor.Visible = false;
					colDynWidth.Visible = false;
					colDynVisibility.Visible = false;
				}

				colName.FieldName = "Id";
				colName.ColumnEdit = repChannelEdit;
				colName.OptionsColumn.AllowEdit = true;
				colName.OptionsColumn.ReadOnly = false;

				deletedChannels.Clear();
				channels.Clear();

				var refs = new List<ChannelRef>();
				bv.GetAllChannelRefs(refs);

                // Writes VisibleId into the graph's own ChannelRefs before the rows copy them, so
                // the hidden column cannot leave a channel invisible.
                if (bv.manager.IsOfflineTrend)
                {
                    refs.ForEach(s => s.DynamicVisibilityId = Util.VisibleId);
                    colDynVisibility.Visible = false;	// column redundant in offline trend
                }
				
                refs.ForEach(s => channels.Add(new ChannelRefInfo(s)));

				bShowLengthChannel = bv.xAxis is PlrLengthAxis;
				if (bShowLengthChannel)
				{
					CreateColEditorLength();
					bv.manager.UpdateChannelTreeProviders(repLengthChannelEdit.ChannelTree);
					colLength.Visible = bShowLengthChannel;
					colLengthRes.Visible = bShowLengthChannel;
				}
				else
				{
					colLength.Visible = false;
					colLengthRes.Visible = false;
				}

				gridControl1.DataSource = channels;

				if (bShowLengthChannel)
				{
					// Header height scales with the font: 34 pixels at the default 13-pixel
					// height, so a 16-pixel height gives ceil(34×16/13) = 42.
					colLengthRes.Caption = string.Format(qualelia.View.Properties.Resources.strLengthResolution.Replace("\\r\\n", "\r\n"),
						Preferences.PlrXAxis.LengthUnit);

					//enlarge row height
					var defRes = new SizeF(6, 13);
					float res = CurrentAutoScaleDimensions.Height / defRes.Height;
					gridView1.ColumnPanelRowHeight = (int)Math.Ceiling(34 * res);

					//maximum of editors
					int[] widts = new int[gridView1.Columns.Count];
					int widthsum = 0;
					int countedit = 0;
					for (int i = 0; i < widts.Length; ++i)
					{
						if (gridView1.Columns[i].ColumnEdit is RepositoryItemPopupContainerEdit)
						{
							++countedit;
						}
						else
						{
							widts[i] = gridView1.CalcColumnBestWidth(gridView1.Columns[i]);
							widthsum += widts[i];
						}
					}
					int maxEditWidth = countedit == 0 ? 0 : Math.Max(50, (gridControl1.ClientSize.Width - widthsum) / countedit);
					//set columnwidth
					for (int i = 0; i < widts.Length; ++i)
					{
						if (gridView1.Columns[i].ColumnEdit is RepositoryItemPopupContainerEdit)
						{
							gridView1.Columns[i].Width = maxEditWidth;
						}
						else
						{
							gridView1.Columns[i].Width = widts[i];
						}
					}
				}

				titleEditor.UserString = bv.titleString;
				btColor.SelectedColor = bv.GraphConfig.TitleColor;
				btBackgroundColor.SelectedColor = bv.GraphConfig.TitleBackgroundColor;
				edFont.Value = bv.GraphConfig.ScaledFont.ActualFont;
				switch (bv.GraphConfig.Alignment)
				{
					case ContentAlignment.MiddleLeft:
						rbAlignLeft.Checked = true;
						break;
					case ContentAlignment.MiddleCenter:
						rbAlignMiddle.Checked = true;
						break;
					case ContentAlignment.MiddleRight:
						rbAlignRight.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// CloseEditor and UpdateCurrentRow first push any in-place edit into its row, so the loops
		/// below read the latest values.
		/// </summary>
		public virtual void SaveDatasource(bool bApplyToPreferences)
		{
			gridView1.CloseEditor();
			gridView1.UpdateCurrentRow();

			if (bPreferences)
			{
				// Positional casts rely on the three rows LoadDatasource added in preferences
				// mode.
				ChannelRefInfo analog = (ChannelRefInfo)channels[0];
				prefGraph.AnalogPaintStyle = analog.PaintStyle;
				prefGraph.AnalogPenWidth = analog.PenWidth;

				ChannelRefInfo digital = (ChannelRefInfo) channels[1];
				prefGraph.DigitalPaintStyle = digital.PaintStyle;
				prefGraph.DigitalPenWidth = digital.PenWidth;

				ChannelRefInfo text = (ChannelRefInfo) channels[2];
				prefGraph.TextPaintStyle = text.PaintStyle;
				prefGraph.TextPenWidth = text.PenWidth;
				prefGraph.TitleColor = btColor.SelectedColor;
				prefGraph.TitleBackgroundColor = btBackgroundColor.SelectedColor;
				prefGraph.ScaledFont.ActualFont = (Font)edFont.Value;
				// When neither left nor middle is checked, including when none is, the alignment
				// becomes right.
				if (rbAlignLeft.Checked)
				{
					prefGraph.Alignment = ContentAlignment.MiddleLeft;
				}
				else if (rbAlignMiddle.Checked)
				{
					prefGraph.Alignment = ContentAlignment.MiddleCenter;
				}
				else
				{
					prefGraph.Alignment = ContentAlignment.MiddleRight;
				}
			}
			else
			{
				foreach (ChannelRefInfo channel in channels)
				{
					ChannelRef oldCh = channel.Channel;

					// A re-pointed row gets a new ChannelRef on the same axis. The index is taken
					// before inserting so the new reference lands in the old one's slot; the old
					// one is then removed and disposed, and the row keeps the new one so a second
					// save does not recreate it.
					if (oldCh.Id != channel.Id)
					{
						var axis = oldCh.yAxis;
						var newRef = ChannelRef.CreateChannelRef(channel.Id, axis.Manager.ViewHost, axis.Manager.ProviderId);
                        int index = axis.channelRefs.IndexOf(oldCh);
                        axis.AddChannel(newRef, index);
						axis.RemoveChannel(oldCh, false);
						oldCh.Dispose();

						oldCh = newRef;
						channel.Channel = newRef;
					}

					oldCh.ColorIndex = channel.ColorIndex;
					oldCh.PaintStyle = channel.PaintStyle;
					oldCh.PenWidth = channel.PenWidth;
					oldCh.DynamicColorId = channel.DynamicColorId;
					oldCh.DynamicWidthId = channel.DynamicWidthId;
					oldCh.DynamicVisibilityId = channel.DynamicVisibilityId;
					// Length settings are only copied when the length columns were shown for this
					// graph.
					if (bShowLengthChannel)
					{
						oldCh.LengthChannelId = channel.LengthChannelId;
						oldCh.LengthResolution = channel.LengthResolution;
					}
				}
				//delete channels to delete
				foreach (ChannelRefInfo channel in deletedChannels)
				{
					ChannelRef oldCh = channel.Channel;
					oldCh.yAxis.RemoveChannel(oldCh, false);
					oldCh.Dispose();
				}
				deletedChannels.Clear();

				if (originalHeight != NumericUpDownHelper.GetIntValue( nudHeight))
				{
				    bv.forcedHeight = NumericUpDownHelper.GetIntValue(nudHeight);
				}
			    
				bv.titleString = titleEditor.UserString;
				bv.GraphConfig.TitleColor = btColor.SelectedColor;
				bv.GraphConfig.TitleBackgroundColor = btBackgroundColor.SelectedColor;
				bv.GraphConfig.ScaledFont.ActualFont = (Font)edFont.Value;
				if (rbAlignLeft.Checked)
				{
					bv.GraphConfig.Alignment = ContentAlignment.MiddleLeft;
				}
				else if (rbAlignMiddle.Checked)
				{
					bv.GraphConfig.Alignment = ContentAlignment.MiddleCenter;
				}
				else
				{
					bv.GraphConfig.Alignment = ContentAlignment.MiddleRight;
				}
			}

			// Only in graph mode: a clone of the graph's config replaces the preference slot
			// chosen by HD, PLR and analyzer mode, mirroring the slots LoadDatasource maps in
			// preferences mode.
			if (bPreferences == false && bApplyToPreferences)
			{
				if (bv.manager.Config.HdMode)
				{
					if (bv.manager.Config.PlrMode)
					{
						Preferences.PlrHdGraph = bv.GraphConfig.Clone();
					}
					else
					{
						Preferences.HdGraph = bv.GraphConfig.Clone();
					}
					
				}
				else
				{
					if (bv.manager.Config.PlrMode)
					{
					    if (bv.manager.Config.AnalyzerMode)
					        Preferences.PlrAnalyzerGraph = bv.graphConfig.Clone();
					    else
					        Preferences.PlrGraph = bv.graphConfig.Clone();
					}
					else
					{
						Preferences.Graph = bv.graphConfig.Clone();
					}						
					}
			}
		}

		/// <summary>
		/// Once the control has a parent, it takes its palette and background from the
		/// GraphManPropertiesTab registered under graphPrefName. If none is found, the current
		/// colors stay.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			if (Parent == null)
			{
				return;
			}

			GraphManPropertiesTab parent = GraphManPropertiesTab.GetInstance(graphPrefName);
			if (parent == null)
			{
				return;
			}
			Color[] colors = parent.SignalColors;
			Color col = parent.BackgroundColor;

			UpdateColors(col, colors);
		}

		/// <summary>
		/// Applies only when the name column uses the channel picker, i.e. in graph mode, where
		/// every row has a ChannelRef. Vector rows may only pick vectors, text rows only text, and
		/// all others analog, log or PI channels. The filter is reassigned only when it differs,
		/// and an HD tree also gets a store-type filter chosen from the current id's HD channel
		/// type.
		/// </summary>
		private void gridView1_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (gridView1.FocusedColumn == colName && colName.ColumnEdit == repChannelEdit)
			{
				ChannelRefInfo cri = gridView1.GetRow(gridView1.FocusedRowHandle) as ChannelRefInfo;
				if (cri == null)
				{
					return;
				}
				ChannelTreeFilter flt;
			    if (cri.Channel.IsVector)
			    {
			        flt = ChannelTreeFilter.Vector;
			    }
			    else if (cri.Channel.IsText)
			    {
			        flt = ChannelTreeFilter.Text;
			    }
			    else
			    {
			        flt = ChannelTreeFilter.Analog | ChannelTreeFilter.Log | ChannelTreeFilter.Pi;
			    }
			    if (flt != repChannelEdit.ChannelTree.Filter)
				{
					repChannelEdit.ChannelTree.Filter = flt;
				}
				HdSignalTree hdTree = repChannelEdit.ChannelTree as HdSignalTree;
				if (hdTree != null)
				{
					var hdId = HdId.GetType(cri.Channel.Id);
					if (hdId == HdChannelType.Analog || hdId == HdChannelType.Digital)
						hdTree.StoreTypeFilter = qualelia.HD.Client.Interfaces.HdTreeTypeFilter.InputDigital;
					else if (hdId == HdChannelType.LoopDigital
							|| hdId == HdChannelType.HdEvent || hdId == HdChannelType.HdStateEvent)
						hdTree.StoreTypeFilter = qualelia.HD.Client.Interfaces.HdTreeTypeFilter.Measurement;
					else if (hdId == HdChannelType.LoopAnalog || hdId == HdChannelType.LoopText)
						hdTree.StoreTypeFilter = qualelia.HD.Client.Interfaces.HdTreeTypeFilter.InputMeasurement;
				}
			}
		}
        #region IViewPropertiesNode Members

        public string NodeName => qualelia.View.Properties.Resources.Signals;

        /// <summary>
        /// Same image as NodeImage: the first entry of the preferences image list.
        /// </summary>
        internal static System.Drawing.Image Image => Preferences.ImageList.Images[0];

        public System.Drawing.Image NodeImage => Preferences.ImageList.Images[0];

        public System.Windows.Forms.Control PreferencesControl => this;

        #endregion

        #region IViewPreferencesNodeWithHelp Members

        internal static string HelpTopic => "iPDA_TrendView_Signals";
        
        /// <summary>
        /// Exposes the static topic through the interface; assigned values are ignored.
        /// </summary>
        string Client.View.IViewPreferencesNodeWithHelp.HelpTopic
        {
            get => HelpTopic;
	        set {}
        }
        #endregion
        
        #region IViewPreferencesNode Members

        public System.Collections.Generic.List<Client.View.IViewPreferencesNode> Nodes => nodes;

        #endregion

        /// <summary>
        /// Right-click in graph mode on a row with at least one selected row (the grid allows
        /// multi-select). It stores the selected rows in the menu item's Tag and picks a singular
        /// or plural label before showing the menu.
        /// </summary>
        private void gridView1_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			if (bPreferences)
				return;
			var info = gridView1.CalcHitInfo(e.Location);
			if (!info.InRow)
				return;
			var rowsSelected = gridView1.GetSelectedRows();
			if (rowsSelected.Length < 1)
				return;

			var chRows = new List<ChannelRefInfo>(rowsSelected.Length);
			for (int i = 0; i < rowsSelected.Length; ++i)
			{
				var cri = gridView1.GetRow(rowsSelected[i]) as ChannelRefInfo;
				if (cri != null)
					chRows.Add(cri);
			}
			removeSignalMenuItem.Tag = chRows;
			removeSignalMenuItem.Text = chRows.Count == 1 ? 
				qualelia.View.Properties.Resources.RemoveSignal : qualelia.View.Properties.Resources.RemoveSignals;
			contextMenu.Show(gridControl1, e.Location);
		}
		/// <summary>
		/// Removal only moves rows from channels to deletedChannels; the axis is changed in
		/// SaveDatasource. The grid is told to re-read because the ArrayList raises no change
		/// notifications.
		/// </summary>
		private void OnRemoveSignal(object sender, EventArgs e)
		{
			ToolStripMenuItem itm = sender as ToolStripMenuItem;
			var chans = itm?.Tag as List<ChannelRefInfo>;
			if (chans == null)
				return;
			foreach (var chan in chans)
				channels.Remove(chan);
			deletedChannels.AddRange(chans);
			gridView1.RefreshData();
			gridView1.LayoutChanged();
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer container, disposed in Dispose when it was created.
		/// </summary>
		private System.ComponentModel.Container components;
		protected DevExpress.XtraGrid.GridControl gridControl1;
		protected DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		protected DevExpress.XtraGrid.Columns.GridColumn colName;
		protected DevExpress.XtraGrid.Columns.GridColumn colColor;
		protected DevExpress.XtraGrid.Columns.GridColumn colWidth;
		protected DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		protected DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
		protected DevExpress.XtraGrid.Columns.GridColumn colDynColor;
		private DevExpress.XtraGrid.Columns.GridColumn colLength;
		private DevExpress.XtraGrid.Columns.GridColumn colLengthRes;
		protected DevExpress.XtraGrid.Columns.GridColumn colPaintStyle;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit2;
		protected DevExpress.XtraGrid.Columns.GridColumn colDynWidth;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.GroupBox gbTitle;
		private System.Windows.Forms.Panel pnlTitleApp;
		private System.Windows.Forms.Label lbFore;
		private System.Windows.Forms.Label lbFont;
		private System.Windows.Forms.TextBox tbFontDummy;
		private System.Windows.Forms.Label lbAlignment;
		private qualelia.View.Utility.ButtonColorEdit btColor;
		private System.Windows.Forms.RadioButton rbAlignLeft;
		private System.Windows.Forms.RadioButton rbAlignRight;
		private System.Windows.Forms.RadioButton rbAlignMiddle;
		private System.Windows.Forms.Panel pnlTitleText;
		private System.Windows.Forms.Label lbText;
		private System.Windows.Forms.TextBox tbTitle;
		protected DevExpress.XtraGrid.Columns.GridColumn colDynVisibility;
		private System.Windows.Forms.Label lbHeight;
		/// <summary>
		/// Graph height field: enabled and filled in graph mode, disabled and blank in preferences
		/// mode.
		/// </summary>
		private System.Windows.Forms.NumericUpDown nudHeight;
		private System.Windows.Forms.GroupBox gbGeneral;
		private System.Windows.Forms.Label lbBackColor;
		private qualelia.View.Utility.ButtonColorEdit btBackgroundColor;

		/// <summary>
		/// Designer layout. Defaults set here: a read-only name column bound to Name, whole-number
		/// pen widths from 1 to 10, a length resolution step of 0.1, height up to 1000 starting at
		/// 66, and multi-row selection.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalPropertiesTab));
			this.gridControl1 = new DevExpress.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.colDynVisibility = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colColor = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDynColor = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colPaintStyle = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colWidth = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.colDynWidth = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colLength = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colLengthRes = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.lbHeight = new System.Windows.Forms.Label();
			this.nudHeight = new System.Windows.Forms.NumericUpDown();
			this.gbTitle = new System.Windows.Forms.GroupBox();
			this.pnlTitleApp = new System.Windows.Forms.Panel();
			this.lbBackColor = new System.Windows.Forms.Label();
			this.btBackgroundColor = new qualelia.View.Utility.ButtonColorEdit();
			this.lbFore = new System.Windows.Forms.Label();
			this.lbFont = new System.Windows.Forms.Label();
			this.tbFontDummy = new System.Windows.Forms.TextBox();
			this.lbAlignment = new System.Windows.Forms.Label();
			this.btColor = new qualelia.View.Utility.ButtonColorEdit();
			this.rbAlignLeft = new System.Windows.Forms.RadioButton();
			this.rbAlignRight = new System.Windows.Forms.RadioButton();
			this.rbAlignMiddle = new System.Windows.Forms.RadioButton();
			this.pnlTitleText = new System.Windows.Forms.Panel();
			this.lbText = new System.Windows.Forms.Label();
			this.tbTitle = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
			this.pnlTitle.SuspendLayout();
			this.gbGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudHeight)).BeginInit();
			this.gbTitle.SuspendLayout();
			this.pnlTitleApp.SuspendLayout();
			this.pnlTitleText.SuspendLayout();
			this.SuspendLayout();
			// 
			// gridControl1
			// 
			resources.ApplyResources(this.gridControl1, "gridControl1");
			this.gridControl1.MainView = this.gridView1;
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.repositoryItemTextEdit1,
				this.repositoryItemCheckEdit1,
				this.repositoryItemSpinEdit1,
				this.repositoryItemSpinEdit2});
			this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gridView1});
			// 
			// gridView1
			// 
			this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colName,
				this.colDynVisibility,
				this.colColor,
				this.colDynColor,
				this.colPaintStyle,
				this.colWidth,
				this.colDynWidth,
				this.colLength,
				this.colLengthRes});
			this.gridView1.GridControl = this.gridControl1;
			resources.ApplyResources(this.gridView1, "gridView1");
			this.gridView1.Name = "gridView1";
			this.gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
			this.gridView1.OptionsBehavior.KeepGroupExpandedOnSorting = false;
			this.gridView1.OptionsCustomization.AllowFilter = false;
			this.gridView1.OptionsDetail.AllowZoomDetail = false;
			this.gridView1.OptionsDetail.EnableMasterViewMode = false;
			this.gridView1.OptionsMenu.EnableColumnMenu = false;
			this.gridView1.OptionsMenu.EnableFooterMenu = false;
			this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridView1.OptionsNavigation.AutoMoveRowFocus = false;
			this.gridView1.OptionsSelection.MultiSelect = true;
			this.gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridView1.OptionsView.ShowGroupPanel = false;
			this.gridView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridView1_MouseUp);
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			this.colName.ColumnEdit = this.repositoryItemTextEdit1;
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			this.colName.OptionsColumn.AllowEdit = false;
			this.colName.OptionsColumn.ReadOnly = true;
			// 
			// repositoryItemTextEdit1
			// 
			resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			this.repositoryItemTextEdit1.ReadOnly = true;
			// 
			// colDynVisibility
			// 
			resources.ApplyResources(this.colDynVisibility, "colDynVisibility");
			this.colDynVisibility.FieldName = "DynamicVisibilityId";
			this.colDynVisibility.Name = "colDynVisibility";
			// 
			// colColor
			// 
			resources.ApplyResources(this.colColor, "colColor");
			this.colColor.FieldName = "ColorIndex";
			this.colColor.Name = "colColor";
			// 
			// colDynColor
			// 
			resources.ApplyResources(this.colDynColor, "colDynColor");
			this.colDynColor.FieldName = "DynamicColorId";
			this.colDynColor.Name = "colDynColor";
			// 
			// colPaintStyle
			// 
			resources.ApplyResources(this.colPaintStyle, "colPaintStyle");
			this.colPaintStyle.FieldName = "PaintStyleEditValue";
			this.colPaintStyle.Name = "colPaintStyle";
			// 
			// colWidth
			// 
			resources.ApplyResources(this.colWidth, "colWidth");
			this.colWidth.ColumnEdit = this.repositoryItemSpinEdit1;
			this.colWidth.FieldName = "PenWidth";
			this.colWidth.Name = "colWidth";
			// 
			// repositoryItemSpinEdit1
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
			this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit1.IsFloatValue = false;
			this.repositoryItemSpinEdit1.Mask.EditMask = resources.GetString("repositoryItemSpinEdit1.Mask.EditMask");
			this.repositoryItemSpinEdit1.MaxValue = new decimal(new int[] {
				10,
				0,
				0,
				0});
			this.repositoryItemSpinEdit1.MinValue = new decimal(new int[] {
				1,
				0,
				0,
				0});
			this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
			// 
			// colDynWidth
			// 
			resources.ApplyResources(this.colDynWidth, "colDynWidth");
			this.colDynWidth.FieldName = "DynamicWidthId";
			this.colDynWidth.Name = "colDynWidth";
			// 
			// colLength
			// 
			resources.ApplyResources(this.colLength, "colLength");
			this.colLength.FieldName = "LengthChannelId";
			this.colLength.Name = "colLength";
			// 
			// colLengthRes
			// 
			resources.ApplyResources(this.colLengthRes, "colLengthRes");
			this.colLengthRes.ColumnEdit = this.repositoryItemSpinEdit2;
			this.colLengthRes.FieldName = "LengthResolution";
			this.colLengthRes.Name = "colLengthRes";
			// 
			// repositoryItemSpinEdit2
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit2, "repositoryItemSpinEdit2");
			this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit2.Increment = new decimal(new int[] {
				1,
				0,
				0,
				65536});
			this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
			// 
			// repositoryItemCheckEdit1
			// 
			resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
			this.repositoryItemCheckEdit1.FullFocusRect = true;
			this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
			// 
			// pnlTitle
			// 
			resources.ApplyResources(this.pnlTitle, "pnlTitle");
			this.pnlTitle.Controls.Add(this.gbGeneral);
			this.pnlTitle.Controls.Add(this.gbTitle);
			this.pnlTitle.Name = "pnlTitle";
			// 
			// gbGeneral
			// 
			this.gbGeneral.Controls.Add(this.lbHeight);
			this.gbGeneral.Controls.Add(this.nudHeight);
			resources.ApplyResources(this.gbGeneral, "gbGeneral");
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.TabStop = false;
			// 
			// lbHeight
			// 
			resources.ApplyResources(this.lbHeight, "lbHeight");
			this.lbHeight.Name = "lbHeight";
			// 
			// nudHeight
			// 
			resources.ApplyResources(this.nudHeight, "nudHeight");
			this.nudHeight.Maximum = new decimal(new int[] {
				1000,
				0,
				0,
				0});
			this.nudHeight.Name = "nudHeight";
			this.nudHeight.Value = new decimal(new int[] {
				66,
				0,
				0,
				0});
			// 
			// gbTitle
			// 
			resources.ApplyResources(this.gbTitle, "gbTitle");
			this.gbTitle.Controls.Add(this.pnlTitleApp);
			this.gbTitle.Controls.Add(this.pnlTitleText);
			this.gbTitle.Name = "gbTitle";
			this.gbTitle.TabStop = false;
			// 
			// pnlTitleApp
			// 
			this.pnlTitleApp.Controls.Add(this.lbBackColor);
			this.pnlTitleApp.Controls.Add(this.btBackgroundColor);
			this.pnlTitleApp.Controls.Add(this.lbFore);
			this.pnlTitleApp.Controls.Add(this.lbFont);
			this.pnlTitleApp.Controls.Add(this.tbFontDummy);
			this.pnlTitleApp.Controls.Add(this.lbAlignment);
			this.pnlTitleApp.Controls.Add(this.btColor);
			this.pnlTitleApp.Controls.Add(this.rbAlignLeft);
			this.pnlTitleApp.Controls.Add(this.rbAlignRight);
			this.pnlTitleApp.Controls.Add(this.rbAlignMiddle);
			resources.ApplyResources(this.pnlTitleApp, "pnlTitleApp");
			this.pnlTitleApp.Name = "pnlTitleApp";
			// 
			// lbBackColor
			// 
			resources.ApplyResources(this.lbBackColor, "lbBackColor");
			this.lbBackColor.Name = "lbBackColor";
			// 
			// btBackgroundColor
			// 
			this.btBackgroundColor.AllowTransparant = false;
			this.btBackgroundColor.DifferentColors = false;
			resources.ApplyResources(this.btBackgroundColor, "btBackgroundColor");
			this.btBackgroundColor.Name = "btBackgroundColor";
			this.btBackgroundColor.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btBackgroundColor.UseVisualStyleBackColor = true;
			// 
			// lbFore
			// 
			resources.ApplyResources(this.lbFore, "lbFore");
			this.lbFore.Name = "lbFore";
			// 
			// lbFont
			// 
			resources.ApplyResources(this.lbFont, "lbFont");
			this.lbFont.Name = "lbFont";
			// 
			// tbFontDummy
			// 
			resources.ApplyResources(this.tbFontDummy, "tbFontDummy");
			this.tbFontDummy.Name = "tbFontDummy";
			// 
			// lbAlignment
			// 
			resources.ApplyResources(this.lbAlignment, "lbAlignment");
			this.lbAlignment.Name = "lbAlignment";
			// 
			// btColor
			// 
			this.btColor.AllowTransparant = false;
			this.btColor.DifferentColors = false;
			resources.ApplyResources(this.btColor, "btColor");
			this.btColor.Name = "btColor";
			this.btColor.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btColor.UseVisualStyleBackColor = true;
			// 
			// rbAlignLeft
			// 
			resources.ApplyResources(this.rbAlignLeft, "rbAlignLeft");
			this.rbAlignLeft.Name = "rbAlignLeft";
			this.rbAlignLeft.TabStop = true;
			this.rbAlignLeft.UseVisualStyleBackColor = true;
			// 
			// rbAlignRight
			// 
			resources.ApplyResources(this.rbAlignRight, "rbAlignRight");
			this.rbAlignRight.Name = "rbAlignRight";
			this.rbAlignRight.TabStop = true;
			this.rbAlignRight.UseVisualStyleBackColor = true;
			// 
			// rbAlignMiddle
			// 
			resources.ApplyResources(this.rbAlignMiddle, "rbAlignMiddle");
			this.rbAlignMiddle.Name = "rbAlignMiddle";
			this.rbAlignMiddle.TabStop = true;
			this.rbAlignMiddle.UseVisualStyleBackColor = true;
			// 
			// pnlTitleText
			// 
			this.pnlTitleText.Controls.Add(this.lbText);
			this.pnlTitleText.Controls.Add(this.tbTitle);
			resources.ApplyResources(this.pnlTitleText, "pnlTitleText");
			this.pnlTitleText.Name = "pnlTitleText";
			// 
			// lbText
			// 
			resources.ApplyResources(this.lbText, "lbText");
			this.lbText.Name = "lbText";
			// 
			// tbTitle
			// 
			resources.ApplyResources(this.tbTitle, "tbTitle");
			this.tbTitle.Name = "tbTitle";
			// 
			// SignalPropertiesTab
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gridControl1);
			this.Controls.Add(this.pnlTitle);
			this.Name = "SignalPropertiesTab";
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
			this.pnlTitle.ResumeLayout(false);
			this.pnlTitle.PerformLayout();
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudHeight)).EndInit();
			this.gbTitle.ResumeLayout(false);
			this.pnlTitleApp.ResumeLayout(false);
			this.pnlTitleApp.PerformLayout();
			this.pnlTitleText.ResumeLayout(false);
			this.pnlTitleText.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
