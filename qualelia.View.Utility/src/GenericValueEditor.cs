using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Edits a value of any type: enums in a list, fonts through the font dialog, colours through
    /// the colour dialog, other types as text through their TypeConverter.
    /// </summary>
    public class GenericValueEditor : UserControl
    {
        private readonly ComboBox list;
        private readonly TextBox text;
        private readonly Button button;
        private Type editedType;
        private object value;
        private bool updating;

        public GenericValueEditor()
        {
            Height = 21;
            list = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
            text = new TextBox { Dock = DockStyle.Fill };
            button = new Button { Dock = DockStyle.Right, Width = 24, Text = "...", Visible = false };
            Controls.Add(list);
            Controls.Add(text);
            Controls.Add(button);
            list.SelectedIndexChanged += (s, e) => { if (!updating) SetValue(list.SelectedItem); };
            text.Validated += (s, e) => { if (!updating) SetValue(FromText(text.Text)); };
            button.Click += Button_Click;
        }

        public GenericValueEditor(Type type)
            : this()
        {
            EditedType = type;
        }

        public Type EditedType
        {
            get => editedType;
            set
            {
                editedType = value;
                bool isEnum = value != null && value.IsEnum;
                bool dialog = value == typeof(Font) || value == typeof(Color);
                list.Visible = isEnum;
                text.Visible = !isEnum;
                text.ReadOnly = dialog;
                button.Visible = dialog;
                list.Items.Clear();
                if (isEnum)
                    foreach (var v in Enum.GetValues(value))
                        list.Items.Add(v);
                ShowValue();
            }
        }

        public object Value
        {
            get => value;
            set
            {
                this.value = value;
                if (editedType == null && value != null)
                    EditedType = value.GetType();
                else
                    ShowValue();
            }
        }

        public event EventHandler ValueChanged;

        private void SetValue(object v)
        {
            if (Equals(v, value))
                return;
            value = v;
            ShowValue();
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private object FromText(string s)
        {
            if (editedType == null || editedType == typeof(string))
                return s;
            try
            {
                return TypeDescriptor.GetConverter(editedType).ConvertFromString(s);
            }
            catch (Exception)
            {
                return value;
            }
        }

        private void ShowValue()
        {
            updating = true;
            if (list.Visible)
                list.SelectedItem = value;
            else if (value == null)
                text.Text = "";
            else
                text.Text = TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value);
            updating = false;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            if (editedType == typeof(Font))
            {
                using (var dlg = new FontDialog { Font = value as Font ?? Font })
                    if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                        SetValue(dlg.Font);
            }
            else if (editedType == typeof(Color))
            {
                using (var dlg = new ColorDialog { Color = value is Color c ? c : Color.Black })
                    if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                        SetValue(dlg.Color);
            }
        }
    }
}
