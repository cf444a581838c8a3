using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A page of the view properties dialog.
    /// </summary>
    public interface IViewPropertyControl
    {
        void LoadProperties();
        void SaveProperties();
        void CancelProperties();
        void CloseProperties();
    }

    /// <summary>
    /// A page that wants to know when it is shown and left.
    /// </summary>
    public interface IViewPropertyControl2 : IViewPropertyControl
    {
        void Selected();
        void UnSelected();
    }

    /// <summary>
    /// A node whose page is built by a factory on first use.
    /// </summary>
    public class DynamicViewPropertiesNode : IViewPreferencesNodeWithHelp, IViewPreferencesNodeWithViewType
    {
        private readonly Func<Control> factory;
        private Control ctrl;

        public DynamicViewPropertiesNode(string name, Image image, Func<Control> factory)
        {
            NodeName = name;
            NodeImage = image;
            this.factory = factory;
            Nodes = new List<IViewPreferencesNode>();
        }

        public DynamicViewPropertiesNode(string name, Image image, Func<Control> factory, bool onChildSelectedHideMe)
            : this(name, image, factory)
        {
            OnChildSelectedHideMe = onChildSelectedHideMe;
        }

        public string NodeName { get; set; }

        public Image NodeImage { get; }

        /// <summary>
        /// When set, the dialog shows the first child page instead of this node's page.
        /// </summary>
        public bool OnChildSelectedHideMe { get; set; }

        public string ViewType { get; set; }

        public string HelpTopic { get; set; }

        public bool IsControlCreated => ctrl != null;

        public Control PreferencesControl
        {
            get
            {
                if (ctrl == null && factory != null)
                {
                    ctrl = factory();
                    (ctrl as IViewPropertyControl)?.LoadProperties();
                }
                return ctrl;
            }
        }

        public List<IViewPreferencesNode> Nodes { get; }
    }

    /// <summary>
    /// A node holding a data source; derived nodes build their page in PreferencesControl.
    /// </summary>
    public class ViewPropertiesNode : IViewPreferencesNodeWithHelp
    {
        protected Control ctrl;
        public object dataSource;
        private readonly Func<Control> factory;

        public ViewPropertiesNode(string name, Image image, object dataSource, string helpTopic, bool onChildSelectedHideMe, Func<Control> factory)
        {
            NodeName = name;
            NodeImage = image;
            this.dataSource = dataSource;
            HelpTopic = helpTopic;
            OnChildSelectedHideMe = onChildSelectedHideMe;
            this.factory = factory;
            Nodes = new List<IViewPreferencesNode>();
        }

        public string NodeName { get; set; }

        public Image NodeImage { get; }

        public string HelpTopic { get; set; }

        public bool OnChildSelectedHideMe { get; set; }

        public bool IsControlCreated => ctrl != null;

        public virtual void LoadDatasource(object datasource, bool bPreferences) { dataSource = datasource; }

        public virtual void SaveDatasource(bool bApplyToPreferences) { }

        public virtual Control PreferencesControl
        {
            get
            {
                if (ctrl == null && factory != null)
                {
                    ctrl = factory();
                    (ctrl as IViewPropertyControl)?.LoadProperties();
                }
                return ctrl;
            }
        }

        public List<IViewPreferencesNode> Nodes { get; }
    }

    /// <summary>
    /// The pages of a view's properties (or of a plugin's preferences) as a tree of nodes. Save is
    /// raised after all opened pages saved their values.
    /// </summary>
    public class GenericViewProperties : IViewPreferences3
    {
        public GenericViewProperties()
        {
            Nodes = new List<IViewPreferencesNode>();
        }

        public List<IViewPreferencesNode> Nodes { get; }

        public string DefaultHelpTopic { get; set; }

        public event EventHandler Save;

        public event EventHandler Cancel;

        public DynamicViewPropertiesNode AddNode(string name, Image image, IViewPreferencesNode parent, Func<Control> factory, bool onChildSelectedHideMe = false, string switchToViewName = null)
        {
            var node = new DynamicViewPropertiesNode(name, image, factory)
            {
                OnChildSelectedHideMe = onChildSelectedHideMe,
                ViewType = switchToViewName,
                HelpTopic = DefaultHelpTopic
            };
            if (parent == null)
                Nodes.Add(node);
            else
                parent.Nodes.Add(node);
            return node;
        }

        public DynamicViewPropertiesNode AddUserInteractionNode(UserInteractionSettings settings, IViewPreferencesNode parent)
        {
            return AddNode(Properties.Resources.UserInteraction, Properties.Resources.settings_16, parent, () => new UserInteractionControl(settings));
        }

        public static IEnumerable<IViewPreferencesNode> AllNodes(IEnumerable<IViewPreferencesNode> nodes)
        {
            foreach (var n in nodes)
            {
                yield return n;
                foreach (var c in AllNodes(n.Nodes))
                    yield return c;
            }
        }

        private static bool IsCreated(IViewPreferencesNode n)
        {
            if (n is DynamicViewPropertiesNode d)
                return d.IsControlCreated;
            if (n is ViewPropertiesNode v)
                return v.IsControlCreated;
            return true;
        }

        public void LoadPreferences()
        {
            foreach (var n in AllNodes(Nodes))
                if (IsCreated(n))
                    (n.PreferencesControl as IViewPropertyControl)?.LoadProperties();
        }

        /// <summary>
        /// Lets every opened page save its values, then raises Save.
        /// </summary>
        public void SavePreferences()
        {
            foreach (var n in AllNodes(Nodes))
                if (IsCreated(n))
                    (n.PreferencesControl as IViewPropertyControl)?.SaveProperties();
            Save?.Invoke(this, EventArgs.Empty);
        }

        public void SafeToPreferences()
        {
            foreach (var n in AllNodes(Nodes))
                if (IsCreated(n) && n.PreferencesControl is IApplyToPreferencesControl a && a.CanApplyToPreferences())
                    a.ApplyToPreferences();
        }

        public void CancelPreferences()
        {
            foreach (var n in AllNodes(Nodes))
                if (IsCreated(n))
                    (n.PreferencesControl as IViewPropertyControl)?.CancelProperties();
            Cancel?.Invoke(this, EventArgs.Empty);
        }

        public void ClosePreferences()
        {
            foreach (var n in AllNodes(Nodes))
                if (IsCreated(n))
                    (n.PreferencesControl as IViewPropertyControl)?.CloseProperties();
        }

        public void DisposeControls()
        {
            foreach (var n in AllNodes(Nodes))
                if (IsCreated(n) && n.PreferencesControl != null && !n.PreferencesControl.IsDisposed)
                    n.PreferencesControl.Dispose();
        }

        public void Dispose()
        {
            DisposeControls();
        }
    }
}
