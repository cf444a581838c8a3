using System;
using System.Globalization;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Edits a DynValueSettings: type a number for a constant, or pick a channel from the drop-down tree.
    /// </summary>
    public class DynValueEditor : ChannelTreeCombobox
    {
        private DynValueSettings settings = new DynValueSettings(0);
        private bool ignoreText;

        public DynValueEditor(IViewHost2 host)
            : this(host, false)
        {
        }

        public DynValueEditor(IViewHost2 host, bool multiSource)
            : base(host)
        {
            MultiSource = multiSource;
            ReadOnly = false;
            m_editbox.TextChanged += Editbox_TextChanged;
        }

        /// <summary>
        /// The edited value: a copy of the assigned settings with the editor's constant or channel.
        /// </summary>
        public DynValueSettings DynamicValue
        {
            get => settings.Clone();
            set
            {
                settings = value?.Clone() ?? new DynValueSettings(0);
                ignoreText = true;
                if (settings.IsStatic())
                {
                    channelId = "";
                    displayImage = null;
                    Value = settings.DefaultValue.ToString(CultureInfo.CurrentCulture);
                    PerformLayout();
                    Invalidate();
                }
                else
                {
                    ChannelId = settings.ChannelId;
                }
                ignoreText = false;
            }
        }

        protected override void tree_AfterSelect(IChannelTree sender, string id)
        {
            ignoreText = true;
            base.tree_AfterSelect(sender, id);
            ignoreText = false;
            if (!string.IsNullOrEmpty(id))
                settings.ChannelId = id;
        }

        /// <summary>
        /// A typed number makes the value a constant.
        /// </summary>
        private void Editbox_TextChanged(object sender, EventArgs e)
        {
            if (ignoreText)
                return;
            if (!double.TryParse(m_editbox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v))
                return;
            string old = settings.ToString();
            settings.SetStatic(v);
            channelId = "";
            displayImage = null;
            Invalidate();
            OnValueChanged(old, m_editbox.Text);
        }
    }
}
