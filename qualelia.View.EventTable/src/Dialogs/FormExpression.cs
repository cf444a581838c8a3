/*
 * Edits one rule expression: a field chosen from a sorted list of localized labels plus a value.
 * Ack and Trigger take the value as the index chosen in comboValue, and other fields take it as
 * text. When a reader is given, the event and field-name text boxes are replaced by popup edits
 * that drop down signal trees. Picking a signal writes its name into the edit, typing clears the
 * tree's selection, and the event edit and tbValue copy each other's text. SetExpression loads the
 * controls and GetExpression reads them back; both cast comboField's selection, so a field must be
 * selected.
 */
using qualelia.Client.View;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility;
using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.View.EventTable.Dialogs
{
    internal partial class FormExpression : DisablableForm
    {
        /// <summary>
        /// Null when no reader is given; then the trees and popup edits stay null and the
        /// designer's text boxes are used.
        /// </summary>
        private readonly IHdReader reader;

        /// <summary>
        /// With a reader, editEvent takes tbEvent's place and drops down treeEvent.
        /// </summary>
        private readonly IHdSignalTreeWF treeEvent;
        private readonly PopupContainerEdit editEvent;

        /// <summary>
        /// With a reader, editCustom takes tbFieldName's place and drops down treeCustom.
        /// </summary>
        private readonly IHdSignalTreeWF treeCustom;
        private readonly PopupContainerEdit editCustom;

        /// <summary>
        /// Set while a tree pick writes its name into an edit, so ClearSignalId keeps the selection
        /// that produced the text.
        /// </summary>
        private bool ignoreClearSignalId;
        /// <summary>
        /// Stops ValueChanged from re-entering when its own copy between tbValue and editEvent
        /// raises TextChanged again.
        /// </summary>
        private bool ignoreValueChanged;

        /// <summary>
        /// Pairs a localized label with its rule field; ToString returns the label, which is what
        /// comboField shows.
        /// </summary>
        struct Item
        {
            public readonly string Text;
            public readonly RuleField Field;
            public Item(string text, RuleField field) { Text = text; Field = field; }
            public override string ToString() { return Text; }
        }

        public FormExpression(IHdReaderWF reader)
        {
            this.reader = reader;

            InitializeComponent();

            // create singal trees
            if (reader != null)
            {
                // event tree
                treeEvent = reader.CreateSignalTree(false, HdTreeTypeFilter.Event, null, false);
                treeEvent.BeginStateChange();
                treeEvent.SetComparer(new PdaSignalComparer());
                // The custom tree below uses EventPropGeneric in place of Event and also sets
                // aggregate options.
                treeEvent.LogicalFilter = HdTreeLogicalFilter.Event | HdTreeLogicalFilter.External | HdTreeLogicalFilter.InternalPersistent;
                treeEvent.ContextOptions = HdTreeContextOptions.EventPropGeneric;
                treeEvent.MultiSelect = false;
                treeEvent.EndStateChange();
                treeEvent.ExpandAll(1);
                treeEvent.Control.Dock = DockStyle.Fill;

                // event tree: signal selected
                treeEvent.SignalSelected +=
                    delegate(string id)
                    {
                        string text = null;

                        try
                        {
                            // Resolves the picked id to its name through the event manager; an
                            // exception or an empty name leaves the edit unchanged.
                            if (reader != null && reader.EventManager != null)
                            {
                                HdSegmentText t = reader.EventManager.GetSignalText(id);
                                if (t != null)
                                    text = t.Name;
                            }
                        }
                        catch { }

                        if (string.IsNullOrEmpty(text))
                            return;

                        // The flag brackets only the text change; the popup closes once the name
                        // is written.
                        ignoreClearSignalId = true;
                        editEvent.Text = text;
                        editEvent.ClosePopup();
                        ignoreClearSignalId = false;
                    };

                // custom event tree
                treeCustom = reader.CreateSignalTree(false, HdTreeTypeFilter.Event, null, false);
                treeCustom.BeginStateChange();
                treeCustom.SetComparer(new PdaSignalComparer());
                treeCustom.LogicalFilter = HdTreeLogicalFilter.EventPropGeneric | HdTreeLogicalFilter.External | HdTreeLogicalFilter.InternalPersistent;
                treeCustom.ContextOptions = HdTreeContextOptions.EventPropGeneric;
                treeCustom.AggregateOptions = HdTreeAggregateOptions.EventPropGeneric;
                treeCustom.MultiSelect = false;
                treeCustom.EndStateChange();
                treeCustom.ExpandAll(2);
                treeCustom.Control.Dock = DockStyle.Fill;

                // custom event tree: signal selected
                treeCustom.SignalSelected +=
                    delegate(string id)
                    {
                        string text = null;

                        try
                        {
                            // Here the name is taken from the id itself, not looked up; failures
                            // are ignored as in the event tree.
                            text = HdId.GetEventFieldName(id);
                        }
                        catch { }

                        if (string.IsNullOrEmpty(text))
                            return;

                        ignoreClearSignalId = true;
                        editCustom.Text = text;
                        editCustom.ClosePopup();
                        ignoreClearSignalId = false;
                    };

                // create event text edit
                editEvent = new PopupContainerEdit();
                editEvent.Properties.TextEditStyle = TextEditStyles.Standard;
                editEvent.Properties.ShowPopupCloseButton = false;
                editEvent.TabIndex = tbEvent.TabIndex;
                // Starts on tbEvent's bounds; OnLoad later moves it onto tbValue's bounds.
                editEvent.Bounds = tbEvent.Bounds;

                // add event text edit
                base.Controls.Add(editEvent);
                base.Controls.Remove(tbEvent);

                // create custom event text edit
                editCustom = new PopupContainerEdit();
                editCustom.Properties.TextEditStyle = TextEditStyles.Standard;
                editCustom.Properties.ShowPopupCloseButton = false;
                editCustom.TabIndex = tbFieldName.TabIndex;
                editCustom.Bounds = tbFieldName.Bounds;

                // add custom event text edit
                base.Controls.Add(editCustom);
                base.Controls.Remove(tbFieldName);

                // create event tree popup container
                PopupContainerControl pc = new PopupContainerControl();
                pc.Controls.Add(treeEvent.Control);
                editEvent.Properties.PopupControl = pc;
                // create custom event tree popup container
                pc = new PopupContainerControl();
                pc.Controls.Add(treeCustom.Control);
                editCustom.Properties.PopupControl = pc;

                // autocopy event to value
                editEvent.TextChanged += ValueChanged;

                // clear signal id
                editEvent.TextChanged += ClearSignalId;
                editCustom.TextChanged += ClearSignalId;
            }

            // create field choices
            List<Item> items = new List<Item>();
            items.AddRange(new Item[]
            {
                new Item(Resources.Event,RuleField.Event),
                new Item(Resources.Store,RuleField.Store),
                new Item(Resources.Comment1,RuleField.Comment1),
                new Item(Resources.Comment2,RuleField.Comment2),
                new Item(Resources.Priority,RuleField.Priority),
                new Item(Resources.Trigger,RuleField.Trigger),
                new Item(Resources.Acknowledged,RuleField.Ack),
                new Item(Resources.Custom,RuleField.Custom),
                new Item(Resources.Folder,RuleField.Folder)
            });
            // Sorted by localized label, so the order in comboField depends on the resource
            // language.
            items.Sort(
                delegate(Item x, Item y)
                {
                    return x.Text.CompareTo(y.Text);
                });
            items.ForEach(
                delegate(Item i)
                {
                    comboField.Items.Add(i);
                });

            // Gives comboField a selection before OnLoad or GetExpression read SelectedItem.
            SetExpression(new RuleExpression(RuleField.Event, string.Empty));

            AutoSelectionHelper.Register(this.Controls);
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // resize
            tbValue.Width = tbFieldName.Width;
            // comboValue and editEvent share tbValue's bounds, so whichever value control is
            // visible fills the same slot.
            comboValue.Bounds = tbValue.Bounds;
            if (editEvent != null)
            {
                editEvent.Bounds = tbValue.Bounds;
                // Popups are 1.5 times the edit's width and 300 high; a 200-wide edit gives a 300
                // by 300 popup.
                editEvent.Properties.PopupControl.Size = new System.Drawing.Size(editEvent.Width * 3 / 2, 300);
                editCustom.Properties.PopupControl.Size = new System.Drawing.Size(editCustom.Width * 3 / 2, 300);
            }

            // load ui
            int valueIndex = comboValue.SelectedIndex;
            comboField_SelectedIndexChanged(this, EventArgs.Empty);
            comboValue.SelectedIndex = valueIndex;
        }


        private void comboField_SelectedIndexChanged(object sender, EventArgs e) 
        {
            RuleField field = ((Item)comboField.SelectedItem).Field;
            // Only Ack and Trigger fill comboValue, each with exactly two entries, so their value
            // is index 0 or 1; other fields leave old items in place but hide the box.
            if (field == RuleField.Ack)
            {
                comboValue.Items.Clear();
                comboValue.Items.AddRange(new object[] { Resources.True, Resources.False });
            }
            else
            if (field == RuleField.Trigger)
            {
                comboValue.Items.Clear();
                comboValue.Items.AddRange(new object[] { Resources.TriggerIn, Resources.TriggerOut });
            }

            if (editCustom != null)
                editCustom.Enabled = (field == RuleField.Custom);

            // Only one value control shows: editEvent for Event when it exists, comboValue for Ack
            // and Trigger, else tbValue. editCustom stays visible but is enabled only for Custom.
            if (editEvent != null)
                editEvent.Visible = (field == RuleField.Event);
            comboValue.Visible = (field == RuleField.Ack || field == RuleField.Trigger);
            tbValue.Visible = (editEvent == null || !editEvent.Visible) && !comboValue.Visible;
        }

        private void ClearSignalId(object sender, EventArgs e)
        {
            if (ignoreClearSignalId)
                return;

            // Only the tree belonging to the edit that changed is cleared.
            if (sender == editEvent)
                treeEvent.SelectedSignalId = string.Empty;
            else
            if (sender == editCustom)
                treeCustom.SelectedSignalId = string.Empty;
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            if (ignoreValueChanged)
                return;

            ignoreValueChanged = true;
            // Copies tbValue into editEvent only when editEvent exists; a copy from editEvent
            // always goes to tbValue.
            if (sender == tbValue && editEvent != null)
                editEvent.Text = tbValue.Text;
            else
            if (sender == editEvent)
                tbValue.Text = editEvent.Text;
            ignoreValueChanged = false;
        }

        public RuleExpression GetExpression()
        {
            RuleExpression e;
            RuleField field = ((Item)comboField.SelectedItem).Field;

            if (field == RuleField.Ack || field == RuleField.Trigger)
            {
                // The index is stored as text, e.g. "1" for the second entry, or "-1" when nothing
                // is selected.
                e = new RuleExpression(field, string.Empty+comboValue.SelectedIndex);
            }
            else
            if (field == RuleField.Event)
            {
                // Without a reader the event name comes from tbValue and no SignalId is set.
                e = new RuleExpression(field, editEvent != null ? editEvent.Text : tbValue.Text);
                if (treeEvent != null)
                    e.SignalId = treeEvent.SelectedSignalId;
            }
            else if (field == RuleField.Custom)
            {
                // Custom keeps the value in tbValue and the field name in editCustom or, without a
                // reader, tbFieldName.
                e = new RuleExpression(field, tbValue.Text);
                e.FieldName = editCustom != null ? editCustom.Text : tbFieldName.Text;
                if (treeCustom != null)
                    e.SignalId = treeCustom.SelectedSignalId;
            }
            else
            {
                e = new RuleExpression(field, tbValue.Text);
            }

            return e;
        }

        public void SetExpression(RuleExpression expr)
        {
            // If no item matches expr.Field, the previous selection stays. A changed selection
            // runs comboField_SelectedIndexChanged, which fills comboValue for Ack and Trigger
            // before its index is set below.
            foreach (Item i in comboField.Items)
            {
                if (i.Field == expr.Field)
                {
                    comboField.SelectedItem = i;
                    break;
                }
            }

            // Clears every text control first so a previous expression's value does not linger in
            // controls the new field leaves unused.
            tbValue.Text = string.Empty;
            if (editEvent != null)
                editEvent.Text = string.Empty;
            if (editCustom != null)
                editCustom.Text = string.Empty;

            if (expr.Field == RuleField.Ack || expr.Field == RuleField.Trigger)
            {
                // Any value but "1" selects index 0, mirroring the index text GetExpression
                // writes.
                comboValue.SelectedIndex = (expr.Value == "1") ? 1 : 0;
            }
            else
            if (expr.Field == RuleField.Event)
            {
                if (editEvent != null)
                    editEvent.Text = expr.Value;
                else
                    tbValue.Text = expr.Value;
                // SignalId is set after the text because changing editEvent's text runs
                // ClearSignalId, which would empty the selection again.
                if (treeEvent != null)
                    treeEvent.SelectedSignalId = expr.SignalId;
            }
            else if (expr.Field == RuleField.Custom)
            {
                if (editCustom != null)
                    editCustom.Text = expr.FieldName;
                else
                    tbFieldName.Text = expr.FieldName;
                // Same order as for Event: text first, then the tree's selection.
                if (treeCustom != null)
                    treeCustom.SelectedSignalId = expr.SignalId;
                tbValue.Text = expr.Value;
            }
            else
            {
                tbValue.Text = expr.Value;
            }
        }

        public override void EnableOrDisable(bool bEnable)
        {
            btnOk.Enabled = bEnable;
        }
    }
}
