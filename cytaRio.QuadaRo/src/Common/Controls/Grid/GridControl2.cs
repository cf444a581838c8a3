/*
 * Replays key strokes onto grid editors in offline mode. For TextEdit controls, five Ctrl
 * shortcuts map directly to clipboard and edit calls. Any other key, or any other control, goes
 * through the protected OnKeyDown, reached by reflection, either on the BaseEdit itself or on the
 * grid.
 */
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using qualelia.Client.View;

namespace cytaRio.QuadaRo.Common.Controls.Grid
{
    /// <summary>
    /// derived class that implements some Windows.Forms events 
    /// needed in offline mode
    /// </summary>
    public class GridControl2 : GridControl, IOfflineSendKeys
    {
        public bool SendKeys(System.Windows.Forms.Control c, System.Windows.Forms.Keys keys)
        {
            if (c is TextEdit)
            {
                TextEdit te = (TextEdit)c;

                // The comparison is exact, so Ctrl+Shift+C or any other extra modifier does not
                // match and falls through to OnKeyDown.
                if (keys == (System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control))
                {
                    te.Copy();
                    return true;
                }
                if (keys == (System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control))
                {
                    te.Paste();
                    return true;
                }
                if (keys == (System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control))
                {
                    te.Cut();
                    return true;
                }
                if (keys == (System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control))
                {
                    te.SelectAll();
                    return true;
                }
                if (keys == (System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control))
                {
                    te.Undo();
                    return true;
                }
            }

            //call protected "OnKeyDown" method
            System.Windows.Forms.KeyEventArgs args = new System.Windows.Forms.KeyEventArgs(keys);
            BaseEdit edit = c as BaseEdit;
            if (edit != null)
            {
                // The null-conditional call skips the invoke when no OnKeyDown is found. The
                // editor's handler reports back by setting Handled on the shared args, which
                // becomes the return value.
                edit.GetType().GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(edit, new object[] { args });

                return args.Handled;
            }
            // A control that is not an editor sends the key to the grid's own handler, and the
            // result is true whatever that handler does.
            base.GetType().GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(this, new object[] { args });
            return true;
        }
    }
}
