/*
 * A WinForms user control that lists band events in a DevExpress grid and lets the user edit each
 * event's name, limit, dead-band and time expressions and its used flag. With a profile it shows
 * detached copies of a band's or combination's alert and alarm events; without one it shows a
 * single event signal as one row and keeps clones of its three expressions so DiscardChanges can
 * restore them. Init must run first: it stores the collaborators, configures the shared compiler
 * and calls InitHere, which builds the binding list, hooks grid events, compiles the expressions
 * and creates the expression editors. Edits stay in the list until SaveTableToDatasource writes
 * them back. Copy and paste move tab-separated text through the clipboard, and static helpers read
 * and write the same five-fields-per-event layout for band table rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Expressions;
using qualelia.Utility;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.QuadaRo.Controls.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Controls;
using System.Linq;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
	/// <summary>
	/// Exposes the ICopyPasteHandler members as well as its own Ctrl+C/Ctrl+V handling and row
	/// context menu, so both routes reach the same Copy and Paste code.
	/// </summary>
	public class InspectraEventsSubControl : UserControl, ICopyPasteHandler
	{
		/// <summary>
		/// A null profile selects signal mode; ProfileMode is derived from this field alone.
		/// </summary>
		private InspectraSpectrumProfile profile;
		private ProfileBaseType profileType;
		private RepositoryItemExpressionEdit limitEdit;
		private RepositoryItemExpressionEdit deadBandEdit;
		private RepositoryItemExpressionEdit timeEdit;
		private ReplaceForm replaceForm;
		/// <summary>
		/// Row handle that RowStyle paints green for the length of one UpdateCurrentRow call in
		/// CellValueChanging; -1 means no row is forced.
		/// </summary>
		private int rowHandleInGreenColorTemp = -1;
		private InspectraEditableEventsTableControl editableEventsTableControl;

		private IEventSignal eventSignal;
		/// <summary>
		/// Clones of the signal's limit, dead-band and time expressions, in that order, filled by
		/// InitHere in signal mode only; DiscardChanges restores them by index 0, 1 and 2.
		/// </summary>
		private List<ExpressionInfo> backupInfos;

		/// <summary>
		/// Holds either a CInspectraBand or a CInspectraCombination; the Band and Combination
		/// properties cast it, so at most one of them is non-null.
		/// </summary>
		private object source;
		private IConfig acqIoConfig;
		private CExpressionCompilerBase compiler;
		/// <summary>
		/// True while edit_MouseUp is subscribed on the active editor, so ShownEditor and
		/// HiddenEditor keep subscription and removal paired.
		/// </summary>
		private bool bEditorEventHandlerPresent = false;
		/// <summary>
		/// Set by Ctrl+V so the next ShownEditor cancels the row edit and closes the editor instead
		/// of arming select-all.
		/// </summary>
		private bool bPastedViaKeyboard = false;
		/// <summary>
		/// While true, FocusedRowChanged skips button updates and CellValueChanged skips the
		/// name-to-used rule, because Paste moves focus and writes cells row by row.
		/// </summary>
		private bool pasting = false;
		/// <summary>
		/// Cell being written by Paste; view_InvalidValueException reads it to name the column and
		/// row in its error message.
		/// </summary>
		private GridColumn pasteColumn;
		private int pasteRow;
		/// <summary>
		/// bPasteFirstError lets only the first invalid value in a paste show a dialog; bPasteAbort
		/// stops the paste when that dialog is answered Yes or a write throws.
		/// </summary>
		private bool bPasteFirstError = false;
		private bool bPasteAbort = false;

		private System.ComponentModel.IContainer components = null;
		protected DevExpress.XtraGrid.GridControl gridControl;
		protected DevExpress.XtraGrid.Views.Grid.GridView colViewBandEvents;
		private DevExpress.XtraGrid.Columns.GridColumn colEventName;
		private DevExpress.XtraGrid.Columns.GridColumn colLimit;
		private DevExpress.XtraGrid.Columns.GridColumn colDeadBand;
		private DevExpress.XtraGrid.Columns.GridColumn colTime;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
		private DevExpress.XtraGrid.Columns.GridColumn colType;
		private DevExpress.XtraGrid.Columns.GridColumn colNumber;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		private DevExpress.XtraGrid.Columns.GridColumn colToMonitor;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private DevExpress.XtraGrid.Columns.GridColumn colIsUsed;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;

		public InspectraEventsSubControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Must run before the control is used. It points the compiler at the Event section filter
		/// for the profile type and at the band and marker filter functions; the same compiler
		/// instance is later handed to the three expression editors and used by DiscardChanges,
		/// header clicking and Paste.
		/// </summary>
		public void Init(InspectraEditableEventsTableControl editableEventsTableControl,
			InspectraSpectrumProfile profile, ProfileBaseType profileType, object source, IEventSignal eventSignal, IConfig acqIoConfig, CExpressionCompilerBase compiler)
		{
			this.profile = profile;
			this.profileType = profileType;
			this.source = source;
			this.eventSignal = eventSignal;
			this.compiler = compiler;
			this.compiler.InputFilter = InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.Event);
			this.compiler.FilterFunctions = CBandsAndMarkersFunctions.Instance;
			this.acqIoConfig = acqIoConfig;
			this.editableEventsTableControl = editableEventsTableControl;
			InitHere();
		}

		/// <summary>
		/// True whenever Init received a profile; every mode branch in this control tests this
		/// property.
		/// </summary>
		public bool ProfileMode { get { return profile != null; } }

		public CInspectraBand Band { get { return source as CInspectraBand; } }
		public CInspectraCombination Combination { get { return source as CInspectraCombination; } }

		/// <summary>
		/// Builds the grid's data list. In profile mode each event is saved to XML and loaded into
		/// a new CBandEvent, so grid edits touch copies until SaveTableToDatasource; alert events
		/// are added before alarm events and SaveTableToDatasource relies on that order. In signal
		/// mode one row is built from the signal's fields and the expression clones are kept for
		/// DiscardChanges.
		/// </summary>
		protected void InitHere()
		{
			var listBE = new BindingList<CBandEvent>();
			if (ProfileMode)
			{
				XmlDocument xmlDoc = new XmlDocument();

				if (Band != null)
				{
					for (int i = 0; i < Band.AlertBandEvents.Count; i++)
					{
						var xmlEl = Band.AlertBandEvents[i].SaveToXml(xmlDoc);
						var ev = new CBandEvent();
						ev.LoadFromXml(xmlEl);
						listBE.Add(ev);
					}
					for (int i = 0; i < Band.AlarmBandEvents.Count; i++)
					{
						var xmlEl = Band.AlarmBandEvents[i].SaveToXml(xmlDoc);
						var ev = new CBandEvent();
						ev.LoadFromXml(xmlEl);
						listBE.Add(ev);
					}
				}
				else if (Combination != null)
				{
					var xmlEl = Combination.AlertBandEvent.SaveToXml(xmlDoc);
					var ev = new CBandEvent();
					ev.LoadFromXml(xmlEl);
					listBE.Add(ev);
					xmlEl = Combination.AlarmBandEvent.SaveToXml(xmlDoc);
					ev = new CBandEvent();
					ev.LoadFromXml(xmlEl);
					listBE.Add(ev);
				}
			}
			else
			{
				var ev = new CBandEvent();
				ev.LimitExpressionInfo = this.eventSignal.LimitExpressionInfo;
				ev.DeadBandExpressionInfo = this.eventSignal.DeadBandExpressionInfo;
				ev.TimeExpressionInfo = this.eventSignal.TimeExpressionInfo;
				this.backupInfos = new List<ExpressionInfo>();
				this.backupInfos.Add(this.eventSignal.LimitExpressionInfo.Clone());
				this.backupInfos.Add(this.eventSignal.DeadBandExpressionInfo.Clone());
				this.backupInfos.Add(this.eventSignal.TimeExpressionInfo.Clone());
				ev.ToMonitor = this.eventSignal.ToMonitor ;
				// Alert maps to 0 and any other type to 1; the view sorts on ToMonitorString then
				// EventNumber, so within equal monitor text the alert row comes first.
				ev.EventNumber = this.eventSignal.EventType == BandEventType.Alert ? 0 : 1;
				ev.Name = this.eventSignal.NameWithoutPrefix;
				ev.IsUsed = this.eventSignal.Active;

				listBE.Add(ev);
			}

			// The view is built with one group level, so groups are expanded to make the event
			// rows visible.
			this.gridControl.DataSource = listBE;
			this.colViewBandEvents.ExpandAllGroups();
			this.colViewBandEvents.FocusedRowHandle = this.colViewBandEvents.GetRowHandle(
				this.colViewBandEvents.GetRowHandle(0));
			if (!ProfileMode)
			{
				this.colViewBandEvents.FocusedColumn = this.colEventName;
			}

			// combo
			this.repositoryItemComboBox1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

			// Editors open on mouse down with their whole text selected.
			this.colViewBandEvents.OptionsBehavior.AutoSelectAllInEditor = true;
			this.colViewBandEvents.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
			// In profile mode toggling the used box commits at once; signal mode hides the number,
			// used and type columns, makes the name read-only and removes the type grouping since
			// there is only one row.
			if (ProfileMode)
				this.repositoryItemCheckEdit2.CheckedChanged += repositoryItemCheckEdit_CheckedChanged;
			else
			{
				this.colNumber.Visible = false;
				this.colIsUsed.Visible = false;
				this.colType.Visible = false;
				this.colEventName.OptionsColumn.ReadOnly = true;
				this.colType.GroupIndex = -1;
			}

			this.colViewBandEvents.MouseDown += viewBands_MouseDown;
			this.colViewBandEvents.PopupMenuShowing += colViewBandEvents_PopupMenuShowing;
			this.colViewBandEvents.FocusedRowChanged += this.viewBandEvents_FocusedRowChanged;
			this.colViewBandEvents.ShownEditor += this.viewBands_ShownEditor;
			this.colViewBandEvents.HiddenEditor += this.viewBandEvents_HiddenEditor;

			this.colViewBandEvents.KeyDown += viewBandEvents_KeyDown;

			// init delegates
			foreach (var bandEvent in listBE)
			{
				// Compiles each row's three expressions once before the editors are created, so
				// they start from a compiled state.
				compiler.CompileExpression(bandEvent.LimitExpressionInfo, false, true);
				compiler.CompileExpression(bandEvent.TimeExpressionInfo, false, true);
				compiler.CompileExpression(bandEvent.DeadBandExpressionInfo, false, true);
			}
			// init repository edits
			this.InitEditors();
		}

		/// <summary>
		/// Creates one expression editor per expression column, all set up the same way: the
		/// AlertReportEvent filter for the profile type, the shared compiler, config and profile,
		/// compile-always only in profile mode, the band and marker filter functions, and
		/// DoAdditionalCompilation as the after-compile hook.
		/// </summary>
		private void InitEditors()
		{
			DoAdditionalCompilationHandler myHandler = DoAdditionalCompilation;

			limitEdit = new RepositoryItemExpressionEdit();
			limitEdit.Init(InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.AlertReportEvent), false);
			this.colLimit.ColumnEdit = this.limitEdit;
			limitEdit.ExpressionCompiler = this.compiler;
			limitEdit.Config = this.acqIoConfig;
			limitEdit.Profile = profile;
			limitEdit.CompileAlways = ProfileMode;
			limitEdit.AdditionalCompilationHandler = myHandler;
			limitEdit.FilterFunctions = CBandsAndMarkersFunctions.Instance;
			limitEdit.ForbidDisablingFilterFunctions = true;

			deadBandEdit = new RepositoryItemExpressionEdit();
			deadBandEdit.Init(InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.AlertReportEvent), false);
			this.colDeadBand.ColumnEdit = this.deadBandEdit;
			deadBandEdit.ExpressionCompiler = this.compiler;
			deadBandEdit.Config = this.acqIoConfig;
			deadBandEdit.Profile = profile;
			deadBandEdit.CompileAlways = ProfileMode;
			deadBandEdit.AdditionalCompilationHandler = myHandler;
			deadBandEdit.FilterFunctions = CBandsAndMarkersFunctions.Instance;
			deadBandEdit.ForbidDisablingFilterFunctions = true;

			timeEdit = new RepositoryItemExpressionEdit();
			timeEdit.Init(InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.AlertReportEvent), false);
			this.colTime.ColumnEdit = this.timeEdit;
			timeEdit.ExpressionCompiler = this.compiler;
			timeEdit.Config = this.acqIoConfig;
			timeEdit.Profile = profile;
			timeEdit.CompileAlways = ProfileMode;
			timeEdit.AdditionalCompilationHandler = myHandler;
			timeEdit.FilterFunctions = CBandsAndMarkersFunctions.Instance;
			timeEdit.ForbidDisablingFilterFunctions = true;
		}

		/// <summary>
		/// Hook run by the expression editors and at the end of Paste. Profile mode has nothing
		/// extra to do; in signal mode the event signal regenerates and compiles its expression
		/// with the given compiler after a part changes.
		/// </summary>
		public void DoAdditionalCompilation(CExpressionCompilerBase compiler)
		{
			if (ProfileMode)
				return;
			else
			{
				this.eventSignal.GenerateAndCompileExpression(compiler);
			}
		}

		public int GetNeededHeight()
		{
			// Height the grid view needs to show all its rows within its current view rectangle,
			// so a host can size this control to fit.
			int neededHeight = (this.colViewBandEvents.GetViewInfo() as GridViewInfo).CalcRealViewHeight(this.colViewBandEvents.ViewRect, true);
			return neededHeight;
		}

		public BindingList<CBandEvent> CurrentEvents
		{
			get
			{
				// Null when the data source is not a BindingList<CBandEvent>, for example before
				// Init.
				return this.gridControl.DataSource as BindingList<CBandEvent>;
			}
		}

		/// <summary>
		/// Writes rows back by list position, not by display order. For a band with 2 alert and 2
		/// alarm events, list rows 0 and 1 go to AlertBandEvents[0] and [1], rows 2 and 3 to
		/// AlarmBandEvents[0] and [1]; a combination takes rows 0 and 1. Each copy goes through XML
		/// into the existing event objects. Does nothing when there is no list.
		/// </summary>
		public void SaveTableToDatasource()
		{
			var listBE = this.gridControl.DataSource as BindingList<CBandEvent>;
			if (listBE == null)
				return;

			if (ProfileMode)
			{
				XmlDocument xmlDoc = new XmlDocument();

				if (Band != null)
				{
					int bandEventCounter = 0;
					for (int i = 0; i < Band.AlertBandEvents.Count; i++)
					{
						var xmlEl = listBE[bandEventCounter].SaveToXml(xmlDoc);
						Band.AlertBandEvents[i].LoadFromXml(xmlEl);
						bandEventCounter++;
					}
					for (int i = 0; i < Band.AlarmBandEvents.Count; i++)
					{
						var xmlEl = listBE[bandEventCounter].SaveToXml(xmlDoc);
						Band.AlarmBandEvents[i].LoadFromXml(xmlEl);
						bandEventCounter++;
					}
				}
				else if (Combination != null)
				{
					var xmlEl = listBE[0].SaveToXml(xmlDoc);
					Combination.AlertBandEvent.LoadFromXml(xmlEl);
					xmlEl = listBE[1].SaveToXml(xmlDoc);
					Combination.AlarmBandEvent.LoadFromXml(xmlEl);
				}
			}
			else//editing signal event
			{
				// Signal mode writes back only the three expression infos; name, monitor and used
				// values of the row are not written here.
				var ev = listBE[0];
				this.eventSignal.LimitExpressionInfo = ev.LimitExpressionInfo;
				this.eventSignal.DeadBandExpressionInfo = ev.DeadBandExpressionInfo;
				this.eventSignal.TimeExpressionInfo = ev.TimeExpressionInfo;
			}
		}

		/// <summary>
		/// Signal mode only: restores the three expression clones taken in InitHere, recompiles
		/// each and regenerates the signal expression. It returns early unless exactly three
		/// backups exist. Profile mode needs nothing here because its edits live in copies until
		/// SaveTableToDatasource.
		/// </summary>
		public void DiscardChanges()
		{
			if (!ProfileMode && this.eventSignal != null)
			{
				if (backupInfos.Count != 3)
					return;
				this.eventSignal.LimitExpressionInfo = backupInfos[0];
				this.eventSignal.DeadBandExpressionInfo = backupInfos[1];
				this.eventSignal.TimeExpressionInfo = backupInfos[2];

				compiler.CompileExpression(eventSignal.LimitExpressionInfo, false, false);
				compiler.CompileExpression(eventSignal.DeadBandExpressionInfo, false, false);
				compiler.CompileExpression(eventSignal.TimeExpressionInfo, false, false);
				this.eventSignal.GenerateAndCompileExpression(compiler);
			}
		}

		/// <summary>
		/// While pasting, focus moves through rows; Paste updates the buttons once at the end
		/// instead.
		/// </summary>
		private void viewBandEvents_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			if (pasting)
				return;
			this.UpdateExternalButtons();
		}

		/// <summary>
		/// Paints used rows light green, plus the row held in rowHandleInGreenColorTemp. Group rows
		/// have negative handles and are skipped, as are rows without a data-source index.
		/// </summary>
		private void viewBandEvents_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
		{
			int rowHandle = e.RowHandle;
			if (rowHandle >= 0)
			{
				int source = colViewBandEvents.GetDataSourceRowIndex(rowHandle);
				if (source >= 0)
				{
					BindingList<CBandEvent> list = this.colViewBandEvents.DataSource as BindingList<CBandEvent>;
					if (list == null)
						return;
					if (list[source].isUsed()
						|| rowHandleInGreenColorTemp == e.RowHandle)
					{
						e.Appearance.BackColor = Color.LightGreen;
					}
				}
			}
		}

		/// <summary>
		/// After a name edit on the focused row, the used flag follows the name: "Temp high" sets
		/// IsUsed true, an empty name sets it false. Skipped while pasting. The row is refreshed in
		/// every case so its color updates.
		/// </summary>
		private void viewBandEvents_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
		{
			if (e.Column == this.colEventName && !pasting)
			{
				if (this.colViewBandEvents.FocusedValue != null && this.colViewBandEvents.FocusedRowHandle == e.RowHandle) //check if value in list has changed
				{
					int source = colViewBandEvents.GetDataSourceRowIndex(e.RowHandle);
					BindingList<CBandEvent> list = this.colViewBandEvents.DataSource as
						BindingList<CBandEvent>;
					if (list == null)
						return;
					if (source >= 0 && list.Count > source)
					{
						CBandEvent entry = list[source];
						if (!String.IsNullOrEmpty(e.Value as String))
							entry.IsUsed = true;
						else//empty name
							entry.IsUsed = false;
					}
				}
			}
			this.colViewBandEvents.RefreshRow(e.RowHandle);
		}

		/// <summary>
		/// Runs on each keystroke. For the name column the same name-to-used rule is applied live;
		/// when the flag flips, the editor is closed and reopened so the row can repaint, and the
		/// typed text and selection are put back into the new editor. For the used column the row
		/// is only refreshed.
		/// </summary>
		private void viewBandEvents_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
		{
			if (e.Column == this.colIsUsed)
				this.colViewBandEvents.RefreshRow(e.RowHandle);
			else if (e.Column == this.colEventName)
			{
				bool wasUsed;
				//avoid reentrancy
				if (this.colViewBandEvents.FocusedValue != null && this.colViewBandEvents.FocusedRowHandle == e.RowHandle)
				{
					int source = this.colViewBandEvents.GetDataSourceRowIndex(e.RowHandle);
					BindingList<CBandEvent> list = this.colViewBandEvents.DataSource as
						BindingList<CBandEvent>;
					if (list == null)
						return;
					if (source >= 0 && list.Count > source)
					{
						CBandEvent entry = list[source];
						wasUsed = entry.IsUsed;
						if (!String.IsNullOrEmpty(e.Value as String))
							entry.IsUsed = true;
						else//empty name
							entry.IsUsed = false;
						if (wasUsed != entry.IsUsed)//if it changed
						{
							// Selection is read before HideEditor, since the active editor is
							// replaced when the editor is shown again.
							TextEdit edit = this.colViewBandEvents.ActiveEditor as TextEdit;
							int start = edit.SelectionStart;
							int selLen = edit.SelectionLength;
							this.colViewBandEvents.HideEditor();
							// Forces this row green for the duration of UpdateCurrentRow only,
							// then clears the mark.
							this.rowHandleInGreenColorTemp = e.RowHandle;
							this.colViewBandEvents.UpdateCurrentRow();
							this.rowHandleInGreenColorTemp = -1;
							this.colViewBandEvents.ShowEditor();
							TextEdit edit2 = this.colViewBandEvents.ActiveEditor as TextEdit;
							edit2.EditValue = e.Value;
							edit2.SelectionStart = start;
							edit2.SelectionLength = selLen;
						}
					}
				}
			}
		}

		private void repositoryItemCheckEdit_CheckedChanged(object sender, EventArgs e)
		{
			// Closing the editor on each toggle writes the used value into the row immediately;
			// this handler is subscribed in profile mode only.
			if (sender is BaseEdit)
				this.colViewBandEvents.CloseEditor();
		}

		private void viewBands_MouseDown(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// One-shot handler: it unsubscribes itself and selects all text, so the click that opened
		/// the editor ends with the whole value selected.
		/// </summary>
		private void edit_MouseUp(object sender, MouseEventArgs e)
		{
			BaseEdit edit = sender as BaseEdit;
			if (edit != null && bEditorEventHandlerPresent)
			{
				edit.MouseUp -= edit_MouseUp;
				edit.SelectAll();
			}
		}

		/// <summary>
		/// After a Ctrl+V paste the editor that opens is closed and the pending row edit cancelled;
		/// otherwise a one-shot mouse-up handler is armed for select-all.
		/// </summary>
		private void viewBands_ShownEditor(object sender, EventArgs e)
		{
			if (bPastedViaKeyboard)
			{
				bPastedViaKeyboard = false;
				this.colViewBandEvents.CancelUpdateCurrentRow();
				this.colViewBandEvents.CloseEditor();
			}
			else
			{
				// select text when mouse up occurs
				BaseEdit edit = sender as BaseEdit;
				if (edit != null)
				{
					edit.MouseUp += edit_MouseUp;
					bEditorEventHandlerPresent = true;
				}
			}
		}

		/// <summary>
		/// Removes the mouse-up handler if the editor hides before it fired.
		/// </summary>
		private void viewBandEvents_HiddenEditor(object sender, EventArgs e)
		{
			if (bEditorEventHandlerPresent)
			{
				// remove when control hides (removing is better for performance)
				BaseEdit edit = sender as BaseEdit;
				if (edit != null)
				{
					bEditorEventHandlerPresent = false;
					edit.MouseUp -= edit_MouseUp;
				}
			}
		}

		/// <summary>
		/// A click on a column header fills values downward from the focused row. Names go through
		/// HeaderClicking; for dead band and time the focused row's expression is cloned into each
		/// following row and recompiled; for used the flag is copied to every following row.
		/// Example: focus on row 0 of rows 0 to 3, a Time header click without shift writes row 0's
		/// time expression into rows 1, 2 and 3 and stops at handle 4, where GetRow returns null.
		/// </summary>
		private void viewBandsEvents_MouseUp(object sender, MouseEventArgs e)
		{
			GridColumn selectedCol = HeaderClicking.GetSelectedColumn(sender as GridView, e, true);
			if (selectedCol == null)
				return;

			int row = colViewBandEvents.FocusedRowHandle;
			CBandEvent currentBandEvent = colViewBandEvents.GetRow(row) as CBandEvent;

			// Shift is read from Control.ModifierKeys at the moment of mouse up.
			bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;
			if (selectedCol == this.colEventName)
			{
				HeaderClicking.HandleNameHeaderClicking(this.colViewBandEvents, row, this.colEventName, !shift, false);
			}
			else if (selectedCol == this.colDeadBand && currentBandEvent != null)
			{
				// with shift: only replace while next item has same expression, else: replace all.
				ExpressionInfo ei = currentBandEvent.DeadBandExpressionInfo;
				while (currentBandEvent != null)
				{
					// next
					row++;
					currentBandEvent = colViewBandEvents.GetRow(row) as CBandEvent;
					// Stops at the end of the rows or at the first row whose expression
					// ReplaceExprAllowedByHeaderClicking rejects for the current shift state.
					if (currentBandEvent == null ||
						!InspectraBandTableControl.ReplaceExprAllowedByHeaderClicking(
							shift, currentBandEvent.DeadBandExpressionInfo.Expression))
						break;

					currentBandEvent.DeadBandExpressionInfo = ei.Clone();
					if (ProfileMode)
						compiler.CompileExpression(currentBandEvent.DeadBandExpressionInfo, false, true);
					else
						compiler.CompileExpression(currentBandEvent.DeadBandExpressionInfo, false, false);
				}
			}
			else if (selectedCol == this.colTime && currentBandEvent != null)
			{
				// with shift: only replace while next item has same expression, else: replace all.
				ExpressionInfo ei = currentBandEvent.TimeExpressionInfo;
				while (currentBandEvent != null)
				{
					// next
					row++;
					currentBandEvent = colViewBandEvents.GetRow(row) as CBandEvent;
					if (currentBandEvent == null ||
						!InspectraBandTableControl.ReplaceExprAllowedByHeaderClicking(
							shift, currentBandEvent.TimeExpressionInfo.Expression))
						break;

					currentBandEvent.TimeExpressionInfo = ei.Clone();
					if (ProfileMode)
						compiler.CompileExpression(currentBandEvent.TimeExpressionInfo, false, true);
					else
						compiler.CompileExpression(currentBandEvent.TimeExpressionInfo, false, false);
				}
			}
			else if (selectedCol == this.colIsUsed && currentBandEvent != null)
			{
				bool state = currentBandEvent.IsUsed;

				while (currentBandEvent != null)
				{
					// next
					row++;
					currentBandEvent = colViewBandEvents.GetRow(row) as CBandEvent;
					if (currentBandEvent == null)
						break;

					currentBandEvent.IsUsed = state;
				}
			}
			// One refresh after all rows are changed.
			gridControl.RefreshDataSource();
		}

		/// <summary>
		/// Keys are handled only in the view's default state, so editor keystrokes are left alone.
		/// Ctrl+C copies selected rows; Ctrl+V pastes whole rows from the first visible column and
		/// flags the keyboard paste so ShownEditor closes any editor it opens. A non-editable view
		/// ignores Ctrl+V.
		/// </summary>
		private void viewBandEvents_KeyDown(object sender, KeyEventArgs e)
		{
			GridView view = sender as GridView;
			if (view != null && view.IsDefaultState)
			{
				if (e.KeyData == (Keys.Control | Keys.C))
				{
					this.Copy(true);
					e.Handled = true;
				}
				else if (e.KeyData == (Keys.Control | Keys.V))
				{
					if (view.OptionsBehavior.Editable == false) return;

					view.FocusedColumn = view.GetVisibleColumn(0);
					this.bPastedViaKeyboard = true;
					this.Paste(false);
					e.Handled = true;
				}
			}
		}
		#region Copypaste

		public bool CanCopy()
		{
			// The copy-all form: true whenever the list has at least one event.
			return this.CanCopy(true);
		}

		/// <summary>
		/// With true the selection is ignored and only the list count matters; with false it counts
		/// selected handles that map to CBandEvent rows, so selected group rows do not count.
		/// </summary>
		public bool CanCopy(bool copyAllTrueSelectedRowsFalse)
		{
			int count = Array.FindAll(colViewBandEvents.GetSelectedRows(),
				x => { return colViewBandEvents.GetRow(x) is CBandEvent; }).Length;
			if (copyAllTrueSelectedRowsFalse)
				return this.CurrentEvents.Count > 0;
			return count > 0;
		}

		/// <summary>
		/// Builds tab-separated text with one CRLF-ended line per data row, using every visible
		/// column in visible order except the type column. With bSelectedRows only selected rows
		/// are written. Values go through ToString and null becomes empty. Example: visible columns
		/// Name and Limit holding "A" and "x&gt;1" give "A\tx&gt;1\r\n". Clipboard failures are
		/// caught and ignored.
		/// </summary>
		public void Copy(bool bSelectedRows)
		{
			GridView view = colViewBandEvents;
			if (view == null) return;

			view.CloseEditor();

			ArrayList list = new ArrayList();
			// don't copy Bandnumber
			for (int i = 0; i < view.Columns.Count; i++)
			{
				var col = view.GetVisibleColumn(i);
				if (col != null)
				{
					if (col != this.colType)
						list.Add(col);
				}
			}
			GridColumn[] columns = (GridColumn[])list.ToArray(typeof(GridColumn));
			StringBuilder sb = new StringBuilder();
			for (int rowCounter = 0; rowCounter < view.DataRowCount; rowCounter++)
			{
				if (view.IsNewItemRow(rowCounter)) continue;
				if (bSelectedRows && !view.IsRowSelected(rowCounter)) continue;

				for (int j = 0; j < columns.Length; j++)
				{
					GridColumn column = columns[j];
					object value = view.GetRowCellValue(rowCounter, column);
					if (j != 0)
						sb.Append("\t" + (value == null ? null : value.ToString()));
					else//don't append '\t' at begin of line
						sb.Append(value);
				}
				sb.Append("\r\n");
			}

			try
			{
				Clipboard.SetDataObject(new DataObject(sb.ToString()), true);
			}
			catch (Exception)
			{
			}
		}

		public void Copy()
		{
			// Copies every row regardless of selection.
			Copy(false);
		}

		/// <summary>
		/// Appends 4 events × 5 fields, each preceded by a tab: name, limit, dead band, time and
		/// IsUsed as "True" or "False". The leading tab lets the text follow fields already in the
		/// band row, and the layout matches GetNbFieldsToCopy and PasteEventsFromBandTable.
		/// </summary>
		public static void CopyEventsFromBandTable(CInspectraBand band, StringBuilder sb)
		{
			for (int eventType = 0; eventType < 4; eventType++)
			{
				CBandEvent ev = band.GetBandEvent(eventType);
				sb.Append("\t" + ev.Name);
				sb.Append("\t" + ev.LimitExpressionInfo.Expression);
				sb.Append("\t" + ev.DeadBandExpressionInfo.Expression);
				sb.Append("\t" + ev.TimeExpressionInfo.Expression);
				sb.Append("\t" + ev.IsUsed.ToString());
			}
		}

		public static int GetNbFieldsToCopy()
		{
			// 4 events with 5 fields each, 20 fields.
			return 4 * 5;
		}

		/// <summary>
		/// Override for every control that must act on paste
		/// </summary>
		public bool CanPaste()
		{
			// Paste is refused on a group row and when the clipboard holds no text.
			if (this.colViewBandEvents.IsGroupRow(this.colViewBandEvents.FocusedRowHandle))
				return false;
			IDataObject iData = Clipboard.GetDataObject();
			if (iData == null) return false;
			// Determine if the datatype is in a format that you can use
			if (!iData.GetDataPresent(DataFormats.Text)) return false;
			return true;
		}

		///<summary>
		///Called when user clicks the Paste toolbarbutton (startOnSelectedCol is always true)
		///Called when user presses ctrl + V (GridView.KeyDown)
		///</summary>
		public virtual void Paste()
		{
			this.Paste(true);
		}

		/// <summary>
		/// Override for every control that must act on paste
		/// </summary>
		//startOnSelectedCol=false -> paste complete rows, starting on first non-group row
		// startOnSelectedCol=true (default) -> paste on selected cell and staring column (if more than one column selected, then the staring column gets used, but not the ending one)
		public virtual void Paste(bool startOnSelectedCol)
		{
			GridView view = colViewBandEvents;
			if (view == null) return;
			IDataObject iData = Clipboard.GetDataObject();
			if (iData == null) return;
			// Determine if the datatype is in a format that you can use
			if (!iData.GetDataPresent(DataFormats.Text)) return;
			StringReader reader = new StringReader(iData.GetData(DataFormats.Text) as String);
			// With no focused row the paste starts at the first row.
			if (view.FocusedRowHandle == GridControl.InvalidRowHandle)//no selected rows
				view.MoveFirst();
			int indexStart = view.FocusedRowHandle;
			// A paste may only start on a data row; on a group row it returns at once.
			while (view.IsGroupRow(indexStart))
				return;//first line must be include in group

			// column
			int colStart = 0;
			if (view.FocusedColumn != null && startOnSelectedCol)
				colStart = view.FocusedColumn.VisibleIndex;

			// do not change the Type column
			if (ProfileMode && colStart == 0)
				colStart = 1;

			// one field is always the type (band number / signal number) and is not included in the copying process
			List<GridColumn> cols = new List<GridColumn>();
			// Collects visible columns from colStart rightwards; GetVisibleColumn returns null
			// past the last one, so only existing columns are kept. Example: colStart 1 with 6
			// visible columns gives columns 1 to 5.
			for (int i = 0; i < view.Columns.Count; i++)
			{
				GridColumn col = view.GetVisibleColumn(colStart + i);
				if (col != null)
				{
					cols.Add(col);
				}
			}

			if (cols.Count == 0)
				return;

			// From here on the pasting flag, the update lock and the exception handler are all
			// undone at the end of the method.
			pasting = true;
			GridColumn[] availableCol = cols.ToArray();
			view.InvalidValueException += view_InvalidValueException;
			bPasteAbort = false;
			bPasteFirstError = true;

			var expressionInfosToCompile = new List<ExpressionInfo>();

			var profile = this.profile;
			// for compilation all formula sections must be put inside BeginUpdate/EndUpdate.
			// Because this is not possible it will be done only on 1 tab page
			view.BeginUpdate();

			string strLine = reader.ReadLine();
			while (!string.IsNullOrEmpty(strLine))
			{
				string[] values = strLine.Split('\t');
				//loop on available columns
				for (int colCounter = 0; colCounter < availableCol.Length; colCounter++)
				{
					// Read-only columns are skipped, but their clipboard field is still used up
					// because locCol comes from the column's visible index.
					if (availableCol[colCounter].ReadOnly) continue;
					CBandEvent bandEvent = view.GetRow(indexStart) as CBandEvent;
					if (bandEvent == null)
						continue;
					// An expression is queued whenever its column is visited on a data row, before
					// the clipboard field is checked.
					if (availableCol[colCounter] == this.colLimit)
						expressionInfosToCompile.Add(bandEvent.LimitExpressionInfo);
					else if (availableCol[colCounter] == this.colTime)
						expressionInfosToCompile.Add(bandEvent.TimeExpressionInfo);
					else if (availableCol[colCounter] == this.colDeadBand)
						expressionInfosToCompile.Add(bandEvent.DeadBandExpressionInfo);

					//availablecol.VisibleIndex is the visible index in the table, colstart is the first colindex that will be pasted
					int locCol = availableCol[colCounter].VisibleIndex - colStart;
					// Short lines leave the remaining cells of the row unchanged.
					if (locCol >= values.Length) continue;//skip cols in clipbaord
					try
					{
						// Recorded so view_InvalidValueException can name the cell being written.
						pasteRow = indexStart;
						pasteColumn = availableCol[colCounter];
						var info = view.GetRowCellValue(indexStart, availableCol[colCounter]) as ExpressionInfo;
						if (info != null)
							info.Expression = values[locCol];
						else
							view.SetRowCellValue(indexStart, availableCol[colCounter], values[locCol]);
					}
					catch (Exception)
					{
						// A thrown write ends the paste; the handler is removed here and again
						// after the loop.
						view.InvalidValueException -= view_InvalidValueException;
						bPasteAbort = true;
						break;
					}
					if (bPasteAbort)//abort
						break;
				}

				if (bPasteAbort)//abort
					break;
				// If MoveNext cannot advance, the focused handle stays the same and the loop ends
				// instead of rewriting the last row forever.
				int pos = indexStart;
				view.MoveNext();
				indexStart = view.FocusedRowHandle;
				while (colViewBandEvents.IsGroupRow(indexStart))
				{
					this.colViewBandEvents.MoveNext();
					indexStart = this.colViewBandEvents.FocusedRowHandle;
				}
				if (indexStart == GridControl.InvalidRowHandle ||
					pos == indexStart)//MoveNext stays at same position
					break;//to prevent out of memory

				strLine = reader.ReadLine();
			}
			view.InvalidValueException -= view_InvalidValueException;
			this.pasteColumn = null;

			// Compilation runs after all cells are written, then the signal hook, one refresh and
			// one button update.
			CompileExpressions(expressionInfosToCompile, profile);
			DoAdditionalCompilation(this.compiler);
			gridControl.RefreshDataSource();
			UpdateExternalButtons();
			pasting = false;
			this.colViewBandEvents.EndUpdate();
		}

		/// <summary>
		/// Only the first invalid value of a paste shows a dialog, and Yes aborts the paste.
		/// EndUpdate and BeginUpdate around the message box let the grid repaint while it is open
		/// and restore the update lock. NoAction stops the grid from showing its own error so the
		/// paste can go on; a negative row is shown with the new-row text.
		/// </summary>
		private void view_InvalidValueException(object sender, InvalidValueExceptionEventArgs e)
		{
			if (bPasteFirstError)
			{
				bPasteFirstError = false;
				if (pasteColumn != null)
				{
					String pos = pasteRow < 0 ?
						Properties.Resources.NewRow : pasteRow.ToString();
					this.colViewBandEvents.EndUpdate();
					bPasteAbort = MessageBox.Show(this,
						String.Format(Properties.Resources.SignalGridPasteError,
							pasteColumn.Caption, pos, e.Value == null ? "NULL" : e.Value.ToString(), e.ErrorText), "",
						MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes;
					this.colViewBandEvents.BeginUpdate();
				}
			}
			e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.NoAction;
		}

		/// <summary>
		/// Reverse of CopyEventsFromBandTable: event e reads its five fields from startIndex + e*5.
		/// Example: startIndex 3, event 2 reads name from values[13], limit 14, dead band 15, time
		/// 16, used 17. Missing fields and null events are skipped, changed expressions are added
		/// to the caller's list, and the update lock is taken only if the caller has not taken it.
		/// </summary>
		public static void PasteEventsFromBandTable(string[] values, int startIndex, CInspectraBand band,
			ref bool bPasteFirstError, ref bool bPasteAbort, bool beginUpdatedAlreadyCalled,
			GridColumn callingColumn, int rowNumber, List<ExpressionInfo> expressionInfosToCompile)
		{
			if (!beginUpdatedAlreadyCalled)
				callingColumn.View.BeginUpdate();
			for (int eventType = 0; eventType < 4; eventType++)
			{
				CBandEvent ev = band.GetBandEvent(eventType);
				if (ev == null)
					continue;
				int i = startIndex + eventType * 5;
				if (i < values.Length)
					ev.Name = values[i];
				i++;
				if (i < values.Length)
				{
					ev.LimitExpressionInfo.Expression = values[i];
					expressionInfosToCompile.Add(ev.LimitExpressionInfo);
				}
				i++;
				if (i < values.Length)
				{
					ev.DeadBandExpressionInfo.Expression = values[i];
					expressionInfosToCompile.Add(ev.DeadBandExpressionInfo);
				}
				i++;
				if (i < values.Length)
				{
					ev.TimeExpressionInfo.Expression = values[i];
					expressionInfosToCompile.Add(ev.TimeExpressionInfo);
				}

				i++;
				if (i < values.Length)
				{
					bool used;
					// A non-boolean used value shows the error dialog only for the first error,
					// sharing the ref flags with the caller; Yes sets abort and the loop stops
					// after the current event.
					if (Boolean.TryParse(values[i], out used))
						ev.IsUsed = used;
					else if (bPasteFirstError)
					{
						bPasteFirstError = false;
						if (callingColumn != null)
						{
							callingColumn.View.EndUpdate();
							String message = GetIsUsedPasteErrorMessage(
								callingColumn.Caption, rowNumber, eventType, values[i]);
							bPasteAbort = MessageBox.Show(callingColumn.View.GridControl.Parent,
								message, "",
								MessageBoxButtons.YesNo,
								MessageBoxIcon.Error) == DialogResult.Yes;
							callingColumn.View.BeginUpdate();
						}
					}
				}
				if (bPasteAbort)//abort
					break;
			}
			if (!beginUpdatedAlreadyCalled)
				callingColumn.View.EndUpdate();
		}

		/// <summary>
		/// Fills the events paste-error resource with the column caption, row number, the used
		/// label and the value, showing null as "NULL".
		/// </summary>
		private static string GetIsUsedPasteErrorMessage(String captionOfPasteColumn, int rowNumber,
			int eventNumber, String value)
		{
			String type = Properties.Resources.Used;
			String valueStr = (value == null ? "NULL" : value);
			return String.Format(Properties.Resources.EventsGridPasteError,
				captionOfPasteColumn, rowNumber.ToString(), type, valueStr);
		}

		/// <summary>
		/// Aligns the compiler's profile with the given one, then compiles each queued info,
		/// passing true as the third argument when a profile exists and false otherwise, the same
		/// choice header clicking makes by ProfileMode. Does nothing without a compiler.
		/// </summary>
		public void CompileExpressions(List<ExpressionInfo> expressionInfosToCompile,
			InspectraSpectrumProfile profile)
		{
			if (this.compiler == null)
				return;

			if (this.compiler.Profile != profile)
				this.compiler.Profile = profile;

			if (profile != null)
			{
				// compile new expressions
				foreach (var info in expressionInfosToCompile)
					this.compiler.CompileExpression(info, false, true);
			}
			else
			{
				foreach (var info in expressionInfosToCompile)
					this.compiler.CompileExpression(info, false, false);
			}
		}



		private void UpdateExternalButtons()
		{
			// Asks the host table control to refresh its buttons; all four arguments are false.
			if (this.editableEventsTableControl != null)
				this.editableEventsTableControl.UpdateButtons(false, false, false, false);
		}

		#endregion

		private void colViewBandEvents_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
		{
			// The row menu always offers find and replace, adds copy events when a selected event
			// row exists, and adds paste events when the clipboard holds text and focus is not on
			// a group row.
			if (e.MenuType == GridMenuType.Row)
			{
				var imageReplace = Properties.Resources.replace16;
				var imageCopy = qualelia.Icons.Gui.Standard.Images.Copy(16);
				var imagePaste = qualelia.Icons.Gui.Standard.Images.Paste(16);
				var EventReplace = Properties.Resources.GridFindReplace;
				e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(EventReplace, ReplacePopupHandler, imageReplace));//create Find and Replace menu
				if (this.CanCopy(false))
				{
					var copyRow = "&" + Properties.Resources.CopyEvents;
					e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(copyRow, this.OnCopyRows, imageCopy));
				}
				if (this.CanPaste())
				{
					var pasteRow = "&" + Properties.Resources.PasteEvents;
					e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(pasteRow, this.OnPasteRows, imagePaste));
				}
			}
		}

		private void OnCopyRows(object sender, EventArgs e)
		{
			this.Copy(true);
		}

		private void OnPasteRows(object sender, EventArgs e)
		{
			// Pastes whole rows from the first column, or from column 1 in profile mode.
			this.Paste(false);
		}

		/// <summary>
		/// Each click creates a new modeless replace form, owned by the parent form and centered
		/// over it; the field keeps only the latest one.
		/// </summary>
		private void ReplacePopupHandler(object sender, EventArgs e)
		{
			replaceForm = new ReplaceForm(colViewBandEvents, null);
			replaceForm.FormClosing += OnReplaceFormClose;
			ParentForm.AddOwnedForm(replaceForm);
			Point p = ParentForm.Location;
			Size size = ParentForm.Size;
			replaceForm.Location =
				new Point(p.X + size.Width / 2 - replaceForm.Width / 2,
					p.Y + size.Height / 2 - replaceForm.Height / 2);
			replaceForm.Show();
		}

		/// <summary>
		/// Unhooks the closing form from its owner and from this handler, clears the field only if
		/// it is the latest form, and reactivates the parent form.
		/// </summary>
		private void OnReplaceFormClose(object sender, CancelEventArgs e)
		{
			var closingForm = (Form)sender;
			ParentForm.RemoveOwnedForm(closingForm);
			closingForm.FormClosing -= OnReplaceFormClose;
			if (this.replaceForm == closingForm)
				this.replaceForm = null;
			ParentForm.Activate();
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer-created components before the base control.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: a GridControl2 with one grid view and eight columns bound by FieldName
		/// to CBandEvent properties, sorted by ToMonitorString then EventNumber, with multi-select
		/// on. RowStyle, CellValueChanged, CellValueChanging and MouseUp are wired here; the other
		/// view events are wired in InitHere.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraEventsSubControl));
			this.gridControl = new cytaRio.QuadaRo.Common.Controls.Grid.GridControl2();
			this.colViewBandEvents = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colNumber = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colToMonitor = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colLimit = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDeadBand = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colEventName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.colTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colIsUsed = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemCheckEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colViewBandEvents)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// gridControl
			// 
			resources.ApplyResources(this.gridControl, "gridControl");
			this.gridControl.MainView = this.colViewBandEvents;
			this.gridControl.Name = "gridControl";
			this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.repositoryItemCheckEdit1,
				this.repositoryItemTextEdit1,
				this.repositoryItemComboBox1,
				this.repositoryItemCheckEdit2,
				this.repositoryItemTextEdit2});
			this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.colViewBandEvents});
			// 
			// colViewBandEvents
			// 
			this.colViewBandEvents.Appearance.Row.BackColor = ((System.Drawing.Color)(resources.GetObject("colViewBandEvents.Appearance.Row.BackColor")));
			this.colViewBandEvents.Appearance.Row.Options.UseBackColor = true;
			this.colViewBandEvents.Appearance.Row.Options.UseTextOptions = true;
			this.colViewBandEvents.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colViewBandEvents.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colNumber,
				this.colToMonitor,
				this.colLimit,
				this.colDeadBand,
				this.colEventName,
				this.colTime,
				this.colType,
				this.colIsUsed});
			this.colViewBandEvents.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
			this.colViewBandEvents.GridControl = this.gridControl;
			this.colViewBandEvents.GroupCount = 1;
			resources.ApplyResources(this.colViewBandEvents, "colViewBandEvents");
			this.colViewBandEvents.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
			this.colViewBandEvents.IndicatorWidth = 24;
			this.colViewBandEvents.Name = "colViewBandEvents";
			this.colViewBandEvents.OptionsBehavior.AllowGroupExpandAnimation = DevExpress.Utils.DefaultBoolean.False;
			this.colViewBandEvents.OptionsBehavior.AutoPopulateColumns = false;
			this.colViewBandEvents.OptionsBehavior.AutoSelectAllInEditor = false;
			this.colViewBandEvents.OptionsBehavior.AutoUpdateTotalSummary = false;
			this.colViewBandEvents.OptionsBehavior.KeepGroupExpandedOnSorting = false;
			this.colViewBandEvents.OptionsCustomization.AllowColumnMoving = false;
			this.colViewBandEvents.OptionsCustomization.AllowFilter = false;
			this.colViewBandEvents.OptionsCustomization.AllowGroup = false;
			this.colViewBandEvents.OptionsCustomization.AllowSort = false;
			this.colViewBandEvents.OptionsDetail.AllowZoomDetail = false;
			this.colViewBandEvents.OptionsDetail.EnableMasterViewMode = false;
			this.colViewBandEvents.OptionsMenu.EnableColumnMenu = false;
			this.colViewBandEvents.OptionsMenu.EnableFooterMenu = false;
			this.colViewBandEvents.OptionsMenu.EnableGroupPanelMenu = false;
			this.colViewBandEvents.OptionsNavigation.EnterMoveNextColumn = true;
			this.colViewBandEvents.OptionsPrint.AutoWidth = false;
			this.colViewBandEvents.OptionsPrint.ExpandAllGroups = false;
			this.colViewBandEvents.OptionsPrint.PrintFooter = false;
			this.colViewBandEvents.OptionsPrint.PrintGroupFooter = false;
			this.colViewBandEvents.OptionsPrint.PrintHeader = false;
			this.colViewBandEvents.OptionsPrint.PrintHorzLines = false;
			this.colViewBandEvents.OptionsPrint.PrintVertLines = false;
			this.colViewBandEvents.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.colViewBandEvents.OptionsSelection.EnableAppearanceHideSelection = false;
			this.colViewBandEvents.OptionsSelection.MultiSelect = true;
			this.colViewBandEvents.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			this.colViewBandEvents.OptionsView.ShowDetailButtons = false;
			this.colViewBandEvents.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.colViewBandEvents.OptionsView.ShowGroupPanel = false;
			this.colViewBandEvents.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
			this.colViewBandEvents.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
				new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colToMonitor, DevExpress.Data.ColumnSortOrder.Ascending),
				new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colNumber, DevExpress.Data.ColumnSortOrder.Ascending)});
			this.colViewBandEvents.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.viewBandEvents_RowStyle);
			this.colViewBandEvents.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewBandEvents_CellValueChanged);
			this.colViewBandEvents.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewBandEvents_CellValueChanging);
			this.colViewBandEvents.MouseUp += new System.Windows.Forms.MouseEventHandler(this.viewBandsEvents_MouseUp);
			// 
			// colNumber
			// 
			resources.ApplyResources(this.colNumber, "colNumber");
			this.colNumber.FieldName = "EventNumber";
			this.colNumber.Name = "colNumber";
			this.colNumber.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
			// 
			// colToMonitor
			// 
			resources.ApplyResources(this.colToMonitor, "colToMonitor");
			this.colToMonitor.FieldName = "ToMonitorString";
			this.colToMonitor.Name = "colToMonitor";
			this.colToMonitor.Tag = "";
			// 
			// colLimit
			// 
			resources.ApplyResources(this.colLimit, "colLimit");
			this.colLimit.FieldName = "LimitExpressionInfo";
			this.colLimit.Name = "colLimit";
			this.colLimit.Tag = "0";
			// 
			// colDeadBand
			// 
			resources.ApplyResources(this.colDeadBand, "colDeadBand");
			this.colDeadBand.FieldName = "DeadBandExpressionInfo";
			this.colDeadBand.Name = "colDeadBand";
			this.colDeadBand.Tag = "1";
			// 
			// colEventName
			// 
			resources.ApplyResources(this.colEventName, "colEventName");
			this.colEventName.ColumnEdit = this.repositoryItemTextEdit2;
			this.colEventName.FieldName = "Name";
			this.colEventName.Name = "colEventName";
			this.colEventName.Tag = "3";
			// 
			// repositoryItemTextEdit2
			// 
			resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
			this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
			// 
			// colTime
			// 
			resources.ApplyResources(this.colTime, "colTime");
			this.colTime.FieldName = "TimeExpressionInfo";
			this.colTime.Name = "colTime";
			this.colTime.Tag = "2";
			// 
			// colType
			// 
			resources.ApplyResources(this.colType, "colType");
			this.colType.FieldName = "TypeString";
			this.colType.Name = "colType";
			this.colType.OptionsColumn.AllowEdit = false;
			// 
			// colIsUsed
			// 
			resources.ApplyResources(this.colIsUsed, "colIsUsed");
			this.colIsUsed.ColumnEdit = this.repositoryItemCheckEdit2;
			this.colIsUsed.FieldName = "IsUsed";
			this.colIsUsed.Name = "colIsUsed";
			this.colIsUsed.Tag = "4";
			// 
			// repositoryItemCheckEdit2
			// 
			resources.ApplyResources(this.repositoryItemCheckEdit2, "repositoryItemCheckEdit2");
			this.repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
			// 
			// repositoryItemCheckEdit1
			// 
			resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
			this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
			// 
			// repositoryItemTextEdit1
			// 
			resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// repositoryItemComboBox1
			// 
			resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
			this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons"))))});
			this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
			// 
			// InspectraEventsSubControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gridControl);
			this.Name = "InspectraEventsSubControl";
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colViewBandEvents)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
