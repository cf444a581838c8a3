using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.ClientHost
{
    /// <summary>
    /// Routes view commands between the client's open views; a view's id is its ContainedView Guid.
    /// </summary>
    public class ViewCommander : IViewCommander, IViewContainer
    {
        private readonly List<ContainedView> views;

        public ViewCommander(List<ContainedView> views)
        {
            this.views = views;
        }

        public IViewTree CreateViewTree() => new ViewTree(views);

        public IViewTree CreateViewTree(IViewContainer subContainer) => new ViewTree(views);

        public List<string> GetNames(List<string> viewIds) =>
            viewIds.Select(id => views.FirstOrDefault(v => v.Guid.ToString() == id)?.View.ViewName ?? id).ToList();

        public IViewContainer GetParentContainer(IView containedView) => this;

        /// <summary>
        /// To every view that takes the command's type.
        /// </summary>
        public void SendCommand(IViewCommand command, IViewContainer container = null) =>
            SendCommand(command, views.Select(v => v.Guid.ToString()).ToList(), null, container);

        public void SendCommand(IViewCommand command, List<string> viewIds, IViewContainer container = null) =>
            SendCommand(command, viewIds, null, container);

        /// <summary>
        /// To the named views that take the command's type; the focus view is then brought to the front.
        /// </summary>
        public void SendCommand(IViewCommand command, List<string> viewIds, string focusViewId, IViewContainer container = null)
        {
            foreach (var contained in views.Where(v => viewIds.Contains(v.Guid.ToString())).ToList())
                if (contained.View is ICommandableView target && (target.SupportedCommandTypes & command.Type) != 0)
                    target.ExecuteCommand(command);
            views.FirstOrDefault(v => v.Guid.ToString() == focusViewId)?.View.MainControl?.FindForm()?.Activate();
        }

        public List<ContainedView> GetContainedViews(string viewType) =>
            views.Where(v => viewType == null || v.View.ViewType == viewType).ToList();

        public ContainedView GetContainedView(Guid guid) => views.FirstOrDefault(v => v.Guid == guid);

        public Image GetContainedImage(string viewType) => null;

        public ContainedView GetActiveView() => views.FirstOrDefault(v => v.View.MainControl?.FindForm()?.ContainsFocus == true);

        public void SetActiveView(ContainedView view) => view?.View.MainControl?.FindForm()?.Activate();
    }

    /// <summary>
    /// The open views as a list to pick one or tick several (the views of GUIDPathFilter, the view
    /// types of the filters); ids are given without the GUIDPathFilter prefix.
    /// </summary>
    public class ViewTree : IViewTree
    {
        private readonly List<ContainedView> views;
        private readonly TreeView tree = new TreeView { HideSelection = false };
        private string guidPathFilter = "";
        private bool showNone;

        public ViewTree(List<ContainedView> views)
        {
            this.views = views;
            tree.AfterSelect += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            tree.AfterCheck += (s, e) => CheckedChanged?.Invoke(this, EventArgs.Empty);
            Fill();
        }

        private void Fill()
        {
            tree.Nodes.Clear();
            if (showNone)
                tree.Nodes.Add(new TreeNode("(none)") { Tag = "" });
            foreach (var v in views)
            {
                string id = v.Guid.ToString();
                if (!id.StartsWith(guidPathFilter ?? "", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (ViewTypeFilter != null && ViewTypeFilter.Length > 0 && !ViewTypeFilter.Contains(v.View.ViewType))
                    continue;
                if (UseCommandTypeFilter && !(v.View is ICommandableView c && (c.SupportedCommandTypes & CommandTypeFilter) != 0))
                    continue;
                tree.Nodes.Add(new TreeNode(v.View.ViewName) { Tag = id.Substring((guidPathFilter ?? "").Length) });
            }
        }

        private IEnumerable<TreeNode> Nodes => tree.Nodes.Cast<TreeNode>();

        public Control Control => tree;
        public bool ShowNone { get => showNone; set { showNone = value; Fill(); } }
        public bool MultiSelect { get; set; }
        public bool ShowCheckboxes { get => tree.CheckBoxes; set => tree.CheckBoxes = value; }

        public string SelectedViewId
        {
            get => tree.SelectedNode?.Tag as string;
            set => tree.SelectedNode = Nodes.FirstOrDefault(n => (string)n.Tag == value);
        }

        public string SelectedViewName => tree.SelectedNode?.Text;

        public IEnumerable<string> SelectedViewIds
        {
            get => SelectedViewId == null ? new string[0] : new[] { SelectedViewId };
            set => SelectedViewId = value?.FirstOrDefault();
        }

        public event EventHandler SelectionChanged;

        public IEnumerable<string> CheckedViewIds
        {
            get => Nodes.Where(n => n.Checked).Select(n => (string)n.Tag).ToList();
            set
            {
                var ids = new HashSet<string>(value ?? new string[0]);
                foreach (var n in Nodes)
                    n.Checked = ids.Contains((string)n.Tag);
            }
        }

        public event EventHandler CheckedChanged;

        private string[] viewTypeFilter;
        public string[] ViewTypeFilter { get => viewTypeFilter; set { viewTypeFilter = value; Fill(); } }
        private bool useCommandTypeFilter;
        public bool UseCommandTypeFilter { get => useCommandTypeFilter; set { useCommandTypeFilter = value; Fill(); } }
        private ViewCommandType commandTypeFilter;
        public ViewCommandType CommandTypeFilter { get => commandTypeFilter; set { commandTypeFilter = value; Fill(); } }
        public string GUIDPathFilter { get => guidPathFilter; set { guidPathFilter = value ?? ""; Fill(); } }
    }

    /// <summary>
    /// The two markers the views share.
    /// </summary>
    public class MarkerSynchronization : IMarkerSynchronization
    {
        private long marker1, marker2;

        public void ChangeMarkerTime1(long newMarkerTime, IView source) => marker1 = newMarkerTime;
        public void ChangeMarkerTime1(long newMarkerTime, IView source, bool bDoPanning) => marker1 = newMarkerTime;
        public long GetMarkerTime1() => marker1;
        public void ChangeMarkerTime2(long newMarkerTime, IView source) => marker2 = newMarkerTime;
        public void ChangeMarkerTime2(long newMarkerTime, IView source, bool bDoPanning) => marker2 = newMarkerTime;
        public long GetMarkerTime2() => marker2;
    }

    /// <summary>
    /// F1 on a registered control names its help topic (the client ships no help file).
    /// </summary>
    public class HelpService : IHelpService
    {
        public void RegisterHelp(Control ctrl, string helpTopic)
        {
            if (ctrl == null)
                return;
            ctrl.HelpRequested += (s, e) =>
            {
                ShowHelp(ctrl, helpTopic);
                e.Handled = true;
            };
        }

        public void ShowHelp(Control parent, string helpTopic) =>
            MessageBox.Show(parent, "Help topic: " + helpTopic, "Help");
    }

    /// <summary>
    /// One unit system, the units as the data gives them.
    /// </summary>
    public class UnitSystemManager : IUnitSystemManager
    {
        private const string Default = "Default";

        public event EventHandler UnitSystemChanging;
        public event EventHandler UnitSystemChanged;

        public bool UnitSystemEnabled => false;
        public string GetActiveUnitSystemName() => Default;
        public IList<string> GetUnitSystemNames() => new List<string> { Default };

        public void ChangeUnitSystem(string unitSystemName)
        {
            if (unitSystemName != Default)
                throw new ArgumentException("Unknown unit system " + unitSystemName);
            UnitSystemChanging?.Invoke(this, EventArgs.Empty);
            UnitSystemChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ApplyUnitSystem(IChannelInfo2 channel) { }
        public void ApplyUnitSystem(IEnumerable<IChannelInfo2> channels) { }
        public void SetDatFileUnitTable(object unitTable) { }

        public bool GetUnitInActiveUnitSystem(string storeName, string unitId, out string scaledUnit, out double unitFactor, out double unitOffset)
        {
            scaledUnit = unitId;
            unitFactor = 1;
            unitOffset = 0;
            return false;
        }
    }
}
