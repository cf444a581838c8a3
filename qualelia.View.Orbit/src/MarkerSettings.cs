/*
 * Holds the visibility and the two positions of the orbit-view markers, with the position type
 * chosen by view mode: Cartesian mode uses X/Y points, other modes use angles. MarkerPosition
 * declares cloning, exact comparison, drag updates and cursor choice, and XYMarkerPosition and
 * AngleMarkerPosition implement them. MarkerSettings creates the matching position type in its
 * constructor and uses MarkerManager.GetMarkerNr to send cursor queries to marker 1 or 2. It
 * writes positions to XML and reads them back, and both steps cast the positions by Mode, so
 * positions assigned later must match the mode the settings were built with.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
	internal abstract class MarkerPosition
	{
		/// <summary>
		/// Generates an identical clone.
		/// </summary>
		public abstract MarkerPosition Clone();

		/// <summary>
		/// Determines if two markers are equal, without the possibility of overrides (e.g. XYMarkerPosition vs AngleMarkerPosition).
		/// </summary>
		public abstract bool EqualsNotOverride(MarkerPosition other);

		/// <summary>
		/// Changes the marker's own position according
		/// to the marker dragging point click position.
		/// </summary>
		public abstract void UpdateDuringDragging(ScaleDouble xScale, ScaleDouble yScale, System.Drawing.Point p, MarkerDraggingType draggingType);
		
		/// <summary>
		/// Determines the cursor while moving a marker.
		/// </summary>
		/// <param name="mdt">type of marker operation</param>
		/// <param name="bHor">true if the layout is horizontal, false if vertical</param>
		public abstract Cursor GetMoveCursor(MarkerDraggingType mdt, bool bHor);

		/// <summary>
		/// Determines the cursor while displaying a marker tooltip.
		/// </summary>
		/// <param name="mdt">type of marker operation</param>
		public Cursor GetTooltipCursor(MarkerDraggingType mdt)
		{
			// Marker number 0 is the first marker and gets CursorX1; any other number gets
			// CursorX2.
			if (MarkerManager.GetMarkerNr(mdt) == 0) return ResourceManager.CursorX1;
			return ResourceManager.CursorX2;
		}
	}

	internal class XYMarkerPosition : MarkerPosition
	{
		public double X, Y;

		public XYMarkerPosition(double x, double y)
		{
			X = x;
			Y = y;
		}
		
		public override MarkerPosition Clone()
		{
			return new XYMarkerPosition(X, Y);
		}

		public override bool EqualsNotOverride(MarkerPosition other)
		{
			// Uses exact floating-point comparison; null or an AngleMarkerPosition never matches.
			if (other is XYMarkerPosition xym)
				return xym.X == X && xym.Y == Y;
			return false;
		}

		public override void UpdateDuringDragging(ScaleDouble xScale, ScaleDouble yScale, Point p, MarkerDraggingType draggingType)
		{
			// Each axis is converted from pixels to scale units and clamped to [Min, Max], so with
			// a scale of -10..10 a converted value of 12 becomes 10. An axis the dragging type
			// does not require keeps its value, so dragging X1 changes only X.
			if (RequiresX(draggingType))
				X = Math.Min(Math.Max(xScale.TransformToScale(p.X), xScale.Min), xScale.Max);

			if (RequiresY(draggingType))
				Y = Math.Min(Math.Max(yScale.TransformToScale(p.Y), yScale.Min), yScale.Max);
		}

		public override Cursor GetMoveCursor(MarkerDraggingType mdt, bool bHor)
		{
			// The cursor follows the layout: X drags give VSplit when horizontal and HSplit when
			// vertical, and Y drags do the reverse. Other types, such as XY1, get NoMove2D.
			if (mdt == MarkerDraggingType.X1 || mdt == MarkerDraggingType.X2)
				return bHor ? Cursors.VSplit : Cursors.HSplit;
			
			if (mdt == MarkerDraggingType.Y1 || mdt == MarkerDraggingType.Y2)
				return bHor ? Cursors.HSplit : Cursors.VSplit;

			return Cursors.NoMove2D;
		}

		/// <summary>
		/// X1 and X2 move only X, while XY1 and XY2 move both axes.
		/// </summary>
		static private bool RequiresX(MarkerDraggingType draggingType)
		{
			switch (draggingType)
			{
				case MarkerDraggingType.X1:
				case MarkerDraggingType.XY1:
				case MarkerDraggingType.X2:
				case MarkerDraggingType.XY2:
					return true;
				default:
					return false;
			}
		}

		static private bool RequiresY(MarkerDraggingType draggingType)
		{
			switch (draggingType)
			{
				case MarkerDraggingType.Y1:
				case MarkerDraggingType.XY1:
				case MarkerDraggingType.Y2:
				case MarkerDraggingType.XY2:
					return true;
				default:
					return false;
			}
		}
	}

	internal class AngleMarkerPosition : MarkerPosition
	{
		public double Angle;

		public AngleMarkerPosition(double angle)
		{
			Angle = angle;
		}

		public override MarkerPosition Clone()
		{
			return new AngleMarkerPosition(Angle);
		}

		public override bool EqualsNotOverride(MarkerPosition other)
		{
			return other is AngleMarkerPosition amp && amp.Angle == Angle;
		}

		public override void UpdateDuringDragging(ScaleDouble xScale, ScaleDouble yScale, Point p, MarkerDraggingType draggingType)
		{
			// Only Angle1 and Angle2 move an angle marker; other dragging types leave Angle
			// unchanged.
			switch (draggingType)
			{
				case MarkerDraggingType.Angle1:
				case MarkerDraggingType.Angle2:
					// Atan2 returns the angle of the clamped point around the scale origin in
					// radians, within (-π, π]. Negative results are shifted so the stored angle
					// lies in [0, 2π); for example, the point (0, -1) gives -π/2, which is stored
					// as 3π/2.
					double clampedX = Math.Min(Math.Max(xScale.TransformToScale(p.X), xScale.Min), xScale.Max);
					double clampedY = Math.Min(Math.Max(yScale.TransformToScale(p.Y), yScale.Min), yScale.Max);
					Angle = Math.Atan2(clampedY, clampedX);
					if (Angle < 0d)
						Angle += 2 * Math.PI;

					break;
			}
		}

		/// <summary>
		/// Wraps the result into [0, 2π). For example, 6.0 + 0.5 = 6.5 becomes 6.5 - 2π ≈ 0.217.
		/// Each loop runs once per full turn of overshoot.
		/// </summary>
		public void Move(double deltaAngle)
		{
			Angle += deltaAngle;

			while(Angle < 0d) Angle += 2 * Math.PI;
			while(Angle >= 2 * Math.PI) Angle -= 2 * Math.PI;
		}

		/// <summary>
		/// Angle markers use the tooltip cursor for moving too, so the layout has no effect.
		/// </summary>
		public override Cursor GetMoveCursor(MarkerDraggingType mdt, bool bHor)
		{
			return GetTooltipCursor(mdt);
		}
	}

	internal class MarkerSettings : RegistrySettings
	{
		public MarkerSettings(OrbitView.ViewMode mode) : base(mode)
		{
			// Cartesian markers start at (-1, -1) and (1, 1); in other modes both start at angle
			// 0.
			MarkerPosition1 = mode == OrbitView.ViewMode.Cartesian ? (MarkerPosition)new XYMarkerPosition(-1, -1) : new AngleMarkerPosition(0.0);
			MarkerPosition2 = mode == OrbitView.ViewMode.Cartesian ? (MarkerPosition)new XYMarkerPosition(1, 1) : new AngleMarkerPosition(0.0);
		}
		
		public bool MarkerVisible { get; set; }
		
		public MarkerPosition MarkerPosition1 { get; set; }
		public MarkerPosition MarkerPosition2 { get; set; }

		/// <summary>
		/// These typed views return null when the position is of the other type.
		/// </summary>
		public XYMarkerPosition XYMarkerPosition1 => MarkerPosition1 as XYMarkerPosition;
		public XYMarkerPosition XYMarkerPosition2 => MarkerPosition2 as XYMarkerPosition;
		
		public AngleMarkerPosition AngleMarkerPosition1 => MarkerPosition1 as AngleMarkerPosition;
		public AngleMarkerPosition AngleMarkerPosition2 => MarkerPosition2 as AngleMarkerPosition;
		
		public Cursor GetMoveCursor(MarkerDraggingType mdt, bool bHor)
		{
			// Marker number 0 goes to the first position and any other number to the second.
			return MarkerManager.GetMarkerNr(mdt) == 0 ? MarkerPosition1.GetMoveCursor(mdt, bHor) : MarkerPosition2.GetMoveCursor(mdt, bHor);
		}
		
		public Cursor GetTooltipCursor(MarkerDraggingType mdt)
		{
			return MarkerManager.GetMarkerNr(mdt) == 0 ? MarkerPosition1.GetTooltipCursor(mdt) : MarkerPosition2.GetTooltipCursor(mdt);
		}
		
		/// <summary>
		/// Writes a MarkerVisible element, then MarkerPosition1 and MarkerPosition2 elements. Each
		/// holds X and Y children in Cartesian mode, or an Angle child otherwise.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "MarkerVisible", MarkerVisible);

			xmlOut.WriteStartElement("MarkerPosition1");
			if (Mode == OrbitView.ViewMode.Cartesian)
			{
				XmlHelper.AddElement(xmlOut, "X", XYMarkerPosition1.X);
				XmlHelper.AddElement(xmlOut, "Y", XYMarkerPosition1.Y);
			}
			else
			{
				XmlHelper.AddElement(xmlOut, "Angle", AngleMarkerPosition1.Angle);
			}
			xmlOut.WriteEndElement();

			xmlOut.WriteStartElement("MarkerPosition2");
			if (Mode == OrbitView.ViewMode.Cartesian)
			{
				XmlHelper.AddElement(xmlOut, "X", XYMarkerPosition2.X);
				XmlHelper.AddElement(xmlOut, "Y", XYMarkerPosition2.Y);
			}
			else
			{
				XmlHelper.AddElement(xmlOut, "Angle", AngleMarkerPosition2.Angle);
			}
			xmlOut.WriteEndElement();
		}
		
		/// <summary>
		/// Overwrites fields of the existing position objects instead of replacing them, so the
		/// element layout read here must match Mode.
		/// </summary>
		public void LoadFromXml(XmlNode xmlIn)
		{
			MarkerVisible = XmlHelper.LoadElementBool(xmlIn, "MarkerVisible");

			XmlNode markerPosition1 = xmlIn["MarkerPosition1"];
			if (Mode == OrbitView.ViewMode.Cartesian)
			{
				XYMarkerPosition1.X = XmlHelper.LoadElementDouble(markerPosition1, "X");
				XYMarkerPosition1.Y = XmlHelper.LoadElementDouble(markerPosition1, "Y");
			}
			else
			{
				AngleMarkerPosition1.Angle = XmlHelper.LoadElementDouble(markerPosition1, "Angle");
			}

			XmlNode markerPosition2 = xmlIn["MarkerPosition2"];
			if (Mode == OrbitView.ViewMode.Cartesian)
			{
				XYMarkerPosition2.X = XmlHelper.LoadElementDouble(markerPosition2, "X");
				XYMarkerPosition2.Y = XmlHelper.LoadElementDouble(markerPosition2, "Y");
			}
			else
			{
				AngleMarkerPosition2.Angle = XmlHelper.LoadElementDouble(markerPosition2, "Angle");
			}
		}

		/// <summary>
		/// The constructor first builds default positions for Mode, and the initializer then
		/// replaces them with clones, so the copy shares no position objects with this one.
		/// </summary>
		public MarkerSettings Clone()
		{
			return new MarkerSettings(Mode)
			{
				MarkerVisible = MarkerVisible,
				MarkerPosition1 = MarkerPosition1.Clone(),
				MarkerPosition2 = MarkerPosition2.Clone()
			};
		}

		/// <summary>
		/// Compares visibility, then the first and second positions in that order, and stops at the
		/// first difference.
		/// </summary>
		public bool EqualsNotOverride(MarkerSettings ms)
		{
			if (ms.MarkerVisible != MarkerVisible)
				return false;
			if (!ms.MarkerPosition1.EqualsNotOverride(MarkerPosition1))
				return false;
			if (!ms.MarkerPosition2.EqualsNotOverride(MarkerPosition2))
				return false;
			return true;
		}
	}
}
