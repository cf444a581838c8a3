/*
 * Supplies an image strip embedded in this assembly, together with public static size,
 * colour-depth and transparency settings that any caller can change.
 */
using System.IO;
using System.Reflection;

namespace qualelia.qualeliaFilesLiteDotNet
{
    public class QualeliaImageList
    {
        public static int ImageWidth = 16;
        public static int ImageHeight = 16;
        public static int ColorDepth = 32;
        public static int TransparentColorA = 0;
        public static int TransparentColorR = 255;
        public static int TransparentColorG = 255;
        public static int TransparentColorB = 255;

        public static Stream GetImage()
        {
            Assembly thisExe = System.Reflection.Assembly.GetAssembly(typeof(QualeliaImageList));
            string resourceNamespace = "SignalTreeImageList.png";
            // Looks up the resource by its exact manifest name, and GetManifestResourceStream
            // returns null when no resource has that name.
            return thisExe.GetManifestResourceStream(resourceNamespace);
        }
    }
}
