/*
 * Holds a list of protectable elements together with the protection manager that knows their
 * schemes, and writes them to one file through CExportToXmlWithProtection.SaveToXml. The
 * single-element constructor wraps its argument in a new list. The list constructor keeps the
 * caller's list instance, so later changes to that list show up in the next export.
 */
using System.Collections.Generic;

namespace cytaRio.Shared
{
    public class CExportToIO
    {
        #region Constructor
        public CExportToIO(List<IProtectableElement> protectableElements, IProtectionManager protectionManager)
        {
            this.protectableElements = protectableElements;
            this.protectionManager = protectionManager;
        }

        public CExportToIO(IProtectableElement protectableElement, IProtectionManager protectionManager)
        {
            protectableElements = new List<IProtectableElement>();
            protectableElements.Add(protectableElement);
            this.protectionManager = protectionManager;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Both flags are true, so the unprotected and protected sections are both written; the
        /// bool result of SaveToXml is dropped.
        /// </summary>
        public void Export(string fileNamePath)
        {
            CExportToXmlWithProtection.SaveToXml(protectionManager, protectableElements, fileNamePath, true, true);
        }

        protected List<IProtectableElement> GetProtectableElementsToExport()
        {
            return protectableElements;
        }
        #endregion

        #region Members
        protected List<IProtectableElement> protectableElements;
        protected IProtectionManager protectionManager;
        #endregion
    }
}
