/*
 * Shows the bands of a profile in an editable grid, one CInspectraBand per row with a name, center
 * and delta expressions, an events cell and a used flag. LoadBands binds the grid straight to the
 * profile's band list and points the shared static expression compiler and the expression editors
 * at that profile. InitAfterConfigIsAvailable has to run before loading, because it creates the
 * repository editors that later methods use without null checks. Grid event handlers keep the used
 * flag, row colours, placeholder names and any open band wizard in step with edits, and raise
 * Changed. Paste, delete and move change the profile directly, with pastingOrDeleting set so
 * per-cell handlers stay quiet until one refresh at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using qualelia.Controls;
using qualelia.Expressions;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Inspectra.Controls.BMWizard;
using cytaRio.QuadaRo.Inspectra.Controls.Forms;
using cytaRio.QuadaRo.Inspectra.Controls.Grid;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using IM = qualelia.Icons.Gui.Standard.Images;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
	public partial class InspectraBandTableControl : UserControl, ICopyPasteHandler, ITableWithWizard, IChanged
	{
		#region VISUAL DESIGN STUFF. NORMALLY ONLY TOUCH FROM THE VS DESIGNER

		/// <summary>
		/// Set by InitAfterConfigIsAvailable and then passed to compiler setup, band switching,
		/// band removal and placeholder renumbering.
		/// </summary>
		private IConfig ioConfig;
		/// <summary>
		/// Created lazily by InitRepositoryItems and null until then. The Profile setter and
		/// LoadBands check it for null; HideEventsButtonNow, UpdatePlaceholders and
		/// UpdateIntellisensePlaceholders do not.
		/// </summary>
		private EventsRepositoryItemButtonEdit eventsRepositoryItemButtonEdit;
		/// <summary>
		/// Expression editors for the center and delta columns. Like the events editor, they only
		/// exist once InitRepositoryItems has run.
		/// </summary>
		private RepositoryItemExpressionEdit selectCenterFrequencyEdit;
		private RepositoryItemExpressionEdit selectDeltaFrequencyEdit;
		/// <summary>
		/// Static and shared by every instance. The static constructor puts the orange bell at
		/// index 0 and the red bell at index 1.
		/// </summary>
		public static ImageList BandEventsImageList = new ImageList();
		private DevExpress.Utils.ToolTipController toolTipController1;

		#endregion

		/// <summary>
		/// One compiler for all instances. Each SetAndGetExpressionCompiler call reconfigures it,
		/// so the most recent caller's profile and filter are what the next compile uses.
		/// </summary>
		private static CExpressionCompilerBase compiler;
		private InspectraProfileWithMarkersAndBands profile;
		/// <summary>
		/// Null when the parameterless constructor is used; UpdateExternalButtons then does
		/// nothing.
		/// </summary>
		private readonly InspectraEditableBandTableControl editableTableControl;
		/// <summary>
		/// Raised with the profile as sender after band placeholders may have changed: placeholder
		/// update, new row, move and delete.
		/// </summary>
		public EventHandler SpecialPlaceholdersUpdated;
		private readonly ProfileBaseType profileType;
		/// <summary>
		/// False by default, so the new-item row stays hidden until SetNewItemAtBottom(true) is
		/// called.
		/// </summary>
		private bool newItemAtBottomAllowed;
		private bool editable;
		/// <summary>
		/// XML of the focused band, taken when the events popup opens and compared with a second
		/// snapshot when it closes.
		/// </summary>
		private string xmlBeforeEventPopupShown;
		/// <summary>
		/// Set by viewBands_ValidatingEditor for name edits and cleared by
		/// viewBands_CellValueChanged once the band expressions are recompiled.
		/// </summary>
		private bool recompileAfterValidate;
		/// <summary>
		/// Tracks whether edit_MouseUp is attached to the current editor, so it is detached exactly
		/// once.
		/// </summary>
		private bool bEditorEventHandlerPresent;
		/// <summary>
		/// True during paste and delete. Selection, focus and cell-change handlers check it and
		/// skip their per-row work.
		/// </summary>
		private bool pastingOrDeleting;
		/// <summary>
		/// Cell currently written by Paste, read by view_InvalidValueException for its message. A
		/// null column means no paste is running and no prompt appears.
		/// </summary>
		private GridColumn pasteColumn;
		private int pasteRow;
		/// <summary>
		/// Only the first invalid value in a paste asks the user; a Yes answer sets bPasteAbort and
		/// the paste loops stop.
		/// </summary>
		private bool bPasteFirstError;
		private bool bPasteAbort;
		/// <summary>
		/// Set by Ctrl+V so that viewBands_ShownEditor cancels the editor the grid opens after the
		/// paste.
		/// </summary>
		private bool bPastedViaKeyboard;
		private ReplaceForm replaceForm;


		/// <summary>
		/// profileType keeps its default value here and editableTableControl stays null.
		/// </summary>
		public InspectraBandTableControl()
		{
			InitializeComponent();
			AdditionalInitialize();
		}

		public InspectraBandTableControl(InspectraEditableBandTableControl editableTableControl, ProfileBaseType profileType)
		{
			// Both fields are assigned before AdditionalInitialize because that method reads
			// profileType to decide whether the events column is visible.
			this.editableTableControl = editableTableControl;
			this.profileType = profileType;
			InitializeComponent();
			AdditionalInitialize();
		}

		/// <summary>
		/// Builds the shared 16x16, 32-bit image list once per process, before any instance exists.
		/// </summary>
		static InspectraBandTableControl()
		{
			BandEventsImageList.ColorDepth = ColorDepth.Depth32Bit;
			BandEventsImageList.TransparentColor = Color.Transparent;
			BandEventsImageList.ImageSize = new Size(16, 16);
			Icon alarmOrange = qualelia.Icons.Gui.All.Ico.AlarmBellFilledOrange();
			Icon alarmRed = qualelia.Icons.Gui.All.Ico.AlarmBellFilledRed();
			BandEventsImageList.Images.Add(alarmOrange);
			BandEventsImageList.Images.Add(alarmRed);
		}

		/// <summary>
		/// Null while the grid has no data source or is bound to another type; LoadBands and
		/// LoadNoBands set it.
		/// </summary>
		public BindingList<CInspectraBand> Bands
		{
			get { return gridBands.DataSource as BindingList<CInspectraBand>; }
		}

		public InspectraProfileWithMarkersAndBands Profile
		{
			get { return profile; }
			// Only an InspectraSpectrumProfile reaches the events editor. A null or other profile
			// leaves that editor's previous profile in place.
			set
			{
				profile = value;
				if (eventsRepositoryItemButtonEdit != null)
				{
					var profileSpectrum = value as InspectraSpectrumProfile;
					if (profileSpectrum != null)
						eventsRepositoryItemButtonEdit.Profile = profileSpectrum;
				}
			}
		}

		public bool ShowEventsColumn
		{
			get { return colEvents.Visible; }
			set { colEvents.Visible = value; }
		}

		/// <summary>
		/// This is a wrapper around the actual wizard form. 
		/// Will rarely be used in an independant environment
		/// </summary>
		public BMWizardWrapper BMWizardWrapper { get; set; }

		/// <summary>
		/// Only hides. Passing false changes nothing; the button is shown again only by
		/// InitAfterConfigIsAvailable on an editable table.
		/// </summary>
		public void setHideEventsButton(bool hideEventsButton)
		{
			if (hideEventsButton)
			{
				this.HideEventsButtonNow();
			}
		}

		/// <summary>
		/// Dereferences the events editor, so InitRepositoryItems must already have run.
		/// </summary>
		private void HideEventsButtonNow()
		{
			eventsRepositoryItemButtonEdit.HideButton();
		}

		/// <summary>
		/// Stores the permission and recomputes at once whether the new-item row is shown, using
		/// the current band count against the maximum.
		/// </summary>
		public void SetNewItemAtBottom(bool newItemAtBottom)
		{
			newItemAtBottomAllowed = newItemAtBottom;
			DecideOnNewRowVisibility();
		}

		private void AdditionalInitialize()
		{
			// Adds handlers in code on top of the designer's. It also overrides designer settings
			// such as AutoSelectAllInEditor, so the values here win.
			viewBands.RowStyle += viewBands_RowStyle;

			// The designer leaves components null. Creating the container lets the tooltip
			// controller be disposed with the control through Dispose.
			if (components == null)
				components = new System.ComponentModel.Container();
			this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
			gridBands.ToolTipController = this.toolTipController1;
			this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);

			viewBands.CustomDrawRowIndicator += viewBands_CustomDrawRowIndicator;
			viewBands.OptionsBehavior.AutoSelectAllInEditor = true;
			// Opens the cell editor on the first mouse press rather than after a click on an
			// already focused cell.
			viewBands.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;

			viewBands.MouseDown += viewBands_MouseDown;
			viewBands.HiddenEditor += viewBands_HiddenEditor;
			viewBands.SelectionChanged += viewBands_SelectionChanged;
			viewBands.FocusedRowChanged += viewBands_FocusedRowChanged;
			viewBands.CellValueChanging += viewBands_CellValueChanging;
			viewBands.CellValueChanged += viewBands_CellValueChanged;
			viewBands.ValidatingEditor += viewBands_ValidatingEditor;
			repositoryItemCheckEdit.CheckedChanged += repositoryItemCheckEdit_CheckedChanged;
			viewBands.PopupMenuShowing += viewBands_PopupMenuShowing;
			viewBands.InitNewRow += viewBands_InitNewRow;
			viewBands.LostFocus += viewBands_LostFocus;
			viewBands.KeyDown += viewBands_KeyDown;
			viewBands.ShownEditor += viewBands_ShownEditor;
			// The events column is visible only for PdaProfile; a control built with the
			// parameterless constructor gets the default profileType.
			ShowEventsColumn = profileType == ProfileBaseType.PdaProfile;
			DecideOnNewRowVisibility();
		}

		/// <summary>
		/// Creates the shared compiler on the first call only, which needs a non-null ioconfig
		/// then. Every call reapplies the band and marker filter functions, the input filter, the
		/// IO configuration and the profile, and returns the same static instance.
		/// </summary>
		public static CExpressionCompilerBase SetAndGetExpressionCompiler(IConfig ioconfig,
			InspectraProfileWithMarkersAndBands profile, ProfileBaseType profileType)
		{
			if (compiler == null)
			{
				compiler = ioconfig.CreateCompiler(false);
			}
			compiler.FilterFunctions = CBandsAndMarkersFunctions.Instance;
			compiler.InputFilter = InspectraProfileWithMarkersAndBands.GetFilter(profileType,
				InspectraSpectrumProfileSection.Nothing);
			compiler.UpdateIoConfiguration(ioconfig, true);
			compiler.Profile = profile;

			return compiler;
		}

		/// <summary>
		/// Drops the shared compiler. The CompileExpressions overloads then return without doing
		/// anything until SetAndGetExpressionCompiler runs again.
		/// </summary>
		public static void RemoveExpressionCompiler()
		{
			compiler = null;
		}

		/// <summary>
		/// Points all three editors' placeholder lists at the given profile and then notifies
		/// SpecialPlaceholdersUpdated listeners.
		/// </summary>
		public void UpdatePlaceholders(InspectraProfileWithMarkersAndBands profile)
		{
			selectCenterFrequencyEdit.Profile = profile;
			selectDeltaFrequencyEdit.Profile = profile;
			eventsRepositoryItemButtonEdit.Profile = profile as InspectraSpectrumProfile;
			if (SpecialPlaceholdersUpdated != null)
				SpecialPlaceholdersUpdated(profile, EventArgs.Empty);
		}

		/// <summary>
		/// This must be called before the table is used.
		/// </summary>
		/// <param name="editable"></param>
		/// <param name="config">ioconfig + function list</param>
		public void InitAfterConfigIsAvailable(IConfig config, bool editable)
		{
			this.editable = editable;
			ioConfig = config;
			// The compiler starts with a null profile; LoadBands with compileExpressions set
			// attaches the real one later.
			compiler = SetAndGetExpressionCompiler(config, null, profileType);
			if (!editable)
			{
				// A non-editable table blocks editing in every designer column.
				foreach (GridColumn c in viewBands.Columns)
					c.OptionsColumn.AllowEdit = false;
			}

			// Has to run before the lines below, which dereference the editors it creates.
			InitRepositoryItems();

			if (!editable)
				eventsRepositoryItemButtonEdit.HideButton();
			else
				eventsRepositoryItemButtonEdit.ShowButton();
			eventsRepositoryItemButtonEdit.ExpressionCompiler = compiler;
			eventsRepositoryItemButtonEdit.GridView = viewBands;
			eventsRepositoryItemButtonEdit.Config = config;
			eventsRepositoryItemButtonEdit.Profile = null;
			// The events editor calls EventPopupShown back on popup open and close, so Changed is
			// raised only when the band's events really changed.
			eventsRepositoryItemButtonEdit.EventPopupShownHandler = EventPopupShown;

			selectCenterFrequencyEdit.ExpressionCompiler = compiler;
			selectCenterFrequencyEdit.Config = config;
			selectCenterFrequencyEdit.Profile = null;

			selectDeltaFrequencyEdit.ExpressionCompiler = compiler;
			selectDeltaFrequencyEdit.Config = config;
			selectDeltaFrequencyEdit.Profile = null;
		}

		/// <summary>
		/// Called with true when the events popup opens and false when it closes. Meanwhile the
		/// band wizard is disabled. The focused band's XML is compared before and after, so closing
		/// without edits gives identical XML and raises no Changed.
		/// </summary>
		private void EventPopupShown(bool shownTrueHiddenFalse)
		{
			if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null)
			{
				BMWizardWrapper.CurrentBMWizardForm.DisableForm(shownTrueHiddenFalse);
			}

			CInspectraBand CurrBand = viewBands.GetFocusedRow() as CInspectraBand;
			if (CurrBand != null)
			{
				XmlDocument xml = new XmlDocument();
				if (shownTrueHiddenFalse)
				{
					xmlBeforeEventPopupShown = CurrBand.SaveToXml(xml).InnerXml;
				}
				else
				{
					string xmlAfterPopupHidden = CurrBand.SaveToXml(xml).InnerXml;
					if (xmlBeforeEventPopupShown != xmlAfterPopupHidden)
						FireChanged();
				}
			}
		}

		/// <summary>
		/// Each editor is created only when its field is null, so a second
		/// InitAfterConfigIsAvailable call keeps the button visibility chosen the first time;
		/// LoadBands later adjusts Buttons[0] on its own.
		/// </summary>
		private void InitRepositoryItems()
		{
			if (eventsRepositoryItemButtonEdit == null)
			{
				eventsRepositoryItemButtonEdit = new EventsRepositoryItemButtonEdit();
				eventsRepositoryItemButtonEdit.TextEditStyle = TextEditStyles.DisableTextEditor;
				eventsRepositoryItemButtonEdit.Appearance.BackColor = Color.Gainsboro;
				gridBands.RepositoryItems.Add(eventsRepositoryItemButtonEdit);
				colEvents.ColumnEdit = eventsRepositoryItemButtonEdit;
			}

			if (selectCenterFrequencyEdit == null)
			{
				selectCenterFrequencyEdit = new RepositoryItemExpressionEdit();
				selectCenterFrequencyEdit.FilterFunctions = CBandsAndMarkersFunctions.Instance;
				// Both expression editors use the band and marker function set, and the user
				// cannot switch that filter off.
				selectCenterFrequencyEdit.ForbidDisablingFilterFunctions = true;
				colCenterFreq.ColumnEdit = selectCenterFrequencyEdit;
				selectCenterFrequencyEdit.Buttons[0].Visible = editable;
				selectCenterFrequencyEdit.Buttons[1].Visible = editable;
				// CompileAlways and the input filter from GetFilter with no profile section make
				// the editors compile what the user types against the same filter as the shared
				// compiler.
				selectCenterFrequencyEdit.CompileAlways = true;
				gridBands.RepositoryItems.Add(selectCenterFrequencyEdit);
				selectCenterFrequencyEdit.Init(
					InspectraProfileWithMarkersAndBands.GetFilter(profileType,
						InspectraSpectrumProfileSection.Nothing), false);
				selectCenterFrequencyEdit.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
			}

			if (selectDeltaFrequencyEdit == null)
			{
				selectDeltaFrequencyEdit = new RepositoryItemExpressionEdit();
				selectDeltaFrequencyEdit.FilterFunctions = CBandsAndMarkersFunctions.Instance;
				selectDeltaFrequencyEdit.ForbidDisablingFilterFunctions = true;
				colDeltaFreq.ColumnEdit = selectDeltaFrequencyEdit;
				selectDeltaFrequencyEdit.Buttons[0].Visible = editable;
				selectDeltaFrequencyEdit.Buttons[1].Visible = editable;
				selectDeltaFrequencyEdit.CompileAlways = true;
				gridBands.RepositoryItems.Add(selectDeltaFrequencyEdit);
				selectDeltaFrequencyEdit.Init(
					InspectraProfileWithMarkersAndBands.GetFilter(profileType,
						InspectraSpectrumProfileSection.Nothing), false);
				selectDeltaFrequencyEdit.Appearance.TextOptions.HAlignment = HorzAlignment.Near;

			}
		}

		/// <summary>
		/// With the filter on, every visible row has IsUsed true, so the checkbox column is hidden.
		/// Clearing the filter shows it again.
		/// </summary>
		public void OnlyShowUsedBands(bool showUsedBandsOnly)
		{
			if (showUsedBandsOnly)
			{
				viewBands.ActiveFilterString = @"[IsUsed] = true";
				colUseBand.Visible = false;
			}
			else
			{
				viewBands.ActiveFilterString = string.Empty;
				colUseBand.Visible = true;
			}
		}

		/// <summary>
		/// Recompiles every band's center and delta expressions against the current profile, then
		/// repaints the grid. Does nothing but repaint when the grid is not bound to a band list.
		/// </summary>
		public void CompileAndInvalidate()
		{
			var listOfBands = gridBands.DataSource as BindingList<CInspectraBand>;
			if (listOfBands != null)
				CompileExpressions(listOfBands, profile);

			viewBands.Invalidate();
		}

		/// <summary>
		/// Like its overloads, this returns silently when the shared compiler is null. It reassigns
		/// the compiler's profile only when it differs.
		/// </summary>
		public void CompileExpressions(List<ExpressionInfo> expressionInfosToCompile, InspectraProfileWithMarkersAndBands profile)
		{
			if (compiler == null)
				return;

			if (compiler.Profile != profile)
				compiler.Profile = profile;

			foreach (ExpressionInfo info in expressionInfosToCompile)
			{
				compiler.CompileExpression(info, false, true);
			}
		}

		public void CompileExpressions(BindingList<CInspectraBand> listWithBands, InspectraProfileWithMarkersAndBands profile)
		{
			if (compiler == null)
				return;
			// Only this overload guards against a null list; the other two iterate their argument
			// directly.
			if (listWithBands == null)
				return;
			if (compiler.Profile != profile)
				compiler.Profile = profile;

			foreach (var band in listWithBands)
			{
				compiler.CompileExpression(band.CenterExpressionInfo, false, true);
				compiler.CompileExpression(band.DeltaExpressionInfo, false, true);
			}
		}

		/// <summary>
		/// Markers have only a center expression, so each one gets a single compile call.
		/// </summary>
		public void CompileExpressions(BindingList<CInspectraMarker> listWithMarkers, InspectraSpectrumProfile profile)
		{
			if (compiler == null)
				return;
			if (compiler.Profile != profile)
				compiler.Profile = profile;

			foreach (var band in listWithMarkers)
			{
				compiler.CompileExpression(band.CenterExpressionInfo, false, true);
			}
		}

		public void LoadNoBands()
		{
			// Binds a fresh empty list so the grid and the events editor share one list object,
			// then tells any open wizard the profile changed.
			gridBands.DataSource = new BindingList<CInspectraBand>();
			if (eventsRepositoryItemButtonEdit != null)
				eventsRepositoryItemButtonEdit.Bands = gridBands.DataSource as BindingList<CInspectraBand>;
			this.Profile = null;
			gridBands.RefreshDataSource();

			if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null)
				BMWizardWrapper.CurrentBMWizardForm.ProfileChanged();
			UpdateExternalButtons();
			DecideOnNewRowVisibility();
		}

		public void ReloadBands()
		{
			LoadBands(profile, true);
		}

		/// <summary>
		/// With compileExpressions set, the shared compiler is reconfigured for this profile before
		/// binding, and all band expressions are compiled afterwards. A null profile falls through
		/// to LoadNoBands and leaves the grid disabled.
		/// </summary>
		public void LoadBands(InspectraProfileWithMarkersAndBands profile, bool compileExpressions = false)
		{
			if (compileExpressions)
				SetAndGetExpressionCompiler(ioConfig, profile, profileType);

			this.Profile = profile;

			// Dereferences the expression editors without checks, so InitAfterConfigIsAvailable
			// must have run before the first load.
			UpdateIntellisensePlaceholders();

			// A missing or read-only profile makes the whole view read-only. Expression buttons
			// then need both an editable table and a writable profile, while the events button
			// depends only on the profile.
			bool bProfileIsReadOnly = profile == null || profile.IsReadOnly;
			viewBands.OptionsBehavior.ReadOnly = bProfileIsReadOnly;
			if (selectCenterFrequencyEdit != null)
				selectCenterFrequencyEdit.Buttons[0].Visible = editable && !bProfileIsReadOnly;
			if (selectDeltaFrequencyEdit != null)
				selectDeltaFrequencyEdit.Buttons[0].Visible = editable && !bProfileIsReadOnly;
			if (eventsRepositoryItemButtonEdit != null)
				eventsRepositoryItemButtonEdit.Buttons[0].Visible = !bProfileIsReadOnly;

			if (profile != null)
			{
				// Binds to the profile's own list, so grid edits, new rows and deletes change the
				// profile itself.
				gridBands.DataSource = profile.ProfileBands;
				if (eventsRepositoryItemButtonEdit != null)
					eventsRepositoryItemButtonEdit.Bands = gridBands.DataSource as BindingList<CInspectraBand>;
				if (compileExpressions)
					CompileExpressions(profile.ProfileBands, profile);
				gridBands.RefreshDataSource();
				this.SetLocked(false);

				DecideOnNewRowVisibility();
				UpdateExternalButtons();
			}
			else
			{
				LoadNoBands();
				SetLocked(true);
			}
		}

		/// <summary>
		/// Picks captions in a fixed order: cepstrum (order or normal) first, then order, then CPM,
		/// then Hz. For example, a spectrum profile with OrderEnable true and IsCepstrum false gets
		/// the order captions even when FrequencyUnitInCPM is set. Any other profile, or none, gets
		/// the generic Center and Delta captions.
		/// </summary>
		public void UpdateColumnNames()
		{
			InspectraSpectrumProfile spectrumProfile = profile as InspectraSpectrumProfile;
			if (spectrumProfile != null)
			{
				if (spectrumProfile.IsCepstrum)
				{
					if (spectrumProfile.OrderEnable)
					{
						colCenterFreq.Caption = Resources.CenterFrequencyCepstrumOrder;
						colDeltaFreq.Caption = Resources.DeltaFrequencyCepstrumOrder;
					}
					else
					{
						colCenterFreq.Caption = Resources.CenterFrequencyCepstrumNormal;
						colDeltaFreq.Caption = Resources.DeltaFrequencyCepstrumNormal;
					}
					return;
				}

				if (spectrumProfile.OrderEnable)
				{
					colCenterFreq.Caption = Resources.CenterFrequencyOrder;
					colDeltaFreq.Caption = Resources.DeltaFrequencyOrder;
					return;
				}

				if (spectrumProfile.FrequencyUnitInCPM)
				{
					colCenterFreq.Caption = Resources.CenterFrequencyCPM;
					colDeltaFreq.Caption = Resources.DeltaFrequencyCPM;
					return;
				}

				colCenterFreq.Caption = Resources.CenterFrequencyHz;
				colDeltaFreq.Caption = Resources.DeltaFrequencyHz;
				return;
			}

			colCenterFreq.Caption = Resources.Center;
			colDeltaFreq.Caption = Resources.Delta;
		}

		/// <summary>
		/// Locking disables the whole grid, so no scrolling, selection or menus are possible until
		/// it is unlocked.
		/// </summary>
		public void SetLocked(bool locked)
		{
			if (locked)
			{
				gridBands.Enabled = false;
			}
			else
			{
				gridBands.Enabled = true;
			}
		}

		internal void FireChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		#region ToolTip

		/// <summary>
		/// Supplies a tooltip only over a data cell of the events column. The tooltip id joins the
		/// hit test and row handle so the tip refreshes when the mouse moves to another row. The
		/// text is the band's alerts line followed by its alarms line.
		/// </summary>
		private void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.SelectedControl != gridBands) return;

			var view = gridBands.GetViewAt(e.ControlMousePosition) as GridView;
			if (view == null) return;
			GridHitInfo hi = view.CalcHitInfo(e.ControlMousePosition);

			var rowIndex = hi.RowHandle;
			var datasourceIndex = view.GetDataSourceRowIndex(rowIndex);

			if (hi.Column != null && hi.Column == colEvents && datasourceIndex >= 0)
			{

				CInspectraBand band = (view.DataSource as BindingList<CInspectraBand>)[datasourceIndex];
				Point p = hi.HitPoint;

				var gridCellInfo = ((GridViewInfo)view.GetViewInfo()).GetGridCellInfo(rowIndex, hi.Column);

				bool containsCellPosition = gridCellInfo.Bounds.Contains(p);
				if (containsCellPosition)
				{
					string id = hi.HitTest.ToString() + hi.RowHandle.ToString();

					var sText = band.DefinedAlertsString + "\n" + band.DefinedAlarmsString;
					DevExpress.Utils.ToolTipControlInfo ttci =
						new DevExpress.Utils.ToolTipControlInfo(id, sText);

					e.Info = ttci;
				}
			}

		}

		#endregion

		#region Grid events

		/// <summary>
		/// BeginInvoke defers the button update until the grid has finished changing focus. It
		/// needs a window handle, hence the IsHandleCreated check. During paste or delete the
		/// update is skipped and done once at the end.
		/// </summary>
		private void viewBands_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			if (IsHandleCreated && !pastingOrDeleting)
			{
				BeginInvoke(new InvokeDelegate(UpdateExternalButtons));
			}
		}

		private void viewBands_LostFocus(object sender, EventArgs e)
		{
			// Closing the name editor when the grid loses focus commits the typed name instead of
			// leaving it pending in the editor.
			if (viewBands.FocusedColumn == colName)
				viewBands.CloseEditor();
		}

		private void viewBands_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			if (!pastingOrDeleting)
				UpdateExternalButtons();
		}

		/// <summary>
		/// Row handle painted green by viewBands_RowStyle while UpdateCurrentRow runs; -1 means no
		/// row.
		/// </summary>
		private int rowHandleInGreenColorTemp = -1;
		/// <summary>
		/// Runs on each keystroke or click before the value is committed. For the checkbox it only
		/// repaints the row so the colour follows at once. For a name typed in the focused row, a
		/// non-empty name marks the band used and an empty one unused. For example, typing "a" into
		/// an empty name flips IsUsed from false to true and the row turns green while typing
		/// continues.
		/// </summary>
		private void viewBands_CellValueChanging(object sender, CellValueChangedEventArgs e)
		{
			if (e.Column == colUseBand)
			{
				viewBands.RefreshRow(e.RowHandle);
				return;
			}
			if (e.Column == colName &&
				!pastingOrDeleting &&
				viewBands.FocusedValue != null &&
				viewBands.FocusedRowHandle == e.RowHandle)
			{
				var rowHandle = viewBands.GetDataSourceRowIndex(e.RowHandle);
				BindingList<CInspectraBand> view = viewBands.DataSource as BindingList<CInspectraBand>;
				if (view != null && rowHandle >= 0 && view.Count > rowHandle)
				{
					CInspectraBand band = view[rowHandle];
					bool oldValue = band.IsUsed;
					if (!string.IsNullOrEmpty(e.Value as string))
						band.IsUsed = true;
					else
						band.IsUsed = false;
					if (oldValue != band.IsUsed)
					{
						// The used flag changed, so the editor is closed to let the row repaint
						// green (rowHandleInGreenColorTemp forces this during UpdateCurrentRow).
						// It is then reopened with the typed text and the caret restored, so the
						// user can keep typing without a break.
						TextEdit edt = viewBands.ActiveEditor as TextEdit;
						int selectionstart = edt.SelectionStart;
						int selectionlength = edt.SelectionLength;
						viewBands.HideEditor();
						rowHandleInGreenColorTemp = e.RowHandle;
						viewBands.UpdateCurrentRow();
						rowHandleInGreenColorTemp = -1;
						viewBands.ShowEditor();
						edt = viewBands.ActiveEditor as TextEdit;
						edt.EditValue = e.Value;
						edt.SelectionStart = selectionstart;
						edt.SelectionLength = selectionlength;
					}
				}
			}

		}

		/// <summary>
		/// Committing the checkbox at once makes CellValueChanged, and with it Changed, run on
		/// every click rather than only when the cell loses focus.
		/// </summary>
		private void repositoryItemCheckEdit_CheckedChanged(object sender, EventArgs e)
		{
			if (sender is BaseEdit)
				viewBands.CloseEditor();
		}

		/// <summary>
		/// Ignored during paste or delete and when no profile is loaded. A committed name refreshes
		/// the placeholder lists, recompiles all band expressions if validation asked for it, and
		/// updates any open wizard. Every column refreshes the row and raises Changed.
		/// </summary>
		private void viewBands_CellValueChanged(object sender, CellValueChangedEventArgs e)
		{
			if (pastingOrDeleting)
				return;
			if (profile == null)
				return;
			if (e.Column == colName)
			{
				UpdatePlaceholders(profile);
				if (recompileAfterValidate)
				{
					CompileExpressions(Bands, profile);
					recompileAfterValidate = false;
				}

				UpdateWizardBecauseBandsChanged();
			}

			viewBands.RefreshRow(e.RowHandle);
			FireChanged();
		}

		/// <summary>
		/// Runs before a name is committed, and only for an existing data row, not the new-item
		/// row. When a non-empty old name changes and the profile uses placeholders built from it,
		/// the user is asked whether to rename them across the profile. A recompile is requested
		/// whether or not the name changed.
		/// </summary>
		private void viewBands_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
		{
			if (viewBands.FocusedColumn == colName && viewBands.FocusedRowHandle >= 0 &&
				!viewBands.IsNewItemRow(viewBands.FocusedRowHandle))
			{
				CInspectraBand band = (CInspectraBand)viewBands.GetRow(viewBands.FocusedRowHandle);
				string oldValue = band.BandName;
				string newValue = e.Value as string;
				if (!string.IsNullOrEmpty(oldValue) && oldValue != newValue)
				{
					var nameChanges = new Dictionary<string, string>();
					FillNameChanges(nameChanges, band, oldValue, newValue);

					if (profile != null && profile.PlaceholderNameChangesRequired(nameChanges))
					{
						string message = string.Format(Resources.ReplaceBandPlaceholdersMessage, oldValue, newValue);
						string caption = Resources.ReplacePlaceholders;
						if (DialogResult.Yes == MessageBox.Show(this.FindForm(), message, caption, MessageBoxButtons.YesNo))
						{
							profile.PerformPlaceholderNameChangesInProfile(nameChanges);
						}
					}
				}
				recompileAfterValidate = true;
			}
		}

		/// <summary>
		/// For each of seven band placeholder types, builds the id from the old name with the hash
		/// flag set and with it cleared. An entry is added only when the two differ, mapping the
		/// old hashed id to the hashed id made from the new name. Without a profile the ids are
		/// built for ConfigurationProfile.
		/// </summary>
		private void FillNameChanges(Dictionary<string, string> nameChanges, CInspectraBand band, string oldValue, string newValue)
		{
			ProfileBaseType type = profile?.ProfileType ?? ProfileBaseType.ConfigurationProfile;

			var oldBandExprId = BandPlaceholderDefinition.GetBandId(band.Number, oldValue, type, SpecialPlaceholderType.BandExprPlaceholder, true);
			var oldBandExprIdNoHash =
				BandPlaceholderDefinition.GetBandId(band.Number, oldValue, type, SpecialPlaceholderType.BandExprPlaceholder, false);
			if (oldBandExprIdNoHash != oldBandExprId)
				nameChanges.Add(oldBandExprId, BandPlaceholderDefinition.GetBandId(band.Number, newValue,
					type, SpecialPlaceholderType.BandExprPlaceholder, true));

			var oldBandLastExprId = BandPlaceholderDefinition.GetBandId(band.Number, oldValue, type,
				SpecialPlaceholderType.BandLastExprPlaceholder, true);
			var oldBandLastExprIdNoHash = BandPlaceholderDefinition.GetBandId(band.Number, oldValue, type,
				SpecialPlaceholderType.BandLastExprPlaceholder, false);
			if (oldBandLastExprIdNoHash != oldBandLastExprId)
				nameChanges.Add(oldBandLastExprId, BandPlaceholderDefinition.GetBandId(band.Number,
					newValue, type, SpecialPlaceholderType.BandLastExprPlaceholder, true));

			var oldBandMedianExprId = BandPlaceholderDefinition.GetBandId(band.Number, oldValue, type,
				SpecialPlaceholderType.BandMedianExprPlaceholder, true);
			var oldBandMedianExprIdNoHash = BandPlaceholderDefinition.GetBandId(band.Number, oldValue,
				type, SpecialPlaceholderType.BandMedianExprPlaceholder, false);
			if (oldBandMedianExprIdNoHash != oldBandMedianExprId)
				nameChanges.Add(oldBandMedianExprId, BandPlaceholderDefinition.GetBandId(band.Number,
					newValue, type, SpecialPlaceholderType.BandMedianExprPlaceholder, true));

			var oldBandMedianPlusPlaceholder = BandPlaceholderDefinition.GetBandId(band.Number, oldValue,
				type, SpecialPlaceholderType.BandMedianPlusExprPlaceholder, true);
			var oldBandMedianPlusPlaceholderNoHash = BandPlaceholderDefinition.GetBandId(band.Number,
				oldValue, type, SpecialPlaceholderType.BandMedianPlusExprPlaceholder, false);
			if (oldBandMedianPlusPlaceholderNoHash != oldBandMedianPlusPlaceholder)
				nameChanges.Add(oldBandMedianPlusPlaceholder, BandPlaceholderDefinition.GetBandId(
					band.Number, newValue, type, SpecialPlaceholderType.BandMedianPlusExprPlaceholder, true));

			var oldBandMedianMinusPlaceholder = BandPlaceholderDefinition.GetBandId(band.Number, oldValue,
				type, SpecialPlaceholderType.BandMedianMinusExprPlaceholder, true);
			var oldBandMedianMinusPlaceholderNoHash = BandPlaceholderDefinition.GetBandId(band.Number,
				oldValue, type, SpecialPlaceholderType.BandMedianMinusExprPlaceholder, false);
			if (oldBandMedianMinusPlaceholderNoHash != oldBandMedianMinusPlaceholder)
				nameChanges.Add(oldBandMedianMinusPlaceholder, BandPlaceholderDefinition.GetBandId(
					band.Number, newValue, type, SpecialPlaceholderType.BandMedianMinusExprPlaceholder, true));

			var oldBandCenterFreqCount = BandPlaceholderDefinition.GetBandId(band.Number, oldValue,
				type, SpecialPlaceholderType.BandCenterFreqCount, true);
			var oldBandCenterFreqCountNoHash = BandPlaceholderDefinition.GetBandId(band.Number, oldValue,
				type, SpecialPlaceholderType.BandCenterFreqCount, false);
			if (oldBandCenterFreqCountNoHash != oldBandCenterFreqCount)
				nameChanges.Add(oldBandCenterFreqCount, BandPlaceholderDefinition.GetBandId(
					band.Number, newValue, type, SpecialPlaceholderType.BandCenterFreqCount, true));

			var oldBandCenterFreqLast = BandPlaceholderDefinition.GetBandId(band.Number, oldValue, type,
				SpecialPlaceholderType.BandCenterFreqLast, true);
			var oldBandCenterFreqLastNoHash = BandPlaceholderDefinition.GetBandId(band.Number, oldValue,
				type, SpecialPlaceholderType.BandCenterFreqLast, false);
			if (oldBandCenterFreqLastNoHash != oldBandCenterFreqLast)
				nameChanges.Add(oldBandCenterFreqLast, BandPlaceholderDefinition.GetBandId(band.Number,
					newValue, type, SpecialPlaceholderType.BandCenterFreqLast, true));
		}
		#endregion

		#region Paint
		/// <summary>
		/// Used bands, and the row forced green during a name edit, get a light green background.
		/// Other rows keep the designer's Gainsboro row colour.
		/// </summary>
		private void viewBands_RowStyle(object sender, RowStyleEventArgs e)
		{
			int rowHandle = e.RowHandle;

			if (rowHandle >= 0)
			{
				var rowHandle2 = viewBands.GetDataSourceRowIndex(rowHandle);
				if (rowHandle2 >= 0)
				{
					BindingList<CInspectraBand> view = viewBands.DataSource as BindingList<CInspectraBand>;
					if (view == null)
						return;
					if (view[rowHandle2].IsUsed || rowHandleInGreenColorTemp == rowHandle)
						e.Appearance.BackColor = Color.LightGreen;
				}
			}
		}

		/// <summary>
		/// Fills a right-pointing triangle: from the top-left corner to the middle of the right
		/// edge to the bottom-left corner, in the given colour at alpha 150.
		/// </summary>
		static void DrawArrow(Rectangle bounds, Graphics graphics, Color color)
		{
			color = Color.FromArgb(150, color.R, color.G, color.B);
			GraphicsPath path = new GraphicsPath();
			Point p2 = new Point(bounds.Right, (bounds.Top + bounds.Bottom) / 2);
			Point p3 = new Point(bounds.Left, bounds.Bottom);
			path.AddLine(bounds.Location, p2);
			path.AddLine(p2, p3);
			path.AddLine(p3, bounds.Location);
			graphics.FillPath(new SolidBrush(color), path);
		}

		/// <summary>
		/// Replaces the row indicator content. The default text and image are cleared and only the
		/// background is drawn. The new-item row gets an arrow while a wizard is open and no insert
		/// band is set. Data rows get the current-band highlight and the insert arrow while the
		/// wizard is enabled, then the band number.
		/// </summary>
		protected void viewBands_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
		{
			if (!e.Graphics.ClipBounds.IntersectsWith(e.Bounds))
				return;
			var gv = sender as GridView;
			if (gv == null)
				return;

			e.Info.DisplayText = null;
			e.Info.ImageIndex = -1;
			e.Painter.DrawObject(e.Info);

			if (gv.IsNewItemRow(e.RowHandle))
			{
				if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null &&
				    BMWizardWrapper.CurrentBMWizardForm.InsertBand == null)
				{
					DrawArrow(e.Bounds, e.Graphics, BMWizardForm.InsertBandColor);
					e.Handled = true;
				}
			}
			else if (e.RowHandle >= 0)
			{
				var band = (CInspectraBand)gv.GetRow(e.RowHandle);
				if (band == null)
					return;

				if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null &&
				    BMWizardWrapper.CurrentBMWizardForm.Enabled)
				{
					if (band == BMWizardWrapper.CurrentBMWizardForm.CurrentBand)
					{
						e.Graphics.FillRectangle(new SolidBrush(BMWizardForm.CurrentBandColor), e.Bounds);
					}
					if (band == BMWizardWrapper.CurrentBMWizardForm.InsertBand)
					{
						DrawArrow(e.Bounds, e.Graphics, BMWizardForm.InsertBandColor);
					}
				}

				// The number is right-aligned, 2 pixels below the top and 4 pixels short of the
				// right edge of the indicator cell.
				var info = new RectangleF(e.Bounds.Left, e.Bounds.Top + 2, e.Bounds.Width - 4, e.Bounds.Height);
				var number = (uint)band.Number;
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Far;
				e.Graphics.DrawString(number.ToString(),
									  e.Appearance.Font,
									  e.Appearance.GetForeBrush(e.Cache),
									  info,
									  format);
				e.Handled = true;
			}
		}
		#endregion

		#region Header clicking
		/// <summary>
		/// A press on a row commits any open editor and the current row before the grid reacts to
		/// the click.
		/// </summary>
		private void viewBands_MouseDown(object sender, MouseEventArgs e)
		{
			GridView gridView = sender as GridView;

			if (gridView.CalcHitInfo(e.X, e.Y).HitTest == GridHitTest.Row)
			{
				gridView.CloseEditor();
				gridView.UpdateCurrentRow();
			}
		}

		private void viewBands_ShownEditor(object sender, EventArgs e)
		{
			// After a keyboard paste the grid opens an editor on the focused cell. Cancelling the
			// row update and closing it leaves the pasted values as they are.
			if (bPastedViaKeyboard)
			{
				bPastedViaKeyboard = false;
				viewBands.CancelUpdateCurrentRow();
				viewBands.CloseEditor();
			}
			else
			{
				var edit = sender as BaseEdit;
				if (edit != null)
				{
					edit.MouseUp += edit_MouseUp;
					bEditorEventHandlerPresent = true;
				}
			}
		}

		void viewBands_HiddenEditor(object sender, EventArgs e)
		{
			// Detaches edit_MouseUp if it is still attached when the editor closes, so handlers do
			// not pile up across editing sessions.
			if (bEditorEventHandlerPresent)
			{
				var edit = sender as BaseEdit;
				if (edit != null)
				{
					bEditorEventHandlerPresent = false;
					edit.MouseUp -= edit_MouseUp;
				}
			}
		}

		/// <summary>
		/// edit_MouseUp gets called when user clicks inside a cell to edit its text. The unsubscribing is done here
		/// or in viewBands_HiddenEditor
		/// </summary>
		private void edit_MouseUp(object sender, MouseEventArgs e)
		{
			var edit = sender as BaseEdit;

			// Detaches itself, so only the first click after opening selects all the text and
			// later clicks can place the caret.
			if (edit != null && bEditorEventHandlerPresent)
			{
				bEditorEventHandlerPresent = false;
				edit.MouseUp -= edit_MouseUp;
			}
			edit.SelectAll();
		}


		/// <summary>
		/// A click on a column header fills values downward from the focused row into the rows
		/// below it. Delta expressions and events stop at the first row that already holds a value
		/// unless Shift is held. The used flag is copied to every later row. Name clicks go to
		/// HeaderClicking with the inverted Shift state. Any other column returns without a refresh
		/// or Changed.
		/// </summary>
		private void viewBands_MouseUp(object sender, MouseEventArgs e)
		{
			GridColumn gridColumn = HeaderClicking.GetSelectedColumn(sender as GridView, e, true);

			if (gridColumn == null)
				return;

			var rowIndex = viewBands.FocusedRowHandle;
			CInspectraBand cRow = viewBands.GetRow(rowIndex) as CInspectraBand;
			bool bShiftDown = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

			if (gridColumn == colName)
			{
				HeaderClicking.HandleNameHeaderClicking(viewBands, rowIndex, colName, !bShiftDown, false);
			}
			else if (gridColumn == colDeltaFreq && cRow != null)
			{
				ExpressionInfo sourceDeltaExpr = cRow.DeltaExpressionInfo;
				// The shared compiler is reconfigured for the current profile so each copied delta
				// expression compiles against it.
				var compiler = SetAndGetExpressionCompiler(ioConfig, profile, profileType);

				while (cRow != null)
				{
					rowIndex++;
					cRow = viewBands.GetRow(rowIndex) as CInspectraBand;

					if (cRow == null)
						break;

					// Example without Shift: the focused row has delta "5" and the rows below hold
					// "", "0" and "7". The first two receive a clone of "5", and copying stops at
					// "7". With Shift, "7" is overwritten as well.
					if (!ReplaceExprAllowedByHeaderClicking(bShiftDown, cRow.DeltaExpressionInfo.Expression))
						break;

					// Each row gets its own clone, so later edits to one row's expression do not
					// reach the others.
					cRow.DeltaExpressionInfo = sourceDeltaExpr.Clone();
					compiler.CompileExpression(cRow.DeltaExpressionInfo, false, true);
				}
			}
			else if (gridColumn == colEvents)
			{
				// When no band is focused the loop below never runs, so nothing is copied.
				CInspectraBand srcBand = cRow;
				while (cRow != null)
				{
					rowIndex++;
					cRow = viewBands.GetRow(rowIndex) as CInspectraBand;

					if (cRow == null)
						break;

					if (!bShiftDown && cRow.HasUsedEvents())
						break;

					cRow.CopyAlertsAndAlarmsFrom(srcBand);
				}
			}
			else if (gridColumn == colUseBand && cRow != null)
			{
				bool sourceUseBand = cRow.IsUsed;
				while (cRow != null)
				{
					rowIndex++;
					cRow = viewBands.GetRow(rowIndex) as CInspectraBand;

					if (cRow == null)
						break;

					cRow.IsUsed = sourceUseBand;
				}
			}
			else
				return;

			// Rebinds the grid so rows changed through the band objects repaint, then raises
			// Changed once for the whole fill.
			gridBands.RefreshDataSource();
			FireChanged();
		}

		/// <summary>
		/// True when Shift forces replacement, or when the existing expression is empty or exactly
		/// "0". For example "0.0" or "1" is kept without Shift.
		/// </summary>
		public static bool ReplaceExprAllowedByHeaderClicking(bool bIgnoreExistingValues, string expression)
		{
			return bIgnoreExistingValues || string.IsNullOrEmpty(expression) || expression == "0";
		}
		#endregion

		#region Copy / Paste

		/// <summary>
		/// Asks about copying all rows, which only needs at least one band in the list.
		/// </summary>
		public bool CanCopy()
		{
			return CanCopy(true);
		}

		/// <summary>
		/// Selected rows are counted only when they resolve to a band, so the new-item row alone
		/// does not enable copying selected rows.
		/// </summary>
		public bool CanCopy(bool copyAllTrueSelectedRowsFalse)
		{
			int selrows = Array.FindAll<int>(viewBands.GetSelectedRows(), x => viewBands.GetRow(x) is CInspectraBand).Length;

			if (copyAllTrueSelectedRowsFalse)
			{
				return Bands.Count > 0;
			}
			return selrows > 0;
		}

		/// <summary>
		/// For the events column the delegate writes the band's events itself and returns true.
		/// Returning false leaves the cell to the helper's default text.
		/// </summary>
		public void Copy(bool bSelectedRows)
		{
			GridCopyPasteHelper.Copy(viewBands, bSelectedRows, null, delegate (StringBuilder sb, GridColumn col, int rowHandle)
			{
				if (col == colEvents)
				{
					CInspectraBand band = viewBands.GetRow(rowHandle) as CInspectraBand;
					if (band != null)
					{
						InspectraEventsSubControl.CopyEventsFromBandTable(band, sb);
						return true;
					}
				}
				return false;
			});
		}

		/// <summary>
		/// Copies all rows, since false is passed for bSelectedRows.
		/// </summary>
		public void Copy()
		{
			Copy(false);
		}

		/// <summary>
		/// Needs a writable profile and text on the clipboard. When focus is not on a data row, for
		/// example on the new-item row, there must also be room for at least one more band below
		/// the profile maximum.
		/// </summary>
		public bool CanPaste()
		{
			if (profile == null || profile.IsReadOnly)
				return false;
			if (!viewBands.IsDataRow(viewBands.FocusedRowHandle))
			{
				if (Bands.Count >= profile.CurrentMaximumNumberOfBands)
				{
					return false;
				}
			}
			if (!Clipboard.ContainsText())
			{
				return false;
			}
			return true;
		}

		public virtual void Paste()
		{
			Paste(true);
		}

		/// <summary>
		/// Each clipboard line fills one row and its tab-separated fields fill the visible columns.
		/// Filling starts at the focused row and at the focused column, or at the first visible
		/// column when startOnSelectedCol is false. Lines after the first empty one are not pasted.
		/// New bands are added from the new-item row up to the profile maximum.
		/// </summary>
		public virtual void Paste(bool startOnSelectedCol)
		{
			var sourceMapGridView = viewBands;

			if (sourceMapGridView == null)
				return;

			if (profile == null)
				return;

			if (!Clipboard.ContainsText())
				return;

			StringReader clip = new StringReader(Clipboard.GetText());

			// int.MinValue is the grid's invalid handle, meaning nothing is focused, so pasting
			// then starts at the first row.
			if (viewBands.FocusedRowHandle == int.MinValue)
				viewBands.MoveFirst();

			// row index handle
			int iRowHandle = viewBands.FocusedRowHandle;

			// column index handle
			int iColHandle = 0;

			if (viewBands.FocusedColumn != null & startOnSelectedCol)
				iColHandle = viewBands.FocusedColumn.VisibleIndex;

			// get all columns
			List<GridColumn> cols = new List<GridColumn>();

			// Columns.Count is just an upper bound. GetVisibleColumn returns null past the last
			// visible column, and those slots are skipped.
			for (int iCol = 0; iCol < viewBands.Columns.Count; iCol++)
			{
				GridColumn gc = viewBands.GetVisibleColumn(iColHandle + iCol);
				if (gc != null)
					cols.Add(gc);
			}

			if (cols.Count == 0)
				return;

			// Set before any cell is written so the per-cell handlers do not recompile, rename or
			// refresh for each value.
			pastingOrDeleting = true;
			GridColumn[] columns = cols.ToArray();
			// Invalid values are routed to view_InvalidValueException only while this paste runs;
			// every exit path below unsubscribes it.
			viewBands.InvalidValueException += view_InvalidValueException;
			bPasteAbort = false;
			bPasteFirstError = true;
			var listOfChangedBands = new BindingList<CInspectraBand>();
			var eventExpressions = new List<ExpressionInfo>();
			Dictionary<string, CInspectraBand> bandNameChanges = new Dictionary<string, CInspectraBand>();
			// The events cell takes this many consecutive clipboard fields, which shifts the
			// fields of any column to its right.
			int nbFieldsToCopy = InspectraEventsSubControl.GetNbFieldsToCopy();

			viewBands.BeginUpdate();
			bool bIsNewRow = viewBands.IsNewItemRow(iRowHandle);
			bool bNewRowsMade = false;

			string line = clip.ReadLine();
			while (!string.IsNullOrEmpty(line))
			{
				// On the new-item row each line first adds a band. At the profile maximum the
				// update is ended so the message box can paint, and pasting stops.
				if (bIsNewRow)
				{
					if (Bands.Count < profile.CurrentMaximumNumberOfBands)
					{
						viewBands.AddNewRow();
						bNewRowsMade = true;
					}
					else
					{
						viewBands.EndUpdate();
						MessageBox.Show(this, string.Format(Resources.MaxNbBandsReachedMessage,
								profile.CurrentMaximumNumberOfBands),
							Resources.MaxNbBandsReachedCaption);
						viewBands.BeginUpdate();
						break;
					}
				}
				string[] values = line.Split('\t');
				for (int i = 0; i < columns.Length; i++)
				{
					// Read-only columns are skipped, except the events column, which is filled
					// through its own paste routine.
					if (columns[i] == colEvents || !columns[i].ReadOnly)
					{
						var band = viewBands.GetRow(iRowHandle) as CInspectraBand;
						if (band != null)
						{
							// Position side effects
							if (columns[i] == colCenterFreq || columns[i] == colDeltaFreq)
								listOfChangedBands.Add(band);

							// Index of the clipboard field for this column. Example: pasting from
							// the first column with visible order Name, Center, Delta, Events, Use
							// and three event fields, Use has visible index 4 and reads field 4 +
							// 2 = 6, because Events took fields 3 to 5.
							int iValues = columns[i].VisibleIndex - iColHandle;
							if (iColHandle <= colEvents.VisibleIndex && colEvents.Visible &&
							    columns[i].VisibleIndex > colEvents.VisibleIndex)
							{
								iValues += (nbFieldsToCopy - 1);
							}
							// A line with fewer fields leaves the remaining columns of that row
							// untouched.
							if (iValues < values.Length)
							{
								if (columns[i] == colEvents)
								{
									// special handling for event
									InspectraEventsSubControl.PasteEventsFromBandTable(values, iValues, band, ref bPasteFirstError, ref bPasteAbort, true,
										colEvents, iRowHandle, eventExpressions);
								}
								else
								{
									try
									{
										// Remembers the name a band had before the paste, keyed by
										// that old name and kept only for its first occurrence, so
										// placeholders can be renamed after all rows are written.
										if (columns[i] == colName)
										{
											string sBeforeChange = viewBands.GetRowCellValue(iRowHandle, colName) as string;
											string newName = values[iValues];
											if (sBeforeChange != newName)
											{
												if (!string.IsNullOrEmpty(sBeforeChange) &&
												    !bandNameChanges.ContainsKey(sBeforeChange))
												{
													bandNameChanges.Add(sBeforeChange,
														viewBands.GetRow(iRowHandle) as CInspectraBand);
												}
											}
										}
										pasteRow = iRowHandle;
										pasteColumn = columns[i];
										// Expression columns get the text of their existing
										// ExpressionInfo replaced in place and are compiled later.
										// Other columns go through SetRowCellValue, where a
										// rejected value raises InvalidValueException.
										ExpressionInfo expressionInfo = viewBands.GetRowCellValue(iRowHandle, columns[i]) as ExpressionInfo;
										if (expressionInfo != null)
											expressionInfo.Expression = values[iValues];
										else
											viewBands.SetRowCellValue(iRowHandle, columns[i], values[iValues]);
									}
									catch (Exception)
									{
										// On an exception the paste ends here. Rows written so far
										// stay, but the recompile, placeholder renaming, refresh
										// and Changed at the end are skipped.
										viewBands.InvalidValueException -= view_InvalidValueException;
										pasteColumn = null;
										pastingOrDeleting = false;
										viewBands.EndUpdate();
										return;
									}
								}

								if (bPasteAbort)
									break;
							}
						}
					}
				}
				if (bPasteAbort)
					break;
				// If MoveNext did not change the handle (the last row) or reached the new-item
				// row, the next line adds a band first.
				int iOldrowHandle = iRowHandle;
				viewBands.MoveNext();
				iRowHandle = viewBands.FocusedRowHandle;
				bIsNewRow = iOldrowHandle == iRowHandle || viewBands.IsNewItemRow(iRowHandle);
				if (iRowHandle == int.MinValue)
					break;

				line = clip.ReadLine();
			}

			viewBands.InvalidValueException -= view_InvalidValueException;
			pasteColumn = null;

			if (bNewRowsMade)
			{
				viewBands.MovePrev();
				viewBands.MoveNext();
			}

			// Reconfigures the shared compiler for this profile before the collected expressions
			// are compiled.
			SetAndGetExpressionCompiler(ioConfig, profile, profileType);

			// Maps each renamed band's old placeholder ids to ids built from its current name and
			// asks once for all renamed bands, using a message without specific names.
			var bandNames2 = new Dictionary<string, string>();
			foreach (var pair in bandNameChanges)
				FillNameChanges(bandNames2, pair.Value, pair.Key, pair.Value.BandName);
			if (profile.PlaceholderNameChangesRequired(bandNames2))
			{
				string message = Resources.ReplaceBandPlaceholdersMessage2;
				string caption = Resources.ReplacePlaceholders;
				if (DialogResult.Yes == MessageBox.Show(this.FindForm(), message, caption, MessageBoxButtons.YesNo))
					profile.PerformPlaceholderNameChangesInProfile(bandNames2);
			}

			CompileExpressions(listOfChangedBands, profile);
			CompileExpressions(eventExpressions, profile);

			gridBands.RefreshDataSource();
			UpdateWizardBecauseBandsChanged();
			DecideOnNewRowVisibility();
			UpdateExternalButtons();
			UpdateIntellisensePlaceholders();
			FireChanged();
			// Cleared before EndUpdate so the handlers run normally for whatever the grid raises
			// when updates resume.
			pastingOrDeleting = false;
			viewBands.EndUpdate();
		}

		/// <summary>
		/// Only the first invalid value prompts. It shows the column caption, the row (or the
		/// new-row text for a negative handle), the value ("NULL" when null) and the error text,
		/// and Yes aborts the paste. ExceptionMode.Ignore is set for every error so the grid shows
		/// no message of its own and keeps going.
		/// </summary>
		private void view_InvalidValueException(object sender, InvalidValueExceptionEventArgs e)
		{
			if (bPasteFirstError)
			{
				bPasteFirstError = false;

				if (pasteColumn != null)
				{
					string sRow = pasteRow < 0 ? Resources.NewRow : pasteRow.ToString();
					gridBands.EndUpdate();
					bPasteAbort = MessageBox.Show(this,
							string.Format(Resources.SignalGridPasteError,
								new object[]
								{
									pasteColumn.Caption,
									sRow,
									(e.Value != null ? (e.Value).ToString() : "NULL"),
									e.ErrorText
								}),
							"",
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Stop) ==
							DialogResult.Yes;
					gridBands.BeginUpdate();
				}
			}
			e.ExceptionMode = ExceptionMode.Ignore;
		}

		private void viewBands_KeyDown(object sender, KeyEventArgs e)
		{
			GridView gridView = sender as GridView;
			// Keys are handled only when no cell editor is open, so Ctrl+C and Ctrl+V inside an
			// editor keep their normal text behaviour.
			if (gridView != null && gridView.IsDefaultState)
			{
				if (e.KeyData == (Keys.C | Keys.Control))
				{
					Copy(true);
					e.Handled = true;
				}
				else if (e.KeyData == (Keys.V | Keys.Control))
				{
					// Ctrl+V is left unhandled when the view is not editable or pasting is not
					// allowed.
					if (!gridView.OptionsBehavior.Editable || !CanPaste())
						return;

					// Keyboard paste always starts at the first visible column, whatever column
					// was focused.
					viewBands.FocusedColumn = viewBands.GetVisibleColumn(0);
					bPastedViaKeyboard = true;
					Paste(false);
					e.Handled = true;
				}
			}
		}

		#endregion

		/// <summary>
		/// Row-related items (move, delete, copy, paste) need a right-click on a row, which is what
		/// handled tracks. The column menu variant is replaced by a fresh grid menu before items
		/// are added. "Read-only" here means the table was initialised as not editable.
		/// </summary>
		private void viewBands_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
		{
			bool isProfileReadOnly = !editable;
			bool handled = e.MenuType == GridMenuType.Row;
			if (e.MenuType == GridMenuType.User)
			{
				e.Menu = new GridViewMenu(viewBands);
			}
			DXMenuItem item = new DXMenuItem(Resources.MoveUp, MoveBandsUp, IM.ArrowUp(16));
			e.Menu.Items.Add(item);
			// Since & binds tighter than &&, the item needs an editable table, a movable selection
			// and a row menu.
			item.Enabled = !isProfileReadOnly && CanMoveCurrentBands(false) & handled;

			item = new DXMenuItem(Resources.MoveDown, MoveBandsDown, IM.ArrowDown(16));
			e.Menu.Items.Add(item);
			item.Enabled = !isProfileReadOnly && CanMoveCurrentBands(true) & handled;

			item = new DXMenuItem(Resources.Delete, DeleteBands, IM.Delete(16));
			e.Menu.Items.Add(item);
			item.Enabled = !isProfileReadOnly && CanDeleteCurrentBands() & handled;

			Image replaceImage = Properties.Resources.replace16;
			Image copyImage = IM.Copy(16);
			Image pasteImage = IM.Paste(16);
			Image maxBandsImage = qualelia.IoConfiguration.SignalTreeImageList.List.Images[26];
			Image wizardbandImage = qualelia.View.Utility.Properties.Resources.bands_16.ToBitmap();

			item = new DXMenuItem(Resources.GridFindReplace, ReplacePopupHandler, replaceImage);
			item.BeginGroup = true;
			item.Enabled = !isProfileReadOnly;
			e.Menu.Items.Add(item);

			item = new DXMenuItem("&" + Resources.CopyBands, OnCopyRows, copyImage);
			e.Menu.Items.Add(item);
			item.Enabled = handled && CanCopy(false);

			item = new DXMenuItem("&" + Resources.PasteBands, OnPasteRows, pasteImage);
			e.Menu.Items.Add(item);
			item.Enabled = handled && !isProfileReadOnly && CanPaste();

			item = new DXMenuItem(Resources.ConfigureMaximumBands, OnShowMaxNumberOfBandsDialog, maxBandsImage);
			item.BeginGroup = true;
			e.Menu.Items.Add(item);
			item.Enabled = !isProfileReadOnly && BMWizardWrapper != null && profile != null;

			// Band Wizard //
			DXMenuItem item0 = new DXMenuItem(Resources.SetFundamental, BandWizardCurrentBandHandler, qualelia.View.Utility.Properties.Resources.square_filled_violet_16);
			// Band under the right-click. It is null on headers or empty space, which disables the
			// wizard items below.
			var band = viewBands.GetRow(e.HitInfo.RowHandle) as CInspectraBand;
			item0.Tag = band;
			item0.BeginGroup = true;
			e.Menu.Items.Add(item0);
			item0.Enabled = !isProfileReadOnly && band != null && BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null;

			DXMenuItem item1 = new DXMenuItem(Resources.SetInsertPosition, BandWizardInsertionBandHandler, qualelia.View.Utility.Properties.Resources.green_arrow_16);
			item1.Tag = band;
			e.Menu.Items.Add(item1);
			item1.Enabled = !isProfileReadOnly && band != null && BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null;
			// Band Wizard //

			item = new DXMenuItem(Resources.OpenWizard, WizardHandler, wizardbandImage);
			item.BeginGroup = true;
			item.Tag = viewBands.GetRow(e.HitInfo.RowHandle) as CInspectraBand;
			e.Menu.Items.Add(item);
			// Opening the wizard needs a clicked band, a wrapper and a profile, and no wizard may
			// be open already.
			item.Enabled = !isProfileReadOnly && ((item.Tag != null) && (BMWizardWrapper != null) && (BMWizardWrapper.CurrentBMWizardForm == null) && (profile != null));
		}

		private void OnCopyRows(object sender, EventArgs e)
		{
			Copy(true);
		}

		private void OnPasteRows(object sender, EventArgs e)
		{
			Paste(false);
		}

		/// <summary>
		/// Opens the find and replace window modeless, owned by the parent form and centred over
		/// it. It therefore needs the control to sit on a form.
		/// </summary>
		private void ReplacePopupHandler(object sender, EventArgs e)
		{
			replaceForm = new ReplaceForm(viewBands, null);
			replaceForm.FormClosing += OnReplaceFormClose;
			ParentForm.AddOwnedForm(replaceForm);
			Point formLocation = ParentForm.Location;
			Size parentSize = ParentForm.Size;
			replaceForm.Location = new Point(formLocation.X + parentSize.Width / 2 - replaceForm.Width / 2,
				formLocation.Y + parentSize.Height / 2 - replaceForm.Height / 2);
			replaceForm.Show();
		}

		/// <summary>
		/// Detaches this handler, clears replaceForm only if it is the window closing, and gives
		/// focus back to the parent form.
		/// </summary>
		private void OnReplaceFormClose(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var closingForm = (Form)sender;
			ParentForm.RemoveOwnedForm(closingForm);
			closingForm.FormClosing -= OnReplaceFormClose;
			if (replaceForm == closingForm)
				replaceForm = null;
			ParentForm.Activate();
		}

		public void CloseEditor()
		{
			viewBands.CloseEditor();
		}

		/// <summary>
		/// update the expression edits' intellisense lists
		/// </summary>
		private void UpdateIntellisensePlaceholders()
		{
			// No null checks, so the editors must exist. Unlike UpdatePlaceholders, this does not
			// raise SpecialPlaceholdersUpdated.
			selectCenterFrequencyEdit.Profile = profile;
			selectDeltaFrequencyEdit.Profile = profile;
			eventsRepositoryItemButtonEdit.Profile = profile as InspectraSpectrumProfile;
		}

		/// <summary>
		/// A new band inherits the profile's event mode, is marked used, and is numbered by its
		/// position: the list already contains it, so with 3 bands before it gets number 3. It
		/// requires a loaded profile, which is dereferenced.
		/// </summary>
		private void viewBands_InitNewRow(object sender, InitNewRowEventArgs e)
		{
			CInspectraBand band = (CInspectraBand)viewBands.GetRow(e.RowHandle);
			if (band == null)
				return;
			band.EventMode = profile.EventMode;
			band.Number = Bands.Count - 1;
			band.IsUsed = true;
			UpdateWizardBecauseBandsChanged();
			UpdateIntellisensePlaceholders();
			if (SpecialPlaceholdersUpdated != null)
				SpecialPlaceholdersUpdated(profile, EventArgs.Empty);

			DecideOnNewRowVisibility();
		}

		private void MoveBandsUp(object sender, EventArgs args)
		{
			MoveCurrentBandsUp();
		}

		private void MoveBandsDown(object sender, EventArgs args)
		{
			MoveCurrentBandsDown();
		}

		private void DeleteBands(object sender, EventArgs args)
		{
			DeleteCurrentBands();
		}

		/// <summary>
		/// The bottom row (new row) should only be visible if the user is allowed to add new bands.
		/// The user is always allowed to add new bands when this instance has no profile reference. This is important for
		/// the band import wizard which doesn't use profiles.
		/// </summary>
		public void DecideOnNewRowVisibility()
		{
			if (!newItemAtBottomAllowed)
			{
				viewBands.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
				return;
			}

			// Example: with a maximum of 8 and 8 bands the new-item row is hidden, and with 7 it
			// is shown. Without a profile it is shown whenever allowed.
			if (profile != null && profile.ProfileBands.Count >= profile.CurrentMaximumNumberOfBands)
			{
				viewBands.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
				return;
			}

			viewBands.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
		}

		/// <summary>
		/// Pushes move, delete and wizard availability to the owning editable control; there is
		/// nothing to update without one.
		/// </summary>
		private void UpdateExternalButtons()
		{
			if (editableTableControl != null)
			{
				bool moveUp = CanMoveCurrentBands(false);
				bool moveDown = CanMoveCurrentBands(true);
				bool delete = CanDeleteCurrentBands();
				bool wizard = CanOpenWizard();
				editableTableControl.UpdateButtons(moveUp, moveDown, delete, wizard);
			}
		}

		/// <summary>
		/// If the focused row is not among the selected rows, the selection is replaced by the
		/// focused row alone. For example, selected rows 1 and 2 with row 5 focused give just row
		/// 5.
		/// </summary>
		private void GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows)
		{
			focusedRowHandle = viewBands.FocusedRowHandle;
			selectedRows = viewBands.GetSelectedRows();

			// The newly added row at the end is not selected in the moment!
			// Therefore determine focused row and add it if it is not included
			bool focusedRowInSelection = false;
			foreach (var row in selectedRows)
			{
				if (row == viewBands.FocusedRowHandle)
				{
					focusedRowInSelection = true;
					break;
				}
			}
			if (!focusedRowInSelection)
			{
				selectedRows = new int[1] { focusedRowHandle };
			}
		}

		/// <summary>
		/// Every selected row and the focused row must be a data row with a band behind it. The
		/// new-item row or a negative handle anywhere blocks deletion.
		/// </summary>
		public bool CanDeleteCurrentBands()
		{
			if (profile == null || profile.IsReadOnly)
				return false;

			int focusedRowHandle;
			int[] selectedRows;
			GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);
			if (selectedRows.Length == 0)
				return false;
			if (focusedRowHandle < 0)
				return false;
			if (viewBands.GetRow(focusedRowHandle) == null)
				return false;
			foreach (var row in selectedRows)
			{
				if (row < 0)
					return false;
				if (viewBands.GetRow(row) == null)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Every selected band must be able to move. Up needs a number above 0; down needs number +
		/// 1 below the profile maximum. With a maximum of 10, band 9 cannot move down but band 8
		/// can.
		/// </summary>
		public bool CanMoveCurrentBands(bool moveDown)
		{
			if (profile == null || profile.IsReadOnly)
				return false;

			int focusedRowHandle;
			int[] selectedRows;
			GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);
			if (selectedRows.Length == 0)
				return false;
			foreach (var rowHandle in selectedRows)
			{
				if (rowHandle < 0)
					return false;

				var currentBand = (CInspectraBand)viewBands.GetRow(rowHandle);
				if (currentBand == null)
					return false;

				int currentBandNr = currentBand.Number;
				if (!moveDown)
				{
					if (currentBandNr <= 0)
						return false;
				}
				else
				{
					if (currentBandNr + 1 >= profile.CurrentMaximumNumberOfBands)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Swaps each selected band with its neighbour through profile.SwitchBands. Band numbers
		/// double as data-source indexes, so the selection is restored through GetRowHandle on the
		/// new numbers and the focused band keeps focus.
		/// </summary>
		public void MoveCurrentBands(bool moveDown)
		{
			if (profile == null)
				return;

			// valid actions: delete current band, move current band
			viewBands.CloseEditor();
			int focusedRowHandle;
			int[] selectedRows;
			GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);
			// Up processes rows from the top and down from the bottom, so a block such as bands 3
			// and 4 moves as a unit: 3 swaps with 2, then 4 with 3.
			Array.Sort(selectedRows);
			if (moveDown)
			{
				Array.Reverse(selectedRows);
			}

			if (focusedRowHandle < 0)
				return;

			#region VALIDITY CHECK

			CInspectraBand focusedBand = (CInspectraBand)viewBands.GetRow(focusedRowHandle);
			if (focusedBand == null)
				return;

			int focusedBandNr = focusedBand.Number;

			#endregion

			List<int> selectedRowHandles = new List<int>();
			foreach (var rowHandle in selectedRows)
			{
				if (rowHandle < 0)
					return;

				CInspectraBand currentBand = (CInspectraBand)viewBands.GetRow(rowHandle);
				if (currentBand == null)
					return;

				int currentBandNr = currentBand.Number;
				if (!moveDown && currentBandNr > 0)
				{
					int newBandNr = currentBandNr - 1;
					selectedRowHandles.Add(newBandNr);
					profile.SwitchBands(ioConfig, currentBandNr, newBandNr);
					if (rowHandle == focusedRowHandle)
						focusedBandNr = newBandNr;
				}
				else if (moveDown && currentBandNr <= Bands.Count - 1)
				{
					int newBandNr = currentBandNr + 1;
					selectedRowHandles.Add(newBandNr);
					// Moving the last band down first appends an empty band with the profile's
					// event mode, so there is a slot to swap into. When the list already holds
					// more bands than the maximum, the swap is skipped.
					if (currentBandNr == Bands.Count - 1)
					{
						// add new band at the end if not already out of profile maximum
						if (Bands.Count > profile.CurrentMaximumNumberOfBands)
						{
							// no further moving needed
							continue;
						}
						CInspectraBand tempband = new CInspectraBand();
						tempband.EventMode = profile.EventMode;
						tempband.Number = profile.ProfileBands.Count;
						profile.ProfileBands.Add(tempband);
					}

					profile.SwitchBands(ioConfig, currentBandNr, newBandNr);
					if (rowHandle == focusedRowHandle)
						focusedBandNr = newBandNr;
				}
				else
				{
					// user tried to do something unsupported
					selectedRowHandles.Add(currentBandNr);
				}
			}

			// Reselects the rows at their new numbers, refocuses, and then refreshes the wizard,
			// buttons, placeholder lists and listeners.
			viewBands.ClearSelection();
			foreach (var rowHandle in selectedRowHandles)
			{
				viewBands.SelectRow(viewBands.GetRowHandle(rowHandle));
			}
			viewBands.FocusedRowHandle = viewBands.GetRowHandle(focusedBandNr);
			viewBands.Focus();
			if (selectedRowHandles.Count > 0)
				viewBands.MakeRowVisible(selectedRowHandles[0], false);
			UpdateWizardBecauseBandsChanged();

			UpdateExternalButtons();
			UpdateIntellisensePlaceholders();

			if (SpecialPlaceholdersUpdated != null)
				SpecialPlaceholdersUpdated(profile, EventArgs.Empty);
			FireChanged();
		}

		/// <summary>
		/// Recomputes buttons and new-item row visibility after the move, since appending a band
		/// can reach the maximum.
		/// </summary>
		public void MoveCurrentBandsUp()
		{
			MoveCurrentBands(false);
			UpdateExternalButtons();
			DecideOnNewRowVisibility();
		}

		public void MoveCurrentBandsDown()
		{
			MoveCurrentBands(true);
			UpdateExternalButtons();
			DecideOnNewRowVisibility();
		}

		/// <summary>
		/// Deletes the selected bands and renumbers placeholders. Any early return still clears
		/// pastingOrDeleting and updates the buttons in the finally block.
		/// </summary>
		public void DeleteCurrentBands()
		{
			pastingOrDeleting = true;
			try
			{
				int focusedRowHandle;
				int[] selectedRowHandles;
				GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRowHandles);
				if (selectedRowHandles.Length == 0)
					return;
				if (focusedRowHandle < 0)
					return;

				// from bottom to top
				Array.Sort(selectedRowHandles);
				Array.Reverse(selectedRowHandles);

				int countToDelete = 0;
				int lastIndex = -1;
				foreach (var rowHandle in selectedRowHandles)
				{
					if (viewBands.GetRow(rowHandle) != null)
					{
						var dataViewIndex = viewBands.GetDataSourceRowIndex(rowHandle);
						if (dataViewIndex >= 0 && dataViewIndex < Bands.Count)
						{
							// Check if to use DecreaseBandNumberOfPlaceholders for deleting multiple bands (if the bands are
							// consecutive, increase performace in this case)
							if (countToDelete > 0 && dataViewIndex != lastIndex - 1)
							{
								profile.DecreaseBandNumberOfPlaceholders(ioConfig, (lastIndex + countToDelete), countToDelete);
								countToDelete = 0;
							}

							// Delete band in profile
							profile.RemoveBand(dataViewIndex, false, ioConfig);
							countToDelete++;
							lastIndex = dataViewIndex;
						}
					}
				}

				if (countToDelete > 0)
					profile.DecreaseBandNumberOfPlaceholders(ioConfig, (lastIndex + countToDelete), countToDelete);

				viewBands.LayoutChanged();
				viewBands.ClearSelection();
				// No row is focused after deletion, so the selection-based buttons start disabled.
				viewBands.FocusedRowHandle = -1;

				viewBands.Focus();
				UpdateWizardBecauseBandsChanged();
				DecideOnNewRowVisibility();
				UpdateIntellisensePlaceholders();
				FireChanged();
				if (SpecialPlaceholdersUpdated != null)
					SpecialPlaceholdersUpdated(profile, EventArgs.Empty);
			}
			finally
			{
				pastingOrDeleting = false;
				UpdateExternalButtons();
			}
		}

		/// <summary>
		/// Needs a focused band, a property-node or PDA profile type, and a loaded writable
		/// profile.
		/// </summary>
		public bool CanOpenWizard()
		{
			return (viewBands.GetFocusedRow() is CInspectraBand) &&
				(profileType == ProfileBaseType.PropertyNodeProfile || profileType == ProfileBaseType.PdaProfile) &&
				profile != null && !profile.IsReadOnly;
		}

		/// <summary>
		/// Opens a dialog (a X-of-Y box) and if confirmed with OK sets the desired max number of bands.
		/// Could also be used to add new bands
		/// </summary>
		private void OnShowMaxNumberOfBandsDialog(object sender, EventArgs e)
		{
			ShowMaxNumberOfBandsDialog();
		}

		/// <summary>
		/// Opens a dialog (a X-of-Y box) and if confirmed with OK sets the desired max number of bands.
		/// Could also be used to add new bands
		/// </summary>
		public void ShowMaxNumberOfBandsDialog()
		{
			if (Profile == null)
				return;

			var hByte = Profile.ProfileBands.Count;
			var lByte = Profile.GetGlobalMaximumNumberOfBands();
			using (MaxNumberForm maxNumberForm = new MaxNumberForm(Math.Max(10, hByte), lByte))
			{
				maxNumberForm.Value = Profile.CurrentMaximumNumberOfBands;
				if (maxNumberForm.ShowDialog(this) == DialogResult.OK)
				{
					Profile.CurrentMaximumNumberOfBands = maxNumberForm.Value;
					FireChanged();
				}
			}

			DecideOnNewRowVisibility();
		}

		/// <summary>
		/// Selects a series of bands in the table, starting at the given band number.
		/// </summary>
		public void SelectBands(int bandNumberStart, int selectionCount)
		{
			if (bandNumberStart < 0 || bandNumberStart >= Bands.Count)
				return;
			int startRowHandle = viewBands.GetRowHandle(bandNumberStart);
			viewBands.ClearSelection();
			if (selectionCount > 0)
				viewBands.SelectRows(startRowHandle, startRowHandle + selectionCount - 1);
		}

		#region Wizard handling

		/// <summary>
		/// Allows one wizard at a time. The band comes from the menu item's Tag, or from the
		/// focused row when called without a menu item, as OpenWizard does. The form is kept and
		/// shown only if it is still enabled after construction.
		/// </summary>
		private void WizardHandler(object sender, EventArgs e)
		{
			if (BMWizardWrapper == null)
				return;
			if (BMWizardWrapper.CurrentBMWizardForm != null)
				return;

			CInspectraBand band = null;
			DXMenuItem item = sender as DXMenuItem;
			if (item != null)
			{
				band = item.Tag as CInspectraBand;
			}
			else
			{
				band = viewBands.GetFocusedRow() as CInspectraBand;
			}

			if (band != null)
			{
				BMWizardForm f = new BMWizardForm(band, this, null, BMWizardWrapper.MarkerControl, WizardFormMode.Band, ioConfig);
				if (f.Enabled)
				{
					BMWizardWrapper.CurrentBMWizardForm = f;
					f.Show(BMWizardForm.ParentFormForWizards);
				}
			}
		}
		public void OpenWizard()
		{
			WizardHandler(null, EventArgs.Empty);
		}

		/// <summary>
		/// Tells an open wizard the band list changed and enables it again, which ends the disable
		/// set while the events popup was open.
		/// </summary>
		void UpdateWizardBecauseBandsChanged()
		{
			if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null)
			{
				BMWizardWrapper.CurrentBMWizardForm.BandsChanged();
				BMWizardWrapper.CurrentBMWizardForm.DisableForm(false);
			}
		}

		/// <summary>
		/// The menu item is enabled only while a wizard is open, which this handler relies on when
		/// it sets the wizard's current band.
		/// </summary>
		private void BandWizardCurrentBandHandler(object sender, EventArgs e)
		{
			var item = sender as DXMenuItem;
			if (item != null)
			{
				var band = item.Tag as CInspectraBand;
				if (band != null)
				{
					BMWizardWrapper.CurrentBMWizardForm.CurrentBand = band;
				}
			}
		}

		private void BandWizardInsertionBandHandler(object sender, EventArgs e)
		{
			var item = sender as DXMenuItem;
			if (item != null)
			{
				var band = item.Tag as CInspectraBand;
				if (band != null)
				{
					BMWizardWrapper.CurrentBMWizardForm.InsertBand = band;
				}
			}
		}
		#endregion

		public void InvalidateGridview()
		{
			viewBands.Invalidate();
		}

		/// <summary>
		/// Raised through FireChanged after any edit that alters the profile's bands.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Parameterless delegate used to queue UpdateExternalButtons through BeginInvoke.
		/// </summary>
		private delegate void InvokeDelegate();
	}
}
