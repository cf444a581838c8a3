namespace qualelia.View.GraphMan
{
    partial class XAxisZoomButtonsHorizontal
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (manager != null)
                    manager.XAxisChanged -= ManagerOnXAxisChanged;
                manager = null;
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XAxisZoomButtonsHorizontal));
            this.btPanRightFast = new qualelia.View.Utility.RepeatButton();
            this.btPanLeftFast = new qualelia.View.Utility.RepeatButton();
            this.btPanLeft = new qualelia.View.Utility.RepeatButton();
            this.btPanRight = new qualelia.View.Utility.RepeatButton();
            this.btZoomIn = new qualelia.View.Utility.RepeatButton();
            this.btZoomOut = new qualelia.View.Utility.RepeatButton();
            this.btDateTimePicker = new System.Windows.Forms.Button();
            this.btZoomAuto = new qualelia.View.Utility.RepeatButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btPanRightFast
            // 
            resources.ApplyResources(this.btPanRightFast, "btPanRightFast");
            this.btPanRightFast.Name = "btPanRightFast";
            this.btPanRightFast.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanRightFast, resources.GetString("btPanRightFast.ToolTip"));
            this.btPanRightFast.UseVisualStyleBackColor = true;
            this.btPanRightFast.Click += new System.EventHandler(this.btPanRightFast_Click);
            // 
            // btPanLeftFast
            // 
            resources.ApplyResources(this.btPanLeftFast, "btPanLeftFast");
            this.btPanLeftFast.Name = "btPanLeftFast";
            this.btPanLeftFast.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanLeftFast, resources.GetString("btPanLeftFast.ToolTip"));
            this.btPanLeftFast.UseVisualStyleBackColor = true;
            this.btPanLeftFast.Click += new System.EventHandler(this.btPanLeftFast_Click);
            // 
            // btPanLeft
            // 
            resources.ApplyResources(this.btPanLeft, "btPanLeft");
            this.btPanLeft.Name = "btPanLeft";
            this.btPanLeft.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanLeft, resources.GetString("btPanLeft.ToolTip"));
            this.btPanLeft.UseVisualStyleBackColor = true;
            this.btPanLeft.Click += new System.EventHandler(this.btPanLeft_Click);
            // 
            // btPanRight
            // 
            resources.ApplyResources(this.btPanRight, "btPanRight");
            this.btPanRight.Name = "btPanRight";
            this.btPanRight.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btPanRight, resources.GetString("btPanRight.ToolTip"));
            this.btPanRight.UseVisualStyleBackColor = true;
            this.btPanRight.Click += new System.EventHandler(this.btPanRight_Click);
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
            // btZoomOut
            // 
            resources.ApplyResources(this.btZoomOut, "btZoomOut");
            this.btZoomOut.Name = "btZoomOut";
            this.btZoomOut.RepeatInterval = 250;
            this.toolTip1.SetToolTip(this.btZoomOut, resources.GetString("btZoomOut.ToolTip"));
            this.btZoomOut.UseVisualStyleBackColor = true;
            this.btZoomOut.Click += new System.EventHandler(this.btZoomOut_Click);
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
            // XAxisZoomButtonsHorizontal
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btZoomAuto);
            this.Controls.Add(this.btDateTimePicker);
            this.Controls.Add(this.btPanRightFast);
            this.Controls.Add(this.btPanLeftFast);
            this.Controls.Add(this.btPanLeft);
            this.Controls.Add(this.btPanRight);
            this.Controls.Add(this.btZoomIn);
            this.Controls.Add(this.btZoomOut);
            this.Name = "XAxisZoomButtonsHorizontal";
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.XAxisZoomButtonsHorizontal_MouseUp);
            this.ResumeLayout(false);

        }

        #endregion

        public qualelia.View.Utility.RepeatButton btPanRightFast;
        public qualelia.View.Utility.RepeatButton btPanLeftFast;
        public qualelia.View.Utility.RepeatButton btPanLeft;
        public qualelia.View.Utility.RepeatButton btPanRight;
        public qualelia.View.Utility.RepeatButton btZoomIn;
        public qualelia.View.Utility.RepeatButton btZoomOut;
        public System.Windows.Forms.Button btDateTimePicker;
        public qualelia.View.Utility.RepeatButton btZoomAuto;
        private System.Windows.Forms.ToolTip toolTip1;

    }
}
