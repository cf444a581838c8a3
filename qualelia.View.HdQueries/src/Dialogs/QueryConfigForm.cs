/*
 * Runs a modal dialog that edits a tree of server and local multi-query entries, plus the query
 * list and time range of whichever entry is selected. On each tree selection change, the form's
 * current range and query list are first written back into the previously selected entry
 * (prevMultiQuery), and then the new entry is loaded into the query control and range widgets.
 * GetServerQueries and GetLocalQueries do the same write-back before returning the tree's lists,
 * so reading them includes the last unsaved edits. An edit right, computed once in the
 * constructor, gates the buttons, shortcuts and context-menu items; server nodes stay read-only
 * without it. Copy, cut and paste work on deep clones held in copiedNodes, with expand states
 * carried by a serializer and names made unique on paste.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Utilities;
using qualelia.View.HdQueries.Controls;
using qualelia.View.HdQueries.Properties;
using qualelia.View.Utility;

namespace qualelia.View.HdQueries.Dialogs
{
	/// <summary>
	/// EnableOrDisable toggles only the OK button; all other controls keep their state.
	/// </summary>
	public class QueryConfigForm : DisablableViewForm
	{
		private readonly IHdReader hdReader;
		/// <summary>
		/// The entry whose queries and range are currently shown in the controls. It is null when
		/// nothing is selected, and it is reset to null by GetServerQueries and GetLocalQueries
		/// once they have written it back.
		/// </summary>
		private IMultiHdQuery prevMultiQuery;
		/// <summary>
		/// When StartTicks &lt; StopTicks, SetRange shows these bounds in lbBegin and lbEnd and
		/// relabels the infinite option. Otherwise it hides those labels.
		/// </summary>
		private TimeRangeUtc limitedRange;
		private readonly QueryTreeControl ctrlTree;
		private readonly QueryControl ctrlQuery;
		/// <summary>
		/// Clipboard of deep clones. PasteElements clones each entry again, so the same clipboard
		/// can be pasted several times.
		/// </summary>
		private readonly List<Node> copiedNodes;
		/// <summary>
		/// Records the expand states of the originals at copy time. Paste renames and reparents
		/// those records before restoring them onto the pasted nodes.
		/// </summary>
		private readonly TreeExpandStateSerializer2 copyExpandStateSerializer;
		private ContextMenuStrip treeContextMenu;
		private ToolStripMenuItem miExpandAll;
		private ToolStripMenuItem miCollapseAll;
		private ToolStripMenuItem miCopySelectedElements;
		private ToolStripMenuItem miPasteCopiedElements;
		private ToolStripMenuItem miCutSelectedElements;
		private ToolStripMenuItem miDeleteSelectedElements;
		private ToolStripMenuItem miDeleteAllElements;
		private ToolStripMenuItem miRenameElement;
		private ToolStripMenuItem miAddFolder;
		private ToolStripMenuItem miAddQuery;

		private IContainer components;
		private Button btnCancel;
		private Button btnOk;
		private SplitContainer splitter;
		private GroupBox gbQueries;
		private Button btnRemove;
		private Button btnNewQuery;
		private Button btnNewFolder;
		private Panel pnlTree;
		private Button btnNewStmt;
		private Panel pnlQuery;
		private ToolTip toolTip;
		private Label label1;
		private DateTimePicker dtFrom;
		private RadioButton radioFrom;
		private DateTimePicker dtTo;
		private ComboBox comboUnit;
		private NumericUpDown udLast;
		private RadioButton radioLast;
		private RadioButton radioInfinite;
		private RadioButton radioVariable;
		private GroupBox gbQuery;
		private GroupBox gbRange;
		private Label lbEnd;
		private Label lbBegin;
		private Label label2;
		private Label label3;

		/// <summary>
		/// Chains to the full constructor with no store-name limit (null) and a fixed TimeRangeUtc
		/// value as limitedRange.
		/// </summary>
		public QueryConfigForm(IView v, QueryType queryType, List<IMultiHdQuery> serverQueries,
			List<IMultiHdQuery> localQueries, IHdReaderWF reader, string localName)
			: this(v, queryType, serverQueries, localQueries, new TimeRangeUtc(1, 0, true), null, reader, localName) { }

		public QueryConfigForm(IView v, QueryType queryType, List<IMultiHdQuery> serverQueries,
			List<IMultiHdQuery> localQueries, TimeRangeUtc limitedRange, List<string> limitedStoreNames, IHdReaderWF reader, string localName) : base(v)
		{
			hdReader = reader;
			PdaClientUser user = reader.UserManager.GetCurrentUser() as PdaClientUser;
			// Editing is allowed when user management is inactive, when the reader lacks the
			// HdQueryUM feature, or when the current user has the EditHdQueries right. The value
			// is fixed for the form's lifetime.
			HasHdEditRight = !reader.UserManager.IsActive()
					|| (!reader.CheckReaderFeature(ReaderFeature.HdQueryUM))
					|| (user != null && user.HasRight(PdaClientUser.ServerFlags.EditHdQueries));

			this.limitedRange = limitedRange;

			InitializeComponent();
			InitializeIcons();
			this.dtFrom.CustomFormat = TimeFormatter.FormatString;
			this.dtTo.CustomFormat = TimeFormatter.FormatString;

			prevMultiQuery = null;

			// The query control replaces the designer placeholder pnlQuery. It takes over the
			// placeholder's bounds and anchor in the same parent, and the placeholder is then
			// removed.
			ctrlQuery = new QueryControl(queryType, reader, HasHdEditRight, limitedStoreNames);
			ctrlQuery.Bounds = this.pnlQuery.Bounds;
			ctrlQuery.Anchor = this.pnlQuery.Anchor;
			this.pnlQuery.Parent.Controls.Add(ctrlQuery);
			this.pnlQuery.Parent.Controls.Remove(pnlQuery);

			// The tree control replaces pnlTree the same way. It must exist before
			// ConfigureTreeContextMenu runs, because the menu images come from its ImageList.
			ctrlTree = new QueryTreeControl(queryType, reader.ServerHost, localName, limitedRange);
			ctrlTree.Bounds = this.pnlTree.Bounds;
			ctrlTree.Anchor = this.pnlTree.Anchor;
			this.pnlTree.Parent.Controls.Add(ctrlTree);
			this.pnlTree.Parent.Controls.Remove(pnlTree);
			ctrlTree.AllowDrop = true;
			ctrlTree.MultiSelect = true;
			ctrlTree.HasHdEditRight = HasHdEditRight;
			ctrlTree.SetServerQueries(serverQueries);
			ctrlTree.SetLocalQueries(localQueries);
			ctrlTree.SelectionChanged += OnTreeSelectionChanged;
			ctrlTree.KeyDown += tree_OnKeyDown;
			ctrlTree.Tree.MouseUp += tree_MouseUp;

			// SetRange writes only to pickers that already have a handle. When a handle is created
			// later, the selected entry's range is reapplied through BeginInvoke, which runs after
			// handle creation completes.
			dtFrom.HandleCreated += OnDatePickerCreated;
			dtTo.HandleCreated += OnDatePickerCreated;

			// For any other query type, the title stays as the designer resources set it.
			switch (queryType)
			{
				case QueryType.Event:
					Text = Resources.EventQueryConfiguration;
					break;
				case QueryType.TimePeriod:
					Text = Resources.TimePeriodQueryConfiguration;
					break;
			}

			copiedNodes = new List<Node>();
			copyExpandStateSerializer = new TreeExpandStateSerializer2();

			ConfigureTreeContextMenu();

			// Starts in the nothing-selected state: the range group and the new-statement button
			// are disabled.
			UpdateButtons(null);

			AutoSelectionHelper.Register(this.Controls);
		}

		public IMultiHdQuery SelectedQuery
		{
			get
			{
				return ctrlTree.SelectedQuery;
			}
			set
			{
				// UpdateButtons receives the tree's resulting selection rather than the value that
				// was passed in.
				ctrlTree.SelectedQuery = value;
				UpdateButtons(ctrlTree.SelectedQuery);
			}
		}

		public bool HasHdEditRight { get; }

		private void InitializeIcons()
		{
			this.Icon = Icons.Gui.All.Ico.SqlQuestionmark();
			btnNewStmt.Image = Icons.Gui.Standard.Images.Plus(16);
			btnRemove.Image = Icons.Gui.Standard.Images.Delete(16);
			btnNewFolder.Image = Icons.Gui.All.Images.FolderOpen(16);
			btnNewQuery.Image = Icons.Gui.All.Images.SqlQuestionmark(16);
		}

		void OnDatePickerCreated(object sender, EventArgs e)
		{
			if (prevMultiQuery != null)
			{
				BeginInvoke(new Action<QueryRange>(SetRange), prevMultiQuery.Range);
			}
		}

		/// <summary>
		/// The radio state is derived from the range as follows. FromTo selects radioFrom and
		/// Infinite selects radioInfinite. With neither set, a valid Range selects radioLast and an
		/// invalid Range selects radioVariable, the encoding that GetRange produces.
		/// </summary>
		public void SetRange(QueryRange qRange)
		{
			this.radioFrom.Checked = qRange.FromTo;
			this.radioInfinite.Checked = qRange.Infinite;
			this.radioLast.Checked = (!qRange.Infinite && !qRange.FromTo && qRange.Range.IsValid());
			this.radioVariable.Checked = (!qRange.Infinite && !qRange.FromTo && !qRange.Range.IsValid());
			if (limitedRange.StartTicks < limitedRange.StopTicks)
			{
				radioInfinite.Text = Resources.AvailableTimerange;
				lbBegin.Text = TimeFormatter.FormatTime(limitedRange.StartTicks);
				lbEnd.Text = TimeFormatter.FormatTime(limitedRange.StopTicks);
			}
			else
			{
				lbBegin.Visible = false;
				lbEnd.Visible = false;
				label2.Visible = false;
				label3.Visible = false;
			}

			TimeRangeUtc range = qRange.Range;
			// Outside FromTo mode, the pickers show the 14 days ending now instead of the stored
			// range. For example, now = day 100 gives day 86 to day 100.
			if (!qRange.FromTo)
			{
				long startTics = DateTime.UtcNow.Ticks;
				range = new TimeRangeUtc(startTics - TimeSpan.FromDays(14).Ticks, startTics, true);
			}

			// Swaps an invalid range so the From picker receives the StopTicks value and the To
			// picker receives the StartTicks value.
			if (!range.IsValid())
			{
				range = new TimeRangeUtc(range.StopTicks, range.StartTicks, true);
			}

			if (dtFrom.IsHandleCreated)
			{
				// Converts the value to local time and clamps it into the picker's
				// MinDate..MaxDate, since assigning an out-of-range Value to a DateTimePicker
				// throws.
				dtFrom.Value = new DateTime(Math.Min(dtFrom.MaxDate.Ticks,
					Math.Max(dtFrom.MinDate.Ticks, range.StartTimeLocal.Ticks)),
					DateTimeKind.Local);
			}
			if (dtTo.IsHandleCreated)
			{
				dtTo.Value = new DateTime(Math.Min(dtTo.MaxDate.Ticks,
					Math.Max(dtTo.MinDate.Ticks, range.StopTimeLocal.Ticks)),
					DateTimeKind.Local);
			}

			// Expresses Span as a count of the stored unit. Weeks are 7 days and months are 30.5
			// days, so a 61-day span in Months gives 2. The value stays 14 if the unit matches no
			// case.
			double spanUnit = 14;
			switch (qRange.Unit)
			{
				case QueryRange.RangeUnit.Minutes:
					spanUnit = qRange.Span.TotalMinutes;
					break;
				case QueryRange.RangeUnit.Hours:
					spanUnit = qRange.Span.TotalHours;
					break;
				case QueryRange.RangeUnit.Days:
					spanUnit = qRange.Span.TotalDays;
					break;
				case QueryRange.RangeUnit.Weeks:
					spanUnit = qRange.Span.TotalDays / 7;
					break;
				case QueryRange.RangeUnit.Months:
					spanUnit = qRange.Span.TotalDays / 30.5;
					break;
			}

			// The combo items must stay in RangeUnit order, because index and enum are cast into
			// each other both here and in GetRange.
			comboUnit.SelectedIndex = (int)qRange.Unit;
			// Clamped to udLast's Minimum..Maximum, set in InitializeComponent to 1..9999. A zero
			// span therefore shows as 1.
			udLast.Value = Math.Max(udLast.Minimum, Math.Min(udLast.Maximum, (decimal)spanUnit));
		}

		/// <summary>
		/// Builds a new QueryRange from the current control state. The result always carries both
		/// the picker range and the span, whichever option is chosen.
		/// </summary>
		public QueryRange GetRange()
		{
			QueryRange qRange = new QueryRange();

			qRange.FromTo = radioFrom.Checked;
			qRange.Infinite = radioInfinite.Checked;
			qRange.Unit = (QueryRange.RangeUnit)comboUnit.SelectedIndex;

			// The pickers hold local time, and the range is stored as UTC ticks.
			TimeRangeUtc range = new TimeRangeUtc(dtFrom.Value.ToUniversalTime().Ticks,
				dtTo.Value.ToUniversalTime().Ticks, true);

			// Start and stop are swapped when the variable option is on and the range is valid, or
			// when it is off and the range is invalid. SetRange reads an invalid range with
			// neither FromTo nor Infinite set as the variable option.
			if ((radioVariable.Checked && range.IsValid()) || (!radioVariable.Checked && !range.IsValid()))
			{
				range = new TimeRangeUtc(range.StopTicks, range.StartTicks, true);
			}

			qRange.Range = range;

			// The span is udLast times the chosen unit. For example, 3 in Months gives 91.5 days
			// and 2 in Weeks gives 14 days. It falls back to 14 days for an unmatched unit.
			TimeSpan span = TimeSpan.FromDays(14);
			double valLast = decimal.ToDouble(udLast.Value);
			switch (qRange.Unit)
			{
				case QueryRange.RangeUnit.Minutes:
					span = TimeSpan.FromMinutes(valLast);
					break;
				case QueryRange.RangeUnit.Hours:
					span = TimeSpan.FromHours(valLast);
					break;
				case QueryRange.RangeUnit.Days:
					span = TimeSpan.FromDays(valLast);
					break;
				case QueryRange.RangeUnit.Weeks:
					span = TimeSpan.FromDays(valLast * 7);
					break;
				case QueryRange.RangeUnit.Months:
					span = TimeSpan.FromDays(valLast * 30.5);
					break;
			}

			qRange.Span = span;

			return qRange;
		}

		public List<IMultiHdQuery> GetServerQueries()
		{
			// Saves the shown edits into the selected entry before returning the tree's list.
			// Clearing prevMultiQuery means a later call or selection change does not write the
			// controls into that entry again.
			if (prevMultiQuery != null)
			{
				prevMultiQuery.Range = GetRange();
				prevMultiQuery.Queries = ctrlQuery.GetQueries();
				prevMultiQuery = null;
			}
			return ctrlTree.GetServerQueries();
		}

		public List<IMultiHdQuery> GetLocalQueries()
		{
			// Same write-back as GetServerQueries; whichever of the two runs first performs it.
			if (prevMultiQuery != null)
			{
				prevMultiQuery.Range = GetRange();
				prevMultiQuery.Queries = ctrlQuery.GetQueries();
				prevMultiQuery = null;
			}
			return ctrlTree.GetLocalQueries();
		}

		void OnTreeSelectionChanged(IMultiHdQuery multiQuery)
		{
			// This write-back must happen before the controls are loaded with the new entry.
			// Otherwise the new entry's values would be stored into the old one.
			if (prevMultiQuery != null)
			{
				prevMultiQuery.Range = GetRange();
				prevMultiQuery.Queries = ctrlQuery.GetQueries();
			}
			prevMultiQuery = multiQuery;

			UpdateButtons(multiQuery);

			// With no entry selected, the query list is emptied and the range controls get a
			// default 14-day range ending now, with unit Days.
			if (multiQuery == null)
			{
				List<IHdQuery> queries = new List<IHdQuery>();
				ctrlQuery.SetQueries(queries);

				QueryRange qRange = new QueryRange(false, true, 
					new TimeRangeUtc(DateTime.UtcNow.Ticks - TimeSpan.FromDays(14).Ticks, DateTime.UtcNow.Ticks, true),
					QueryRange.RangeUnit.Days);
				SetRange(qRange);
			}
			else
			{
				ctrlQuery.SetQueries(multiQuery.Queries);
				SetRange(multiQuery.Range);
			}
		}

		private void tree_OnKeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V is handled before the root check so that pasting onto a root node works. It
			// is marked handled even when pasting is not allowed.
			if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control)
			{
				if (ctrlTree.SelectedNode != null && IsPasteAllowed())
				{
					PasteCopiedElements();
				}
				e.Handled = true;
			}

			// All other shortcuts are ignored while a root node is selected.
			if (ctrlTree.IsRootSelected())
				return;

			// Delete goes through RemoveNodes, and F2 requires exactly one selected node.
			if (e.KeyCode == Keys.Delete && ctrlTree.SelectedNodeCount > 0)
			{
				RemoveNodes();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F2 && ctrlTree.SelectedNodeCount == 1)
			{
				RenameNode();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.X && e.Modifiers == Keys.Control && ctrlTree.SelectedNodeCount > 0)
			{
				CutSelectedElements();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.C && e.Modifiers == Keys.Control && ctrlTree.SelectedNodeCount > 0)
			{
				CopySelectedElements();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
			{
				// Ctrl+A selects the nodes on the level of the currently selected node.
				SelectTreeNodesOnSameLevel(ctrlTree.SelectedNode);
				e.Handled = true;
			}
		}

		private void tree_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a right-click opens the menu; the click point is in tree coordinates.
			if (e.Button == MouseButtons.Right)
			{
				Point mousePosition = new Point(e.X, e.Y);
				AddTreePopupMenuItems(mousePosition);
			}
		}

		/// <summary>
		/// The items are created once, reused on every popup, and disposed in Dispose.
		/// </summary>
		public void ConfigureTreeContextMenu()
		{
			treeContextMenu = new ContextMenuStrip();

			miExpandAll = new ToolStripMenuItem(Resources.ExpandAll, ctrlTree.ImageList.Images[TreeImageList.ExpandAll], OnExpandAll);
			miCollapseAll = new ToolStripMenuItem(Resources.CollapseAll, ctrlTree.ImageList.Images[TreeImageList.CollapseAll], OnCollapseAll);
			miCopySelectedElements = new ToolStripMenuItem(Resources.CopySelectedElements, ctrlTree.ImageList.Images[TreeImageList.CopySelectedElements], OnCopySelectedElements);
			miPasteCopiedElements = new ToolStripMenuItem(Resources.PasteSelectedElements, ctrlTree.ImageList.Images[TreeImageList.PasteSelectedElements], OnPasteCopiedElements);
			miCutSelectedElements = new ToolStripMenuItem(Resources.CutSelectedElements, ctrlTree.ImageList.Images[TreeImageList.CutSelectedElements], OnCutSelectedElements);
			miDeleteSelectedElements = new ToolStripMenuItem(Resources.DeleteSelectedElements, ctrlTree.ImageList.Images[TreeImageList.DeleteSelectedElements], OnDeleteSelectedElements);
			miDeleteAllElements = new ToolStripMenuItem(Resources.DeleteAllElements, ctrlTree.ImageList.Images[TreeImageList.DeleteAllElements], OnDeleteAllElements);
			miRenameElement = new ToolStripMenuItem(Resources.RenameElement, ctrlTree.ImageList.Images[TreeImageList.RenameElement], OnRenameElement);
			miAddFolder = new ToolStripMenuItem(Resources.AddFolder, ctrlTree.ImageList.Images[TreeImageList.AddFolder], OnAddFolder);
			miAddQuery = new ToolStripMenuItem(Resources.AddQuery, ctrlTree.ImageList.Images[TreeImageList.AddQuery], OnAddQuery);
		}

		/// <summary>
		/// The menu is rebuilt on each right-click. The Is*Allowed checks look at the current
		/// selection, not at the node under the cursor.
		/// </summary>
		private void AddTreePopupMenuItems(Point mousePosition)
		{
			treeContextMenu.Items.Clear();

			// If the click was not on a node, show general context menu items.
			if (ctrlTree.Tree.GetNodeAt(mousePosition.X, mousePosition.Y) == null)
			{
				treeContextMenu.Items.Add(miExpandAll);
				treeContextMenu.Items.Add(miCollapseAll);
				treeContextMenu.Show(ctrlTree.PointToScreen(mousePosition));
				return;
			}

			// Depending on the state/selection/clipboard, add the allowed menu items.
			if (IsAddAllowed())
			{
				treeContextMenu.Items.Add(miAddFolder);
				treeContextMenu.Items.Add(miAddQuery);
			}
			if (IsRenameAllowed())
			{
				treeContextMenu.Items.Add(miRenameElement);
			}
			if (IsDeleteElementsAllowed())
			{
				treeContextMenu.Items.Add(miDeleteSelectedElements);
			}
			if (IsCutAllowed())
			{
				treeContextMenu.Items.Add(miCutSelectedElements);
			}
			if (IsCopyAllowed())
			{
				treeContextMenu.Items.Add(miCopySelectedElements);
			}
			if (IsPasteAllowed())
			{
				treeContextMenu.Items.Add(miPasteCopiedElements);
			}
			if (IsDeleteAllAllowed())
			{
				treeContextMenu.Items.Add(miDeleteAllElements);
			}

			// The separator is added only when at least one action item precedes Expand/Collapse.
			if (treeContextMenu.Items.Count != 0)
			{
				treeContextMenu.Items.Add(new ToolStripSeparator());
			}

			treeContextMenu.Items.Add(miExpandAll);
			treeContextMenu.Items.Add(miCollapseAll);

			if (treeContextMenu.Items.Count != 0)
			{
				treeContextMenu.Show(ctrlTree.PointToScreen(mousePosition));
			}
		}

		/// <summary>
		/// Adding needs exactly one selected node that is not a query node, such as a root or
		/// folder. A server node also requires the edit right.
		/// </summary>
		private bool IsAddAllowed()
		{
			if (ctrlTree.SelectedNodeCount != 1)
			{
				return false;
			}
			if (QueryTreeControl.IsQueryNode(ctrlTree.SelectedNode))
			{
				return false;
			}
			if (!HasHdEditRight && ctrlTree.IsServerNode(ctrlTree.SelectedNode))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Renaming needs exactly one non-root node, plus the edit right if it is a server node.
		/// </summary>
		private bool IsRenameAllowed()
		{
			if (ctrlTree.SelectedNodeCount != 1)
			{
				return false;
			}
			if (ctrlTree.IsRootNode(ctrlTree.SelectedNode))
			{
				return false;
			}
			if (!HasHdEditRight && ctrlTree.IsServerNode(ctrlTree.SelectedNode))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns false if any selected node is a root, or a server node without the edit right.
		/// An empty selection returns true, because the loop does not run.
		/// </summary>
		private bool IsDeleteElementsAllowed()
		{
			foreach (Node node in ctrlTree.SortedSelectedNodes)
			{
				if (ctrlTree.IsRootNode(node))
				{
					return false;
				}
				if (!HasHdEditRight && ctrlTree.IsServerNode(node))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the same rules as deleting, since a cut removes the nodes.
		/// </summary>
		private bool IsCutAllowed()
		{
			foreach (Node node in ctrlTree.SortedSelectedNodes)
			{
				if (ctrlTree.IsRootNode(node))
				{
					return false;
				}
				if (!HasHdEditRight && ctrlTree.IsServerNode(node))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only roots are excluded, so server nodes can be copied without the edit right, for
		/// example to paste them under the local root.
		/// </summary>
		private bool IsCopyAllowed()
		{
			foreach (Node node in ctrlTree.SortedSelectedNodes)
			{
				if (ctrlTree.IsRootNode(node))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Needs a non-empty clipboard, and a target that is not a server node unless the edit
		/// right is held.
		/// </summary>
		private bool IsPasteAllowed()
		{
			if (!copiedNodes.Any())
			{
				return false;
			}
			if (!HasHdEditRight && ctrlTree.IsServerNode(ctrlTree.SelectedNode))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Needs at least one child under either root. Without the edit right, any server child
		/// blocks the action, because both roots are cleared together.
		/// </summary>
		private bool IsDeleteAllAllowed()
		{
			if (ctrlTree.LocalNode.Nodes.Count == 0 && ctrlTree.ServerNode.Nodes.Count == 0)
			{
				return false;
			}

			if (!HasHdEditRight && ctrlTree.ServerNode.Nodes.Count > 0)
			{
				return false;
			}
			return true;
		}

		private void OnExpandAll(object sender, EventArgs e)
		{
			ctrlTree.Tree.ExpandAll();
		}

		private void OnCollapseAll(object sender, EventArgs e)
		{
			ctrlTree.Tree.CollapseAll();
		}

		private void OnCopySelectedElements(object sender, EventArgs e)
		{
			CopySelectedElements();
		}

		private void OnPasteCopiedElements(object sender, EventArgs e)
		{
			PasteCopiedElements();
		}

		private void OnCutSelectedElements(object sender, EventArgs e)
		{
			CutSelectedElements();
		}

		private void OnDeleteSelectedElements(object sender, EventArgs e)
		{
			DeleteElements(ctrlTree.SortedSelectedNodes);
		}

		/// <summary>
		/// Removes every child of both roots without consulting the edit right. The menu item is
		/// added only when IsDeleteAllAllowed holds.
		/// </summary>
		private void OnDeleteAllElements(object sender, EventArgs e)
		{
			ctrlTree.LocalNode.Nodes.Clear();
			ctrlTree.ServerNode.Nodes.Clear();
		}

		private void OnRenameElement(object sender, EventArgs e)
		{
			RenameNode();
		}

		private void OnAddFolder(object sender, EventArgs e)
		{
			AddFolderNode();
		}

		private void OnAddQuery(object sender, EventArgs e)
		{
			AddQueryNode();
		}

		/// <summary>
		/// Sets which buttons, the range group and the query editor are enabled for the given entry
		/// (null when nothing is selected).
		/// </summary>
		private void UpdateButtons(IMultiHdQuery multiQuery)
		{
			bool hasRight = HasHdEditRight;
			// Without the global right, an entry is still editable if it is not one of the tree's
			// server queries (compared by reference) and the server root is not selected.
			if (!hasRight)
			{
				//only user, group and local nodes are editable for non-admins
				bool isServerQuery = false;
				foreach (var serverQuery in ctrlTree.GetServerQueries())
				{
					if (ReferenceEquals(serverQuery, multiQuery))
					{
						isServerQuery = true;
						break;
					}
				}

				hasRight = !isServerQuery && !ctrlTree.IsServerRootSelected();
			}

			// The range group and the new-statement button also require a selected entry.
			gbRange.Enabled = multiQuery != null && hasRight;
			btnNewStmt.Enabled = multiQuery != null && hasRight;

			if (ctrlTree.IsRootSelected())
			{
				btnRemove.Enabled = false;
			}
			else
			{
				btnRemove.Enabled = ctrlTree.SelectedNodeCount > 0 && hasRight;
			}

			// New query and new folder act on a single target node, so exactly one node must be
			// selected.
			btnNewQuery.Enabled = ctrlTree.SelectedNodeCount == 1 && hasRight;
			btnNewFolder.Enabled = ctrlTree.SelectedNodeCount == 1 && hasRight;

			ctrlQuery.AllowEdit = hasRight;
		}

		private void btnNewFolder_Click(object sender, EventArgs e)
		{
			AddFolderNode();
		}

		private void btnNewQuery_Click(object sender, EventArgs e)
		{
			AddQueryNode();
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			RemoveNodes();
		}

		private void btnNewStmt_Click(object sender, EventArgs e)
		{
			AddQuery();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// When the reader is disconnected, Yes keeps the dialog open for another attempt and
			// No closes it with Cancel.
			if (!hdReader.IsConnected())
			{
				DialogResult result = MessageBox.Show(this,
					Resources.QueryFormConnectionErrorText,
					Resources.QueryFormConnectionErrorCaption,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Error);
				if (result == DialogResult.Yes)
				{
					//try again
					return;
				}
				this.DialogResult = DialogResult.Cancel;
				return;
			}

			// show a dialog if duplicate names were found
			var informUserResult = InformAboutDuplicateQueryNames();

			// the user must confirm to proceed
			if (informUserResult != DialogResult.OK)
			{
				return;
			}

			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// The designer already gives btnCancel DialogResult.Cancel; this handler sets the same
			// value on the form.
			this.DialogResult = DialogResult.Cancel;
		}

		private void CopySelectedElements()
		{
			// Each copy replaces the whole clipboard.
			copiedNodes.Clear();
			copiedNodes.AddRange(CopyElements(ctrlTree.SortedSelectedNodes));
		}

		/// <summary>
		/// Clones every node and saves the expand states of the originals. A null or empty input
		/// returns an empty list and leaves the serializer untouched.
		/// </summary>
		private IEnumerable<Node> CopyElements(IEnumerable<Node> nodes)
		{
			List<Node> copies = new List<Node>();
			if (nodes == null || !nodes.Any())
			{
				return copies;
			}
			foreach (Node node in nodes)
			{
				Node copy = QueryTreeControl.DeepClone(node);
				copies.Add(copy);
			}
			copyExpandStateSerializer.SaveStates(nodes);
			return copies;
		}

		private void CutSelectedElements()
		{
			// no write operation / no write right
			if (!IsCutAllowed())
			{
				return;
			}
			// The copy is taken before the delete, while the nodes are still in the tree.
			CopySelectedElements();
			DeleteElements(ctrlTree.SortedSelectedNodes);
		}

		/// <summary>
		/// Checks no rights itself. The menu adds its item only when IsDeleteElementsAllowed holds,
		/// and CutSelectedElements checks IsCutAllowed.
		/// </summary>
		private static void DeleteElements(IEnumerable<Node> nodes)
		{
			foreach (Node node in nodes)
			{
				node.Remove();
			}
		}

		private void PasteCopiedElements()
		{
			if (!copiedNodes.Any())
			{
				return;
			}

			PasteElements(ctrlTree.SelectedNode, copiedNodes);
		}

		/// <summary>
		/// Clones each clipboard node again and names it uniquely against the target. A node is
		/// added only when the target is a root, folder or query node and the clone is a folder or
		/// query node; other nodes are skipped.
		/// </summary>
		private void PasteElements(Node targetNode, IEnumerable<Node> nodes)
		{
			if (targetNode == null)
			{
				return;
			}

			List<Node> pastedNodes = new List<Node>();

			// The selection is cleared so that only the pasted nodes end up selected.
			ctrlTree.Tree.ClearSelection();
			targetNode.Deselect();
			foreach (Node node in nodes)
			{
				Node copy = QueryTreeControl.DeepClone(node);

				string originalText = copy.Text;
				string newText = string.Empty;

				if (ctrlTree.IsRootNode(targetNode)
						|| QueryTreeControl.IsFolderNode(targetNode)
						|| QueryTreeControl.IsQueryNode(targetNode))
				{
					if (QueryTreeControl.IsFolderNode(copy))
					{
						newText = GetCopyFolderName(targetNode, originalText);
					}
					else if (QueryTreeControl.IsQueryNode(copy))
					{
						newText = GetCopyQueryName(targetNode, originalText);
					}
				}

				if (!string.IsNullOrEmpty(newText))
				{
					if (originalText != newText)
					{
						copy.Text = newText;
						// The saved expand-state entry is renamed too, so RestoreStates can match
						// the renamed node.
						copyExpandStateSerializer.ReplaceEntryName(originalText, newText);
					}
					// A query node cannot hold children, so its parent receives the copy. The
					// reassignment persists for the following iterations and for
					// ReplaceParentPaths.
					if (QueryTreeControl.IsQueryNode(targetNode))
					{
						targetNode = targetNode.Parent;
					}
					targetNode.Nodes.Add(copy);
					pastedNodes.Add(copy);
				}
			}

			// The saved paths are rebased onto the final target before the states are restored
			// onto the pasted nodes.
			copyExpandStateSerializer.ReplaceParentPaths(targetNode.FullPath);
			copyExpandStateSerializer.RestoreStates(pastedNodes);
			ctrlTree.Sort();
			ctrlTree.Select(pastedNodes);
		}

		/// <summary>
		/// Returns the name unchanged if it is free. Otherwise it tries "name - " plus the copy
		/// keyword, then appends (1), (2) and so on. For example, if "A" and the keyword form are
		/// both taken, the result is the keyword form followed by "(1)".
		/// </summary>
		private static string GetCopyFolderName(Node node, string folderName)
		{
			List<string> allFolderNames = QueryTreeControl.GetFolderNames(node);
			if (!allFolderNames.Contains(folderName))
			{
				return folderName;
			}

			string copyName = folderName + " - " + Resources.CopyKeyword;
			if (!allFolderNames.Contains(copyName))
			{
				return copyName;
			}

			int nr = 1;
			string copyName2 = copyName + "(" + nr.ToString() + ")";
			while (allFolderNames.Contains(copyName2))
			{
				nr++;
				copyName2 = copyName + "(" + nr.ToString() + ")";
			}

			return copyName2;
		}

		/// <summary>
		/// Uses the same naming rule as GetCopyFolderName, checked against the query names found
		/// from the node.
		/// </summary>
		private static string GetCopyQueryName(Node node, string queryName)
		{
			List<string> allQueryNames = QueryTreeControl.GetQueryNames(node);
			if (!allQueryNames.Contains(queryName))
			{
				return queryName;
			}

			string copyName = queryName + " - " + Resources.CopyKeyword;
			if (!allQueryNames.Contains(copyName))
			{
				return copyName;
			}

			int nr = 1;
			string copyName2 = copyName + "(" + nr.ToString() + ")";
			while (allQueryNames.Contains(copyName2))
			{
				nr++;
				copyName2 = copyName + "(" + nr.ToString() + ")";
			}

			return copyName2;
		}

		private static void SelectTreeNodesOnSameLevel(Node selectedNode)
		{
			QueryTreeControl.SelectNodesOnSameLevel(selectedNode);
		}

		/// <summary>
		/// Returns OK at once when no duplicates exist. Otherwise it lists the names one per line,
		/// with Cancel as the default button so that Enter does not confirm.
		/// </summary>
		private DialogResult InformAboutDuplicateQueryNames()
		{
			var duplicateQueryNames = ctrlTree.GetDuplicateQueryNames().ToList();
			if (!duplicateQueryNames.Any())
			{
				// early exit: do nothing if no duplicate query names were found 
				return DialogResult.OK;
			}

			var formatedDuplicateQueryNames = $"\n{string.Join("\n", duplicateQueryNames)}";
			return MessageBox.Show(this,
				string.Format(Resources.DuplicateQueryNamesWarning, formatedDuplicateQueryNames),
				Resources.DuplicateQueryNames,
				MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
		}

		private void AddFolderNode()
		{
			ctrlTree.AddFolderNode();
		}

		/// <summary>
		/// Besides the tree node, a query statement is also added to the query control.
		/// </summary>
		private void AddQueryNode()
		{
			ctrlTree.AddQueryNode();
			ctrlQuery.AddQuery();
		}

		/// <summary>
		/// Expects at least one selected node, since it indexes the first sorted one; the Delete
		/// key and btnRemove both require a non-empty selection. Only that first node is checked
		/// for being a server node.
		/// </summary>
		private void RemoveNodes()
		{
			// no write operation / no write right
			if (!HasHdEditRight && ctrlTree.IsServerNode(ctrlTree.SortedSelectedNodes[0]))
			{
				return;
			}

			ctrlTree.RemoveNodes();
		}

		private void AddQuery()
		{
			ctrlQuery.AddQuery();
		}

		/// <summary>
		/// Expects a selected node. It enables label editing on the tree and starts editing the
		/// selected node.
		/// </summary>
		private void RenameNode()
		{
			// no write operation / no write right
			if (!HasHdEditRight && ctrlTree.IsServerNode(ctrlTree.SelectedNode))
			{
				return;
			}

			ctrlTree.Focus();
			ctrlTree.LabelEdit = true;
			ctrlTree.SelectedNode.BeginEdit();
		}

		/// <summary>
		/// Handlers are detached before the tree is disposed. The context menu items are disposed
		/// explicitly, because they are not part of the designer's components container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				ctrlTree.SelectionChanged -= OnTreeSelectionChanged;
				ctrlTree.KeyDown -= tree_OnKeyDown;
				ctrlTree.Tree.MouseUp -= tree_MouseUp;
				ctrlTree.Dispose();

				miExpandAll.Dispose();
				miCollapseAll.Dispose();
				miCopySelectedElements.Dispose();
				miPasteCopiedElements.Dispose();
				miCutSelectedElements.Dispose();
				miDeleteSelectedElements.Dispose();
				miDeleteAllElements.Dispose();
				miRenameElement.Dispose();
				miAddFolder.Dispose();
				miAddQuery.Dispose();
			}
			base.Dispose(disposing);
		}

		public override void EnableOrDisable(bool bEnable)
		{
			btnOk.Enabled = bEnable;
		}

		/// <summary>
		/// udLast's 1..9999 limits are the bounds that SetRange clamps to. The five comboUnit items
		/// must keep RangeUnit order.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(QueryConfigForm));
			this.btnCancel = new Button();
			this.btnOk = new Button();
			this.splitter = new SplitContainer();
			this.gbQueries = new GroupBox();
			this.btnRemove = new Button();
			this.btnNewQuery = new Button();
			this.btnNewFolder = new Button();
			this.pnlTree = new Panel();
			this.gbQuery = new GroupBox();
			this.btnNewStmt = new Button();
			this.pnlQuery = new Panel();
			this.gbRange = new GroupBox();
			this.radioVariable = new RadioButton();
			this.radioInfinite = new RadioButton();
			this.radioLast = new RadioButton();
			this.udLast = new NumericUpDown();
			this.dtTo = new DateTimePicker();
			this.radioFrom = new RadioButton();
			this.comboUnit = new ComboBox();
			this.dtFrom = new DateTimePicker();
			this.label1 = new Label();
			this.toolTip = new ToolTip(this.components);
			this.label2 = new Label();
			this.lbBegin = new Label();
			this.lbEnd = new Label();
			this.label3 = new Label();
			((ISupportInitialize)(this.splitter)).BeginInit();
			this.splitter.Panel1.SuspendLayout();
			this.splitter.Panel2.SuspendLayout();
			this.splitter.SuspendLayout();
			this.gbQueries.SuspendLayout();
			this.gbQuery.SuspendLayout();
			this.gbRange.SuspendLayout();
			((ISupportInitialize)(this.udLast)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			// 
			// splitter
			// 
			resources.ApplyResources(this.splitter, "splitter");
			this.splitter.Name = "splitter";
			this.splitter.Panel1.Controls.Add(this.gbQueries);
			this.splitter.Panel2.Controls.Add(this.gbQuery);
			this.splitter.Panel2.Controls.Add(this.gbRange);
			// 
			// gbQueries
			// 
			this.gbQueries.Controls.Add(this.btnRemove);
			this.gbQueries.Controls.Add(this.btnNewQuery);
			this.gbQueries.Controls.Add(this.btnNewFolder);
			this.gbQueries.Controls.Add(this.pnlTree);
			resources.ApplyResources(this.gbQueries, "gbQueries");
			this.gbQueries.Name = "gbQueries";
			this.gbQueries.TabStop = false;
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.toolTip.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
			// 
			// btnNewQuery
			// 
			resources.ApplyResources(this.btnNewQuery, "btnNewQuery");
			this.btnNewQuery.Name = "btnNewQuery";
			this.toolTip.SetToolTip(this.btnNewQuery, resources.GetString("btnNewQuery.ToolTip"));
			this.btnNewQuery.UseVisualStyleBackColor = true;
			this.btnNewQuery.Click += new EventHandler(this.btnNewQuery_Click);
			// 
			// btnNewFolder
			// 
			resources.ApplyResources(this.btnNewFolder, "btnNewFolder");
			this.btnNewFolder.Name = "btnNewFolder";
			this.toolTip.SetToolTip(this.btnNewFolder, resources.GetString("btnNewFolder.ToolTip"));
			this.btnNewFolder.UseVisualStyleBackColor = true;
			this.btnNewFolder.Click += new EventHandler(this.btnNewFolder_Click);
			// 
			// pnlTree
			// 
			resources.ApplyResources(this.pnlTree, "pnlTree");
			this.pnlTree.Name = "pnlTree";
			// 
			// gbQuery
			// 
			resources.ApplyResources(this.gbQuery, "gbQuery");
			this.gbQuery.Controls.Add(this.btnNewStmt);
			this.gbQuery.Controls.Add(this.pnlQuery);
			this.gbQuery.Name = "gbQuery";
			this.gbQuery.TabStop = false;
			// 
			// btnNewStmt
			// 
			resources.ApplyResources(this.btnNewStmt, "btnNewStmt");
			this.btnNewStmt.Name = "btnNewStmt";
			this.toolTip.SetToolTip(this.btnNewStmt, resources.GetString("btnNewStmt.ToolTip"));
			this.btnNewStmt.UseVisualStyleBackColor = true;
			this.btnNewStmt.Click += new EventHandler(this.btnNewStmt_Click);
			// 
			// pnlQuery
			// 
			resources.ApplyResources(this.pnlQuery, "pnlQuery");
			this.pnlQuery.Name = "pnlQuery";
			// 
			// gbRange
			// 
			resources.ApplyResources(this.gbRange, "gbRange");
			this.gbRange.Controls.Add(this.label3);
			this.gbRange.Controls.Add(this.lbEnd);
			this.gbRange.Controls.Add(this.lbBegin);
			this.gbRange.Controls.Add(this.label2);
			this.gbRange.Controls.Add(this.radioVariable);
			this.gbRange.Controls.Add(this.radioInfinite);
			this.gbRange.Controls.Add(this.radioLast);
			this.gbRange.Controls.Add(this.udLast);
			this.gbRange.Controls.Add(this.dtTo);
			this.gbRange.Controls.Add(this.radioFrom);
			this.gbRange.Controls.Add(this.comboUnit);
			this.gbRange.Controls.Add(this.dtFrom);
			this.gbRange.Controls.Add(this.label1);
			this.gbRange.Name = "gbRange";
			this.gbRange.TabStop = false;
			// 
			// radioVariable
			// 
			resources.ApplyResources(this.radioVariable, "radioVariable");
			this.radioVariable.Name = "radioVariable";
			this.radioVariable.TabStop = true;
			this.radioVariable.UseVisualStyleBackColor = true;
			// 
			// radioInfinite
			// 
			resources.ApplyResources(this.radioInfinite, "radioInfinite");
			this.radioInfinite.Name = "radioInfinite";
			this.radioInfinite.TabStop = true;
			this.radioInfinite.UseVisualStyleBackColor = true;
			// 
			// radioLast
			// 
			resources.ApplyResources(this.radioLast, "radioLast");
			this.radioLast.Name = "radioLast";
			this.radioLast.TabStop = true;
			this.radioLast.UseVisualStyleBackColor = true;
			// 
			// udLast
			// 
			resources.ApplyResources(this.udLast, "udLast");
			this.udLast.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
			this.udLast.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.udLast.Name = "udLast";
			this.udLast.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// dtTo
			// 
			this.dtTo.Checked = false;
			this.dtTo.Format = DateTimePickerFormat.Custom;
			resources.ApplyResources(this.dtTo, "dtTo");
			this.dtTo.Name = "dtTo";
			// 
			// radioFrom
			// 
			resources.ApplyResources(this.radioFrom, "radioFrom");
			this.radioFrom.Name = "radioFrom";
			this.radioFrom.TabStop = true;
			this.radioFrom.UseVisualStyleBackColor = true;
			// 
			// comboUnit
			// 
			this.comboUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboUnit.FormattingEnabled = true;
			this.comboUnit.Items.AddRange(new object[] {
				resources.GetString("comboUnit.Items"),
				resources.GetString("comboUnit.Items1"),
				resources.GetString("comboUnit.Items2"),
				resources.GetString("comboUnit.Items3"),
				resources.GetString("comboUnit.Items4")});
			resources.ApplyResources(this.comboUnit, "comboUnit");
			this.comboUnit.Name = "comboUnit";
			// 
			// dtFrom
			// 
			this.dtFrom.Checked = false;
			this.dtFrom.Format = DateTimePickerFormat.Custom;
			resources.ApplyResources(this.dtFrom, "dtFrom");
			this.dtFrom.Name = "dtFrom";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 10000;
			this.toolTip.InitialDelay = 500;
			this.toolTip.ReshowDelay = 500;
			this.toolTip.ShowAlways = true;
			this.toolTip.UseAnimation = false;
			this.toolTip.UseFading = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// lbBegin
			// 
			resources.ApplyResources(this.lbBegin, "lbBegin");
			this.lbBegin.Name = "lbBegin";
			// 
			// lbEnd
			// 
			resources.ApplyResources(this.lbEnd, "lbEnd");
			this.lbEnd.Name = "lbEnd";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// QueryConfigForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QueryConfigForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.splitter.Panel1.ResumeLayout(false);
			this.splitter.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splitter)).EndInit();
			this.splitter.ResumeLayout(false);
			this.gbQueries.ResumeLayout(false);
			this.gbQuery.ResumeLayout(false);
			this.gbRange.ResumeLayout(false);
			this.gbRange.PerformLayout();
			((ISupportInitialize)(this.udLast)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
