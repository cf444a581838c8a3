/*
 * Edits the traverse-vector settings of a Graph2D's vector channel: value, position and reset
 * channel ids, name, zone count, length resolution, min, max and interpolation. The host
 * constructor creates the channel editors in place of designer text boxes. LoadDatasource binds
 * the graph and copies its TraverseVectorConfig into the controls, and SaveDatasource, which does
 * nothing until a Graph2D has been loaded, writes them into a copy and applies it only when
 * something changed.
 */
using System;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.HD.View;
using qualelia.Utilities.Forms;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    public class Graph2DTraverseVectorControl : UserControl, IVectorPropertiesControl
    {
        /// <summary>
        /// Created only by the host constructor.
        /// </summary>
        private readonly ChannelTreeEdit cbValue;
        private readonly ChannelTreeEdit cbPos;
        private readonly ChannelTreeEdit cbReset;
        
        private Graph2D graph;

        private System.ComponentModel.IContainer components = null;
        private Label label3;
        private TextBox tbName;
        private Label label2;
        private Label label1;
        private TextBox tbValueTemp;
        private TextBox tbPosTemp;
        private NumericUpDown spZones;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox tbMin;
        private TextBox tbMax;
        private Label label7;
        private TextBox tbResetTemp;
        private Label label8;
        private NumericUpDown spLengthResolution;
        private CheckBox ckUseInterpolation;

        /// <summary>
        /// Builds only the designer layout; the channel editors stay unset.
        /// </summary>
        public Graph2DTraverseVectorControl()
        {
            this.InitializeComponent();
        }

        public Graph2DTraverseVectorControl(IViewHost host, HdSignalTree.Properties hdProp)
        {
            // Must run first, because the placeholder text boxes it creates are handed to
            // ReplaceUtil.ReplaceControl below.
            this.InitializeComponent();
            
            // Null when the host does not implement IViewHost3; it is passed on as is.
            var host3 = host as IViewHost3;

            this.cbValue = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.AnaTimeBase, host3, hdProp);
            ReplaceUtil.ReplaceControl(this.tbValueTemp, this.cbValue);
            this.cbPos   = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.AnaTimeBase, host3, hdProp);
            ReplaceUtil.ReplaceControl(this.tbPosTemp, this.cbPos);
            // Reset uses the Discrete filter, while value and position use AnaTimeBase.
            this.cbReset = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.Discrete, host3, hdProp);
            ReplaceUtil.ReplaceControl(this.tbResetTemp, this.cbReset);

            AutoSelectionHelper.Register(this.Controls);
        }

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            // A datasource that is not a Graph2D clears the binding, so a later SaveDatasource
            // does nothing.
            this.graph = datasource as Graph2D;
            if (this.graph == null)
            {
                return;
            }

            this.graph.manager.UpdateChannelTreeProviders((this.cbValue.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
            this.graph.manager.UpdateChannelTreeProviders((this.cbPos.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
            this.graph.manager.UpdateChannelTreeProviders((this.cbReset.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);

            // When the vector channel is missing or not a traverse channel, the editors keep their
            // current contents.
            TraverseVectorConfig config = (this.graph.GetVectorChannel() as ITraverseVectorChannelRef)?.Config;
            if (config == null)
            {
                return;
            }
            this.cbValue.EditValue = config.ValueChannelId;
            this.cbPos.EditValue = config.PositionChannelId;
            this.cbReset.EditValue = config.ResetChannelId;
            this.tbName.Text = config.Name;
            NumericUpDownHelper.SetIntValue(this.spZones, config.NrZones);
            // NumericUpDown.Value throws when set outside Minimum..Maximum, so the stored
            // resolution is clamped into 0.001..100000 first; for example 0 shows as 0.001 and
            // 250000 as 100000.
            this.spLengthResolution.Value = Math.Max(this.spLengthResolution.Minimum, Math.Min(this.spLengthResolution.Maximum, Convert.ToDecimal(config.LengthResolution)));
            // Formatted with the current culture, the same culture double.TryParse uses in
            // ParseValue when saving.
            this.tbMin.Text = config.Min.ToString();
            this.tbMax.Text = config.Max.ToString();
            this.ckUseInterpolation.Checked = config.Interpolation;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            if (this.graph == null)
            {
                return;
            }

            ITraverseVectorChannelRef traverseChannel = this.graph.GetVectorChannel() as ITraverseVectorChannelRef;
            if (traverseChannel == null)
            {
                return;
            }

            TraverseVectorConfig oldConfig = traverseChannel.Config;
            // Edits go into a clone so oldConfig stays unchanged for the IsSame comparison; if
            // nothing differs, ApplyConfiguration is not called.
            TraverseVectorConfig config = oldConfig.Clone();
            // An edit value that is not a string stores null.
            config.ValueChannelId = this.cbValue.EditValue as string;
            config.PositionChannelId = this.cbPos.EditValue as string;
            config.ResetChannelId = this.cbReset.EditValue as string;
            config.Name = this.tbName.Text;
            config.NrZones = NumericUpDownHelper.GetIntValue(this.spZones);
            config.LengthResolution =  Convert.ToDouble(this.spLengthResolution.Value);
            // Unparsable text keeps the previous value: with Min 0 and "abc" typed, Min stays 0.
            config.Min = ParseValue(this.tbMin, config.Min);
            config.Max = ParseValue(this.tbMax, config.Max);
            config.Interpolation = this.ckUseInterpolation.Checked;

            if (!config.IsSame(oldConfig))
            {
                traverseChannel.ApplyConfiguration(config);
            }
        }

        private static double ParseValue(TextBox tb, double defaultVal)
        {
            double value;
            if (double.TryParse(tb.Text, out value))
            {
                return value;
            }
            return defaultVal;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; spZones allows 2 to 1000, and spLengthResolution allows 0.001 to 100000
        /// with three decimals and steps of 0.1, the range the clamp in LoadDatasource follows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Graph2DTraverseVectorControl));
            this.label3 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbValueTemp = new System.Windows.Forms.TextBox();
            this.tbPosTemp = new System.Windows.Forms.TextBox();
            this.spZones = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tbMin = new System.Windows.Forms.TextBox();
            this.tbMax = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbResetTemp = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.spLengthResolution = new System.Windows.Forms.NumericUpDown();
            this.ckUseInterpolation = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.spZones)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spLengthResolution)).BeginInit();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbValueTemp
            // 
            resources.ApplyResources(this.tbValueTemp, "tbValueTemp");
            this.tbValueTemp.Name = "tbValueTemp";
            // 
            // tbPosTemp
            // 
            resources.ApplyResources(this.tbPosTemp, "tbPosTemp");
            this.tbPosTemp.Name = "tbPosTemp";
            // 
            // spZones
            // 
            resources.ApplyResources(this.spZones, "spZones");
            this.spZones.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.spZones.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.spZones.Name = "spZones";
            this.spZones.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // tbMin
            // 
            resources.ApplyResources(this.tbMin, "tbMin");
            this.tbMin.Name = "tbMin";
            // 
            // tbMax
            // 
            resources.ApplyResources(this.tbMax, "tbMax");
            this.tbMax.Name = "tbMax";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // tbResetTemp
            // 
            resources.ApplyResources(this.tbResetTemp, "tbResetTemp");
            this.tbResetTemp.Name = "tbResetTemp";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // spLengthResolution
            // 
            this.spLengthResolution.DecimalPlaces = 3;
            this.spLengthResolution.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            resources.ApplyResources(this.spLengthResolution, "spLengthResolution");
            this.spLengthResolution.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.spLengthResolution.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
            this.spLengthResolution.Name = "spLengthResolution";
            this.spLengthResolution.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // ckUseInterpolation
            // 
            resources.ApplyResources(this.ckUseInterpolation, "ckUseInterpolation");
            this.ckUseInterpolation.Name = "ckUseInterpolation";
            this.ckUseInterpolation.UseVisualStyleBackColor = true;
            // 
            // Graph2DTraverseVectorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ckUseInterpolation);
            this.Controls.Add(this.spLengthResolution);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.tbResetTemp);
            this.Controls.Add(this.tbMin);
            this.Controls.Add(this.tbMax);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.spZones);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbValueTemp);
            this.Controls.Add(this.tbPosTemp);
            this.Name = "Graph2DTraverseVectorControl";
            ((System.ComponentModel.ISupportInitialize)(this.spZones)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spLengthResolution)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
