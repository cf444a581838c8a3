/*
 * Property page for a Graph2D that picks its vector channel and its begin-zone and end-zone
 * channels. The host constructor swaps designer text boxes for channel-tree editors,
 * LoadDatasource binds the graph and fills them, and SaveDatasource writes them back. When a
 * different vector id is chosen, the channel reference on its axis is replaced. SaveDatasource
 * does nothing until a Graph2D has been loaded.
 */
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.HD.View;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    internal class Graph2DVectorControl : UserControl, IVectorPropertiesControl
    {
        readonly ChannelTreeEdit cbVector;
        readonly ChannelTreeEdit cbBeginZone;
        readonly ChannelTreeEdit cbEndZone;
        
        Graph2D graph;

        private System.ComponentModel.IContainer components = null;
        private Label label2;
        private Label label1;
        private TextBox tbEndZoneTemp;
        private TextBox tbBeginZoneTemp;
        private Label label3;
        private TextBox tbVectorTemp;

        public Graph2DVectorControl()
        {
            InitializeComponent();
        }

        
        public Graph2DVectorControl(IViewHost host, HdSignalTree.Properties hdProp)
        {
            InitializeComponent();

            IViewHost3 host3 = host as IViewHost3;

            // The vector editor uses the Vector filter; both zone editors use AnaTimeBase.
            cbVector = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.Vector, host3, hdProp);
            ReplaceUtil.ReplaceControl(tbVectorTemp, cbVector);

            cbBeginZone = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.AnaTimeBase, host3, hdProp);
            ReplaceUtil.ReplaceControl(tbBeginZoneTemp, cbBeginZone);
            cbEndZone = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.AnaTimeBase, host3, hdProp);
            ReplaceUtil.ReplaceControl(tbEndZoneTemp, cbEndZone);

            AutoSelectionHelper.Register(this.Controls);
        }


        public void LoadDatasource(object datasource, bool bPreferences)
        {
            graph = datasource as Graph2D;
            if (graph == null) return;

            graph.manager.UpdateChannelTreeProviders((this.cbVector.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
            graph.manager.UpdateChannelTreeProviders((this.cbBeginZone.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
            graph.manager.UpdateChannelTreeProviders((this.cbEndZone.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
            
            // Shows an empty string when the graph has no 2D channel.
            cbVector.EditValue = graph.Get2DChannel()?.Id ?? string.Empty;
            cbBeginZone.EditValue = graph.BeginZoneId;
            cbEndZone.EditValue = graph.EndZoneId;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            if (graph == null) 
                return;

            var xAxisChannel = graph.Get2DChannel();
            if (xAxisChannel != null)
            {
                string newId = cbVector.EditValue as string;
                // Replacement happens only for a different id that is not Utility.Util.InvalidId;
                // otherwise the existing channel is kept.
                if (xAxisChannel.Id != newId && newId != Utility.Util.InvalidId)
                {
                    var yAxis = xAxisChannel.yAxis;
                    // The new reference is built on the same axis manager's view host and provider
                    // id.
                    ChannelRef newChannel = ChannelRef.CreateChannelRef(newId, yAxis.Manager.ViewHost, yAxis.Manager.ProviderId);
                    // The old channel's position is passed to AddChannel before the old one is
                    // removed, so the replacement can take its place; the old reference is then
                    // disposed and must not be used afterwards.
                    int index = yAxis.channelRefs.IndexOf(xAxisChannel);
                    yAxis.AddChannel(newChannel, index);
                    yAxis.RemoveChannel(xAxisChannel, false);
                    xAxisChannel.Dispose();
                }
            }
            // Zone ids are written even when there is no 2D channel; a non-string edit value
            // stores null.
            graph.BeginZoneId = cbBeginZone.EditValue as string;
            graph.EndZoneId = cbEndZone.EditValue as string;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Graph2DVectorControl));
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEndZoneTemp = new System.Windows.Forms.TextBox();
            this.tbBeginZoneTemp = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbVectorTemp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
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
            // tbEndZoneTemp
            // 
            resources.ApplyResources(this.tbEndZoneTemp, "tbEndZoneTemp");
            this.tbEndZoneTemp.Name = "tbEndZoneTemp";
            // 
            // tbBeginZoneTemp
            // 
            resources.ApplyResources(this.tbBeginZoneTemp, "tbBeginZoneTemp");
            this.tbBeginZoneTemp.Name = "tbBeginZoneTemp";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbVectorTemp
            // 
            resources.ApplyResources(this.tbVectorTemp, "tbVectorTemp");
            this.tbVectorTemp.Name = "tbVectorTemp";
            // 
            // Graph2DVectorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbVectorTemp);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbBeginZoneTemp);
            this.Controls.Add(this.tbEndZoneTemp);
            this.Name = "Graph2DVectorControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
