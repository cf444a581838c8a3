/*
 * Base user control that hides its content behind a full-size password overlay while its
 * protectable element is locked. Init decides the lock state from the protection manager and the
 * element's own Unlocked flag, and shows or hides the overlay to match. Typing the right password
 * in the overlay calls CheckPasswordHandler, which hashes it with SHA256, compares it to the
 * element's scheme and calls Unlock. Lock and Unlock keep bLocked, the element's Unlocked flag and
 * the overlay's visibility in step.
 */
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Common.Protection
{
    public class ProtectedUserControl : UserControl, IProtectableGUIElement
    {
        protected IProtectionManager protectionManager;

        protected IProtectableElement protectableElement;

        protected ProtectionControl protectionControl;

        /// <summary>
        /// True while the overlay covers the control, and also true when there is no element at
        /// all.
        /// </summary>
        protected bool bLocked;

        public ProtectedUserControl(IProtectionManager protectionManager, IProtectableElement protectedElement)
        {
            this.protectionManager = protectionManager;

            Init(protectedElement);
        }

        private void Init(IProtectableElement protectableElement)
        {
            this.protectableElement = protectableElement;

            // A null element counts as locked. A protected element stays locked unless its
            // Unlocked flag is already set, so unlocking through one control carries over to any
            // control later configured with the same element.
            bLocked = protectableElement == null || (protectionManager.IsProtected(protectableElement) && !protectableElement.Unlocked);

            if (protectableElement != null)
            {
                // The overlay is created once and reused when ConfigureProtectedElement switches
                // to another element.
                if (protectionControl == null)
                {
                    protectionControl = new ProtectionControl(CheckPasswordHandler);
                }
                protectionControl.Dock = DockStyle.Fill;
                Controls.Add(protectionControl);
                // Docked to fill and brought to front so that, when visible, it covers every other
                // child control.
                protectionControl.BringToFront();
                protectionControl.Visible = bLocked;
            }
        }

        public void ConfigureProtectedElement(IProtectableElement protectableElement)
        {
            Init(protectableElement);
            if (protectionControl != null)
            {
                // Clears any password typed for the previous element.
                protectionControl.ClearPassword();
            }
        }

        public IProtectableElement ProtectableElement
        {
            get { return protectableElement; }
        }

        public bool Locked
        {
            get { return bLocked; }
        }

        public bool Protected
        {
            get
            {
                if (protectableElement == null)
                {
                    // A missing element is reported as protected.
                    return true;
                }
                return protectionManager.IsProtected(protectableElement);
            }
        }

        public void Lock()
        {
            // Does nothing when the control is already locked, has no element, or its element is
            // not protected.
            if (bLocked || protectableElement == null || !protectionManager.IsProtected(protectableElement))
            {
                return;
            }

            bLocked = true;
            protectableElement.Unlocked = false;

            protectionControl.BringToFront();
            protectionControl.Visible = true;
        }

        public void Unlock()
        {
            // Applies the same guards as Lock, mirrored for the unlocked state.
            if (!bLocked || protectableElement == null || !protectionManager.IsProtected(protectableElement))
            {
                return;
            }

            bLocked = false;
            protectableElement.Unlocked = true;
            protectionControl.Visible = false;
        }

        private ProtectionProblem CheckPasswordHandler(string password)
        {
            if (protectableElement == null)
            {
                // ProtectionControl shows no error for NoPassword, because it only reports
                // IncorrectPassword.
                return ProtectionProblem.NoPassword;
            }

            bool OK = false;
            var protectionScheme = protectionManager.GetProtectionScheme(protectableElement);
            // If the manager has no scheme for the element, OK stays false and the password is
            // reported as incorrect.
            if (protectionScheme != null)
            {
                var info = protectionScheme.ProtectionInfo;

                // Hashed with SHA256, as in the password dialogs, before it is compared with the
                // scheme's stored password.
                var hasher = CPasswordHasher.GetHasher(ProtectionHashType.SHA256);
                byte[] hashedPassword = hasher.HashPassword(password);
                OK = info.CheckPassword(hashedPassword);
                if (OK)
                {
                    Unlock();
                }                
            }

            return OK ? ProtectionProblem.OK : ProtectionProblem.IncorrectPassword;
        }
    }
}
