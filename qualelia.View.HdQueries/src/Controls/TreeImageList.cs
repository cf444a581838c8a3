/*
 * Builds one shared 16 by 16, 32-bit image list in the static constructor and exposes its image
 * positions as constants for tree nodes and command icons.
 */
using System.Windows.Forms;
using All = Icons.Gui.All;
using Standard = Icons.Gui.Standard;

namespace qualelia.View.HdQueries.Controls
{
    internal static class TreeImageList
    {
        public static ImageList ImageList { get; }

        public const int Folder = 0;

        public const int Query = 1;

        public const int Server = 2;

        public const int Local = 3;

        public const int ExpandAll = 4;

        public const int CollapseAll = 5;

        public const int CopySelectedElements = 6;

        public const int PasteSelectedElements = 7;

        public const int CutSelectedElements = 8;

        public const int DeleteSelectedElements = 9;

        public const int DeleteAllElements = 10;

        public const int RenameElement = 11;

        public const int MoveSelectedElementsUp = 12;

        public const int MoveSelectedElementsDown = 13;

        public const int AddFolder = 14;

        public const int AddQuery = 15;

        /// <summary>
        /// Images are added in the order of the index constants, so each constant must equal its
        /// image's position; adding or reordering images means updating both together. AddFolder
        /// and AddQuery show the same pictures as Folder and Query, at their own indexes.
        /// </summary>
        static TreeImageList()
        {
            ImageList = new ImageList();
            ImageList.ColorDepth = ColorDepth.Depth32Bit;
            ImageList.ImageSize = new System.Drawing.Size(16,16);
            ImageList.Images.Add(All.Images.FolderOpen(16));
            ImageList.Images.Add(All.Images.SqlQuestionmark(16));
            ImageList.Images.Add(All.Images.ServerHd(16));
            ImageList.Images.Add(All.Images.Table(16));
            ImageList.Images.Add(All.Images.ExpandAll(16));
            ImageList.Images.Add(All.Images.CollapseAll(16));
            ImageList.Images.Add(All.Images.Copy(16));
            ImageList.Images.Add(All.Images.Paste(16));
            ImageList.Images.Add(All.Images.Cut(16));
            ImageList.Images.Add(Standard.Images.Delete(16));
            ImageList.Images.Add(Standard.Images.Trash(16));
            ImageList.Images.Add(All.Images.TypoBoxed(16));
            ImageList.Images.Add(Standard.Images.ArrowUp(16));
            ImageList.Images.Add(Standard.Images.ArrowDown(16));
            ImageList.Images.Add(All.Images.FolderOpen(16));
            ImageList.Images.Add(All.Images.SqlQuestionmark(16));
        }
    }
}
