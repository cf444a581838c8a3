using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using qualelia.Utility;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// A movable line across all graphs, drawn in its own overlay window. It stays fixed to a pixel
	/// or follows a timestamp, depending on PixelBound.
	/// </summary>
	public class Marker : IDisposable
	{
		protected GraphManager manager;
		protected OverlayWindow overlay;

		// properties
		protected int xpixel;
		protected long timestamp;
		protected double scalePos;
		protected bool bPixelBound;
		protected bool bVisible;
		protected bool bInteractive;
		protected string name;
		protected Image topImage;
		protected Image bottomImage;
		protected int lineOffset;
		protected Color lineColor;
		protected Cursor customCursor;

		// internal properties
		protected bool bOutOfRange;
		protected ImageAttributes outOfRangeImageAttributes;

		const int GripperWidth = 3;
		const int GripperHeight = 10;

		public Marker( GraphManager manager , string name )
		{
			this.manager = manager;
			this.name = name;

			this.bVisible = false;
			// The start position is about the middle of the manager, in the direction the x axis
			// runs.
			this.xpixel = ( manager.IsLayoutHorizontal ) ? manager.Width / 2 - 5 : manager.Height / 2 - 5;
			this.bPixelBound = true;
			if( manager.Graphs.Count > 0 )
				manager.Graphs[ 0 ].PixelToScalePosition( xpixel , out this.timestamp , out this.scalePos );
			else
			{
				this.timestamp = 0;
				this.scalePos = 0;
			}
			this.bOutOfRange = false;

			this.bInteractive = true;
			this.topImage = null;
			this.bottomImage = null;
			this.lineOffset = 1;
			this.lineColor = Color.Red;
			this.customCursor = null;

			// Uses z-order 1 for this marker's overlay window; MarkerBounds must be valid before
			// this call.
			this.overlay = manager.CreateOverlayWindow( MarkerBounds , new PaintEventHandler( OnPaint ) , /* z-order */ 1 );

			// half transparent images when out of range
			float alpha = 0.5f;
			ColorMatrix matrix = new ColorMatrix( new float[][] {
				new float[] { 1 , 0 , 0 , 0 , 0 } ,
				new float[] { 0 , 1 , 0 , 0 , 0 } ,
				new float[] { 0 , 0 , 1 , 0 , 0 } ,
				new float[] { 0 , 0 , 0 , alpha , 0 } ,
				new float[] { 0 , 0 , 0 , 0 , 1 } } );
			this.outOfRangeImageAttributes = new ImageAttributes();
			this.outOfRangeImageAttributes.SetColorMatrix( matrix , ColorMatrixFlag.Default , ColorAdjustType.Bitmap );
		}

		/// <summary>
		/// Closing the overlay is all that is done here. Visible and UpdatePosition use the overlay
		/// without a null check, so they must not be called after Dispose.
		/// </summary>
		public void Dispose()
		{
			if( overlay != null )
			{
				this.overlay.Close();
				this.overlay = null;
			}
		}

		internal Rectangle MarkerBounds
		{
			get
			{
				if( manager.IsLayoutHorizontal )
					return new Rectangle( xpixel - lineOffset , 0 , this.ImageWidth , manager.Height );
				else
					return new Rectangle( 0 , xpixel - lineOffset , manager.Width , this.ImageWidth );
			}
		}

		// real properties
		public string Name
		{
			get { return name; }
		}
		public bool Visible
		{
			get { return bVisible; }
			set
			{
				if( bVisible == value )
					return;
				bVisible = value;
				overlay.Visible = bVisible;
			}
		}
		public bool Interactive
		{
			get { return bInteractive; }
			set { bInteractive = value; }
		}
		public bool PixelBound
		{
			get { return bPixelBound; }
			set { bPixelBound = value; }
		}
		public int xPixel
		{
			get { return xpixel; }
			set
			{
				xpixel = value;
				UpdatePosition( false );
			}
		}

		public void SetPosition( long timestamp , double scalePosition )
		{
			this.timestamp = timestamp;
			this.scalePos = scalePosition;
			UpdatePosition( false );
		}

		public long Timestamp
		{
			get { return timestamp; }
		}

		public double ScalePosition
		{
			get { return scalePos; }
		}

		public Cursor CustomCursor
		{
			get { return customCursor; }
			set { customCursor = value; }
		}

		public void MoveTo( int newXPixel , bool last = false )
		{
			bool oldPixelBound = bPixelBound;
			// Pixel binding is forced on for this move so the position is clamped into the content
			// area and a new timestamp is taken. The caller's setting is restored at the end.
			bPixelBound = true;	// to allow move to start and end of graph
			this.xpixel = newXPixel;
			if( last && manager != null && manager.Graphs.Count > 0 && manager.XAxis is HdLengthAxis )
			{
				// for length axis, move it to the same relative position, not to the end of the gap
				int relPos = manager.Graphs[ 0 ].MakeRelativeToXAxis( this.xpixel );
				// Keeps the offset between the absolute pixel and the axis-relative one, so the
				// shift within the gap is applied in axis coordinates.
				int delta = this.xpixel - relPos;
				this.xpixel = ( (HdLengthAxis) manager.XAxis ).ShiftPixelInGap( relPos );
				this.xpixel += delta;
			}
			UpdatePosition( false, true );
			bPixelBound = oldPixelBound;
		}

		public event MarkerPositionChanged PositionChanged;

		public void UpdatePosition( bool bRepaint )
		{
			UpdatePosition( bRepaint , false );
		}
		/// <summary>
		/// Only graph 0 is used to map between pixels and time; all graphs are assumed to share its
		/// x axis.
		/// </summary>
		public void UpdatePosition( bool bRepaint , bool bInteractive )
		{
			if( manager.Graphs.Count > 0 )
			{
				Graph graph = manager.Graphs[ 0 ];
				if( graph.content != null )
				{
					// A timestamp-bound marker gets its pixel again from the timestamp, so it
					// follows zoom and scroll.
					if( !bPixelBound )
					{
						xpixel = graph.GetPixelAt( this.timestamp );
						this.scalePos = graph.xAxis.TimestampToScalePosition( this.timestamp );
					}
					int orgXPixel = xpixel;
					// get inner area
					Rectangle contentInnerRect = graph.rectInner;
					// The print layout places the content at the manager's location, so the inner
					// rectangle is moved to match.
					if( manager.Printing )
						contentInnerRect.Offset( manager.Bounds.Location );
					if( manager.IsLayoutHorizontal )
					{
						if( xpixel < contentInnerRect.Left )
							orgXPixel = contentInnerRect.Left;
						// Right is exclusive, so the last pixel inside is Right - 1.
						if( xpixel >= contentInnerRect.Right )
							orgXPixel = contentInnerRect.Right - 1;
					}
					else
					{
						if( xpixel < contentInnerRect.Top )
							orgXPixel = contentInnerRect.Top;
						if( xpixel >= contentInnerRect.Bottom )
							orgXPixel = contentInnerRect.Bottom - 1;
					}
					if( bPixelBound )
					{
						// A pixel-bound marker is clamped into range and never counts as out of
						// range.
						this.xpixel = orgXPixel;
						graph.PixelToScalePosition( this.xpixel , out this.timestamp , out this.scalePos );
						if( this.bOutOfRange )
						{
							this.bOutOfRange = false;
							bRepaint = true;
						}
					}
					else if( orgXPixel != xpixel )
					{
						// set xpixel outside of content
						this.xpixel = orgXPixel;
						if( !this.bOutOfRange )
						{
							this.bOutOfRange = true;
							bRepaint = true;
						}
					}
					else if( bOutOfRange )
					{
						this.bOutOfRange = false;
						bRepaint = true;
					}

					// Listeners are told on every update, even without a change, but only while
					// the marker is visible.
					if( Visible && PositionChanged != null )
						PositionChanged( this , xpixel , timestamp , scalePos , bInteractive );
				}
			}
			overlay.Bounds = MarkerBounds;
			if( bRepaint )
				overlay.Invalidate();
		}

		public void SetImages( int lineOffset , Image topImage , Image bottomImage , Color lineColor )
		{
			this.topImage = topImage;
			this.bottomImage = bottomImage;
			this.lineColor = lineColor;
			if( topImage == null )
				this.lineOffset = 1;
			else
				this.lineOffset = lineOffset;
			UpdatePosition( true );
		}

		protected void OnPaint( object sender , PaintEventArgs e )
		{
			InternalPaint( e.Graphics , e.ClipRectangle );
		}

		protected void InternalPaint( Graphics g , Rectangle clipRect )
		{
			if( !bVisible )
				return;

			Pen gridPen = new Pen( lineColor , 1 );
			gridPen.DashPattern = new float[] { 4 , 2 };

			// brush for marker lines
			Brush markerBrush;
			if( bOutOfRange )
				markerBrush = new HatchBrush( HatchStyle.Percent50 , lineColor , OverlayWindow.TransparentColor );
			else
				markerBrush = new SolidBrush( lineColor );
			float lineOffsetPrinting = lineOffset;
			// When printing, the gripper is shifted by 1.5 times the offset.
			if( manager.Printing )
				lineOffsetPrinting *= 1.5f;

			if( manager.IsLayoutHorizontal )
			{
				foreach( Graph graph in manager.Graphs )
				{
					if( !graph.Visible || graph.content == null )
						continue;
					GraphContent content = graph.content;
					// content might be visible because of margins, axis, etc.
					if( clipRect.Top > content.Bottom || clipRect.Bottom < content.Top )
						continue;
					if( topImage == null )
					{
						Point p1 = new Point( this.xPixel , content.Top );
						Point p2 = new Point( this.xPixel , content.Bottom );
						g.DrawLine( gridPen , p1 , p2 );
						g.FillRectangle( markerBrush , xPixel - lineOffsetPrinting , content.Top , GripperWidth , GripperHeight );
						g.FillRectangle( markerBrush , xPixel - lineOffsetPrinting , content.Bottom - GripperHeight , GripperWidth , GripperHeight );
					}
					else
					{
						Point p1 = new Point( this.xPixel , content.Top + topImage.Height );
						Point p2 = new Point( this.xPixel , content.Bottom - bottomImage.Height );
						g.DrawLine( gridPen , p1 , p2 );
						if( bOutOfRange )
						{
							Rectangle rect = new Rectangle( xPixel - lineOffset , content.Top , topImage.Width , topImage.Height );
							g.DrawImage( topImage , rect , 0 , 0 , topImage.Width , topImage.Height , GraphicsUnit.Pixel , outOfRangeImageAttributes );
							rect = new Rectangle( xPixel - lineOffset , content.Bottom - bottomImage.Height , bottomImage.Width , bottomImage.Height );
							g.DrawImage( bottomImage , rect , 0 , 0 , bottomImage.Width , bottomImage.Height , GraphicsUnit.Pixel , outOfRangeImageAttributes );
						}
						else
						{
							g.DrawImageUnscaled( topImage , xPixel - lineOffset , content.Top );
							g.DrawImageUnscaled( bottomImage , xPixel - lineOffset , content.Bottom - bottomImage.Height );
						}
					}
				}
			}
			else
			{
				foreach( Graph graph in manager.Graphs )
				{
					if( !graph.Visible || graph.content == null )
						continue;
					GraphContent content = graph.content;
					if( clipRect.Left > content.Right || clipRect.Right < content.Left )
						continue;
					if( topImage == null )
					{
						Point p1 = new Point( content.Left , this.xPixel );
						Point p2 = new Point( content.Right , this.xPixel );
						g.DrawLine( gridPen , p1 , p2 );
						g.FillRectangle( markerBrush , content.Left , xPixel - lineOffsetPrinting , GripperHeight , GripperWidth );
						g.FillRectangle( markerBrush , content.Right - GripperHeight , xPixel - lineOffsetPrinting , GripperHeight , GripperWidth );
					}
					else
					{
						Point p1 = new Point( content.Left + topImage.Width , this.xPixel );
						// This uses bottomImage.Height where the horizontal case would lead to
						// Width.
						Point p2 = new Point( content.Right - bottomImage.Height , this.xPixel );
						g.DrawLine( gridPen , p1 , p2 );
						if( bOutOfRange )
						{
							Rectangle rect = new Rectangle( content.Left , xPixel - lineOffset , topImage.Width , topImage.Height );
							g.DrawImage( topImage , rect , 0 , 0 , topImage.Width , topImage.Height , GraphicsUnit.Pixel , outOfRangeImageAttributes );
							rect = new Rectangle( content.Right - bottomImage.Width , xPixel - lineOffset , bottomImage.Width , bottomImage.Height );
							g.DrawImage( bottomImage , rect , 0 , 0 , bottomImage.Width , bottomImage.Height , GraphicsUnit.Pixel , outOfRangeImageAttributes );
						}
						else
						{
							g.DrawImageUnscaled( topImage , content.Left , xPixel - lineOffset );
							g.DrawImageUnscaled( bottomImage , content.Right - bottomImage.Width , xPixel - lineOffset );
						}
					}
				}
			}

			gridPen.Dispose();
			markerBrush.Dispose();
		}

		public void Print( Graphics printGfx )
		{
			// Printing uses the whole manager bounds as the clip, so every graph is drawn.
			InternalPaint( printGfx, manager.Bounds );
		}

		public bool IsOnMarker( Point p , GraphContent content )
		{
			// The point is relative to the content; moving it by the content location gives
			// manager coordinates, which is what xPixel is in.
			p.Offset( content.Location );
			if( manager.IsLayoutHorizontal )
			{
				// A hit needs to be within the image width plus 2 pixels of the line, and within
				// the image height plus 2 of either end of the content.
				if( ( Math.Abs( p.X - xPixel ) < this.ImageWidth + 2 ) &&
					( ( p.Y >= content.Top && p.Y - content.Top < this.ImageHeight + 2 ) ||
					( p.Y <= content.Bottom && content.Bottom - p.Y < this.ImageHeight + 2 ) ) )
					return true;
			}
			else
			{
				if( Math.Abs( p.Y - xPixel ) < this.ImageWidth + 2 )
				{
					if( ( p.X >= content.Left && p.X - content.Left < this.ImageHeight + 2 ) ||
						( p.X <= content.Right && content.Right - p.X < this.ImageHeight + 2 ) )
						return true;
				}
			}
			return false;
		}

		protected int ImageWidth
		{
			get
			{
				return topImage != null ? topImage.Width : GripperWidth;
			}
		}

		protected int ImageHeight
		{
			get
			{
				return topImage != null ? topImage.Height : GripperHeight;
			}
		}
	}

#if false // repeated in MarkerGridForm.cs (that copy is built)
	public delegate void MarkerPositionChanged( Marker marker , int xPixel , long timestamp , double scalePos , bool bInteractive );
#endif
}
