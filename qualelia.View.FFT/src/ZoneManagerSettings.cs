/*
 * Collects the zone settings of a view: VerticalZoneSettings in ySettings and DeltaZoneSettings in
 * xSettings. It saves them into one Zones element and loads them back, resolving delta zone curves
 * through AcManager's id-to-Guid dictionary. It also compares two collections as unordered sets
 * that ignore Ids, and looks up the color of a band zone.
 */
using System.Collections.Generic;
using System.Xml;

namespace qualelia.View.FFT
{
    public class ZoneManagerSettings
    {
        public List<VerticalZoneSettings> ySettings;
        public List<DeltaZoneSettings> xSettings;

        public ZoneManagerSettings()
        {
            ySettings = new List<VerticalZoneSettings>();
            xSettings = new List<DeltaZoneSettings>();
        }

        /// <summary>
        /// Two collections are equal when both lists have the same counts and each entry can be
        /// paired, by EqualsButNotId, with a different, still unused entry of the other list. Order
        /// and Ids don't matter.
        /// </summary>
        public bool EqualsNotOverride(object other)
        {
            ZoneManagerSettings settings = other as ZoneManagerSettings;
            if (settings == null)
            {
                return false;
            }
            if (settings.ySettings.Count != ySettings.Count || settings.xSettings.Count != xSettings.Count)
            {
                return false;
            }

            List<VerticalZoneSettings> otherYsettings = new List<VerticalZoneSettings>(settings.ySettings);
            for (int i = 0; i < ySettings.Count; i++)
            {
                VerticalZoneSettings ySetting = ySettings[i];
                bool found = false;
                foreach (var ty in otherYsettings)
                {
                    if (ySetting.EqualsButNotId(ty))
                    {
                        found = true;
                        // Removing the matched entry makes duplicates count: [A, A] against [A, B]
                        // fails on the second A. Removing inside the foreach works only because
                        // the loop breaks right after.
                        otherYsettings.Remove(ty);
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            List<DeltaZoneSettings> otherXsettings = new List<DeltaZoneSettings>(settings.xSettings);
            for (int i = 0; i < xSettings.Count; i++)
            {
                DeltaZoneSettings xSetting = xSettings[i];
                bool found = false;
                foreach (var dx in otherXsettings)
                {
                    if (xSetting.EqualsButNotId(dx))
                    {
                        found = true;
                        otherXsettings.Remove(dx);
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;

        }
        public void SaveToXml(XmlWriter xmlOut)
        {
            // All vertical zones are written before all delta zones. LoadFromXml selects them by
            // element name, so this order doesn't affect loading.
            xmlOut.WriteStartElement("Zones");
            foreach (var v in ySettings)
            {
                v.SaveToXml(xmlOut);
            }
            foreach (var d in xSettings)
            {
                d.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();
        }
        public static ZoneManagerSettings LoadFromXml(XmlNode node)
        {
            ZoneManagerSettings settings = new ZoneManagerSettings();
            // node is the parent of Zones, and the same parent is passed to AcManager to build the
            // curve lookup. Without a Zones child the result has two empty lists.
            XmlNode nodeZones = node["Zones"];

            var curveIdToGuid = AcManager.GetIdToCurveGuidDictionary(node);
            if (nodeZones != null)
            {
                foreach (XmlNode nodeZone in nodeZones.SelectNodes("child::Zone"))
                {
                    VerticalZoneSettings vzs = new VerticalZoneSettings();
                    vzs.LoadFromXml(nodeZone);
                    settings.ySettings.Add(vzs);
                }
                foreach (XmlNode nodeDzone in nodeZones.SelectNodes("child::DeltaZone"))
                {
                    DeltaZoneSettings dzs = new DeltaZoneSettings();
                    dzs.LoadFromXml(nodeDzone, curveIdToGuid);
                    settings.xSettings.Add(dzs);
                }
            }
            return settings;
        }
        /// <summary>
        /// The lists are new, but the settings objects in them are shared with this instance.
        /// Changing an element through the clone changes the original; adding or removing elements
        /// does not.
        /// </summary>
        public ZoneManagerSettings Clone()
        {
            var retval = new ZoneManagerSettings();
            retval.xSettings = new List<DeltaZoneSettings>(this.xSettings);
            retval.ySettings = new List<VerticalZoneSettings>(this.ySettings);
            return retval;
        }

        /// <summary>
        /// Returns the color of the first delta zone on curveId with exactly bandNumber. When none
        /// matches, ok is false and the color is Color.Empty.
        /// </summary>
        public System.Drawing.Color GetColorOfBand(System.Guid curveId, int bandNumber, out bool ok)
        {
            foreach (var xsetting in this.xSettings)
            {
                if (xsetting.CurveChannelId == curveId && xsetting.BandNumber == bandNumber)
                {
                    ok = true;
                    return xsetting.Color;
                }
            }
            ok = false;
            return System.Drawing.Color.Empty;
        }
    }
}
