/*
 * Drives a time axis whose visible window stays put while a cursor moves through it, and jumps a
 * full span ahead only when time leaves the window. AdvanceTime first checks pausing, then lets a
 * changed dynamic range take the whole call, then moves the cursor and rescales. AdvanceReference
 * and the constructors share cursorPos, which marks where the next incremental redraw starts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.View.GraphMan.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.HD.Common;
using static qualelia.HD.View.HdSignalTree;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	#region FixedTimeAxis
	public class FixedTimeAxis : TimeAxis
	{
		/// <summary>
		/// Last time handed to AdvanceReference (or the starting reference), reported as
		/// LastPosition and used as the left edge of the next incremental redraw.
		/// </summary>
		protected long cursorPos;

		public FixedTimeAxis(GraphManager manager, ScaleTime scale)
			: this(manager, scale, true)
		{
		}

		public FixedTimeAxis(GraphManager manager, PrefDynamicValue rangeConfig, TimeAxis.RangeUnit dynamicScaleUnit) : base(manager, rangeConfig, dynamicScaleUnit)
		{
			Init(true);
		}

		public FixedTimeAxis(GraphManager manager, ScaleTime scale, bool adjustScale)
			: base(manager, scale)
		{
			Init(adjustScale);
		}

		private void Init(bool adjustScale)
		{
			if (scaleStack.Count == 0)
				return;

			ScaleTime scale = scaleStack[scaleStack.Count - 1] as ScaleTime;

			if (scale == null)
				return;

			cursorPos = scale.Reference;

			// Moving the reference one span forward makes the window start at the cursor instead
			// of ending there.
			if (adjustScale)
			{
				scaleStack.Clear();
				scale.SetReference(scale.Reference + scale.SpanSoll.Ticks);
				scaleStack.Add(scale);
			}
		}

		//override
		public override long LastPosition { get { return cursorPos; } }

		//override
		public override AxisType AxisType { get { return AxisType.FixedTime; } }

		private bool UpdateDynamicRange(long timeRef)
		{
			// When the dynamic range value changes, both manual and zoomed scales get the new span
			// and OnChange runs; AdvanceTime then skips the cursor move for this call.
			if (rangeValue.UpdateValue(timeRef))
			{
				double seconds = TimeAxis.ToSeconds(rangeValue.CurrentValue, dynamicScaleUnit);

				((ScaleTime)ManualScale).SpanSoll = TimeSpan.FromSeconds(seconds);
				((ScaleTime)ZoomedScale).SpanSoll = TimeSpan.FromSeconds(seconds);

				OnChange();
				return true;
			}
			return false;
		}

		private void AdvanceReference(long timeRef, bool forceReset)
		{
			// Jump case: with a 10 s span (100,000,000 ticks) and timeRef beyond YTicks, the new
			// reference is timeRef + 100,000,000, so the window again begins at timeRef.
			if (forceReset || (timeRef > YTicks) || (timeRef < XTicks))
			{
				ScaleTime scaleX = (ScaleTime)ZoomedScale;
				scaleX.SetReference(timeRef + scaleX.SpanSoll.Ticks);
				cursorPos = timeRef;

				// Without a layout, the scale and cursor still move but no redraw happens.
				if (layout != null)
				{
					Graphics gRef = Manager.CreateGraphics();
					layout.OnLayout(gRef, ZoomedScale);
					gRef.Dispose();

					foreach (Graph g in graphs)
						if (g.Visible)
							g.UpdateContent(-1);

					foreach (AxisControl c in controls)
						c.Invalidate();
				}
			}
			else
			{
				TimeRange range = new TimeRange(cursorPos, timeRef);
				cursorPos = timeRef;

				int pixelFrom = (int)TimestampToPixel(range.Begin);
				int pixelTo = (int)TimestampToPixel(range.End);

				// Pixels are truncated to int, so small steps can land on the same pixel; then
				// only signal bars are refreshed, and only when configured.
				if (pixelFrom != pixelTo)
				{
					foreach (Graph g in graphs)
						if (g.Visible)
							g.UpdateRange(pixelFrom, pixelTo);
				}
				else
				{ 
					if (Manager.Config.ShowSignalBars)
					{
						foreach (Graph g in graphs)
							if (g.Visible)
								g.UpdateSignalBars();
					}
				}
			}
		}

		public override void AdvanceTime(long timeRef)
		{
			AdvanceTime(timeRef, false);
		}

		public virtual void AdvanceTime(long timeRef, bool forceReset)
		{
			UpdatePaused(timeRef);
			if (isPaused)
				return;

			if (UpdateDynamicRange(timeRef))
				return;

			AdvanceReference(timeRef, forceReset);
			UpdateDynamicScales(timeRef, false, true);
		}

		public override void AdvanceLiveChannels(long timeRef)
		{
			UpdatePaused(timeRef);
			if (isPaused)
				return;

			UpdateDynamicRange(timeRef);
			UpdateManualScales(timeRef);
		}

		/// <summary>
		/// Unlike AdvanceTime, this ignores pausing and the dynamic range and never forces a reset.
		/// </summary>
		public override void AdvanceChannels(long timeRef)
		{
			AdvanceReference(timeRef, false);
			UpdateDynamicScales(timeRef, false, false);
		}

		public override XAxis Clone()
		{
			return new FixedTimeAxis(Manager, Zoomed as ScaleTime) 
                { 
					ZoomButtonOptions = ZoomButtonOptions.Clone()
				}; 
		}

        internal override IXAxisCreator GetXAxisCreator()
        {
            return new TimeAxisCreator(RangeConfig, false, dynamicScaleUnit);
        }
    }
    #endregion
}
