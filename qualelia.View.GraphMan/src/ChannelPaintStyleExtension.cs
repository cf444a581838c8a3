/*
 * Extension methods on ChannelPaintStyle: one tells whether a style paints text, the other maps
 * each style to its description from the localized resources.
 */
using System;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Some functions for paint style
	/// </summary>
	internal static class ChannelPaintStyleExtension
	{
		public static bool IsText(this ChannelPaintStyle style)
		{
			// Only the four text variants count as text; Symbol and all line and filled styles
			// return false.
			return (style == ChannelPaintStyle.Text ||
				style == ChannelPaintStyle.TextBold ||
				style == ChannelPaintStyle.TextItalic ||
				style == ChannelPaintStyle.TextBoldItalic);
		}
		
		public static String GetDescription(this ChannelPaintStyle style)
		{
			switch(style)
			{
				case ChannelPaintStyle.Line:
					return Properties.Resources.ChannelPaintStyleLine;
				case ChannelPaintStyle.FilledLine:
					return Properties.Resources.ChannelPaintStyleFilled;
				case ChannelPaintStyle.Text:
					return Properties.Resources.ChannelPaintStyleText;
				case ChannelPaintStyle.FilledLineBottom:
					return Properties.Resources.ChannelPaintStyleFilledBottom;
				case ChannelPaintStyle.FilledLineTop:
					return Properties.Resources.ChannelPaintStyleFilledTop;
				case ChannelPaintStyle.TextBold:
					return Properties.Resources.ChannelPaintStyleTextBold;
				case ChannelPaintStyle.TextItalic:
					return Properties.Resources.ChannelPaintStyleTextItalic;
				case ChannelPaintStyle.TextBoldItalic:
					return Properties.Resources.ChannelPaintStyleTextBoldItalic;
				case ChannelPaintStyle.Symbol:
				// Symbol and any value without its own case share the Symbol description.
				default:
					return Properties.Resources.ChannelPaintStyleSymbol;
			}
		}
	}
}
