using qualelia.Utilities.Forms.Controls;

namespace qualelia.Utilities.Forms.SystemInfo
{
	partial class SystemInfoControl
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemInfoControl));
			this.lbServerName = new System.Windows.Forms.Label();
			this.lbAlias = new System.Windows.Forms.Label();
			this.lbLocation = new System.Windows.Forms.Label();
			this.lbDescription = new System.Windows.Forms.Label();
			this.tbServer = new qualelia.Utilities.Forms.Controls.ReadOnlyTextBox();
			this.tbDescription = new System.Windows.Forms.TextBox();
			this.tbAlias = new System.Windows.Forms.TextBox();
			this.tbLocation = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lbServerName
			// 
			resources.ApplyResources(this.lbServerName, "lbServerName");
			this.lbServerName.Name = "lbServerName";
			// 
			// lbAlias
			// 
			resources.ApplyResources(this.lbAlias, "lbAlias");
			this.lbAlias.Name = "lbAlias";
			// 
			// lbLocation
			// 
			resources.ApplyResources(this.lbLocation, "lbLocation");
			this.lbLocation.Name = "lbLocation";
			// 
			// lbDescription
			// 
			resources.ApplyResources(this.lbDescription, "lbDescription");
			this.lbDescription.Name = "lbDescription";
			// 
			// tbServer
			// 
			resources.ApplyResources(this.tbServer, "tbServer");
			this.tbServer.Name = "tbServer";
			this.tbServer.ReadOnly = true;
			// 
			// tbDescription
			// 
			resources.ApplyResources(this.tbDescription, "tbDescription");
			this.tbDescription.Name = "tbDescription";
			// 
			// tbAlias
			// 
			resources.ApplyResources(this.tbAlias, "tbAlias");
			this.tbAlias.Name = "tbAlias";
			// 
			// tbLocation
			// 
			resources.ApplyResources(this.tbLocation, "tbLocation");
			this.tbLocation.Name = "tbLocation";
			// 
			// SystemInfoControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tbLocation);
			this.Controls.Add(this.tbAlias);
			this.Controls.Add(this.tbDescription);
			this.Controls.Add(this.tbServer);
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.lbLocation);
			this.Controls.Add(this.lbAlias);
			this.Controls.Add(this.lbServerName);
			this.Name = "SystemInfoControl";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lbServerName;
		private System.Windows.Forms.Label lbAlias;
		private System.Windows.Forms.Label lbLocation;
		private System.Windows.Forms.Label lbDescription;
		private ReadOnlyTextBox tbServer;
		private System.Windows.Forms.TextBox tbDescription;
		private System.Windows.Forms.TextBox tbAlias;
		private System.Windows.Forms.TextBox tbLocation;
	}
}
