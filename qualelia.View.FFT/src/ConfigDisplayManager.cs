/*
 * Manages the slave that shows spectrum configuration parameters in a table, wiring a
 * ConfigDisplaySettings object to a ConfigDisplayControlWrapper that holds a
 * ConfigDisplayTableControl. The manager places the wrapper inside its bounds minus the gripper
 * strip and adds it to or removes it from the all-slaves control. It rebuilds the table's data
 * source and columns when settings are applied or an update flags AcManager. Settings move through
 * settings objects: CreateSettingsHelp and ApplySettings clone them out and in, the properties
 * dialog edits a fresh snapshot that ApplyPropertiesSettings copies back, and XML saving writes
 * the current settings after the base data.
 */
using qualelia.FFT.Managed;
using qualelia.View.FFT.Dialogs;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.View.FFT.Tables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.FFT
{
    public class ConfigDisplayManager : SlaveManagerBase, IDisposable
    {
        readonly ConfigDisplayControlWrapper control;
        /// <summary>
        /// The live settings. ApplySettings replaces them with a clone, but ApplyPropertiesSettings
        /// updates them in place, so references held elsewhere see only the second kind of change.
        /// </summary>
        public ConfigDisplaySettings ConfigDisplaysettings { get; private set; }
        public ConfigDisplayManager(FFTView view, AllSlavesManager allSlavesManager, bool plrHost) : base(view, allSlavesManager, plrHost)
        {
            // The general settings come from the overridable ConstructGeneralSettings. The display
            // settings created next read their element flags from the registry profile for the
            // view's mode.
            generalSettings = (ConfigDisplayGeneralSettings)ConstructGeneralSettings();
            ConfigDisplaysettings = new ConfigDisplaySettings(view.Mode);

            // The wrapper's parent is the print control, and the wrapper is also registered in
            // GetControls.
            control = new ConfigDisplayControlWrapper(GetPrintControl(), this);
            GetControls().Add(control);
        }

        public void SetVisible(bool value)
        {
            ((ConfigDisplayGeneralSettings)generalSettings).SetVisible(value);
        }

        public override string GetSlaveDescription()
        {
            return Resources.ConfigDisplaySlave;
        }

        public override bool IsVisible()
        {
            return (control != null) && control.Visible;
        }

        public override void VisualizeSubControls()
        {
            if (control != null)
                control.Visible = true;
        }

        public override void PrepareBeforeShowing()
        {
        }

        public override void Reset()
        {
        }

        public override void HandleMouseWheel(int delta)
        {
        }
        public override void PerformActions(SettingsActions actions)
        {
            base.PerformActions(actions);
            // Both a plain layout and a full layout of main and slaves re-fit the wrapper to
            // TableBounds.
            if (actions.layout || actions.FullLayoutMainAndSlaves)
            {
                DoInternalLayout();
            }

            // ApplySettings and ApplyPropertiesSettings set clearAllData, so passing the same
            // actions here afterwards rebuilds the table.
            if (actions.clearAllData)
            {
                control.ConfigDisplayTableControl.UpdateDataSourceAndColumns();
            }
        }

        public Rectangle TableBounds
        {
            get
            {
                // While the all-slaves manager is printing, the print bounds are used instead of
                // the screen bounds. Example: bounds (0, 0, 300, 200) with a gripper 10 wide give
                // a table at (10, 2) sized 290 by 200; the height is not reduced by the 2-pixel
                // top offset.
                Rectangle bounds = allSlavesManager.Printing ? printBounds : this.bounds;
                int tw = GripperBounds.Width;
                bounds.X += tw;
                bounds.Width -= tw;

                return new Rectangle(
                    new Point(bounds.Left, bounds.Top + 2),
                    new Size(bounds.Width, bounds.Height)
                );
            }
        }

        public override void DoLayout(HashSet<IGraphManager> iManagersAlsoHavingNewLayout = null)
        {
            base.DoLayout(iManagersAlsoHavingNewLayout);
            DoInternalLayout();
        }

        protected override void OnBoundsChanged(Rectangle oldValue, Rectangle newValue)
        {
            base.OnBoundsChanged(oldValue, newValue);
            DoInternalLayout();
        }

        void DoInternalLayout()
        {
            // Only a change of bounds does anything. A visible wrapper is hidden while its bounds
            // are set and then shown again; an invisible one stays hidden.
            if (control.Bounds != TableBounds)
            {
                bool wasVisible = IsVisible();
                if (wasVisible)
                    control.Visible = false;

                control.Bounds = TableBounds;

                if (wasVisible)
                    control.Visible = true;
            }
        }

        public override void AddAllControlsToAllSlavesControl()
        {
            base.AddAllControlsToAllSlavesControl();
            // The Contains check keeps repeated calls from adding the wrapper twice.
            if (!allSlavesManager.AllSlavesControl.Controls.Contains(control))
            {
                allSlavesManager.AllSlavesControl.Controls.Add(control);
            }
        }

        public override void RemoveAllControlsFromAllSlavesControl()
        {
            base.RemoveAllControlsFromAllSlavesControl();
            if (allSlavesManager.AllSlavesControl.Controls.Contains(control))
            {
                allSlavesManager.AllSlavesControl.Controls.Remove(control);
            }
        }

        public override void Invalidate()
        {
            base.Invalidate();
            control?.Invalidate();
        }

        protected override void LoadXmlSettingsHelp(XmlNode slaveNode, SlaveManagerSettingsBase s, Type managerType)
        {
            base.LoadXmlSettingsHelp(slaveNode, s, managerType);
            // Only settings of type SlaveConfigDisplayManagerSettings receive the element list. It
            // is read into the settings object passed in, not into ConfigDisplaysettings.
            if (s is SlaveConfigDisplayManagerSettings configdisplaySettings)
            {
                configdisplaySettings.configDisplaySettings.LoadFromXml(slaveNode);
            }
        }

        public override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);
            // Written after the base data, inside whatever element the caller has open.
            ConfigDisplaysettings.SaveToXml(xmlOut);
        }

        public static bool HasLoadConfigDisplayManagers(XmlNode node)
        {
            // Looks for a direct child element named ConfigDisplayManager, the same string GetName
            // returns.
            XmlNode curveDisplayNode = node["ConfigDisplayManager"];
            return curveDisplayNode != null;
        }

        public void LoadConfigDisplayManagersFromXml(XmlNode node)
        {
            XmlNode curveDisplayNode = node["ConfigDisplayManager"];
            // A node without that child leaves the manager unchanged.
            if (curveDisplayNode != null)
            {
                LoadFromXml(curveDisplayNode);
            }
        }

        protected override SlaveManagerSettingsBase ConstructManagerSettings()
        {
            return new SlaveConfigDisplayManagerSettings();
        }

        protected override SlaveGeneralSettings ConstructGeneralSettings()
        {
            return new ConfigDisplayGeneralSettings(view.Mode);
        }

        protected override void ApplySettings(SlaveManagerSettingsBase newSettings, SettingsActions actions)
        {
            base.ApplySettings(newSettings, actions);
            SlaveConfigDisplayManagerSettings curveSettings = newSettings as SlaveConfigDisplayManagerSettings;

            // The manager keeps its own clone, so later edits to newSettings do not reach it.
            this.ConfigDisplaysettings = curveSettings.configDisplaySettings.Clone();

            actions.clearAllData = true;
        }

        protected override void CreateSettingsHelp(SlaveManagerSettingsBase s)
        {
            base.CreateSettingsHelp(s);
            (s as SlaveConfigDisplayManagerSettings).configDisplaySettings = ConfigDisplaysettings.Clone();
        }

        public override void ApplyPropertiesSettings(SlaveManagerSettingsBase newSettingsBase, SettingsActions actions)
        {
            // Applies the general part, then copies the display settings into the existing object
            // rather than replacing it.
            ApplyGeneral(newSettingsBase.generalSettings, actions);
            ((SlaveConfigDisplayManagerSettings)newSettingsBase).configDisplaySettings.CopyTo(this.ConfigDisplaysettings);

            actions.clearAllData = true;
        }

        public override void ManagerUpdated(ManagerUpdatedObject updatedObject, bool doNotInvalidate = false)
        {
            if (updatedObject.ResourceSettings)
            {
                // Resource changes are applied from a clone of the view's resource settings, with
                // a fresh SettingsActions whose results go no further.
                SettingsActions actions = new SettingsActions(false, false);

                ApplyResources(view.GetResourceSettings().Clone(), actions);
            }
            if (updatedObject.AcManager)
            {
                control.ConfigDisplayTableControl.UpdateDataSourceAndColumns();
            }
            if (updatedObject.LayoutManager)
            {
                // An empty set is passed as the collection of managers also being laid out.
                DoLayout(new HashSet<IGraphManager>());
            }
            // Each flag above is handled on its own; the final invalidate is skipped only when the
            // caller asks.
            if (!doNotInvalidate)
            {
                Invalidate();
            }
        }

        public override void SourcePaintDataUpdated()
        {
        }

        public override void SourcePaintDataUpdated(List<Guid> ids, bool doNotInvalidate = false, bool calcPaintData = true, bool resetDynamicScaleSliders = true)
        {
        }

        public override string GetDisplayName(bool bLocalizedName)
        {
            // The localized name comes from resources; otherwise a fixed English name is returned.
            if (bLocalizedName)
                return Resources.ConfigDisplaySlave;
            else
                return "Spectrum parameters";
        }

        public override string GetName()
        {
            return "ConfigDisplayManager";
        }

        public override SlaveManagerSettingsBase GetProperties(GenericViewProperties prop, IViewPreferencesNode parent, object propertyCaller, ManagerSettings managerSettings, ref IViewPreferencesNode nodeToSelect)
        {
            bool isLocal = IsLocalPropertyCaller(propertyCaller);

            // Each call builds a fresh settings snapshot. The dialog factory below edits the
            // display and general settings of that snapshot, not the live ones.
            PropSettingsForForm = CreateSettings();

            var configDispaysettings = ((SlaveConfigDisplayManagerSettings)PropSettingsForForm).configDisplaySettings;
            var generalSettings = PropSettingsForForm.generalSettings;
            IViewPreferencesNode n = prop.AddNode(Resources.ConfigDisplaySlave, null, null, delegate ()
            {
                return new ControlConfigDisplaySlave(ControlDialogInfo.Get(view, false), configDispaysettings, generalSettings as ConfigDisplayGeneralSettings);
            }, !isLocal, null);
            // The new node is preselected only when the properties were opened from this manager.
            if (propertyCaller == this)
                nodeToSelect = n;

            // Each call adds one OnApplyProperties handler and StopGettingProperties removes one,
            // so the two calls must be paired or a save runs the handler more than once.
            prop.Save += OnApplyProperties;

            return PropSettingsForForm;
        }

        public override void StopGettingProperties(GenericViewProperties prop)
        {
            prop.Save -= OnApplyProperties;
        }

        public override void AddOnShowPropertiesFromTableToContextMenu(ContextMenuStrip menu, Guid curveGuid)
        {
            if (menu == null)
                return;

            ToolStripMenuItem propertiesItem = new ToolStripMenuItem(Resources.Properties, null, new EventHandler(OnShowProperties));
            propertiesItem.Tag = this;
            // The item is disabled while the view is locked.
            propertiesItem.Enabled = (!View.IsLocked());
            menu.Items.Add(propertiesItem);
        }

        public override void PrintTo(Graphics gfx)
        {
            // Layout runs first so the wrapper's bounds match TableBounds, which uses the print
            // bounds while printing.
            DoLayout();
            control.Print(gfx, control.Bounds);
        }
    }

    /// <summary>
    /// Container filled by a ConfigDisplayTableControl; it prints the table into the same rectangle
    /// as its own base output.
    /// </summary>
    public class ConfigDisplayControlWrapper : CustomPrintControlChild, ITableControl
    {
        private readonly ConfigDisplayManager configDisplayManager;

        public ConfigDisplayControlWrapper(CustomPrintControlChild parent, ConfigDisplayManager configDisplayManager) : base(parent)
        {
            this.configDisplayManager = configDisplayManager;

            ConfigDisplayTableControl = new ConfigDisplayTableControl(configDisplayManager, this);
            Controls.Add(ConfigDisplayTableControl);
            // Docked to fill, so the table follows the bounds the manager's layout sets on the
            // wrapper.
            ConfigDisplayTableControl.Dock = DockStyle.Fill;
        }

        public ConfigDisplayTableControl ConfigDisplayTableControl { get; }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);
            ConfigDisplayTableControl?.Print(printGfx, printRect);
        }
    }
}
