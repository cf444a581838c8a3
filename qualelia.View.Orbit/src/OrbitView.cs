/*
 * Hosts an orbit or circle chart: it builds a toolbar above a drawing area and hands nearly all
 * drawing, axes, items, markers, layout and settings to a Manager. Live time arrives through
 * AdvanceTime, which is capped by the last Inspectra reference and, when the manager advances with
 * a timer, snapped to a grid of UpdateTimeTicks. Offline data arrives through the Results
 * property, which replays each sub result into the curves. Most toolbar handlers take a settings
 * snapshot from a sub-manager, change one flag, apply it while collecting work in a
 * SettingsActions, and then run that work with Manager.PerformActions. Resizes are batched by a
 * short timer before relayout and rescale, and printing switches the manager to print resources
 * until PostPrint switches it back.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Orbit.Properties;
using qualelia.Client.Data;
using cytaRio.Shared.Inspectra;

using Icons = qualelia.Icons;

namespace qualelia.View.Orbit
{
    #region OrbitView

    /// <summary>
    /// The Mode passed at construction decides the toolbar's marker button, the view name, the
    /// icon, the help topic and the view type string reported to the host.
    /// </summary>
    internal class OrbitView : CustomPrintControl, IMultiSourceView2, IView3, IInnerView, IDisplayResultsView,
        IViewWithProperties2, IInteractiveView, ILicensedView2, IInspectraView, IPrintableOffline, IScaledView
    {
        /// <summary>
        /// Delays relayout after a resize: OnResize starts it and the first tick stops it, so
        /// resizes within one 150 ms interval share a single relayout and rescale.
        /// </summary>
        private readonly System.Windows.Forms.Timer resizeTimer;
        #region Variables

        /// <summary>
        /// Only Orbit and Circle are tested in this class. The aliases share Orbit's value, so Mode
        /// == ViewMode.Orbit is true for each of them.
        /// </summary>
        public enum ViewMode
        {
            Orbit,
            Circle,
            // Names of the orbit (X/Y) mode used by the code; frequency response is a mode of no
            // view this plugin offers.
            Cartesian = Orbit,
            XY = Orbit,
            Linear = Orbit,
            /// <summary>
            /// Follows Linear, whose value is 0, so it gets 1, the same value as Circle, and Trend
            /// gets 2. A Mode of FrequencyRespomse therefore takes every Circle branch here.
            /// </summary>
            FrequencyRespomse,
            Trend
        }

        // Toolbar.
        private readonly ToolStrip toolbar;

        // Toolbar Buttons.
        private ToolStripButton btnIsometry;
        private ToolStripButton btnAutoColor;
        private ToolStripButton btnAutoScaleAll;
        private ToolStripButton btnZoomUndo;
        private ToolStripButton btnZoomClear;
        private ToolStripButton btnPlay;
        private ToolStripButton btnPause;
        private ToolStripButton btnManualScale;
        private ToolStripButton btnAdaptPlanes;
        private ToolStripItem btnMarkers;

        /// <summary>
        /// Set through Locked; together with bAllowInteraction it decides whether the toolbar is
        /// enabled.
        /// </summary>
        private bool bLocked;
        private bool bHidden;

        /// <summary>
        /// The Tag of the menu item that opened the properties dialog. It is set only for the
        /// length of OnShowProperties, so that ShowProperties can pass that object's own settings
        /// entry to the dialog.
        /// </summary>
        private object propCaller;

        /// <summary>
        /// Holds the timeRef of the previous AdvanceTime call, and stepping starts from it; -1
        /// makes the next call count as the first advance.
        /// </summary>
        private long prevRef = -1; // previous advance time ref
        /// <summary>
        /// The grid origin for timer stepping: GetNextForAdvanceWithTimer counts whole
        /// UpdateTimeTicks from this value.
        /// </summary>
        private long lastUsedRef = -1; // used ref when advancing with timer

        /// <summary>
        /// AdvanceTime caps incoming times with this value. While it is -1, every live advance
        /// resets and returns without drawing.
        /// </summary>
        private long inspectraRefTime = -1; // last ref time reported by inspectra

        private bool bAllowInteraction = true;

        /// <summary>
        /// The snapshot the properties dialog edits. OnApplyProperties applies this same object, so
        /// it must stay assigned while the dialog is open.
        /// </summary>
        private ManagerSettings propSettings;
        #endregion

        #region ctor

        /// <summary>
        /// The order of steps matters: Mode and OfflineHost must be set before InitToolbar reads
        /// them, the Manager is created after the toolbar so toolbar visibility can follow the
        /// saved showToolbar, and DoLayout runs last because it needs both. A null host throws
        /// NotSupportedException before anything is built.
        /// </summary>
        public OrbitView(bool plrHost, bool bOfflineHost, ViewMode mode, IViewHost3 host)
        {
            if (host == null)
                throw new NotSupportedException("The host does not implement IViewHost3");

            // Setting Size raises OnResize while Manager is still null, which is why OnResize
            // checks for null.
            Size = new Size(550, 350);
            AllowDrop = true;
            resizeTimer = new System.Windows.Forms.Timer
            {
                Interval = 150,
            };
            resizeTimer.Tick += resizeTimer_Tick;

            PlrHost = plrHost;
            OfflineHost = bOfflineHost;
            Mode = mode;
            toolbar = new ToolStrip();
            InitToolbar();
            Controls.Add(toolbar);

            ViewName = mode == ViewMode.Orbit ?
                Properties.Resources.OrbitViewNormal : Properties.Resources.CircleView;

            Host = host;
            Provider = new DelayProvider(host);
            Manager = new Manager(this, plrHost);
            // Restores the toolbar visibility stored in the general settings; ShowToolbar writes
            // the same field back.
            toolbar.Visible = Manager.General.showToolbar;

            DoLayout();

            // Registers a help topic that matches the mode, and is skipped when the host offers no
            // help service.
            IHelpService help = host.GetService<IHelpService>();
            if (help != null)
                help.RegisterHelp(this, mode == ViewMode.Orbit ? "iPDA_OrbitView" : "iPDA_CircleView");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Can be changed after construction, but the toolbar is built only once, so the marker
        /// button keeps the kind chosen in the constructor.
        /// </summary>
        public ViewMode Mode { get; set; }
        public DelayProvider Provider { get; }

        public bool PlrHost { get; }
        public bool OfflineHost { get; }

        public Manager Manager { get; }
        #endregion Public Properties

        /// <summary>
        /// Gets the channel ID from the Clipboard object.
        /// </summary>
        public string GetChannelIdFromClipboard(IDataObject data)
        {
            return Host.GetChannelIdFromClipboard(data);
        }
        #region Host settings
        // The host containing the view
        public IViewHost3 Host { get; }
        /// <summary>
        /// Uses an explicit cast, so a service of another type throws InvalidCastException, while a
        /// missing service gives null.
        /// </summary>
        public IChannelIdParser ChannelParser => (IChannelIdParser)Host.GetService(typeof(IChannelIdParser));

        #endregion

        #region Init Toolbar, Buttons & Layout

        /// <summary>
        /// Takes button images by fixed index from the shared toolbar image list, and leaves the
        /// toolbar disabled until UpdateToolbar finds items. Live hosts get Play and Pause, and
        /// offline hosts get the adapt-planes toggle instead, so either btnPlay and btnPause or
        /// btnAdaptPlanes stays null, and the handlers that use them check for null.
        /// </summary>
        private void InitToolbar()
        {
            ImageList.ImageCollection images;

            toolbar.Enabled = false;

            toolbar.AutoSize = true;
            toolbar.Dock = DockStyle.None;
            toolbar.Location = new Point(0, 0);
            toolbar.GripStyle = ToolStripGripStyle.Hidden;
            toolbar.ImageScalingSize = ResourceSettings.ToolbarImages.ImageSize;
            images = ResourceSettings.ToolbarImages.Images;

            // Initialize toolbar buttons
            btnAutoColor = new ToolStripButton(Resources.AutoColor, images[0], BtnAutoColorClick)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
            };

            btnAutoScaleAll = new ToolStripButton(Resources.AutoScaleAll, images[1], BtnAutoScaleAllClick)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
            };

            btnManualScale = new ToolStripButton(Resources.RestoreManScale, images[2], BtnManualScaleClick)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };

            btnZoomUndo = new ToolStripButton(Resources.ZoomUndo, images[3], BtnZoomUndoClick)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };


            btnZoomClear = new ToolStripButton(Resources.ZoomClear, images[4], BtnZoomClearClick)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };



            btnIsometry = new ToolStripButton(Resources.ToggleIsometry, images[7], BtnIsometryClick)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
            };

            // In orbit mode the marker toggle is a split button whose drop-down adds a command
            // that centers the XY markers; in the other modes it is a plain check-on-click button.
            if (Mode == ViewMode.Orbit)
            {
                btnMarkers = new CheckedToolStripSplitButton(Resources.ToggleMarkers, images[8], btnMarkers_ButtonClick)
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image,
                };
                ((CheckedToolStripSplitButton)btnMarkers).DropDownItems.Add(Resources.CenterCurrentOnView, null, CenterMarkers).ImageScaling = ToolStripItemImageScaling.None;
            }
            else
            {
                btnMarkers = new ToolStripButton(Resources.ToggleMarkers, images[8], btnMarkers_ButtonClick)
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image,
                    CheckOnClick = true
                };
            }

            // The order in which items go into this list is the order they appear on the toolbar;
            // the live or offline specific buttons come first.
            var tsArray = new List<ToolStripItem>();
            if (!OfflineHost)
            {
                btnPlay = new ToolStripButton(Resources.Play, images[5], BtnPlayClick)
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image,
                    Enabled = false
                };
                tsArray.Add(btnPlay);

                btnPause = new ToolStripButton(Resources.Pause, images[6], BtnPauseClick)
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image,
                };
                tsArray.Add(btnPause);
            }
            else
            {
                btnAdaptPlanes = new ToolStripButton(Resources.AdaptPlanesString, qualelia.View.Utility.Properties.Resources.arrow_long_vertical_outline_24, BtnAdaptPlanesClick)
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image,
                };
                tsArray.Add(btnAdaptPlanes);
            }

            tsArray.Add(btnAutoColor);
            tsArray.Add(btnAutoScaleAll);
            tsArray.Add(btnManualScale);
            tsArray.Add(btnZoomUndo);
            tsArray.Add(btnZoomClear);

            tsArray.Add(new ToolStripSeparator());
            tsArray.Add(btnIsometry);
            tsArray.Add(btnMarkers);

            toolbar.Items.AddRange(tsArray.ToArray());

            toolbar.Renderer = new SpecialToolStripRenderer();
        }

        private void CenterMarkers(object sender, System.EventArgs e)
        {
            Manager.MarkerManager.CenterXYMarkers();
        }

        /// <summary>
        /// A click on a split button's drop-down arrow is ignored, so only the main part toggles
        /// visibility. The toggle is made on a settings copy, applied and carried out through
        /// PerformActions, and then the check state is synced.
        /// </summary>
        private void btnMarkers_ButtonClick(object sender, EventArgs e)
        {
            if (sender is ToolStripSplitButton split && split.DropDownButtonPressed)
                return;

            var newSettings = Manager.MarkerManager.CreateSettings();
            newSettings.MarkerVisible = !newSettings.MarkerVisible;
            var actions = new SettingsActions(false);
            Manager.MarkerManager.ApplySettings(newSettings, actions);
            Manager.PerformActions(actions);
            UpdateMarkerButton();
        }

        /// <summary>
        /// Handles both kinds of marker button created in InitToolbar and sets the check mark from
        /// the marker settings now in force.
        /// </summary>
        public void UpdateMarkerButton()
        {
            if (btnMarkers is ToolStripButton bt)
                bt.Checked = Manager.MarkerManager.Settings.MarkerVisible;
            else if (btnMarkers is CheckedToolStripSplitButton splitButton)
                splitButton.Checked = Manager.MarkerManager.Settings.MarkerVisible;
        }

        /// <summary>
        /// Automatically finds a color to use for all channels.
        /// </summary>
        private void BtnAutoColorClick(object sender, System.EventArgs e)
        {
            // Picks the colors first, then refreshes the paint data and the legend. It then
            // re-applies the manager's own current settings, so that any actions ApplySettings
            // collects for the new colors are run by PerformActions.
            Manager.AcManager.AutoColor();

            Manager.CalcPaintData(null);
            Manager.Legend.Update();

            var actions = new SettingsActions(false);
            Manager.AcManager.ApplySettings(Manager.AcManager.CreateSettings(), actions);
            Manager.PerformActions(actions);
            Manager.Invalidate();
        }

        /// <summary>
        /// Automatically scales all channels to fit the complete drawing
        /// screen.
        /// </summary>
        public void BtnAutoScaleAllClick(object sender, System.EventArgs e)
        {
            // Only axes whose AutoScale returns true get their own layout pass. The overall
            // layout, the paint data and the repaint always follow, using a Graphics that is
            // disposed when the block ends.
            using (Graphics graphics = CreateGraphics())
            {
                foreach (AxisValue ax in Manager.AcManager.ValueAxes)
                {
                    if (ax.AutoScale())
                        ax.Layout.DoLayout(graphics);
                }
                Manager.LayoutManager.DoLayout(graphics);
                Manager.CalcPaintData(null);
                Manager.Invalidate();
            }
        }

        /// <summary>
        /// Restores the manual scaling.
        /// </summary>
        public void BtnManualScaleClick(object sender, EventArgs e)
        {
            // The button is disabled before rescaling; UpdateBtnManualScale enables it again once
            // some axis can still be scaled manually.
            btnManualScale.Enabled = false;
            Manager.ManualScale();
        }

        /// <summary>
        /// The result is true as soon as any value axis or base axis reports CanManualScale. Each
        /// loop stops at its first hit, but the base-axis loop still runs after a value-axis hit.
        /// </summary>
        public void UpdateBtnManualScale()
        {
            bool bScalesChanged = false;
            foreach (AxisValue ax in Manager.AcManager.ValueAxes)
            {
                if (ax.CanManualScale())
                {
                    bScalesChanged = true;
                    break;
                }
            }
            foreach (AxisBase ab in Manager.AbManager.Axes)
            {
                if (ab.CanManualScale())
                {
                    bScalesChanged = true;
                    break;
                }
            }
            btnManualScale.Enabled = bScalesChanged;
        }

        /// <summary>
        /// Every axis undoes one zoom step. Once no axis is zoomed any more, the main axis scale is
        /// reset too. A relayout happens only when there was a zoom to undo, but the manual-scale
        /// button is rechecked every time.
        /// </summary>
        public void BtnZoomUndoClick(object sender, EventArgs e)
        {
            if (Manager.IsZoomed())
            {
                foreach (AxisValue ax in Manager.AcManager.ValueAxes)
                    ax.ZoomUndo();
                foreach (AxisBase ab in Manager.AbManager.Axes)
                    ab.ZoomUndo();
                if (!Manager.IsZoomed())
                    Manager.AcManager.MainAxis.ResetMainAxisScale();

                // Both zoom buttons follow the zoom state after the undo, so they turn off when
                // the last step has been undone.
                btnZoomClear.Enabled = btnZoomUndo.Enabled = Manager.IsZoomed();
                using (var graphics = CreateGraphics())
                {
                    Manager.LayoutManager.DoLayout(graphics);
                    Manager.CalcPaintData(null);
                    Manager.Invalidate();
                }
            }

            UpdateBtnManualScale();
        }

        public void UpdateScaleButtons()
        {
            UpdateBtnManualScale();
            btnZoomClear.Enabled = btnZoomUndo.Enabled = Manager.IsZoomed();
        }

        public void BtnZoomClearClick(object sender, System.EventArgs e)
        {
            ZoomClear(true);
        }

        /// <summary>
        /// Resuming also clears any zoom and redraws. The button fields are null on offline hosts,
        /// hence the checks.
        /// </summary>
        private void BtnPlayClick(object sender, EventArgs e)
        {
            Manager.Paused = false;

            ZoomClear(true);

            if (btnPlay != null)
                btnPlay.Enabled = false;

            if (btnPause != null)
                btnPause.Enabled = true;
        }

        /// <summary>
        /// Moves the call onto the UI thread with BeginInvoke when needed, so a call from another
        /// thread returns before the handlers run.
        /// </summary>
        private void PauseContinue(bool pause)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<bool>(PauseContinue), pause);
            else
            {
                if (pause)
                    BtnPauseClick(null, null);
                else
                    BtnPlayClick(null, null);
            }
        }

        private void BtnPauseClick(object sender, EventArgs e)
        {
            Manager.Paused = true;

            if (btnPlay != null)
                btnPlay.Enabled = true;

            if (btnPause != null)
                btnPause.Enabled = false;
        }

        /// <summary>
        /// Toggles adaptPlaneCount on a clone of the general settings, applies it through
        /// ApplyGeneral, and then refreshes the button icon.
        /// </summary>
        private void BtnAdaptPlanesClick(object sender, EventArgs e)
        {
            var newSettings = Manager.General.Clone();
            newSettings.adaptPlaneCount = !newSettings.adaptPlaneCount;
            var actions = new SettingsActions(false);
            Manager.ApplyGeneral(newSettings, actions);
            UpdateAdaptPlanesButton();
        }

        /// <summary>
        /// Does nothing on live hosts, where the button does not exist. The outline icon shows
        /// while adaptPlaneCount is on, and the plain arrow shows while it is off.
        /// </summary>
        public void UpdateAdaptPlanesButton()
        {
            if (btnAdaptPlanes == null)
                return;

            bool newState = Manager.General.adaptPlaneCount;
            btnAdaptPlanes.Checked = newState;

            if (newState)
                btnAdaptPlanes.Image = qualelia.View.Utility.Properties.Resources.arrow_long_vertical_outline_24;
            else
                btnAdaptPlanes.Image = qualelia.View.Utility.Properties.Resources.arrow_long_vertical_24;

            btnAdaptPlanes.Invalidate();
        }

        /// <summary>
        /// Puts the buttons into the paused look, with Play enabled and Pause disabled. Nothing
        /// happens when either button is missing.
        /// </summary>
        public void DisablePlayPauseButtons()
        {
            if (btnPlay == null || btnPause == null)
                return;
            btnPlay.Enabled = true;
            btnPause.Enabled = false;
        }

        public void SetPlayPauseButtons(bool enablePlay)
        {
            if (btnPlay == null || btnPause == null)
                return;

            if (enablePlay)
            {
                btnPlay.Enabled = true;
                btnPause.Enabled = false;
            }
            else
            {
                btnPlay.Enabled = false;
                btnPause.Enabled = true;
            }
        }

        // Turns the paintframe iso-pictures on and off.
        private void BtnIsometryClick(object sender, EventArgs e)
        {
            LayoutSettings ls = Manager.LayoutManager.CreateSettings();
            ls.showPlanes = !ls.showPlanes;
            var actions = new SettingsActions(false) { calcPaintData = true };
            Manager.LayoutManager.ApplySettings(ls, true, actions);
            Manager.PerformActions(actions);
            btnIsometry.Checked = !ls.showPlanes;
        }

        /// <summary>
        /// Write-only; it sets the check mark without applying any layout settings.
        /// </summary>
        public bool BtnIsometryChecked
        {
            set
            {
                btnIsometry.Checked = value;
            }
        }

        /// <summary>
        /// Clears the zoomed views of the axes
        /// </summary>
        /// <param name="update">If true then recalculates visible values
        /// after clearing the zoom</param>
        public void ZoomClear(bool update)
        {
            btnZoomUndo.Enabled = btnZoomClear.Enabled = false;

            if (Manager.IsZoomed())
            {
                foreach (AxisValue ax in Manager.AcManager.ValueAxes)
                    ax.ZoomClear();
                foreach (AxisBase ab in Manager.AbManager.Axes)
                    ab.ZoomClear();

                if (update)
                {
                    using (var graphics = CreateGraphics())
                    {
                        Manager.AbManager.CalcAxes(graphics);
                        Manager.LayoutManager.DoLayout(graphics);
                        Manager.CalcPaintData(null);
                        Manager.Invalidate();
                    }
                }
            }
            UpdateBtnManualScale();
        }

        /// <summary>
        /// A rectangle zoom always leaves something to undo, so both zoom buttons are enabled
        /// without asking the manager.
        /// </summary>
        public void OnRectZoom()
        {
            UpdateBtnManualScale();
            btnZoomClear.Enabled = btnZoomUndo.Enabled = true;
        }

        #endregion Init Toolbar, Buttons & Layout

        #region Public Properties - IView

        public Control MainControl => this;

        public string ViewType
        {
            get
            {
                return Mode == ViewMode.Orbit ? PluginViewTypeNormal : PluginViewTypeCircle;
            }
        }

        /// <summary>
        /// Shows or hides the toolbar on top of the view.
        /// </summary>
        public bool ShowToolbar
        {
            set
            {
                if (toolbar.Visible != value)
                {
                    Manager.General.showToolbar = value;
                    toolbar.Visible = value;
                    DoLayout();
                }
            }

            get
            {
                return toolbar.Visible;
            }
        }

        /// <summary>
        /// Reads and writes the chart's visibility; the setter also tells the manager about the
        /// change.
        /// </summary>
        public bool Active
        {
            get => Manager.Chart.Visible;

            set
            {
                Manager.Chart.Visible = value;
                Manager.OnActiveChanged(value);
            }
        }

        public string ViewName { get; set; } = Resources.OrbitViewNormal;

        public bool Locked
        {
            get
            {
                return bLocked;
            }

            set
            {
                bLocked = value;
                UpdateToolbar();
            }
        }

        /// <summary>
        /// Only a real change does anything, and a disposed control is left alone. Showing the view
        /// runs a relayout, and OlwManager is visible only when the view is neither hidden nor
        /// inactive.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return bHidden;
            }

            set
            {
                if (bHidden != value)
                {
                    bHidden = value;

                    if (!IsDisposed)
                    {
                        if (!value)
                            DoLayout();

                        Manager.OlwManager.Visible = !value && Active;
                    }
                }
            }
        }

        /// <summary>
        /// Realtime means not paused. Setting it to true goes through BtnPlayClick, so it also
        /// clears the zoom.
        /// </summary>
        public bool Realtime
        {
            get
            {
                return !Manager.Paused;
            }

            set
            {
                if (value)
                    BtnPlayClick(this, EventArgs.Empty);
                else
                    BtnPauseClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A plain stored value. The timer stepping in AdvanceTime uses Manager.UpdateTimeTicks
        /// instead of this property.
        /// </summary>
        public TimeSpan UpdateTime { get; set; }
        #endregion

        #region Data input
        /// <summary>
        /// Forgets the stepping state so the next AdvanceTime counts as the first. Resync calls
        /// pass false so the last Inspectra time still caps the next advance; channel and result
        /// changes pass true.
        /// </summary>
        private void ResetAdvanceParameters(bool bResetInspectra)
        {
            prevRef = -1;
            lastUsedRef = -1;
            if (bResetInspectra)
                inspectraRefTime = -1;
            Manager.AcManager.ResetAdvanceParameters(bResetInspectra);
        }

        private void ResetClientInfos()
        {
            foreach (var item in Manager.AcManager.Items)
            {
                if (item is ItemCurve c)
                    c.ResetClientInfo();
            }
        }

        private void UpdateClientInfoAndChannels()
        {
            foreach (var item in Manager.AcManager.Items)
            {
                if (item is ItemCurve c)
                    c.UpdateClientInfoAndChannels();
            }

            Manager.Legend.Update();
        }

        /// <summary>
        /// Updates the Inspectra values for all items from the main collection
        /// </summary>
        public void AdvanceInspectraTime(long x)
        {
            foreach (var item in Manager.AcManager.Items)
            {
                if (item is ItemCurve c)
                    c.AdvanceInspectraTime(x);
            }

            inspectraRefTime = x;
        }

        /// <summary>
        /// The central AdvanceTime-Method that advances all from AdvanceTime-Info.
        /// </summary>
        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            long timeRef = advanceInfos[0].AdvanceTime;
            // Until an Inspectra time has been reported, inspectraRefTime is -1, so timeRef turns
            // negative and the early return below resets the state.
            timeRef = Math.Min(timeRef, inspectraRefTime);

            if (timeRef < 0)
            {
                ResetAdvanceParameters(false);
                return;
            }

            // A resync makes this call count as the first advance, so it draws at timeRef directly
            // instead of stepping from the old grid.
            if (advanceInfos[0].Resynchronize)
                ResetAdvanceParameters(false);

            if (Manager.AdvanceWithTimer)
            {
                // The first entry of the rebuilt array receives each step's time in turn, while
                // the other entries keep their own values.
                AdvanceInfo[] advInfoArray = new AdvanceInfo[advanceInfos.Length];
                for (int i = 0; i < advanceInfos.Length; i++)
                    advInfoArray[i] = new AdvanceInfo(advanceInfos[i]);

                if (prevRef < 0) // first time advance
                {
                    advInfoArray[0].AdvanceTime = timeRef;
                    AdvanceTimeInternal(advInfoArray);
                    lastUsedRef = timeRef;
                }
                else
                {
                    long refStep = prevRef;
                    while (refStep <= timeRef)
                    {
                        refStep = GetNextForAdvanceWithTimer(lastUsedRef, refStep);
                        if (refStep < 0 || refStep > timeRef)
                            break;
                        advInfoArray[0].AdvanceTime = refStep;
                        AdvanceTimeInternal(advInfoArray);
                        lastUsedRef = refStep;
                    }
                }
            }

            prevRef = timeRef;
        }

        /// <summary>
        /// Wraps one time and resync flag into a single-entry array for the main overload.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            AdvanceTime(new AdvanceInfo[] { new AdvanceInfo(timeRef, bTimeResync) });
        }

        // Computes the first multiple of UpdateTimeTicks past reference that lies after bound.
        // If bound is not after reference, -1 is returned
        private long GetNextForAdvanceWithTimer(long reference, long bound)
        {
            if (bound <= reference)
                return -1;
            long diff = bound - reference;
            long k = diff / Manager.UpdateTimeTicks;
            return reference + Manager.UpdateTimeTicks * (k + 1);
        }

        // Advances the axes and items to the given time reference.
        private void AdvanceTimeInternal(AdvanceInfo[] advanceInfos)
        {
            long timeRef = advanceInfos[0].AdvanceTime;

            foreach (AxisValue ax in Manager.AcManager.ValueAxes)
                ax.AdvanceTime(timeRef);

            // let all curves recalculate their data.
            foreach (IItem item in Manager.AcManager.Items)
            {
                if (Licensed || !item.LicenseRequired)
                {
                    if (item is ItemCurve ic)
                        ic.AdvanceTime(advanceInfos);
                    else
                        item.AdvanceTime(timeRef);
                }
            }
            Manager.AdditionalLegend.Update();
        }

        #endregion

        #region Run-time ViewInfo methods - IView
        public event EventHandler BeginDrag;
        public event EventHandler EndDrag;

        /// <summary>
        /// Dragging pauses the view, and ending a drag always resumes it, whatever its state was
        /// before the drag.
        /// </summary>
        public void HandleBeginDrag()
        {
            BtnPauseClick(this, System.EventArgs.Empty);
        }

        public void HandleEndDrag()
        {
            BtnPlayClick(this, System.EventArgs.Empty);
        }

        public void ReloadOfflineSettings()
        {
            OnChannelsUpdated();
        }

        /// <summary>
        /// Drops all painted history and every stepping reference, including the Inspectra time,
        /// and resets client info. Offline hosts refresh the Inspectra input count, and re-applying
        /// the manager's own settings then rebuilds the view for the new channels.
        /// </summary>
        public void OnChannelsUpdated()
        {
            Manager.AcManager.ClearPaintHistory();
            Manager.MarkerManager.ClearMarkerPainter();
            ResetAdvanceParameters(true);
            ResetClientInfos();

            if (OfflineHost)
            {
                IOfflineInputs inputCount = Host.GetService(typeof(IOfflineInputs)) as IOfflineInputs;
                if (inputCount != null)
                    Manager.AcManager.UpdateOfflineInspectraInputs(inputCount.GetNrOfflineInspectraInputs());
            }

            Manager.ApplySettings(Manager.CreateSettings());
        }

        /// <summary>
        /// XmlTextWriter derives from XmlWriter, so this explicit member only forwards to the
        /// public overload.
        /// </summary>
        void IView.SaveToXml(XmlTextWriter xmlOut)
        {
            SaveToXml(xmlOut);
        }

        /// <summary>
        /// The wrapper element name must match the one LoadFromXml looks up.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("FlexibleDiagramView");

            Manager.SaveToXml(Host, xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The XmlNode indexer yields null when the wrapper child is absent. LoadingFromXML is set
        /// only while the manager reads, and client info and layout are refreshed after it is
        /// cleared.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            Manager.LoadingFromXML = true;
            xmlIn = xmlIn["FlexibleDiagramView"];

            Manager.LoadFromXml(Host, xmlIn);

            Manager.LoadingFromXML = false;

            UpdateClientInfoAndChannels();
            DoLayout();
        }

        /// <summary>
        /// Reuses the drag-and-drop path: the single id becomes the drag payload, and DropCurve
        /// adds it.
        /// </summary>
        public void AddChannel(string id)
        {
            Manager.DragStrings = new[] { id };
            Manager.DropCurve(null);
        }

        public void GetChannels(List<string> channels)
        {
            Manager.AcManager.GetChannels(channels);
        }

        /// <summary>
        /// The getter returns false only when interaction is switched off and the view is locked.
        /// The setter stores the raw flag and updates the toolbar.
        /// </summary>
        public bool AllowInteraction
        {
            get
            {
                return bAllowInteraction || !bLocked;
            }
            set
            {
                bAllowInteraction = value;
                UpdateToolbar();
            }
        }

        #endregion Public methods - IView

        #region Toolbars, Stylebar - enable & disable
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the toolbar is disabled when it is both locked
        /// with interaction off, or when the manager has no items. Example: locked and interaction
        /// off with items gives disabled, while locked with interaction on gives enabled.
        /// </summary>
        public void UpdateToolbar()
        {
            if (toolbar == null)
                return;

            if (!bAllowInteraction && bLocked || !Manager.HasItems())
                toolbar.Enabled = false;
            else
                toolbar.Enabled = true;
        }
        #endregion

        #region Properties - IView
        /// <summary>
        /// The sender must be a ToolStripMenuItem, and its Tag becomes the caller whose settings
        /// the dialog receives. The context menu built in OnMouseUp sets no Tag, so that path
        /// passes null caller settings.
        /// </summary>
        public void OnShowProperties(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
            propCaller = tsmi.Tag;
            ShowProperties(FindForm());
            propCaller = null;
        }

        /// <summary>
        /// Takes a fresh snapshot each time. The Save handler is attached only while the modal
        /// dialog is open, so only this dialog's saves reach OnApplyProperties.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            GenericViewProperties prefs;

            propSettings = Manager.CreateSettings();
            object propCallerSettings = GetPropCallerSettings(propSettings, propCaller);
            prefs = new GenericViewProperties { DefaultHelpTopic = "iPDA_OrbitView" };
            prefs.Save += OnApplyProperties;
            using (FDPropertiesForm frmProp = new FDPropertiesForm(this, propCallerSettings, prefs, propSettings, Manager.AcManager, Host))
                frmProp.ShowDialog(parent);
            prefs.Save -= OnApplyProperties;
        }

        /// <summary>
        /// Finds the caller's settings by its index in the live collection, which relies on the
        /// settings lists following the same order. An index outside the list, or a caller of
        /// another type, gives null.
        /// </summary>
        private object GetPropCallerSettings(ManagerSettings ms, object propCaller)
        {
            if (propCaller is AxisBase ab)
            {
                int axId = Manager.AbManager.Axes.IndexOf(ab);
                if (axId >= 0 && axId < ms.abSettings.AxisSettingsList.Count)
                    return ms.abSettings.AxisSettingsList[axId];
            }
            else if (propCaller is AxisValue ax)
            {
                int axId = Manager.AcManager.ValueAxes.IndexOf(ax);
                if (axId >= 0 && axId < ms.acSettings.AxisSettingsList.Count)
                    return ms.acSettings.AxisSettingsList[axId];
            }
            else if (propCaller is IItem item)
            {
                int itemId = Manager.AcManager.Items.IndexOf(item);
                if (itemId >= 0 && itemId < ms.acSettings.ItemSettingsList.Count)
                    return ms.acSettings.ItemSettingsList[itemId];
            }

            return null;
        }

        public void CallBeforePropertiesShown()
        {
            if (BeforePropertiesShown != null)
                BeforePropertiesShown(null, this);
        }

        /// <summary>
        /// A null node suppresses the event.
        /// </summary>
        public void CallPropertiesShown(IViewPreferencesNode mainNode)
        {
            if (mainNode == null)
                return;

            if (PropertiesShown != null)
                PropertiesShown(mainNode, this);
        }

        void CallPropertiesApplied()
        {
            if (PropertiesApplied != null)
                PropertiesApplied(null, this);
        }

        /// <summary>
        /// Applies the snapshot the dialog edited, rechecks the manual-scale button, and then
        /// notifies PropertiesApplied subscribers.
        /// </summary>
        private void OnApplyProperties(object sender, System.EventArgs e)
        {
            Manager.ApplySettings(propSettings);
            UpdateBtnManualScale();
            CallPropertiesApplied();
        }

        public event DynamicPropertiesEventHandler BeforePropertiesShown;
        public event DynamicPropertiesEventHandler PropertiesShown;
        public event DynamicPropertiesEventHandler PropertiesApplied;
        #endregion

        #region IView implementation
        public Image Image
        {
            get
            {
                if (Mode == ViewMode.Orbit)
                    return Icons.Gui.Standard.Images.Orbit(16);
                return Icons.Gui.All.Images.CircleView(16);
            }
        }

        public string ViewTypeName
        {
            get
            {
                if (Mode == ViewMode.Orbit)
                    return Properties.Resources.OrbitViewNormal;
                return Properties.Resources.CircleView;
            }
        }

        /// <summary>
        /// Forwards the change with a null sender and empty arguments.
        /// </summary>
        internal void OnUpdateTimeChanged(object sender, System.EventArgs e)
        {
            UpdateTimeChanged?.Invoke(null, EventArgs.Empty);
        }

        public event System.EventHandler UpdateTimeChanged;
        #endregion

        #region IInspectraView interface

        /// <summary>
        /// Gives -1 when there is no result, no sub result, or when the last sub result is not an
        /// InspectraRepetitiveResult.
        /// </summary>
        public long X
        {
            get
            {
                if (MainResult == null || MainResult.NrSubResults == 0)
                    return -1;
                InspectraRepetitiveResult subResult = MainResult.LastSubResult as InspectraRepetitiveResult;
                if (subResult == null)
                    return -1;
                return subResult.X;
            }
        }
        #endregion

        #region IOfflineView interface
        OfflineResultCollection results = null;

        /// <summary>
        /// Assigning clears painted history, markers, all stepping references and client info, and
        /// then replays the new results from scratch.
        /// </summary>
        public OfflineResultCollection Results
        {
            get
            {
                return results;
            }
            set
            {
                results = value;
                Manager.AcManager.ClearPaintHistory();
                Manager.MarkerManager.ClearMarkerPainter();
                ResetAdvanceParameters(true);
                ResetClientInfos();
                UpdateClientInfoAndChannels();
                UpdateResults();
            }
        }

        /// <summary>
        /// Only the first result of the collection is displayed; null or empty collections give
        /// null.
        /// </summary>
        public OfflineResult MainResult
        {
            get
            {
                if (results == null || results.Count < 1)
                    return null;
                return results[0];
            }
        }

        /// <summary>
        /// Runs the replay with InvalidateAll set, and then carries out the collected actions.
        /// </summary>
        void UpdateResults()
        {
            var actions = new SettingsActions(false) { InvalidateAll = true };
            UpdateResults(actions);
            Manager.PerformActions(actions);
        }

        /// <summary>
        /// Does nothing without a main result. With adapting on, the plane count is clamped between
        /// 2 and the layout maximum: 1 sub result with a maximum of 10 gives 2, and 25 sub results
        /// give 10.
        /// </summary>
        internal void UpdateResults(SettingsActions actions)
        {
            OfflineResult result = MainResult;

            if (result == null)
                return;

            // set plane count to the number of sub results
            if (Manager.General.adaptPlaneCount && result.NrSubResults > 0)
                Manager.ChangePlaneCountTo(Math.Max(2, Math.Min(result.NrSubResults, Manager.LayoutManager.GetMaxPlanecount())), actions);

            List<ItemCurve> lstCurves = Manager.AcManager.Items.Cast<IItem>().OfType<ItemCurve>().Where(x => Licensed || !x.LicenseRequired).ToList();
            List<IItem> lstItems = Manager.AcManager.Items.Where(y => y.GetType() != typeof(ItemCurve)).Where(x => Licensed || !x.LicenseRequired).ToList();

            object lastResult = result.LastSubResult;
            // prepare Curves
            foreach (object subResult in result)
            {
                InspectraRepetitiveResult inspRes = subResult as InspectraRepetitiveResult;
                if (subResult != null)
                {
                    foreach (ItemCurve ic in lstCurves)
                        ic.AdvanceTimeOffline(inspRes);

                    // last result -> advance axes
                    if (inspRes == lastResult)
                    {
                        long newRef = inspRes.X;
                        foreach (AxisValue ax in Manager.AcManager.ValueAxes)
                            ax.AdvanceTime(newRef);

                        foreach (IItem item in lstItems)
                            item.AdvanceTime(newRef);
                    }
                }
            }

            // A relayout and base-scale adaptation happen only when the main curve's ticks
            // changed; the chart is updated in every case.
            if (Manager.AbManager.UpdateTicksForMainCurve())
            {
                Manager.LayoutManager.DoLayout();
                Manager.LayoutManager.AdaptOrbitBaseScaleToValueScale();
            }
            Manager.Chart.Update();
        }

        /// <summary>
        /// Unlike the Results setter, this keeps client info and replays the current results.
        /// </summary>
        internal void RefreshResults()
        {
            Manager.AcManager.ClearPaintHistory();
            Manager.MarkerManager.ClearMarkerPainter();
            ResetAdvanceParameters(true);
            UpdateResults();
        }
        #endregion

        public void ResetScaling()
        {
            Manager.ResetScale();
        }

        #region IPrintableOffline interface
        /// <summary>
        /// Offers a single default graph entry for offline printing.
        /// </summary>
        public System.Collections.Generic.List<PrintObject> GetPrintableObjects()
        {
            PrintObject po = new PrintObject(PrintCommand.Default, qualelia.View.Orbit.Properties.Resources.Graph);
            var l = new System.Collections.Generic.List<PrintObject>();
            l.Add(po);
            return l;
        }

        /// <summary>
        /// ViewType returns one of these strings depending on Mode.
        /// </summary>
        public static string PluginViewTypeNormal = "OrbitView";
        public static string PluginViewTypeCircle = "CircleView";
        #endregion

        #region Control context methods
        /// <summary>
        /// Manager is null while the constructor sets Size, so a resize at that point starts
        /// nothing.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (Manager != null)
            {
                resizeTimer.Start();
            }
        }

        /// <summary>
        /// Clears the zoom without its own relayout, because DoLayout, base-scale adaptation and a
        /// scale reset follow right after.
        /// </summary>
        private void resizeTimer_Tick(object sender, EventArgs e)
        {
            if (Manager != null)
            {
                resizeTimer.Stop();
            }
            ZoomClear(false);
            DoLayout();
            Manager.LayoutManager.AdaptOrbitBaseScaleToValueScale();
            ResetScaling();
        }

        /// <summary>
        /// Gives the manager the client area minus the toolbar strip. Example: a 550×350 client
        /// with a visible toolbar 25 pixels high gives bounds (0, 25, 550, 325).
        /// </summary>
        public void DoLayout()
        {
            Rectangle bounds = ClientRectangle;

            if (toolbar.Visible)
            {
                bounds.Y += toolbar.Height;
                bounds.Height -= toolbar.Height;
            }

            Manager.Bounds = bounds;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            Manager.ProcessMouseWheel(e.Delta);
            base.OnMouseWheel(e);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            Manager.SetDragStrings(drgevent);
        }

        /// <summary>
        /// The curve drop is deferred through the manager's timer, while DropImage runs at once
        /// with the stored path; nothing happens when dragging is not allowed.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (Manager.DragAllowed)
            {
                Manager.bDropCurve = true;
                Manager.dropCurveTimer.Start();
                Manager.DropImage(Manager.droppedImagePath);
            }
        }

        /// <summary>
        /// Created on the first right click and then reused. Its items are rebuilt on every click,
        /// so the Properties entry reflects the current Locked state.
        /// </summary>
        protected ContextMenuStrip contextMenu;
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (contextMenu == null)
                    contextMenu = new ContextMenuStrip();
                contextMenu.Items.Clear();
                ToolStripMenuItem property = new ToolStripMenuItem(Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16), Manager.View.OnShowProperties) { Enabled = !Manager.View.Locked };
                contextMenu.Items.Add(property);
                contextMenu.Show(PointToScreen(e.Location));
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// The resize timer stops first so no tick can run against a disposed manager. The manager
        /// is paused before it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            resizeTimer.Stop();
            resizeTimer.Tick -= resizeTimer_Tick;
            resizeTimer.Dispose();

            Manager.Paused = true;
            Manager.Dispose();

            if (contextMenu != null)
            {
                contextMenu.Dispose();
                contextMenu = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Print
        public Size PixelSize => ClientSize;

        /// <summary>
        /// Pending data is flushed before layout, and the manager draws at the print rectangle's
        /// size from the origin. The base scale is adapted to the value scale only when nothing is
        /// zoomed, so a zoom carries into the print. The background is filled before the manager
        /// prints.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);

            Manager.ProcessAllNewData();
            Manager.UsePrintResources = true;
            Manager.Bounds = new Rectangle(Point.Empty, printRect.Size);
            if (Manager.AbManager.UpdateTicksForMainCurve())
            {
                Manager.LayoutManager.DoLayout();
                if (!Manager.IsZoomed())
                    Manager.LayoutManager.AdaptOrbitBaseScaleToValueScale();

                Manager.Invalidate();
            }

            printGfx.FillRectangle(Manager.ResManager.ManagedBrush(Manager.Res.backColor, false),
                printRect);
            Manager.Print(printGfx, printRect);
        }

        /// <summary>
        /// The print command and its info are ignored; every command prints the whole chart.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect,
            PrintCommand printCommand, object[] printCommandInfo)
        {
            PrintTo(printGfx, printRect);
        }

        /// <summary>
        /// Turns print resources off and rebuilds layout, paint data and legend for the screen.
        /// </summary>
        protected override void PostPrint()
        {
            Manager.UsePrintResources = false;
            Manager.LayoutManager.DoLayout();
            Manager.CalcPaintData(null);
            Manager.Legend.Update();
        }

        #endregion

        #region Licensing

        /// <summary>
        /// Asks for a fixed license number only on PlrHost hosts; -1 is returned for all others.
        /// </summary>
        public int RequiredLicense
        {
            get
            {
                if (PlrHost)
                    return 148;
                return -1;
            }
        }

        /// <summary>
        /// When false, AdvanceTimeInternal and UpdateResults skip items that need a license.
        /// </summary>
        public bool Licensed { get; set; }

        public void GetChannelsForLicensing(List<string> channels)
        {
            GetChannels(channels);
        }

        public void RaiseBeginDrag()
        {
            BeginDrag?.Invoke(this, System.EventArgs.Empty);
        }

        public void RaiseEndDrag()
        {
            EndDrag?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Stops any key-repeat stepping when focus leaves, since the key-up that would stop it may
        /// never arrive here.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            Manager.StopKeyStepTimers();
            base.OnLeave(e);
        }

        /// <summary>
        /// The raw key code from the message is passed instead of keyData, so modifier bits are not
        /// part of what the manager sees.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (Manager.ProcessKeyDown((Keys)msg.WParam))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessKeyPreview(ref Message msg)
        {
            // A key release also stops the key-step timers after the manager handles it.
            if (msg.Msg == 0x101) // WM_KEYUP
            {
                Manager.ProcessKeyUp((Keys)msg.WParam);
                Manager.StopKeyStepTimers();
            }
            return base.ProcessKeyPreview(ref msg);
        }

        /// <summary>
        /// Applies one factor to both fonts and to every image and cursor item through a fresh
        /// settings snapshot, which is then applied as a whole.
        /// </summary>
        public void SetScaleFactor(float f)
        {
            var settings = Manager.CreateSettings();

            settings.resourceSettings.scaledFontLegend.Factor = f;
            settings.resourceSettings.scaledFontAxis.Factor = f;

            foreach (var s in settings.acSettings.ItemSettingsList.OfType<ItemImageSettings>())
                s.SetScaleFactor(f);
            foreach (var s in settings.acSettings.ItemSettingsList.OfType<ItemCursorSettings>())
                s.SetScaleFactor(f);

            Manager.ApplySettings(settings);
        }

        /// <summary>
        /// Undoes SetScaleFactor for the same fonts and item kinds.
        /// </summary>
        public void ResetScaleFactor()
        {
            var settings = Manager.CreateSettings();

            settings.resourceSettings.scaledFontLegend.ResetFactor();
            settings.resourceSettings.scaledFontAxis.ResetFactor();

            foreach (var s in settings.acSettings.ItemSettingsList.OfType<ItemImageSettings>())
                s.ResetScaleFactor();
            foreach (var s in settings.acSettings.ItemSettingsList.OfType<ItemCursorSettings>())
                s.ResetScaleFactor();

            Manager.ApplySettings(settings);
        }

        /// <summary>
        /// Routes the interface call to the base control's print method with the command unchanged.
        /// </summary>
        void IPrintableOffline.Print(Graphics printGfx, Rectangle printRect,
            PrintCommand printCommand, object[] printCommandInfo)
        {
            base.Print(printGfx, printRect, printCommand, printCommandInfo);
        }

        void IPrintable.Print(Graphics printGfx, Rectangle printRect)
        {
            base.Print(printGfx, printRect);
        }
    }
    #endregion
}
