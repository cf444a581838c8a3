namespace qualelia.View.GraphMan
{
    partial class XAxisZoomButtonsVertical
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XAxisZoomButtonsVertical));
            this.btZoomOut = new qualelia.View.Utility.RepeatButton();
            this.btZoomIn = new qualelia.View.Utility.RepeatButton();
            this.btPanUpFast = new qualelia.View.Utility.RepeatButton();
            this.btPanUp = new qualelia.View.Utility.RepeatButton();
            this.btPanDownFast = new qualelia.View.Utility.RepeatButton();
            this.btPanDown = new qualelia.View.Utility.RepeatButton();
            this.btDateTimePicker = new System.Windows.Forms.Button();
            this.btZoomAuto = new qualelia.View.Utility.RepeatButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btZoomOut
            // 
            resources.ApplyResources(this.btZoomOut, "btZoomOut");
            this.btZoomOut.Name = "btZoomOut";
            this.btZoomOut.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btZoomOut, resources.GetString("btZoomOut.ToolTip"));
            this.btZoomOut.UseVisualStyleBackColor = true;
            this.btZoomOut.Click += new System.EventHandler(this.btZoomOut_Click);
            // 
            // btZoomIn
            // 
            resources.ApplyResources(this.btZoomIn, "btZoomIn");
            this.btZoomIn.Name = "btZoomIn";
            this.btZoomIn.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btZoomIn, resources.GetString("btZoomIn.ToolTip"));
            this.btZoomIn.UseVisualStyleBackColor = true;
            this.btZoomIn.Click += new System.EventHandler(this.btZoomIn_Click);
            // 
            // btPanUpFast
            // 
            resources.ApplyResources(this.btPanUpFast, "btPanUpFast");
            this.btPanUpFast.Name = "btPanUpFast";
            this.btPanUpFast.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanUpFast, resources.GetString("btPanUpFast.ToolTip"));
            this.btPanUpFast.UseVisualStyleBackColor = true;
            this.btPanUpFast.Click += new System.EventHandler(this.btPanUpFast_Click);
            // 
            // btPanUp
            // 
            resources.ApplyResources(this.btPanUp, "btPanUp");
            this.btPanUp.Name = "btPanUp";
            this.btPanUp.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanUp, resources.GetString("btPanUp.ToolTip"));
            this.btPanUp.UseVisualStyleBackColor = true;
            this.btPanUp.Click += new System.EventHandler(this.btPanUp_Click);
            // 
            // btPanDownFast
            // 
            resources.ApplyResources(this.btPanDownFast, "btPanDownFast");
            this.btPanDownFast.Name = "btPanDownFast";
            this.btPanDownFast.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanDownFast, resources.GetString("btPanDownFast.ToolTip"));
            this.btPanDownFast.UseVisualStyleBackColor = true;
            this.btPanDownFast.Click += new System.EventHandler(this.btPanDownFast_Click);
            // 
            // btPanDown
            // 
            resources.ApplyResources(this.btPanDown, "btPanDown");
            this.btPanDown.Name = "btPanDown";
            this.btPanDown.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanDown, resources.GetString("btPanDown.ToolTip"));
            this.btPanDown.UseVisualStyleBackColor = true;
            this.btPanDown.Click += new System.EventHandler(this.btPanDown_Click);
            // 
            // btDateTimePicker
            // 
            resources.ApplyResources(this.btDateTimePicker, "btDateTimePicker");
            this.btDateTimePicker.Name = "btDateTimePicker";
            this.toolTip1.SetToolTip(this.btDateTimePicker, resources.GetString("btDateTimePicker.ToolTip"));
            this.btDateTimePicker.UseVisualStyleBackColor = true;
            this.btDateTimePicker.Click += new System.EventHandler(this.btDateTimePicker_Click);
            // 
            // btZoomAuto
            // 
            resources.ApplyResources(this.btZoomAuto, "btZoomAuto");
            this.btZoomAuto.Name = "btZoomAuto";
            this.btZoomAuto.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btZoomAuto, resources.GetString("btZoomAuto.ToolTip"));
            this.btZoomAuto.UseVisualStyleBackColor = true;
            this.btZoomAuto.Click += new System.EventHandler(this.btZoomAuto_Click);
            // 
            // XAxisZoomButtonsVertical
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btZoomAuto);
            this.Controls.Add(this.btDateTimePicker);
            this.Controls.Add(this.btPanDownFast);
            this.Controls.Add(this.btPanDown);
            this.Controls.Add(this.btPanUp);
            this.Controls.Add(this.btPanUpFast);
            this.Controls.Add(this.btZoomIn);
            this.Controls.Add(this.btZoomOut);
            this.Name = "XAxisZoomButtonsVertical";
            this.ResumeLayout(false);

        }

        #endregion

        public qualelia.View.Utility.RepeatButton btZoomOut;
        public qualelia.View.Utility.RepeatButton btZoomIn;
        public qualelia.View.Utility.RepeatButton btPanUpFast;
        public qualelia.View.Utility.RepeatButton btPanUp;
        public qualelia.View.Utility.RepeatButton btPanDownFast;
        public qualelia.View.Utility.RepeatButton btPanDown;
        public System.Windows.Forms.Button btDateTimePicker;
        public qualelia.View.Utility.RepeatButton btZoomAuto;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
