/*
 * Holds one process-wide set of graph preference objects, each bound to its own registry path
 * under Preferences, plus a shared 16-pixel image list. The static constructor builds every
 * object, fills them through LoadFromRegistry and then builds the image list, so the first access
 * to any member runs all of this. LoadFromRegistry and SaveToRegistry can be called again later to
 * reread or persist the whole set, and each one forwards to the same-named method of the fields.
 * The fields are public and assignable, so code that replaces one changes what every later reader
 * and both bulk methods see.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
	[Serializable]
	public static class Preferences
	{
        /// <summary>
        /// Separate manager preferences for each graph variant; each variant reads and writes its
        /// own registry key.
        /// </summary>
        public static PrefGraphMan GraphMan;
        public static PrefGraphMan PlrGraphMan;
        public static PrefGraphMan HdGraphMan;
        public static PrefGraphMan PlrHdGraphMan;
        public static PrefGraphMan PlrAnalyzerGraphMan;

        public static PrefGraph Graph;
        public static PrefGraph HdGraph;
        public static PrefGraph PlrGraph;
        public static PrefGraph PlrHdGraph;
        public static PrefGraph PlrAnalyzerGraph;
        public static PrefYAxis YAxis;
        public static PrefYAxis PlrYAxis;
        public static PrefYAxis HdYAxis;
		public static PrefYAxis2D YAxis2D;
        public static PrefYAxis2D HdYAxis2D;
        public static PrefTimeAxis TimeAxis;
        public static PrefHdAxis HdAxis;
        public static PrefGraph2D Graph2D;
        public static PrefColorAxis ColorAxis;
        public static PrefColorAxis HdColorAxis;
        public static PrefPlrXAxis PlrXAxis;
        public static PrefPrint Print;
        public static PrefAdvanced Advanced;


		public static ImageList ImageList;

        /// <summary>
        /// Every field must be constructed before LoadFromRegistry runs, because that method
        /// dereferences them. A field left null would throw inside the static constructor, which
        /// surfaces as a TypeInitializationException and leaves the whole class unusable for the
        /// rest of the process.
        /// </summary>
        static Preferences()
        {
            GraphMan = new PrefGraphMan(@"Preferences\GraphManager");
            PlrGraphMan = new PrefGraphMan(@"Preferences\PlrGraphManager", true, false, false);
            HdGraphMan = new PrefGraphMan(@"Preferences\HdGraphManager", false, true, false);
            PlrHdGraphMan = new PrefGraphMan(@"Preferences\PlrHdGraphManager", true, true, false);
            PlrAnalyzerGraphMan = new PrefGraphMan(@"Preferences\PlrAnalyzerGraphManager", true, false, true);
            Graph = new PrefGraph(@"Preferences\Graph");
            HdGraph = new PrefGraph(@"Preferences\HdGraph");
            PlrGraph = new PrefGraph(@"Preferences\PlrGraph");
            PlrHdGraph = new PrefGraph(@"Preferences\PlrHdGraph");
            PlrAnalyzerGraph = new PrefGraph(@"Preferences\PlrAnalyzerGraph");
            YAxis = new PrefYAxis(@"Preferences\YAxis");
            PlrYAxis = new PrefYAxis(@"Preferences\PlrYAxis");
            HdYAxis = new PrefYAxis(@"Preferences\HdYAxis");
			YAxis2D = new PrefYAxis2D(@"Preferences\YAxis2D");
            HdYAxis2D = new PrefYAxis2D(@"Preferences\HdYAxis2D");
            TimeAxis = new PrefTimeAxis(@"Preferences\TimeAxis");
            HdAxis = new PrefHdAxis(@"Preferences\HdTimeAxis");
            // These three settings are applied between construction and the registry load below,
            // so they are in place before stored values are read.
            HdAxis.xAxisZoomButtonOptions.Enabled = true;
            HdAxis.LengthButtonOptions.Enabled = true;
            HdAxis.ShowDate = true;
            Graph2D = new PrefGraph2D(@"Preferences\Graph2D");
            ColorAxis = new PrefColorAxis(@"Preferences\ColorAxis");
            HdColorAxis = new PrefColorAxis(@"Preferences\HdColorAxis");
            PlrXAxis = new PrefPlrXAxis(@"Preferences\PlrXAxis");
            // Print and Advanced use keys nested under the GraphManager key, not their own
            // top-level keys.
            Print = new PrefPrint(@"Preferences\GraphManager\Print");
            Advanced = new PrefAdvanced(@"Preferences\GraphManager\Advanced");
            LoadFromRegistry();

			LoadImageList();
        }

        /// <summary>
        /// Loads the fields one after another in the listed order. If one load throws, the fields
        /// after it keep the values they had before the call.
        /// </summary>
        public static void LoadFromRegistry()
        {
            GraphMan.LoadFromRegistry();
            PlrGraphMan.LoadFromRegistry();
            HdGraphMan.LoadFromRegistry();
            PlrHdGraphMan.LoadFromRegistry();
            PlrAnalyzerGraphMan.LoadFromRegistry();
            Graph.LoadFromRegistry();
            HdGraph.LoadFromRegistry();
            PlrGraph.LoadFromRegistry();
            PlrHdGraph.LoadFromRegistry();
            PlrAnalyzerGraph.LoadFromRegistry();
            YAxis.LoadFromRegistry();
            PlrYAxis.LoadFromRegistry();
            YAxis2D.LoadFromRegistry();
            HdYAxis2D.LoadFromRegistry(@"Preferences\YAxis2D");
            HdYAxis.LoadFromRegistry();
            TimeAxis.LoadFromRegistry();
            HdAxis.LoadFromRegistry();
            Graph2D.LoadFromRegistry();
            ColorAxis.LoadFromRegistry();
            HdColorAxis.LoadFromRegistry(@"Preferences\ColorAxis");
            PlrXAxis.LoadFromRegistry();
            Print.LoadFromRegistry();
            Advanced.LoadFromRegistry();
        }

        /// <summary>
        /// Writes each field back under its own key in the listed order. As with loading, an
        /// exception stops the remaining saves.
        /// </summary>
        public static void SaveToRegistry()
        {
            GraphMan.SaveToRegistry();
            PlrGraphMan.SaveToRegistry();
            HdGraphMan.SaveToRegistry();
            PlrHdGraphMan.SaveToRegistry();
            PlrAnalyzerGraphMan.SaveToRegistry();
            Graph.SaveToRegistry();
            HdGraph.SaveToRegistry();
            PlrGraph.SaveToRegistry();
            PlrAnalyzerGraph.SaveToRegistry();
            PlrHdGraph.SaveToRegistry();
            PlrYAxis.SaveToRegistry();
            YAxis.SaveToRegistry();
            YAxis2D.SaveToRegistry();
            HdYAxis2D.SaveToRegistry();
            HdYAxis.SaveToRegistry();
            TimeAxis.SaveToRegistry();
            HdAxis.SaveToRegistry();
            Graph2D.SaveToRegistry();
            ColorAxis.SaveToRegistry();
            HdColorAxis.SaveToRegistry();
            PlrXAxis.SaveToRegistry();
            Print.SaveToRegistry();
            Advanced.SaveToRegistry();
        }

		/// <summary>
		/// Images get consecutive indices in Add order, from 0 for the analog signal image to 10
		/// for the boxed text image. Inserting or reordering an Add call shifts the index of every
		/// image after it.
		/// </summary>
		static void LoadImageList()
		{
			//load images.
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.ImageSize = new Size(16,16);
			// Magenta pixels in the added bitmaps are drawn as transparent.
			ImageList.TransparentColor = Color.Magenta;

			ImageList.Images.Add(qualelia.View.Utility.Properties.Resources.signal_analog_16);
			ImageList.Images.Add(Icons.Gui.All.Images.AxisY(16));
			ImageList.Images.Add(Icons.Gui.All.Images.AxisX(16));
			ImageList.Images.Add(Icons.Gui.Standard.Images.TrendGraph(16));
			ImageList.Images.Add(Icons.Gui.All.Images.SettingsGearsGray(16));
			ImageList.Images.Add(Icons.Gui.All.Images.OscillationView(16));
			ImageList.Images.Add(Icons.Gui.All.Images.GridRaster(16));
			ImageList.Images.Add(Icons.Gui.All.Images.TwoDimensionalData(16));
			ImageList.Images.Add(Properties.Resources.color_spectrum_16);
			ImageList.Images.Add(Icons.Gui.All.Images.AxisZ(16));
			ImageList.Images.Add(Icons.Gui.All.Images.TypoBoxed(16));
		}
	}
}
