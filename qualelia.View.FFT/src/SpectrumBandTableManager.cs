/*
 * Ties a band-table wrapper to a typed settings object and forwards data, clearing, focus and
 * highlighting calls to the inner table control. The constructor creates the wrapper before the
 * settings because ApplySettings reaches the control through Wrapper. The live settings are a
 * private copy: ApplySettings clones what it receives and pushes column visibility and then
 * sorting to the control. CreateSettings hands out another clone, so a caller's edits change
 * nothing until that object is applied again.
 */
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using System.Collections.Generic;
using System.Xml;
using ObjectModel = System.Collections.ObjectModel;

namespace qualelia.View.FFT
{
    public class SpectrumBandTableManager : TableManager
    {
        public SpectrumBandTableManager(CustomPrintControlChild printControl, SpectrumManager slaveManager)
            : base(printControl, slaveManager)
        {
            control = new SpectrumBandTableControlWrapper(printControl, slaveManager);
            tableSettings = new SpectrumBandTableSettings(slaveManager.View.Mode);
            // Routing the new settings through ApplySettings stores a clone of them and brings the
            // control's visible columns and sort in line with them.
            ApplySettings(tableSettings);
        }

        /// <summary>
        /// The direct casts hold because this class stores only SpectrumBandTableSettings in
        /// tableSettings, in the constructor and in ApplySettings. Any other type stored there
        /// would make these properties throw InvalidCastException.
        /// </summary>
        public bool AutoSort => ((SpectrumBandTableSettings)tableSettings).AutoSort;

        public SpectrumBandTableColumn AutoSortColumn => ((SpectrumBandTableSettings)tableSettings).AutoSortColumn;

        public SpectrumBandTableSettings Settings => (SpectrumBandTableSettings)tableSettings;

        /// <summary>
        /// Uses 'as', so this is null if control holds another type, and every forwarding call
        /// below would then throw NullReferenceException.
        /// </summary>
        public SpectrumBandTableControlWrapper Wrapper => control as SpectrumBandTableControlWrapper;

        public void UpdateDataSource(List<SpectrumBandValuesForTableExtended> inspectraSpectrumValues, List<System.Guid> curveIds)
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
            // The cast yields null for settings of any other table type, and the call then returns
            // without changing the stored settings or the control.
            var settings = tableSettings.Clone() as SpectrumBandTableSettings;
            if (settings == null)
                return;

            // Storing the clone rather than the argument keeps later edits to the caller's object
            // from silently changing the live settings.
            this.tableSettings = settings;
            Wrapper.TableControl.ApplyColumnVisibilitySettings(settings);
            Wrapper.TableControl.ApplySorting(settings);
        }

        /// <summary>
        /// Delegates to the settings type, which starts from defaults for the given mode and
        /// overrides them with any values found under node.
        /// </summary>
        public static SpectrumBandTableSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            return SpectrumBandTableSettings.LoadFromXml(mode, node);
        }

        public override void SaveToXml(XmlWriter xmlOut)
        {
            // If the stored settings are not of the band type, nothing is written, so no settings
            // element appears in the output.
            var settings = tableSettings as SpectrumBandTableSettings;
            if (settings == null)
                return;

            settings.SaveToXml(xmlOut);
        }

        public override void RefreshVariableData()
        {
            Wrapper.TableControl.RefreshVariableData();
        }

        /// <summary>
        /// Returns the metadata of the focused band and reports that band's number and curve id
        /// through the out parameters.
        /// </summary>
        public ViewBandMetadata GetFocusedSpectrumBandMetadata(out int bandNumber, out System.Guid curveGuid)
        {
            return Wrapper.TableControl.GetFocusedSpectrumBandMetadata(out bandNumber, out curveGuid);
        }

        /// <summary>
        /// Unlike GetFocusedSpectrumBandMetadata, this returns no metadata and fills only the band
        /// number and curve id.
        /// </summary>
        public void GetFocusedSpectrumBandMetadataSupportingGroupFocus(out int bandNumber, out System.Guid curveGuid)
        {
            Wrapper.TableControl.GetFocusedSpectrumBandMetadataSupportingGroupFocus(out bandNumber, out curveGuid);
        }

        public void SetFocusedSpectrumBandMetadata(System.Guid curveGuid, int bandNumber)
        {
            Wrapper.TableControl.SetFocusedSpectrumBandMetadata(curveGuid, bandNumber);
        }

        public void EnableBandHighlighting(bool enable)
        {
            Wrapper.TableControl.EnableBandHighlighting(enable);
        }
    }
}
