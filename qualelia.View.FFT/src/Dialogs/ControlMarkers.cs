/*
 * Builds the marker property page of an FFT view and moves marker settings between the shared
 * ManagerSettings and its controls. The page has three tabs (interactive marker, configured
 * markers, tracking markers) plus shared line-style and label options. Selected sets the selected
 * flag and calls LoadProperties, which fills every control and both grids. UnSelected calls
 * SaveProperties before clearing the flag, so loading and saving happen only while the page is
 * selected. The first grid edits ordinary markers through MarkerDefinitionForView rows, with
 * tab-separated copy and paste, sorting, removal and header fill-down; the second grid lists the
 * markers flagged by IsLinkedInspectraMarker or IsNonLinkedInspectraMarker. Both grids are filled
 * from, and saved back into, the single StaticMarkerDefinitions list, and each save step replaces
 * only its own category of markers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.Data;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using qualelia.Utilities.Forms;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT.Dialogs
{
	internal partial class ControlMarkers : UserControl, IViewPropertyControl2
	{
		/// <summary>
		/// Upper bound for a constant sideband offset. It is checked by edit_Validating on the
		/// interactive tab and by gridViewLocalMarkers_ValidatingEditor in the grid. Being a
		/// mutable static, a change here affects every instance of this page.
		/// </summary>
		public static int MaxOffset = 100000;
		/// <summary>
		/// Maximum number of harmonics below the fundamental, applied both to the interactive
		/// spinner and to the grid's below-harmonics spin editor.
		/// </summary>
		public static int MaxHarmonicsBelow = 5;
		/// <summary>
		/// Maximum number of harmonics above the fundamental, applied both to the interactive
		/// spinner and to the grid's above-harmonics spin editor.
		/// </summary>
		public static int MaxHarmonicsAbove = 25;
		/// <summary>
		/// Maximum sideband count. The interactive spinner reads it through GetMaxSidebandCount,
		/// and the grid's count spin editor reads it directly.
		/// </summary>
		public static int MaxSidebandCount = 10;
		/// <summary>
		/// Dialog context: supplies the host services (channel trees, the channel id parser) and
		/// the view mode, which hides unit columns and changes captions.
		/// </summary>
		private readonly ControlDialogInfo info;
		/// <summary>
		/// Used only when syncing markers with the server before a reload.
		/// </summary>
		private readonly FFTView view;
		/// <summary>
		/// Every Load method reads from this object, and every Save method writes into it.
		/// </summary>
		private ManagerSettings settings;

		/// <summary>
		/// Horizontal inset, in pixels, of the dash preview line from each side of a combo item.
		/// For example, an item spanning x = 0 to 100 draws its line from 3 to 97.
		/// </summary>
		private const int pixelOffset = 3;
		/// <summary>
		/// Created in the constructor in place of the designer text box. It holds the interactive
		/// marker's sideband offset as either a constant or a channel value.
		/// </summary>
		private readonly DynValueEditor offsetEditor;
		/// <summary>
		/// Colour dialog from StandardColorDialog, given to the interactive marker's colour button.
		/// </summary>
		private readonly ColorDialog colorDiag;

		/// <summary>
		/// Grid editor for the fundamental column. Its channel tree may hold the extra speed node,
		/// and its id parser is wrapped so it recognises that node.
		/// </summary>
		private readonly RepositoryItemDynValueEdit fundamentalDynValueEdit;
		/// <summary>
		/// Id of the speed node added to the fundamental editor's tree, or null when none was
		/// added. LoadLocalMarkers maps the stored "inspectraSpeed" id to it, and
		/// SaveLocalMarkerProperties maps it back.
		/// </summary>
		private readonly string inspectraSpeedSpecialNodeId;
		/// <summary>
		/// Grid editor for the sideband offset column. It has its own channel tree and uses the
		/// host's plain id parser.
		/// </summary>
		private readonly RepositoryItemDynValueEdit offsetDynValueEdit;
		/// <summary>
		/// Colour picker used as the editor of the first grid's colour column.
		/// </summary>
		private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEdit;

		/// <summary>
		/// Context menu that replaces the grid's own menu whenever at least one of the five items
		/// below is visible.
		/// </summary>
		private readonly GridViewMenu menu;
		/// <summary>
		/// Its Tag holds the row handle under the cursor, set by gridViewLocalMarkers_ShowGridMenu
		/// and read by OnRemoveClick.
		/// </summary>
		private readonly DXMenuItem itemRemove;
		/// <summary>
		/// Copies only the selected rows.
		/// </summary>
		private readonly DXMenuItem itemCopy;
		/// <summary>
		/// Copies every row.
		/// </summary>
		private readonly DXMenuItem itemCopyAll;
		/// <summary>
		/// Pastes clipboard text starting at the focused row.
		/// </summary>
		private readonly DXMenuItem itemPaste;
		/// <summary>
		/// Shown only when the menu opens over the fundamental column. It reorders the rows by
		/// fundamental value.
		/// </summary>
		private readonly DXMenuItem itemSort;
		/// <summary>
		/// Constructor argument. When true, LoadLocalMarkers appends one generated row and the
		/// timer later focuses it for editing.
		/// </summary>
		private readonly bool addNewLocalMarker;
		/// <summary>
		/// Set by the timer once it has focused the generated row. LoadLocalMarkers checks it so
		/// that later reloads do not append another row.
		/// </summary>
		private bool addNewLocalMarkerHandled;
		/// <summary>
		/// Display names for MarkerHarmonicsMode, built once in the constructor. It fills the mode
		/// combo and is passed to every row wrapper.
		/// </summary>
		private readonly EnumNameRetriever<MarkerHarmonicsMode> modeValueRetriever;
		/// <summary>
		/// Display names for OrderUnit. LoadOrderComboboxes rebuilds it on each load because the
		/// names depend on the current curve units. It stays null while every call so far has
		/// returned early.
		/// </summary>
		private EnumNameRetriever<OrderUnit> orderUnitValueRetriever;
		/// <summary>
		/// One-shot timer started by the grid's Load event. It focuses the generated row once the
		/// grid exists.
		/// </summary>
		private readonly Timer timerAddNewLocalMarker;
		#region Inspectra Tab
		private readonly RepositoryItemDynValueEdit dynValueEdit;
		private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditLinked;
		/// <summary>
		/// Colour editor for the second grid's colour column.
		/// </summary>
		private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditNonLinked;
		#endregion
		#region copy-paste
		/// <summary>
		/// True between Selected and UnSelected. LoadProperties and SaveProperties return at once
		/// while it is false.
		/// </summary>
		private bool selected;
		/// <summary>
		/// Set at the end of each LoadProperties. OnBeforeLoadingProperties reads it to tell a
		/// reload from the first load.
		/// </summary>
		private bool bLoadedAlready = false;
		/// <summary>
		/// True from a Ctrl+V paste until either the next editor is shown or the queued reset in
		/// gridViewLocalMarkers_KeyDown runs.
		/// </summary>
		private bool bPastedViaKeyboard = false;
		/// <summary>
		/// Column of the cell that Paste is writing, so the error prompt can name it. It is null
		/// outside a paste.
		/// </summary>
		private GridColumn pasteColumn;
		/// <summary>
		/// Row handle of the cell that Paste is writing. Focus returns to it when the paste ends.
		/// It starts as InvalidRowHandle and stays so if no cell was written.
		/// </summary>
		private int pasteRow;
		/// <summary>
		/// True until the first invalid value of the current paste has prompted the user.
		/// </summary>
		private bool bPasteFirstError;
		/// <summary>
		/// Set when the user chooses to stop the paste after an invalid value. The paste loop
		/// checks it after every cell and every row.
		/// </summary>
		private bool bPasteAbort;
		#endregion

		/// <summary>
		/// Builds editors, menus and timers and wires all event handlers, but loads no values.
		/// Values are filled only by LoadProperties after Selected.
		/// </summary>
		public ControlMarkers(ControlDialogInfo info, ManagerSettings settings, FFTView view, bool addNew)
		{
			// Must run first, because every later statement uses controls the designer code
			// creates.
			InitializeComponent();

			this.settings = settings;
			this.info = info;
			this.view = view;
			this.connectMarkerDotsCheckbox.Text = qualelia.View.FFT.Properties.Resources.MarkerDots;

			// Each of the three line-style combos gets the same five DashStyle entries, drawn as
			// lines rather than text.
			InitLineStyleCombobox(this.comboFundamental);
			InitLineStyleCombobox(this.comboHarmonic);
			InitLineStyleCombobox(this.comboSidebands);

			// The designer leaves both tracking colour buttons without a dialog. Each one gets a
			// dialog from StandardColorDialog.GetInstance here.
			btnTrackingMarkerColor.ColorDialog = (ColorDialog)qualelia.View.Utility.StandardColorDialog.GetInstance();
			btnTrackingMarkerFundamentalColor.ColorDialog = (ColorDialog)qualelia.View.Utility.StandardColorDialog.GetInstance();
			// With the designer increment of 2 and the rounding in nudTrackingWidth_ValueChanged,
			// the width stays an even number from 2 to 50.
			this.nudTrackingWidth.Minimum = 2;
			this.nudTrackingWidth.Maximum = 50;


			// The designer text box only supplies position, anchoring and tab order. It is
			// replaced by a DynValueEditor so the offset can be a constant or a channel.
			offsetEditor = new DynValueEditor(info.Host, false);
			offsetEditor.Tree.Filter = qualelia.Client.View.ChannelTreeFilter.StatusTool;
			offsetEditor.Bounds = textBoxOffset.Bounds;
			offsetEditor.Anchor = textBoxOffset.Anchor;
			offsetEditor.TabIndex = textBoxOffset.TabIndex;
			// The error icon sits at the middle right of the new editor. edit_Validating sets its
			// message, and clears it when the value is valid.
			offsetErrorProvider1.SetIconAlignment(offsetEditor, ErrorIconAlignment.MiddleRight);
			offsetErrorProvider1.Icon = qualelia.Icons.Gui.All.Ico.CircleCrossFilledRed();

			// The text box leaves its group and is disposed, so no code after this point may use
			// textBoxOffset.
			sidebandMarkersZone.Controls.Remove(textBoxOffset);
			sidebandMarkersZone.Controls.Add(offsetEditor);
			textBoxOffset.Dispose();

			colorDiag = qualelia.View.Utility.StandardColorDialog.GetInstance();
			btnColorMarkers.ColorDialog = colorDiag;

			// The two harmonic spinners accept whole numbers from 0 up to the static limits. For
			// example, at most 25 above and 5 below.
			numericUpDownAboveHarmMarkers.DecimalPlaces = 0;
			numericUpDownAboveHarmMarkers.Maximum = MaxHarmonicsAbove;
			numericUpDownAboveHarmMarkers.Minimum = 0;

			numericUpDownBelowHarmMarkers.DecimalPlaces = 0;
			numericUpDownBelowHarmMarkers.Maximum = MaxHarmonicsBelow;
			numericUpDownBelowHarmMarkers.Minimum = 0;

			numericUpDownSidebandCountMarkers.Maximum = GetMaxSidebandCount();
			numericUpDownSidebandCountMarkers.Minimum = 0;
			numericUpDownSidebandCountMarkers.DecimalPlaces = 0;

			// The sideband factor has no practical upper limit. It cannot go below
			// MarkerDefinition.MinimumSidebandOffsetFactor and shows six decimal places.
			nudSidebandFactor.Maximum = decimal.MaxValue;
			nudSidebandFactor.Minimum = (decimal)MarkerDefinition.MinimumSidebandOffsetFactor;
			nudSidebandFactor.DecimalPlaces = 6;

			// Repaints the owner-drawn harmonic combo after its list closes, so the selected line
			// style is redrawn.
			comboHarmonic.DropDownClosed += comboBox1_DropDownClosed;
			offsetEditor.Validating += edit_Validating;

			modeValueRetriever = new EnumNameRetriever<MarkerHarmonicsMode>(qualelia.View.FFT.Properties.Resources.MarkerHarmonicsModeEnumSplitString);


			// Both unit columns are shown only in the FFT view mode.
			colSidebandUnit.Visible = info.ViewMode == FFTView.ViewMode.FFT;
			colUnit.Visible = info.ViewMode == FFTView.ViewMode.FFT;

			// local markers stuff
			this.addNewLocalMarker = addNew;
			addNewLocalMarkerHandled = false;

			// The fundamental editor starts at value 0, accepts several sources, and opens a popup
			// of fixed width 260.
			fundamentalDynValueEdit = new RepositoryItemDynValueEdit();
			fundamentalDynValueEdit.DefaultValue = 0;
			fundamentalDynValueEdit.ChannelTree = info.Host.CreateChannelTree();
			// The special speed node is added only when the main curve has an Inspectra id.
			// Otherwise inspectraSpeedSpecialNodeId stays null.
			if (!string.IsNullOrEmpty(settings.acSettings.MainCurveSettings?.InspectraId)) {
				this.inspectraSpeedSpecialNodeId = fundamentalDynValueEdit.ChannelTree.AddSpecialNode(qualelia.View.FFT.Properties.Resources.InspectraSpeed, qualelia.Icons.Gui.All.Images.InspectraExpert(16));
			}
			fundamentalDynValueEdit.MultiSource = true;
			// The wrapped parser receives the special node id, which is null when no node was
			// added.
			fundamentalDynValueEdit.IdParser = new ChannelIdParserWithInspectraSpeed((IChannelIdParser)info.Host.GetService(typeof(IChannelIdParser)), inspectraSpeedSpecialNodeId);
			fundamentalDynValueEdit.PopupFormWidth = 260;
			fundamentalDynValueEdit.UsePopupFormWidth = true;
			// The editor must be in the grid's repository before it can serve as a column editor.
			gridControlLocalMarkers.RepositoryItems.Add(fundamentalDynValueEdit);

			// The offset editor mirrors the fundamental editor's setup, but its tree has no
			// special node and its parser is not wrapped.
			offsetDynValueEdit = new RepositoryItemDynValueEdit();
			offsetDynValueEdit.DefaultValue = 0;
			offsetDynValueEdit.ChannelTree = info.Host.CreateChannelTree();
			offsetDynValueEdit.MultiSource = true;
			offsetDynValueEdit.IdParser = (IChannelIdParser)info.Host.GetService(typeof(IChannelIdParser));
			offsetDynValueEdit.PopupFormWidth = 260;
			offsetDynValueEdit.UsePopupFormWidth = true;
			gridControlLocalMarkers.RepositoryItems.Add(offsetDynValueEdit);

			// Each grid spin editor uses the same limits as the matching interactive spinner. For
			// example, 0 to 10 for the sideband count.
			colHarmonicsAbove.ColumnEdit = repositoryItemSpinEdit1;
			repositoryItemSpinEdit1.MinValue = 0;
			repositoryItemSpinEdit1.MaxValue = MaxHarmonicsAbove;

			colHarmonicsBelow.ColumnEdit = repositoryItemSpinEdit4;
			repositoryItemSpinEdit4.MinValue = 0;
			repositoryItemSpinEdit4.MaxValue = MaxHarmonicsBelow;

			colSidebandsCount.ColumnEdit = repositoryItemSpinEdit2;
			repositoryItemSpinEdit2.MinValue = 0;
			repositoryItemSpinEdit2.MaxValue = MaxSidebandCount;

			repositoryItemButtonColorPickEdit = new RepositoryItemButtonColorPickEdit();
			colColor.ColumnEdit = repositoryItemButtonColorPickEdit;

			
			gridControlLocalMarkers.RepositoryItems.Add(repositoryItemButtonColorPickEdit);

			// Binds the two channel-value editors to the fundamental and sideband offset columns.
			colFundamental.ColumnEdit = fundamentalDynValueEdit;
			colSidebandsOffset.ColumnEdit = offsetDynValueEdit;

			// The menu belongs to the first grid's view. gridViewLocalMarkers_ShowGridMenu decides
			// which items show.
			menu = new GridViewMenu(gridViewLocalMarkers);

			// Each item's click handler is given here. Remove and Paste read the row handle that
			// the menu handler stores in their Tag.
			itemRemove = new DXMenuItem(qualelia.View.FFT.Properties.Resources.RemoveMarker, OnRemoveClick, Icons.Gui.Standard.Images.Delete(16));
			itemCopy = new DXMenuItem(qualelia.View.FFT.Properties.Resources.CopyMarker, OnCopyClickBase, Icons.Gui.Standard.Images.Copy(16));
			itemCopyAll = new DXMenuItem(qualelia.View.FFT.Properties.Resources.CopyAllMarkers, OnCopyAllClickBase, Icons.Gui.Standard.Images.Copy(16));
			itemPaste = new DXMenuItem(qualelia.View.FFT.Properties.Resources.PasteMarkers, OnPasteClickBase, Icons.Gui.Standard.Images.Paste(16));
			itemSort = new DXMenuItem(qualelia.View.FFT.Properties.Resources.Sort, OnSortClickBase, qualelia.View.Utility.Properties.Resources.sort_16);

			menu.Items.Add(itemRemove);
			menu.Items.Add(itemCopy);
			menu.Items.Add(itemCopyAll);
			menu.Items.Add(itemPaste);
			menu.Items.Add(itemSort);

			this.settings = settings;

			// The two grid combos let the user pick from the list but not type free text.
			repositoryItemComboBox1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			repositoryItemComboBox2.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			// The mode combo is filled once here. The unit combo is filled on every load by
			// LoadOrderComboboxes, because its names depend on the curve units.
			foreach (EnumWithName<MarkerHarmonicsMode> harmMode in modeValueRetriever.GetEnumWithNames())
			{
				repositoryItemComboBox2.Items.Add(harmMode);
			}

			// Grid handlers for the context menu, new rows, editor-button clicks, validation,
			// header fill-down, keyboard copy and paste, and editors opened by a paste.
			gridViewLocalMarkers.PopupMenuShowing += gridViewLocalMarkers_ShowGridMenu;
			gridViewLocalMarkers.InitNewRow += gridViewLocalMarkers_InitNewRow;
			gridViewLocalMarkers.MouseDown += gridViewLocalMarkers_MouseDown;
			gridViewLocalMarkers.ValidatingEditor += gridViewLocalMarkers_ValidatingEditor;
			// gridView_MouseUp is shared with the second grid and tells the two grids apart by
			// sender.
			gridViewLocalMarkers.MouseUp += gridView_MouseUp;
			gridViewLocalMarkers.KeyDown += gridViewLocalMarkers_KeyDown;
			gridViewLocalMarkers.ShownEditor += gridViewLocalMarkers_ShownEditor;
			// The grid's Load event starts the timer that focuses the generated row.
			gridControlLocalMarkers.Load += this.gridControlLocalMarkers_Load;

			// Ticks 50 ms after start. The tick handler stops it, so it acts once per start.
			timerAddNewLocalMarker = new System.Windows.Forms.Timer();
			timerAddNewLocalMarker.Tick += timerAddNewLocalMarker_Method;
			timerAddNewLocalMarker.Interval = 50;


			#region Inspectra Tab		
			// Channel-value repository item with its own channel tree and the host's id parser.
			dynValueEdit = new RepositoryItemDynValueEdit();
			dynValueEdit.DefaultValue = 0;
			dynValueEdit.ChannelTree = info.Host.CreateChannelTree();
			dynValueEdit.IdParser = (IChannelIdParser)info.Host.GetService(typeof(IChannelIdParser));

			repositoryItemButtonColorPickEditLinked = new RepositoryItemButtonColorPickEdit();

			repositoryItemButtonColorPickEditNonLinked = new RepositoryItemButtonColorPickEdit();
			// Only the colour column of the second grid gets a custom editor.
			this.colColorNonLinked.ColumnEdit = repositoryItemButtonColorPickEditNonLinked;
			// Group rows keyed by a curve Guid are captioned with the channel display name.
			gridViewInspectra.CustomDrawGroupRow += gridViewInspectra_CustomDrawGroupRow;
			// Blocks editing of every column except colour, enabled and collapsed.
			gridViewInspectra.ShowingEditor += gridViewInspectra_ShowingEditor;
			// Clicking a header in the second grid also fills the clicked column downward.
			gridViewInspectra.MouseUp += gridView_MouseUp;
			// The group box caption follows the view mode: Cycle mode uses one caption, every
			// other mode the other.
			if (info.ViewMode == FFTView.ViewMode.Cycle) {
				gbInspectraMarkers.Text = qualelia.View.FFT.Properties.Resources.IncycleMarkers;
			} else {
				gbInspectraMarkers.Text = qualelia.View.FFT.Properties.Resources.InspectraMarkers;
			}
			#endregion

			AutoSelectionHelper.Register(Controls);
		}

		/// <summary>
		/// A static sideband offset must parse as a number in the range 0 to MaxOffset. A
		/// channel-driven value is not checked here. Cancelling keeps the focus in the editor until
		/// the value is valid.
		/// </summary>
		void edit_Validating(object sender, CancelEventArgs e)
		{
			// Reads the static limit through the wrapper, so the check and the error message use
			// the same value.
			var maxOffset = GetMaxOffset();
			if (offsetEditor.DynamicValue.IsStatic()) {
				double value;
				// Parsing uses the current culture. With MaxOffset 100000, both 0 and 100000 pass,
				// while -1, 100001 and text that is not a number fail.
				if (!double.TryParse(offsetEditor.Value, out value) || value < 0 || value > maxOffset) {
					e.Cancel = true;
					// The message ends with the limit, for example a space followed by 100000.
					offsetErrorProvider1.SetError(offsetEditor, Resources.InvalidMarkerOffset + " " + GetMaxOffset().ToString());
					return;
				}
			}
			// Reached for a valid constant or for any channel-driven value. It removes an earlier
			// error icon.
			offsetErrorProvider1.Clear();
		}

		/// <summary>
		/// Returns MaxOffset for edit_Validating, which uses it both in the check and in the error
		/// text.
		/// </summary>
		private static int GetMaxOffset()
		{
			return MaxOffset;
		}

		/// <summary>
		/// Returns MaxSidebandCount, used only for the interactive spinner's maximum.
		/// </summary>
		private static int GetMaxSidebandCount()
		{
			return MaxSidebandCount;
		}

		/// <summary>
		/// Repaint request after the harmonic combo's list closes.
		/// </summary>
		void comboBox1_DropDownClosed(object sender, EventArgs e)
		{
			comboHarmonic.Invalidate();
		}


		/// <summary>
		/// Makes a combo owner-drawn and list-only. comboBox1_DrawItem then paints each entry as a
		/// horizontal line in its DashStyle instead of text.
		/// </summary>
		private void InitLineStyleCombobox(ComboBox comboBox)
		{
			comboBox.DrawItem += comboBox1_DrawItem;
			comboBox.DrawMode = DrawMode.OwnerDrawFixed;
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Items.Add(DashStyle.Dash);
			comboBox.Items.Add(DashStyle.DashDot);
			comboBox.Items.Add(DashStyle.DashDotDot);
			comboBox.Items.Add(DashStyle.Dot);
			comboBox.Items.Add(DashStyle.Solid);
		}

		/// <summary>
		/// Rebuilds orderUnitValueRetriever and the unit combo from the current curves. Unit names
		/// are built from the first tick-generating axis unit, the synchronization curve's
		/// AdvanceUnit and the main input mode. Unit names that end up empty remove their entries
		/// from the combo.
		/// </summary>
		private void LoadOrderComboboxes()
		{
			// Cycle mode keeps both the existing retriever and the existing combo items.
			if (info.ViewMode == FFTView.ViewMode.Cycle)
			{
				return;
			}

			// Only the first axis with TickGenerator set supplies the value unit. When no axis has
			// it, valueUnit stays empty and the two-argument format is used.
			string valueUnit = string.Empty;
			foreach (AxisBaseSettings abs in settings.abSettings.axisSettingsList)
			{
				if (abs.TickGenerator)
				{
					valueUnit = abs.ValueUnit;
					break;
				}
			}

			// The units shown are taken from the synchronization curve. Without one, the grid is
			// disabled, because unit names cannot be built.
			FFTCurveSettings cs = settings.acSettings.curveSettingsList.Find(delegate(CurveSettings x)
																				 {
																					 return x.CurveId ==
																							settings.acSettings.
																								SynchronizationCurveId;
																				 }) as FFTCurveSettings;

			if (cs == null)
			{
				this.gridControlLocalMarkers.Enabled = false;
				return;
			}

			// Stays empty unless the synchronization curve's input mode is FFTAdv.
			string unitString = string.Empty;

			// For FFTAdv, a speed in metres per second shows the generic speed name. Any other
			// unit shows the text of its scaled unit.
			if (cs.CalcSettings.InputMode == FFTInputMode.FFTAdv)
			{ 
				if (cs.AdvanceUnit == cytaRio.Shared.Inspectra.InspectraUnit.SPEED_METER_SEC)
				{
					unitString = Resources.SpeedUnit;
				}
				else
				{
					unitString = cytaRio.Shared.Inspectra.SpectrumCalculationProperties.ToStringOfUnit(
					ControlCurve.GetUnitAfterScaling(cs.AdvanceUnit));
				}
			}
			// Both names stay empty unless the main input mode is Simple or FFTAdv. Empty names
			// hide the matching units from the combo further down.
			string fundamentalString = string.Empty;
			string sidebandsString = string.Empty;
			// Simple mode: RPM for sidebands and Hz for the fundamental.
			if (settings.acSettings.MainInputMode == FFTInputMode.Simple)
			{
				sidebandsString = Resources.RPM;
				fundamentalString = Resources.Hz;
			}

			else if (settings.acSettings.MainInputMode == FFTInputMode.FFTAdv)
			{
				// In FFTAdv mode, the fundamental name starts as the curve's unit text and is
				// refined below.
				fundamentalString = unitString;
				// Hz is special ! (it's the only unit that's common for fundamental and harmonics/sidebands in "speed mode", AND frequency is actually named "Hz( RPM)" in FFT.
				if (unitString != Resources.SpeedUnit)
				{
					// A frequency unit shows plain Hz. Any other non-speed unit shows the speed
					// name followed by the unit in brackets.
					if (cs.AdvanceUnit == cytaRio.Shared.Inspectra.InspectraUnit.FREQ_Hz)
					{
						fundamentalString = Resources.Hz;
					}
					else
					{
						fundamentalString = Resources.SpeedUnit + " (" + unitString + ")";
					}
				}
				// Sidebands get the speed name with RPM in brackets only for metres per minute and
				// radian speed units, and plain RPM for Hz. Any other unit leaves the sideband
				// name empty, which hides AutoRPM.
				if ((cs.AdvanceUnit == cytaRio.Shared.Inspectra.InspectraUnit.SPEED_METER_MIN) || (cs.AdvanceUnit == cytaRio.Shared.Inspectra.InspectraUnit.SPEED_RAD))
				{
					sidebandsString = Resources.SpeedUnit + " (" + Resources.RPM + ")";

				}
				else if (cs.AdvanceUnit == cytaRio.Shared.Inspectra.InspectraUnit.FREQ_Hz) // Hz is special !
				{
					sidebandsString = Resources.RPM;
				}
				
			}

			// With no tick-generating axis, there is no value unit to put in the names, so the
			// two-argument format string is used.
			if (string.IsNullOrEmpty(valueUnit))
			{
				orderUnitValueRetriever = new EnumNameRetriever<OrderUnit>(string.Format(Resources.OrderUnitEnumSplitString2, sidebandsString, fundamentalString));
			}
			else if (settings.acSettings.MainInputMode != FFTInputMode.StatusTool)
			{
				// Three-argument form, used whenever an axis supplies a value unit and the main
				// mode is not StatusTool.
				orderUnitValueRetriever = new EnumNameRetriever<OrderUnit>(string.Format(Resources.OrderUnitEnumSplitString1, valueUnit, sidebandsString, fundamentalString));
			}
			else
			{
				// StatusTool input builds the names from the value unit alone.
				orderUnitValueRetriever = new EnumNameRetriever<OrderUnit>(string.Format(Resources.OrderUnitEnumSplitStringLength, valueUnit));
			}

			// Cleared first so that repeated loads do not add duplicate entries.
			repositoryItemComboBox1.Items.Clear();
			foreach (EnumWithName<OrderUnit> orderUnit in orderUnitValueRetriever.GetEnumWithNames())
			{
				// AutoRPM is offered only when a sideband unit name exists. Every other unit needs
				// a fundamental unit name. In Cycle mode the method returns early, and
				// orderUnitValueRetriever keeps whatever value it had before.
				if (orderUnit.Value == OrderUnit.AutoRPM)
				{
					if (!(string.IsNullOrEmpty(sidebandsString)))
						repositoryItemComboBox1.Items.Add(orderUnit);
				}
				else if (!(string.IsNullOrEmpty(fundamentalString)))
					repositoryItemComboBox1.Items.Add(orderUnit);
			}
		}

		/// <summary>
		/// Returns true at the first curve with a non-empty InspectraId, and false for an empty
		/// curve list.
		/// </summary>
		public bool IsInspectraPresent()
		{
			foreach (CurveSettings cs in this.settings.acSettings.curveSettingsList) {
				if (!String.IsNullOrEmpty(cs.InspectraId)) {
					return true;
				}
			}
			return false;
		}
		#region IViewPropertyControl Members

		/// <summary>
		/// The flag must be set before LoadProperties, which returns at once while it is false. The
		/// second grid's groups are expanded after its data is bound.
		/// </summary>
		public void Selected()
		{
			selected = true;
			LoadProperties();
            this.gridViewInspectra.ExpandAllGroups();
		}

        /// <summary>
        /// Saving comes before the flag is cleared, because SaveProperties does nothing once it is
        /// false.
        /// </summary>
        public void UnSelected()
        {
            SaveProperties();
            selected = false;
        }

		/// <summary>
		/// Runs before the Load methods, so any change the sync makes to markerSettings shows up in
		/// the controls.
		/// </summary>
		private void OnBeforeLoadingProperties()
		{
			// Syncing with the server is skipped on the first load. It runs only on reloads, and
			// only when some curve has an Inspectra id.
			if (bLoadedAlready)
			{
				if (IsInspectraPresent()) {
					MarkerManager.SyncMarkersWithServer(settings.markerSettings, this.view, this.info.Host, settings.acSettings.curveSettingsList, settings.resourceSettings);
				}
			}
		}

		public void LoadProperties()
		{
			// Load and save run only while the page is selected. Saving in UnSelected before
			// clearing the flag writes the page back every time the user leaves it.
			if (!selected) return;
			OnBeforeLoadingProperties();

			// The order matters for the tracking group: UpdateTrackingMarkerVisibility reads the
			// enable box that LoadTrackingFundamentalMarker has just set.
			LoadInteractiveMarker();
			LoadTrackingMarker();
			LoadTrackingFundamentalMarker();
			UpdateTrackingMarkerVisibility();

			LoadGeneralMarkerSettings();
			LoadLocalMarkers();
			LoadInspectraMarkers();
			// Set only after a full load, so OnBeforeLoadingProperties syncs on the second and
			// later loads.
			bLoadedAlready = true;
		}

		/// <summary>
		/// Copies the general display options into the controls. Each line-style combo is selected
		/// by its stored DashStyle value.
		/// </summary>
		private void LoadGeneralMarkerSettings()
		{
			connectMarkerDotsCheckbox.Checked = settings.markerSettings.ConnectMarkerDots;
			cbHideMarkerDots.Checked = settings.markerSettings.HideMarkerDots;
			cbFactoredLabeling.Checked = settings.markerSettings.EnableFactoredLabelingForHarmonics;
			cbHideFrontMarkers.Checked = settings.markerSettings.HideMarkerFrontLines;

			cbShowSidebandLabels.Checked = settings.markerSettings.ShowSidebandLabels;
			comboFundamental.SelectedItem = settings.markerSettings.DashStyleFundamental;
			comboHarmonic.SelectedItem = settings.markerSettings.DashStyleHarmonics;
			comboSidebands.SelectedItem = settings.markerSettings.DashStyleSidebands;
			cbBoldFundamental.Checked = settings.markerSettings.BoldFundamental;
			cbBoldHarmonic.Checked = settings.markerSettings.BoldHarmonics;
			cbBoldSidebands.Checked = settings.markerSettings.BoldSidebands;
		}

		/// <summary>
		/// The editor gets a clone of the stored offset, and SaveInteractiveMarker stores a clone
		/// of the edited value. Edits therefore reach the settings only through that save.
		/// </summary>
		private void LoadInteractiveMarker()
		{
			numericUpDownAboveHarmMarkers.SetValue(settings.markerSettings.InteractiveMarkerDefinition.HarmonicAbove);
			numericUpDownBelowHarmMarkers.SetValue(settings.markerSettings.InteractiveMarkerDefinition.HarmonicBelow);
			numericUpDownSidebandCountMarkers.SetValue(settings.markerSettings.InteractiveMarkerDefinition.SidebandCount);
			nudSidebandFactor.SetValue((decimal)settings.markerSettings.InteractiveMarkerDefinition.SidebandOffsetFactor);

			offsetEditor.DynamicValue = settings.markerSettings.InteractiveMarkerDefinition.SidebandOffset.Clone(); 
			checkBoxEnabled.Checked = settings.markerSettings.InteractiveMarkerDefinition.Active;
			btnColorMarkers.SelectedColor = settings.markerSettings.InteractiveMarkerDefinition.Color;
			
			cbShowHarmonicLabels.Checked = settings.markerSettings.ShowHarmonicLabelsInteractive;
			cbShowHarmonics.Checked = settings.markerSettings.ShowHarmonicsInteractive;
			cbShowSidebands.Checked = settings.markerSettings.ShowSidebandsInteractive;
			cbShowMarkerLabel.Checked = settings.markerSettings.ShowMarkerLabelInteractive;
		}

		/// <summary>
		/// The below count of the tracking marker is shown in the spinner named for fractional
		/// markers.
		/// </summary>
		private void LoadTrackingMarker()
		{
			nudNbAboveTrackingMarkers.SetValue(settings.markerSettings.TrackingMarkerDefinition.HarmonicAbove);
			nudNbFractionalTrackingMarker.SetValue(settings.markerSettings.TrackingMarkerDefinition.HarmonicBelow);
			btnTrackingMarkerColor.SelectedColor = settings.markerSettings.TrackingMarkerDefinition.Color;

			ckShowTrackingHarmonicLabels.Checked = settings.markerSettings.ShowHarmonicLabelsTracking;
			ckShowTrackingHarmonics.Checked = settings.markerSettings.ShowHarmonicsTracking;
			ckShowTrackingMarkerLabel.Checked = settings.markerSettings.ShowMarkerLabelTracking;
			nudTrackingWidth.SetValue(settings.markerSettings.TrackingWidth);
		}

		/// <summary>
		/// Loads the fundamental tracking marker. Its enable box afterwards decides which of its
		/// controls are enabled.
		/// </summary>
		private void LoadTrackingFundamentalMarker()
		{
			nudNbAboveTrackingMarkerFundamental.SetValue(settings.markerSettings.TrackingFundamentalMarkerDefinition.HarmonicAbove);
			nudNbFractionalTrackingMarkerFundamental.SetValue(settings.markerSettings.TrackingFundamentalMarkerDefinition.HarmonicBelow);
			btnTrackingMarkerFundamentalColor.SelectedColor = settings.markerSettings.TrackingFundamentalMarkerDefinition.Color;

			ckShowTrackingFundamentalHarmonicLabels.Checked = settings.markerSettings.ShowHarmonicLabelsFundamentalTracking;
			ckShowTrackingFundamentalHarmonics.Checked = settings.markerSettings.ShowHarmonicsFundamentalTracking;
			// The control shows the order as the reciprocal of the stored factor. For example,
			// factor 0.5 shows as order 2. A stored factor of 0 would divide by zero.
			nudOrderOfTrackingMarker.SetValue((decimal)(1/settings.markerSettings.TrackingFundamentalMarkerDefinition.Factor));
			ckEnableTrackingMarkerFundamental.Checked = settings.markerSettings.TrackingFundamentalMarkerDefinition.Active;
		}

		/// <summary>
		/// Builds a new BindingList of view wrappers for the markers that are neither linked nor
		/// non-linked. It may append one generated row and then binds the list to the first grid.
		/// Marker units are checked against the synchronization curve before the wrappers are
		/// built.
		/// </summary>
		private void LoadLocalMarkers()
		{
			CurveSettings primaryCurve = settings.acSettings.curveSettingsList.Find(delegate(CurveSettings x)
			{
				return x.CurveId == settings.acSettings.SynchronizationCurveId;
			});
			// CheckMarkerOrderUnits runs only when the synchronization curve is found in the list.
			if (primaryCurve != null)
			{
				MarkerManager.CheckMarkerOrderUnits(primaryCurve, settings.acSettings.MainInputMode,
												  settings.markerSettings);
			}

			// Called before the wrappers are made, so every row gets the retriever built for the
			// current units.
			LoadOrderComboboxes();
			bool collapsed = settings.markerSettings.EnableCollapsedMarkers;
			cbEnableCollapsedMarkers.Checked = collapsed;
			checkBox2.Checked = settings.markerSettings.ShowHarmonicLabels;
			checkBox1.Checked = settings.markerSettings.ShowMarkerLabel;
			cbShowXValueInMarkerLabel.Checked = settings.markerSettings.ShowXValueInMarkerLabel;
			cbShowFactorInMarkerLabel.Checked = settings.markerSettings.ShowFactorInMarkerLabel;

			// The checkbox handler keeps this column in step with later changes to the box.
			colCollapsed.Visible = collapsed;
			BindingList<MarkerDefinitionForView> bindingList = new BindingList<MarkerDefinitionForView>();
			foreach (MarkerDefinition md in settings.markerSettings.StaticMarkerDefinitions)
			{
				if (!md.IsLinkedInspectraMarker() && !md.IsNonLinkedInspectraMarker()) {
					MarkerDefinition mdToUse = md;
					// The stored fundamental id "inspectraSpeed" is mapped to the special tree
					// node so the editor can show it. The marker is cloned so the settings object
					// keeps the stored id until save.
					if (md.Freq.ChannelId == "inspectraSpeed") {
						//this is a special snowflake, we need to replace the id
						mdToUse = md.Clone();
						// If no main curve has an Inspectra id, no special node exists, and the id
						// becomes an empty string.
						mdToUse.Freq.ChannelId = inspectraSpeedSpecialNodeId ?? "";
					}
					// Each row wrapper gets both name retrievers so its combo cells can show
					// display names.
					bindingList.Add(new MarkerDefinitionForView(mdToUse, modeValueRetriever, orderUnitValueRetriever));
				}
			}
			// Only one new row is added for the page's lifetime, even though LoadProperties runs
			// on every selection.
			if (addNewLocalMarker && !addNewLocalMarkerHandled)
			{
				// The generated marker starts with a constant fundamental of 1, a factor of 1 and
				// a constant sideband offset of 0.
				MarkerDefinition md = new MarkerDefinition();
				md.Freq = new DynValueSettings(1);

				string newString = Resources.NewName;
				string newName = null;
				// This tries "(New)", "(New1)" up to "(New99)", taking the first name not already
				// in use. If all 100 are taken, the last candidate is used even though it
				// duplicates an existing name.
				for (int i = 0; i < 100; i++)
				{
					// Trace: if "(New)" and "(New1)" already exist, i = 0 and i = 1 each find a
					// match and continue. At i = 2 the suffix "2" is used, giving "(New2)".
					newName = newString + (i == 0 ? "" : i.ToString());
					bool tryNext = false;
					foreach (MarkerDefinition md2 in settings.markerSettings.StaticMarkerDefinitions)
					{
						// Names are compared with their brackets, by exact and case-sensitive
						// string equality.
						if (md2.Name == "(" + newName + ")")
						{
							tryNext = true;
							break;
						}
					}
					if (tryNext)
						continue;
					else
						break;
				}


				md.Name = "(" + newName + ")";
				md.Factor = 1;
				md.SidebandOffset = new DynValueSettings(0);

				// The generated row lives only in the grid list until SaveLocalMarkerProperties
				// copies it into the settings.
				bindingList.Add(new MarkerDefinitionForView(md, modeValueRetriever, orderUnitValueRetriever));
			}
			// Replacing the DataSource discards rows from an earlier load.
			gridControlLocalMarkers.DataSource = bindingList;
		}
		/// <summary>
		/// Lists the linked and non-linked markers in their own BindingList. The list holds the
		/// same MarkerDefinition objects as the settings list, sorted by MarkerDefinition's default
		/// comparison, so grid edits change those objects directly.
		/// </summary>
		private void LoadInspectraMarkers() {
			bool isInspectraPresent = IsInspectraPresent();
			bool collapsed = settings.markerSettings.EnableCollapsedMarkers;
			// With no curve that has an InspectraId, a label takes the grid's place.
			this.lbNoInspectra.Visible = !isInspectraPresent;
			gridControlInspectra.Visible = isInspectraPresent;
			
			colCollapsedNonLinked.Visible = collapsed;
			var bindingList = new BindingList<MarkerDefinition>();
			var inspectraMarkers = settings.markerSettings.StaticMarkerDefinitions.
				FindAll(x => (x.IsLinkedInspectraMarker() || x.IsNonLinkedInspectraMarker()));
			inspectraMarkers.Sort();
			foreach (MarkerDefinition md in inspectraMarkers) {
				bindingList.Add(md);
			}
			gridControlInspectra.DataSource = bindingList;
			colInspectraModule.Visible = settings.acSettings.curveSettingsList.FindAll(x => !String.IsNullOrEmpty(x.InspectraId)).Count > 1;
			// Grouping is by module only when more than one curve is Inspectra-backed. The
			// linked/non-linked grouping nests under it, or takes level 0 when there is no module
			// grouping.
			colInspectraModule.GroupIndex = colInspectraModule.Visible ? 0 : -1;
			// Grouping levels, traced: with two such curves and a linked marker, module is level 0
			// and linked is level 1. With one such curve, module is -1 and linked is 0. With no
			// linked marker, the linked column is hidden and ungrouped.
			colLinkedGrouping.Visible = inspectraMarkers.Find(x => x.IsLinkedInspectraMarker()) != null;
			colLinkedGrouping.GroupIndex = colLinkedGrouping.Visible ? (colInspectraModule.GroupIndex+1) : -1;
		}
		/// <summary>
		/// Writes every section back while the page is selected. SaveLocalMarkerProperties and
		/// SaveInspectraMarkers each remove only their own category from StaticMarkerDefinitions
		/// before appending, so neither step drops the other's markers.
		/// </summary>
		public void SaveProperties()
		{
			if (!selected) return;
			SaveInteractiveMarker();
			SaveTrackingMarker();
			SaveTrackingFundamentalMarker();
			SaveGeneralMarkerSettings();
			SaveLocalMarkerProperties(settings.markerSettings, false);
			SaveInspectraMarkers();
		}

		/// <summary>
		/// Copies the general display options back. The line-style combos give back the DashStyle
		/// values they were filled with.
		/// </summary>
		private void SaveGeneralMarkerSettings()
		{
			settings.markerSettings.ConnectMarkerDots = connectMarkerDotsCheckbox.Checked;
			settings.markerSettings.HideMarkerDots = cbHideMarkerDots.Checked;
			settings.markerSettings.EnableFactoredLabelingForHarmonics = cbFactoredLabeling.Checked;
			settings.markerSettings.HideMarkerFrontLines = cbHideFrontMarkers.Checked;

			settings.markerSettings.ShowSidebandLabels = cbShowSidebandLabels.Checked;
			settings.markerSettings.DashStyleFundamental = (DashStyle)comboFundamental.SelectedItem;
			settings.markerSettings.DashStyleHarmonics = (DashStyle)comboHarmonic.SelectedItem;
			settings.markerSettings.DashStyleSidebands = (DashStyle)comboSidebands.SelectedItem;
			settings.markerSettings.BoldFundamental = cbBoldFundamental.Checked;
			settings.markerSettings.BoldHarmonics = cbBoldHarmonic.Checked;
			settings.markerSettings.BoldSidebands = cbBoldSidebands.Checked;
		}

		/// <summary>
		/// Spinner values are decimals, cast to int for the counts and converted to double for the
		/// factor. The offset is stored only when the editor holds a value.
		/// </summary>
		private void SaveInteractiveMarker()
		{
			settings.markerSettings.InteractiveMarkerDefinition.HarmonicAbove = (int)numericUpDownAboveHarmMarkers.Value;
			settings.markerSettings.InteractiveMarkerDefinition.HarmonicBelow = (int)numericUpDownBelowHarmMarkers.Value;
			settings.markerSettings.InteractiveMarkerDefinition.SidebandCount = (int)numericUpDownSidebandCountMarkers.Value;
			settings.markerSettings.InteractiveMarkerDefinition.SidebandOffsetFactor = Convert.ToDouble(nudSidebandFactor.Value);
			if (offsetEditor.DynamicValue != null)
				settings.markerSettings.InteractiveMarkerDefinition.SidebandOffset = offsetEditor.DynamicValue.Clone();
			settings.markerSettings.InteractiveMarkerDefinition.Active = checkBoxEnabled.Checked;
			settings.markerSettings.InteractiveMarkerDefinition.Color = btnColorMarkers.SelectedColor;

			settings.markerSettings.ShowHarmonicLabelsInteractive = cbShowHarmonicLabels.Checked;
			settings.markerSettings.ShowHarmonicsInteractive = cbShowHarmonics.Checked;
			settings.markerSettings.ShowSidebandsInteractive = cbShowSidebands.Checked;
			settings.markerSettings.ShowMarkerLabelInteractive = cbShowMarkerLabel.Checked;
		}

		/// <summary>
		/// The tracking width stored here is the even value left by nudTrackingWidth_ValueChanged.
		/// </summary>
		private void SaveTrackingMarker()
		{
			settings.markerSettings.TrackingMarkerDefinition.HarmonicAbove = (int)nudNbAboveTrackingMarkers.Value;
			settings.markerSettings.TrackingMarkerDefinition.HarmonicBelow = (int)nudNbFractionalTrackingMarker.Value;
			settings.markerSettings.TrackingMarkerDefinition.Color = btnTrackingMarkerColor.SelectedColor;

			settings.markerSettings.ShowHarmonicLabelsTracking = ckShowTrackingHarmonicLabels.Checked;
			settings.markerSettings.ShowHarmonicsTracking = ckShowTrackingHarmonics.Checked;
			settings.markerSettings.ShowMarkerLabelTracking = ckShowTrackingMarkerLabel.Checked;
			settings.markerSettings.TrackingWidth = (int)nudTrackingWidth.Value;
		}

		/// <summary>
		/// Every value of the fundamental tracking marker is stored, including when its enable box
		/// is cleared.
		/// </summary>
		private void SaveTrackingFundamentalMarker()
		{
			settings.markerSettings.TrackingFundamentalMarkerDefinition.HarmonicAbove = (int)nudNbAboveTrackingMarkerFundamental.Value;
			settings.markerSettings.TrackingFundamentalMarkerDefinition.HarmonicBelow = (int)nudNbFractionalTrackingMarkerFundamental.Value;
			settings.markerSettings.TrackingFundamentalMarkerDefinition.Color = btnTrackingMarkerFundamentalColor.SelectedColor;

			settings.markerSettings.ShowHarmonicsFundamentalTracking = ckShowTrackingFundamentalHarmonics.Checked;
			settings.markerSettings.ShowHarmonicLabelsFundamentalTracking = ckShowTrackingFundamentalHarmonicLabels.Checked;
			// This stores the reciprocal of the shown order. The designer minimum of 0.000001
			// keeps the divisor above zero. For example, order 4 stores factor 0.25.
			settings.markerSettings.TrackingFundamentalMarkerDefinition.Factor =
				1 / (double)nudOrderOfTrackingMarker.Value;
			settings.markerSettings.TrackingFundamentalMarkerDefinition.Active = ckEnableTrackingMarkerFundamental.Checked;
		}

		/// <summary>
		/// With applyToPreferences false, the only call in this class, the settings' ordinary
		/// markers are replaced by the grid rows in grid order, and the five label options are
		/// copied. With true, the marker list is left alone, and the options are also saved through
		/// SaveToRegistry.
		/// </summary>
		private void SaveLocalMarkerProperties(MarkerSettings markerSettings, bool applyToPreferences)
		{
			if (!applyToPreferences) {
				List<MarkerDefinition> markerDefs = new List<MarkerDefinition>();
				// Reads whatever list the grid is bound to. After SortFundamental that is the
				// sorted list, so the saved order follows it.
				foreach (MarkerDefinitionForView dt in gridControlLocalMarkers.DataSource as IEnumerable<MarkerDefinitionForView>) {
					MarkerDefinition dtToUse = dt.MarkerDefinition;
					// The inspectraSpeed node has a session-specific id in the channel tree. It is
					// turned back into the fixed "inspectraSpeed" id before saving, the reverse of
					// LoadLocalMarkers. A clone is used so the row bound to the grid keeps its
					// tree id.
					if (this.inspectraSpeedSpecialNodeId != null && dt.Freq.ChannelId == this.inspectraSpeedSpecialNodeId) {
						dtToUse = dtToUse.Clone();
						dtToUse.Freq.ChannelId = "inspectraSpeed";
					}
					markerDefs.Add(dtToUse);
				}
				// Only non-Inspectra markers are replaced. Inspectra markers in the same list are
				// rewritten separately by SaveInspectraMarkers.
				markerSettings.StaticMarkerDefinitions.RemoveAll(x => !x.IsLinkedInspectraMarker() && !x.IsNonLinkedInspectraMarker());
				// The grid's markers are appended after the linked and non-linked markers that
				// remain in the list.
				markerSettings.StaticMarkerDefinitions.AddRange(markerDefs);
			}
			markerSettings.EnableCollapsedMarkers = cbEnableCollapsedMarkers.Checked;
			markerSettings.ShowHarmonicLabels = checkBox2.Checked;
			markerSettings.ShowMarkerLabel = checkBox1.Checked;
			markerSettings.ShowXValueInMarkerLabel = cbShowXValueInMarkerLabel.Checked;
			markerSettings.ShowFactorInMarkerLabel = cbShowFactorInMarkerLabel.Checked;

			if (applyToPreferences)
			{
				markerSettings.SaveToRegistry();
			}
		}
		/// <summary>
		/// Walks the list backwards so that RemoveAt does not shift entries still to be visited. It
		/// then appends the grid's list, which holds the objects loaded by LoadInspectraMarkers in
		/// their sorted order.
		/// </summary>
		private void SaveInspectraMarkers() {
			for (int i = settings.markerSettings.StaticMarkerDefinitions.Count - 1; i >= 0; i--) {
				var mi = settings.markerSettings.StaticMarkerDefinitions[i];
				if (mi.IsLinkedInspectraMarker() || mi.IsNonLinkedInspectraMarker()) { 
					settings.markerSettings.StaticMarkerDefinitions.RemoveAt(i);
				}
			}
			var bindingList = gridControlInspectra.DataSource as BindingList<MarkerDefinition>;
			settings.markerSettings.StaticMarkerDefinitions.AddRange(bindingList); 
		}
		/// <summary>
		/// Part of the property page interface. This page has nothing to undo on cancel.
		/// </summary>
		public void CancelProperties()
		{
		}

		/// <summary>
		/// Part of the property page interface. This page keeps no resources that need releasing on
		/// close.
		/// </summary>
		public void CloseProperties()
		{
		}
		#endregion
		
		/// <summary>
		/// Shared draw handler for all three line-style combos. The sender identifies which combo
		/// to paint.
		/// </summary>
		private void comboBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			DrawItem(e, sender as ComboBox);
		}

		#region copy-paste
		/// <summary>
		/// Copies only the selected rows, with no fallback to all rows when none is selected.
		/// </summary>
		private void OnCopyClickBase(object sender, EventArgs e)
		{
			Copy(true);
		}

		private void OnCopyAllClickBase(object sender, EventArgs e)
		{
			Copy(false);
		}

		private void OnPasteClickBase(object sender, EventArgs e)
		{
			Paste();
		}

		/// <summary>
		/// Shown only over the fundamental column.
		/// </summary>
		private void OnSortClickBase(object sender, EventArgs e)
		{
			SortFundamental();
		}

		/// <summary>
		/// Every item is hidden first, so visibility left over from the last popup does not carry
		/// over.
		/// </summary>
		void gridViewLocalMarkers_ShowGridMenu(object sender, PopupMenuShowingEventArgs e)
		{
			bool bCanPaste = CanPaste();
			itemCopyAll.Visible = false;
			itemCopy.Visible = false;
			itemPaste.Visible = false;
			itemRemove.Visible = false;
			itemSort.Visible = false;

			// The menu opens outside the auto-filter row, or anywhere when the clipboard holds
			// text. Remove and Copy appear only on a real data row under the cursor.
			if ((e.HitInfo.RowHandle != GridControl.AutoFilterRowHandle) | bCanPaste)
			{
				if ((sender == gridViewLocalMarkers))
				{
					// Converts the handle under the cursor to a list index. Only an index inside
					// the list counts as a real data row for Remove and Copy.
					int row = gridViewLocalMarkers.GetDataSourceRowIndex(e.HitInfo.RowHandle);
					BindingList<MarkerDefinitionForView> source = ((GridView)sender).DataSource as BindingList<MarkerDefinitionForView>;
					if ((row >= 0) && (row < source.Count) &&
						(e.HitInfo.RowHandle != GridControl.AutoFilterRowHandle) &&
						(e.HitInfo.InRow))
					{
						// The Tag keeps the handle of the row under the cursor, so Remove deletes
						// that row rather than the focused one.
						itemRemove.Tag = e.HitInfo.RowHandle;
						itemRemove.Visible = true;

						itemCopy.Tag = null; // to copy selected
						itemCopy.Visible = true;
					}

					itemCopyAll.Tag = null; // all
					itemCopyAll.Visible = true;

					if (bCanPaste)
					{
						itemPaste.Tag = e.HitInfo.RowHandle;
						itemPaste.Visible = true;
					}

					// Sort is offered only when the cursor is over the fundamental column.
					if ((e.HitInfo.InColumn) && ((e.HitInfo.Column == colFundamental)))
					{
						itemSort.Tag = e.HitInfo.Column;
						itemSort.Visible = true;
					}
				}
			}

			if (itemCopyAll.Visible || itemCopy.Visible || itemPaste.Visible || itemRemove.Visible || itemSort.Visible)
			{
				// The menu is replaced only if some item is visible, so otherwise the grid keeps
				// its default behaviour.
				e.Menu = menu;
			}
		}

		/// <summary>
		/// Runs when a row is started in the new-item row. The wrapper gets both retrievers and a
		/// fresh MarkerDefinition before any default cell value is written.
		/// </summary>
		void gridViewLocalMarkers_InitNewRow(object sender, InitNewRowEventArgs e)
		{
			BindingList<MarkerDefinitionForView> source = gridViewLocalMarkers.DataSource as BindingList<MarkerDefinitionForView>;
			if (source == null) return;

			int id = gridViewLocalMarkers.GetDataSourceRowIndex(e.RowHandle);
			if ((id >= 0) && (id < source.Count))
			{
				source[id].ModeValueRetriever = modeValueRetriever;
				source[id].OrderUnitValueRetriever = orderUnitValueRetriever;
				source[id].MarkerDefinition = new MarkerDefinition();
			}

			// Defaults are written to every column except the focused one. This keeps the value
			// the user is typing in the cell that created the row.
			if (gridViewLocalMarkers.FocusedColumn != colFundamental)
			{
				gridViewLocalMarkers.SetRowCellValue(e.RowHandle, colFundamental, new DynValueSettings(1));
			}
			if (gridViewLocalMarkers.FocusedColumn != colName)
			{
				gridViewLocalMarkers.SetRowCellValue(e.RowHandle, colName, Resources.NewName);
			}
			if (gridViewLocalMarkers.FocusedColumn != colFactor)
			{
				gridViewLocalMarkers.SetRowCellValue(e.RowHandle, colFactor, 1);
			}
			if (gridViewLocalMarkers.FocusedColumn != colSidebandsOffset)
			{
				// A row added by the user starts with a sideband offset of 1, while the row
				// generated in LoadLocalMarkers starts at 0.
				gridViewLocalMarkers.SetRowCellValue(e.RowHandle, colSidebandsOffset, new DynValueSettings(1.0));
			}
			if(gridViewLocalMarkers.FocusedColumn != colActive)
			{
				gridViewLocalMarkers.SetRowCellValue(e.RowHandle, colActive, true);
			}
			if (gridViewLocalMarkers.FocusedColumn != colColor)
			{
				// The new row's colour comes from resourceSettings.markerColor.
				Color color = settings.resourceSettings.markerColor;
				gridViewLocalMarkers.SetRowCellValue(e.RowHandle, colColor, color);
			}
		}

		/// <summary>
		/// Handles a mouse press on an editor button, such as the colour picker or a channel popup.
		/// </summary>
		void gridViewLocalMarkers_MouseDown(object sender, MouseEventArgs e)
		{
			GridView view = sender as GridView;
			// Clicking an editor button commits the pending edit first, so the button acts on the
			// current row value.
			if (view.CalcHitInfo(e.X, e.Y).HitTest != GridHitTest.EditorButton) return;
			view.CloseEditor();
			view.UpdateCurrentRow();
		}

		/// <summary>
		/// Checks the value being committed from the focused cell. Empty values, plain values and
		/// channel values each follow their own rules.
		/// </summary>
		void gridViewLocalMarkers_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
		{
			// An empty value is rejected in data rows but allowed in the auto-filter row.
			if (e.Value == null)
			{
				if (gridViewLocalMarkers.FocusedRowHandle != GridControl.AutoFilterRowHandle)
					e.Valid = false;
				return;
			}
			DynValueSettings val = e.Value as DynValueSettings;
			if (val == null)
			{
				// Plain numeric cells are checked only in the Factor column, which must be greater
				// than zero. For example, 0 or -1 is rejected.
				bool notValid = !double.TryParse(e.Value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out double tmpfloat) || (tmpfloat <= 0.0);
				if (gridViewLocalMarkers.FocusedColumn == colFactor && notValid) {
					e.Valid = false;
					e.ErrorText = Resources.InvalidMarkerParameterText1;
				}
				return;
			}
			// A constant sideband offset must lie between 0 and MaxOffset. A constant fundamental
			// must be above 0. Channel-bound values skip both checks.
			if (gridViewLocalMarkers.FocusedColumn == colSidebandsOffset && string.IsNullOrEmpty(val.ChannelId))
			{
				double doubleRes;
				// With MaxOffset 100000, a constant of 100000 passes while 100000.5 and -1 fail.
				if (!double.TryParse(val.DefaultValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out doubleRes) || doubleRes < 0.0 || doubleRes > MaxOffset)
				{
					e.Valid = false;
					e.ErrorText = Resources.InvalidMarkerOffset + " " + MaxOffset.ToString();
				}
			}
			else if (gridViewLocalMarkers.FocusedColumn == colFundamental && string.IsNullOrEmpty(val.ChannelId) && val.DefaultValue <= 0)
			{
				e.Valid = false;
				e.ErrorText = Resources.InvalidMarkerParameterText1;
			}
		}

		void gridControlLocalMarkers_Load(object sender, EventArgs e)
		{
			// The timer starts once the grid has loaded, so the new marker can be handled after
			// the grid exists. Its interval is 50 ms.
			if (timerAddNewLocalMarker != null) timerAddNewLocalMarker.Start();
		}

		/// <summary>
		/// Once the grid exists, the new row that LoadProperties added is focused and opened for editing.
		/// </summary>
		void timerAddNewLocalMarker_Method(object sender, EventArgs e)
		{
			// Stopped first so the tick acts once. Later Load events can start it again, but the
			// handled flag makes those ticks do nothing.
			timerAddNewLocalMarker.Stop();
			if (!addNewLocalMarker || addNewLocalMarkerHandled)
				return;
			addNewLocalMarkerHandled = true;
			// Focuses the last row handle, where LoadLocalMarkers appended the generated marker,
			// then opens its editor.
			gridViewLocalMarkers.FocusedRowHandle = gridViewLocalMarkers.RowCount - 1;
			gridViewLocalMarkers.ShowEditor();
		}

		/// <summary>
		/// Paints one dash-style entry. The background and focus rectangle are drawn only in the
		/// open list, so the closed box shows just the line.
		/// </summary>
		private void DrawItem(DrawItemEventArgs e, ComboBox comboBox)
		{
			// A negative index means there is no item to paint.
			if (e.Index < 0) return;

			Point p1 = Point.Empty;
			Point p2 = Point.Empty;

			Pen pen = null;

			// Set the line color and thickness here...
			PrepareDrawItem(e, ref p1, ref p2, ref pen, comboBox);
			if (pen == null) return;

			// Draw ...
			if (comboBox.DroppedDown)
				e.DrawBackground();
			e.Graphics.DrawLine(pen, p1, p2);
			if (comboBox.DroppedDown)
				e.DrawFocusRectangle();

			// A new pen is made for each item, so it is disposed once the line is drawn.
			pen.Dispose();
		}

		/// <summary>
		/// Builds a horizontal line through the vertical middle of the item bounds, inset by
		/// pixelOffset, in the page's ForeColor. For example, top 10 and height 15 give y = 10 + 7
		/// = 17 because of integer division.
		/// </summary>
		private void PrepareDrawItem(DrawItemEventArgs e, ref Point p1, ref Point p2, ref Pen pen, ComboBox comboBox)
		{
			DashStyle ds = (DashStyle)(comboBox.Items[e.Index]);
			int left = e.Bounds.Left + pixelOffset;
			int right = e.Bounds.Right - pixelOffset;
			// Items too narrow for a visible line leave the pen null, so DrawItem draws nothing.
			if (left >= right) return;

			int y = e.Bounds.Top + (e.Bounds.Height / 2);
			p1 = new Point(left, y);
			p2 = new Point(right, y);
			pen = new Pen(ForeColor);
			pen.DashStyle = ds;
		}
		/// <summary>
		/// Deletes the row whose handle ShowGridMenu stored in the Tag, then refreshes the grid.
		/// </summary>
		private void OnRemoveClick(object sender, EventArgs e)
		{
			gridViewLocalMarkers.DeleteRow((int)itemRemove.Tag);

			gridViewLocalMarkers.RefreshData();
		}

		/// <summary>
		/// Acts only while the view reports IsDefaultState. In any other state the keys reach the
		/// grid as usual.
		/// </summary>
		protected void gridViewLocalMarkers_KeyDown(object sender, KeyEventArgs e)
		{
			GridView view = sender as GridView;
			if (view != null && view.IsDefaultState)
			{
				if (e.KeyData == (Keys.C | Keys.Control))
				{
					// Keyboard copy falls back to all rows when no data row is selected.
					Copy(true, true);
					e.Handled = true;
				}
				else if (e.KeyData == (Keys.V | Keys.Control))
				{
					// Paste places the first clipboard field in the first visible column.
					// Refocusing that column keeps keyboard paste consistent with the menu paste,
					// which does the same through its column mapping.
					view.FocusedColumn = view.GetVisibleColumn(0);
					// Pasting can open an in-place editor on the focused cell. The flag tells
					// gridViewLocalMarkers_ShownEditor to close it again.
					bPastedViaKeyboard = true;
					Paste();
					e.Handled = true;
					// Messages already queued by this key are handled first, then the flag is
					// cleared if no editor was shown.
					BeginInvoke(new MethodInvoker(delegate { bPastedViaKeyboard = false; }));
				}
			}
		}

		/// <summary>
		/// Reacts to an editor that the grid opens after a keyboard paste.
		/// </summary>
		void gridViewLocalMarkers_ShownEditor(object sender, EventArgs e)
		{
			// Hack to remove caption
			if (bPastedViaKeyboard)
			{
				// The flag is cleared first so that only the editor shown by this paste is
				// cancelled. Editors opened later by the user stay open.
				bPastedViaKeyboard = false;
				gridViewLocalMarkers.CancelUpdateCurrentRow();
				gridViewLocalMarkers.CloseEditor();
			}
		}
		#endregion
		#region InspectraTab
		/// <summary>
		/// Rows outside the list range, such as group rows, are not cancelled by this check.
		/// </summary>
		private void gridViewInspectra_ShowingEditor(object sender, CancelEventArgs e)
		{
			BindingList<MarkerDefinition> source = gridControlInspectra.DataSource as BindingList<MarkerDefinition>;
			int row = gridViewInspectra.GetDataSourceRowIndex(gridViewInspectra.FocusedRowHandle);
			// In the Inspectra grid, only the colour, enabled and collapsed cells of data rows are
			// editable.
			if ((row >= 0) && (row < source.Count) &&
				gridViewInspectra.FocusedColumn != colColorNonLinked &&
				gridViewInspectra.FocusedColumn != colEnabledNonLinked &&
				gridViewInspectra.FocusedColumn != colCollapsedNonLinked) {
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// Sets the caption of group rows keyed by a curve Guid.
		/// </summary>
		void gridViewInspectra_CustomDrawGroupRow(object sender, DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventArgs e)
		{
			var gInfo = e.Info as GridGroupRowInfo;
			if (gInfo == null)
				return;

			Guid curveGuid;
			var editValue = gInfo.EditValue;
			// Only groups keyed by a curve Guid are renamed to the channel display name. Other
			// groupings keep their default text.
			if (editValue is Guid) {
				curveGuid = (Guid)editValue;
			} else {
				return; //other groupings
			}

			CurveSettings cs = settings.acSettings.curveSettingsList.Find(x => x.CurveId == curveGuid);

			// A curve no longer in the list leaves the group caption empty.
			if (cs == null) {
				gInfo.GroupText = string.Empty;
				return;
			}
			var idp = info.Host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;

			// Without an id parser, the default group text stays.
			if (idp != null) {
				string chName = idp.GetDisplayName(cs.InspectraId);
				gInfo.GroupText = chName;
			}
		}
		#endregion
		#region helpers

		/// <summary>
		/// A release while Cursor.Current differs from the default cursor is ignored, so actions
		/// that change the cursor do not fill columns.
		/// </summary>
		protected void gridView_MouseUp(object sender, MouseEventArgs e)
		{
			GridView view = sender as GridView;
			// Left-clicking a column header copies the focused row's value in that column into
			// every row below it. The new-item row and group rows are not used as a source.
			if ((view == null) || (e.Button != MouseButtons.Left) || Cursor.Current != Cursors.Default)
				return;

			// Hit-tests the release point. InColumn identifies the column whose header was
			// clicked.
			GridHitInfo ghi = view.CalcHitInfo(new Point(e.X, e.Y));

			if (ghi.InColumn)
			{
				GridColumn sourceColumn = ghi.Column;

				int sourceRow = view.FocusedRowHandle;
				if ((sourceRow == GridControl.InvalidRowHandle) ||
				  (view.IsNewItemRow(sourceRow)) ||
				  view.IsGroupRow(sourceRow))
				{
					return;
				}

				// The second grid allows only three fill columns, so it has its own handler.
				if (view == gridViewInspectra) {
					HandleHeaderClickingInspectraMarkers(view, sourceColumn, sourceRow);
					return;
				}
				HandleHeaderClickingLocalMarkers(view, sourceColumn, sourceRow);
			}
		}

		/// <summary>
		/// Reads the clicked column's value from the focused row's wrapper and writes it into every
		/// following data row. For example, focus on row 2 of 8 fills rows 3 to 7. The name,
		/// fundamental, sideband factor and sideband unit columns are not filled.
		/// </summary>
		protected void HandleHeaderClickingLocalMarkers(GridView view, GridColumn column, int refRow)
		{
			MarkerDefinitionForView mdfv = view.GetRow(refRow) as MarkerDefinitionForView;
			if (mdfv == null)
				return;

			object objectToCopy;
			if (column == colActive)
				objectToCopy = mdfv.Active;
			else if (column == colCollapsed)
				objectToCopy = mdfv.Collapsed;
			else if (column == colColor)
				objectToCopy = mdfv.Color;
			else if (column == colFactor)
				objectToCopy = mdfv.Factor;
			else if (column == colHarmonicsBelow)
				objectToCopy = mdfv.HarmonicBelow;
			else if (column == colHarmonicsAbove)
				objectToCopy = mdfv.HarmonicAbove;
			else if (column == colHarmonicsMode)
				objectToCopy = new EnumWithName<MarkerHarmonicsMode>(mdfv.Mode, modeValueRetriever.GetName(mdfv.Mode));
			else if (column == colUnit)
				objectToCopy = new EnumWithName<OrderUnit>(mdfv.OrderUnit, orderUnitValueRetriever.GetName(mdfv.OrderUnit));
			else if (column == colSidebandsOffset)
				objectToCopy = mdfv.SidebandOffset;
			else if (column == colSidebandsCount)
				objectToCopy = mdfv.SidebandCount;
			else return;

			// An exception from SetRowCellValue stops the fill at that row. Rows already written
			// keep the copied value.
			try
			{
				// Rows above the focused row are never changed.
				for (int i = refRow + 1; i < view.DataRowCount; ++i)
				{
					view.SetRowCellValue(i, column, objectToCopy);
				}
			}
			catch (Exception) { } // eg. when last row is not completed.
		}
		/// <summary>
		/// Same downward fill for the second grid, limited to the enabled, collapsed and colour
		/// columns.
		/// </summary>
		protected void HandleHeaderClickingInspectraMarkers(GridView view, GridColumn column, int refRow) {
			MarkerDefinition mdfv = view.GetRow(refRow) as MarkerDefinition;
			if (mdfv == null)
				return;

			object objectToCopy;
			if (column == colEnabledNonLinked)
				objectToCopy = mdfv.Active;
			else if (column == colCollapsedNonLinked)
				objectToCopy = mdfv.Collapsed;
			else if (column == colColorNonLinked)
				objectToCopy = mdfv.Color;
			else return;

			try {
				for (int i = refRow + 1; i < view.DataRowCount; ++i) {
					view.SetRowCellValue(i, column, objectToCopy);
				}
			} catch (Exception) { } // eg. when last row is not completed.
		}

		/// <summary>
		/// True whenever the clipboard offers text in any form. The content is not checked, so a
		/// paste can still fail on individual cells.
		/// </summary>
		public bool CanPaste()
		{
			System.Windows.Forms.IDataObject iData = Clipboard.GetDataObject();

			// Determine if there is any data in the clipboard to paste.
			if (iData == null)
			{
				return false;
			}

			// Not paste all non-text formats
			if (!iData.GetDataPresent(DataFormats.Text))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Resolves whether selected rows or all rows are copied, then calls the single-argument
		/// Copy.
		/// </summary>
		public void Copy(bool bSelectedRows, bool bCopyAllIfNoneSelected)
		{
			// Ctrl+C copies the selected rows. If no data row is selected, it falls back to
			// copying all rows instead of placing empty text on the clipboard.
			if (bCopyAllIfNoneSelected & bSelectedRows)
			{
				bool bSelectedRowsDetected = false;

				// Scans visible rows. The new-item row never counts as a selection.
				for (int i = 0; i < gridViewLocalMarkers.RowCount; ++i)
				{
					int rowHandle = gridViewLocalMarkers.GetVisibleRowHandle(i);
					if (!gridViewLocalMarkers.IsNewItemRow(rowHandle) && gridViewLocalMarkers.IsRowSelected(rowHandle))
					{
						bSelectedRowsDetected = true;
						break;
					}
				}

				if (!bSelectedRowsDetected)
				{
					bSelectedRows = false;
				}
			}

			Copy(bSelectedRows);
		}

		/// <summary>
		/// Writes rows as CRLF-terminated lines of tab-separated fields, in column order. Enum,
		/// colour and channel-value columns are encoded so that Paste can decode them.
		/// </summary>
		public void Copy(bool bSelectedRows)
		{
			GridView view = gridViewLocalMarkers;
			if (view == null)
			{
				return;
			}

			// Closing the editor first commits the value being typed, so it is included in the
			// copy.
			view.CloseEditor();

			ArrayList visibleColumns = new ArrayList();
			for (int i = 0; i < view.Columns.Count; ++i)
			{
				GridColumn col = view.GetVisibleColumn(i);
				if (col != null)
					visibleColumns.Add(col);
			}

			// order columns by VisibleIndex
			List<GridColumn> cols = new List<GridColumn>();
			// Keeps visible columns only, ordered by VisibleIndex. For example, visible indices 0,
			// 1 and 3 give three fields in that order.
			for (int i = 0; i < view.Columns.Count; ++i)
			{
				GridColumn col = view.Columns[i];
				if (col.Visible)
					cols.Add(col);
			}
			cols.Sort(delegate(GridColumn x, GridColumn y) { return x.VisibleIndex.CompareTo(y.VisibleIndex); });

			// Clipboard Data
			System.Text.StringBuilder stringClipboard = new System.Text.StringBuilder();
			// Each index from 0 to DataRowCount - 1 is used directly as a row handle.
			for (int i = 0; i < view.DataRowCount; ++i)
			{
				// must not copy NEW ROW
				if (!view.IsNewItemRow(i))
				{
					if (bSelectedRows == false || view.IsRowSelected(i))
					{
						for (int j = 0; j < cols.Count; ++j)
						{
							GridColumn col = cols[j];
							object cellValueObject = view.GetRowCellValue(i, col);
							// A cell with no value throws here. Copy runs only on complete rows,
							// because the new-item row is skipped above.
							string cellValueString = cellValueObject.ToString();

							// Enum columns are written as integers so Paste can parse them with
							// int.Parse regardless of the display language.
							if (col == colUnit || col == colSidebandUnit || col == colHarmonicsMode)
							{
								EnumWithName<MarkerHarmonicsMode> modeValue = cellValueObject as EnumWithName<MarkerHarmonicsMode>;
								if (modeValue != null)
								{
									// A mode is written as its integer value and read back by
									// Paste with int.Parse.
									cellValueString = ((int)modeValue.Value).ToString();
								}
								else
								{
									EnumWithName<OrderUnit> unitValue = cellValueObject as EnumWithName<OrderUnit>;
									if (unitValue != null)
									{
										cellValueString = ((int)unitValue.Value).ToString();
									}
								}

							}
							else if (col == colColor)
							{
								if (cellValueObject is Color)
								{
									// For example, opaque red is written as -65536, and Paste
									// turns it back into the same colour with Color.FromArgb.
									cellValueString = ((Color)cellValueObject).ToArgb().ToString();
								}
							}
							else if (col == colFundamental || col == colSidebandsOffset)
							{
								DynValueSettings dynValue = cellValueObject as DynValueSettings;
								if (dynValue != null)
								{
									// This text format pairs with
									// DynValueSettings.TryParseForPaste in Paste.
									cellValueString = dynValue.ToStringForCopy();
								}
							}
							// Only the first field is written as the cell object, not
							// cellValueString. If the first visible column were a unit, mode,
							// colour or DynValue column, its converted form would not be used.
							if (j != 0)
								stringClipboard.Append("\t" + cellValueString);
							else
								stringClipboard.Append(cellValueObject);
						}
						// Each row ends with CRLF, which StringReader.ReadLine in Paste splits on.
						stringClipboard.Append("\r\n");
					}
				}
			}

			// Copy data to Clipboard
			try
			{
				// Clipboard access can fail while another process holds it open. A failed copy is
				// dropped silently rather than raising an error in the UI.
				Clipboard.SetDataObject(new DataObject(stringClipboard.ToString()), true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Writes clipboard lines into consecutive rows, starting at the focused row, and adds rows
		/// through the new-item row when the paste runs past the last one. Each cell is converted
		/// by column, reversing the encoding used by Copy.
		/// </summary>
		public void Paste()
		{
			GridView view = gridViewLocalMarkers;
			if (view == null)
			{
				return;
			}

			IDataObject iData = Clipboard.GetDataObject();
			if (iData == null)
				return;

			if (!iData.GetDataPresent(DataFormats.Text))
				return;

			// The clipboard text is one marker per line and one cell per tab, in the same order
			// Copy writes them. Reading stops at the first empty line, so a trailing blank line
			// ends the paste without adding a row.
			StringReader sr = new StringReader((string)iData.GetData(DataFormats.Text));

			// Select the first row for upper left corner
			if (view.FocusedRowHandle == GridControl.InvalidRowHandle)
			{
				// With no row focused, the paste starts at the first row.
				view.MoveFirst();
			}

			// iColOffset is always 0, so the first field of each line goes to the first visible
			// column.
			int iRow = view.FocusedRowHandle;
			int iColOffset = 0;
			List<GridColumn> cols = new List<GridColumn>();
			for (int j = 0; j < view.Columns.Count; j++)
			{
				GridColumn col = view.GetVisibleColumn(iColOffset + j);
				if (col != null)
					cols.Add(col);
			}

			// With no visible column there is nothing to write, and the handler below is never
			// attached.
			if (cols.Count == 0)
				return;
			GridColumn[] visibleColumns = cols.ToArray();
			// This handler is attached only for the length of a paste. Each exit path must detach
			// it: the catch below, the finally block, and the early returns after it is attached.
			// Otherwise ordinary edits would show the paste error prompt.
			view.InvalidValueException += view_InvalidValueException;

			// Resets the paste state so each paste starts fresh: no abort, the first error still
			// to prompt, and no cell written yet.
			bPasteAbort = false;
			bPasteFirstError = true;
			pasteRow = GridControl.InvalidRowHandle;

			// Suppresses repainting until the matching EndUpdate in the finally block.
			view.BeginUpdate();
			try
			{
				// For every line
				for (string strline = sr.ReadLine(); strline != null && strline != string.Empty; strline = sr.ReadLine())
				{
					// If row is New Row - create new with the same params
					if (view.IsNewItemRow(iRow))
						view.AddNewRow();

					// Parse string using \t
					string[] strparts = strline.Split('\t');

					for (int i = 0; i < visibleColumns.Length; i++)
					{
						// Rows that are not marker wrappers get no cell values at all.
						if (view.GetRow(iRow) is MarkerDefinitionForView)
						{
							// This maps a grid column to a clipboard field by its VisibleIndex.
							// Columns past the end of a short line keep their values. For example,
							// a line of 3 fields fills only the columns with visible index 0, 1
							// and 2.
							int ii = visibleColumns[i].VisibleIndex - iColOffset;
							if (ii >= strparts.Length)
								continue;

							// Get value from string
							try
							{
								// remember the position
								pasteRow = iRow;
								pasteColumn = visibleColumns[i];

								// Columns without a special case receive the raw text.
								Object cellValue = strparts[ii];
								if (visibleColumns[i] == colUnit || visibleColumns[i] == colSidebandUnit)
								{
									// Unit and mode cells travel as their integer enum value,
									// matching Copy. They are wrapped again in EnumWithName so the
									// combo editors can show a display name.
									OrderUnit unit = (OrderUnit)int.Parse(strparts[ii]);
									// Text that is not an integer, such as "abc", makes int.Parse
									// throw, which ends the paste in the catch below.
									cellValue = new EnumWithName<OrderUnit>(unit, orderUnitValueRetriever.GetName(unit));
								}
								else if (visibleColumns[i] == colHarmonicsMode)
								{
									MarkerHarmonicsMode harmonicsMode = (MarkerHarmonicsMode)int.Parse(strparts[ii]);
									cellValue = new EnumWithName<MarkerHarmonicsMode>(harmonicsMode, modeValueRetriever.GetName(harmonicsMode));
								}
								else if (visibleColumns[i] == colColor)
								{
									// Colours travel as a signed ARGB integer, matching Copy. For
									// example, opaque white is written as -1 and read back as
									// Color.FromArgb(-1).
									cellValue = Color.FromArgb(Int32.Parse(strparts[ii]));
								}
								else if (visibleColumns[i] == colSidebandsOffset || visibleColumns[i] == colFundamental)
								{
									// The channel-value columns use the parser that matches
									// ToStringForCopy in Copy.
									cellValue = DynValueSettings.TryParseForPaste(strparts[ii]);
								}

								// Writing the value can raise InvalidValueException, which
								// view_InvalidValueException handles.
								view.SetRowCellValue(iRow, visibleColumns[i], cellValue);
							}
							catch (Exception)
							{
								// The finally block still runs after this return, so focus is
								// restored and the update ends.
								view.InvalidValueException -= view_InvalidValueException;
								return;
							}
							// bPasteAbort is set by view_InvalidValueException when the user
							// answers Yes. Checking it here and after the row loop stops the paste
							// at the next cell.
							if (bPasteAbort == true)
								break;
						}
					}



					// Also ends the outer line loop after the user chose to stop.
					if (bPasteAbort == true)
						break;

					// Move next row
					view.MoveNext();

					// Stop when last line is readed
					iRow = view.FocusedRowHandle;
					// An invalid handle after MoveNext means there is no further row to move to,
					// so the remaining lines are dropped.
					if (iRow == GridControl.InvalidRowHandle)
						break;
				} // For every line
			}
			finally
			{
				// Detaching here covers every path out of the try block.
				view.InvalidValueException -= view_InvalidValueException;

				pasteColumn = null;

				// Force the data source to update itself
				// This is not performed on EndUpdate, 
				// It should fix the source gridview update after paste
				gridControlLocalMarkers.RefreshDataSource();

				// Restore position
				view.FocusedRowHandle = pasteRow;
				// Matches the BeginUpdate before the try block, so the grid repaints once after
				// all writes.
				view.EndUpdate();
			}
		}


		/// <summary>
		/// Handles a value the grid rejects during a paste.
		/// </summary>
		void view_InvalidValueException(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
		{
			// Only the first invalid value of a paste prompts the user. Later invalid values are
			// ignored without a message, so the user is asked at most once per paste.
			if (bPasteFirstError)
			{
				bPasteFirstError = false;
				if (pasteColumn != null)
				{
					// The grid is in BeginUpdate during a paste. Ending the update before the
					// message box lets the grid repaint behind it, and BeginUpdate afterwards
					// restores the state Paste expects.
					gridControlLocalMarkers.EndUpdate();

					// Show error and propose Abort
					string newcell = (pasteRow < 0 ? Resources.NewRow : pasteRow.ToString());
					// A negative row handle, such as the new-item row, is shown as the new-row
					// text. Any other handle is shown as its number.
					string message = string.Format(Resources.SignalGridPasteError, pasteColumn.Caption, newcell,
													e.Value != null ? e.Value.ToString() : "NULL", e.ErrorText);

					// Answering Yes aborts the paste, and No carries on.
					bPasteAbort = MessageBox.Show(this, message, String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes;

					gridControlLocalMarkers.BeginUpdate();
				}
			}
			// Ignore stops the grid from showing its own error and keeping the editor open, so the
			// paste loop can continue or abort on its own terms.
			e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.Ignore;
		}
		#endregion

		/// <summary>
		/// Orders the rows by their fundamental values and binds the grid to the sorted list.
		/// </summary>
		private void SortFundamental()
		{
			BindingList<MarkerDefinitionForView> source = gridControlLocalMarkers.DataSource as BindingList<MarkerDefinitionForView>;
			if (source != null)
			{
				List<MarkerDefinitionForView> list = new List<MarkerDefinitionForView>(source);
				// Sorting replaces the data source with a new list, so the grid rebinds to the
				// sorted rows.
				list.Sort(delegate(MarkerDefinitionForView x, MarkerDefinitionForView y) { return x.Freq.CompareTo(y.Freq); });
				// List.Sort is not stable, so rows with equal fundamentals may change their
				// relative order.
				gridControlLocalMarkers.DataSource = new BindingList<MarkerDefinitionForView>(list);
			}
		}

		/// <summary>
		/// Updates both collapsed columns as soon as the box changes, before anything is saved.
		/// </summary>
		private void cbEnableCollapsedMarkers_CheckedChanged(object sender, EventArgs e)
		{
			colCollapsed.Visible = cbEnableCollapsedMarkers.Checked;
			this.colCollapsedNonLinked.Visible = cbEnableCollapsedMarkers.Checked;
		}
		/// <summary>
		/// Guards nudTrackingWidth_ValueChanged against the re-entry caused by its own assignment.
		/// </summary>
		bool bSkip;

		/// <summary>
		/// Rounds the tracking width down to an even number each time the value changes.
		/// </summary>
		private void nudTrackingWidth_ValueChanged(object sender, EventArgs e)
		{
			if (bSkip) return;

			bSkip = true;
			// The tracking width is rounded down to an even number. For example, 13 becomes 12.
			// bSkip stops the assignment from re-entering this handler. Minimum 2 and increment 2
			// keep the spinner on even values.
			this.nudTrackingWidth.Value = (int) (this.nudTrackingWidth.Value / 2) * 2;
			bSkip = false;
		}

		/// <summary>
		/// Updates the enabled state of the fundamental tracking controls whenever their enable box
		/// changes.
		/// </summary>
		private void ckEnableTrackingMarkerFundamental_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateTrackingMarkerVisibility();
		}

		/// <summary>
		/// Every control in the fundamental tracking group except the enable box follows that box,
		/// so unchecking it disables the whole group.
		/// </summary>
		private void UpdateTrackingMarkerVisibility()
		{
			foreach (Control c in this.gbFundamentalTrackingMarker.Controls)
			{
				if (c != this.ckEnableTrackingMarkerFundamental)
				{
					c.Enabled = ckEnableTrackingMarkerFundamental.Checked;
				}
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer components are disposed only during managed disposal.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlMarkers));
			this.markerZone = new System.Windows.Forms.GroupBox();
			this.cbShowSidebandLabels = new System.Windows.Forms.CheckBox();
			this.cbHideFrontMarkers = new System.Windows.Forms.CheckBox();
			this.cbBoldSidebands = new System.Windows.Forms.CheckBox();
			this.cbHideMarkerDots = new System.Windows.Forms.CheckBox();
			this.connectMarkerDotsCheckbox = new System.Windows.Forms.CheckBox();
			this.cbBoldHarmonic = new System.Windows.Forms.CheckBox();
			this.cbFactoredLabeling = new System.Windows.Forms.CheckBox();
			this.cbBoldFundamental = new System.Windows.Forms.CheckBox();
			this.comboFundamental = new System.Windows.Forms.ComboBox();
			this.lbBold = new System.Windows.Forms.Label();
			this.comboHarmonic = new System.Windows.Forms.ComboBox();
			this.lbSidebands = new System.Windows.Forms.Label();
			this.comboSidebands = new System.Windows.Forms.ComboBox();
			this.lbHarmonic = new System.Windows.Forms.Label();
			this.lbFundamental = new System.Windows.Forms.Label();
			this.tabControl = new Crownwood.DotNetMagic.Controls.TabControl();
			this.tabInteractive = new Crownwood.DotNetMagic.Controls.TabPage();
			this.generalZone = new System.Windows.Forms.GroupBox();
			this.cbShowMarkerLabel = new System.Windows.Forms.CheckBox();
			this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
			this.labelMarkerColor = new System.Windows.Forms.Label();
			this.btnColorMarkers = new qualelia.View.Utility.ButtonColorEdit();
			this.sidebandMarkersZone = new System.Windows.Forms.GroupBox();
			this.nudSidebandFactor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.cbShowSidebands = new System.Windows.Forms.CheckBox();
			this.textBoxOffset = new System.Windows.Forms.TextBox();
			this.labelSidebandOffsetMarker = new System.Windows.Forms.Label();
			this.numericUpDownSidebandCountMarkers = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.labelSidebandCountMarker = new System.Windows.Forms.Label();
			this.harmonicMarkersZone = new System.Windows.Forms.GroupBox();
			this.cbShowHarmonics = new System.Windows.Forms.CheckBox();
			this.cbShowHarmonicLabels = new System.Windows.Forms.CheckBox();
			this.labelHarmonicAboveMarkers = new System.Windows.Forms.Label();
			this.labelHarmonicBelowMarkers = new System.Windows.Forms.Label();
			this.numericUpDownAboveHarmMarkers = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.numericUpDownBelowHarmMarkers = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.tabConfiguredMarkers = new Crownwood.DotNetMagic.Controls.TabPage();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.gbInspectraMarkers = new System.Windows.Forms.GroupBox();
			this.lbNoInspectra = new System.Windows.Forms.Label();
			this.gridControlInspectra = new DevExpress.XtraGrid.GridControl();
			this.gridViewInspectra = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colFundamentalNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colColorNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colComparisonNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colEnabledNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCollapsedNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colMarkerNumberNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colMarkerNameNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colLinkedGrouping = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colInspectraModule = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemSpinEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.repositoryItemComboBox3 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.gbLocalMarkers = new System.Windows.Forms.GroupBox();
			this.gridControlLocalMarkers = new DevExpress.XtraGrid.GridControl();
			this.gridViewLocalMarkers = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
			this.gridBand3 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
			this.colName = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.colFundamental = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colFactor = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colUnit = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
			this.colHarmonicsBelow = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colHarmonicsAbove = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colHarmonicsMode = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.repositoryItemComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.gridBand2 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
			this.colSidebandsOffset = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colSidebandOffsetFactor = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colSidebandsCount = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colSidebandUnit = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.gridBand4 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
			this.colColor = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colActive = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.colCollapsed = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
			this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.repositoryItemSpinEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbShowFactorInMarkerLabel = new System.Windows.Forms.CheckBox();
			this.cbShowXValueInMarkerLabel = new System.Windows.Forms.CheckBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.cbEnableCollapsedMarkers = new System.Windows.Forms.CheckBox();
			this.tabTrackingMarker = new Crownwood.DotNetMagic.Controls.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.ckShowTrackingHarmonics = new System.Windows.Forms.CheckBox();
			this.ckShowTrackingHarmonicLabels = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnTrackingMarkerColor = new qualelia.View.Utility.ButtonColorEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.nudNbFractionalTrackingMarker = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.nudNbAboveTrackingMarkers = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.gbFundamentalTrackingMarker = new System.Windows.Forms.GroupBox();
			this.ckEnableTrackingMarkerFundamental = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.ckShowTrackingFundamentalHarmonics = new System.Windows.Forms.CheckBox();
			this.btnTrackingMarkerFundamentalColor = new qualelia.View.Utility.ButtonColorEdit();
			this.nudOrderOfTrackingMarker = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.ckShowTrackingFundamentalHarmonicLabels = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.nudNbAboveTrackingMarkerFundamental = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.nudNbFractionalTrackingMarkerFundamental = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.nudTrackingWidth = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.ckShowTrackingMarkerLabel = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.offsetErrorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.markerZone.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabInteractive.SuspendLayout();
			this.generalZone.SuspendLayout();
			this.sidebandMarkersZone.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSidebandFactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSidebandCountMarkers)).BeginInit();
			this.harmonicMarkersZone.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAboveHarmMarkers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBelowHarmMarkers)).BeginInit();
			this.tabConfiguredMarkers.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.gbInspectraMarkers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlInspectra)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewInspectra)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox3)).BeginInit();
			this.gbLocalMarkers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlLocalMarkers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewLocalMarkers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit4)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.tabTrackingMarker.SuspendLayout();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNbFractionalTrackingMarker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNbAboveTrackingMarkers)).BeginInit();
			this.gbFundamentalTrackingMarker.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudOrderOfTrackingMarker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNbAboveTrackingMarkerFundamental)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNbFractionalTrackingMarkerFundamental)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudTrackingWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetErrorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// markerZone
			// 
			resources.ApplyResources(this.markerZone, "markerZone");
			this.markerZone.Controls.Add(this.cbShowSidebandLabels);
			this.markerZone.Controls.Add(this.cbHideFrontMarkers);
			this.markerZone.Controls.Add(this.cbBoldSidebands);
			this.markerZone.Controls.Add(this.cbHideMarkerDots);
			this.markerZone.Controls.Add(this.connectMarkerDotsCheckbox);
			this.markerZone.Controls.Add(this.cbBoldHarmonic);
			this.markerZone.Controls.Add(this.cbFactoredLabeling);
			this.markerZone.Controls.Add(this.cbBoldFundamental);
			this.markerZone.Controls.Add(this.comboFundamental);
			this.markerZone.Controls.Add(this.lbBold);
			this.markerZone.Controls.Add(this.comboHarmonic);
			this.markerZone.Controls.Add(this.lbSidebands);
			this.markerZone.Controls.Add(this.comboSidebands);
			this.markerZone.Controls.Add(this.lbHarmonic);
			this.markerZone.Controls.Add(this.lbFundamental);
			this.markerZone.Name = "markerZone";
			this.markerZone.TabStop = false;
			// 
			// cbShowSidebandLabels
			// 
			resources.ApplyResources(this.cbShowSidebandLabels, "cbShowSidebandLabels");
			this.cbShowSidebandLabels.Name = "cbShowSidebandLabels";
			this.cbShowSidebandLabels.UseVisualStyleBackColor = true;
			// 
			// cbHideFrontMarkers
			// 
			resources.ApplyResources(this.cbHideFrontMarkers, "cbHideFrontMarkers");
			this.cbHideFrontMarkers.Name = "cbHideFrontMarkers";
			this.cbHideFrontMarkers.UseVisualStyleBackColor = true;
			// 
			// cbBoldSidebands
			// 
			resources.ApplyResources(this.cbBoldSidebands, "cbBoldSidebands");
			this.cbBoldSidebands.Name = "cbBoldSidebands";
			this.cbBoldSidebands.UseVisualStyleBackColor = true;
			// 
			// cbHideMarkerDots
			// 
			resources.ApplyResources(this.cbHideMarkerDots, "cbHideMarkerDots");
			this.cbHideMarkerDots.Name = "cbHideMarkerDots";
			this.cbHideMarkerDots.UseVisualStyleBackColor = true;
			// 
			// connectMarkerDotsCheckbox
			// 
			resources.ApplyResources(this.connectMarkerDotsCheckbox, "connectMarkerDotsCheckbox");
			this.connectMarkerDotsCheckbox.Name = "connectMarkerDotsCheckbox";
			this.connectMarkerDotsCheckbox.UseVisualStyleBackColor = true;
			// 
			// cbBoldHarmonic
			// 
			resources.ApplyResources(this.cbBoldHarmonic, "cbBoldHarmonic");
			this.cbBoldHarmonic.Name = "cbBoldHarmonic";
			this.cbBoldHarmonic.UseVisualStyleBackColor = true;
			// 
			// cbFactoredLabeling
			// 
			resources.ApplyResources(this.cbFactoredLabeling, "cbFactoredLabeling");
			this.cbFactoredLabeling.Name = "cbFactoredLabeling";
			this.cbFactoredLabeling.UseVisualStyleBackColor = true;
			// 
			// cbBoldFundamental
			// 
			resources.ApplyResources(this.cbBoldFundamental, "cbBoldFundamental");
			this.cbBoldFundamental.Name = "cbBoldFundamental";
			this.cbBoldFundamental.UseVisualStyleBackColor = true;
			// 
			// comboFundamental
			// 
			this.comboFundamental.FormattingEnabled = true;
			resources.ApplyResources(this.comboFundamental, "comboFundamental");
			this.comboFundamental.Name = "comboFundamental";
			// 
			// lbBold
			// 
			resources.ApplyResources(this.lbBold, "lbBold");
			this.lbBold.Name = "lbBold";
			// 
			// comboHarmonic
			// 
			this.comboHarmonic.FormattingEnabled = true;
			resources.ApplyResources(this.comboHarmonic, "comboHarmonic");
			this.comboHarmonic.Name = "comboHarmonic";
			// 
			// lbSidebands
			// 
			resources.ApplyResources(this.lbSidebands, "lbSidebands");
			this.lbSidebands.Name = "lbSidebands";
			// 
			// comboSidebands
			// 
			this.comboSidebands.FormattingEnabled = true;
			resources.ApplyResources(this.comboSidebands, "comboSidebands");
			this.comboSidebands.Name = "comboSidebands";
			// 
			// lbHarmonic
			// 
			resources.ApplyResources(this.lbHarmonic, "lbHarmonic");
			this.lbHarmonic.Name = "lbHarmonic";
			// 
			// lbFundamental
			// 
			resources.ApplyResources(this.lbFundamental, "lbFundamental");
			this.lbFundamental.Name = "lbFundamental";
			// 
			// tabControl
			// 
			this.tabControl.AllowCtrlTab = false;
			this.tabControl.AllowDragReorder = false;
			this.tabControl.AllowDrop = false;
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
			this.tabControl.MediaPlayerDockSides = false;
			this.tabControl.Name = "tabControl";
			this.tabControl.OfficeDockSides = false;
			this.tabControl.SelectedIndex = 1;
			this.tabControl.ShowArrows = false;
			this.tabControl.ShowClose = false;
			this.tabControl.ShowDropSelect = false;
			this.tabControl.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007;
			this.tabControl.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
            this.tabInteractive,
            this.tabConfiguredMarkers,
            this.tabTrackingMarker});
			this.tabControl.TextTips = true;
			// 
			// tabInteractive
			// 
			this.tabInteractive.BackColor = System.Drawing.SystemColors.Control;
			this.tabInteractive.Controls.Add(this.generalZone);
			this.tabInteractive.Controls.Add(this.sidebandMarkersZone);
			this.tabInteractive.Controls.Add(this.harmonicMarkersZone);
			this.tabInteractive.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabInteractive.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabInteractive.InactiveTextColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.tabInteractive, "tabInteractive");
			this.tabInteractive.Name = "tabInteractive";
			this.tabInteractive.SelectBackColor = System.Drawing.Color.Empty;
			this.tabInteractive.Selected = false;
			this.tabInteractive.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabInteractive.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// generalZone
			// 
			resources.ApplyResources(this.generalZone, "generalZone");
			this.generalZone.Controls.Add(this.cbShowMarkerLabel);
			this.generalZone.Controls.Add(this.checkBoxEnabled);
			this.generalZone.Controls.Add(this.labelMarkerColor);
			this.generalZone.Controls.Add(this.btnColorMarkers);
			this.generalZone.Name = "generalZone";
			this.generalZone.TabStop = false;
			// 
			// cbShowMarkerLabel
			// 
			resources.ApplyResources(this.cbShowMarkerLabel, "cbShowMarkerLabel");
			this.cbShowMarkerLabel.Name = "cbShowMarkerLabel";
			this.cbShowMarkerLabel.UseVisualStyleBackColor = true;
			// 
			// checkBoxEnabled
			// 
			resources.ApplyResources(this.checkBoxEnabled, "checkBoxEnabled");
			this.checkBoxEnabled.Name = "checkBoxEnabled";
			this.checkBoxEnabled.UseVisualStyleBackColor = true;
			// 
			// labelMarkerColor
			// 
			resources.ApplyResources(this.labelMarkerColor, "labelMarkerColor");
			this.labelMarkerColor.Name = "labelMarkerColor";
			// 
			// btnColorMarkers
			// 
			this.btnColorMarkers.AllowTransparant = false;
			this.btnColorMarkers.ColorDialog = null;
			this.btnColorMarkers.DifferentColors = false;
			resources.ApplyResources(this.btnColorMarkers, "btnColorMarkers");
			this.btnColorMarkers.Name = "btnColorMarkers";
			this.btnColorMarkers.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.btnColorMarkers.UseVisualStyleBackColor = true;
			// 
			// sidebandMarkersZone
			// 
			resources.ApplyResources(this.sidebandMarkersZone, "sidebandMarkersZone");
			this.sidebandMarkersZone.Controls.Add(this.nudSidebandFactor);
			this.sidebandMarkersZone.Controls.Add(this.label1);
			this.sidebandMarkersZone.Controls.Add(this.cbShowSidebands);
			this.sidebandMarkersZone.Controls.Add(this.textBoxOffset);
			this.sidebandMarkersZone.Controls.Add(this.labelSidebandOffsetMarker);
			this.sidebandMarkersZone.Controls.Add(this.numericUpDownSidebandCountMarkers);
			this.sidebandMarkersZone.Controls.Add(this.labelSidebandCountMarker);
			this.sidebandMarkersZone.Name = "sidebandMarkersZone";
			this.sidebandMarkersZone.TabStop = false;
			// 
			// nudSidebandFactor
			// 
			resources.ApplyResources(this.nudSidebandFactor, "nudSidebandFactor");
			this.nudSidebandFactor.Name = "nudSidebandFactor";
			this.nudSidebandFactor.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbShowSidebands
			// 
			resources.ApplyResources(this.cbShowSidebands, "cbShowSidebands");
			this.cbShowSidebands.Name = "cbShowSidebands";
			this.cbShowSidebands.UseVisualStyleBackColor = true;
			// 
			// textBoxOffset
			// 
			resources.ApplyResources(this.textBoxOffset, "textBoxOffset");
			this.textBoxOffset.Name = "textBoxOffset";
			// 
			// labelSidebandOffsetMarker
			// 
			resources.ApplyResources(this.labelSidebandOffsetMarker, "labelSidebandOffsetMarker");
			this.labelSidebandOffsetMarker.Name = "labelSidebandOffsetMarker";
			// 
			// numericUpDownSidebandCountMarkers
			// 
			resources.ApplyResources(this.numericUpDownSidebandCountMarkers, "numericUpDownSidebandCountMarkers");
			this.numericUpDownSidebandCountMarkers.Name = "numericUpDownSidebandCountMarkers";
			this.numericUpDownSidebandCountMarkers.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// labelSidebandCountMarker
			// 
			resources.ApplyResources(this.labelSidebandCountMarker, "labelSidebandCountMarker");
			this.labelSidebandCountMarker.Name = "labelSidebandCountMarker";
			// 
			// harmonicMarkersZone
			// 
			resources.ApplyResources(this.harmonicMarkersZone, "harmonicMarkersZone");
			this.harmonicMarkersZone.Controls.Add(this.cbShowHarmonics);
			this.harmonicMarkersZone.Controls.Add(this.cbShowHarmonicLabels);
			this.harmonicMarkersZone.Controls.Add(this.labelHarmonicAboveMarkers);
			this.harmonicMarkersZone.Controls.Add(this.labelHarmonicBelowMarkers);
			this.harmonicMarkersZone.Controls.Add(this.numericUpDownAboveHarmMarkers);
			this.harmonicMarkersZone.Controls.Add(this.numericUpDownBelowHarmMarkers);
			this.harmonicMarkersZone.Name = "harmonicMarkersZone";
			this.harmonicMarkersZone.TabStop = false;
			// 
			// cbShowHarmonics
			// 
			resources.ApplyResources(this.cbShowHarmonics, "cbShowHarmonics");
			this.cbShowHarmonics.Name = "cbShowHarmonics";
			this.cbShowHarmonics.UseVisualStyleBackColor = true;
			// 
			// cbShowHarmonicLabels
			// 
			resources.ApplyResources(this.cbShowHarmonicLabels, "cbShowHarmonicLabels");
			this.cbShowHarmonicLabels.Name = "cbShowHarmonicLabels";
			this.cbShowHarmonicLabels.UseVisualStyleBackColor = true;
			// 
			// labelHarmonicAboveMarkers
			// 
			resources.ApplyResources(this.labelHarmonicAboveMarkers, "labelHarmonicAboveMarkers");
			this.labelHarmonicAboveMarkers.Name = "labelHarmonicAboveMarkers";
			// 
			// labelHarmonicBelowMarkers
			// 
			resources.ApplyResources(this.labelHarmonicBelowMarkers, "labelHarmonicBelowMarkers");
			this.labelHarmonicBelowMarkers.Name = "labelHarmonicBelowMarkers";
			// 
			// numericUpDownAboveHarmMarkers
			// 
			resources.ApplyResources(this.numericUpDownAboveHarmMarkers, "numericUpDownAboveHarmMarkers");
			this.numericUpDownAboveHarmMarkers.Name = "numericUpDownAboveHarmMarkers";
			this.numericUpDownAboveHarmMarkers.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// numericUpDownBelowHarmMarkers
			// 
			resources.ApplyResources(this.numericUpDownBelowHarmMarkers, "numericUpDownBelowHarmMarkers");
			this.numericUpDownBelowHarmMarkers.Name = "numericUpDownBelowHarmMarkers";
			this.numericUpDownBelowHarmMarkers.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// tabConfiguredMarkers
			// 
			this.tabConfiguredMarkers.BackColor = System.Drawing.SystemColors.Control;
			this.tabConfiguredMarkers.Controls.Add(this.tableLayoutPanel1);
			this.tabConfiguredMarkers.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabConfiguredMarkers.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabConfiguredMarkers.InactiveTextColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.tabConfiguredMarkers, "tabConfiguredMarkers");
			this.tabConfiguredMarkers.Name = "tabConfiguredMarkers";
			this.tabConfiguredMarkers.SelectBackColor = System.Drawing.Color.Empty;
			this.tabConfiguredMarkers.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabConfiguredMarkers.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.gbInspectraMarkers, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.gbLocalMarkers, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// gbInspectraMarkers
			// 
			resources.ApplyResources(this.gbInspectraMarkers, "gbInspectraMarkers");
			this.gbInspectraMarkers.Controls.Add(this.lbNoInspectra);
			this.gbInspectraMarkers.Controls.Add(this.gridControlInspectra);
			this.gbInspectraMarkers.Name = "gbInspectraMarkers";
			this.gbInspectraMarkers.TabStop = false;
			// 
			// lbNoInspectra
			// 
			resources.ApplyResources(this.lbNoInspectra, "lbNoInspectra");
			this.lbNoInspectra.Name = "lbNoInspectra";
			// 
			// gridControlInspectra
			// 
			resources.ApplyResources(this.gridControlInspectra, "gridControlInspectra");
			this.gridControlInspectra.MainView = this.gridViewInspectra;
			this.gridControlInspectra.Name = "gridControlInspectra";
			this.gridControlInspectra.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemSpinEdit3,
            this.repositoryItemTextEdit2,
            this.repositoryItemComboBox3});
            this.gridControlInspectra.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewInspectra});
			// 
			// gridViewInspectra
			// 
			this.gridViewInspectra.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFundamentalNonLinked,
            this.colColorNonLinked,
            this.colComparisonNonLinked,
            this.colEnabledNonLinked,
            this.colCollapsedNonLinked,
            this.colMarkerNumberNonLinked,
            this.colMarkerNameNonLinked,
            this.colLinkedGrouping,
            this.colInspectraModule});
			this.gridViewInspectra.GridControl = this.gridControlInspectra;
			this.gridViewInspectra.GroupCount = 2;
			this.gridViewInspectra.Name = "gridViewInspectra";
			this.gridViewInspectra.OptionsBehavior.AutoPopulateColumns = false;
			this.gridViewInspectra.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewInspectra.OptionsCustomization.AllowFilter = false;
			this.gridViewInspectra.OptionsCustomization.AllowGroup = false;
			this.gridViewInspectra.OptionsCustomization.AllowSort = false;
			this.gridViewInspectra.OptionsDetail.AllowZoomDetail = false;
			this.gridViewInspectra.OptionsDetail.EnableMasterViewMode = false;
			this.gridViewInspectra.OptionsDetail.ShowDetailTabs = false;
			this.gridViewInspectra.OptionsDetail.SmartDetailExpand = false;
			this.gridViewInspectra.OptionsFilter.AllowColumnMRUFilterList = false;
			this.gridViewInspectra.OptionsFilter.AllowFilterEditor = false;
			this.gridViewInspectra.OptionsFilter.AllowMRUFilterList = false;
			this.gridViewInspectra.OptionsHint.ShowCellHints = false;
			this.gridViewInspectra.OptionsHint.ShowColumnHeaderHints = false;
			this.gridViewInspectra.OptionsMenu.EnableColumnMenu = false;
			this.gridViewInspectra.OptionsMenu.EnableFooterMenu = false;
			this.gridViewInspectra.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridViewInspectra.OptionsView.ShowGroupPanel = false;
			this.gridViewInspectra.OptionsView.ShowIndicator = false;
			this.gridViewInspectra.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colInspectraModule, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colLinkedGrouping, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colComparisonNonLinked, DevExpress.Data.ColumnSortOrder.Ascending)});
			// 
			// colFundamentalNonLinked
			// 
			resources.ApplyResources(this.colFundamentalNonLinked, "colFundamentalNonLinked");
			this.colFundamentalNonLinked.FieldName = "Freq";
			this.colFundamentalNonLinked.Name = "colFundamentalNonLinked";
			// 
			// colColorNonLinked
			// 
			resources.ApplyResources(this.colColorNonLinked, "colColorNonLinked");
			this.colColorNonLinked.FieldName = "Color";
			this.colColorNonLinked.Name = "colColorNonLinked";
			// 
			// colComparisonNonLinked
			// 
			resources.ApplyResources(this.colComparisonNonLinked, "colComparisonNonLinked");
			this.colComparisonNonLinked.FieldName = "ComparisonObjectForSorting";
			this.colComparisonNonLinked.Name = "colComparisonNonLinked";
			this.colComparisonNonLinked.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
			this.colComparisonNonLinked.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
			// 
			// colEnabledNonLinked
			// 
			resources.ApplyResources(this.colEnabledNonLinked, "colEnabledNonLinked");
			this.colEnabledNonLinked.FieldName = "Active";
			this.colEnabledNonLinked.Name = "colEnabledNonLinked";
			// 
			// colCollapsedNonLinked
			// 
			resources.ApplyResources(this.colCollapsedNonLinked, "colCollapsedNonLinked");
			this.colCollapsedNonLinked.FieldName = "Collapsed";
			this.colCollapsedNonLinked.Name = "colCollapsedNonLinked";
			// 
			// colMarkerNumberNonLinked
			// 
			this.colMarkerNumberNonLinked.AppearanceCell.Options.UseTextOptions = true;
			this.colMarkerNumberNonLinked.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colMarkerNumberNonLinked, "colMarkerNumberNonLinked");
			this.colMarkerNumberNonLinked.FieldName = "MarkerNumber";
			this.colMarkerNumberNonLinked.Name = "colMarkerNumberNonLinked";
			// 
			// colMarkerNameNonLinked
			// 
			resources.ApplyResources(this.colMarkerNameNonLinked, "colMarkerNameNonLinked");
			this.colMarkerNameNonLinked.FieldName = "Name";
			this.colMarkerNameNonLinked.Name = "colMarkerNameNonLinked";
			// 
			// colLinkedGrouping
			// 
			resources.ApplyResources(this.colLinkedGrouping, "colLinkedGrouping");
			this.colLinkedGrouping.FieldName = "InspectraLinkedType";
			this.colLinkedGrouping.Name = "colLinkedGrouping";
			// 
			// colInspectraModule
			// 
			resources.ApplyResources(this.colInspectraModule, "colInspectraModule");
			this.colInspectraModule.FieldName = "CurveGuid";
			this.colInspectraModule.Name = "colInspectraModule";
			// 
			// repositoryItemSpinEdit3
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit3, "repositoryItemSpinEdit3");
            this.repositoryItemSpinEdit3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit3.Name = "repositoryItemSpinEdit3";
			// 
			// repositoryItemTextEdit2
			// 
			resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
			this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
			// 
			// repositoryItemComboBox3
			// 
			resources.ApplyResources(this.repositoryItemComboBox3, "repositoryItemComboBox3");
            this.repositoryItemComboBox3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox3.Buttons")))});
			this.repositoryItemComboBox3.Name = "repositoryItemComboBox3";
			// 
			// gbLocalMarkers
			// 
			resources.ApplyResources(this.gbLocalMarkers, "gbLocalMarkers");
			this.gbLocalMarkers.Controls.Add(this.gridControlLocalMarkers);
			this.gbLocalMarkers.Name = "gbLocalMarkers";
			this.gbLocalMarkers.TabStop = false;
			// 
			// gridControlLocalMarkers
			// 
			resources.ApplyResources(this.gridControlLocalMarkers, "gridControlLocalMarkers");
			this.gridControlLocalMarkers.MainView = this.gridViewLocalMarkers;
			this.gridControlLocalMarkers.Name = "gridControlLocalMarkers";
			this.gridControlLocalMarkers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1,
            this.repositoryItemTextEdit1,
            this.repositoryItemSpinEdit1,
            this.repositoryItemSpinEdit2,
            this.repositoryItemComboBox2,
            this.repositoryItemSpinEdit4});
            this.gridControlLocalMarkers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewLocalMarkers});
			// 
			// gridViewLocalMarkers
			// 
			this.gridViewLocalMarkers.Appearance.Row.Options.UseTextOptions = true;
			this.gridViewLocalMarkers.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.gridViewLocalMarkers.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand3,
            this.gridBand1,
            this.gridBand2,
            this.gridBand4});
			this.gridViewLocalMarkers.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] {
            this.colHarmonicsBelow,
            this.colHarmonicsAbove,
            this.colFundamental,
            this.colName,
            this.colFactor,
            this.colUnit,
            this.colSidebandsCount,
            this.colSidebandsOffset,
            this.colSidebandOffsetFactor,
            this.colSidebandUnit,
            this.colHarmonicsMode,
            this.colActive,
            this.colColor,
            this.colCollapsed});
			this.gridViewLocalMarkers.GridControl = this.gridControlLocalMarkers;
			this.gridViewLocalMarkers.IndicatorWidth = 15;
			this.gridViewLocalMarkers.Name = "gridViewLocalMarkers";
			this.gridViewLocalMarkers.OptionsBehavior.AutoPopulateColumns = false;
			this.gridViewLocalMarkers.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewLocalMarkers.OptionsCustomization.AllowFilter = false;
			this.gridViewLocalMarkers.OptionsCustomization.AllowGroup = false;
			this.gridViewLocalMarkers.OptionsCustomization.AllowSort = false;
			this.gridViewLocalMarkers.OptionsCustomization.ShowBandsInCustomizationForm = false;
			this.gridViewLocalMarkers.OptionsDetail.AllowZoomDetail = false;
			this.gridViewLocalMarkers.OptionsDetail.EnableMasterViewMode = false;
			this.gridViewLocalMarkers.OptionsDetail.ShowDetailTabs = false;
			this.gridViewLocalMarkers.OptionsDetail.SmartDetailExpand = false;
			this.gridViewLocalMarkers.OptionsFilter.AllowColumnMRUFilterList = false;
			this.gridViewLocalMarkers.OptionsFilter.AllowFilterEditor = false;
			this.gridViewLocalMarkers.OptionsFilter.AllowMRUFilterList = false;
			this.gridViewLocalMarkers.OptionsHint.ShowBandHeaderHints = false;
			this.gridViewLocalMarkers.OptionsHint.ShowCellHints = false;
			this.gridViewLocalMarkers.OptionsHint.ShowColumnHeaderHints = false;
			this.gridViewLocalMarkers.OptionsMenu.EnableColumnMenu = false;
			this.gridViewLocalMarkers.OptionsMenu.EnableFooterMenu = false;
			this.gridViewLocalMarkers.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridViewLocalMarkers.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			this.gridViewLocalMarkers.OptionsView.RowAutoHeight = true;
			this.gridViewLocalMarkers.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridViewLocalMarkers.OptionsView.ShowGroupPanel = false;
			// 
			// gridBand3
			// 
			this.gridBand3.Columns.Add(this.colName);
			this.gridBand3.Columns.Add(this.colFundamental);
			this.gridBand3.Columns.Add(this.colFactor);
			this.gridBand3.Columns.Add(this.colUnit);
			resources.ApplyResources(this.gridBand3, "gridBand3");
			this.gridBand3.OptionsBand.AllowMove = false;
			this.gridBand3.VisibleIndex = 0;
			// 
			// colName
			// 
			resources.ApplyResources(this.colName, "colName");
			this.colName.ColumnEdit = this.repositoryItemTextEdit1;
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			// 
			// repositoryItemTextEdit1
			// 
			resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// colFundamental
			// 
			resources.ApplyResources(this.colFundamental, "colFundamental");
			this.colFundamental.FieldName = "Freq";
			this.colFundamental.Name = "colFundamental";
			// 
			// colFactor
			// 
			resources.ApplyResources(this.colFactor, "colFactor");
			this.colFactor.FieldName = "Factor";
			this.colFactor.Name = "colFactor";
			// 
			// colUnit
			// 
			resources.ApplyResources(this.colUnit, "colUnit");
			this.colUnit.ColumnEdit = this.repositoryItemComboBox1;
			this.colUnit.FieldName = "EnumWithNameOrderUnit";
			this.colUnit.Name = "colUnit";
			// 
			// repositoryItemComboBox1
			// 
			resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons")))});
			this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
			// 
			// gridBand1
			// 
			resources.ApplyResources(this.gridBand1, "gridBand1");
			this.gridBand1.Columns.Add(this.colHarmonicsBelow);
			this.gridBand1.Columns.Add(this.colHarmonicsAbove);
			this.gridBand1.Columns.Add(this.colHarmonicsMode);
			this.gridBand1.OptionsBand.AllowMove = false;
			this.gridBand1.VisibleIndex = 1;
			// 
			// colHarmonicsBelow
			// 
			resources.ApplyResources(this.colHarmonicsBelow, "colHarmonicsBelow");
			this.colHarmonicsBelow.FieldName = "HarmonicBelow";
			this.colHarmonicsBelow.Name = "colHarmonicsBelow";
			// 
			// colHarmonicsAbove
			// 
			resources.ApplyResources(this.colHarmonicsAbove, "colHarmonicsAbove");
			this.colHarmonicsAbove.FieldName = "HarmonicAbove";
			this.colHarmonicsAbove.Name = "colHarmonicsAbove";
			// 
			// colHarmonicsMode
			// 
			resources.ApplyResources(this.colHarmonicsMode, "colHarmonicsMode");
			this.colHarmonicsMode.ColumnEdit = this.repositoryItemComboBox2;
			this.colHarmonicsMode.FieldName = "EnumWithNameMode";
			this.colHarmonicsMode.Name = "colHarmonicsMode";
			// 
			// repositoryItemComboBox2
			// 
			resources.ApplyResources(this.repositoryItemComboBox2, "repositoryItemComboBox2");
            this.repositoryItemComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox2.Buttons")))});
			this.repositoryItemComboBox2.Name = "repositoryItemComboBox2";
			// 
			// gridBand2
			// 
			resources.ApplyResources(this.gridBand2, "gridBand2");
			this.gridBand2.Columns.Add(this.colSidebandsOffset);
			this.gridBand2.Columns.Add(this.colSidebandOffsetFactor);
			this.gridBand2.Columns.Add(this.colSidebandsCount);
			this.gridBand2.Columns.Add(this.colSidebandUnit);
			this.gridBand2.OptionsBand.AllowMove = false;
			this.gridBand2.VisibleIndex = 2;
			// 
			// colSidebandsOffset
			// 
			resources.ApplyResources(this.colSidebandsOffset, "colSidebandsOffset");
			this.colSidebandsOffset.FieldName = "SidebandOffset";
			this.colSidebandsOffset.Name = "colSidebandsOffset";
			// 
			// colSidebandOffsetFactor
			// 
			resources.ApplyResources(this.colSidebandOffsetFactor, "colSidebandOffsetFactor");
			this.colSidebandOffsetFactor.FieldName = "SidebandOffsetFactor";
			this.colSidebandOffsetFactor.Name = "colSidebandOffsetFactor";
			// 
			// colSidebandsCount
			// 
			resources.ApplyResources(this.colSidebandsCount, "colSidebandsCount");
			this.colSidebandsCount.FieldName = "SidebandCount";
			this.colSidebandsCount.Name = "colSidebandsCount";
			// 
			// colSidebandUnit
			// 
			resources.ApplyResources(this.colSidebandUnit, "colSidebandUnit");
			this.colSidebandUnit.ColumnEdit = this.repositoryItemComboBox1;
			this.colSidebandUnit.FieldName = "EnumWithNameSidebandUnit";
			this.colSidebandUnit.Name = "colSidebandUnit";
			// 
			// gridBand4
			// 
			resources.ApplyResources(this.gridBand4, "gridBand4");
			this.gridBand4.Columns.Add(this.colColor);
			this.gridBand4.Columns.Add(this.colActive);
			this.gridBand4.Columns.Add(this.colCollapsed);
			this.gridBand4.OptionsBand.AllowMove = false;
			this.gridBand4.VisibleIndex = 3;
			// 
			// colColor
			// 
			resources.ApplyResources(this.colColor, "colColor");
			this.colColor.FieldName = "Color";
			this.colColor.Name = "colColor";
			// 
			// colActive
			// 
			resources.ApplyResources(this.colActive, "colActive");
			this.colActive.FieldName = "Active";
			this.colActive.Name = "colActive";
			// 
			// colCollapsed
			// 
			resources.ApplyResources(this.colCollapsed, "colCollapsed");
			this.colCollapsed.FieldName = "Collapsed";
			this.colCollapsed.Name = "colCollapsed";
			// 
			// repositoryItemSpinEdit1
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit1.IsFloatValue = false;
			this.repositoryItemSpinEdit1.Mask.EditMask = resources.GetString("repositoryItemSpinEdit1.Mask.EditMask");
			this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
			// 
			// repositoryItemSpinEdit2
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit2, "repositoryItemSpinEdit2");
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit2.IsFloatValue = false;
			this.repositoryItemSpinEdit2.Mask.EditMask = resources.GetString("repositoryItemSpinEdit2.Mask.EditMask");
			this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
			// 
			// repositoryItemSpinEdit4
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit4, "repositoryItemSpinEdit4");
            this.repositoryItemSpinEdit4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit4.IsFloatValue = false;
			this.repositoryItemSpinEdit4.Mask.EditMask = resources.GetString("repositoryItemSpinEdit4.Mask.EditMask");
			this.repositoryItemSpinEdit4.Name = "repositoryItemSpinEdit4";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.cbShowFactorInMarkerLabel);
			this.groupBox1.Controls.Add(this.cbShowXValueInMarkerLabel);
			this.groupBox1.Controls.Add(this.checkBox1);
			this.groupBox1.Controls.Add(this.checkBox2);
			this.groupBox1.Controls.Add(this.cbEnableCollapsedMarkers);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;

			// 
			// cbShowFactorInMarkerLabel
			// 
			resources.ApplyResources(this.cbShowFactorInMarkerLabel, "cbShowFactorInMarkerLabel");
			this.cbShowFactorInMarkerLabel.Name = "cbShowFactorInMarkerLabel";
			this.cbShowFactorInMarkerLabel.UseVisualStyleBackColor = true;

			// 
			// cbShowXValueInMarkerLabel
			// 
			resources.ApplyResources(this.cbShowXValueInMarkerLabel, "cbShowXValueInMarkerLabel");
			this.cbShowXValueInMarkerLabel.Name = "cbShowXValueInMarkerLabel";
			this.cbShowXValueInMarkerLabel.UseVisualStyleBackColor = true;
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// checkBox2
			// 
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			// 
			// cbEnableCollapsedMarkers
			// 
			resources.ApplyResources(this.cbEnableCollapsedMarkers, "cbEnableCollapsedMarkers");
			this.cbEnableCollapsedMarkers.Name = "cbEnableCollapsedMarkers";
			this.cbEnableCollapsedMarkers.UseVisualStyleBackColor = true;
			this.cbEnableCollapsedMarkers.CheckedChanged += new System.EventHandler(this.cbEnableCollapsedMarkers_CheckedChanged);
			// 
			// tabTrackingMarker
			// 
			this.tabTrackingMarker.BackColor = System.Drawing.SystemColors.Control;
			this.tabTrackingMarker.Controls.Add(this.groupBox4);
			this.tabTrackingMarker.Controls.Add(this.gbFundamentalTrackingMarker);
			this.tabTrackingMarker.Controls.Add(this.groupBox2);
			this.tabTrackingMarker.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabTrackingMarker.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabTrackingMarker.InactiveTextColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.tabTrackingMarker, "tabTrackingMarker");
			this.tabTrackingMarker.Name = "tabTrackingMarker";
			this.tabTrackingMarker.SelectBackColor = System.Drawing.Color.Empty;
			this.tabTrackingMarker.Selected = false;
			this.tabTrackingMarker.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabTrackingMarker.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.ckShowTrackingHarmonics);
			this.groupBox4.Controls.Add(this.ckShowTrackingHarmonicLabels);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.label3);
			this.groupBox4.Controls.Add(this.btnTrackingMarkerColor);
			this.groupBox4.Controls.Add(this.label4);
			this.groupBox4.Controls.Add(this.nudNbFractionalTrackingMarker);
			this.groupBox4.Controls.Add(this.nudNbAboveTrackingMarkers);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// ckShowTrackingHarmonics
			// 
			resources.ApplyResources(this.ckShowTrackingHarmonics, "ckShowTrackingHarmonics");
			this.ckShowTrackingHarmonics.Name = "ckShowTrackingHarmonics";
			this.ckShowTrackingHarmonics.UseVisualStyleBackColor = true;
			// 
			// ckShowTrackingHarmonicLabels
			// 
			resources.ApplyResources(this.ckShowTrackingHarmonicLabels, "ckShowTrackingHarmonicLabels");
			this.ckShowTrackingHarmonicLabels.Name = "ckShowTrackingHarmonicLabels";
			this.ckShowTrackingHarmonicLabels.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnTrackingMarkerColor
			// 
			this.btnTrackingMarkerColor.AllowTransparant = false;
			this.btnTrackingMarkerColor.ColorDialog = null;
			this.btnTrackingMarkerColor.DifferentColors = false;
			resources.ApplyResources(this.btnTrackingMarkerColor, "btnTrackingMarkerColor");
			this.btnTrackingMarkerColor.Name = "btnTrackingMarkerColor";
			this.btnTrackingMarkerColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.btnTrackingMarkerColor.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// nudNbFractionalTrackingMarker
			// 
			resources.ApplyResources(this.nudNbFractionalTrackingMarker, "nudNbFractionalTrackingMarker");
			this.nudNbFractionalTrackingMarker.Name = "nudNbFractionalTrackingMarker";
			this.nudNbFractionalTrackingMarker.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// nudNbAboveTrackingMarkers
			// 
			resources.ApplyResources(this.nudNbAboveTrackingMarkers, "nudNbAboveTrackingMarkers");
			this.nudNbAboveTrackingMarkers.Name = "nudNbAboveTrackingMarkers";
			this.nudNbAboveTrackingMarkers.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// gbFundamentalTrackingMarker
			// 
			resources.ApplyResources(this.gbFundamentalTrackingMarker, "gbFundamentalTrackingMarker");
			this.gbFundamentalTrackingMarker.Controls.Add(this.ckEnableTrackingMarkerFundamental);
			this.gbFundamentalTrackingMarker.Controls.Add(this.label9);
			this.gbFundamentalTrackingMarker.Controls.Add(this.ckShowTrackingFundamentalHarmonics);
			this.gbFundamentalTrackingMarker.Controls.Add(this.btnTrackingMarkerFundamentalColor);
			this.gbFundamentalTrackingMarker.Controls.Add(this.nudOrderOfTrackingMarker);
			this.gbFundamentalTrackingMarker.Controls.Add(this.ckShowTrackingFundamentalHarmonicLabels);
			this.gbFundamentalTrackingMarker.Controls.Add(this.label5);
			this.gbFundamentalTrackingMarker.Controls.Add(this.label7);
			this.gbFundamentalTrackingMarker.Controls.Add(this.nudNbAboveTrackingMarkerFundamental);
			this.gbFundamentalTrackingMarker.Controls.Add(this.label8);
			this.gbFundamentalTrackingMarker.Controls.Add(this.nudNbFractionalTrackingMarkerFundamental);
			this.gbFundamentalTrackingMarker.Name = "gbFundamentalTrackingMarker";
			this.gbFundamentalTrackingMarker.TabStop = false;
			// 
			// ckEnableTrackingMarkerFundamental
			// 
			resources.ApplyResources(this.ckEnableTrackingMarkerFundamental, "ckEnableTrackingMarkerFundamental");
			this.ckEnableTrackingMarkerFundamental.Name = "ckEnableTrackingMarkerFundamental";
			this.ckEnableTrackingMarkerFundamental.UseVisualStyleBackColor = true;
			this.ckEnableTrackingMarkerFundamental.CheckedChanged += new System.EventHandler(this.ckEnableTrackingMarkerFundamental_CheckedChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// ckShowTrackingFundamentalHarmonics
			// 
			resources.ApplyResources(this.ckShowTrackingFundamentalHarmonics, "ckShowTrackingFundamentalHarmonics");
			this.ckShowTrackingFundamentalHarmonics.Name = "ckShowTrackingFundamentalHarmonics";
			this.ckShowTrackingFundamentalHarmonics.UseVisualStyleBackColor = true;
			// 
			// btnTrackingMarkerFundamentalColor
			// 
			this.btnTrackingMarkerFundamentalColor.AllowTransparant = false;
			this.btnTrackingMarkerFundamentalColor.ColorDialog = null;
			this.btnTrackingMarkerFundamentalColor.DifferentColors = false;
			resources.ApplyResources(this.btnTrackingMarkerFundamentalColor, "btnTrackingMarkerFundamentalColor");
			this.btnTrackingMarkerFundamentalColor.Name = "btnTrackingMarkerFundamentalColor";
			this.btnTrackingMarkerFundamentalColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.btnTrackingMarkerFundamentalColor.UseVisualStyleBackColor = true;
			// 
			// nudOrderOfTrackingMarker
			// 
			resources.ApplyResources(this.nudOrderOfTrackingMarker, "nudOrderOfTrackingMarker");
			this.nudOrderOfTrackingMarker.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
			this.nudOrderOfTrackingMarker.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            393216});
			this.nudOrderOfTrackingMarker.Name = "nudOrderOfTrackingMarker";
			this.nudOrderOfTrackingMarker.Notation = qualelia.Utilities.Forms.NotationType.Free;
			this.nudOrderOfTrackingMarker.Value = new decimal(new int[] {
            33,
            0,
            0,
            65536});
			// 
			// ckShowTrackingFundamentalHarmonicLabels
			// 
			resources.ApplyResources(this.ckShowTrackingFundamentalHarmonicLabels, "ckShowTrackingFundamentalHarmonicLabels");
			this.ckShowTrackingFundamentalHarmonicLabels.Name = "ckShowTrackingFundamentalHarmonicLabels";
			this.ckShowTrackingFundamentalHarmonicLabels.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// nudNbAboveTrackingMarkerFundamental
			// 
			resources.ApplyResources(this.nudNbAboveTrackingMarkerFundamental, "nudNbAboveTrackingMarkerFundamental");
			this.nudNbAboveTrackingMarkerFundamental.Name = "nudNbAboveTrackingMarkerFundamental";
			this.nudNbAboveTrackingMarkerFundamental.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// nudNbFractionalTrackingMarkerFundamental
			// 
			resources.ApplyResources(this.nudNbFractionalTrackingMarkerFundamental, "nudNbFractionalTrackingMarkerFundamental");
			this.nudNbFractionalTrackingMarkerFundamental.Name = "nudNbFractionalTrackingMarkerFundamental";
			this.nudNbFractionalTrackingMarkerFundamental.Notation = qualelia.Utilities.Forms.NotationType.Free;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.nudTrackingWidth);
			this.groupBox2.Controls.Add(this.ckShowTrackingMarkerLabel);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// nudTrackingWidth
			// 
			this.nudTrackingWidth.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
			resources.ApplyResources(this.nudTrackingWidth, "nudTrackingWidth");
			this.nudTrackingWidth.Name = "nudTrackingWidth";
			this.nudTrackingWidth.Notation = qualelia.Utilities.Forms.NotationType.Free;
			this.nudTrackingWidth.Value = new decimal(new int[] {
            12,
            0,
            0,
            0});
			this.nudTrackingWidth.ValueChanged += new System.EventHandler(this.nudTrackingWidth_ValueChanged);
			// 
			// ckShowTrackingMarkerLabel
			// 
			resources.ApplyResources(this.ckShowTrackingMarkerLabel, "ckShowTrackingMarkerLabel");
			this.ckShowTrackingMarkerLabel.Name = "ckShowTrackingMarkerLabel";
			this.ckShowTrackingMarkerLabel.UseVisualStyleBackColor = true;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// offsetErrorProvider1
			// 
			this.offsetErrorProvider1.ContainerControl = this;
			// 
			// ControlMarkers
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.markerZone);
			this.Name = "ControlMarkers";
			this.markerZone.ResumeLayout(false);
			this.markerZone.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabInteractive.ResumeLayout(false);
			this.generalZone.ResumeLayout(false);
			this.generalZone.PerformLayout();
			this.sidebandMarkersZone.ResumeLayout(false);
			this.sidebandMarkersZone.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSidebandFactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownSidebandCountMarkers)).EndInit();
			this.harmonicMarkersZone.ResumeLayout(false);
			this.harmonicMarkersZone.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownAboveHarmMarkers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBelowHarmMarkers)).EndInit();
			this.tabConfiguredMarkers.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.gbInspectraMarkers.ResumeLayout(false);
			this.gbInspectraMarkers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlInspectra)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewInspectra)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox3)).EndInit();
			this.gbLocalMarkers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControlLocalMarkers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewLocalMarkers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit4)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tabTrackingMarker.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNbFractionalTrackingMarker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNbAboveTrackingMarkers)).EndInit();
			this.gbFundamentalTrackingMarker.ResumeLayout(false);
			this.gbFundamentalTrackingMarker.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudOrderOfTrackingMarker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNbAboveTrackingMarkerFundamental)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudNbFractionalTrackingMarkerFundamental)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudTrackingWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.offsetErrorProvider1)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Designer container. It also owns offsetErrorProvider1, which was created with it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox markerZone;
		private System.Windows.Forms.CheckBox connectMarkerDotsCheckbox;
		private System.Windows.Forms.CheckBox cbFactoredLabeling;
		private System.Windows.Forms.Label lbBold;
		private System.Windows.Forms.Label lbHarmonic;
		private System.Windows.Forms.Label lbFundamental;
		private System.Windows.Forms.ComboBox comboHarmonic;
		private System.Windows.Forms.ComboBox comboFundamental;
		private System.Windows.Forms.CheckBox cbBoldHarmonic;
		private System.Windows.Forms.CheckBox cbBoldFundamental;
		private System.Windows.Forms.CheckBox cbBoldSidebands;
		private System.Windows.Forms.Label lbSidebands;
		private System.Windows.Forms.ComboBox comboSidebands;
		private Crownwood.DotNetMagic.Controls.TabControl tabControl;
		private Crownwood.DotNetMagic.Controls.TabPage tabInteractive;
		private Crownwood.DotNetMagic.Controls.TabPage tabTrackingMarker;
		private Crownwood.DotNetMagic.Controls.TabPage tabConfiguredMarkers;
		private System.Windows.Forms.GroupBox generalZone;
		private System.Windows.Forms.CheckBox cbShowMarkerLabel;
		private System.Windows.Forms.CheckBox checkBoxEnabled;
		private System.Windows.Forms.Label labelMarkerColor;
		private qualelia.View.Utility.ButtonColorEdit btnColorMarkers;
		private System.Windows.Forms.GroupBox sidebandMarkersZone;
		private System.Windows.Forms.CheckBox cbShowSidebands;
		/// <summary>
		/// Disposed and removed in the constructor. offsetEditor takes its place and copies its
		/// bounds, anchor and tab index.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxOffset;
		private System.Windows.Forms.Label labelSidebandOffsetMarker;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numericUpDownSidebandCountMarkers;
		private System.Windows.Forms.Label labelSidebandCountMarker;
		private System.Windows.Forms.GroupBox harmonicMarkersZone;
		private System.Windows.Forms.CheckBox cbShowHarmonics;
		private System.Windows.Forms.CheckBox cbShowHarmonicLabels;
		private System.Windows.Forms.Label labelHarmonicAboveMarkers;
		private System.Windows.Forms.Label labelHarmonicBelowMarkers;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numericUpDownAboveHarmMarkers;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numericUpDownBelowHarmMarkers;
		/// <summary>
		/// Shows the validation error next to offsetEditor.
		/// </summary>
		private System.Windows.Forms.ErrorProvider offsetErrorProvider1;
		private System.Windows.Forms.GroupBox gbLocalMarkers;
		/// <summary>
		/// Grid for ordinary markers. Its data source is a BindingList of MarkerDefinitionForView,
		/// replaced on each load and by SortFundamental.
		/// </summary>
		private DevExpress.XtraGrid.GridControl gridControlLocalMarkers;
		/// <summary>
		/// Banded view with four bands: marker, harmonics, sidebands, and colour with state.
		/// </summary>
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gridViewLocalMarkers;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colName;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colFundamental;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colFactor;
		/// <summary>
		/// Shares repositoryItemComboBox1 with colSidebandUnit, so both unit columns offer the same
		/// unit list.
		/// </summary>
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colUnit;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colHarmonicsBelow;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colHarmonicsAbove;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colHarmonicsMode;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox2;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colSidebandsOffset;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colSidebandsCount;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colSidebandUnit;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colColor;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colActive;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colCollapsed;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit2;
		/// <summary>
		/// Holds both the second grid and the label shown when no curve has an InspectraId.
		/// </summary>
		private System.Windows.Forms.GroupBox gbInspectraMarkers;
		private DevExpress.XtraGrid.GridControl gridControlInspectra;
		/// <summary>
		/// Grouped by module and link type and sorted on the comparison column. Only three columns
		/// can be edited.
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colFundamentalNonLinked;
		private DevExpress.XtraGrid.Columns.GridColumn colComparisonNonLinked;
		private DevExpress.XtraGrid.Columns.GridColumn colMarkerNumberNonLinked;
		private DevExpress.XtraGrid.Columns.GridColumn colMarkerNameNonLinked;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit3;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox3;
		private System.Windows.Forms.Label lbNoInspectra;
		/// <summary>
		/// Bound to InspectraLinkedType. LoadInspectraMarkers sets its group level.
		/// </summary>
		private DevExpress.XtraGrid.Columns.GridColumn colLinkedGrouping;
		/// <summary>
		/// Bound to CurveGuid. gridViewInspectra_CustomDrawGroupRow replaces its group captions
		/// with channel names.
		/// </summary>
		private DevExpress.XtraGrid.Columns.GridColumn colInspectraModule;
		private DevExpress.XtraGrid.Columns.GridColumn colColorNonLinked;
		private DevExpress.XtraGrid.Columns.GridColumn colEnabledNonLinked;
		private DevExpress.XtraGrid.Columns.GridColumn colCollapsedNonLinked;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit4;
		private System.Windows.Forms.CheckBox cbHideMarkerDots;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Bound to ShowMarkerLabel by LoadLocalMarkers and SaveLocalMarkerProperties.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox1;
		/// <summary>
		/// Bound to ShowHarmonicLabels by LoadLocalMarkers and SaveLocalMarkerProperties.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox2;
		/// <summary>
		/// Controls EnableCollapsedMarkers and the visibility of both collapsed columns.
		/// </summary>
		private System.Windows.Forms.CheckBox cbEnableCollapsedMarkers;
		private System.Windows.Forms.CheckBox cbHideFrontMarkers;
		private System.Windows.Forms.CheckBox cbShowFactorInMarkerLabel;
		private System.Windows.Forms.CheckBox cbShowXValueInMarkerLabel;
		private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colSidebandOffsetFactor;
		private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand3;
		private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand1;
		private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand2;
		private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand4;
		/// <summary>
		/// Interactive sideband offset factor, stored as a double.
		/// </summary>
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudSidebandFactor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbShowSidebandLabels;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox ckShowTrackingMarkerLabel;
		private System.Windows.Forms.Label label2;
		private qualelia.View.Utility.ButtonColorEdit btnTrackingMarkerColor;
		/// <summary>
		/// Group whose controls UpdateTrackingMarkerVisibility enables or disables as a whole.
		/// </summary>
		private System.Windows.Forms.GroupBox gbFundamentalTrackingMarker;
		private System.Windows.Forms.CheckBox ckShowTrackingHarmonics;
		private System.Windows.Forms.CheckBox ckShowTrackingHarmonicLabels;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudNbAboveTrackingMarkers;
		/// <summary>
		/// Holds the tracking marker's HarmonicBelow value.
		/// </summary>
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudNbFractionalTrackingMarker;
		private System.Windows.Forms.GroupBox groupBox4;
		/// <summary>
		/// Tracking width, kept even and between 2 and 50.
		/// </summary>
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudTrackingWidth;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox ckEnableTrackingMarkerFundamental;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox ckShowTrackingFundamentalHarmonics;
		private qualelia.View.Utility.ButtonColorEdit btnTrackingMarkerFundamentalColor;
		/// <summary>
		/// Shows the reciprocal of the fundamental tracking marker's Factor, for example order 4
		/// for factor 0.25.
		/// </summary>
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudOrderOfTrackingMarker;
		private System.Windows.Forms.CheckBox ckShowTrackingFundamentalHarmonicLabels;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudNbAboveTrackingMarkerFundamental;
		private System.Windows.Forms.Label label8;
		/// <summary>
		/// Holds the fundamental tracking marker's HarmonicBelow value.
		/// </summary>
		private qualelia.Utilities.Forms.FormattedNumericUpDown nudNbFractionalTrackingMarkerFundamental;
		#endregion
	}
}
