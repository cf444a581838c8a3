/*
 * Keeps one CachedXYData per zone, creating at least one even when dimension is below 1, and
 * passes every unit factor and offset change on to each zone. Iterators are served per zone by
 * index, with null for an index out of range. UpdateData only records the time range, and Clear
 * empties each zone before clearing the base.
 */
using qualelia.Client.Data;

namespace qualelia.View.GraphMan.Traverse.LengthBased
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	internal class CachedXYTraverseVectorData : CachedXYData
	{
		public CachedXYTraverseVectorData(int dimension)
		{
			if (dimension < 1)
				dimension = 1;
			ZonesData = new CachedXYData[dimension];
			for (int i = 0; i < ZonesData.Length; i++)
				ZonesData[i] = new CachedXYData();
		}
		public override double UnitFactor
		{
			get => unitFactor;
			set
			{
				unitFactor = value;
				foreach (var zoneData in ZonesData)
					zoneData.UnitFactor = unitFactor;
			}
		}
		public override double UnitOffset
		{
			get => unitOffset;
			set
			{
				unitOffset = value;
				foreach (var zoneData in ZonesData)
					zoneData.UnitOffset = unitOffset;
			}
		}

		public CachedXYData[] ZonesData { get; }
		public int Dimension => ZonesData.Length;

		public override IXYDataIterator CreateIterator(double xBegin, double xEnd, int dimIndex)
		{
			if (dimIndex < 0 || dimIndex >= ZonesData.Length)
				return null;
			// The selected zone holds a single series, so it is always asked for its own index 0.
			return ZonesData[dimIndex]?.CreateIterator(xBegin, xEnd, 0);
		}

		public override void UpdateData(TimeRange range, IChannelData xData, ChannelRef channel)
		{
			beginTime = range.Begin;
			endTime = range.End;
		}
		public override void Clear()
		{
			foreach (var zoneData in ZonesData)
				zoneData.Clear();
			base.Clear();
		}
	}
}
