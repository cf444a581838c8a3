/*
 * Keyboard hooks for the FFT view. Each filter adds itself to the WinForms application message
 * loop when it is constructed, and from then on it sees every message before dispatch until
 * Dispose removes it. A filter acts only while the view, or its main print control, holds focus.
 * It turns key-down and key-up messages for S, Space, Z and M into press and release calls on the
 * chart, the spectrum manager and every scatter manager; for C it only sets a flag. The S, Space,
 * Z and M filters swallow the unmodified key-downs they act on, and key-ups pass through.
 */
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    public abstract class KeyFilterBase : IMessageFilter, System.IDisposable
    {
        #region message constants
        /// <summary>
        /// Win32 keyboard message identifiers, compared against Message.Msg in the filters below.
        /// </summary>
        protected const int WM_KEYDOWN = 0x0100;
        protected const int WM_KEYUP = 0x0101;
        protected const int WM_SYSKEYUP = 0x0105;
        protected const int WM_SYSKEYDOWN = 0x0100;
        #endregion
        #region methods
        #region constructor / destructor
        /// <summary>
        /// Every filter is live from construction until Dispose, and one that is never disposed
        /// stays in the application's filter list.
        /// </summary>
        protected KeyFilterBase()
        {
            Application.AddMessageFilter(this);
        }
        /// <summary>
        /// Returning true stops the message from reaching its target control; false lets normal
        /// dispatch continue.
        /// </summary>
        public abstract bool PreFilterMessage(ref Message m);

        /// <summary>
        /// Subclasses call this before dropping their manager reference.
        /// </summary>
        public virtual void Dispose()
        {
            Application.RemoveMessageFilter(this);
        }
        #endregion
        #endregion
    }

    public abstract class KeyFilterSlave : KeyFilterBase
    {
        protected AllSlavesManager allSlavesManager;

        protected KeyFilterSlave(AllSlavesManager allSlaveManager)
        {
            allSlavesManager = allSlaveManager;
        }
        public override void Dispose()
        {
            // Unregistering comes first because PreFilterMessage dereferences allSlavesManager and
            // must not run once it is null.
            base.Dispose();
            allSlavesManager = null;
        }
    }

    public abstract class KeyFilter : KeyFilterBase
    {
        protected Manager manager;

        protected KeyFilter(Manager m)
        {
            this.manager = m;
        }

        public override void Dispose()
        {
            // Same order as in KeyFilterSlave: stop receiving messages, then release the manager.
            base.Dispose();
            manager = null;
        }
    }

    public class SKeyFilter : KeyFilter
    {
        public SKeyFilter(Manager manager) : base(manager) { }

        /// <summary>
        /// S works as a hold key. An unmodified key-down calls LetterSDown and swallows the
        /// message, and the key-up calls LetterSUp and lets it through.
        /// </summary>
        public override bool PreFilterMessage(ref Message m)
        {
            Control mainControl = manager.View.GetMainPrintControl();
            // When there is no main print control, the focus test is skipped and messages are
            // still handled.
            if (mainControl != null)
            {
                if (!mainControl.ContainsFocus)
                {
                    return false;
                }
            }

            if (manager.View.DisposedOrDisposing())
            {
                return false;
            }

            Keys skey = Keys.S;

            if (m.Msg == WM_KEYUP)
            {
                // WParam carries the virtual-key code, which equals the Keys value for an
                // unmodified letter key.
                if ((int)m.WParam == (int)skey)
                {
                    manager.Chart.LetterSUp();
                }
            }
            else if (m.Msg == WM_KEYDOWN && Control.ModifierKeys == Keys.None)
            {
                if ((int)m.WParam == (int)skey)
                {
                    manager.Chart.LetterSDown();
                    return true;
                }
            }
            else if (m.Msg == WM_SYSKEYUP || m.Msg == WM_KEYDOWN)
            {
                // Reached by a key-down while Shift, Ctrl or Alt is held, or by a system key-up;
                // either way S is reported released, so the chart does not stay in its pressed
                // state.
                manager.Chart.LetterSUp();
            }
            return false;
        }
    }

    public class Space_Z_M_KeyFilter : KeyFilterSlave
    {
        public Space_Z_M_KeyFilter(AllSlavesManager allSlavesManager) : base(allSlavesManager) { }

        /// <summary>
        /// Same hold-key pattern as the S filter, for three keys: Space and Z go to the spectrum
        /// manager, and M goes to each scatter manager.
        /// </summary>
        public override bool PreFilterMessage(ref Message m)
        {
            Control mainControl = allSlavesManager.View.GetMainPrintControl();
            if (mainControl != null)
            {
                if (!mainControl.ContainsFocus)
                {
                    return false;
                }
            }

            if (allSlavesManager.View.DisposedOrDisposing())
            {
                return false;
            }

            const Keys space = Keys.Space;
            const Keys z = Keys.Z;
            const Keys m2 = Keys.M;

            if (m.Msg == WM_KEYUP)
            {
                if ((int)m.WParam == (int)space)
                {
                    allSlavesManager.SpectrumManager.SpaceUp();
                }
                else if ((int)m.WParam == (int)z)
                {
                    allSlavesManager.SpectrumManager.LetterZUp();
                }
                else if ((int)m.WParam == (int)m2)
                {
                    foreach (var sm in allSlavesManager.ScatterManagers)
                        sm.LetterMUp();
                }
            }
            else if (m.Msg == WM_KEYDOWN && Control.ModifierKeys == Keys.None)
            {
                if ((int)m.WParam == (int)space)
                {
                    allSlavesManager.SpectrumManager.SpaceDown();
                    return true;
                }
                else if ((int)m.WParam == (int)z)
                {
                    allSlavesManager.SpectrumManager.LetterZDown();
                    return true;
                }
                else if ((int)m.WParam == (int)m2)
                {
                    foreach (var sm in allSlavesManager.ScatterManagers)
                        sm.LetterMDown();
                    return true;
                }
            }
            else if (m.Msg == WM_SYSKEYUP || m.Msg == WM_KEYDOWN)
            {
                // A modified key-down or a system key-up releases all three keys at once.
                allSlavesManager.SpectrumManager.SpaceUp();
                allSlavesManager.SpectrumManager.LetterZUp();
                foreach (var sm in allSlavesManager.ScatterManagers)
                    sm.LetterMUp();
            }
            return false;
        }
    }

    public class CKeyFilter : KeyFilterSlave
    {
        /// <summary>
        /// Set on a C key-down and cleared on the C key-up; only messages that arrive while the
        /// view contains focus change it.
        /// </summary>
        public bool LetterCIsDown = false;

        public CKeyFilter(AllSlavesManager allSlavesManager) : base(allSlavesManager) { }
        /// <summary>
        /// Unlike the other filters, this one tests focus on the view itself, skips the disposal
        /// check, ignores modifiers and never swallows a message.
        /// </summary>
        public override bool PreFilterMessage(ref Message m)
        {
            Control c = allSlavesManager.View;
            if (c != null)
            {
                if (!c.ContainsFocus)
                {
                    return false;
                }
            }

            const Keys key = Keys.C;

            if (m.Msg == WM_KEYUP)
            {
                if ((int)m.WParam == (int)key)
                    LetterCIsDown = false;
            }
            else if (!LetterCIsDown && m.Msg == WM_KEYDOWN) //normal key down
            {
                // Auto-repeated key-downs while C is held skip this branch because the flag is
                // already set.
                if ((int)m.WParam == (int)key)
                    LetterCIsDown = true;
            }

            return false;
        }
    }
}
