/*
 * Enums that mirror Win32 values: an error code with NOERROR as 0, window style bits on a long
 * base, and four icon kinds numbered 0 to 3 in a second namespace.
 */
using System.Xml.Serialization;

namespace qualelia.Utility.Win32
{
	public enum WinErrors : int
	{
		NOERROR = 0
	}

	public enum WindowStyles : long
	{
		WS_OVERLAPPED = 0x00000000,
		/// <summary>
		/// The long base keeps 0x80000000 positive, because this value is outside the range of int.
		/// </summary>
		WS_POPUP = 0x80000000,
		WS_CHILD = 0x40000000,
		WS_MINIMIZE = 0x20000000,
		WS_VISIBLE = 0x10000000,
		WS_DISABLED = 0x8000000,
		WS_CLIPSIBLINGS = 0x4000000,
		WS_CLIPCHILDREN = 0x2000000,
		WS_MAXIMIZE = 0x1000000,
		WS_CAPTION = (WS_BORDER | WS_DLGFRAME),  /* WS_BORDER | WS_DLGFRAME */
		WS_BORDER = 0x800000,
		WS_DLGFRAME = 0x400000,
		WS_VSCROLL = 0x200000,
		WS_HSCROLL = 0x100000,
		WS_SYSMENU = 0x80000,
		WS_THICKFRAME = 0x40000,
		WS_GROUP = 0x20000,
		WS_TABSTOP = 0x10000,

		/// <summary>
		/// These reuse the WS_GROUP and WS_TABSTOP bits, just as Win32 itself does.
		/// </summary>
		WS_MINIMIZEBOX = 0x20000,
		WS_MAXIMIZEBOX = 0x10000,

		WS_TILED = WS_OVERLAPPED,
		WS_ICONIC = WS_MINIMIZE,
		WS_SIZEBOX = WS_THICKFRAME,



		WS_POPUPWINDOW = (WS_POPUP | WS_BORDER | WS_SYSMENU),

		/// <summary>
		/// This resolves to 0xCF0000: the 0xC00000 caption plus 0x80000, 0x40000, 0x20000 and
		/// 0x10000.
		/// </summary>
		WS_OVERLAPPEDWINDOW = (WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX),
		WS_TILEDWINDOW = (WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX),
		WS_CHILDWINDOW = (0x40000000)

	}
}

namespace cytaRio.QuadaRo
{
	/// <summary>
	/// The different MessageBoxIcon types
	/// </summary>
	public enum SystemIconType
	{
		Error,
		Information,
		Question,
		Warning
	}
}
