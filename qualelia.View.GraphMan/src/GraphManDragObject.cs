/*
 * Turns drag-drop or clipboard data into one payload for the graph manager and decides whether a
 * given graph manager may accept a drop. ExtractDragObjectFromClipboard checks the data formats in
 * a fixed order: an existing GraphManDragObject, a ChannelDragObject, an Inspectra channel object,
 * then the host's generic channel-id lookup. Channel ids are wrapped as a ChannelRef or a
 * SignalIdDragList. IsDragObjectSupported runs matching checks on the channel type, the graph
 * lock, PLR mode and the manager's provider id, through IsChannelAllowed or IsHdDragSupported.
 * CurrentGraphManager and ContainsVector inspect the wrapped payload to find its source graph and
 * whether it carries vector data.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.Properties;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    public class GraphManDragObject
    {
        /// <summary>
        /// These values are compared against GraphManager.ProviderId, and each one selects a
        /// different rule for which HdChannelType values a drop may carry.
        /// </summary>
        private const int ProviderAuto = -1;
        private const int ProviderPda = 0;
        private const int ProviderHd = 1;
        private const int ProviderHdAuto = -2;
        private const int ProviderSuper = -3;

        /// <summary>
        /// Holds either a single ChannelRef, a SignalIdDragList, or whatever object the public
        /// constructor was given, such as a YAxis or Graph, which CurrentGraphManager looks for.
        /// </summary>
        public View.GraphMan.Common.IDragDropObject DragObject;

        public GraphManDragObject(View.GraphMan.Common.IDragDropObject dragObject, IViewHost host)
        {
            this.DragObject = dragObject;
        }

        /// <summary>
        /// A single id becomes one ChannelRef, and any other count goes into a SignalIdDragList
        /// bound to the same host and provider id. An empty Ids array therefore yields an empty
        /// list rather than a null payload.
        /// </summary>
        private GraphManDragObject(ChannelDragObject channelDrag, qualelia.Client.View.IViewHost3 host, int provId)
        {
            if (channelDrag.Ids.Length == 1)
            {
                // Create a ChannelRef for the dragged Id
                DragObject = ChannelRef.CreateChannelRef(channelDrag.Ids[0], host, provId);
            }
            else
            {
                // Create a list of ChannelRef, Graph2D and TimeAxis objects
                SignalIdDragList list = new SignalIdDragList(host, provId);
                list.AddRange(channelDrag.Ids);

                DragObject = list;
            }
        }

        /// <summary>
        /// Returns null when no known format is present and the host yields no channel id. The
        /// checks run from most specific to most generic, so data offered in several formats is
        /// taken from the first match.
        /// </summary>
        public static GraphManDragObject ExtractDragObjectFromClipboard(IDataObject dataObject, IViewHost3 viewHost, int provId)
        {
            GraphManDragObject graphManDragObject = null;
            if (dataObject.GetDataPresent("qualelia.View.GraphMan.GraphManDragObject"))
            {
                graphManDragObject = (GraphManDragObject)dataObject.GetData("qualelia.View.GraphMan.GraphManDragObject");
            }
            else if (dataObject.GetDataPresent("qualelia.Client.View.ChannelDragObject"))
            {
                // Create a GraphManDragObject from a ChannelDragObject
                ChannelDragObject channelDrag = (ChannelDragObject)dataObject.GetData("qualelia.Client.View.ChannelDragObject");
                graphManDragObject = new GraphManDragObject(channelDrag, viewHost, provId);
            }
            else if (dataObject.GetDataPresent("qualelia.Client.View.InspectraChannelDragObject"))
            {
                // Create a GraphManDragObject from an InspectraChannelDragObject
                InspectraChannelDragObject inspDragObj = (InspectraChannelDragObject)dataObject.GetData("qualelia.Client.View.InspectraChannelDragObject");
                // Only ids that resolve to a non-empty data id are kept. If none resolve, the new
                // ChannelDragObject is empty and the private constructor builds an empty
                // SignalIdDragList.
                List<string> dataIds = new List<string>();
                foreach (string id in inspDragObj.Ids)
                {
                    string dataId = inspDragObj.GetDataId(id);
                    if (!string.IsNullOrEmpty(dataId)) dataIds.Add(dataId);
                }
                ChannelDragObject channelDrag = new ChannelDragObject(dataIds.ToArray());
                graphManDragObject = new GraphManDragObject(channelDrag, viewHost, provId);
            }
            else
            {
                // The standard way to allow dragging into the Chart View
                string id = viewHost.GetChannelIdFromClipboard(dataObject);
                // A null or empty id means the clipboard held nothing usable, so the result stays
                // null.
                if (!string.IsNullOrEmpty(id))
                {
                    graphManDragObject = new GraphManDragObject(ChannelRef.CreateChannelRef(id, viewHost, provId), viewHost);
                }
            }

            return graphManDragObject;
        }

        /// <summary>
        /// Used when the manager's provider is ProviderHdAuto. With no x-axis yet, any known type
        /// is accepted because it will create the axis. Otherwise the type must share a bit with
        /// the allowed mask or fit the current axis: a TimeAxis needs a time type, and an
        /// HdLengthAxis must accept the id itself. Any other axis kind is rejected and errorText
        /// stays null.
        /// </summary>
        private static bool IsHdDragSupported(GraphManager manager, string id, out string errorText)
        {
            errorText = null;
            HdChannelType type = HdId.GetType(id);
            if (manager.XAxis == null)
            {
                if (type == HdChannelType.Unknown)
                {
                    errorText = Resources.DragDropErr_InvalidHDType;
                    return false;
                }
                // else: all types are fine to create a new XAxis
            }
            else
            {
                // can drag an equal channel type
                const int ALLOW_TYPES = 2060;
                // The channel type is treated as a bit flag here. Any bit it shares with the mask
                // accepts the channel, whatever kind of x-axis the graph has.
                if (((int)type & ALLOW_TYPES) != 0)
                    return true;

                if (manager.XAxis is TimeAxis)
                {
                    if (!HdChannelTypeEnum.IsTime(type))
                    {
                        errorText = Resources.DragDropErr_HDTimeOnly;
                        return false;
                    }
                }
                else if (manager.XAxis is HdLengthAxis)
                {
                    HdLengthAxis lengthAxis = (HdLengthAxis)manager.XAxis;
                    if (!lengthAxis.AllowChannelId(id))
                    {
                        errorText = Resources.DragDropErr_HDLengthOnly;
                        return false;
                    }
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Retrieve an Image representing the ChannelDragObject in the clipboard (from e.g. the Configurator Browser)
        /// </summary>
        /// <param name="nodeCount">The number of channel nodes included in the dragdrop</param>
        /// <returns>null if not existing, else the image</returns>
        public static DragImage GetDragImage(IDataObject dataObject, out int nodeCount)
        {
            // nodeCount is set from the id count even when the stored image is not a DragImage; in
            // that case null is still returned. With no ChannelDragObject present, nodeCount stays
            // 0.
            nodeCount = 0;
            if (dataObject.GetDataPresent("qualelia.Client.View.ChannelDragObject"))
            {
                ChannelDragObject channelDragObject = dataObject.GetData("qualelia.Client.View.ChannelDragObject") as ChannelDragObject;
                if (channelDragObject == null) return null;
                nodeCount = channelDragObject.Ids.Length;
                return channelDragObject.DragImage as DragImage;
            }
            return null;
        }

        /// <summary>
        /// Checks run in this order: missing manager, locked graph, ChannelDragObject, Inspectra
        /// object (only for ProviderAuto or ProviderPda), an in-process GraphManDragObject, and
        /// finally the host's generic id lookup. errorText is filled only for rejections that carry
        /// a message, and the other false results leave it null.
        /// </summary>
        public static bool IsDragObjectSupported(IDataObject dataObject, GraphManager manager, out string errorText)
        {
            errorText = null;

            if (manager == null) return false;

            if (!manager.AllowChangeSignals)
            {
                errorText = Resources.DragDropErr_GraphLocked;
                return false;
            }

            if (dataObject.GetDataPresent("qualelia.Client.View.ChannelDragObject"))
            {
                ChannelDragObject channelDrag = dataObject.GetData("qualelia.Client.View.ChannelDragObject") as ChannelDragObject;
                if (channelDrag == null) return false;
                // Only the first id decides the type and provider checks; the remaining ids of a
                // multi-channel drag are not examined here.
                if (channelDrag.Ids.Length == 0 || string.IsNullOrEmpty(channelDrag.Ids[0])) return false;
                IChannelIdParser parser = GraphManViewPlugin.GetChannelIdParser(manager.ViewHost);
                if (parser == null) return false;
                
                String id = channelDrag.Ids[0];
                // help parser with data container/vector channel
                ChannelType type = parser.GetChannelType(id);
                // When the parser does not recognise the id, it still counts as a vector if it
                // matches either traverse vector id format. Otherwise the drop is refused without
                // error text.
                if (type == ChannelType.Unknown)
                {
                    if (TraverseVectorChannelRefBase.IsCompatibleId(id)) type = ChannelType.Vector;
                    else if (HdTraverseVectorChannelRefBase.IsCompatibleId(id)) type = ChannelType.Vector;
                    else return false;
                }

                // Vector channels are accepted only while the graph is in PLR mode.
                if (!manager.PlrMode && type == ChannelType.Vector)
                {
                    errorText = Resources.DragDropErr_Vector;
                    return false;
                }
                if (type == ChannelType.Camera)
                {
                    errorText = Resources.DragDropErr_Camera;
                    return false;
                }
                // HD-auto graphs are checked against their current x-axis, and every other
                // provider uses the fixed type table in IsChannelAllowed.
                if (manager.ProviderId == ProviderHdAuto)
                    return IsHdDragSupported(manager, id, out errorText);
                return IsChannelAllowed(HdId.GetType(id), manager.ProviderId, out errorText);
            }
            else if(manager.ProviderId == ProviderAuto || manager.ProviderId == ProviderPda)
            {
                // An Inspectra object is accepted only when it reports ContainsDataIds. For
                // providers other than auto or PDA, this format falls through to the later checks.
                if (dataObject.GetDataPresent("qualelia.Client.View.InspectraChannelDragObject"))
                {
                    InspectraChannelDragObject channelDrag = dataObject.GetData("qualelia.Client.View.InspectraChannelDragObject") as InspectraChannelDragObject;
                    return channelDrag != null && channelDrag.ContainsDataIds;
                }
            }

            // Both remaining branches need the host, either to compare managers or to read a
            // channel id.
            if (manager.ViewHost == null) return false;

            if (dataObject.GetDataPresent("qualelia.View.GraphMan.GraphManDragObject"))
            {
                GraphManDragObject graphManDragObject = (GraphManDragObject)dataObject.GetData("qualelia.View.GraphMan.GraphManDragObject");
                GraphManager graphManDragManager = graphManDragObject.CurrentGraphManager;
                if (graphManDragManager == null) return false;
                // Moving a graph element is allowed only within the same view host, and only
                // between equal providers unless the target is ProviderAuto. For example, dragging
                // from a ProviderHd graph (1) into a ProviderPda graph (0) fails, while dragging
                // it into a ProviderAuto graph (-1) succeeds.
                if (graphManDragManager.ViewHost != manager.ViewHost) return false; // not same
                if (graphManDragManager.ProviderId != manager.ProviderId && manager.ProviderId != ProviderAuto) return false;
                return true;
            }
            else
            {
                // The standard way to allow dragging into the Chart View
                String id = manager.ViewHost.GetChannelIdFromClipboard(dataObject);
                if (!String.IsNullOrEmpty(id))
                {
                    IChannelIdParser parser = GraphManViewPlugin.GetChannelIdParser(manager.ViewHost);
                    if (parser == null) return false;
                    ChannelType type = parser.GetChannelType(id);
                    // Unlike the ChannelDragObject branch, this path applies no vector-id fallback
                    // and no camera check.
                    if (type == ChannelType.Unknown) return false;
                    if (!manager.PlrMode && type == ChannelType.Vector)
                    {
                        errorText = Resources.DragDropErr_Vector;
                        return false;
                    }

                    if (manager.ProviderId == ProviderHdAuto)
                        return IsHdDragSupported(manager, id, out errorText);
                    return IsChannelAllowed(HdId.GetType(id), manager.ProviderId, out errorText);
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each provider to the HD channel types it accepts. For example, a Recorder channel
        /// passes for ProviderAuto and ProviderHd but fails for ProviderPda with the invalid-PDA
        /// message. ProviderSuper accepts only Unknown and, like ProviderAuto, rejects without
        /// error text. Unlisted providers, including ProviderHdAuto, return false.
        /// </summary>
        private static bool IsChannelAllowed(HdChannelType type, int graphProvider, out string errorText)
        {
            errorText = null;
            switch (graphProvider)
            {
                case ProviderAuto:
                    return type == HdChannelType.Unknown || type == HdChannelType.Performance || type == HdChannelType.Recorder || type == HdChannelType.Calc;
                case ProviderPda:
                    if (type != HdChannelType.Unknown)
                    {
                        errorText = Resources.DragDropErr_InvalidPDAType;
                        return false;
                    }
                    return true;
                case ProviderHd:
                    if (type != HdChannelType.Performance && type != HdChannelType.Recorder)
                    {
                        errorText = Resources.DragDropErr_InvalidHDType;
                        return false;
                    }
                    return true;
                case ProviderSuper:
                    return type == HdChannelType.Unknown;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the graph manager the payload came from. It is null for list payloads and for a
        /// ChannelRef not attached to a y-axis, which makes IsDragObjectSupported reject the drag.
        /// </summary>
        public GraphManager CurrentGraphManager
        {
            get
            {
                if (DragObject is ChannelRef) return ((ChannelRef)DragObject).yAxis?.Manager;
                if (DragObject is YAxis) return ((YAxis)DragObject).Manager;
                if (DragObject is Graph) return ((Graph)DragObject).manager;
                return null;
            }
        }

        /// <summary>
        /// True for a vector channel reference, for a y-axis belonging to a Graph2D, or for a
        /// Graph2D itself.
        /// </summary>
        public Boolean ContainsVector
        {
            get
            {
                // A ChannelRef returns here, so it never reaches the Graph2D test below.
                if (DragObject is ChannelRef)
                    return DragObject is VectorChannelRef;
                if (DragObject is YAxis)
                    return (((YAxis)DragObject).Graph is Graph2D);
                return (DragObject is Graph2D);
            }
        }
    }

}
