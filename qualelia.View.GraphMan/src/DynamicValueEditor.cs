/*
 * Provides a combobox editor for a PrefDynamicValue, offering channel-tree nodes plus extra
 * "special" nodes. The special entries and their tree node ids are parallel lists, and index 0
 * always means "static value". Choosing a channel node makes the edit box read-only. Choosing the
 * static node shows DefaultValue as editable text. Typed numbers are parsed back into
 * DefaultValue, and a negative number is flipped when OnlyPositive is set. bIgnoreTextChanges
 * guards every programmatic text write so that the TextChanged handler does not treat it as user
 * input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    public class SpecialDynamicValue
    {
        public string Id;
        // ReSharper disable once MemberCanBePrivate.Global
        public string Text;
        public Image Image;

        public SpecialDynamicValue(string id, string text, Image image)
        {
            Id = id;
            Text = text;
            Image = image;
        }
    }

    public class DynamicValueEditor : ChannelTreeCombobox
    {
        private bool onlyPositive;
        private readonly IChannelIdParser parser;
        private bool bIgnoreTextChanges;

        /// <summary>
        /// Tree node ids in the same order as specialValues, so one index addresses both lists.
        /// </summary>
        private readonly List<string> specialTreeIds;

        private readonly List<SpecialDynamicValue> specialValues;

        public DynamicValueEditor(IViewHost2 host, List<SpecialDynamicValue> specialValues = null) : base(host)
        {
            ReadOnly = false;
            OnlyPositive = false;
            m_editbox.TextChanged += m_editbox_TextChanged;
            m_editbox.LostFocus += m_editox_LostFocus;
            parser = (host as IViewHost3)?.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            if (specialValues == null)
            {
                // With no list supplied, the only special entry is the static value, keyed by
                // Util.InvalidId.
                specialValues = new List<SpecialDynamicValue>();
                specialValues.Add(new SpecialDynamicValue(Utility.Util.InvalidId, Properties.Resources.staticValue, Icons.Gui.All.Images.CheckmarkGreen(16)));
            }

            this.specialValues = specialValues;
            specialTreeIds = new List<string>(specialValues.Count);
            foreach (SpecialDynamicValue s in specialValues)
            {
                specialTreeIds.Add(tree.AddSpecialNode(s.Text, s.Image));
            }
        }

        private double minValue;
        PrefDynamicValue dynamicValue;

        /// <summary>
        /// Assigning also pushes the current MinValue into the new object and selects the matching
        /// tree node.
        /// </summary>
        public PrefDynamicValue DynamicValue
        {
            get { return dynamicValue; }
            set
            {
                dynamicValue = value;
                dynamicValue.MinValue = minValue;
                if (dynamicValue.UseChannel)
                {
                    channelId = dynamicValue.ChannelId;
                }
                else
                {
                    // A non-channel id that matches no special entry falls back to the
                    // static-value node.
                    channelId = specialTreeIds[0];
                    for (int i = 0; i < specialValues.Count; ++i)
                    {
                        if (dynamicValue.ChannelId == specialValues[i].Id)
                        {
                            channelId = specialTreeIds[i];
                            break;
                        }
                    }
                }
                UpdateDisplay(channelId);
            }
        }

        public double MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                if (dynamicValue != null)
                    dynamicValue.MinValue = value;
            }
        }

        public bool OnlyPositive
        {
            get { return onlyPositive; }
            set
            {
                onlyPositive = value;
                if (onlyPositive)
                {
                    MinValue = 0;
                }
                else
                {
                    // Double.MinValue as the minimum leaves negative values unrestricted.
                    MinValue = Double.MinValue;
                }
            }
        }

        protected override void UpdateDisplay(string id)
        {
            // Setting Value below would otherwise fire m_editbox_TextChanged and rewrite
            // DefaultValue.
            bIgnoreTextChanges = true;
            bool bRes = false;
            for (int i = 0; i < specialTreeIds.Count; i++)
            {
                if (id == specialTreeIds[i])
                {
                    displayImage = specialValues[i].Image;
                    if (i == 0) // static value
                    {
                        // Only the static entry shows an editable number, while the other special
                        // entries show their fixed text.
                        Value = dynamicValue.DefaultValue.ToString();
                    }
                    else
                    {
                        Value = specialValues[i].Text;
                    }

                    dynamicValue.ChannelId = specialValues[i].Id;
                    bRes = true;
                    break;
                }
            }

            // An id that is not special is a channel, whose image and name come from the parser.
            if (!bRes)
            {
                displayImage = parser.GetImage(id);
                Value = parser.GetDisplayName(id);
                dynamicValue.ChannelId = channelId;
            }

            treeId = id;
            // A channel selection cannot be typed over, while a static value stays editable.
            ReadOnly = dynamicValue.UseChannel;
            bIgnoreTextChanges = false;
        }

        private void m_editbox_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreTextChanges)
                return;

            // Text that the parser does not classify as a static double is ignored, so a channel's
            // display name never becomes a number.
            if (parser.GetChannelType(m_editbox.Text) != ChannelType.StaticDouble)
                return;

            double old = dynamicValue.DefaultValue;
            if (double.TryParse(m_editbox.Text, out double v))
            {
                dynamicValue.DefaultValue = v;
                // For example, typing -5 stores 5 and rewrites the box to "5", guarded so this
                // write is not handled again.
                if (OnlyPositive && dynamicValue.DefaultValue < 0.0)
                {
                    dynamicValue.DefaultValue = -dynamicValue.DefaultValue;

                    bIgnoreTextChanges = true;
                    m_editbox.Text = dynamicValue.DefaultValue.ToString();
                    bIgnoreTextChanges = false;
                }
                // Any accepted number switches the selection back to the static-value entry.
                channelId = specialTreeIds[0];
                dynamicValue.ChannelId = specialValues[0].Id;
                displayImage = specialValues[0].Image;

                Invalidate();

                // The change is raised only when the number differs, with the old and new values
                // passed as strings.
                if (old != dynamicValue.DefaultValue)
                    OnValueChanged(old.ToString(), m_editbox.Text);
            }
        }

        /// <summary>
        /// On leaving the box, text that differs from the formatted DefaultValue is replaced by it.
        /// For example, "5.0" becomes "5", and OnValueChanged receives the typed text first.
        /// </summary>
        private void m_editox_LostFocus(object sender, EventArgs e)
        {
            var value = dynamicValue.DefaultValue.ToString();
            if (m_editbox.Text == value)
                return;

            var newValue = m_editbox.Text;

            bIgnoreTextChanges = true;
            m_editbox.Text = value;
            bIgnoreTextChanges = false;

            OnValueChanged(newValue, value);
        }

        protected override void Dispose(bool disposing)
        {
            // The handlers are detached before the base disposal.
            m_editbox.TextChanged -= m_editbox_TextChanged;
            m_editbox.LostFocus -= m_editox_LostFocus;
            base.Dispose(disposing);
        }

        protected override void tree_AfterSelect(IChannelTree sender, string id)
        {
            base.tree_AfterSelect(sender, id);
            // if dropped down, then user chose new tag
            if (!DroppedDown && !DynamicValue.UseChannel)
            {
                m_editbox.Focus();
                m_editbox.Select(0, m_editbox.Text.Length);
            }
        }
    }
}
