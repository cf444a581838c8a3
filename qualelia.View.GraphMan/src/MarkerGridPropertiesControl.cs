/*
 * Defines the marker grid's per-channel row model, the preferences page for the grid's colours,
 * font and visibility, and a combo box editor that previews channel paint styles. MarkerGridRow
 * wraps a ChannelRef and holds two-cursor values as text and numbers, with "-" marking a missing
 * value. MarkerGridPropertiesControl copies settings from a PrefGraphMan into its controls in
 * LoadDatasource and writes them back in SaveDatasource. LoadDatasource must run first, because it
 * sets the config and mode that SaveDatasource uses. RepositoryItemPaintStyleComboEdit registers
 * itself with DevExpress and draws each drop-down item through the static PaintItem.
 */
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.View.GraphMan.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using qualelia.Utility;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.Utils.Controls;
using DevExpress.XtraGrid.Views.Base;

namespace qualelia.View.GraphMan
{
  /// <summary>
  /// One row per channel: name, unit and comments are read live from the channel, while the cursor
  /// values and statistics are plain fields that start as "-" until filled in.
  /// </summary>
  internal class MarkerGridRow
  {
    public MarkerGridRow(ChannelRef channel)
    {
      Channel = channel;

      // Index 0 and 1 hold the two cursors; "-" is the sentinel that GetDyDx checks before it
      // trusts the matching Y entry.
      YStr = new[] { "-", "-" };
      // Numeric cursor values paired with YStr; they start at 0, so they only count when the
      // matching YStr entry is not "-".
      Y = new double[2];
      DeltaY = "-";
      YMax = "-";
      YMin = "-";
      Average = "-";
      StdDev = "-";
    }

    public ChannelRef Channel { get; }

    /// <summary>
    /// Setting a value is ignored while the channel uses dynamic visibility.
    /// </summary>
    public bool IsVisible
    {
      get => Channel.IsVisible;
      set
      {
        if (Channel.IsUsingDynamicVisibility)
          return;

        // ToggleVisibility flips the state rather than setting it, so it is only called when the
        // requested value differs; otherwise a repeated assignment would hide a visible channel.
        if(Channel.IsVisible != value)
        {
          Channel.ToggleVisibility();
        }
      }
    }

    public string Name => Channel.Name;

    public string Unit => Channel.Unit;

    public string Comment => Channel.GetComment();

    public string Comment1 => Channel.Comment1;

    public string Comment2 => Channel.Comment2;

    public string[] YStr;
    public double[] Y;
    public string DeltaY;
    public string YMax;
    public string YMin;
    public string Average;
    public string StdDev;

    /// <summary>
    /// The \Delta Y/\Delta X of both cursors
    /// </summary>
    public string GetDyDx(double dx)
    {
      // A NaN cursor distance yields "-" instead of a formatted NaN.
      if (double.IsNaN(dx))
        return "-";

      if (YStr[0] == "-" || YStr[1] == "-")
        return "-";

      // Worked example: Y[0]=2, Y[1]=5, dx=1.5 gives (5-2)/1.5 = 2, formatted in the channel's own
      // format.
      return Channel.FormatValue((Y[1] - Y[0]) / dx, false);
    }
  }

  /// <summary>
  /// Settings page for the marker grid, shown as a preferences node with no child nodes; it edits a
  /// PrefGraphMan either directly or through a GraphManager's config.
  /// </summary>
  public class MarkerGridPropertiesControl : UserControl, IViewPropertiesNode, IViewPreferencesNodeWithHelp, IViewPreferencesNode
  {
    /// <summary>
    /// Font editor created at construction in place of the lbFont label.
    /// </summary>
    readonly GenericValueEditor fontEditor;

    /// <summary>
    /// Store a reference to the preferences/lanrilio for constructing a ChannelPropertiesTab
    /// </summary>
    PrefGraphMan config;

    /// <summary>
    /// Either set soley through <see cref="LoadDatasource(object, bool)"/> before calling save.
    /// </summary>
    bool preferences;

    private IContainer components;
    private ComboBox cbMarkerGridVisibility;
    private Label lbVisibility;
    private ButtonColorEdit clGrid;
    private ButtonColorEdit clBackground;
    private Label lbBackground;
    private Label lbGrid;
    private ButtonColorEdit clHeaderText;
    private Label lbHeaderTextColor;
    private Label lbFont;
    private GroupBox groupBoxHeader;
    private GroupBox groupBoxGeneral;
    private Label lbFontText;
    private Label lbFocusedText;
    private Label lbFocusedBackground;
    private ButtonColorEdit clFocusedTextColor;
    private ButtonColorEdit clFocusedBackgroundColor;
    private GroupBox gbFocused;
    private RadioButton rbCustomColor;
    private RadioButton rbUseSignalColor;

    public MarkerGridPropertiesControl() : base()
    {
      InitializeComponent();
      //data is in config
      Nodes = new List<IViewPreferencesNode>();

      // Item order must match the MarkerGridVisibility values, because LoadDatasource and
      // SaveDatasource convert between SelectedIndex and the enum by casting.
      cbMarkerGridVisibility.Items.Add(Properties.Resources.MarkerGridVisibleNever);
      cbMarkerGridVisibility.Items.Add(Properties.Resources.MarkerGridVisibleWhenPaused);
      cbMarkerGridVisibility.Items.Add(Properties.Resources.MarkerGridVisibleAlways);
      cbMarkerGridVisibility.Items.Add(Properties.Resources.MarkerGridVisibleManual);

      // Must follow InitializeComponent, since the label has to exist and already sit in its
      // parent group box.
      fontEditor = ReplaceLabelWithFontControl(lbFont);
      AutoSelectionHelper.Register(Controls);
    }

    public string NodeName => Properties.Resources.MarkerGrid;

    public System.Drawing.Image NodeImage => Icons.Gui.All.Images.GridRaster(16);


    public Control PreferencesControl => this;

    public System.Collections.Generic.List<IViewPreferencesNode> Nodes { get; }

    /// <summary>
    /// With bPreferences the datasource is cast to PrefGraphMan, and a wrong type throws; otherwise
    /// it is read as a GraphManager, and anything else leaves config as it was.
    /// </summary>
    public void LoadDatasource(object datasource, bool bPreferences)
    {
      preferences = bPreferences;
      if (bPreferences)
        config = (PrefGraphMan)datasource;
      else
      {
        GraphManager gm = datasource as GraphManager;
        if (gm != null)
          config = gm.Config;
      }

      //set values
      cbMarkerGridVisibility.SelectedIndex = (int)config.MarkerGridVisibility;

      //static gridlines
      clBackground.SelectedColor = config.MarkerGridBackgroundColor;
      clGrid.SelectedColor = config.MarkerGridColor;

      //text settings
      clFocusedBackgroundColor.SelectedColor = config.MarkerGridFocusedBackgroundColor; 
      clHeaderText.SelectedColor = config.MarkerGridHeaderTextColor;
      fontEditor.Value = config.ScaledMarkerGridFont.ActualFont;

      // If the mode is neither value, neither radio button is changed.
      if (config.MarkerGridFocusedTextColorMode == MarkerGridSignalColorMode.UseSignalColor)
        rbUseSignalColor.Checked = true;
      else if (config.MarkerGridFocusedTextColorMode == MarkerGridSignalColorMode.Custom)
        rbCustomColor.Checked = true;

      // Loaded regardless of mode; whether the picker is enabled follows the radio buttons through
      // rb_CheckedChanged.
      clFocusedTextColor.SelectedColor = config.MarkerGridFocusedTextColor;
    }

    /// <summary>
    /// Writes every control value into the config that LoadDatasource stored, and then may copy
    /// that config into the matching Preferences slot.
    /// </summary>
    public void SaveDatasource(bool bApplyToPreferences)
    {
      // The index cast relies on the item order set up in the constructor.
      config.MarkerGridVisibility = (MarkerGridVisibility)cbMarkerGridVisibility.SelectedIndex;

      //static gridlines
      config.MarkerGridColor = clGrid.SelectedColor;
      config.MarkerGridBackgroundColor = clBackground.SelectedColor;

      //text settings
      config.MarkerGridHeaderTextColor = clHeaderText.SelectedColor;
      config.MarkerGridFocusedBackgroundColor = clFocusedBackgroundColor.SelectedColor;

      config.ScaledMarkerGridFont.ActualFont = (Font)fontEditor.Value;

      // If neither button is checked, the stored mode keeps its earlier value.
      if (rbUseSignalColor.Checked)
        config.MarkerGridFocusedTextColorMode = MarkerGridSignalColorMode.UseSignalColor;
      else if (rbCustomColor.Checked)
        config.MarkerGridFocusedTextColorMode = MarkerGridSignalColorMode.Custom;

      config.MarkerGridFocusedTextColor = clFocusedTextColor.SelectedColor;

      // In preferences mode the config is the preferences object itself, so the writes above are
      // already final.
      if (preferences)
        return; // changes are done directly to the config (Preferences)

      // Without bApplyToPreferences only the GraphManager's own config has changed.
      if (!bApplyToPreferences)
        return;

      // Picks the Preferences slot from the config's modes: Hd with Plr goes to PlrHdGraphMan, Hd
      // alone to HdGraphMan, Plr with Analyzer to PlrAnalyzerGraphMan, Plr alone to PlrGraphMan,
      // and anything else to GraphMan. AnalyzerMode is only looked at when HdMode is false. The
      // config is stored as a Clone() rather than the live instance.
      if (config.HdMode)
      {
        if (config.PlrMode)
          Preferences.PlrHdGraphMan = config.Clone();
        else
          Preferences.HdGraphMan = config.Clone();
      }
      else
      {
        if (config.PlrMode)
        {
          if (config.AnalyzerMode)
            Preferences.PlrAnalyzerGraphMan = config.Clone();
          else
            Preferences.PlrGraphMan = config.Clone();
        }
        else
          Preferences.GraphMan = config.Clone();
      }
    }
    /// <summary>
    /// Utility function that replaces a text control with a font editor.
    /// </summary>
    private static GenericValueEditor ReplaceLabelWithFontControl(Label control)
    {
      // The editor copies the label's size, position, anchor and tab index; the label stays in its
      // parent, and BringToFront places the editor over it.
      GenericValueEditor newControl = new GenericValueEditor();
      newControl.EditedType = typeof(Font);
      newControl.Size = control.Size;
      newControl.Location = control.Location;
      newControl.Anchor = control.Anchor;
      newControl.TabIndex = control.TabIndex;

      control.Parent.Controls.Add(newControl);
      newControl.BringToFront();

      return newControl;
    }

    /// <summary>
    /// Shared by both radio buttons: the custom text colour picker is enabled only while the custom
    /// option is checked.
    /// </summary>
    private void rb_CheckedChanged(object sender, EventArgs e)
    {
      clFocusedTextColor.Enabled = rbCustomColor.Checked;
    }

    #region IViewPreferencesNodeWithHelp implementation
    /// <summary>
    /// Assignments are ignored; the topic is always the fixed internal HelpTopic.
    /// </summary>
    string IViewPreferencesNodeWithHelp.HelpTopic
    {
      get { return HelpTopic; }
      set { }
    }

    internal static string HelpTopic => "iPDA_TrendView_Markergrid";
    #endregion

    /// <summary>
    /// Releases designer components before the base disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the control tree; text, sizes and positions come from the resource file through
    /// ApplyResources, so layout changes belong there.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(MarkerGridPropertiesControl));
      cbMarkerGridVisibility = new ComboBox();
      lbVisibility = new Label();
      lbBackground = new Label();
      lbGrid = new Label();
      lbHeaderTextColor = new Label();
      lbFont = new Label();
      groupBoxHeader = new GroupBox();
      clHeaderText = new ButtonColorEdit();
      groupBoxGeneral = new GroupBox();
      lbFontText = new Label();
      clGrid = new ButtonColorEdit();
      clBackground = new ButtonColorEdit();
      clFocusedBackgroundColor = new ButtonColorEdit();
      clFocusedTextColor = new ButtonColorEdit();
      lbFocusedBackground = new Label();
      lbFocusedText = new Label();
      gbFocused = new GroupBox();
      rbCustomColor = new RadioButton();
      rbUseSignalColor = new RadioButton();
      groupBoxHeader.SuspendLayout();
      groupBoxGeneral.SuspendLayout();
      gbFocused.SuspendLayout();
      SuspendLayout();
      // 
      // cbMarkerGridVisibility
      // 
      resources.ApplyResources(cbMarkerGridVisibility, "cbMarkerGridVisibility");
      cbMarkerGridVisibility.DropDownStyle = ComboBoxStyle.DropDownList;
      cbMarkerGridVisibility.FormattingEnabled = true;
      cbMarkerGridVisibility.Name = "cbMarkerGridVisibility";
      // 
      // lbVisibility
      // 
      resources.ApplyResources(lbVisibility, "lbVisibility");
      lbVisibility.Name = "lbVisibility";
      // 
      // lbBackground
      // 
      resources.ApplyResources(lbBackground, "lbBackground");
      lbBackground.Name = "lbBackground";
      // 
      // lbGrid
      // 
      resources.ApplyResources(lbGrid, "lbGrid");
      lbGrid.Name = "lbGrid";
      // 
      // lbHeaderTextColor
      // 
      resources.ApplyResources(lbHeaderTextColor, "lbHeaderTextColor");
      lbHeaderTextColor.Name = "lbHeaderTextColor";
      // 
      // lbFont
      // 
      resources.ApplyResources(lbFont, "lbFont");
      lbFont.BorderStyle = BorderStyle.FixedSingle;
      lbFont.Name = "lbFont";
      // 
      // groupBoxHeader
      // 
      resources.ApplyResources(groupBoxHeader, "groupBoxHeader");
      groupBoxHeader.Controls.Add(clHeaderText);
      groupBoxHeader.Controls.Add(lbHeaderTextColor);
      groupBoxHeader.Name = "groupBoxHeader";
      groupBoxHeader.TabStop = false;
      // 
      // clHeaderText
      // 
      clHeaderText.AllowTransparant = false;
      clHeaderText.DifferentColors = false;
      resources.ApplyResources(clHeaderText, "clHeaderText");
      clHeaderText.Name = "clHeaderText";
      clHeaderText.SelectedColor = Color.FromArgb(255, 255, 255);
      clHeaderText.UseVisualStyleBackColor = true;
      // 
      // groupBoxGeneral
      // 
      resources.ApplyResources(groupBoxGeneral, "groupBoxGeneral");
      groupBoxGeneral.Controls.Add(lbFontText);
      groupBoxGeneral.Controls.Add(lbFont);
      groupBoxGeneral.Controls.Add(lbBackground);
      groupBoxGeneral.Controls.Add(lbVisibility);
      groupBoxGeneral.Controls.Add(lbGrid);
      groupBoxGeneral.Controls.Add(cbMarkerGridVisibility);
      groupBoxGeneral.Controls.Add(clGrid);
      groupBoxGeneral.Controls.Add(clBackground);
      groupBoxGeneral.Name = "groupBoxGeneral";
      groupBoxGeneral.TabStop = false;
      // 
      // lbFontText
      // 
      resources.ApplyResources(lbFontText, "lbFontText");
      lbFontText.Name = "lbFontText";
      // 
      // clGrid
      // 
      clGrid.AllowTransparant = true;
      clGrid.DifferentColors = false;
      resources.ApplyResources(clGrid, "clGrid");
      clGrid.Name = "clGrid";
      clGrid.SelectedColor = Color.FromArgb(255, 255, 255);
      clGrid.UseVisualStyleBackColor = true;
      // 
      // clBackground
      // 
      clBackground.AllowTransparant = true;
      clBackground.DifferentColors = false;
      resources.ApplyResources(clBackground, "clBackground");
      clBackground.Name = "clBackground";
      clBackground.SelectedColor = Color.FromArgb(255, 255, 255);
      clBackground.UseVisualStyleBackColor = true;
      // 
      // clFocusedBackgroundColor
      // 
      clFocusedBackgroundColor.AllowTransparant = false;
      clFocusedBackgroundColor.DifferentColors = false;
      resources.ApplyResources(clFocusedBackgroundColor, "clFocusedBackgroundColor");
      clFocusedBackgroundColor.Name = "clFocusedBackgroundColor";
      clFocusedBackgroundColor.SelectedColor = Color.FromArgb(255, 255, 255);
      clFocusedBackgroundColor.UseVisualStyleBackColor = true;
      // 
      // clFocusedTextColor
      // 
      clFocusedTextColor.AllowTransparant = false;
      clFocusedTextColor.DifferentColors = false;
      resources.ApplyResources(clFocusedTextColor, "clFocusedTextColor");
      clFocusedTextColor.Name = "clFocusedTextColor";
      clFocusedTextColor.SelectedColor = Color.FromArgb(255, 255, 255);
      clFocusedTextColor.UseVisualStyleBackColor = true;
      // 
      // lbFocusedBackground
      // 
      resources.ApplyResources(lbFocusedBackground, "lbFocusedBackground");
      lbFocusedBackground.Name = "lbFocusedBackground";
      // 
      // lbFocusedText
      // 
      resources.ApplyResources(lbFocusedText, "lbFocusedText");
      lbFocusedText.Name = "lbFocusedText";
      // 
      // gbFocused
      // 
      resources.ApplyResources(gbFocused, "gbFocused");
      gbFocused.Controls.Add(rbCustomColor);
      gbFocused.Controls.Add(rbUseSignalColor);
      gbFocused.Controls.Add(lbFocusedText);
      gbFocused.Controls.Add(clFocusedTextColor);
      gbFocused.Controls.Add(lbFocusedBackground);
      gbFocused.Controls.Add(clFocusedBackgroundColor);
      gbFocused.Name = "gbFocused";
      gbFocused.TabStop = false;
      // 
      // rbCustomColor
      // 
      resources.ApplyResources(rbCustomColor, "rbCustomColor");
      rbCustomColor.Name = "rbCustomColor";
      rbCustomColor.TabStop = true;
      rbCustomColor.UseVisualStyleBackColor = true;
      rbCustomColor.CheckedChanged += new EventHandler(rb_CheckedChanged);
      // 
      // rbUseSignalColor
      // 
      resources.ApplyResources(rbUseSignalColor, "rbUseSignalColor");
      rbUseSignalColor.Name = "rbUseSignalColor";
      rbUseSignalColor.TabStop = true;
      rbUseSignalColor.UseVisualStyleBackColor = true;
      rbUseSignalColor.CheckedChanged += new EventHandler(rb_CheckedChanged);
      // 
      // MarkerGridPropertiesControl
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(gbFocused);
      Controls.Add(groupBoxGeneral);
      Controls.Add(groupBoxHeader);
      Name = "MarkerGridPropertiesControl";
      groupBoxHeader.ResumeLayout(false);
      groupBoxHeader.PerformLayout();
      groupBoxGeneral.ResumeLayout(false);
      groupBoxGeneral.PerformLayout();
      gbFocused.ResumeLayout(false);
      gbFocused.PerformLayout();
      ResumeLayout(false);
    }
  }

  /// <summary>
  /// Defines the element for selecting signal paint styles in
  /// HdGraphicalConfig
  /// </summary>
  [UserRepositoryItem("RegisterPaintStyleComboEdit")]
  internal class RepositoryItemPaintStyleComboEdit : RepositoryItemComboBox
  {
    /// <summary>
    /// Half-height in pixels of the line symbols drawn by PaintItem.
    /// </summary>
    private const int SymbolWidth = 4;
    /// <summary>
    /// Registration runs once, the first time the type is used, so the editor name is known before
    /// any instance is created.
    /// </summary>
    static RepositoryItemPaintStyleComboEdit()
    {
      RegisterPaintStyleComboEdit();
    }

    public static void RegisterPaintStyleComboEdit()
    {
      // Links the name "PaintStyleComboEdit" to the edit class, view info and painter, so that
      // EditorTypeName resolves to this editor.
      EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo("PaintStyleComboEdit",
          typeof(PaintStyleComboEdit), typeof(RepositoryItemPaintStyleComboEdit),
          typeof(PaintStyleViewInfo), new PaintStyleEditPainter(), false, EditImageIndexes.ButtonEdit,
          typeof(DevExpress.Accessibility.ButtonEditAccessible)));
    }
    public RepositoryItemPaintStyleComboEdit()
    {
      // ImmediatePopup and TextEditStyle are overridden below, so their setters force fixed
      // values; HideTextEditor ends up stored as DisableTextEditor.
      ImmediatePopup = true;
      TextEditStyle = TextEditStyles.HideTextEditor;
      ReadOnly = false;
      AllowNullInput = DefaultBoolean.False;
    }

    public override string EditorTypeName
    {
      get
      {
        return "PaintStyleComboEdit";
      }
    }
    /// <summary>
    /// Replaces the default drawing only for ChannelPaintStyle items; other items fall through to
    /// normal drawing.
    /// </summary>
    protected override void RaiseDropDownCustomDrawItem(ListBoxDrawItemEventArgs e)
    {
      if (!(e.Item is ChannelPaintStyle))
        return;

      //Draw the background first. To do this, clear the rectangle area to be filled with color:
      if (e.State != DrawItemState.None)
      {
        e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, e.Bounds);
      }
      else
      {
        e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, e.Bounds);
      }

      // Previews use the owner editor's channel colour and digital flag when its value is a
      // ChannelRefInfo; otherwise they fall back to blue on white.
      SignalPropertiesTab.ChannelRefInfo channel = OwnerEdit.EditValue as SignalPropertiesTab.ChannelRefInfo;
      if (channel != null)
        PaintItem(e.Graphics, e.Bounds, channel.GetColor(), SignalPropertiesTab.ChannelRefInfo.BackgroundColor,
            (ChannelPaintStyle)e.Item, channel.IsDigital());
      else
        PaintItem(e.Graphics, e.Bounds, System.Drawing.Color.Blue, System.Drawing.Color.White,
            (ChannelPaintStyle)e.Item, false);

      // Marks the item as drawn so the default text rendering is skipped.
      e.Handled = true;
    }

    public override bool ImmediatePopup
    {
      get
      {
        return base.ImmediatePopup;
      }
      // Any assigned value is ignored; the popup is always immediate.
      set
      {
        base.ImmediatePopup = true;
      }
    }
    /// <summary>
    /// Always reports and stores DisableTextEditor, whatever is assigned.
    /// </summary>
    public override TextEditStyles TextEditStyle
    {
      get
      {
        return TextEditStyles.DisableTextEditor;
      }
      set
      {
        base.TextEditStyle = TextEditStyles.DisableTextEditor;
      }
    }
    /// <summary>
    /// Centres a symbol in rect: it builds a path for the style, fills a 24x14 box in backColor
    /// with a black border, then strokes or fills the path, or draws a letter for text styles.
    /// Example: rect (0,0,40,20) gives centre (20,10) and box (8,3,24,14).
    /// </summary>
    public static void PaintItem(System.Drawing.Graphics g, Rectangle rect, System.Drawing.Color color, System.Drawing.Color backColor, ChannelPaintStyle style, bool bDigital)
    {
      // Width and height are halved with integer division, so an odd width of 41 still gives an
      // offset of 20.
      float x = rect.X + rect.Width / 2;
      float y = rect.Y + rect.Height / 2;
      bool bSmooting = true;

      var path = new GraphicsPath();
      switch (style)
      {
        case ChannelPaintStyle.Line:
          // Digital channels show a square pulse 20 pixels wide and 2*SymbolWidth high; analog
          // ones show a zigzag.
          if (bDigital)
            path.AddLines(new[] { new PointF(x - 10, y + SymbolWidth),
              new PointF(x - 5, y + SymbolWidth),
              new PointF(x - 5, y - SymbolWidth),
              new PointF(x + 5, y - SymbolWidth),
              new PointF(x + 5, y + SymbolWidth),
              new PointF(x + 10, y + SymbolWidth) });
          else
            path.AddLines(new[] { new PointF(x - 10, y + SymbolWidth + 1),
              new PointF(x - 3, y - SymbolWidth + 2),
              new PointF(x + 2, y + SymbolWidth - 2),
              new PointF(x + 10, y - SymbolWidth - 1) });
          break;
        case ChannelPaintStyle.FilledLine:
          // The digital pulse ends back at its start point so the fill closes along the baseline.
          if (bDigital)
            path.AddLines(new[] { new PointF(x - 10, y + SymbolWidth),
              new PointF(x - 5, y + SymbolWidth),
              new PointF(x - 5, y - SymbolWidth),
              new PointF(x + 5, y - SymbolWidth),
              new PointF(x + 5, y + SymbolWidth),
              new PointF(x + 10, y + SymbolWidth),
              new PointF(x - 10, y + SymbolWidth)
            });
          else
            path.AddPolygon(new[] { new PointF(x - 10, y + SymbolWidth + 1),
                     new PointF(x - 3, y - SymbolWidth + 2),
                     new PointF(x + 2, y + SymbolWidth - 2),
                     new PointF(x + 10, y - SymbolWidth - 1),
                     new PointF(x + 10, y),
                     new PointF(x - 10, y) });
          break;
        case ChannelPaintStyle.Circle:
          path.AddEllipse(x - 4, y - 4, 8, 8);
          break;
        case ChannelPaintStyle.Square:
          path.AddRectangle(new RectangleF(x - 4, y - 4, 8, 8));
          // Turning off antialiasing keeps the square's edges on whole pixels.
          bSmooting = false;
          break;
        case ChannelPaintStyle.Diamond:
          path.AddPolygon(new[] { new PointF(x, y - 4),
                   new PointF(x + 4, y),
                   new PointF(x, y + 4),
                   new PointF(x - 4, y) });
          break;
        case ChannelPaintStyle.TriangleUp:
          path.AddPolygon(new[] { new PointF(x, y - 4),
                  new PointF(x + 4, y + 4),
                  new PointF(x - 4, y + 4) });
          break;
        case ChannelPaintStyle.TriangleDown:
          path.AddPolygon(new[] { new PointF(x - 4, y - 4),
                   new PointF(x + 4, y - 4),
                   new PointF(x, y + 4) });
          break;
        case ChannelPaintStyle.TriangleLeft:
          path.AddPolygon(new[] { new PointF(x - 4, y),
                  new PointF(x + 4, y - 4),
                  new PointF(x + 4, y + 4) });
          break;
        case ChannelPaintStyle.TriangleRight:
          path.AddPolygon(new[] { new PointF(x + 4, y),
                   new PointF(x - 4, y + 4),
                   new PointF(x - 4, y - 4) });
          break;
        // Closing through the bottom-right corner fills under the zigzag; FilledLineTop closes
        // through the top-left corner and fills above it.
        case ChannelPaintStyle.FilledLineBottom:
          path.AddPolygon(new[] { new PointF(x - 10, y + 5),
                     new PointF(x - 3, y - 2),
                     new PointF(x + 2, y + 2),
                     new PointF(x + 10, y - 5),
                     new PointF(x + 10, y + 5) });

          break;
        case ChannelPaintStyle.FilledLineTop:
          path.AddPolygon(new[] { new PointF(x - 10, y + 5),
                     new PointF(x - 3, y - 2),
                     new PointF(x + 2, y + 2),
                     new PointF(x + 10, y - 5),
                     new PointF(x - 10, y - 5) });
          break;
      }
      //first paint background rect
      using (SolidBrush b = new SolidBrush(backColor))
      {
        RectangleF r = new RectangleF(x - 12, y - 7, 24, 14);
        g.FillRectangle(b, r);
        g.DrawRectangle(System.Drawing.Pens.Black, r.X, r.Y, r.Width, r.Height);
      }

      // Saved so the caller's smoothing mode can be restored afterwards.
      SmoothingMode oldSmooting = g.SmoothingMode;
      if (bSmooting)
        g.SmoothingMode = SmoothingMode.AntiAlias;
      switch (style)
      {
        // Text styles leave the path empty and draw an "A" centred in the whole item rect, not
        // just the preview box.
        case ChannelPaintStyle.Text:
        case ChannelPaintStyle.TextBold:
        case ChannelPaintStyle.TextItalic:
        case ChannelPaintStyle.TextBoldItalic:
          {
            using (SolidBrush b = new SolidBrush(color))
            {
              StringFormat f = new StringFormat();
              f.Alignment = StringAlignment.Center;
              f.LineAlignment = StringAlignment.Center;
              RectangleF r = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);

              Font font = SystemFonts.DefaultFont;
              switch (style)
              {
                case ChannelPaintStyle.TextBold:
                  font = new Font(font, FontStyle.Bold);
                  break;
                case ChannelPaintStyle.TextItalic:
                  font = new Font(font, FontStyle.Italic);
                  break;
                case ChannelPaintStyle.TextBoldItalic:
                  font = new Font(font, FontStyle.Bold | FontStyle.Italic);
                  break;
              }

              g.DrawString("A", font, b, r, f);
              if (font != SystemFonts.DefaultFont)
                font.Dispose();
            }
            break;
          }
        case ChannelPaintStyle.Line:
          {
            using (System.Drawing.Pen p = new System.Drawing.Pen(color))
            {
              g.DrawPath(p, path);
            }
            break;
          }
        case ChannelPaintStyle.FilledLine:
        case ChannelPaintStyle.FilledLineBottom:
        case ChannelPaintStyle.FilledLineTop:
          {
            using (System.Drawing.Pen p = new System.Drawing.Pen(color))
            {
              g.DrawPath(p, path);

              // Alpha 164 of 255 makes the fill semi-transparent, so the background box shows
              // through under the outline.
              using (SolidBrush b = new SolidBrush(System.Drawing.Color.FromArgb(164, color)))
              {
                g.FillPath(b, path);
              }
            }
            break;
          }
        // Marker shapes are filled solid; a style with no case in the first switch has an empty
        // path, so only the box shows.
        default:
          {
            using (SolidBrush b = new SolidBrush(color))
            {
              g.FillPath(b, path);
            }
            break;
          }
      }
      // Restores the smoothing mode only when it was changed above.
      if (bSmooting)
        g.SmoothingMode = oldSmooting;
    }
  }
}
