/*
 * Holds the settings of a zone made from a center value and a delta. Each of the two is a
 * DynValueSettings that is either a static number or tied to a channel, and the zone also has a
 * color, descriptions, an optional band number and the curve it belongs to. SaveToXml and
 * LoadFromXml round-trip these under a DeltaZone element. LoadFromXml also reads an older layout
 * and resolves the curve either from Guid text or through a lookup dictionary. A non-negative
 * BandNumber switches the zone to the Inspectra form: its value settings become
 * InspectraDynValueSettings on load, DeltaString and CenterProperty expose descriptions instead of
 * values, and CompareTo orders it apart from other zones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class DeltaZoneSettings : IZoneSettings, IComparable
    {
        public int Id { get; set; }

        private Guid curveChannelId;
        /// <summary>
        /// Center settings, exposed as DynSettings; a plain DynValueSettings unless LoadFromXml
        /// replaces it with the Inspectra subtype.
        /// </summary>
        private DynValueSettings dynSettingsCenter;
        /// <summary>
        /// Delta settings; DeltaZone adds this value to the center and subtracts it from the center
        /// to get its max and min.
        /// </summary>
        private DynValueSettings dynSettingsDelta;

        public int BandNumber { get; set; }
        public bool Disabled { get; set; }
        /// <summary>
        /// Inverse view of Disabled; only Disabled has storage, so setting either one changes the
        /// other.
        /// </summary>
        public bool Enabled { get => !Disabled; set => Disabled = !value; }
        public DeltaZoneSettings ComparisonObjectForSorting => this;

        public Guid CurveChannelId
        {
            get
            {
                return curveChannelId;
            }
            set
            {
                curveChannelId = value;
            }
        }

        public string CenterDescription { get; set; }
        public string DeltaDescription { get; set; }

        public Color Color { get; set; }
        public DynValueSettings DynSettings
        {
            get
            {
                return this.dynSettingsCenter;
            }
            set
            {
                dynSettingsCenter = value;
            }
        }
        public DynValueSettings DynSettingsDelta
        {
            get
            {
                return this.dynSettingsDelta;
            }
            set
            {
                dynSettingsDelta = value;
            }
        }

        /// <summary>
        /// Defaults are a static delta of 10, a static center of 0, red, Id -1 and BandNumber -1,
        /// so a new zone takes the non-band branch everywhere BandNumber is tested.
        /// </summary>
        public DeltaZoneSettings()
        {
            Id = -1;
            dynSettingsDelta = new DynValueSettings(10);
            dynSettingsCenter = new DynValueSettings(0);
            Color = Color.Red;

            BandNumber = -1;
            Disabled = false;
        }

        /// <summary>
        /// Writes Color, BandNumber, both descriptions, the delta inside DElement, the center
        /// inside CElement, the curve Guid as text and Disabled, all in one DeltaZone element. Id
        /// is not written, which matches LoadFromXml resetting it to -1.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("DeltaZone");
            XmlHelper.AddElement(xmlOut, "Color", Color);
            XmlHelper.AddElement(xmlOut, "BandNumber", BandNumber);
            XmlHelper.AddElement(xmlOut, "CenterDescription", CenterDescription);
            XmlHelper.AddElement(xmlOut, "DeltaDescription", DeltaDescription);
            xmlOut.WriteStartElement("DElement");
            this.dynSettingsDelta.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("CElement");
            this.dynSettingsCenter.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "CurveChannelId", curveChannelId.ToString());
            XmlHelper.AddElement(xmlOut, "Disabled", Disabled);
            xmlOut.WriteEndElement();
        }
        public virtual void LoadFromXml(XmlNode node, Dictionary<string, Guid> idToCurveGuid)
        {
            if (node != null)
            {
                // The band number is read first because it decides which settings type the center
                // and delta are loaded into.
                BandNumber = XmlHelper.LoadElementInt(node, "BandNumber", -1);
                if (BandNumber >= 0)
                {
                    // A band zone gets fresh InspectraDynValueSettings so that their overridden
                    // LoadFromXml also reads BandNumber and Feature. A non-band zone keeps its
                    // current objects (for example the constructor's static 10 and 0) and loads
                    // over them.
                    this.dynSettingsDelta = new InspectraDynValueSettings();
                    this.dynSettingsCenter = new InspectraDynValueSettings();
                }

                // Older layout: a plain Delta element holds a static delta, and the center
                // settings are read from the zone node itself rather than from a CElement.
                // Example: <Delta>5</Delta> gives a static delta of 5 with an empty channel.
                if (node.SelectSingleNode("child::Delta") != null)//backwards compat
                {
                    double delta = XmlHelper.LoadElementDouble(node, "Delta", -1);
                    this.dynSettingsDelta.DefaultValue = delta;
                    this.dynSettingsDelta.ChannelId = "";
                    this.dynSettingsCenter.LoadFromXml(node);
                }
                else
                {
                    // Current layout: each child is optional, and a missing one leaves the
                    // matching settings as they were before loading.
                    var nodeD = node.SelectSingleNode("child::DElement");
                    if (nodeD != null)
                    {
                        this.dynSettingsDelta.LoadFromXml(nodeD);
                    }
                    var nodeC = node.SelectSingleNode("child::CElement");
                    if (nodeC != null)
                    {
                        this.dynSettingsCenter.LoadFromXml(nodeC);
                    }
                }
                // The current Color is passed as the fallback, so a node without Color keeps the
                // red default.
                Color = XmlHelper.LoadElementColor(node, "Color", Color);
                var channelIdString = XmlHelper.LoadElementString(node, "CurveChannelId");
                var centerDescriptionString = XmlHelper.LoadElementString(node, "CenterDescription");
                // After loading, an empty or missing description is always null, so EqualsButNotId
                // treats both cases alike.
                CenterDescription = string.IsNullOrEmpty(centerDescriptionString) ? null : centerDescriptionString;
                var deltaDescriptionString = XmlHelper.LoadElementString(node, "DeltaDescription");
                DeltaDescription = string.IsNullOrEmpty(deltaDescriptionString) ? null : deltaDescriptionString;
                Disabled = XmlHelper.LoadElementBool(node, "Disabled");
                // The curve is resolved in three steps. Text that parses as a Guid is used
                // directly; otherwise the text is looked up as a key in idToCurveGuid; if neither
                // matches, the zone gets Guid.Empty, which CompareTo treats as having no curve.
                if (Guid.TryParse(channelIdString, out Guid rawId))
                {
                    curveChannelId = rawId;
                }
                else
                {
                    //OK, try if we know name
                    if (idToCurveGuid.TryGetValue(channelIdString, out Guid id))
                    {
                        curveChannelId = id;
                    }
                    else //maybe null?
                    {
                        curveChannelId = Guid.Empty;
                    }
                }
                // Id is not part of the saved data, so each loaded zone starts unassigned at -1,
                // as a new one does.
                Id = -1;
            }

        }
        /// <summary>
        /// Copies every field, Id included. The center and delta settings are cloned through their
        /// virtual Clone, so the copy keeps their runtime type and shares no settings object with
        /// the original.
        /// </summary>
        public virtual IZoneSettings Clone()
        {
            DeltaZoneSettings dzs = new DeltaZoneSettings();
            dzs.Id = this.Id;
            dzs.dynSettingsDelta = this.dynSettingsDelta.Clone();
            dzs.Color = this.Color;
            dzs.dynSettingsCenter = this.dynSettingsCenter.Clone();
            dzs.BandNumber = BandNumber;
            dzs.CurveChannelId = this.curveChannelId;
            dzs.DeltaDescription = this.DeltaDescription;
            dzs.CenterDescription = this.CenterDescription;
            dzs.Disabled = this.Disabled;
            return dzs;
        }
        /// <summary>
        /// Full equality: the other object must be an IZoneSettings with the same Id and must then
        /// pass EqualsButNotId. A different zone type with the same Id still fails there.
        /// </summary>
        public bool EqualsNotOverride(object other)
        {
            IZoneSettings iother = other as IZoneSettings;
            if (iother == null)
            {
                return false;
            }
            if (iother.Id != Id)
            {
                return false;
            }
            return EqualsButNotId(other);
        }
        public bool EqualsButNotId(object other)
        {
            var dother = other as DeltaZoneSettings;
            if (dother == null)
            {
                return false;
            }
            // Settings are compared by calling EqualsNotOverride on the other zone's objects, so
            // an Inspectra center only matches another Inspectra center with the same band and
            // feature.
            return (
                (dother.Color == this.Color) &&
                dother.dynSettingsCenter.EqualsNotOverride(dynSettingsCenter) &&
                dother.dynSettingsDelta.EqualsNotOverride(dynSettingsDelta) &&
                BandNumber == dother.BandNumber &&
                dother.CurveChannelId == this.curveChannelId &&
                this.Disabled == dother.Disabled &&
                this.DeltaDescription == dother.DeltaDescription &&
                this.CenterDescription == dother.CenterDescription
            );
        }

        /// <summary>
        /// Shows the center: its static number when it has no channel, otherwise its channel id.
        /// </summary>
        public override string ToString()
        {
            if (dynSettingsCenter.IsStatic())
            {
                return dynSettingsCenter.DefaultValue.ToString();
            }
            else
            {
                return dynSettingsCenter.ChannelId;
            }
        }

        //Use only for deserialization and serialization!
        public string DeltaString
        {
            // Non-band zones show the static delta value; band zones show DeltaDescription
            // instead.
            get
            {
                if (BandNumber < 0)
                {
                    return dynSettingsDelta.DefaultValue.ToString();
                }
                else
                {
                    return DeltaDescription;
                }
            }
            set
            {
                if (BandNumber < 0)
                {
                    try
                    {
                        var d = Convert.ToDouble(value);
                        if (d >= 0)
                        {
                            dynSettingsDelta.DefaultValue = d;
                        }
                        else
                        {
                            // A negative number goes to the same catch as a parse failure, so both
                            // cases report one message.
                            throw new Exception();
                        }
                    }
                    catch (Exception)
                    {
                        throw new InvalidCastException("Enter a decimal value greater than or equal to zero");
                    }
                }
            }
        }
        //Use only for deserialization and serialization!
        public object CenterProperty
        {
            get
            {
                // Non-band zones expose the center settings object itself; band zones expose
                // CenterDescription.
                if (BandNumber < 0)
                {
                    return dynSettingsCenter;
                }
                else
                {
                    return CenterDescription;
                }
            }
            set
            {
                // Assignments are ignored for band zones, matching the getter, which returns a
                // description there.
                if (BandNumber < 0)
                {
                    dynSettingsCenter = value as DynValueSettings;
                }
            }
        }

        /// <summary>
        /// Anything that isn't a DeltaZoneSettings compares as 0. In an ascending sort, band zones
        /// (BandNumber ≥ 0) come before non-band zones. Within each group, zones with a curve come
        /// after zones with Guid.Empty, and band zones with curves are further ordered by curve
        /// Guid. Remaining ties fall back to val from the centers.
        /// </summary>
        public virtual int CompareTo(object other)
        {
            DeltaZoneSettings x = other as DeltaZoneSettings;
            if (x == null)
                return 0;

            // val orders by center. Two static centers compare by DefaultValue (for example 3
            // against 7 gives -1), a static center comes before a channel-driven one, and val
            // stays 0 when both are channel-driven.
            int val = 0;
            //first try comparing on border
            if (DynSettings.IsStatic() && x.DynSettings.IsStatic())
            {
                val = DynSettings.DefaultValue == x.DynSettings.DefaultValue ? 0 : (DynSettings.DefaultValue > x.DynSettings.DefaultValue ? 1 : -1);
            }
            else if (DynSettings.IsStatic() && !x.DynSettings.IsStatic())
            {
                val = -1;
            }
            else if (!DynSettings.IsStatic() && x.DynSettings.IsStatic())
            {
                val = 1;
            }
            //static zones are at the bottom of inspectra,
            //they are at the top of normal view
            //We would rather want them to stay in the xml order

            if (x.BandNumber < 0)
            {
                if (BandNumber < 0)
                {
                    //both non inspectra zones
                    if (CurveChannelId != Guid.Empty && x.CurveChannelId != Guid.Empty)
                    {
                        return val;
                    }
                    else if (CurveChannelId != Guid.Empty && x.CurveChannelId == Guid.Empty)
                    {
                        return 1;//this one stays
                    }
                    else if (CurveChannelId == Guid.Empty && x.CurveChannelId != Guid.Empty)
                    {
                        return -1;//this one gets pushed to the bottom
                    }
                    else
                    {
                        return val;
                    }
                }
                else
                {
                    //This is an inspectra zone, the other one isn't
                    return -1;
                }
            }
            else //inspectra zones are at the bottom, they have bottom priority in UI
            {
                if (BandNumber < 0)
                {
                    //This is not an inspectra zone, the other one is
                    return 1;
                }
                else //both inspectra zones
                {
                    //Sort on curve first
                    if (CurveChannelId != Guid.Empty && x.CurveChannelId != Guid.Empty)
                    {
                        // Band zones on different curves are ordered by Guid, so zones of the same
                        // curve end up next to each other and are only then ordered by center.
                        int comparisonValue = CurveChannelId.CompareTo(x.CurveChannelId);
                        if (comparisonValue != 0)
                        {
                            return comparisonValue;
                        }
                        else
                        {
                            return val;
                        }
                    }
                    else if (CurveChannelId != Guid.Empty && x.CurveChannelId == Guid.Empty)
                    {
                        return 1;//this one stays at the bottom up
                    }
                    else if (CurveChannelId == Guid.Empty && x.CurveChannelId != Guid.Empty)
                    {
                        return -1;//this one gets pushed above the others
                    }
                    else
                    {
                        return val;
                    }
                }
            }


        }
    }
}
