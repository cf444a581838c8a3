/*
 * Scrolls a graph manager control inside this panel by giving the manager its full required size
 * and moving it to negative Left/Top offsets, with one scrollbar shown along the layout direction.
 * DoLayout sizes the manager and the scrollbar from manager.GetRequiredSize and then routes the
 * clamped value through HandleScroll. HandleScroll places the manager and calls manager.OnScroll
 * with bScrolling set, so a layout requested during that call is skipped. Small steps from the
 * scrollbar and the mouse wheel are snapped to graph boundaries supplied by the manager. The wheel
 * reaches this panel only while the pointer is over a scrollbar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.View.GraphMan.Common;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Hosts the lanrilio as a child control and scrolls it by moving it to negative Left/Top
	/// offsets, showing only the scrollbar for the layout direction.
	/// </summary>
	internal class ManualScrollPanel : Control, IPrintable, IMouseWheelHandler
	{
		readonly GraphManager manager;
		readonly HScrollBar hScroll;
		readonly VScrollBar vScroll;
		/// <summary>
		/// True only while manager.OnScroll runs; DoLayout returns early then, so a layout
		/// triggered by the scroll cannot resize and rescroll the manager midway.
		/// </summary>
		bool bScrolling;

		public ManualScrollPanel( GraphManager manager )
		{
			this.hScroll = new HScrollBar();
			this.hScroll.Visible = false;
			this.hScroll.SmallChange = 1;
			this.hScroll.LargeChange = 20;
			// Both bars share HandleScroll, which tells them apart through the sender and the
			// event's orientation.
			this.hScroll.Scroll += HandleScroll;
			this.hScroll.MouseEnter += ScrollBar_MouseEnter;
			this.hScroll.MouseLeave += ScrollBar_MouseLeave;

			this.vScroll = new VScrollBar();
			this.vScroll.Visible = false;
			this.vScroll.SmallChange = 1;
			this.vScroll.LargeChange = 20;
			this.vScroll.Scroll += HandleScroll;
			this.vScroll.MouseEnter += ScrollBar_MouseEnter;
			this.vScroll.MouseLeave += ScrollBar_MouseLeave;

			this.Location = new System.Drawing.Point( 0, 0 );
			this.Size = new System.Drawing.Size( 640, 300 );
			this.AllowDrop = true;

			this.manager = manager;
			manager.Location = new System.Drawing.Point( 0, 0 );
			manager.Size = this.Size;
            SetStyle(ControlStyles.Selectable, true);
			this.Controls.AddRange( new Control[] { hScroll, vScroll, manager } );
		}

		private void ManualScrollPanel_Resize( object sender, EventArgs e )
		{
			if( manager != null )
				manager.DoLayout();
		}

		/// <summary>
		/// Layout is not triggered by the constructor; until this is called, resizing or
		/// reparenting the panel does nothing.
		/// </summary>
		public void SubscribeEvents()
		{
			this.ParentChanged += ManualScrollPanel_ParentChanged;
			this.Resize += ManualScrollPanel_Resize;
		}

		void ManualScrollPanel_ParentChanged( object sender, EventArgs e )
		{
			// The handler removes itself, so only the first parent change lays out; later layouts
			// come from Resize.
			this.ParentChanged -= ManualScrollPanel_ParentChanged;
			if( manager != null )
				manager.DoLayout();
		}

		public void DoLayout()
		{
			if( this.bScrolling )
				return;

			Size containerSize = this.Size;
			// A zero or negative size, such as before the panel is placed, would give a useless
			// page size.
			if( containerSize.Width <= 0 || containerSize.Height <= 0 )
				return;

			System.Drawing.Size graphSize;
			int heightNonForcedGraph;
			graphSize = manager.GetRequiredSize( containerSize , out heightNonForcedGraph );

			if( manager.IsLayoutHorizontal )
			{
				this.hScroll.Visible = false;
				manager.Left = 0;
				if( containerSize.Height < graphSize.Height )
				{
					// The manager is narrowed by the scrollbar's width so the bar does not cover
					// graph content.
					manager.Width = containerSize.Width - this.vScroll.Width;
					manager.Height = graphSize.Height;
					this.vScroll.Height = containerSize.Height;
					this.vScroll.Left = containerSize.Width - ( this.vScroll.Width );
					ChangeScrollSteps( this.vScroll , containerSize , heightNonForcedGraph );
					this.vScroll.Maximum = graphSize.Height;
					// The largest value a user can reach is Maximum - LargeChange + 1; for
					// example, graph height 900 and page 300 give 601, so a stored 700 drops to
					// 601. ChangeScrollSteps must run first because this clamp reads LargeChange.
					if( this.vScroll.Value > this.vScroll.Maximum - this.vScroll.LargeChange + 1 )
						this.vScroll.Value = this.vScroll.Maximum - this.vScroll.LargeChange + 1;
					// ThumbPosition skips the graph-boundary snapping and applies the clamped
					// value to manager.Top.
					HandleScroll( this , new ScrollEventArgs( ScrollEventType.ThumbPosition , this.vScroll.Value , ScrollOrientation.VerticalScroll ) );
					this.vScroll.Visible = true;
				}
				else
				{
					manager.Width = containerSize.Width;
					manager.Height = containerSize.Height;
					this.vScroll.Visible = false;
					// Resets any earlier scroll offset so the content is not left shifted once the
					// bar is hidden.
					manager.Top = 0;
				}
			}
			else
			{
				this.vScroll.Visible = false;
				manager.Top = 0;
				if( containerSize.Width < graphSize.Width )
				{
					manager.Width = graphSize.Width;
					manager.Height = containerSize.Height - this.hScroll.Height;
					this.hScroll.Width = containerSize.Width;
					this.hScroll.Top = containerSize.Height - ( this.hScroll.Height );
					ChangeScrollSteps( this.hScroll , containerSize , heightNonForcedGraph );
					this.hScroll.Maximum = graphSize.Width;
					if( hScroll.Value > this.hScroll.Maximum - this.hScroll.LargeChange + 1 )
						this.hScroll.Value = this.hScroll.Maximum - this.hScroll.LargeChange + 1;
					HandleScroll( this , new ScrollEventArgs( ScrollEventType.ThumbPosition , this.hScroll.Value , ScrollOrientation.HorizontalScroll ) );
					this.hScroll.Visible = true;
				}
				else
				{
					manager.Width = containerSize.Width;
					manager.Height = containerSize.Height;
					this.hScroll.Visible = false;
					manager.Left = 0;
				}
			}
		}

		static void ChangeScrollSteps( ScrollBar scrollBar , System.Drawing.Size newSize , int heightNonForcedGraph )
		{
			// LargeChange is one page along the bar's direction.
			int largeChange = scrollBar is VScrollBar ? newSize.Height : newSize.Width;
			scrollBar.LargeChange = largeChange;
			// A value above 4 becomes the small step; otherwise the step is a fifth of the page
			// with a minimum of 5, so a page of 300 gives 60 and a page of 20 gives 5.
			if( heightNonForcedGraph > 4 )
				scrollBar.SmallChange = heightNonForcedGraph;
			else
				scrollBar.SmallChange = Math.Max( 5 , largeChange / 5 );
		}

		void HandleScroll( object sender , ScrollEventArgs e )
		{
			ScrollBar sb = sender as ScrollBar;
			if( sb != null )
			{
				// int.MaxValue means no override, matching what the manager's boundary methods
				// return when no boundary applies.
				int newPos = int.MaxValue;

				switch( e.Type )
				{
					case ScrollEventType.SmallDecrement:
						newPos = manager.GetScrollPosForPreviousGraph();
						break;
					case ScrollEventType.SmallIncrement:
						newPos = manager.GetScrollPosForNextGraph( this.ClientSize );
						break;
				}
				// When overruled, the method stores the snapped value and returns before the
				// offset and OnScroll steps below.
				if( newPos != e.NewValue && newPos != int.MaxValue )
				{
					// overruled
					e.NewValue = newPos;
					sb.Value = e.NewValue;
					return;
				}
			}
			if( e.ScrollOrientation == ScrollOrientation.HorizontalScroll )
				manager.Left = -e.NewValue;
			else
				manager.Top = -e.NewValue;
			bScrolling = true;
			manager.OnScroll();
			bScrolling = false;
		}

		public void ScrollIntoView( Control control )
		{
			if( control == null )
				return;
			Rectangle ctrlBounds = control.Bounds;
			// to manual scroll panel
			ctrlBounds.X += manager.Left;
			ctrlBounds.Y += manager.Top;
			ctrlBounds.Inflate( 5 , 5 );
			if( hScroll.Visible == true )
			{
				// For example, a client width of 400, Value 100 and a right edge of 420 give 100 +
				// 420 - 400 = 120, a scroll of 20 pixels.
				int newPos = hScroll.Value; // scroll position
				// check outside of screen
				if( ctrlBounds.Left < 0 )
					newPos = Math.Max( 0 , Math.Min( hScroll.Maximum , hScroll.Value + ctrlBounds.Left ) );
				else if( ctrlBounds.Right >= this.ClientSize.Width )
					newPos = Math.Max( 0 , Math.Min( hScroll.Maximum , hScroll.Value + ctrlBounds.Right - this.ClientSize.Width ) );
				if( newPos != hScroll.Value )
				{
					hScroll.Value = newPos;
					// ThumbPosition keeps HandleScroll from snapping this position to a graph
					// boundary.
					HandleScroll( hScroll , new ScrollEventArgs( ScrollEventType.ThumbPosition , hScroll.Value , ScrollOrientation.HorizontalScroll ) );
				}
			}
			else if( vScroll.Visible == true )
			{
				int newPos = vScroll.Value; // scroll position
				// check outside of screen
				if( ctrlBounds.Top < 0 )
					newPos = Math.Max( 0 , Math.Min( vScroll.Maximum , vScroll.Value + ctrlBounds.Top ) );
				else if( ctrlBounds.Bottom >= this.ClientSize.Height )
					newPos = Math.Max( 0 , Math.Min( vScroll.Maximum , vScroll.Value + ctrlBounds.Bottom - this.ClientSize.Height ) );
				if( newPos != vScroll.Value )
				{
					vScroll.Value = newPos;
					HandleScroll( vScroll , new ScrollEventArgs( ScrollEventType.ThumbPosition , vScroll.Value , ScrollOrientation.VerticalScroll ) );
				}
			}
		}

		#region IPrintable Members

		public Size PixelSize
		{
			// Reports the visible client area, not the manager's full scrolled size.
			get { return this.ClientSize; }
		}

		public void Print( Graphics printGfx , Rectangle printRect )
		{
			manager.Print( printGfx , printRect );
		}

		#endregion

		#region IMouseWheelHandler Members

		void ScrollBar_MouseEnter( object sender, EventArgs e )
		{
			// Wheel input is routed here only while the pointer is over a scrollbar.
			this.manager.MouseWheelHandler = this;
		}

		void ScrollBar_MouseLeave( object sender, EventArgs e )
		{
			// Clears the handler only if it is still this panel, leaving any other registered
			// handler in place.
			if( this.manager.MouseWheelHandler == this )
				this.manager.MouseWheelHandler = null;
		}

		public void HandleMouseWheel( MouseEventArgs e )
		{
			ScrollBar sb = null;
			if( hScroll.Visible )
				sb = hScroll;
			else if( vScroll.Visible )
				sb = vScroll;
			if( sb == null )
				return;
			int newPos;
			// A negative delta moves forward to the next graph boundary.
			if( e.Delta < 0 )
			{
				newPos = manager.GetScrollPosForNextGraph( this.ClientSize );
				// Past the last graph boundary, the wheel jumps to the end of the range, computed
				// from the page size.
				if( newPos == int.MaxValue )
					newPos = sb.Maximum - sb.LargeChange + 1;
			}
			else
			{
				newPos = manager.GetScrollPosForPreviousGraph();
				if( newPos == int.MaxValue )
					newPos = sb.Minimum;
			}
			// If the position does not change, the event is left unhandled.
			if( newPos != sb.Value )
			{
				sb.Value = newPos;
				// HandleScroll asks the manager again; when it returns the same position or
				// int.MaxValue, the offset is applied directly.
				HandleScroll( sb , new ScrollEventArgs( ( e.Delta < 0 ) ? ScrollEventType.SmallIncrement : ScrollEventType.SmallDecrement , newPos , ( sb == this.hScroll ) ? ScrollOrientation.HorizontalScroll : ScrollOrientation.VerticalScroll ) );

				// Marking the event handled is only possible when the caller passed
				// HandledMouseEventArgs.
				HandledMouseEventArgs hme = e as HandledMouseEventArgs;
				if( hme != null )
					hme.Handled = true;
			}
		}

		#endregion
	}
}
