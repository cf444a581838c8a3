/*
 * Holds the options of an image item (file path, fill style, size mode, intensity, and four scaled
 * integers for size and position) and moves them to and from layout XML. Init sets the defaults
 * used by both constructors: transparent fill, Enlarge size mode, intensity 40, a 10 by 10 size at
 * the origin and a copy of the manager's default image; the AcSettings constructor then replaces
 * the name with one not yet in use. Clone copies every property into fresh ScaledInt and Image
 * objects. LoadFromXml starts from defaults, overlays each stored element, and asks the host's
 * backup storage for the picture file, which may replace DefaultImage from a callback. The scale
 * factor methods change all four scaled values together.
 */
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Utility;
using Icons.Gui.Standard;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using qualelia.Client.View;
using cytaRio.Shared;


namespace qualelia.View.Orbit
{
	class ItemImageSettings : IItemSettingsWithColorIndex
	{
		/// <summary>
		/// Backing fields for the Scaled* properties; Init creates them and Clone replaces them
		/// with copies.
		/// </summary>
		private ScaledInt imageWidth;
		private ScaledInt imageHeight;
		private ScaledInt positionX;
		private ScaledInt positionY;
		#region Properties

		public int ColorIndex   //OBSOLETE -> Has no Significance in this class
        {
            get;set;
        }
        public int DrawPosition //OBSOLETE -> Has no Significance in this class
        {
            get; set;
        }
        public string Name
        {
            get;set;
        }

        public bool UseItmImage
        {
            get;set;
        }
        public string PathItemImage //path in layout file
        {
            get;set;
        }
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

        public FillStyle FillStyle
        {
            get;set;
        }
        public int Intensity
        {
            get;set;
        }

        public SizeMode SizeMode
        {
            get;set;
        }

        public ScaledInt ScaledWidth
        {
            get => imageWidth;
	        set => imageWidth = value;
        }

        public ScaledInt ScaledHeight
        {
	        get => imageHeight;
	        set => imageHeight = value;
        }

        public ScaledInt ScaledX_Position
        {
	        get => positionX;
	        set => positionX = value;
        }

        public ScaledInt ScaledY_Position
        {
	        get => positionY;
	        set => positionY = value;
        }

        public bool SaveInLayout
        {
            get;set;
        }

        public Image DefaultImage
        {
            get;set;
        }
		#endregion
		
		#region Constructor & Copy Constructor

		public ItemImageSettings(AcSettings acSettings)
		{
			Init(0);
			Name = AcManager.GetAvailableName(acSettings, typeof(ItemImage));
		}

		public ItemImageSettings(int number)
		{
			Init(number);
		}

		private void Init(int number)
		{
			ColorIndex = 0;
			// A new item gets -100 here, while LoadFromXml uses 0 when the drawPosition element is
			// missing.
			DrawPosition = -100;
			Name = AcManager.GetInitialName(typeof(ItemImage), number);
			UseItmImage = false;
			PathItemImage = String.Empty;
			FillStyle = View.Orbit.FillStyle.Trans;
			SizeMode = View.Orbit.SizeMode.Enlarge;

			imageHeight = new ScaledInt(10);
			imageWidth  = new ScaledInt(10);

			positionX = new ScaledInt(0);
			positionY = new ScaledInt(0);

			Intensity = 40;

			SaveInLayout = false;
			// Each instance holds its own Bitmap copy of Manager.DefaultImage rather than the
			// shared object.
			DefaultImage = Manager.DefaultImage.Clone() as Bitmap;
		}

		#endregion

		#region Clone

		public IItemSettings Clone()
		{
            // The ItemImageSettings(0) call runs Init first, and the initializer then overwrites
            // every default, including the name, with this instance's values and copies.
            return new ItemImageSettings(0)
            {
                ColorIndex = this.ColorIndex,
                DrawPosition = DrawPosition,
                Name = Name,
				UseItmImage = UseItmImage,
                PathItemImage = PathItemImage,
                FillStyle = FillStyle,
                SizeMode = SizeMode,
                Intensity = Intensity,
                SaveInLayout = SaveInLayout,
                DefaultImage = DefaultImage.Clone() as Image,
                ScaledWidth = imageWidth.Clone(),
                ScaledHeight = imageHeight.Clone(),
                ScaledX_Position = positionX.Clone(),
                ScaledY_Position = positionY.Clone()
            };
        }


        #endregion

        #region Save / Load to Xml

        public void SaveToXml(System.Xml.XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "SaveInLayout", SaveInLayout);

            XmlHelper.AddElement(xmlOut, "colorIndex", this.ColorIndex);
            XmlHelper.AddElement(xmlOut, "drawPosition", DrawPosition);
            XmlHelper.AddElement(xmlOut, "name", Name);
            XmlHelper.AddElement(xmlOut, "useItmImage", UseItmImage);
            XmlHelper.AddElement(xmlOut, "pathItmImg", PathItemImage);

            // Enums are stored as their int values and cast back in LoadFromXml.
            XmlHelper.AddElement(xmlOut, "fillStyle", (int)FillStyle);
            XmlHelper.AddElement(xmlOut, "sizeMode", (int)SizeMode); 
            XmlHelper.AddElement(xmlOut, "Intensity", Intensity);

            ScaledWidth.SaveToXml("imageWidth", xmlOut);
            ScaledHeight.SaveToXml("imageHeight", xmlOut);

            ScaledX_Position.SaveToXml("positionX", xmlOut);
            ScaledY_Position.SaveToXml("positionY", xmlOut);
        }

        public static ItemImageSettings LoadFromXml(IViewHost3 viewHost, XmlNode node, int number)
        {
	        // Storage is null when the host does not offer the service; the image backup and the
	        // asynchronous reload below are then skipped.
	        ILayoutFileBackupStorage storage = viewHost.GetService(typeof(ILayoutFileBackupStorage)) as ILayoutFileBackupStorage; //the storage to manage layout file backups (i.e. image files)
            ItemImageSettings s = new ItemImageSettings(number);
            try
            {
                // Most reads pass the current value as fallback, so missing elements keep the Init
                // defaults; drawPosition falls back to 0 and name to "No name found" instead.
                s.SaveInLayout = XmlHelper.LoadElementBool(node, "SaveInLayout", s.SaveInLayout);

                s.ColorIndex = XmlHelper.LoadElementInt(node, "colorIndex", s.ColorIndex);
                s.DrawPosition = XmlHelper.LoadElementInt(node, "drawPosition", 0);
                s.Name = XmlHelper.LoadElementString(node, "name", "No name found");
                s.UseItmImage = XmlHelper.LoadElementBool(node, "useItmImage", s.UseItmImage);
                s.PathItemImage = XmlHelper.LoadElementString(node, "pathItmImg", s.PathItemImage);
                s.FillStyle = (FillStyle)XmlHelper.LoadElementInt(node, "fillStyle", (int)s.FillStyle);
                s.SizeMode = (SizeMode)XmlHelper.LoadElementInt(node, "sizeMode", (int)s.SizeMode);
                s.Intensity = XmlHelper.LoadElementInt(node, "Intensity", s.Intensity);

                s.ScaledWidth.LoadFromXml("imageWidth", node);
			    s.ScaledHeight.LoadFromXml("imageHeight", node);

				s.ScaledX_Position.LoadFromXml("positionX", node);
				s.ScaledY_Position.LoadFromXml("positionY", node);

				// An embedded DefaultImage element replaces the default and is also registered
				// with the storage as PNG bytes under the picture path.
				Image img = XmlHelper.LoadElementImage(node, "DefaultImage", null);
				if (img != null)
				{
					s.DefaultImage = img.Clone() as Image;
					if (storage != null) //backup with exclusive existence flag so that no time is lost to search the file if not existing
					{
						using (MemoryStream stream = new MemoryStream())
						{			
							img.Save(stream, ImageFormat.Png);
							storage.AddBackup(s.PathItemImage, stream.GetBuffer());
						}
					}
				}

				//now get the image report from the backup process
				if (storage != null)
				{
					// The callback sets DefaultImage from the returned stream; a stream that
					// cannot be decoded leaves the previous image in place.
					storage.LoadAsync(s.PathItemImage, (stream, isFromFile) =>
					{
						try
						{
							s.DefaultImage = Image.FromStream(stream);
						}
						catch (Exception)
						{
						}
					});
				}
            }
            catch (Exception)
            {
            }

			// Any exception while reading is swallowed, so the returned object holds the values
			// read before the failure plus defaults for the rest.
			return s;
		}
		#endregion

		#region Create Properties Dialog
		public DynamicViewPropertiesNode CreatePropertiesNode(ControlDialogInfo info, ManagerSettings managerSettings, ProfileBaseType profileType)
		{
			// The dialog page is supplied as a factory that builds a ControlImage bound to this
			// instance.
			return new DynamicViewPropertiesNode(FDPropertiesForm.GetItemName(this), Images.Picture(16), () => new ControlImage(info, managerSettings, this));
		}
		#endregion

		/// <summary>
		/// The same factor goes to width, height and both positions so size and placement scale
		/// together; ResetScaleFactor undoes all four.
		/// </summary>
		internal void SetScaleFactor(float f)
		{
			this.ScaledWidth.Factor = f;
			this.ScaledHeight.Factor = f;
			this.ScaledX_Position.Factor = f;
			this.ScaledY_Position.Factor = f;
		}

		internal  void ResetScaleFactor()
		{
			this.ScaledWidth.ResetFactor();
			this.ScaledHeight.ResetFactor();
			this.ScaledX_Position.ResetFactor();
			this.ScaledY_Position.ResetFactor();
		}
	}
}
