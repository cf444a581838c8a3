using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace qualelia.HD.Common
{
    /// <summary>
    /// A message of a validation or a long server task, with its severity.
    /// </summary>
    [DataContract]
    public class HdValidationMessage
    {
        [DataMember]
        public HdValidationType Type;
        [DataMember]
        public string Text;
        [DataMember]
        public long UtcTicks;

        public HdValidationMessage(HdValidationType type, string text)
        {
            Type = type;
            Text = text;
            UtcTicks = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// A validation listener that ignores the messages.
        /// </summary>
        public static void Ignore(HdValidationMessage[] messages)
        {
        }

        public override string ToString() => Type + ": " + Text;
    }

    /// <summary>
    /// The base of what a writer sends to a store in one write call.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(TimeWriterData))]
    [KnownType(typeof(LengthWriterData))]
    [KnownType(typeof(EventWriterData))]
    [ProtoInclude(10, typeof(TimeWriterData))]
    [ProtoInclude(11, typeof(LengthWriterData))]
    [ProtoInclude(12, typeof(EventWriterData))]
    public abstract class HdWriterData
    {
        /// <summary>
        /// Bytes of payload, used for throughput and buffer limits.
        /// </summary>
        public abstract int ByteSize { get; }

        public virtual string DumpDebugInfo()
        {
            return GetType().Name + ": " + ByteSize + " bytes\r\n";
        }
    }

    /// <summary>
    /// A binary object (e.g. a camera picture) written with its time stamps in DataX and its
    /// bytes in DataY.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class HdWriterBlob
    {
        [DataMember]
        [ProtoMember(1)]
        public UInt16 IndexConfig;
        [DataMember]
        [ProtoMember(2)]
        public byte[] DataX;
        [DataMember]
        [ProtoMember(3)]
        public byte[] DataY;

        public HdWriterFormat DataFormat;

        public HdWriterBlob() { }

        public HdWriterBlob(int iConfig, byte[] x_data, byte[] y_data)
        {
            IndexConfig = (UInt16)iConfig;
            DataX = x_data;
            DataY = y_data;
        }

        public int ByteSize => 2 + (DataX?.Length ?? 0) + (DataY?.Length ?? 0);
    }

    /// <summary>
    /// A signal whose new configuration conflicts with the stored one, with the way the writer
    /// wants it solved.
    /// </summary>
    [DataContract]
    public class HdWriterConflict
    {
        [DataMember]
        public string SignalId;
        [DataMember]
        public string Text;
        [DataMember]
        public HdWriterSolution Solution;
        [DataMember]
        public HdWriterSolution Suggestion;

        public HdWriterConflict(string signalId, string text, HdWriterSolution suggestion)
        {
            SignalId = signalId;
            Text = text;
            Suggestion = suggestion;
            Solution = suggestion;
        }
    }

    /// <summary>
    /// The server's handle of a configuration being set up, handed back with each step.
    /// </summary>
    [DataContract]
    public class HdWriterTag
    {
        [DataMember]
        public Guid ConfigMapId;
        [DataMember]
        public int WriterId;

        public HdWriterTag(Guid configMapId, int writerId)
        {
            ConfigMapId = configMapId;
            WriterId = writerId;
        }
    }

    /// <summary>
    /// The outcome of setting a writer configuration: messages, error codes, conflicts and
    /// whether the configuration can be activated.
    /// </summary>
    [DataContract]
    public class HdWriterReport
    {
        [DataMember]
        public HdWriterOrigin Origin;
        [DataMember]
        public HdStoreId StoreId;
        [DataMember]
        public bool Activatable;
        [DataMember]
        public HdValidationMessage[] Errors = new HdValidationMessage[0];
        [DataMember]
        public List<WriterConfigError> ErrorCodes = new List<WriterConfigError>();
        [DataMember]
        public List<HdWriterConflict> Conflicts = new List<HdWriterConflict>();
        [DataMember]
        public HdWriterTag Tag;

        public HdWriterReport() { }

        public HdWriterReport(HdWriterOrigin origin, HdStoreId storeId)
        {
            Origin = origin;
            StoreId = storeId;
        }
    }
}
