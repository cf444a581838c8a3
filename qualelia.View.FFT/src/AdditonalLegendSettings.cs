/*
 * Keeps an extra text label next to a chart legend and refreshes its text and position.
 * AdditonalLegendSettings holds the enabled flag and the placeholder text, and AdditionalLegend
 * owns a private clone of them. It also creates the Label, adds it to the chart, and writes or
 * reads the settings as XML. Text is produced by parsing the placeholder text once per change and
 * passing the cached instances to the graph manager. The event handlers (markers, mouse move,
 * selected plane) call Update only when a cached placeholder depends on that event.
 */
using DevExpress.XtraEditors;
using qualelia.View;
using qualelia.View.FFT;
using qualelia.View.FFT.Placeholders;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Logging;

namespace qualelia.View.FFT
{
    /// <summary>
    /// class handling all AdditionalLegend data and functions.
    /// </summary>
    public class AdditonalLegendSettings
    {
        public bool Enabled = false;

        /// <summary>
        /// Copies both fields, so a clone can be changed without touching the instance it came
        /// from.
        /// </summary>
        public AdditonalLegendSettings Clone()
        {
            return new AdditonalLegendSettings() { PlaceholderText = PlaceholderText, Enabled = Enabled };
        }

        public string PlaceholderText = String.Empty;
    }

    /// <summary>
    /// class handling all AdditionalLegend data and functions.
    /// </summary>
    public class AdditionalLegend
    {
        public const int VerticalOffset = 20;
        public const int HorizontalOffset = 10;
        /// <summary>
        /// Private copy of the settings; ApplySettings replaces it with a clone, so the caller's
        /// object is never shared.
        /// </summary>
        AdditonalLegendSettings settings;
        IGraphManager manager;
        ILegend legend;
        /// <summary>
        /// Stays null until GenerateCurrentText first parses, or when the parse gives null; the
        /// event handlers treat null as "refresh anyway".
        /// </summary>
        public List<PlaceholderInstance> CachedPlaceholderInstances = null;
        /// <summary>
        /// Starts null, so the first GenerateCurrentText always parses, even when the placeholder
        /// text is the empty default.
        /// </summary>
        public string CachedPlaceholderText = null;

        /// <summary>
        /// constructor if and additional legend children was detected during chart creation.
        /// </summary>
        public AdditionalLegend(Control chart, IGraphManager manager, ILegend legend)
        {
            Init(chart, manager, legend, false); // default disabled
        }

        /// <summary>
        /// constructor for dynamic generation of an additonal legend object.
        /// In addition to creating it will also add it to the chart control.
        /// </summary>
        public AdditionalLegend(Control chart, IGraphManager manager, ILegend legend, bool bEnabled)
        {
            Init(chart, manager, legend, bEnabled);
        }

        /// <summary>
        /// The label starts with empty text and is therefore hidden. Because it is added as a child
        /// of the chart, its Location is in chart coordinates.
        /// </summary>
        void Init(Control chart, IGraphManager manager, ILegend legend, bool bEnabled)
        {
            this.manager = manager;
            this.legend = legend;
            LabelControl = new Label();
            LabelControl.BackColor = System.Drawing.SystemColors.Info;
            LabelControl.BorderStyle = BorderStyle.FixedSingle;
            LabelControl.AutoSize = true;
            LabelControl.Visible = !string.IsNullOrEmpty(LabelControl.Text);

            chart.Controls.Add(LabelControl);

            settings = new AdditonalLegendSettings();

            settings.Enabled = bEnabled;

        }

        /// <summary>
        /// Last computed label position. (-1,-1) means none has been computed yet, so the first
        /// Update will almost surely move the label.
        /// </summary>
        Point CalculatedPosition = new Point(-1,-1);
        public void Update()
        {
            if (settings.Enabled)
            {
                int oldY = CalculatedPosition.Y;
                int oldX = CalculatedPosition.X;
                string currentText = LabelControl.Text;
                string newText = GenerateCurrentText();
                // The label is hidden while its text changes, and the last line of Update decides
                // whether it shows again.
                if (currentText != newText)
                {
                    LabelControl.Visible = false;
                    LabelControl.Text = newText;
                }

                bool valueFlipped = !manager.IsValueFlipped();
                bool baseFlipped = !manager.IsBaseFlipped();


                // The position uses the label's Height after the new text is set, because AutoSize
                // resizes it. Example: legend Bottom 100 and the label below the legend gives Y =
                // 100 + 20 = 120.
                int calculatedY = valueFlipped ? legend.Bounds.Bottom + VerticalOffset : legend.Bounds.Top - VerticalOffset - LabelControl.Height;
                // Right-aligns the label 10 pixels inside the legend's right edge. Example: Right
                // 300 and label Width 80 gives X = 300 - 10 - 80 = 210. Otherwise the label is
                // aligned to the legend's left edge.
                int calculatedX = baseFlipped ? legend.Bounds.Right - HorizontalOffset - LabelControl.Width : legend.Bounds.Left;

                CalculatedPosition = new Point(calculatedX, calculatedY);

                // The label is moved only when X or Y shifts by more than one pixel, which avoids
                // relayout on tiny changes.
                if (Math.Abs(oldY - calculatedY) > 1 || Math.Abs(oldX - calculatedX) > 1)
                {
                    LabelControl.Location = new Point(calculatedX, calculatedY);
                }
            }
            // This runs even when the legend is disabled, so turning it off hides the label; empty
            // text also hides it.
            LabelControl.Visible = settings.Enabled && !string.IsNullOrEmpty(LabelControl.Text);
        }

        string GenerateCurrentText()
        {
            try
            {
                // String comparison is by value, so the text is parsed again only when the
                // placeholder text really changes.
                if (settings.PlaceholderText != CachedPlaceholderText)
                {
                    CachedPlaceholderText = settings.PlaceholderText;
                    CachedPlaceholderInstances = PlaceholderInstance.ParseStringWithPlaceholders(
                    settings.PlaceholderText, SpectrumSlaveChart.Placeholders, '%',
                    PlaceholderInstanceCreatorMethod);
                }
                
                if (CachedPlaceholderInstances == null)
                {
                    return string.Empty;
                }

                // The manager turns the parsed placeholders into the final text; the raw text is
                // passed along as well.
                return manager.GetAdditionalLegendText(CachedPlaceholderInstances, settings.PlaceholderText);
            }
            catch (Exception ex)
            {
                // Any failure while parsing or generating is logged, and the method falls through
                // to return empty text, which hides the label.
                garroVik.Log(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// To class Placeholder, so that it can be called in sub-function "Placeholder.ParseStringWithPlaceholders".
        /// Plain, required for TimeManager or FrManager.
        /// </summary>
        public PlaceholderInstance PlaceholderInstanceCreatorMethod(Placeholder placeholder, int start, int length, int width, int precision)
        {
            // Passed to ParseStringWithPlaceholders as the factory, so every parsed placeholder
            // becomes an FFTViewPlaceholderInstance.
            return new FFTViewPlaceholderInstance(placeholder, start, length, width, precision);
        }

        /// <summary>
        /// for Legends markers updated.
        /// </summary>
        public void MarkersUpdated()
        {
            if (!settings.Enabled) return;

            // With a TimeManager, a marker change always refreshes, whatever placeholders are
            // used.
            if (manager is TimeManager)
            {
                Update();
                return;
            }

            if (CachedPlaceholderInstances != null)
            {
                foreach (PlaceholderInstance instance in CachedPlaceholderInstances)
                {
                    int placeholderIndex = instance.Placeholder.Index;

                    // Otherwise only placeholders with index 32 or 33 trigger a refresh. The loop
                    // returns after the first match, so Update runs at most once.
                    if (placeholderIndex == 32 || placeholderIndex == 33)
                    {
                        Update();
                        return;
                    }
                }
            }
            else
            {
                Update();
            }
        }

        /// <summary>
        /// for Legends mouse move.
        /// </summary>
        public void OnMouseMove()
        {
            if (!settings.Enabled) return;

            // Null cache means nothing has been parsed yet, so the else branch refreshes
            // unconditionally.
            if(CachedPlaceholderInstances != null)
            {
                foreach (PlaceholderInstance instance in CachedPlaceholderInstances)
                {
                    int placeholderIndex = instance.Placeholder.Index;

                    if (placeholderIndex >= 40 && placeholderIndex <= 46) // cursor X, cursor Y, Base, Value, Color, Base unit, Value unit
                    {
                        Update();
                        return;
                    }
                }
            }
            else
            {
                Update();
            }
        }

        /// <summary>
        /// for Legends selected plane updated.
        /// </summary>
        public void SelectedPlaneUpdated()
        {
            if (!settings.Enabled) return;

            if (CachedPlaceholderInstances != null)
            {
                foreach (PlaceholderInstance instance in CachedPlaceholderInstances)
                {
                    int placeholderIndex = instance.Placeholder.Index;

                    // Only placeholder index 37 depends on the selected plane.
                    if (placeholderIndex == 37)
                    {
                        Update();
                        return;
                    }
                }
            }
            else
            {
                Update();
            }
        }

        /// <summary>
        /// Return the generated text label (after calling Update()), for presentation within the containing view,.
        /// </summary>
        public Label LabelControl { get; private set; }


        /// <summary>
        /// Return the generated text label (after calling Update()), for presentation within the containing view,.
        /// </summary>
        public string CurrentText
        {
            get
            {
                return LabelControl.Text;
            }

        }

        public void ApplySettings(AdditonalLegendSettings newSettings, SettingsActions actions)
        {
            // The stored position is reset even when no update follows, so the next Update will
            // move the label.
            CalculatedPosition = new Point(-1, -1); // force update of position
            bool bUpdate = settings.PlaceholderText != newSettings.PlaceholderText 
                || settings.Enabled != newSettings.Enabled;
            // A clone is stored, so later edits to newSettings do not affect this legend.
            settings = newSettings.Clone();

            if (bUpdate)
            {
                Update();
            }
        }

        /// <summary>
        /// Returns all current settings.
        /// The main class SpectrumSlaveChart can fill it in to construct a chart clone containing current settings.
        /// </summary>
        /// <returns></returns>
        public AdditonalLegendSettings CreateSettings()
        {
            return settings.Clone();
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("AdditionalLegend");

            XmlHelper.AddElement(xmlOut, "placeholderText", settings.PlaceholderText);

            XmlHelper.AddElement(xmlOut, "enabled", settings.Enabled);

            xmlOut.WriteEndElement();
        }


        public static AdditonalLegendSettings LoadFromXml(XmlNode node)
        {
            // A missing AdditionalLegend element returns default settings: disabled, with empty
            // text.
            node = node["AdditionalLegend"];
            AdditonalLegendSettings legendSettings = new AdditonalLegendSettings();

            if (node != null)
            {
                legendSettings.PlaceholderText = XmlHelper.LoadElementString(node, "placeholderText");

                legendSettings.Enabled = XmlHelper.LoadElementBool(node, "enabled");
            }

            return legendSettings;
        }



    }
}
