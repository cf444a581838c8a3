/*
 * Collects dragged signal ids and, on drop, places them as channel references on a graph manager,
 * a graph, a Y axis or a channel. AddRange sorts the ids into vector-reference ids and ordinary
 * ids using the host's channel id parser. OnDrop then places the vector ids one at a time. It
 * registers the ordinary ids with the data provider unless the HD provider is in use, and places
 * them as the drop-channels preference and the modifier keys direct. The two id lists are the
 * state shared by both methods, so AddRange must be called before OnDrop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.GraphMan.Common;

namespace qualelia.View.GraphMan
{
    class SignalIdDragList : IDragDropObject
    {
        /// <summary>
        /// Ids not classified as vector references; this list holds every id when no parser is
        /// available.
        /// </summary>
        private readonly List<string> channelIds;
        private readonly List<string> vectorChannelIds;
        private readonly IViewHost3 viewHost;
        /// <summary>
        /// Compared with GraphManager.HdProviderId to decide whether ids are registered with the
        /// data provider before they are dropped.
        /// </summary>
        private readonly int providerId;

        public SignalIdDragList(IViewHost3 viewHost, int providerId)
        {
            this.viewHost = viewHost;
            this.providerId = providerId;
            channelIds = new List<string>();
            vectorChannelIds = new List<string>();
        }

        public void AddRange(string[] ids)
        {
            var channelIdParser = GraphManViewPlugin.GetChannelIdParser(viewHost);
            // Without a parser no classification is possible, so every id is treated as an
            // ordinary channel.
            if (channelIdParser == null)
            {
                channelIds.AddRange(ids);
                return;
            }
            
            foreach (string id in ids)
            {
                if (channelIdParser.GetChannelType(id) == ChannelType.VectorRef)
                {
                    vectorChannelIds.Add(id);
                }
                else
                {
                    channelIds.Add(id);
                }
            }
        }

        public void OnDrop(object dropOver, int position, Point dropPoint)
        {
            var dataprovider = viewHost.GetService(typeof(IDataProvider2)) as IDataProvider2;
            // Without an IDataProvider2 service nothing is dropped, even on the HD path, which
            // does not use the provider.
            if (dataprovider == null) return;
            
            if (vectorChannelIds.Count > 0)
            {
                if (providerId == GraphManager.HdProviderId)
                {
                    foreach (string id in vectorChannelIds)
                        ChannelRef.CreateChannelRef(id, viewHost, GraphManager.HdProviderId).OnDrop(dropOver, position, dropPoint);
                }
                else
                {
                    IChannelInfo2[] addedVectorChannel;
                    // The returned info array is indexed in step with vectorChannelIds, so it is
                    // expected to hold one entry per id in the same order.
                    dataprovider.AddReferencesEx(vectorChannelIds.ToArray(), out addedVectorChannel);
                    for (int i = 0; i < vectorChannelIds.Count; i++) 
                        DropChannel(vectorChannelIds[i], addedVectorChannel[i], dropOver, position, dropPoint);
                }
            }

            IChannelInfo2[] addedSignals;
            if (providerId == GraphManager.HdProviderId)
            {
                // On the HD path the info array only matches the id count and stays full of nulls,
                // so every ChannelRef is created without channel info.
                addedSignals = new IChannelInfo2[channelIds.Count];
            }
            else dataprovider.AddReferencesEx(channelIds.ToArray(), out addedSignals);

            // A single id ignores the drop mode and lets the channel drop itself on the target.
            if (channelIds.Count == 1)
            {
                DropChannel(channelIds[0], addedSignals[0], dropOver, position, dropPoint);
            }
            else if (channelIds.Count > 1)
            {
                var dropMode = Preferences.Advanced.DropChannelsMode;
                // Single Y axis applies in SingleYAxis mode, or in Auto mode while Shift is held.
                var singleYAxis = dropMode == DropChannelsMode.SingleYAxis ||
                                  (dropMode == DropChannelsMode.Auto &&
                                   (Control.ModifierKeys & Keys.Shift) == Keys.Shift);
                // This flag is also true in SingleYAxis mode, but singleYAxis is checked first
                // below and wins. For example, Auto mode with only Ctrl held gives singleYAxis
                // false and this flag true, so each analog channel gets its own axis.
                var newYAxisPerChannel = dropMode == DropChannelsMode.SingleYAxis ||
                                  dropMode == DropChannelsMode.YAxisForEach ||
                                  (dropMode == DropChannelsMode.Auto &&
                                   (Control.ModifierKeys & Keys.Control) == Keys.Control);

                var analogsList = new List<ChannelRef>(channelIds.Count);
                var digitalsList = new List<ChannelRef>(channelIds.Count);

                var manager = dropOver as GraphManager;
                if (manager != null)
                {
                    // manager
                    if (!singleYAxis && !newYAxisPerChannel)
                    {
                        // With neither flag set, each channel is dropped onto the manager at the
                        // same position, and the lists used for selection stay empty.
                        for (int i = 0; i < channelIds.Count; i++)
                        {
                            DropChannel(channelIds[i], addedSignals[i], manager, position, dropPoint);
                        }
                    }
                    else
                    {
                        // we have to create new graph ->
                        // distinguish analog and digital values
                        for (int i = 0; i < channelIds.Count; i++)
                        {
                            var chr = ChannelRef.CreateChannelRef(channelIds[i], viewHost, addedSignals[i], providerId);
                            if (chr.Digital)
                                digitalsList.Add(chr);
                            else
                                analogsList.Add(chr);
                        }
                        // Converts the drop point from screen to manager coordinates. The passed
                        // position is replaced by the graph index under that point.
                        dropPoint = manager.PointToClient(dropPoint);
                        position = manager.GetGraphIndexFromPoint(dropPoint.X, dropPoint.Y);

                        // create graph
                        var grType = GraphType.YT;
                        var first = (analogsList.Count > 0 ? analogsList[0] : digitalsList.Count > 0 ? digitalsList[0] : null);
                        // YL is chosen only when the first channel is an HdChannelRef whose id
                        // type is a length type; analog channels are preferred when picking that
                        // first channel. Otherwise the graph is YT.
                        if (first is HdChannelRef && HdChannelTypeEnum.IsLength(HdId.GetType(first.Id)))
                            grType = GraphType.YL;
                        var graph = manager.CreateGraph(grType, position);
                        if (singleYAxis)
                        {
                            // Analog and digital channels share one axis scaled from -10000 to
                            // 10000.
                            var yaxis = new YAxis(graph, new ScaleDouble(-10000, 10000));
                            if (analogsList.Count > 0) yaxis.AddChannels(analogsList, -1);
                            if (digitalsList.Count > 0) yaxis.AddChannels(digitalsList, -1);
                        }
                        else if (newYAxisPerChannel)
                        {
                            if (digitalsList.Count > 0)
                            {
                                // All digital channels share one axis scaled 0 to 1, while each
                                // analog channel gets a new axis scaled from -10000 to 10000.
                                var digYaxis = new YAxis(graph, new ScaleDouble(0, 1));
                                digYaxis.AddChannels(digitalsList, -1);
                            }
                            foreach (var channelRef in analogsList)
                            {
                                var yaxis = new YAxis(graph, new ScaleDouble(-10000, 10000));
                                yaxis.AddChannel(channelRef, -1);
                            }
                        }
                    }
                }
                else
                {
                    var graph = dropOver as Graph;
                    if (graph != null)
                    {
                        for (int i = 0; i < channelIds.Count; i++)
                        {
                            var chr = ChannelRef.CreateChannelRef(channelIds[i], viewHost, addedSignals[i], providerId);
                            if (chr.Digital)
                                digitalsList.Add(chr);
                            else
                                analogsList.Add(chr);
                        }
                        // Digital channels join the graph's existing first axis, and are skipped
                        // if that slot is null.
                        var yaxis = graph.yAxises[0];
                        if (yaxis != null && digitalsList.Count > 0)
                            yaxis.AddChannels(digitalsList, -1);

                        if (analogsList.Count > 0)
                        {
                            // On a graph, analog channels get one new axis in single-axis mode.
                            // Otherwise each gets its own axis, whatever newYAxisPerChannel says.
                            if (singleYAxis)
                            {
                                var nyaxis = new YAxis(graph, new ScaleDouble(-10000, 10000));
                                nyaxis.AddChannels(analogsList, -1);
                            }
                            else
                            {
                                foreach (var channelRef in analogsList)
                                {
                                    var nyaxis = new YAxis(graph, new ScaleDouble(-10000, 10000));
                                    nyaxis.AddChannel(channelRef, -1);
                                }
                            }
                        }
                    }
                    else if (dropOver is YAxis || dropOver is ChannelRef)
                    {
                        // add them at the same point
                        for(int i = 0; i < channelIds.Count; i++)
                        {
                            // A positive position is post-incremented so the channels land in
                            // consecutive slots: a start of 3 with three ids gives 3, 4 and 5.
                            // Zero or a negative position is reused for every channel.
                            DropChannel(channelIds[i], addedSignals[i], dropOver, position > 0 ? position++ : position, dropPoint);
                        }
                    }
                }

                // select last inserted channel
                ChannelRef lastRef = null;
                // The lists are filled only on the new-graph and graph paths, so the other paths
                // select nothing. The last analog channel is preferred over the last digital one.
                if (analogsList.Count > 0)
                    lastRef = analogsList[analogsList.Count - 1];
                else if (digitalsList.Count > 0)
                    lastRef = digitalsList[digitalsList.Count - 1];

                // Selection needs the channel to have been attached to an axis that belongs to a
                // manager.
                if (lastRef != null && lastRef.yAxis != null && lastRef.yAxis.Manager != null)
                {
                    lastRef.yAxis.Manager.SetSelectedChannel(lastRef, lastRef);
                }
            }
        }

        /// <summary>
        /// Builds a ChannelRef from the id and its info and lets that reference handle the drop
        /// itself. This is shared by the single-channel, per-channel and vector paths.
        /// </summary>
        private void DropChannel(string id, IChannelInfo2 info, object dropOver, int position, Point dropPoint)
        {
            ChannelRef.CreateChannelRef(id, viewHost, info, providerId).OnDrop(dropOver, position, dropPoint);
        }
    }
}
