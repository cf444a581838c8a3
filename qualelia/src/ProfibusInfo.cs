/*
 * Serializable Profibus diagnosis data: a top-level status with a tree of ProfibusNode entries,
 * plus a DiagnoseRequest naming what to query by type, id, offset and size.
 */
#region using

using System.Collections.Generic;

#endregion

namespace qualelia
{
    [System.Serializable]
    public class ProfibusInfo
    {
        public bool GlobalError;
        public int SecondsRemaining;
        public int S7Timeout;
		public int Mode;
        /// <summary>
        /// Not initialized here, so Nodes is null unless assigned, unlike ProfibusNode.Nodes.
        /// </summary>
        public List<ProfibusNode> Nodes;

    }

    [System.Serializable]
    public class ProfibusNode
    {
        public int ImageIndex;
        public string Text;
        public List<ProfibusNode> Nodes;
        /// <summary>
        /// Excluded from serialization, so after a round trip through a serializer that honors
        /// NonSerialized, Tag is null.
        /// </summary>
        [System.NonSerialized]
        public object Tag;

        public ProfibusNode()
        {
            Nodes = new List<ProfibusNode>(2);
        }
    }

    [System.Serializable]
    public class DiagnoseRequest
    {
        public DiagnoseRequestType RequestType;
        public int Id;
        public int Offset;
        public int Size;
        public object Extra;

        public DiagnoseRequest() { }

        public DiagnoseRequest(DiagnoseRequestType type)
        {
            RequestType = type;
        }

        public DiagnoseRequest(DiagnoseRequestType type, int id, int offset, int size)
        {
            RequestType = type;
            Id = id;
            Offset = offset;
            Size = size;
        }
    }
}
