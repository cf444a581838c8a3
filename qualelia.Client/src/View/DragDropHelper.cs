/*
 * Serializable payloads for dragging channel ids. The subclasses mark the kind of channel being
 * dragged. The Inspectra variant also maps each channel id to a data id chosen at the drag source.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Client.View
{
    [Serializable]
    public class ChannelDragObject
    {
        /// <summary>
        /// The constructors store the given array itself or a new one-element array. The Inspectra
        /// array constructor reads the same array to pair ids with data ids.
        /// </summary>
        public string[] Ids;
        public object DragImage;

        public ChannelDragObject(string id) => Ids = new string[] { id };

        public ChannelDragObject(string[] ids) => Ids = ids;
    }

    [Serializable]
    public class InspectraChannelDragObject : ChannelDragObject
    {
        /// <summary>
        /// Maps channel id to data id. A repeated channel id keeps the last data id it was given.
        /// </summary>
        protected Dictionary<string, string> d = new Dictionary<string, string>();

        public InspectraChannelDragObject(string inspectraChannelId)
            : base(inspectraChannelId) { }

        /// <summary>
        /// This is used by cycle  or controller module selection to be able to change the banana/cyclemodule select.
        /// without actually parsing texts.
        /// </summary>
        /// <param name="inspectraChannelId"></param>
        /// <param name="dataId"></param>
        public InspectraChannelDragObject(string inspectraChannelId, string dataId)
            : base(inspectraChannelId) => d[inspectraChannelId] = dataId; //Data chosen in drag-treenode, should be the module name()

        public InspectraChannelDragObject(string[] inspectraChannelIds, string[] dataIds)
            : base(inspectraChannelIds)
        {
            // Data ids are applied only when their array is non-null and exactly as long as the id
            // array. Otherwise the object carries ids with no data ids at all, and empty entries
            // are skipped one by one.
            if (dataIds != null && inspectraChannelIds.Length == dataIds.Length)
                for (int i = 0; i < inspectraChannelIds.Length; ++i)
                {
                    if (string.IsNullOrEmpty(dataIds[i])) continue; //only for onlinecfg / controller modules
                    d[inspectraChannelIds[i]] = dataIds[i];
                }
        }

        /// <summary>
        /// True once at least one entry was stored, including one from the single-id constructor.
        /// </summary>
        public bool ContainsDataIds => d.Count > 0;

        /// <summary>
        /// Returns string.Empty, not null, for ids without an entry.
        /// </summary>
        public string GetDataId(string inspectraChannelId)
        {
            string id;
            return d.TryGetValue(inspectraChannelId, out id) ? id : string.Empty;
        }
    }

    [Serializable]
    public class PQUChannelDragObject : ChannelDragObject
    {
        public PQUChannelDragObject(string pquChannelId)
            : base(pquChannelId)
        { }

        public PQUChannelDragObject(string[] pquChannelIds)
            : base(pquChannelIds)
        { }
    }

    [Serializable]
    public class WagoChannelDragObject : ChannelDragObject
    {
        public WagoChannelDragObject(string wagoChannelId)
            : base(wagoChannelId) { }

        public WagoChannelDragObject(string[] wagoChannelIds)
            : base(wagoChannelIds) { }
    }
}
