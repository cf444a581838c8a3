namespace qualelia.View.GraphMan
{
    partial class AdvancedPropertiesControl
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
            if (disposing && (components != null))
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedPropertiesControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbAddSingleYAxis = new System.Windows.Forms.RadioButton();
            this.rbAddYAxis = new System.Windows.Forms.RadioButton();
            this.rbAddGraph = new System.Windows.Forms.RadioButton();
            this.rbAddAuto = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.rbDropSingleYAxis = new System.Windows.Forms.RadioButton();
            this.rbDropYAxis = new System.Windows.Forms.RadioButton();
            this.rbDropGraph = new System.Windows.Forms.RadioButton();
            this.rbDropAuto = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.rbAddSingleYAxis);
            this.groupBox1.Controls.Add(this.rbAddYAxis);
            this.groupBox1.Controls.Add(this.rbAddGraph);
            this.groupBox1.Controls.Add(this.rbAddAuto);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rbAddSingleYAxis
            // 
            resources.ApplyResources(this.rbAddSingleYAxis, "rbAddSingleYAxis");
            this.rbAddSingleYAxis.Name = "rbAddSingleYAxis";
            this.rbAddSingleYAxis.TabStop = true;
            this.rbAddSingleYAxis.UseVisualStyleBackColor = true;
            // 
            // rbAddYAxis
            // 
            resources.ApplyResources(this.rbAddYAxis, "rbAddYAxis");
            this.rbAddYAxis.Name = "rbAddYAxis";
            this.rbAddYAxis.TabStop = true;
            this.rbAddYAxis.UseVisualStyleBackColor = true;
            // 
            // rbAddGraph
            // 
            resources.ApplyResources(this.rbAddGraph, "rbAddGraph");
            this.rbAddGraph.Name = "rbAddGraph";
            this.rbAddGraph.TabStop = true;
            this.rbAddGraph.UseVisualStyleBackColor = true;
            // 
            // rbAddAuto
            // 
            resources.ApplyResources(this.rbAddAuto, "rbAddAuto");
            this.rbAddAuto.Name = "rbAddAuto";
            this.rbAddAuto.TabStop = true;
            this.rbAddAuto.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.rbDropSingleYAxis);
            this.groupBox2.Controls.Add(this.rbDropYAxis);
            this.groupBox2.Controls.Add(this.rbDropGraph);
            this.groupBox2.Controls.Add(this.rbDropAuto);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // rbDropSingleYAxis
            // 
            resources.ApplyResources(this.rbDropSingleYAxis, "rbDropSingleYAxis");
            this.rbDropSingleYAxis.Name = "rbDropSingleYAxis";
            this.rbDropSingleYAxis.TabStop = true;
            this.rbDropSingleYAxis.UseVisualStyleBackColor = true;
            // 
            // rbDropYAxis
            // 
            resources.ApplyResources(this.rbDropYAxis, "rbDropYAxis");
            this.rbDropYAxis.Name = "rbDropYAxis";
            this.rbDropYAxis.TabStop = true;
            this.rbDropYAxis.UseVisualStyleBackColor = true;
            // 
            // rbDropGraph
            // 
            resources.ApplyResources(this.rbDropGraph, "rbDropGraph");
            this.rbDropGraph.Name = "rbDropGraph";
            this.rbDropGraph.TabStop = true;
            this.rbDropGraph.UseVisualStyleBackColor = true;
            // 
            // rbDropAuto
            // 
            resources.ApplyResources(this.rbDropAuto, "rbDropAuto");
            this.rbDropAuto.Name = "rbDropAuto";
            this.rbDropAuto.TabStop = true;
            this.rbDropAuto.UseVisualStyleBackColor = true;
            // 
            // AdvancedPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "AdvancedPropertiesControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbAddSingleYAxis;
        private System.Windows.Forms.RadioButton rbAddYAxis;
        private System.Windows.Forms.RadioButton rbAddGraph;
        private System.Windows.Forms.RadioButton rbAddAuto;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbDropSingleYAxis;
        private System.Windows.Forms.RadioButton rbDropYAxis;
        private System.Windows.Forms.RadioButton rbDropGraph;
        private System.Windows.Forms.RadioButton rbDropAuto;
    }
}
