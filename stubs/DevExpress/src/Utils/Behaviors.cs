// Stands in for DevExpress.Utils.Behaviors, DevExpress.Utils.Win.Hook and DevExpress.XtraEditors.DXErrorProvider (DevExpress WinForms):
// the disabled-cell behavior of grid views, the application message hook and the error icons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Behaviors.Common;

namespace DevExpress.Utils.Behaviors
{
    public abstract class Behavior
    {
        internal abstract void Attach(object target);
    }

    /// <summary>Attaches behaviors to views or controls.</summary>
    public class BehaviorManager : Component, ISupportInitialize
    {
        readonly Dictionary<object, Behavior[]> behaviors = new Dictionary<object, Behavior[]>();
        public BehaviorManager() { }
        public BehaviorManager(IContainer container) { container?.Add(this); }
        public void SetBehaviors(object target, Behavior[] items)
        {
            behaviors[target] = items;
            foreach (var b in items) b?.Attach(target);
        }
        public Behavior[] GetBehaviors(object target) => behaviors.TryGetValue(target, out var b) ? b : new Behavior[0];
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils.Behaviors.Common
{
    public class ProcessCellEventArgs : EventArgs
    {
        public ProcessCellEventArgs(int recordId, string fieldName) { RecordId = recordId; FieldName = fieldName; }
        public int RecordId { get; }
        public string FieldName { get; }
        public bool Disabled { get; set; }
    }

    /// <summary>Tells the disabled-cell behavior which cells are disabled.</summary>
    public class DisabledCellEvents : Component
    {
        public DisabledCellEvents() { }
        public DisabledCellEvents(IContainer container) { container?.Add(this); }
        public event EventHandler<ProcessCellEventArgs> ProcessingCell;
        internal bool IsDisabled(object sender, int recordId, string fieldName)
        {
            var e = new ProcessCellEventArgs(recordId, fieldName);
            ProcessingCell?.Invoke(sender, e);
            return e.Disabled;
        }
    }

    /// <summary>Shows disabled cells (per DisabledCellEvents) in their appearance and keeps them from editing.</summary>
    public class DisabledCellBehavior : Behavior
    {
        AppearanceObject appearance;
        DisabledCellEvents events;
        public static DisabledCellBehavior Create(Type sourceType, string expression, AppearanceObject appearance, DisabledCellEvents events)
            => new DisabledCellBehavior { appearance = appearance, events = events };
        internal override void Attach(object target)
        {
            if (!(target is DevExpress.XtraGrid.Views.Grid.GridView view)) return;
            view.cellDisabled = (row, column) => events != null && events.IsDisabled(view, row, column?.FieldName);
            view.disabledCellAppearance = appearance;
        }
    }
}

namespace DevExpress.XtraGrid.Extensions
{
    public class GridViewDisabledCellSource { }
}

namespace DevExpress.Utils.Win.Hook
{
    public interface IHookController
    {
        bool InternalPreFilterMessage(int Msg, Control wnd, IntPtr HWnd, IntPtr WParam, IntPtr LParam);
        bool InternalPostFilterMessage(int Msg, Control wnd, IntPtr HWnd, IntPtr WParam, IntPtr LParam);
        IntPtr OwnerHandle { get; }
    }

    /// <summary>Hands the application's messages to the registered controllers.</summary>
    public class HookManager : IMessageFilter
    {
        static HookManager def;
        readonly List<IHookController> controllers = new List<IHookController>();
        public static HookManager DefaultManager => def ?? (def = new HookManager());
        public void AddController(IHookController controller)
        {
            if (controllers.Count == 0) Application.AddMessageFilter(this);
            if (!controllers.Contains(controller)) controllers.Add(controller);
        }
        public void RemoveController(IHookController controller)
        {
            controllers.Remove(controller);
            if (controllers.Count == 0) Application.RemoveMessageFilter(this);
        }
        public bool PreFilterMessage(ref Message m)
        {
            var wnd = Control.FromHandle(m.HWnd);
            bool handled = false;
            foreach (var c in controllers.ToArray()) handled |= c.InternalPreFilterMessage(m.Msg, wnd, m.HWnd, m.WParam, m.LParam);
            return handled;
        }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }

    public class DXErrorProvider : Component
    {
        readonly ErrorProvider provider = new ErrorProvider();
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) { container?.Add(this); }
        public ContainerControl ContainerControl { get => provider.ContainerControl; set => provider.ContainerControl = value; }
        public void SetError(Control control, string text) => provider.SetError(control, text);
        public void SetError(Control control, string text, ErrorType type) => provider.SetError(control, text);
        public string GetError(Control control) => provider.GetError(control);
        public void ClearErrors() => provider.Clear();

        /// <summary>The icon shown for an error type.</summary>
        public static Image GetErrorIconInternal(ErrorType type)
        {
            Icon icon = type == ErrorType.Information ? SystemIcons.Information : type == ErrorType.Warning ? SystemIcons.Warning : SystemIcons.Error;
            return new Bitmap(icon.ToBitmap(), 16, 16);
        }
        protected override void Dispose(bool disposing) { if (disposing) provider.Dispose(); base.Dispose(disposing); }
    }
}
