/*
 * Data-contract options for store migration; MaxTransferAttempts defaults to 10 and is serialized
 * through its private backing field.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common.General;

[DataContract]
public class StoreMigrationOptions
{
    public StoreMigrationOptions()
    {
        maxTransferAttempts = 10;
    }

    public int MaxTransferAttempts
    {
        get => maxTransferAttempts;
        set => maxTransferAttempts = value;
    }

    [DataMember]
    private int maxTransferAttempts;
}
