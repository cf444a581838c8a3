using System.Windows.Forms;
using System.Xml;

using qualelia.Utilities.Interfaces;

namespace qualelia.View.Utility
{
    /// <summary>
    /// What the user may change in a view.
    /// </summary>
    public class UserInteractionSettings
    {
        public bool AllowChangeSignals = true;

        public UserInteractionSettings()
        {
        }

        /// <summary>
        /// Starts with the defaults stored in the profile.
        /// </summary>
        public UserInteractionSettings(IProfiler profiler)
        {
            this.profiler = profiler;
            if (profiler != null)
                LoadFromRegistry(profiler);
        }

        public UserInteractionSettings Clone()
        {
            return new UserInteractionSettings { AllowChangeSignals = AllowChangeSignals };
        }

        public bool IsSame(UserInteractionSettings other)
        {
            return other != null && other.AllowChangeSignals == AllowChangeSignals;
        }

        private readonly IProfiler profiler;

        /// <summary>Loads from the profile given to the constructor (none: nothing changes).</summary>
        public void LoadFromRegistry()
        {
            if (profiler != null)
                LoadFromRegistry(profiler);
        }

        public void SaveToRegistry()
        {
            if (profiler != null)
                SaveToRegistry(profiler);
        }

        public void LoadFromRegistry(IProfiler profiler)
        {
            AllowChangeSignals = profiler.ReadProfileBool("UserInteraction", "AllowChangeSignals", AllowChangeSignals);
        }

        public void SaveToRegistry(IProfiler profiler)
        {
            profiler.WriteProfileBool("UserInteraction", "AllowChangeSignals", AllowChangeSignals);
        }

        public void LoadFromXml(XmlNode node)
        {
            node = node?["UserInteraction"];
            if (node != null)
                AllowChangeSignals = XmlHelper.LoadElementBool(node, "AllowChangeSignals", AllowChangeSignals);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("UserInteraction");
            XmlHelper.AddElement(xmlOut, "AllowChangeSignals", AllowChangeSignals);
            xmlOut.WriteEndElement();
        }
    }

    /// <summary>
    /// Tree node of the user interaction page.
    /// </summary>
    public class UserInteractionPropertiesNode : DynamicViewPropertiesNode
    {
        public UserInteractionPropertiesNode(UserInteractionSettings settings)
            : base(Properties.Resources.UserInteraction, Properties.Resources.settings_16, () => new UserInteractionControl(settings))
        {
        }
    }

    /// <summary>
    /// Page of the user interaction settings.
    /// </summary>
    internal class UserInteractionControl : UserControl, IViewPropertyControl
    {
        private readonly UserInteractionSettings settings;
        private readonly CheckBox allowChangeSignals;

        public UserInteractionControl(UserInteractionSettings settings)
        {
            this.settings = settings;
            allowChangeSignals = new CheckBox { Text = Properties.Resources.AllowChangeSignals, AutoSize = true, Location = new System.Drawing.Point(8, 8) };
            Controls.Add(allowChangeSignals);
        }

        public void LoadProperties() { allowChangeSignals.Checked = settings.AllowChangeSignals; }
        public void SaveProperties() { settings.AllowChangeSignals = allowChangeSignals.Checked; }
        public void CancelProperties() { }
        public void CloseProperties() { }
    }
}
