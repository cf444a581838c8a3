using System;
using System.Runtime.InteropServices;

namespace qualelia.Utility.Win32
{
	/// <summary>
	/// WM_ACTIVATE states as defined by Win32.
	/// </summary>
	public enum ActivateState : int
	{
		WA_INACTIVE = 0,
		WA_ACTIVE = 1,
		WA_CLICKACTIVE = 2,
	}

	/// <summary>
	/// Fields are int (32-bit) here, as the native BITMAP uses 32-bit LONG, so this layout
	/// matches the native struct.
	/// </summary>
	public struct BITMAP
	{
		public int bmType;
		public int bmWidth;
		public int bmHeight;
		public int bmWidthBytes;
		public short bmPlanes;
		public short bmBitsPixel;
		public IntPtr bmBits;
	}

	/// <summary>
	/// Values for SetBkMode.
	/// </summary>
	public enum BackgroundMode : int
	{
		TRANSPARENT = 1,
		OPAQUE = 2
	}

	/// <summary>
	/// See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/picturex_8k4l.asp for more info.
	/// These are all the BLENDFUNCTION flags.
	/// </summary>
	public enum BlendFlags : byte
	{
		AC_SRC_OVER = 0x00,
		AC_SRC_ALPHA = 0x01,
	}
	
	public enum ComboBoxMessages: int
	{
		CB_GETDROPPEDSTATE = 0x157,
		
	}

	/// <summary>
	/// Flags for InitCommonControlsEx; ICC_WIN95_CLASSES is the OR of the first eight flags.
	/// </summary>
	public enum CommonControlInitFlags: int
	{
		ICC_LISTVIEW_CLASSES = 0x00000001, // listview, header
		ICC_TREEVIEW_CLASSES = 0x00000002, // treeview, tooltips
		ICC_BAR_CLASSES = 0x00000004, // toolbar, statusbar, trackbar, tooltips
		ICC_TAB_CLASSES = 0x00000008, // tab, tooltips
		ICC_UPDOWN_CLASS = 0x00000010, // updown
		ICC_PROGRESS_CLASS = 0x00000020, // progress
		ICC_HOTKEY_CLASS = 0x00000040, // hotkey
		ICC_ANIMATE_CLASS = 0x00000080, // animate
		ICC_WIN95_CLASSES = 0x000000FF,
		ICC_DATE_CLASSES = 0x00000100, // month picker, date picker, time picker, updown
		ICC_USEREX_CLASSES = 0x00000200, // comboex
		ICC_COOL_CLASSES = 0x00000400, // rebar (coolbar) control
		ICC_INTERNET_CLASSES = 0x00000800,
		ICC_PAGESCROLLER_CLASS = 0x00001000,   // page scroller
		ICC_NATIVEFNTCTL_CLASS = 0x00002000    // native font control
	}

	/// <summary>
	/// Common control messages are offsets from CCM_FIRST.
	/// </summary>
	public enum CommonControlMessages: int
	{
		CCM_FIRST = 0x2000,
		CCM_SETBKCOLOR = (CCM_FIRST + 1),
		CCM_SETCOLORSCHEME = (CCM_FIRST + 2),
		CCM_GETCOLORSCHEME = (CCM_FIRST + 3),
		CCM_GETDROPTARGET = (CCM_FIRST + 4),
		CCM_SETUNICODEFORMAT = (CCM_FIRST + 5),
		CCM_GETUNICODEFORMAT = (CCM_FIRST + 6),
		CCM_SETVERSION = (CCM_FIRST + 0x7),
	}


	/// <summary>
	/// CCS_LEFT, CCS_RIGHT and CCS_NOMOVEX combine CCS_VERT with the base styles.
	/// </summary>
	public enum CommonControlStyles : int
	{
		CCS_TOP = 1,
		CCS_NOMOVEY = 2,
		CCS_BOTTOM = 3,
		CCS_NORESIZE = 4,
		CCS_NOPARENTALIGN = 8,
		CCS_ADJUSTABLE = 32,
		CCS_NODIVIDER = 64,
		CCS_VERT = 128,
		CCS_LEFT = (CCS_VERT | CCS_TOP),
		CCS_RIGHT = (CCS_VERT | CCS_BOTTOM),
		CCS_NOMOVEX = (CCS_VERT | CCS_NOMOVEY)
	}

	/// <summary>
	/// For DllGetVersion; cbSize must be set to the struct size before the call.
	/// </summary>
	public struct DLLVERSIONINFO
	{
		public Int32 cbSize;
		public Int32 dwMajorVersion;
		public Int32 dwMinorVersion;
		public Int32 dwBuildNumber;
		public Int32 dwPlatformID;
	}

	/// <summary>
	/// Mixes drop effects and shell attribute flags in one enum; several names share one value, for
	/// example CANCOPY and DROPEFFECT_COPY.
	/// </summary>
	[Flags]
	public enum GetAttributeOfFlags : long
	{
		DROPEFFECT_NONE     = 0, // Drop target cannot accept the data.
		DROPEFFECT_COPY     = 1, // Drop results in a copy. The original data is untouched by the drag source.
		DROPEFFECT_MOVE     = 2, // Drag source should remove the data.
		DROPEFFECT_LINK     = 4, // Drag source should create a link to the original data.
		DROPEFFECT_SCROLL   = 0x80000000,    // Scrolling is taking place, or will take place, in the drop target.

		SFGAO_CANCOPY = DROPEFFECT_COPY, // can copy
		SFGAO_CANMOVE = DROPEFFECT_MOVE, // can move
		SFGAO_CANLINK = DROPEFFECT_LINK, // can link

		SFGAO_CANRENAME = 0x00000010, // can be renamed
		SFGAO_CANDELETE = 0x00000020, // can be deleted

		SFGAO_HASPROPSHEET = 0x00000040, // has a property sheet
		
		SFGAO_DROPTARGET = 0x00000100, // is a drop target

		// Capability Mask
		SFGAO_CAPABILITYMASK = 0x00000177,

		
		SFGAO_LINK = 0x00010000, // display as a link
		SFGAO_SHARE = 0x00020000, // display as shared
		SFGAO_READONLY = 0x00040000, // read-only link
		SFGAO_GHOSTED = 0x00008000, // ghosted icon
		SFGAO_HIDDEN = 0x00080000, // hidden object

		// Display Attributes Mask
		SFGAO_DISPLAYATTRMASK = 0x000F0000,

		
		SFGAO_FILESYSANCESTOR = 0x10000000, // may contain children with PKEY_FileSystem
		SFGAO_FOLDER          = 0x20000000, // support BindToObject(IID_IShellFolder)
		SFGAO_FILESYSTEM      = 0x40000000, // is a win32 file system object (file/folder/root)
		SFGAO_HASSUBFOLDER    = 0x80000000, // may contain children with SFGAO_FOLDER

		SFGAO_CONTENTSMASK = 0x80000000,    // these will vary depending on the target folder

		// validity flags
		SFGAO_VALIDATE        = 0x01000000, // have to prompt the user to get these attributes for the specified item (drives only)
		SFGAO_REMOVABLE       = 0x02000000, // contains removable media
		SFGAO_COMPRESSED      = 0x04000000, // compressed (has PKEY_FileAttributes)
		SFGAO_BROWSABLE       = 0x08000000, // supports IShellFolder::BindToObject() or has Assoc attributes that support it
		SFGAO_NONENUMERATED   = 0x00100000, // not returned from IEnumIDList; but can be bound to directly by name.
		SFGAO_NEWCONTENT      = 0x00200000, // has new content that user has not yet seen
	}

	/// <summary>
	/// Input and output of HDM_HITTEST: pt is set by the caller and flags and iItem are filled in.
	/// </summary>
	public struct HD_HITTESTINFO
	{
		// User provided
		public POINT pt;
		// Out Params
		public HeaderControlHitTestFlags flags;
		public int iItem;
	}

	public enum HeaderControlHitTestFlags: int
	{
		HHT_NOWHERE = 0x0001,
		HHT_ONHEADER = 0x0002,
		HHT_ONDIVIDER = 0x0004,
		HHT_ONDIVOPEN = 0x0008,
		HHT_ABOVE = 0x0100,
		HHT_BELOW = 0x0200,
		HHT_TORIGHT = 0x0400,
		HHT_TOLEFT = 0x0800,
	}

	/// <summary>
	/// Header messages are offsets from HDM_FIRST.
	/// </summary>
	public enum HeaderControlMessages: int
	{
		HDM_FIRST = 0x1200,
		HDM_GETITEMRECT = (HDM_FIRST + 7),
		HDM_HITTEST = (HDM_FIRST + 6),
		HDM_SETIMAGELIST = (HDM_FIRST + 8),
		HDM_GETITEMW = (HDM_FIRST + 11),
		HDM_ORDERTOINDEX = (HDM_FIRST + 15)
	}

	/// <summary>
	/// Header notifications count down from HDN_FIRST, which is negative.
	/// </summary>
	public enum HeaderControlNotifications: int
	{
		HDN_FIRST = -300,
		HDN_BEGINTRACKW = (HDN_FIRST - 26),
		HDN_ENDTRACKW = (HDN_FIRST - 27),
		HDN_ITEMCLICKW = (HDN_FIRST - 22),
	}
}
