/*
 * Converts labels from old project files into the current model. Each "Label" element under
 * "Labels" is read into an OldLabelSettings. Unless "ShowLabelsAsMarkers" is false, each label is
 * also appended as an active static marker to the caller's MarkerSettings. The labels whose
 * "showAxis" is not true are then dropped from the returned list.
 */
using System;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    #region OldLabelSettings

    /// <summary>
    /// The settings for one vertical axis label in old Registry or Xml
    /// </summary>
    public class OldLabelSettings
    {
        #region members

        public Guid Id;

        #region Dyn Value

        public DynValueSettings DynSettings; 
        #endregion

        #region text

        public string Text;
        #endregion

        #endregion

        #region constructors

        public OldLabelSettings()
        {
            Id = System.Guid.NewGuid();
            Text = "";
            DynSettings = new DynValueSettings(1);
        }

        #endregion

        #region Static functions

        /// <summary>
        /// Load a label from xml
        /// </summary>
        public static OldLabelSettings LoadFromXml(XmlNode node)
        {
            OldLabelSettings s = new OldLabelSettings();
            //load from xml

            s.Text = XmlHelper.LoadElementString(node, "text", string.Empty);
            // Prefixes non-empty text, so a stored "x" becomes "1/x"; empty text stays empty.
            if (!string.IsNullOrEmpty(s.Text))
                s.Text = "1/" + s.Text;

            s.Id = AxisBaseSettings.GetGuid(XmlHelper.LoadElementInt(node, "id", 0));
            // The dynamic value is read from the same label node as the text and id.
            s.DynSettings.LoadFromXml(node);

            return s;
        }

        #endregion

    }

    #endregion

    /// <summary>
    /// Mutates the MarkerSettings argument by adding markers; it returns an empty list when there
    /// is no "Labels" element.
    /// </summary>
    public class OldLabelManager
    {
        /// <summary>
        /// load label from xml
        /// <param name="node">Xml Node</param>
        /// </summary>
        public static System.Collections.Generic.List<OldLabelSettings> LoadFromXml(XmlNode node, MarkerSettings markerSettings)
        {
            var list = new System.Collections.Generic.List<OldLabelSettings>();

            node = node["Labels"];
            if (node != null)
            {
                XmlNodeList labels = node.SelectNodes("child::Label");
                foreach (XmlNode n in labels)
                {
                    list.Add(OldLabelSettings.LoadFromXml(n));
                }

                // convert old labels to new formula markers
                if (XmlHelper.LoadElementBool(node, "ShowLabelsAsMarkers", true))
                {
                    // Every label read becomes a marker, including labels whose axis is later
                    // removed from the returned list.
                    for (int i = 0; i < list.Count; i++)
                    {
                        OldLabelSettings labelset = list[i];

                        var labelAsMarker = new MarkerDefinition();
                        labelAsMarker.Id = labelset.Id;
                        labelAsMarker.Factor = 1.0;
                        labelAsMarker.SidebandOffset = new DynValueSettings(0);
                        labelAsMarker.Name = labelset.Text;
                        // Cloned so that the marker and the label do not share one
                        // DynValueSettings instance.
                        labelAsMarker.Freq = labelset.DynSettings.Clone();
                        labelAsMarker.Active = true;
                        // All converted markers take the colour of the interactive marker
                        // definition.
                        labelAsMarker.Color = markerSettings.InteractiveMarkerDefinition.Color;
                        markerSettings.StaticMarkerDefinitions.Add(labelAsMarker);
                        list[i].Text = list[i].Text;
                    }
                }

                //remove labels not shown
                for (int i = labels.Count - 1; i >= 0; i--)
                {
                    if (!XmlHelper.LoadElementBool(labels[i], "showAxis", false))
                    {
                        list.RemoveAt(i);
                    }
                }
            }

            return list;
        }

    }
}
