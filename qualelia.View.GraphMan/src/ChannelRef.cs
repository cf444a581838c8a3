/*
 * Wraps one data channel for plotting in a graph. A factory picks the concrete reference type from
 * the id. The constructor registers the id with a data provider and takes paint defaults from
 * preferences. The instance then supplies values, min/max statistics and legend text to the YAxis
 * it is attached to. Optional companion channels for dynamic color, width, visibility and length
 * are registered whenever their ids change; GetData and the dynamic-data getters return frozen
 * clones while real time is off. Drag-and-drop moves the reference between managers, graphs, axes
 * and legend positions, and SaveToXml/LoadFromXml round-trip its settings, which CreateCopy chains
 * to copy them onto another id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.GraphMan.Traverse.LengthBased;
using qualelia.View.GraphMan.Traverse.TimeBased;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
   using XmlHelper = qualelia.View.Utility.XmlHelper;
   using DoubleEx = qualelia.View.Utility.DoubleEx;
   using TimeRange = qualelia.Client.Data.TimeRange;
   /// <summary>
   /// Base reference for a plotted channel; subtypes override data access, the vector/text flags
   /// and drop handling. Build instances through CreateChannelRef so the subtype matches the id.
   /// </summary>
   [Serializable]
   public class ChannelRef: IDisposable, IDragDropObject
   {
      public Rectangle rectLegend;
      public Rectangle rectWarningIcon;

      protected string id;
      /// <summary>
      /// Stays -1 until assigned; it is saved to and loaded from XML unchanged.
      /// </summary>
      protected int colorIndex = -1;
      protected int penWidth;
      /// <summary>
      /// Reported by IsVisible; flipped by ToggleVisibility and restored from XML.
      /// </summary>
      protected bool bVisible = true;
      protected bool drawSteps;
      protected ChannelPaintStyle paintStyle;

      protected YAxis _axis;
      protected IViewHost3 host;

      protected IChannelInfo2 channelInfo;
      protected IDataProvider2 dataProvider;

      /// <summary>
      /// End of the available time range last seen by OnAdvanceTime; a larger end triggers a
      /// redraw.
      /// </summary>
      public long currentEventTimeStamp;

      /// <summary>
      /// Snapshot taken by SetRealTime(false). While it is non-null, GetData returns it instead of
      /// the live channelInfo.Data.
      /// </summary>
      protected IChannelData clonedData;

      /// <summary>
      /// InvalidId means no color channel; any other id is registered by the DynamicColorId setter.
      /// </summary>
      protected string dynamicColorId = Util.InvalidId;
      protected IChannelInfo2 colorChannel;
      protected IChannelData clonedColorData;

      protected string dynamicWidthId = Util.InvalidId;
      protected IChannelInfo2 widthChannel;
      protected IChannelData clonedWidthData;

      /// <summary>
      /// VisibleId and InvisibleId are the two plain states that ToggleVisibility switches between;
      /// any other value names a data channel that drives visibility.
      /// </summary>
      protected string dynamicVisibilityId = Util.VisibleId;
      protected IChannelInfo2 visibilityChannel;
      /// <summary>
      /// Provider the visibility channel was registered with, kept so the setter unregisters it
      /// from that same provider.
      /// </summary>
      private IDataProvider2 provider;

      /// <summary>
      /// Starts from the PLR x-axis preference and is persisted as a double in XML.
      /// </summary>
      protected float lengthRes;

      protected string lengthChannelId = Util.InvalidId;
      protected IChannelInfo2 lengthChannel;

      public bool RequiresAutoscale;

      /// <summary>
      /// Axis settings carried through a drop so the newly created axis gets the old configuration;
      /// cleared once applied.
      /// </summary>
      private PrefYAxis oldYAxisConfig;

      /// <summary>
      /// While true, Dispose removes the main id's reference from the provider; Dispose sets it
      /// false, so the main id is unregistered at most once.
      /// </summary>
      private bool doUnregisterData = true;
      public bool DoUnregisterData
      {
         get => doUnregisterData;
         set => doUnregisterData = value;
      }

      public IChannelInfo2 ChannelInfo
      {
         get => channelInfo;
      }

      /// <summary>
      /// Passes null info, so the constructor registers the id with the provider itself.
      /// </summary>
      public static ChannelRef CreateChannelRef(string id, IViewHost3 viewHost, int provId)
      {
         return CreateChannelRef(id, viewHost, null, provId);
      }

      /// <summary>
      /// Tests the id in a fixed order: traverse vector ids, then static-id normalization, then HD
      /// ids (only when provId is the invalid provider id), then the type reported by the host's id
      /// parser. Example: an id that is static and that the parser calls TEXT becomes a
      /// StaticChannelRef, because the static test comes before TEXT; a VECTOR type still wins over
      /// static.
      /// </summary>
      public static ChannelRef CreateChannelRef(string id, IViewHost3 viewHost, IChannelInfo2 info, int provId)
      {
         if (TraverseVectorChannelRefLength.IsCompatibleId(id))
         {
            return new TraverseVectorChannelRefLength(id, viewHost);
         }
         else if (TraverseVectorChannelRefTime.IsCompatibleId(id))
         {
            return new TraverseVectorChannelRefTime(id, viewHost);
         }
         if (HdTraverseVectorChannelRefTime.IsCompatibleId(id))
         {
            return new HdTraverseVectorChannelRefTime(id, viewHost);
         }

         // id2 is only used to detect the type; every subtype constructor still receives the
         // original id.
         string id2 = id;
         bool bStatic = StaticChannelRef.IsCompatibleId(id);
         if (bStatic)
         {
            id2 = StaticChannelRef.NormalizeId(id);
         }

         // HD types missing from this switch fall through to the parser-based detection below.
         if ((provId == HdViewUtilities.InvalidProviderId) && HdId.IsHdId(id2))
         {
            switch (HdId.GetType(id2))
            {
               case HdChannelType.DI:
               case HdChannelType.NDI:
               case HdChannelType.EXIST:
               case HdChannelType.FB:
               case HdChannelType.ARRAY:
               case HdChannelType.HISTOGRAM:
               case HdChannelType.SCALARARRAY:
               case HdChannelType.MATRIX:
               case HdChannelType.FFT:
                  return new HdChannelRef(id, info, viewHost);
               case HdChannelType.VECTORARRAY:
               case HdChannelType.POLARARRAY:
                  return new HdVectorChannelRef(id, info, viewHost);

               case HdChannelType.SCALARVECTORARRAY:
                  return new HdTextChannelRef(id, info, viewHost);
            }
         }

         // The parser may be null; then the type stays ANALOG and the result is a plain or static
         // ChannelRef.
         IChannelIdParser parser = GraphManViewPlugin.GetChannelIdParser(viewHost);
         IChannelIdParser4 nativeParser = parser as IChannelIdParser4;

         if (nativeParser != null)
         {
            // Can rewrite id2 in place so the type query below sees the channel's actual type.
            nativeParser.UpdateIdBasedOnActualChannelType(ref id2);
         }

         ChannelType type = ChannelType.ANALOG;
         if (parser != null)
         {
            type = parser.GetChannelType(id2);
         }

         if (type == ChannelType.VECTOR)
         {
            return new VectorChannelRef(id, info, viewHost);
         }
         else if (bStatic)  //Take precedence over TEXT
         {
            return new StaticChannelRef(id, info, viewHost);
         }
         else if (type == ChannelType.TEXT)
         {
            return new TextChannelRef(id, info, viewHost);
         }
         else
         {
            return new ChannelRef(id, info, viewHost);
         }
      }

      /// <summary>
      /// IsText and Digital are virtual, so a subclass override runs here before that subclass's
      /// own constructor body. Paint style and pen width come from the text, digital or analog
      /// preference set, in that order of precedence.
      /// </summary>
      protected ChannelRef(string id, IChannelInfo2 info, IViewHost3 viewHost)
      {
         this.id = id;
         host = viewHost;
         _axis = null;

         if (info != null)
         {
            channelInfo = info;
         }
         else
         {
            // No axis and no explicit provider exist yet, so DataProvider falls back to the host's
            // IDataProvider2 service; channelInfo stays null if registration yields nothing.
            RegisterData();
         }

         // No axis is attached yet, so IsPlr can only be true through the analyzer check on the
         // host service.
         var prefs = GetGraphPreferences();
         if (IsText)
         {
            PaintStyle = prefs.TextPaintStyle;
            penWidth = prefs.TextPenWidth;
         }
         else if (Digital)
         {
            PaintStyle = prefs.DigitalPaintStyle;
            penWidth = prefs.DigitalPenWidth;
         }
         else
         {
            PaintStyle = prefs.AnalogPaintStyle;
            penWidth = prefs.AnalogPenWidth;
         }

         lengthRes = Preferences.PlrXAxis.LengthResolution;
      }

      /// <summary>
      /// Uses the parser's display name, or the raw id when the host provides no parser.
      /// </summary>
      public virtual string Name
      {
         get
         {
            string name = id;
            var parser = GraphManViewPlugin.GetChannelIdParser(host);
            if (parser != null)
            {
               name = parser.GetDisplayName(id);
            }
            return name;
         }
      }

      /// <summary>
      /// Empty when the parser does not implement IChannelIdParser3.
      /// </summary>
      public virtual string ModuleName
      {
         get
         {
            var parser = GraphManViewPlugin.GetChannelIdParser(host) as IChannelIdParser3;
            if (parser != null)
            {
               return parser.GetModuleName(id);
            }
            return string.Empty;
         }
      }

      public string Unit
      {
         get
         {
            if (channelInfo?.Channel != null)
            {
               return channelInfo.Channel.Unit ?? string.Empty;
            }
            return string.Empty;
         }
      }

      public string Id => id;

      /// <summary>
      /// -1 while no channel info is held.
      /// </summary>
      public int ProviderId
      {
         get { return channelInfo?.ProviderId ?? -1; }
      }

      /// <summary>
      /// Channel metadata takes precedence; without it the parser's type for the id decides.
      /// </summary>
      public virtual bool Digital
      {
         get
         {
            if (channelInfo?.Channel != null)
            {
               return channelInfo.Channel.Digital;
            }
            else
            {
               var parser = GraphManViewPlugin.GetChannelIdParser(host);
               return ((parser != null) && (parser.GetChannelType(id) == ChannelType.DIGITAL));
            }
         }
      }

      /// <summary>
      /// False until registration has produced channel info.
      /// </summary>
      public virtual bool Valid
      {
         get { return ((channelInfo != null) && channelInfo.Valid); }
      }

      public virtual bool BufferOverflow
      {
         get
         {
            var chan = channelInfo as IChannelBufferOverflow;
            return ((chan != null) && chan.BufferOverflow);
         }
      }

      /// <summary>
      /// 0 when the info does not implement IChannelErrorInfo.
      /// </summary>
      public virtual int ErrorCode
      {
         get { return (channelInfo as IChannelErrorInfo)?.ErrorCode ?? 0; }
      }

      /// <summary>
      /// Without channel metadata, 1 is used for digital and 0 for other channels.
      /// </summary>
      public virtual int ImageIndex
      {
         get
         {
            if (channelInfo?.Channel != null)
            {
               return channelInfo.Channel.ImageIndex;
            }
            else
            {
               return Digital ? 1 : 0;
            }
         }
      }

      public virtual bool IsVector => false;

      public virtual bool IsText => false;

      public bool IsVisible
      {
         get => bVisible;
         set => bVisible = value;
      }

      public bool DrawSteps
      {
         get => drawSteps;
         set => drawSteps = value;
      }

      /// <summary>
      /// Flips the saved VisibleId/InvisibleId state and the bVisible flag reported by IsVisible.
      /// It then repaints the content, legend layout and marker grid so the change shows at once.
      /// </summary>
      public void ToggleVisibility()
      {
         // When a data channel drives visibility, manual toggling is ignored.
         if (IsUsingDynamicVisibility)
         {
            //Visibility can only be toggled for regular channels
            return;
         }

         if (dynamicVisibilityId == Util.InvisibleId)
         {
            dynamicVisibilityId = Util.VisibleId;
         }
         else if (dynamicVisibilityId == Util.VisibleId)
         {
            dynamicVisibilityId = Util.InvisibleId;
         }
         bVisible = !bVisible;

         //Now refresh everything
         if (yAxis != null)
         {
            // Runs only when attached to an axis; a detached reference has nothing on screen to
            // refresh.
            Graph g = yAxis.Graph;
            g.content.Refresh();
            g.LayoutLegend(null);
            g.legend.Invalidate(true);
            g.manager.MarkerGrid.UpdateAllData(true);
         }
      }

      /// <summary>
      /// Once the yAxis setter assigns the manager's provider, that provider is used; before that
      /// the host's service is looked up on every read.
      /// </summary>
      protected virtual IDataProvider2 DataProvider
      {
         get
         {
            if (dataProvider != null)
            {
               return dataProvider;
            }
            else
            {
               return host.GetService(typeof (IDataProvider2)) as IDataProvider2;
            }
         }

         set => dataProvider = value;
      }

      /// <summary>
      /// Subscribed to the manager's UpdateNonEquiDistantChannels for non-equidistant data.
      /// Example: last seen end 1000 and new end 1500 recalculate invalid pixels and store 1500; a
      /// further call at 1500 does nothing.
      /// </summary>
      public void OnAdvanceTime(long timeRef)
      {
         IChannelData data = GetData();
         if ((data != null) && (data.AvailableTimeRange.End > currentEventTimeStamp))
         {
            //We need to refresh the screen
            yAxis.Graph.content.CalculateInvalidPixels();
            currentEventTimeStamp = data.AvailableTimeRange.End;
         }
      }

      /// <summary>
      /// Replaces channelInfo with the result, which is null when no provider is available or it
      /// returns no info.
      /// </summary>
      protected void RegisterData()
      {
         channelInfo = RegisterData(id, DataProvider);
      }

      /// <summary>
      /// Registers a single id and returns the first returned info; null when the provider is null
      /// or returns an empty array.
      /// </summary>
      public static IChannelInfo2 RegisterData(string id, IDataProvider2 dataProvider)
      {
         IChannelInfo2[] infos = null;
         dataProvider?.AddReferencesEx(new string[] { id }, out infos);
         if ((infos != null) && (infos.Length > 0))
         {
            return infos[0];
         }
         return null;
      }

      /// <summary>
      /// A null provider makes this a no-op.
      /// </summary>
      public static void UnregisterData(string id, IDataProvider2 dataProvider)
      {
         dataProvider?.RemoveReferences(new string[] { id });
      }

      /// <summary>
      /// The base type has no text data; text subtypes override this.
      /// </summary>
      public virtual ITextChannelData GetTextData()
      {
         return null;
      }

      public virtual void ClearCalculatedData()
      {
      }

      /// <summary>
      /// Null until registered; a frozen snapshot takes precedence over live data.
      /// </summary>
      public virtual IChannelData GetData()
      {
         if (channelInfo == null)
         {
            return null;
         }

         return clonedData ?? channelInfo.Data;
      }

      /// <summary>
      /// True drops all snapshots so readers see live data. False clones the main, color and width
      /// data only where no snapshot exists yet, so repeated calls keep the first freeze.
      /// Visibility and length channels are not cloned.
      /// </summary>
      public virtual void SetRealTime(bool bRealtime)
      {
         if (channelInfo == null)
         {
            return;
         }

         if (bRealtime)
         {
            clonedData = null;
            clonedColorData = null;
            clonedWidthData = null;
         }
         else
         {
            if (clonedData == null)
            {
               clonedData = channelInfo.CloneData();
            }
            if ((clonedColorData == null) && (colorChannel != null))
            {
               clonedColorData = colorChannel.CloneData();
            }
            if ((clonedWidthData == null) && (widthChannel != null))
            {
               clonedWidthData = widthChannel.CloneData();
            }
         }
      }

      /// <summary>
      /// Re-takes only the snapshots that already exist; in real-time mode all are null and nothing
      /// happens.
      /// </summary>
      public void RefreshClonedData()
      {
         if (clonedData != null)
         {
            clonedData = channelInfo.CloneData();
         }

         if ((clonedColorData != null) && (colorChannel != null))
         {
            clonedColorData = colorChannel.CloneData();
         }

         if ((clonedWidthData != null) && (widthChannel != null))
         {
            clonedWidthData = widthChannel.CloneData();
         }
      }

      public void Dispose()
      {
         Dispose(true);
      }

      /// <summary>
      /// Releases the main registration once, then the color, width and length companions. host is
      /// cleared last because DataProvider may fall back to host.GetService for the unregister
      /// calls above. The finalizer calls this with disposing false.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (doUnregisterData)
         {
            UnregisterData(id, DataProvider);
            doUnregisterData = false;
         }
         channelInfo = null;
         if (colorChannel != null)
         {
            UnregisterData(colorChannel.Id, DataProvider);
            colorChannel = null;
         }
         if (widthChannel != null)
         {
            UnregisterData(widthChannel.Id, DataProvider);
            widthChannel = null;
         }
         if(lengthChannel != null)
         {
            UnregisterData(lengthChannel.Id, DataProvider);
            lengthChannel = null;
         }
         host = null;
         if (disposing)
         {
            GC.SuppressFinalize(this);
         }
      }
      ~ChannelRef()
      {
         Dispose(false);
      }

      /// <summary>
      /// Any id other than InvalidId counts as a color channel.
      /// </summary>
      public bool IsUsingDynamicColor => dynamicColorId != Util.InvalidId;

      /// <summary>
      /// Assigning the current value does nothing. Otherwise the setter drops the color snapshot,
      /// unregisters the old channel and registers the new one unless it is InvalidId. It then has
      /// a length axis discard this reference's length-based data so that data is rebuilt with the
      /// new companion.
      /// </summary>
      public string DynamicColorId
      {
         get => dynamicColorId;
         set
         {
            if (dynamicColorId == value)
            {
               return;
            }

            dynamicColorId = value;
            clonedColorData = null;
            if (colorChannel != null)
            {
               UnregisterData(colorChannel.Id, DataProvider);
               colorChannel = null;
            }
            if (dynamicColorId != Util.InvalidId)
            {
               colorChannel = RegisterData(dynamicColorId, DataProvider);
            }

            if (yAxis?.Graph != null)
            {
               if (yAxis.Graph.xAxis is PlrLengthAxis lenAxis)
               {
                  lenAxis.RemoveLengthBasedData(this);
               }
            }
         }
      }

      /// <summary>
      /// Only returned in PLR mode; the frozen snapshot wins over live data.
      /// </summary>
      public IChannelData GetDynamicColorData()
      {
         if ((yAxis == null) || !yAxis.Graph.manager.PlrMode)
         {
            return null;
         }
         else
         {
            if (clonedColorData != null)
            {
               return clonedColorData;
            }
            return colorChannel?.Data;
         }
      }

      public bool IsUsingDynamicWidth => dynamicWidthId != Util.InvalidId;

      /// <summary>
      /// Same sequence as DynamicColorId, applied to the width channel and its snapshot.
      /// </summary>
      public string DynamicWidthId
      {
         get => dynamicWidthId;
         set
         {
            if (dynamicWidthId == value)
            {
               return;
            }

            dynamicWidthId = value;
            clonedWidthData = null;
            if (widthChannel != null)
            {
               UnregisterData(widthChannel.Id, DataProvider);
               widthChannel = null;
            }
            if (dynamicWidthId != Util.InvalidId)
            {
               widthChannel = RegisterData(dynamicWidthId, DataProvider);
            }

            if (yAxis?.Graph != null)
            {
               if (yAxis.Graph.xAxis is PlrLengthAxis lenAxis)
               {
                  lenAxis.RemoveLengthBasedData(this);
               }
            }
         }
      }

      /// <summary>
      /// Only returned in PLR mode, with the width snapshot preferred over live data.
      /// </summary>
      public IChannelData GetDynamicWidthData()
      {
         if ((yAxis == null) || !yAxis.Graph.manager.PlrMode)
         {
            return null;
         }
         else
         {
            if (clonedWidthData != null)
            {
               return clonedWidthData;
            }
            return widthChannel?.Data;
         }
      }

      /// <summary>
      /// True only when the id is neither of the two fixed visible/invisible states.
      /// </summary>
      public bool IsUsingDynamicVisibility => ((dynamicVisibilityId != Util.VisibleId) && (dynamicVisibilityId != Util.InvisibleId));

      /// <summary>
      /// Unlike the color and width setters, this uses the stored provider field, so the old
      /// channel is removed from the provider it was registered with.
      /// </summary>
      public string DynamicVisibilityId
      {
         get => dynamicVisibilityId;
         set
         {
            if (dynamicVisibilityId == value)
            {
               return;
            }

            dynamicVisibilityId = value;
            if (visibilityChannel != null)
            {
               UnregisterData(visibilityChannel.Id, provider);
               visibilityChannel = null;
            }
            if ((dynamicVisibilityId != Util.VisibleId) && (dynamicVisibilityId != Util.InvisibleId))
            {
               // visibility channel is always a length based channel
               // so we must register it to the length provider. 
               // A channel may have no yAxis set at creation
               // so we must get the provider from the host.
               provider = host.GetService(typeof(IDataProvider2)) as IDataProvider2;
               // When the host has no IDataProvider2 service, DataProvider supplies the manager's
               // provider if an axis has assigned one.
               if(provider == null)
                  provider = DataProvider;
               visibilityChannel = RegisterData(dynamicVisibilityId, provider);
            }

            if (yAxis?.Graph != null)
            {
               if (yAxis.Graph.xAxis is PlrLengthAxis lenAxis)
               {
                  lenAxis.RemoveLengthBasedData(this);
               }
            }
         }
      }

      /// <summary>
      /// Only returned in PLR mode; visibility data is never snapshotted, so this is always live.
      /// </summary>
      public IChannelData GetDynamicVisibilityData()
      {
         if ((yAxis == null) || !yAxis.Graph.manager.PlrMode)
         {
            return null;
         }
         else
         {
            return visibilityChannel?.Data;
         }
      }

      public float LengthResolution
      {
         get => lengthRes;
         set => lengthRes = value;
      }

      /// <summary>
      /// Same register/unregister sequence as the dynamic ids, using DataProvider.
      /// </summary>
      public string LengthChannelId
      {
         get => lengthChannelId;
         set
         {
            if (lengthChannelId == value)
            {
               return;
            }

            lengthChannelId = value;
            if (lengthChannel != null)
            {
               UnregisterData(lengthChannel.Id, DataProvider);
               lengthChannel = null;
            }
            if (lengthChannelId != Util.InvalidId)
            {
               lengthChannel = RegisterData(lengthChannelId, DataProvider);
            }

            if (yAxis?.Graph != null)
            {
               if (yAxis.Graph.xAxis is PlrLengthAxis lenAxis)
               {
                  lenAxis.RemoveLengthBasedData(this);
               }
            }
         }
      }

      /// <summary>
      /// Requires an attached axis but, unlike the dynamic getters, not PLR mode.
      /// </summary>
      public IChannelData GetLengthChannelData()
      {
         if ((yAxis == null))
         {
            return null;
         }
         else
         {
            return lengthChannel?.Data;
         }
      }

      /// <summary>
      /// True only for scaled channels whose Min and Max differ.
      /// </summary>
      public bool HasVisualMinMax()
      {
         if (channelInfo?.Channel is IScaledChannel sChan)
         {
            return sChan.Min != sChan.Max;
         }
         return false;
      }

      /// <summary>
      /// Leaves min at Double.MaxValue and max at Double.MinValue when there is no scaled range.
      /// Callers can test min == Double.MaxValue for that case.
      /// </summary>
      public void GetVisualMinMax(out double min, out double max)
      {
         min = Double.MaxValue;
         max = Double.MinValue;

         if (channelInfo == null)
         {
            return;
         }
         if (!(channelInfo.Channel is IScaledChannel sChan))
         {
            return;
         }

         if (sChan.Min == sChan.Max)
         {
            //No visual range
            return;
         }

         min = sChan.Min;
         max = sChan.Max;
      }

      /// <summary>
      /// Discards the data-available flag of the full overload.
      /// </summary>
      public void GetMinMax(TimeRange range, bool bAddMargin, out double min, out double max)
      {
         bool dummy;
         GetMinMax(range, bAddMargin, out dummy, out min, out max);
      }

      /// <summary>
      /// Mean of the finite samples with X in [Begin, End]. Double.MaxValue signals no data, an
      /// empty range, no iterator or no finite samples. Example: samples 2, NaN, 4 give 3.
      /// </summary>
      public virtual double GetAverage(TimeRange range)
      {
         double sum = 0;
         int nrVal = 0;
         IChannelData data = GetData();
         if (data == null)
         {
            return Double.MaxValue;
         }
         if (range.IsEmpty)
         {
            return Double.MaxValue;
         }
         // The read is widened by one Timebase past End; the loop below cuts samples beyond End.
         TimeRange newRange = new TimeRange(range.Begin, range.End + Timebase);

         IChannelDataIterator iter = data.Read(ref newRange);
         if (iter == null)
         {
            return Double.MaxValue;
         }

         // The iterator may start before Begin, so it is advanced to the first sample at or after
         // Begin.
         while (iter.CurrentX < range.Begin)
         {   //If not moved to correct spot yet
            iter.Next();
         }

         while (!iter.IsEob())
         {
            if (iter.CurrentX > range.End)
            {
               break;
            }

            if (!DoubleEx.IsNaNOrInfinity(iter.CurrentDouble))
            {
               ++nrVal;
               sum += iter.CurrentDouble;
            }
            iter.Next();
         }

         if (nrVal == 0)
         {
            return Double.MaxValue;
         }
         else
         {
            return sum / nrVal;
         }
      }

      /// <summary>
      /// range is passed by ref to Read, so the IsEmpty check and the End bound use whatever range
      /// the provider leaves. Iterators that implement IChannelDataIteratorMinMax answer directly;
      /// otherwise samples with X &lt; End are scanned. dataAv is true only when data produced the
      /// result.
      /// </summary>
      public virtual void GetMinMax(TimeRange range, bool bAddMargin, out bool dataAv, out double min, out double max)
      {
         dataAv = false;
         min = Double.MaxValue;
         max = Double.MinValue;
         IChannelData data = GetData();
         if (data != null)
         {
            IChannelDataIterator iter = data.Read(ref range);

            if (!range.IsEmpty && (iter != null))
            {
               //next line is needed because some data providers only update upon call to IsEob().
               // (qualeliaDiagViewer)
               if (!(iter is IChannelDataIteratorMinMax mmIter))
               {
                  // End is exclusive here, unlike in GetMinMaxNew.
                  while (!iter.IsEob() && (iter.CurrentX < range.End))
                  {
                     if (!DoubleEx.IsNaNOrInfinity(iter.CurrentDouble))
                     {
                        if (iter.CurrentDouble < min)
                        {
                           min = iter.CurrentDouble;
                        }
                        if (iter.CurrentDouble > max)
                        {
                           max = iter.CurrentDouble;
                        }
                     }
                     iter.NextPoint();
                  }
               }
               else
               {
                  // Use optimized Kalman recordings evaluated MIN-MAX lookup 
                  // (qualeliaFiles KalmanFilter, cytaRio InterpolatedChannel)
                  double newMin;
                  double newMax;

                  mmIter.GetMinMax(range, out newMin, out newMax);
                  // A NaN or infinite answer leaves the sentinels, so the fallback below applies.
                  if (!DoubleEx.IsNaNOrInfinity(newMin) && !DoubleEx.IsNaNOrInfinity(newMax))
                  {
                     min = newMin;
                     max = newMax;
                  }
               }
            }
         }
         // No finite sample found: scaled channel limits are used if present, else -10000..10000,
         // and dataAv stays false.
         if (min == Double.MaxValue)
         {   //No data
            if (channelInfo != null)
            {
               if (channelInfo.Channel is IScaledChannel sChan)
               {
                  min = sChan.Min;
                  max = sChan.Max;
               }
            }
            if (min == Double.MaxValue)
            {
               //Just make something up
               min = -10000;
               max = 10000;
            }
         }
         else
         {
            dataAv = true;
         }

         if (!bAddMargin)
         {
            return;
         }

         // Adds 1% of the span on both sides. Example: 0..200 gives tmp 2 and -2..202. Spans of
         // 1e19 or more, where tmp would reach 1e17, are left unpadded.
         double tmp = (max - min) / 100.0;
         //Small safety margin to prevent infinite scaling problems
         if (tmp < 1.0e+17)
         {  //Big values
            min -= tmp;
            max += tmp;
         }
      }

      /// <summary>
      /// Scans samples in [Begin, End] including End, over a read widened by one Timebase, and
      /// never uses the min/max iterator shortcut. The fallback applies when either sentinel is
      /// still in place.
      /// </summary>
      public virtual void GetMinMaxNew(TimeRange range, bool bAddMargin, out bool dataAv, out double min, out double max)
      {
         dataAv = false;
         min = Double.MaxValue;
         max = Double.MinValue;
         IChannelData data = GetData();
         if (data != null)
         {
            TimeRange newRange = new TimeRange(range.Begin, range.End + Timebase);
            IChannelDataIterator iter = data.Read(ref newRange);
            if (iter == null)
            {
               // No iterator: the fallback range below is used.
            }
            else if (!range.IsEmpty)
            {
               // Steps past samples that lie before Begin, as in GetAverage.
               while (iter.CurrentX < range.Begin)
               {   //If not moved to correct spot yet
                  iter.Next();
               }

               while (!iter.IsEob() && iter.CurrentX <= range.End)
               {
                  if (!DoubleEx.IsNaNOrInfinity(iter.CurrentDouble))
                  {
                     if (iter.CurrentDouble < min)
                     {
                        min = iter.CurrentDouble;
                     }
                     if (iter.CurrentDouble > max)
                     {
                        max = iter.CurrentDouble;
                     }
                  }
                  iter.NextPoint();
               }
            }
         }

         // Fallback and margin handling match GetMinMax.
         if (min == Double.MaxValue || max == Double.MinValue)
         {   //No data
            if (channelInfo != null)
            {
               if (channelInfo.Channel is IScaledChannel sChan)
               {
                  min = sChan.Min;
                  max = sChan.Max;
               }
            }
            if (min == Double.MaxValue)
            {
               //Just make something up
               min = -10000;
               max = 10000;
            }
         }
         else
         {
            dataAv = true;
         }

         if (!bAddMargin)
         {
            return;
         }

         double tmp = (max - min) / 100.0;
         //Small safety margin to prevent infinite scaling problems
         if (tmp < 1.0e+17)
         {  //Big values
            min -= tmp;
            max += tmp;
         }
      }

      /// <summary>
      /// Population standard deviation, dividing by n, around GetAverage over the same range, so
      /// the data is read twice. Example: samples 2 and 4 give a mean of 3, squared differences 1
      /// and 1, variance 1 and result 1. Double.MaxValue means no value.
      /// </summary>
      public double GetStandardDeviation(TimeRange range)
      {
         double diff_sum = 0;
         int nrVal = 0;
         double avg = GetAverage(range);
         IChannelData data = GetData();

         if (data == null)
         {
            return Double.MaxValue;
         }
         if (range.IsEmpty)
         {
            return Double.MaxValue;
         }
         TimeRange newRange = new TimeRange(range.Begin, range.End + Timebase);

         IChannelDataIterator iter = data.Read(ref newRange);
         if (iter == null)
         {
            return Double.MaxValue;
         }

         while (iter.CurrentX < range.Begin)
         {   //If not moved to correct spot yet
            iter.Next();
         }

         while (!iter.IsEob())
         {
            if (iter.CurrentX > range.End)
            {
               break;
            }

            if (!DoubleEx.IsNaNOrInfinity(iter.CurrentDouble))
            {
               ++nrVal;
               double diff = (iter.CurrentDouble - avg);
               diff_sum += (diff * diff);
            }
            iter.Next();
         }

         if (nrVal == 0)
         {
            return Double.MaxValue;
         }

         double var = diff_sum / nrVal;
         return Math.Sqrt(var);
      }

      /// <summary>
      /// For non-equidistant data that is not a text channel, assigning null unsubscribes
      /// OnAdvanceTime from the current axis's manager, and assigning an axis subscribes it to that
      /// axis's manager.
      /// </summary>
      public YAxis yAxis
      {
         get => _axis;
         set
         {
            if (GetData() is INonEquidistantChannelData)
            {
               if (!(channelInfo is ITextChannelInfo txtInfo)
                   || !txtInfo.IsTextChannel)
               {
                  if (value == null && _axis.Manager != null)
                  {
                     _axis.Manager.UpdateNonEquiDistantChannels -= OnAdvanceTime;
                  }
                  else if (value != null && value.Manager != null)
                  {
                     value.Manager.UpdateNonEquiDistantChannels += OnAdvanceTime;
                  }
               }
            }
            _axis = value;
            // From here on DataProvider returns the manager's provider, so later companion
            // registrations go there.
            if (_axis?.Manager != null)
            {
               DataProvider = _axis.Manager.DataProvider;
            }
         }
      }

      /// <summary>
      /// Null when there is no axis or the axis has no manager.
      /// </summary>
      protected XAxis xAxis => _axis?.Manager == null ? null : yAxis.Manager.XAxis;

      public int ColorIndex
      {
         get => colorIndex;
         set => colorIndex = value;
      }
      public int PenWidth
      {
         get => penWidth;
         set => penWidth = value;
      }

      /// <summary>
      /// Every style except Line counts as filled; the flag is saved for loading when PaintStyle is
      /// missing.
      /// </summary>
      protected bool Filled => paintStyle != ChannelPaintStyle.Line;

      public virtual ChannelPaintStyle PaintStyle
      {
         get => paintStyle;
         set => paintStyle = value;
      }

      /// <summary>
      /// Name alone when there is no unit, else "Name (Unit)".
      /// </summary>
      public string LegendString
      {
         get
         {
            if (string.IsNullOrEmpty(Unit))
            {
               return Name;
            }
            return Name + " (" + Unit + ")";
         }
      }

      public override string ToString()
      {
         return LegendString;
      }

      public virtual bool GetValueIsSupported => true;

      /// <summary>
      /// On a length axis, the value comes from cached XY data for the timestamp, looked up at
      /// scalePos. Otherwise timestamps at or past the available end give NaN. Interpolated analog
      /// reads within one Timebase of the end also give NaN. Example: end 1000 and Timebase 10 make
      /// an interpolated analog read at 995 NaN, while a plain read at 995 reaches d.GetDouble.
      /// </summary>
      public virtual double GetDouble(long timestamp, double scalePos, bool bInterpolate)
      {
         if ((yAxis?.Graph?.xAxis is PlrLengthAxis lenAxis))
         {
            CachedXYData data = lenAxis.GetLengthBasedChannelData(this, timestamp);
            if (data != null)
            {
               return data.GetYValue((float)scalePos, bInterpolate);
            }
            return Double.NaN;
         }
         else
         {
            var d = GetData();
            if (d == null)
            {
               return Double.NaN;
            }

            if (timestamp >= d.AvailableTimeRange.End)
            {
               //Do not return too far
               return Double.NaN;
            }

            if (bInterpolate)
            {
               if (d is IInterpolatedChannelData interpolated)
               {
                  // Digital channels may interpolate right up to the available end.
                  if (Digital || timestamp <= d.AvailableTimeRange.End - Timebase)
                  {
                     return interpolated.GetInterpolatedDouble(timestamp);
                  }
                  else
                  {
                     return Double.NaN;
                  }
               }
            }

            return d.GetDouble(timestamp);
         }
      }

      public virtual string GetText(long timestamp, double scalePos, bool bInterpolate)
      {
         double d = GetDouble(timestamp, scalePos, bInterpolate);
         return FormatValue(d);
      }

      /// <summary>
      /// Rejects NaN and magnitudes beyond 1e35, so out-of-range values and sentinels such as
      /// Double.MaxValue are shown as blanks.
      /// </summary>
      private static bool IsValid(double value)
      {
         return !double.IsNaN(value) && value >= -1e35 && value <= 1e35;
      }

      /// <summary>
      /// Placeholders {0}..{10} are name, unit, Comment1, Comment2, scale1, scale2, scale delta,
      /// y1, y2, y delta and the timebase in seconds. Values failing IsValid are passed as null,
      /// which string.Format renders empty.
      /// </summary>
      public string GetCustomText(long X1, double scale1, long X2, double scale2, string format)
      {
         if (format == null)
         {
            return string.Empty;
         }

         double y1 = GetDouble(X1, scale1, false);
         double y2 = GetDouble(X2, scale2, false);

         // both millisecond and timebase are 0.1 us or 10.000.000 unit 
         double dt = Timebase / 10000000.0;

         // Example for {10}: a Timebase of 10000 ticks gives dt 0.001, formatted by AutoFormat and
         // followed by " s".
         return string.Format(format,
            Name,
            Unit,
            Comment1,
            Comment2,
            IsValid(scale1) ? (object)scale1 : null,
            IsValid(scale2) ? (object)scale2 : null,
            IsValid(scale2 - scale1) ? (object)(scale2 - scale1) : null,
            IsValid(y1) ? (object)y1 : null,
            IsValid(y2) ? (object)y2 : null,
            IsValid(y2 - y1) ? (object)(y2 - y1) : null,
            (dt != -1) ? TextFormatter.AutoFormat(dt) + " s" : string.Empty);
      }

      /// <summary>
      /// A negative timestamp gives only the name and unit. A value that is unavailable shows "(?)"
      /// with the unit. Otherwise the value comes from the custom legend format or FormatValue.
      /// </summary>
      public virtual string GetLegendText(long timestamp, double scalePos)
      {
         if (timestamp >= 0)
         {
            double d = GetDouble(timestamp, scalePos, false);
            if (DoubleEx.IsNaNOrInfinity(d))
            {
               if (string.IsNullOrEmpty(Unit))
               {
                  return Name + " (?)";
               }
               return Name + " (? " + Unit + ")";
            }

            string formatted;
            if (_axis != null && _axis.Manager.Config.LegendFormat == LegendFormat.NamesAndValuesWithCustomFormatting)
            {
               int precision = _axis.Manager.Config.NamesAndValuesCustomFormatting_Precision;
               int width = _axis.Manager.Config.NamesAndValuesCustomFormatting_Width;
               bool showLeadingZeros = _axis.Manager.Config.NamesAndValuesCustomFormatting_ShowLeadingZeros;

               // Example: precision 2 builds "f2", turning 3.14159 into "3.14" before padding to
               // the configured width.
               formatted = d.ToString("f" + precision.ToString());
               formatted = GraphLegendTextGenerator.ExtendToReachWidth(width, showLeadingZeros, formatted);
            }
            else
            {
               formatted = FormatValue(d);
            }

            return Name + " (" + formatted + ")";
         }

         if (string.IsNullOrEmpty(Unit))
         {
            return Name;
         }
         return Name + " (" + Unit + ")";
      }

      /// <summary>
      /// NaN or infinity gives "-". Without an axis, AutoFormat is used and no unit is added.
      /// Digital values use plain ToString, analog ones use the zoomed scale's formatting, and the
      /// unit follows after a space when requested.
      /// </summary>
      public virtual string FormatValue(double value, bool bAddUnit = true)
      {
         if (DoubleEx.IsNaNOrInfinity(value))
         {
            return "-";
         }

         if (yAxis == null)
         {
            return TextFormatter.AutoFormat(value);
         }

         string valStr = Digital ? value.ToString() : yAxis.ZoomedScale.FormatValue(value, 2, -1);
         string unitStr = Unit;
         return (bAddUnit && !string.IsNullOrEmpty(unitStr))
            ? (valStr + " " + unitStr)
            : valStr;
      }

      /// <summary>
      /// Null when no channel metadata exists, as distinct from an empty string when both comments
      /// are empty; two comments are joined by CRLF.
      /// </summary>
      public string GetComment()
      {
         if (channelInfo?.Channel == null)
         {
            return null;
         }

         IChannel channel = channelInfo.Channel;
         string comment1 = channel.Comment1 ?? string.Empty;
         string comment2 = channel.Comment2 ?? string.Empty;

         if ((comment1.Length > 0) && (comment2.Length > 0))
         {
            return comment1 + "\r\n" + comment2;
         }
         else if (comment1.Length > 0)
         {
            return comment1;
         }
         else if (comment2.Length > 0)
         {
            return comment2;
         }

         return string.Empty;
      }

      /// <summary>
      /// Never null: missing metadata or comment yields an empty string.
      /// </summary>
      public string Comment1
      {
         get
         {
            if (channelInfo?.Channel == null)
            {
               return string.Empty;
            }

            string comment1 = channelInfo.Channel.Comment1 ?? string.Empty;
            if (comment1.Length > 0)
            {
               return comment1;
            }

            return string.Empty;
         }
      }

      public string Comment2
      {
         get
         {
            if (channelInfo?.Channel == null)
            {
               return string.Empty;
            }

            string comment2 = channelInfo.Channel.Comment2 ?? string.Empty;
            if (comment2.Length > 0)
            {
               return comment2;
            }

            return string.Empty;
         }
      }

      /// <summary>
      /// -1 when no channel metadata is available.
      /// </summary>
      public long Timebase => channelInfo?.Channel?.Timebase ?? -1;

      /// <summary>
      /// Builds a fresh reference through the factory with the manager's provider id, or -1 when
      /// detached. It copies only paint style, color index and pen width; axis, companion ids and
      /// visibility are not carried over.
      /// </summary>
      public virtual ChannelRef Clone()
      {
         int providerId = -1;
         if (_axis?.Manager != null)
         {
            providerId = _axis.Manager.ProviderId;
         }
         ChannelRef other = CreateChannelRef(Id, host, providerId);
         other.paintStyle = paintStyle;
         other.colorIndex = colorIndex;
         other.penWidth = penWidth;
         return other;
      }

      /// <summary>
      /// With Ctrl held and an axis attached, a clone with a pen one unit thinner is dropped
      /// instead, and this reference stays where it is. The clone carries the current axis config
      /// into OnInternalDrop.
      /// </summary>
      public void OnDrop(object dropOver, int position, Point dropPoint)
      {
         if(((Control.ModifierKeys & Keys.Control) == Keys.Control) && (yAxis != null))
         {
            ChannelRef c = this.Clone();
            c.penWidth--;
            c.oldYAxisConfig = yAxis.Config;
            // give the clone a chance to record old axis scale
            c.OnInternalDrop(dropOver, position, dropPoint);
            return;
         }
         OnInternalDrop(dropOver, position, dropPoint);
      }

      /// <summary>
      /// Dispatches on the drop target: a manager or 2D graph creates a new graph, a graph or axis
      /// moves the reference, and a channel inserts it next to that channel. The moved reference is
      /// selected afterwards.
      /// </summary>
      protected virtual void OnInternalDrop(object dropOver, int position, Point dropPoint)
      {
         if (dropOver is GraphManager m)
         {  //Create new graph
            DropOnManager(m, position, dropPoint);
         }
         else if (dropOver is Graph G)
         {
            if (G is Graph2D graph2D)
            {
               DropOnManager(graph2D.manager, position, dropPoint);
               return;
            }

            // The graph's first axis receives digital channels.
            YAxis newYAxis = G.yAxises[0];
            if (Digital)
            {
               if (yAxis == newYAxis)
               {
                  return;
               }
               yAxis?.RemoveChannel(this);
               newYAxis.AddChannel(this, -1);
            }
            else
            { //Analog or text
               YAxis oldYAxis = yAxis;

               //Remove from original axis
               if (yAxis != null)
               {
                  // Being the only channel on the only axis of the same graph, moving would
                  // rebuild the same layout, so nothing changes.
                  if (yAxis.Graph == G && G.yAxises.Count == 1 && yAxis.channelRefs.Count == 1)
                  {   //Do not change
                     return;
                  }
                  yAxis.RemoveChannel(this);
               }

               //First check if there is room on the graph
               if (newYAxis.NrAnalog == 0 && newYAxis.NrDigital > 0)
               {
                  // An axis holding only digital channels takes the analog channel directly
                  // instead of getting a new axis.
                  newYAxis.AddChannel(this, -1);
                  return;
               }

               //Otherwise create new axis with right size
               double X = -10000;
               // Without a previous axis the new scale spans -10000..10000; otherwise the old
               // axis's X, Y and config are reused.
               double Y = 10000;
               if (oldYAxis != null)
               {
                  X = oldYAxis.X;
                  Y = oldYAxis.Y;
                  oldYAxisConfig = oldYAxis.Config;
               }

               YAxis axis = new YAxis(G, new ScaleDouble(X, Y));
               // A config recorded by a Ctrl-drop clone or taken from the old axis above is
               // applied once and then cleared.
               if (oldYAxisConfig != null)
               {
                  axis.Config = oldYAxisConfig;
                  axis.ApplyScaleMode();
                  oldYAxisConfig = null;
               }
               axis.AddChannel(this, -1);
            }
         }
         else if (dropOver is YAxis Y)
         {
            // Dropping on the axis it already belongs to changes nothing.
            if (yAxis == Y)
            {
               return;
            }

            //If 2D axis then add to 2D axis
            if (Y.Graph is Graph2D)
            {
               DropOnManager(Y.Manager, position, dropPoint);
               return;
            }

            if(Digital)
            {  //Drop on the regular axis
               // Digital channels are redirected to the graph's first axis, whatever axis they
               // were dropped on.
               Y = Y.Graph.yAxises[0];
               if (yAxis == Y)
               {
                  return;
               }
            }

            yAxis?.RemoveChannel(this);
            Y.AddChannel(this, -1);
         }
         else if (dropOver is ChannelRef D)
         {
            // Dropping onto itself changes nothing.
            if (this == D)
            {
               return;
            }

            //If 2D axis then add to 2D axis
            if (D.yAxis.Graph is Graph2D)
            {
               DropOnManager(D.yAxis.Manager, position, dropPoint);
               return;
            }

            if (Digital)
            {  //Always drop it on the digital axis, regardless of where it was dropped
               //If the channel is dropped on a analog channel -> drop on the digital axis
               //If the channel is dropped on a digital channel -> drop on the digital axis at the exact spot.
               YAxis digital = D.yAxis.Graph.yAxises[0];

               yAxis?.RemoveChannel(this);

               int posi = -1;
               if (D.yAxis == digital)
               {
                  // Example: D at index 2 with position 1 inserts at 3. When D sits on another
                  // axis, posi stays -1.
                  posi = digital.channelRefs.IndexOf(D);
                  posi += position;
               }
               digital.AddChannel(this, posi);
            }
            else
            {
               yAxis?.RemoveChannel(this);

               YAxis newYAxis = D.yAxis;
               int posi = newYAxis.channelRefs.IndexOf(D);
               // Only a positive position shifts the index, so position 0 inserts at D's own
               // index.
               if (position > 0)
               {
                  posi += position;
               }
               newYAxis.AddChannel(this, posi);
            }
         }

         // Update selection on drag and drop in order to see
         // correct properties panel simply by clicking channel in legend
         yAxis?.Manager?.SetSelectedChannel(this, this);
      }

      /// <summary>
      /// dropPoint arrives in screen coordinates; the graph index computed from it replaces the
      /// incoming position. Non-vector channels get a YT graph, or a YL graph for HD length ids.
      /// Vector channels get T2D or L2D, and the color axis is then autoscaled.
      /// </summary>
      protected void DropOnManager(GraphManager dropManager, int position, Point dropPoint)
      {
         dropPoint = dropManager.PointToClient(dropPoint);
         position = dropManager.GetGraphIndexFromPoint(dropPoint.X, dropPoint.Y);

         //Remove from original axis
         YAxis oldYAxis = yAxis;
         yAxis?.RemoveChannel(this);

         if (!IsVector)
         {
            GraphType type = GraphType.YT;
            if (this is HdChannelRef cnt)
            {
               if(HdChannelTypeEnum.IsLength(HdId.GetType(Id)))
                  type = GraphType.YL;
            }

            Graph newGraph = dropManager.CreateGraph(type, position);

            Scale newScale;
            if (oldYAxis == null)
            {
               // With no old axis, the scale comes from the channel's own min/max over the
               // manager's x range with a 1% margin, e.g. data 0..200 gives -2..202.
               GetMinMax(dropManager.XAxis.Range, true, out double min, out double max);
               newScale = new ScaleDouble(min, max);
            }
            else
            {
               // The old axis's manual scale is copied in manual mode, its zoomed scale otherwise,
               // and its config is kept for the new axis.
               newScale = oldYAxis.ScaleMode == ScaleModeEnum.Manual ? oldYAxis.ManualScale.Clone() : oldYAxis.Zoomed.Clone();
               oldYAxisConfig = oldYAxis.Config;
            }
            YAxis yAxis = new YAxis(newGraph, newScale);
            if (oldYAxisConfig != null)
            {
               yAxis.Config = oldYAxisConfig;
               yAxis.ApplyScaleMode();
               oldYAxisConfig = null;
            }
            yAxis.AddChannel(this, -1);
         }
         else
         {  //Vector
            var type = GraphType.T2D;
            if (this is HdVectorChannelRef cnt)
            {
               if (HdChannelTypeEnum.IsLength(HdId.GetType(Id)))
                  type = GraphType.L2D;
            }

            Graph2D newGraph =
               dropManager.CreateGraph( type, position) as Graph2D;
            if (newGraph != null)
            {
               newGraph.yAxises[0].AddChannel(this, -1);
               newGraph.ColorAxis.AutoScale();
            }
         }
      }

      /// <summary>
      /// Writes a Channel element with Id and Version attributes; subtypes add their own elements
      /// through InternalSaveToXml.
      /// </summary>
      public void SaveToXml(XmlWriter xmlOut)
      {
         xmlOut.WriteStartElement("Channel");
         xmlOut.WriteAttributeString("Id", Id);
         xmlOut.WriteAttributeString("Version", Version.ToString());
         InternalSaveToXml(xmlOut);
         xmlOut.WriteEndElement();
      }

      /// <summary>
      /// Both Filled and PaintStyle are written; loading uses Filled only when PaintStyle is
      /// absent.
      /// </summary>
      protected virtual void InternalSaveToXml(XmlWriter xmlOut)
      {
         XmlHelper.AddElement(xmlOut, "ColorIndex", colorIndex);
         XmlHelper.AddElement(xmlOut, "PenWidth", penWidth);
         XmlHelper.AddElement(xmlOut, "Filled", Filled);
         XmlHelper.AddElement(xmlOut, "PaintStyle", (int)PaintStyle);
         XmlHelper.AddElement(xmlOut, "Visible", IsVisible);

         Util.SaveChannel(xmlOut, "DynamicColor", dynamicColorId);
         Util.SaveChannel(xmlOut, "DynamicWidth", dynamicWidthId);
         Util.SaveChannel(xmlOut, "DynamicVisibility", dynamicVisibilityId);
         Util.SaveChannel(xmlOut, "LengthChannel", lengthChannelId);
         XmlHelper.AddElement(xmlOut, "LengthResolution", (double)lengthRes);
      }

      private const int Version = 2;

      /// <summary>
      /// Each element falls back to the current value when missing. Dynamic ids are assigned
      /// through their property setters so companion channels are registered during loading,
      /// defaulting to InvalidId or VisibleId.
      /// </summary>
      protected virtual void InternalLoadFromXml(XmlNode channelNode, int version)
      {
         colorIndex = XmlHelper.LoadElementInt(channelNode, "ColorIndex", ColorIndex);
         PenWidth = XmlHelper.LoadElementInt(channelNode, "PenWidth", PenWidth);
         bool bFilled = XmlHelper.LoadElementBool(channelNode, "Filled", Filled);
         // -1 marks a missing PaintStyle element, so the default is derived from IsText and
         // Filled.
         int iPaintStyle = XmlHelper.LoadElementInt(channelNode, "PaintStyle", -1);
         if (iPaintStyle == -1)
         {
            PaintStyle = GetDefaultPaintStyle(IsText, bFilled);
         }
         else
         {
            PaintStyle = (ChannelPaintStyle)iPaintStyle;
         }
         IsVisible = XmlHelper.LoadElementBool(channelNode, "Visible", IsVisible);

         string tmp = Util.InvalidId;
         Util.LoadChannel(channelNode, "DynamicColor", ref tmp);
         DynamicColorId = tmp;
         tmp = Util.InvalidId;
         Util.LoadChannel(channelNode, "DynamicWidth", ref tmp);
         DynamicWidthId = tmp;
         tmp = Util.VisibleId;
         Util.LoadChannel(channelNode, "DynamicVisibility", ref tmp);
         DynamicVisibilityId = tmp;
         tmp = Util.InvalidId;
         Util.LoadChannel(channelNode, "LengthChannel", ref tmp);
         LengthChannelId = tmp;
         LengthResolution = (float)XmlHelper.LoadElementDouble(channelNode, "LengthResolution", LengthResolution);
      }

      /// <summary>
      /// The version is 0 when the attribute is missing or unparsable. The id comes from the
      /// argument, so a node saved for one channel can build a reference for another.
      /// </summary>
      public static ChannelRef LoadFromXml(string idStr, XmlNode channelNode, IViewHost3 viewHost, int providerId)
      {
         string versionStr = channelNode?.Attributes?["Version"]?.Value;
         int version = 0;
         if (!string.IsNullOrEmpty(versionStr))
         {
            int.TryParse(versionStr, out version);
         }

         ChannelRef r = CreateChannelRef(idStr, viewHost, providerId);
         r.InternalLoadFromXml(channelNode, version);
         return r;
      }

      public static ChannelRef LoadFromXml(XmlNode channelNode, IViewHost3 viewHost, int providerId)
      {
         return LoadFromXml(channelNode?.Attributes?["Id"].Value, channelNode, viewHost, providerId);
      }

      /// <summary>
      /// Round-trips r's settings through an in-memory XML string and loads them under newId with
      /// r's host and provider id. It then attaches r's axis and corrects a paint style that does
      /// not suit the new channel kind.
      /// </summary>
      static public ChannelRef CreateCopy(string newId, ChannelRef r)
      {
         StringBuilder sb = new StringBuilder();
         XmlTextWriter xmlwriter = new XmlTextWriter(new StringWriter(sb));

         r.SaveToXml(xmlwriter);
         xmlwriter.Flush();
         xmlwriter.Close();

         XmlDocument doc = new XmlDocument();
         doc.LoadXml(sb.ToString());
         // XmlTextWriter writes no declaration without WriteStartDocument, so the first child is
         // the Channel element.
         XmlNode childNode = doc.FirstChild;
         ChannelRef c = LoadFromXml(newId, childNode, r.host, r.ProviderId);
         c.yAxis = r.yAxis;
         c.CheckPaintStyle();
         return c;
      }

      /// <summary>
      /// True when the attached axis's manager is in PLR mode, or when the host offers marker
      /// synchronization.
      /// </summary>
      protected bool IsPlr()
      {
         if ((yAxis != null) && yAxis.Manager.PlrMode)
         {
            return true;
         }
         else if (IsPlrAnalyzer())
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// The presence of an IMarkerSynchronization service is what identifies the analyzer host.
      /// </summary>
      protected bool IsPlrAnalyzer()
      {
         if (host?.GetService(typeof(IMarkerSynchronization)) != null)
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// Picks the analyzer, PLR or standard graph preference set; the constructor calls this
      /// before any axis is attached.
      /// </summary>
      public virtual PrefGraph GetGraphPreferences()
      {
         if (IsPlr())
         {
            if (IsPlrAnalyzer())
            {
               return Preferences.PlrAnalyzerGraph;
            }
            return Preferences.PlrGraph;
         }
         else
         {
            return Preferences.Graph;
         }
      }

      /// <summary>
      /// Appends the main, color, length and width ids without filtering duplicates; the dynamic
      /// visibility id is not added.
      /// </summary>
      public virtual void GetAllChannels(List<string> channels)
      {
         channels.Add(id);

         if (dynamicColorId != Util.InvalidId)
         {
            channels.Add(dynamicColorId);
         }

         if (lengthChannelId != Util.InvalidId)
         {
            channels.Add(lengthChannelId);
         }

         if (dynamicWidthId != Util.InvalidId)
         {
            channels.Add(dynamicWidthId);
         }
      }

      private static ChannelPaintStyle GetDefaultPaintStyle(bool bText)
      {
         return GetDefaultPaintStyle(bText, false);
      }

      /// <summary>
      /// Text channels get Text; other channels get FilledLine when filled, else Line.
      /// </summary>
      private static ChannelPaintStyle GetDefaultPaintStyle(bool bText, bool bFilled)
      {
         if (bText)
         {
            return ChannelPaintStyle.Text;
         }
         else if (!bFilled)
         {
            return ChannelPaintStyle.Line;
         }
         else
         {
            return ChannelPaintStyle.FilledLine;
         }
      }

      /// <summary>
      /// When the paint style's text kind disagrees with the channel's kind, it is reset to Text,
      /// or to Line for non-text channels.
      /// </summary>
      internal void CheckPaintStyle()
      {
         if (IsText != paintStyle.IsText())
         {
            paintStyle = GetDefaultPaintStyle(IsText);
         }
      }
   }
}
