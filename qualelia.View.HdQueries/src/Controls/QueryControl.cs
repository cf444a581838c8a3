/*
 * Builds an interactive editor for a list of signal queries. Each query is shown as a tree of
 * rows: a QueryRow ("select <signal> where"), GroupRow AND/OR nodes, BinaryRow conditions and
 * SubRow children. All row controls live directly in this control's Controls collection. Each
 * control's Tag points back to its row and expression. Clicking a label stores it in ctrlActive
 * and opens either the flyout signal tree or the shared context menu; the matching handler writes
 * the choice back through the Tag. DoLayout then repositions every row, and OnPaint draws dotted
 * connector lines. GetQueries reads the tags to build new query objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors;
using Gui = Icons.Gui;
using qualelia.HD.Client;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using qualelia.Utilities;
using qualelia.Utilities.Forms;
using qualelia.View.HdQueries.Properties;
using UtilityResources = qualelia.View.Utility.Properties.Resources;

namespace qualelia.View.HdQueries.Controls
{
	public partial class QueryControl : UserControl
	{
		/// <summary>
		/// Sets up the signal tree and flyout that OnEventClicked later shows. A null or empty
		/// storeNames passes null to CreateSignalTree rather than an empty list.
		/// </summary>
		public QueryControl(QueryType queryType, IHdReaderWF reader, bool allowEdit = true, List<string> storeNames = null)
		{
			InitializeComponent();
			QueryType = queryType;
			// Keeps the current family and style but forces a 9-point size. Row.Height is derived
			// from this font.
			Font = new Font(Font.FontFamily, 9, Font.Style);
			this.reader = reader;
			AllowEdit = allowEdit;
			queryRows = new List<QueryRow>();
			List<string> storeNameList = null;
			if (null != storeNames && storeNames.Count > 0)
				storeNameList = new List<string>(storeNames);
			// Event queries browse event signals; every other query type browses time signals.
			HdTreeTypeFilter treeTypeFilter = queryType == QueryType.Events ? HdTreeTypeFilter.Event : HdTreeTypeFilter.Time;
			tree = reader.CreateSignalTree(true, treeTypeFilter, storeNameList, false);
			// All tree settings are applied between BeginStateChange and EndStateChange as one
			// batch.
			tree.BeginStateChange();
			tree.SetComparer(new PdaSignalComparer());
			tree.ContextOptions = HdTreeContextOptions.SignalInformation;
			if (queryType == QueryType.Events)
			{
				tree.LogicalFilter = HdTreeLogicalFilter.Time | HdTreeLogicalFilter.EventsGeneric | HdTreeLogicalFilter.EventsEnum;
				tree.ShowAsterisks = true;
			}
			else if (queryType == QueryType.TimePeriod)
			{
				tree.LogicalFilter = HdTreeLogicalFilter.TimePeriod;
				tree.ShowAsterisks = false;
			}
			else
				System.Diagnostics.Debug.Assert(false, "Invalid query type");
			tree.ShowCheckboxes = true;
			tree.ShowBackupDates = false;
			tree.MultiSelect = true;
			tree.AllowDrag = false;
			tree.EndStateChange();
			tree.ExpandAll(1);
			// The time-period field map has to exist before any row's field label is clicked.
			// GetTimePeriodQueryFields dereferences it without a null check.
			if (queryType == QueryType.TimePeriod)
				InitTimePeriodQueryFields();
			ToolStripControlHost host = new ToolStripControlHost(tree.Control);
			host.AutoSize = false;
			host.Size = new Size(300, 450);
			host.Margin = new Padding(0);
			flyoutTree = new FlyoutPanel();
			flyoutTree.OwnerControl = this;
			// The flyout's hosting form is raised to top-most each time it is shown.
			flyoutTree.Shown += (o, e) =>
			                    {
				                    var f = flyoutTree.FindForm();
				                    if (null != f) f.TopMost = true;
			                    };
			flyoutTree.Padding = new Padding(0);
			flyoutTree.Size = new Size(300, 450);
			// Manual anchoring makes the flyout appear at Options.Location, which OnEventClicked
			// sets to the cursor position.
			flyoutTree.Options.AnchorType = PopupToolWindowAnchor.Manual;
			flyoutTree.BorderStyle = BorderStyle.FixedSingle;
			tree.Control.Dock = DockStyle.Fill;
			flyoutTree.Controls.Add(tree.Control);
			stripMenu = new ContextMenuStrip();
			flyoutTree.Options.CloseOnOuterClick = true;
			flyoutTree.AutoSize = true;
			// Off-screen text box that only exists to take focus. OnPicClicked focuses it before
			// replacing an editor, so the control being removed does not hold focus.
			ctrlRemoveFocus = new TextBox { Location = new Point(-40, -40), Size = new Size(20, 20) };
			Controls.Add(ctrlRemoveFocus);
			// The flyout and context menu are not in the designer's components container, so they
			// are released from the Disposed event instead.
			Disposed += OnDisposed;
			stripMenu.ItemClicked += OnMenuItemClicked;
			tree.CheckedChanged += OnTreeCheckedChanged;
		}

		/// <summary>
		/// Detaches the handlers hooked in the constructor, then disposes the flyout and the menu.
		/// </summary>
		private void OnDisposed(object sender, EventArgs e)
		{
			this.Disposed -= OnDisposed;
			stripMenu.ItemClicked -= OnMenuItemClicked;
			tree.CheckedChanged -= OnTreeCheckedChanged;
			flyoutTree.Dispose();
			stripMenu.Dispose();
		}

		/// <summary>
		/// Disposes the designer container, which owns the tool tip.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		public QueryType QueryType { get; }

		/// <summary>
		/// Replaces all rows with rows built from the given queries. A null list throws at the
		/// foreach.
		/// </summary>
		public void SetQueries(List<IHdQuery> queries)
		{
			SuspendLayout();
			// Goes from the end because QueryRow.Dispose calls Owner.Remove(this), which takes the
			// row out of queryRows while the loop runs.
			for (int i = queryRows.Count - 1; i >= 0; --i)
				queryRows[i].Dispose();
			foreach (var qry in queries)
				queryRows.Add(new QueryRow(this, qry));
			// Layout is suspended while the row controls are created. Positions are then assigned
			// in one DoLayout pass.
			ResumeLayout();
			DoLayout();
		}

		/// <summary>
		/// Appends a query with a placeholder signal name and one placeholder condition. The new
		/// row therefore shows "select … where field …" straight away.
		/// </summary>
		public void AddQuery()
		{
			var query = QueryCreator.CreateQuery(QueryType);
			if (QueryType == QueryType.Events)
				query.SignalExpression.Id = Resources.NewEventName;
			else if (QueryType == QueryType.TimePeriod)
				query.SignalExpression.Id = Resources.NewTimePeriodName;
			BinaryExpression be = new BinaryExpression();
			be.Left.FieldName = Resources.NewFieldName;
			be.Left.DisplayName = Resources.NewFieldName;
			query.GroupableExpression = be; 
			queryRows.Add(new QueryRow(this, query));
			DoLayout();
		}

		/// <summary>
		/// Builds new query objects from the current row state, in display order. Editing the
		/// returned queries does not change the rows.
		/// </summary>
		public List<IHdQuery> GetQueries()
		{
			List<IHdQuery> queries = new List<IHdQuery>();
			foreach (var qry in queryRows)
				queries.Add(qry.CreateQuery());
			return queries;
		}

		#region Private

		/// <summary>
		/// Read when each control is created, to set its cursor, its Enabled state and its pics.
		/// Changing it later only affects controls created afterwards, plus the pics at the next
		/// layout.
		/// </summary>
		public bool AllowEdit { get; set; }

		/// <summary>
		/// Supplies the signal tree, display names, server host, field lists and supported features
		/// used throughout.
		/// </summary>
		private readonly IHdReader reader;
		private readonly IHdSignalTreeWF tree;
		private readonly List<QueryRow> queryRows;
		private readonly FlyoutPanel flyoutTree;
		private readonly ContextMenuStrip stripMenu;
		private readonly Control ctrlRemoveFocus;
		/// <summary>
		/// Maps a time-period store id to the query fields read from its metadata. It is filled
		/// only for TimePeriod controls and stays null otherwise.
		/// </summary>
		private Dictionary<string, List<FieldExpression>> timePeriodQueryFields = null;

		/// <summary>
		/// Set while OnEventClicked checks the tree programmatically, so OnTreeCheckedChanged does
		/// not rewrite the label during that setup.
		/// </summary>
		private bool ignoreTree;
		/// <summary>
		/// The label or control whose click opened the flyout or menu. The tree and menu handlers
		/// write their result into its Tag and Text.
		/// </summary>
		private Control ctrlActive;

		private void InitTimePeriodQueryFields()
		{
			timePeriodQueryFields = new Dictionary<string, List<FieldExpression>>();
			// Time stores with no time periods are skipped. So are periods without metadata, which
			// contribute no key.
			foreach (var si in reader.GetAllowedStoreInfos(false, HdStoreType.Time))
			{
				TimeReaderStore ts = si as TimeReaderStore;
				if (null == ts || ts.TimePeriods.Count == 0) continue;
				foreach (var pi in ts.TimePeriods)
				{
					if (null == pi.MetaDataList) continue;
					var fields = TimePeriodReader.GetQueryFields(pi.MetaDataList);
					// If two periods produce the same store id, the later one overwrites the
					// earlier.
					timePeriodQueryFields[HdId.GetTimePeriodStoreId(ts, pi.Name)] = fields;
				}
			}
		}

		/// <summary>
		/// Returns an empty list for a null, empty or unknown id. A known id returns a copy, so the
		/// in-place RemoveAt intersection in OnFieldClicked cannot shrink the cached list.
		/// </summary>
		private List<FieldExpression> GetTimePeriodQueryFields(string hdId)
		{
			List<FieldExpression> fieldList = new List<FieldExpression>();
			if (string.IsNullOrEmpty(hdId))
				return fieldList;
			if (timePeriodQueryFields.TryGetValue(hdId, out var outFieldList))
				return new List<FieldExpression>(outFieldList);
			return fieldList;
		}

		/// <summary>
		/// Maps an operator to its 16-pixel icon. Any operator not listed returns null.
		/// </summary>
		private static Image GetImage(OperatorType op)
		{
			switch (op)
			{
				case OperatorType.Equals:
					return Gui.All.Images.Equal(16);
				case OperatorType.NotEquals:
					return Gui.All.Images.NotEqual(16);
				case OperatorType.Greater:
					return Gui.All.Images.GreaterThan(16);
				case OperatorType.GreaterOrEqual:
					return Gui.All.Images.GreaterThanOrEqual(16);
				case OperatorType.Less:
					return Gui.All.Images.LessThan(16);
				case OperatorType.LessOrEqual:
					return Gui.All.Images.LessThanOrEqual(16);
				case OperatorType.Contains:
					return Gui.All.Images.TextContains(16);
				case OperatorType.NotContains:
					return Gui.All.Images.TextNotContains(16);
				case OperatorType.BeginsWith:
					return Gui.All.Images.TextBeginsWith(16);
				case OperatorType.NotBeginsWith:
					return Gui.All.Images.TextNotBeginsWith(16);
				case OperatorType.EndsWith:
					return Gui.All.Images.TextEndsWith(16);
				case OperatorType.NotEndsWith:
					return Gui.All.Images.TextNotEndsWith(16);
			}
			return null;
		}

		/// <summary>
		/// Maps an operator to its localized caption, used for text-style operator labels and for
		/// menu items. Unlisted operators return null.
		/// </summary>
		private static string GetText(OperatorType op)
		{
			switch (op)
			{
				case OperatorType.Equals:
					return Resources.QueryEqual;
				case OperatorType.NotEquals:
					return Resources.QueryNotEqual;
				case OperatorType.Greater:
					return Resources.QueryGreater;
				case OperatorType.GreaterOrEqual:
					return Resources.QueryGreaterEqual;
				case OperatorType.Less:
					return Resources.QueryLess;
				case OperatorType.LessOrEqual:
					return Resources.QueryLessEqual;
				case OperatorType.Contains:
					return Resources.QueryContains;
				case OperatorType.NotContains:
					return Resources.QueryNotContains;
				case OperatorType.BeginsWith:
					return Resources.QueryBegins;
				case OperatorType.NotBeginsWith:
					return Resources.QueryNotBegins;
				case OperatorType.EndsWith:
					return Resources.QueryEnds;
				case OperatorType.NotEndsWith:
					return Resources.QueryNotEnds;
			}
			return null;
		}

		/// <summary>
		/// Caption for an aggregate kind. Unlisted kinds return null.
		/// </summary>
		private static string GetText(AggregateExpression expr)
		{
			switch (expr.Type)
			{
				case AggregateType.Sub:
					return Resources.QueryTextSub;
				case AggregateType.All:
					return Resources.QueryTextAll;
				case AggregateType.Any:
					return Resources.QueryTextAny;
				case AggregateType.Avg:
					return Resources.QueryTextAvg;
				case AggregateType.Min:
					return Resources.QueryTextMin;
				case AggregateType.Max:
					return Resources.QueryTextMax;
				case AggregateType.Count:
					return Resources.QueryTextCount;
			}
			return null;
		}

		/// <summary>
		/// Plain keyword label such as "select" or "where". It has no Tag and no click handler, so
		/// RemoveHandler leaves it alone.
		/// </summary>
		private Label Add(string text)
		{
			var l = new Label();
			l.AutoSize = true;
			l.Text = text;
			Controls.Add(l);
			return l;
		}

		/// <summary>
		/// Without a store name, the raw Id is shown; this covers placeholder names such as the
		/// new-event text. The "[*]" wildcard is shown as the store name followed by a star.
		/// Anything else goes through the reader's display-name lookup.
		/// </summary>
		private string GetText(SignalExpression expr)
		{
			if (string.IsNullOrEmpty(expr.StoreName))
				return expr.Id;
			if (expr.Id == "[*]")
				return expr.StoreName + @"\✱";
			var hdId = expr.GetHdId(reader.ServerHost, QueryType);
			return reader.GetDisplayName(hdId, HdSignalNamePermissions.Allowed, HdSignalNamePermissions.Allowed, true);
		}

		/// <summary>
		/// Joins the display names with " &amp;&amp; ". The length test runs before each append, so
		/// the text can pass 100 characters by one name. For example, if two names total 105
		/// characters, a third id becomes " &amp;&amp; ..." instead of a name.
		/// </summary>
		private string GetText(MultiExpression expr)
		{
			StringBuilder display = new StringBuilder();
			foreach (var sigId in expr.GetHdIds(reader.ServerHost, QueryType))
			{
				if (display.Length > 100)
				{
					display.Append(" && ...");
					return display.ToString();
				}
				
				if (display.Length > 0)
					display.Append(" && ");
				if (sigId.EndsWith(@"[*]"))
					display.Append(HdId.GetStoreName(sigId) + @"\✱");
				else
					display.Append(reader.GetDisplayName(sigId, HdSignalNamePermissions.Allowed, HdSignalNamePermissions.Allowed, true));
			}
			return display.ToString();
		}

		/// <summary>
		/// Green signal label whose Tag pairs the owning QueryRow with the expression.
		/// OnEventClicked, OnTreeCheckedChanged and QueryRow all read that pair. If obj is neither
		/// expression type, the label gets no text and no Tag.
		/// </summary>
		private Label InternalAdd(QueryRow row, object obj)
		{
			Label l = new Label();
			l.AutoSize = true;
			l.ForeColor = Color.Green;
			l.Cursor = AllowEdit ? Cursors.Hand : Cursors.Default;
			var signal = obj as SignalExpression;
			if (null != signal)
			{
				l.Text = GetText(signal);
				l.Tag = new Pair<QueryRow, SignalExpression>(row, signal);
			}
			var multi = obj as MultiExpression;
			if (null != multi)
			{
				l.Text = GetText(multi);
				l.Tag = new Pair<QueryRow, MultiExpression>(row, multi);
			}
			l.Click += OnEventClicked;
			Controls.Add(l);
			return l;
		}

		private Label Add(QueryRow row, SignalExpression expr)
		{
			return InternalAdd(row, expr);
		}

		private Label Add(QueryRow row, MultiExpression expr)
		{
			return InternalAdd(row, expr);
		}

		/// <summary>
		/// Blue field label. The Tag is typed on the Row base class, so OnMenuItemClicked and
		/// OnFieldClicked can read it whichever row kind owns the field.
		/// </summary>
		private Label Add(Row row, FieldExpression expr)
		{
			Label l = new Label();
			l.AutoSize = true;
			l.Cursor = AllowEdit ? Cursors.Hand : Cursors.Default;
			l.Text = expr.DisplayName;
			l.ForeColor = Color.Blue;
			l.Tag = new Pair<Row, FieldExpression>(row, expr);
			l.Click += OnFieldClicked;
			Controls.Add(l);
			return l;
		}

		/// <summary>
		/// Red AND/OR label. Its Tag is the GroupExpression itself rather than a pair, and
		/// OnGroupClicked and GroupRow.CreateQuery mutate and read it directly.
		/// </summary>
		private Label Add(GroupExpression expr)
		{
			Label l = new Label();
			l.AutoSize = true;
			l.Cursor = AllowEdit ? Cursors.Hand : Cursors.Default;
			l.Tag = expr;
			l.ForeColor = Color.Red;
			l.Text = (expr.Type == GroupType.And) ? Resources.QueryTextAnd : Resources.QueryTextOr;
			l.Click += OnGroupClicked;
			Controls.Add(l);
			return l;
		}

		/// <summary>
		/// DisplayAsText decides whether the operator is shown as a caption label or an icon
		/// picture box. Both kinds carry the same pair Tag and click handler.
		/// </summary>
		private Control Add(BinaryRow row, BinaryOperator op)
		{
			Control ctrl;
			if (BinaryOperator.DisplayAsText(op.Type))
			{
				var lbl = new Label();
				ctrl = lbl;
				lbl.AutoSize = true;
				lbl.Text = GetText(op.Type);
				lbl.ForeColor = Color.BlueViolet;
			}
			else
			{
				var pic = new PictureBox();
				ctrl = pic;
				pic.Image = GetImage(op.Type);
				pic.SizeMode = PictureBoxSizeMode.AutoSize;
			}

			ctrl.Cursor = AllowEdit ? Cursors.Hand : Cursors.Default;
			
			ctrl.Tag = new Pair<BinaryRow, BinaryOperator>(row, op);
			ctrl.Click += OnOperatorClicked;
			Controls.Add(ctrl);

			return ctrl;
		}

		private Control Add(ValueExpression expr, bool focus = false)
		{
			// Float values get a numeric editor, and everything else gets a text box. Edits are
			// written straight into the ValueExpression held in the Tag.
			if (expr.Type == FieldType.Float)
			{
				var n = new FormattedNumericUpDown();
				n.Enabled = AllowEdit;
				// All 96 mantissa bits are set with scale 0, which gives the widest range a
				// decimal can hold. Any float value therefore fits without clamping.
				n.Minimum = new decimal(-1, -1, -1, true, 0);
				n.Maximum = new decimal(-1, -1, -1, false, 0);
				n.Value = new decimal(expr.Float);
				n.Increment = new decimal(1, 0, 0, false, 0);
				n.DecimalPlaces = 3;
				n.Width = 150;
				n.Tag = expr;
				n.ValueChanged += OnFloatChanged;
				Controls.Add(n);
				if (focus)
					n.Focus();
				return n;
			}

			var t = new TextBox();
			t.Enabled = AllowEdit;
			t.Text = expr.Text;
			t.Width = 150;
			t.Tag = expr;
			// Selects the initial text so a focused new editor overwrites its placeholder when the
			// user types.
			t.SelectAll();
			t.TextChanged += OnTextChanged;
			Controls.Add(t);
			if (focus)
				t.Focus();
			return t;
		}

		/// <summary>
		/// Returns a panel that holds the braces icon, drawn in Paint, and a name text box shifted
		/// 20 pixels right to clear the 16-pixel icon. The panel and the text box both carry the
		/// VariableExpression as their Tag.
		/// </summary>
		private Control Add(VariableExpression expr, bool focus = false)
		{
			var p = new Panel()
			{
				Size = new Size(16, 16),
				AutoSize = true,
				Tag = expr
			};
			p.Paint += pnl_variable_Paint; 
			toolTip.SetToolTip(p, Resources.UserInput);

			var t = new TextBox()
			{
				Enabled = AllowEdit,
				Text = expr.Name,
				Width = 150,
				Location = new Point(20, 0)
			};
			t.SelectAll();
			t.Tag = expr;
			t.TextChanged += OnNameChanged;
			p.Controls.Add(t);
			Controls.Add(p);
			if (focus)
				t.Focus();
			return p;
		}


		/// <summary>
		/// Draws the braces icon at the panel's left edge, centred vertically on the panel's
		/// current height.
		/// </summary>
		private void pnl_variable_Paint(object sender, PaintEventArgs e)
		{
			var hostControl = sender as Control;
			if (hostControl == null)
				return;
			var variableIcon = UtilityResources.braces_16;
			e.Graphics.DrawImage(variableIcon, 0, (hostControl.Height - variableIcon.Height) / 2);
		}

		/// <summary>
		/// Gold aggregate caption. Its Tag pairs the BinaryRow with the aggregate, which
		/// RightAggregate reads back.
		/// </summary>
		private Label Add(BinaryRow row, AggregateExpression expr)
		{
			var l = new Label();
			l.AutoSize = true;
			l.Cursor = AllowEdit ? Cursors.Hand : Cursors.Default;
			l.Text = GetText(expr);
			l.ForeColor = Color.Gold;
			l.Tag = new Pair<BinaryRow, AggregateExpression>(row, expr);
			l.Click += OnAggregateClicked;
			Controls.Add(l);
			return l;
		}



		/// <summary>
		/// Unhooks the handler first, then removes and disposes the control, so a disposed control
		/// keeps no link to this instance.
		/// </summary>
		private void Remove(Control ctrl)
		{
			RemoveHandler(ctrl);
			Controls.Remove(ctrl);
			ctrl.Dispose();
		}

		/// <summary>
		/// Only drops the row from the ordered list. QueryRow.Dispose removes its controls
		/// separately.
		/// </summary>
		private void Remove(QueryRow row)
		{
			queryRows.Remove(row);
		}

		/// <summary>
		/// Uses the Tag type to find the handler that the matching Add overload attached. Controls
		/// whose Tag matches none of these branches are left as they are.
		/// </summary>
		private void RemoveHandler(Control ctrl)
		{
			if (ctrl.Tag is Pair<QueryRow, SignalExpression>)
				ctrl.Click -= OnEventClicked;
			else if (ctrl.Tag is Pair<QueryRow, MultiExpression>)
				ctrl.Click -= OnEventClicked;
			else if (ctrl.Tag is Pair<Row, FieldExpression>)
				ctrl.Click -= OnFieldClicked;
			else if (ctrl.Tag is Pair<BinaryRow, BinaryOperator>)
				ctrl.Click -= OnOperatorClicked;
			else if (ctrl.Tag is GroupExpression)
				ctrl.Click -= OnGroupClicked;
			else if (ctrl.Tag is Pair<BinaryRow, AggregateExpression>)
				ctrl.Click -= OnAggregateClicked;
			else if (ctrl.Tag is ValueExpression)
			{
				if (ctrl is TextBox)
					ctrl.TextChanged -= OnTextChanged;
				else
					(ctrl as FormattedNumericUpDown).ValueChanged -= OnFloatChanged;
			}
		}

		/// <summary>
		/// The image's Tag holds a state number. Even numbers are the gray idle look and the next
		/// odd number is its hover look. 0/1 means cycle the right operand, 2/3 delete, 4/5 add,
		/// and 6/7 branch. The enter, leave and click handlers all switch on this value.
		/// </summary>
		private PictureBox CreatePic(Row row, Image img, int index)
		{
			var pic = new PictureBox();
			pic.Tag = row;
			pic.Image = img;
			pic.Image.Tag = index;
			pic.SizeMode = PictureBoxSizeMode.AutoSize;
			pic.MouseEnter += OnPicEnter;
			pic.MouseLeave += OnPicLeave;
			pic.Click += OnPicClicked;
			Controls.Add(pic);
			return pic;
		}

		private void DisposePic(PictureBox pic)
		{
			pic.MouseEnter -= OnPicEnter;
			pic.MouseLeave -= OnPicLeave;
			pic.Click -= OnPicClicked;
			Controls.Remove(pic);
			pic.Dispose();
		}

		/// <summary>
		/// Hover: swaps the gray icon for the coloured one and moves the state to the odd number,
		/// for example 2 becomes 3.
		/// </summary>
		private void OnPicEnter(object sender, EventArgs e)
		{
			var pic = sender as PictureBox;
			if (null == pic)
				return;
			switch ((int)pic.Image.Tag)
			{
				case 0:
					pic.Image = Gui.All.Images.CircleDotsFilledGreen(16);
					pic.Image.Tag = 1;
					break;
				case 2:
					pic.Image = Gui.All.Images.CircleCrossFilledRed(16);
					pic.Image.Tag = 3;
					break;
				case 4:
					pic.Image = Gui.All.Images.CirclePlusFilledGreen(16);
					pic.Image.Tag = 5;
					break;
				case 6:
					pic.Image = Gui.All.Images.SignalTreeUnfolded(16);
					pic.Image.Tag = 7;
					break;
			}
		}

		/// <summary>
		/// Undoes OnPicEnter by moving back to the gray icon and the even state, for example 7
		/// becomes 6.
		/// </summary>
		private void OnPicLeave(object sender, EventArgs e)
		{
			var pic = sender as PictureBox;
			if (null == pic)
				return;
			switch ((int)pic.Image.Tag)
			{
				case 1:
					pic.Image = Gui.All.Images.CircleDotsFilledGray(16);
					pic.Image.Tag = 0;
					break;
				case 3:
					pic.Image = Gui.All.Images.CircleCrossFilledGray(16);
					pic.Image.Tag = 2;
					break;
				case 5:
					pic.Image = Gui.All.Images.CirclePlusFilledGray(16);
					pic.Image.Tag = 4;
					break;
				case 7:
					pic.Image = Gui.All.Images.SignalTreeUnfoldedGray(16);
					pic.Image.Tag = 6;
					break;
			}
		}

		private void OnPicClicked(object sender, EventArgs e)
		{
			var pic = sender as PictureBox;
			if (null == pic)
				return;
			// Both the idle and hover state of a pic lead to the same action, because the click
			// usually arrives while the pointer is hovering.
			switch ((int)pic.Image.Tag)
			{
				case 0:
				case 1:
					// Focus is moved away before the right-hand editor is disposed and replaced.
					ctrlRemoveFocus.Focus();
					var row_more = pic.Tag as BinaryRow;
					if (null != row_more)
					{
						// Cycles the right operand through field, value, variable and back to
						// field. The new value is 0 for a Float left field and the placeholder
						// text otherwise. A row whose right side is an aggregate is left
						// unchanged.
						if (null != row_more.RightField)
							row_more.RightValue = row_more.LeftField.Type == FieldType.Float ? new ValueExpression(0f) : new ValueExpression(Resources.NewTextValue);
						else if (null != row_more.RightValue)
							row_more.RightVariable = new VariableExpression(Resources.NewVariableName, row_more.LeftField.Type);
						else if (null != row_more.RightVariable)
							row_more.RightField = new FieldExpression(row_more.LeftField.Type, Resources.NewFieldName);
					}
					break;

				case 2:
				case 3:
					var row_delete = pic.Tag as Row;
					if (null != row_delete)
					{
						// The parent is captured before Dispose, because the row's Dispose clears
						// its Parent through RemoveChild.
						var parent = row_delete.Parent;
						row_delete.Dispose();
						// A group left with a single child is collapsed into that child. For
						// example, with group(A, B), deleting B puts A in the group's slot.
						// Children is cleared first so that the group's Dispose does not also
						// dispose A.
						if (parent is GroupRow && parent.Children.Count == 1)
						{
							parent.Parent.ReplaceChild(parent, parent.Children[0]);
							parent.Children.Clear();
							parent.Dispose();
						}
					}
					break;

				// States 4 to 7 add a condition. The action depends on the row type, not on
				// whether the icon is plus or branch.
				default:
					var expr = new BinaryExpression();
					expr.Left.FieldName = Resources.NewFieldName;
					expr.Left.DisplayName = Resources.NewFieldName;
					var qrow = pic.Tag as QueryRow;
					if (null != qrow)
						qrow.ReplaceChild(null, new BinaryRow(this, qrow, expr));
					else
					{
						var grow = pic.Tag as GroupRow;
						if (null != grow)
							grow.Add(new BinaryRow(this, grow, expr));
						else
						{
							// A condition is split into a new AND/OR group holding the old
							// condition and a new one. Add resets brow.Parent to the group, which
							// is why the old parent was read first and is used for the
							// ReplaceChild call.
							var brow = pic.Tag as BinaryRow;
							if (null != brow)
							{
								var parent = brow.Parent;
								var newParent = new GroupRow(this, brow.Parent, new GroupExpression());
								newParent.Add(brow);
								newParent.Add(new BinaryRow(this, newParent, expr));
								parent.ReplaceChild(brow, newParent);
							}
						}
					}
					break;
			}
			DoLayout();
		}

		/// <summary>
		/// Creates or disposes each row's delete, more and add pics to match the flags. When
		/// AllowEdit is false, all three are forced off.
		/// </summary>
		private void ShowPics(Row row, bool more, bool delete, bool add)
		{
			if (!AllowEdit)
			{
				more = false;
				delete = false;
				add = false;
			}
            if (row.PicMore == null && more)
			{
				row.PicMore = CreatePic(row, Gui.All.Images.CircleDotsFilledGray(16), 0);
				toolTip.SetToolTip(row.PicMore, Resources.QueryTooltipType);
			}
			else if (row.PicMore != null && !more)
			{
				DisposePic(row.PicMore);
				row.PicMore = null;
			}
			if (row.PicDelete == null && delete)
			{
				row.PicDelete = CreatePic(row, Gui.All.Images.CircleCrossFilledGray(16), 2);
				toolTip.SetToolTip(row.PicDelete, Resources.QueryTooltipRemove);
			}
			else if (row.PicDelete != null && !delete)
			{
				DisposePic(row.PicDelete);
				row.PicDelete = null;
			}
			// The add pic is kept when it already exists and only its image and state are reset.
			// Its meaning changes as siblings are added or removed.
			if (add)
			{
				int index;
				Image img;
				string tooltip;
				// A condition that has siblings gets the branch icon (state 6). Lone conditions,
				// groups and query rows get the plus icon (state 4). Clicking either icon on a
				// condition still wraps it into a new group.
				if (row is BinaryRow && row.Parent.Children.Count > 1)
				{
					index = 6;
					img = Gui.All.Images.SignalTreeUnfoldedGray(16);
					tooltip = Resources.QueryTooltipBranch;
				}
				else
				{
					index = 4;
					img = Gui.All.Images.CirclePlusFilledGray(16);
					tooltip = Resources.QueryTooltipAdd;
				}
				if (null == row.PicAdd)
					row.PicAdd = CreatePic(row, img, index);
				else
				{
					row.PicAdd.Image = img;
					row.PicAdd.Image.Tag = index;
				}
				toolTip.SetToolTip(row.PicAdd, tooltip);
			}
			else if (row.PicAdd != null)
			{
				DisposePic(row.PicAdd);
				row.PicAdd = null;
			}
		}

		/// <summary>
		/// Walks up to the nearest query row or SubRow and returns the signals it selects.
		/// </summary>
		private List<string> GetAncestorHdIds(Row row)
		{
			// The climb ends at the first QueryRow or SubRow. A chain whose top Parent is null
			// before reaching one would throw.
			while (!(row is QueryRow || row is SubRow))
				row = row.Parent;
			var qry = row as QueryRow;
			if (null != qry)
				return qry.GetSelectedHdIds(reader.ServerHost);
			return ((SubRow)row).GetSelectedHdIds(reader.ServerHost);
		}

		/// <summary>
		/// Copies the tree's checked signals into the active signal label. No checked signal sets
		/// the placeholder name, one sets a single expression, and more than one sets a
		/// multi-expression.
		/// </summary>
		private void OnTreeCheckedChanged()
		{
			if (null == ctrlActive)
				return;
			if (ignoreTree)
				return;
			QueryRow row = null;
			SignalExpression single = null;
			MultiExpression multi = null;
			if (ctrlActive.Tag is Pair<QueryRow, SignalExpression> pairSingle)
			{
				row = pairSingle.Item1;
				single = pairSingle.Item2;
			}
			else
			{
				var pairMulti = ctrlActive.Tag as Pair<QueryRow, MultiExpression>;
				if (null != pairMulti)
				{
					row = pairMulti.Item1;
					multi = pairMulti.Item2;
				}
			}

			// The existing expression object is reused when its kind matches. The Tag is still
			// rebuilt, so QueryRow reads the new single-or-multi kind from lblElement.Tag.
			var signals = tree.GetCheckedSignalIds();
			if (signals.Length <= 1)
			{
				if (null == single)
					single = new SignalExpression();
				single.SetHdId(signals.Length == 0 ? Resources.NewEventName : signals[0]);
				ctrlActive.Text = GetText(single);
				ctrlActive.Tag = new Pair<QueryRow, SignalExpression>(row, single);
			}
			else
			{
				if (null == multi)
					multi = new MultiExpression();
				
				multi.SetHdIds(signals);

				ctrlActive.Text = GetText(multi);
				ctrlActive.Tag = new Pair<QueryRow, MultiExpression>(row, multi);
			}

			DoLayout();
		}

		/// <summary>
		/// The context menu is shared. A FieldExpression tag on the clicked item means a field was
		/// chosen, and a BinaryOperator tag means an operator was chosen.
		/// </summary>
		private void OnMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			var field = e.ClickedItem.Tag as FieldExpression;
			if (null != field)
			{
				var info = ctrlActive.Tag as Pair<Row, FieldExpression>;
				// SetField goes through LeftField or RightField on the row. Changing the left
				// field's type can reset the operator and replace the value editor.
				var row = info.Item1 as BinaryRow;
				if (null != row)
					row.SetField(ctrlActive, field);
				ctrlActive.Text = field.DisplayName;
				// For the left label this is the same pair object the LeftField setter already
				// updated. For a SubRow field it is the only update.
				info.Item2 = field;
			}
			else
			{
				var op = e.ClickedItem.Tag as BinaryOperator;
				if (null != op)
				{
					var info = ctrlActive.Tag as Pair<BinaryRow, BinaryOperator>;
					// Assigning through the row may recreate the operator control when switching
					// between text and icon display.
					info.Item1.Operator = op;
				}
			}
			stripMenu.Hide();
			DoLayout();
		}

		/// <summary>
		/// Before the flyout opens, the tree is reset to show exactly the signals of the clicked
		/// label. ignoreTree stays set during this, so the programmatic checks do not write back
		/// into the label.
		/// </summary>
		private void OnEventClicked(object sender, EventArgs e)
		{
			if (!AllowEdit) return;
			ctrlActive = sender as Label;
			ignoreTree = true;
			tree.UncheckAll();
			var pairSingle = ctrlActive?.Tag as Pair<QueryRow, SignalExpression>;
			if (pairSingle != null)
			{
				string hdid = pairSingle.Item2.GetHdId(reader.ServerHost, QueryType);
				tree.CheckSignalIds(new[] { hdid }, true);
			}
			var pairMulti = ctrlActive?.Tag as Pair<QueryRow, MultiExpression>;
			if (pairMulti != null)
			{
				var hdIds = pairMulti.Item2.GetHdIds(reader.ServerHost, QueryType);
				tree.CheckSignalIds(hdIds, true);
			}
			ignoreTree = false;
			// Options.Location is used because the flyout's anchor type was set to Manual in the
			// constructor.
			flyoutTree.Options.Location = PointToClient(Cursor.Position);
			flyoutTree.ShowPopup(true);
		}

		/// <summary>
		/// Offers the fields shared by every signal the ancestor query selects.
		/// </summary>
		private void OnFieldClicked(object sender, EventArgs e)
		{
			if (!AllowEdit) return;
			ctrlActive = sender as Label;
			var info = ctrlActive.Tag as Pair<Row, FieldExpression>;
			// For example, signal A with fields {x, y, z} and signal B with {y, z, w} leave {y,
			// z}. The inner loop runs backwards so RemoveAt does not skip entries. Contains relies
			// on FieldExpression equality.
			var hdIds = GetAncestorHdIds(info.Item1);
			List<FieldExpression> fields = null;
			// With no selected signals, for example a placeholder single expression, fields stays
			// null and only the built-in fields are listed.
			if (null != hdIds && hdIds.Count > 0)
			{
				if (QueryType == QueryType.Events)
				{
					fields = reader.EventManager.GetQueryFields(hdIds[0]);
					for (int i = 1; i < hdIds.Count; ++i)
					{
						var others = reader.EventManager.GetQueryFields(hdIds[i]);
						for (int j = fields.Count - 1; j >= 0 ; --j)
							if (!others.Contains(fields[j]))
								fields.RemoveAt(j);
					}
				}
				else if (QueryType == QueryType.TimePeriod)
				{
					fields = GetTimePeriodQueryFields(hdIds[0]);
					for (int i = 1; i < hdIds.Count; ++i)
					{
						var others = GetTimePeriodQueryFields(hdIds[i]);
						for (int j = fields.Count - 1; j >= 0 ; --j)
							if (!others.Contains(fields[j]))
								fields.RemoveAt(j);
					}
				}
			}

			stripMenu.Items.Clear();

			// Sorted by field type first, then by field name.
			fields?.Sort((f1, f2) =>
			{
				int i = f1.Type.CompareTo(f2.Type);
				if (i == 0)
					return f1.FieldName.CompareTo(f2.FieldName);
				return i;
			});
			if (QueryType == QueryType.Events)
			{
				// The built-in event fields go at the top of the menu, but only when the reader
				// reports FieldsEventQuery support.
				if (null != reader
					&& reader.GetSupportedReaderFeatures().Contains(ReaderFeature.FieldsEventQuery))
				{
					foreach (var field in FieldExpression.EventFields)
					{
						var item = new ToolStripMenuItem(field.DisplayName,
							field.Type == FieldType.Float ? UtilityResources.signal_analog_16 : UtilityResources.text_16);
						item.Tag = field;
						stripMenu.Items.Add(item);
					}
				}
			}
			else if (QueryType == QueryType.TimePeriod)
			{
				foreach (var field in FieldExpression.TimePeriodFields)
				{
					var item = new ToolStripMenuItem(field.DisplayName,
						field.Type == FieldType.Float ? UtilityResources.signal_analog_16 : UtilityResources.text_16);
					item.Tag = field;
					stripMenu.Items.Add(item);
				}
			}
			if (null != fields)
			{
				foreach (var field in fields)
				{
					var item = new ToolStripMenuItem(field.DisplayName,
						field.Type == FieldType.Float ? UtilityResources.signal_analog_16 : UtilityResources.text_16);
					stripMenu.Items.Add(item);
					item.Tag = field;
				}
			}
			stripMenu.Show(this, PointToClient(Cursor.Position));
		}

		/// <summary>
		/// Toggles between AND and OR on the shared GroupExpression. GroupRow.CreateQuery later
		/// copies its Type.
		/// </summary>
		private void OnGroupClicked(object sender, EventArgs e)
		{
			if (!AllowEdit) return;
			var lbl = sender as Label;
			var expr = lbl.Tag as GroupExpression;
			if (expr.Type == GroupType.And)
			{
				expr.Type = GroupType.Or;
				lbl.Text = Resources.QueryTextOr;
			}
			else
			{
				expr.Type = GroupType.And;
				lbl.Text = Resources.QueryTextAnd;
			}
			DoLayout();
		}

		/// <summary>
		/// Lists only the operators valid for the left field's type that the reader's features
		/// support. Each item gets its own new BinaryOperator as its Tag.
		/// </summary>
		private void OnOperatorClicked(object sender, EventArgs e)
		{
			if (!AllowEdit) return;
			ctrlActive = sender as Control;
			IEnumerable<OperatorType> values;
			var opInfo = ctrlActive.Tag as Pair<BinaryRow, BinaryOperator>;
			if (opInfo.Item1.LeftField.Type == FieldType.Float)
				values = BinaryOperator.GetSupportedFloatTypes(reader.GetSupportedReaderFeatures());
			else
				values = BinaryOperator.GetSupportedTextTypes(reader.GetSupportedReaderFeatures());
			stripMenu.Items.Clear();
			foreach (OperatorType type in values)
			{
				var item = new ToolStripMenuItem(GetText(type), GetImage(type));
				item.Tag = new BinaryOperator(type);
				stripMenu.Items.Add(item);
			}
			stripMenu.Show(this, PointToClient(Cursor.Position));
		}

		private void OnAggregateClicked(object sender, EventArgs e)
		{
			if (!AllowEdit) return;
		}

		/// <summary>
		/// Writes the variable name back on every keystroke. There is no separate commit step.
		/// </summary>
		private void OnNameChanged(object sender, EventArgs e)
		{
			var ctrl = sender as TextBox;
			((VariableExpression)ctrl.Tag).Name = ctrl.Text;
		}

		/// <summary>
		/// Writes the text straight into the ValueExpression that CreateQuery later returns.
		/// </summary>
		private void OnTextChanged(object sender, EventArgs e)
		{
			var ctrl = sender as TextBox;
			((ValueExpression)ctrl.Tag).Text = ctrl.Text;
		}

		/// <summary>
		/// Converts the decimal value to single precision, so very large or very precise values are
		/// rounded.
		/// </summary>
		private void OnFloatChanged(object sender, EventArgs e)
		{
			var ctrl = sender as FormattedNumericUpDown;
			if (null != ctrl)
			{
				var expr = ctrl.Tag as ValueExpression;
				if (null != expr)
					expr.Float = decimal.ToSingle(ctrl.Value);
			}
		}

		/// <summary>
		/// Places rows from x = 25, y = 5 in scrolled client coordinates. Each Layout returns the
		/// next free y, and half a row height is added between queries. For example, with Height
		/// 25, a query at y = 5 with no condition returns 30, and the next query starts at 42.
		/// </summary>
		private void DoLayout()
		{
			if (queryRows.Count > 0)
			{
				SuspendLayout();
				Point location = new Point(25 - HorizontalScroll.Value, 5 - VerticalScroll.Value);
				foreach (var row in queryRows)
					location.Y = row.Layout(location) + row.Height / 2;
				ResumeLayout();
			}
			// PerformLayout and Invalidate run even with no rows, so an emptied control repaints
			// its connector lines away.
			PerformLayout();
			Invalidate(false);
		}

		/// <summary>
		/// Draws dotted connectors. Each row draws its own stub and its children recursively. A
		/// vertical spine then runs from half a row above the first query's line point down to the
		/// last query's.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			using (var p = new Pen(ForeColor))
			{
				p.DashStyle = DashStyle.Dot;
				foreach (var row in queryRows)
					row.LinePaint(e.Graphics, p);
				if (queryRows.Count > 0)
				{
					Point start = queryRows[0].LinePoint;
					start.Y -= queryRows[0].Height / 2;
					e.Graphics.DrawLine(p, start, queryRows[queryRows.Count - 1].LinePoint);
				}
			}

			base.OnPaint(e);
		}

		#region Inner Classes

		/// <summary>
		/// Item1 is fixed, while Item2 can be swapped. Handlers can change a control's expression
		/// without replacing its Tag object, and other code holding the pair sees the change.
		/// </summary>
		private class Pair<T1, T2>
		{
			public readonly T1 Item1;
			public T2 Item2;

			public Pair(T1 item1, T2 item2)
			{
				this.Item1 = item1;
				this.Item2 = item2;
			}
		}

		/// <summary>
		/// Base row in the visual query tree. It holds the parent link, the three pics and the
		/// shared geometry used for layout and connector painting.
		/// </summary>
		private abstract class Row
		{
			public Row Parent;
			protected readonly QueryControl Owner;
			public const int Space = 5;
			public const int Indent = 25;
			public PictureBox PicMore;
			public PictureBox PicDelete;
			public PictureBox PicAdd;

			/// <summary>
			/// A shared empty list returned by rows that have no children.
			/// </summary>
			private static readonly Row[] NoChildren = Array.Empty<Row>();

			protected Row(QueryControl owner, Row parent)
			{
				this.Owner = owner;
				this.Parent = parent;
				PicMore = PicDelete = PicAdd = null;
			}

			public abstract void Dispose();
			/// <summary>
			/// Font height plus 10 pixels of padding. Every row uses this height, whatever its
			/// controls measure.
			/// </summary>
			public int Height => (int)Owner.Font.GetHeight() + 10;
			public abstract int Layout(Point location);

			public virtual IList<Row> Children => NoChildren;
			public virtual void RemoveChild(Row row)
			{ }
			/// <summary>
			/// By default a row has no children to remove or replace. Only QueryRow and GroupRow
			/// override these.
			/// </summary>
			public virtual void ReplaceChild(Row rOld, Row rNew)
			{ }

			protected abstract Point Location { get; }
			/// <summary>
			/// A point 12 pixels left of the row, at its vertical middle. LinePaint draws the stub
			/// from x+1 to x+12 at this height, and parents draw vertical lines through these
			/// points.
			/// </summary>
			public Point LinePoint => new Point(Location.X - 12, Location.Y + Height / 2);

			/// <summary>
			/// Places the pic and returns the next x position, 2 pixels past it. A missing pic
			/// takes no space.
			/// </summary>
			private static Point LayoutPic(PictureBox pic, Point location)
			{
				if (null == pic)
					return location;
				pic.Location = location;
				return Point.Add(location, new Size(pic.Width + 2, 0));
			}

			/// <summary>
			/// Centres the 16-pixel icons vertically in the row and lays them out left to right as
			/// delete, more, add.
			/// </summary>
			protected void LayoutPics(Point location)
			{
				location.Y += (Height - Gui.All.Images.CirclePlusFilledGreen(16).Height) / 2;
				location = LayoutPic(PicDelete, location);
				location = LayoutPic(PicMore, location);
				LayoutPic(PicAdd, location);
			}

			/// <summary>
			/// The vertical line runs from half a row above the first child's line point to the
			/// last child's line point, so it meets each child's stub.
			/// </summary>
			public void LinePaint(Graphics gfx, Pen pen)
			{
				Point start = LinePoint;
				gfx.DrawLine(pen, new Point(start.X + 1, start.Y), new Point(start.X + 12, start.Y));
				if (Children.Count > 0)
				{
					start = Children[0].LinePoint;
					start.Y -= Children[0].Height / 2;
					gfx.DrawLine(pen, start, Children[Children.Count - 1].LinePoint);
				}
				foreach (var child in Children)
					child.LinePaint(gfx, pen);
			}
		}

		/// <summary>
		/// Top-level row that shows "select &lt;signal&gt; where" and holds at most one condition
		/// child, either a BinaryRow or a GroupRow.
		/// </summary>
		private class QueryRow : Row
		{
			/// <summary>
			/// May be null
			/// </summary>
			private Row child;

			private readonly Label lblSelect;
			private readonly Label lblElement;
			private readonly Label lblWhere;

			public QueryRow(QueryControl owner, IHdQuery query)
				: base(owner, null)
			{
				lblSelect = owner.Add(Resources.QueryTextSelect);
				lblWhere = owner.Add(Resources.QueryWhere);
				// A query with a MultiExpression shows that expression. Otherwise the label shows
				// the SignalExpression.
				if (null == query.MultiExpression)
					lblElement = owner.Add(this, query.SignalExpression);
				else
				{
					lblElement = owner.Add(this, query.MultiExpression);
				}
				child = null;
				// Only binary and group expressions become a child row. Any other groupable
				// expression leaves the query without a condition.
				var be = query.GroupableExpression as BinaryExpression;
				if (null != be)
					child = new BinaryRow(owner, this, be);
				else
				{
					var ge = query.GroupableExpression as GroupExpression;
					if (null != ge)
						child = new GroupRow(owner, this, ge);
				}
			}

			/// <summary>
			/// SignalExpression is never null on the result; a multi-expression label gets a new
			/// empty one. MultiExpression is null when the label holds a single signal.
			/// </summary>
			public IHdQuery CreateQuery()
			{
				var qry = QueryCreator.CreateQuery(Owner.QueryType);
				var multi = lblElement.Tag as Pair<QueryRow, MultiExpression>;
				qry.SignalExpression = (lblElement.Tag as Pair<QueryRow, SignalExpression>)?.Item2 ?? new SignalExpression();
				qry.MultiExpression = multi?.Item2;
				if (child is BinaryRow brow)
					qry.GroupableExpression = brow.CreateQuery();
				else if (child is GroupRow grow)
					qry.GroupableExpression = grow.CreateQuery();
				return qry;
			}

			/// <summary>
			/// Disposes the condition tree first, then takes this row out of the owner's list and
			/// removes its labels and pics.
			/// </summary>
			public override void Dispose()
			{
				if (null != child)
					child.Dispose();
				Owner.Remove(this);
				Owner.Remove(lblElement);
				Owner.Remove(lblSelect);
				Owner.Remove(lblWhere);
				Owner.ShowPics(this, false, false, false);
			}

			/// <summary>
			/// A single signal with no store name, such as the placeholder, gives an empty list.
			/// OnFieldClicked then offers only the built-in fields.
			/// </summary>
			public List<string> GetSelectedHdIds(string serverHost)
			{
				var singleExpr = lblElement.Tag as Pair<QueryRow, SignalExpression>;
				if (singleExpr != null)
				{
					var result = new List<string>();
					var sig = singleExpr.Item2;
					if (!string.IsNullOrEmpty(sig.StoreName))
						result.Add(sig.GetHdId(serverHost, Owner.QueryType));
					return result;
				}
				var multiExpr = lblElement.Tag as Pair<QueryRow, MultiExpression>;
				if (multiExpr == null)
					return new List<string>();

				return multiExpr.Item2.GetHdIds(serverHost, Owner.QueryType);
			}

			/// <summary>
			/// A new one-element array is built on each call. Changing it does not change the row.
			/// </summary>
			public override IList<Row> Children
			{
				get
				{
					if (null != child)
						return new[] { child };
					return base.Children;
				}
			}

			/// <summary>
			/// Only detaches the row when it is the current child.
			/// </summary>
			public override void RemoveChild(Row row)
			{
				if (null == row || child != row)
					return;
				child.Parent = null;
				child = null;
			}

			/// <summary>
			/// rOld may be null, which lets the add pic fill an empty condition slot. The new
			/// child's Parent is set here.
			/// </summary>
			public override void ReplaceChild(Row rOld, Row rNew)
			{
				if (child != rOld)
					return;
				child = rNew;
				rNew.Parent = this;
			}

			protected override Point Location => Point.Add(lblSelect.Location, new Size(0, (lblSelect.Height - Height) / 2));

			/// <summary>
			/// "where" is shown only when a condition exists, and the add pic only when none does.
			/// The condition tree is laid out 25 pixels in and one row lower, and its bottom
			/// becomes this row's bottom.
			/// </summary>
			public override int Layout(Point location)
			{
				lblSelect.Location = new Point(location.X, location.Y + (Height - lblSelect.Height) / 2);
				lblElement.Location = new Point(lblSelect.Right + Space, location.Y + (Height - lblElement.Height) / 2);
				lblWhere.Location = new Point(lblElement.Right + Space, location.Y + (Height - lblWhere.Height) / 2);
				lblWhere.Visible = (null == child) ? false : true;
				Owner.ShowPics(this, false, true, (null == child) ? true : false);
				LayoutPics(new Point((null == child) ? lblElement.Right + Space : lblWhere.Right + Space, location.Y));
				return (null == child) ? location.Y + Height : child.Layout(new Point(lblSelect.Left + QueryControl.Row.Indent, location.Y + Height));
			}
		}

		/// <summary>
		/// AND/OR node whose label's Tag holds the group type and whose list holds the child rows
		/// in order.
		/// </summary>
		private class GroupRow : Row
		{
			private readonly Label lblGroup;
			private readonly List<Row> children;

			public GroupRow(QueryControl owner, Row parent, GroupExpression expression)
				: base(owner, parent)
			{
				lblGroup = owner.Add(expression);
				children = new List<Row>();
				// Builds nested binary and group rows recursively. Other expression kinds in the
				// group are ignored.
				foreach (var expr in expression.Expressions)
				{
					var be = expr as BinaryExpression;
					if (null != be)
						Add(new BinaryRow(owner, this, be));
					else
					{
						var ge = expr as GroupExpression;
						if (null != ge)
							Add(new GroupRow(owner, this, ge));
					}
				}
			}

			/// <summary>
			/// Builds a new GroupExpression from the label's current type and each child's own
			/// CreateQuery, keeping the display order.
			/// </summary>
			public GroupExpression CreateQuery()
			{
				GroupExpression expr = new GroupExpression();
				var group = lblGroup.Tag as GroupExpression;
				if (null != group)
					expr.Type = group.Type;
				foreach (Row row in children)
				{
					var grow = row as GroupRow;
					if (null != grow)
						expr.Expressions.Add(grow.CreateQuery());
					else
					{
						var brow = row as BinaryRow;
						if (null != brow)
							expr.Expressions.Add(brow.CreateQuery());
					}
				}
				return expr;
			}

			public override void Dispose()
			{
				// Runs backwards because each child's Dispose calls RemoveChild on this group,
				// which shrinks the list.
				for (int i = children.Count - 1; i >= 0; --i)
					children[i].Dispose();
				Parent.RemoveChild(this);
				Owner.Remove(lblGroup);
				Owner.ShowPics(this, false, false, false);
			}

			public void Add(Row child)
			{
				child.Parent = this;
				children.Add(child);
			}

			public override IList<Row> Children => children;

			public override void RemoveChild(Row row)
			{
				if (children.Remove(row))
					row.Parent = null;
			}

			/// <summary>
			/// Inserting before the old entry and then removing index + 1 keeps the new row at the
			/// old position. If rOld is not a child, nothing is inserted, but rNew.Parent is still
			/// set.
			/// </summary>
			public override void ReplaceChild(Row rOld, Row rNew)
			{
				int index = children.IndexOf(rOld);
				if (index >= 0)
				{
					children.Insert(index, rNew);
					children.RemoveAt(index + 1);
				}
				rNew.Parent = this;
			}

			public override int Layout(Point location)
			{
				lblGroup.Location = new Point(location.X, location.Y + (Height - lblGroup.Height) / 2);
				// Only groups nested in another group get a delete pic. A group directly under a
				// query row disappears only when pic deletions collapse it.
				Owner.ShowPics(this, false, (Parent is GroupRow) ? true : false, true);
				LayoutPics(new Point(lblGroup.Right + Space, location.Y));
				// Children are indented one step and stacked. The returned y is the bottom of the
				// last child, or the line just below the label when the group is empty.
				location = new Point(location.X + Row.Indent, location.Y + Height);
				foreach (var row in children)
					location.Y = row.Layout(location);
				return location.Y;
			}

			protected override Point Location => Point.Add(lblGroup.Location, new Size(0, (lblGroup.Height - Height) / 2));
		}

		/// <summary>
		/// A condition row with the left field label, the operator control and a right-hand
		/// control. An aggregate on the right also gets a child SubRow built from the aggregate's
		/// inner expression.
		/// </summary>
		private class BinaryRow : Row
		{
			private readonly Label lblLeft;
			private SubRow childRight;
			private Control ctrlRight;
			private Control ctrlOperator;

			public BinaryRow(QueryControl owner, Row parent, BinaryExpression expression)
				: base(owner, parent)
			{
				lblLeft = owner.Add(this, expression.Left);
				ctrlOperator = owner.Add(this, expression.Operator);
				if (expression.Right is ValueExpression v)
				{
					ctrlRight = owner.Add(v);
					childRight = null;
				}
				else if (expression.Right is VariableExpression vv)
				{
					ctrlRight = owner.Add(vv);
					childRight = null;
				}
				else if (expression.Right is FieldExpression f)
				{
					ctrlRight = owner.Add(this, f);
					childRight = null;
				}
				else if (expression.Right is AggregateExpression a)
				{
					ctrlRight = owner.Add(this, a);
					childRight = new SubRow(owner, this, a.Expression);
				}
			}

			/// <summary>
			/// The right side is read in the order field, value, variable, aggregate. Only one of
			/// these getters returns non-null, because ctrlRight's Tag has a single type.
			/// </summary>
			public BinaryExpression CreateQuery()
			{
				BinaryExpression be = new BinaryExpression();
				be.Left = LeftField;
				be.Operator = Operator;
				if (null != RightField)
					be.Right = RightField;
				else if (null != RightValue)
					be.Right = RightValue;
				else if (null != RightVariable)
					be.Right = RightVariable;
				else if (null != RightAggregate)
					be.Right = new AggregateExpression { Type = RightAggregate.Type, Expression = childRight.CreateQuery() };
				return be;
			}

			/// <summary>
			/// Detaches from the parent before removing the controls. The pics go last, through
			/// ShowPics with all flags off.
			/// </summary>
			public override void Dispose()
			{
				if (null != childRight)
					childRight.Dispose();
				Parent.RemoveChild(this);
				Owner.Remove(lblLeft);
				Owner.Remove(ctrlRight);
				Owner.Remove(ctrlOperator);
				Owner.ShowPics(this, false, false, false);
			}
			
			/// <summary>
			/// Checks the operator against every reader feature, which means it asks whether the
			/// operator exists for the type at all. Types other than Float and Text are never
			/// valid.
			/// </summary>
			private static bool IsOperatorValid(FieldType fieldType, BinaryOperator op)
			{
				if (fieldType == FieldType.Float)
					return BinaryOperator.GetSupportedFloatTypes(ReaderFeature.All).Contains(op.Type);
				return fieldType == FieldType.Text && BinaryOperator.GetSupportedTextTypes(ReaderFeature.All).Contains(op.Type);
			}

			/// <summary>
			/// Compares by reference, so only this row's own left label or right control is
			/// updated.
			/// </summary>
			public void SetField(Control ctrl, FieldExpression expr)
			{
				if (ctrl == lblLeft)
					LeftField = expr;
				else if (ctrl == ctrlRight)
					RightField = expr;
			}

			public FieldExpression LeftField
			{
				get => (lblLeft.Tag as Pair<Row, FieldExpression>)?.Item2;
				// When the new field has a different type, the operator is reset to Equals if it
				// is not valid for that type. A value editor is replaced by an empty text or 0
				// value of the new type, while a right field or variable is kept. The left field
				// is set last and focus moves to the right-hand control.
				set
				{
					var leftTag = lblLeft.Tag as Pair<Row, FieldExpression>;
					if (value.Type != leftTag.Item2.Type)
					{
						// We can't keep the left and right fields and value the same
						// Change the operator and right data to a default type

						var opInfo = ctrlOperator.Tag as Pair<BinaryRow, BinaryOperator>;
						if (!IsOperatorValid(value.Type, opInfo.Item2))
						{
							// We need to use the default operator for the new type
							Operator = new BinaryOperator(OperatorType.Equals);
						}
						if (null != RightValue)
						{
							Owner.Remove(ctrlRight);
							ctrlRight = Owner.Add(value.Type == FieldType.Text ? new ValueExpression(String.Empty) : new ValueExpression(0.0f));
						}
						else if (null != RightAggregate){}
					}
					leftTag.Item2 = value;
					ctrlRight.Focus();
				}
			}

			public BinaryOperator Operator
			{
				get => (ctrlOperator.Tag as Pair<BinaryRow, BinaryOperator>)?.Item2;
				// Changing between text and icon display recreates the control, and the new
				// control's Tag holds the new operator. Otherwise the caption or image is updated
				// in place and the pair's Item2 is replaced.
				set
				{
					
					BinaryOperator opInfo = Operator;
					if (BinaryOperator.DisplayAsText(value.Type) != BinaryOperator.DisplayAsText(opInfo.Type))
					{
						// Mixed text and icons?!,
						// We need to recreate the label/pictureBox control

						Owner.Remove(ctrlOperator);
						ctrlOperator = Owner.Add(this, value);
					}
					else
					{
						if (BinaryOperator.DisplayAsText(value.Type))
							ctrlOperator.Text = GetText(value.Type);
						else
						{
							if (ctrlOperator is PictureBox pic)
								pic.Image = GetImage(value.Type);
						}

						var info = ctrlOperator.Tag as Pair<BinaryRow, BinaryOperator>;
						if (null != info)
							info.Item2 = value;
					}
				}
			}

			/// <summary>
			/// Each right-hand getter returns null unless ctrlRight's Tag matches its kind.
			/// </summary>
			public ValueExpression RightValue
			{
				get => ctrlRight.Tag as ValueExpression;
				// Each setter drops any aggregate child and replaces ctrlRight. RightValue and
				// RightVariable focus the new editor. The new control gets its position at the
				// next DoLayout.
				set
				{
					childRight = null;
					Owner.Remove(ctrlRight);
					ctrlRight = Owner.Add(value, true);
				}
			}
			public VariableExpression RightVariable
			{
				get => ctrlRight.Tag as VariableExpression;
				set
				{
					childRight = null;
					Owner.Remove(ctrlRight);
					ctrlRight = Owner.Add(value, true);
				}
			}
			public FieldExpression RightField
			{
				get => (ctrlRight.Tag as Pair<Row, FieldExpression>)?.Item2;
				set
				{
					childRight = null;
					Owner.Remove(ctrlRight);
					ctrlRight = Owner.Add(this, value);
				}
			}
			/// <summary>
			/// Read by CreateQuery, which rebuilds the aggregate from its type and the child
			/// SubRow.
			/// </summary>
			private AggregateExpression RightAggregate => (ctrlRight.Tag as Pair<BinaryRow, AggregateExpression>)?.Item2;

			public override IList<Row> Children
			{
				get
				{
					if (null != childRight)
						return new[] { childRight };
					return base.Children;
				}
			}

			protected override Point Location => Point.Add(lblLeft.Location, new Size(0, (lblLeft.Height - Height) / 2));

			/// <summary>
			/// Puts left, operator and right controls side by side, centred in the row height. A
			/// condition uses Height + Space vertically. An aggregate's child row starts below the
			/// centre of the right control; for example, with ctrlRight from x = 200 to x = 300, it
			/// starts at x = 250.
			/// </summary>
			public override int Layout(Point location)
			{
				lblLeft.Location = new Point(location.X, location.Y + (Height - lblLeft.Height) / 2);
				ctrlOperator.Location = new Point(lblLeft.Right + Space, location.Y + (Height - ctrlOperator.Height) / 2);
				ctrlRight.Location = new Point(ctrlOperator.Right + Space, location.Y + (Height - ctrlRight.Height) / 2);
				Owner.ShowPics(this, true, true, true);
				LayoutPics(new Point(ctrlRight.Right + Space, location.Y));
				if (null == childRight)
					return location.Y + Height + Space;
				return childRight.Layout(new Point((ctrlRight.Left + ctrlRight.Right) / 2, location.Y + Height + Space));
			}
		}

		private partial class SubRow : Row
		{
		}

		/// <summary>
		/// Designer container that owns the tool tip, which is disposed through Dispose(bool).
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;

		/// <summary>
		/// Sets tool-tip delays in milliseconds and the control's background and border, and
		/// applies the resource-based settings.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryControl));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 1000;
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 1000;
            this.toolTip.ReshowDelay = 500;
            // 
            // QueryControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "QueryControl";
            this.ResumeLayout(false);

        }
		#endregion
		#endregion
	}
}
