/*
 * Base type for graph axes, keeping a stack of scales in which entry 0 is the unzoomed scale and
 * the last entry is the scale currently shown. Subclasses compute scaleGain and scaleOffset in
 * UpdateScalingFactors, and ScaleToPixel and PixelToScale map values through that linear pair.
 * Zoom operations push, pop or edit stack entries and then call the abstract OnChange. An optional
 * AxisControl is added to and removed from the manager's controls, and LoadFromXml acts as a
 * factory that chooses the subclass from the stored type and the manager's mode.
 */
using qualelia.Client.View;
using qualelia.HD.View;
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace qualelia.View.GraphMan
{
	public abstract class Axis
	{
		internal AxisLayout layout;
		internal AxisControl control;
		protected Rectangle rectAll;

		protected bool bReverse;

		protected double scaleGain;
		protected double scaleOffset;

		/// <summary>
		/// Never empty after a non-null constructor scale; its count minus one is the zoom level.
		/// </summary>
		protected List<Scale> scaleStack;

		public abstract GraphManager Manager { get; }
		public abstract AxisType AxisType { get; }

		public Rectangle RectAll
		{
			get
			{
				return rectAll;
			}
			set
			{
				// Keeps the child control's bounds in step with the axis area.
				rectAll = value;
				if (control != null)
					control.Bounds = rectAll;
			}
		}

		public GdiResources gdi { get { return Manager.Gdi; } }

		public virtual Common.ScientificMode DisplayMode
		{
			get
			{
				return Common.ScientificMode.Auto;
			}
			set
			{ }
		}

		public double X
		{
			get
			{
				return ZoomedScale.X;
			}
		}

		public double Y
		{
			get
			{
				return ZoomedScale.Y;
			}
		}

		public bool Reverse
		{
			get
			{
				return bReverse;
			}
		}

		public int PixelRange
		{
			get
			{
				if (layout != null)
				{
					return layout.pixelRange;
				}

				// Falls back to 1 while no layout has been computed.
				return 1;
			}
		}

		public virtual bool AllowScaleChanges
		{
			get
			{
				return true;
			}
		}

		protected Axis(Scale scale)
		{
			// A null scale leaves the stack empty, so ZoomLevel then reads -1.
			scaleStack = new List<Scale>();
			if (scale != null)
				scaleStack.Add(scale);
		}

		public virtual void OnEndLayout()
		{
			if (control != null)
				control.Visible = true;

			// Recomputes gain and offset after layout, because the pixel area the scale maps onto
			// is only known then.
			UpdateScalingFactors();
		}

		public virtual void OnRemove()
		{
			if (control != null)
			{
				Manager.SuspendLayout();
				Manager.Controls.Remove(control);
				control.Dispose();
				control = null;
				Manager.ResumeLayout(false);
			}
		}

		protected virtual void CreateControl()
		{
			// Toggles the control to match IsCreateControlAllowed: it creates at most one control,
			// or removes and disposes an existing one. ResumeLayout(false) ends the suspension
			// without forcing an immediate layout pass.
			if (IsCreateControlAllowed())
			{
				if (control != null)
					return;

				Manager.SuspendLayout();

				control = new AxisControl(this);
				Manager.Controls.Add(control);

				Manager.ResumeLayout(false);
			}
			else
			{
				if (control == null)
					return;

				Manager.SuspendLayout();

				Manager.Controls.Remove(control);
				control.Dispose();
				control = null;

				Manager.ResumeLayout(false);
			}
		}

		public virtual bool IsCreateControlAllowed()
		{
			return true;
		}

		protected abstract void UpdateScalingFactors();

		public abstract int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner);

		public virtual void OnPaint(Graphics g, Rectangle rect)
		{
			if (layout != null)
				layout.OnPaint(g, rect);
		}

		public virtual void GetScalingFactors(out double gain, out double offset)
		{
			gain = scaleGain;
			offset = scaleOffset;
		}

		public virtual double ScaleToPixel(double val)
		{
			// Linear mapping; for example, gain 2 and offset 10 turn value 5 into pixel 20, and
			// PixelToScale(20) returns 5. A gain of zero makes PixelToScale divide by zero.
			return val * scaleGain + scaleOffset;
		}

		public virtual double PixelToScale(double val)
		{
			return (val - scaleOffset) / scaleGain;
		}

		public virtual bool IsEqual(Axis axis)
		{
			return ZoomedScale.IsEqualRange(axis.Zoomed);
		}

		public Scale Unzoomed
		{
			get { return scaleStack[0].Clone(); }
			// Resets to level 0 and replaces the base scale whenever the axis is zoomed, even if
			// the value equals the base; an unzoomed axis with an equal scale is left alone.
			set
			{
				if (IsZoomed || !scaleStack[0].Equals(value))
				{
					ZoomLevel = 0;
					scaleStack[0] = value.Clone();
					OnChange();
				}
			}
		}

		public Scale Zoomed
		{
			// The getter returns a clone, so editing the result does not affect the axis until it
			// is assigned back.
			get { return scaleStack[ZoomLevel].Clone(); }
			set
			{
				if (value == null) return;

				if (scaleStack[ZoomLevel].Equals(value))
					return;

				scaleStack[ZoomLevel] = value.Clone();
				OnChange();
			}
		}

		internal Scale ZoomedScale
		{
			get
			{
				return scaleStack[ZoomLevel];
			}
		}

		public virtual int ZoomLevel
		{
			get
			{
				return scaleStack.Count - 1;
			}
			set
			{
				// Negative levels clamp to 0. Raising the level pushes copies of the current
				// scale, for example from 0 to 2 adds two clones of the base; lowering it pops
				// from the top, so setting 0 from level 2 removes two entries.
				value = Math.Max(0, value);

				if (value == ZoomLevel)
					return;

				for (; value > ZoomLevel; )
					scaleStack.Add(Zoomed);
				for (; value < ZoomLevel; )
					scaleStack.RemoveAt(ZoomLevel);
				OnChange();
			}
		}

		public bool IsZoomed
		{
			get
			{
				return ZoomLevel > 0;
			}
		}

		public void ZoomOut()
		{
			if (IsZoomed)
				ZoomLevel--;
		}

		public void ZoomOutAll()
		{
			ZoomLevel = 0;
		}

		public virtual void ZoomIn(double xFrom, double xTo)
		{
			// Pushes the zoomed range as a new level, so ZoomOut returns to the previous range.
			scaleStack.Add(Zoomed.Zoom(xFrom, xTo));
			OnChange();
		}

		public abstract void OnChange();

		public virtual ZoomPosition GetZoomPosition()
		{
			return ZoomPosition.Center;
		}

		public virtual Scale Zoom(int mouseWheel)
		{
			// Works on the live top-of-stack scale rather than a clone, so the wheel zoom edits
			// the current level in place and the returned object is that same entry.
			Scale scale = ZoomedScale;
			scale.Zoom(mouseWheel, GetZoomPosition());

			if (Manager.Realtime)
			{
                // I don't get why, but when zooming while realtime
                //             was active, a lot of HD calls were requested...
                //             So to prevent this, don't request any HD data
                //             while zooming
                HdGraphManager hdManager = Manager as HdGraphManager;
                if (hdManager != null)
                {
                    hdManager.ExecuteWithoutHdRequests(OnChange);
                    return scale;
                }
			}

            OnChange();
			return scale;
		}

		public virtual void AutoScale()
		{
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("Axis");
			xmlOut.WriteAttributeString("Type", ((int)AxisType).ToString());
			XAxis xAxis = this as XAxis;
			// An XAxis stores its ManualScale; every other axis stores its current zoomed scale,
			// so zoom levels above it are not saved.
			if (xAxis != null)
				xAxis.ManualScale.SaveToXml(xmlOut);
			else
				ZoomedScale.SaveToXml(xmlOut);
			InternalSaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		protected virtual void InternalSaveToXml(XmlWriter xmlOut)
		{
		}

		public static Axis LoadFromXml(XmlNode axisNode, GraphManager manager, Graph graph, int version)
		{
			// Accepts either the Axis element itself or a parent that contains one.
			if (axisNode.Name != "Axis")
				axisNode = axisNode["Axis"];
			
			AxisType eType;
			string type = axisNode?.Attributes?["Type"].Value;
			
			// Version 4 and later store the type as an integer; older files store the enum name.
			if (version < 4)
				eType = (AxisType)Enum.Parse(typeof(AxisType), type);
			else
				eType = (AxisType)int.Parse(type);

			// The two branches cover complementary conditions, so exactly one runs: in PLR mode
			// with a non-HD provider, time axes become the PLR axis chosen in preferences, and
			// otherwise PLR axes fall back to a plain time axis.
			if (manager.PlrMode && manager.ProviderId != GraphManager.HdProviderId)
			{
				if (eType == AxisType.Time || eType == AxisType.FixedTime)
					eType = Preferences.PlrXAxis.Mode == PlrXAxisMode.Time ? AxisType.PlrTime : AxisType.PlrLength;
			}
			else if (!manager.PlrMode || manager.ProviderId == GraphManager.HdProviderId)
			{
				if (eType == AxisType.PlrLength || eType == AxisType.PlrTime)
					eType = AxisType.Time;
			}

			Axis axis;
			switch (eType)
			{
				case AxisType.Y:
					ScaleDouble y = ScaleDouble.LoadFromXml(axisNode);
					axis = new YAxis(graph, y);
					break;
				case AxisType.Time:
					ScaleTime time = ScaleTime.LoadFromXml(axisNode, manager);
					axis = new TimeAxis(manager, time);
					break;
				case AxisType.FixedTime:
					ScaleTime fixedTime = ScaleTime.LoadFromXml(axisNode, manager);
					axis = new FixedTimeAxis(manager, fixedTime);
					break;
				case AxisType.Z:
					// Z and Color do not build a new axis; they reuse the graph's existing axis
					// and overwrite its base scale.
					axis = graph.yAxises[0];
					axis.scaleStack[0] = ScaleDouble.LoadFromXml(axisNode);
					break;
				case AxisType.Color:
					axis = ((Graph2D)graph).ColorAxis;
					axis.scaleStack[0] = ScaleDouble.LoadFromXml(axisNode);
					break;
				case AxisType.PlrTime:
					SegmentedScaleTime segmentedTime = SegmentedScaleTime.LoadFromXml(axisNode, manager);
					axis = new PlrXAxis(manager, segmentedTime);
					break;
				case AxisType.PlrLength:
					SegmentedScaleLength segmentedLength = SegmentedScaleLength.LoadFromXml(axisNode, manager);
					axis = new PlrLengthAxis(manager, segmentedLength);
					break;
				case AxisType.TimeLimited:
					LimitedScaleTime limitedTime = LimitedScaleTime.LoadFromXml(axisNode, manager);
					axis = new TimeAxis(manager, limitedTime);
					break;
				case AxisType.HdLength:
					HdLengthScale hdLengt = HdLengthScale.LoadFromXml(axisNode);
                    axis = new HdLengthAxis(manager as HdGraphManager, hdLengt);
					break;
				default:
					// Unknown types go to the manager, and an exception is thrown if it returns
					// null.
					axis = manager.LoadCustomAxis(axisNode, (int)eType, graph, version);
					if (axis == null)
						throw new Exception(string.Format("Unsupported axis type {0}", (int)eType));
					break;
			}

			// Runs for every type so subclasses can read their extra XML settings after
			// construction.
			axis.InternalLoadFromXml(axisNode, version);

			return axis;
		}

		protected virtual void InternalLoadFromXml(XmlNode axisNode, int version)
		{
		}

		public virtual void GetAllChannels(List<string> channels)
		{
		}

        public virtual void Print(Graphics printGfx)
        {
            if (control != null)
				control.PaintAxis(printGfx, control.Bounds);
        }

        public virtual string GetUnit()
        { 
            return null; 
        }

        public abstract Func<IViewPropertiesNode> CreatePropertiesNode(IViewHost3 host, bool isPlr, HdSignalTree.Properties hdProp);
	}
}
