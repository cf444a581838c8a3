using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using qualelia.Utility;
using System.ComponentModel;
using cytaRio.Shared.Preprocessing;
using cytaRio.QuadaRo.Filters.Forms;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Filters.PropertyGrid
{
    public class InspectraPreprocessingEditor : IInspectraPreprocessingEditor
    {
        private IPreprocessingContext instance;
        private IWindowsFormsEditorService svc;
        private CPreprocessSettings preprocessorPreviouslySelected;
        private CPreprocessSettings preprocessorLastAdded;

        static readonly string editString;
        static readonly string addString;

        static InspectraPreprocessingEditor()
        {
            editString = "<" + Resources.EditPreprocessor + "...>";
            addString = "<" + Resources.AddPreprocessor + "...>";
        }

        /// <summary>
        /// Returns the incoming value unchanged when it is not a FilledInspectraPreprocessing or
        /// when the context or editor service is missing. Otherwise the name is set on the original
        /// object and a clone is returned, so the property grid sees a new instance.
        /// </summary>
        public object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (!(value is FilledInspectraPreprocessing oldPre))
                return value;

            instance = (context.Instance as IPreprocessingContext);
            if (instance == null)
                return value;

            svc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (svc == null)
                return value;

            // preprocess selected in drop down
            string oldName = oldPre.Name;
            string newName = EditName(oldName);

            // create selected preprocess
            oldPre.Name = newName ?? string.Empty;

            return oldPre.Clone();
        }

        private string EditName(string name)
        {
            // Only public preprocessors are listed, sorted by name with the default string
            // comparison.
            List<CPreprocessSettings> sortedPre = new();
            foreach (KeyValuePair<string, CPreprocessSettings> pre in instance.PreprocessManager.Preprocessors)
            {
                sortedPre.Add(pre.Value);
            }
            sortedPre.RemoveAll(x => !x.IsPublic);
            sortedPre.Sort((x, y) => x.Name.CompareTo(y.Name));

            // this listbox should be large enough to display all the items,
            // otherwise the user has to scroll the list to see the remaining containers
            using (ListBox lb = new())
            {
                // this listbox should have the filter preprocessors
                // 1) "<None>", meaning no filter preprocessor
                lb.Items.Add(new CPreprocessSettings(SpecificPreprocessType.NoDefined));
                // 2) sorted list of existing public preprocessors of the item
                foreach (CPreprocessSettings pre in sortedPre)
                {
                    lb.Items.Add(pre);
                }
                // 3) "<Edit...>"
                lb.Items.Add(editString);
                // 4) "<Add...>"
                lb.Items.Add(addString);

                // try to preselect the existing preprocessor 
                CPreprocessSettings existingPre = sortedPre.Find(x => x.Name == name);
                // The list box has "<None>" at index 0, so list box index = sorted index + 1.
                int existingIndex = sortedPre.IndexOf(existingPre);
                if (existingIndex >= 0)
                {
                    lb.SelectedIndex = existingIndex + 1;
                    // remember already selected preprocessor for e.g. Add for
                    // Reference
                    preprocessorPreviouslySelected = lb.SelectedItem as CPreprocessSettings;
                }

                // The handler is attached after preselection, so setting SelectedIndex above does
                // not close the drop-down or open the dialog.
                lb.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);

                preprocessorLastAdded = null;
                // drop down zeigen
                svc.DropDownControl(lb);

                // this EventHandler has the effect of closing the dialog when the selection changes.
                lb.SelectedIndexChanged -= new EventHandler(listBox_SelectedIndexChanged);

                // Results of Selecting a preprocessor.

                // result for missing preprocessor selection
                if (!(lb.SelectedItem is CPreprocessSettings preprocess))
                {
                    // when "Add..." has been clicked, try to return the last preprocessor by name
                    // when it has been added to the item
                    if (preprocessorLastAdded != null 
                        && instance.PreprocessManager.Preprocessors.ContainsValue(preprocessorLastAdded))
                    {
                        // After Edit or Add, the selected item is a string, not settings. The last
                        // added preprocessor is returned only if the manager still holds it;
                        // otherwise the previous name is kept.
                        return preprocessorLastAdded.Name;
                    }
                    return name;
                }
                // By definition <None> means string.Empty in a DataInItem.
                return (preprocess.SpecificPreprocessType == SpecificPreprocessType.NoDefined) 
                    ? string.Empty : preprocess.Name;
            }
        }

        /// <summary>
        /// Any selection change closes the drop-down. Edit or Add first opens the preprocessing
        /// form as a modal dialog.
        /// </summary>
        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ListBox lb))
            {
                svc.CloseDropDown();
                return;
            }

            // add or edit selected
            bool addSelected = lb.SelectedItem.Equals(addString);
            // SelectedItem is assumed non-null here; the handler is attached only after any
            // preselection.
            bool editSelected = lb.SelectedItem.Equals(editString);

            if (addSelected || editSelected)
            {
                // edit is blocked when no public preprocessor exists
                if (!instance.PreprocessManager.Preprocessors.Any(x => x.Value.IsPublic)) 
                    addSelected = true;

                // With no public preprocessor to edit, Edit is turned into Add, and Add is opened
                // with no preselected preprocessor.
                using (PreprocessingForm pre = new (instance.ProtectionManager,
                    instance.PreprocessManager, instance.PreprocessingUsers, 
                    addSelected, addSelected ? null : preprocessorPreviouslySelected))
                {
                    pre.StartPosition = FormStartPosition.CenterParent;
                    svc.ShowDialog(pre);
                    preprocessorLastAdded = pre.GetPreprocessorLastAdded();
                }
            }

            svc.CloseDropDown();
        }
    }
}
