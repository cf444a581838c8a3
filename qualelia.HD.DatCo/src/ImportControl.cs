/*
 * Edits the destination store, credentials and DAT writer options of an ImportTask as a plugin
 * settings page. LoadData keeps the task and fills the server-selection and options controls from
 * its Configuration, and SaveData writes the server-selection values back and refreshes the task's
 * stored configuration string. SaveData uses the task kept by LoadData, so LoadData must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Icons = qualelia.Icons;
using qualelia.Utility;
using qualelia.HD.DatCo.Properties;
using qualelia.HD.Client.Forms.StoreSelection;
using qualelia.HD.Client.Files;
using qualelia.DatCoordinator.Plugin;
using qualelia.DatCoordinator.Plugin.Models;
using qualelia.HD.Common;
using qualelia.HD.Client.Forms;

namespace qualelia.HD.DatCo
{
    public partial class ImportControl : UserControl, IPluginControl
    {
        private ImportTask task;

        public ImportControl()
        {
            InitializeComponent();
            InitializeControlIcons();

            ctrlServerSelection.AllowCurrentWindowsUser = false;
            // No reader features are requested, while the writer list asks for the Time and
            // Offline features; both lists go to SetServerFeatures on the server-selection
            // control.
            List<ReaderFeature> readerFeatures = new List<ReaderFeature>();
            List<WriterFeature> writerFeatures = new List<WriterFeature>()
            {
                WriterFeature.Time,
                WriterFeature.Offline
            };
            ctrlServerSelection.SetServerFeatures(readerFeatures, writerFeatures);
        }

        private void InitializeControlIcons()
        {
            // The warning icon is set in code at 16 pixels rather than through the designer
            // resources.
            label2.Image = Icons.Gui.Standard.Images.Warning(16);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            { 
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region IPluginControl
        public void LeaveCleanup()
        {
        }

        public void LoadData(object obj, ICommonTaskControl parent)
        {
            task = obj as ImportTask;

            // The options control gets the task's Options object itself, not a copy made here.
            ctrlOptions.Update(task.Config.Options, null);

            HdStoreId storeId = task.Config.StoreId;
            // Host, port and store name come from the stored HdStoreId, and the credentials from
            // the Configuration fields.
            ctrlServerSelection.LoadData(storeId.ServerHost, storeId.ServerPort, false, task.Config.Username, task.Config.Password, storeId.StoreName);
        }

        public void SaveData()
        {
            // A new HdStoreId is built from the current server, port and store name, replacing the
            // previous one instead of changing it.
            task.Config.StoreId = new HdStoreId(ctrlServerSelection.Server, ctrlServerSelection.Port, ctrlServerSelection.StoreName);
            task.Config.Username = ctrlServerSelection.Username;
            task.Config.Password = ctrlServerSelection.Password;
            // Refreshes the task's configuration string so that it matches the edited
            // Configuration.
            task.SerializeConfig();
        }
        #endregion

        private void ctrlOptions_Load(object sender, EventArgs e)
        {
        }
    }
}
