/*
 * Provides a DevExpress popup form that paints a caption in its size bar, a tooltip controller
 * whose title can mix plain and bold segments, and a message hook that hides a popup or hint on
 * outside clicks or deactivation. The popup form widens itself on load so the caption fits, and
 * shortens the caption with trailing dots when it does not. Bold segments are read from the show
 * args' sorted BoldRanges through the static GetRange helper. DrawTitle when painting and
 * CalcTextSizeBoldSupport when measuring walk that helper the same way. The hook calls back into
 * an IControlWithHideSupport, which the popup form implements.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ToolTip.ViewInfo;
using DevExpress.Utils.Win.Hook;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;

namespace cytaRio.QuadaRo.Controls.Grid
{
	/// <summary>
	/// Implements popup control window (form) showing control text in the top of the control
	/// </summary>
	/// <remarks>In this case it is possible to show the text that is bigger than the displayed area (as the form will be automatically resized)</remarks>
	internal class PopupContainerFormWithLabel : PopupContainerForm, IControlWithHideSupport
	{
		/// <summary>
		/// Caption painted in the size bar; ChangeLabelText replaces it and triggers a repaint.
		/// </summary>
		private string labelText;
		/// <summary>
		/// Pixels kept free right of the caption, used both when painting and when computing the
		/// required width.
		/// </summary>
		private const int additionalWidthForText = 5;
		private const int additionalOffset = 3;
		/// <summary>
		/// Captions shorter than this after truncation are not painted at all.
		/// </summary>
		private const int minTextLength = 4;
		/// <summary>
		/// Win32 GetAncestor flag that asks for the root window of a handle.
		/// </summary>
		private const int GA_ROOT = 2;
		/// <summary>
		/// Win32 SetWindowLong index that sets the owner of a top-level window.
		/// </summary>
		private const int GWL_HWNDPARENT = -8;

		/// <summary>
		/// Shared by measuring and drawing: vertically centered and never wrapped.
		/// </summary>
		private readonly StringFormat stringFormat = new StringFormat();

		public PopupContainerFormWithLabel(PopupContainerEdit ownerEdit, string labelText) : base(ownerEdit)
		{
			this.labelText = labelText;
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.FormatFlags = StringFormatFlags.NoWrap;
		}

		/// <summary>
		/// Only repaints; the width is not recomputed, so a longer caption gets shortened by
		/// GetTextToPaint instead.
		/// </summary>
		public void ChangeLabelText(string labelText)
		{
			this.labelText = labelText;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Width between the close button's right edge and the size grip, minus a margin; e.g.
			// bounds right 300, close button right 20, grip 16 gives 300 - 20 - 16 - 5 = 259
			// pixels.
			int availableWidth = ViewInfo.Bounds.Right - ViewInfo.CloseButtonRect.Right -
			                     ViewInfo.SizeGripRect.Width -
			                     additionalWidthForText;
			string textToPaint = GetTextToPaint(availableWidth, e, stringFormat);
			// GetTextToPaint stops shortening at three characters (for example "A.."). Such a stub
			// is skipped, and so is a caption that was under four characters to begin with.
			if (textToPaint.Length < minTextLength)
				return;
			// Starts just right of the close button and spans the size bar's height, where
			// LineAlignment centers the text.
			Rectangle realRect = new Rectangle(ViewInfo.CloseButtonRect.Right + additionalOffset, ViewInfo.SizeBarRect.Top,
				availableWidth, ViewInfo.SizeBarRect.Height);
			e.Graphics.DrawString(textToPaint, Font, new SolidBrush(ForeColor), realRect, stringFormat);
		}

		/// <summary>
		/// Appends ".." once, then removes the character just before the dots until the GDI+
		/// measured width fits or three characters remain. E.g. a too-wide "Signal" becomes
		/// "Signa.." in the first pass, then "Sign..". A caption that already fits comes back
		/// unchanged, without dots.
		/// </summary>
		private string GetTextToPaint(int availableWidth, PaintEventArgs e, StringFormat format)
		{
			string result = labelText;
			// True until the dots have been appended, so they are added only in the first pass.
			bool endingAdded = true;
			while (result.Length > 3 && availableWidth < e.Graphics.MeasureString(result, Font, int.MaxValue, format).Width)
			{
				if (endingAdded)
				{
					result += "..";
					endingAdded = false;
				}
				result = result.Remove(result.Length - 3, 1);
			}
			return result;
		}
		
		/// <summary>
		/// Sums the area left of the caption, the caption width measured by TextRenderer, the size
		/// grip and the right margin; OnLoad uses the sum as a minimum width.
		/// </summary>
		public int GetRequiredWidthToShowText()
		{
			var leftPartWidth = ViewInfo.CloseButtonRect.Right - ViewInfo.Bounds.Left;
			var textWidth = TextRenderer.MeasureText(labelText, Font).Width;
			int result = leftPartWidth + textWidth + ViewInfo.SizeGripRect.Width + additionalWidthForText;
			return result;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			int requiredWidth = GetRequiredWidthToShowText();
			// The form only grows here, so a short caption leaves the default width as it is.
			if (Width < requiredWidth)
				Width = requiredWidth;
		}

		#region IControlWithHideSupport members

		/// <summary>
		/// The hook calls this in TooltipSupport mode; this form has nothing to hide then.
		/// </summary>
		public void HideTypeSupport()
		{
		}

		public void HidePopupHint()
		{
			// Only a GridExpressionEdit owner has a hint to hide; with any other owner, this does
			// nothing.
			var edit = OwnerEdit as GridExpressionEdit;
			if (edit != null)
				edit.HidePopupHint();
		}

		#endregion

		#region Bug with closing popup when parent form deactivated

		/// <summary>
		/// When the owner editor is not on a WinForms Form, for example when hosted in a foreign
		/// window, the popup's owner window is set to the editor's top-level window. This ties the
		/// popup to the window that is actually being activated and deactivated (Windows only: the
		/// user32 calls do not exist elsewhere).
		/// </summary>
		public override void ShowPopupForm()
		{
			base.ShowPopupForm();
			var hostForm = OwnerEdit.FindForm();
			if (hostForm == null && Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				// GA_ROOT gives the top-level window that contains the editor's handle, even
				// through foreign parent windows.
				var parentOfHandle = GetAncestor(OwnerEdit.Handle, GA_ROOT);
				// On a top-level window, GWL_HWNDPARENT sets the owner rather than the parent, so
				// that root window becomes the popup's owner.
				SetWindowLongPtr(Handle, GWL_HWNDPARENT, parentOfHandle);
			}
		}

		/// <summary>
		/// Picks the export that matches the process bitness: 64-bit user32 exports
		/// SetWindowLongPtr, while 32-bit user32 offers SetWindowLong with an int value.
		/// </summary>
		private static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
		{
			if (IntPtr.Size == 8) return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
			// In a 32-bit process, a window handle fits in 32 bits, so ToInt32 keeps the whole
			// value.
			return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
		}

		[DllImport("user32.dll", ExactSpelling = true)]
		static extern IntPtr GetAncestor(IntPtr hwnd, Int32 flags);

		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
		static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		#endregion Bug with closing popup when parent form deactivated
	}

	/// <summary>
	/// Supports bold title tool tip
	/// </summary>
	public class ToolTipControllerShowEventArgsBoldTitleSupport : ToolTipControllerShowEventArgs
	{
		public ToolTipControllerShowEventArgsBoldTitleSupport()
		{
			// Starts empty; with no ranges, the title draws and measures like the base tooltip.
			this.BoldRanges = new System.Collections.Generic.List<System.Drawing.CharacterRange>();
		}

		/// <summary>
		/// Ignores negative starts and zero or negative lengths, then re-sorts and merges; adding
		/// (0,3) and then (3,2) leaves the single range (0,5).
		/// </summary>
		public void AddTitleBoldRegion(int startIndex, int length)
		{
			if (startIndex < 0 || length <= 0) return;
			this.BoldRanges.Add(new System.Drawing.CharacterRange(startIndex, length));
			this.PruneBoldStartAndEndIndices();
		}

		/// <summary>
		/// Sorts by First, then walks from the second-to-last range down to the first. Each range
		/// absorbs its current right neighbour when they touch or overlap, keeping the larger end.
		/// With (2,4) and (4,1): 2+4 &gt;= 4, and the length becomes max(4, 5-2) = 4, so (2,4)
		/// stays and (4,1) is removed.
		/// </summary>
		protected void PruneBoldStartAndEndIndices()
		{
			this.BoldRanges.Sort(new Comparison<System.Drawing.CharacterRange>(this.CompareCharacterRanges));
			if (this.BoldRanges.Count <= 1) return;
			for (int i = this.BoldRanges.Count - 2; i >= 0; i--)
			{
				var fromRange = this.BoldRanges[i];
				var toRange = this.BoldRanges[i + 1];
				if (fromRange.First + fromRange.Length >= toRange.First)
				{
					fromRange.Length = Math.Max(fromRange.Length, (toRange.First + toRange.Length) - fromRange.First);
					this.BoldRanges[i] = fromRange;
					this.BoldRanges.Remove(toRange);
				}
			}
		}

		/// <summary>
		/// Orders by start only; ranges with equal starts get no defined order, since List.Sort is
		/// not stable.
		/// </summary>
		protected int CompareCharacterRanges(System.Drawing.CharacterRange r1, System.Drawing.CharacterRange r2)
		{
			return r1.First.CompareTo(r2.First);
		}

		/// <summary>
		/// Title ranges drawn bold. GetRange expects them sorted by start, which AddTitleBoldRegion
		/// ensures but direct adds to this list do not.
		/// </summary>
		public System.Collections.Generic.List<System.Drawing.CharacterRange> BoldRanges { get; }

		/// <summary>
		/// Equal when the base args are equal and, if obj is also this type, the bold ranges match
		/// in count and order. A base-equal obj of another type also counts as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj)) return false;
			var other = obj as ToolTipControllerShowEventArgsBoldTitleSupport;
			if (other != null)
			{
				if (other.BoldRanges.Count != this.BoldRanges.Count) return false;
				for (int i = 0; i < this.BoldRanges.Count; i++)
				{
					if (!this.BoldRanges[i].Equals(other.BoldRanges[i]))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses only the base hash, which stays consistent with Equals because equal objects must
		/// first be base-equal.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// Supports bold title tool tip
	/// </summary>
	public class TooltipControllerBoldTitleSupport : ToolTipController
	{
		public TooltipControllerBoldTitleSupport()
		{
			// With the Standard type, CreateViewInfo returns the bold-aware view info; SuperTip
			// uses the base one.
			CurrentToolTipType = ToolTipType.Standard;
			// Replaces the base class's private showArgs field with the bold-aware args type; if
			// no field has that name, nothing is replaced.
			var fieldInfo = typeof(ToolTipController).GetField("showArgs",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			fieldInfo?.SetValue(this, new ToolTipControllerShowEventArgsBoldTitleSupport());
		}

		protected override ToolTipViewInfoBase CreateViewInfo()
		{
			if (CurrentToolTipType == ToolTipType.SuperTip) return base.CreateViewInfo();
			return new ToolTipViewInfoBoldTitleSupport();
		}

		protected override void DrawToolWindow(GraphicsCache cache)
		{
			// Only the bold-aware view info is painted; with any other view info, such as a
			// SuperTip one, this override draws nothing.
			var vi = ViewInfo as ToolTipViewInfoBoldTitleSupport;
			if (vi == null)
				return;
			ToolTipControllerShowEventArgs showEventArgs = this.CloneCurrentShowArgs();
			ToolWindow.DrawBackground(cache, vi.PaintAppearance);
			ToolTipControllerCustomDrawEventArgs drawEventArgs = new ToolTipControllerCustomDrawEventArgs(cache, showEventArgs, vi.ContentBounds);
			// CustomDraw is raised first; when a handler sets Handled, the image, text and title
			// are all skipped.
			this.OnCustomDraw(drawEventArgs);
			if (drawEventArgs.Handled)
				return;
			ToolTipControllerImage image = new ToolTipControllerImage(showEventArgs);
			if (image.HasImage)
				image.Draw(cache, vi.ImageBounds.X, vi.ImageBounds.Y);
			// Body text and image draw as usual; only the title goes through segmented bold
			// drawing.
			DrawStringSimple(cache, showEventArgs.ToolTip, vi.PaintAppearance, vi.TextBounds);
			this.DrawTitle(vi, ref cache);
		}

		/// <summary>
		/// Draws the title left to right in the alternating plain and bold segments that GetRange
		/// returns. Each DrawStringSpecial call moves rect past the text it drew, and drawing stops
		/// when the width is used up or GetRange reports the end. E.g. "Speed limit" with bold
		/// (6,5) draws plain "Speed ", then bold "limit", skips an empty tail and then stops.
		/// </summary>
		private void DrawTitle(ToolTipViewInfoBoldTitleSupport vi, ref GraphicsCache cache)
		{
			System.Collections.Generic.List<System.Drawing.CharacterRange> boldIndices = new System.Collections.Generic.List<System.Drawing.CharacterRange>();
			ToolTipControllerShowEventArgs showEventArgs = this.CloneCurrentShowArgs();
			var customArgs = showEventArgs as ToolTipControllerShowEventArgsBoldTitleSupport;
			if (customArgs != null)
				boldIndices = customArgs.BoldRanges;
			// Args of another type, or args without bold ranges, draw the whole title in one plain
			// call.
			if (boldIndices.Count == 0)
			{
				DrawStringSimple(cache, showEventArgs.Title, vi.PaintAppearanceTitle, vi.TitleBounds);
				return;
			}
			// The no-wrap format keeps each segment on one line, so segments sit side by side.
			StringFormat stringFormat = Style.TextOptions.GetStringFormat(TextOptions.DefaultOptionsNoWrap);
			Rectangle rect = vi.TitleBounds;
			string text = showEventArgs.Title;
			using (Font boldFont = new Font(vi.PaintAppearanceTitle.Font, FontStyle.Bold))
			{
				int iteratorIndex = 0;
				while (rect.Width > 0)
				{
					bool isBoldIndex;
					System.Drawing.CharacterRange range = ToolTipViewInfoBoldTitleSupport.GetRange(text.Length, boldIndices, out isBoldIndex, iteratorIndex);
					if (range.First < 0) //end of string
						return;
					var str = text.Substring(range.First, range.Length);
					if (str.Length > 0)
					{
						var font = isBoldIndex ? boldFont : vi.PaintAppearanceTitle.Font;
						DrawStringSpecial(cache.Graphics, vi.PaintAppearanceTitle.GetForeBrush(cache), ref rect, stringFormat, str,
							font);
					}
					// Advances even past empty segments, so even indices stay plain and odd ones
					// bold.
					iteratorIndex++;
				}
			}
		}

		/// <summary>
		/// Draws the text into rect and measures the whole string with a cloned format, leaving the
		/// caller's format unchanged. It then moves rect's left edge right by that width, truncated
		/// to whole pixels. The shrinking Width ends the caller's loop once it reaches zero.
		/// </summary>
		private static void DrawStringSpecial(System.Drawing.Graphics g, Brush brush, ref Rectangle rect, StringFormat format, string text, System.Drawing.Font font)
		{
			g.DrawString(text, font, brush, rect, format);
			using (StringFormat stringFormat = (StringFormat)format.Clone())
			{
				stringFormat.SetMeasurableCharacterRanges(new System.Drawing.CharacterRange[]
				{
					new System.Drawing.CharacterRange(0, text.Length)
				});
				var measures = g.MeasureCharacterRanges(text, font, rect, stringFormat);
				g.DrawString(text, font, brush, rect, format);
				int textWidth = (int)measures[0].GetBounds(g).Width;
				rect.X += textWidth;
				rect.Width -= textWidth;
			}
		}

		private void DrawStringSimple(GraphicsCache cache, string text, AppearanceObject appearance, Rectangle bounds)
		{
			// Null or empty text draws nothing.
			if (string.IsNullOrEmpty(text)) return;
			cache.DrawString(text, appearance.Font, appearance.GetForeBrush(cache), bounds, this.Style.TextOptions.GetStringFormat(TextOptions.DefaultOptionsMultiLine));
		}

		/// <summary>
		/// Calculates the layout for args at the origin and returns its content height; returns 1
		/// when the view info is not the bold-aware one.
		/// </summary>
		public int CalculateHeight(ToolTipControllerShowEventArgsBoldTitleSupport args)
		{
			var vi = ViewInfo as ToolTipViewInfoBoldTitleSupport;
			if (vi == null) return 1;
			vi.Calculate(args, new Point(0, 0));
			return vi.ContentBounds.Height;
		}
	}

	/// <summary>
	/// Supports bold title tool tip
	/// </summary>
	public class ToolTipViewInfoBoldTitleSupport : ToolTipViewInfo
	{
		public ToolTipViewInfoBoldTitleSupport()
		{
		}

		/// <summary>
		/// Uses the base size for args of another type or with no bold ranges; otherwise measures
		/// the title segment by segment.
		/// </summary>
		protected override Size CalcTitleSize()
		{
			ToolTipControllerShowEventArgsBoldTitleSupport args = ShowArgs as ToolTipControllerShowEventArgsBoldTitleSupport;
			if (args == null)
			{
				return base.CalcTitleSize();
			}
			if (args.BoldRanges.Count == 0)
			{
				return base.CalcTitleSize();
			}
			return CalcTextSizeBoldSupport(args.Title, this.PaintAppearanceTitle, args.BoldRanges);
		}

		/// <summary>
		/// Maps an iterator index to one segment: index 2k is the plain gap before bold range k, or
		/// the tail when k equals the count, and index 2k+1 is bold range k. Returns First -1 as
		/// the end marker. With bold ranges (2,3) and (7,1) in 10 characters: 0→(0,2), 1→(2,3),
		/// 2→(5,2), 3→(7,1), 4→(8,2), 5→end.
		/// </summary>
		public static System.Drawing.CharacterRange GetRange(int textLength, System.Collections.Generic.List<System.Drawing.CharacterRange> boldIndices, out bool bold, int iteratorIndex)
		{
			int listIndex = iteratorIndex / 2;
			bold = iteratorIndex % 2 != 0;
			// A last range that ends beyond the text ends iteration at index 0, so neither
			// painting nor measuring yields any title segment.
			if (boldIndices.Count == 0 || boldIndices[boldIndices.Count - 1].First + boldIndices[boldIndices.Count - 1].Length > textLength ||
				textLength <= 0 || iteratorIndex > 2 * boldIndices.Count)
			{
				bold = false;
				return new System.Drawing.CharacterRange(-1, 0);
			}
			if (listIndex == boldIndices.Count)
			{
				var range2 = boldIndices[boldIndices.Count - 1];
				int offset = range2.First + range2.Length;
				int length = textLength - offset;
				return new System.Drawing.CharacterRange(offset, length);
			}
			else if (bold)
			{
				return boldIndices[listIndex];
			}
			else
			{
				int offset;
				if (listIndex != 0)
				{
					var rangePrev = boldIndices[listIndex - 1];
					offset = rangePrev.First + rangePrev.Length;
				}
				else
				{
					offset = 0;
				}
				var rangeCurrent = boldIndices[listIndex];
				// The length is the gap to the next bold start. Ranges must be sorted and must not
				// overlap, because a negative gap makes the callers' Substring throw.
				int length = rangeCurrent.First - offset;
				return new System.Drawing.CharacterRange(offset, length);
			}
		}

		/// <summary>
		/// Adds up each segment's rounded-up width and keeps the tallest segment's height. It stops
		/// when segments run out or the running width passes two thirds of the working-area width
		/// (1280 pixels on a 1920-pixel screen). Segments come from ShowArgs' BoldRanges; the list
		/// parameter only selects the plain path when it is empty.
		/// </summary>
		protected System.Drawing.Size CalcTextSizeBoldSupport(string text, AppearanceObject appearance, System.Collections.Generic.List<System.Drawing.CharacterRange> boldStartEndIndices)
		{
			if (boldStartEndIndices.Count == 0)
			{
				return CalcTextSize(text, appearance);
			}
			System.Drawing.SizeF result = System.Drawing.SizeF.Empty;
			var boldRanges = (ShowArgs as ToolTipControllerShowEventArgsBoldTitleSupport).BoldRanges;
			// Borrows the shared DevExpress measuring graphics; the finally block releases it even
			// when measuring throws.
			GraphicsInfo.Default.AddGraphics(null);
			try
			{
				if (text != null && text.Length >= 65536)
				{
					text = text.Substring(0, 65535);
				}
				int maxWidth = this.GetWorkingArea(Point.Empty).Width * 2 / 3;
				var graphics = GraphicsInfo.Default.Cache.Graphics;
				var format = appearance.GetStringFormat(TextOptions.DefaultOptionsNoWrap);
				using (Font boldFont = new Font(appearance.Font, FontStyle.Bold))
				{
					float remainedWidth = maxWidth;
					int iteratorIndex = 0;
					while (remainedWidth > 0)
					{
						bool isBoldRange;
						var range = GetRange(text.Length, boldRanges, out isBoldRange, iteratorIndex);
						if (range.First < 0) break; // end of string
						if (range.Length > 0)
						{
							var str = text.Substring(range.First, range.Length);
							var currentSize = graphics.MeasureString(str, isBoldRange ? boldFont : appearance.Font, maxWidth, format);
							if (currentSize.Height > result.Height)
								result.Height = currentSize.Height;
							result.Width += (float)Math.Ceiling(currentSize.Width);
							remainedWidth -= currentSize.Width;
						}
						iteratorIndex++;
					}
				}
			}
			finally
			{
				GraphicsInfo.Default.ReleaseGraphics();
			}
			return System.Drawing.Size.Ceiling(result);
		}

		/// <summary>
		/// Fills the body and title appearances from the args, using the look-and-feel's info text
		/// and background colors where the args set none. The title's default font is regular, so
		/// bold comes only from BoldRanges unless the args' title appearance sets a font.
		/// </summary>
		protected override void UpdatePaintAppearance()
		{
			var lookAndFeel = GetLookAndFeel(ShowArgs);
			AppearanceDefault appearanceDefault = new AppearanceDefault(DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(lookAndFeel, SystemColors.InfoText), DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(lookAndFeel, SystemColors.Info), Color.Black);
			AppearanceHelper.Combine(PaintAppearance, new AppearanceObject[]
			{
				ShowArgs.Appearance
			}, appearanceDefault);
			AppearanceDefault appearanceDefault2 = new AppearanceDefault(DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(lookAndFeel, SystemColors.InfoText), DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(lookAndFeel, SystemColors.Info), Color.Black, new Font(AppearanceObject.DefaultFont, FontStyle.Regular));
			AppearanceHelper.Combine(PaintAppearanceTitle, new AppearanceObject[]
			{
				ShowArgs.AppearanceTitle
			}, appearanceDefault2);
		}
	}

	/// <summary>
	/// Watches window messages through the DevExpress HookManager. On outside clicks or
	/// deactivation, it asks the wrapped control to hide its type support or popup hint.
	/// </summary>
	class HookExpressionEditHideSupport : IHookController, IDisposable
	{
		private readonly IControlWithHideSupport controlWithHideSupport;
		private const int WM_ACTIVATEAPP = 0x001C;
		/// <summary>
		/// 0x0201–0x0208 span the client-area button down, up and double-click messages;
		/// 0x00A1–0x00A9 span the non-client ones.
		/// </summary>
		private const int WM_MINCLICK = 0x0201;
		private const int WM_MAXCLICK = 0x0208;
		private const int WM_ACTIVATE = 0x0006;
		private const int WM_MINNCCLICK = 0x00A1;
		private const int WM_MAXNCCLICK = 0x00A9;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_RBUTTONUP = 0x0205;
		private const int WM_MBUTTONUP = 0x0208;
		/// <summary>
		/// Client-area button-up messages are ignored, so only presses and double-clicks trigger
		/// the outside-click check; the non-client up messages are not in this list.
		/// </summary>
		private static readonly int[] upMessages = new int[]
		{
			WM_LBUTTONUP,
			WM_RBUTTONUP,
			WM_MBUTTONUP
		};
		private const int WA_INACTIVE = 0;

		/// <summary>
		/// Registers with the default HookManager at once; Dispose removes the registration.
		/// </summary>
		internal HookExpressionEditHideSupport(IControlWithHideSupport controlWithTooltip, HookExpressionMode mode)
		{
			this.controlWithHideSupport = controlWithTooltip;
			HookManager.DefaultManager.AddController(this);
			this.Mode = mode;
		}

		// Properties
		public HookExpressionMode Mode
		{ get; set; }

		// Methods
		public virtual void Dispose()
		{
			HookManager.DefaultManager.RemoveController(this);
		}

		/// <summary>
		/// Follows Parent links up to the outermost control; a control with no parent is returned
		/// itself.
		/// </summary>
		protected static Control GetParent(Control control)
		{
			Control result = control;
			while (result.Parent != null)
				result = result.Parent;
			return result;
		}

		/// <summary>
		/// Hides when the cursor is outside the control's display rectangle in screen coordinates.
		/// Does nothing when the hide-support object is not a Control.
		/// </summary>
		protected void CheckMouseDownTypeSupportTooltip(Control uselessControl, Point mousePosition)
		{
			Control controlWithTooltip = this.controlWithHideSupport as Control;
			if (controlWithTooltip == null)
			{
				return;
			}
			Rectangle screenRectangle = controlWithTooltip.RectangleToScreen(controlWithTooltip.DisplayRectangle);
			if (!screenRectangle.Contains(mousePosition))
			{
				HideIt();
			}
		}

		/// <summary>
		/// TooltipSupport mode hides the type support, Popup and AsynchrPopupLoading hide the popup
		/// hint, and any other mode does nothing.
		/// </summary>
		protected void HideIt()
		{
			if (Mode == HookExpressionMode.TooltipSupport)
			{
				this.controlWithHideSupport.HideTypeSupport();
			}
			else if (Mode == HookExpressionMode.Popup || Mode == HookExpressionMode.AsynchrPopupLoading)
			{
				this.controlWithHideSupport.HidePopupHint();
			}
		}

		/// <summary>
		/// Every path returns false. Deactivating the application hides in all modes, but
		/// deactivating a single window hides only in TooltipSupport mode.
		/// </summary>
		bool IHookController.InternalPreFilterMessage(int Msg, Control wnd, IntPtr HWnd, IntPtr WParam, IntPtr LParam)
		{
			Control control = Control.FromHandle(HWnd);
			if (control == null)
			{
				control = Control.FromChildHandle(HWnd);
			}
			if (Msg >= WM_MINCLICK && Msg <= WM_MAXCLICK || Msg >= WM_MINNCCLICK && Msg <= WM_MAXNCCLICK)
			{
				bool isUpMessage = Array.IndexOf(upMessages, Msg) != -1;
				if (isUpMessage)
				{
					return false;
				}
				CheckMouseDownTypeSupportTooltip(control, Control.MousePosition);
			}
			// For WM_ACTIVATEAPP, a zero WParam means the application is being deactivated.
			if (Msg == WM_ACTIVATEAPP && WParam.ToInt32() == 0)
			{
				HideIt();
			}
			// For WM_ACTIVATE, a zero WParam (WA_INACTIVE) means a window is being deactivated.
			if (Msg == WM_ACTIVATE && WParam == new IntPtr(0))
			{
				if (Mode == HookExpressionMode.TooltipSupport)
				{
					HideIt();
				}
			}
			return false;
		}

		bool IHookController.InternalPostFilterMessage(int Msg, Control wnd, IntPtr HWnd, IntPtr WParam, IntPtr LParam)
		{
			return false;
		}

		/// <summary>
		/// Checks IsHandleCreated before reading Handle, since reading Handle would create a
		/// missing handle; returns zero until one exists.
		/// </summary>
		IntPtr IHookController.OwnerHandle
		{
			get
			{
				Control control = this.controlWithHideSupport as Control;
				if (control != null && control.IsHandleCreated)
				{
					return control.Handle;
				}
				return IntPtr.Zero;
			}
		}
	}
}
