/*
 * A PropertyGrid that takes drops onto single property rows. During drag enter and drag over it
 * finds the row under the cursor and sets the drop effect, asking PropertySupported with the
 * descriptor's Tag when that delegate is set. On a drop it raises DropOnProperty with that Tag.
 * The row is found by reflection over the internal PropertyGridView child's private fields, and
 * any piece that can't be found yields no row.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Controls
{
	public class DragDropPropertyGrid : PropertyGrid
	{
		public event PropertyDropHandler DropOnProperty;

		/// <summary>
		/// A delegate field rather than an event; when it is null, every row under the cursor
		/// accepts the drag.
		/// </summary>
		public PropertySupportedHandler PropertySupported;

		public DragDropPropertyGrid()
		{
			AllowDrop = true;
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			UpdateDragDropEffect(drgevent);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			UpdateDragDropEffect(drgevent);
		}

		private void UpdateDragDropEffect(DragEventArgs drgevent)
		{
			bool allowed = false;
			GridItem item = GetGridItem(new Point(drgevent.X, drgevent.Y));
			if (item != null)
			{
				if (PropertySupported != null)
				{
					// With a filter set, only rows whose descriptor is a
					// LocalizedPropertyDescriptorBase can accept.
					LocalizedPropertyDescriptorBase pd = item.PropertyDescriptor as LocalizedPropertyDescriptorBase;
					if (pd != null && PropertySupported(pd.Tag, drgevent))
					{
						allowed = true;
					}
				}
				else allowed = true;
			}

			drgevent.Effect = allowed ? drgevent.AllowedEffect : DragDropEffects.None;
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);


			if (GetPropertyGridView(this) == null)
			{
				return;
			}

			GridItem item = GetGridItem(new Point(drgevent.X, drgevent.Y));
			if (item == null)
			{
				return;
			}

			if (item.PropertyDescriptor == null)
			{
				return;
			}

			// Rows with other descriptor types get no drop event, even if the drag showed as
			// allowed.
			LocalizedPropertyDescriptorBase pd = item.PropertyDescriptor as LocalizedPropertyDescriptorBase;
			if (pd != null)
			{
				DropOnProperty?.Invoke(drgevent, pd.Tag);
			}
		}

		private GridItem GetGridItem(Point p)
		{
			object view = GetPropertyGridView(this);
			if (view == null)
			{
				return null;
			}

			GridItemCollection items = GetAllGridEntries(view);
			if (items == null)
			{
				return null;

			}

			int itemTop = GetTop(view);
			int itemsHeight = GetCachedRowHeight(view);

			VScrollBar sb = GetVScrollBar(view);
			if (sb == null)
			{
				return null;
			}

			int sbValue = sb.Value;

			// Drag coordinates are screen-based, so they are converted to this grid's client
			// space, where the view's Top is measured.
			return GetItemAtPoint(items, itemTop, itemsHeight, sbValue, PointToClient(p));
		}

		#region Reflection

		private static VScrollBar GetVScrollBar(object propertyGridView)
		{
			return propertyGridView.GetType()
				.GetField("scrollBar", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(propertyGridView) as
				VScrollBar;
		}

		private static int GetCachedRowHeight(object propertyGridView)
		{
			FieldInfo vsb = propertyGridView.GetType()
				.GetField("cachedRowHeight", BindingFlags.NonPublic | BindingFlags.Instance);

			int heigth = 0;
			// A missing field leaves the height at 0, so each row counts as one pixel high.
			if (vsb?.GetValue(propertyGridView) is int v)
				heigth = v;
			return heigth;
		}

		private static int GetTop(object propertyGridView)
		{
			return ((Control)propertyGridView).Top;
		}

		private static object GetPropertyGridView(PropertyGrid propertyGrid)
		{
			foreach (Control c in propertyGrid.Controls)
			{
				if (c.GetType().Name == "PropertyGridView")
				{
					return c;
				}
			}

			return null;
		}

		private static GridItem GetItemAtPoint(GridItemCollection items, int top, int itemHeight, int scrollItems, Point pt)
		{
			// Each row takes its height plus one pixel. Example: top 30, height 16, y 64 gives 34
			// / 17 = 2, and a scroll value of 3 makes it index 5.
			int index = (pt.Y - top) / (itemHeight + 1);
			index += scrollItems;

			//Make sure the index is in bounds
			if (index < 0 || index >= items.Count)
			{
				return null;
			}

			return items[index];
		}

		private static GridItemCollection GetAllGridEntries(object propertyGridView)
		{
			return propertyGridView.GetType()
				.GetField("allGridEntries", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(propertyGridView) as
				GridItemCollection;
		}
		#endregion
	}
}
