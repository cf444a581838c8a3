using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using qualelia;
using qualelia.Expressions;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using qualelia.Utilities;
using qualelia.Utilities.Forms;
using System.Globalization;
using qualelia.Client.Utility.WordWrapping;
using qualelia.View.Utility.Properties;
using cytaRio.QuadaRo.Common;
using cytaRio.QuadaRo.Common.Controls;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.Shared.Inspectra;
using DevExpress.XtraGrid;
using Timer = System.Windows.Forms.Timer;

namespace cytaRio.QuadaRo.Controls.Grid
{
    /// <summary>
    /// The attribute names the static RegisterExpressionEdit method, which adds this item to the
    /// DevExpress editor registry; the static constructor calls the same method, so the
    /// registration also happens when the class is first used.
    /// </summary>
    [UserRepositoryItem("RegisterExpressionEdit")]
    public class RepositoryItemExpressionEdit : RepositoryItemPopupContainerEdit
    {
        #region constructor

        /// <summary>
        /// Delays opening or narrowing the popup by the 100 ms set in Init. It is enabled only
        /// between a keystroke and the popup showing, and PopupIsAboutToOpen reads its Enabled
        /// state for exactly that reason.
        /// </summary>
        protected Timer asynchrPopupTimer = new Timer();
        /// <summary>
        /// Polls every 100 ms from Init until Dispose so that the function hint can follow the
        /// selected row when the list is scrolled without a selection change.
        /// </summary>
        protected Timer popupTooltipScrollTimer = new Timer();
        /// <summary>
        /// Bounds the short window after a completion in which a repeated '(', ')' or space is
        /// dropped; its single tick clears all three swallow flags and stops it again.
        /// </summary>
        protected Timer swallowTimer = new Timer();
        /// <summary>
        /// Alignments for the owner-drawn popup columns: near for names, far for ids and comments,
        /// center for signal units; Init sets them once and every drawn row reuses them.
        /// </summary>
        private readonly StringFormat stringFormatNear = new StringFormat();
        private readonly StringFormat stringFormatFar = new StringFormat();
        private readonly StringFormat stringFormatCenter = new StringFormat();
        /// <summary>
        /// Screen point where the signature tooltip was last shown; Point.Empty stands for no
        /// tooltip, which TypeSupportTooltipIsShown relies on, so hiding must reset it.
        /// </summary>
        private Point currentTooltipTypeSupportPosition = Point.Empty;
        /// <summary>
        /// Screen location of the editor when the signature tooltip was shown;
        /// HideTypeSupportTooltipHint compares against it to hide the tooltip only after the editor
        /// has moved.
        /// </summary>
        private Point editorLocationForTooltipTypeSupport = Point.Empty;

        /// <summary>
        /// Sets up the editor's buttons and the function lists; the static constructor has already
        /// filled ExpressionImageList, so the two glyphs taken from it here exist. AllFunctions
        /// must be assigned before an instance is created, because the FilterFunctions assignment
        /// builds popupFunctions with a query over the functions list taken from it.
        /// </summary>
        public RepositoryItemExpressionEdit()
        {
            // The standard style keeps the text box editable, so the expression is typed directly
            // while the popup only offers completions.
            TextEditStyle = TextEditStyles.Standard;

            // With null input refused, the editor's null-input keys do not clear the value;
            // GetCurrentExpression still copes with a null value coming from elsewhere.
            AllowNullInput = DefaultBoolean.False;

            // Drops the buttons the base item adds before the three used here are added; Assign
            // copies button visibility by index, so the order of the three matters.
            Buttons.Clear();

            // First and second buttons show glyphs 0 and 1 of the image strip, each 16 px wide;
            // their clicks only reach RepositoryItemExpressionEdit_ButtonClick, which ends any
            // completion.
            Buttons.Add(new EditorButton(ButtonPredefines.Glyph, string.Empty, 16, true, true, true,
                HorzAlignment.Center, ExpressionImageList.Images[0]));
            Buttons.Add(new EditorButton(ButtonPredefines.Glyph, string.Empty, 16, true, true, false,
                HorzAlignment.Center, ExpressionImageList.Images[1]));
            // The third button is a plain, hidden button that becomes the action button, so the
            // popup container is never opened by clicking one of the visible buttons; the popup is
            // opened from code instead.
            Buttons.Add(new EditorButton());
            Buttons[2].Visible = false;
            ActionButtonIndex = 2;

            // Assigning through the property runs SetFilterFunctions, which fills functions and
            // popupFunctions from AllFunctions; without it both lists would stay null until a
            // filter was set.
            FilterFunctions = null;
            // Written to the field rather than the property, so UpdatePlaceholders is not run
            // before a profile exists.
            inputFilter = null;
        }

        #endregion

        #region properties, fields

        /// <summary>
        /// Delimiters of the expression syntax: '[' and ']' enclose signals and, directly after a
        /// quote, technostring sections; '{' and '}' enclose placeholders; '(' ')' and ',' delimit
        /// function arguments; '"' encloses strings. The single quote is only used to suppress the
        /// signature tooltip when it occurs before the function name.
        /// </summary>
        public const char SignalOpenCharacter = '[';
        public const char SignalCloseCharacter = ']';
        public const char PlaceholderOpenCharacter = '{';
        public const char PlaceholderCloseCharacter = '}';
        public const char FunctionArgumentsOpenCharacter = '(';
        public const char FunctionArgumentsCloseCharacter = ')';
        public const char FunctionArgumentsSeparator = ',';
        public const char StringCharacter = '"';
        public const char ArgumentExampleCharacter = '\'';

        /// <summary> Signal fields in Expression edit are allowed to hold float signals.
        /// When the tag is set to <c>true</c>, only digital signals are shown.
        /// When the tag is set to <c>false</c>, all signals are shown.
        /// </summary>
        public bool DigitalExpected;
        /// <summary> Show the custom ([...]) editor, only makes sense on the main expression browse editor.
        /// </summary>
        public bool ShowCustomEditor;
        /// <summary> Always compile (update compile function) when the editor is left being active, event when cancelled.
        /// </summary>
        public bool CompileAlways;

        /// <summary>
        /// Set by Init; when true the signature tooltip is always placed above the cell instead of
        /// only when it would leave the screen below.
        /// </summary>
        private bool showTypeSupportAtTheTop;
        /// <summary>
        /// Makes the body of Dispose run only once and lets the popup timer tick ignore an item
        /// that has already been disposed.
        /// </summary>
        private bool bIsDisposed;
        /// <summary>
        /// The completion list inside the popup container; GetPopupSelectedIndex and
        /// SwitchSignalIntellisenseType switch its DataSource to the cached list of the current
        /// kind.
        /// </summary>
        protected ListBoxControl popupListBox;
        /// <summary>
        /// Shows the function description beside the popup list; its CalcSize handler forces the
        /// width chosen in ShowPopupTooltipHint.
        /// </summary>
        protected ToolTipController toolTipControllerPopup;
        /// <summary>
        /// Shows the signature tooltip under or above the cell, with a bold region for the function
        /// name or the argument being typed.
        /// </summary>
        protected TooltipControllerBoldTitleSupport toolTipControllerTypeSupport;

        /// <summary>
        /// Setting the filter rebuilds the function lists at once; reading returns the filter as it
        /// was set, even when DisableFilterFunctions makes SetFilterFunctions ignore it.
        /// </summary>
        public IFilterFunctions FilterFunctions
        {
            get
            {
                return filterFunctions;
            }
            set
            {
                SetFilterFunctions(value);
            }
        }

        /// <summary>
        /// Stores the filter and rebuilds functions: all of AllFunctions when there is no filter or
        /// filtering is disabled, otherwise those whose name the filter allows, in the order of
        /// AllFunctions. popupFunctions is then the non-hidden subset, so hidden functions still
        /// get a signature tooltip through functions but are not listed. The name-based binary
        /// searches on both lists rely on AllFunctions being sorted by name.
        /// </summary>
        private void SetFilterFunctions(IFilterFunctions value)
        {
            filterFunctions = value;
            if (value == null || DisableFilterFunctions)
            {
                functions = AllFunctions;
            }
            else
            {
                functions = new List<PluginFunctionInfo>();
                foreach (PluginFunctionInfo f in AllFunctions)
                {
                    if (filterFunctions.IsAllowed(f.Name))
                        functions.Add(f);
                }
            }

            popupFunctions = (from f in functions
                              where !f.IsHidden
                              select f).ToList();
        }
        /// <summary>
        /// Re-applies the stored filter; needed when ForbidDisablingFilterFunctions,
        /// ExpressionCompiler or Profile change what DisableFilterFunctions returns.
        /// </summary>
        public void UpdateFilterFunctions()
        {
            SetFilterFunctions(filterFunctions);
        }

        /// <summary>
        /// Only a real change of the flag rebuilds the function lists, since the flag feeds
        /// AllowDisablingFilterFunctions.
        /// </summary>
        public bool ForbidDisablingFilterFunctions
        {
            get
            {
                return bForbidDisablingFilterFunctions;
            }
            set
            {
                if (bForbidDisablingFilterFunctions != value)
                {
                    bForbidDisablingFilterFunctions = value;
                    SetFilterFunctions(filterFunctions);
                }
            }
        }
        /// <summary>
        /// Filtering may only be switched off with a compiler that is not offline and a profile
        /// set, and only when disabling has not been forbidden.
        /// </summary>
        public bool AllowDisablingFilterFunctions
        {
            get
            {
                return ExpressionCompiler != null
                    && !ForbidDisablingFilterFunctions
                    && !ExpressionCompiler.Offline
                    && Profile != null;
            }
        }
        /// <summary>
        /// True when disabling is allowed and the ExpressionEditor registry flag does not turn
        /// filtering on; SetFilterFunctions then uses all functions regardless of the filter.
        /// </summary>
        public bool DisableFilterFunctions
        {
            get
            {
                return AllowDisablingFilterFunctions
                    && !ExpressionEditor.EnableFilterFunctionsInRegistry;
            }
        }

        /// <summary>
        /// A null filter allows every kind of completion. Unlike Init, which writes the field, the
        /// setter rebuilds Placeholders, because the filter decides which band, marker, computation
        /// and special placeholders are added.
        /// </summary>
        public ExpressionInputFilter InputFilter
        {
            get
            {
                return inputFilter;
            }
            set
            {
                inputFilter = value;
                UpdatePlaceholders();
            }
        }

        public DoAdditionalCompilationHandler AdditionalCompilationHandler { get; set; }

        /// <summary>
        /// Setting a profile always rebuilds Placeholders, since band, marker and computation
        /// entries come from it. The function lists are rebuilt only when the profile changes
        /// between null and non-null, the only change that can alter AllowDisablingFilterFunctions.
        /// </summary>
        public InspectraProfileBase Profile
        {
            get { return profile; }
            set
            {
                // True for null to non-null or the reverse; replacing one profile with another
                // gives false and leaves the function lists as they are.
                bool profileSetOrCleared = (profile == null) != (value == null);
                profile = value;
                UpdatePlaceholders();
                if (profileSetOrCleared)
                {
                    // The FilterFunctions have already been assigned before update profile.
                    // The HideDisabledFunctions is determined by the Preferences, which in turn is based on the current profile.
                    UpdateFilterFunctions();
                }
            }
        }

        private bool bForbidDisablingFilterFunctions;
        private IFilterFunctions filterFunctions;
        public GoToSignalHandler GoToSignalHandler;
        ExpressionInputFilter inputFilter;
        /// <summary>
        /// Set after a completion and cleared by the swallow timer tick; while set, KeyPress drops
        /// a '(', ')' or space that would only repeat what the completion inserted.
        /// </summary>
        private bool swallowFunctionOpenCharacter;
        private bool swallowFunctionCloseCharacter;
        private bool swallowOperatorFunctionSpaceCharacter;
        /// <summary>
        /// Length of the swallow window in milliseconds, passed to each Swallow method.
        /// </summary>
        private const int swallowTime = 400; //miliseconds
        /// <summary>
        /// Placeholder entries for completion: rebuilt from the profile by UpdatePlaceholders and
        /// sorted by name in the cache init before they are searched. Assign shares the same list
        /// instance with the source item.
        /// </summary>
        public List<PlaceholderDefinition> Placeholders;
        /// <summary>
        /// Two views of the configuration signals: one sorted by name without empty names, one
        /// sorted by id. Both are null until the cache is filled and are set back to null by
        /// ResetConfigurationCache, which HidePopup calls.
        /// </summary>
        public List<ISignal> SignalsByName;
        public List<ISignal> SignalsById;
        /// <summary>
        /// String completion entries; the cache init fills Strings with only the encrypted-string
        /// entry and creates TechnoSections empty.
        /// </summary>
        public List<GenericListItem> Strings;
        public List<TechnostringSectionItem> TechnoSections;
        /// <summary>
        /// Kind of completion in progress; None means nothing is being completed, and most popup
        /// paths return early on it.
        /// </summary>
        public IntellisenseType CurrentIntellisenseType;
        /// <summary>
        /// Cursor position recorded when a list is opened synchronously; HasValidIntellisenseFields
        /// requires it to be non-negative, which the default 0 already satisfies.
        /// </summary>
        protected int selectionStartWhenCallingIntellisense;
        /// <summary>
        /// Index in the expression where the word being completed starts; -1 after a reset, which
        /// makes HasValidIntellisenseFields fail.
        /// </summary>
        protected int textForIntellisenseSelectionStart;
        /// <summary>
        /// The word typed so far when the completion kind was determined; later narrowing re-reads
        /// the word from the text instead.
        /// </summary>
        protected string textForIntellisense;
        /// <summary>
        /// Backing field of CurrentEditor; read directly only where a disposed editor does not
        /// matter.
        /// </summary>
        protected GridExpressionEdit currentEditor;
        /// <summary>
        /// Function list shared by every instance; each instance derives its filtered functions and
        /// popupFunctions from it.
        /// </summary>
        public static List<PluginFunctionInfo> AllFunctions;
        /// <summary>
        /// Functions allowed by the filter, hidden ones included; the signature tooltip looks names
        /// up here.
        /// </summary>
        private List<PluginFunctionInfo> functions;
        /// <summary>
        /// Allowed functions without hidden ones; the popup list, the function-name character test
        /// and ShouldTriggerFunctionInfoPopup use this list.
        /// </summary>
        private List<PluginFunctionInfo> popupFunctions;
        /// <summary>
        /// Set by KeyDown for Backspace and read by EditValueChanging, which clears it afterwards;
        /// it keeps the popup closed and stops automatic closing characters while text is deleted.
        /// </summary>
        private bool backSpaceUsed;
        /// <summary>
        /// Backing field of ExpressionCompiler; compared against null to decide whether the
        /// function lists must be rebuilt.
        /// </summary>
        private CExpressionCompilerBase expressionCompiler;
        /// <summary>
        /// Hooks that hide the signature tooltip or the popup; each is disposed before it is
        /// replaced or cleared, so at most one of each is alive.
        /// </summary>
        private HookExpressionEditHideSupport hookTypeSupport;
        private HookExpressionEditHideSupport hookPopup;
        private InspectraProfileBase profile;
        /// <summary>
        /// Set around edit value changes made by this class so that EditValueChanging does not run
        /// completion on them.
        /// </summary>
        public bool SuppressValueChanging = false;
        /// <summary>
        /// Width the CalcSize handler forces on the function hint; ShowPopupTooltipHint sets it
        /// just before each ShowHint.
        /// </summary>
        private int actualPopupTooltipWidth;
        /// <summary>
        /// Visible row range of the list at the last scroll-timer tick; a difference triggers
        /// re-placing the function hint.
        /// </summary>
        private int oldTopIndex;
        private int oldBottomIndex;

        /// <summary>
        /// Caps on the unit and id columns of a signal row; width above a cap is handed back to the
        /// name column.
        /// </summary>
        private const int MaximumSpaceForUnitPx = 40;

        private const int MaximumSpaceForIdPx = 70;
        /// <summary>
        /// Capacity of each ring buffer of recently confirmed items.
        /// </summary>
        private const int intellisenseCacheSize = 10;
        private static readonly Color UnitAndTechnostringColor = Color.Green;
        /// <summary>
        /// Recently confirmed items per kind, shared by all instances through static fields; the
        /// search methods prefer a matching recent item over the plain sorted position.
        /// </summary>
        private static readonly RingBuffer<ISignal> lastSelectedSignals;
        private static readonly RingBuffer<object> lastSelectedFunctions;
        private static readonly RingBuffer<PlaceholderDefinition> lastSelectedPlaceholders;
        private static readonly RingBuffer<GenericListItem> lastSelectedStrings;
        private static readonly RingBuffer<TechnostringSectionItem> lastSelectedTechnoSections;
        /// <summary>
        /// 12x12 glyphs cut from one strip bitmap in the static constructor and used for the first
        /// two editor buttons.
        /// </summary>
        private static readonly ImageList ExpressionImageList;
        #endregion

        #region static methods

        /// <summary>
        /// Creates the recent-item buffers, registers the editor with DevExpress and loads the
        /// glyph strip. It runs before the first instance constructor, which reads images 0 and 1
        /// of ExpressionImageList.
        /// </summary>
        static RepositoryItemExpressionEdit()
        {
            lastSelectedSignals = new RingBuffer<ISignal>(intellisenseCacheSize);
            lastSelectedFunctions = new RingBuffer<object>(intellisenseCacheSize);
            lastSelectedPlaceholders = new RingBuffer<PlaceholderDefinition>(intellisenseCacheSize);
            lastSelectedStrings = new RingBuffer<GenericListItem>(intellisenseCacheSize);
            lastSelectedTechnoSections = new RingBuffer<TechnostringSectionItem>(intellisenseCacheSize);
            RegisterExpressionEdit();

            // The 32-bit depth keeps the glyphs' alpha channel; AddStrip splits the bitmap into
            // pieces of ImageSize, so the constructor's indices 0 and 1 refer to the first two
            // 12x12 pieces.
            ExpressionImageList = new ImageList();
            ExpressionImageList.ColorDepth = ColorDepth.Depth32Bit;
            ExpressionImageList.ImageSize = new Size(12, 12);
            Bitmap bmp = Resources.expression_edit_strip_24x12;
            ExpressionImageList.Images.AddStrip(bmp);
        }

        /// <summary>
        /// Adds a registry entry binding the name "ExpressionEdit" to GridExpressionEdit, this
        /// item, ExpressionEditViewInfo and a new ExpressionEditPainter; EditorTypeName returns the
        /// same name, which is how DevExpress finds these classes for the item.
        /// </summary>
        public static void RegisterExpressionEdit()
        {
            EditorRegistrationInfo.Default.Editors.Add(
                new EditorClassInfo("ExpressionEdit", typeof(GridExpressionEdit), typeof(RepositoryItemExpressionEdit),
                    typeof(ExpressionEditViewInfo), new ExpressionEditPainter(), false,
                    EditImageIndexes.ButtonEdit, typeof(DevExpress.Accessibility.ButtonEditAccessible)));
        }

        #endregion

        #region public methods

        /// <summary>
        /// Must match the name registered in RegisterExpressionEdit, because DevExpress looks up
        /// the editor class info, and through it the editor created in CreateEditor, by this name.
        /// </summary>
        public override string EditorTypeName
        {
            get
            {
                return "ExpressionEdit";
            }
        }

        /// <summary>
        /// Copies all the properties of another RepositoryItem to this instance.
        /// </summary>
        /// <param name="item"></param>
        public override void Assign(RepositoryItem item)
        {
            // The base copy runs first; the rest only applies when the source is another
            // expression edit item.
            base.Assign(item);

            // A null Tag on the source leaves this item's Tag alone. A non-null Tag is copied, and
            // because Init sets Tag to the item itself, this item then refers to the source and
            // Dispose here leaves PopupControl to the source.
            if (item.Tag != null)
            {
                Tag = item.Tag;
            }

            // Items of other types stop after the base copy and the Tag.
            RepositoryItemExpressionEdit src = item as RepositoryItemExpressionEdit;

            if (src == null)
            {
                return;
            }

            // Copies visibility by index, which assumes the source has at least as many buttons as
            // this item, as two items whose three constructor buttons were left unchanged do.
            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].Visible = src.Buttons[i].Visible;
            }

            // Lists, compiler and handlers are shared by reference, not copied; setting
            // ExpressionCompiler and ForbidDisablingFilterFunctions may rebuild the function lists
            // with this item's own filter, since FilterFunctions and Profile are not copied.
            DigitalExpected = src.DigitalExpected;
            Config = src.Config;
            ShowCustomEditor = src.ShowCustomEditor;
            Placeholders = src.Placeholders;
            SignalsById = src.SignalsById;
            SignalsByName = src.SignalsByName;
            ExpressionCompiler = src.ExpressionCompiler;
            ForbidDisablingFilterFunctions = src.ForbidDisablingFilterFunctions;
            AdditionalCompilationHandler = src.AdditionalCompilationHandler;
            GoToSignalHandler = src.GoToSignalHandler;
        }

        /// <seealso cref="RepositoryItem.CreateEditor"/>
        public override BaseEdit CreateEditor()
        {
            // The new editor becomes CurrentEditor, which also resets the intellisense fields; all
            // popup and tooltip logic then works on this one editor.
            CurrentEditor = (GridExpressionEdit)EditorClassInfo.CreateEditor();

            return CurrentEditor;
        }

        /// <summary>
        /// Initializes default settings.
        /// </summary>
        /// <param name="inputFilter"></param>
        /// <param name="showTypeSupportAtTheTop"></param>
        public void Init(ExpressionInputFilter inputFilter = null, bool showTypeSupportAtTheTop = false)
        {
            // Written to the field, so Placeholders are not rebuilt; a filter given here takes
            // effect on the next UpdatePlaceholders, for example when Profile is set.
            this.inputFilter = inputFilter;
            this.showTypeSupportAtTheTop = showTypeSupportAtTheTop;

            // The wheel on the editor moves the list selection; the handler works on popupListBox,
            // which is created a few lines below, before any wheel event can arrive.
            MouseWheel += popupListBox_MouseWheel;
            CloseUp += RepositoryItemExpressionEdit_CloseUp;
            ButtonClick += RepositoryItemExpressionEdit_ButtonClick;

            KeyDown += RepositoryItemExpressionEdit_KeyDown;
            KeyPress += RepositoryItemExpressionEdit_KeyPress;
            EditValueChanging += RepositoryItemExpressionEdit_EditValueChanging;

            // The list is owner-drawn through DrawItem, so ItemHeight 16 is the row height every
            // drawn column uses and also sizes the container below.
            popupListBox = new ListBoxControl();

            popupListBox.SortOrder = SortOrder.Ascending;
            popupListBox.HotTrackItems = false;
            popupListBox.Dock = DockStyle.Fill;
            // A click on a row confirms it directly, the same as Enter.
            popupListBox.Click += popupListBox_Click;
            popupListBox.ItemHeight = 16;
            popupListBox.DrawItem += popupListBox_DrawItem;
            popupListBox.SelectedIndexChanged += popupListBox_SelectedIndexChanged;
            popupListBox.VisibleChanged += popupListBox_VisibleChanged;

            // No shadow, and the CalcSize hook forces the width computed for the side with room.
            toolTipControllerPopup = new ToolTipController();
            toolTipControllerPopup.ShowShadow = false;
            toolTipControllerPopup.CalcSize += popupToolTipController_CalcSize;

            toolTipControllerTypeSupport = new TooltipControllerBoldTitleSupport();
            toolTipControllerTypeSupport.ShowShadow = false;

            // The container is 420 px wide and 14 rows high, 14 × 16 = 224 px, and the list fills
            // it.
            PopupContainerControl popupContainer = new PopupContainerControl();
            popupContainer.Width = 420;
            popupContainer.Height = popupListBox.ItemHeight * 14;
            popupContainer.Controls.Add(popupListBox);
            CloseUp += RepositoryItemExpressionEdit_CloseUp;

            // This item creates its popup control; Dispose frees it only while Tag still points to
            // this item and no parent holds the control.
            PopupControl = popupContainer;

            stringFormatNear.Alignment = StringAlignment.Near;
            stringFormatFar.Alignment = StringAlignment.Far;
            stringFormatCenter.Alignment = StringAlignment.Center;

            // Nothing is being completed until the first keystroke or Ctrl+Space.
            CurrentIntellisenseType = IntellisenseType.None;
            // The scroll poll starts here and runs for the life of the item; its tick returns at
            // once while no popup is open.
            popupTooltipScrollTimer.Tick += popupTooltipScrollTimer_Tick;
            popupTooltipScrollTimer.Interval = 100;
            popupTooltipScrollTimer.Start();
            // The popup timer only gets its interval here; it is started per keystroke by the
            // asynchronous load methods.
            asynchrPopupTimer.Interval = 100;
            asynchrPopupTimer.Tick += asynchrPopupTimer_Tick;
            // The swallow timer gets its interval each time it is started, from swallowTime.
            swallowTimer.Tick += SwallowFunctionCharacters_tick;

            // The text selection stays visible while focus is elsewhere, for example while the
            // popup form is active.
            HideSelection = false;

            // Tag = this marks the item as owner of PopupControl, which Dispose checks before
            // freeing it.
            Tag = this;
        }

        /// <exclude/>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; the flag makes the rest run only once even if Dispose is
            // called again.
            base.Dispose(disposing);
            if (disposing && !bIsDisposed)
            {
                // Timers are stopped before disposal so no tick arrives during teardown.
                if (popupTooltipScrollTimer != null)
                {
                    popupTooltipScrollTimer.Stop();
                    popupTooltipScrollTimer.Dispose();
                }
                if (asynchrPopupTimer != null)
                {
                    asynchrPopupTimer.Stop();
                    asynchrPopupTimer.Dispose();
                }
                if (swallowTimer != null)
                {
                    swallowTimer.Stop();
                    swallowTimer.Dispose();
                }
                // Both hide hooks are disposed and cleared so they stop reacting to the editor or
                // popup form.
                if (null != hookTypeSupport)
                {
                    hookTypeSupport.Dispose();
                    hookTypeSupport = null;
                }
                if (null != hookPopup)
                {
                    hookPopup.Dispose();
                    hookPopup = null;
                }
                if (null != toolTipControllerPopup)
                {
                    toolTipControllerPopup.Dispose();
                }
                if (null != toolTipControllerTypeSupport)
                {
                    toolTipControllerTypeSupport.Dispose();
                }
                // Only the VisibleChanged handler is detached, so a later visibility change of the
                // list no longer reaches this item.
                if (popupListBox != null && !popupListBox.IsDisposed)
                {
                    popupListBox.VisibleChanged -= popupListBox_VisibleChanged;
                }
                // The popup control is disposed only when this item created it and it has no
                // parent; a control taken over through Assign, or hosted elsewhere, is left to its
                // owner.
                if (Tag == this && PopupControl != null && !PopupControl.IsDisposed && PopupControl.Parent == null)
                {
                    PopupControl.Dispose();
                }
            }
            // Set even when disposing is false, so a later call with true skips the cleanup block.
            bIsDisposed = true;
        }

        /// <summary>
        /// The CExpressionCompiler used for offline typeInformation and expression editing.
        /// </summary>
        public CExpressionCompilerBase ExpressionCompiler
        {
            get
            {
                return expressionCompiler;
            }
            set
            {
                // Assigning the same compiler again does nothing.
                if (expressionCompiler != value)
                {
                    // Swapping one compiler for another leaves AllowDisablingFilterFunctions
                    // unchanged, so only a change to or from null rebuilds the lists.
                    bool compilerSetOrCleared = (expressionCompiler == null) != (value == null);
                    expressionCompiler = value;
                    if (compilerSetOrCleared)
                    {
                        // The ExpressionCompiler may no longer restrict the FilterFunctions, the value may need updating.
                        UpdateFilterFunctions();
                    }
                }
            }
        }

        /// <summary>
        /// IConfig if known.
        /// </summary>
        public IConfig Config { get; set; }

        /// <summary>
        /// A disposed editor reads as null, so callers only test for null; assigning a different
        /// editor clears the intellisense fields that belonged to the previous one.
        /// </summary>
        public GridExpressionEdit CurrentEditor
        {
            get { return currentEditor != null && !currentEditor.IsDisposed ? currentEditor : null; }
            set
            {
                if (currentEditor != value)
                {
                    currentEditor = value;
                    ResetIntellisenseFields();
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Hides all buttons.
        /// </summary>
        public void HideAllButtons()
        {
            // Each entry of Buttons is cast to EditorButton and hidden, including the already
            // hidden action button.
            foreach (object obj in Buttons)
            {
                ((EditorButton)obj).Visible = false;
            }
        }
        #endregion

        #region private methods

        #region intellisense & popup

        /// <summary>
        /// Entry point on every text change or Ctrl+Space: opens the popup (now or after the timer)
        /// when closed, or narrows or hides it when open.
        /// </summary>
        private void GenerateIntellisensePopup(GridExpressionEdit editor,
                                               string expressionValue,
                                               bool forcePopupToOpenFast,
                                               bool suppress)
        {
            // Returns without an editor, with text selected, with no expression, or when the
            // cursor lies past the text, since the value and cursor are then out of step.
            if (editor == null)
            {
                return;
            }
            // An active selection would be replaced by typing, so no completion is offered then.
            if (editor.SelectionLength > 0)
            {
                return;
            }
            if (expressionValue == null)
            {
                return;
            }
            if (editor.SelectionStart > expressionValue.Length)
            {
                return;
            }
            // The closed case decides whether to open; the open case only narrows or hides.
            if (!editor.IsPopupOpen)
            {
                // Suppressed after backspace or delete so that removing a bracket does not reopen
                // the popup.
                if (suppress)
                {
                    //if user presses back to delete bracket, do not open popup
                    //also for delete and keypress
                    return;
                }

                //Get intellisense type and word.
                if (!GetStringForIntellisense(expressionValue, editor.SelectionStart,
                            out textForIntellisenseSelectionStart,
                            out textForIntellisense,
                            out CurrentIntellisenseType))
                {
                    // Nothing to complete at the cursor, or the input filter forbids this kind;
                    // the fields are already reset.
                    return;
                }
               
                // Without a forced open and no pending timer, the popup only opens when the
                // character just typed is the first of the completion word.
                if (!PopupIsAboutToOpen()
                    && !forcePopupToOpenFast
                    && editor.SelectionStart - 1 != textForIntellisenseSelectionStart)
                {
                    //Only wait for opening of popup when the keydown is catched and not some other keydown.
                    return;
                }
                // Ctrl+Space opens the list at once; typing goes through the timer so that quick
                // keystrokes lead to one open only.
                if (forcePopupToOpenFast)
                {
                    GenerateIntellisensePopupHelp(editor);
                }
                else
                {
                    GenerateIntellisensePopupHelpAsynchronously(editor);
                }
            }
            else if (editor.IsPopupOpen)
            {
                //Update popup, hide if necessary.
                if (HasValidIntellisenseFields()
                    && textForIntellisenseSelectionStart < editor.SelectionStart)
                {
                    // The word is re-read from the saved start to the cursor; for a start of 3 and
                    // a cursor of 6 this takes the 3 characters at indices 3 to 5.
                    string newWord = expressionValue.Substring(textForIntellisenseSelectionStart,
                                                               editor.SelectionStart -
                                                               textForIntellisenseSelectionStart);
                    //We are hoping from on item to the other and need the information again.
                    InitConfigurationCacheBasedOnIntellisenseType(CurrentIntellisenseType, false);

                    // Narrowing goes through the timer because synchronous is false, so the list
                    // is re-filtered once typing pauses.
                    ShowPopupIfPossible(newWord, editor, false);
                }
                else
                {
                    // Hiding does not reset the intellisense fields.
                    HidePopup();
                }
            }
        }

        /// <summary>
        /// Restarting the timer drops any earlier pending word, so only the last keystroke within
        /// 100 ms opens the popup.
        /// </summary>
        private void GenerateIntellisensePopupHelpAsynchronously(GridExpressionEdit editor)
        {
            // Stop followed by Start restarts the 100 ms delay from now.
            asynchrPopupTimer.Stop();
            // A null word tells the tick that this is a fresh open, so it runs
            // GenerateIntellisensePopupHelp rather than narrowing.
            wordTimerTemp = null;
            asynchrPopupTimer.Start();

            // A hook in AsynchrPopupLoading mode replaces any earlier hook while the open is
            // pending.
            if (hookTypeSupport != null)
            {
                hookTypeSupport.Dispose();
            }
            hookTypeSupport = new HookExpressionEditHideSupport(editor, HookExpressionMode.AsynchrPopupLoading);
        }

        /// <summary>
        /// Fills the cache for the current kind, lets the kind's ShouldTrigger check veto the open,
        /// then records the cursor and loads the list synchronously, which can complete the word at
        /// once. Of the checks, only the function check can refuse; technostring sections reuse the
        /// string check.
        /// </summary>
        private void GenerateIntellisensePopupHelp(GridExpressionEdit editor)
        {
            // With refresh false only caches that are still missing are loaded.
            InitConfigurationCacheBasedOnIntellisenseType(CurrentIntellisenseType, false);

            if (CurrentIntellisenseType == IntellisenseType.SignalNames
                && !ShouldTriggerSignalNamePopup(textForIntellisense))
            {
                return;
            }
            if (CurrentIntellisenseType == IntellisenseType.SignalIds
                && !ShouldTriggerSignalIdPopup(textForIntellisense))
            {
                return;
            }
            if (CurrentIntellisenseType == IntellisenseType.Functions
                && !ShouldTriggerFunctionInfoPopup(textForIntellisense))
            {
                return;
            }
            if (CurrentIntellisenseType == IntellisenseType.Placeholders
                && !ShouldTriggerPlaceholderPopup(textForIntellisense))
            {
                return;
            }
            if (CurrentIntellisenseType == IntellisenseType.Strings
                && !ShouldTriggerStringPopup(textForIntellisense))
            {
                return;
            }
            if (CurrentIntellisenseType == IntellisenseType.TechnoSections
                && !ShouldTriggerStringPopup(textForIntellisense))
            {
                return;
            }
            // This saved cursor must be non-negative for HasValidIntellisenseFields to pass in the
            // steps that follow.
            selectionStartWhenCallingIntellisense = editor.SelectionStart;
            ShowPopupIfPossible(textForIntellisense, editor, true);
        }

        /// <summary>
        /// Stops a pending open, closes the popup, drops the configuration cache so the next open
        /// reads current data, and releases the popup hook; the intellisense fields stay as they
        /// are, so callers that end completion reset them separately.
        /// </summary>
        public void HidePopup()
        {
            if (CurrentEditor == null)
            {
                return;
            }
            asynchrPopupTimer.Stop();
            CurrentEditor.ClosePopup();
            // Only signals, strings and sections are dropped; Placeholders come from the profile
            // and stay.
            ResetConfigurationCache();
            if (null != hookPopup)
            {
                hookPopup.Dispose();
                hookPopup = null;
            }
        }

        /// <summary>
        /// The timer stops itself on the first tick so each start shows at most one popup; a stored
        /// word means an update of an open list, otherwise a fresh open.
        /// </summary>
        private void asynchrPopupTimer_Tick(object sender, EventArgs e)
        {
            asynchrPopupTimer.Stop();
            // The item or its popup may be gone by the time the tick fires.
            if (bIsDisposed ||
                CurrentEditor == null || PopupControl == null || PopupControl.IsDisposed)
            {
                return;
            }
            // A reset between the keystroke and the tick cancels the open.
            if (CurrentIntellisenseType == IntellisenseType.None)
            {
                return;
            }
            if (null != wordTimerTemp)
            {
                // Narrowing an open list with the stored word, loading synchronously so an exact
                // unique match is confirmed at once.
                ShowPopupIfPossible(wordTimerTemp, CurrentEditor, true);
            }
            else
            {
                GenerateIntellisensePopupHelp(CurrentEditor);
            }
            // Cleared so the next start without a word counts as a fresh open.
            wordTimerTemp = null;
        }

        /// <summary>
        /// Word handed from LoadPopupAsychronously to the timer tick; null means the tick should
        /// open a new list.
        /// </summary>
        protected string wordTimerTemp;


        /// <summary>
        /// Fills the list for the word, and when asked tries to complete straight away if the word
        /// already names exactly one entry.
        /// </summary>
        private void LoadPopup(GridExpressionEdit editor, string word, bool confirmImmediatelyIfPossible)
        {
            // Without a kind or an editor there is nothing to load.
            if (CurrentIntellisenseType == IntellisenseType.None)
            {
                return;
            }
            if (editor == null)
            {
                return;
            }

            // Both hooks are released before the list is filled; a new popup hook is attached at
            // the end.
            if (null != hookPopup)
            {
                hookPopup.Dispose();
                hookPopup = null;
            }
            if (null != hookTypeSupport)
            {
                hookTypeSupport.Dispose();
                hookTypeSupport = null;
            }
            // Also switches the list DataSource to the cached list of the current kind, so the
            // index refers to that list.
            int popupSelectedIndex = GetPopupSelectedIndex(word);
            if (confirmImmediatelyIfPossible)
            {
                if (editor.IsPopupOpen)
                {
                    PluginFunctionInfo functionInfo = GetSelectedFunctionInfo();
                    // A word that starts with an operator name followed by an ordinary character,
                    // as ">=a", is split: the operator is confirmed and the rest is typed again
                    // behind it.
                    if (FunctionIsOperator(functionInfo) && word.StartsWith(functionInfo.Name) &&
                        word.Length > functionInfo.Name.Length && !CharacterIsOperatorSymbol(word[functionInfo.Name.Length]))
                    {
                        // With the operator name ">=" and the word ">=a", the remainder is "a".
                        string secondString = word.Substring(functionInfo.Name.Length);

                        //Insert correct value and select operator.
                        ConfirmSelectedPopupValue(true, "");

                        //Insert second function value and select afterwards.
                        int selectionStart = editor.SelectionStart;
                        // The remainder goes in at the cursor after the operator was confirmed,
                        // the cursor moves past it, and a forced intellisense run lets it start a
                        // new word.
                        InsertStringToCurrentExpression(editor, selectionStart, secondString);
                        editor.SelectionStart = selectionStart + secondString.Length;

                        //Update popup and hide.
                        GenerateIntellisensePopup(editor, GetCurrentExpression(editor), true, false);
                        return;
                    }
                }
                // The match is selected before confirming, because ConfirmSelectedPopupValue reads
                // the selected item.
                popupListBox.SelectedIndex = popupSelectedIndex;
                // Compared without brackets, so it can be matched against the bare typed word.
                string stringToUse = GetStringToUse(popupListBox.SelectedItem, false);

                // Completion without the list only happens when the typed word equals the entry
                // and neither neighbour in the sorted list also starts with it.
                if (string.Equals(word, stringToUse, StringComparison.CurrentCultureIgnoreCase))
                {
                    bool showPopup;
                    // Despite its name, showPopup true means the entry is confirmed and the list
                    // closed; for ids the uniqueness comes from FindSignalById, which looks for a
                    // later id of the same module with the same prefix.
                    if (CurrentIntellisenseType == IntellisenseType.SignalIds)
                    {
                        bool atLeastOneItemPossible;
                        int foundIndex;
                        showPopup = FindSignalById(stringToUse, out foundIndex, out atLeastOneItemPossible) != null
                                    && atLeastOneItemPossible;
                    }
                    else
                    {
                        // Neighbours are read from the cached list by index; for the word "abs"
                        // with "abs" and "absolute" next to each other, the next entry also starts
                        // with "abs", so the list stays open.
                        object previoudPopupItem = GetPopupSelectedItem(popupSelectedIndex - 1);
                        object nextPopupItem = GetPopupSelectedItem(popupSelectedIndex + 1);
                        string previoudPopupItemString = GetStringToUse(previoudPopupItem, false);
                        string nextPopupItemString = GetStringToUse(nextPopupItem, false);
                        showPopup = (nextPopupItemString == null
                                     || !nextPopupItemString.StartsWith(stringToUse, StringComparison.InvariantCultureIgnoreCase)) &&
                                    (previoudPopupItemString == null
                                     || !previoudPopupItemString.StartsWith(stringToUse, StringComparison.InvariantCultureIgnoreCase));
                    }
                    if (showPopup)
                    {
                        ConfirmSelectedPopupValue(true, "");
                        ResetIntellisenseFields();
                        HidePopup();
                        return;
                    }
                }
            }

            // Opening scrolls so the match sits one row above the bottom; a match at -1 passes 0
            // and leaves the list at the top.
            if (!editor.IsPopupOpen)
            {
                editor.ShowPopup();
                SetPopupListBoxBottomIndex(popupSelectedIndex + 1);
            }
            // A negative index clears the selection, so no entry is confirmed by a stray Enter.
            if (popupSelectedIndex >= 0)
            {
                popupListBox.SelectedIndex = popupSelectedIndex;
            }
            else
            {
                popupListBox.SelectedIndex = -1;
            }
            //Fixes the popup not closing itself when the mouse-wheel is used.
            bool bOld = PopupHelper.SuppressClosePopupForm;
            PopupHelper.SuppressClosePopupForm = true;
            // Focus goes back to the editor so typing continues in the text box while the list is
            // shown.
            editor.Focus();
            PopupHelper.SuppressClosePopupForm = bOld;
            // The popup hook is only attached when the popup form supports hiding.
            IControlWithHideSupport hideable = PopupControl.FindForm() as IControlWithHideSupport;
            if (null != hideable)
            {
                hookPopup = new HookExpressionEditHideSupport(hideable, HookExpressionMode.Popup);
            }
        }

        /// <summary>
        /// Stores the word for the timer and restarts the 100 ms delay, so only the last word
        /// within the delay is loaded. The popup hook is dropped, while the type-support hook is
        /// created or switched to AsynchrPopupLoading mode.
        /// </summary>
        private void LoadPopupAsychronously(GridExpressionEdit editor, string word)
        {
            asynchrPopupTimer.Stop();
            wordTimerTemp = word;
            asynchrPopupTimer.Start();

            if (null != hookPopup)
            {
                hookPopup.Dispose();
                hookPopup = null;
            }
            if (null == hookTypeSupport)
            {
                hookTypeSupport = new HookExpressionEditHideSupport(editor, HookExpressionMode.AsynchrPopupLoading);
            }
            else
            {
                if (hookTypeSupport.Mode != HookExpressionMode.AsynchrPopupLoading)
                {
                    hookTypeSupport.Mode = HookExpressionMode.AsynchrPopupLoading;
                }
            }
        }

        /// <summary>
        /// Scans left from the cursor for an unclosed '[', '{' or '"' to choose the completion
        /// kind; if none is found, the word left of the cursor is treated as a function prefix.
        /// </summary>
        private bool GetStringForIntellisense(string expression, int selectionStart,
                                              out int textForIntellisenseSelectionStart,
                                              out string textForIntellisense,
                                              out IntellisenseType intellisenseType)
        {
            // Starts from the reset state (start -1, empty word, None), so every false return
            // leaves the fields reset.
            ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
            bool modifySearchArea = true;

            // A closing character met first ends the search for brackets, because the cursor is
            // then outside that signal or placeholder.
            for (int i = selectionStart - 1; i >= 0 && modifySearchArea; i--)
            {
                // Only brackets and quotes stop or decide the scan; other characters are passed
                // over.
                switch (expression[i])
                {
                    // A ']' before any '[' means the cursor is after a closed signal, so the
                    // bracket scan ends.
                    case SignalCloseCharacter:
                        if (inputFilter != null && !inputFilter.SignalsSupported)
                        {
                            ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
                            return false;
                        }
                        modifySearchArea = false;
                        break;
                    case SignalOpenCharacter:
                        // The word starts right after the bracket.
                        textForIntellisenseSelectionStart = i + 1;
                        // The typed text between '[' and the cursor; "[ab" with '[' at 0 and the
                        // cursor at 3 gives 2.
                        int lenght = selectionStart - i - 1;
                        if (lenght >= 0)
                        {
                            textForIntellisense = expression.Substring(i + 1, lenght);
                            // A '[' directly after a quote opens a technostring section, not a
                            // signal.
                            if (!(i - 1 < 0) && expression.Substring(i - 1, 2) == StringCharacter.ToString() + SignalOpenCharacter)
                            {
                                if (inputFilter != null && !inputFilter.TechnoStringsSupported)
                                {
                                    ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
                                    return false;
                                }
                                intellisenseType = IntellisenseType.TechnoSections;
                            }
                            else
                            {
                                if (inputFilter != null && !inputFilter.SignalsSupported)
                                {
                                    ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
                                    return false;
                                }
                                // The kind of signal list depends on what was typed: an id prefix
                                // wins, then a name prefix, then a leading digit picks ids; an
                                // empty text starts with ids.
                                if (lenght > 0)
                                {
                                    // Leaving refresh at its default reloads both signal lists
                                    // from Config each time a signal word is classified, because
                                    // both Exists checks search those lists.
                                    InitConfigurationCacheBasedOnIntellisenseType(IntellisenseType.SignalIds);
                                    // "12" matching an id prefix gives ids, "sp" matching a name
                                    // gives names, and "7x" matching neither gives ids because it
                                    // starts with a digit.
                                    if (ExistsSignalIdStartingWith(textForIntellisense))
                                    {
                                        intellisenseType = IntellisenseType.SignalIds;
                                    }
                                    else if (ExistsSignalNameStartingWith(textForIntellisense))
                                    {
                                        intellisenseType = IntellisenseType.SignalNames;
                                    }
                                    else if (
                                        char.IsNumber(
                                            expression.ToCharArray()[textForIntellisenseSelectionStart]))
                                    {
                                        intellisenseType = IntellisenseType.SignalIds;
                                    }
                                    else
                                    {
                                        intellisenseType = IntellisenseType.SignalNames;
                                    }
                                }
                                else
                                {
                                    // A bare '[' starts with the id list.
                                    intellisenseType = IntellisenseType.SignalIds;
                                }
                            }
                            return true;
                        }
                        break;
                    // A '}' before any '{' means the cursor is after a closed placeholder.
                    case PlaceholderCloseCharacter:
                        if (inputFilter != null && !inputFilter.PlaceholdersSupported)
                        {
                            ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
                            return false;
                        }
                        modifySearchArea = false;
                        break;
                    // The word starts right after '{' and is completed against Placeholders.
                    case PlaceholderOpenCharacter:
                        if (inputFilter != null && !inputFilter.PlaceholdersSupported)
                        {
                            ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
                            return false;
                        }
                        textForIntellisenseSelectionStart = i + 1;
                        int length = selectionStart - i - 1;
                        if (length >= 0)
                        {
                            textForIntellisense = expression.Substring(i + 1, length);
                            intellisenseType = IntellisenseType.Placeholders;
                            return true;
                        }
                        break;
                    // A quote opens either a string or, when followed by '[', a section; sections
                    // were handled by the '[' case.
                    case StringCharacter:
                        if (inputFilter != null && !inputFilter.TechnoStringsSupported)
                        {
                            ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out intellisenseType);
                            return false;
                        }
                        textForIntellisenseSelectionStart = i + 1;
                        int length2 = selectionStart - i - 1;
                        // A quote only opens a string when the count of quotes up to and including
                        // it is odd; an even count means it closes one.
                        if (length2 >= 0 &&
                            Regex.Matches(expression.Substring(0, i + 1), StringCharacter.ToString()).Count % 2 != 0)
                        {
                            // For 'a "x" "b' the last quote before the cursor brings the count to
                            // 3, which is odd, so "b" is completed as a string.
                            textForIntellisense = expression.Substring(i + 1, length2);
                            intellisenseType = IntellisenseType.Strings;
                            return true;
                        }
                        break;
                }
            }

            // Second pass: collects the run of name or operator characters left of the cursor as
            // the function prefix, which may be empty.
            int start = -1;
            // Both kinds start allowed; the first character seen decides which kind the rest of
            // the word may be.
            bool bOperatorSymbolAllowed = true;
            bool bOtherThanOperatorSymbolAllowed = true;
            for (int i = selectionStart - 1; i >= 0; i--)
            {
                char c = expression[i];
                if (IsPossibleCharacterInFunction(c, ref bOperatorSymbolAllowed, ref bOtherThanOperatorSymbolAllowed))
                {
                    start = i;
                    continue;
                }
                break;
            }
            // start is the leftmost character of the run; if none was found, the word is empty.
            if (start >= 0)
            {
                int length2 = selectionStart - start;
                if (length2 >= 0)
                {
                    textForIntellisenseSelectionStart = start;
                    textForIntellisense = expression.Substring(start, length2);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // No function characters before the cursor: the word is empty and starts at the
                // cursor, so all popup functions are offered.
                textForIntellisenseSelectionStart = selectionStart;
                textForIntellisense = string.Empty;
            }
            // Anything outside brackets and strings is completed as a function or operator.
            intellisenseType = IntellisenseType.Functions;
            return true;
        }

        /// <summary>
        /// Names and operator symbols cannot mix in one word: once a letter is seen operator
        /// symbols are refused and the other way round, so "a+" splits into "a" and "+".
        /// </summary>
        private bool IsPossibleCharacterInFunction(char ch,
                                                   ref bool bOperatorSymbolAllowed,
                                                   ref bool bOtherThanOperatorSymbolAllowed)
        {
            // An operator symbol closes the name side of the word; it is accepted only when no
            // name character was seen first.
            if (CharacterIsOperatorSymbol(ch))
            {
                bOtherThanOperatorSymbolAllowed = false;
                return bOperatorSymbolAllowed;
            }
            bOperatorSymbolAllowed = false;
            // Any character that appears in some popup function name is also accepted, so names
            // with characters beyond letters, digits and '_' still match.
            return bOtherThanOperatorSymbolAllowed && (char.IsLetter(ch) || ch == '_' || char.IsNumber(ch)
                || popupFunctions.Any(f => f.Name.Contains(ch)));
        }
        /// <summary>
        /// Uses FindSignalByName, which may also return a recent signal that starts with the text;
        /// null means no name starts with it.
        /// </summary>
        private bool ExistsSignalNameStartingWith(string text)
        {
            int foundIndex;
            return FindSignalByName(text, out foundIndex) != null;
        }

        /// <summary>
        /// Same for ids through FindSignalById, which parses the text as a module and signal
        /// number.
        /// </summary>
        private bool ExistsSignalIdStartingWith(string text)
        {
            int foundIndex;
            return FindSignalById(text, out foundIndex) != null;
        }

        /// <summary>
        /// Requires valid intellisense fields. With an expression present the list is loaded,
        /// synchronously, with a possible instant completion, or through the timer; a null
        /// expression closes the popup.
        /// </summary>
        private void ShowPopupIfPossible(string word,
                                         GridExpressionEdit editor,
                                         bool synchronous)
        {
            if (editor == null)
            {
                return;
            }
            if (!HasValidIntellisenseFields())
            {
                return;
            }
            if (GetCurrentExpression(editor) != null)
            {
                if (!synchronous)
                {
                    LoadPopupAsychronously(editor, word);
                    return;
                }
                LoadPopup(editor, word, synchronous);
            }
            else
            {
                HidePopup();
            }
        }

        /// <summary>
        /// The async timer runs only between a keystroke and the popup showing, so its state tells
        /// whether a popup is pending.
        /// </summary>
        private bool PopupIsAboutToOpen()
        {
            return asynchrPopupTimer.Enabled;
        }

        ///<seealso cref="ToolTipController.CalcSize"/>
        private void popupToolTipController_CalcSize(object sender, ToolTipControllerCalcSizeEventArgs e)
        {
            // Only the width is forced; the height computed by the controller is kept.
            e.Size = new Size(actualPopupTooltipWidth, e.Size.Height);
        }

        /// <summary>
        /// Follows the list: visible shows the hint for the selected entry, hidden removes it.
        /// </summary>
        private void UpdateTooltipHint()
        {
            if (popupListBox.Visible)
            {
                ShowPopupTooltipHint();
            }
            else
            {
                HidePopupTooltipHint();
            }
        }

        private void popupListBox_VisibleChanged(object sender, EventArgs e)
        {
            //Add a runtime notification on maximize/minimize, alt-tab but not on normal drop down visible changed.
            //(also excludes window creation)
            if (popupListBox.FindForm() == null)
            {
                return;
            }
            UpdateTooltipHint();
        }

        /// <summary>
        /// A new selection moves the hint to the new row.
        /// </summary>
        private void popupListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTooltipHint();
        }

        /// <summary>
        /// Shows the signature and description of the selected function beside the popup, on the
        /// side with more screen room, word-wrapped when that room is too narrow.
        /// </summary>
        private void ShowPopupTooltipHint()
        {
            // Without a selected entry there is nothing to describe.
            if (popupListBox.SelectedIndex < 0)
            {
                return;
            }
            // VisibleItems holds only rows in view, each with its bounds inside the list.
            ICollection coll = ((BaseListBoxViewInfo)popupListBox.GetViewInfo()).VisibleItems;
            object selectedItem = popupListBox.SelectedItem;
            Rectangle rect = Rectangle.Empty;
            foreach (BaseListBoxViewInfo.ItemInfo info in coll)
            {
                if (info.Item == selectedItem)
                {
                    rect = info.Bounds;
                    break;
                }
            }
            // An empty bounds means the selected item is scrolled out of view, so the hint is
            // hidden instead of pointing at nothing.
            if (rect == Rectangle.Empty)
            {
                HidePopupTooltipHint();
                return;
            }

            if (PopupControl.FindForm() == null)
            {
                //Is out of screen.
                return;
            }

            string title, description;
            // Only functions produce a title, so every other kind hides the hint.
            GetHintOfSelectedPopupListBoxItem(out title, out description);
            if (!string.IsNullOrEmpty(title))
            {
                BaseListBoxViewInfo viewInfo = (BaseListBoxViewInfo)popupListBox.GetViewInfo();
                // The hint's top edge lines up with the selected row, converted to screen
                // coordinates.
                Point popupListBoxTooltipLocation = new Point(0, rect.Y);
                Point screenLocation = popupListBox.PointToScreen(popupListBoxTooltipLocation);
                // The hint starts at the right edge of the popup form.
                int x = GetLocationXForPopupTooltipHint();
                Point showToolTipLocation = new Point(x, screenLocation.Y);

                //Show tooltip.
                ToolTipControllerShowEventArgs args = new ToolTipControllerShowEventArgsBoldTitleSupport();
                args.ToolTipLocation = ToolTipLocation.Fixed;
                //if window gets deactivated with alt-tab, then keep tooltip hidden instead of
                args.AutoHide = false;
                args.ToolTip = description;
                args.Title = title;
                args.ToolTipType = ToolTipType.Standard;

                // Width needed to show the text unwrapped.
                int width = GetPopupTooltipExpectedWidth(description, title);
                bool bTooltipsRight;
                int spaceLeft;
                // The left edge is taken as x minus the container width, which stands for the
                // popup form's left side when choosing a side.
                GetTooltipInformation(Screen.FromControl(popupListBox), x,
                                      x - PopupControl.Width, width, out bTooltipsRight, out spaceLeft);
                // Each line is measured with the tooltip font, bold for the title, and broken
                // before it would reach the available width.
                if (spaceLeft < width)
                {
                    //Add wordwrap
                    Predicate<string> fitTextInLineDescription = s => TextRenderer.MeasureText(s, toolTipControllerPopup.Appearance.Font).Width < spaceLeft;
                    string descriptionWithNewLines = description.WordWrap(fitTextInLineDescription, false);
                    args.ToolTip = descriptionWithNewLines;

                    Predicate<string> fitTExtInLineTitle = s => TextRenderer.MeasureText(s, new Font(toolTipControllerPopup.Appearance.Font, FontStyle.Bold)).Width < spaceLeft;
                    string titleWithNewLines = title.WordWrap(fitTExtInLineTitle, false);
                    args.Title = titleWithNewLines;
                }
                // The CalcSize handler reads this width, so it must be set before ShowHint.
                actualPopupTooltipWidth = Math.Min(width, spaceLeft);
                if (!bTooltipsRight)
                {
                    // On the left side the hint is shifted by its own width plus the popup form
                    // width, because x was taken at the popup's right edge.
                    showToolTipLocation.X -= actualPopupTooltipWidth + PopupControl.FindForm().Width;
                }

                toolTipControllerPopup.ShowHint((ToolTipControllerShowEventArgs)args, showToolTipLocation);
                return;
            }
            HidePopupTooltipHint();
        }

        /// <summary>
        /// Right edge of the form that hosts the popup; callers check beforehand that the form
        /// exists.
        /// </summary>
        private int GetLocationXForPopupTooltipHint()
        {
            return PopupControl.FindForm().Right;
        }

        /// <summary>
        /// The wider of the measured description and bold title plus 5 px; a 240 px description and
        /// 260 px title give 265.
        /// </summary>
        private int GetPopupTooltipExpectedWidth(string description, string title)
        {
            return 5 +
                   //Max of both string in the drawing algorithm.
                   Math.Max(
                       TextRenderer.MeasureText(description, toolTipControllerPopup.Appearance.Font).Width,
                       TextRenderer.MeasureText(title, new Font(toolTipControllerPopup.Appearance.Font, FontStyle.Bold)).Width);
        }

        /// <summary>
        /// Picks the side with more room; on a tie the tooltip goes left.
        /// </summary>
        private static void GetTooltipInformation(Screen screen, int xRight, int xLeft, int requiredWidth, out bool tooltipRight, out int availableWidth)
        {
            // With screen bounds 0 to 1920, xLeft 500 and xRight 924, the left has 500 px and the
            // right 996 px, so the tooltip goes right with 996 available.
            int spaceLeft = xLeft - screen.Bounds.Left;
            int spaceRight = screen.Bounds.Right - xRight;
            tooltipRight = spaceLeft < spaceRight;
            if (tooltipRight)
            {
                availableWidth = spaceRight;
            }
            else
            {
                availableWidth = spaceLeft;
            }
        }

        //When scrolling with the mouse, need to check if the tooltip should appear / or disappear based on the new bounds.
        private void popupTooltipScrollTimer_Tick(object sender, EventArgs e)
        {
            // Does nothing while no editor exists or the popup is closed.
            if (CurrentEditor == null || !CurrentEditor.IsPopupOpen)
            {
                return;
            }
            int topIndex = popupListBox.TopIndex;
            int bottomIndex = GetBottomIndex();
            // Only a change of the visible range since the last tick re-places the hint, so the
            // 100 ms poll does not re-show it every time.
            if (topIndex != oldTopIndex || bottomIndex != oldBottomIndex)
            {
                oldTopIndex = topIndex;
                oldBottomIndex = bottomIndex;
                ShowPopupTooltipHint();
            }
        }

        /// <summary>
        /// A null function gives an empty title and description, which ShowPopupTooltipHint treats
        /// as no hint.
        /// </summary>
        private static void GetHintOfFunctionInfo(PluginFunctionInfo functionInfo, out string title, out string description)
        {
            title = functionInfo?.Prototype ?? "";
            description = functionInfo?.Description ?? "";
        }

        /// <summary>
        /// Only function entries have a hint; other kinds return empty strings.
        /// </summary>
        private void GetHintOfSelectedPopupListBoxItem(out string title, out string description)
        {
            title = string.Empty;
            description = string.Empty;

            if (CurrentIntellisenseType == IntellisenseType.Functions)
            {
                GetHintOfFunctionInfo(GetSelectedFunctionInfo(), out title, out description);
            }
        }

        private void HidePopupTooltipHint()
        {
            //Make sure the popup gets updated by ignoring all sub asynchronous updates.
            asynchrPopupTimer.Stop();
            // Only the function hint is hidden; the signature tooltip has its own controller.
            toolTipControllerPopup.HideHint();
        }

        /// <summary>
        /// With the flag set, the tooltip stays while the editor keeps its screen position, so only
        /// a moved or scrolled cell hides it. Hiding clears both stored points, which makes
        /// TypeSupportTooltipIsShown false, and releases the type-support hook.
        /// </summary>
        public void HideTypeSupportTooltipHint(bool onlyHideIfEditorScreenLocationMoved = false)
        {
            if (!onlyHideIfEditorScreenLocationMoved || GetCurrentScreenEditorLocation() != editorLocationForTooltipTypeSupport)
            {
                currentTooltipTypeSupportPosition = Point.Empty;
                editorLocationForTooltipTypeSupport = Point.Empty;
                toolTipControllerTypeSupport.HideHint();
                if (null != hookTypeSupport)
                {
                    hookTypeSupport.Dispose();
                    hookTypeSupport = null;
                }
            }
        }

        /// <summary>
        /// Works on CurrentEditor; a null expression hides the tooltip instead.
        /// </summary>
        public void ShowTypeSupportTooltipHint()
        {
            if (CurrentEditor != null)
            {
                if (GetCurrentExpression(CurrentEditor) != null)
                {
                    ShowTypeSupportTooltipHint(CurrentEditor, GetCurrentExpression(CurrentEditor));
                }
                else
                {
                    HideTypeSupportTooltipHint(false);
                }
            }
        }

        /// <summary>
        /// Shows the signature of the function around the cursor below the cell, or above it when
        /// it would leave the screen or when top placement was asked for.
        /// </summary>
        private void ShowTypeSupportTooltipHint(GridExpressionEdit editor, string expression)
        {
            // No signature tooltip while the list is open or pending, so the two tooltips do not
            // overlap, and none for a hidden editor.
            if (editor.IsPopupOpen || PopupIsAboutToOpen() || !editor.Visible)
            {
                return;
            }
            // The editor decides whether its active form allows the tooltip.
            if(!editor.CheckActiveFormForTypeSupport())
            {
                return;
            }
            
            // False means no function was found around the cursor, so any shown tooltip is
            // removed.
            if (!CalculateTypeSupportTooltip(expression, editor.SelectionStart,
                                        out var tooltipTitle, out var tooltipDescription,
                                        out var boldStart, out var boldEndExclusive,
                                        out var functionStartIndex))
            {
                HideTypeSupportTooltipHint();
                return;
            }

            Point tooltipPosition;
            // The position depends on the start of the function name and on the measured tooltip
            // height.
            CalculateTypeSupportTooltipPosition(editor, out tooltipPosition, tooltipTitle, tooltipDescription, functionStartIndex);
            
            // Title and description must both be present; otherwise the hint stays as it was and
            // only the hide hook is renewed.
            if (tooltipTitle.Length > 0 && tooltipDescription.Length > 0)
            {
                GetTypeSupportTooltipArgs(
                    tooltipDescription, tooltipTitle,
                    boldStart, boldEndExclusive
                );
                ToolTipControllerShowEventArgsBoldTitleSupport args = GetTypeSupportTooltipArgs(
                    tooltipDescription, tooltipTitle,
                    boldStart, boldEndExclusive
                );

                // The stored positions make TypeSupportTooltipIsShown true and let
                // HideTypeSupportTooltipHint detect a moved editor.
                toolTipControllerTypeSupport.ShowHint((ToolTipControllerShowEventArgs)args, tooltipPosition);
                currentTooltipTypeSupportPosition = tooltipPosition;
                editorLocationForTooltipTypeSupport = GetCurrentScreenEditorLocation();
            }

            // The hook is renewed even when no new tooltip was shown.
            if (null != hookTypeSupport)
            {
                hookTypeSupport.Dispose();
            }
            hookTypeSupport = new HookExpressionEditHideSupport(editor, HookExpressionMode.TypeSupport);
        }

        /// <summary>
        /// Relies on the position being reset to Point.Empty whenever the tooltip is hidden.
        /// </summary>
        public bool TypeSupportTooltipIsShown()
        {
            return currentTooltipTypeSupportPosition != Point.Empty;
        }

        /// <summary>
        /// Builds fixed-location args that do not hide on their own; AddTitleBoldRegion takes a
        /// start and a length, so the -1 and -1 used when measuring give a length of 0.
        /// </summary>
        private static ToolTipControllerShowEventArgsBoldTitleSupport GetTypeSupportTooltipArgs(
                string description, string title, int boldStart, int boldEndExclusive)
        {
            ToolTipControllerShowEventArgsBoldTitleSupport args = new ToolTipControllerShowEventArgsBoldTitleSupport
            {
                ToolTipLocation = ToolTipLocation.Fixed,
                AutoHide = false,
                ToolTip = description,
                Title = title,
                ToolTipType = ToolTipType.Standard
            };
            args.AddTitleBoldRegion(boldStart, boldEndExclusive - boldStart);
            return args;
        }

        private void CalculateTypeSupportTooltipPosition(GridExpressionEdit editor, out Point tooltipPosition,
            string title, string description, int functionStartIndex)
        {
            // Cell bounds come from the editor; the tooltip goes below the cell unless that would
            // leave the screen.
            Rectangle rectOfCurrentEditor = editor.GetCellBoundsForTypeSupport();
            int expectedHeight = GetTypeSupportTooltipExpectedHeight(description, title);
            // The tooltip x follows the start of the function name, not the cursor, so it stays
            // put while arguments are typed.
            int xCursorInControl = editor.GetTextBox().PosFromChar(functionStartIndex).X;
            // The name start is converted from text-box to screen coordinates.
            int xCursorInScreen = editor.GetTextBox().PointToScreen(new Point(xCursorInControl, 0)).X;
            // With a cell bottom of 700, a tooltip height of 60 and a screen bottom of 740, the
            // end 760 exceeds 740, so the tooltip moves to the cell top minus 60.
            int yStartOfCurrentEditor = rectOfCurrentEditor.Bottom;
            int yEndOfTooltipLocation = yStartOfCurrentEditor + expectedHeight;
            int yOfBottomOfScreen = Screen.FromControl(editor).Bounds.Bottom;
            if (yEndOfTooltipLocation > yOfBottomOfScreen || showTypeSupportAtTheTop)
            {
                yStartOfCurrentEditor = rectOfCurrentEditor.Top - expectedHeight;
            }
            tooltipPosition = new Point(xCursorInScreen, yStartOfCurrentEditor);
        }

        /// <summary>
        /// Parameters are passed on in swapped order, matching the swapped call site, so
        /// description is the body and title the bold title.
        /// </summary>
        private int GetTypeSupportTooltipExpectedHeight(string title, string description)
        {
            ToolTipControllerShowEventArgsBoldTitleSupport args =
                GetTypeSupportTooltipArgs(
                    title, description, -1, -1
                );
            // The height is measured with the same args as the real tooltip, without a bold
            // region.
            return toolTipControllerTypeSupport.CalculateHeight(args);
        }

        /// <summary>
        /// Starts with the cursor as both the scan point and the original cursor, so the argument
        /// count runs to the real cursor.
        /// </summary>
        private bool CalculateTypeSupportTooltip(string expression, int cursorPosition,
                                                 out string title, out string description,
                                                 out int boldStart, out int boldEndExclusive,
                                                 out int functionStartIndex)
        {
            return CalculateTypeSupportTooltip(expression, cursorPosition, cursorPosition, out title, out description,
                out boldStart, out boldEndExclusive, out functionStartIndex);
        }

        /// <summary>
        /// Walks outward from the cursor to find the function name under or before it; when the
        /// cursor sits inside argument brackets it recurses from the nearest unmatched '(' while
        /// keeping the original cursor position for the argument count.
        /// </summary>
        private bool CalculateTypeSupportTooltip(string expression, int cursorPosition, int cursorPositionOriginal,
                                                 out string title, out string description,
                                                 out int boldStart, out int boldEndExclusive,
                                                 out int functionStartIndex)
        {
            title = string.Empty;
            description = string.Empty;
            boldStart = -1;
            boldEndExclusive = -1;
            functionStartIndex = -1;
            // A cursor past the end returns false with all outputs reset.
            if (cursorPosition > expression.Length)
            {
                return false;
            }
            // Both scans share the operator and name flags, so the word around the cursor cannot
            // mix symbols and letters across the cursor.
            int spacesBeforeFunction = 0;
            bool bOperatorSymbolAllowed = true;
            bool bOtherThanOperatorSymbolAllowed = true;

            string textAfterCursor = string.Empty;
            int indexAfterCursor;
            // Collects the rest of the name to the right, so the cursor in the middle of "ab|s"
            // still yields "abs".
            for (indexAfterCursor = cursorPosition; indexAfterCursor < expression.Length; indexAfterCursor++)
            {
                char ch = expression[indexAfterCursor];
                if (!IsPossibleCharacterInFunction(ch, ref bOperatorSymbolAllowed, ref bOtherThanOperatorSymbolAllowed))
                {
                    break;
                }
                textAfterCursor = textAfterCursor + ch;
            }

            string textBeforeCursor = string.Empty;
            int indexBeforeCursor;
            for (indexBeforeCursor = cursorPosition - 1; indexBeforeCursor >= 0; indexBeforeCursor--)
            {
                char ch = expression[indexBeforeCursor];
                // Spaces directly before the cursor are skipped and counted so that "f (" still
                // finds f and the tooltip starts at the name, not at the spaces.
                if (ch == ' ' && string.IsNullOrEmpty(textBeforeCursor))
                {
                    spacesBeforeFunction++;
                    continue;
                }
                if (!IsPossibleCharacterInFunction(ch, ref bOperatorSymbolAllowed, ref bOtherThanOperatorSymbolAllowed))
                {
                    break;
                }
                textBeforeCursor = ch + textBeforeCursor;
            }

            // The whole word around the cursor, without the skipped spaces.
            string text = textBeforeCursor + textAfterCursor;
            int index = -1;
            // The lookup uses functions, which include hidden ones, so their signatures are shown
            // even though they are not listed.
            var functionInfoObject = string.IsNullOrEmpty(text) ? null : FindFunctionInfoByName(text, functions, out index);
            //The following line makes sure that operators don't accept partial entries.
            //When something differs from the original name, we should not apply any function.
            if (functionInfoObject != null && !string.Equals(GetStringToUse(functions[index], false), text, StringComparison.CurrentCultureIgnoreCase))
            {
                functionInfoObject = null;
            }

            //Hide the function type support if a string or signal was encountered beforehand.
            for (int i = cursorPosition - textBeforeCursor.Length - 1; i >= 0; i--)
            {
                // The backward scan stops at the first bracket or comma; a quote or single quote
                // met before one means the name sits in a string or argument example, so no
                // function is shown.
                if (expression[i] == FunctionArgumentsCloseCharacter ||
                    expression[i] == FunctionArgumentsOpenCharacter ||
                    expression[i] == FunctionArgumentsSeparator)
                {
                    break;
                }
                else if (expression[i] == ArgumentExampleCharacter || expression[i] == StringCharacter)
                {
                    functionInfoObject = null;
                    break;
                }
            }
            // An empty name before the cursor means the cursor is inside arguments, so the
            // enclosing open bracket decides which function is shown.
            if (functionInfoObject == null || textBeforeCursor.Length == 0)
            {
                //Function close closer to the cursor has precedence when opening a bracket again.
                int openBracketPosition = -1;
                // Depth of ')' met while scanning back; a '(' only counts as the enclosing call
                // when the depth is 0.
                int closedBracketsCount = 0;
                // Close brackets met while scanning backwards are counted so that nested calls
                // such as "f(g(1), |" resolve to f and not g.
                for (int i = cursorPosition - textBeforeCursor.Length - 1; i >= 0; i--)
                {
                    if (expression[i] == FunctionArgumentsCloseCharacter)
                    {
                        closedBracketsCount++;
                        continue;
                    }
                    if (expression[i] == FunctionArgumentsOpenCharacter)
                    {
                        if (closedBracketsCount == 0)
                        {
                            // In "max(a, b|" the '(' at index 3 is found, and the call repeats
                            // from there, where "max" lies directly before the bracket.
                            openBracketPosition = i;
                            break;
                        }
                        closedBracketsCount--;
                    }
                }
                // Only an open bracket at index 1 or later is followed, because index 0 leaves no
                // room for a function name in front of it.
                return openBracketPosition > 0 && CalculateTypeSupportTooltip(expression, openBracketPosition, cursorPosition, out title, out description, out boldStart, out boldEndExclusive, out functionStartIndex);
            }
            // Title is the prototype, description the function text.
            GetHintOfFunctionInfo(functionInfoObject as PluginFunctionInfo, out title, out description);
            // Index of the last name character; for "abs(x" reached through the '(' at 3, this is
            // 3 + 0 - 1 = 2.
            int functionNameEndIndexInclusive = cursorPosition + textAfterCursor.Length - 1;
            // Example: "  abs" with the cursor at 7, name length 3 before the cursor and 2 spaces
            // gives 7 - 3 - 2 = 2.
            functionStartIndex = cursorPosition - textBeforeCursor.Length - spacesBeforeFunction;
            // Arguments are counted up to the original cursor, not up to the bracket the recursion
            // started from.
            int currentArgumentIndex = CalculateCurrentArgumentIndex(expression,
                cursorPositionOriginal, functionNameEndIndexInclusive);
            // A non-negative index bolds that argument in the prototype; otherwise the name is
            // bolded only when the original cursor is inside it or right after it.
            if (currentArgumentIndex >= 0)
            {
                CalculateTextIndicesOfArgument(title, currentArgumentIndex, out boldStart, out boldEndExclusive);
            }
            else if (cursorPositionOriginal > functionStartIndex
                     && cursorPositionOriginal <= functionStartIndex + text.Length)
            {
                CalculateTextIndicesOfFunctionName(title, out boldStart, out boldEndExclusive);
            }

            return true;
        }

        /// <summary>
        ///  Compute where the function name will be based on <see cref="GetHintOfFunctionInfo"/>.
        /// </summary>
        /// <param name="titleOfFunction">example: Copy( from : Any, startIndex : int = 0, count : int = -1)
        /// </param>
        /// <param name="startIndex">index to start with highlighting the function name.
        /// -1 if it cannot be computed.
        /// </param>
        /// <param name="endIndexExclusive">index in titleOfFunction to stop highlighting the function name at.
        /// -1 if it cannot be computed.
        /// </param>
        private static void CalculateTextIndicesOfFunctionName(string titleOfFunction,
            out int startIndex, out int endIndexExclusive)
        {
            //functionName is between index 0 (inc) and the '('.
            startIndex = -1;
            endIndexExclusive = -1;
            int indexOfFirstOpenBracket = titleOfFunction.IndexOf('(');
            // A prototype without '(' leaves both at -1 and so no bold region; for "Copy( from :
            // Any, ..." the '(' is at 4, so "Copy" is bolded from 0 up to 4.
            if (indexOfFirstOpenBracket >= 0)
            {
                startIndex = 0;
                endIndexExclusive = indexOfFirstOpenBracket;
            }
        }

        /// <summary>
        /// Calculates start and end indices based on:
        /// The function information is the format like PluginFunctionInfo.Prototype
        /// eg: Copy( from : Any, startIndex : int = 0, count : int = -1) : Any
        /// and the following arguments:
        /// <paramref name="titleOfFunction"/>
        /// <paramref name="functionArgumentIndex"/>
        /// </summary>
        private static void CalculateTextIndicesOfArgument(
            string titleOfFunction, int functionArgumentIndex, out int startIndex, out int endIndexExclusive)
        {
            startIndex = -1;
            endIndexExclusive = -1;
            // Only the first '(' of the prototype counts, so brackets in default values do not
            // move the start.
            int indexOfFirstOpenBracket = titleOfFunction.IndexOf(FunctionArgumentsOpenCharacter);
            if (functionArgumentIndex < 0)
            {
                return;
            }
            if (indexOfFirstOpenBracket < 0)
            {
                return;
            }
            //startIndex (inc) is after the first open bracket that is not an argument of the function
            //and is after the comma or open bracket of the previous argument of the function of interest
            //endExclusive is at the comma (another argument starts there) or at the close bracket.
            int argumentIndex = 0;
            // Commas are counted from just after the first '(' of the prototype; the argument ends
            // at the next comma or ')', whichever comes first.
            for (int i = indexOfFirstOpenBracket + 1; i < titleOfFunction.Length; i++)
            {
                // The count is tested before the character, so the start is the position right
                // after the matching comma, or right after '(' for argument 0.
                if (argumentIndex == functionArgumentIndex)
                {
                    startIndex = i;

                    //Find end index.
                    int indexOfNextComma = titleOfFunction.IndexOf(FunctionArgumentsSeparator, startIndex);
                    // For "Copy( from : Any, startIndex : int = 0, count : int = -1)" and argument
                    // 1, the ',' at 16 raises the count, the start is 17 and the next ',' at 38
                    // ends it; argument 0 runs from 5 to 16.
                    int indexOfNextClosingBracket = titleOfFunction.IndexOf(FunctionArgumentsCloseCharacter, startIndex);
                    if (indexOfNextComma >= 0 && indexOfNextClosingBracket >= 0)
                    {
                        endIndexExclusive = Math.Min(indexOfNextComma, indexOfNextClosingBracket);
                    }
                    else if (indexOfNextComma >= 0)
                    {
                        endIndexExclusive = indexOfNextComma;
                    }
                    else
                    {
                        endIndexExclusive = indexOfNextClosingBracket;
                    }
                    // A missing end leaves -1, and this check turns that into "no highlight"
                    // instead of a negative-length bold region.
                    if (endIndexExclusive < 1)
                    {
                        //force it to be invalid and exit the loop.
                        startIndex = -1;
                        endIndexExclusive = -1;
                        return;
                    }

                    break;
                }
                // Commas in the prototype separate arguments; the loop stops as soon as the wanted
                // argument is found.
                if (titleOfFunction[i] == FunctionArgumentsSeparator)
                {
                    argumentIndex++;
                }
            }
        }

        /// <summary>
        /// Determine the argument number being typed after the function <paramref name="functionNameEndIndexInclusive"/>.
        /// The first argument number is 0.
        /// Returns -1 if the cursor is in the function name.
        /// </summary>
        private static int CalculateCurrentArgumentIndex(string expression, int cursorPosition,
                                                         int functionNameEndIndexInclusive)
        {
            //Need 1 open bracket and at least 1 character (identifier or operator).
            if (functionNameEndIndexInclusive + 2 > cursorPosition)
            {
                // With the name ending at 2 in "abs(", a cursor of 4, right after the bracket, is
                // the smallest that counts as argument 0.
                return -1;
            }
            // Returns -1 unless a '(' directly follows the name end, which keeps the name-bolding
            // branch for a cursor inside the name.
            if (functionNameEndIndexInclusive >= expression.Length - 1
                || expression[functionNameEndIndexInclusive + 1] != FunctionArgumentsOpenCharacter)
            {
                return -1;
            }

            int commaCount = 0;
            // Holds the part currently being skipped; null means commas count.
            EscapePart escapePart = null;
            // Nested brackets, signals, placeholders and strings are skipped as a whole so commas
            // inside them do not count; "f(g(1,2), |" gives argument index 1.
            for (int i = functionNameEndIndexInclusive + 2; i < expression.Length && i < cursorPosition; i++)
            {
                char ch = expression[i];
                // SkipCount tracks nesting of the same bracket kind; a quote has no open
                // character, so the first following quote ends it.
                if (escapePart != null)
                {
                    // A matching close lowers the depth, and leaving depth 0 ends the skip.
                    if (ch == escapePart.CloseCharacter)
                    {
                        escapePart.SkipCount--;
                        if (escapePart.SkipCount == 0)
                        {
                            escapePart = null;
                        }
                    }
                    else if (ch == escapePart.OpenCharacter)
                    {
                        escapePart.SkipCount++;
                    }
                    continue;
                }
                switch (ch)
                {
                    //quotes and {} are needed to also escape { in code vs technostrings.
                    case '(':
                        // The depth starts at 1 because the opening character was just read.
                        escapePart = new EscapePart('(', ')');
                        continue;
                    case '[':
                        escapePart = new EscapePart('[', ']');
                        continue;
                    case '{':
                        escapePart = new EscapePart('{', '}');
                        continue;
                    case '\"':
                        escapePart = new EscapePart('\"');
                        continue;
                    // Only commas outside every skipped part reach this branch.
                    case ',':
                        commaCount++;
                        break;
                }
            }
            // The result is the number of top-level commas before the cursor, which is the
            // zero-based argument index.
            return commaCount;
        }

        /// <summary>
        /// Reads the non-public "toolWindow" field of the DevExpress ToolTipController through
        /// reflection; if the field does not exist the result is null, and the cast expects the
        /// field to hold a ToolTipControllerBaseWindow.
        /// </summary>
        public Control GetTypeSupportTooltipWindow()
        {
            FieldInfo fieldInfo = typeof(ToolTipController).GetField("toolWindow", BindingFlags.Instance | BindingFlags.NonPublic);
            return (ToolTipControllerBaseWindow)fieldInfo?.GetValue(toolTipControllerTypeSupport);
        }

        /// <summary>
        /// The interval is set after Start; since Timer.Interval restarts a running timer, the full
        /// swallow time still applies.
        /// </summary>
        private void SwallowFunctionOpenCharacter(int millisecondsToSwallow)
        {
            swallowTimer.Start();
            swallowTimer.Interval = millisecondsToSwallow;
            swallowFunctionOpenCharacter = true;
        }

        /// <summary>
        /// Used for zero-argument functions, where the cursor ends after the inserted "()", so a
        /// typed ')' would also repeat it.
        /// </summary>
        private void SwallowFunctionOpenAndCloseCharacter(int millisecondsToSwallow)
        {
            SwallowFunctionOpenCharacter(millisecondsToSwallow);
            swallowFunctionCloseCharacter = true;
        }

        /// <summary>
        /// Used after an operator, which is inserted with a trailing space.
        /// </summary>
        private void SwallowOperatorFunctionSpaceCharacter(int millisecondsToSwallow)
        {
            swallowTimer.Start();
            swallowTimer.Interval = millisecondsToSwallow;
            swallowOperatorFunctionSpaceCharacter = true;
        }

        /// <summary>
        /// The swallow window ends after a single tick, so a typed bracket or space is only ignored
        /// within about 400 ms of a completion.
        /// </summary>
        private void SwallowFunctionCharacters_tick(object sender, EventArgs args)
        {
            swallowTimer.Stop();
            swallowFunctionOpenCharacter = false;
            swallowFunctionCloseCharacter = false;
            swallowOperatorFunctionSpaceCharacter = false;
        }

        #endregion

        /// <summary>
        /// The edit value is either a plain string or an ExpressionInfo; anything else, or no
        /// value, yields null.
        /// </summary>
        private static string GetCurrentExpression(GridExpressionEdit editor)
        {
            var expressionValue = editor.EditValue;
            if (expressionValue == null)
            {
                return null;
            }
            return GetCurrentExpression(expressionValue);
        }

        /// <summary>
        /// An ExpressionInfo yields its Expression text; other types give null.
        /// </summary>
        private static string GetCurrentExpression(object editValue)
        {
            if (editValue is string st)
            {
                return st;
            }
            return (editValue as ExpressionInfo)?.Expression;
        }

        /// <summary>
        /// A string value is replaced through EditValue; an ExpressionInfo is changed in place,
        /// without assigning EditValue.
        /// </summary>
        private static void InsertStringToCurrentExpression(GridExpressionEdit editor, int position, string s)
        {
            object editValue = editor.EditValue;
            if (editValue is string st)
            {
                editor.EditValue = st.Insert(position, s);
                return;
            }
            if (editValue is ExpressionInfo info)
            {
                info.Expression = info.Expression.Insert(position, s);
            }
        }

        /// <summary>
        /// Any button click ends completion and closes the list.
        /// </summary>
        private void RepositoryItemExpressionEdit_ButtonClick(object sender,
                                                              ButtonPressedEventArgs e)
        {
            ResetIntellisenseFields();
            HidePopup();
        }

        /// <summary>
        /// When the list closes its function hint goes, and the signature tooltip is shown for the
        /// cursor again.
        /// </summary>
        private void RepositoryItemExpressionEdit_CloseUp(object sender, CloseUpEventArgs e)
        {
            HidePopupTooltipHint();
            ShowTypeSupportTooltipHint();
        }

        private void popupListBox_MouseWheel(object sender, MouseEventArgs e)
        {
            // Delta is 120 per wheel notch, so one notch up with 3 scroll lines gives 120 / 120 ×
            // 3 = 3; integer division turns a smaller delta into 0.
            int scrollDelta = e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
            int newSelectedIndex = popupListBox.SelectedIndex - scrollDelta;
            if (e.Delta > 0)
            {
                // Up moves the selection back and stops at 0; down stops at the last row.
                popupListBox.SelectedIndex = Math.Max(0, newSelectedIndex);
            }
            else if (e.Delta < 0)
            {
                popupListBox.SelectedIndex = Math.Min(GetNumberOfItemsInPopupListBox() - 1, newSelectedIndex);
            }
        }

        /// <summary>
        /// Every completion step checks this: a kind other than None, a known word start, a saved
        /// cursor and a non-null word.
        /// </summary>
        private bool HasValidIntellisenseFields()
        {
            return CurrentIntellisenseType != IntellisenseType.None && textForIntellisenseSelectionStart >= 0
                   && selectionStartWhenCallingIntellisense >= 0 && textForIntellisense != null;
        }

        /// <summary>
        /// The reset state is -1, an empty word and None, which HasValidIntellisenseFields rejects
        /// through the -1.
        /// </summary>
        private static void ResetIntellisenseFields(out int textForIntellisenseSelectionStart, out string textForIntellisense, out IntellisenseType intellisenseType)
        {
            textForIntellisenseSelectionStart = -1;
            textForIntellisense = "";
            intellisenseType = IntellisenseType.None;
        }

        /// <summary>
        /// Does not touch the saved cursor and does not close the popup.
        /// </summary>
        public void ResetIntellisenseFields()
        {
            ResetIntellisenseFields(out textForIntellisenseSelectionStart, out textForIntellisense, out CurrentIntellisenseType);
        }

        private void SetPopupListBoxBottomIndex(int index)
        {
            ICollection coll = ((BaseListBoxViewInfo)popupListBox.GetViewInfo()).VisibleItems;
            int maximum = GetNumberOfItemsInPopupListBox() - 1;

            // With the selected row at 20, the call passes 21 and with 14 visible rows TopIndex
            // becomes 21 - 14 + 1 = 8, so rows 8 to 21 show and the selection is second from the
            // bottom.
            popupListBox.TopIndex = Math.Max(0, Math.Min(maximum, index - coll.Count + 1));
        }

        private int GetBottomIndex()
        {
            ICollection coll = ((BaseListBoxViewInfo)popupListBox.GetViewInfo()).VisibleItems;
            // Top row plus visible rows minus one; a top of 8 with 14 visible gives 21.
            return popupListBox.TopIndex + coll.Count - 1;
        }

        private int GetListBoxPageUpDownDelta()
        {
            // A page moves by the visible rows minus one, so one row stays in view across the
            // move.
            return ((BaseListBoxViewInfo)popupListBox.GetViewInfo()).VisibleItems.Count - 1;
        }

        /// <summary>
        /// Point.Empty without an editor; HideTypeSupportTooltipHint compares the value to see
        /// whether the editor moved.
        /// </summary>
        private Point GetCurrentScreenEditorLocation()
        {
            return currentEditor == null ? Point.Empty : CurrentEditor.PointToScreen(CurrentEditor.Location);
        }

        #region Special name getters for different types

        /// <summary>
        /// Anything that is not a PlaceholderDefinition gives an empty name.
        /// </summary>
        internal static string GetPlaceholderName(object placeholder)
        {
            PlaceholderDefinition def = placeholder as PlaceholderDefinition;
            if (def != null)
            {
                return def.PlaceholderString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Same for the comment; non-placeholders give an empty string.
        /// </summary>
        internal static string GetPlaceholderComment(object placeholder)
        {
            PlaceholderDefinition def = placeholder as PlaceholderDefinition;
            if (def != null)
            {
                return def.Comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// Null or non-function items give an empty name, which StartsWith only matches against
        /// empty text.
        /// </summary>
        internal static string GetFunctionName(object functionInfo)
        {
            PluginFunctionInfo info = functionInfo as PluginFunctionInfo;
            return info?.Name ?? string.Empty;
        }

        //functions that always have zero arguments, like SignalNames()
        private static bool FunctionHasAlwaysZeroArguments(object functionInfo)
        {
            // A null info gives a null count, and comparing it with 0 yields false.
            PluginFunctionInfo info = functionInfo as PluginFunctionInfo;
            return info?.MaxArguments == 0;
        }

        //functions that are operators
        private static bool FunctionIsOperator(object functionInfo)
        {
            // Only FunctionInfo objects contained in FunctionTable.Operators count as operators.
            FunctionInfo info = functionInfo as FunctionInfo;
            return info != null && FunctionTable.Operators.Contains(info);
        }

        //Characters that are used in operators but not inside a name of a function.
        private bool CharacterIsOperatorSymbol(char c)
        {
            // Only non-letter characters taken from operator names count, so letters of word
            // operators stay part of ordinary names.
            return FunctionTable.Operators.Any(x => x.Name.Contains(c) && !char.IsLetter(c));
        }

        #endregion

        #region events

        /// <summary>
        /// A click confirms the clicked entry just like Enter.
        /// </summary>
        private void popupListBox_Click(object sender, EventArgs e)
        {
            ConfirmSelectedPopupValue(true, "");
        }

        /// <summary>
        /// Returns the string that was used.
        /// </summary>
        /// <param name="additionalStringToUse"></param>
        /// <param name="changeEditValue"></param>
        private string ConfirmSelectedPopupValue(bool changeEditValue, string additionalStringToUse = "")
        {
            string returnValue = string.Empty;
            if (CurrentEditor == null)
            {
                return returnValue;
            }

            // Length typed since the word start; a negative value means the cursor moved before
            // it, and nothing is recorded as recent then.
            int currentSelectedLenght = CurrentEditor.SelectionStart - textForIntellisenseSelectionStart;
            if (CurrentIntellisenseType == IntellisenseType.SignalNames ||
                CurrentIntellisenseType == IntellisenseType.SignalIds)
            {
                // Signals are confirmed as id or name, whichever list is shown.
                ISignal signal = popupListBox.SelectedItem as ISignal;
                if (signal != null)
                {
                    if (currentSelectedLenght >= 0)
                    {
                        AddToLastSelectedSignals(GetCurrentExpression(CurrentEditor).Substring(textForIntellisenseSelectionStart,
                                                                      currentSelectedLenght), signal);
                    }
                    string value = GetStringToUse(signal, false);
                    // "[sp" with a signal named "speed" selected in the name list becomes
                    // "[speed]" and the cursor goes after ']'.
                    returnValue = UseValueInExpression(value, changeEditValue, true,
                        GetOpenOrCloseCharacter(CurrentIntellisenseType, false) + additionalStringToUse,
                        false, out _, 0);
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Functions)
            {
                // The function path runs even without a selection, so the swallow window still
                // starts.
                PluginFunctionInfo functionInfo = GetSelectedFunctionInfo();

                bool bInsertedClosingBracket = false;
                bool functionIsOperator = false;
                if (functionInfo != null)
                {
                    functionIsOperator = FunctionIsOperator(functionInfo);

                    if (currentSelectedLenght >= 0)
                    {
                        AddToLastSelectedFunctions(GetCurrentExpression(CurrentEditor).Substring(
                                                       textForIntellisenseSelectionStart, currentSelectedLenght),
                                                   functionInfo);
                    }
                    //a space after operators, brackets after functions:
                    string functionSpecificCharacterAddon = functionIsOperator ? " " : "()";

                    string value = GetStringToUse(functionInfo, false);
                    string expressionString = GetCurrentExpression(CurrentEditor);
                    // If an open bracket already follows (past spaces), no brackets are added and
                    // the cursor jumps past the existing one; e.g. "abs|  (" moves 2 + 2 = 4
                    // places.
                    bool bInsertClosingBracket = true;
                    //don't insert the closing bracket if there is already one further on.
                    int i = CurrentEditor.SelectionStart;
                    // Spaces after the cursor are skipped while looking for an existing '('.
                    while (i < expressionString.Length && expressionString[i] == ' ')
                    {
                        i++;
                    }
                    if (i < expressionString.Length && expressionString[i] == FunctionArgumentsOpenCharacter)
                    {
                        bInsertClosingBracket = false;
                    }
                    //Using a function of 0 arguments causes the cursor to move forward after enter.
                    int extraSelectionStartOffset = bInsertClosingBracket ? 0 : i - CurrentEditor.SelectionStart + 2;
                    // For zero-argument functions and operators the cursor is left after the
                    // addon; otherwise it is moved one back to land between "(" and ")".
                    bInsertedClosingBracket = functionIsOperator || FunctionHasAlwaysZeroArguments(functionInfo);
                    // "a>" completed to the operator ">" gives "a > " with the cursor at the end;
                    // "ab" completed to "abs" gives "abs()" with the cursor between the brackets,
                    // and a zero-argument function keeps the cursor after ')'.
                    returnValue = UseValueInExpression(value, changeEditValue,
                        bInsertClosingBracket, functionSpecificCharacterAddon, functionIsOperator, out _,
                        extraSelectionStartOffset, !bInsertedClosingBracket ? 1 : 0);
                }

                // After the addon is inserted, a bracket or space typed right away would double
                // it, so it is swallowed for a short time.
                if (!functionIsOperator)
                {
                    if (!bInsertedClosingBracket)
                    {
                        SwallowFunctionOpenCharacter(swallowTime);
                    }
                    else
                    {
                        SwallowFunctionOpenAndCloseCharacter(swallowTime);
                    }
                }
                else
                {
                    SwallowOperatorFunctionSpaceCharacter(swallowTime);
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Placeholders)
            {
                // Placeholders are completed as "{name}", with the cursor after '}'.
                PlaceholderDefinition placeholderDefinition =
                    popupListBox.SelectedItem as PlaceholderDefinition;
                if (placeholderDefinition != null)
                {
                    if (currentSelectedLenght >= 0)
                    {
                        AddToLastSelectedPlaceholders(GetCurrentExpression(CurrentEditor).Substring(
                                                          textForIntellisenseSelectionStart, currentSelectedLenght),
                                                      placeholderDefinition);
                    }
                    string value = GetStringToUse(placeholderDefinition, false);
                    returnValue = UseValueInExpression(value, changeEditValue, true,
                        GetOpenOrCloseCharacter(CurrentIntellisenseType, false) + additionalStringToUse,
                        false, out _, 0);
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Strings)
            {
                // String entries are completed inside the quotes, and the closing quote is added.
                GenericListItem si = popupListBox.SelectedItem as GenericListItem;
                if (si != null)
                {
                    string selectedPart = "";
                    if (currentSelectedLenght >= 0)
                    {
                        selectedPart = GetCurrentExpression(CurrentEditor).Substring(textForIntellisenseSelectionStart, currentSelectedLenght);
                        AddToLastSelectedStrings(selectedPart, si);
                    }

                    // The encrypted-string entry opens a dialog seeded with the typed text; only
                    // OK inserts its result, and otherwise the list just closes and nothing is
                    // inserted.
                    if (si is CreateEncryptedStringItem)
                    {
                        using (CreateEncryptedStringForm createEncryptedStringForm = new CreateEncryptedStringForm())
                        {
                            createEncryptedStringForm.SetText(selectedPart);
                            if (createEncryptedStringForm.ShowDialog(CurrentEditor) == DialogResult.OK)
                            {
                                string value = createEncryptedStringForm.EncryptedText;
                                returnValue = UseValueInExpression(value, changeEditValue, true,
                                    GetOpenOrCloseCharacter(CurrentIntellisenseType, false) + additionalStringToUse,
                                    false, out _, 0);
                            }
                        }
                    }
                    else
                    {
                        string value = GetStringToUse(si, false);
                        returnValue = UseValueInExpression(value, changeEditValue, true,
                            GetOpenOrCloseCharacter(CurrentIntellisenseType, false) + additionalStringToUse,
                            false, out _, 0);
                    }
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.TechnoSections)
            {
                // Sections close with ']' and, through UseValueInExpression, the cursor also skips
                // a following quote.
                TechnostringSectionItem ts = popupListBox.SelectedItem as TechnostringSectionItem;
                if (ts != null)
                {
                    // A section is recorded both as a recent section and as its matching Strings
                    // entry.
                    if (currentSelectedLenght >= 0)
                    {
                        AddToLastSelectedTechnoSections(GetCurrentExpression(CurrentEditor).Substring(
                                                          textForIntellisenseSelectionStart, currentSelectedLenght),
                                                      ts);
                        AddToLastSelectedStrings(GetCurrentExpression(CurrentEditor).Substring(
                                                          textForIntellisenseSelectionStart, currentSelectedLenght),
                                                      ts, true);
                    }
                    string value = GetStringToUse(ts, false);
                    returnValue = UseValueInExpression(value, changeEditValue, true,
                        GetOpenOrCloseCharacter(CurrentIntellisenseType, false) + additionalStringToUse,
                        false, out _, 0);
                }
            }
            // The list is closed at the end of every path past the editor check, even when nothing
            // was inserted.
            HidePopup();

            // An empty result means nothing was inserted; the Space key lets the space through in
            // that case.
            return returnValue;
        }

        /// <summary>
        /// Replaces the typed word with the value plus closing text; an existing closing character
        /// right at the cursor is replaced as well, so completing "[ab|]" does not yield two ']'.
        /// </summary>
        private string UseValueInExpression(string value, bool changeEditValue, bool addCloseString, string closeString,
            bool bSpaceInFront, out int newSelectionStart, int selectionStartOffset, int moveCursorBackOffset = 0)
        {
            string returnValue = value;
            // The output defaults to the current cursor and is returned unchanged on the early
            // exits.
            newSelectionStart = CurrentEditor.SelectionStart;
            if (!HasValidIntellisenseFields())
            {
                return returnValue;
            }
            if (CurrentEditor == null)
            {
                return returnValue;
            }
            string currentExpression = GetCurrentExpression(CurrentEditor);

            // The typed word's length; a start of 5 with a cursor at 8 gives 3.
            int selectionLength = CurrentEditor.SelectionStart - textForIntellisenseSelectionStart;
            // An existing closing character right at the cursor is replaced as well.
            if (addCloseString && CurrentEditor.SelectionStart < currentExpression.Length)
            {
                if (currentExpression[CurrentEditor.SelectionStart].ToString() ==
                    GetOpenOrCloseCharacter(CurrentIntellisenseType, false))
                {
                    selectionLength++;
                }
            }
            // A cursor before the word start inserts nothing.
            if (selectionLength < 0)
            {
                return returnValue;
            }

            if (bSpaceInFront)
            {
                // No extra space is added at the start of the expression or after an existing
                // space.
                if (textForIntellisenseSelectionStart - 1 < 0 ||
                    currentExpression[textForIntellisenseSelectionStart - 1] == ' ')
                {
                    bSpaceInFront = false;
                }
            }
            // The inserted text is the value, an optional leading space and the closing text.
            string wordToInsert = value;
            if (bSpaceInFront)
            {
                wordToInsert = " " + wordToInsert;
            }
            if (addCloseString)
            {
                wordToInsert += closeString;
            }

            // SmartlyInsert may also absorb following text that already matches.
            returnValue = SmartlyInsert(currentExpression, textForIntellisenseSelectionStart,
                                        selectionLength, wordToInsert);
            // Completing "[sp" to "speed]" with the word starting at 1 gives 1 + 6 = 7, right
            // after ']'.
            newSelectionStart = textForIntellisenseSelectionStart + wordToInsert.Length + selectionStartOffset;
            // In a technostring section the cursor also skips the closing quote that follows the
            // ']'.
            if (CurrentIntellisenseType == IntellisenseType.TechnoSections && newSelectionStart < returnValue.Length
                && returnValue[newSelectionStart] == StringCharacter)
            {
                newSelectionStart = newSelectionStart + 1;
            }
            if (changeEditValue)
            {
                // The flag keeps the EditValueChanging handler from treating this programmatic
                // change as typing.
                SuppressValueChanging = true;
                CurrentEditor.EditValue = returnValue;
                // The cursor has to be set after the value, since assigning EditValue would move
                // it.
                CurrentEditor.SelectionStart = newSelectionStart;
                // moveCursorBackOffset defaults to 0, so the cursor normally stays right after the
                // inserted text.
                if (moveCursorBackOffset >= 0)
                {
                    CurrentEditor.SelectionStart -= moveCursorBackOffset;
                }
                SuppressValueChanging = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Replaces the string between <paramref name="posToInsert"/> and <paramref name="nbToRemove"/> with <paramref name="valueToInsert"/>.
        /// If the part of str behind the selected part exactly matches the following part of <paramref name="valueToInsert"/>,
        /// then selection is extended to include that part.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="posToInsert"></param>
        /// <param name="nbToRemove"></param>
        /// <param name="valueToInsert"></param>
        private string SmartlyInsert(string str, int posToInsert, int nbToRemove, string valueToInsert)
        {
            // Returns an empty string when the range is out of bounds; callers treat empty as
            // "nothing inserted".
            if (posToInsert > str.Length || str.Length < textForIntellisenseSelectionStart + nbToRemove)
            {
                return string.Empty;
            }
            //Only start smart replacing behind end of characters marked to be removed
            int nbToRemove1 = nbToRemove;
            // With "abs(" and the cursor after "ab", removing 2 and inserting "abs()" matches 's'
            // and '(' from the text, so 4 characters are replaced and the result is "abs()", not
            // "abs()s(". The comparison ignores case.
            while (posToInsert + nbToRemove1 < str.Length && nbToRemove1 < valueToInsert.Length
                   && string.Equals(str[posToInsert + nbToRemove1].ToString(), valueToInsert[nbToRemove1].ToString(), StringComparison.CurrentCultureIgnoreCase)
                   && str.Length > textForIntellisenseSelectionStart + nbToRemove)
            {
                nbToRemove++;
                nbToRemove1++;
            }
            // The removal counts from the saved word start, which every caller also passes as
            // posToInsert.
            return str.Remove(textForIntellisenseSelectionStart, nbToRemove).Insert(textForIntellisenseSelectionStart, valueToInsert);
        }

        /// <summary>
        /// Drops a bracket or space that only repeats what a completion just inserted, then lets a
        /// closing character or '(' confirm the open popup.
        /// </summary>
        private void RepositoryItemExpressionEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (swallowFunctionOpenCharacter || swallowFunctionCloseCharacter || swallowOperatorFunctionSpaceCharacter)
            {
                if (CurrentEditor != null)
                {
                    string currentExpr = GetCurrentExpression(CurrentEditor);
                    // A '(' is dropped only when the cursor sits between an inserted '(' and ')';
                    // a ')' only right after a ')'; a space only right after a space.
                    if (e.KeyChar == FunctionArgumentsOpenCharacter && swallowFunctionOpenCharacter &&
                        CurrentEditor.SelectionStart < currentExpr.Length && CurrentEditor.SelectionStart >= 0 &&
                        currentExpr[CurrentEditor.SelectionStart] == FunctionArgumentsCloseCharacter &&
                        currentExpr[CurrentEditor.SelectionStart - 1] == FunctionArgumentsOpenCharacter ||
                        (e.KeyChar == FunctionArgumentsCloseCharacter && swallowFunctionCloseCharacter &&
                         CurrentEditor.SelectionStart - 1 >= 0 &&
                         CurrentEditor.SelectionStart - 1 < currentExpr.Length &&
                         currentExpr[CurrentEditor.SelectionStart - 1] == FunctionArgumentsCloseCharacter) ||
                        (e.KeyChar == ' ' && swallowOperatorFunctionSpaceCharacter &&
                         CurrentEditor.SelectionStart - 1 >= 0 &&
                         CurrentEditor.SelectionStart - 1 < currentExpr.Length &&
                         currentExpr[CurrentEditor.SelectionStart - 1] == ' '))
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }

            // For signals, placeholders and strings the closing character confirms; for functions
            // the helper gives an empty string, so only '(' confirms.
            string openOrCloseCharacter = GetOpenOrCloseCharacter(CurrentIntellisenseType, false);
            if (CurrentEditor != null && CurrentEditor.IsPopupOpen)
            {
                // The confirming character is not typed, because the completion inserts its own.
                if (e.KeyChar.ToString() == openOrCloseCharacter ||
                    (CurrentIntellisenseType == IntellisenseType.Functions &&
                     e.KeyChar == FunctionArgumentsOpenCharacter))
                {
                    if (popupListBox.SelectedItem != null)
                    {
                        ConfirmSelectedPopupValue(true, "");
                        e.Handled = true;
                        return;
                    }
                    // With no selection the popup closes, and a typed closing character that
                    // already sits at the cursor is stepped over instead of inserted.
                    ResetIntellisenseFields();
                    HidePopup();
                    // With no selection the popup is closed, and a closing character already at
                    // the cursor is stepped over.
                    int selectionStart = CurrentEditor.SelectionStart;
                    string currentExpression = GetCurrentExpression(CurrentEditor);
                    if (currentExpression != null && selectionStart >= 0 && selectionStart < currentExpression.Length)
                    {
                        if (currentExpression[selectionStart].ToString() == openOrCloseCharacter)
                        {
                            e.Handled = true;
                            CurrentEditor.SelectionStart += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Technostring sections use the signal brackets, strings use the quote for both ends, and
        /// functions and None get an empty string.
        /// </summary>
        private static string GetOpenOrCloseCharacter(IntellisenseType intellisenseType, bool openTrueCloseFalse)
        {
            if (intellisenseType == IntellisenseType.SignalNames ||
                intellisenseType == IntellisenseType.SignalIds ||
                intellisenseType == IntellisenseType.TechnoSections)
            {
                return openTrueCloseFalse ? SignalOpenCharacter.ToString() : SignalCloseCharacter.ToString();
            }
            if (intellisenseType == IntellisenseType.Placeholders)
            {
                return openTrueCloseFalse ? PlaceholderOpenCharacter.ToString() : PlaceholderCloseCharacter.ToString();
            }

            if (intellisenseType == IntellisenseType.Strings)
            {
                return StringCharacter.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Text used to insert and to compare entries; null gives an empty string.
        /// </summary>
        private string GetStringToUse(object item, bool includeCloseAndOpenCharacters)
        {
            if (item == null)
            {
                return string.Empty;
            }
            string startCharacter = includeCloseAndOpenCharacters
                                        ? GetOpenOrCloseCharacter(CurrentIntellisenseType, true)
                                        : string.Empty;
            string endCharacter = includeCloseAndOpenCharacters
                                      ? GetOpenOrCloseCharacter(CurrentIntellisenseType, false)
                                      : string.Empty;
            string newWordToUse = string.Empty;

            ISignal signal = item as ISignal;
            if (signal != null)
            {
                // Signals yield the name only in the name list; in every other kind they yield the
                // id string.
                newWordToUse = CurrentIntellisenseType == IntellisenseType.SignalNames ? signal.Name : signal.Id.IdString;
            }
            else if (item is PluginFunctionInfo info)
            {
                newWordToUse = info.Name;
            }
            else if (item is PlaceholderDefinition definition)
            {
                newWordToUse = definition.PlaceholderString;
            }
            else if (item is GenericListItem listItem)
            {
                newWordToUse = listItem.Name;
            }
            // Brackets are added only on request, around the text of the current kind.
            return startCharacter + newWordToUse + endCharacter;
        }

        /// <summary>
        /// Tab toggles between the id and name lists and rewrites the typed text to the other form
        /// of the selected signal.
        /// </summary>
        private void SwitchSignalIntellisenseType(GridExpressionEdit editor)
        {
            // Tab does nothing for kinds other than signals.
            if (CurrentIntellisenseType != IntellisenseType.SignalIds &&
                CurrentIntellisenseType != IntellisenseType.SignalNames)
            {
                return;
            }

            // The kind is switched first, so the rest works on the new list.
            List<ISignal> newDataList;
            if (CurrentIntellisenseType == IntellisenseType.SignalIds)
            {
                CurrentIntellisenseType = IntellisenseType.SignalNames;
                newDataList = SignalsByName;
            }
            else
            {
                CurrentIntellisenseType = IntellisenseType.SignalIds;
                newDataList = SignalsById;
            }

            ISignal selectedSignal = popupListBox.SelectedItem as ISignal;
            //Changes selected signalId/name to selectedSignalName/Id
            //when tab is pressed.
            string currentExpression = GetCurrentExpression(editor);
            // Length of the typed word before the switch.
            int currentSelectedLenght = editor.SelectionStart - textForIntellisenseSelectionStart;
            // If the selection is not in the new list, the signal is looked up again from the
            // typed text using the new kind.
            if (!newDataList.Contains(selectedSignal) &&
                currentSelectedLenght >= 0 && textForIntellisenseSelectionStart + currentSelectedLenght <= currentExpression.Length)
            {
                //Takes the word that was selected with the fewest characters.
                int dummy;
                if (CurrentIntellisenseType == IntellisenseType.SignalIds)
                {
                    selectedSignal = FindSignalById(currentExpression.Substring(textForIntellisenseSelectionStart, currentSelectedLenght), out dummy);
                }
                else
                {
                    selectedSignal = FindSignalByName(currentExpression.Substring(textForIntellisenseSelectionStart, currentSelectedLenght), out dummy);
                }
            }
            if (selectedSignal != null)
            {
                // "[12" with the selected signal named "speed" becomes "[speed", with the cursor
                // after it.
                string newExpression = currentExpression.Remove(textForIntellisenseSelectionStart, currentSelectedLenght);
                string newWord = CurrentIntellisenseType == IntellisenseType.SignalIds
                        ? selectedSignal.Id.IdString
                        : selectedSignal.Name;
                newExpression = newExpression.Insert(textForIntellisenseSelectionStart,
                                                     newWord);
                // The rewrite is programmatic, so EditValueChanging is told to ignore it.
                SuppressValueChanging = true;
                editor.EditValue = newExpression;
                editor.SelectionStart = textForIntellisenseSelectionStart + newWord.Length;
                editor.SelectionLength = 0;
                SuppressValueChanging = false;
            }
            // The list now shows the other cache, with the same signal selected if one was found.
            popupListBox.DataSource = newDataList;
            if (selectedSignal == null)
            {
                popupListBox.SelectedIndex = -1;
            }
            else
            {
                popupListBox.SelectedItem = selectedSignal;
            }
            popupListBox.Invalidate();
        }

        /// <summary>
        /// Discards the uniqueness flag.
        /// </summary>
        public ISignal FindSignalById(string text, out int foundIndex)
        {
            bool onlyOneSignalPossible;
            return FindSignalById(text, out foundIndex, out onlyOneSignalPossible);
        }

        /// <summary>
        /// Parses the typed text as "module[:|.]signal[:|.]sub" and binary-searches the id-sorted
        /// list; onlyOneSignalPossible is true when no later signal of the same module starts with
        /// the text.
        /// </summary>
        private ISignal FindSignalById(string text, out int foundIndex, out bool onlyOneSignalPossible)
        {
            foundIndex = -1;
            onlyOneSignalPossible = false;
            // Without the id cache there is nothing to search.
            if (SignalsById == null)
            {
                return null;
            }

            // Empty text falls back to the most recently used signal or else the first one in the
            // list.
            if (string.IsNullOrEmpty(text))
            {
                var lastSelectedSignal = GetLastSelectedOrFirstSignal(text, true, out foundIndex);
                if (lastSelectedSignal != null && foundIndex >= 0)
                {
                    return lastSelectedSignal;
                }
            }

            bool modNrOk;
            uint modNr;
            bool sigNrOk;
            uint sigNr;
            bool digital;
            bool subSigNrOk;
            uint subSigNr;
            bool parentDigital;
            // Parses module, signal and sub-signal numbers with their analog or digital
            // separators.
            TryParseSignalId(text, out modNrOk, out modNr, out sigNrOk, out sigNr,
                             out digital, out subSigNrOk, out subSigNr, out parentDigital);
            // Text without any digit finds nothing, because the pattern needs at least one.
            if (!modNrOk)
            {
                return null;
            }
            // The id is built only from the parts that parsed; the search key stays incomplete for
            // partial text.
            SignalId id = new SignalId();
            id.ModuleNr = modNr;
            id.Digital = digital;
            if (sigNrOk)
            {
                id.SignalNr = sigNr;
            }
            if (subSigNrOk)
            {
                id.IsSubSignal = true;
                id.SubSignalNr = subSigNr;
                id.ParentDigital = parentDigital;
            }
            if (sigNrOk)
            {
                // Binary search over the id-sorted list; a negative result is the complement of
                // the insertion point.
                foundIndex = SignalsById.BinarySearch(id, s => s.Id);
            }
            // With no exact id the last used matching signal wins, then a prefix match by module
            // or by the insertion point of the search.
            if (foundIndex < 0)
            {
                // A recent signal whose id starts with the text wins over the search position.
                ISignal lastSelectedSignal = GetLastSelectedSignal(text, true);
                if (lastSelectedSignal != null)
                {
                    int foundIndex2 = SignalsById.IndexOf(lastSelectedSignal);
                    if (foundIndex2 >= 0)
                    {
                        foundIndex = foundIndex2;
                        return lastSelectedSignal;
                    }
                }

                if (!sigNrOk)
                {
                    //Prefix search for the module.
                    for (int i = 0; i < SignalsById.Count; i++)
                    {
                        // With only a module typed, each signal's module number plus '.' or ':' is
                        // matched in list order; "3" also matches "30:", so the sort order decides
                        // which comes first.
                        if ((SignalsById[i].Id.ModuleNr + (SignalsById[i].Id.Digital ? "." : ":")).StartsWith(text))
                        {
                            foundIndex = i;
                            if (foundIndex != SignalsById.Count - 1 &&
                                SignalsById[foundIndex + 1].Id.IdString.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)
                                )
                            {
                                return SignalsById[i];
                            }
                            // The next entry does not share the prefix, so only this one is
                            // possible.
                            onlyOneSignalPossible = true;
                            return SignalsById[i];
                        }
                    }
                }
                else
                {
                    //Otherwise use the result of the binary search.
                    if (foundIndex < 0)
                    {
                        //~foundIndex = first element larger than id.
                        foundIndex = ~foundIndex;
                    }
                    if (foundIndex >= 0 && foundIndex < SignalsById.Count)
                    {
                        // At the insertion point the first id with the typed prefix is expected.
                        if (SignalsById[foundIndex].Id.IdString.StartsWith(text))
                        {
                            if (foundIndex != SignalsById.Count - 1 &&
                                SignalsById[foundIndex + 1].Id.IdString.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)
                                )
                            {
                                return SignalsById[foundIndex];
                            }
                            onlyOneSignalPossible = true;
                            return SignalsById[foundIndex];
                        }

                        // Otherwise the entry before the insertion point may still share the
                        // prefix.
                        if (foundIndex > 0)
                        {
                            if (SignalsById[foundIndex - 1].Id.IdString.StartsWith(text))
                            {
                                foundIndex = foundIndex - 1;
                                return SignalsById[foundIndex];
                            }
                        }
                    }
                }

                // Nothing in the list starts with the text.
                foundIndex = -1;
                return null;
            }
            //Calculate onlyOneSignalPossible
            onlyOneSignalPossible = true;
            // Looks for another id of the same module with the same prefix, relying on the id sort
            // keeping a module's signals together.
            for (int i = foundIndex + 1; i < SignalsById.Count; i++)
            {
                ISignal signal = SignalsById[i];
                //Don't search outside the boundaries of the module.
                if (signal.Id.ModuleNr != id.ModuleNr)
                {
                    break;
                }
                // A later id with the same prefix means more than one signal is still possible.
                if (signal.Id.IdString.StartsWith(text))
                {
                    onlyOneSignalPossible = false;
                    break;
                }
            }
            //The binary search result is the final result.
            return SignalsById[foundIndex];
        }

        private static void TryParseSignalId(
            string idPart, out bool modNrOk, out uint modNr,
            out bool sigNrOk, out uint sigNr, out bool digital,
            out bool subSigNrOk, out uint subSigNr, out bool parentDigital)
        {
            modNrOk = false;
            sigNrOk = false;
            modNr = 0;
            sigNr = 0;
            digital = false;
            subSigNrOk = false;
            subSigNr = 0;
            parentDigital = false;
            // Groups: 1 module, 2 separator, 3 signal, 4 sub-separator, 5 sub-signal; '.' marks
            // digital, ':' analog. "3.12" gives module 3, digital, signal 12.
            string txt = @"(\d+)([:|\.])?(\d*)([:|\.])?(\d*)";

            // The match is not anchored, so the first run of digits anywhere in the text is the
            // module.
            Match m = Regex.Match(idPart, txt);
            if (!m.Success)
            {
                return;
            }
            // A number above int.MaxValue fails the parse and stops here.
            if (m.Groups[1].Success
                && int.TryParse(m.Groups[1].Value, NumberStyles.Integer,
                                CultureInfo.InvariantCulture, out int i))
            {
                modNrOk = true;
                modNr = (uint)i;
            }
            else
            {
                return;
            }
            // Each missing part stops parsing, so "3:" gives module 3, analog, and no signal
            // number, since the empty third group fails to parse.
            if (m.Groups[2].Success)
            {
                digital = m.Groups[2].Value == ".";
            }
            else
            {
                return;
            }
            if (m.Groups[3].Success
                && int.TryParse(m.Groups[3].Value, NumberStyles.Integer,
                                CultureInfo.InvariantCulture, out i))
            {
                sigNrOk = true;
                sigNr = (uint)i;
            }
            else
            {
                return;
            }
            // "3.12:4" gives a digital parent, an analog sub-signal and sub-signal 4.
            if (m.Groups[4].Success)
            {
                // With a sub-signal the first separator belongs to the parent and the second to
                // the sub-signal itself.
                parentDigital = digital;
                digital = m.Groups[4].Value == ".";
            }
            else
            {
                return;
            }
            if (m.Groups[5].Success
                && int.TryParse(m.Groups[5].Value, NumberStyles.Integer,
                                CultureInfo.InvariantCulture, out i))
            {
                subSigNrOk = true;
                subSigNr = (uint)i;
            }
        }

        /// <summary>
        /// Discards the uniqueness flag.
        /// </summary>
        public ISignal FindSignalByName(string text, out int foundIndex)
        {
            bool onlyOneSignalPossible;
            return FindSignalByName(text, out foundIndex, out onlyOneSignalPossible);
        }

        /// <summary>
        /// Name search on the sorted list; a miss tries the last used matching signal before the
        /// insertion point of the search.
        /// </summary>
        private ISignal FindSignalByName(string text, out int foundIndex, out bool onlyOneSignalPossible)
        {
            foundIndex = -1;
            onlyOneSignalPossible = false;
            if (SignalsByName == null)
            {
                return null;
            }
            // Empty text gives the most recent signal, or else the first of the id list.
            if (string.IsNullOrEmpty(text))
            {
                ISignal lastSelectedOrFirstSignal = GetLastSelectedOrFirstSignal(text, false, out foundIndex);
                if (lastSelectedOrFirstSignal != null)
                {
                    return lastSelectedOrFirstSignal;
                }
            }

            // The name list is sorted by name, so its binary search gives a match or a negative
            // insertion point.
            foundIndex = SignalsByName.BinarySearch(text, s => s.Name);
            if (foundIndex < 0)
            {
                // A recent signal whose name starts with the text wins over the insertion point.
                ISignal lastSelectedSignal = GetLastSelectedSignal(text, false);
                if (lastSelectedSignal != null)
                {
                    int i = SignalsByName.IndexOf(lastSelectedSignal);
                    if (i >= 0)
                    {
                        foundIndex = i;
                        return lastSelectedSignal;
                    }
                }
                foundIndex = ~foundIndex;
            }
            if (foundIndex < 0 || foundIndex >= SignalsByName.Count)
            {
                foundIndex = -1;
                return null;
            }
            // With names "alpha", "beta", "better" and the text "bet", the insertion point is
            // "beta"; "better" also starts with "bet", so beta is returned but is not the only one
            // possible.
            if (SignalsByName[foundIndex].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                if (foundIndex != SignalsByName.Count - 1 &&
                    SignalsByName[foundIndex + 1].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    return SignalsByName[foundIndex];
                }
                onlyOneSignalPossible = true;
                return SignalsByName[foundIndex];
            }
            // Otherwise the entry before the insertion point may still share the prefix.
            if (foundIndex > 0)
            {
                if (SignalsByName[foundIndex - 1].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundIndex = foundIndex - 1;
                    return SignalsByName[foundIndex];
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Discards the uniqueness flag.
        /// </summary>
        private object FindFunctionInfoByName(string text, List<PluginFunctionInfo> functions, out int foundIndex)
        {
            bool onlyOneFunctionPossible = false;
            return FindFunctionInfoByName(text, functions, out foundIndex, ref onlyOneFunctionPossible);
        }

        /// <summary>
        /// Requires functions sorted by name for BinarySearch; a miss prefers a recently used
        /// function that starts with the text.
        /// </summary>
        private object FindFunctionInfoByName(string text, List<PluginFunctionInfo> functions, out int foundIndex,
                                              ref bool onlyOneFunctionPossible)
        {
            foundIndex = -1;
            if (functions == null)
            {
                return null;
            }
            // The list has to be sorted by name; popupFunctions and functions keep the order of
            // AllFunctions.
            foundIndex = functions.BinarySearch(text, f => f.Name);
            if (foundIndex < 0)
            {
                int i;
                // A recent function must also be in this list.
                object lastSelectedFunction = GetLastSelectedFunctionInfo(text, functions, out i);
                if (lastSelectedFunction != null)
                {
                    foundIndex = i;
                    return lastSelectedFunction;
                }
                foundIndex = ~foundIndex;
            }
            if (foundIndex < 0 || foundIndex >= functions.Count)
            {
                foundIndex = -1;
                return null;
            }
            // Same prefix and neighbour rule as the signal searches.
            if (GetFunctionName(functions[foundIndex]).StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                if (foundIndex != functions.Count - 1 &&
                    GetFunctionName(functions[foundIndex + 1]).StartsWith(text, StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    return functions[foundIndex];
                }
                onlyOneFunctionPossible = true;
                return functions[foundIndex];
            }
            if (foundIndex > 0)
            {
                if (GetFunctionName(functions[foundIndex - 1]).StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundIndex = foundIndex - 1;
                    return functions[foundIndex];
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Only the index is needed by GetPopupSelectedIndex.
        /// </summary>
        private void FindPlaceholderByName(string text, out int foundIndex)
        {
            bool onlyOneFunctionPossible = false;
            FindPlaceholderByName(text, out foundIndex, ref onlyOneFunctionPossible);
        }
        
        private object FindPlaceholderByName(string text, out int foundIndex,
            ref bool onlyOneFunctionPossible)
        {
            foundIndex = -1;
            if (Placeholders == null)
            {
                return null;
            }
            // Placeholders are sorted by name in the cache init before this is reached.
            foundIndex = Placeholders.BinarySearch(text, p => p.PlaceholderString);
            if (foundIndex < 0)
            {
                int i;
                // A recent placeholder with the prefix wins over the insertion point.
                object placeholder = GetLastSelectedPlaceholder(text, out i);
                if (placeholder != null)
                {
                    foundIndex = i;
                    return placeholder;
                }
                foundIndex = ~foundIndex;
            }
            if (foundIndex < 0 || foundIndex >= Placeholders.Count)
            {
                foundIndex = -1;
                return null;
            }
            // Same prefix and neighbour rule as the other searches.
            if (Placeholders[foundIndex].PlaceholderString.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                if (foundIndex != Placeholders.Count - 1 &&
                    Placeholders[foundIndex + 1].PlaceholderString.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    return Placeholders[foundIndex];
                }
                onlyOneFunctionPossible = true;
                return Placeholders[foundIndex];
            }
            if (foundIndex > 0)
            {
                if (Placeholders[foundIndex - 1].PlaceholderString.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundIndex = foundIndex - 1;
                    return Placeholders[foundIndex];
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Discards the uniqueness flag.
        /// </summary>
        private GenericListItem FindStringByName(string text, out int foundIndex)
        {
            bool onlyOneFunctionPossible = false;
            return FindStringByName(text, out foundIndex, ref onlyOneFunctionPossible);
        }

        private GenericListItem FindStringByName(string text, out int foundIndex,
            ref bool onlyOneFunctionPossible)
        {
            foundIndex = -1;
            if (Strings == null)
            {
                return null;
            }

            // The list is copied to an array on each call; Strings must be sorted to match
            // GenericListItemComparer.
            foundIndex = Array.BinarySearch(Strings.ToArray(), text, new GenericListItemComparer());

            // A recent string with the prefix is matched back to Strings by name and comment.
            if (foundIndex < 0)
            {
                GenericListItem stringName = GetLastSelectedString(text, out int i);
                if (stringName != null)
                {
                    foundIndex = i;
                    return stringName;
                }
                foundIndex = ~foundIndex;
            }
            if (foundIndex < 0 || foundIndex >= Strings.Count)
            {
                foundIndex = -1;
                return null;
            }
            // Same prefix and neighbour rule as the other searches.
            if (Strings[foundIndex].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                if (foundIndex != Strings.Count - 1 &&
                    Strings[foundIndex + 1].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    return Strings[foundIndex];
                }
                onlyOneFunctionPossible = true;
                return Strings[foundIndex];
            }
            if (foundIndex > 0)
            {
                if (Strings[foundIndex - 1].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundIndex = foundIndex - 1;
                    return Strings[foundIndex];
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Discards the uniqueness flag.
        /// </summary>
        private GenericListItem FindTechnoSectionByName(string text, out int foundIndex)
        {
            bool onlyOneFunctionPossible = false;
            return FindTechnoSectionByName(text, out foundIndex, ref onlyOneFunctionPossible);
        }

        private GenericListItem FindTechnoSectionByName(string text, out int foundIndex,
            ref bool onlyOneFunctionPossible)
        {
            foundIndex = -1;
            if (TechnoSections == null)
            {
                return null;
            }

            // Uses the same comparer as Strings, so TechnoSections must be sorted the same way.
            foundIndex = Array.BinarySearch(TechnoSections.ToArray(), text, new GenericListItemComparer());

            if (foundIndex < 0)
            {
                GenericListItem stringName = GetLastSelectedTechnoSection(text, out int i);
                if (stringName != null)
                {
                    foundIndex = i;
                    return stringName;
                }
                foundIndex = ~foundIndex;
            }
            if (foundIndex < 0 || foundIndex >= TechnoSections.Count)
            {
                foundIndex = -1;
                return null;
            }
            // Same prefix and neighbour rule as the other searches.
            if (TechnoSections[foundIndex].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
            {
                if (foundIndex != TechnoSections.Count - 1 &&
                    TechnoSections[foundIndex + 1].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    return TechnoSections[foundIndex];
                }
                onlyOneFunctionPossible = true;
                return TechnoSections[foundIndex];
            }
            if (foundIndex > 0)
            {
                if (TechnoSections[foundIndex - 1].Name.StartsWith(text, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundIndex = foundIndex - 1;
                    return TechnoSections[foundIndex];
                }
            }
            foundIndex = -1;
            return null;
        }


        #region triggering updating popup during intellisense (no functionality)

        private static bool ShouldTriggerSignalIdPopup(string text)
        {
            return true;
        }

        private static bool ShouldTriggerSignalNamePopup(string text)
        {
            return true;
        }

        /// <summary>
        /// Empty text or a leading letter always qualify; otherwise a listed function name must
        /// start with the text, so an operator symbol such as '&gt;' opens the list only if some
        /// operator begins with it.
        /// </summary>
        private bool ShouldTriggerFunctionInfoPopup(string text)
        {
            return text.Length == 0 || char.IsLetter(text[0])
                   || popupFunctions.Any(f => f.Name.StartsWith(text));
        }

        private static bool ShouldTriggerPlaceholderPopup(string text)
        {
            return true;
        }

        private static bool ShouldTriggerStringPopup(string text)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Cleans configuration cache. Needs to be called within the intellisense.
        /// </summary>
        public void ResetConfigurationCache()
        {
            // Placeholders are kept; they come from the profile and are rebuilt by
            // UpdatePlaceholders.
            SignalsByName = null;
            SignalsById = null;
            Strings = null;
            TechnoSections = null;
        }

        /// <summary>
        /// Placeholders are always rebuilt because their sorting can be lost; signals and strings
        /// only when their caches are empty.
        /// </summary>
        private bool InitConfigurationCacheBasedOnCurrentIntellisenseTypeRequired()
        {
            // The decision uses CurrentIntellisenseType, not the kind passed to the caller.
            if (CurrentIntellisenseType == IntellisenseType.SignalNames ||
                CurrentIntellisenseType == IntellisenseType.SignalIds)
            {
                return SignalsByName == null || SignalsById == null;
            }
            if (CurrentIntellisenseType == IntellisenseType.Placeholders)
            {
                return true;
            }
            if (CurrentIntellisenseType == IntellisenseType.Strings)
            {
                return Strings == null;
            }
            if (CurrentIntellisenseType == IntellisenseType.TechnoSections)
            {
                return TechnoSections == null;
            }
            return false;
        }

        /// <summary>
        /// With refresh false only empty caches are filled. Signals are loaded twice, once sorted
        /// by name without empty names and once sorted by id.
        /// </summary>
        public void InitConfigurationCacheBasedOnIntellisenseType(IntellisenseType intellisenseType, bool refresh = true)
        {
            // Without Config nothing is loaded and the caches stay as they are.
            if (Config == null)
            {
                return;
            }
            //Only recalc signals if there was a signal requested -> not for comment cell entries.
            if (!refresh && !InitConfigurationCacheBasedOnCurrentIntellisenseTypeRequired())
            {
                return;
            }
            if (intellisenseType == IntellisenseType.SignalNames ||
                intellisenseType == IntellisenseType.SignalIds)
            {
                // Both lists start from the same signals returned by Config.
                List<ISignal> signals = Config.GetIntellisenseSignals(true, true);
                // The id list is a separate list taken before the name sort, so each list keeps
                // its own order.
                List<ISignal> idList = new List<ISignal>(signals);
                signals.Sort(new SignalByNameComparer());
                //Find first non-empty signal name.
                int cn = signals.Count;
                int j = 0;
                if (cn > 0)
                {
                    // Sorting puts empty names first, so they are cut off as one block from the
                    // front.
                    for (; j < cn && string.IsNullOrEmpty(signals[j].Name); j++) ;
                }
                // With 3 unnamed signals at the front, j ends at 3 and those 3 are removed.
                if (j > 0)
                {
                    signals.RemoveRange(0, j);
                }
                //Update SignalsByName with list (without signal(s) with empty name).
                SignalsByName = signals;
                // Id order is what the id binary search and the same-module scan rely on.
                idList.Sort(new SignalByIdComparer());
                SignalsById = idList;
            }
            else if (CurrentIntellisenseType == IntellisenseType.Placeholders)
            {
                //Do not clear or sorting could be lost.
                if (Placeholders == null)
                {
                    Placeholders = new List<PlaceholderDefinition>();
                }
                else
                {
                    // The existing list is only sorted, so entries added by UpdatePlaceholders
                    // stay.
                    Placeholders.Sort(new PlaceholderDefinitionByNameComparer());
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Strings ||
                CurrentIntellisenseType == IntellisenseType.TechnoSections)
            {
                // Strings holds only the encrypted-string entry and TechnoSections starts empty;
                // each reload replaces both lists.
                Strings = new List<GenericListItem>();
                TechnoSections = new List<TechnostringSectionItem>();
                Strings.Add(new CreateEncryptedStringItem());
            }
        }

        /// <summary>
        /// Update the <see cref="Placeholders"/> list, including the
        /// <see cref="BandPlaceholderDefinition"/>s, <see cref="MarkerPlaceholderDefinition"/>s
        /// and computation placeholders, because these depend on the profile.
        /// </summary>
        private void UpdatePlaceholders()
        {
            // Cleared in place, so an item sharing the list through Assign sees the rebuilt
            // entries.
            if (Placeholders == null)
            {
                Placeholders = new List<PlaceholderDefinition>();
            }
            else
            {
                Placeholders.Clear();
            }
            // Without a profile the list stays empty.
            if (profile == null)
            {
                return;
            }
            // Band, marker and computation placeholders are added only when the input filter
            // allows the matching kind; no filter allows everything.
            List<PlaceholderDefinition> newPlaceholdersToUse = new List<PlaceholderDefinition>(
                new List<PlaceholderDefinition>(Profile.Placeholders));
            // The profile's own placeholders are always kept; the filter only gates the entries
            // added below.
            if (inputFilter == null || inputFilter.PlaceholdersSupported)
            {
                if (profile is InspectraProfileWithMarkersAndBands bandProfile)
                {
                    // Per band: two center and delta entries (Artile, Avg) and five result entries
                    // (Result, ResultPress, ResultMPress, Min, Max), so two bands without a filter
                    // add 14.
                    for (int i = 0; i < bandProfile.ProfileBands.Count; i++)
                    {
                        CInspectraBand band = bandProfile.ProfileBands[i];
                        if (inputFilter == null || inputFilter.CenterDeltaPlaceholdersSupported)
                        {
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.Artile));
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.Avg));
                        }
                        if (inputFilter == null || inputFilter.ResultPlaceholdersSupported)
                        {
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.Result));
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.ResultPress));
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.ResultMPress));
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.Min));
                            newPlaceholdersToUse.Add(BandPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, band.BandName, Profile.ProfileType,
                                                         SpecialPlaceholderType.Max));
                        }
                    }
                }
                // The type tests are separate ifs, so a profile matching several types gets each
                // kind of entry; markers add one Artile entry each.
                if (profile is InspectraProfileWithMarkers markerProfile)
                {
                    if (inputFilter == null || inputFilter.CenterDeltaPlaceholdersSupported)
                    {
                        for (int i = 0; i < markerProfile.ProfileMarkers.Count; i++)
                        {
                            //Individual MarkerPlaceholder Value
                            newPlaceholdersToUse.Add(MarkerPlaceholderDefinition.CreatePlaceholderDefinition(
                                i, markerProfile.ProfileMarkers[i].MarkerName, Profile.ProfileType,
                                SpecialPlaceholderType.Artile));
                        }
                    }
                }
                // Analog computations come first, then digital ones, each indexed within its own
                // list.
                if (profile is InspectraComputationProfile computationProfile)
                {
                    if (inputFilter == null || inputFilter.ResultPlaceholdersSupported)
                    {
                        for (int i = 0; i < computationProfile.AnalogComputations.Count; i++)
                        {
                            newPlaceholdersToUse.Add(ComputationPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, computationProfile.AnalogComputations[i].Name, Profile.ProfileType,
                                                         SpecialPlaceholderType.AnalogComputation));
                        }
                        for (int i = 0; i < computationProfile.DigitalComputations.Count; i++)
                        {
                            newPlaceholdersToUse.Add(ComputationPlaceholderDefinition.CreatePlaceholderDefinition(
                                                         i, computationProfile.DigitalComputations[i].Name, Profile.ProfileType,
                                                         SpecialPlaceholderType.DigitalComputation));
                        }
                    }
                }

                //Module wide placehoder(s): PanelName.
                if (inputFilter == null || inputFilter.SpecialPlaceholdersSupported)
                {
                    PlaceholderDefinition.AddSpecialPlaceholdersStatic(newPlaceholdersToUse, Profile);
                }
            }

            // Order: profile placeholders, bands, markers, computations, special; sorting happens
            // later in the cache init.
            Placeholders.AddRange(newPlaceholdersToUse);
        }

        /// <returns><c>null</c> when no <see cref="PluginFunctionInfo"/> is selected</returns>
        private PluginFunctionInfo GetSelectedFunctionInfo()
        {
            return popupListBox.SelectedItem as PluginFunctionInfo;
        }

        /// <summary>
        /// Reads the cached list of the current kind rather than the list box; a negative index or
        /// one past the end gives null, which the neighbour checks treat as no neighbour.
        /// </summary>
        private object GetPopupSelectedItem(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (CurrentIntellisenseType == IntellisenseType.SignalNames)
            {
                if (index < SignalsByName.Count)
                {
                    return SignalsByName[index];
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.SignalIds)
            {
                if (index < SignalsById.Count)
                {
                    return SignalsById[index];
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Functions)
            {
                if (index < popupFunctions.Count)
                {
                    return popupFunctions[index];
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Placeholders)
            {
                if (index < Placeholders.Count)
                {
                    return Placeholders[index];
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.Strings)
            {
                if (index < Strings.Count)
                {
                    return Strings[index];
                }
            }
            else if (CurrentIntellisenseType == IntellisenseType.TechnoSections)
            {
                if (index < TechnoSections.Count)
                {
                    return TechnoSections[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the list data source for the current kind, then finds the index to select; an index
        /// beyond the list gives -1.
        /// </summary>
        private int GetPopupSelectedIndex(string text)
        {
            // -1 remains when the kind is None.
            int foundIndex = -1;
            if (CurrentIntellisenseType == IntellisenseType.SignalNames)
            {
                popupListBox.DataSource = SignalsByName;
                FindSignalByName(text, out foundIndex);
            }
            else if (CurrentIntellisenseType == IntellisenseType.SignalIds)
            {
                popupListBox.DataSource = SignalsById;
                FindSignalById(text, out foundIndex);
            }
            else if (CurrentIntellisenseType == IntellisenseType.Functions)
            {
                popupListBox.DataSource = popupFunctions;
                // Function text is trimmed, so a space typed after a name still finds it.
                FindFunctionInfoByName(text.Trim(), popupFunctions, out foundIndex);
            }
            else if (CurrentIntellisenseType == IntellisenseType.Placeholders)
            {
                popupListBox.DataSource = Placeholders;
                FindPlaceholderByName(text, out foundIndex);
            }
            else if (CurrentIntellisenseType == IntellisenseType.Strings)
            {
                popupListBox.DataSource = Strings;
                FindStringByName(text, out foundIndex);
            }
            else if (CurrentIntellisenseType == IntellisenseType.TechnoSections)
            {
                popupListBox.DataSource = TechnoSections;
                FindTechnoSectionByName(text, out foundIndex);
            }
            // Compared with the count of the new DataSource, so an index the list cannot show
            // becomes -1.
            if (foundIndex < popupListBox.ItemCount)
            {
                return foundIndex;
            }
            return -1;
        }

        /// <summary>
        /// Counts the DataSource list, which is 0 when it is not an IList, for example before any
        /// source was set.
        /// </summary>
        private int GetNumberOfItemsInPopupListBox()
        {
            IList items = popupListBox.DataSource as IList;
            if (items != null)
            {
                return items.Count;
            }
            return 0;
        }

        private void RepositoryItemExpressionEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Only events from a GridExpressionEdit are handled.
            GridExpressionEdit editor = sender as GridExpressionEdit;
            if (editor == null)
            {
                return;
            }
            // A control key while the popup is still pending cancels it, so backspace during the
            // delay does not open a stale list.
            if (!editor.IsPopupOpen && asynchrPopupTimer.Enabled && char.IsControl((char)(int)e.KeyCode)
                && e.KeyCode != Keys.ShiftKey)
            {
                //When backspace key is pressed while the delay is 'still on'
                HidePopup();
                return;
            }
            // Ctrl+Space is read before anything else uses the key.
            bool keysPressed = KeysForIntellisensePressed(e);
            // Recorded before the value changes, since EditValueChanging reads it for this
            // keystroke.
            backSpaceUsed = Keys.Back == e.KeyCode;
            if (editor.IsPopupOpen)
            {
                bool keyHandled = false;
                ActUponPopupKeys(e.KeyCode, ref keyHandled);
                // Tab is taken even for kinds other than signals, where the switch does nothing
                // but the key is still swallowed.
                if (e.KeyCode == Keys.Tab)
                {
                    SwitchSignalIntellisenseType(editor);
                    keyHandled = true;
                }
                // Handled keys do not reach the text box.
                if (keysPressed || keyHandled)
                {
                    e.SuppressKeyPress = true;
                    e.Handled = true;
                }
            }
            else
            {
                // Ctrl+Space opens the list at once, with no delay.
                if (keysPressed)
                {
                    GenerateIntellisensePopup(editor, GetCurrentExpression(editor), true, false);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right
                         || e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
                {
                    //We need to wait until the key is processed & value of the expression has 'settled'
                    editor.BeginInvoke((MethodInvoker)(() => ShowTypeSupportTooltipHint()));
                }
            }
        }

        private static bool KeysForIntellisensePressed(KeyEventArgs e)
        {
            // Ctrl+Space opens the popup; other modifiers held with it do not.
            return (e.Modifiers & Control.ModifierKeys) == Keys.Control && e.KeyCode == Keys.Space;
        }

        private void ActUponPopupKeys(Keys keyCode, ref bool keyHandled)
        {
            // Counted from the current DataSource.
            int itemCount = GetNumberOfItemsInPopupListBox();
            switch(keyCode)
            {
                case Keys.Home:
                    // Ctrl+Home jumps to the first row; plain Home closes the list and lets the
                    // key move the cursor.
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        if (itemCount > 0)
                        {
                            popupListBox.SelectedIndex = 0;
                        }
                        break;
                    }
                    HidePopup();
                    return;
                case Keys.End:
                    // Ctrl+End jumps to the last row; plain End closes the list and lets the key
                    // move the cursor.
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        if (itemCount > 0)
                        {
                            popupListBox.SelectedIndex = itemCount - 1;
                        }
                        break;
                    }
                    HidePopup();
                    return;
                case Keys.Up:
                    // Up stops at the first row.
                    if (popupListBox.SelectedIndex > 0)
                    {
                        popupListBox.SelectedIndex = popupListBox.SelectedIndex - 1;
                        break;
                    }
                    break;
                case Keys.Down:
                    // Down stops at the last row.
                    if (popupListBox.SelectedIndex < itemCount - 1)
                    {
                        popupListBox.SelectedIndex = popupListBox.SelectedIndex + 1;
                        break;
                    }
                    break;
                case Keys.PageUp:
                    // From row 20 with 14 visible rows, Page Up moves by 13 to row 7; from no
                    // selection it goes to 0.
                    popupListBox.SelectedIndex = Math.Max(0, popupListBox.SelectedIndex - GetListBoxPageUpDownDelta());
                    break;
                case Keys.PageDown:
                    // Page Down stops at the last row.
                    popupListBox.SelectedIndex = Math.Min(itemCount - 1, popupListBox.SelectedIndex + GetListBoxPageUpDownDelta());
                    break;
                case Keys.Enter:
                    // Enter confirms the selected entry and closes the list.
                    ConfirmSelectedPopupValue(true, "");
                    break;
                case Keys.Escape:
                    // Escape closes the list and leaves the text as typed.
                    HidePopup();
                    break;
                // Space confirms the entry unless another entry still starts with the typed text
                // plus a space; an empty result lets the space through.
                case Keys.Space:
                    if (IsAmbiguousItemWithNewCharacter(' '))
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(ConfirmSelectedPopupValue(true, CurrentIntellisenseType == IntellisenseType.Functions ? string.Empty : " ")))
                    {
                        return;
                    }
                    break;
                case Keys.Left:
                    //Close the popup when current item is not suficient to continue typing.
                    HidePopup();
                    return;
                case Keys.Right:
                    //Close the popup when current item is not suficient to continue typing.
                    HidePopup();
                    return;
                // IME keys and all others return without marking the key handled, so they reach
                // the text box.
                case Keys.IMEConvert:
                    return;
                case Keys.IMENonconvert:
                    return;
                case Keys.IMEAccept:
                    return;
                case Keys.IMEModeChange:
                    return;
                default:
                    return;
            }
            // Cases that break here mark the key as handled so KeyDown suppresses it.
            keyHandled = true;
        }

        /// <summary>
        /// Checks whether the currently typed entry followed by <paramref name="newCharacter"/>
        /// is still the beginning of the entry before or after the matching entry in the popup.
        /// In that case the typed character must not confirm the selected entry.
        /// </summary>
        private bool IsAmbiguousItemWithNewCharacter(char newCharacter)
        {
            if (CurrentEditor == null)
            {
                return false;
            }
            string currentExpression = GetCurrentExpression(CurrentEditor);
            // Length of the typed word; a cursor before the start means no ambiguity.
            int lengthToCurrentSelectionStart = CurrentEditor.SelectionStart - textForIntellisenseSelectionStart;
            if (lengthToCurrentSelectionStart < 0
                || textForIntellisenseSelectionStart + lengthToCurrentSelectionStart > currentExpression.Length)
            {
                return false;
            }
            string resultingString = currentExpression.Substring(textForIntellisenseSelectionStart,
                                                                 lengthToCurrentSelectionStart) + newCharacter;

            // This call also resets the list's DataSource for the current kind.
            int popupSelectedIndex = GetPopupSelectedIndex(resultingString);
            if (popupSelectedIndex < 0)
            {
                return false;
            }
            // The entry before the match also counts if it starts with the extended text.
            object prevPopupItem = GetPopupSelectedItem(popupSelectedIndex - 1);
            if (prevPopupItem != null)
            {
                string prevPopupItemString = GetStringToUse(prevPopupItem, false);
                if (prevPopupItemString != null &&
                    prevPopupItemString.StartsWith(resultingString, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            // The entry after the match also counts.
            object nextPopupItem = GetPopupSelectedItem(popupSelectedIndex + 1);
            if (nextPopupItem != null)
            {
                string nextPopupItemString = GetStringToUse(nextPopupItem, false);
                if (nextPopupItemString != null &&
                    nextPopupItemString.StartsWith(resultingString, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts or updates the intellisense popup, adds closing characters automatically
        /// and updates the type support tooltip.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RepositoryItemExpressionEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            // Changes made by this class are skipped.
            if (SuppressValueChanging)
            {
                return;
            }
            if (e.NewValue is ExpressionInfo)
            {
                //used to load a new expression, not valid.
                return;
            }

            GridExpressionEdit editor = sender as GridExpressionEdit;
            if (editor == null)
            {
                return;
            }

            // The old value is needed to find which character was typed.
            string newExpression = GetCurrentExpression(e.NewValue);
            string oldExpression = GetCurrentExpression(e.OldValue);
            if (newExpression == null)
            {
                return;
            }
            // A cursor past the new text means the cursor and value are out of step.
            if (editor.SelectionStart > newExpression.Length)
            {
                return;
            }
            // Runs before the closing-character step, so CurrentIntellisenseType already reflects
            // the new text when ']' or '"' is chosen.
            GenerateIntellisensePopup(editor, newExpression, false, backSpaceUsed);

            string improvedExpression = newExpression;
            int improvedNewExpressionSelectionStart = -1;
            // Closing characters are only added while typing forward with the popup closed.
            if (!editor.IsPopupOpen && !backSpaceUsed)
            {
                AutomaticallyAddCloseCharacters(oldExpression, newExpression,
                                                ref improvedExpression, ref improvedNewExpressionSelectionStart);
            }
            // A non-negative position means a closing character was added.
            if (improvedNewExpressionSelectionStart >= 0)
            {
                // The change is rewritten to the value with the closing character.
                e.NewValue = improvedExpression;
                // The cursor is set after the new value is applied, since setting it now would be
                // overwritten.
                editor.BeginInvoke((MethodInvoker)(() =>
                {
                    editor.SelectionStart = improvedNewExpressionSelectionStart;
                    editor.SelectionLength = 0;
                    ShowTypeSupportTooltipHint(editor, newExpression);
                }));
            }
            // The tooltip is shown now for the typed text, and again after the deferred cursor
            // move.
            ShowTypeSupportTooltipHint(editor, newExpression);

            // Cleared so the next change counts as typing again.
            backSpaceUsed = false;
        }

        /// <summary>
        /// Adds a matching ']' or '"' right after a newly typed opening one, but only when brackets
        /// before and after it are balanced; "a[" becomes "a[]" with the cursor between.
        /// </summary>
        private void AutomaticallyAddCloseCharacters(string oldExpression, string newExpression,
                ref string improvedExpression, ref int improvedNewExpressionSelectionStart)
        {
            char closingCharacter;
            char openingCharacter;
            // Strings pair quotes; every other kind, including none, pairs square brackets.
            if (CurrentIntellisenseType == IntellisenseType.Strings)
            {
                closingCharacter = StringCharacter;
                openingCharacter = StringCharacter;
            }
            else
            {
                closingCharacter = SignalCloseCharacter;
                openingCharacter = SignalOpenCharacter;
            }

            // The first changed index is where the new character went.
            int indexOfFirstDifference = GetIndexOfFirstDifference(
                                            oldExpression == null ? string.Empty : oldExpression,
                                            newExpression);
            //Add closing character.
            //No selection and
            //The open square bracket has been inserted for a signal.
            //There is no open and no close square brackets before and after the square brackets.
            if (indexOfFirstDifference >= 0
                && indexOfFirstDifference < newExpression.Length
                && newExpression[indexOfFirstDifference] == openingCharacter
                //balanced brackets in front
                && GetOpenCloseIndex(newExpression
                .Substring(0, indexOfFirstDifference), openingCharacter, closingCharacter) == 0
                //balanced brackets behind
                && GetOpenCloseIndex(
                newExpression.Substring(indexOfFirstDifference + 1, newExpression.Length - indexOfFirstDifference - 1),
                openingCharacter, closingCharacter) == 0)
            {
                // "a[x]" with the '[' just typed is left alone, because the text behind it, "x]",
                // gives -1; in "a[b] [" both sides give 0, so ']' is added.
                improvedExpression = newExpression.Insert(indexOfFirstDifference + 1, closingCharacter.ToString());
                improvedNewExpressionSelectionStart = indexOfFirstDifference + 1;
            }
        }

        /// <summary>
        /// Returns the first index where the strings differ, ignoring case, or the shorter length
        /// when one is a prefix; -1 is not returned for prefixes.
        /// </summary>
        private static int GetIndexOfFirstDifference(string oldWord, string newWord)
        {
            // "ab" to "abc" gives 2, the index of the added character.
            if (newWord.StartsWith(oldWord, StringComparison.InvariantCultureIgnoreCase))
            {
                return oldWord.Length;
            }
            if (oldWord.StartsWith(newWord, StringComparison.InvariantCultureIgnoreCase))
            {
                return newWord.Length;
            }
            // "ab" to "a[b" fails both prefix tests and differs first at 1.
            int index = -1;
            for (int i = 0; i < Math.Min(oldWord.Length, newWord.Length); i++)
            {
                if (!string.Equals(oldWord[i].ToString(), newWord[i].ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        //Should be used with no more than 2 different characters, when openChar == closeChar,
        //such as [ and ] or " and ".
        private static int GetOpenCloseIndex(string word, char openChar, char closeChar)
        {
            // Each open adds 1 and each close subtracts 1; "a]b[" gives 0.
            int openCloseIndex = 0;
            for (int i = 0; i < word.Length; i++)
            {
                if (word[i] == openChar)
                {
                    openCloseIndex++;
                    continue;
                }
                if (word[i] == closeChar)
                {
                    openCloseIndex--;
                }
            }
            // With the same character for both ends, every one counts as an open, and the parity
            // tells whether one is left unclosed: '"x"' gives 2 % 2 = 0.
            if (openChar == closeChar)
            {
                openCloseIndex = openCloseIndex % 2;
            }
            return openCloseIndex;
        }

        /// <summary>
        /// Owner-draws each row: names in bold, units and technostrings in green, parts shrunk with
        /// ".." to fit.
        /// </summary>
        private void popupListBox_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // Null for rows that are not signals; only the signal branches read it.
            ISignal signal = e.Item as ISignal;
            bool isSelected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            Font font = popupListBox.Font;
            // A bold copy is created for each row and disposed at the end.
            Font boldFont = new Font(font, FontStyle.Bold);
            Brush namePartBrush;
            Brush unitPartBrush;
            bool bShouldDisposeBrushes = false;

            if (isSelected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                // Drawing the selected row also re-places the function hint for it.
                ShowPopupTooltipHint();
                namePartBrush = SystemBrushes.HighlightText;
                unitPartBrush = SystemBrushes.HighlightText;
            }
            else
            {
                // Unselected rows use new brushes, which are disposed at the end; the system
                // brushes of the selected row are not.
                namePartBrush = new SolidBrush(popupListBox.ForeColor);
                unitPartBrush = new SolidBrush(UnitAndTechnostringColor);
                bShouldDisposeBrushes = true;
            }
            if (CurrentIntellisenseType == IntellisenseType.SignalNames)
            {
                Rectangle bodyPart = e.Bounds;
                // Signal rows split 3/5 name, then unit and id share the rest; extra beyond 40 px
                // for the unit and 70 px for the id goes back to the name.
                bodyPart.Width = (bodyPart.Width * 3) / 5;
                // A 400 px row starts as name 240, unit 80 and id 80; the unit gives 40 back and
                // the id 10, giving name 290, unit 40 and id 70.
                Rectangle unitPart = e.Bounds;
                unitPart.X = unitPart.X + bodyPart.Width;
                unitPart.Width = (e.Bounds.Right - unitPart.X) / 2;
                Rectangle idPart = e.Bounds;
                idPart.X = unitPart.Right;
                idPart.Width = e.Bounds.Right - idPart.X;

                if (unitPart.Width > MaximumSpaceForUnitPx)
                {
                    int spaceToAddToBody = unitPart.Width - MaximumSpaceForUnitPx;
                    bodyPart.Width += spaceToAddToBody;
                    unitPart.X += spaceToAddToBody;
                    unitPart.Width -= spaceToAddToBody;
                }

                if (idPart.Width > MaximumSpaceForIdPx)
                {
                    int spaceToAddToBody = idPart.Width - MaximumSpaceForIdPx;
                    bodyPart.Width += spaceToAddToBody;
                    idPart.Width -= spaceToAddToBody;
                    unitPart.X += spaceToAddToBody;
                    idPart.X += spaceToAddToBody;
                }

                //Signal name.
                string signalNameString = signal.Name;
                // Each column is shortened to fit before drawing.
                Font fontToUse = boldFont;
                LimitStringLengthSimple(e, ref signalNameString, fontToUse, bodyPart);
                e.Graphics.DrawString(signalNameString, fontToUse, namePartBrush, bodyPart, stringFormatNear);

                //Signal unit.
                string signalUnitString = signal.Unit;
                LimitStringLengthSimple(e, ref signalUnitString, font, unitPart);
                e.Graphics.DrawString(signalUnitString, font, unitPartBrush, unitPart, stringFormatCenter);

                //Signal id.
                string signalIdString = signal.Id.ToString();
                fontToUse = font;
                LimitStringLengthSimple(e, ref signalIdString, fontToUse, idPart);
                e.Graphics.DrawString(signalIdString, fontToUse, namePartBrush, idPart, stringFormatFar);
            }
            else if (CurrentIntellisenseType == IntellisenseType.SignalIds)
            {
                // Id rows draw the id in bold and the name in regular in the left part, with the
                // unit right-aligned in the rest, capped at 40 px.
                Rectangle bodyPart = e.Bounds;
                bodyPart.Width = (bodyPart.Width * 3) / 5;
                Rectangle unitPart = e.Bounds;
                unitPart.X += bodyPart.Width;
                unitPart.Width = e.Bounds.Right - unitPart.X;
                if (unitPart.Width > MaximumSpaceForUnitPx)
                {
                    int widthToAddToBody = unitPart.Width - MaximumSpaceForUnitPx;
                    bodyPart.Width += widthToAddToBody;
                    unitPart.X += widthToAddToBody;
                    unitPart.Width -= widthToAddToBody;
                }

                string bold = signal.Id.ToString();
                string regular = " " + signal.Name;
                string[] splitStringArray = new string[2] { bold, regular };
                Font[] fontArray = new Font[2] { boldFont, font };
                // Both strings share the body width; the name only gets what the id leaves over.
                LimitStringLengthExtended(e, ref splitStringArray, fontArray, bodyPart);
                if (splitStringArray[0].Length > 0)
                {
                    // DrawString moves the rectangle right past the id, so the name follows it.
                    DrawString(e.Graphics, namePartBrush, ref bodyPart, stringFormatNear, splitStringArray[0], boldFont);
                }
                if (splitStringArray[1].Length > 0)
                {
                    DrawString(e.Graphics, namePartBrush, ref bodyPart, stringFormatNear, splitStringArray[1], font);
                }

                //Signal unit.
                string signalUnitString = signal.Unit;
                LimitStringLengthSimple(e, ref signalUnitString, font, unitPart);
                e.Graphics.DrawString(signalUnitString, font, unitPartBrush, unitPart, stringFormatFar);

            }
            else if (CurrentIntellisenseType == IntellisenseType.Functions)
            {
                //Name only, without the unit and id.
                string functionName = GetFunctionName(e.Item);
                // Function rows show only the name in bold over the whole row.
                Rectangle wholeRect = e.Bounds;
                Font fontToUse_ = boldFont;
                LimitStringLengthSimple(e, ref functionName, fontToUse_, wholeRect);
                e.Graphics.DrawString(functionName, fontToUse_, namePartBrush, wholeRect, stringFormatNear);
            }
            else if (CurrentIntellisenseType == IntellisenseType.Placeholders)
            {
                // The placeholder name in bold in the left half, the comment right-aligned in the
                // right half.
                string placeholderName = GetPlaceholderName(e.Item);
                Rectangle wholeRect = e.Bounds;
                wholeRect.Width /= 2;
                Font fontToUse_ = boldFont;
                LimitStringLengthSimple(e, ref placeholderName, fontToUse_, wholeRect);
                e.Graphics.DrawString(placeholderName, fontToUse_, namePartBrush, wholeRect, stringFormatNear);

                Rectangle wholeRect2 = e.Bounds;
                wholeRect2.X += wholeRect.Width;
                wholeRect2.Width = e.Bounds.Right - wholeRect.Right;
                string placeholderComment = GetPlaceholderComment(e.Item);
                LimitStringLengthSimple(e, ref placeholderComment, font, wholeRect2);
                e.Graphics.DrawString(placeholderComment, font, namePartBrush, wholeRect2, stringFormatFar);
            }
            else if (CurrentIntellisenseType == IntellisenseType.Strings
                || CurrentIntellisenseType == IntellisenseType.TechnoSections)
            {
                // Technostring items are drawn in the green of units, others in the normal colour.
                bool isTechno = e.Item is TechnostringItem;
                GenericListItem si = e.Item as GenericListItem;
                if (si != null)
                {
                    string stringName = si.Name;
                    Rectangle wholeRect = e.Bounds;
                    wholeRect.Width /= 2;
                    Font fontToUse_ = boldFont;
                    LimitStringLengthSimple(e, ref stringName, fontToUse_, wholeRect);
                    e.Graphics.DrawString(stringName, fontToUse_, isTechno ? unitPartBrush : namePartBrush, wholeRect, stringFormatNear);

                    Rectangle wholeRect2 = e.Bounds;
                    wholeRect2.X += wholeRect.Width;
                    wholeRect2.Width = e.Bounds.Right - wholeRect.Right;
                    string stringComment = si.Comment;
                    LimitStringLengthSimple(e, ref stringComment, font, wholeRect2);
                    e.Graphics.DrawString(stringComment, font, isTechno ? unitPartBrush : namePartBrush, wholeRect2, stringFormatFar);
                }
            }

            // The brushes are disposed only when they were created here.
            boldFont.Dispose();
            if (bShouldDisposeBrushes)
            {
                namePartBrush.Dispose();
                unitPartBrush.Dispose();
            }
            // Handled stops the list from drawing the row again itself.
            e.Handled = true;
        }

        /// <summary>
        /// When <paramref name="format"/> is a StringFormat like
        /// near/far/center/etc, the <paramref name="rect"/> must hold the
        /// entire <paramref name="text"/> otherwise it will not work
        /// </summary>
        private static void DrawString(Graphics g, Brush brush, ref Rectangle rect, StringFormat format, string text, Font font)
        {
            using (StringFormat sf = (StringFormat)format.Clone())
            {
                sf.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
                Region[] regions = g.MeasureCharacterRanges(text, font, rect, sf);
                g.DrawString(text, font, brush, rect, format);
                // The measured text width moves the rectangle's left edge, so a following call
                // draws directly after this text.
                int measured = (int)regions[0].GetBounds(g).Width;
                rect.X += measured;
                rect.Width -= measured;
            }
        }

        /// <summary>
        /// Wraps a single string for the extended version.
        /// </summary>
        private static void LimitStringLengthSimple(ListBoxDrawItemEventArgs e, ref string stringToShow,
                                                    Font fontToUse, Rectangle boundsForString)
        {
            string[] strArray = new string[] { stringToShow };
            Font[] fontArray = new Font[] { fontToUse };
            LimitStringLengthExtended(e, ref strArray, fontArray, boundsForString);
            stringToShow = strArray[0];
        }

        /// <summary>
        /// Each string is shortened with ".." until it fits the width left over by the strings
        /// before it; a string that shrinks to ".." is dropped.
        /// </summary>
        private static void LimitStringLengthExtended(ListBoxDrawItemEventArgs e, ref string[] stringsToShow,
                                                      Font[] fontsToUse, RectangleF boundsForStrings)
        {
            //Defines the behaviour when shrinking:
            int stringsCount = stringsToShow.Length;
            if (stringsCount == 0)
            {
                return;
            }
            for (int i = 0; i < stringsCount; i++)
            {
                string stringToShow = stringsToShow[i];
                Font fontToUse_ = fontsToUse[i];
                // The first measure uses the string as given.
                SizeF sizeOfString = e.Graphics.MeasureString(stringsToShow[i], fontsToUse[i]);
                bool extended = false;
                //There is no need to remove any character when equal to the ("..").Length.
                while (stringToShow.Length > "..".Length
                       && sizeOfString.Width > 0
                       && sizeOfString.Width > boundsForStrings.Width - 3)
                {
                    if (!extended)
                    {
                        extended = true;
                        //Replace the last characters by ".." characters.
                        stringToShow = stringToShow.Substring(0, Math.Max(0, stringToShow.Length - 2)) + "..";
                    }
                    //Shrink with 1 character.
                    stringToShow = stringToShow.Remove(stringToShow.Length - 1 - "..".Length, 1);
                    // "Temperature" becomes "Temperat.." on the first pass, its last two letters
                    // replaced by ".." and one more dropped, then "Tempera..", and so on until it
                    // is narrower than the width minus 3 px.
                    sizeOfString = e.Graphics.MeasureString(stringToShow, fontToUse_);
                }
                //Give the boudns a new margin.
                if (!extended || stringToShow.Length > "..".Length)
                {
                    // A kept string uses up its width, so the next string gets what remains.
                    boundsForStrings.Width -= sizeOfString.Width;
                    stringsToShow[i] = stringToShow;
                }
                else
                {
                    // A string shortened to only ".." is dropped and takes no width.
                    stringsToShow[i] = string.Empty;
                }
            }
        }

        #region last functions/signals/placeholder used.

        /// <summary>
        /// Technostring sections are not reset here.
        /// </summary>
        public static void ClearLastSelectedBuffers()
        {
            // Clears the buffers for every instance, since they are static.
            lastSelectedSignals.Reset();
            lastSelectedFunctions.Reset();
            lastSelectedPlaceholders.Reset();
            lastSelectedStrings.Reset();
        }
        
        /// <summary>
        /// Walks the recent signals from newest to oldest, returning one that matches the text and
        /// still exists in the configuration.
        /// </summary>
        private ISignal GetLastSelectedSignal(string typedString, bool trueByIdFalseByName)
        {
            int index = lastSelectedSignals.GetMostRecentIndex();
            while (index >= 0)
            {
                ISignal tmpSig = lastSelectedSignals.Get(index);
                // Ids match by prefix with case, names without.
                if ((trueByIdFalseByName && tmpSig.Id.IdString.StartsWith(typedString)) ||
                    (!trueByIdFalseByName && tmpSig.Name.StartsWith(typedString, StringComparison.InvariantCultureIgnoreCase)))
                {
                    //Only signals that still exist in the configuration are used.
                    if (Config?.GetSignalWithSignalId(tmpSig.Id) != null)
                    {
                        return tmpSig;
                    }
                }

                index--;
            }
            return null;
        }

        /// <returns><c>null</c> if <c>SignalsById</c> is empty</returns>
        private ISignal GetLastSelectedOrFirstSignal(string typedString, bool trueByIdFalseByName, out int foundIndex)
        {
            // Index from the id list; empty text falls back to the first id entry.
            ISignal returnValue = GetLastSelectedSignal(typedString, trueByIdFalseByName, out foundIndex);
            if (returnValue != null && foundIndex >= 0)
            {
                return returnValue;
            }
            // No recent match: the first entry of the id list, if any.
            if (SignalsById.Count > 0)
            {
                foundIndex = 0;
                return SignalsById[0];
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// The index is looked up in SignalsById.
        /// </summary>
        private ISignal GetLastSelectedSignal(string typedString, bool trueByIdFalseByName, out int foundIndex)
        {
            ISignal returnValue = GetLastSelectedSignal(typedString, trueByIdFalseByName);
            if (returnValue != null)
            {
                foundIndex = SignalsById.IndexOf(returnValue);
                if (foundIndex >= 0)
                {
                    return returnValue;
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Walks the recent strings from newest to oldest.
        /// </summary>
        private GenericListItem GetLastSelectedString(string typedString)
        {
            int index = lastSelectedStrings.GetMostRecentIndex();
            while (index >= 0)
            {
                GenericListItem tmpSig = lastSelectedStrings.Get(index);
                if (tmpSig.Name.StartsWith(typedString, StringComparison.InvariantCultureIgnoreCase))
                {
                    return tmpSig;
                }

                index--;
            }
            return null;
        }

        /// <summary>
        /// Matched back to Strings by name and comment, because the cache may have been rebuilt
        /// with new items since the choice was recorded; the last equal entry wins.
        /// </summary>
        private GenericListItem GetLastSelectedString(string typedString, out int foundIndex)
        {
            foundIndex = -1;
            GenericListItem returnValue = GetLastSelectedString(typedString);
            if (returnValue != null)
            {
                for (int i = 0; i < Strings.Count; i++)
                {
                    if (Strings[i].Name == returnValue.Name &&
                        Strings[i].Comment == returnValue.Comment)
                        foundIndex = i;
                }

                if (foundIndex >= 0)
                {
                    return returnValue;
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Walks the recent sections from newest to oldest.
        /// </summary>
        private GenericListItem GetLastSelectedTechnoSection(string typedString)
        {
            int index = lastSelectedTechnoSections.GetMostRecentIndex();
            while (index >= 0)
            {
                GenericListItem tmpSig = lastSelectedTechnoSections.Get(index);
                if (tmpSig.Name.StartsWith(typedString, StringComparison.InvariantCultureIgnoreCase))
                {
                    return tmpSig;
                }

                index--;
            }
            return null;
        }

        /// <summary>
        /// Matched back to TechnoSections by name and comment; the last equal entry wins.
        /// </summary>
        private GenericListItem GetLastSelectedTechnoSection(string typedString, out int foundIndex)
        {
            foundIndex = -1;
            GenericListItem returnValue = GetLastSelectedTechnoSection(typedString);
            if (returnValue != null)
            {
                for (int i = 0; i < TechnoSections.Count; i++)
                {
                    if (TechnoSections[i].Name == returnValue.Name &&
                        TechnoSections[i].Comment == returnValue.Comment)
                        foundIndex = i;
                }

                if (foundIndex >= 0)
                {
                    return returnValue;
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// Walks the recent placeholders from newest to oldest.
        /// </summary>
        private PlaceholderDefinition GetLastSelectedPlaceholder(string typedString)
        {
            int index = lastSelectedPlaceholders.GetMostRecentIndex();
            while (index >= 0)
            {
                PlaceholderDefinition tmpFunc = lastSelectedPlaceholders.Get(index);
                if (tmpFunc.PlaceholderString.StartsWith(typedString, StringComparison.InvariantCultureIgnoreCase))
                {
                    return tmpFunc;
                }

                index--;
            }
            return null;
        }

        /// <summary>
        /// Matched back to Placeholders by placeholder string; the last equal entry wins.
        /// </summary>
        private PlaceholderDefinition GetLastSelectedPlaceholder(string typedString, out int foundIndex)
        {
            foundIndex = -1;
            PlaceholderDefinition returnValue = GetLastSelectedPlaceholder(typedString);
            if (returnValue != null)
            {
                for (int i = 0; i < Placeholders.Count; i++)
                {
                    if (Placeholders[i].PlaceholderString == returnValue.PlaceholderString)
                        foundIndex = i;
                }

                if (foundIndex >= 0)
                {
                    return returnValue;
                }
            }
            foundIndex = -1;
            return null;
        }

        /// <summary>
        /// A recent function counts only if the given list contains that same object.
        /// </summary>
        private object GetLastSelectedFunctionInfo(string typedString, List<PluginFunctionInfo> functions)
        {
            int index = lastSelectedFunctions.GetMostRecentIndex();
            while (index >= 0)
            {
                //Selected lastSelectedFunction retrieved per index backward.
                PluginFunctionInfo tmpFunc = lastSelectedFunctions.Get(index) as PluginFunctionInfo;
                if (GetFunctionName(tmpFunc).StartsWith(typedString, StringComparison.InvariantCultureIgnoreCase)
                    && functions.Contains(tmpFunc))
                {
                    return tmpFunc;
                }

                index--;
            }
            return null;
        }

        /// <summary>
        /// The index in the given list is returned with the function.
        /// </summary>
        private object GetLastSelectedFunctionInfo(string typedString, List<PluginFunctionInfo> functions, out int foundIndex)
        {
            PluginFunctionInfo returnValue = GetLastSelectedFunctionInfo(typedString, functions) as PluginFunctionInfo;
            if (returnValue != null)
            {
                foundIndex = functions.IndexOf(returnValue);
                if (foundIndex >= 0)
                {
                    return returnValue;
                }
            }
            foundIndex = -1;
            return null;
        }


        private static void AddToLastSelectedSignals(string typedString, ISignal selectedSignal)
        {
            //Ignore string, because signal Ids are unique and current one is best match.
            lastSelectedSignals.Add(selectedSignal);
        }

        private static void AddToLastSelectedPlaceholders(string typedString, PlaceholderDefinition selectedPlaceholderDefinition)
        {
            //Ignore string, because placeholder names are unique and current one is best match.
            lastSelectedPlaceholders.Add(selectedPlaceholderDefinition);
        }

        /// <summary>
        /// A technostring section is recorded as the matching entry of the Strings list, so string
        /// completion can offer it again.
        /// </summary>
        private void AddToLastSelectedStrings(string typedString, GenericListItem genericListItem, bool convertFromTechnoSection = false)
        {
            //Ignore string, because string names are unique and current one is best match.
            if (!convertFromTechnoSection)
            {
                // Ordinary strings are recorded as they are.
                lastSelectedStrings.Add(genericListItem);
            }
            else
            {
                if (!(genericListItem is TechnostringSectionItem techno))
                {
                    return;
                }
                // The matching Strings entry is found by config and section; if none exists,
                // nothing is recorded.
                foreach (GenericListItem item in Strings)
                {
                    if (item is TechnostringSectionItem tt &&
                        tt.TechnoStringConfig == techno.TechnoStringConfig &&
                        tt.TechnoStringSection == techno.TechnoStringSection)
                    {
                        lastSelectedStrings.Add(tt);
                        break;
                    }
                }
            }
        }

        private static void AddToLastSelectedTechnoSections(string typedString, GenericListItem genericListItem)
        {
            //Ignore string, because section names are unique and current one is best match.
            lastSelectedTechnoSections.Add(genericListItem as TechnostringSectionItem);
        }


        /// <param name="typedString">Actually this one != selectedFunctionInfo.Name, 
        /// the string the user has typed (just written no real autocompletion)</param>
        private static void AddToLastSelectedFunctions(string typedString, object selectedFunctionInfo)
        {
            //Ignore string, because function names are unique and current one is best match.
            lastSelectedFunctions.Add(selectedFunctionInfo);
        }
        #endregion

        #endregion
        #endregion
        #region parsing, selecting an intellisense item


        /// <summary>
        /// Interpret the expression as a list of ExpressionElements 
        /// such as signals, functions, placeholders.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns></returns>
        public ParsedExpression ParseExpression(string expression)
        {
            // A new SimpleExpressionParser built on this item is used for each call.
            SimpleExpressionParser parser = new SimpleExpressionParser(this);
            return parser.ParseExpression(expression);
        }

        /// <summary>
        /// Parse the expression until the item that the clicked character
        /// of the signal was found in. This method is usefull for determining
        /// the item that was selected in the gridcontrol.
        /// The first clicked character that is found, is at the front when multiple
        /// characters are in front of the mouse.
        /// </summary>
        /// <param name="gridControl"></param>
        /// <param name="vi"></param>
        /// <param name="expression">The expression to parse</param>
        /// <param name="gridControlCoordinates">The position of the mous (at MouseDown)</param>
        /// <returns> the item on which the user clicked, null if the position doesn't match the expression.</returns>
        public object GetClickedItem(GridControl gridControl, ButtonEditViewInfo vi, string expression, Point gridControlCoordinates)
        {
            List<ParsedExpressionItem> parsedExpressionItems = ParseExpression(expression).ParsedItems;
            // One character range per parsed item, from StartIndex through EndIndex inclusive; 3
            // to 7 gives a length of 5.
            CharacterRange[] ranges = new CharacterRange[parsedExpressionItems.Count];
            for (int i = 0; i < parsedExpressionItems.Count; i++)
            {
                CharacterRange characterRange = new CharacterRange { First = parsedExpressionItems[i].StartIndex, Length = parsedExpressionItems[i].EndIndex - parsedExpressionItems[i].StartIndex + 1 };
                ranges[i] = characterRange;
            }
            // A copy of the cell's paint format, so the ranges are measured as the text is drawn.
            StringFormat sf = new StringFormat(vi.PaintAppearance.GetStringFormat());
            sf.SetMeasurableCharacterRanges(ranges);
            ExpressionEditPainter ps = Painter as ExpressionEditPainter;
            if (ps == null)
            {
                return null;
            }
            // The content rectangle from the last paint; an empty one means there is nothing to
            // hit.
            Rectangle contentBounds = ps.ContentRectangle;
            if (contentBounds.IsEmpty)
            {
                return null;
            }
            if (contentBounds.Height == 0 || contentBounds.Width == 0)
            {
                return null;
            }
            Region[] regions = null;
            try
            {
                using (Graphics gr = gridControl.CreateGraphics())
                {
                    // The measurement uses the cell font and the same bounds as painting.
                    regions = gr.MeasureCharacterRanges(expression, vi.PaintAppearance.Font, contentBounds, sf);
                    for (int i = 0; i < regions.Length; i++)
                    {
                        RectangleF rectangleF = regions[i].GetBounds(gr);
                        // Only the x position is compared, and the first item in parse order that
                        // covers it is returned.
                        if (rectangleF.Left <= gridControlCoordinates.X && gridControlCoordinates.X <= rectangleF.Right)
                        {
                            return parsedExpressionItems[i].Item;
                        }
                    }
                }
            }
            finally
            {
                // The measured regions are disposed whether or not an item was found.
                if (regions != null)
                {
                    foreach (Region region in regions)
                    {
                        region?.Dispose();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tracks a skipped region while counting arguments; SkipCount is the nesting depth of the
        /// same bracket kind.
        /// </summary>
        private class EscapePart
        {
            public readonly char OpenCharacter;
            public readonly char CloseCharacter;
            public int SkipCount;
            /// <summary>
            /// Quote form: no open character, so the next quote ends the part.
            /// </summary>
            public EscapePart(char closeCharacter)
            {
                OpenCharacter = '\0';
                CloseCharacter = closeCharacter;
                SkipCount = 1;
            }
            /// <summary>
            /// Bracket form: the same open character nests and raises the depth.
            /// </summary>
            public EscapePart(char openCharacter, char closeCharacter)
            {
                OpenCharacter = openCharacter;
                CloseCharacter = closeCharacter;
                SkipCount = 1;
            }
        }
        #endregion
    }
}
