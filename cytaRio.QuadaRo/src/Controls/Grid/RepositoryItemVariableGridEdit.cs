/*
 * Defines the grid repository item behind the variable editor. It registers the editor with
 * DevExpress, holds the value limits and the three special signal ids, and supplies the signal
 * tree that the popup shows. The SignalTree setter prepares each new tree with single selection,
 * module mode, an analog filter and three special nodes; Assign shares the source's tree instead
 * of building one. Setting Config builds a SignalInfo that maps channel ids to names and module
 * images, and hands it to the painter held in a static field, so the latest assignment from any
 * item decides what the painter uses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Accessibility;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.NullValuePromptHelpers;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

using qualelia;
using qualelia.Icons.Gui.All;
using qualelia.Icons.Gui.Standard;
using qualelia.IoConfiguration;
using qualelia.Utility;
using qualelia.Utility.CommonControls;
using qualelia.Utility.Win32;

using cytaRio.QuadaRo.Controls.Tree;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Controls.Grid
{
    /// <summary>
    /// The attribute names the static registration method, which the designer can use to make the
    /// editor known.
    /// </summary>
    [UserRepositoryItem("RegisterVariableEdit")]
    public class RepositoryItemVariableGridEdit : RepositoryItemPopupBase
    {
        #region Static

        #region Fields

        /// <summary>
        /// Registration runs first, then the image list is filled. Its insertion order fixes the
        /// indexes the painter reads: 0 is the delete icon for unassigned, 1 is the green checkmark
        /// for a constant, 2 is the placeholder image.
        /// </summary>
        static RepositoryItemVariableGridEdit()
        {
            RegisterVariableEdit();

            ImageList = new ImageList();
            ImageList.ImageSize = new Size(16, 16);
            ImageList.Images.Add(qualelia.Icons.Gui.Standard.Images.Delete(16));
            ImageList.Images.Add(qualelia.Icons.Gui.All.Images.CheckmarkGreen(16));
            ImageList.Images.Add(Resources.PlaceholderImage);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a new painter and adds an EditorClassInfo that ties the editor name to
        /// VariableGridEdit, this repository item, the view info, that painter and the
        /// accessibility type. Both static constructors call it, so it has run once either class is
        /// touched.
        /// </summary>
        public static void RegisterVariableEdit()
        {
            painter = new VariableGridEditPainter();
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(
                                    typeof(VariableGridEdit).Name,
                                    typeof(VariableGridEdit),
                                    typeof(RepositoryItemVariableGridEdit),
                                    typeof(PopupBaseEditViewInfo),
                                    painter,
                                    false,
                                    EditImageIndexes.SpinEdit,
                                    typeof(PopupEditAccessible)));
        }

        #endregion
        #region Members

        /// <summary>
        /// Shared by all instances; the painter picks images from it by fixed index.
        /// </summary>
        public static ImageList ImageList;
        static VariableGridEditPainter painter;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Assigning SignalTree here goes through its setter, so every new item owns a tree with
        /// the special nodes already added and the filter set to Analog plus SpecialNodes.
        /// </summary>
        public RepositoryItemVariableGridEdit() : base()
        {
            DefaultValue = 0.0;
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
            StaticId  = SpecialSignalValues.StaticValueId;
            UnassignedId = SpecialSignalValues.UnassignedId;
            PlaceholderId = SpecialSignalValues.PlaceholderValueId;
            Mask.Culture = System.Globalization.CultureInfo.CurrentCulture; //needed to make right decimal sign for end user
            SignalTree = new CSignalTreeEx();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Specifies whether the popup form width should be calculated based on the popup form width.
        /// </summary>
        public bool UsePopupFormWidth { get; set; }

        /// <summary>
        /// The three ids have private setters and change only in the constructor and in Assign. The
        /// popup compares the selected tree id against them to decide the variable type.
        /// </summary>
        public SignalId PlaceholderId { get; private set; }

        public SignalId UnassignedId { get; private set; }

        public SignalId StaticId { get; private set; }

        public double DefaultValue { get; set; }
        /// <summary>
        /// VariableGridEdit clamps every Variable's ConstantValue into the range from MinValue to
        /// MaxValue; the defaults leave it unbounded.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public CIoConfig Config { 
            get { return channelTree.Config; }
            set
            {
                channelTree.Config = value;
                UpdateSignalInfo();
            }
        }

        /// <summary>
        /// Replaces the SignalInfo on each Config change, so names and images always come from the
        /// newest configuration.
        /// </summary>
        private void UpdateSignalInfo()
        {
            signalInfo = new SignalInfo(channelTree.Config);
            painter.SignalInfo = signalInfo;
        }

        private ISignalInfo signalInfo;

        public SignalTreeFilter TreeFilter {
            get
            {
                return treeFilter;
            }
            set
            {
                // The SpecialNodes flag is OR-ed in, so setting Analog still keeps the Unassigned,
                // Static and Placeholder nodes visible. The stored value is pushed to the tree
                // only when a tree exists.
                treeFilter = value | SignalTreeFilter.SpecialNodes; //include special nodes by default
                if (channelTree != null)
                {
                    channelTree.Filter = treeFilter;
                }
            }
        }

        private SignalTreeFilter treeFilter;

        public CSignalTreeEx SignalTree {
            get { return channelTree; }
            set {
                channelTree = value;
                // Setting null clears the reference without touching ownership or the tree.
                if (channelTree == null) return;
                ownsSignalTree = true;

                channelTree.MultiSelect = false;
                channelTree.Mode = SignalTreeMode.Modules;
                // This goes through the TreeFilter setter after channelTree is set, so the filter
                // lands on the new tree.
                TreeFilter = SignalTreeFilter.Analog;
                channelTree.AddSpecialNode(SpecialSignalValues.UnassignedId.CompactNr, Resources.Unassigned, qualelia.Icons.Gui.Standard.Images.Delete(16));
                channelTree.AddSpecialNode(SpecialSignalValues.StaticValueId.CompactNr, Resources.CustomStaticValue, qualelia.Icons.Gui.All.Images.CheckmarkGreen(16));
                channelTree.AddSpecialNode(SpecialSignalValues.PlaceholderValueId.CompactNr, Resources.Placeholder, Resources.PlaceholderImage);
            }
        }

        private CSignalTreeEx channelTree;

        /// <summary>
        /// True only when this item set up its tree through the SignalTree setter; Assign clears
        /// it, and Dispose reads it.
        /// </summary>
        private bool ownsSignalTree;

        public override string EditorTypeName
        {
            get { return typeof(VariableGridEdit).Name; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The tree is copied into the field directly, not through the setter. This shares the
        /// source's tree without adding special nodes a second time and marks this copy as a
        /// non-owner. TreeFilter and Config come after that assignment because both write into
        /// channelTree.
        /// </summary>
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            var source = item as RepositoryItemVariableGridEdit;
            if (source == null) return;
            StaticId = source.StaticId;
            UnassignedId = source.UnassignedId;
            PlaceholderId = source.PlaceholderId;
            MinValue = source.MinValue;
            MaxValue = source.MaxValue;
            DefaultValue = source.DefaultValue;
            channelTree = source.SignalTree;
            ownsSignalTree = false;
            TreeFilter = source.TreeFilter;
            Config = source.Config;
            this.UsePopupFormWidth = source.UsePopupFormWidth;
        }

        /// <summary>
        /// Casts what the base creates to VariableGridEdit; the result is null if the created
        /// editor is of another type.
        /// </summary>
        public VariableGridEdit CreateEditor()
        {
            return base.CreateEditor() as VariableGridEdit;
        }

        /// <summary>
        /// Since Assign shares the tree, only the item that set the tree disposes it; copies leave
        /// it to the source.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SignalTree != null && ownsSignalTree)
                {
                    SignalTree.Dispose();
                    // This goes through the setter, which returns early on null.
                    SignalTree = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Nested

        /// <summary>
        /// Resolves channel ids against one IO configuration for the painter.
        /// </summary>
        private class SignalInfo : ISignalInfo
        {
            public SignalInfo(CIoConfig c)
            {
                this.c = c;
            }

            /// <summary>
            /// A name comes back only when the module exists and SignalNr falls inside the digital
            /// or analog array that matches id.Digital. Otherwise the id's own text is used; for
            /// example, analog signal 5 on a module with 3 analog entries shows id.ToString().
            /// </summary>
            public string GetDisplayName(SignalId id)
            {
                var m = c.GetModule((int)id.ModuleNr);
                if (m != null && id.SignalNr >= 0)
                {
                    if (id.Digital)
                    {
                        if (id.SignalNr < m.Digital.Length)
                        {
                            return m.Digital[id.SignalNr].Name;
                        }
                    }
                    else if (id.SignalNr < m.Analog.Length)
                    {
                        return m.Analog[id.SignalNr].Name;
                    }
                }
                return id.ToString();
            }

            /// <summary>
            /// The image is the entry at the module's ImageIndex in the shared signal tree image
            /// list. The result is null when the module is missing or the index is outside the
            /// list.
            /// </summary>
            public Image GetImage(SignalId id)
            {
                var m = c.GetModule((int)id.ModuleNr);
                if (m == null) return null;
                var iList = SignalTreeImageList.List.Images;
                if (m.ImageIndex >= 0 && m.ImageIndex < iList.Count)
                {
                    return iList[m.ImageIndex];
                }

                return null;
            }

            private readonly CIoConfig c;
        }

        #endregion
    }
}
