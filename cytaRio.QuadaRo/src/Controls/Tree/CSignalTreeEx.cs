using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using qualelia.View.Utility;
using qualelia.Icons.Gui.Standard;
using cytaRio.Shared.Inspectra;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Controls.Tree
{
	/// <summary>
	/// Tree control showing the signals, modules and groups of an I/O configuration.
	/// </summary>
	public class CSignalTreeEx : UserControl
	{
		#region members
		private System.ComponentModel.IContainer components;
		protected TreeControl tree;
		protected ImageList dragImageList;
		protected SignalTreeNodes signalTreeNodes;
		protected SignalTreeMode allowedMode;
		protected ContextMenuStrip contextMenu;
		private ToolStripMenuItem mSignals;
		private ToolStripMenuItem mModules;
		private ToolStripMenuItem mGroups;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mGroupedSignalsHidden;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem mInvalidSignals;
		private ToolStripSeparator invalidSeparator;
		private ToolStripMenuItem mExpand;
		private ToolStripMenuItem mCollapse;
		private Func<qualelia.IoConfiguration.CSignal, bool> isSignalAllowed;

		/// <summary>
		/// Static, so one setting applies to every instance of this control.
		/// </summary>
		public static qualelia.IoConfiguration.SignalNameMode SignalNameMode;

		private ToolTip commentTooltip;
		private Node tipNode;
		private HashSet<qualelia.SignalId> groupedSignals;

		#endregion

		public CSignalTreeEx()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		    // Node building is delegated to SignalTreeNodes, which works directly on the tree's
		    // node collection. Most properties below just forward to it.
		    this.signalTreeNodes = new SignalTreeNodes(tree.Nodes);
		    this.allowedMode = SignalTreeMode.All;

			// The tree shares one image list from SignalTreeNodes. Node image indexes, also used
			// when drawing drag images, refer to it.
			tree.ImageList = SignalTreeNodes.ImageList;
			tree.LabelEdit = false;
            tree.Infotips = false;

			dragImageList = new ImageList();
			dragImageList.ColorDepth = ColorDepth.Depth24Bit;

		    // Designer texts are resource keys and are replaced by the localized string.
		    // Separators have empty text and are skipped.
		    foreach (ToolStripItem menuItem in contextMenu.Items)
		    {
                if(menuItem.Text.Length>0)
			        menuItem.Text = Resources.ResourceManager.GetString(menuItem.Text);
		    }

			// on click is not working in designer
			mExpand.Image = Images.ExpandAll(16);
			mCollapse.Image = Images.CollapseAll(16);

			// The menu item starts available, so setting false here differs from the current
			// value. This actually hides the item and its separator and sets up the filter.
			AllowGroupedSignalsHidden = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components such as the context menu and tooltip are disposed through the
			// container. The drag image list is not added to it.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Properties

        #region Config

        /// <summary>
        /// Gets or sets the config used to fill the tree control
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public qualelia.IoConfiguration.CIoConfig Config
        {
            get => this.signalTreeNodes.Config;

            set
            {
                // The grouped set is rebuilt before the config reaches the node builder, so the
                // filter never sees ids from the previous config. While hiding is allowed, value
                // must not be null.
                if (AllowGroupedSignalsHidden)
                    UpdateGroupedSignals(value.Groups);

                this.signalTreeNodes.Config = value;
            }
        }

        /// <summary>
        /// Gets or sets the placeholders used to fill the tree control
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<PlaceholderDefinition> Placeholders
        {
            get => this.signalTreeNodes.Placeholders; 
            set => this.signalTreeNodes.Placeholders = value;
        }

        /// <summary>
        /// Gets the internal <see cref="TreeControl"/>
        /// </summary>
		[Browsable(false)]
        public TreeControl Tree
		{
			get => this.tree; 
		}

		#endregion

		#region Mode

        /// <summary>
        /// Gets or sets which entities are allowed in the tree control.</summary>
		[DefaultValue(SignalTreeMode.All)]
		public SignalTreeMode AllowedMode
		{
			get => this.allowedMode; 

			set
			{
				this.allowedMode = value;
				// Each menu entry is visible only when its flag is fully contained in the allowed
				// mode.
				if((this.allowedMode & SignalTreeMode.Groups)== SignalTreeMode.Groups)
					this.mGroups.Visible = true;
				else
					this.mGroups.Visible = false;

				if((this.allowedMode & SignalTreeMode.Modules)== SignalTreeMode.Modules)
					this.mModules.Visible = true;
				else
					this.mModules.Visible = false;

				if ((this.allowedMode & SignalTreeMode.Signals) == SignalTreeMode.Signals)
					this.mSignals.Visible = true;
				else
					this.mSignals.Visible = false;
			}
		}

        /// <summary>
        /// Gets or sets whether invalid signals are allowed to be shown in the tree control.</summary>
        [DefaultValue(true)]
        public bool AllowInvalids
        {
            get => this.mInvalidSignals.Available;
            set
            {
                this.mInvalidSignals.Visible = value;
                this.invalidSeparator.Visible = value;
            }
        }

		/// <summary>
		/// Gets or sets the current signal tree mode</summary>
        [DefaultValue(SignalTreeMode.Modules)]
		public SignalTreeMode Mode
		{
			get => this.signalTreeNodes.Mode;

			set
			{
				// Returning on an unchanged mode avoids refilling the tree and raising ModeChanged
				// again.
				if (this.Mode == value)
					return;

                this.signalTreeNodes.Mode = value;

				// All three marks are cleared first so exactly one ends up checked. Any mode other
				// than Groups or Signals is shown as Modules.
				this.mModules.Checked = false;
				this.mGroups.Checked = false;
				this.mSignals.Checked = false;

				if(this.Mode == SignalTreeMode.Groups)
					this.mGroups.Checked = true;
				else if(this.Mode == SignalTreeMode.Signals)
					this.mSignals.Checked = true;
				else
					this.mModules.Checked = true;

				// fire event ModeChanged
				ModeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Event triggered when <see cref="Mode"/> has changed.
		/// <para>This is also triggered when the user changes the tree structure via the context menu.</para>
		/// </summary>
		public event EventHandler ModeChanged;

		#endregion

		#region AllowDrop

        /// <summary>
        /// Gets or sets whether drag and drop is allowed</summary>
		public override bool AllowDrop
		{ 
			get => base.AllowDrop; 
			set 
			{
				base.AllowDrop = value;
				// The tree fills the whole control and receives the mouse input, so it needs the
				// same setting to get drag-over events.
				tree.AllowDrop = value; // otherwise drag over events on child controls are not sent
			}
		}

		protected bool allowDrag = true;
        /// <summary>
        /// Gets or sets whether dragging is allowed</summary>
		[DefaultValue(true)]
		public bool AllowDrag { get => allowDrag; set => allowDrag = value; }

		#endregion

		#region Filter

        /// <summary>
        /// Gets or sets the filter for signals shown in the tree control.</summary>
		[DefaultValue(SignalTreeFilter.Default)]
		public SignalTreeFilter Filter
		{
			get => signalTreeNodes.Filter;

			set 
			{
				signalTreeNodes.Filter = value;
				// Keeps the menu check mark in step with the filter, whether the filter is set in
				// code or from the menu.
				this.mInvalidSignals.Checked = ((Filter & SignalTreeFilter.Invalid) == SignalTreeFilter.Invalid);
			}
		}

		#endregion

		#region CheckBoxes

        /// <summary>
        /// Gets or sets whether check boxes are shown in the tree control.</summary>
		[DefaultValue(false)]
		public bool CheckBoxes
		{
			get => this.signalTreeNodes.CheckBoxes; 

			set
			{
				this.signalTreeNodes.CheckBoxes = value;
				this.tree.CheckStates = value ? CheckStates.TwoStateCheck : CheckStates.None;
			}
		}
		#endregion

		#region MultiSelect

        /// <summary>
        /// Gets or sets whether multiple nodes in the tree control can be selected.</summary>
		[DefaultValue(false)]
		public bool MultiSelect
		{
			// Only Multi counts as multi-select; any other select mode reads as false.
			get => tree.SelectMode == SelectMode.Multi; 

			set
			{
				if (MultiSelect == value)
					return;

				if (value)
				{
					tree.SelectMode = SelectMode.Multi;
					// Limits a selection to one tree level, which the multi-node drag code relies
					// on when it types the drag by the first node.
					tree.SelectSameLevel = true;
				}
				else
					tree.SelectMode = SelectMode.Single;
			}
		}

        #endregion

        #region blocked modules

        /// <summary>Gets or sets the blocked module number</summary>
        public int BlockedModuleNr
		{
			get => this.signalTreeNodes.BlockedModuleNr; 
			set => this.signalTreeNodes.BlockedModuleNr = value; 
		}

		/// <summary>Gets or sets the blocked module type</summary>
		public int BlockedModuleType
		{
			get => this.signalTreeNodes.BlockedModuleType; 
			set => this.signalTreeNodes.BlockedModuleType = value; 
		}

        #endregion

        #region filter functions

        /// <summary>Gets or sets a custom module filter function. This function is called for each module
        /// in the tree control.</summary>
        [DefaultValue(null)]
		public Func<qualelia.IoConfiguration.CModule, bool> IsModuleAllowed
		{
			get => this.signalTreeNodes.IsModuleAllowed; 
			set => this.signalTreeNodes.IsModuleAllowed = value; 
		}

        /// <summary>Gets or sets a custom signal filter function. This function is called for each
        /// signal in the tree control.</summary>
        [DefaultValue(null)]
		public Func<qualelia.IoConfiguration.CSignal, bool> IsSignalAllowed
		{ 
			get => this.isSignalAllowed; 
			set
			{
				this.isSignalAllowed = value;
				this.UpdateIsSignalAllowed();
			}
		}

        /// <summary>
        /// Gets or sets whether context menu allows hiding signals that are in groups
        /// Should be used when applicable as this limits some properties
        /// This might not work with all properties of this control
        /// </summary>
        [DefaultValue(false)]
        public bool AllowGroupedSignalsHidden
        {
            get => this.mGroupedSignalsHidden.Available;
            set
            {
                // The early return keeps the filter and the set untouched when the value does not
                // change.
                if (value == AllowGroupedSignalsHidden)
                    return;

                this.mGroupedSignalsHidden.Available = value;
                this.toolStripSeparator1.Available = value;

                // Turning hiding on without a config leaves the set null until Config is assigned.
                // Turning it off drops the set.
                if (value && Config != null)
                    UpdateGroupedSignals(Config.Groups);
                else
                    this.groupedSignals = null;
                
                UpdateIsSignalAllowed();
            }
        }

        /// <summary>
        /// Gets whether signals that are in groups are hidden
        /// </summary>
        private bool GroupedSignalsHidden => AllowGroupedSignalsHidden && mGroupedSignalsHidden.Checked;

        #endregion

        #region show comment2

        protected bool showComment2 = true;

		/// <summary>Gets or sets whether comment2 is shown in the tree control.</summary>
		public bool ShowComment2
		{
			get => showComment2; 
			set => showComment2 = value; 
		}

        #endregion

        #region empty node

        /// <summary>
        /// Gets or sets the text used for the special empty node of the tree control
        /// </summary>
		public string EmptyNodeText
		{
			get => this.signalTreeNodes.EmptyNodeText; 
			set => this.signalTreeNodes.EmptyNodeText = value; 
		}

		/// <summary>
		/// Gets or sets the image index used for the special empty node of the tree control</summary>
		public int EmptyNodeImageIndex
		{
			get => this.signalTreeNodes.EmptyNodeImageIndex; 
			set => this.signalTreeNodes.EmptyNodeImageIndex = value; 
		}

		#endregion

		#region expandVectors

        /// <summary>
        /// Gets or sets whether vectors are automatically expanded in the tree control.</summary>
		public bool ExpandVectors
		{
			get => this.signalTreeNodes.ExpandVectors; 
			set => this.signalTreeNodes.ExpandVectors = value; 
		}

        #endregion

        #endregion

        #region Public functions

		/// <summary>
		/// Fills the tree with signal config information of the specified type.
		/// Should only be used when Mode is not used. Otherwise just set the Mode
		/// property because the filling will be triggered automatically then.
		/// </summary>
		/// <param name="mode">The tree mode to be filled in.</param>
		public void Fill(SignalTreeMode mode)
		{
			signalTreeNodes.Fill(mode);
		}

		/// <summary>
		/// Refills the tree with the signal config information
		/// </summary>
		public void Refill()
		{
			// The selected node's tag is remembered so the same object can be selected again after
			// the nodes are rebuilt.
			object syncobj = tree.SelectedNode?.Tag;

			// save expansion state
			HashSet<object> expandedNodes = new HashSet<object>();
			// Expansion is remembered by tag, because Fill creates new Node objects. The HashSet
			// matches tags by their Equals and GetHashCode.
			foreach(Node n in tree.EnumerateNodes() )
			{
				if(n.Expanded && n.Tag != null)
					expandedNodes.Add(n.Tag);
			}

			signalTreeNodes.Fill(Mode);

			// set expansion state
			foreach(Node n in tree.EnumerateNodes() )
			{
				if(n.Tag != null && expandedNodes.Contains(n.Tag))
					n.Expanded = true;
			}

			if (syncobj != null)
				foreach(Node n in tree.EnumerateNodes() )
					if(n.Tag == syncobj)
					{
						tree.SelectedNode = n;
						break;
					}
		}

        #region Nodes for signals and vectors

        /// <summary>
        /// Gets the tree node that represents the signal with the specified ID
        /// </summary>
        public Node GetSignalNode(qualelia.SignalId signalId)
		{
			return signalTreeNodes.GetSignalNode(signalId);
		}

        /// <summary>
        /// Gets the tree node that represents the vector with the specified name
        /// </summary>
        public Node GetVectorNode(string vectorName)
		{
			return signalTreeNodes.GetVectorNode(vectorName);
		}

		#endregion

		#region Special Nodes

        /// <summary>
        /// Gets the number of specials nodes in the tree control
        /// </summary>
		public int NrSpecialNodes
		{
            get => this.signalTreeNodes.NrSpecialNodes;
        }

        /// <summary>
		/// Adds a new special node to the root level of the tree
		/// </summary>
		/// <param name="id">The unique ID of the node</param>
		/// <param name="text">Text of the node</param>
		/// <param name="imageIndex">Specifies an image to display on the node</param>
		public void AddSpecialNode(ulong id, string text, int imageIndex)
		{
			signalTreeNodes.AddSpecialNode(id, text, imageIndex);
		}

        /// <summary>
        /// Adds a new special node to the root level of the tree
        /// </summary>
        /// <param name="id">The unique ID of the node</param>
        /// <param name="text">Text of the node</param>
        /// <param name="image">Image to display on the node</param>
        public void AddSpecialNode(ulong id, string text, Image image)
		{
			signalTreeNodes.AddSpecialNode(id, text, image);
		}

        /// <summary>
        /// Removes the special nodes from the tree control.
        /// </summary>
        public void ClearSpecialNodes()
		{
			signalTreeNodes.ClearSpecialNodes();
		}

        /// <summary>
        /// Gets the current special node based on a signal ID
        /// </summary>
        public Node GetSpecialNode(qualelia.SignalId id)
		{
			return signalTreeNodes.GetSpecialNode(id);
		}

		/// <summary>
		/// Determines whether the given node is a special node.
		/// </summary>
		/// <param name="n">The node</param>
		/// <returns><b>true</b>, if it is a special node</returns>
		public bool IsSpecialNode(Node n)
		{
			return signalTreeNodes.IsSpecialNode(n);
		}

        #endregion

        #region selection

        /// <summary>
        /// Gets all signals currently selected in the tree in an array
        /// </summary>
        public qualelia.IoConfiguration.CSignal[] GetSelectedSignals()
		{
			// Nodes whose tag is not a signal are skipped. The result is sorted by the signals'
			// own ordering, not by tree order.
			List<Node> selected = tree.SortedSelectedNodes;
			List<qualelia.IoConfiguration.CSignal> list = new List<qualelia.IoConfiguration.CSignal>(selected.Count);

			foreach(Node node in selected)
			{
				if(node.Tag is qualelia.IoConfiguration.CSignal sig)
					list.Add(sig);
			}
			list.Sort();
			return list.ToArray();
		}

        #endregion

        #region check

        /// <summary>
        /// Gets all the signals ids that are currently checked in the tree control.
        /// <para>This returns mainly "id" values, only in case of vectors you get a "vector:" value.</para>
        /// </summary>
        public List<string> GetCheckedSignals()
		{
			return signalTreeNodes.GetCheckedSignalIds();
		}

        /// <summary>
        /// Marks specific signals as checked in the tree control.
        /// <para>This uses mainly "id" values, only in case of vectors you need a "vector:" value.</para>
        /// </summary>
        public void SetCheckedSignals(List<string> ids)
		{
			signalTreeNodes.CheckSignalIds(ids);
		}

		/// <summary>
		/// Triggered when a node is going to be checked via a user action
		/// <para>Can be used to cancel the check.</para>
		/// </summary>
		public event CancelNodeEventHandler TreeBeforeCheck;

		/// <summary>
		/// Raises the <see cref="TreeBeforeCheck"/> event.
		/// </summary>
		/// <param name="tc"></param>
		/// <param name="e"></param>
		protected void OnTreeBeforeCheck(TreeControl tc, CancelNodeEventArgs e)
		{
			TreeBeforeCheck?.Invoke(tc, e);
		}

		/// <summary>
		/// Triggered when a node is marked as checked via a user action
		/// </summary>
		public event NodeEventHandler TreeAfterCheck;

		/// <summary>
		/// Raises the <see cref="TreeAfterCheck"/> event.
		/// </summary>
		/// <param name="tc"></param>
		/// <param name="e"></param>
		protected void OnTreeAfterCheck(TreeControl tc, NodeEventArgs e)
		{
			TreeAfterCheck?.Invoke(tc, e);
		}

        /// <summary>Gets or sets if change check events should be ignored</summary>
        [Browsable(false)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IgnoreCheckChange
        {
            get => signalTreeNodes.IgnoreCheckChange;
            set => signalTreeNodes.IgnoreCheckChange = value;
        }

        /// <summary>
        /// Marks all nodes of the tree control as unchecked
        /// </summary>
        public void UncheckAllNodes()
		{
			signalTreeNodes.UncheckAllNodes();
		}

        /// <summary>
        /// Update the checkbox state of the parent nodes according to the tree change
        /// </summary>
        public void UpdateChecks()
        {
            signalTreeNodes.UpdateChecks();
        }

		private void tree_BeforeCheck(TreeControl tc, CancelNodeEventArgs e)
		{
			// While IgnoreCheckChange is set, neither BeforeCheck nor AfterCheck reaches
			// subscribers, and node check states are not updated.
			if (IgnoreCheckChange)
				return;

			OnTreeBeforeCheck(tc, e);
		}

		private void tree_AfterCheck(TreeControl tc, NodeEventArgs e)
		{
			if(IgnoreCheckChange)
				return;

			// TreeAfterCheck is raised only when the node update reports a change.
			if (signalTreeNodes.UpdateAfterCheck(e.Node))
				OnTreeAfterCheck(tc, e);
		}

        #endregion

        #region contextMenu

        protected void mSignals_Click(object sender, EventArgs e)
		{
			Mode = SignalTreeMode.Signals;
		}

		protected void mModules_Click(object sender, EventArgs e)
		{
			Mode = SignalTreeMode.Modules;
		}

		protected void mGroups_Click(object sender, EventArgs e)
		{
			Mode = SignalTreeMode.Groups;
		}

		protected void mExpand_Click(object sender, EventArgs e)
		{
			tree.ExpandAll();
		}

		protected void mCollapse_Click(object sender, EventArgs e)
		{
			tree.CollapseAll();
		}

		private void mShowInvalid_Click(object sender, EventArgs e)
		{
			// The menu shows the filter state before the click, so a checked item clears the
			// Invalid bit and an unchecked one sets it. The Filter setter then refreshes the mark.
			if(mInvalidSignals.Checked)
				Filter &= ~SignalTreeFilter.Invalid;
			else
				Filter |= SignalTreeFilter.Invalid;
		}

        /// <summary>
        /// Adds a new context menu item to the internal context menu of the tree control.
        /// </summary>
        public void AddContextMenuItem(ToolStripItem item)
		{
			contextMenu.Items.Add(item);
		}

        #endregion

        #region dragging

        // create a drag image off a tree node
        public Bitmap CreateDragImage(Node node)
		{
            // Both Graphics objects are disposed by the using blocks. The returned bitmap belongs
            // to the caller.
            Graphics g = tree.CreateGraphics();
            Bitmap btmp;
            string text = node.Text;

            using (g) // force dispose
            {
                Size s = node.Bounds.Size;
                // Same layout as the multi-node image: 22 extra pixels for the icon column and 5
                // for the vertical padding. Each side is capped at 255.
                btmp = new Bitmap(Math.Min(255, s.Width + 22), Math.Min(255, s.Height + 5), g);
                Graphics dc = Graphics.FromImage(btmp);
                using (dc) // force dispose
                {
                    dc.FillRectangle(SystemBrushes.Highlight, 0, 0, btmp.Width, btmp.Height);
                    dc.DrawImageUnscaled(node.Image ?? tree.ImageList.Images[node.ImageIndex], 2, 2);
                    dc.DrawString(text, tree.Font, SystemBrushes.HighlightText, 20, 2);
                }
            }
            return btmp;
        }

        // create a drag image off a tree node
        public Bitmap CreateDragImage(IList<Node> nodes, Node selectedNode, ref int offsetY)
        {
            // A start node outside the selection produces no image, and the caller then aborts the
            // drag.
            int selInd = nodes.IndexOf(selectedNode);
            if (selInd == -1)
                return null;

            int upInd = selInd;
            int downInd = selInd;
            // One row height is taken from the first node and used for all rows. The extra 5
            // pixels give spacing between rows.
            int dy = nodes[0].Bounds.Height + 5; // all nodes have usually the same height, text is same for all
            int height = 0;
            // Grows the band one row above and one row below the selected node per pass. It stops
            // once it covers every node or passes 255 pixels. Example: 5 nodes, selected index 2,
            // dy 21. Pass 1 gives rows 1..3 and height 42. Pass 2 gives rows 0..4 and height 84.
            // Pass 3 gives rows 0..5 and height 105, which covers everything.
            for (bool down = false; !down; )
            {
                if (upInd > 0)
                {
                    upInd--;
                    height += dy;
                }
                // downInd is exclusive, so it may reach nodes.Count. The drawing loop stops before
                // it.
                if (downInd < nodes.Count)
                {
                    downInd++;
                    height += dy;
                }
                // Height is capped at 255, like both drag image sizes. Rows drawn past the cap are
                // clipped by the bitmap.
                if (height > 255)
                {
                    height = 255;
                    down = true;
                }
                if (upInd == 0 && downInd == nodes.Count)
                    down = true;
            }

            int width = 0;
            for (int i = 0; i < nodes.Count; ++i)
            {
                width = Math.Max(width, nodes[i].Bounds.Width);
            }
            // The 22 pixels cover the icon drawn at x = 2 and the gap before the text, which
            // starts at x = 20.
            width += 22; // for icon
            width = Math.Min(255, width);
            // Relative position of the start node inside the band. In the example above, (2 - 0) /
            // 5 = 0.4, so offsetY = 0.4 * 105 = 42.
            float rel = 1.0f * (selInd - upInd) / (downInd - upInd);
            offsetY = (int)(rel * height);

            Graphics g = tree.CreateGraphics();
            Bitmap btmp;
            using (g) // force dispose
            {
                btmp = new Bitmap(width, height, g);
                Graphics dc = Graphics.FromImage(btmp);
                using (dc) // force dispose
                {
                    dc.FillRectangle(SystemBrushes.Highlight, 0, 0, width, height);
                    int y = 2;
                    for (int i = upInd; i < downInd; ++i)
                    {
                        dc.DrawImageUnscaled(nodes[i].Image ?? tree.ImageList.Images[nodes[i].ImageIndex], 2, y);
                        dc.DrawString(nodes[i].Text, tree.Font, SystemBrushes.HighlightText, 20, y);
                        y += dy;
                    }
                }
            }

            return btmp;
        }


        // start dragging the topmost signal/module/group
        private void tree_NodeDrag(TreeControl tc, StartDragEventArgs e)
		{
			// With dragging disabled the drag start is cancelled outright.
			if(!allowDrag)
			{
				e.Cancel = true;
				return;
			}

			Node startNode = e.Node;

			// Nodes without a tag carry nothing to drag. Returning here leaves e.Cancel unset, so
			// the tree's own handling goes ahead.
			if(startNode == null || startNode.Tag == null)
				return;

			int offsetY = 0;
			Bitmap image;
			object dragObject = null;
            bool multi = tree.SelectMode == SelectMode.Multi;
            // Despite its name, this is true when the Invalid filter bit is set. In that case
            // invalid signals are included in the dragged data; otherwise only signals with Valid
            // set are included.
            bool filterGroups = (Filter & SignalTreeFilter.Invalid) == SignalTreeFilter.Invalid;
			var sortedNodes = tree.SortedSelectedNodes;
            DragDropEffects effects;

            // A multi-node drag is typed by the first selected node's tag. With SelectSameLevel
            // on, the selected nodes share one tree level.
            if (multi && sortedNodes.Count > 1)
            {
                image = CreateDragImage(sortedNodes, startNode, ref offsetY);
                if (image == null)
                    return;

                object firstTag = sortedNodes[0].Tag;
                switch (firstTag)
                {
                    case qualelia.IoConfiguration.CSignal signal:
                        { // combine signals in one SignalDrag object
                            qualelia.IoConfiguration.CSignal[] signals = new qualelia.IoConfiguration.CSignal[sortedNodes.Count];
                            for (int i = 0; i < sortedNodes.Count; ++i)
                                signals[i] = sortedNodes[i].Tag as qualelia.IoConfiguration.CSignal;
                            Array.Sort(signals);
                            dragObject = CreateDragObject(signals);
                        }
                        break;
                    case qualelia.IoConfiguration.CModule module:
                        {
                            // combine modules in one SignalDrag object
                            List<qualelia.IoConfiguration.CModule> modules = new List<qualelia.IoConfiguration.CModule>();
                            foreach (var n in sortedNodes)
                            {
                                if (n.Tag is qualelia.IoConfiguration.CModule m)
                                    modules.Add(m);
                            }

                            // Modules are combined into one object only if every selected node is
                            // a module and the override allows it. Otherwise the drag falls back
                            // to the flattened signals of all selected modules.
                            if (sortedNodes.Count == modules.Count && CanCombineModulesInDragObject(modules))
                                dragObject = CreateCombinedModuleDragObject(modules);
                            else
                            {
                                List<qualelia.IoConfiguration.CSignal> signalList = new List<qualelia.IoConfiguration.CSignal>();
                                for (int i = 0; i < sortedNodes.Count; ++i)
                                {
                                    qualelia.IoConfiguration.CModule mod = sortedNodes[i].Tag as qualelia.IoConfiguration.CModule;
                                    if (mod != null)
                                    {
                                        if (filterGroups)
                                        {
                                            signalList.AddRange(mod.Analog);
                                            signalList.AddRange(mod.Digital);
                                        }
                                        else
                                        {
                                            for (int j = 0; j < mod.Analog.Length; ++j)
                                            {
                                                if (mod.Analog[j].Valid)
                                                    signalList.Add(mod.Analog[j]);
                                            }
                                            for (int j = 0; j < mod.Digital.Length; ++j)
                                            {
                                                if (mod.Digital[j].Valid)
                                                    signalList.Add(mod.Digital[j]);
                                            }
                                        }
                                    }
                                }
                                signalList.Sort();
                                dragObject = CreateDragObject(signalList.ToArray());
                            }
                        }
                        break;
                    case qualelia.IoConfiguration.CConnector connectorTag:
                        {
                            // combine connectors in one SignalDrag object
                            List<qualelia.IoConfiguration.CSignal> signalList = new List<qualelia.IoConfiguration.CSignal>();
                            for (int i = 0; i < sortedNodes.Count; ++i)
                            {
                                if (filterGroups)
                                    signalList.AddRange(((qualelia.IoConfiguration.CConnector)sortedNodes[i].Tag).Signals);
                                else
                                {
                                    qualelia.IoConfiguration.CConnector conn = (qualelia.IoConfiguration.CConnector)sortedNodes[i].Tag;
                                    for (int j = 0; j < conn.Signals.Length; ++j)
                                    {
                                        if (conn.Signals[j].Valid)
                                            signalList.Add(conn.Signals[j]);
                                    }
                                }
                            }
                            signalList.Sort();
                            dragObject = CreateDragObject(signalList.ToArray());
                        }
                        break;
                    case qualelia.IoConfiguration.CGroup groupTag:
                        {
                            // combine signals of groups in one SignalDrag object
                            List<qualelia.IoConfiguration.CSignal> signalList = new List<qualelia.IoConfiguration.CSignal>();
                            List<qualelia.IoConfiguration.CGroup> vectorList = new List<qualelia.IoConfiguration.CGroup>();
                            for (int i = 0; i < sortedNodes.Count; ++i)
                            {
                                qualelia.IoConfiguration.CGroup group = sortedNodes[i].Tag as qualelia.IoConfiguration.CGroup;
                                if (group != null)
                                {
                                    if (group.Vector)
                                        vectorList.Add(group);
                                    else
                                        signalList.AddRange(GetGroupSignals(sortedNodes[i], filterGroups));
                                    
                                }
                            }

                            // Plain group signals take precedence. Vector groups are only dragged
                            // when no non-vector group contributed any signal.
                            if (signalList.Count > 0)
                                dragObject = CreateDragObject(signalList.ToArray());
                            else if(vectorList.Count > 0)
                                dragObject = CreateVectorDragObject(vectorList.ToArray());
                        }
                        break;
                    case qualelia.IoConfiguration.CTechnostringConfig.CTechnostringSection sectionTag:
                        {
                            // combine text sections in one TechnoStringDrag object
                            List<string> names = new List<string>();
                            for (int i = 0; i < sortedNodes.Count; ++i)
                            {
                                // For text sections the node Key holds the full section name,
                                // which is passed on as a string.
                                names.Add((string)sortedNodes[i].Key);
                            }

                            dragObject = CreateTextDragObject(names.ToArray());
                        }
                        break;
                    default:
                        {
                            // Nodes without a known tag type are draggable only when their string
                            // Key starts with "{hd:". Any other node ends the drag without
                            // starting it.
                            if (sortedNodes[0].Key is string tag && tag.StartsWith("{hd:"))
                            {
                                List<string> tags = new List<string>();
                                for (int i = 0; i < sortedNodes.Count; ++i)
                                    tags.Add((string)sortedNodes[i].Key);

                                dragObject = CreateTextDragObject(tags.ToArray());
                            }
                            else
                                return; // ignore drag
                        }
                        break;
                }
            }
            else
            {
                image = CreateDragImage(startNode);
                if (image == null)
                    return;

                offsetY = image.Height + 3;
                object nodeTag = startNode.Tag;
                switch (nodeTag)
                {
                    case qualelia.IoConfiguration.CSignal signal:
                        dragObject = CreateDragObject(new[] { signal });
                        break;
                    case qualelia.IoConfiguration.CModule module:
                        dragObject = CreateModuleDragObject(module, filterGroups);
                        break;
                    case qualelia.IoConfiguration.CGroup group:
                        dragObject = CreateGroupDragObject(group, startNode, filterGroups);
                        break;
                    case qualelia.IoConfiguration.CConnector conn:
                        dragObject = CreateConnectorDragObject(conn, filterGroups);
                        break;
                    case qualelia.IoConfiguration.CTechnostringConfig _:
                        {
                            // combine all text sections in one TechnoStringDrag object
                            List<string> names = new List<string>(startNode.Nodes.Count);
                            foreach (Node n in startNode.Nodes)
                                names.Add((string)n.Key);

                            if (names.Count > 0)
                                dragObject = CreateTextDragObject(names.ToArray());
                            break;
                        }
                    case qualelia.IoConfiguration.CTechnostringConfig.CTechnostringSection _:
                        dragObject = CreateTextDragObject(new[] { (string)startNode.Key });
                        break;
                    default:
                        {
                            if (startNode.Key is string tag && tag.StartsWith("{hd:"))
                                dragObject = CreateTextDragObject(new[] { tag });
                            else
                                return; // ignore drag
                        }
                        break;
                }
            }

			// Reached with null when a drag-object factory returns null. The base versions of
			// CreateTextDragObject and CreateCombinedModuleDragObject always do so; in that case
			// no drag starts.
			if (dragObject == null)
				return;

			// Cancelling the tree's own drag start hands the drag to the DoDragDrop call below.
			// The tree must not run a drag of its own as well.
			e.Cancel = true;
            // Repaints the tree before DoDragDrop enters its modal loop, so the selection is drawn
            // while dragging.
            tree.Update();
            BeforeDrag();

			// The hotspot passed to DragImage is (-3, offsetY). For a single node offsetY is the
			// image height plus 3. For a multi-selection it is the start node's proportional
			// position within the drawn band.
			using (DragImage dragImage = new DragImage(image, Color.Transparent, new Point(-3, offsetY)))
            {
                AddDragImage(dragObject, dragImage);
                effects = DragDropHelper.DoDragDropWithExceptions(this, dragObject, DragDropEffects.Copy);
            }
            AfterDrag(effects, dragObject);
        }

        /// <summary>
        /// Empty in the base class. Overrides attach the drag image to the drag object before
        /// DoDragDrop starts.
        /// </summary>
        protected virtual void AddDragImage(object dragObject, object dragImage)
        {}

        /// <summary>
        /// Creates an drag object which contains the selected node tags, and must support
        /// the size properties during drag and drop.
        /// </summary>
        /// <returns>An object supporting size and binary data properties.</returns>
        protected virtual object CreateDragObject(qualelia.IoConfiguration.CSignal[] signals, string name = null)
        {
            // The optional name labels the dragged set, as with module and connector drags.
            return new SignalDrag(signals, name);
        }

        protected virtual object CreateModuleDragObject(qualelia.IoConfiguration.CModule module, bool bShowInvalid)
        {
            List<qualelia.IoConfiguration.CSignal> signalList = new List<qualelia.IoConfiguration.CSignal>();
            if (bShowInvalid)
            {
                signalList.AddRange(module.Analog);
                signalList.AddRange(module.Digital);
            }
            else
            {
                for (int j = 0; j < module.Analog.Length; ++j)
                {
                    if (module.Analog[j].Valid)
                        signalList.Add(module.Analog[j]);
                }
                for (int j = 0; j < module.Digital.Length; ++j)
                {
                    if (module.Digital[j].Valid)
                        signalList.Add(module.Digital[j]);
                }

            }
            // The module name is passed as the drag object's name.
            return CreateDragObject(signalList.ToArray(), module.Name);
        }

        /// <summary>
        /// Returns false in the base class, so multi-module drags always flatten into signals
        /// unless a subclass overrides both this and CreateCombinedModuleDragObject.
        /// </summary>
        protected virtual bool CanCombineModulesInDragObject(List<qualelia.IoConfiguration.CModule> modules)
        {
            return false;
        }
        protected virtual object CreateCombinedModuleDragObject(List<qualelia.IoConfiguration.CModule> modules)
        {
            return null;
        }

        protected virtual object CreateGroupDragObject(qualelia.IoConfiguration.CGroup group, Node node, bool bShowInvalid)
        {
            // Vector groups are dragged as whole vectors. Other groups are dragged as the signals
            // of their node subtree.
            if (group.Vector)
                return CreateVectorDragObject(new[] {group});
            else
            {
                var signalList = GetGroupSignals(node, bShowInvalid);
                return CreateDragObject(signalList.ToArray());
            }
        }

        /// <summary>
        /// Collects the signals of child group nodes first, recursively, then the group's own
        /// signals. Child nodes whose tag is not a group add nothing.
        /// </summary>
        private static List<qualelia.IoConfiguration.CSignal> GetGroupSignals(Node node, bool bShowInvalid)
        {
            List<qualelia.IoConfiguration.CSignal> signalList = new List<qualelia.IoConfiguration.CSignal>();
            if (node.Tag is qualelia.IoConfiguration.CGroup gtag)
            {
                foreach (Node n in node.Nodes)
                    signalList.AddRange(GetGroupSignals(n, bShowInvalid));

                if (bShowInvalid)
                    signalList.AddRange(gtag.Signals);
                else
                {
                    for (int j = 0; j < gtag.Signals.Length; ++j)
                    {
                        if (gtag.Signals[j].Valid)
                            signalList.Add(gtag.Signals[j]);
                    }
                }
            }

            return signalList;
        }

        /// <summary>
        /// Creates an drag object which contains the full text section name of the selected nodes
        /// </summary>
        protected virtual object CreateTextDragObject(string[] fullSectionNames)
        {
            return null;
        }

        protected virtual object CreateVectorDragObject(qualelia.IoConfiguration.CGroup[] vectors)
        {
            List<qualelia.IoConfiguration.CSignal> signals = new List<qualelia.IoConfiguration.CSignal>();
            // Every signal of each vector is included; the Valid flag is not checked here.
            Array.ForEach(vectors, v => signals.AddRange(v.Signals));

            return new SignalDrag(signals.ToArray(), null);
        }

        protected virtual object CreateConnectorDragObject(qualelia.IoConfiguration.CConnector conn, bool bShowInvalid)
        {
            List<qualelia.IoConfiguration.CSignal> signalList = new List<qualelia.IoConfiguration.CSignal>(conn.Signals.Length);
            foreach (qualelia.IoConfiguration.CSignal s in conn.Signals)
            {
                // Keeps every signal when invalid signals are shown, otherwise only valid ones.
                // Same rule as for modules.
                if (bShowInvalid || s.Valid)
                    signalList.Add(s);
            }

            return CreateDragObject(signalList.ToArray(), conn.Name);
        }

        /// <summary>
        /// Prepares a drag operation.
        /// </summary>
        protected virtual void BeforeDrag()
		{
		}

		/// <summary>
		/// Cleans up all resources after a drag operation.
		/// </summary>
		protected virtual void AfterDrag(DragDropEffects effects, object dragObject)
		{
		}

		/// <summary>
		/// Wired to both DragOver and DragDrop. It always reports no effect, so nothing can be
		/// dropped onto this tree.
		/// </summary>
		protected void tree_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
		}

		#endregion

        #region tooltip

        private void tree_MouseMove(object sender, MouseEventArgs e)
        {
            Node node = tree.GetNodeAt(new Point(e.X, e.Y));
            if (node != null)
            {
                // Returning while over the same node avoids calling SetToolTip on every mouse
                // move, which would keep restarting the tooltip.
                if (node == this.tipNode) return;
                tipNode = node;
                if (node.Tag is qualelia.IoConfiguration.CSignal signalNode)
                {
                    string comment = signalNode.Comment1;
                    string comment2 = signalNode.Comment2;
                    // In the Comment1 and Comment2 name modes a non-empty comment is replaced by
                    // the signal name, because the tree label already shows the comment.
                    if (SignalNameMode == qualelia.IoConfiguration.SignalNameMode.Comment1)
                    {
                        if (!string.IsNullOrEmpty(comment))
                            comment = signalNode.Name;
                    }
                    else if (SignalNameMode == qualelia.IoConfiguration.SignalNameMode.Comment2)
                    {
                        if (!string.IsNullOrEmpty(comment2))
                            comment2 = signalNode.Name;
                    }
                    // Both comments are shown on two lines when present. Comment2 is shown only
                    // while ShowComment2 is true. An empty string clears the tooltip.
                    if (!string.IsNullOrEmpty(comment) && showComment2 && !string.IsNullOrEmpty(comment2))
                        commentTooltip.SetToolTip(tree, comment + "\r\n" + comment2);
                    else if (!string.IsNullOrEmpty(comment))
                        commentTooltip.SetToolTip(tree, comment);
                    else if (showComment2 && !string.IsNullOrEmpty(comment2))
                        commentTooltip.SetToolTip(tree, comment2);
                    else
                        commentTooltip.SetToolTip(tree, "");
                }
                else if (node.Tag is qualelia.IoConfiguration.CModule moduleNode)
                {
                    commentTooltip.SetToolTip(tree, moduleNode.Comment);
                }
                else commentTooltip.SetToolTip(tree, "");
            }
            else
            {
                // Clearing tipNode off the nodes lets the tooltip be set again when the mouse
                // comes back to the same node.
                tipNode = null;
                commentTooltip.SetToolTip(tree, "");
            }
        }

        #endregion

        #region Grouped Signal Hiding

        /// <summary>
        /// Update the Is Signal Allowed function
        /// </summary>
        private void UpdateIsSignalAllowed()
        {
            // The combined filter calls the IsSignalAllowed property at evaluation time. It
            // therefore always reads the current field, not the value present when the lambda was
            // built. Grouped signals are rejected before the custom filter runs.
            if(isSignalAllowed == null && !GroupedSignalsHidden)
                signalTreeNodes.IsSignalAllowed = null;
            else if(isSignalAllowed != null && !GroupedSignalsHidden)
                signalTreeNodes.IsSignalAllowed = isSignalAllowed;
            else if(isSignalAllowed == null && GroupedSignalsHidden)
                signalTreeNodes.IsSignalAllowed = s => !IsSignalGrouped(s);
            else signalTreeNodes.IsSignalAllowed = s => !IsSignalGrouped(s) && IsSignalAllowed(s);
        }

        // update the hash set that determines what signals are in groups
        private void UpdateGroupedSignals(qualelia.IoConfiguration.CGroup[] groups)
        {
            // The set is reused and cleared rather than replaced, so it only ever holds the ids of
            // the latest groups passed in.
            if (groupedSignals == null)
                groupedSignals = new HashSet<qualelia.SignalId>();
            else
                groupedSignals.Clear();

            foreach (qualelia.IoConfiguration.CGroup group in groups)
            {
                // Groups flagged UnGroupedSignals do not count: their signals stay visible when
                // grouped signals are hidden.
                if (!group.UnGroupedSignals)
                {
                    foreach (qualelia.IoConfiguration.CSignal s in group.Signals) // SignalIds for vectors only contain the first element
                        groupedSignals.Add(s.Id);
                }
            }
        }

        // determine whether CSignal is in a group
        private bool IsSignalGrouped(qualelia.IoConfiguration.CSignal s)
        {
            // With no set built (hiding not allowed, or no config yet), no signal counts as
            // grouped.
            return groupedSignals?.Contains(s.Id) ?? false;
        }

        // hide grouped signals context menu
        private void mHideGroupedSignals_Click(object sender, EventArgs e)
        {
            // The check state is toggled by hand, and the filter is rebuilt before Refill so the
            // new nodes already use it.
            mGroupedSignalsHidden.Checked = !mGroupedSignalsHidden.Checked;
            UpdateIsSignalAllowed();

            Refill(); // not very smart
        }

        // call from parent tool to notify change in groups
        public void OnGroupsInConfigChanged()
        {
            // The grouped set is only kept while hiding is allowed. Config must be non-null here,
            // because its Groups are read.
            if (!AllowGroupedSignalsHidden)
                return;

            UpdateGroupedSignals(Config.Groups);
            // The tree only needs refilling when grouped signals are actually hidden. Otherwise
            // the set is just kept current for later.
            if(GroupedSignalsHidden)
                Refill(); // not very smart
        }

        #endregion

        #endregion

        #region qualelia

        #region windows form desginer code

        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.tree = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mSignals = new System.Windows.Forms.ToolStripMenuItem();
            this.mModules = new System.Windows.Forms.ToolStripMenuItem();
            this.mGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mGroupedSignalsHidden = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mInvalidSignals = new System.Windows.Forms.ToolStripMenuItem();
            this.invalidSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mExpand = new System.Windows.Forms.ToolStripMenuItem();
            this.mCollapse = new System.Windows.Forms.ToolStripMenuItem();
            this.commentTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.AllowHotTrackWhenNotFocused = false;
            this.tree.BorderIndent.Top = 1;
            this.tree.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
            this.tree.ContextMenuNode = this.contextMenu;
            this.tree.ContextMenuSpace = this.contextMenu;
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.FocusNode = null;
            this.tree.HideLineNodes = null;
            this.tree.HotBackColor = System.Drawing.Color.Empty;
            this.tree.HotForeColor = System.Drawing.Color.Empty;
            this.tree.HotTrack = false;
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.Name = "tree";
            this.tree.SelectedNode = null;
            this.tree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
            this.tree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Single;
            this.tree.SelectOnGotFocus = true;
            this.tree.Size = new System.Drawing.Size(255, 353);
            this.tree.TabIndex = 0;
            this.tree.Text = "treeControl1";
            this.tree.NodeDrag += new Crownwood.DotNetMagic.Controls.StartDragEventHandler(this.tree_NodeDrag);
            this.tree.BeforeCheck += new Crownwood.DotNetMagic.Controls.CancelNodeEventHandler(this.tree_BeforeCheck);
            this.tree.AfterCheck += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.tree_AfterCheck);
            this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
            this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
            this.tree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tree_MouseMove);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mSignals,
            this.mModules,
            this.mGroups,
            this.toolStripSeparator1,
            this.mGroupedSignalsHidden,
            this.toolStripSeparator2,
            this.mInvalidSignals,
            this.invalidSeparator,
            this.mExpand,
            this.mCollapse});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(203, 176);
            // 
            // mSignals
            // 
            this.mSignals.Name = "mSignals";
            this.mSignals.Size = new System.Drawing.Size(202, 22);
            this.mSignals.Text = "treeShowSignals";
            this.mSignals.Click += new System.EventHandler(this.mSignals_Click);
            // 
            // mModules
            // 
            this.mModules.Checked = true;
            this.mModules.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mModules.Name = "mModules";
            this.mModules.Size = new System.Drawing.Size(202, 22);
            this.mModules.Text = "treeShowModules";
            this.mModules.Click += new System.EventHandler(this.mModules_Click);
            // 
            // mGroups
            // 
            this.mGroups.Name = "mGroups";
            this.mGroups.Size = new System.Drawing.Size(202, 22);
            this.mGroups.Text = "treeShowGroups";
            this.mGroups.Click += new System.EventHandler(this.mGroups_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(199, 6);
            // 
            // mGroupedSignalsHidden
            // 
            this.mGroupedSignalsHidden.Name = "mHideGroupedSignals";
            this.mGroupedSignalsHidden.Size = new System.Drawing.Size(202, 22);
            this.mGroupedSignalsHidden.Text = "treeHideGroupedSignals";
            this.mGroupedSignalsHidden.Click += new System.EventHandler(this.mHideGroupedSignals_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(199, 6);
            // 
            // mInvalidSignals
            // 
            this.mInvalidSignals.Name = "mInvalidSignals";
            this.mInvalidSignals.Size = new System.Drawing.Size(202, 22);
            this.mInvalidSignals.Text = "treeShowInvalidSignals";
            this.mInvalidSignals.Click += new System.EventHandler(this.mShowInvalid_Click);
            // 
            // invalidSeparator
            // 
            this.invalidSeparator.Name = "invalidSeparator";
            this.invalidSeparator.Size = new System.Drawing.Size(199, 6);
            // 
            // mExpand
            // 
            this.mExpand.Name = "mExpand";
            this.mExpand.Size = new System.Drawing.Size(202, 22);
            this.mExpand.Text = "treeExpandAll";
            this.mExpand.Click += new System.EventHandler(this.mExpand_Click);
            // 
            // mCollapse
            // 
            this.mCollapse.Name = "mCollapse";
            this.mCollapse.Size = new System.Drawing.Size(202, 22);
            this.mCollapse.Text = "treeCollapseAll";
            this.mCollapse.Click += new System.EventHandler(this.mCollapse_Click);
            // 
            // commentTooltip
            // 
            this.commentTooltip.AutoPopDelay = 5000;
            this.commentTooltip.InitialDelay = 500;
            this.commentTooltip.ReshowDelay = 500;
            // 
            // CSignalTreeEx
            // 
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tree);
            this.Name = "CSignalTreeEx";
            this.Size = new System.Drawing.Size(255, 353);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		#endregion
	}
}
