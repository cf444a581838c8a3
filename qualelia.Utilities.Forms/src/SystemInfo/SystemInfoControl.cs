/*
 * Shows a server name read-only and edits the alias, location and description of a SystemMetaData
 * object. LoadSystemMetaData fills the boxes and keeps the object, and SaveSystemMetaData writes
 * the box text back into that same object, so Load must come first. Focus entering or leaving the
 * description box raises ExclusiveKeyboardHandlingRequiredChanged with true or false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms.SystemInfo
{
	public partial class SystemInfoControl : UserControl
	{
		public SystemInfoControl()
		{
			InitializeComponent();
			// Set after InitializeComponent, so this limit wins over anything the designer
			// resources apply.
			tbDescription.MaxLength = 1024;
			tbDescription.GotFocus += tbDescription_GotFocus;
			tbDescription.LostFocus += tbDescription_LostFocus;
		}

		/// <summary>
		/// Save changes this object in place rather than returning new values.
		/// </summary>
		private SystemMetaData systemMetaData;

		public void LoadSystemMetaData(string serverName, SystemMetaData newSystemMetaData)
		{
			systemMetaData = newSystemMetaData;
			tbServer.Text = serverName;
			tbAlias.Text = systemMetaData.Alias;
			tbLocation.Text = systemMetaData.Location;
			tbDescription.Text = systemMetaData.Description;
		}

		public void SaveSystemMetaData()
		{
			systemMetaData.Alias = tbAlias.Text;
			systemMetaData.Location = tbLocation.Text;
			systemMetaData.Description = tbDescription.Text;
		}

		public class ExclusiveKeyboardHandlingRequiredChangedEventArgs : EventArgs
		{
			public bool ExclusiveEnter { get; }

			public ExclusiveKeyboardHandlingRequiredChangedEventArgs(bool exclusiveEnter)
			{
				ExclusiveEnter = exclusiveEnter;
			}
		}

		public event EventHandler<ExclusiveKeyboardHandlingRequiredChangedEventArgs> ExclusiveKeyboardHandlingRequiredChanged;

		void tbDescription_GotFocus(object sender, EventArgs e)
		{
			RaiseExclusiveKeyboardHandlingRequiredChanged(true);
		}

		void tbDescription_LostFocus(object sender, EventArgs e)
		{
			RaiseExclusiveKeyboardHandlingRequiredChanged(false);
		}

		private void RaiseExclusiveKeyboardHandlingRequiredChanged(bool exclusiveEnter)
		{
			// With no subscribers the event is simply not raised.
			ExclusiveKeyboardHandlingRequiredChanged?.Invoke(this, new ExclusiveKeyboardHandlingRequiredChangedEventArgs(exclusiveEnter));
		}
	}
}
