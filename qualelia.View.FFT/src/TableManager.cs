/*
 * Declares what a spectrum view table manager provides: refreshing changing values, reporting its
 * height, clearing one curve or everything, saving to XML, and creating and applying
 * TableSettings.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using qualelia.View.Utility;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    public abstract class TableManager
    {
        protected TableSettings tableSettings;
        protected CustomPrintControlBase printControl;
        protected SlaveGraphManager slaveManager;
        protected CustomPrintControlChild control;

        /// <summary>
        /// Exposes the control field; the constructor stores its argument in printControl instead.
        /// </summary>
        public CustomPrintControlChild TableControl => control;
        /// <summary>
        /// Refresh function for refreshing variable data like peak or RMS.
        /// </summary>
        public abstract void RefreshVariableData();

        public abstract int GetRequiredTableHeight();

        /// <summary>
        /// Reset Table of curveId
        /// </summary>
        public abstract void ClearTable(Guid curveId);

        public abstract void ClearTable();

        public abstract void SaveToXml(XmlWriter xmlOut);

        /// <summary>
        /// Stores the print control and slave manager for derived classes; tableSettings is not set
        /// here.
        /// </summary>
        protected TableManager(CustomPrintControlChild printControl, SlaveGraphManager slaveManager)
        {
            this.printControl = printControl;
            this.slaveManager = slaveManager;
        }

        public abstract TableSettings CreateSettings();
        public abstract void ApplySettings(TableSettings tableSettings);
    }
}
