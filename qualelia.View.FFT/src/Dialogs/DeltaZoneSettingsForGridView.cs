/*
 * Wraps one DeltaZoneSettings as a grid row, joining it with the curve list in AcSettings and with
 * optional spectrum band metadata. Properties read and write straight through to Settings and
 * SpectrumBandMetadata, so edits in the grid change those shared objects in place. The curve is
 * found by matching CurveId against AcSettings.curveSettingsList. A negative Settings.BandNumber
 * marks a dynamic zone, the only kind whose delta and center can be edited. Sorting passes the row
 * itself to CompareTo, which defers to Settings.CompareTo.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Reflection;

namespace qualelia.View.FFT.Dialogs
{
    [Obfuscation]
    public class DeltaZoneSettingsForGridView : IComparable
    {
        /// <summary> Whole Settings object </summary>
        public DeltaZoneSettings Settings;

        /// <summary> Channel ID parser, parser corresponding with container holding settings </summary>
        public qualelia.Client.Data.IChannelIdParser Parser;

        /// <summary>
        /// Optional band data: when set, it wins over Settings when reading Enabled, and it also
        /// receives writes to Enabled, Color and Collapsed.
        /// </summary>
        public ViewBandMetadata SpectrumBandMetadata;

        /// <summary>
        /// Key matched against CurveSettings.CurveId in AcSettings.curveSettingsList; when no entry
        /// matches, CurveForCombo shows the "All" item.
        /// </summary>
        public System.Guid CurveId;

        public DeltaZoneSettingsForGridView()
        {
            AcSettings = null;
            CurveId = System.Guid.Empty;
            Settings = null;
            Parser = null;
        }

        public DeltaZoneSettingsForGridView(AcSettings acSettings, System.Guid curveId, DeltaZoneSettings settings,
            qualelia.Client.Data.IChannelIdParser parser)
        {
            this.AcSettings = acSettings;
            CurveId = curveId;
            Settings = settings;
            Parser = parser;
        }
        
        /// <summary>
        /// Same as the four-argument constructor, but also attaches band metadata.
        /// </summary>
        public DeltaZoneSettingsForGridView(AcSettings acSettings, System.Guid curveId, DeltaZoneSettings settings,
            qualelia.Client.Data.IChannelIdParser parser, ViewBandMetadata spectrumBandMetadata)
        {
            this.AcSettings = acSettings;
            CurveId = curveId;
            Settings = settings;
            Parser = parser;
            SpectrumBandMetadata = spectrumBandMetadata;
        }
        
        public AcSettings AcSettings { get; set; }

        public CurveForCombo CurveForCombo
        {
            // Builds a new combo item on each read. The description comes from the parser if there
            // is one; otherwise it is InspectraId, or DataId when InspectraId is null or empty.
            get
            {
                // A null AcSettings is treated like a curve that is not found.
                CurveSettings cs = AcSettings?.curveSettingsList.Find(x => x.CurveId == CurveId);
                if (cs != null)
                {
                    string descr;
                    if (Parser != null)
                        descr = cs.GetDescription(Parser);
                    else
                        descr = String.IsNullOrEmpty(cs.InspectraId) ? cs.DataId : cs.InspectraId; 
                    return new CurveForCombo(cs.CurveId, descr);
                }
                else
                    return new CurveForCombo(Guid.Empty, Properties.Resources.All);
            }
            // Ignores null; otherwise copies the chosen ID into both the row and the stored
            // settings so the two stay in step.
            set 
            {
                CurveForCombo cfc = value;
                if (cfc == null)
                    return;

                CurveId = cfc.CurveId;
                Settings.CurveChannelId = cfc.CurveId;
            }
        }

        public CurveSettings CurveSettings
        {
            get
            {
                if (AcSettings == null)
                    return null;
                // Linear scan that returns the first entry with a matching CurveId.
                for (int i = 0; i < AcSettings.curveSettingsList.Count; i++)
                    if (AcSettings.curveSettingsList[i].CurveId == CurveId)
                        return AcSettings.curveSettingsList[i];
                return null;
            }
        }

        public string GroupString
        {
            get
            {
                if (CurveSettings == null)
                    return String.Empty;

                // Uses the same description rule as CurveForCombo, but returns an empty string
                // instead of "All" when no curve matches.
                CurveSettings cs = AcSettings?.curveSettingsList.Find(x => x.CurveId == CurveId);
                if (cs == null)
                    return String.Empty;

                string descr;
                if (Parser != null)
                    descr = cs.GetDescription(Parser);
                else
                    descr = String.IsNullOrEmpty(cs.InspectraId) ? cs.DataId : cs.InspectraId;
                return descr;
            }
        }
        
        public bool Enabled
        {
            get
            {
                // Band metadata takes precedence; Settings is used only when there is no metadata,
                // and missing settings read as disabled.
                if (SpectrumBandMetadata != null)
                    return SpectrumBandMetadata.ShowBand;
                
                if (Settings == null) return false;
                return Settings.Enabled;
            }
            set
            {
                if (SpectrumBandMetadata != null)
                    SpectrumBandMetadata.ShowBand = value;
                
                if (Settings != null)
                    Settings.Enabled = value;
            }
        }

        /// <summary>
        /// Returns the row itself so a sortable column can order rows through CompareTo.
        /// </summary>
        public DeltaZoneSettingsForGridView ComparisonObjectForSorting
        {
            get
            {
                return this;
            }
        }

        public Color Color
        {
            get
            {
                // Reads only from Settings, even when band metadata exists, although the setter
                // writes to both.
                if (Settings == null) return Color.Empty;
                return Settings.Color;
            }
            set
            {
                if (SpectrumBandMetadata != null)
                    SpectrumBandMetadata.Color = value;
                
                if (Settings != null)
                    Settings.Color = value;
            }
        }

        public string DeltaString
        {
            get
            {
                if (Settings == null) return String.Empty;
                // For a dynamic zone the delta is shown as the default value of DynSettingsDelta;
                // for a fixed band it is the read-only description text.
                if (Settings.BandNumber < 0)
                    return Settings.DynSettingsDelta.DefaultValue.ToString();
                return Settings.DeltaDescription;
            }
            set
            {
                if (Settings == null) return;
                // Only dynamic zones accept edits; for fixed bands the value is silently ignored.
                // For example, "2.5" stores 2.5, while "-1" or "abc" raises InvalidCastException
                // with the resource message and leaves the stored value unchanged.
                if (Settings.BandNumber < 0)
                {
                    try
                    {
                        double val = Convert.ToDouble(value);
                        if (val >= 0)
                            Settings.DynSettingsDelta.DefaultValue = val;
                        else throw new Exception();
                    }
                    catch (Exception)
                    {
                        throw new InvalidCastException(Properties.Resources.EnterCorrectDeltaDecimal);
                    }
                }
            }
        }

        public object CenterProperty
        {
            get
            {
                if (Settings == null) return null;
                // Dynamic zones expose the DynSettings object for an editor; fixed bands expose
                // their center description string.
                if (Settings.BandNumber < 0)
                    return Settings.DynSettings;
                 return Settings.CenterDescription;
            }
            set
            {
                if (Settings == null) return;
                // A value that is not a DynValueSettings becomes null through the as cast.
                if (Settings.BandNumber < 0)
                    Settings.DynSettings = value as Utility.DynValueSettings;
             
            }
        }

        public string BandName
        {
            get
            {
                if (SpectrumBandMetadata == null) return String.Empty;
                return SpectrumBandMetadata.Name;
            }
        }

        /// <summary>
        /// Comes from the band metadata, not from Settings.BandNumber; without metadata it is -1.
        /// </summary>
        public int BandNumber
        {
            get
            {
                if (SpectrumBandMetadata == null) return -1;
                return SpectrumBandMetadata.BandNumber;
            }
        }

        public bool Collapsed
        {
            get
            {
                if (SpectrumBandMetadata == null) return false;
                return SpectrumBandMetadata.ShowCollapsed;
            }
            set
            {
                if (SpectrumBandMetadata != null)
                    SpectrumBandMetadata.ShowCollapsed = value;
            }
        }
        #region IComparable Members

        /// <summary>
        /// Anything that is not a row compares as equal (0); otherwise the order is that of the
        /// wrapped Settings objects.
        /// </summary>
        public virtual int CompareTo(object other)
        {
            DeltaZoneSettingsForGridView otherSettings = other as DeltaZoneSettingsForGridView;
            if (otherSettings == null) return 0;
            return Settings.CompareTo(otherSettings.Settings);
        }

        #endregion
    }
}
