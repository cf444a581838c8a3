/*
 * Draws one picture onto the view, loaded once at construction from the file named in its settings
 * or taken from the settings' default image. The constructor copies the settings and builds image
 * attributes whose color matrix scales alpha by Intensity percent. Each Paint at a z-index of 0 or
 * below recomputes the target rectangle from the current clip bounds, then draws translucent
 * through those attributes or opaque. UpdateImagePosition must run before UpdateImageRectangle,
 * because the Original and Manual modes build the rectangle from imagePosition. Saving writes the
 * settings inside an "Image" element and can first hand the picture file to a backup service.
 */
using Icons.Gui.Standard;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using qualelia.Client.View;
using qualelia.Logging;
using cytaRio.Shared;

namespace qualelia.View.Orbit
{
	class ItemImage : IItem
	{
		#region Members
		private readonly Manager manager;
        private readonly ItemImageSettings settings;

		private Image image;

		private readonly ColorMatrix cm;
		private readonly ImageAttributes ia;
		private Rectangle imageRectangle;
		private Point imagePosition;

		public static string InitialName = Properties.Resources.Image;
		#endregion

		#region Constructor & Create Settings
        public ItemImage(Manager manager, ItemImageSettings settings)
        {
            this.manager = manager;
            // The item keeps its own copy, so later edits to the caller's settings object do not
            // change it; CreateSettings also returns a copy for the same reason.
            this.settings = (ItemImageSettings)settings.Clone();

			// Matrix33 is the alpha scale, so the default Intensity of 40 gives 0.4 and drawn
			// pixels keep 40% of their opacity; it is set only here.
			cm = new ColorMatrix {Matrix33 = settings.Intensity / 100f};
			ia = new ImageAttributes();
			ia.SetColorMatrix(cm);

			UpdateImage();
        }

		#region Save Methods
		public ItemImageSettings CreateSettings()
		{
			return (ItemImageSettings)this.settings.Clone();
		}
		#endregion
        #endregion

		#region Misc
        #region Update Image
        private void UpdateImage()
		{
			image = null;

			// The file is read only when a path is set, the file exists and FillStyle is not None;
			// any load failure is swallowed and leaves image null.
			if (!String.IsNullOrEmpty(settings.PathItemImage) && File.Exists(settings.PathItemImage) && settings.FillStyle != View.Orbit.FillStyle.None)
			{
				try
				{
					image = new Bitmap(settings.PathItemImage);
				}
				catch (Exception)
				{
				}
			}

			// With no usable file, the default image stands in, so IsActive reports true whenever
			// a default image exists.
			if (image == null)
				image = settings.DefaultImage;
		}
		#endregion

		#region Update Image Position
		private void UpdateImagePosition(Graphics gfx)
        {
	        // Enlarge takes the whole clip area, origin included, in UpdateImageRectangle.
	        if (settings.SizeMode == View.Orbit.SizeMode.Enlarge)
				return;

	        // Example: clip bounds at (20, 30) with position values 5 and 10 give (25, 40); the
	        // bounds are truncated to int before adding.
	        imagePosition = new Point
	        {
		        X = (int) gfx.Clip.GetBounds(gfx).Location.X + settings.ScaledX_Position.ActualValue,
		        Y = (int) gfx.Clip.GetBounds(gfx).Location.Y + settings.ScaledY_Position.ActualValue
	        };
        }
		#endregion

		#region Update Image Rectangle
		private void UpdateImageRectangle(Graphics gfx)
        {
	        if (settings.SizeMode == View.Orbit.SizeMode.Enlarge)
	        {
				// The stretched image covers the clip area from its origin.
				imageRectangle = Rectangle.Truncate(gfx.Clip.GetBounds(gfx));
				return;
	        }

	        if (settings.SizeMode == SizeMode.Original)
	        {
				imageRectangle = new Rectangle(imagePosition, image.Size);
				return;
	        }

	        // For any other SizeMode value imageRectangle keeps whatever it held from the previous
	        // paint.
	        if (settings.SizeMode == SizeMode.Manual)
	        {
		        imageRectangle = new Rectangle(imagePosition.X, imagePosition.Y, 
					settings.ScaledWidth.ActualValue, settings.ScaledHeight.ActualValue);
	        }
		}
        #endregion

		#region Do Paint
		private void DoPaint(Graphics gfx)
		{
			try
			{
			    if(image == null || settings.FillStyle == View.Orbit.FillStyle.None)
			        return;

			    UpdateImagePosition(gfx);
				UpdateImageRectangle(gfx);

				if (settings.FillStyle == View.Orbit.FillStyle.Trans)
				{
					// The whole source image is scaled into imageRectangle and drawn through ia,
					// which applies the alpha from Intensity.
					gfx.DrawImage(image, imageRectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
				}
				else if (settings.FillStyle == View.Orbit.FillStyle.Opaque)
				{
					gfx.DrawImage(image, imageRectangle);
				}
			}
			catch (Exception ex)
			{
				// Drawing errors are only logged with their stack trace, so one failed paint does
				// not stop the view.
				garroVik.DebugFormat("In ItemImage --> Exception: {0}", ex.StackTrace);
			}
		}
		#endregion
        #endregion

		#region Properties
		public Manager Manager => manager;

		public int ColorIndex
		{
			get => settings.ColorIndex;
			set => settings.ColorIndex = value;
		}

		public int DrawPosition => settings.DrawPosition;

		public string Name => settings.Name;

		public Bitmap Bitmap => (Bitmap)Images.Picture(16);

		public ProfileBaseType ProfileType => ProfileBaseType.Unknown;
        #endregion 

		#region Methods
		public void Paint(Graphics gfx, int zIndex)
		{
			// Only calls with zIndex 0 or below draw; positive layers leave the image untouched.
			if (zIndex > 0)
				return;

			DoPaint(gfx);
		}

		public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("Image");

			if (settings.SaveInLayout)
			{
				// When the host offers no backup service, nothing is backed up and only the
				// settings are written.
				ILayoutFileBackupSaving saving = viewHost.GetService(typeof(ILayoutFileBackupSaving)) as ILayoutFileBackupSaving; //the saving to backup image files
				saving?.BackupFile(settings.PathItemImage);
			}

			settings.SaveToXml(xmlOut);

			xmlOut.WriteEndElement();
		}

		public bool IsActive()
		{
		    return image != null;
		}

		#region Axes
		public int XAxis //OBSOLETE -> Has no Significance in this class
		{
		    get { return -1; }
            set { }
        }
		public int YAxis //OBSOLETE -> Has no Significance in this class
		{
		    get { return -1; }
            set { }
        }
        #endregion

		public bool LicenseRequired => false;

		public void AdvanceTime(long x)
		{
      
		}

		public void GetChannels(System.Collections.Generic.List<string> channels)
		{
		}

		public void ThrowAwayUnnecessaryData(int nrPlanes)
		{
		}

		#region Dispose
		public void Dispose()
		{
		    image?.Dispose();
            ia?.Dispose();
        }
		#endregion
		#endregion
	}
}
