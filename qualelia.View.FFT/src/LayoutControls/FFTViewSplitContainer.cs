/*
 * Places the FFT main view above a scroll panel of slave managers, with a draggable splitter line
 * between them. It also routes keyboard, mouse, drag-and-drop, printing and a "calculating"
 * display for the pair. Init must run after the constructor and before anything else, because it
 * wires the manager, toolbar, timers and child controls that nearly every other method uses.
 * Layout always goes through DoGeneralLayout, which sizes both children from MainWindowHeight and
 * records the drag-line position that MouseOverDragLine tests; it runs from the resize timer, from
 * drag-line ticks, after printing and when offline calculations finish. Printing splits the page
 * in the same proportions as the screen layout.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using qualelia.View.Utility;
using qualelia.Client.View;

using qualelia.Logging;
#endregion

namespace qualelia.View.FFT.LayoutControls
{
    public class FFTViewSplitContainer : CustomPrintControl, IPrintableOffline, IPrintable
    {
        #region fields
        /// <summary>
        /// Backs MainWindowHeight, the pixel height of the upper main-window part, and is
        /// configured with MinimumHeight as its minimum actual value; Save/LoadMainWindowHeight
        /// persist it to XML.
        /// </summary>
        internal ScaledInt ScaledMainWindowHeight = new ScaledInt(0) {MinimumActualValue = MinimumHeight};
        private AllSlavesControl allSlavesControl;
        private ManualScrollPanel allSlavesScrollPanel;
        private Label calculationLabel;
        private Manager manager;
        private AllSlavesManager allSlavesManager;
        private ToolStrip toolbar;
        private Space_Z_M_KeyFilter space_z_m_keyFilter;
        private SKeyFilter sKeyFilter;

        /// <summary>
        /// Batches resize handling: OnResize starts it, and the tick stops it before laying out, so
        /// several resizes inside one interval produce a single layout about 150 ms later.
        /// </summary>
        private Timer resizeTimer;
        /// <summary>
        /// Enabled exactly while the user drags the splitter; IsDraggingDragLine reads its Enabled
        /// flag, and each tick polls the cursor to move the split.
        /// </summary>
        private Timer dragLineTimer;
        /// <summary>
        /// Last clamped drag position applied, so ticks with an unmoved cursor skip a relayout.
        /// </summary>
        private Point lastDragLocation;
        /// <summary>
        /// Only Y is used, as the splitter's centre line; it is Point.Empty when there are no
        /// slaves, which turns off drag-line hit testing in MouseOverDragLine.
        /// </summary>
        private Point dragLinePointLeft;

        public const int MinimumHeight = 60;
        /// <summary>
        /// Pixel gap between the bottom of FFTView and the top of the slaves panel; the drag line
        /// sits at its middle.
        /// </summary>
        public const int SplitterDistance = 4;
        /// <summary>
        /// Width of the strip at the right edge in which the drag line cannot be grabbed.
        /// </summary>
        public const int CollapseAndDragDistance = 60;
        /// <summary>
        /// When set, the next resize tick with a non-empty client area sets the main window to half
        /// the container height; loading a saved height clears it so the saved value is kept.
        /// </summary>
        private bool bInitMainWindowHeightOnFirstResize;

        private bool spaceDownSent = false;
        /// <summary>
        /// Remembers whether the manager was already paused when printing began, so PostPrint only
        /// unpauses what printing paused.
        /// </summary>
        private bool bPausedBeforePrinting;
        private Timer offlineCalcTimer;
        /// <summary>
        /// Cycles 0..3 and gives the number of dots appended to the calculating text.
        /// </summary>
        private int calculatingTimerStep = 0;
        #endregion

        #region constructor
        /// <summary>
        /// Only stores the view and enables drop; Init must be called before the control is used.
        /// </summary>
        public FFTViewSplitContainer(FFTView fftView)
        {
            FFTView = fftView;
            AllowDrop = true;
        }

        public void Init(ManualScrollPanel allSlavesScrollPanel)
        {
            // In Plr mode the control is not docked and instead gets the fixed size set at the end
            // of Init.
            if (!FFTView.Plr)
                Dock = DockStyle.Fill;
            MinimumSize = new Size(0, MinimumHeight);

            // No height is known yet, so the first real resize will split the area in half unless
            // LoadMainWindowHeight runs first.
            InitMainWindowHeightOnFirstResize();

            this.allSlavesScrollPanel = allSlavesScrollPanel;
            allSlavesControl = allSlavesScrollPanel.AllSlavesManager.AllSlavesControl;
            toolbar = FFTView.Toolbar;
            allSlavesManager = allSlavesScrollPanel.AllSlavesManager;
            manager = FFTView.Manager;

            // setup the drag line timer
            dragLineTimer = new Timer { Interval = 230 };
            dragLineTimer.Tick += dragLineTimer_Tick;

            // setup the resize timer
            resizeTimer = new Timer { Interval = 150 };
            resizeTimer.Tick += resizeTimer_Tick;

            // always add the slave layout first, because the main view is window dependent
            Controls.Add(FFTView);
            Controls.Add(allSlavesScrollPanel);

            // Key Control for all managers lays here
            this.SetStyle(ControlStyles.EnableNotifyMessage, true);
            // The filters are kept in fields so InternalDispose can dispose them.
            space_z_m_keyFilter = new Space_Z_M_KeyFilter(allSlavesScrollPanel.AllSlavesManager);

            sKeyFilter = new SKeyFilter(FFTView.Manager);

            if (FFTView.Plr)
                this.Size = new Size(550, 350);
        }

        /// <summary>
        /// Disposes the key filters and stops, detaches and nulls all three timers; since every
        /// field is nulled and null-checked, a second call does nothing further, and the timer
        /// users (IsDraggingDragLine, OnResize, resizeTimer_Tick) tolerate the nulls.
        /// </summary>
        public void InternalDispose()
        {
            space_z_m_keyFilter?.Dispose();
            sKeyFilter?.Dispose();
            space_z_m_keyFilter = null;
            sKeyFilter = null;

            if (resizeTimer != null)
            {
                resizeTimer.Stop();
                resizeTimer.Tick -= resizeTimer_Tick;
                resizeTimer.Dispose();
                resizeTimer = null;
            }

            if (dragLineTimer != null)
            {
                dragLineTimer.Stop();
                dragLineTimer.Tick -= dragLineTimer_Tick;
                dragLineTimer.Dispose();
                dragLineTimer = null;
            }

            if (offlineCalcTimer != null)
            {
                offlineCalcTimer.Stop();
                offlineCalcTimer.Tick -= offlineCalcTimer_Tick;
                offlineCalcTimer.Dispose();
                offlineCalcTimer = null;
            }
        }
        #endregion

        #region properties
        public FFTView FFTView { get; }

        public ManualScrollPanel ScrollPanel {
            get { return allSlavesScrollPanel; }
        }

        /// <summary>
        /// Read by DoGeneralLayout and PrintTo; written while dragging the splitter and on the
        /// first resize.
        /// </summary>
        public int MainWindowHeight
        {
            get { return ScaledMainWindowHeight.ActualValue; }
            set { ScaledMainWindowHeight.ActualValue = value; }
        }

        public void InitMainWindowHeightOnFirstResize()
        {
            bInitMainWindowHeightOnFirstResize = true;
        }

        public void SaveMainWindowHeight(XmlWriter xmlOut)
        {
            ScaledMainWindowHeight.SaveToXml("MainWindowHeight", xmlOut);
        }

        /// <summary>
        /// Clearing the flag after loading stops resizeTimer_Tick from overwriting the loaded
        /// height with half the container height.
        /// </summary>
        public void LoadMainWindowHeight(XmlNode n)
        {
            ScaledMainWindowHeight.LoadFromXml("MainWindowHeight", n);
            bInitMainWindowHeightOnFirstResize = false;
        }
        #endregion

        #region methods
        /// <summary>
        /// Lays out and then invalidates this control together with all its children.
        /// </summary>
        private void UpdateLayout()
        {
            DoGeneralLayout();
            Invalidate(true);
        }

        #region dragline methods
        /// <summary>
        /// Polls the cursor on a timer instead of reacting to each mouse move, so the split follows
        /// the pointer at the timer interval while the drag lasts.
        /// </summary>
        private void dragLineTimer_Tick(object sender, EventArgs e)
        {
            Point p = PointToClient(Cursor.Position);

            ChangeChartBoundsWhileDragging(p);
        }

        /// <summary>
        /// Clamps Y to at least MinimumHeight: a cursor at Y=20 gives a height of 60. No upper
        /// clamp is applied here, because DoGeneralLayout caps the height at the control's Height.
        /// X is part of the comparison, so a purely horizontal move still triggers a relayout with
        /// the same height.
        /// </summary>
        protected void ChangeChartBoundsWhileDragging(Point clientLocation)
        {
            var p = clientLocation;

            var y = Math.Max(MinimumHeight, clientLocation.Y);
            p.Y = y;

            if (p.Equals(lastDragLocation)) return;

            MainWindowHeight = p.Y;
            UpdateLayout();
            lastDragLocation = p;
        }

        /// <summary>
        /// Returns false once InternalDispose has nulled the timer.
        /// </summary>
        public bool IsDraggingDragLine()
        {
            if (dragLineTimer == null) return false;
            return dragLineTimer.Enabled;
        }
        #endregion

        #region key handling
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // without this, is there no way to send space-up
            if (spaceDownSent && (msg.Msg == Win32Cons.WM_KEYUP && (keyData & Keys.Space) == Keys.Space))
            {
                allSlavesManager.SpectrumManager.SpaceUp();
                spaceDownSent = false;
            }

            // Delete and Ctrl combinations are first offered to the graph under the mouse; every
            // other key-down goes straight to the selected manager.
            if (msg.Msg == Win32Cons.WM_KEYDOWN)
            {
                // managers main window visible, visualization not locked, manager visible
                bool spec = allSlavesManager.SpectrumManager.GraphVisible;
                bool main = !manager.LayoutManager.MainWindowInvisible;
                bool isDelete = (keyData & Keys.KeyCode) == Keys.Delete;
                // Tests only the Control modifier bit, so any Ctrl combination counts, whatever
                // the key code is.
                bool isControl = ((int)keyData & (int)Keys.Control) == (int)Keys.Control;
                bool callProcessKeyDown = true;

                if ((spec || main) && (isControl || isDelete))
                {
                    // if a spectrumGraph is visible, delete and ctrl only work if the mouse is in the graph
                    if (allSlavesManager.SpectrumManager.MouseIsInGraphBounds())
                    {
                        allSlavesManager.SpectrumManager.Chart.Focus();

                        // don't pass delete and ctrl to ProcessKeyDown. Due to focus change the following code
                        // doesn't have to run
                        if (isDelete)
                        {
                            allSlavesManager.SpectrumManager.DeleteDown();
                            callProcessKeyDown = false;
                        }
                    }

                    // if the main window is visible, delete and ctrl only work if the mouse
                    // is on the manager layout window (not on a vertical slave manager).
                    if (isDelete && manager.Chart.ClientRectangle.Contains(manager.Chart.PointToClient(Cursor.Position)))
                    {
                        manager.DeleteDown();
                        callProcessKeyDown = false;
                    }
                }

                // Passes the raw virtual key from WParam, without modifiers, to the selected
                // manager; when that manager reports the key as handled, base processing is
                // skipped.
                var activeManager = FFTView.GetSelectedIManager();
                if (callProcessKeyDown && activeManager != null && activeManager.ProcessKeyDown((Keys)msg.WParam))
                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Stops step timers on losing focus so held-key stepping does not continue unseen; null is
        /// passed here, unlike ProcessKeyPreview, which passes the active manager.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            manager.StopKeyStepTimers();
            allSlavesManager.StopKeyStepTimers(null);
        }

        protected override bool ProcessKeyPreview(ref Message msg)
        {
            // Same as in Manager:
            // pretty dirty, this wouldn't work if a button is given the focus.
            // Think this only works in IsInputOrGui because the preference form sucks.
            var activeManager = FFTView.GetSelectedIManager();
            // On key-up the active manager gets the key; the main manager's timers are stopped
            // separately only when it isn't the active one, and the base preview still runs
            // afterwards.
            if (activeManager != null && (msg.Msg == Win32Cons.WM_KEYUP))
            {
                activeManager.ProcessKeyUp((Keys)msg.WParam);
                if (!ReferenceEquals(activeManager, manager))
                    manager.StopKeyStepTimers();
                allSlavesManager.StopKeyStepTimers(activeManager);
            }
            return base.ProcessKeyPreview(ref msg);
        }

        protected override void OnNotifyMessage(Message m)
        {
            base.OnNotifyMessage(m);
            // Called only because Init enables ControlStyles.EnableNotifyMessage; WM_PARENTNOTIFY
            // with a button-down WParam reports clicks that land on child controls.
            if (m.Msg == Win32Cons.WM_PARENTNOTIFY && (m.WParam.ToInt32() == Win32Cons.WM_LBUTTONDOWN || m.WParam.ToInt32() == Win32Cons.WM_RBUTTONDOWN))
            {
                // that's not a great way to determine where the mouse was coming down, but fails with complex panel layouts
                int x = m.LParam.ToInt32() & 0x0000ffff;
                int y = m.LParam.ToInt32() >> 16;
                FFTView.MouseClickMethod(x, y);
            }
        }
        #endregion
        #region mouse handling
        public bool ContainsMouseCursor()
        {
            Point p = PointToClient(Cursor.Position);
            return ClientRectangle.Contains(p);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // A wheel over the main manager's bounds goes to the main manager; otherwise the
            // location is converted through screen coordinates into the scroll panel's client
            // space so the slaves manager can pick the target slave.
            if (manager.Bounds.Contains(e.Location))
            {
                // Some kind of strange errors may happen to fast forwarding!
                // Example: a slave manager has index 0 but manager has got the index 1.
                // Why: The mouse cursor is in an other manager as the view.
                manager.HandleMouseWheel(e.Delta);
            }
            else
            {
                Point p = ScrollPanel.PointToClient(PointToScreen(e.Location));
                allSlavesManager.ProcessMouseWheel(e.Delta, p);
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// These drag handlers rely on AllowDrop being set in the constructor, and each forwards
        /// the event to the manager's legend drag handling.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            manager.OnDragEnterFromLegend(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            manager.OnDragDropFromLegend(drgevent, null);
        }

        protected override void OnDragOver(DragEventArgs drgEvent)
        {
            base.OnDragOver(drgEvent);
            manager.OnDragOverFromLegend(drgEvent);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            
            // A new context menu is built on every right-click; its properties entry is disabled
            // while the view is locked, and its Tag carries the item to preselect for the click
            // location.
            if (e.Button == MouseButtons.Right)
            {
                var showPrefs = new ToolStripMenuItem(Properties.Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16), manager.OnShowProperties);
                showPrefs.Enabled = !manager.View.Locked;
                showPrefs.Tag = allSlavesManager.GetItemToSelectInPreferences(e.Location);
                var menu = new ContextMenuStrip(){Items = {showPrefs}};
                menu.Show(PointToScreen(e.Location));
            }

            // The timer is stopped before the final location is applied, so no later tick moves
            // the split after release.
            if (IsDraggingDragLine())
            {
                dragLineTimer?.Stop();
                ChangeChartBoundsWhileDragging(e.Location);
                Cursor = Cursors.Default;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // for resizing the upper window (or parting it, resp.)
            if (!IsDraggingDragLine() && (e.Button == MouseButtons.Left) && (MouseOverDragLine(e.Location)))
            {
                if (allSlavesManager.IsDragging())
                {
                    /* If dragging a slave window, do *NOT* ever start the dragline timer because this will cause inactive
                     * SlaveManagerBase objects to receive mouse messages in GraphInfoTracker.  Since a dragline timer will
                     * have no effect while the window is being dragged, we can simply ignore this mouse down event.
                     *
                     * Note that guarding the start of the dragline timer this way is NOT enough. We ALSO have to guard the
                     * DragOnMouseMoveHelpMethod in OnMouseMove below to ensure that the mouse cursor never changes when
                     * dragging a slave manager. OnMouseMove is called all the time, regardless of whether the <UpDown> key has
                     * been pressed or not.
                     */
                }
                else
                    dragLineTimer?.Start();
            }

            FFTView.MouseClickMethod(e.X, e.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            DragOnMouseMoveHelpMethod((MouseButtons.Left == e.Button), e.Location);
        }

        /// <summary>
        /// The gripper test needs the point in AllSlavesControl coordinates, so it is converted
        /// through screen space first.
        /// </summary>
        private void DragOnMouseMoveHelpMethod(bool buttonLeft, Point mouseLocation)
        {
            Point clientLocation = allSlavesManager.AllSlavesControl.PointToClient (PointToScreen (mouseLocation));
            // Shows the resize cursor while hovering the line, except during a drag or over a
            // slave gripper; otherwise it resets only a SizeNS cursor, and leaves it in place
            // while a left-button drag is running.
            if (MouseOverDragLine(mouseLocation) && !IsDraggingDragLine() && !allSlavesManager.MouseIsInGripperRegion(clientLocation))
                Cursor = Cursors.SizeNS;
            else if (!(IsDraggingDragLine() && buttonLeft))
            {
                if (Cursor == Cursors.SizeNS)
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Returns false when there are no slaves or when X lies beyond Bounds.Right minus
        /// CollapseAndDragDistance. Otherwise it hits within 1 px of the line: with the line at
        /// Y=302, Y=301, 302 and 303 match.
        /// </summary>
        protected bool MouseOverDragLine(Point location)
        {
            if (dragLinePointLeft.IsEmpty)
            {
                return false;
            }

            int collapseAndDragDistance = CollapseAndDragDistance;

            if (location.X > Bounds.Right - collapseAndDragDistance) return false;

            if (Math.Abs(location.Y - dragLinePointLeft.Y) < 2)
                return true;

            return false;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            CheckAndActUponRealMouseLeave();

            if (!FFTView.IsDraggingDragLine() && !allSlavesManager.IsDragging() && (Cursor == Cursors.SizeNS))
            {
                Cursor = Cursors.Default;
            }
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// MouseLeave also fires when the pointer moves onto a child, so only a cursor truly
        /// outside the client rectangle stops key-step timers and notifies the slaves manager.
        /// </summary>
        private void CheckAndActUponRealMouseLeave()
        {
            Point p = PointToClient(Cursor.Position);
            if (!ClientRectangle.Contains(p)) //if mouse is not lies on the filter window say it every time
            {
                if (Cursor == Cursors.SizeNS)
                    Cursor = Cursors.Default;
                manager.StopKeyStepTimers();
                allSlavesManager.OnMouseReallyLeftView();
            }
        }
        #endregion

        #region controls add/remove/resize/visiblechanged
        protected override void OnControlAdded(ControlEventArgs e)
        {
            SubscribeEvents(e.Control);
            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            UnsubscribeEvents(e.Control);
            base.OnControlRemoved(e);
        }

        /// <summary>
        /// Subscribes recursively so a MouseLeave on any descendant reaches
        /// CheckAndActUponRealMouseLeave, and the ControlAdded/ControlRemoved hooks keep later
        /// additions in step.
        /// </summary>
        private void SubscribeEvents(Control control)
        {
            // Attach events
            // add all or at least MouseLeave
            control.MouseLeave += control_MouseLeave;
            control.ControlAdded += control_ControlAdded;
            control.ControlRemoved += control_ControlRemoved;

            // add recursive for sub controls
            foreach (Control subc in control.Controls)
                SubscribeEvents(subc);
        }

        /// <summary>
        /// Mirrors SubscribeEvents over the same subtree so removed controls no longer call back
        /// into this container.
        /// </summary>
        private void UnsubscribeEvents(Control control)
        {
            // Detach events
            // add all or at least MouseLeave
            control.MouseLeave -= control_MouseLeave;
            control.ControlAdded -= control_ControlAdded;
            control.ControlRemoved -= control_ControlRemoved;

            // remove recursive for sub controls
            foreach (Control subc in control.Controls)
                UnsubscribeEvents(subc);
        }

        private void control_ControlAdded(object sender, ControlEventArgs e)
        {
            SubscribeEvents(e.Control);
        }

        private void control_ControlRemoved(object sender, ControlEventArgs e)
        {
            UnsubscribeEvents(e.Control);
        }

        private void control_MouseLeave(object sender, EventArgs e)
        {
            CheckAndActUponRealMouseLeave();
        }
        #endregion

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            resizeTimer?.Start();
        }

        private void resizeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Guards against a tick arriving after InternalDispose has nulled the timer.
                if (resizeTimer == null)
                    return;
                // Stopped first so one layout serves the whole burst of resize events.
                resizeTimer.Stop();

                if (Printing)
                    return;

                // Skips layout while minimized or collapsed, where width or height is zero; the
                // half-height default also waits for a real size, e.g. Height 400 gives
                // MainWindowHeight 200.
                if (ClientRectangle.Width * ClientRectangle.Height > 0)
                {
                    if (bInitMainWindowHeightOnFirstResize)
                    {
                        MainWindowHeight = Height / 2;
                        bInitMainWindowHeightOnFirstResize = false;
                    }

                    DoGeneralLayout();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so a layout error does not escape the timer
                // tick.
                garroVik.DebugFormat("Message: resizeTimer_Tick");
                garroVik.Log(ex);
            }
        }
        #endregion

        #region Layout methods
        public void DoGeneralLayout()
        {
            // Example with Height 500, MainWindowHeight 200, slaves present and the main window
            // visible: FFTView gets height 200, the slaves panel starts at Y=204 with height 296,
            // and the drag line sits at Y=202. Without slaves, the main view takes the full height
            // and the drag line is cleared.
            int scaledMainWindowHeight = MainWindowHeight;

            // Showing the main window in the upper piece slaves layout
            bool hasSlaves = allSlavesManager.GetNumberOfActiveSlaves() > 0;
            
            // !! Modifies scaledMainWindowHeight !!
            if (!hasSlaves) scaledMainWindowHeight = Height;
            scaledMainWindowHeight = Math.Min(scaledMainWindowHeight, Height);

            #region FFTView

            FFTView.Visible = false;
            manager.VisualizeSubControls(false);

            FFTView.Location = new Point(0, 0);
            Size FFTViewSize = FFTView.ClientSize;

            int subWindowHeights;
            // With the main window invisible, only the toolbar's height, or zero, is kept for the
            // upper part.
            if (manager.LayoutManager.MainWindowInvisible)
            {
                // not possible to have main invisible and no slaves
                if (toolbar.Visible)
                    subWindowHeights = toolbar.Height;
                else
                    subWindowHeights = 0;
            }
            else
                subWindowHeights = Math.Max(0, scaledMainWindowHeight);

            FFTViewSize.Height = subWindowHeights;

            int lowestWindowY = FFTViewSize.Height + SplitterDistance + ClientRectangle.Top;
            // The space left below the main window is passed to the scroll panel, which returns
            // how much width to keep free on the right of FFTView.
            int numberOfAdditionaPxBelowMainWindow = Math.Max(0, ClientRectangle.Bottom - lowestWindowY);
            int rightOffsetNeeded = ScrollPanel != null ? ScrollPanel.RightOffsetNeeded(numberOfAdditionaPxBelowMainWindow, Printing) : 0;
            FFTViewSize.Width = Math.Max(0, Width - rightOffsetNeeded);

            FFTView.Size = FFTViewSize;
            FFTView.Visible = true;
            manager.VisualizeSubControls(FFTView.Active);

            #endregion

            #region AllSlavesLayout

            allSlavesScrollPanel.Visible = false;
            allSlavesControl.Visible = false;

            if (hasSlaves)
            {
                allSlavesScrollPanel.Location = new Point(0, lowestWindowY);

				Size allSlavesScrollPanelSize = allSlavesScrollPanel.ClientSize;
				allSlavesScrollPanelSize.Height = Math.Max(0, ClientRectangle.Bottom - allSlavesScrollPanel.Location.Y);
                allSlavesScrollPanelSize.Width = Width;
                allSlavesScrollPanel.Size = allSlavesScrollPanelSize;

                // Centre of the splitter gap: main height plus SplitterDistance / 2, i.e. plus 2.
                int draglinePointY = FFTViewSize.Height + SplitterDistance / 2;
                dragLinePointLeft = new Point(0, draglinePointY);
            }
            else
                dragLinePointLeft = Point.Empty;

            allSlavesScrollPanel.Visible = hasSlaves;
            // The slaves control is shown only while the view is active, although the scroll panel
            // is shown whenever slaves exist.
            allSlavesControl.Visible = hasSlaves && FFTView.Active;

            if (FFTView.Active)
                allSlavesManager.VisualizeSubControls();

            #endregion
            // Runs after both children have their new bounds, so the main window and managers lay
            // out inside them.
            FFTView.DoLayoutMainwindow();
            FFTView.DoLayoutAllManagers();
        }
        #endregion

        #region printing
        public Size PixelSize
        {
            get { return ClientSize; }
        }

        /// <summary>
        /// Lists the whole view with its children, then the main window only, both with an empty
        /// Guid, then one PrintChild entry per active slave carrying its Id and display name.
        /// </summary>
        public List<PrintObject> GetPrintableObjects()
        {
            var res = new List<PrintObject>();

            var splitContainerObject = new PrintObject(
                PrintCommand.PrintMeAndChildren,
                Guid.Empty,
                FFTView.Name);
            res.Add(splitContainerObject);

            var mainWindowObject = new PrintObject(
                PrintCommand.PrintMeOnly,
                Guid.Empty,
                "Main window");
            res.Add(mainWindowObject);

            foreach (var slave in allSlavesManager.ActiveSlaves)
            {
                var activeSlaveObject = new PrintObject(
                    PrintCommand.PrintChild,
                    slave.Id,
                    slave.GetDisplayName(false));
                res.Add(activeSlaveObject);
            }

            return res;
        }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            try
            {
                base.PrintTo(printGfx, printRect);

                // Rectangles narrower or shorter than 10 px print only the base part.
                if (printRect.Height < 10 || printRect.Width < 10) return;

                manager.UsePrintResources = true;
                if (printCommand != PrintCommand.PrintMeAndChildren)
                    FFTView.DisableLeftWidthBeforePrinting();

                printGfx.FillRectangle(manager.ResourceManager.ManagedBrush(manager.Res.backColor, false), printRect);

                // The manager is paused for the duration of printing; PostPrint restores the prior
                // state.
                bPausedBeforePrinting = manager.Paused;
                if (!bPausedBeforePrinting)
                    manager.Pause();

                bool activeSlavesExist = allSlavesManager.GetNumberOfActiveSlaves() > 0;

                // The upper weight follows the screen split: MainWindowHeight when slaves exist,
                // the full FFTView height when there are none, and 0 when the main window is
                // hidden.
                var mainWindowWeight = manager.LayoutManager.MainWindowInvisible ? 0 : activeSlavesExist ? MainWindowHeight : FFTView.Height;

                // there always must be one, because we only print the FFTView if there is at least one slave being displayed.
                var layoutHeight = allSlavesManager.GetNumberOfActiveSlaves() > 0 ? allSlavesManager.ScrollPanel.Height : 0;

                // in this case our Layout could be divided into an upper (graph) and a lower (slave) part.
                // so calculate correctly where to separate
                if (mainWindowWeight <= 0) mainWindowWeight = printRect.Height;
                // Example: MainWindowHeight 200, scroll panel height 300 and a 1000 px page give
                // 0.4, so 400 px for the main window and 600 px for the slaves.
                var graphPartOfHeight = mainWindowWeight / (double)(layoutHeight + mainWindowWeight);
                
                //only main window                
                if (printCommand == PrintCommand.PrintMeOnly)
                    graphPartOfHeight = 1.0;
                else 
                //only the slaves layout and all children
                if (printCommand != PrintCommand.PrintMeAndChildren)
                    graphPartOfHeight = 0.0;

                // Height of lower and upper part
                int additionalHeight = (int) Math.Round(graphPartOfHeight * printRect.Height);
                int slavesHeight = printRect.Height - additionalHeight;

                // the number of active slaves
                var numSlaves = allSlavesManager.GetNumberOfActiveSlaves();
                if (printCommand == PrintCommand.PrintMeOnly) numSlaves = 0;
                
                // print the FFTView part
                if (!manager.LayoutManager.MainWindowInvisible && graphPartOfHeight > 0)
                {
                    // The scroll panel's right offset is subtracted as on screen, but only when
                    // slaves exist.
                    var rightOffsetNeeded = (ScrollPanel == null || !activeSlavesExist) ? 0 : ScrollPanel.RightOffsetNeeded(slavesHeight, true);
                    int width = Math.Max(0, printRect.Width - rightOffsetNeeded);

                    Rectangle fftViewRect = new Rectangle(new Point(0, 0), new Size(width, additionalHeight));
                    FFTView.Print(printGfx, fftViewRect);
                }

                // print the slaves layout area only if we have minimum of one active slaveManager
                if (numSlaves > 0)
                {
                    Rectangle slavesRect = new Rectangle(
                        new Point(0, additionalHeight),
                        new Size(printRect.Width, slavesHeight));

                    // print the slaves layout area
                    allSlavesManager.Print(printGfx, slavesRect, printCommand, printCommandInfo);
                }

                // Print resources and the left width are restored here on the normal path.
                manager.UsePrintResources = false;
                if (printCommand != PrintCommand.PrintMeAndChildren)
                    FFTView.ReEnableLeftWidthAfterPrinting();
            }
            catch (Exception pex)
            {
                garroVik.DebugFormat("Exception thrown during printing of the fft view.");
                garroVik.Log(pex);
            }
        }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            // Prints nothing without a spectrum manager; otherwise it prints everything with an
            // empty Guid as the command info.
            if (allSlavesManager.SpectrumManager == null) return;

            PrintTo(printGfx, printRect, PrintCommand.PrintMeAndChildren, new object[] {Guid.Empty});
        }

        protected override void PostPrint()
        {
            try
            {
                // Lays out again for the screen, unpauses only if printing paused, and repaints
                // the whole view.
                DoGeneralLayout();

                if (!bPausedBeforePrinting)
                    manager.UnPause(false);

                FFTView.FullInvalidate();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Offline calculation display
        public void OfflineCalculationsStarted()
        {
            // Moves the toolbar from FFTView into this container, so it stays visible while
            // FFTView is hidden.
            if (FFTView.Controls.Contains(FFTView.Toolbar)) 
                FFTView.Controls.Remove(FFTView.Toolbar);
            if (!Controls.Contains(FFTView.Toolbar)) 
                Controls.Add(FFTView.Toolbar);

            FFTView.Visible = false;
            allSlavesScrollPanel.Visible = false;

            // The timer and label are created once and reused by later calculation runs.
            if (offlineCalcTimer == null)
            {
                offlineCalcTimer = new Timer();
                offlineCalcTimer.Tick += offlineCalcTimer_Tick;
                offlineCalcTimer.Interval = 600;
            }
            if (calculationLabel == null)
            {
                calculationLabel = new Label();
                calculationLabel.Text = Properties.Resources.Calculating;
                calculationLabel.TextAlign = ContentAlignment.MiddleCenter;
                if (!Controls.Contains(calculationLabel))
                    Controls.Add(calculationLabel);
            }
            // Called directly so the first text appears at once, not after the first 600 ms
            // interval.
            offlineCalcTimer_Tick(null, null);
            
            calculationLabel.Visible = true;
            UpdateCalculationLabelPosition();
            offlineCalcTimer.Start();
        }

        /// <summary>
        /// Covers the whole area below the toolbar, or the full control when the toolbar is hidden.
        /// </summary>
        private void UpdateCalculationLabelPosition()
        {
            if (calculationLabel == null) return;

            int toolbarHeight = FFTView.Toolbar.Visible ? FFTView.Toolbar.Height : 0;

            calculationLabel.Top = toolbarHeight;
            calculationLabel.Left = 0;
            calculationLabel.Height = Height - toolbarHeight;
            calculationLabel.Width = Width;
        }

        public void OfflineCalculationsAlmostFinished()
        {
            if (calculationLabel != null)
            {
                calculationLabel.Text = Properties.Resources.CalculatingFinishing;
                // Update repaints the label at once instead of waiting for the message loop.
                calculationLabel.Update();
            }
        }

        public void OfflineCalculationsFinished()
        {
            // Returns early if OfflineCalculationsStarted never ran, because the timer is created
            // only there.
            if (offlineCalcTimer == null) return;
            offlineCalcTimer.Stop();
            
            if (Controls.Contains(FFTView.Toolbar))
                Controls.Remove(FFTView.Toolbar);
            if (!FFTView.Controls.Contains(FFTView.Toolbar))
                FFTView.Controls.Add(FFTView.Toolbar);

            if (calculationLabel != null)
                calculationLabel.Visible = false;

            // DoGeneralLayout makes FFTView and the scroll panel visible again, since Started hid
            // them.
            DoGeneralLayout();
        }

        private void offlineCalcTimer_Tick(object sender, EventArgs e)
        {
            if (calculationLabel == null) return;

            // Produces the resource text followed by 0, 1, 2 or 3 dots, then wraps back to none;
            // the arguments are unused, so the null call from Started is fine.
            int step = calculatingTimerStep; 
            String textToDisplay = Properties.Resources.Calculating;
            for (int i = 0; i < step; i++)
                textToDisplay += ".";

            calculationLabel.Text = textToDisplay;
            
            calculatingTimerStep++;
            if (calculatingTimerStep > 3)
                calculatingTimerStep = 0;
        }
        #endregion

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.VisibleChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Tries to select a graph whenever visibility changes; the null-conditional call
            // tolerates an unset FFTView.
            FFTView?.TryToSelectOneGraph();
        }
        /// <summary>
        /// Explicit interface implementations that forward to the matching base-class Print
        /// overloads.
        /// </summary>
        void IPrintableOffline.Print(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            base.Print(printGfx, printRect, printCommand, printCommandInfo);
        }

        void IPrintable.Print(Graphics printGfx, Rectangle printRect)
        {
            base.Print(printGfx, printRect);
        }
    }
}
