/*
 * Shows the combinations of an Inspectra spectrum profile in a DevExpress grid. The grid is bound
 * straight to the profile's ProfileCombinations list, so edits, moves, pastes and deletions change
 * that list in place. Expressions are compiled through one static compiler shared by every
 * instance; ConfigureExpressionCompiler creates it once and reconfigures it on each call. The
 * expected order is a constructor, then InitAfterConfigIsAvailable to create the editors and store
 * the config, then LoadCombinations or LoadNoCombinations to bind data. Grid events keep each
 * row's IsUsed flag, row colouring and the owning control's buttons in step, and raise Changed
 * after user modifications.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Drawing;
using qualelia.Icons.Gui.Standard;
using cytaRio.Shared.Inspectra;
using qualelia.Expressions;
using qualelia.Utility;
using cytaRio.Shared.Inspectra.Gui.Controls.Grid;
using cytaRio.QuadaRo.Inspectra.Wizard;
using cytaRio.QuadaRo.Inspectra.Controls.Grid;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Properties;
using cytaRio.QuadaRo.Common.Controls.Grid;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
  public class InspectraCombinationTableControl : UserControl, ICopyPasteHandler, IChanged
  {
    /// <summary>
    /// Config handed over in InitAfterConfigIsAvailable. It is needed again to reconfigure the
    /// compiler and to switch or remove combinations in the profile.
    /// </summary>
    private IConfig ioConfig;
    private EventsRepositoryItemButtonEdit eventsRepositoryItemButtonEdit;
    private RepositoryItemExpressionEdit expressionRepItem;
    private ToolTipController toolTipController1;
    /// <summary>
    /// Static, so every instance compiles with the same object, and the settings of whichever
    /// instance configured it last are the ones in force.
    /// </summary>
    private static CExpressionCompilerBase compiler;
    private InspectraSpectrumProfile profile;
    /// <summary>
    /// Owning control whose buttons UpdateExternalButtons refreshes. It is null with the
    /// parameterless constructor, and then no buttons are updated.
    /// </summary>
    private readonly InspectraEditableCombinationTableControl editableTableControl;
    private readonly ProfileBaseType profileType;
    /// <summary>
    /// Set through SetNewItemAtBottom. DecideOnNewRowVisibility shows the new-item row only when
    /// this is true.
    /// </summary>
    private bool newItemAtBottomAllowed;
    private bool editable;
    public event EventHandler Changed;
    /// <summary>
    /// XML of the focused combination captured when the events popup opens. It is compared with the
    /// XML taken when the popup closes.
    /// </summary>
    private string xmlBeforeEventPopupShown;
    /// <summary>
    /// Set by ValidatingEditor on a rename and consumed by CellValueChanged, which recompiles all
    /// expressions once the new name is stored.
    /// </summary>
    private bool recompileAfterValidate;
    /// <summary>
    /// True while edit_MouseUp is attached to an editor, so the handler is detached only once.
    /// </summary>
    private bool bEditorEventHandlerPresent;
    /// <summary>
    /// While true, the focus, selection and cell-change handlers return early so a bulk paste or
    /// delete does not trigger per-row updates. The bulk method refreshes the buttons itself at the
    /// end.
    /// </summary>
    private bool pastingOrDeleting;
    /// <summary>
    /// Set by Ctrl+V just before Paste(false) and cleared by the next ShownEditor, which then
    /// discards that editor.
    /// </summary>
    private bool bPastedViaKeyboard;

    private System.ComponentModel.IContainer components;
    protected DevExpress.XtraGrid.GridControl gridCombinations;
    protected GridView viewCombinations;
    private GridColumn colName;
    private GridColumn colExpression;
    private RepositoryItemTextEdit repositoryItemTextEdit1;
    private GridColumn colUseCombination;
    private RepositoryItemCheckEdit repositoryItemCheckEdit;
    private GridColumn colEventsCombination;
    private GridColumn colUnit;

    /// <summary>
    /// Used with BeginInvoke to run UpdateExternalButtons after the current event has finished.
    /// </summary>
    private delegate void InvokeDelegate();

    /// <summary>
    /// With no arguments, profileType keeps the enum's default value and editableTableControl stays
    /// null.
    /// </summary>
    public InspectraCombinationTableControl()
    {
      InitializeComponent();
      AdditionalInitialize();
    }

    /// <summary>
    /// The fields are assigned before InitializeComponent and AdditionalInitialize because
    /// AdditionalInitialize reads profileType to decide whether the events column is shown.
    /// </summary>
    public InspectraCombinationTableControl(InspectraEditableCombinationTableControl editableTableControl, ProfileBaseType profileType)
    {
      this.editableTableControl = editableTableControl;
      this.profileType = profileType;

      InitializeComponent();
      AdditionalInitialize();
    }

    /// <summary>
    /// Null until LoadCombinations or LoadNoCombinations has bound a BindingList. It is also null
    /// whenever the data source is of any other type.
    /// </summary>
    public BindingList<CInspectraCombination> Combinations
    {
      get => gridCombinations.DataSource as BindingList<CInspectraCombination>;
    }
    
    public InspectraSpectrumProfile Profile
    {
      get => profile;
      // The events editor exists only after InitRepositoryItems, so before that the value is kept
      // only in the field.
      set
      {
        profile = value;
        if (eventsRepositoryItemButtonEdit != null)
          eventsRepositoryItemButtonEdit.Profile = value;
      }
    }

    /// <summary>
    /// Passing false does nothing, so a hidden button is not shown again here. Needs
    /// InitAfterConfigIsAvailable to have run first, because the events editor is created there.
    /// </summary>
    public void setHideEventsButton(bool hideEventsButton)
    {
      if(hideEventsButton)
      {
         HideEventsButtonNow();
      }
    }

    private void HideEventsButtonNow()
    {
      eventsRepositoryItemButtonEdit.HideButton();
    }

    /// <summary>
    /// Re-evaluates the new-item row right away, so the setting takes effect without reloading.
    /// </summary>
    public void SetNewItemAtBottom(bool newItemAtBottom)
    {
      newItemAtBottomAllowed = newItemAtBottom;
      DecideOnNewRowVisibility();
    }

    /// <summary>
    /// Row handle that is painted green regardless of IsUsed; -1 means none. CellValueChanging sets
    /// it only for the duration of UpdateCurrentRow, so the edited row keeps its colour while the
    /// grid refreshes.
    /// </summary>
    private int rowHandleInGreenColorTemp = -1;

    /// <summary>
    /// Wires the remaining grid events and creates the tooltip controller in a fresh container,
    /// which Dispose releases. The events column is hidden for the InspectraXStatic profile type.
    /// </summary>
    private void AdditionalInitialize()
    {
      viewCombinations.RowStyle += viewCombinations_RowStyle;

      components = new System.ComponentModel.Container();

      toolTipController1 = new ToolTipController(components);
      gridCombinations.ToolTipController = toolTipController1;

      toolTipController1.GetActiveObjectInfo += toolTipController1_GetActiveObjectInfo;
      
      this.viewCombinations.CustomDrawRowIndicator += viewCombinations_CustomDrawRowIndicator;
      // Overrides the designer's false setting. With the MouseDown show mode, a single click opens
      // the editor with its text selected.
      viewCombinations.OptionsBehavior.AutoSelectAllInEditor = true;
      this.viewCombinations.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;
      this.viewCombinations.MouseDown += new MouseEventHandler(this.viewCombinations_MouseDown);
      this.viewCombinations.HiddenEditor += viewCombinations_HiddenEditor;
      this.viewCombinations.SelectionChanged += viewCombinations_SelectionChanged;
      this.viewCombinations.FocusedRowChanged += viewCombinations_FocusedRowChanged;
      this.viewCombinations.CellValueChanging += viewCombinations_CellValueChanging;
      this.viewCombinations.CellValueChanged += viewCombinations_CellValueChanged;
      this.viewCombinations.ValidatingEditor += viewCombinations_ValidatingEditor;
      this.repositoryItemCheckEdit.CheckedChanged += repositoryItemCheckEdit_CheckedChanged;
      this.viewCombinations.PopupMenuShowing += viewCombinations_PopupMenuShowing;
      this.viewCombinations.InitNewRow += viewCombinations_InitNewRow;
      this.viewCombinations.LostFocus += viewCombinations_LostFocus;
      this.viewCombinations.KeyDown += viewCombinations_KeyDown;
      this.viewCombinations.ShownEditor += viewCombinations_ShownEditor;

      colEventsCombination.Visible = profileType != ProfileBaseType.InspectraXStatic;
      DecideOnNewRowVisibility();
    }
    
    /// <summary>
    /// The first call creates the compiler from ioConfig. Every call then reapplies the combination
    /// filter functions, the combinations-tab input filter for profileType, the IO configuration
    /// and the profile, and returns the shared instance. Because the compiler is static, calling
    /// this for one control changes what all controls compile against.
    /// </summary>
    public static CExpressionCompilerBase ConfigureExpressionCompiler(IConfig ioConfig, InspectraSpectrumProfile profile, ProfileBaseType profileType)
    {
      if (compiler == null)
      {
        compiler = ioConfig.CreateCompiler(false);
      }
      
      compiler.FilterFunctions = CCombinationFunctions.Instance;
      compiler.InputFilter = InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.CombinationsTab);
      compiler.UpdateIoConfiguration(ioConfig, true);
      compiler.Profile = profile;

      return compiler;
    }

    /// <summary>
    /// Drops the shared compiler. Until ConfigureExpressionCompiler runs again, both
    /// CompileExpressions overloads return without compiling.
    /// </summary>
    public static void RemoveExpressionCompiler()
    {
      compiler = null;
    }

    /// <summary>
    /// Call when bandsTab and markersTab->places have been initialized, before this object is shown on the screen.
    /// </summary>
    public void UpdatePlaceholders()
    {
      expressionRepItem.Profile = profile;
    }

    /// <summary>
    /// Does nothing before a list is bound. Otherwise it refreshes the expression editor's profile,
    /// recompiles every combination and repaints.
    /// </summary>
    public void OnBandSpecialPlaceholdersChanged()
    {
      if (Combinations is not null)
      {
        UpdatePlaceholders();
        CompileExpressions(Combinations, profile);
        viewCombinations.Invalidate();
      }
    }
    
    /// <summary>
    /// Allows to initialize the config independently of the constructor. Is useful in controls which were instanced in other user controls, independently of the constructor.
    /// </summary>
    /// <param name="ioConfig">The config.</param>
    /// <param name="editable">Whether it should be editable.</param>
    public void InitAfterConfigIsAvailable(IConfig ioConfig, bool editable)
    {
      // Configures the shared compiler with no profile yet; LoadCombinations sets the profile
      // later.
      compiler = ConfigureExpressionCompiler(ioConfig, null, profileType);

      this.ioConfig = ioConfig;
      // editable is stored before InitRepositoryItems because that method sets the expression
      // editor's button visibility from it.
      this.editable = editable;

      InitRepositoryItems();

      // Read-only mode locks every column and hides the events button. Editable mode puts the
      // new-item row at the bottom, but later DecideOnNewRowVisibility calls override that
      // according to newItemAtBottomAllowed and the combination limit.
      if (!editable)
      {
        foreach (GridColumn column in viewCombinations.Columns)
        {
          column.OptionsColumn.AllowEdit = false;
        }
        eventsRepositoryItemButtonEdit.HideButton();
      }
      else
      {
        viewCombinations.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
        eventsRepositoryItemButtonEdit.ShowButton();
      }
      
      eventsRepositoryItemButtonEdit.ExpressionCompiler = compiler;
      eventsRepositoryItemButtonEdit.GridView = viewCombinations;
      eventsRepositoryItemButtonEdit.Config = ioConfig;
      // The profile stays empty here until LoadCombinations or UpdateIntellisensePlaceholders sets
      // it.
      eventsRepositoryItemButtonEdit.Profile = null;
      eventsRepositoryItemButtonEdit.EventPopupShownHandler = EventPopupShown;
      
      expressionRepItem.ExpressionCompiler = compiler;
      expressionRepItem.Config = ioConfig;
      expressionRepItem.Profile = null;
    }

    /// <summary>
    /// The events editor calls this with true when its popup opens and with false when it closes.
    /// Changed fires only if the focused combination's XML differs between the two calls, so
    /// opening and closing without edits raises nothing. Nothing happens when no combination is
    /// focused.
    /// </summary>
    private void EventPopupShown(bool shownTrueHiddenFalse)
    {
      var comb = viewCombinations.GetFocusedRow() as CInspectraCombination;
      if (comb != null)
      {
        XmlDocument doc = new XmlDocument();
        var xml = comb.SaveToXml(doc).InnerXml;

        if (shownTrueHiddenFalse)
        {
          xmlBeforeEventPopupShown = xml;
        }
        else
        {
          if (xmlBeforeEventPopupShown != xml)
            FireChanged();
        }
      }
    }

    /// <summary>
    /// Each editor is created only once. A second InitAfterConfigIsAvailable call keeps the
    /// existing items and the button visibility chosen when they were created.
    /// </summary>
    private void InitRepositoryItems()
    {
      // Events
      if (eventsRepositoryItemButtonEdit == null)
      {
        eventsRepositoryItemButtonEdit = new EventsRepositoryItemButtonEdit();
        eventsRepositoryItemButtonEdit.TextEditStyle = TextEditStyles.DisableTextEditor;
        eventsRepositoryItemButtonEdit.Appearance.BackColor = Color.Gainsboro;
        gridCombinations.RepositoryItems.Add(eventsRepositoryItemButtonEdit);

        colEventsCombination.ColumnEdit = eventsRepositoryItemButtonEdit;
      }

      // Expression
      if (expressionRepItem == null)
      {
        expressionRepItem = new RepositoryItemExpressionEdit();
        expressionRepItem.FilterFunctions = CCombinationFunctions.Instance;
        expressionRepItem.ForbidDisablingFilterFunctions = true;
        // Uses the same filter functions and combinations-tab input filter that
        // ConfigureExpressionCompiler sets on the compiler.
        expressionRepItem.Init(InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.CombinationsTab), false);
        expressionRepItem.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
        colExpression.ColumnEdit = expressionRepItem;
        expressionRepItem.Buttons[0].Visible = editable;
        expressionRepItem.Buttons[1].Visible = editable;

        expressionRepItem.CompileAlways = true;
        gridCombinations.RepositoryItems.Add(expressionRepItem);
      }
    }

    /// <summary>
    /// The filter keeps only rows with IsUsed true, so the check column would show nothing but
    /// ticks and is hidden. Clearing the filter shows the column again.
    /// </summary>
    public void OnlyShowUsedCombinations(bool showUsedCombinationsOnly)
    {
      if (showUsedCombinationsOnly)
      {
        viewCombinations.ActiveFilterString = "[IsUsed] = true";
        colUseCombination.Visible = false;
      }
      else
      {
        viewCombinations.ActiveFilterString = string.Empty;
        colUseCombination.Visible = true;
      }
    }

    /// <summary>
    /// Compiles only when a combination list is bound, but repaints in either case.
    /// </summary>
    public void CompileAndInvalidate()
    {
      if (gridCombinations.DataSource is BindingList<CInspectraCombination> list)
        CompileExpressions(list, profile);
      viewCombinations.Invalidate();
    }

		/// <summary>
		/// Does nothing once RemoveExpressionCompiler has run. The profile is reassigned only when
		/// it differs, then each expression is compiled in list order.
		/// </summary>
		public void CompileExpressions(List<ExpressionInfo> expressionInfosToCompile, InspectraSpectrumProfile profile)
		{
      if (compiler == null)
        return;

      if (compiler.Profile != profile)
			  compiler.Profile = profile;

			foreach(ExpressionInfo expressionInfo in expressionInfosToCompile)
			{
        compiler.CompileExpression(expressionInfo, false, true);
			}
		}

    /// <summary>
    /// Same steps as the list overload, applied to the ExpressionInfo of each bound combination.
    /// </summary>
    public void CompileExpressions(BindingList<CInspectraCombination> listWithCombinations, InspectraSpectrumProfile profile)
    {
      if (compiler == null)
        return;

      if (compiler.Profile != profile)
        compiler.Profile = profile;

      foreach (var comb in listWithCombinations)
      {
        compiler.CompileExpression(comb.ExpressionInfo, false, true);
      }
    }
    
    /// <summary>
    /// Binds a new empty list and clears the profile through the Profile setter, which also clears
    /// it on the events editor.
    /// </summary>
    public void LoadNoCombinations()
    {
      gridCombinations.DataSource = new BindingList<CInspectraCombination>();
      if (eventsRepositoryItemButtonEdit != null)
      {
        eventsRepositoryItemButtonEdit.Combinations = gridCombinations.DataSource as BindingList<CInspectraCombination>;
      }
      Profile = null;
      gridCombinations.RefreshDataSource();
      UpdateExternalButtons();

      DecideOnNewRowVisibility();
    }
    
    /// <summary>
    /// Reloads the currently displayed combinations and recompiles their expressions.
    /// </summary>
    public void ReloadCombinations()
    {
      LoadCombinations(profile, true);
    }

    /// <summary>
    /// Loads the combinations from the provided profile. Does not recompile the combination expressions unless <paramref name="compileExpressions"/> is true.
    /// </summary>
    /// <param name="profile">The profile we are working on.</param>
    /// <param name="compileExpressions">True if the expressions should be compiled after loading.</param>
    public void LoadCombinations(InspectraSpectrumProfile profile, bool compileExpressions = false) // profile not in constructor anymore because we need to create profile after edit tab
    {
      // Needs ioConfig to have been set by InitAfterConfigIsAvailable, because the compiler is
      // reconfigured with it here before compiling.
      if (compileExpressions)
        ConfigureExpressionCompiler(ioConfig, profile, profileType); //leaving out this line can break debugging when breakpoint in expression editor. The compiler is not updated then.

      Profile = profile;
      UpdateIntellisensePlaceholders();

      // Example: a profile with IsReadOnly true makes the whole view read-only and hides the first
      // button of both editors. The expression button also stays hidden when the control is not
      // editable.
      bool isReadOnly = profile == null || profile.IsReadOnly;
      viewCombinations.OptionsBehavior.ReadOnly = isReadOnly;
      if (expressionRepItem != null)
        expressionRepItem.Buttons[0].Visible = editable && !isReadOnly;
      if (eventsRepositoryItemButtonEdit != null)
        eventsRepositoryItemButtonEdit.Buttons[0].Visible = !isReadOnly;

      if (profile != null)
      {
        // The grid is bound to the profile's own list, so every edit in the grid writes directly
        // into the profile.
        gridCombinations.DataSource = profile.ProfileCombinations;
        if (eventsRepositoryItemButtonEdit != null)
          eventsRepositoryItemButtonEdit.Combinations = gridCombinations.DataSource as BindingList<CInspectraCombination>;

        if (compileExpressions)
          CompileExpressions(profile.ProfileCombinations, profile);

        gridCombinations.RefreshDataSource();
        SetLocked(false);
        UpdateExternalButtons();
        DecideOnNewRowVisibility();
      }
      else
      {
        // A null profile leaves an empty list and disables the grid; LoadNoCombinations on its own
        // does not disable it.
        LoadNoCombinations();
        SetLocked(true);
      }
    }

    public void SetLocked(bool locked)
    {
      if (locked)
        gridCombinations.Enabled = false;
      else
        gridCombinations.Enabled = true;
    }
  
    internal void FireChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Supplies a tooltip only while the mouse is inside an events cell of a data row. The tooltip
    /// shows the combination's alerts on the first line and its alarms on the second.
    /// </summary>
    void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      if (e.SelectedControl != gridCombinations) return;
      GridView view = gridCombinations.GetViewAt(e.ControlMousePosition) as GridView;
      if (view == null) return;
      GridHitInfo hi = view.CalcHitInfo(e.ControlMousePosition);

      int rowHandle = hi.RowHandle;
      int sourceHandle = view.GetDataSourceRowIndex(rowHandle);

      if (hi.Column != null && hi.Column == colEventsCombination && sourceHandle >= 0) //tooltip only when hovering over event columns
      {
        var list = view.DataSource as BindingList<CInspectraCombination>;
        if (list == null)
          return;

        var combination = list[sourceHandle];

        Point p = hi.HitPoint;

        if (view.GetViewInfo().GetGridCellInfo(rowHandle, hi.Column).Bounds.Contains(p)) // hoovering over cell itself
        {
          // The key combines the hit type with the row handle, so each row's cell counts as a
          // separate tooltip object.
          object tableInfo = hi.HitTest.ToString() + hi.RowHandle.ToString();
          string text = combination.DefinedAlertsString + "\n" + combination.DefinedAlarmsString;

          ToolTipControlInfo info = new ToolTipControlInfo(tableInfo, text);
          e.Info = info;
        }
      }
    }

    /// <summary>
    /// BeginInvoke delays the button update until the focus change has completed. It is skipped
    /// during a paste or delete.
    /// </summary>
    void viewCombinations_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      if (pastingOrDeleting)
        return;

      this.BeginInvoke(new InvokeDelegate(UpdateExternalButtons)); // invoke so values are validated.
    }

    /// <summary>
    /// Closing the name editor when the grid loses focus commits the typed name.
    /// </summary>
    void viewCombinations_LostFocus(object sender, EventArgs e)
    {
      if (this.viewCombinations.FocusedColumn == this.colName)
      {
        this.viewCombinations.CloseEditor();
      }
    }

    void viewCombinations_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (pastingOrDeleting)
        return;

      UpdateExternalButtons();
    }

    /// <summary>
    /// Runs while a value is being edited. For the use-check column it repaints the row at once.
    /// For the name column of the focused row it sets IsUsed according to whether the text is
    /// non-empty.
    /// </summary>
    void viewCombinations_CellValueChanging(object sender, CellValueChangedEventArgs e)
    {
      if (e.Column == colUseCombination)
      {
        viewCombinations.RefreshRow(e.RowHandle);
      }
      else if (e.Column == colName && !pastingOrDeleting)
      {
        if (viewCombinations.FocusedValue == null)
          return; // not on cell that is focused.
        if (viewCombinations.FocusedRowHandle != e.RowHandle)
          return; // not on cell that is focused.
        
        int sourceHandle = viewCombinations.GetDataSourceRowIndex(e.RowHandle);

        //Update the 'IsUsed' propery of the CInspectraCombination on name cell event.
        if (viewCombinations.DataSource is not BindingList<CInspectraCombination> combinationList)
          return;
        if (sourceHandle < 0 || combinationList.Count <= sourceHandle)
          return;
        var currentCombination = combinationList[sourceHandle];
        bool before = currentCombination.IsUsed;
        // Example: typing the first letter into an empty name turns IsUsed from false to true, and
        // deleting the last letter turns it back to false. Only such a flip triggers the editor
        // rebuild below.
        if (!string.IsNullOrEmpty(e.Value as string))
          currentCombination.IsUsed = true;
        else
          currentCombination.IsUsed = false;

        // This is a lousy way of fixing it but there was no other way:
        // if we update the filter string before this event, the underlying grid
        // is updated before we can RefreshData(). This means RefreshData shows 
        // the new value (unchanged value of the parameter = bugged text), and then afterwards the text disappears again with
        // the correct text still entered.
        // So we store the editor information, which we can restore after the filter change is done.
        if (before != currentCombination.IsUsed)
        {
          // The caret is remembered and the editor hidden. The row is then committed while
          // rowHandleInGreenColorTemp keeps it green, and the editor is reopened with the typed
          // value and caret restored. The active editor is taken to be a TextEdit.
          TextEdit textEdit = this.viewCombinations.ActiveEditor as TextEdit;
          int selectionStart = textEdit.SelectionStart;
          int selectionLength = textEdit.SelectionLength;

          this.viewCombinations.HideEditor();

          rowHandleInGreenColorTemp = e.RowHandle;

          this.viewCombinations.UpdateCurrentRow();

          rowHandleInGreenColorTemp = -1;

          this.viewCombinations.ShowEditor();
          TextEdit newTextEdit = this.viewCombinations.ActiveEditor as TextEdit;
          newTextEdit.EditValue = e.Value;
          newTextEdit.SelectionStart = selectionStart;
          newTextEdit.SelectionLength = selectionLength;
        }
      }
    }

    void repositoryItemCheckEdit_CheckedChanged(object sender, EventArgs e)
    {
      if (sender is BaseEdit)
      {
        // Closing the editor is necessary so that the value of the cell is changed. (a bug in devExpress)
        this.viewCombinations.CloseEditor();
      }
    }

    /// <summary>
    /// Ignored during bulk operations and when no profile is loaded. Name edits refresh the
    /// placeholders and, after a rename flagged by ValidatingEditor, recompile all expressions.
    /// Each accepted change then repaints the row and raises Changed.
    /// </summary>
    void viewCombinations_CellValueChanged(object sender, CellValueChangedEventArgs e)
    {
      if (pastingOrDeleting)
        return;

      if (profile == null)
        return;
      
      if (e.Column == colName)
      {
        UpdatePlaceholders();

        if (recompileAfterValidate)
        {
          CompileExpressions(Combinations, profile);
          recompileAfterValidate = false;
        }
      }

      viewCombinations.RefreshRow(e.RowHandle);
      FireChanged();
    }

    /// <summary>
    /// Only existing data rows count, and only a real rename sets the flag: "Ratio" to "Ratio2"
    /// does, but naming a row whose name was empty does not. The recompile is deferred because the
    /// new name is not yet stored in the combination at this point.
    /// </summary>
    void viewCombinations_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
    {
      // This is the router for name changes --> passes to expressions with this combination name.

      if (viewCombinations.FocusedColumn == colName &&
          viewCombinations.FocusedRowHandle >= 0 && !viewCombinations.IsNewItemRow(viewCombinations.FocusedRowHandle))
      {
        var combination = (CInspectraCombination)viewCombinations.GetRow(viewCombinations.FocusedRowHandle);
        string before = combination.CombinationName;
        string newName = e.Value as string;

        if (!string.IsNullOrEmpty(before) && before != newName)
        {
          recompileAfterValidate = true; // do it in viewCombinations_CellValueChanged
        }
      }
    }


    #region "Copy paste handling"

    /// <summary>
    /// Colours a data row light green when its combination is used or when it is the row held in
    /// rowHandleInGreenColorTemp. Other rows keep the designer's background.
    /// </summary>
    void viewCombinations_RowStyle(object sender, RowStyleEventArgs e)
    {
      int rowHandle = e.RowHandle;

      if (rowHandle >= 0)
      {
        int indexInList = viewCombinations.GetDataSourceRowIndex(rowHandle);
        if (indexInList >= 0)
        {
          if (viewCombinations.DataSource is not BindingList<CInspectraCombination> listWithCombinations)
            return;
          if (listWithCombinations[indexInList].IsUsed ||
              rowHandleInGreenColorTemp == rowHandle)
          {
            e.Appearance.BackColor = Color.LightGreen;
          }
        }
      }
    }

    /// <summary>
    /// Replaces the default indicator content with the combination number. The background is drawn
    /// first with text and image cleared, and the new-item row and negative handles stop there. The
    /// number is right-aligned in a rectangle moved down 2 pixels and narrowed by 4, and Handled
    /// keeps the grid from drawing over it.
    /// </summary>
    protected void viewCombinations_CustomDrawRowIndicator(object sender, DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs e)
    {
      if (!e.Graphics.ClipBounds.IntersectsWith(e.Bounds))
        return;
      GridView view = sender as GridView;
      if (view == null)
        return;

      e.Info.DisplayText = null;
      e.Info.ImageIndex = -1;
      e.Painter.DrawObject(e.Info);

      if (view.IsNewItemRow(e.RowHandle))
        return;

      if (e.RowHandle < 0)
        return;

      var combi = (CInspectraCombination)view.GetRow(e.RowHandle);
      if (combi == null)
        return;

      var r = new RectangleF(e.Bounds.Left, e.Bounds.Top + 2, e.Bounds.Width - 4, e.Bounds.Height);
      uint combinationNumber = (uint)combi.CombinationNumber;

      StringFormat format = new StringFormat();
      format.Alignment = StringAlignment.Far;
      e.Graphics.DrawString(combinationNumber.ToString(), e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), r, format);
      e.Handled = true;
    }

    /// <summary>
    /// A click on the row indicator commits the open editor and the current row before rows are
    /// selected that way.
    /// </summary>
    void viewCombinations_MouseDown(object sender, MouseEventArgs e)
    {
      GridView view = sender as GridView;
      if (view == null)
        return;
      if (view.CalcHitInfo(e.X, e.Y).HitTest == GridHitTest.RowIndicator)
      {
        // Closing the editor is necessary so that the value of the cell is changed. (a bug in devExpress)
        view.CloseEditor();
        view.UpdateCurrentRow();
      }
    }
    
    
    /// <summary>
    /// There was a special handler for ctrl+v to paste via keyboard.
    /// When actually editing the combination name, paste is done twice because
    /// the handler is called from here when the editor is already shown, but also from the
    /// ctrl+v handler which pastes directly into the cell.
    /// Using the shown editor event, we are able to avoid this; when using keyboard to paste,
    /// we don't call paste here. Otherwise, call it (selection via right click).
    /// </summary>
    void viewCombinations_ShownEditor(object sender, EventArgs e)
    {
      // The flag is reset here, so only the first editor shown after a keyboard paste is
      // discarded; its row update is cancelled as well.
      if (bPastedViaKeyboard)
      {
        bPastedViaKeyboard = false;
        viewCombinations.CancelUpdateCurrentRow();
        viewCombinations.CloseEditor();
      }
      else
      {
        // When the sender is an editor, a one-shot MouseUp handler is attached so the first mouse
        // release selects all of its text.
        if (sender is BaseEdit edit)
        {
          edit.MouseUp += edit_MouseUp;
          bEditorEventHandlerPresent = true;
        }
      }
    }

    /// <summary>
    /// Detaches the one-shot handler if the editor closes before any mouse release.
    /// </summary>
    void viewCombinations_HiddenEditor(object sender, EventArgs e)
    {
      if (bEditorEventHandlerPresent)
      {
        if (sender is BaseEdit edit)
        {
          bEditorEventHandlerPresent = false;
          edit.MouseUp -= edit_MouseUp;
        }
      }
    }

    /// <summary>
    /// Detaches itself on the first release, then selects the whole editor text.
    /// </summary>
    void edit_MouseUp(object sender, MouseEventArgs e)
    {
      // Remove event handler
      var edit = sender as BaseEdit;
      if (edit != null && bEditorEventHandlerPresent)
      {
        bEditorEventHandlerPresent = false;
        edit.MouseUp -= edit_MouseUp;
      }
      
      var textEdit = sender as BaseEdit;
      if (textEdit != null)
        textEdit.SelectAll();
    }

    /// <summary>
    /// Handles clicks on column headers, as resolved by HeaderClicking. A click on the name header
    /// is passed to HeaderClicking together with the Shift state. A click on the use-check header
    /// copies the focused row's IsUsed to every following row until GetRow yields no combination.
    /// The data source is refreshed afterwards.
    /// </summary>
    void viewCombinations_MouseUp(object sender, MouseEventArgs e)
    {
      GridColumn column = HeaderClicking.GetSelectedColumn(sender as GridView, e, true);
      if (column == null)
        return;

      int iFocusedRowHandle = this.viewCombinations.FocusedRowHandle;
      var combination = viewCombinations.GetRow(iFocusedRowHandle) as CInspectraCombination;
      bool bShiftCTRL = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

      if (column == colName)
      {
        HeaderClicking.HandleNameHeaderClicking(viewCombinations, iFocusedRowHandle, colName, !bShiftCTRL, false); // in different class: bIgnoreExistingValues can always be false here
      }
      else if (column == colUseCombination && combination != null)
      {
        // Example: in a five-row list, unchecked row 2 unchecks rows 3 and 4, while rows 0 and 1
        // keep their state.
        bool isUsed = combination.IsUsed;
        while (combination != null)
        {
          iFocusedRowHandle++;
          combination = viewCombinations.GetRow(iFocusedRowHandle) as CInspectraCombination;
          if (combination == null)
            break;
          combination.IsUsed = isUsed;
        }
        FireChanged();
      }
      gridCombinations.RefreshDataSource();
    }

    //Security to avoid overwriting existing values during header copying unless explicitly wanted (CTRL)
    public static bool ReplaceExprAllowedByHeaderClicking(bool bIgnoreExistingValues, string expression)
    {
      // Example: with bIgnoreExistingValues false, an empty expression or "0" may be replaced but
      // "a+b" may not. With true, any expression may be replaced.
      return bIgnoreExistingValues || string.IsNullOrEmpty(expression) || expression == "0"; //ugly hack: at the moment no check is done whether expression is inherited or not.
    }

    /// <summary>
    /// INTERFACE
    /// </summary>
    public bool CanCopy()
    {
      return CanCopy(true);
    }
    /// <summary>
    /// With true, it answers whether any combination exists. With false, it answers whether at
    /// least one selected row holds a combination.
    /// </summary>
    public bool CanCopy(bool copyAllTrueSelectedRowsFalse)
    {
      int iCountSelectedRows = Array.FindAll(viewCombinations.GetSelectedRows(), x => viewCombinations.GetRow(x) is CInspectraCombination).Length;
      if (copyAllTrueSelectedRowsFalse)
        return Combinations.Count > 0;
      return iCountSelectedRows > 0;
    }

    public void Copy(bool bSelectedRows)
    {
      GridCopyPasteHelper.Copy(viewCombinations, bSelectedRows, null, null);
    }
    
    /// <summary>
    /// INTERFACE
    /// </summary>
    public void Copy()
    {
      // The interface copy passes false for bSelectedRows, while Ctrl+C and the context menu pass
      // true.
      Copy(false);
    }

    /// <summary>
    /// INTERFACE
    /// </summary>
    public bool CanPaste()
    {
      // Paste is refused without a writable profile or without text on the clipboard. It is also
      // refused when focus is on the new-item row and the list already holds the global maximum.
      if (profile == null)
        return false;
      if (profile.IsReadOnly)
        return false;
      if (this.viewCombinations.IsNewItemRow(this.viewCombinations.FocusedRowHandle) && Combinations.Count >= InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
        return false;
      if (!Clipboard.ContainsText())
        return false;
      
      return true;
    }
    /// <summary>
    /// Used for Paste from keychain.
    /// </summary>
    public virtual void Paste()
    {
      // The interface paste starts at the selected column; Ctrl+V and the menu start at the first
      // visible column.
      Paste(true);
    }

    /// <summary>
    /// The paste helper calls this before adding a row. Below the limit it allows the row. At the
    /// limit it ends the grid update around the message box, restores it afterwards so Paste's own
    /// EndUpdate stays balanced, and returns false.
    /// </summary>
    private bool IsNewRowAllowedDuringPaste()
    {
      if (Combinations.Count < InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
      {
        return true;
      }
      viewCombinations.EndUpdate();
      MessageBox.Show(this, string.Format(Resources.MaxNbCombinationsReachedMessage, InspectraSpectrumProfile.GlobalMaxNumberOfCombinations),
                      Resources.MaxNbCombinationsReachedCaption);
      viewCombinations.BeginUpdate();
      return false;
    }

    /// <summary>
    /// Copy from grid. NOT INTERFACE
    /// </summary>
		public virtual void Paste(bool startOnSelectedCol)
    {
      // While the flag is set, the per-cell, focus and selection handlers are muted. A single
      // compile, refresh and Changed at the end replace them.
      pastingOrDeleting = true;
      var combinationsToCompile = new BindingList<CInspectraCombination>();
      var nameChanges = new Dictionary<string, CInspectraCombination>();

      if (!startOnSelectedCol)
      {
        viewCombinations.FocusedColumn = viewCombinations.GetVisibleColumn(0);
      }

      viewCombinations.BeginUpdate();

      GridCopyPasteHelper.Paste(viewCombinations,
                                null,
                                IsNewRowAllowedDuringPaste,
                                delegate(string value, GridColumn col, int rowHandle)
                                {
                                 // The callback runs for each pasted cell. Combinations that
                                 // receive an expression are collected so that only those are
                                 // compiled afterwards.
                                 if (col == colExpression)
                                 {
                                  var pastedCombination = viewCombinations.GetRow(rowHandle) as CInspectraCombination;
                                  combinationsToCompile.Add(pastedCombination);
                                 }
                                 else if (col == colName) // on paste, the filter name must be updated accordingly.
                                 {
                                  string currName = this.viewCombinations.GetRowCellValue(rowHandle, colName) as string;
                                  if (currName != value && !string.IsNullOrEmpty(currName) && !nameChanges.ContainsKey(currName))
                                  {
                                    nameChanges.Add(currName, viewCombinations.GetRow(rowHandle) as CInspectraCombination);
                                  }
                                 }

                                 return false; // don't skip
                                }
                                );

      // The shared compiler is reconfigured for this control's profile first, since another
      // instance may have configured it last.
      ConfigureExpressionCompiler(ioConfig, profile, profileType);
      CompileExpressions(combinationsToCompile, profile);
      gridCombinations.RefreshDataSource();
      DecideOnNewRowVisibility();
      UpdateExternalButtons();
      UpdateIntellisensePlaceholders();

      FireChanged();

      pastingOrDeleting = false;
      viewCombinations.EndUpdate();
    }

    /// <summary>
    /// Shortcuts act only when the view is in its default state, so Ctrl+C and Ctrl+V inside an
    /// open editor keep their normal text behaviour.
    /// </summary>
    private void viewCombinations_KeyDown(object sender, KeyEventArgs e)
    {
      GridView gridView = sender as GridView;
      if (gridView == null || gridView.IsDefaultState == false)
        return;

      if (e.KeyData == (Keys.Control | Keys.C))
      {
        Copy(true);
        e.Handled = true;
      }
      if (e.KeyData == (Keys.Control | Keys.V))
      {
        if (!gridView.OptionsBehavior.Editable || !CanPaste())
          return;
        // A keyboard paste always starts at the first visible column. The flag makes ShownEditor
        // discard the next editor shown.
        viewCombinations.FocusedColumn = viewCombinations.GetVisibleColumn(0);
        bPastedViaKeyboard = true;
        Paste(false);
        e.Handled = true;
      }
    }
    
    #endregion

    #region "Context menu for copy paste + stuff"

    /// <summary>
    /// bEnabled is true when the control is not editable. Move, delete, find/replace and paste
    /// items are offered only in editable mode, and copy is offered whenever a combination row is
    /// selected. Each move or delete item also needs its Can check to pass. When one of them was
    /// added, the find/replace item starts a new group.
    /// </summary>
    void viewCombinations_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
      bool bEnabled = !editable;
      if (e.MenuType == GridMenuType.Row)
      {
        DXMenuItem mi = null;
        if (!bEnabled && CanMoveCurrentCombinations(false))
        {
          mi = new DXMenuItem(Resources.MoveUp, MoveCombinationsUp, Images.ArrowUp(16));
          e.Menu.Items.Add(mi);
        }
        if (!bEnabled && CanMoveCurrentCombinations(true))
        {
          mi = new DXMenuItem(Resources.MoveDown, MoveCombinationsDown, Images.ArrowDown(16));
          e.Menu.Items.Add(mi);
        }
        if (!bEnabled && CanDeleteCurrentCombinations())
        {
          mi = new DXMenuItem(Resources.Delete, DeleteCombinations, Images.Delete(16));
          e.Menu.Items.Add(mi);
        }
        bool bExtraGroupName = mi != null;

        Image imgLookUp = Resources.replace16;
        Image imgCopy = Images.Copy(16);
        Image imgPaste = Images.Paste(16);

        if (!bEnabled)
        {
          mi = new DXMenuItem(Resources.GridFindReplace, ReplacePopupHandler, imgLookUp);
          mi.BeginGroup = bExtraGroupName;
          e.Menu.Items.Add(mi);
        }
        if (CanCopy(false))
        {
          string text = "&" + Resources.CopyCombinations;
          e.Menu.Items.Add(new DXMenuItem(text, OnCopyRows, imgCopy));
        }
        if (!bEnabled && CanPaste())
        {
          string text = "&" + Resources.Paste;
          e.Menu.Items.Add(new DXMenuItem(text, OnPasteRows, imgPaste));
        }
      }
    }
    
    void OnCopyRows(object sender, EventArgs e)
    {
      Copy(true);
    }

    void OnPasteRows(object sender, EventArgs e)
    {
      Paste(false);
    }

    private ReplaceForm replaceForm;
    /// <summary>
    /// Opens a non-modal find/replace form owned by the parent form and centred over it. The
    /// control must be hosted in a Form, since ParentForm is cast.
    /// </summary>
    void ReplacePopupHandler(object sender, EventArgs e)
    {
      replaceForm = new ReplaceForm(viewCombinations, null);
      replaceForm.FormClosing += OnReplaceFormClose;

      Form form = (Form)this.ParentForm;
      form.AddOwnedForm(replaceForm);

      var p = form.Location;
      var size = form.Size;
      replaceForm.Location = new Point(p.X + size.Width / 2 - replaceForm.Width / 2,
                                       p.Y + size.Height / 2 - replaceForm.Height / 2);

      replaceForm.Show();
    }

    /// <summary>
    /// Undoes the ownership and the event hook, clears replaceForm only if it is the closing form,
    /// and returns focus to the parent form.
    /// </summary>
    void OnReplaceFormClose(object sender, System.ComponentModel.CancelEventArgs e)
    {
      Form form = (Form)this.ParentForm;
      var closingForm = (Form)sender;
      form.RemoveOwnedForm(closingForm);

      closingForm.FormClosing -= OnReplaceFormClose;
      if (replaceForm == closingForm)
        replaceForm = null;
      form.Activate();
    }

    #endregion
    
    public void CloseEditor()
    {
      viewCombinations.CloseEditor();
    }

    /// <summary>
    /// Both editors must already exist, so InitAfterConfigIsAvailable has to have run.
    /// </summary>
    private void UpdateIntellisensePlaceholders()
    {
      expressionRepItem.Profile = profile;

      eventsRepositoryItemButtonEdit.Profile = profile;
    }

		/// <summary>
		/// Example: when the bound list holds four items, the new row gets CombinationNumber 3. It
		/// starts as used, and the placeholders are refreshed.
		/// </summary>
		private void viewCombinations_InitNewRow(object sender, InitNewRowEventArgs e)
		{
			var combination = (CInspectraCombination)viewCombinations.GetRow(e.RowHandle);
			if (combination == null)
				return;

			combination.CombinationNumber = Combinations.Count - 1;
			combination.IsUsed = true;
			UpdateIntellisensePlaceholders();
		}

    void MoveCombinationsUp(object sender, EventArgs args)
    {
      MoveCurrentCombinationsUp();
    }
    
    void MoveCombinationsDown(object sender, EventArgs args)
    {
      MoveCurrentCombinationsDown();
    }

    void DeleteCombinations(object sender, EventArgs args)
    {
      DeleteCurrentCombinations();
    }
		
    /// <summary>
    /// The new-item row is shown at the bottom only when it is allowed and the loaded profile holds
    /// fewer combinations than the global maximum. With no profile, only the allowance counts.
    /// </summary>
    public void DecideOnNewRowVisibility()
    {
      if (!newItemAtBottomAllowed)
      {
        viewCombinations.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
      }
      else
      {
        if (profile != null && profile.ProfileCombinations.Count >= InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
          viewCombinations.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
        else
          viewCombinations.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
      }
    }

    /// <summary>
    /// Passes can-move-up, can-move-down and can-delete to the owning control. The final argument
    /// is false on every call.
    /// </summary>
    private void UpdateExternalButtons()
    {
      if (editableTableControl != null)
      {
        editableTableControl.UpdateButtons(CanMoveCurrentCombinations(false), CanMoveCurrentCombinations(true), CanDeleteCurrentCombinations(), false);
      }
    }

    /// <summary>
    /// If the focused row is part of the selection, the whole selection is returned; otherwise the
    /// selection is replaced by the focused row alone. Example: selected {2, 5} with focus on 7
    /// gives {7}; with focus on 5 it gives {2, 5}.
    /// </summary>
    private void GetSelectedAndFocusedRows(
      out int focusedRowHandle, 
      out int[] selectedRows)
    {
      focusedRowHandle = viewCombinations.FocusedRowHandle;

      selectedRows = viewCombinations.GetSelectedRows();

      bool found = false;
      foreach (int i in selectedRows)
      {
        if (i == viewCombinations.FocusedRowHandle)
        {
          found = true;
          break;
        }
      }
      if (!found)
      {
        selectedRows = new int[] { focusedRowHandle };
      }
    }

    /// <summary>
    /// Deletion needs a writable profile and a focused data row. Every row in the effective
    /// selection must also be a data row, so one invalid handle blocks the whole action.
    /// </summary>
    public bool CanDeleteCurrentCombinations()
    {
      if (profile == null)
        return false;
      if (profile.IsReadOnly)
        return false;

      int focusedRowHandle;
      int[] selectedRows;
      GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);

      if (selectedRows.Length == 0)
        return false;

      if (focusedRowHandle < 0)
        return false;

      if (viewCombinations.GetRow(focusedRowHandle) == null)
        return false;

      foreach (int i in selectedRows)
      {
        if (i < 0)
          return false;

        if (viewCombinations.GetRow(i) == null)
          return false;
      }
      
      return true;
    }

    /// <summary>
    /// Checks every row of the effective selection. Moving up fails if any row has
    /// CombinationNumber 0. Moving down fails if any number is at or beyond the list count, or if
    /// the list has reached the global maximum, since moving the last row down appends a new
    /// combination.
    /// </summary>
    public bool CanMoveCurrentCombinations(bool moveDown)
    {
      if (profile == null)
        return false;
      if (profile.IsReadOnly)
        return false;

      int focusedRowHandle;
      int[] selectedRows;
      GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);

      if (selectedRows.Length == 0)
        return false;

      foreach (int i in selectedRows)
      {
        if (i < 0)
          return false;

        var compMove = (CInspectraCombination)viewCombinations.GetRow(i);
        if (compMove == null)
          return false;
        int oldIndex = compMove.CombinationNumber;

        if (!moveDown && oldIndex <= 0)
          return false;
        if (moveDown)
        {
          // If we want to move down, for any index, as long as its not the last one, 
          // and there are < maxNbCombi, keep going        
          if (oldIndex >= Combinations.Count || Combinations.Count >= InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)  
            return false; //It's the last one and we can't add to the list anymore.
        }
      }
      
      return true;
    }

    /// <summary>
    /// Moves each selected row by one position through profile.SwitchCombinations, using
    /// CombinationNumber as the list index. Rows are processed starting from the end they move
    /// towards. Example: moving rows 1 and 2 up swaps 1 with 0 and then 2 with 1, so both shift up
    /// and keep their order; moving them down handles 2 first.
    /// </summary>
    public void MoveCurrentCombinations(bool moveDown)
    {
      if (profile == null)
        return;

      // Commits an open editor before the list is reordered.
      viewCombinations.CloseEditor();

      int focusedRowHandle;
      int[] selectedRows;
      GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);
      Array.Sort(selectedRows);

      if (moveDown)
      {
        // Reverse the array because we want to move down the lower ones first 
        // as not to mess up the new index of the ones higher up the direction we are going.
        Array.Reverse(selectedRows);
      }

      if (focusedRowHandle < 0)
        return;

      var compMove = (CInspectraCombination)viewCombinations.GetRow(focusedRowHandle);
      if (compMove == null)
        return;
      int newIndex = compMove.CombinationNumber;

      var newlySelectedItems = new List<int>();
      
      foreach (int i in selectedRows)
      {
        // Get the combi on this row.
        if (i < 0)
          return;
        var currComb = (CInspectraCombination)viewCombinations.GetRow(i);
        if (currComb == null)
          return;
        int currentRowOldCombIndex = currComb.CombinationNumber;
        
        // If we want to move up and it isn't the first one, move up.
        if (!moveDown && currentRowOldCombIndex > 0)
        {
          int currentRowNewCombIndex = currentRowOldCombIndex - 1;
          newlySelectedItems.Add(currentRowNewCombIndex);
          profile.SwitchCombinations(ioConfig, currentRowOldCombIndex, currentRowNewCombIndex);
          if (i == focusedRowHandle)
            newIndex = currentRowNewCombIndex;
        }
        // If we're moving down but the size is max, all the refs would be checked for bad indexes,
        // which fails if there are bands, so don't do anything if the index is bad.
        else if(moveDown && currentRowOldCombIndex <= Combinations.Count - 1)
        {
          int currentRowNewCombIndex = currentRowOldCombIndex + 1;
          newlySelectedItems.Add(currentRowNewCombIndex);
          // If adding a new row at the bottom (!only possible if less than maxNbCombi combi!)
          if (currentRowOldCombIndex == Combinations.Count - 1 && Combinations.Count <= InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
          {
            if(Combinations.Count > InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
              continue;
            // Moving the last row down first appends an empty combination numbered with the
            // current count, so the swap has a target.
            var newComb = new CInspectraCombination();
            newComb.CombinationNumber = profile.ProfileCombinations.Count;
            profile.ProfileCombinations.Add(newComb);
          }
          
          profile.SwitchCombinations(ioConfig, currentRowOldCombIndex, currentRowNewCombIndex);
          if (i == focusedRowHandle)
            newIndex = currentRowNewCombIndex;
        }
        else // Last, cant go further down or first, can't go further up
        {
          // A row that cannot move keeps its number, so it stays selected.
          newlySelectedItems.Add(currentRowOldCombIndex);
        }
      }

      // Restores the selection and focus at the rows' new list positions, converted back to row
      // handles.
      viewCombinations.ClearSelection();
      foreach (int i in newlySelectedItems)
      {
        viewCombinations.SelectRow(viewCombinations.GetRowHandle(i));
      }
      viewCombinations.FocusedRowHandle = viewCombinations.GetRowHandle(newIndex);

      viewCombinations.Focus();
      if (newlySelectedItems.Count > 0)
        viewCombinations.MakeRowVisible(newlySelectedItems[0], false);

      UpdateExternalButtons();
      UpdateIntellisensePlaceholders();
      FireChanged();
      return;
    }


    public void MoveCurrentCombinationsUp()
    {
      MoveCurrentCombinations(false);
      UpdateExternalButtons();
    }


    public void MoveCurrentCombinationsDown()
    {
      MoveCurrentCombinations(true);
      UpdateExternalButtons();
    }
    
    /// <summary>
    /// Removes the selected rows in descending order so that earlier removals do not shift rows
    /// still to be removed. Example: deleting {1, 3} removes 3 and then 1; in ascending order the
    /// old row 3 would sit at 2 after the first removal. The finally block resets the flag and
    /// refreshes the buttons even after an early return.
    /// </summary>
    public void DeleteCurrentCombinations()
    {
      pastingOrDeleting = true;
      try
      {
        int focusedRowHandle;
        int[] selectedRows;
        GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);

        if (selectedRows.Length == 0)
          return;

        if (focusedRowHandle < 0)
          return;

        Array.Sort(selectedRows);
        Array.Reverse(selectedRows);

        foreach (int i in selectedRows)
        {
          if (viewCombinations.GetRow(i) == null) // happens for example with the empty last row in the grid.
            continue;
          // Indices outside the bound list are skipped rather than passed to the profile.
          int realIndex = viewCombinations.GetDataSourceRowIndex(i);
          if (realIndex < 0 || realIndex >= Combinations.Count)
            continue;
          profile.RemoveCombination(realIndex, ioConfig);
        }

        viewCombinations.LayoutChanged();
        viewCombinations.ClearSelection();
        // Focus and selection are cleared because the old handles no longer refer to the same
        // rows.
        viewCombinations.FocusedRowHandle = -1;
        viewCombinations.Focus();

        DecideOnNewRowVisibility();
        UpdateIntellisensePlaceholders();
        FireChanged();
      }
      finally
      {
        pastingOrDeleting = false;
        UpdateExternalButtons();
      }
    }

    public bool CanOpenWizard()
    {
      return viewCombinations.GetFocusedRow() is CInspectraCombination;
    }
    
    /// <summary>
    /// combinationNumberStart is a list index, and a start outside the list is ignored. Example:
    /// start 2 with count 3 selects from the handle of index 2 through the next two handles. A
    /// count of 0 only clears the selection.
    /// </summary>
    public void SelectCombinations(int combinationNumberStart, int selectionCount)
    {
      if (combinationNumberStart < 0 || combinationNumberStart >= Combinations.Count)
        return;

      int rowhandle = viewCombinations.GetRowHandle(combinationNumberStart);
      viewCombinations.ClearSelection();
      if (selectionCount > 0)
        viewCombinations.SelectRows(rowhandle, rowhandle + selectionCount - 1);
    }

    /// <summary>
    /// components holds the tooltip controller created in AdditionalInitialize.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Designer-built layout with five columns: four are bound to CombinationName, ExpressionInfo,
    /// IsUsed and Unit, and the events column is unbound and read-only. User sorting, grouping,
    /// filtering and column moving are disabled, and multi-select is on. The 35-pixel indicator
    /// column holds the number drawn by CustomDrawRowIndicator.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraCombinationTableControl));
      DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
      this.gridCombinations = new GridControl2();
      this.viewCombinations = new GridView();
      this.colName = new GridColumn();
      this.repositoryItemTextEdit1 = new RepositoryItemTextEdit();
      this.colExpression = new GridColumn();
      this.colEventsCombination = new GridColumn();
      this.colUseCombination = new GridColumn();
      this.repositoryItemCheckEdit = new RepositoryItemCheckEdit();
      this.colUnit = new GridColumn();
      ((System.ComponentModel.ISupportInitialize)(this.gridCombinations)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.viewCombinations)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).BeginInit();
      this.SuspendLayout();
      // 
      // gridCombinations
      // 
      resources.ApplyResources(this.gridCombinations, "gridCombinations");
      gridLevelNode1.RelationName = "Level1";
      this.gridCombinations.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
      this.gridCombinations.MainView = this.viewCombinations;
      this.gridCombinations.Name = "gridCombinations";
      this.gridCombinations.RepositoryItems.AddRange(new RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemCheckEdit});
      this.gridCombinations.ViewCollection.AddRange(new BaseView[] {
            this.viewCombinations});
      // 
      // viewCombinations
      // 
      this.viewCombinations.Appearance.Row.BackColor = ((Color)(resources.GetObject("viewCombinations.Appearance.Row.BackColor")));
      this.viewCombinations.Appearance.Row.Options.UseBackColor = true;
      this.viewCombinations.Appearance.Row.Options.UseTextOptions = true;
      this.viewCombinations.Appearance.Row.TextOptions.HAlignment = HorzAlignment.Center;
      this.viewCombinations.Columns.AddRange(new GridColumn[] {
            this.colName,
            this.colExpression,
            this.colEventsCombination,
            this.colUseCombination,
            this.colUnit});
      this.viewCombinations.FocusRectStyle = DrawFocusRectStyle.CellFocus;
      this.viewCombinations.GridControl = this.gridCombinations;
      this.viewCombinations.HorzScrollVisibility = ScrollVisibility.Never;
      this.viewCombinations.IndicatorWidth = 35;
      this.viewCombinations.Name = "viewCombinations";
      this.viewCombinations.OptionsBehavior.AutoPopulateColumns = false;
      this.viewCombinations.OptionsBehavior.AutoSelectAllInEditor = false;
      this.viewCombinations.OptionsBehavior.AutoUpdateTotalSummary = false;
      this.viewCombinations.OptionsBehavior.KeepGroupExpandedOnSorting = false;
      this.viewCombinations.OptionsCustomization.AllowColumnMoving = false;
      this.viewCombinations.OptionsCustomization.AllowFilter = false;
      this.viewCombinations.OptionsCustomization.AllowGroup = false;
      this.viewCombinations.OptionsCustomization.AllowSort = false;
      this.viewCombinations.OptionsDetail.AllowZoomDetail = false;
      this.viewCombinations.OptionsDetail.EnableMasterViewMode = false;
      this.viewCombinations.OptionsMenu.EnableColumnMenu = false;
      this.viewCombinations.OptionsMenu.EnableFooterMenu = false;
      this.viewCombinations.OptionsMenu.EnableGroupPanelMenu = false;
      this.viewCombinations.OptionsNavigation.EnterMoveNextColumn = true;
      this.viewCombinations.OptionsPrint.AutoWidth = false;
      this.viewCombinations.OptionsPrint.ExpandAllGroups = false;
      this.viewCombinations.OptionsPrint.PrintFooter = false;
      this.viewCombinations.OptionsPrint.PrintGroupFooter = false;
      this.viewCombinations.OptionsPrint.PrintHeader = false;
      this.viewCombinations.OptionsPrint.PrintHorzLines = false;
      this.viewCombinations.OptionsPrint.PrintVertLines = false;
      this.viewCombinations.OptionsSelection.EnableAppearanceFocusedRow = false;
      this.viewCombinations.OptionsSelection.EnableAppearanceHideSelection = false;
      this.viewCombinations.OptionsSelection.MultiSelect = true;
      this.viewCombinations.OptionsView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
      this.viewCombinations.OptionsView.ShowDetailButtons = false;
      this.viewCombinations.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
      this.viewCombinations.OptionsView.ShowGroupPanel = false;
      this.viewCombinations.ScrollStyle = ScrollStyleFlags.LiveVertScroll;
      this.viewCombinations.RowStyle += new RowStyleEventHandler(this.viewCombinations_RowStyle);
      this.viewCombinations.CellValueChanged += new CellValueChangedEventHandler(this.viewCombinations_CellValueChanged);
      this.viewCombinations.MouseDown += new MouseEventHandler(this.viewCombinations_MouseDown);
      this.viewCombinations.MouseUp += new MouseEventHandler(this.viewCombinations_MouseUp);
      // 
      // colName
      // 
      this.colName.AppearanceCell.Options.UseTextOptions = true;
      this.colName.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
      resources.ApplyResources(this.colName, "colName");
      this.colName.ColumnEdit = this.repositoryItemTextEdit1;
      this.colName.FieldName = "CombinationName";
      this.colName.Name = "colName";
      this.colName.UnboundType = UnboundColumnType.String;
      // 
      // repositoryItemTextEdit1
      // 
      this.repositoryItemTextEdit1.Appearance.Options.UseTextOptions = true;
      this.repositoryItemTextEdit1.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
      resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
      this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
      // 
      // colExpression
      // 
      this.colExpression.AppearanceCell.Options.UseTextOptions = true;
      this.colExpression.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
      resources.ApplyResources(this.colExpression, "colExpression");
      this.colExpression.FieldName = "ExpressionInfo";
      this.colExpression.Name = "colExpression";
      // 
      // colEventsCombination
      // 
      resources.ApplyResources(this.colEventsCombination, "colEventsCombination");
      this.colEventsCombination.Name = "colEventsCombination";
      this.colEventsCombination.OptionsColumn.ReadOnly = true;
      // 
      // colUseCombination
      // 
      resources.ApplyResources(this.colUseCombination, "colUseCombination");
      this.colUseCombination.ColumnEdit = this.repositoryItemCheckEdit;
      this.colUseCombination.FieldName = "IsUsed";
      this.colUseCombination.Name = "colUseCombination";
      // 
      // repositoryItemCheckEdit
      // 
      resources.ApplyResources(this.repositoryItemCheckEdit, "repositoryItemCheckEdit");
      this.repositoryItemCheckEdit.Name = "repositoryItemCheckEdit";
      // 
      // colUnit
      // 
      this.colUnit.AppearanceCell.Options.UseTextOptions = true;
      this.colUnit.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
      resources.ApplyResources(this.colUnit, "colUnit");
      this.colUnit.FieldName = "Unit";
      this.colUnit.Name = "colUnit";
      this.colUnit.UnboundType = UnboundColumnType.String;
      // 
      // InspectraCombinationTableControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.gridCombinations);
      this.Name = "InspectraCombinationTableControl";
      ((System.ComponentModel.ISupportInitialize)(this.gridCombinations)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.viewCombinations)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
