/*
 * Connects a time-table wrapper to the shared table manager interface and forwards data updates,
 * height queries and clearing to the inner time table control. This table has no settings of its
 * own: the stored settings are always a plain TableSettings for the view's mode. Applying, loading
 * and saving settings carries no values, and refreshing variable data does nothing.
 */
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    public class TimeTableManager : TableManager
    {
        public TimeTableManager(CustomPrintControlChild printControl, TimeManager slaveManager)
            : base(printControl, slaveManager)
        {
            control = new TimeTableControlWrapper(printControl, slaveManager);
            tableSettings = new TableSettings(slaveManager.View.Mode);
            // ApplySettings ignores its argument and stores yet another default TableSettings for
            // the view's mode.
            ApplySettings(tableSettings);
        }

        public void UpdateDataSource(List<TimeValuesForTable> inspectraTimeValues, List<System.Guid> curveIds)
        {
            Wrapper.TimeTableControl.UpdateDataSource(inspectraTimeValues, curveIds);
        }

        public TimeTableControlWrapper Wrapper => control as TimeTableControlWrapper;

        public override int GetRequiredTableHeight()
        {
            return Wrapper.TimeTableControl.GetRequiredHeight();
        }

        public override void ClearTable(System.Guid curveId)
        {
            Wrapper.TimeTableControl.ClearTable(curveId);
        }

        public override void ClearTable()
        {
            Wrapper.TimeTableControl.ClearTable();
        }

        public override TableSettings CreateSettings()
        {
            return tableSettings.Clone();
        }
        
        public override void ApplySettings(TableSettings tableSettings)
        {
            // The passed settings are discarded and nothing is sent to the time table control.
            this.tableSettings = new TableSettings(slaveManager.View.Mode);
        }

        /// <summary>
        /// The node is never read; the result is a default TableSettings for the given mode.
        /// </summary>
        public static TableSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            return new TableSettings(mode);
        }

        /// <summary>
        /// Writes no XML, which is consistent with LoadFromXml reading nothing.
        /// </summary>
        public override void SaveToXml(XmlWriter xmlOut) 
        {
        }

        public override void RefreshVariableData() { }
    }

}
