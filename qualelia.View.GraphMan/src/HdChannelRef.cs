/*
 * Links graph channel references to HD channels and their data requests. Each reference gathers
 * its HD channels, expanding a vector channel into its sub-channels and optionally adding the
 * color, width and visibility channels. UpdateChannelData then asks each non-error channel for
 * data along the x axis and passes the reference's OnChannelDataUpdated as the callback. That
 * callback moves itself onto the manager's thread with BeginInvoke, and the shared helper then
 * refreshes the length axis layout, re-requests out-of-range text channels, clears the wait
 * indicator, updates the affected graphs and flags the manager for legend and marker refresh.
 */
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace qualelia.View.GraphMan
{
	internal static class HdChannelRefHelper
	{
		public static void UpdateChannelData(IHdChannelRef chanRef, XAxis xAxis)
		{
			// Without a manager, or with an unlicensed view, nothing is requested and the wait
			// indicator is left untouched.
			if (xAxis?.Manager == null) return;

			// check trial for view
			if (xAxis.Manager is ILicensedView HdViewHost && !HdViewHost.Licensed)
				return;

			List<HdChannel> chans = new List<HdChannel>();

			chanRef.AddChannels(chans, true);
			foreach (HdChannel chan in chans)
			{
				if (chan != null)
				{
					if (chan is HdErrorChannel)
						continue;
					// The wait indicator is switched on before every request; it is switched off
					// in OnChannelDataUpdated when a callback arrives.
					xAxis.Manager.SetWaitIndicator(true, false);

					// On a length axis, only length channels request by XLength and YLength; every
					// other channel, and every channel on other axes, requests by Range and
					// PixelRange.
					if (xAxis is HdLengthAxis lenAxis)
					{
						if (chan is HdLengthChannel hdLenChan)
							hdLenChan.RequestLength(lenAxis.XLength, lenAxis.YLength, false, chanRef.OnChannelDataUpdated);
						else
							chan.Request(xAxis.Range, xAxis.PixelRange, false, chanRef.OnChannelDataUpdated);
					}
					else
					{
						chan.Request(xAxis.Range, xAxis.PixelRange, false, chanRef.OnChannelDataUpdated);
					}
				}
			}
		}

		/// <summary>
		/// Runs on the manager's thread after a reference's callback has marshalled there; a null
		/// channel or a manager without an x axis leaves everything unchanged.
		/// </summary>
		public static void OnChannelDataUpdated(HdChannel channel, HdGraphManager manager)
		{
			if (channel == null || manager?.XAxis == null) return;
			bool updated = false;

			var xAxis = manager.XAxis as HdLengthAxis;
			if (xAxis != null)
			{
				// When the length axis reports a change, updated becomes true and every graph is
				// redrawn below, not only those holding this channel.
				if (xAxis.OnChannelDataUpdated(channel))
					updated = true;

				// length scale changed, force update axis
				if (xAxis.layout != null && xAxis.controls != null)
				{
					foreach (AxisControl control in xAxis.controls)
					{
						if (control == null)
							continue;

						// Each control gets a fresh Graphics for layout at the zoomed scale and is
						// then invalidated so it repaints with the new scale.
						xAxis.layout.OnLayout(control.CreateGraphics(), xAxis.ZoomedScale);
						control.Invalidate();
					}
				}

				// length channel update, if not in range get text
				if (channel is HdLengthChannel)
				{
					// The list is reused and cleared for each text reference; only the first
					// channel each reference adds is considered.
					List<HdChannel> hdChannels = new List<HdChannel>();
					foreach (HdTextChannelRef textRef in manager.GetHdTextChannelRefs())
					{
						hdChannels.Clear();
						textRef.AddChannels(hdChannels, false);
						if (hdChannels.Count <= 0)
							continue;
						var hdTextChannel = hdChannels[0] as HdTextChannel;
						if (hdTextChannel != null)
						{
							var iterator = hdTextChannel.HdTextData.HdIterator;
							// Requests text again when nothing is loaded or the loaded span misses
							// the axis: with XStart 100, XStop 200, XTicks 250 and YTicks 300, the
							// first test is false but 200 < 300 is true, so a request is made.
							if (iterator == null || iterator.XStart > xAxis.XTicks || iterator.XStop < xAxis.YTicks)
							{
								hdTextChannel.Request(xAxis.Range, xAxis.PixelRange, false, textRef.OnChannelDataUpdated);
							}
						}
					}
				}
			}
			// Cleared on every callback, even while other requests started by UpdateChannelData
			// may still be pending.
			manager.SetWaitIndicator(false, false);

			foreach (Graph graph in manager.Graphs)
			{
				if (updated || graph.ContainsHdChannel(channel))
					graph.UpdateContent(-1);
			}
			manager.ForceUpdateLegend = true;
			manager.RefreshMarkers();
			manager.UpdatedHdChannels = true;
		}

		/// <summary>
		/// A vector channel contributes each sub-channel cast to HdChannel, so a sub-channel of
		/// another type becomes a null entry, which UpdateChannelData skips. Null or any other
		/// channel type adds nothing.
		/// </summary>
		public static void AddChannel(IChannelInfo2 channel, List<HdChannel> channels)
		{
			if (channel is HdVectorChannel vecChan)
			{
				foreach (var subChannel in vecChan.SubChannels)
				{
					channels.Add(subChannel as HdChannel);
				}
			}
			else if (channel is HdChannel hdChan)
			{
				channels.Add(hdChan);
			}
		}
	}

	/// <summary>
	/// Graph reference for scalar HD channels, with step drawing, paint style limits and drop rules
	/// based on the HD type derived from the id.
	/// </summary>
	internal class HdChannelRef : ChannelRef, IHdChannelRef
	{
		// Constructor.
		public HdChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost) :
			base(id, info, viewHost)
		{
			CheckStepsInfoField();
		}

		// if can't cast drawSteps is unchanged
		[SuppressMessage("ReSharper", "PossibleInvalidCastExceptionInForeachLoop")]
		private void CheckStepsInfoField()
		{
			// drawSteps changes only when the provider, channel manager, signal and a non-empty
			// STEP field all exist; it becomes true only when the first entry is exactly "1".
			var provider = DataProvider as HdGraphManDataProvider;
			if (provider == null)
				return;

			var channelManager = provider.GetHdChannelManager();
			if (channelManager == null)
				return;

			var signal = channelManager.GetTimeSignal(id);
			if (signal == null)
				return;

			List<string> stepsInfo;
			if (!signal.InfoFields.TryGetValue("STEP", out stepsInfo) || stepsInfo.Count < 1)
				return;

			drawSteps = System.Linq.Enumerable.First(stepsInfo).Equals("1");
		}

		/// <summary>
		/// Derived from the id on every access rather than stored.
		/// </summary>
		private HdChannelType HdChannelType => HdId.GetType(id);

		/// <summary>
		/// When no provider is held, a new one is created on each access and is not kept.
		/// </summary>
		protected override IDataProvider2 DataProvider => dataProvider ?? new HdGraphManDataProvider(host);

		public override bool Digital
		{
			get
			{
				// The type from the channel info wins; the id-derived type is only a fallback.
				if (channelInfo?.Channel != null)
					return channelInfo.Channel.Digital;
				return HdChannelType.IsDigital();
			}
		}

		public override ChannelPaintStyle PaintStyle
		{
			get
			{
				return paintStyle;
			}
			// A value not allowed for the type is ignored and the old style stays; for example
			// FilledLineTop on an INT channel changes nothing. Types other than INT and FLOAT
			// accept any value.
			set
			{
				// Hd only accepts 0 and Filled for ints and 0, Filled, FilledTop, and FilledBottom for floats
				if (HdChannelType == HdChannelType.INT)
				{
					if (value != ChannelPaintStyle.Line && value != ChannelPaintStyle.FilledLine)
						return;
				}
				else if (HdChannelType == HdChannelType.FLOAT)
				{
					if (value != ChannelPaintStyle.Line && value != ChannelPaintStyle.FilledLine && value != ChannelPaintStyle.FilledLineTop && value != ChannelPaintStyle.FilledLineBottom)
						return;
				}
				paintStyle = value;
			}
		}

		protected override void OnInternalDrop(object dropOver, int position, System.Drawing.Point dropPoint)
		{
			// do not allow drag and drop from text channel to paintable channel or to other x axis type
			bool removeChild = false;
			// The base drop runs only when removeChild is true: always without an x axis, for time
			// or string types on a time axis, and for length or string types on a length axis. On
			// any other axis type the drop is ignored.
			HdChannelType type = HdChannelType;
			if (xAxis == null)
			{
				removeChild = true;
			}
			else if (xAxis is TimeAxis)
			{
				removeChild = type.IsTime() || type == HdChannelType.STRING;
			}
			else if (xAxis is HdLengthAxis)
			{
				removeChild = type.IsLength() || type == HdChannelType.STRING;
			}

			if (removeChild)
				base.OnInternalDrop(dropOver, position, dropPoint);
		}

		public override PrefGraph GetGraphPreferences()
		{
			if (IsPlr())
				return Preferences.PlrHdGraph;

			return Preferences.HdGraph;
		}

		/// <summary>
		/// The main channel always comes first; the color, width and visibility channels follow
		/// only when requested.
		/// </summary>
		public void AddChannels(List<HdChannel> channels, bool addVisualizationChannels)
		{
			HdChannelRefHelper.AddChannel(channelInfo, channels);

			if (!addVisualizationChannels)
				return;

			HdChannelRefHelper.AddChannel(colorChannel, channels);
			HdChannelRefHelper.AddChannel(widthChannel, channels);
			HdChannelRefHelper.AddChannel(visibilityChannel, channels);
		}

		public void UpdateChannelData()
		{
			HdChannelRefHelper.UpdateChannelData(this, xAxis);
		}

		public void OnChannelDataUpdated(HdChannel.CallbackInfo callbackInfo)
		{
			// Called off the manager's thread, the method re-queues itself with BeginInvoke and
			// returns. Any exception from the check or the queueing drops this update.
			try
			{
				if (xAxis?.Manager == null) return;
				if (xAxis.Manager.InvokeRequired)
				{
					xAxis.Manager.BeginInvoke(new Action<HdChannel.CallbackInfo>(OnChannelDataUpdated), callbackInfo);
					return;
				}
			}
			catch
			{
				return;
			}

			// A manager that is not an HdGraphManager becomes null here, and the helper then
			// returns without changes.
			HdChannelRefHelper.OnChannelDataUpdated(callbackInfo.Channel, xAxis.Manager as HdGraphManager);
			// Autoscaling runs once after new data arrives, then RequiresAutoscale is cleared
			// until it is set again.
			if (yAxis != null && yAxis.AutoScaled && RequiresAutoscale)
			{
				yAxis.AutoScale();
				RequiresAutoscale = false;
			}
		}
	}

	/// <summary>
	/// Text variant of the reference; it shares the request and callback flow but does no y-axis
	/// autoscaling.
	/// </summary>
	internal class HdTextChannelRef : TextChannelRef, IHdChannelRef
	{
		// Constructor.
		public HdTextChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost) :
			base(id, info, viewHost)
		{ }

		/// <summary>
		/// Null when the channel info is not an HdChannel.
		/// </summary>
		public HdChannel HdChannel => channelInfo as HdChannel;

		protected override IDataProvider2 DataProvider => dataProvider ?? new HdGraphManDataProvider(host);

		public override PrefGraph GetGraphPreferences()
		{
			if (IsPlr())
				return Preferences.PlrHdGraph;

			return Preferences.HdGraph;
		}

		public void AddChannels(List<HdChannel> channels, bool addVisualizationChannels)
		{
			HdChannelRefHelper.AddChannel(channelInfo, channels);

			if (!addVisualizationChannels)
				return;

			HdChannelRefHelper.AddChannel(colorChannel, channels);
			HdChannelRefHelper.AddChannel(widthChannel, channels);
			HdChannelRefHelper.AddChannel(visibilityChannel, channels);
		}

		public void UpdateChannelData()
		{
			HdChannelRefHelper.UpdateChannelData(this, xAxis);
		}

		public void OnChannelDataUpdated(HdChannel.CallbackInfo callbackInfo)
		{
			try
			{
				if (xAxis?.Manager == null) return;
				if (xAxis.Manager.InvokeRequired)
				{
					xAxis.Manager.BeginInvoke(new Action<HdChannel.CallbackInfo>(OnChannelDataUpdated), callbackInfo);
					return;
				}
			}
			catch
			{
				return;
			}

			HdChannelRefHelper.OnChannelDataUpdated(callbackInfo.Channel, xAxis.Manager as HdGraphManager);
		}
	}

	/// <summary>
	/// Vector variant; its AddChannels is virtual, so derived types can change which channels are
	/// requested.
	/// </summary>
	internal class HdVectorChannelRef: VectorChannelRef, IHdChannelRef
	{
		public HdVectorChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost)
			: base (id, info, viewHost) { }

		protected override IDataProvider2 DataProvider => dataProvider ?? new HdGraphManDataProvider(host);

		public override PrefGraph GetGraphPreferences()
		{
			if (IsPlr())
				return Preferences.PlrHdGraph;
			return Preferences.HdGraph;
		}

		public virtual void AddChannels(List<HdChannel> channels, bool addVisualizationChannels)
		{
			HdChannelRefHelper.AddChannel(channelInfo, channels);

			if (!addVisualizationChannels)
				return;

			HdChannelRefHelper.AddChannel(colorChannel, channels);
			HdChannelRefHelper.AddChannel(widthChannel, channels);
			HdChannelRefHelper.AddChannel(visibilityChannel, channels);
		}

		public void UpdateChannelData()
		{
			HdChannelRefHelper.UpdateChannelData(this, xAxis);
		}

		public void OnChannelDataUpdated(HdChannel.CallbackInfo callbackInfo)
		{
			try
			{
				if (xAxis?.Manager == null) return;
				if (xAxis.Manager.InvokeRequired)
				{
					xAxis.Manager.BeginInvoke(new Action<HdChannel.CallbackInfo>(OnChannelDataUpdated), callbackInfo);
					return;
				}
			}
			catch
			{
				return;
			}

			HdChannelRefHelper.OnChannelDataUpdated(callbackInfo.Channel, xAxis.Manager as HdGraphManager);
			if (yAxis != null && yAxis.AutoScaled && RequiresAutoscale)
			{
				yAxis.AutoScale();
				RequiresAutoscale = false;
			}
		}
	}
}
