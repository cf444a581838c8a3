/*
 * Describes one spectrum band: its number, name, visibility flags, frequency text, color and an
 * ordered list of band event settings. The class supports sorting by band number, deep copying,
 * field-by-field comparison and XML save and load. Clone, EqualsSpecial, SaveToXml and LoadFromXml
 * each hand the list entries to the matching member of ViewBandEventMetadata, so the two classes
 * must change together.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class ViewBandMetadata : IComparable
    {
        /// <summary>
        /// Starts as an empty list, so a new instance can be saved, cloned or compared without null
        /// checks. LoadFromXml recreates the list if it has been set to null.
        /// </summary>
        public List<ViewBandEventMetadata> BandEventMetadata = new List<ViewBandEventMetadata>();
        public int BandNumber;
        public string Name;
        public bool ShowBand;
        public bool ShowCollapsed;
        public string CenterFreq;
        public string DeltaFreq;
        public Color Color;

        /// <summary>
        /// Orders bands by BandNumber alone, so band 3 sorts before band 5 whatever their names or
        /// colors. A null argument returns 1, which places every band after null, and an argument
        /// of any other type throws.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null)
                return 1;

            if (other is ViewBandMetadata otherMetadata)
            {
                return this.BandNumber.CompareTo(otherMetadata.BandNumber);
            }
            
            throw new Exception("SpectrumBandMetadata comparer: cannot compare with this type");
        }

        #region cloning

        /// <summary>
        /// Makes a deep copy: the event list is new and each entry is cloned, so editing an event
        /// on the copy leaves the original unchanged. The list must not be null, because it is
        /// enumerated directly.
        /// </summary>
        public ViewBandMetadata Clone()
        {
            ViewBandMetadata metadata = new ViewBandMetadata();
            metadata.ShowBand = this.ShowBand;
            metadata.CenterFreq = this.CenterFreq;
            metadata.DeltaFreq = this.DeltaFreq;
            metadata.BandEventMetadata = new List<ViewBandEventMetadata>();
            metadata.Color = this.Color;
            metadata.BandNumber = this.BandNumber;
            metadata.Name = this.Name;
            metadata.ShowCollapsed = this.ShowCollapsed;

            foreach (var eventMetadata in this.BandEventMetadata)
            {
                metadata.BandEventMetadata.Add(eventMetadata.Clone());
            }

            return metadata;
        }

        #endregion

        #region comparing 

        /// <summary>
        /// A null event list on either side makes the result false, even when both lists are null.
        /// Color is compared with the System.Drawing operator, which also checks whether a color is
        /// named, so Color.Red and Color.FromArgb(255, 0, 0) count as different.
        /// </summary>
        public bool EqualsSpecial(ViewBandMetadata other)
        {
            if (other.ShowBand != this.ShowBand
                || other.CenterFreq != this.CenterFreq
                || other.DeltaFreq != this.DeltaFreq
                || other.BandEventMetadata == null
                || this.BandEventMetadata == null
                || other.Color != this.Color
                || other.BandNumber != this.BandNumber
                || other.Name != this.Name
                || other.ShowCollapsed != this.ShowCollapsed)
            {
                return false;
            }

            if (this.BandEventMetadata.Count != other.BandEventMetadata.Count)
                return false;

            // Events are compared by position, so the same events in a different order make the
            // two bands unequal.
            for (int i = 0; i < this.BandEventMetadata.Count; i++)
            {
                var metadata = this.BandEventMetadata[i];
                var otherMetadata = other.BandEventMetadata[i];
                if (!metadata.EqualsSpecial(otherMetadata))
                    return false;
            }

            return true;
        }

        #endregion

        #region saving/loading xml

        /// <summary>
        /// Writes the band fields first and then one SpectrumBandEventMetadata element per event,
        /// all inside a SpectrumBandMetadata element.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("SpectrumBandMetadata");
            XmlHelper.AddElement(xmlOut, "BandNumber", this.BandNumber);
            XmlHelper.AddElement(xmlOut, "ShowBand", this.ShowBand);
            XmlHelper.AddElement(xmlOut, "ShowCollapsed", this.ShowCollapsed);
            XmlHelper.AddElement(xmlOut, "CenterFreq", this.CenterFreq);
            XmlHelper.AddElement(xmlOut, "DeltaFreq", this.DeltaFreq);
            XmlHelper.AddElement(xmlOut, "Color", this.Color);
            XmlHelper.AddElement(xmlOut, "Name", this.Name);
            
            foreach (var viewBandEventMetadata in this.BandEventMetadata)
            {
                viewBandEventMetadata.SaveToXml(xmlOut);
            }

            xmlOut.WriteEndElement();   
        }

        public static void LoadFromXml(ViewBandMetadata bandMetadata, XmlNode spectrumBandMetadataNode)
        {
            bandMetadata.ShowBand = XmlHelper.LoadElementBool(spectrumBandMetadataNode, "ShowBand", false);
            bandMetadata.ShowCollapsed = XmlHelper.LoadElementBool(spectrumBandMetadataNode, "ShowCollapsed", false);
            bandMetadata.BandNumber = XmlHelper.LoadElementInt(spectrumBandMetadataNode, "BandNumber", -1);
            bandMetadata.CenterFreq = XmlHelper.LoadElementString(spectrumBandMetadataNode, "CenterFreq", String.Empty);
            bandMetadata.DeltaFreq = XmlHelper.LoadElementString(spectrumBandMetadataNode, "DeltaFreq", String.Empty);
            bandMetadata.Color = XmlHelper.LoadElementColor(spectrumBandMetadataNode, "Color", Color.White);
            bandMetadata.Name = XmlHelper.LoadElementString(spectrumBandMetadataNode, "Name", String.Empty);

            // Because the list is cleared or recreated, loading into an existing instance replaces
            // its events instead of adding to them.
            if (bandMetadata.BandEventMetadata != null)
            {
                bandMetadata.BandEventMetadata.Clear();
            }
            else
            {
                bandMetadata.BandEventMetadata = new List<ViewBandEventMetadata>();
            }

            // The element name selected here must match the one ViewBandEventMetadata.SaveToXml
            // writes. Events are added in document order, which keeps the order that EqualsSpecial
            // depends on.
            foreach (XmlNode spectrumBandEventMetadataNode in spectrumBandMetadataNode.SelectNodes("child::SpectrumBandEventMetadata"))
            {
                ViewBandEventMetadata eventMetadata = new ViewBandEventMetadata();
                ViewBandEventMetadata.LoadFromXml(eventMetadata, spectrumBandEventMetadataNode);
                bandMetadata.BandEventMetadata.Add(eventMetadata);
            }
        }

        #endregion
    }
}
