/*
 * A WinForms user control that edits a FileBufferConfiguration. LoadDataSource copies the
 * configuration into the spinners, check boxes and path box while ignoreChanges is set, and
 * SaveDataSource writes the control values back unless no configuration is loaded or the control
 * is locked. Ticking the file-buffer check box enables or disables the related controls, moves the
 * memory-size minimum and, when turned on, lets a subclass supply a path through
 * MaybeResetFileBufferPath; Browse is a second subclass hook for picking the path. The diagnostics
 * properties format fill levels and removal times into read-only text boxes, and the Show*
 * properties hide panels and shrink the other-settings panel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Utilities.FileBuffer;
using System.ComponentModel;
using System.Globalization;

namespace qualelia.Utilities.Forms.FileBuffer
{
    public partial class FileBufferConfigControl : UserControl
    {
        /// <summary>
        /// Full height of pnOtherSettings as laid out by the designer, taken after
        /// InitializeComponent; SetGbOtherSettingsHeight treats it as the height with at least one
        /// optional panel shown.
        /// </summary>
        private readonly int otherSettingHeight;

        protected FileBufferConfiguration conf;
        /// <summary>
        /// When true, tbDir_TextChanged returns at once, so writing to tbDir from code does not
        /// feed back into conf.
        /// </summary>
        private bool ignoreChanges;

        /// <summary>
        /// These flags hold the requested visibility separately from the panels' Visible, which
        /// reads false whenever a parent is not shown.
        /// </summary>
        private bool bShowMaxQueueSize;
        private bool bShowPauseAfterSending;
        private double memoryFillLevel;
        private double fileFillLevel;
        private double fileAllocatedSize;
        private DateTime lastMemoryItemRemoved;
        private DateTime lastFileItemRemoved;

        public FileBufferConfigControl()
        {
            InitializeComponent();

            // Starting visibility comes from the designer resources.
            bShowPauseAfterSending = pnPauseAfterSending.Visible;
            bShowMaxQueueSize = pnMaxQueueSize.Visible;

            otherSettingHeight = pnOtherSettings.ClientRectangle.Height;
        }

        public void LoadDataSource(FileBufferConfiguration conf, bool moduleLocked)
        {
            this.conf = conf;

            // The control is greyed out when there is no configuration or the module is locked.
            Enabled = conf != null && !moduleLocked;

            if (conf == null)
                return;

            ModuleLocked = moduleLocked;

            ignoreChanges = true;

            // Configurations that carry a queue item count show their queue size, and the
            // pause-after-sending panel is hidden for them.
            if (conf is IFileBufferConfgurationWithQueueItemCount count)
            {
                spMaxQSize.Value = count.MaxQueueSize;
                ShowPauseAfterSending = false;
            }

            // The chained assignment also sets conf.PersistentFileBuffer to UseFileBuffer, so
            // loading alters the configuration.
            ckUseFileBuffer.Checked = conf.PersistentFileBuffer = conf.UseFileBuffer;
            // Called directly because CheckedChanged does not fire when the box already has this
            // value; it also sets the memory spinner's minimum (0.1 or 4) before the stored size
            // is applied.
            EnableFileBuffer(conf.UseFileBuffer);
            NumericUpDownHelper.SetDoubleValue(spMaxMemBufferSize, conf.MaxBufferSizeInMB);            
            NumericUpDownHelper.SetDoubleValue(spFileBufferSize, conf.MaxFileBufferSizeInGB);
            NumericUpDownHelper.SetIntValue(spFileBufferHours, conf.MaxFileBufferHours);

            tbDir.Text = conf.FileBufferPath;

            spPeriodicFlush.DecimalPlaces = 0;
            // Milliseconds become seconds, e.g. 30000 ms shows as 30; the spinner only accepts 10
            // to 600.
            spPeriodicFlush.Value = (decimal)conf.PeriodicFlushTimeoutMs / 1000;
            ckPeriodicFlush.Checked = conf.PeriodicFlushEnabled;

            ignoreChanges = false;
            // Diagnostics show "?" until the diagnostic properties are assigned.
            tbMemoryFillLevel.Text = "?";
            tbFileFillLevel.Text = "?";
            tbFileAllocatedSize.Text = "?";
            tbLastMemoryItemRemoved.Text = "?";
            tbLastFileItemRemoved.Text = "?";
        }

        protected virtual void MaybeResetFileBufferPath(FileBufferConfiguration conf)
        {
        }

        public void SaveDataSource()
        {
            if (conf == null)
                return;

            // A locked control never writes back, so edits made while locked are discarded.
            if (ModuleLocked)
                return;

            if (conf is IFileBufferConfgurationWithQueueItemCount count)
            {
                count.MaxQueueSize = Convert.ToInt32(spMaxQSize.Value);
            }
            conf.UseFileBuffer = ckUseFileBuffer.Checked;
            conf.PersistentFileBuffer = ckUseFileBuffer.Checked;
            // Rounding to one decimal matches the spinner's DecimalPlaces of 1.
            conf.MaxFileBufferSizeInGB = Math.Round((double)spFileBufferSize.Value, 1);
            conf.MaxFileBufferHours = (int)spFileBufferHours.Value;
            conf.FileBufferPath = tbDir.Text;
            conf.MaxBufferSizeInMB = Math.Round((double)spMaxMemBufferSize.Value, 1);
            conf.PeriodicFlushEnabled = ckPeriodicFlush.Checked;
            // Seconds back to milliseconds: 30 becomes 30000; the cast truncates any fraction
            // first.
            conf.PeriodicFlushTimeoutMs = (int)spPeriodicFlush.Value * 1000;
        }

        protected virtual string Browse(string fileBufferPath)
        {
            return fileBufferPath;
        }

        private void btBrowse_Click(object sender, EventArgs e)
        {
            if (conf == null)
                return;

            // The typed path is pushed into conf first so the reset hook and Browse start from
            // what the user sees.
            conf.FileBufferPath = tbDir.Text;
            MaybeResetFileBufferPath(conf);
            tbDir.Text = conf.FileBufferPath;
            // The base Browse returns the path unchanged, so without an override the button only
            // applies MaybeResetFileBufferPath.
            conf.FileBufferPath = Browse(conf.FileBufferPath);
            tbDir.Text = conf.FileBufferPath;
        }

        [Category("qualelia"), Description("Locks the control to ensure that editing is not allowed. " +
                                      "This should go along with the module or other entity in which " +
                                      "this configuration is used. If a module is locked, this should also be locked.")]
        public bool ModuleLocked { get; set; }

        [Category("qualelia"), Description("Description of the maximum current memory buffer size")]
        [DefaultValue("")]
        public string CurMemBufferSize
        {
            get
            {
                return tbCurMemBufferSize.Text;
            }
            set
            {
                TBHelper.Update(tbCurMemBufferSize, value);
            }
        }

        [Category("qualelia"), Description("Description of the maximum current file buffer size")]
        [DefaultValue("")]
        public string CurFileBufferSize
        {
            get
            {
                return tbCurFileBufferSize.Text;
            }
            set
            {
                TBHelper.Update(tbCurFileBufferSize, value);
            }
        }

        [Category("qualelia"), Description("The number of messages that can be sent per time period of 10ms")]
        public int LimitMessageCount
        {
            get { return Convert.ToInt32(spLimitMessages.Value); }
            set { spLimitMessages.Value = value; }
        }

        private void tbDir_TextChanged(object sender, EventArgs e)
        {
            if (ignoreChanges) return;
            // When locked, the text is reverted to the configured path; ignoreChanges stops the
            // revert from re-entering this handler.
            if (ModuleLocked)
            {
                ignoreChanges = true;
                tbDir.Text = conf.FileBufferPath;
                ignoreChanges = false;
            }
            else
                conf.FileBufferPath = tbDir.Text;
        }


        private void ckUseFileBuffer_CheckedChanged(object sender, EventArgs e)
        {
            EnableFileBuffer(ckUseFileBuffer.Checked);
        }

        private void EnableFileBuffer(bool bEnable)
        {
            spFileBufferSize.Enabled = bEnable;
            tbDir.Enabled = bEnable;
            btBrowse.Enabled = bEnable;
            label10.Enabled = bEnable;
            label13.Enabled = bEnable;

            // The memory buffer may go down to 0.1 MB with a file buffer but not below 4 MB
            // without one; e.g. 2 MB is raised to 4 when the file buffer is turned off.
            decimal min_value = bEnable ? (decimal)0.1 : 4;
            if (spMaxMemBufferSize.Value < min_value)
                spMaxMemBufferSize.Value = min_value;
            spMaxMemBufferSize.Minimum = min_value;

            pnFlushMemBuffer.Enabled = bEnable;

            if (bEnable)
            {
                // Turning the file buffer on lets a subclass supply a path before it is shown.
                MaybeResetFileBufferPath(conf);
                tbDir.Text = conf.FileBufferPath;
            }
        }


        private void spMaxMemBufferSize_ValueChanged(object sender, EventArgs e)
        {
        }

        internal void ClearDataSource()
        {
            conf = null;
        }

        [Category("qualelia"), Description("Show or hide the maximum queue size setting of the SQL module")]
        public bool ShowMaxQueueSize
        {
            get { return pnMaxQueueSize.Visible; }
            set
            {
                // Storing the flag before resizing lets SetGbOtherSettingsHeight see the new
                // choice even if the panel's Visible still reads false.
                bShowMaxQueueSize = value;
                pnMaxQueueSize.Visible = value;
                SetGbOtherSettingsHeight();
            }
        }

        [Category("qualelia"), Description("Show or hide the pause after sending configuration")]
        public bool ShowPauseAfterSending
        {
            get { return pnPauseAfterSending.Visible; }
            set
            {
                bShowPauseAfterSending = value;
                pnPauseAfterSending.Visible = value;
                SetGbOtherSettingsHeight();
            }
        }

        [Category("qualelia"), Description("Padding of the panels around the group boxes in the control")]
        public Padding PanelsPadding
        {
            // Only panel1's padding is read back; the setter applies the same padding to all three
            // panels.
            get { return panel1.Padding; }
            set
            {
                panel1.Padding = value;
                panel2.Padding = value;
                pnOtherSettings.Padding = value;
            }
        }

        [Category("qualelia"), Description("Whether the diagnostics group boxes are shown"), DefaultValue(true)]
        public bool DiagnosticsVisible
        {
            get { return tblDiagnostics.Visible; }
            set { tblDiagnostics.Visible = value; }
        }


        [Category("qualelia"), Description("Whether the file storage path is editable"), DefaultValue(true)]
        public bool IsFileStoragePathEditable
        {
            get { return !tbDir.ReadOnly; }
            set
            {
                // A read-only path also hides the Browse button, so neither typing nor browsing
                // can change it.
                tbDir.ReadOnly = !value;
                btBrowse.Visible = value;
            }
        }

        public double MemoryFillLevel
        {
            get { return memoryFillLevel; }
            set
            {
                memoryFillLevel = value;
                // Shown with one decimal and a percent sign in the current culture, e.g. 42.345
                // becomes "42.3 %".
                tbMemoryFillLevel.Text = $"{MemoryFillLevel:f1} %";
            }
        }
        public double FileFillLevel
        {
            get { return fileFillLevel; }
            set
            {
                fileFillLevel = value;
                tbFileFillLevel.Text = $"{FileFillLevel:f1} %";
            }
        }


        public double FileAllocatedSize
        {
            get { return fileAllocatedSize; }
            set
            {
                fileAllocatedSize = value;
                tbFileAllocatedSize.Text =
                    $"{FileAllocatedSize:f1} %";
            }
        }

        public DateTime LastMemoryItemRemoved
        {
            get { return lastMemoryItemRemoved; }
            set
            {
                lastMemoryItemRemoved = value;
                tbLastMemoryItemRemoved.Text = SetLocalTime(value);
            }
        }

        /// <summary>
        /// Builds the current culture's short date plus long time pattern and inserts milliseconds
        /// after the seconds when the pattern has none, e.g. "HH:mm:ss" becomes "HH:mm:ss.fff";
        /// DateTime.MinValue converted to local time shows as an empty string.
        /// </summary>
        private static string SetLocalTime(DateTime value)
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            var patt = format.ShortDatePattern + " " + format.LongTimePattern;
            if (!patt.Contains("fff"))
                patt = patt.Replace("ss", "ss.fff"); //has to be lower capital.
            return value == DateTime.MinValue.ToLocalTime() ? "" : value.ToString(patt);
        }

        public DateTime LastFileItemRemoved
        {
            get { return lastFileItemRemoved; }
            set
            {
                lastFileItemRemoved = value;
                tbLastFileItemRemoved.Text = SetLocalTime(value);
            }
        }

        /// <summary>
        /// Keeps the panel's width and uses the full designer height while either optional panel is
        /// requested, otherwise 27 pixels less.
        /// </summary>
        private void SetGbOtherSettingsHeight()
        {
            var r = pnOtherSettings.ClientRectangle;
            if (bShowMaxQueueSize || bShowPauseAfterSending)
            {
                pnOtherSettings.Size = new Size(r.Width, otherSettingHeight);
            }
            else
            {
                pnOtherSettings.Size = new Size(r.Width, otherSettingHeight - 27);
            }
        }
    }
}
