/*
 * Coordinates the panes shown stacked vertically inside one FFTView. It owns the spectrum and time
 * managers, creates the config display manager on first need, creates slice and scatter managers
 * on request, and tracks which of them are shown. allSlaves holds every manager in a master order,
 * ActiveSlaves holds the shown ones from top to bottom, and inActiveSlaves holds the rest. The
 * show and hide methods move managers between these collections and then ask the view for layout
 * and repaint. The Bounds setter stacks the shown managers, each with a height forced by dragging
 * a separator line or an equal share of the remaining space. The class also saves and restores
 * this arrangement as XML, forwards data, pause, selection and mouse events to the managers, and
 * handles drag-to-swap, collapse icons and printing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.FFT.LayoutControls;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using Size = System.Drawing.Size;
using XmlHelper = qualelia.View.Utility.XmlHelper;
using ViewMode = qualelia.View.FFT.FFTView.ViewMode;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Dispose must be called to release the managers, the drag timer, the overlay window manager
    /// and the scroll panel.
    /// </summary>
    public class AllSlavesManager : IDisposable
    {
        /// <summary>
        /// Master order of every manager known here, shown or not. It decides where a re-shown
        /// manager is reinserted into ActiveSlaves and is swapped together with ActiveSlaves when
        /// panes are dragged. It is also the set that Hidden, Pause, Reset, selection and GetSlave
        /// work on.
        /// </summary>
        private readonly List<SlaveManagerBase> allSlaves;
        /// <summary>
        /// Managers currently shown, in top-to-bottom order. The Bounds setter stacks them in this
        /// order, and the positions used by drag and drop are indexes into this list.
        /// </summary>
        public List<SlaveManagerBase> ActiveSlaves { get; }
        /// <summary>
        /// Managers that are not shown. The show and hide methods move a manager between this set
        /// and ActiveSlaves and set its Active flag to match; the Active setter forces every member
        /// of this set inactive.
        /// </summary>
        private readonly HashSet<SlaveManagerBase> inActiveSlaves; 
        /// <summary>
        /// Assigned only when AllSlavesControl gets a ManualScrollPanel as parent, so it is null
        /// until then; the uses in this class check for that.
        /// </summary>
        public ManualScrollPanel ScrollPanel { get; private set; }
        public AllSlavesControl AllSlavesControl { get; }
        public FFTView View { get; }
        private bool active; 
        protected bool usedWithoutMainWindow;
        protected bool hidden;
        /// <summary>
        /// While true, Bounds reads and writes printBounds instead of bounds, HeaderSize is 0,
        /// forced heights are scaled to the print rectangle and no width is reserved for the
        /// collapse icon. Print sets it and PostPrint clears it.
        /// </summary>
        public bool Printing { get; private set; }
        public OverlayWindow OverlayWindow { get; }
        private readonly OverlayWindowManager allSlavesOverlayWindowManager;
        /// <summary>
        /// Static, so all instances share these images and the icon size; each constructor call
        /// reloads them from the resources.
        /// </summary>
        public static Bitmap CollapsIconDown;
        public static Bitmap CollapsIconLeft;
        public static Size CollapsIconSize;
        /// <summary>
        /// Passed on to every SliceManager and ScatterManager created by AddSliceSlave and
        /// AddScatterSlave.
        /// </summary>
        public bool PlrHost;
        /// <summary>
        /// Screen layout rectangle; printBounds is its counterpart while Printing. During printing
        /// the ratio of their heights scales forced heights.
        /// </summary>
        private Rectangle bounds;
        private Rectangle printBounds;
        public const int SpaceBetweenSlavesPx = 4;
        /// <summary>
        /// True from a left press on a separator line until the next mouse up; while it is set,
        /// dragLineTimer keeps resizing slaveManagerOfLineThatIsDragged.
        /// </summary>
        public bool draggingDragLine;
        private SlaveManagerBase slaveManagerOfLineThatIsDragged;
        /// <summary>
        /// Cursor position of the last resize step, in AllSlavesControl client coordinates.
        /// </summary>
        private Point lastDragLocation;
        /// <summary>
        /// Left end of each shown manager's separator line, keyed by manager. It is rebuilt on
        /// every PaintInternalDraggingLines call and read by MouseOverDragLine, so hit tests use
        /// the layout of the last paint.
        /// </summary>
        private readonly Dictionary<SlaveManagerBase, Point> dragLinePointsLeft = new Dictionary<SlaveManagerBase, Point>();
        /// <summary>
        /// Ticks every 230 ms while a separator is held, and each tick recomputes the dragged
        /// manager's height from the current cursor position. It starts on a mouse press over a
        /// line and stops on mouse up.
        /// </summary>
        private readonly Timer dragLineTimer = new Timer();

        /// <summary>
        /// Includes collapsed managers, because collapsing does not remove a manager from
        /// ActiveSlaves.
        /// </summary>
        public int GetNumberOfActiveSlaves()
        {
            return ActiveSlaves.Count;
        }

        /// <summary>
        /// With includeCollapsedSlaves false, only expanded managers are counted; for example,
        /// three shown managers with one collapsed give 2.
        /// </summary>
        public int GetNumberOfActiveSlaves(bool includeCollapsedSlaves)
        {
            if (includeCollapsedSlaves)
            {
                return GetNumberOfActiveSlaves();
            }

            int count = 0;
            foreach (SlaveManagerBase slaveManagerBase in ActiveSlaves)
            {
                if (!slaveManagerBase.IsCollapsed())
                {
                    count++;
                }
            }

            return count;
        }


        /// <summary>
        /// The spectrum and time managers are always created, and each is marked active only if its
        /// graph or table is visible at creation. The config display manager is created here only
        /// when its general settings for the view mode say it is visible; it is then appended after
        /// them, so the initial order is spectrum, time, config display. The overlay window is
        /// created last because it needs AllSlavesControl and paints through
        /// PaintAllNecessaryFrames.
        /// </summary>
        public AllSlavesManager(FFTView view, CustomPrintControlBase scrollPanel, bool plrHost, bool usedWithoutMainWindow = false)
        {
            try // just to log if exception occurrs
            {
                PlrHost = plrHost;
                CollapsIconLeft = Resources.arrowLeft;
                CollapsIconDown = Resources.arrowDown;
                // The collapse icon area is a square of the larger image side; for example, a
                // 12×16 image gives 16×16.
                int c = Math.Max(CollapsIconDown.Height, CollapsIconDown.Width);
                CollapsIconSize = new Size(c, c);
                AllSlavesControl = new AllSlavesControl(this, scrollPanel);
                // ScrollPanel is not taken from the scrollPanel argument; this handler sets it
                // once the control's parent is a ManualScrollPanel.
                AllSlavesControl.ParentChanged += allSlavesControl_ParentChanged;

                this.usedWithoutMainWindow = usedWithoutMainWindow;
                View = view;

                SpectrumManager = new SpectrumManager(view, this, plrHost);
                TimeManager = new TimeManager(view, this, plrHost);

                SliceManagers = new List<SliceManager>();
                ScatterManagers = new List<ScatterManager>();

                allSlaves = new List<SlaveManagerBase>();
                allSlaves.Add(SpectrumManager);
                allSlaves.Add(TimeManager);

                ActiveSlaves = new List<SlaveManagerBase>();
                inActiveSlaves = new HashSet<SlaveManagerBase>();

                if (SpectrumManager.GraphVisible || SpectrumManager.TableVisible)
                {
                    ActiveSlaves.Add(SpectrumManager);
                }
                else
                {
                    inActiveSlaves.Add(SpectrumManager);
                }

                // Active mirrors membership in ActiveSlaves rather than reading the visibility
                // flags directly.
                SpectrumManager.Active = ActiveSlaves.Contains(SpectrumManager);

                if (TimeManager.GraphVisible || TimeManager.TableVisible)
                {
                    ActiveSlaves.Add(TimeManager);
                }
                else
                {
                    inActiveSlaves.Add(TimeManager);
                }

                TimeManager.Active = ActiveSlaves.Contains(TimeManager);

                ConfigDisplayGeneralSettings configDisplayGeneralSettings = new ConfigDisplayGeneralSettings(view.Mode);
                // InitConfigDisplayManager puts the new manager into inActiveSlaves, so it has to
                // be moved out again before it is made active.
                if (configDisplayGeneralSettings.Visible)
                {
                    InitConfigDisplayManager();
                    inActiveSlaves.Remove(ConfigDisplayManager);
                    ActiveSlaves.Add(ConfigDisplayManager);
                    ConfigDisplayManager.Active = true;
                }

                Printing = false;

                active = false;

                // 230 ms between resize steps while a separator line is held down; see
                // dragLineTimer_Tick.
                dragLineTimer.Interval = 230;
                dragLineTimer.Tick += dragLineTimer_Tick;

                allSlavesOverlayWindowManager = new OverlayWindowManager(AllSlavesControl);
                OverlayWindow = allSlavesOverlayWindowManager.CreateOverlayWindow(AllSlavesControl.ClientRectangle,
                    PaintAllNecessaryFrames, 100);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so a failed construction still reaches the
                // caller.
                garroVik.DebugFormat("AllSlavesManager constructor exception " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Any parent that is not a ManualScrollPanel is ignored and the previous ScrollPanel stays
        /// in place, including when the control is removed from its parent.
        /// </summary>
        private void allSlavesControl_ParentChanged(object sender, EventArgs e)
        {
            if (!(sender is AllSlavesControl allSlavesControl))
            {
                return;
            }

            if (!(allSlavesControl.Parent is ManualScrollPanel scrollPanel))
            {
                return;
            }

            ScrollPanel = scrollPanel;
        }

        /// <summary>
        /// Disposes, in this order, the fixed managers, every slice and scatter manager, and the
        /// config display manager if it was ever created. It then disposes the drag timer after
        /// unhooking its handler, the overlay window manager and the scroll panel. Managers already
        /// removed through RemoveSlave were disposed there and are no longer in these lists.
        /// </summary>
        public void Dispose()
        {
            SpectrumManager.Dispose();
            TimeManager.Dispose();

            foreach (var sliceManager in SliceManagers)
            {
                sliceManager.Dispose();
            }

            foreach (var scatterManager in ScatterManagers)
            {
                scatterManager.Dispose();
            }

            ConfigDisplayManager?.Dispose();

            dragLineTimer.Tick -= dragLineTimer_Tick;
            dragLineTimer.Dispose();

            allSlavesOverlayWindowManager.Dispose();

            ScrollPanel?.CustomDispose();
        }

        public bool IsLocked { get { return View.IsLocked(); } }

        /// <summary>
        /// Writes a Slave element holding each manager's own XML, followed by a SlavesInformation
        /// block that describes the arrangement. Shown managers are written first in display order,
        /// then the rest in allSlaves order. AllSlavesIndex is the position in that combined order,
        /// and ActiveSlaveIndex is written only for shown managers. Example: ActiveSlaves [time,
        /// spectrum] and allSlaves [spectrum, time, config] give time (0, active 0), spectrum (1,
        /// active 1) and config (2, no active index), with numberOfActiveSlaves 2 and
        /// numberOfSlaves 3.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Slave");

            var allSlavesOrdered = new List<SlaveManagerBase>(ActiveSlaves);
            // The predicate reads the list before AddRange appends anything, so each manager that
            // is not already shown is added exactly once.
            allSlavesOrdered.AddRange(allSlaves.FindAll(x =>
            {
                return !allSlavesOrdered.Contains(x);
            })); 

            foreach (SlaveManagerBase slaveManager in allSlavesOrdered)
            {
                slaveManager.SaveToXml(xmlOut);
            }

            xmlOut.WriteStartElement("SlavesInformation");

            XmlHelper.AddElement(xmlOut, "numberOfActiveSlaves", ActiveSlaves.Count);
            XmlHelper.AddElement(xmlOut, "numberOfSlaves", allSlaves.Count);

            for (int i = 0; i < allSlavesOrdered.Count; i++)
            {
                xmlOut.WriteStartElement("SomeSlave");
                // GetType().ToString() writes the namespace-qualified type name, which LoadFromXml
                // resolves again with Type.GetType.
                XmlHelper.AddElement(xmlOut, "Type", allSlavesOrdered[i].GetType().ToString());
                if (ActiveSlaves.Contains(allSlavesOrdered[i]))
                {
                    XmlHelper.AddElement(xmlOut, "ActiveSlaveIndex", ActiveSlaves.IndexOf(allSlavesOrdered[i]));
                }
                XmlHelper.AddElement(xmlOut, "AllSlavesIndex", i);
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Restores the arrangement written by SaveToXml and does nothing when the node has no
        /// Slave child. Each fixed manager loads its own settings first and slice and scatter
        /// managers are rebuilt from XML. The bookkeeping lists are then cleared and refilled from
        /// SlavesInformation. Any exception, including the consistency check further down, is
        /// logged by the outer catch and not rethrown.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            try
            {
                if (node.SelectNodes("child::Slave").Count > 0)
                {
                    XmlNode nodeNewStyle = node["Slave"];

                    SpectrumManager.LoadFromXml(nodeNewStyle);
                    TimeManager.LoadFromXml(nodeNewStyle);

                    // Called on the type before the instance may exist; the config display manager
                    // is created only when the XML carries data for it.
                    if (ConfigDisplayManager.HasLoadConfigDisplayManagers(nodeNewStyle))
                    {
                        InitConfigDisplayManager();
                        ConfigDisplayManager.LoadConfigDisplayManagersFromXml(nodeNewStyle);
                    }

                    List<SliceManager> sliceManagers = SliceManager.LoadAllSliceManagersFromXml(nodeNewStyle, this);
                    List<ScatterManager> scatterManagers = ScatterManager.LoadAllScatterManagersFromXml(nodeNewStyle, this);

                    // The lists are cleared only after all managers have loaded their XML, and are
                    // then rebuilt from SlavesInformation. If that block is missing or its counts
                    // are inconsistent, they stay empty and the check after the block throws.
                    SliceManagers.Clear();
                    ScatterManagers.Clear();

                    ActiveSlaves.Clear();
                    inActiveSlaves.Clear();
                    allSlaves.Clear();

                    try
                    {
                        XmlNodeList slaveGraphNodes = nodeNewStyle.SelectNodes("child::SlavesInformation");
                        if (slaveGraphNodes.Count > 0)
                        {
                            XmlNode slaveGraphNode = slaveGraphNodes[0];

                            int numberOfActiveSlaves =
                                XmlHelper.LoadElementInt(slaveGraphNode, "numberOfActiveSlaves", -1);
                            int numberOfSlaves = XmlHelper.LoadElementInt(slaveGraphNode, "numberOfSlaves", -1);

                            // Both counts must be present (the -1 default marks a missing one),
                            // and there cannot be more shown managers than managers in total;
                            // otherwise nothing is restored.
                            if (numberOfActiveSlaves >= 0 && numberOfSlaves >= 0 &&
                                numberOfActiveSlaves <= numberOfSlaves)
                            {
                                // These local arrays shadow the fields inside this block. They are
                                // filled by index and copied into the fields only after every
                                // entry has been read.
                                SlaveManagerBase[] activeSlaves = new SlaveManagerBase[numberOfActiveSlaves];
                                SlaveManagerBase[] allSlaves = new SlaveManagerBase[numberOfSlaves];

                                XmlNodeList nodeWithSlaveManagerTypes = slaveGraphNode.SelectNodes("child::SomeSlave");

                                // Slice and scatter entries are matched to the freshly loaded
                                // managers by order of appearance: the n-th SliceManager entry
                                // takes sliceManagers[n]. The index starts at -1 when there are
                                // none, so such entries are skipped.
                                int idxSliceManagers = sliceManagers.Count > 0 ? 0 : -1;
                                int idxScatterManagers = scatterManagers.Count > 0 ? 0 : -1;

                                foreach (XmlNode nodeWithSlaveManagerType in nodeWithSlaveManagerTypes)
                                {
                                    string slaveManagerType =
                                        XmlHelper.LoadElementString(nodeWithSlaveManagerType, "Type", "");
                                    int allSlavesIndex =
                                        XmlHelper.LoadElementInt(nodeWithSlaveManagerType, "AllSlavesIndex", -1);

                                    XmlNodeList activeSlaveIndexNodes =
                                        nodeWithSlaveManagerType.SelectNodes("child::ActiveSlaveIndex");
                                    // -1 means the entry has no ActiveSlaveIndex element, that is,
                                    // the manager was saved as not shown.
                                    int index = -1;
                                    if (activeSlaveIndexNodes.Count > 0)
                                    {
                                        index = XmlHelper.LoadElementInt(nodeWithSlaveManagerType, "ActiveSlaveIndex",
                                            -1);
                                    }

                                    // Entries whose type cannot be resolved, or whose
                                    // AllSlavesIndex is missing, are skipped.
                                    var type = Type.GetType(slaveManagerType);
                                    if (type != null && allSlavesIndex >= 0)
                                    {
                                        // create the slave manger corresponding to slaveManagerTypeString
                                        SlaveManagerBase slaveManager = null;
                                        // Spectrum, time and config display entries map to the
                                        // existing instances instead of creating new ones; a
                                        // config display entry maps to null if that manager was
                                        // never created.
                                        if (type.Equals(typeof(SpectrumManager)))
                                        {
                                            slaveManager = SpectrumManager;
                                        }
                                        else if (type.Equals(typeof(TimeManager)))
                                        {
                                            slaveManager = TimeManager;
                                        }
                                        else if (type.Equals(typeof(SliceManager)) && idxSliceManagers >= 0 &&
                                                 idxSliceManagers < sliceManagers.Count)
                                        {
                                            slaveManager = sliceManagers[idxSliceManagers];
                                            idxSliceManagers++;
                                        }
                                        else if (type.Equals(typeof(ScatterManager)) && idxScatterManagers >= 0 &&
                                                 idxScatterManagers < scatterManagers.Count)
                                        {
                                            slaveManager = scatterManagers[idxScatterManagers];
                                            idxScatterManagers++;
                                        }
                                        else if (type.Equals(typeof(ConfigDisplayManager)))
                                        {
                                            slaveManager = ConfigDisplayManager;
                                        }

                                        // set the slave managers in the corect places
                                        if (slaveManager != null && allSlavesIndex < allSlaves.Length)
                                        {
                                            allSlaves[allSlavesIndex] = slaveManager;

                                            if (index >= 0)
                                            {
                                                activeSlaves[index] = slaveManager;
                                                slaveManager.Active = true;
                                            }
                                            else
                                            {
                                                // Managers saved as not shown also get both
                                                // visibility flags cleared, so their flags agree
                                                // with being hidden.
                                                inActiveSlaves.Add(slaveManager);
                                                slaveManager.Active = false;
                                                if (slaveManager is SlaveGraphManager sgm)
                                                {
                                                    sgm.TableVisible = false;
                                                    sgm.GraphVisible = false;
                                                }
                                            }
                                        }
                                    }
                                }

                                // load all only it is correct
                                for (int i = 0; i < allSlaves.Length; i++)
                                {
                                    if (allSlaves[i] != null)
                                    {
                                        this.allSlaves.Add(allSlaves[i]);
                                    }
                                }

                                for (int i = 0; i < activeSlaves.Length; i++)
                                {
                                    ActiveSlaves.Add(activeSlaves[i]);
                                }
                                
                                // The typed lists are refilled with every loaded slice and scatter
                                // manager, including any that had no matching entry.
                                SliceManagers.AddRange(sliceManagers);
                                ScatterManagers.AddRange(scatterManagers);
                            }
                        }

                        // Here allSlaves is the field again; fewer than two restored managers is
                        // treated as a failed load.
                        if (allSlaves.Count < 2)
                        {
                            throw new Exception("Something went wrong when loading the all graphs manager from xml in the fft view: allSlaves.Count = " + allSlaves.Count);
                        }
                    }
                    catch (Exception e)
                    {
                        garroVik.DebugFormat("Exception message while loading xml " + e.Message +
                                              " Stack trace = " + e.StackTrace);
                        throw;
                    }

                    // The restored managers are activated only when the view itself is active; the
                    // Active setter then updates both the shown and the hidden managers.
                    if (View.IsActive())
                    {
                        Active = true;
                    }
                }
            }
            catch (Exception e)
            {
                garroVik.DebugFormat(e.StackTrace);
            }
        }

        /// <summary>
        /// Collects the State of each manager in allSlaves order; RecoverStatesAfterPrinting takes
        /// such a list to undo HideSlavesBeforPrinting.
        /// </summary>
        public List<SlaveStateBase> SlaveStates
        {
            get
            {
                var states = new List<SlaveStateBase>();
                foreach (SlaveManagerBase slaveManager in allSlaves)
                {
                    states.Add(slaveManager.State);
                }
                return states;
            }
        }

        public bool UsedWithoutMainWindow
        {
            get { return usedWithoutMainWindow; }
        }

        public SpectrumManager SpectrumManager { get; }
        public TimeManager TimeManager { get; }
        public ConfigDisplayManager ConfigDisplayManager { get; private set; }
        public List<SliceManager> SliceManagers { get; }
        public List<ScatterManager> ScatterManagers { get; }

        /// <summary>
        /// Linear search over allSlaves, so hidden managers are found as well; returns null when no
        /// id matches.
        /// </summary>
        public SlaveManagerBase GetSlave(Guid id)
        {
            foreach (var slave in allSlaves)
            {
                if (slave.Id == id)
                {
                    return slave;
                }
            }

            return null;
        }

        /// <summary>
        /// Setting this pushes the same value to every manager, shown or not.
        /// </summary>
        public bool Hidden
        {
            get { return hidden; }
            set 
            { 
                hidden = value;
                foreach (var s in allSlaves)
                {
                    s.Hidden = value;
                }
            }
        }

        public bool SpectrumSlaveIsActive()
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager is SpectrumManager)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports the graph flag only while the spectrum manager is in ActiveSlaves; a set flag on
        /// a hidden manager still gives false.
        /// </summary>
        public bool SpectrumSlaveGraphIsActive()
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager is SpectrumManager)
                {
                    return (slaveManager as SpectrumManager).GraphVisible;
                }
            }

            return false;
        }

        public bool SpectrumSlaveTableIsActive()
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager is SpectrumManager)
                {
                    return (slaveManager as SpectrumManager).TableVisible;
                }
            }

            return false;
        }

        public bool TimeSlaveIsActive()
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager is TimeManager)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same as the spectrum variant, for the time manager; TimeSlaveTableIsActive follows the
        /// same pattern for the table flag.
        /// </summary>
        public bool TimeSlaveGraphIsActive()
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager is TimeManager)
                {
                    return (slaveManager as SlaveGraphManager).GraphVisible;
                }
            }

            return false;
        }

        public bool TimeSlaveTableIsActive()
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager is TimeManager)
                {
                    return (slaveManager as SlaveGraphManager).TableVisible;
                }
            }

            return false;
        }

        /// <summary>
        /// False while the config display manager has not been created.
        /// </summary>
        public bool ConfigDisplaySlaveIsActive()
        {
            if (ConfigDisplayManager == null)
                return false;

            return ConfigDisplayManager.Active;
        }

        /// <summary>
        /// Inserts element into list right after its nearest predecessor in otherList that list
        /// already contains, or at the front when there is none. Example: otherList [spectrum,
        /// time, slice, config] and list [spectrum, config]. Inserting slice checks time (absent),
        /// then spectrum (index 0), and inserts at 1, giving [spectrum, slice, config]. If element
        /// is not in otherList, IndexOf gives -1, the loop does not run, and element goes first.
        /// </summary>
        private static void InsertInListBasedOnOrderingInOtherList(List<SlaveManagerBase> list,
            List<SlaveManagerBase> otherList, SlaveManagerBase element)
        {
            for (int i = otherList.IndexOf(element) - 1; i >= 0; i--)
            {
                if (list.Contains(otherList[i]))
                {
                    int idx = list.IndexOf(otherList[i]);
                    list.Insert(idx + 1, element);
                    return;
                }
            }

            list.Insert(0, element); // put it in first position (iterator variable i is -1 in this case)
        }

        /// <summary>
        /// Hides one manager for printing without any layout or repaint: it clears the visibility
        /// flags, moves the manager into inActiveSlaves and deactivates it.
        /// RecoverStatesAfterPrinting restores it from a state captured beforehand.
        /// </summary>
        public void HideSlaveBeforPrinting(SlaveManagerBase slvm)
        {
            if (slvm is SlaveGraphManager sgm)
            {
                sgm.GraphVisible = false;
                sgm.TableVisible = false;
            }

            if (ActiveSlaves.Contains(slvm))
            {
                ActiveSlaves.Remove(slvm);
            }

            if (!inActiveSlaves.Contains(slvm))
            {
                inActiveSlaves.Add(slvm);
            }

            slvm.Active = false;
        }

        /// <summary>
        /// The view's left width is reset once, before the managers are hidden.
        /// </summary>
        public void HideSlavesBeforPrinting(List<SlaveManagerBase> slaveManagers)
        {
            View.ResetLeftWidth();

            foreach (SlaveManagerBase slvm in slaveManagers)
            {
                HideSlaveBeforPrinting(slvm);
            }
        }

        /// <summary>
        /// Restores Active and the collapse state, and for graph managers with a SlaveState also
        /// the table and graph flags, then puts each manager back into the matching list. A manager
        /// that becomes active is reinserted by its allSlaves position, so it returns to its old
        /// place. No layout or repaint is requested here.
        /// </summary>
        public void RecoverStatesAfterPrinting(List<SlaveStateBase> slaveStates)
        {
            foreach (SlaveStateBase state in slaveStates)
            {
                SlaveManagerBase slvm = state.SlaveManager;

                slvm.Active = state.Active;
                slvm.SetCollapsed(state.Collapsed);

                if (slvm is SlaveGraphManager sgm && state is SlaveState ssb)
                {
                    sgm.TableVisible = ssb.TableVisible;
                    sgm.GraphVisible = ssb.GraphVisible;
                }

                if (slvm.Active)
                {
                    if (!ActiveSlaves.Contains(slvm))
                    {
                        InsertInListBasedOnOrderingInOtherList(ActiveSlaves, allSlaves, slvm);
                    }

                    if (inActiveSlaves.Contains(slvm))
                    {
                        inActiveSlaves.Remove(slvm);
                    }
                }
                else
                {
                    if (ActiveSlaves.Contains(slvm))
                    {
                        ActiveSlaves.Remove(slvm);
                    }

                    if (!inActiveSlaves.Contains(slvm))
                    {
                        inActiveSlaves.Add(slvm);
                    }
                }
            }
        }

        /// <summary>
        /// Only expands collapsed managers and records nothing; RecoverStatesAfterPrinting sets the
        /// collapse state back from the saved states.
        /// </summary>
        public void UncollapseSlavesBeforePrinting(List<SlaveManagerBase> slaveManagers)
        {
            foreach (SlaveManagerBase slvm in slaveManagers)
            {
                if (slvm.IsCollapsed())
                {
                    slvm.SetCollapsed(false);
                }
            }
        }

        /// <summary>
        /// Common path for showing any manager. Graph managers are prepared first. The manager is
        /// then inserted into ActiveSlaves by its allSlaves position (skipped if it is already
        /// there), marked active and removed from inActiveSlaves. An empty graph manager can
        /// receive the view's first curve, and then the manager is updated and lays itself out.
        /// </summary>
        public void ShowSlave(SlaveManagerBase slaveManager, bool doNotInvalidate, bool doNotLayout,
            bool loadMinimumOneSignal)
        {
            if (slaveManager is SlaveGraphManager sgm)
            {
                sgm.PrepareBeforeShowing();
            }

            if (!ActiveSlaves.Contains(slaveManager))
            {
                InsertInListBasedOnOrderingInOtherList(ActiveSlaves, allSlaves, slaveManager);
            }

            slaveManager.Active = true;
            if (inActiveSlaves.Contains(slaveManager))
            {
                inActiveSlaves.Remove(slaveManager);
            }

            if (loadMinimumOneSignal && slaveManager is SlaveGraphManager sgm1)
            {
                LoadOneSignalAtMinimumInSlave(sgm1);
            }

            // The manager update and its own layout run even when doNotLayout is set; only the
            // view-wide layout and repaint below are optional.
            slaveManager.ManagerUpdated(new ManagerUpdatedObject(true), true);
            slaveManager.DoLayout(null);

            if (!doNotLayout)
            {
                View.DoLayout();
            }

            if (!doNotInvalidate)
            {
                View.FullInvalidate();
            }
        }

        /// <summary>
        /// Does nothing if the spectrum graph is already shown. When the manager was hidden, its
        /// table flag is cleared so only the graph appears; when the table was already shown, the
        /// graph is added next to it.
        /// </summary>
        public void ShowSpectrumSlaveGraph(bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!SpectrumSlaveGraphIsActive())
            {
                SpectrumManager.GraphVisible = true;
                if (!SpectrumManager.Active)
                {
                    SpectrumManager.TableVisible = false;
                }

                ShowSlave(SpectrumManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Mirror of ShowSpectrumSlaveGraph: a hidden manager comes back with the table only, while
        /// a shown graph keeps its place next to the new table.
        /// </summary>
        public void ShowSpectrumSlaveTable(bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!SpectrumSlaveTableIsActive())
            {
                SpectrumManager.TableVisible = true;
                if (!SpectrumManager.Active)
                {
                    SpectrumManager.GraphVisible = false;
                }

                ShowSlave(SpectrumManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Hides the spectrum manager completely: both flags off, moved into inActiveSlaves and
        /// deactivated. Unlike ShowSlave, it repaints with View.Invalidate(true) instead of
        /// FullInvalidate.
        /// </summary>
        public void HideSpectrumSlave(bool doNotInvalidate = false, bool doNotLayout = false)
        {
            View.ResetLeftWidth();
            SpectrumManager.GraphVisible = false;
            SpectrumManager.TableVisible = false;

            if (ActiveSlaves.Contains(SpectrumManager))
            {
                ActiveSlaves.Remove(SpectrumManager);
            }

            if (!inActiveSlaves.Contains(SpectrumManager))
            {
                inActiveSlaves.Add(SpectrumManager);
            }

            SpectrumManager.Active = false;

            if (!doNotLayout)
            {
                View.DoLayout();
            }

            if (!doNotInvalidate)
            {
                View.Invalidate(true);
            }
        }

        /// <summary>
        /// If the table is still shown, only the graph flag is cleared and the manager stays
        /// active; otherwise nothing of it would remain visible, so the whole manager is hidden.
        /// </summary>
        public void HideSpectrumSlaveGraph()
        {
            View.ResetLeftWidth();

            if (SpectrumSlaveTableIsActive())
            {
                SpectrumManager.GraphVisible = false;
                View.DoLayout();
                View.Invalidate(true);
            }
            else
            {
                HideSpectrumSlave();
            }
        }

        /// <summary>
        /// Mirror of HideSpectrumSlaveGraph: with the graph still shown only the table goes,
        /// otherwise the whole manager is hidden.
        /// </summary>
        public void HideSpectrumSlaveTable()
        {
            View.ResetLeftWidth();

            if (SpectrumSlaveGraphIsActive())
            {
                SpectrumManager.TableVisible = false;
                View.DoLayout();
                View.Invalidate(true);
            }
            else
            {
                HideSpectrumSlave();
            }
        }

        /// <summary>
        /// Shows the time manager with whatever graph and table flags it already has; no flag is
        /// changed here.
        /// </summary>
        public void ShowTimeSlave(bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!TimeSlaveIsActive())
            {
                ShowSlave(TimeManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Time counterpart of ShowSpectrumSlaveGraph, with the same handling of the table flag for
        /// a hidden manager.
        /// </summary>
        public void ShowTimeSlaveGraph(bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!TimeSlaveGraphIsActive())
            {
                TimeManager.GraphVisible = true;
                if (!TimeManager.Active)
                {
                    TimeManager.TableVisible = false;
                }

                ShowSlave(TimeManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Time counterpart of ShowSpectrumSlaveTable.
        /// </summary>
        public void ShowTimeSlaveTable(bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!TimeSlaveTableIsActive())
            {
                TimeManager.TableVisible = true;
                if (!TimeManager.Active)
                {
                    TimeManager.GraphVisible = false;
                }

                ShowSlave(TimeManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Time counterpart of HideSpectrumSlave, with the same repaint through
        /// View.Invalidate(true).
        /// </summary>
        public void HideTimeSlave(bool doNotInvalidate = false, bool doNotLayout = false)
        {
            View.ResetLeftWidth();
            TimeManager.GraphVisible = false;
            TimeManager.TableVisible = false;

            if (ActiveSlaves.Contains(TimeManager))
            {
                ActiveSlaves.Remove(TimeManager);
            }

            if (!inActiveSlaves.Contains(TimeManager))
            {
                inActiveSlaves.Add(TimeManager);
            }

            TimeManager.Active = false;

            if (!doNotLayout)
            {
                View.DoLayout();
            }

            if (!doNotInvalidate)
            {
                View.Invalidate(true);
            }
        }

        /// <summary>
        /// Time counterpart of HideSpectrumSlaveGraph; HideTimeSlaveTable mirrors it for the table.
        /// </summary>
        public void HideTimeSlaveGraph()
        {
            View.ResetLeftWidth();

            if (TimeSlaveTableIsActive())
            {
                TimeManager.GraphVisible = false;
                View.DoLayout();
                View.Invalidate(true);
            }
            else
            {
                HideTimeSlave();
            }
        }

        public void HideTimeSlaveTable()
        {
            View.ResetLeftWidth();

            if (TimeSlaveGraphIsActive())
            {
                TimeManager.TableVisible = false;
                View.DoLayout();
                View.Invalidate(true);
            }
            else
            {
                HideTimeSlave();
            }
        }

        /// <summary>
        /// Resolves the id through GetSlave and returns silently unless it names a SliceManager.
        /// </summary>
        public void ShowSliceSlave(Guid guid, bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!(GetSlave(guid) is SlaveGraphManager _sliceManager) || !(_sliceManager is SliceManager))
            {
                return;
            }

            ShowSliceSlave(_sliceManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
        }

        /// <summary>
        /// A SliceManager already in ActiveSlaves is left alone. Otherwise its graph is switched on
        /// and its paint data is refreshed for all curve ids of the view before ShowSlave inserts
        /// and activates it.
        /// </summary>
        public void ShowSliceSlave(SlaveGraphManager slvm, bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (slvm == null || !(slvm is SliceManager))
            {
                return;
            }

            if (!ActiveSlaves.Contains(slvm))
            {
                slvm.GraphVisible = true;
                slvm.SourcePaintDataUpdated(View.GetCurveIds(), false, true, true);

                ShowSlave(slvm, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Resolves the id like ShowSliceSlave and returns silently unless it names a SliceManager.
        /// </summary>
        public void HideSliceSlave(Guid guid, bool doNotInvalidate = false, bool doNotLayout = false)
        {
            if (!(GetSlave(guid) is SlaveGraphManager _sliceManager) || !(_sliceManager is SliceManager))
            {
                return;
            }

            HideSliceSlave(_sliceManager, doNotInvalidate, doNotLayout);
        }

        /// <summary>
        /// The manager stays in allSlaves and SliceManagers, so ShowSliceSlave can bring it back;
        /// RemoveSlave is what deletes one.
        /// </summary>
        public void HideSliceSlave(SlaveGraphManager slvm, bool doNotInvalidate = false, bool doNotLayout = false)
        {
            View.ResetLeftWidth();
            slvm.GraphVisible = false;
            slvm.TableVisible = false;

            if (ActiveSlaves.Contains(slvm))
            {
                ActiveSlaves.Remove(slvm);
            }

            if (!inActiveSlaves.Contains(slvm))
            {
                inActiveSlaves.Add(slvm);
            }

            slvm.Active = false;


            if (!doNotLayout)
            {
                View.DoLayout();
            }

            if (!doNotInvalidate)
            {
                View.Invalidate(true);
            }
        }

        /// <summary>
        /// Scatter counterpart of ShowSliceSlave(Guid).
        /// </summary>
        public void ShowScatterSlave(Guid guid, bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!(GetSlave(guid) is SlaveGraphManager _scatterManager) || !(_scatterManager is ScatterManager))
            {
                return;
            }

            ShowScatterSlave(_scatterManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
        }

        /// <summary>
        /// Scatter counterpart of ShowSliceSlave: a shown manager is left alone, otherwise its
        /// graph is switched on and refreshed for all view curves before ShowSlave.
        /// </summary>
        public void ShowScatterSlave(SlaveGraphManager slvm, bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (slvm == null || !(slvm is ScatterManager))
            {
                return;
            }

            if (!ActiveSlaves.Contains(slvm))
            {
                slvm.GraphVisible = true;
                slvm.SourcePaintDataUpdated(View.GetCurveIds(), false, true, true);

                ShowSlave(slvm, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }
        }

        /// <summary>
        /// Scatter counterpart of HideSliceSlave(Guid).
        /// </summary>
        public void HideScatterSlave(Guid guid, bool doNotInvalidate = false, bool doNotLayout = false)
        {
            if (!(GetSlave(guid) is SlaveGraphManager _scatterManager) || !(_scatterManager is ScatterManager))
            {
                return;
            }

            HideScatterSlave(_scatterManager, doNotInvalidate, doNotLayout);
        }

        /// <summary>
        /// Scatter counterpart of HideSliceSlave; the manager remains in allSlaves and
        /// ScatterManagers.
        /// </summary>
        public void HideScatterSlave(SlaveGraphManager slvm, bool doNotInvalidate = false, bool doNotLayout = false)
        {
            View.ResetLeftWidth();

            slvm.GraphVisible = false;
            slvm.TableVisible = false;

            if (ActiveSlaves.Contains(slvm))
            {
                ActiveSlaves.Remove(slvm);
            }

            if (!inActiveSlaves.Contains(slvm))
            {
                inActiveSlaves.Add(slvm);
            }

            slvm.Active = false;

            if (!doNotLayout)
            {
                View.DoLayout();
            }

            if (!doNotInvalidate)
            {
                View.Invalidate(true);
            }
        }

        /// <summary>
        /// Creates the config display manager at most once. The new manager goes to the end of
        /// allSlaves and into inActiveSlaves, so callers still have to move it into ActiveSlaves to
        /// show it.
        /// </summary>
        private void InitConfigDisplayManager()
        {
            if (ConfigDisplayManager == null)
            {
                ConfigDisplayManager = new ConfigDisplayManager(View, this, View.Plr);
                allSlaves.Add(ConfigDisplayManager);
                inActiveSlaves.Add(ConfigDisplayManager);
            }
        }

        /// <summary>
        /// Returns the manager whether or not it was shown before; when it is already active,
        /// nothing else happens.
        /// </summary>
        public ConfigDisplayManager ShowConfigDisplaySlave(bool doNotInvalidate = false, bool doNotLayout = false,
            bool loadMinimumOneSignal = true)
        {
            if (!ConfigDisplaySlaveIsActive())
            {
                InitConfigDisplayManager();
                ConfigDisplayManager.SetVisible(true);
                ShowSlave(ConfigDisplayManager, doNotInvalidate, doNotLayout, loadMinimumOneSignal);
            }

            return ConfigDisplayManager;
        }

        /// <summary>
        /// Does nothing before the manager exists. Visibility is switched off through SetVisible
        /// rather than through graph and table flags, and unlike the other hide methods the view's
        /// left width is not reset.
        /// </summary>
        public void HideConfigDisplaySlave(bool doNotInvalidate = false, bool doNotLayout = false)
        {
            if (ConfigDisplayManager == null)
            {
                return;
            }

            if (ActiveSlaves.Contains(ConfigDisplayManager))
            {
                ActiveSlaves.Remove(ConfigDisplayManager);
            }

            if (!inActiveSlaves.Contains(ConfigDisplayManager))
            {
                inActiveSlaves.Add(ConfigDisplayManager);
            }

            ConfigDisplayManager.SetVisible(false);
            ConfigDisplayManager.Active = false;

            if (!doNotLayout)
            {
                View.DoLayout();
            }

            if (!doNotInvalidate)
            {
                View.Invalidate(true);
            }
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so an instance of a subclass of these types
        /// matches no branch and is left as it is.
        /// </summary>
        public void HideSlave(SlaveManagerBase slaveManager, bool doNotInvalidate = false, bool doNotLayout = false)
        {
            if (slaveManager.GetType() == typeof(SpectrumManager))
            {
                HideSpectrumSlave(doNotInvalidate, doNotLayout);
            }
            else if (slaveManager.GetType() == typeof(TimeManager))
            {
                HideTimeSlave(doNotInvalidate, doNotLayout);
            }
            else if (slaveManager.GetType() == typeof(ConfigDisplayManager))
            {
                HideConfigDisplaySlave(doNotInvalidate, doNotLayout);
            }
            else if (slaveManager.GetType() == typeof(SliceManager))
            {
                HideSliceSlave(slaveManager as SlaveGraphManager, doNotInvalidate, doNotLayout);
            }
            else if (slaveManager.GetType() == typeof(ScatterManager))
            {
                HideScatterSlave(slaveManager as SlaveGraphManager, doNotInvalidate, doNotLayout);
            }
        }

        /// <summary>
        /// Acts only when the manager has no curves: the view's first curve id, if the view has
        /// any, is added so the newly shown graph has content. Guid.Empty marks that no id was
        /// found.
        /// </summary>
        protected void LoadOneSignalAtMinimumInSlave(SlaveGraphManager slaveManager)
        {
            if (slaveManager.AcManager.Curves.Count == 0)
            {
                Guid id = Guid.Empty;
                if (slaveManager.AcManager.Curves.Count > 0)
                {
                    id = slaveManager.AcManager.Curves[0].GetCurveId();
                }else
                {
                    List<Guid> curveIds = View.GetCurveIds();
                    if (curveIds.Count > 0)
                    {
                        id = curveIds[0];
                    }
                }

                if (Guid.Empty != id)
                {
                    slaveManager.AddCurve(id);
                }
            }
        }

        /// <summary>
        /// -1 when the manager is not shown; otherwise its index counted from the top.
        /// </summary>
        public int GetSlavePosition(SlaveManagerBase slvm)
        {
            if (ActiveSlaves.Contains(slvm))
            {
                return ActiveSlaves.IndexOf(slvm);
            }
            return -1;
        }

        /// <summary>
        /// Closing goes through the matching hide method, chosen by reference for the fixed
        /// managers and by type for slice and scatter managers. The graph flags are then cleared
        /// once more, the view makes sure something is still visualized, and it tries to select a
        /// graph.
        /// </summary>
        public void CloseSlave(SlaveManagerBase slaveManagerBase)
        {
            if (slaveManagerBase == TimeManager)
            {
                HideTimeSlave();
            }
            else if (slaveManagerBase == SpectrumManager)
            {
                HideSpectrumSlave();
            }
            else if (slaveManagerBase == ConfigDisplayManager)
            {
                HideConfigDisplaySlave();
            }
            else if (slaveManagerBase is SliceManager sm)
            {
                HideSliceSlave(sm);
            }
            else if (slaveManagerBase is ScatterManager _sm)
            {
                HideScatterSlave(_sm);
            }

            if (slaveManagerBase is SlaveGraphManager sgm)
            {
                sgm.TableVisible = false;
                sgm.GraphVisible = false;
            }

            View.BeSureAtLeastSomethingIsVisualized();
            
            View.TryToSelectOneGraph();
        }

        /// <summary>
        /// Creates a slice manager, registers it in SliceManagers and allSlaves, and appends it as
        /// active at the bottom of ActiveSlaves. The marker id (Guid.Empty without a marker
        /// definition) and the harmonic go into its general settings, which are applied through a
        /// fresh settings object from CreateSettings. It then receives the view's first curve if it
        /// is empty, is updated, and computes paint data for its own curves. Finally the view is
        /// laid out and fully repainted.
        /// </summary>
        public SliceManager AddSliceSlave(MarkerDefinition md, int harmonic)
        {
            SliceManager slvm = new SliceManager(View, this, PlrHost);
            SliceManagers.Add(slvm);
            allSlaves.Add(slvm);

            ActiveSlaves.Add(slvm);
            slvm.Active = true;

            // The general settings are edited in place and then wrapped in the new settings
            // object, so ApplySettings receives the marker fields.
            var generalSettings = slvm.GeneralSettings as SliceSlaveGeneralSettings;

            generalSettings.MarkerId = md != null ? md.Id : Guid.Empty;
            generalSettings.MarkerHarmonic = harmonic;

            SlaveGraphManagerSettings settings = (SlaveGraphManagerSettings)slvm.CreateSettings();
            settings.generalSettings = generalSettings;
            slvm.ApplySettings(settings);

            LoadOneSignalAtMinimumInSlave(slvm);

            slvm.ManagerUpdated(new ManagerUpdatedObject(true), true);
            slvm.SourcePaintDataUpdated(slvm.AcManager.GetAllCurveIds(), true, false, true);

            View.DoLayout();
            View.FullInvalidate();

            return slvm;
        }

        /// <summary>
        /// Same sequence as AddSliceSlave, for a scatter manager with ScatterSlaveGeneralSettings.
        /// </summary>
        public ScatterManager AddScatterSlave(MarkerDefinition md, int harmonic)
        {
            ScatterManager slvm = new ScatterManager(View, this, PlrHost);
            ScatterManagers.Add(slvm);
            allSlaves.Add(slvm);

            ActiveSlaves.Add(slvm);
            slvm.Active = true;

            var generalSettings = slvm.GeneralSettings as ScatterSlaveGeneralSettings;

            generalSettings.MarkerId = md != null ? md.Id : Guid.Empty;
            generalSettings.MarkerHarmonic = harmonic;

            SlaveGraphManagerSettings settings = (SlaveGraphManagerSettings)slvm.CreateSettings();
            settings.generalSettings = generalSettings;
            slvm.ApplySettings(settings);

            LoadOneSignalAtMinimumInSlave(slvm);

            slvm.ManagerUpdated(new ManagerUpdatedObject(true), true);
            slvm.SourcePaintDataUpdated(slvm.AcManager.GetAllCurveIds(), true, false, true);

            View.DoLayout();
            View.FullInvalidate();

            return slvm;
        }

        /// <summary>
        /// Removes a slice or scatter manager for good: it is taken out of its typed list,
        /// allSlaves, and whichever of ActiveSlaves or inActiveSlaves holds it, and is then
        /// disposed. Passing null does nothing.
        /// </summary>
        public void RemoveSlave(SlaveGraphManager slaveManager)
        {
            if (slaveManager == null)
            {
                return;
            }

            if (SliceManagers.Contains(slaveManager))
            {
                SliceManagers.Remove(slaveManager as SliceManager);
            }

            if (ScatterManagers.Contains(slaveManager))
            {
                ScatterManagers.Remove(slaveManager as ScatterManager);
            }

            allSlaves.Remove(slaveManager);

            if (ActiveSlaves.Contains(slaveManager))
            {
                ActiveSlaves.Remove(slaveManager);
            }
            else if(inActiveSlaves.Contains(slaveManager))
            {
                inActiveSlaves.Remove(slaveManager);
            }

            // The manager's controls are attached to AllSlavesControl before Dispose runs and
            // detached afterwards.
            slaveManager.AddAllControlsToAllSlavesControl();
            slaveManager.Dispose();
            slaveManager.RemoveAllControlsFromAllSlavesControl();

            View.DoLayout();
            View.FullInvalidate();
        }

        /// <summary>
        /// 15 px on screen and 0 while printing.
        /// </summary>
        public int HeaderSize
        {
            get
            {
                return Printing ? 0 : 15;
            }
        }

        public bool MouseIsInGripperRegion(Point mousePoint)
        {
            foreach (SlaveManagerBase slaveManager in ActiveSlaves)
            {
                if (slaveManager.MouseIsInGripperRegion(mousePoint))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Setting lays out every shown manager from top to bottom inside value. Collapsed managers
        /// get a zero-height rectangle and take only CollapsIconSize.Height of vertical space. Each
        /// other manager takes its ForcedHeight, or the equal share from GetRequiredSize, with a 2
        /// px margin above and below inside that height. On screen the collapse icon width is left
        /// free on the right, as is the vertical scroll bar width while the bar is shown.
        /// </summary>
        public Rectangle Bounds
        {
            get { return Printing ? printBounds : bounds; }
            set
            {
                if (Printing)
                {
                    printBounds = value;
                }
                else
                {
                    bounds = value;
                    if (OverlayWindow != null)
                    {
                        OverlayWindow.Bounds = AllSlavesControl.ClientRectangle;
                    }
                }

                // The rectangle is stored even when empty, but no layout runs for a zero width or
                // height, or before the scroll panel is known.
                if (value.Width == 0 || value.Height == 0)
                {
                    return;
                }

                if (ScrollPanel == null)
                {
                    return;
                }

                ScrollPanel.DoLayout();

                // set the bounds fo the slaves
                int activeSlaveCount = GetNumberOfActiveSlaves();
                int yTop = value.Y;
                int width = value.Width;
                if (ScrollPanel.VerticalScrollBarVisble)
                {
                    width = Math.Max(0, width - ScrollPanel.VerticalScrollBarWidth);
                }

                // Example: a width of 500 with a 17 px scroll bar and a 16 px icon leaves 467 px
                // for each manager.
                if (!Printing)
                {
                    width -= CollapsIconSize.Width;
                }



                for (int i = 0; i < activeSlaveCount; i++)
                {
                    SlaveManagerBase slvm = ActiveSlaves[i];

                    if (slvm.IsCollapsed())
                    {
                        // A collapsed manager keeps a zero-height rectangle at the current top;
                        // the row it occupies is as tall as the collapse icon.
                        ActiveSlaves[i].Bounds = new Rectangle(new Point(value.X, yTop), new Size(width, 0));
                        yTop = yTop + CollapsIconSize.Height;
                    }
                    else
                    {
                        int height;

                        if (slvm.ForcedHeight > 0)
                        {
                            height = slvm.ForcedHeight;
                            // When printing, forced heights are scaled by the ratio of print
                            // height to screen height. For example, 200 px forced with a 400 px
                            // screen and an 800 px print rectangle becomes 400 px; without a
                            // screen height yet, the value is used unscaled.
                            if (Printing && bounds.Height > 0)
                            {
                                height = height * printBounds.Height / bounds.Height;
                            }
                        }
                        else
                        {
                            // Only the out value is used: the height each expanded manager without
                            // a forced height receives.
                            GetRequiredSize(new Size(value.Width, value.Height), out height);
                        }

                        // Trace: a height of 200 at yTop 0 places the manager at y 2 with height
                        // 196 and moves yTop to 200. That leaves a 4 px gap before the next
                        // manager, where the separator line is painted.
                        int graphHeight = height - 4;

                        yTop = yTop + 2;
                        Rectangle r = new Rectangle(new Point(value.X, yTop),
                            new Size(width, graphHeight));
                        yTop += graphHeight + 2;
                        ActiveSlaves[i].Bounds = r;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every ForcedHeight so all managers share the height equally again; the relayout
        /// runs only if at least one had been set.
        /// </summary>
        public void SpaceSlavesEqually()
        {
            bool somethingWasSet = false;
            foreach (SlaveManagerBase slvm in allSlaves)
            {
                if (slvm.ForcedHeight > 0)
                {
                    slvm.ForcedHeight = 0;
                    somethingWasSet = true;
                }
            }

            if (somethingWasSet)
            {
                DoLayoutAllLayoutManagers();
            }
        }

        /// <summary>
        /// A ForcedHeight of 0 already means an equal share, so there is nothing to lay out in that
        /// case.
        /// </summary>
        public void SpaceOneSlaveEqually(SlaveManagerBase slaveManager)
        {
            if (slaveManager.ForcedHeight == 0)
            {
                return;
            }

            slaveManager.ForcedHeight = 0;
            DoLayoutAllLayoutManagers();
        }

        /// <summary>
        /// Keeps the overlay window covering the control's client area and moves each graph
        /// manager's overlay windows after a scroll.
        /// </summary>
        public void OnScroll()
        {
            if (OverlayWindow != null)
            {
                OverlayWindow.Bounds = AllSlavesControl.ClientRectangle;
            }

            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                (slvm as SlaveGraphManager)?.OlwManager?.UpdatePosition();
            }
        }

        /// <summary>
        /// Returns availableSize's width together with the total height all shown managers need,
        /// which can exceed availableSize.Height when minimum heights apply.
        /// </summary>
        public virtual Size GetRequiredSize(Size availableSize, out int heightNonForcedGraph)
        {
            int height = CalculateRequiredHeight(availableSize, out heightNonForcedGraph);

            return new Size(availableSize.Width, height);
        }

        /// <summary>
        /// Converts the spectrum axis font size from points to pixels at the control's vertical
        /// DPI: 9 pt at 96 DPI is 9 × 96 / 72 = 12 px. A Graphics object is created and disposed on
        /// each call.
        /// </summary>
        private float GetFontHeightInPixels()
        {
            float fontSize = SpectrumManager.ResourceSettings.scaledFontAxis.ActualFont.SizeInPoints;
            float pixels;
            using (Graphics g = AllSlavesControl.CreateGraphics())
            {
                pixels = fontSize * g.DpiY / 72.0f;
            }

            return pixels;
        }

        /// <summary>
        /// Eight font heights, rounded: a 12 px font gives 96 px. Used as the floor for equally
        /// shared heights and for dragged heights.
        /// </summary>
        public int GetMinimumSlaveHeight()
        {
            return (int) Math.Round(GetFontHeightInPixels() * 8.0f);
        }

        /// <summary>
        /// Three font heights, for example 36 px for a 12 px font; GetMinimumSlaveTableHeight uses
        /// the same factor.
        /// </summary>
        public int GetMinimumSlaveGraphHeight()
        {
            return (int)Math.Round(GetFontHeightInPixels() * 3.0f);
        }

        public int GetMinimumSlaveTableHeight()
        {
            return (int)Math.Round(GetFontHeightInPixels() * 3.0f);
        }

        /// <summary>
        /// Adds up the fixed heights (forced heights of expanded managers, icon height of collapsed
        /// ones) plus a 4 px separator for each expanded manager. What is left of
        /// availableSize.Height is split equally among expanded managers without a forced height,
        /// each getting at least GetMinimumSlaveHeight. Example: 600 px available, one forced at
        /// 150, one collapsed with a 16 px icon and two unforced gives 150 + 4 + 16 + 4 + 4 = 178
        /// fixed and shares of (600 − 178) / 2 = 211. A minimum of 240 would give 658.
        /// </summary>
        protected virtual int CalculateRequiredHeight(Size availableSize, out int heightNonForcedGraph)
        {
            int separatorlineSize = 4;

            int height = 0;
            int numberOfNonForcedGraphs = 0;
            for (int i = 0; i < ActiveSlaves.Count; i++)
            {
                SlaveManagerBase slaveManager = ActiveSlaves[i];
                if (slaveManager.ForcedHeight > 0 && !slaveManager.IsCollapsed())
                {
                    height += slaveManager.ForcedHeight;
                }
                else if (slaveManager.IsCollapsed())
                {
                    height += CollapsIconSize.Height;
                }
                else
                {
                    numberOfNonForcedGraphs++;
                }

                if (!slaveManager.IsCollapsed())
                {
                    height += separatorlineSize; // the separatorline between the graphs
                }
            }

            // Stays zero when every shown manager is forced or collapsed.
            heightNonForcedGraph = 0;
            if (numberOfNonForcedGraphs > 0)
            {
                // Integer division drops the remainder, so the total can fall a pixel short of the
                // available height.
                heightNonForcedGraph = (availableSize.Height - height) / numberOfNonForcedGraphs;
                heightNonForcedGraph = Math.Max(heightNonForcedGraph, GetMinimumSlaveHeight());
            }

            height += (numberOfNonForcedGraphs * heightNonForcedGraph);

            return height;
        }

        /// <summary>
        /// Repaints only managers that are active, then the container control and the scroll panel.
        /// </summary>
        public void Invalidate()
        {
            foreach (var slvm in ActiveSlaves)
            {
                if (slvm.Active)
                {
                    slvm.Invalidate();
                }
            }

            AllSlavesControl?.Invalidate();
            ScrollPanel?.Invalidate();
        }

        /// <summary>
        /// Forwarded to shown managers only.
        /// </summary>
        public void VisualizeSubControls()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                slvm.VisualizeSubControls();
            }
        }

        /// <summary>
        /// Resets every manager, shown or not, and then repaints the shown ones.
        /// </summary>
        public void Reset()
        {
            foreach (SlaveManagerBase slvm in allSlaves)
            {
                slvm.Reset();
            }

            Invalidate();
        }

        /// <summary>
        /// Stops the key step timers of all shown graph managers except doNotStopThisManager;
        /// passing null stops them all.
        /// </summary>
        public void StopKeyStepTimers(IManager doNotStopThisManager)
        {
            foreach (var slvm in ActiveSlaves)
            {
                if (slvm != doNotStopThisManager)
                {
                    (slvm as SlaveGraphManager)?.StopKeyStepTimers();
                }
            }
        }

        /// <summary>
        /// Forwards to every manager, including hidden ones; the config display manager is included
        /// only if it exists.
        /// </summary>
        public virtual void SourcePaintDataUpdated(List<Guid> ids, bool doNotInvalidate = false,
            bool calcPaintData = true, bool resetDynamicScaleSliders = true)
        {
            SpectrumManager.SourcePaintDataUpdated(ids, doNotInvalidate, calcPaintData, resetDynamicScaleSliders);
            TimeManager.SourcePaintDataUpdated(ids, doNotInvalidate, calcPaintData, resetDynamicScaleSliders);
            ConfigDisplayManager?.SourcePaintDataUpdated(ids, doNotInvalidate, calcPaintData, resetDynamicScaleSliders);
            foreach (var sliceManager in SliceManagers)
            {
                sliceManager.SourcePaintDataUpdated(ids, doNotInvalidate, calcPaintData, resetDynamicScaleSliders);
            }

            foreach (var scatterManager in ScatterManagers)
            {
                scatterManager.SourcePaintDataUpdated(ids, doNotInvalidate, calcPaintData, resetDynamicScaleSliders);
            }
        }

        /// <summary>
        /// Spectrum and time paint data is computed whether or not those managers are shown, slice
        /// and scatter paint data only for active managers; the config display manager is not
        /// included.
        /// </summary>
        public void CalcPaintDataInSlaves()
        {
            SpectrumManager.CalcPaintData();
            TimeManager.CalcPaintData();
            foreach (var sliceManager in SliceManagers)
            {
                if (sliceManager.Active)
                {
                    sliceManager.CalcPaintData();
                }
            }

            foreach (var scatterManager in ScatterManagers)
            {
                if (scatterManager.Active)
                {
                    scatterManager.CalcPaintData();
                }
            }
        }

        /// <summary>
        /// Forwards the update to every manager; when resource settings changed, the container also
        /// takes the view's back color.
        /// </summary>
        public void ManagerUpdated(ManagerUpdatedObject updatedObject, bool doNotInvalidate = false)
        {
            SpectrumManager.ManagerUpdated(updatedObject, doNotInvalidate);
            TimeManager.ManagerUpdated(updatedObject, doNotInvalidate);
            ConfigDisplayManager?.ManagerUpdated(updatedObject, doNotInvalidate);
            foreach (var sliceManager in SliceManagers)
            {
                sliceManager.ManagerUpdated(updatedObject, doNotInvalidate);
            }

            foreach (var scatterManager in ScatterManagers)
            {
                scatterManager.ManagerUpdated(updatedObject, doNotInvalidate);
            }
            
            if (updatedObject.ResourceSettings)
            {
                AllSlavesControl.BackColor = View.GetResourceSettings().backColor;
            }
        }

        /// <summary>
        /// The value is applied to each shown manager, while hidden managers are always set
        /// inactive. The view is laid out only on a change from inactive to active, and the control
        /// is repainted on any change while it is visible.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                bool oldActive = active;
                active = value;
                foreach (var slvm in ActiveSlaves)
                {
                    slvm.Active = value;
                }

                foreach (var slvm in inActiveSlaves)
                {
                    slvm.Active = false;
                }

                if (!oldActive && value)
                {
                    View.DoLayout();
                }

                if (oldActive != value && AllSlavesControl.Visible)
                {
                    AllSlavesControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Checks every manager, so the result does not depend on the container's own Active flag.
        /// </summary>
        public bool SomeSlaveIsActive()
        {
            foreach (var slvm in allSlaves)
            {
                if (slvm.Active)
                {
                    return true;
                }
            }

            return false;
        }

        public void OnDragDropFromLegend(DragEventArgs drgevent)
        {
        }

        /// <summary>
        /// Completes a drag that reorders panes. csst.CurrentPostion is the target position last
        /// stored by OnDragOver and OldPostion is the source position. Drops coming from another
        /// view, or onto or from a collapsed pane, are ignored.
        /// </summary>
        public void OnDragDrop(DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(typeof(ChangeSlavePositionDragObject)))
            {
                ChangeSlavePositionDragObject csst =
                    drgevent.Data.GetData(typeof(ChangeSlavePositionDragObject)) as ChangeSlavePositionDragObject;
                if (csst != null && View == csst.FFTView)
                {
                    int i = csst.CurrentPostion;
                    // GetSlaveBasedOnPosition returns null for a position outside ActiveSlaves.
                    // A drop outside every slave is ignored.
                    SlaveManagerBase otherSlave = GetSlaveBasedOnPosition(i);
                    int j = csst.OldPostion;
                    SlaveManagerBase sourceSlave = csst.SourceSlave;

                    if (otherSlave == null || otherSlave.IsCollapsed() || sourceSlave.IsCollapsed())
                    { // don't drag if one of the graphs is collapsed
                        return;
                    }

                    // i is the drop target and j the source position, so the two panes trade
                    // places.
                    SwitchSlaves(i, j);
                }
            }
        }

        /// <summary>
        /// Swaps the managers at two ActiveSlaves positions and swaps them in allSlaves as well, so
        /// later reinsertion by InsertInListBasedOnOrderingInOtherList and the saved order follow
        /// the new arrangement. Example: ActiveSlaves [spectrum, time, slice] with positions 0 and
        /// 2 becomes [slice, time, spectrum]. Equal or out-of-range positions do nothing.
        /// </summary>
        public void SwitchSlaves(int pos1, int pos2)
        {
            if (pos1 == pos2)
            {
                return;
            }

            if (pos1 >= 0 && pos2 >= 0 && pos1 < ActiveSlaves.Count && pos2 < ActiveSlaves.Count)
            {
                SlaveManagerBase slvm1 = ActiveSlaves[pos1];
                SlaveManagerBase slvm2 = ActiveSlaves[pos2];

                ActiveSlaves[pos1] = slvm2;
                ActiveSlaves[pos2] = slvm1;

                int allPos1 = allSlaves.IndexOf(slvm1);
                int allPos2 = allSlaves.IndexOf(slvm2);

                allSlaves[allPos1] = slvm2;
                allSlaves[allPos2] = slvm1;

                // Each manager is laid out with a new set of its own here, unlike
                // DoLayoutAllLayoutManagers, which shares one set across all managers.
                View.DoLayout();
                foreach (SlaveManagerBase slvm in ActiveSlaves)
                {
                    slvm.DoLayout(new HashSet<IGraphManager>());
                }
                View.Invalidate(true);
            }
        }

        /// <summary>
        /// Tracks the pane under the cursor during a reorder drag and moves the highlight frame to
        /// it. With no previous position, every other shown pane loses its frame first. The
        /// position is stored on the drag object even when it is -1, and the Move effect is offered
        /// only over a pane, so OnDragDrop sees where the drop lands.
        /// </summary>
        public void OnDragOver(DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(typeof(ChangeSlavePositionDragObject)))
            {
                ChangeSlavePositionDragObject csst =
                    drgevent.Data.GetData(typeof(ChangeSlavePositionDragObject)) as ChangeSlavePositionDragObject;
                if (csst != null && View == csst.FFTView)
                {
                    int neededPos = GetSlavePosition(drgevent.X, drgevent.Y);
                    // A CurrentPostion of -1, stored while the cursor was over no pane, means
                    // there is no previous highlight.
                    SlaveManagerBase prevSlave = csst.CurrentPostion >= 0
                        ? GetSlaveBasedOnPosition(csst.CurrentPostion)
                        : null;
                    SlaveManagerBase newSlave = GetSlaveBasedOnPosition(neededPos);

                    if (newSlave != null && prevSlave != null)
                    {
                        if (prevSlave != newSlave)
                        {
                            prevSlave.SetShowFrame(false);
                            newSlave.SetShowFrame(true);
                        }else
                        {
                            newSlave.SetShowFrame(true);
                        }
                    }else if (newSlave != null && prevSlave == null)
                    {
                        foreach (SlaveManagerBase slvm in ActiveSlaves)
                        {
                            if (slvm != newSlave)
                            {
                                slvm.SetShowFrame(false);
                            }
                        }
                        newSlave.SetShowFrame(true);
                    }

                    csst.CurrentPostion = neededPos;
                    if (newSlave != null)
                    {
                        drgevent.Effect = DragDropEffects.Move;
                    }
                }
            }
        }

        /// <summary>
        /// Converts screen coordinates into AllSlavesControl client coordinates and returns what
        /// the first active shown manager containing the point reports from its own
        /// GetSlavePosition, or -1 if none contains it.
        /// </summary>
        public int GetSlavePosition(int xScreenCoord, int yScreenCoord)
        {
            Point allGraphsManagerControlCoords =
                View.PointToClient(new Point(xScreenCoord, yScreenCoord));
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                var pointClient = AllSlavesControl.PointToClient(new Point(xScreenCoord, yScreenCoord));
                if (slvm.Active)
                {
                    if (slvm.Bounds.Contains(pointClient))
                    {
                        return slvm.GetSlavePosition();
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Null for any position outside 0 to Count − 1, including the -1 used for no pane.
        /// </summary>
        public SlaveManagerBase GetSlaveBasedOnPosition(int position)
        {
            if (ActiveSlaves.Count > position && position >= 0)
            {
                return ActiveSlaves[position];
            }

            return null;
        }

        public void BeginDrag()
        {
            View.RaiseBeginDrag();
        }

        /// <summary>
        /// Clears every highlight frame left by OnDragOver before the view is told the drag ended.
        /// </summary>
        public void EndDrag()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                slvm.SetShowFrame(false);
            }
            View.RaiseEndDrag();
        }

        /// <summary>
        /// Left widths from the last layout of the other shown, active managers with a visible
        /// graph, keyed by manager; the calling manager is excluded.
        /// </summary>
        public Dictionary<IGraphManager, int> GetLeftWidthOfOtherManagers(IGraphManager iManager)
        {
            Dictionary<IGraphManager, int> leftWidths = new Dictionary<IGraphManager, int>();
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm is SlaveGraphManager sgm)
                {
                    if (sgm.Active && sgm != iManager && sgm.GraphVisible)
                    {

                        int leftWidthInLastLayout = sgm.LayoutManager.GetTotalLeftWidthInLastLayout();

                        leftWidths.Add(sgm, leftWidthInLastLayout);
                    }
                }
            }
            return leftWidths;
        }

        /// <summary>
        /// Lays everything out from the scroll panel's current size: setting Bounds stacks the
        /// managers, then each shown manager runs its own layout with one shared set of handled
        /// managers. The scroll panel is made visible for the duration and its old visibility is
        /// restored afterwards. Does nothing until the control sits in a ManualScrollPanel.
        /// </summary>
        public void DoLayoutAllLayoutManagers()
        {
            if (!(AllSlavesControl.Parent is ManualScrollPanel scrollPanel)) {
                return;
            }

            bool oldVisible = scrollPanel.Visible;
            scrollPanel.Visible = true;
            Bounds = new Rectangle(new Point(0, 0), scrollPanel.Size);

            HashSet<IGraphManager> handledManagers = new HashSet<IGraphManager>();

            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                slvm.DoLayout(handledManagers);
            }
            scrollPanel.Visible = oldVisible;
        }

        /// <summary>
        /// Largest required left width among shown graph managers; with none, the result is
        /// -Int32.MaxValue, so a negative value means no graph manager is shown.
        /// </summary>
        public int GetMaxTotalRequiredLeftWidth()
        {
            int maxWidth = -Int32.MaxValue;
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm is SlaveGraphManager sgm)
                {
                    maxWidth = Math.Max(sgm.LayoutManager.GetTotalRequiredLeftWidth(), maxWidth);
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// Prints with command 0 and no command information.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle boundsAllSlaves)
        {
            Print(printGfx, boundsAllSlaves, 0, null);
        }

        /// <summary>
        /// Printing stays set during PrintTo so that Bounds and HeaderSize switch to print mode,
        /// and PostPrint clears it right afterwards.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle boundsAllSlaves, PrintCommand printCommand,
            object[] printCommandInfo)
        {
            Printing = true;
            PrintTo(printGfx, boundsAllSlaves, printCommand, printCommandInfo);
            PostPrint();
        }

        private void PrintTo(Graphics printGfx, Rectangle boundsAllSlaves, PrintCommand printCommand, object[] printCommandInfo)
        {
            ScrollPanel?.Print(printGfx, boundsAllSlaves, printCommand, printCommandInfo);
        }

        public void PostPrint()
        {
            Printing = false;
        }

        /// <summary>
        /// Marker ids needed by active, expanded slice and scatter managers; an id appears once for
        /// each manager that uses it.
        /// </summary>
        public List<Guid> GetMarkersRequiringMarkerValues()
        {
            var requiredMarkers = new List<Guid>();
            foreach (SliceManager slvm in SliceManagers)
            {
                if (slvm.Active && !slvm.IsCollapsed())
                {
                    requiredMarkers.Add(slvm.SliceMarkerId);
                }
            }
            foreach (ScatterManager slvm in ScatterManagers)
            {
                if (slvm.Active && !slvm.IsCollapsed())
                {
                    requiredMarkers.Add(slvm.ScatterMarkerId);
                }
            }
            return requiredMarkers;
        }

        /// <summary>
        /// The spectrum manager is notified first, then every slice and scatter manager, active or
        /// not.
        /// </summary>
        public void FrequencyMarkerMoved(bool dynamicConfiguredMarkersOnly = false)
        {
            SpectrumManager.FrequencyMarkersMoved(true);
            foreach (SliceManager sliceManager in SliceManagers)
            {
                sliceManager.FrequencyMarkerMoved();
            }
            foreach (ScatterManager scatterManager in ScatterManagers)
            {
                scatterManager.FrequencyMarkerMoved();
            }
        }

        /// <summary>
        /// Only the spectrum manager receives connection events; OnServerDisconnectedEvent does the
        /// same.
        /// </summary>
        public void OnServerConnectedEvent(object sender, EventArgs e)
        {
            SpectrumManager.OnServerConnectedEvent(sender, e);
        }

        public void OnServerDisconnectedEvent(object sender, EventArgs e)
        {
            SpectrumManager.OnServerDisconnectedEvent(sender, e);
        }

        /// <summary>
        /// A dropped curve is added to the spectrum and time managers only when they are shown and
        /// still empty. If the curve has an InspectraId, the spectrum graph is shown too, and in
        /// FFT mode the time graph as well. A manager shown this way receives the view's first
        /// curve through ShowSlave if it is empty, which is not necessarily the dropped curve.
        /// </summary>
        public void CurveDropped(Guid curveId)
        {
            if (ActiveSlaves.Contains(SpectrumManager) && SpectrumManager.AcManager.Curves.Count == 0)
            {
                SpectrumManager.AddCurve(curveId);
            }

            if (ActiveSlaves.Contains(TimeManager) && TimeManager.AcManager.Curves.Count == 0)
            {
                TimeManager.AddCurve(curveId);
            }

            // if curve contains spectrum signals, make sure to show the spectrum graph
            CurveSettings curveSettings = View.GetCurveSettings(curveId);
            if (curveSettings != null && !string.IsNullOrEmpty(curveSettings.InspectraId))
            {
                ShowSpectrumSlaveGraph();

                // FFT mode only
                if (View.Mode == ViewMode.FFT)
                {
                    ShowTimeSlaveGraph();
                }
            }
        }

        /// <summary>
        /// Every manager is paused, shown or not; UnPause mirrors this with the same reason code.
        /// </summary>
        public void Pause(int reasonForPause)
        {
            foreach (var slvm in allSlaves)
            {
                slvm.Pause(reasonForPause);
            }
        }

        public void UnPause(int reasonForPause, bool reqLayout)
        {
            foreach (var slvm in allSlaves)
            {
                slvm.UnPause(reasonForPause, reqLayout);
            }
        }

        /// <summary>
        /// Converts the point from scroll-panel to AllSlavesControl coordinates and sends the wheel
        /// delta to the first manager in allSlaves order whose bounds contain it. Nothing happens
        /// outside all managers or before ScrollPanel is known.
        /// </summary>
        public void ProcessMouseWheel(int delta, Point scrollPanelMouseLocation)
        {
            if (ScrollPanel == null)
            {
                return;
            }

            Point screenPoint = ScrollPanel.PointToScreen(scrollPanelMouseLocation);
            Point slavePanelScrollPanel = AllSlavesControl.PointToClient(screenPoint);

            foreach (var slvm in allSlaves)
            {
                if (slvm.Bounds.Contains(slavePanelScrollPanel))
                {
                    slvm.HandleMouseWheel(delta);
                    return;
                }
            }
        }

        /// <summary>
        /// Only sets the table flag and, if asked, lays out the spectrum manager. Unlike
        /// ShowSpectrumSlaveTable, it neither activates the manager, moves it into ActiveSlaves nor
        /// lays out the view.
        /// </summary>
        public void ShowSpectrumTable(bool doLayout)
        {
            SpectrumManager.TableVisible = true;

            HashSet<IGraphManager> handeledIgraphmanagers = new HashSet<IGraphManager>();

            if (doLayout)
            {
                SpectrumManager.DoLayout(handeledIgraphmanagers);
            }
        }

        /// <summary>
        /// Same as ShowSpectrumTable but clears the time table flag, again without changing which
        /// managers are shown.
        /// </summary>
        public void HideTimeTable(bool doLayout)
        {
            TimeManager.TableVisible = false;

            HashSet<IGraphManager> handeledIgraphmanagers = new HashSet<IGraphManager>();

            if (doLayout)
            {
                TimeManager.DoLayout(handeledIgraphmanagers);
            }
        }

        /// <summary>
        /// Recomputes the separator line positions from the current bounds, then lets each manager
        /// paint its own line (slice and scatter managers only when active). MouseOverDragLine
        /// finds only lines registered by the last call here.
        /// </summary>
        public void PaintInternalDraggingLines(Graphics g)
        {
            dragLinePointsLeft.Clear();

            // calc the positions of the lines from the bottom line of the slave bounds
            for (int i = 0; i < ActiveSlaves.Count; i++)
            {
                SlaveManagerBase slvm = ActiveSlaves[i];
                // Bottom + 2 is the middle of the 4 px gap the Bounds setter leaves below each
                // expanded manager.
                int ypos = slvm.Bounds.Bottom + 2; 
                dragLinePointsLeft.Add(slvm, new Point(0, ypos));
            }

            SpectrumManager.PaintInternalDraggingLine(g);
            TimeManager.PaintInternalDraggingLine(g);
            foreach (var sliceManager in SliceManagers)
            {
                if (sliceManager.Active)
                {
                    sliceManager.PaintInternalDraggingLine(g);
                }
            }

            foreach (var scatterManager in ScatterManagers)
            {
                if (scatterManager.Active)
                {
                    scatterManager.PaintInternalDraggingLine(g);
                }
            }
        }

        public bool IsDragging()
        {
            return draggingDragLine;
        }

        /// <summary>
        /// Ignored while a separator drag is already running or a manager reports its own drag. A
        /// left press on the line below an expanded manager starts the separator drag and its
        /// timer; every other press is forwarded to the time, spectrum and active slice and scatter
        /// managers.
        /// </summary>
        public void OnMouseDownForDragging(MouseEventArgs e)
        {
            if (dragLineTimer.Enabled || draggingDragLine || SomeSlaveIsDragging())
            {
                return;
            }

            SlaveManagerBase slvm = MouseOverDragLine(e.Location);
            if (slvm != null && slvm.IsCollapsed())
            {
                return; // no dragging possible
            }

            if (e.Button == MouseButtons.Left && slvm != null)
            {
                // change slave bounds while mouse is down
                draggingDragLine = true;
                slaveManagerOfLineThatIsDragged = slvm;
                dragLineTimer.Start();
            }
            else
            {
                // otherwise call method of all the slaves so they know which slave is selected
                // in order to do the selecting correctly
                TimeManager.OnMouseDownForDragging(e);
                SpectrumManager.OnMouseDownForDragging(e);
                foreach (var sliceManager in SliceManagers)
                {
                    if (sliceManager.Active)
                    {
                        sliceManager.OnMouseDownForDragging(e);
                    }
                }

                foreach (var scatterManager in ScatterManagers)
                {
                    if (scatterManager.Active)
                    {
                        scatterManager.OnMouseDownForDragging(e);
                    }
                }
            } 
        }

        /// <summary>
        /// True if any shown manager reports its own drag in progress; this blocks separator
        /// dragging and collapse icon handling.
        /// </summary>
        public bool SomeSlaveIsDragging()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm.IsDragging())
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns the expanded manager whose separator line lies within 3 px vertically of
        /// location (|dy| &lt; 4); for example, a line at y 200 is hit from y 197 to 203. A
        /// location within 60 px of the right edge of Bounds returns null as soon as a registered
        /// line is checked. Managers with no registered point, or with a point equal to
        /// Point.Empty, are skipped, so nothing is found before the first
        /// PaintInternalDraggingLines.
        /// </summary>
        protected SlaveManagerBase MouseOverDragLine(Point location)
        {
            SlaveManagerBase _slvm = null;
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (!slvm.IsCollapsed())
                {
                    if (_slvm == null || !_slvm.IsCollapsed()) // bottom always visible
                    {
                        Point p;
                        if (dragLinePointsLeft.TryGetValue(slvm, out p) && !p.Equals(Point.Empty))
                        {
                            int distRight = 60;
                            if (Bounds.Right - distRight < location.X)
                            {
                                return null;
                            }

                            Point P = location;
                            if (Math.Abs(P.Y - p.Y) < 4)
                            {
                                return slvm;
                            }
                        }

                        _slvm = slvm;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Ends a separator drag with a final resize at the release position and restores the
        /// default cursor. The release is then forwarded to the spectrum, time and active slice and
        /// scatter managers whether or not a drag ran.
        /// </summary>
        public void OnMouseUpForDragging(MouseEventArgs e)
        {
            // do whatever must be done immediately when the mouse is released and is not over the line anymore
            if (draggingDragLine)
            {
                dragLineTimer.Stop();
                ChangeSlaveBoundsWhileDragging();
                draggingDragLine = false;
                AllSlavesControl.Cursor = Cursors.Default;
            }

            // call method of all the slaves so they know which slave is selected
            // in order to do the selecting correctly
            SpectrumManager.OnMouseUpForDragging(e);
            TimeManager.OnMouseUpForDragging(e);
            foreach (var sliceManager in SliceManagers)
            {
                if (sliceManager.Active)
                {
                    sliceManager.OnMouseUpForDragging(e);
                }
            }
            foreach (var scatterManager in ScatterManagers)
            {
                if (scatterManager.Active)
                {
                    scatterManager.OnMouseUpForDragging(e);
                }
            }
        }

        /// <summary>
        /// Sets the dragged manager's ForcedHeight to the cursor's y in control coordinates minus
        /// the manager's top and the 2 px margin, but at least GetMinimumSlaveHeight. Example: with
        /// a top of 100, a cursor at 350 gives 248, while a cursor at 150 gives 48, raised to the
        /// minimum (96 px for a 12 px font). It reads Cursor.Position instead of event data, so
        /// timer ticks can call it. The scroll panel is hidden while all managers are laid out.
        /// </summary>
        protected void ChangeSlaveBoundsWhileDragging()
        {
            bool wasVisible = ScrollPanel != null && ScrollPanel.Visible;
            if (wasVisible)
            {
                ScrollPanel.Visible = false;
            }

            Point pointClient = AllSlavesControl.PointToClient(Cursor.Position);
            int minimumSlaveHeight = GetMinimumSlaveHeight();
            int newHeight = Math.Max(pointClient.Y - slaveManagerOfLineThatIsDragged.Bounds.Y - 2, minimumSlaveHeight);
            slaveManagerOfLineThatIsDragged.ForcedHeight = newHeight;
            lastDragLocation = pointClient;

            //forward to all
            View.DoLayoutAllManagers();

            ScrollPanel?.Invalidate(true);

            if (wasVisible)
            {
                ScrollPanel.Visible = true;
            }
        }

        /// <summary>
        /// Sets the cursor first, then offers the move to the spectrum, time and active slice and
        /// scatter managers in turn. It stops as soon as the cursor has become SizeNS, so the
        /// managers after the one that set it do not see the move.
        /// </summary>
        public void OnMouseMoveForDragging(MouseEventArgs e)
        {
            SetCursorWhileDragging(e.Button == MouseButtons.Left, e.Location);

            if (AllSlavesControl.Cursor != Cursors.SizeNS)
            {
                SpectrumManager.OnMouseMoveForDragging(e);
                if (AllSlavesControl.Cursor != Cursors.SizeNS)
                {
                    TimeManager.OnMouseMoveForDragging(e);
                    if (SliceManagers.Count > 0)
                    {
                        int i = 0;
                        while (AllSlavesControl.Cursor != Cursors.SizeNS && i < SliceManagers.Count)
                        {
                            if (!SliceManagers[i].Active)
                            {
                                i++;
                                continue;
                            }

                            SliceManagers[i].OnMouseMoveForDragging(e);
                            i++;
                        }
                    }

                    if (ScatterManagers.Count > 0)
                    {
                        int i = 0;
                        while (AllSlavesControl.Cursor != Cursors.SizeNS && i < ScatterManagers.Count)
                        {
                            if (!ScatterManagers[i].Active)
                            {
                                i++;
                                continue;
                            }

                            ScatterManagers[i].OnMouseMoveForDragging(e);
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the resize cursor over a separator line unless a drag is already running or the
        /// point is in a gripper region. It falls back to the default cursor only when the resize
        /// cursor is set, no manager is dragging, and this is not a left-button separator drag, so
        /// the cursor stays SizeNS during a separator drag.
        /// </summary>
        private void SetCursorWhileDragging(bool buttonLeft, Point allSlavesControlLocation)
        {
            if (MouseOverDragLine(allSlavesControlLocation) != null && !draggingDragLine &&
                !MouseIsInGripperRegion(allSlavesControlLocation))
            {
                AllSlavesControl.Cursor = Cursors.SizeNS;
            }
            else if (!(draggingDragLine && buttonLeft) && AllSlavesControl.Cursor == Cursors.SizeNS &&
                     !SomeSlaveIsDragging())
            {
                AllSlavesControl.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Each tick applies one resize step while the button is held; see
        /// ChangeSlaveBoundsWhileDragging.
        /// </summary>
        private void dragLineTimer_Tick(object sender, EventArgs e)
        {
            ChangeSlaveBoundsWhileDragging();
        }

        /// <summary>
        /// First selected manager in display order, or null.
        /// </summary>
        public IManager GetSelectedIManager()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm.IsSelected())
                {
                    return slvm;
                }
            }
            return null;
        }

        /// <summary>
        /// Deselects shown managers that are no longer visible or that are collapsed.
        /// </summary>
        public void DeselectInvisibleIGraphs()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm.IsSelected())
                {
                    if (!slvm.IsVisible() || slvm.IsCollapsed())
                    {
                        slvm.SetSelected(false);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first visible, expanded manager from the top and, through SetSelectedGraph,
        /// deselects all others. Returns false when there is none, and the selection is then left
        /// unchanged.
        /// </summary>
        public bool SetSelectedFirstVisibleIGraphOnly()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm.IsVisible() && !slvm.IsCollapsed())
                {
                    SetSelectedGraph(slvm);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the shown managers that are both visible and selected.
        /// </summary>
        public int GetNumberOfVisibleIGraphsSelected()
        {
            int count = 0;
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm.IsVisible())
                {
                    if (slvm.IsSelected())
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        public bool SomethingIsVisualized()
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (slvm.IsVisible() && slvm.HasVisibleContent())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Selects graph and deselects every other manager, including hidden ones; null deselects
        /// all. Grippers are repainted only if at least one selection state actually changed.
        /// </summary>
        public void SetSelectedGraph(IManager graph)
        {
            bool someWasNotSameAsBefore = false;
            foreach (SlaveManagerBase slvm in allSlaves)
            {
                // == and != have equal precedence and bind left to right, so this is (slvm ==
                // graph) != IsSelected(): true when this manager's selection is about to change.
                if (slvm == graph != slvm.IsSelected())
                {
                    someWasNotSameAsBefore = true;
                }
                slvm.SetSelected(slvm == graph);
            }

            if (someWasNotSameAsBefore)
            {
                foreach (SlaveManagerBase slvm in allSlaves)
                {
                    slvm.SlaveGripper.Invalidate();
                }
            }
        }

        /// <summary>
        /// Converts the point from scroll-panel to AllSlavesControl coordinates and returns the
        /// first shown manager whose vertical range contains it, both ends included. Only Y is
        /// compared.
        /// </summary>
        public SlaveManagerBase GetGraphAtMousePosition(Point mousePosScrollPanel)
        {
            if (ScrollPanel == null)
            {
                return null;
            }

            Point mousePosAllSlavesPanel =
                AllSlavesControl.PointToClient(ScrollPanel.PointToScreen(mousePosScrollPanel));
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                Rectangle slaveBounds = slvm.Bounds;
                if (slaveBounds.Y <= mousePosAllSlavesPanel.Y && slaveBounds.Bottom >= mousePosAllSlavesPanel.Y)
                {
                    return slvm;
                }
            }

            return null;
        }

        /// <summary>
        /// At mousePosition, either an axis can be visible -> return this
        /// otherwise, return the graph below with its name in the top right corner
        /// Otherwise null
        /// </summary>
        public object GetItemToSelectInPreferences(Point mousePosition)
        {
            IManager graph = GetGraphAtMousePosition(mousePosition);

            if (graph is SlaveGraphManager sgm)
            {
                AxisValue axis = sgm.AcManager.GetFirstValueAxis();
                if (axis != null && axis.Layout.Position == Position.TopLeft &&
                    mousePosition.Y >= axis.Control.Top && // y coordinate within scope of the axis
                    mousePosition.Y <= axis.Control.Bottom &&
                    mousePosition.X <= axis.Control.Left) // x coordinate is left of the axis control
                {
                    return axis;
                }

                return sgm;
            }

            // A manager that is not a graph manager is returned as it is.
            if (graph is SlaveManagerBase)
            {
                return graph;
            }

            return null;
        }

        /// <summary>
        /// Paint callback of the overlay window created in the constructor; each shown manager
        /// draws its own frame.
        /// </summary>
        public void PaintAllNecessaryFrames(object sender, PaintEventArgs e)
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                slvm.PaintFrame(e.Graphics);
            }
        }

        /// <summary>
        /// Resets the left width of every graph manager's layout, shown or not.
        /// </summary>
        public void ResetLeftWidth(bool setToRequiredLeftWidth)
        {
            foreach (SlaveManagerBase slvm in allSlaves)
            {
                if (slvm is SlaveGraphManager sgm)
                {
                    sgm.LayoutManager.ResetLeftWidth(setToRequiredLeftWidth);
                }
            }
        }

        /// <summary>
        /// Collects preference settings from every manager in allSlaves order and drops managers
        /// that return null. nodeToSelect is passed by reference to each manager in turn, so a
        /// later manager can overwrite what an earlier one set.
        /// </summary>
        public List<SlaveManagerSettingsBase> GetProperties(GenericViewProperties prop, IViewPreferencesNode parent,
            object propertyCaller, ManagerSettings managerSettings, ref IViewPreferencesNode nodeToSelect)
        {
            List<SlaveManagerSettingsBase> slaveSettings = new List<SlaveManagerSettingsBase>();
            foreach (SlaveManagerBase slvm in allSlaves)
            {
                SlaveManagerSettingsBase settings = slvm.GetProperties(prop, parent, propertyCaller, managerSettings, ref nodeToSelect);
                if (settings != null)
                {
                    slaveSettings.Add(settings);
                }
            }

            return slaveSettings;
        }

        public void StopGettingProperties(GenericViewProperties prop)
        {
            foreach (SlaveManagerBase slvm in allSlaves)
            {
                slvm.StopGettingProperties(prop);
            }
        }

        public void OnMouseReallyLeftView() // because the fft view can have many sub controls with mouse leave event
        {
            // Passing null stops every key step timer before each shown manager is told the mouse
            // left.
            StopKeyStepTimers(null);
            foreach (var slvm in ActiveSlaves)
            {
                slvm.OnMouseLeftView();
            }
        }

        /// <summary>
        /// Draws the down arrow for collapsed managers and the left arrow for expanded ones,
        /// skipping managers whose icon bounds are empty.
        /// </summary>
        public void PaintCollapsedIcon(PaintEventArgs e)
        {
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                if (!slvm.CollapsIconBounds.IsEmpty)
                {
                    if (slvm.IsCollapsed())
                    {
                        e.Graphics.DrawImage(CollapsIconDown, slvm.CollapsIconBounds);
                    }
                    else
                    {
                        e.Graphics.DrawImage(CollapsIconLeft, slvm.CollapsIconBounds);
                    }
                }
            }
        }

        /// <summary>
        /// Remembers which manager the tooltip text was set for, so SetToolTip is called again only
        /// when the mouse reaches another icon.
        /// </summary>
        private readonly ToolTip  collapsIconTooltip = new ToolTip();
        private SlaveManagerBase collapsIconTooltipSlvm = null;

        /// <summary>
        /// Returns whether the mouse is over a collapse icon. The tooltip is hidden during any drag
        /// and whenever no icon is under the mouse; in the latter case its manager is forgotten, so
        /// the next hover sets the text again.
        /// </summary>
        public bool OnMouseMoveForCollapsIcon(MouseEventArgs e)
        {
            if (IsDragging() || SomeSlaveIsDragging())
            {
                collapsIconTooltip.Hide(AllSlavesControl);
                return false;
            } 

            bool found = false;
            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                Rectangle iconBounds = slvm.CollapsIconBounds;
                if (iconBounds.IsEmpty)
                {
                    continue;
                }

                if (slvm.CollapsIconBounds.Contains(e.Location))
                {
                    found = true;
                    if (collapsIconTooltipSlvm == slvm)
                    {
                        break;
                    }

                    collapsIconTooltipSlvm = slvm;
                    collapsIconTooltip.SetToolTip(AllSlavesControl, slvm.GetSlaveDescription());

                    break;
                }
            }

            if (!found)
            {
                collapsIconTooltip.Hide(AllSlavesControl);
                collapsIconTooltipSlvm = null;
            }

            return found;
        }

        /// <summary>
        /// Hides the tooltip and forgets its manager, so the next hover sets the text anew.
        /// </summary>
        public void OnMouseLeaveForCollapsIcon(EventArgs e)
        {
            collapsIconTooltip.Hide(AllSlavesControl);
            collapsIconTooltipSlvm = null;
        }

        /// <summary>
        /// Toggles the collapse state of the first manager whose icon, enlarged by 3 px on each
        /// side (a 16×16 icon becomes 22×22), contains the release point, and returns true if one
        /// was toggled. Ignored during any drag.
        /// </summary>
        public bool OnMouseUpForCollapsIcon(MouseEventArgs e)
        {
            if (IsDragging() || SomeSlaveIsDragging())
                return false;

            foreach (SlaveManagerBase slvm in ActiveSlaves)
            {
                Rectangle iconBounds = slvm.CollapsIconBounds;
                if (iconBounds.IsEmpty)
                {
                    continue;
                }

                iconBounds.Inflate(3, 3);

                if (iconBounds.Contains(e.Location))
                {
                    CollapseSlave(slvm);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Toggles collapse, then relays out at the current size by assigning Bounds to itself,
        /// which reruns the setter. A manager collapsed while selected loses the selection and the
        /// view picks another graph; a manager expanded while active gets its paint data refreshed.
        /// </summary>
        public void CollapseSlave(SlaveManagerBase slaveManager)
        {
           slaveManager.SetCollapsed(!slaveManager.IsCollapsed());

            // do layout with current window size, as it would recalc bounds
            Bounds = Bounds; 
            ScrollPanel?.Invalidate(true);

            if (slaveManager != null && slaveManager.IsCollapsed() && slaveManager.IsSelected())
            {
                View.SetSelectedGraph(null);

                // trying to find new selcted graph of type spectrumgraphmanager etc.
               View.TryToSelectOneGraph();
            }

            if (!slaveManager.IsCollapsed() && slaveManager.Active)
            {
                slaveManager.SourcePaintDataUpdated();
            }
        }

        /// <summary>
        /// Every slice and scatter manager checks its markers, shown or not.
        /// </summary>
        public void CheckSliceAndScatterMarkers()
        {
            foreach (var sliceManager in SliceManagers)
            {
                sliceManager.CheckSliceMarkers();
            }

            foreach (var scatterManager in ScatterManagers)
            {
                scatterManager.CheckScatterMarkers();
            }
        }

        /// <summary>
        /// Refreshes the paint data of all managers without repainting, and moves frequency markers
        /// when some marker depends on speed or a dynamic sideband offset. It then notifies the
        /// active, expanded slice and scatter managers that have an active interactive marker about
        /// the new record.
        /// </summary>
        public void SelectedRecordChanged(bool someMarkerDependsOnSpeedOrDynamicSidebandOffset, SlaveGraphManager sourceSlaveManager)
        {
            SourcePaintDataUpdated(View.GetCurveIds(), true, true);

            if (someMarkerDependsOnSpeedOrDynamicSidebandOffset)
            {
                FrequencyMarkerMoved();
            }

            // if source is a slave slice or scatter manager,
            // then record changed is done in its class already
            foreach (var sliceManager in SliceManagers)
            {
                if (sliceManager.Active && !sliceManager.IsCollapsed() &&
                    sliceManager.MarkerManager.InteractiveMarkerEnabledAndActive &&
                    sliceManager != sourceSlaveManager)
                {
                    sliceManager.SelectedRecordChanged();
                }
            }

            foreach (var scatterManager in ScatterManagers)
            {
                if (scatterManager.Active && !scatterManager.IsCollapsed() &&
                    scatterManager.MarkerManager.InteractiveMarkerEnabledAndActive &&
                    scatterManager != sourceSlaveManager)
                {
                    scatterManager.SelectedRecordChanged();
                }
            }
        }
    }
}
