/*
 * Binds a combination-table wrapper to a SpectrumCombinationTableSettings copy and forwards data
 * updates, clearing, height queries and refreshes to the inner control. The wrapper must exist
 * before ApplySettings runs, because that method reaches the control through Wrapper. The settings
 * are cloned both on the way in and on the way out, so the table changes only when settings are
 * explicitly applied.
 */
using qualelia.Utility;
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using System.Collections.Generic;
using System.Xml;
using ObjectModel = System.Collections.ObjectModel;

namespace qualelia.View.FFT
{
    public class SpectrumCombinationTableManager : TableManager
    {
        public SpectrumCombinationTableManager(CustomPrintControlChild printControl, SpectrumManager slaveManager)
            : base(printControl, slaveManager)
        {
            // The wrapper is created before tableSettings because the ApplySettings call below
            // dereferences Wrapper.TableControl.
            control = new SpectrumCombinationTableControlWrapper(printControl, slaveManager);
            tableSettings = new SpectrumCombinationTableSettings(slaveManager.View.Mode);
            ApplySettings(tableSettings);
        }

        /// <summary>
        /// These casts succeed because this class stores only SpectrumCombinationTableSettings in
        /// tableSettings; any other type stored there would throw InvalidCastException.
        /// </summary>
        public bool AutoSort => ((SpectrumCombinationTableSettings)tableSettings).AutoSort;

        public SpectrumCombinationsTableColumn AutoSortColumn => ((SpectrumCombinationTableSettings)tableSettings).AutoSortColumn;

        public SpectrumCombinationTableSettings Settings => (SpectrumCombinationTableSettings)tableSettings;

        /// <summary>
        /// Is null if control is not a SpectrumCombinationTableControlWrapper, which makes every
        /// forwarding method below throw.
        /// </summary>
        public SpectrumCombinationTableControlWrapper Wrapper => control as SpectrumCombinationTableControlWrapper;

        public void UpdateDataSource(List<SpectrumCombinationValuesForTable> inspectraSpectrumValues, List<System.Guid> curveIds)
        {
            Wrapper.TableControl.UpdateDataSource(inspectraSpectrumValues, curveIds);
        }

        public override int GetRequiredTableHeight()
        {
            return Wrapper.TableControl.GetRequiredHeight();
        }

        public override void ClearTable(System.Guid curveId)
        {
            Wrapper.TableControl.ClearTable(curveId);
        }

        public override void ClearTable()
        {
            Wrapper.TableControl.ClearTable();
        }

        public override TableSettings CreateSettings()
        {
            return tableSettings.Clone();
        }

        public override void ApplySettings(TableSettings tableSettings)
        {
            // Settings of another table type become null here and are ignored. Otherwise a private
            // clone is stored, and the control receives column visibility first and then sorting.
            var settings = tableSettings.Clone() as SpectrumCombinationTableSettings;
            if (settings == null)
                return;

            this.tableSettings = settings;
            Wrapper.TableControl.ApplyColumnVisibilitySettings(settings);
            Wrapper.TableControl.ApplySorting(settings);
        }

        public static SpectrumCombinationTableSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            return SpectrumCombinationTableSettings.LoadFromXml(mode, node);
        }

        public override void SaveToXml(XmlWriter xmlOut)
        {
            // Writes nothing when the stored settings are not of this type.
            var settings = tableSettings as SpectrumCombinationTableSettings;
            if (settings == null)
                return;

            settings.SaveToXml(xmlOut);
        }

        public override void RefreshVariableData()
        {
            Wrapper.TableControl.RefreshVariableData();
        }
    }
}
