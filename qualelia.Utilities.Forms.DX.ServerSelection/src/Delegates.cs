using System.Collections.Generic;
using qualelia.Utilities.Interfaces.Discovery;

namespace qualelia.Utilities.Forms.DX.ServerSelection
{
    /// <summary>What a connect, disconnect or test button asks the host to do.</summary>
    public enum ConnectTask
    {
        Connect,
        Disconnect,
        TestConnection
    }

    /// <summary>Caption of the picker's connect button.</summary>
    public enum ConnectCaption
    {
        Connect,
        OK
    }

    /// <summary>What the picker chooses: a server, or a server with a store and credentials.</summary>
    public enum PickerSubject
    {
        Server,
        ServerWithStore
    }

    public delegate void ConnectHandler(ConnectTask task, string server, string ipAddress, int port, string userName, string password, string store);

    public delegate void ServerOrPortChangedHandler(string server, int port);

    public delegate void ConfigureStoresHandler(string server, int port, string store);

    /// <summary>The features a discovered server offers, read from its discovery response.</summary>
    public delegate List<Feature> FeatureHandler(IQualeliaDiscoveryResponse response);

    /// <summary>The stores a discovered server offers, read from its discovery response.</summary>
    public delegate List<string> StoreHandler(IQualeliaDiscoveryResponse response);

    /// <summary>True when the client can update itself to the server's minimum client version.</summary>
    public delegate bool UpdateHandler(int minClientVersion);

    public delegate void ServerItemsDiscoveredHandler(List<ServerItemDiscovery> serverItems);

    /// <summary>A grid row that shows a server item.</summary>
    public interface IServerItemViewObject
    {
        ServerItemBase Item { get; }
    }
}
