/*
 * A settings page for the event table that copies EventTableSettings into its controls and back.
 * The constructor stores the settings, reads the table's info field names only for a non-default
 * page, builds the designer controls, swaps the placeholder combobox for a checked combobox, and
 * tags each standard-column checkbox with its column key. LoadProperties fills the controls;
 * SavePropertiesInternal writes them back, adding or removing VisibleColumns entries and
 * rebuilding ColumnFieldIds and AckComments. Selected loads and UnSelected saves without
 * persisting, while SaveProperties persists only when editing defaults. The acknowledgement
 * comments live in a List<Item> bound to the grid, which the grid and button handlers edit in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid.Handler;
using qualelia.HD.Common;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;

namespace qualelia.View.EventTable.Dialogs
{
	internal partial class ControlColumns : UserControl, IViewPropertyControl2
	{
		/// <summary>
		/// When true, the page edits default settings: custom info fields and the comment list are
		/// locked, and SaveProperties also writes to the registry.
		/// </summary>
		private readonly bool showDefaults;
		private readonly HostType hostType;
		private readonly EventTableSettings settings;
		/// <summary>
		/// Created at runtime by InitInfoFieldsCombobox in place of cbFieldsDummy, so it must exist
		/// before LoadProperties runs.
		/// </summary>
		private CheckedCombobox infoFieldsCombobox;
		// To avoid string comparisons
		private readonly IEnumerable<string> infoFieldNames;
		/// <summary>
		/// Each checkbox's Tag holds the VisibleColumns key it toggles; the Tags are assigned in
		/// the constructor right after this array is built.
		/// </summary>
		private readonly CheckBox[] standardColumns;

		public ControlColumns(EventTableSettings settings, HostType hostType, EventTable eventTable, bool showDefaults)
		{
			this.settings = settings;
			// Left null for a default page, in which case LoadInfoFieldColumns adds nothing.
			if (!showDefaults)
				infoFieldNames = eventTable?.GetInfoFieldNames();
			this.hostType = hostType;
			this.showDefaults = showDefaults;
			// Must run before the icon and combobox setup, since both use controls created here.
			InitializeComponent();
			InitializeControlIcons();
			InitInfoFieldsCombobox();
			standardColumns =
				new CheckBox[]
				{
					cbStore, cbFolder, cbPath, cbEvent, cbStamp, cbTrigger, cbPriority, cbMessage, cbComment1, cbComment2, cbAck, cbAckStamp, cbAckComment, cbAckOsUser,
					cbAckHdUser, cbAckClientUser, cbNoteComment, cbNoteFile, cbInfoUri,
				};
			// These Tag strings are the keys matched against VisibleColumns on load and save; note
			// cbEvent maps to "Name" and cbNoteComment to "Comment".
			cbStore.Tag = "Store";
			cbFolder.Tag = "Folder";
			cbPath.Tag = "Path";
			cbEvent.Tag = "Name";
			cbStamp.Tag = "Stamp";
			cbTrigger.Tag = "Trigger";
			cbPriority.Tag = "Priority";
			cbMessage.Tag = "Message";
			cbComment1.Tag = "Comment1";
			cbComment2.Tag = "Comment2";
			cbAck.Tag = "AckState";
			cbAckStamp.Tag = "AckStamp";
			cbAckComment.Tag = "AckComment";
			cbAckOsUser.Tag = "UserOs";
			cbAckHdUser.Tag = "UserHd";
			cbAckClientUser.Tag = "UserClient";
			cbNoteComment.Tag = "Comment";
			cbNoteFile.Tag = "FileName";
			cbInfoUri.Tag = "Uri";
			// A default page forces automatic info fields and disables the comment grid and its
			// buttons.
			if (showDefaults)
			{
				rbFieldsCustom.Enabled = false;
				infoFieldsCombobox.Enabled = false;
				rbFieldsCustom.Checked = false;
				rbFieldsAuto.Checked = true;
				gridComment.Enabled = false;
				pnlComment.Enabled = false;
			}

			// Reporting hosts hide the acknowledgement options group entirely.
			if (hostType == HostType.QualeliaReporting)
			{
				gbAckOptions.Visible = false;
			}
		}

		private void InitializeControlIcons()
		{
			btnRemoveComment.Image = Icons.Gui.Standard.Images.Delete(16);
			btnDown.Image = Icons.Gui.Standard.Images.ArrowDown(16);
			btnUp.Image = Icons.Gui.Standard.Images.ArrowUp(16);
		}

		private void InitInfoFieldsCombobox()
		{
			// to easily add context menu, combobox must be added at runtime, and old combobox hidden
			infoFieldsCombobox = new CheckedCombobox { ShowContextMenu = true };
			// Copies the placeholder's placement so the new combobox takes its spot in gbFields.
			infoFieldsCombobox.Location = cbFieldsDummy.Location;
			infoFieldsCombobox.TabIndex = cbFieldsDummy.TabIndex;
			infoFieldsCombobox.Dock = cbFieldsDummy.Dock;
			infoFieldsCombobox.Anchor = cbFieldsDummy.Anchor;
			infoFieldsCombobox.Width = cbFieldsDummy.Width;

			gbFields.Controls.Remove(cbFieldsDummy);
			gbFields.Controls.Add(infoFieldsCombobox);
		}

		public void Selected()
		{
			LoadProperties();
		}

		public void UnSelected()
		{
			SavePropertiesInternal(false);
		}

		public void LoadProperties()
		{
			// Clearing first keeps repeated loads from duplicating combobox items.
			infoFieldsCombobox.Clear();

			foreach (var cb in standardColumns)
			{
				cb.Checked = false;
			}
			cbDisplayDate.Checked = settings.ShowDate;
			cbTwoDigitYears.Checked = settings.ShowShortYear;
			cbMilliSec.Checked = settings.ShowMilliseconds;
			cbAckAllow.Checked = settings.AllowAck;
			cbAckCommentInput.Checked = settings.AllowAckTextInput;
			cbAckCommentRequired.Checked = settings.ForceAckComment;
			if (showDefaults)
			{
				rbFieldsAuto.Checked = true;
				rbFieldsCustom.Checked = false;
			}
			else
			{
				rbFieldsAuto.Checked = settings.AutoColumnsFields;
				rbFieldsCustom.Checked = !settings.AutoColumnsFields;
			}

			// A box is checked only when VisibleColumns has its key with a width above zero, so an
			// entry of width 0 leaves it unchecked.
			foreach (var cb in standardColumns)
			{
				// ReSharper disable once AccessToModifiedClosure
				cb.Checked = settings.VisibleColumns.Exists(cd => cd.Key == (string)cb.Tag && cd.Value > 0);
			}

			var items = new List<Item>();
			// Each string is wrapped in an Item so the column bound to "Value" can edit it; the
			// grid then edits this list directly.
			settings.AckComments.ForEach(s => items.Add(new Item(s)));
			gridComment.DataSource = items;
			if (items.Count > 0)
			{
				viewComment.FocusedRowHandle = 0;
			}
			LoadInfoFieldColumns();

			infoFieldsCombobox.Enabled = rbFieldsCustom.Checked;
			// NumericUpDown throws on out-of-range values, so the stored width is clamped to
			// 25..1000: a stored 10 shows as 25, 2000 as 1000.
			udMinimumColumnWidth.Value = Math.Min(udMinimumColumnWidth.Maximum, Math.Max(udMinimumColumnWidth.Minimum, settings.MinimumColumnWidth));
		}

		private void LoadInfoFieldColumns()
		{
			if (infoFieldNames == null)
			{
				return;
			}

			// Names already in the combobox, used to tell known stored ids from unknown ones.
			var fieldNameSet = new HashSet<string>();

			foreach (string name in infoFieldNames)
			{
				// Skipped because the note checkboxes already cover these two fields.
				if (name == "Comment" || name == "FileName")
				{
					continue;
				}

				infoFieldsCombobox.Add(name, false);
				fieldNameSet.Add(name);
			}

			// Known ids are checked, and HdId ids are first turned into a display name; unknown
			// ids are added wrapped in brackets and checked, e.g. "Foo" becomes "[Foo]" while
			// "[Foo]" stays as is.
			foreach (string id in settings.ColumnFieldIds)
			{
				if (fieldNameSet.Contains(id))
				{
					string name = id;
					if (HdId.IsHdId(id))
					{
						// GetFieldName yields an empty string when the id has no backslash sub id
						// or its parsing fails.
						name = GetFieldName(id);
					}

					infoFieldsCombobox.SetItemChecked(name, true);
				}
				else
				{
					string name = id;
					if (!name.StartsWith("[") || !name.EndsWith("]"))
					{
						name = "[" + id + "]";
					}

					infoFieldsCombobox.Add(name, false);
					fieldNameSet.Add(name);
					infoFieldsCombobox.SetItemChecked(name, true);
				}
			}
		}

		public void SaveProperties()
		{
			SavePropertiesInternal(showDefaults);
		}

		/// <summary>
		/// saveToRegistry is true only through SaveProperties on a default page.
		/// </summary>
		private void SavePropertiesInternal(bool saveToRegistry)
		{
			settings.ShowDate = cbDisplayDate.Checked;
			settings.ShowShortYear = cbTwoDigitYears.Checked;
			settings.ShowMilliseconds = cbMilliSec.Checked;
			settings.AllowAck = cbAckAllow.Checked;
			settings.AllowAckTextInput = cbAckCommentInput.Checked;
			settings.ForceAckComment = cbAckCommentRequired.Checked;
			settings.AutoColumnsFields = rbFieldsAuto.Checked;
			settings.MinimumColumnWidth = decimal.ToInt32(udMinimumColumnWidth.Value);

			foreach (var cb in standardColumns)
			{
				var name = (string)cb.Tag;
				var col = settings.VisibleColumns.Find(e => e.Key == name);
				// Find returns a default pair with a null Key when absent. A newly checked column
				// gets width 60; an existing entry keeps its width.
				if (cb.Checked && col.Key == null)
				{
					// ReSharper disable once UseObjectOrCollectionInitializer
					var kvp = new KeyValuePair<string, int>(name, 60);
					settings.VisibleColumns.Add(kvp);
				}
				else if (!cb.Checked && col.Key != null)
				{
					settings.VisibleColumns.Remove(col);
				}
			}

			// ColumnFieldIds is rebuilt from the checked items' text; unchecked items also lose
			// any VisibleColumns entry, looked up by their prefixed field name.
			settings.ColumnFieldIds.Clear();
			foreach (System.Windows.Forms.ListViewItem item in infoFieldsCombobox.Items)
			{
				var fieldName = EventTable.GetFieldNameWithPrefix(item.Text);
				var col = settings.VisibleColumns.Find(e => e.Key == fieldName);
				if (item.Checked)
				{
					// if column doesn't exist in the vissible columns, its width it not specified
					settings.ColumnFieldIds.Add(item.Text);
				}
				else if (!item.Checked && col.Key != null)
				{
					settings.VisibleColumns.Remove(col);
				}
			}

			settings.AckComments.Clear();
			// Commits an in-progress cell edit so the typed text is in the list before it is
			// copied.
			viewComment.PostEditor();
			if (gridComment.DataSource is List<Item> items)
			{
				items.ForEach(item => settings.AckComments.Add(item.Value));
			}

			if (saveToRegistry)
			{
				settings.SaveToRegistry();
			}
		}

		public void CancelProperties()
		{
			// nothing to be done
		}

		public void CloseProperties()
		{
			// nothing to be done
		}

		/// <summary>
		/// Editing an existing row to empty text deletes that row; typing non-empty text in the
		/// new-item row, whose handle is negative, appends an Item. After a delete, focus is
		/// clamped so it does not go past RowCount - 2.
		/// </summary>
		private void view_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
		{
			if (!(sender is DevExpress.XtraGrid.Views.Grid.GridView view))
			{
				return;
			}

			if (!(view.DataSource is List<Item> items))
			{
				return;
			}

			string value = view.ActiveEditor?.EditValue as string;

			if (e.RowHandle >= 0)
			{
				if (!string.IsNullOrEmpty(value))
				{
					return;
				}

				int rowIndex = view.GetDataSourceRowIndex(e.RowHandle);
				items.RemoveAt(rowIndex);
				view.RefreshData();
				if (view.RowCount > 1)
				{
					view.FocusedRowHandle = Math.Min(view.RowCount - 2, rowIndex);
				}
			}
			else
			{
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				items.Add(new Item(value));
				view.RefreshData();
				// After an append, focus moves to handle RowCount.
				view.FocusedRowHandle = view.RowCount;
			}
		}

		private void view_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			if (sender == viewComment)
			{
				// All three buttons need acknowledgement allowed; Up is off on the first row and
				// Down is off from handle RowCount - 2 onward.
				btnRemoveComment.Enabled = cbAckAllow.Checked && viewComment.FocusedRowHandle >= 0;
				btnDown.Enabled = cbAckAllow.Checked && viewComment.FocusedRowHandle >= 0 && viewComment.FocusedRowHandle < viewComment.RowCount - 2;
				btnUp.Enabled = cbAckAllow.Checked && viewComment.FocusedRowHandle >= 1;
			}
		}

		private void cbAckAllow_CheckedChanged(object sender, EventArgs e)
		{
			bool value = cbAckAllow.Checked;
			cbAckCommentInput.Enabled = value;
			cbAckCommentRequired.Enabled = value;
			if (!showDefaults)
			{
				gridComment.Enabled = value;
			}

			// Re-runs the focus handler so the button states follow the new checkbox state.
			view_FocusedRowChanged(viewComment,
			                       new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(viewComment.FocusedRowHandle, viewComment.FocusedRowHandle));
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (sender != btnRemoveComment)
			{
				return;
			}

			// Maps the focused handle to a list index, removes that Item and refreshes, using the
			// same focus clamp as the cell-edit delete.
			int rowIdx = viewComment.GetDataSourceRowIndex(viewComment.FocusedRowHandle);
			if (viewComment.DataSource is List<Item> comments)
			{
				comments.RemoveAt(rowIdx);
			}

			viewComment.RefreshData();
			if (viewComment.RowCount > 1)
			{
				viewComment.FocusedRowHandle = Math.Min(viewComment.RowCount - 2, rowIdx);
			}

			if (sender == btnRemoveComment)
			{
				view_FocusedRowChanged(viewComment,
				                       new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs(viewComment.FocusedRowHandle,
				                                                                                     viewComment.FocusedRowHandle));
			}
		}

		private void btnUpDown_Click(object sender, EventArgs e)
		{
			var items = viewComment.DataSource as List<Item>;
			if (items == null)
			{
				return;
			}

			int rowHandle = viewComment.FocusedRowHandle;
			int index1 = viewComment.GetDataSourceRowIndex(rowHandle);
			// index2 is the row above for Up and the row below for Down; the two Items swap in the
			// list and focus follows the moved item.
			int index2 = viewComment.GetDataSourceRowIndex(rowHandle + (sender == btnUp ? -1 : 1));

			Item item = items[index2];
			items[index2] = items[index1];
			items[index1] = item;

			viewComment.RefreshData();
			viewComment.FocusedRowHandle = rowHandle + (sender == btnUp ? -1 : 1);
		}

		private void rbFields_CheckedChanged(object sender, EventArgs e)
		{
			infoFieldsCombobox.Enabled = rbFieldsCustom.Checked;
		}

		/// <summary>
		/// Returns an empty string unless the sub id contains a backslash; then it uses the event
		/// field name, and for sub ids starting with "[0:" the resource string for the prefixed
		/// name when one exists. An exception returns whatever value was reached.
		/// </summary>
		private static string GetFieldName(string id)
		{
			string fieldName = string.Empty;
			try
			{
				string subId = HdId.GetSubId(id);
				if (subId.LastIndexOf('\\') >= 0)
				{
					// name of an event field (actually the name of an info field in EventTableEventFields)
					fieldName = HdId.GetEventFieldName(id);
					if (subId.StartsWith("[0:"))
					{
						// lookup the displayed name for the resource if possible
						string prefixedFieldName = EventTable.GetFieldNameWithPrefix(fieldName);
						fieldName = Resources.ResourceManager.GetString(prefixedFieldName) ?? fieldName;
					}
				}
			}
			catch
			{
				// ignore
			}

			return fieldName;
		}

		/// <summary>
		/// Row object for the comment grid; its Value property is the column's FieldName, and the
		/// parameterless constructor starts it empty.
		/// </summary>
		private class Item
		{
			public Item(string value)
			{
				Value = value;
			}

			public Item()
			{
				Value = string.Empty;
			}

			public string Value { get; set; }
		}
	}
}
