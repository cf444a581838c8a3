/*
 * Base for the slave panels of the FFT view. It owns a gripper control, resource settings and
 * general settings, and ties them to the shared AllSlavesManager container. Settings travel as
 * snapshots: CreateSettings clones the current general and resource settings, a properties form or
 * LoadFromXml changes a snapshot, and ApplySettings pushes it back, showing or hiding the slave
 * through AllSlavesManager when visibility changes. Invalidation can be held back by bit-flag
 * pause reasons and is replayed once the last reason clears. During printing, Bounds and resource
 * settings switch to print variants and are restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Derived managers supply names, drawing, settings construction and property handling through
    /// the abstract members below; the rest of the class is shared state and plumbing.
    /// </summary>
    public abstract class SlaveManagerBase : IManager, IMouseWheelHandler
    {
        //state related stuff
        protected bool selected;
        protected bool collapsed;
        protected Guid slaveId;
        protected bool active;
        protected ResourceManager resourceManager;
        protected ResourceSettings resourceSettings;
        protected AllSlavesManager allSlavesManager;
        protected FFTView view;
        protected bool plrHost;
        /// <summary>
        /// Changed only through HiddenCommon, which subclasses can override to react to the change.
        /// </summary>
        protected bool bHidden;
        /// <summary>
        /// Pinned panel height; FixedSlaveHeightClick treats a value of 0 or less as not pinned.
        /// </summary>
        protected int forcedHeight;
        protected bool showFrame;

        protected SlaveGripper slaveGripper;


        protected Rectangle bounds;
        /// <summary>
        /// Used instead of bounds while AllSlavesManager is printing, so print layout leaves the
        /// screen layout untouched.
        /// </summary>
        protected Rectangle printBounds;

        protected SlaveGeneralSettings generalSettings;

        /// <summary>
        /// Pause reasons are single bits (1, 2, 4, 8) combined in pauseReason, and the slave counts
        /// as paused while any bit is set.
        /// </summary>
        public const int PauseForZooming = 0x0001;
        public const int PauseForMarkerMovement = 0x0001 << 1;
        public const int PauseForLetterZ = 0x0001 << 2;
        public const int PauseForScrolling = 0x0001 << 3;
        protected int pauseReason;
        /// <summary>
        /// Records an Invalidate call made while paused, so UnPause can repeat it once.
        /// </summary>
        protected bool invalidateAfterPause;

        public bool draggingDragLine;

        protected const int VerticalOffset = 2;

        /// <summary>
        /// Settings edited by the properties form; OnApplyProperties applies them.
        /// </summary>
        protected SlaveManagerSettingsBase PropSettingsForForm;

        //use for print purposes
        ResourceSettings resBackup;

        #region Abstract methods

        public abstract string GetSlaveDescription();
        /// <summary>
        /// Try to interpret the user input as a position change of a marker
        /// </summary>
        public abstract void HandleMouseWheel(int delta);
        public abstract bool IsVisible();
        public abstract string GetName();

        public abstract string GetDisplayName(bool bLocalized);

        /// <summary>
        /// Put something to display in the client area of the view when this plugin is about to be shown
        /// No drawing is possible
        /// </summary>
        public abstract void PrepareBeforeShowing();

        /// <summary>
        /// Removes all Dat data from the manager and remove calculated data
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Factories used by CreateSettings and by ConstructGeneralSettings(XmlNode); their results
        /// are filled in and handed on.
        /// </summary>
        protected abstract SlaveManagerSettingsBase ConstructManagerSettings();
        protected abstract SlaveGeneralSettings ConstructGeneralSettings();

        /// <summary>
        /// One of the managers has updated data.
        /// Recalc paintdata if necessary
        /// Invalidate if there are no brothers with new data
        /// </summary>
        public abstract void ManagerUpdated(ManagerUpdatedObject updatedObject, bool doNotInvalidate = false);

        public abstract void SourcePaintDataUpdated(List<Guid> ids, bool doNotInvalidate = false, bool calcPaintData = true, bool resetDynamicScaleSliders = true);
        /// <summary>
        /// Clears resetDynamicScaleSliders, use overload to be able to prevent this
        /// </summary>
        public abstract void SourcePaintDataUpdated();

        /// <summary>
        /// Probably only related to sourceManager
        /// Implementation of settings ancestor should take care of
        /// filling the generalSettings and return the parameter object settings
        /// The caller should clone or copy the data he needs from the returning
        /// object itself, the callee has dispose responsibility over the object
        /// </summary>
        public abstract SlaveManagerSettingsBase GetProperties(GenericViewProperties prop, IViewPreferencesNode parent, object propertyCaller, ManagerSettings managerSettings, ref IViewPreferencesNode nodeToSelect);

        public abstract void StopGettingProperties(GenericViewProperties prop);

        public abstract void ApplyPropertiesSettings(SlaveManagerSettingsBase newSettingsBase, SettingsActions actions);
        public abstract void AddOnShowPropertiesFromTableToContextMenu(ContextMenuStrip menu, Guid curveGuid);

        #region Drawing

        /// <summary>
        /// optimized for drawing on screen, member variable resources needs to be of correct type
        /// Use VisualizeSubControls to let the plugin update it's subcontrols when the bounds have changed
        /// </summary>
        public abstract void PrintTo(Graphics gfx);

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Each manager gets a new id here; LoadXmlSettingsHelp can later replace it with the
        /// stored one.
        /// </summary>
        protected SlaveManagerBase(FFTView view, AllSlavesManager allSlavesManager, bool plrHost)
        {
            slaveId = Guid.NewGuid();
            this.plrHost = plrHost;
            this.view = view;
            this.allSlavesManager = allSlavesManager;
            resourceManager = new ResourceManager();
            // Resource settings start from the registry values for the view's mode and the plrHost
            // flag.
            resourceSettings = ResourceSettings.LoadFromRegistry(view.Mode, plrHost);
            slaveGripper = new SlaveGripper(this);

            // The gripper joins the shared control at once even though active starts false; the
            // Active setter adds or removes it only when the state changes.
            allSlavesManager.AllSlavesControl.Controls.Add(slaveGripper);

            active = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Puts the gripper back into the shared control if it is missing and neither it nor the
        /// view is disposed, then releases the resource manager and the resource settings.
        /// </summary>
        public virtual void Dispose()
        {
            AddAllControlsToAllSlavesControl();
            resourceManager.Dispose();
            resourceSettings.Dispose();
        }

        public bool Visible => generalSettings.Visible;

        public Guid Id => slaveId;

        public SlaveGripper SlaveGripper => slaveGripper;

        public SlaveGeneralSettings GeneralSettings => generalSettings;

        public Color BackColor => resourceSettings.backColor;

        public AllSlavesManager AllSlavesManager => allSlavesManager;

        public ResourceManager ResourceManager => resourceManager;

        public ResourceSettings ResourceSettings => resourceSettings;

        public virtual AbManager AbManager => null;

        /// <summary>
        /// The whole FFT View in which this manager is placed
        /// </summary>
        public FFTView View => view;

        public virtual void OnMouseLeftView()
        {
        }

        /// <summary>
        /// This manager should display.
        /// It can still be that the bounds height = 0, in
        /// that case the manager is hidden because of lack of space,
        /// like when there are too many panels and the window too small
        /// </summary>
        public bool HasVisibleContent()
        {
            return generalSettings.Visible;
        }

        public virtual void VisualizeSubControls()
        {
            slaveGripper.Visible = true;
        }
        public bool IsSelected()
        {
            return selected;
        }
        public void SetSelected(bool selected)
        {
            this.selected = selected;
        }
        public bool IsCollapsed()
        {
            return collapsed;
        }
        public void SetCollapsed(bool value)
        {
            collapsed = value;
            // The view is asked to select a graph after every change, whatever the new value.
            view.TryToSelectOneGraph();
        }

        public Control.ControlCollection GetControls()
        {
            return AllSlavesManager.AllSlavesControl.Controls;
        }

        public bool Hidden
        {
            get => bHidden;
            set
            {
                HiddenCommon(value);
            }
        }

        protected virtual void HiddenCommon(bool value)
        {
            bHidden = value;
        }

        /// <summary>
        /// Going from inactive to active adds the gripper, and the reverse removes it.
        /// VisualizeSubControls runs on every assignment of true, even when the manager is already
        /// active.
        /// </summary>
        public virtual bool Active
        {
            get => active;
            set
            {
                if (active == false && value == true)
                {
                    AddAllControlsToAllSlavesControl();
                }
                else if (active == true && value == false)
                {
                    RemoveAllControlsFromAllSlavesControl();
                }

                if (value)
                {
                    VisualizeSubControls();
                }

                active = value;
            }
        }

        //  actually this function adds some things  to the allslavesmanager-control only
        //  it only gets hidden if their graph height is 0
        public virtual void AddAllControlsToAllSlavesControl()
        {
            // Guards against adding the gripper twice and against touching a disposed gripper or
            // view.
            if (!allSlavesManager.AllSlavesControl.Controls.Contains(slaveGripper) &&
                !slaveGripper.IsDisposed && !View.IsAlreadyDisposed())
            {
                allSlavesManager.AllSlavesControl.Controls.Add(slaveGripper);
            }
        }

        //  remove those things from the allslavesmanager-control
        public virtual void RemoveAllControlsFromAllSlavesControl()
        {
            if (allSlavesManager.AllSlavesControl.Controls.Contains(slaveGripper))
            {
                allSlavesManager.AllSlavesControl.Controls.Remove(slaveGripper);
            }
        }

        public int ForcedHeight
        {
            get => forcedHeight;
            set => forcedHeight = value;
        }

        /// <summary>
        /// Toggles pinning. With no forced height, the current height is pinned, so a 180-pixel
        /// panel gets ForcedHeight 180. Otherwise AllSlavesManager re-spaces this slave.
        /// </summary>
        public void FixedSlaveHeightClick(object sender, EventArgs e)
        {
            if (ForcedHeight <= 0)
            {
                ForcedHeight = Bounds.Height;
            }
            else
            {
                allSlavesManager.SpaceOneSlaveEqually(this);
            }
        }

        public void SpaceSlavesEquallyClick(object sender, EventArgs e)
        {
            allSlavesManager.SpaceSlavesEqually();
        }

        public virtual SlaveState State
        {
            get
            {
                // A new object is built on each read, so changing the returned state does not
                // affect the manager.
                return new SlaveState()
                {
                    Active = Active,
                    SlaveManager = this,
                    Collapsed = IsCollapsed()
                };
            }
        }

        /// <summary>
        /// The wrapping element is named by GetName, and LoadXmlSettings looks for a child with the
        /// same name, so GetName must return the same text when saving and loading.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(GetName());
            SaveToXmlHelp(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Subclasses add their own elements after these four; LoadXmlSettingsHelp reads
        /// ForcedHeight, Collapsed and id back.
        /// </summary>
        public virtual void SaveToXmlHelp(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "version", 1);
            XmlHelper.AddElement(xmlOut, "ForcedHeight", forcedHeight);
            XmlHelper.AddElement(xmlOut, "Collapsed", collapsed);
            XmlHelper.AddElement(xmlOut, "id", slaveId.ToString());
        }

         /// <summary>
         /// Takes a snapshot of the current settings, replaces its general settings with those read
         /// from the XML, and then applies it, so resource settings stay as the current clone. Any
         /// exception is logged, not thrown.
         /// </summary>
         public void LoadFromXml(XmlNode node)
        {
            try
            {
                SlaveManagerSettingsBase s = CreateSettings();

                int version = XmlHelper.LoadElementInt(node, "version", -1);

                Type managerType = GetType();
                LoadXmlSettings(node, s, managerType);

                ApplySettings(s);
            }
            catch (Exception e)
            {
                garroVik.Log(e);
            }
        }
        void LoadXmlSettings(XmlNode node, SlaveManagerSettingsBase s, Type managerType)
        {
            try
            {
                // Looks for a child element named by GetName under node. Only the first match is
                // read, and if there is none nothing changes.
                XmlNodeList list = node.SelectNodes("child::" + GetName());
                if (list.Count > 0)
                {
                    XmlNode slaveNode = list[0];
                    LoadXmlSettingsHelp(slaveNode, s, managerType);
                }
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Error in load xml settings: " + e.Message + " Stack trace = " + e.StackTrace);
            }
        }
        protected virtual void LoadXmlSettingsHelp(XmlNode slaveNode, SlaveManagerSettingsBase s, Type managerType)
        {
            ForcedHeight = XmlHelper.LoadElementInt(slaveNode, "ForcedHeight", 0);
            collapsed = XmlHelper.LoadElementBool(slaveNode, "Collapsed");
            // An id that fails to parse gets a fresh Guid, so the manager always ends up with an
            // id.
            if (Guid.TryParse(XmlHelper.LoadElementString(slaveNode, "id", Guid.Empty.ToString()), out Guid id))
            {
                slaveId = id;
            }
            else
            {
                slaveId = Guid.NewGuid();
            }

            // Builds default general settings through the abstract factory and loads them from
            // this slave element.
            s.generalSettings = ConstructGeneralSettings(slaveNode);
        }

        public bool GetShowFrame()
        {
            return showFrame;
        }

        public void SetShowFrame(bool showFrame)
        {
            bool oldShowFrame = this.showFrame;
            // Repaints only on a real change. The rectangle is grown by 5 pixels on each side so
            // it covers the 5-pixel frame that PaintFrame draws.
            this.showFrame = showFrame;
            if (oldShowFrame != showFrame)
            {
                var invalidateRect = Bounds;
                invalidateRect.Inflate(5, 5);
                allSlavesManager.OverlayWindow?.Invalidate(invalidateRect);
            }
        }

        protected SlaveGeneralSettings ConstructGeneralSettings(XmlNode node)
        {
            SlaveGeneralSettings s = ConstructGeneralSettings();
            s.LoadFromXml(node);
            return s;
        }

        public SlaveManagerSettingsBase CreateSettings()
        {
            SlaveManagerSettingsBase s = ConstructManagerSettings();
            CreateSettingsHelp(s);
            return s;
        }

        protected virtual void CreateSettingsHelp(SlaveManagerSettingsBase s)
        {
            // Clones so that edits to the snapshot leave the live settings alone until they are
            // applied.
            s.generalSettings = generalSettings.Clone();
            s.resourceSettings = resourceSettings.Clone();
        }

        public void ApplySettings(SlaveManagerSettingsBase newSettings)
        {
            // A fresh SettingsActions collects what the apply steps request, and PerformActions
            // acts on it afterwards.
            SettingsActions actions = new(false, false);
            ApplySettings(newSettings, actions);
            PerformActions(actions);
        }

        protected virtual void ApplySettings(SlaveManagerSettingsBase newSettings, SettingsActions actions)
        {
            // General settings are cloned on the way in, while resource settings are passed on as
            // they are.
            ApplyGeneral(newSettings.generalSettings.Clone(), actions);
            ApplyResources(newSettings.resourceSettings, actions);
        }

        public virtual void ApplyGeneral(SlaveGeneralSettings newSettings, SettingsActions actions)
        {
            var oldSettings = generalSettings;
            // The manager keeps its own clone, so later changes to the caller's object have no
            // effect.
            generalSettings = newSettings.Clone();

            // Only a change in visibility moves the slave: it is shown or hidden through
            // AllSlavesManager, and the view is flagged to redo the general layout.
            if (oldSettings.Visible != generalSettings.Visible)
            {
                if (generalSettings.Visible)
                {
                    allSlavesManager.ShowSlave(this, true, true, false);
                }
                else
                {
                    allSlavesManager.HideSlave(this, true, true);
                }

                allSlavesManager.View.DoGeneralLayoutForProperties = true;
            }

            if (oldSettings.ShowCollapseExpandIcon != generalSettings.ShowCollapseExpandIcon)
            {
                allSlavesManager.AllSlavesControl.Invalidate();
            }
        }

        protected virtual void UpdateGeneralSettingBasedOnMainWindow()
        {
        }

        protected virtual void ApplyResources(ResourceSettings newSettings, SettingsActions actions)
        {
            // Stores the given instance itself, not a copy, and clears the resource manager's
            // cached resources.
            resourceSettings = newSettings;
            resourceManager.Clear();
            resourceManager.AllowTransParant = newSettings.allowTransparant;
        }

        public virtual void PerformActions(SettingsActions actions)
        {
        }

        public int GetSlavePosition()
        {
            return allSlavesManager.GetSlavePosition(this);
        }

        /// <summary>
        /// The bounds of the whole manager, including title and
        /// the side for changing the position
        /// When printing this will be updated.
        /// </summary>
        public Rectangle Bounds
        {
            // While printing, reads and writes go to printBounds. Only screen bounds trigger
            // OnBoundsChanged, and only when the value really changes.
            get => allSlavesManager.Printing ? printBounds : bounds;
            set
            {
                if (allSlavesManager.Printing)
                {
                    printBounds = value;
                }
                else
                {
                    var oldValue = bounds;
                    bounds = value;
                    if (oldValue != value)
                    {
                        OnBoundsChanged(oldValue, value);
                    }
                }
            }
        }

        /// <summary>
        /// The bounds of the element in which the title is
        /// </summary>
        public Rectangle GripperBounds
        {
            get
            {
                // Empty when close buttons are off, while printing, or when grippers are hidden.
                // Otherwise it is the left strip of the bounds: bounds (10, 20, 300, 100) with
                // HeaderSize 24 give (10, 20, 24, 100), and a bounds width below HeaderSize limits
                // the strip to that width.
                if (!allSlavesManager.View.Manager.LayoutManager.ShowCloseButtons)
                {
                    return Rectangle.Empty;
                }
                if (!allSlavesManager.Printing && allSlavesManager.View.GetShowGrippers())
                {
                    Rectangle r = allSlavesManager.Printing ? printBounds : bounds;
                    int w = Math.Min(allSlavesManager.HeaderSize, r.Width);
                    return new Rectangle(r.X, r.Y, w, r.Height);
                }

                return Rectangle.Empty;
            }
        }

        public bool MouseIsInGripperRegion(Point mousePoint)
        {
            return GripperBounds.Contains(mousePoint);
        }

        public Rectangle CollapsIconBounds
        {
            get
            {
                // An empty rectangle when the icon is switched off, so hit tests against it never
                // match.
                if (!generalSettings.ShowCollapseExpandIcon)
                {
                    return Rectangle.Empty;
                }

                Point p = new(Bounds.Right, Bounds.Top);

                Size s;
                if (collapsed)
                {
                    s = AllSlavesManager.CollapsIconDown.Size;
                }
                else
                {
                    s = AllSlavesManager.CollapsIconLeft.Size;
                }

                // The icon is right-aligned in a slot CollapsIconSize wide that starts at the
                // right edge of Bounds. With Right 400, a slot width of 16 and an icon 12 wide, X
                // is 404. The collapsed and expanded icons may differ in size, which is why the
                // size is chosen above.
                return new Rectangle(p.X + AllSlavesManager.CollapsIconSize.Width - s.Width, p.Y, s.Width, s.Height);
            }
        }

        protected virtual void OnBoundsChanged(Rectangle oldValue, Rectangle newValue)
        {
            // Height 0 means the slave got no space, so its gripper leaves the shared control;
            // regaining height adds it back and repaints.
            if (newValue.Height == 0)
            {
                RemoveAllControlsFromAllSlavesControl();
            }
            else if (oldValue.Height == 0)
            {
                AddAllControlsToAllSlavesControl();
                Invalidate();
            }
        }

        public virtual void Invalidate()
        {
            // While paused, the request is only recorded, and UnPause repeats it later.
            if (!Paused)
            {
                slaveGripper?.Invalidate();
            }
            else
            {
                invalidateAfterPause = true;
            }
        }

        public bool Paused => pauseReason != 0;

        public virtual void Pause(int reasonForPause)
        {
            // The XOR sets the bit only because the check guards it, so calling Pause again with
            // the same single reason leaves the bit set.
            if (!IsPausedDueToReason(reasonForPause))
            {
                pauseReason ^= reasonForPause;
            }
        }

        public bool IsPausedDueToReason(int reasonForPause)
        {
            return (pauseReason & reasonForPause) == reasonForPause;
        }

        /// <summary>
        /// Clears one reason; only when the last one goes do UnPauseHelp and any held-back
        /// Invalidate run. After pausing for zooming (1) and scrolling (8), pauseReason is 9:
        /// UnPause(1) leaves 8, still paused, and UnPause(8) reaches 0 and resumes.
        /// </summary>
        public virtual void UnPause(int reasonForPause, bool doReqCalc)
        {
            if (IsPausedDueToReason(reasonForPause))
            {
                pauseReason ^= reasonForPause;
                if (!Paused)
                {
                    UnPauseHelp(doReqCalc);
                    if (invalidateAfterPause)
                    {
                        Invalidate();
                        invalidateAfterPause = false;
                    }
                }
            }
        }

        protected virtual void UnPauseHelp(bool doReqCalc)
        {
        }

        public bool IsDragging()
        {
            return draggingDragLine;
        }
        public virtual void DoLayout(System.Collections.Generic.HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
        {
            slaveGripper.DoLayout();
        }

        public void OnShowProperties(object sender, EventArgs e)
        {
            object propertyCaller = null;

            // The caller comes from a menu item's Tag, then from any tool strip item's Tag, and
            // falls back to this manager.
            ToolStripMenuItem tsMenu = sender as ToolStripMenuItem;
            if (tsMenu != null)
            {
                propertyCaller = tsMenu.Tag;
            }
            if (propertyCaller == null)
            {
                ToolStripItem tsItem = sender as ToolStripItem;
                if (tsItem != null)
                {
                    propertyCaller = tsItem.Tag;
                }
            }

            if (propertyCaller == null)
            {
                propertyCaller = this;
            }

            allSlavesManager.View.ShowProperties(null, propertyCaller);
        }

        public void OnApplyProperties(object sender, EventArgs e)
        {
            // Skips applying once the view is disposed or being disposed.
            if (view.DisposedOrDisposing())
            {
                return;
            }
            SettingsActions actions = new(false, false);
            ApplyPropertiesSettings(PropSettingsForForm, actions);
            PerformActions(actions);
            view.UpdateBtnManualScale();
        }

        protected virtual bool IsLocalPropertyCaller(object propertyCaller)
        {
            if (propertyCaller == this)
            {
                return true;
            }

            return false;
        }

        public void PaintFrame(Graphics gfx)
        {
            if (GetShowFrame())
            {
                Rectangle rect = Bounds;
                // The frame leaves out the header strip and is pulled in by 5 pixels at the right
                // and bottom: bounds (0, 0, 300, 100) with HeaderSize 24 draw (24, 0, 271, 95).
                rect.X += allSlavesManager.HeaderSize;
                rect.Width -= (allSlavesManager.HeaderSize + 5);
                rect.Height -= 5;
                gfx.DrawRectangle(ResourceManager.ManagedSpecialPen(Color.Black, 5, false), rect);
            }
        }

        public virtual bool UsePrintResources
        {
            // Switching on backs up a clone of the screen settings and changes the live ones in
            // place for printing. Switching off disposes the print variant and restores the
            // backup, and does nothing when there is no backup.
            set
            {
                if (value)
                {
                    resourceManager.Clear();
                    resBackup = resourceSettings.Clone();
                    resourceSettings.ApplyPrintSettings(view.GetPrintSettings());
                    resourceManager.AllowTransParant = resourceSettings.allowTransparant;
                }
                else
                {
                    if (resBackup != null)
                    {
                        resourceManager.Clear();
                        resourceSettings.Dispose();
                        resourceSettings = resBackup;
                        resourceManager.AllowTransParant = resourceSettings.allowTransparant;
                        resBackup = null;
                    }
                }
            }
        }

        public void Print(Graphics printGfx, Rectangle bounds)
        {
            // Print resources must be active before PrintTo draws, and PostPrint switches them
            // back.
            UsePrintResources = true;
            PrintTo(printGfx); //only here the size of the manager is being determined, so it must be performed before calling postPrint
            PostPrint();
        }

        public virtual void PostPrint()
        {
            UsePrintResources = false;
        }

        public CustomPrintControlChild GetPrintControl()
        {
            return AllSlavesManager.AllSlavesControl;
        }

        /// <summary>
        /// Called when a Key was pressed and no one else intended to do anything with it
        /// </summary>
        /// <returns>true if handled, false otherwise</returns>
        public virtual bool ProcessKeyUp(Keys keys)
        {
            // By default the key is reported as not handled.
            return false;
        }
        public virtual bool ProcessKeyDown(Keys keys)
        {
            return false;
        }

        #endregion
    }
}
