/*
 * Draws a movable line marker with a value label through a rubber band that a GraphManager
 * creates. Create must run before UpdateText, MoveToX or MoveToY, because those calls use the
 * rubber band that Create makes. The stored rectangle is kept relative to the bounds given to
 * Create, and each move sends it to the rubber band again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Utility;

namespace qualelia.View.GraphMan.Common
{
	public class LineControl : IDisposable
	{
		#region Variables

		/// <summary>
		/// Line position in bounds-local coordinates; MoveToX and MoveToY change only its X or Y.
		/// </summary>
		protected Rectangle lineRect;

		protected RubberBand rubberBand;

		#endregion
		#region Constructor

		public LineControl()
		{
			lineRect = new Rectangle(0,0,0,0);
		}

		#endregion
		#region IDisposable Members

		/// <summary>
		/// Clearing the field after disposing makes a second Dispose call do nothing.
		/// </summary>
		public void Dispose()
		{
			if (rubberBand != null)
			{
				rubberBand.Dispose();
				rubberBand = null;
			}
		}

		#endregion
		#region Functions
		public void Create(GraphManager manager, Rectangle bounds, Rectangle lineRect)
		{
			rubberBand = manager.CreateRubberBand( bounds, new Point(0,0) );
			this.lineRect = lineRect;
			// Converts to bounds-local coordinates: bounds at (100,50) and lineRect at (120,60)
			// give (20,10).
			this.lineRect.Offset( -bounds.X, -bounds.Y );
			rubberBand.MoveTo( this.lineRect );

			InitAdditionalValue( manager );
		}

		private void InitAdditionalValue( GraphManager manager )
		{
			LayoutType layoutType = manager.Config.LayoutType;

			int x = 5;
			int y = 5;

			// Places the label. Horizontal layouts right-align it by subtracting the width of
			// "0000" in the bold axis font, so a 200-wide line with 30-wide text gives x=170.
			// Vertical layouts put it at the line's right edge, a quarter of its height down. Any
			// other layout keeps (5,5).
			if(layoutType == LayoutType.LeftToRight || layoutType == LayoutType.RightToLeft )
			{
				Size sz = TextRenderer.MeasureText("0000", new Font(manager.Config.ScaledAxisFont.ActualFont.FontFamily.Name, manager.Config.ScaledAxisFont.ActualFont.Size,FontStyle.Bold));

				x = lineRect.Width - sz.Width;
				y = lineRect.Height;
			}
			else if(layoutType == LayoutType.BottomToTop || layoutType == LayoutType.TopToBottom )
			{
				x = lineRect.Width;
				y = lineRect.Height/4;
			}

			rubberBand.SetOffset(x, y);
			rubberBand.SetFont(manager.Config.ScaledAxisFont.ActualFont.FontFamily.Name, manager.Config.ScaledAxisFont.ActualFont.Size);
			rubberBand.ShowAdditionalValue(true);
		}

		public void UpdateText( string text )
		{
			rubberBand.UpdateText( text );
		}

		public void MoveToY( int y )
		{
			lineRect.Y = y;
			rubberBand.MoveTo( lineRect );
		}
		public void MoveToX( int x )
		{
			lineRect.X = x;
			rubberBand.MoveTo( lineRect );
		}
		#endregion
	}
}
