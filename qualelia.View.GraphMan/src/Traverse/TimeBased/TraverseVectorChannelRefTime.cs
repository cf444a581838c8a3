/*
 * Builds a time-based traverse vector from position, value and optional reset channel data read
 * between the last processed timestamp and a reference time. Each position is mapped to a zone,
 * and consecutive values in the same zone are averaged. Each average is appended to that zone's
 * series at the midpoint time of its run. ApplyConfiguration resolves the channels and builds the
 * zones that AdvanceTime fills, clearing all computed state. The running-average fields are shared
 * by AveragedInsert and CalculateAverageLastZoneIndex and carry a pending run from one AdvanceTime
 * call to the next.
 */
using qualelia.Client.Data;
using qualelia.Client.View;
using System;
using System.Linq;

namespace qualelia.View.GraphMan.Traverse.TimeBased
{
	using ChannelDataRange = qualelia.Client.Data.TimeRange;
	using TimeRange = qualelia.Client.Data.TimeRange;
	internal class TraverseVectorChannelRefTime : TraverseVectorChannelRefBase
	{
		public TraverseVectorChannelRefTime(string id, IViewHost3 viewHost) : base(id, new TraverseVectorChannelInfo(), viewHost)
		{
			colorIndex = 0;
			config = new TraverseVectorConfig();
			if (channelInfo is TraverseVectorChannelInfo tvcInfo)
				tvcInfo.parent = this;
		}

		/// <summary>
		/// Adding the prefix is idempotent: "a" becomes "{traverse}a", and "{traverse}a" is
		/// returned unchanged.
		/// </summary>
		public static new string CreateCompatibleId(string id)
		{
			if (!IsCompatibleId(id))
				return IdPrefix + id;
			return id;
		}
		public static new bool IsCompatibleId(string id)
		{
			return id.StartsWith(IdPrefix);
		}
		/// <summary>
		/// Inverse of CreateCompatibleId: strips one leading IdPrefix and leaves other ids
		/// untouched.
		/// </summary>
		public static new string NormalizeId(string id)
		{
			if (!id.StartsWith(IdPrefix))
				return id;
			return id.Substring(IdPrefix.Length);
		}

		/// <summary>
		/// Returns how many pixels, counted back from refTimestamp, changed because new zone points
		/// were added, or 0 when nothing changed.
		/// </summary>
		public override int AdvanceTime(long refTimestamp)
		{
			if (!Valid)
				return 0; // nothing to do

			CheckForRestart();

			// On the first call, or after ClearCalculatedData, reading starts two x-axis ranges
			// back; with a 10 s axis range it starts 20 s before refTimestamp.
			if (prevTimestamp == 0)
				prevTimestamp = refTimestamp - 2 * xAxis.Range.Range.Ticks;
			else if (prevTimestamp == refTimestamp)
				return 0; // nothing to do

			ChannelDataRange posDataRange = new TimeRange(prevTimestamp, refTimestamp);
			IChannelDataIterator posIter = positionChannel.Data?.Read(ref posDataRange);

			ChannelDataRange valDataRange = new TimeRange(prevTimestamp, refTimestamp);
			IChannelDataIterator valIter = valueChannel.Data?.Read(ref valDataRange);

			ChannelDataRange resetDataRange = new TimeRange(prevTimestamp, refTimestamp);
			IChannelDataIterator resetIter = resetChannel?.Data?.Read(ref resetDataRange);

			// The old start is kept so that points already handled by the previous call can be
			// skipped in the loop below.
			long prevPrevTimestamp = prevTimestamp;
			// Read narrows each range to the data available, so the next call resumes from the
			// earlier of the two ends, and data the slower channel has not delivered yet is read
			// later.
			prevTimestamp = Math.Min(posDataRange.End, valDataRange.End);

			if (posIter == null || valIter == null)
				return 0; // nothing to do

			long minProcessedTimestamp = refTimestamp;
			// CheckForRestart compares this value with the position channel's oldest available
			// data on the next call.
			lastUsedPosTimestamp = posDataRange.End;

			double prevPos = double.NaN;
			int prevZoneIndex = 0;

			bool hasResetChannel = resetIter != null;
			if (!hasResetChannel)
				inReset = false;

			IChannelDataIterator masterIter, slaveIter;
			// The channel with the smaller timebase value drives the loop, with position winning a
			// tie; the other iterator is aligned to each master time with NextX.
			if (valueChannel.Channel.TimebaseL == positionChannel.Channel.TimebaseL)
			{
				masterIter = posIter;
				slaveIter = valIter;
			}
			else if (valueChannel.Channel.TimebaseL < positionChannel.Channel.TimebaseL)
			{
				masterIter = valIter;
				slaveIter = posIter;
			}
			else
			{
				masterIter = posIter;
				slaveIter = valIter;
			}

			while (masterIter.CurrentX <= posDataRange.End && (!masterIter.IsEob() && !slaveIter.IsEob()))
			{
				// Points before the last processed time are skipped; they are not averaged a second
				// time.
				if (masterIter.CurrentX < prevPrevTimestamp || masterIter.CurrentX < posDataRange.Begin)
				{
					masterIter.Next();
					slaveIter.NextX(masterIter.CurrentX);
				}
				else
				{
					if (hasResetChannel)
					{
						// The reset iterator is aligned to the current position time before its
						// state is checked.
						if (!resetIter.IsEob() && resetIter.CurrentX < posIter.CurrentX)
							resetIter.NextX(posIter.CurrentX);
						// Only a change of reset state acts. Entering reset flushes the pending
						// average and writes a NaN point at the reset time into every zone.
						// Leaving reset only clears the flag.
						if (!resetIter.IsEob() && resetIter.CurrentBool != inReset)
						{
							if (resetIter.CurrentBool)
							{
								inReset = true;
								if (avgLastZoneIndex != -1)
								{
									minProcessedTimestamp = Math.Min(CalculateAverageLastZoneIndex(), minProcessedTimestamp);
									avgLastZoneIndex = -1;
								}
								long tlong1 = resetIter.CurrentX;
								foreach (TraverseVectorZoneTime zoneTime in zones)
									zoneTime.AddData(tlong1, double.NaN);
							}
							else
								inReset = false;
						}
					}

					if (!inReset)
					{
						// The zone lookup is repeated only when the position value changes.
						if (posIter.CurrentDouble != prevPos)
						{
							prevPos = posIter.CurrentDouble;
							prevZoneIndex = GetZoneIndex(posIter.CurrentDouble);
						}
						// A position outside all zones (GetZoneIndex returns -1) ends the current
						// run, and its average is written.
						if (prevZoneIndex >= 0)
							minProcessedTimestamp = Math.Min(AveragedInsert(prevZoneIndex, valIter.CurrentDouble, valIter.CurrentX), minProcessedTimestamp);
						else if (avgLastZoneIndex != -1)
						{
							minProcessedTimestamp = Math.Min(CalculateAverageLastZoneIndex(), minProcessedTimestamp);
							avgLastZoneIndex = -1;
						}
					}

					masterIter.Next();
					slaveIter.NextX(masterIter.CurrentX);
				}
			}
			// A VirtualEndTime of 0 turns off the iterator's extra end point. Otherwise each zone
			// reports data up to refTimestamp, holding its last value.
			long virtEndTime = config.Interpolation ? 0 : refTimestamp;
			foreach (TraverseVectorZoneTime zoneTime in zones)
				zoneTime.ZoneData.VirtualEndTime = virtEndTime;

			// Nothing earlier than refTimestamp was added, so nothing needs redrawing.
			if (minProcessedTimestamp >= refTimestamp)
				return 0;

			// The distance is rounded up: pixels 100.2 and 130.0 give Ceiling(29.8) = 30.
			double x2 = xAxis.TimestampToPixel(refTimestamp);
			double x1 = xAxis.TimestampToPixel(minProcessedTimestamp);
			return Math.Abs((int)Math.Ceiling(x2 - x1));
		}
		public override void ApplyConfiguration(TraverseVectorConfig newConfig)
		{
			config = newConfig;

			var dp = DataProvider;
			UpdateChannel(config.PositionChannelId, dp, ref positionChannel);
			UpdateChannel(config.ValueChannelId, dp, ref valueChannel);
			UpdateChannel(config.ResetChannelId, dp, ref resetChannel);

			// The first and last zones are half width and centred on Min and Max. For Min 0, Max
			// 100 and NrZones 5: zoneWidth is 25 and the zones run 0–12.5, 12.5–37.5, 37.5–62.5,
			// 62.5–87.5 and 87.5–100, with middles at 0, 25, 50, 75 and 100.
			zoneWidth = (config.Max - config.Min) / (config.NrZones - 1);
			zoneHalfWidth = zoneWidth / 2.0;
			double tmpZoneMin = config.Min;
			zones = new TraverseVectorZoneTime[config.NrZones];
			for (int i = 0; i < zones.Length; i++)
			{
				var tvctZone = new TraverseVectorZoneTime(this, i, valueChannel);
				tvctZone.ZoneStart = tmpZoneMin;
				if (i > 0)
					tmpZoneMin += zoneHalfWidth; // zone 0 is half size

				tvctZone.ZoneMiddle = tmpZoneMin;
				if (i < zones.Length - 1)
					tmpZoneMin += zoneHalfWidth;

				tvctZone.ZoneEnd = tmpZoneMin;
				zones[i] = tvctZone;
			}

			ClearCalculatedData();
			RequiresAutoscale = true;
		}
		/// <summary>
		/// Resets every zone and the running average, so the next AdvanceTime starts over from two
		/// axis ranges back.
		/// </summary>
		public override void ClearCalculatedData()
		{
			if (zones != null)
			{
				foreach (var tvczt in zones)
					tvczt.Clear();
			}
			prevTimestamp = 0;
			avgLastZoneIndex = -1;
			lastUsedPosTimestamp = 0;
			clonedSubChannels = null;
			inReset = false;
			base.ClearCalculatedData();
		}
		/// <summary>
		/// Only the configuration is copied; ApplyConfiguration clears computed data, so the clone
		/// recalculates from the channels.
		/// </summary>
		public override ChannelRef Clone()
		{
			var clone = new TraverseVectorChannelRefTime(Id, host);
			clone.ApplyConfiguration(Config.Clone());
			return clone;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// The value is converted back to raw units because the zone data applies the value
		/// channel's factor and offset again on read. Returns long.MaxValue while the current run
		/// continues; otherwise it returns the earliest changed timestamp from writing the previous
		/// run.
		/// </summary>
		private long AveragedInsert(int zoneIndex, double value, long timestamp)
		{
			if (valueChannel.Data is IChannelDataWithUnit unitChannelData)
				value = (value - unitChannelData.UnitOffset) / unitChannelData.UnitFactor;
			if (zoneIndex == avgLastZoneIndex)
			{
				avgSum += value;
				++avgCount;
				avgMaxTime = timestamp;
				return long.MaxValue;
			}
			else
			{
				long ret = long.MaxValue;
				if (avgLastZoneIndex != -1)
					ret = CalculateAverageLastZoneIndex();

				avgSum = value;
				avgCount = 1;
				avgMinTime = avgMaxTime = timestamp;
				avgLastZoneIndex = zoneIndex;
				return ret;
			}
		}
		/// <summary>
		/// The average is stored at the midpoint of the run: a run from 1000 to 3000 is written at
		/// 2000. The result is AddData's earliest affected timestamp.
		/// </summary>
		private long CalculateAverageLastZoneIndex()
		{
			double avgValue = avgSum / avgCount;
			long middleTimestamp = avgMinTime + (avgMaxTime - avgMinTime) / 2;
			return zones[avgLastZoneIndex].AddData(middleTimestamp, avgValue);
		}
		/// <summary>
		/// When the position channel no longer holds data as old as the last timestamp used, all
		/// cached zone data is discarded and rebuilt.
		/// </summary>
		private void CheckForRestart()
		{
			if (lastUsedPosTimestamp == 0 || positionChannel.Data == null)
				return; // nothing used yet

			if (lastUsedPosTimestamp < positionChannel.Data.AvailableTimeRange.Begin)
			{
				// data becomes older, clear our cached data
				ClearCalculatedData();
			}
		}
		/// <summary>
		/// Estimates the index from the zone width, then walks to the zone whose bounds contain
		/// pos. With the zones above, pos 30 gives (30-0-12.5)/25 = 0.7, so 0; 30 lies past zone
		/// 0's end of 12.5, so the walk moves to zone 1, which ends at 37.5. A position below Min
		/// or above Max returns -1.
		/// </summary>
		private int GetZoneIndex(double pos)
		{
			int ret = (int)((pos - config.Min - zoneHalfWidth) / zoneWidth);
			ret = Math.Max(0, Math.Min(zones.Length - 1, ret));

			if (pos < zones[ret].ZoneStart)
			{
				--ret;
				for (; ret > 0 && pos < zones[ret].ZoneStart; --ret)
					;
				return ret;
			}
			else if (pos > zones[ret].ZoneEnd)
			{
				++ret;
				for (; ret < zones.Length && pos > zones[ret].ZoneEnd; ++ret)
					;
				if (ret >= zones.Length)
					return -1;
				return ret;
			}

			return ret;
		}

		/// <summary>
		/// Exposes the zones as sub-channels, and Data and CloneData return zone 0's data. Setting
		/// Valid has no effect.
		/// </summary>
		private class TraverseVectorChannelInfo : IVectorChannelInfo2
		{
			public TraverseVectorChannelRefTime parent;
			public IChannel Channel => parent.valueChannel?.Channel;
			public IChannelData Data => parent.zones?[0].Data;
			public string Id => parent.Id;

			public int ProviderId => parent.valueChannel?.ProviderId ?? -1;
			public IChannelInfo2[] SubChannels => parent.zones;
			public bool Valid { get => parent.Valid; set { } }

			public IChannelData CloneData()
			{
				return parent.zones?[0].Data;
			}
		}

		public const string IdPrefix = "{traverse}";
		private int avgCount;
		/// <summary>
		/// -1 means no run is pending.
		/// </summary>
		private int avgLastZoneIndex;
		private long avgMaxTime;
		private long avgMinTime;
		private double avgSum;
		private long lastUsedPosTimestamp;
		private TraverseVectorZoneTime[] zones;
	}
}
