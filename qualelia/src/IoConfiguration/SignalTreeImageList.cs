using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Icons.Gui.Strips;
using System.Runtime.InteropServices;
using Icons;
using System.Drawing;

namespace qualelia.IoConfiguration
{
	/// <summary>
	/// The single image list shared by the signal trees: a 16x16 icon strip with state overlays
	/// registered on it.
	/// </summary>
	public static class SignalTreeImageList
	{
		public static ImageList List { get; }
		static SignalTreeImageList()
		{
			List = new ImageList();

			List.ColorDepth = ColorDepth.Depth32Bit;
			List.ImageSize = new Size(16, 16);
			Image img = CytaRioModuleImages.Image;
			// The strip must be added before the overlays are registered, because each overlay
			// refers to an image index inside this strip.
			List.Images.AddStrip(img);

			// Each Overlay*Index image in the strip is registered as overlay number Overlay*. The
			// OverlayX values are the overlay numbers that tree nodes select. The native image list
			// (comctl32) exists on Windows only; elsewhere the nodes show no overlays.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
			ImageList_SetOverlayImage(List.Handle, OverlayInvalidIndex, OverlayInvalid);
			ImageList_SetOverlayImage(List.Handle, OverlayDisabledIndex, OverlayDisabled);
			ImageList_SetOverlayImage(List.Handle, OverlayNewIndex, OverlayNew);
			ImageList_SetOverlayImage(List.Handle, OverlayProcessorErrorIndex, OverlayProcessorError);
			ImageList_SetOverlayImage(List.Handle, OverlayLockedIndex, OverlayLocked);
			ImageList_SetOverlayImage(List.Handle, OverlayLockedGreenIndex, OverlayLockedGreen);
		}

		/// <summary>
		/// Accessing List.Handle creates the native image list, so the overlay registration applies
		/// to that handle.
		/// </summary>
		[DllImport("comctl32.dll", EntryPoint = "ImageList_SetOverlayImage")]
		private extern static int ImageList_SetOverlayImage(IntPtr handle, int iImage, int iOverlay);

		/// <summary>
		/// Overlay numbers 1 to 6. The native image list accepts a limited range of overlay
		/// numbers.
		/// </summary>
		public static readonly int OverlayInvalid = 1;
		public static readonly int OverlayDisabled = 2;
		public static readonly int OverlayNew = 3;
		public static readonly int OverlayProcessorError = 4;
		public static readonly int OverlayLocked = 5;
		public static readonly int OverlayLockedGreen = 6;
		public static readonly int OverlayInvalidIndex = 24;
		public static readonly int OverlayDisabledIndex = 25;
		public static readonly int OverlayNewIndex = 61;
		public static readonly int OverlayProcessorErrorIndex = 70;
		public static readonly int OverlayLockedIndex = 84;
		public static readonly int OverlayLockedGreenIndex = 182;

		/// <summary>Strip indexes of the element icons (QuadaRo's import list), after the module icons.</summary>
		public enum Images
		{
			iconSymbol = 183, iconTwoDChart, iconTwoDTable, iconLegacyTable, iconMapping7_profile, iconPrtMap_profile, iconAlarmClass, iconColormap,
		}

	}
}
