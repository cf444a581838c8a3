/*
 * Edits a single RuleExpression in a small dialog: the user picks a field from a sorted combo and
 * enters a value, plus a field name for info fields. When a reader is supplied, the designer's
 * plain text boxes for the time period and the info field name are swapped for popup editors, each
 * hosting a signal tree. Picking a tree node writes the name derived from its id into the editor,
 * and typing in an editor clears the tree's selected id again. SetExpression loads an expression
 * into the controls, and GetExpression builds a new one from them, including the selected signal
 * id.
 */
using DevExpress.XtraEditors;
using qualelia.Data.Model.Analysis;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Forms.Tools;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.SqlDialect;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.View.TimePeriodsTable.Dialogs
{
    internal class FormExpression : DisablableForm
    {
        /// <summary>
        /// Tree of time-period signals; null when no reader was given. Its SelectedSignalId goes
        /// into expressions whose field is TimePeriod.
        /// </summary>
        private readonly IHdSignalTreeWF signalTree;
        /// <summary>
        /// Stands in for tbTimePeriod when a reader exists; otherwise null, so every use is
        /// null-checked.
        /// </summary>
        private readonly PopupContainerEdit editTimePeriod;
        private readonly IHdSignalTreeWF infoFieldsTree;
        private readonly PopupContainerEdit editCustom;

        /// <summary>
        /// Set while a tree selection writes editor text, so the TextChanged handler does not wipe
        /// the id that was just chosen.
        /// </summary>
        private bool ignoreClearSignalId = false;
        /// <summary>
        /// Stops the echo between tbValue and editTimePeriod: each copy raises TextChanged on the
        /// other control, which would otherwise copy back.
        /// </summary>
        private bool ignoreValueChanged = false;

        private IContainer components = null;
        private ComboBox comboField;
        private Label label1;
        private TextBox tbValue;
        private ComboBox comboValue;
        private Label label2;
        private Label label3;
        private TextBox tbInfoFieldName;
        private Button btnOk;
        private Button btnCancel;
        private TextBox tbTimePeriod;

        public FormExpression(IHdReaderWF hdReader)
        {
            InitializeComponent();
            if (hdReader != null)
            {
                signalTree = hdReader.CreateSignalTree(false, HdTreeTypeFilter.PerformanceData);

                signalTree.BeginStateChange();
                signalTree.SetComparer(new PdaSignalComparer());
                signalTree.LogicalFilter = HdTreeLogicalFilter.TimePeriodsOnly;
                signalTree.ContextOptions = HdTreeContextOptions.FilterStoreSignals;

                signalTree.MultiSelect = false;
                signalTree.EndStateChange();
                signalTree.ExpandAll((int)HdTreeLogicalView.PerformanceData);

                signalTree.Control.Dock = DockStyle.Fill;
                signalTree.SignalSelected += signalTree_SignalSelected;

                infoFieldsTree = hdReader.CreateSignalTree(false, HdTreeTypeFilter.PerformanceData);

                infoFieldsTree.BeginStateChange();
                infoFieldsTree.SetComparer(new PdaSignalComparer());
                infoFieldsTree.LogicalFilter = 
                    HdTreeLogicalFilter.IsOnlyAggregate |
                    HdTreeLogicalFilter.TimePeriodsInfoFieldsOnly |
                    HdTreeLogicalFilter.EventFieldSignals;

                infoFieldsTree.ContextOptions = HdTreeContextOptions.FilterStoreSignals;
                infoFieldsTree.AggregateOptions = HdTreeAggregateOptions.Single;

                infoFieldsTree.MultiSelect = false;
                infoFieldsTree.EndStateChange();
                infoFieldsTree.ExpandAll((int)HdTreeLogicalView.Events);
                infoFieldsTree.Control.Dock = DockStyle.Fill;
                infoFieldsTree.SignalSelected += InfoFieldsTreeSignalSelected;

                // Takes over the tab order and position of the designer's tbTimePeriod and removes
                // it from the form; editCustom does the same for tbInfoFieldName below.
                editTimePeriod = new PopupContainerEdit();
                editTimePeriod.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
                editTimePeriod.Properties.ShowPopupCloseButton = false;
                editTimePeriod.TabIndex = tbTimePeriod.TabIndex;
                editTimePeriod.Bounds = tbTimePeriod.Bounds;
                Controls.Add(editTimePeriod);
                Controls.Remove(tbTimePeriod);

                editCustom = new PopupContainerEdit();
                editCustom.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
                editCustom.Properties.ShowPopupCloseButton = false;
                editCustom.TabIndex = tbInfoFieldName.TabIndex;
                editCustom.Bounds = tbInfoFieldName.Bounds;
                Controls.Add(editCustom);
                Controls.Remove(tbInfoFieldName);

                // Each editor needs its own popup container, because a control can have only one
                // parent.
                var popupControl = new PopupContainerControl();
                popupControl.Controls.Add(signalTree.Control);

                editTimePeriod.Properties.PopupControl = popupControl;

                popupControl = new PopupContainerControl();
                popupControl.Controls.Add(infoFieldsTree.Control);

                editCustom.Properties.PopupControl = popupControl;

                // Handlers run in subscription order, so a typed change is first mirrored into
                // tbValue and then clears the tree's signal id.
                editTimePeriod.TextChanged += ValueChanged;
                editTimePeriod.TextChanged += ClearSignalId;

                editCustom.TextChanged += ClearSignalId;
            }

            var items = new List<Item>();

            items.AddRange(new[]
            {
                new Item(Properties.Resources.TimePeriod, RuleField.TimePeriod),
                new Item(Properties.Resources.Name, RuleField.Name),
                new Item(Properties.Resources.StartTime, RuleField.StartTime),
                new Item(Properties.Resources.EndTime, RuleField.EndTime),
                new Item(Properties.Resources.StartTrigger, RuleField.StartTrigger),
                new Item(Properties.Resources.StopTrigger, RuleField.StopTrigger),
                new Item(RuleField.InfoField.ToString(), RuleField.InfoField)
            });

            // Sorted by display text, so the order follows the resource strings; InfoField shows
            // its enum name.
            items.Sort((x, y)=> x.Text.CompareTo(y.Text));

            items.ForEach(i=> comboField.Items.Add(i));

            // Setting SelectedItem raises SelectedIndexChanged, so the visibility rules run once
            // here, before the form loads.
            SetExpression(new RuleExpression(RuleField.TimePeriod, string.Empty));

            AutoSelectionHelper.Register(Controls);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Aligns the value controls so tbValue, comboValue and editTimePeriod share one
            // rectangle and only the visible one is seen.
            tbValue.Width = tbInfoFieldName.Width;
            comboValue.Bounds = tbValue.Bounds;
            if (editTimePeriod != null)
            {
                editTimePeriod.Bounds = tbValue.Bounds;

                // The popup is half as wide again as its editor, with a fixed height; for example,
                // a 200 px editor gets a 300 x 300 popup.
                editTimePeriod.Properties.PopupControl.Size = new System.Drawing.Size(editTimePeriod.Width * 3 / 2, 300);
                editCustom.Properties.PopupControl.Size = new System.Drawing.Size(editCustom.Width * 3 / 2, 300);
            }

            // Reapplies the visibility rules after the bounds changed above.
            comboField_SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Assumes an item is selected. The info field name editor is enabled only for InfoField,
        /// the time period editor is shown only for TimePeriod, and tbValue appears only when
        /// neither that editor nor comboValue is visible.
        /// </summary>
        private void comboField_SelectedIndexChanged(object sender, EventArgs e)
        {
            var field = ((Item)comboField.SelectedItem).Field;

            if (editCustom != null)
                editCustom.Enabled = field == RuleField.InfoField;
            if (editTimePeriod != null)
                editTimePeriod.Visible = field == RuleField.TimePeriod;

            tbValue.Visible = (editTimePeriod == null || !editTimePeriod.Visible) && !comboValue.Visible;
        }

        /// <summary>
        /// Typed text no longer matches the node chosen in the tree, so the stored id for that
        /// editor is reset to empty.
        /// </summary>
        private void ClearSignalId(object sender, EventArgs e)
        {
            if (ignoreClearSignalId)
            {
                return;
            }

            if (sender == editTimePeriod)
            {
                signalTree.SelectedSignalId = string.Empty;
            }
            else if (sender == editCustom)
            {
                infoFieldsTree.SelectedSignalId = string.Empty;
            }
        }

        /// <summary>
        /// Keeps tbValue and editTimePeriod holding the same text, whichever one was edited; the
        /// flag makes the echoed TextChanged return at once.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            if (ignoreValueChanged)
            {
                return;
            }

            ignoreValueChanged = true;

            if (sender == tbValue && editTimePeriod != null)
            {
                editTimePeriod.Text = tbValue.Text;
            }
            else if (sender == editTimePeriod)
            {
                tbValue.Text = editTimePeriod.Text;
            }

            ignoreValueChanged = false;
        }

        /// <summary>
        /// Ids that yield no store name are ignored, and the popup stays open; otherwise the editor
        /// gets the name and the tree keeps the id.
        /// </summary>
        private void signalTree_SignalSelected(string id)
        {
            var name = HdId.GetTimePeriodStoreName(id);

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            ignoreClearSignalId = true;
            editTimePeriod.Text = name;
            editTimePeriod.ClosePopup();
            ignoreClearSignalId = false;
        }

        private void InfoFieldsTreeSignalSelected(string id)
        {
            string name = null;

            // A failure to derive a name is treated like an empty name, so the selection is
            // ignored.
            try
            {
                name = HdId.GetEventFieldName(id);
            }
            catch { }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            ignoreClearSignalId = true;

            editCustom.Text = name;
            editCustom.ClosePopup();

            ignoreClearSignalId = false;
        }

        /// <summary>
        /// Reads the controls by field. TimePeriod takes its value from the editor, or from tbValue
        /// without a reader, plus the tree's id. InfoField takes the value from tbValue, the name
        /// from the editor or text box, and the id from the info tree. Other fields use tbValue
        /// alone.
        /// </summary>
        public RuleExpression GetExpression()
        {
            RuleExpression result;

            var field = ((Item)comboField.SelectedItem).Field;
            if (field == RuleField.TimePeriod)
            {
                result = new RuleExpression(field, editTimePeriod != null ? editTimePeriod.Text : tbValue.Text);

                if (signalTree != null)
                {
                    result.SignalId = signalTree.SelectedSignalId;
                }
            }
            else if (field == RuleField.InfoField) 
            {
                result = new RuleExpression(field, tbValue.Text);
                result.FieldName = editCustom != null ? editCustom.Text : tbInfoFieldName.Text;

                if (infoFieldsTree != null)
                {
                    result.SignalId = infoFieldsTree.SelectedSignalId;
                }
            }
            else
            {
                result = new RuleExpression(field, tbValue.Text);
            }
            return result;
        }

        public void SetExpression(RuleExpression expr)
        {
            // If no item matches, the previous selection stays in place.
            foreach (var o in comboField.Items)
            {
                var item = (Item)o;
                if (item.Field == expr.Field)
                {
                    comboField.SelectedItem = item;
                    break;
                }
            }

            // Clears every input first, so text from an earlier expression cannot leak into fields
            // that this one leaves unset; those clears also reset both trees' ids through
            // ClearSignalId.
            tbValue.Text = string.Empty;
            if (editTimePeriod != null)
                editTimePeriod.Text = string.Empty;

            if (editCustom != null)
                editCustom.Text = string.Empty;

            if (expr.Field == RuleField.TimePeriod)
            {
                if (editTimePeriod != null)
                    editTimePeriod.Text = expr.Value;
                else
                    tbValue.Text = expr.Value;
                // The id is applied after the text, because setting the text clears the id through
                // ClearSignalId.
                if (signalTree != null)
                {
                    signalTree.SelectedSignalId = expr.SignalId;
                }
            }
            else
            {
                if (expr.Field == RuleField.InfoField)
                {
                    if (editCustom != null)
                        editCustom.Text = expr.FieldName;
                    else
                        tbInfoFieldName.Text = expr.FieldName;
                    // As above, the id follows the name, which would otherwise clear it.
                    if (infoFieldsTree != null)
                    {
                        infoFieldsTree.SelectedSignalId = expr.SignalId;
                    }

                    tbValue.Text = expr.Value;
                }
                else
                {
                    tbValue.Text = expr.Value;   
                }
            }
        }

        /// <summary>
        /// Combo entry pairing a display text with its field; ToString supplies the text that the
        /// ComboBox shows.
        /// </summary>
        private struct Item
        {
            public readonly string Text;
            public readonly RuleField Field;

            public Item(string text, RuleField field)
            {
                Text = text;
                Field = field;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Only the OK button is toggled; Cancel stays usable.
        /// </summary>
        public override void EnableOrDisable(bool bEnable)
        {
            btnOk.Enabled = bEnable;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, texts and positions come from the form's resources. tbValue's TextChanged is
        /// wired here to ValueChanged, so typing in the plain box mirrors into editTimePeriod.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FormExpression));
            comboField = new ComboBox();
            label1 = new Label();
            tbValue = new TextBox();
            comboValue = new ComboBox();
            label2 = new Label();
            label3 = new Label();
            tbInfoFieldName = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            tbTimePeriod = new TextBox();
            SuspendLayout();

            comboField.DropDownStyle = ComboBoxStyle.DropDownList;
            comboField.FormattingEnabled = true;
            resources.ApplyResources(comboField, "comboField");
            comboField.Name = "comboField";
            comboField.SelectedIndexChanged += comboField_SelectedIndexChanged;

            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            resources.ApplyResources(tbValue, "tbValue");
            tbValue.Name = "tbValue";
            tbValue.TextChanged += ValueChanged;

            comboValue.FormattingEnabled = true;
            resources.ApplyResources(comboValue, "comboValue");
            comboValue.Name = "comboValue";

            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";

            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";

            resources.ApplyResources(tbInfoFieldName, "tbInfoFieldName");
            tbInfoFieldName.Name = "tbInfoFieldName";

            resources.ApplyResources(btnOk, "btnOk");
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;

            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(tbTimePeriod, "tbTimePeriod");
            tbTimePeriod.Name = "tbTimePeriod";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            ControlBox = false;
            Controls.Add(tbTimePeriod);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(tbInfoFieldName);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(comboValue);
            Controls.Add(tbValue);
            Controls.Add(label1);
            Controls.Add(comboField);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "FormExpression";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
