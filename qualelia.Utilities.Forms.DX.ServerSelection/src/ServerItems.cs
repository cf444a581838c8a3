using qualelia.Utilities.Discovery;
using qualelia.Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using qualeliaSoftware = qualelia.Utilities.Discovery.qualeliaSoftware;

namespace qualelia.Utilities.Forms.DX.ServerSelection;

/// <summary>
///   Base class for servers.
/// </summary>
[Obfuscation]
public abstract class ServerItemBase
{
    /// <summary>
    /// The address is used as-is as the registry key name under the software section, so two
    /// spellings of one host are stored as two entries.
    /// </summary>
    protected string server;       // Address, can be "host" or "host:port"
    protected string alias;        // Display name: can be parsed from server address in format "server:port:alias"
    protected string location;     // Location (room) of the PC
    protected string description;  // Short description what the server is used for
    /// <summary>
    /// Kept apart from the address; registry items that fail port parsing hold -1 here.
    /// </summary>
    protected int port;            // Separate port; is not included in "address"

    protected ServerItemBase(string server, int port, string alias, string location, string description)
    {
        this.port = port;
        this.server = server;
        this.alias = alias;
        this.location = location;
        this.description = description;
    }


    /// <summary>
    ///   Gets the server name
    /// </summary>
    public string Server { get => server; }

    /// <summary>
    ///   Gets the server port
    /// </summary>
    public int Port
    {
        get => port;
        set => port = value;
    }

    /// <summary>
    ///   Gets the server's alias
    /// </summary>
    public string Alias
    {
        get => alias;
        set => alias = value;
    }

    /// <summary>
    ///   Gets the server's location
    /// </summary>
    public string Location
    {
        get => location;
        set => location = value;
    }

    /// <summary>
    ///   Gets the server's description
    /// </summary>
    public string Description
    {
        get => description;
        set => description = value;
    }

    /// <summary>
    /// True when any of alias, location or description is non-empty; the grid uses this to decide
    /// whether the alias column shows an info icon.
    /// </summary>
    public bool HasMetadata => !string.IsNullOrEmpty(alias) || !string.IsNullOrEmpty(location) || !string.IsNullOrEmpty(description);
}

/// <summary>
///   Server found during discovery.
/// </summary>
[Obfuscation]
public class ServerItemDiscovery : ServerItemBase
{
    // Fields
    private string ipAddress;
    private int minClientVersion;
    private int maxClientVersion;
    private string version;
    private List<Feature> features;
    private List<string> stores;


    /// <summary>
    /// Alias, location and description come from the metadata, so SystemMetaData must not be null.
    /// </summary>
    public ServerItemDiscovery(string serverName, int port, SystemMetaData SystemMetaData, string ipAddress, string version, int minClientVersion, int maxClientVersion, List<Feature> features, List<string> stores)
      : base(serverName, port, SystemMetaData.Alias, SystemMetaData.Location, SystemMetaData.Description)
    {
        this.ipAddress = ipAddress;
        this.minClientVersion = minClientVersion;
        this.maxClientVersion = maxClientVersion;
        this.version = version;
        this.features = features;
        this.stores = stores;
    }

    /// <summary>
    ///   Gets the ip address of the server
    /// </summary>
    public string IpAddress { get => ipAddress; }

    /// <summary>
    ///   Gets the minimum client version
    /// </summary>
    public int MinClientVersion { get => minClientVersion; }

    /// <summary>
    ///   Gets the maximum client version
    /// </summary>
    public int MaxClientVersion { get => maxClientVersion; }

    /// <summary>
    ///   Gets the server version
    /// </summary>
    public string Version { get => version; }

    /// <summary>
    ///   Gets the server version
    /// </summary>
    public int VersionInt
    {
        // Packs the first three dot, space or dash separated parts into one comparable number,
        // three decimal digits per part. For example, "2.15.7" gives 2015007.
        get
        {
            // A null or empty version ranks lowest, as 0.
            if (string.IsNullOrEmpty(version))
                return 0;
            var split = version.Split('.', ' ', '-');
            // "2.15" has only two parts and yields 0, not 2015000.
            if (split.Length < 3)
                return 0;
            int versionInt = 0;
            for (int i = 0; i < 3; i++)
            {
                versionInt *= 1000;
                // A non-numeric part counts as 0 but still shifts the result, so "2.x.7" gives
                // 2000007. A part of 1000 or more spills into the part above it.
                if (int.TryParse(split[i], out var versionPartInt))
                    versionInt += versionPartInt;
            }
            return versionInt;
        }
    }

    /// <summary>
    ///   Gets the features the server supports
    /// </summary>
    public List<Feature> Features { get => features; }

    /// <summary>
    ///   Gets the stores of the cytaRio server
    /// </summary>
    public List<string> Stores { get => stores; }

    /// <summary>
    ///   Updates server discovery information to registry item.
    /// </summary>
    /// <param name="registryItem">Registry item to update.</param>
    /// <returns>True if registry item has been modified.</returns>
    /// <remarks>
    ///   Only updates registry item's Port, Alias, Location and Descriprion properties, nothing else.
    /// </remarks>
    public bool CopyToRegistryItem(ServerItemRegistry registryItem)
    {
        // Returns false for null so callers can pass a lookup result directly.
        if (registryItem == null)
            return false;

        // Each field is compared before it is assigned, so the result tells the caller whether the
        // registry entry needs saving.
        bool bModified = false;

        if (registryItem.Port != port)
        {
            registryItem.Port = port;
            bModified = true;
        }
        if (registryItem.Alias != alias)
        {
            registryItem.Alias = alias;
            bModified = true;
        }
        if (registryItem.Location != location)
        {
            registryItem.Location = location;
            bModified = true;
        }
        if (registryItem.Description != description)
        {
            registryItem.Description = description;
            bModified = true;
        }

        return bModified;
    }
}


/// <summary>
///   Represents an entry in the registry.
/// </summary>
public class ServerItemRegistry : ServerItemBase
{
    /// <summary>
    /// Root section for both the new per-server keys and the old flat value lists.
    /// </summary>
    private const string clientSection = "Client";

    /// <summary>
    /// Last successful connection in UTC ticks. -1 means unknown or unparsable, and long.MinValue
    /// is used by the test constructors.
    /// </summary>
    public long LastUTCTime;
    public bool Favorite;


    /// <summary>
    /// The base receives -1 as the port, which is then replaced by the parsed port. A missing or
    /// negative port string leaves it at -1.
    /// </summary>
    public ServerItemRegistry(string address, string portString, string alias, string location, string description, string lastTime, bool bIsFavorite)
      : base(address, -1, alias, location, description)
    {
        if (!IsValidPort(portString, out port))
            port = -1;
        UpdateLastTime(lastTime);
        Favorite = bIsFavorite;
    }

    public void UpdateLastTime(string lastTime)
    {
        // An empty or non-numeric string gives -1, never 0.
        if (!long.TryParse(lastTime, out LastUTCTime))
            LastUTCTime = -1;
    }

    /// <summary>
    ///   Create a registry item from values queried with the registry from pre-existing registry.
    /// </summary>
    /// <param name="address">Server address</param>
    /// <param name="portString">Port as string</param>
    /// <param name="lastTime">Last UTC connection time in ticks as string</param>
    /// <param name="alias">User-defined server alias.</param>
    /// <param name="location">User-defined server location.</param>
    /// <param name="description">User-defined server description.</param>
    /// <param name="type">Type - favorite; history.</param>
    internal ServerItemRegistry(string address, string portString, string lastTime, string alias, string location, string description, OldServerListType type)
      : this(address, portString, alias, location, description, lastTime, type == OldServerListType.Favorite) { }


    public ServerItemRegistry(string address, SystemMetaData SystemMetaData, string portString, string lastTime, bool bIsFavorite)
      : this(address, portString, SystemMetaData.Alias, SystemMetaData.Location, SystemMetaData.Description, lastTime, bIsFavorite) { }

    /// <summary>
    ///   Create arbitrary server list item for testing purposes.
    /// </summary>
    /// <param name="address">Server address</param>
    /// <param name="port">Port</param>
    /// <param name="bIsFavorite">Favorite?</param>
    public ServerItemRegistry(string address, int port, bool bIsFavorite)
      : this(address, port, bIsFavorite ? OldServerListType.Favorite : OldServerListType.History) { }

    /// <summary>
    ///   Create arbitrary server list item for testing purposes.
    /// </summary>
    /// <param name="address">Server address</param>
    /// <param name="port">Port</param>
    /// <param name="type">Type - favorite; history.</param>
    internal ServerItemRegistry(string address, int port, OldServerListType type) : this(address, port.ToString(), (long.MinValue).ToString(), string.Empty, string.Empty, string.Empty, type) { }

    /// <summary>
    /// Checks if the port is valid.
    /// </summary>
    /// <param name="portString">The port string.</param>
    /// <param name="portNr">The port number.</param>
    internal static bool IsValidPort(string portString, out int portNr)
      => int.TryParse(portString, out portNr) && IsValidPort(portNr);

    /// <summary>
    /// Checks if the port is valid.
    /// </summary>
    internal static bool IsValidPort(int portNr)
      => portNr >= 0;

    /// <summary>
    ///   Gets the status indicating if there's a succesful connection for this server already in the registry
    /// </summary>
    public bool EverConnected => LastUTCTime != long.MinValue;

    /// <summary>
    ///   Gets the status indicating if the server refers to the local host
    /// </summary>
    public bool LocalHost => IsLocalHost(server);

    /// <summary>
    /// Gets if the server refers to the local host.
    /// </summary>
    internal static bool IsLocalHost(string server)
    {
        if (server == null)
            return false;

        // Comparison is case-insensitive against "localhost" and the machine name only. IP
        // addresses such as loopback are not recognised.
        return server.ToUpperInvariant() == "LOCALHOST" || Environment.MachineName.ToUpperInvariant() == server.ToUpperInvariant();
    }




    /// <summary>
    /// Loads server history from registry.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <returns>The list of items.</returns>
    internal static void LoadFromRegistry(IProfiler profiler, List<ServerItemRegistry> items, qualeliaSoftware software, int defaultPort)
    {
        string[] serverNames = profiler.GetKeyNames(GetSoftwareSection(software));
        if (serverNames.Length != 0)
        {
            foreach (var sName in serverNames)
            {
                var item = LoadFromRegistry(profiler, software, sName, defaultPort);
                items.Add(item);
            }
        }

        // Favorites are imported only when the old history list has entries; an old favorites list
        // without history is not migrated here.
        if (LoadFromRegistryOld(profiler, items, software, OldServerListType.History, defaultPort))
        {
            LoadFromRegistryOld(profiler, items, software, OldServerListType.Favorite, defaultPort);

            // save and delete at once
            SaveToRegistryAndRemoveOthers(profiler, items, software);
            DeleteFromOldRegistry(profiler, software, OldServerListType.History);
            DeleteFromOldRegistry(profiler, software, OldServerListType.Favorite);
        }

    }

    /// <summary>
    /// Loads a registry entry.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="address">The address (as used in registry, usually in the form "<i>server</i>:<i>port</i>").</param>
    /// <param name="defaultPort">Default port</param>
    /// <returns></returns>
    internal static ServerItemRegistry LoadFromRegistry(IProfiler profiler, qualeliaSoftware software, string address, int defaultPort)
    {
        string section = GetSection(software, address);
        int port = profiler.ReadProfileInt(section, GetPropertyString(Property.Port), defaultPort);
        string location = profiler.ReadProfileString(section, GetPropertyString(Property.Location), string.Empty);
        string description = profiler.ReadProfileString(section, GetPropertyString(Property.Description), string.Empty);
        bool isFavorite = profiler.ReadProfileBool(section, GetPropertyString(Property.IsFavorite), false);
        string lastTime = profiler.ReadProfileString(section, GetPropertyString(Property.LastTime), string.Empty);
        string alias = profiler.ReadProfileString(section, GetPropertyString(Property.Alias), string.Empty);

        // This must run before the constructor call, which parses lastTime.
        FixBug(ref alias, ref lastTime);

        return new ServerItemRegistry(address, port.ToString(), alias, location, description, lastTime, isFavorite);
    }

    /// <summary>
    /// Fixes entries whose "alias" field holds the last connection time.
    /// </summary>
    /// <param name="alias">The "alias" field.</param>
    /// <param name="lastTime">The "last time" field, referenced by reference.</param>
    private static void FixBug(ref string alias, ref string lastTime)
    {
        if (long.TryParse(alias, out long aliasLong))
        {
            if (aliasLong < 0 || (aliasLong >= DateTime.MinValue.Ticks && aliasLong <= DateTime.MaxValue.Ticks))
            {
                lastTime = aliasLong < 0 ? (-1).ToString() : aliasLong.ToString();
                alias = string.Empty;
            }
        }
    }

    /// <summary>
    /// Saves a list of history items to the registry after deleting the existing entries.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="items">The items.</param>
    internal static void SaveToRegistryAndRemoveOthers(IProfiler profiler, List<ServerItemRegistry> items, qualeliaSoftware software)
    {
        // First, delete other entries
        string[] serverNames = profiler.GetKeyNames(GetSoftwareSection(software));
        // Keys with no matching item Server are removed. Matching is exact and case-sensitive.
        for (int i = 0; i < serverNames.Length; i++)
        {
            var address = serverNames[i];
            if (items.Find(x => x.Server == address) == null)
            {
                profiler.Delete(GetSection(software, address));
            }
        }

        // Second, save the new items
        foreach (var item in items)
            item.SaveToRegistry(profiler, software, true);
    }

    /// <summary>
    /// Saves a history entry
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="bSaveLastTime">Whether the last UTC time must be saved as well.</param>
    internal void SaveToRegistry(IProfiler profiler, qualeliaSoftware software, bool bSaveLastTime)
    {
        // The section key is the server string. The port is stored only as a value, so "host" and
        // "host:port" are separate keys.
        string section = GetSection(software, server);
        profiler.WriteProfileInt(section, GetPropertyString(Property.Port), Port);
        profiler.WriteProfileString(section, GetPropertyString(Property.Alias), Alias);
        profiler.WriteProfileString(section, GetPropertyString(Property.Location), Location);
        profiler.WriteProfileString(section, GetPropertyString(Property.Description), Description);
        profiler.WriteProfileBool(section, GetPropertyString(Property.IsFavorite), Favorite);
        // When false, any stored LastTime is left unchanged.
        if (bSaveLastTime)
        {
            profiler.WriteProfileString(section, GetPropertyString(Property.LastTime), LastUTCTime.ToString());
        }
    }

    internal static bool UpdateRegistry(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData SystemMetaData, int port, string lastTime)
    {
        return UpdateRegistryInternal(profiler, software, address, SystemMetaData, port, lastTime);
    }

    internal static bool UpdateRegistry(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData SystemMetaData, int port)
    {
        return UpdateRegistryInternal(profiler, software, address, SystemMetaData, port, null);
    }

    private static bool UpdateRegistryInternal(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData systemMetaData, int port, string lastTime)
    {
        var section = GetSection(software, address);
        // Checked before writing, so the result is true only when this call created the entry.
        bool bAdded = profiler.GetValueNames(section).Length == 0;
        bool bSaveLastTime = lastTime != null;

        // get favorite
        var isFavorite = profiler.ReadProfileBool(section, GetPropertyString(Property.IsFavorite), false);

        // A null lastTime is passed as an empty string, which parses to -1 in memory. It is not
        // written because bSaveLastTime is false.
        var infos = new ServerItemRegistry(address, systemMetaData, port.ToString(), bSaveLastTime ? lastTime : String.Empty, isFavorite);
        infos.SaveToRegistry(profiler, software, bSaveLastTime);

        return bAdded;
    }

    internal static void DeleteFromRegistry(IProfiler profiler, qualeliaSoftware software, string address)
    {
        string section = GetSection(software, address);
        profiler.Delete(section);
    }

    internal void DeleteFromRegistry(IProfiler profiler, qualeliaSoftware software)
    {
        DeleteFromRegistry(profiler, software, server);
    }

    #region Registry NEW
    /// <summary>
    /// Gets the property as string.
    /// </summary>
    /// <param name="t">The property.</param>
    /// <returns>The string.</returns>
    private static string GetPropertyString(Property t)
    {
        switch (t)
        {
            case Property.Server: return "Server";
            case Property.Port: return "Port";
            case Property.Invalid: return "Invalid";
            case Property.LastTime: return "LastTime";
            case Property.Alias: return "Alias";
            case Property.Location: return "Location";
            case Property.Description: return "Description";
            case Property.IsFavorite: return "Favorite";
            // Unknown values give an empty name. Invalid maps to a real name so that
            // DeleteFromOldRegistry removes that value too.
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Gets the section name to use in the profiler.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="address">The address (as used in registry, usually in the form "<i>server</i>:<i>port</i>").</param>
    /// <returns></returns>
    private static string GetSection(qualeliaSoftware software, string address)
    {
        // For example, a PDA server "host:1234" maps to Client\Servers\PDA\host:1234.
        return GetSoftwareSection(software) + @"\" + address;
    }

    /// <summary>
    /// Gets the session name to use in the registry.
    /// </summary>
    /// <param name="software">The software.</param>
    private static string GetSoftwareSection(qualeliaSoftware software)
    {
        // Uses the enum member name, so renaming an enum member moves the stored list.
        return clientSection + @"\Servers\" + Enum.GetName(typeof(qualeliaSoftware), software);
    }

    #endregion


    #region Registry OLD
    /// <summary>
    /// Loads from registry.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="type">Type - favorite; history.</param>
    /// <param name="items">The item list to load to.</param>
    private static bool LoadFromRegistryOld(IProfiler profiler, List<ServerItemRegistry> items, qualeliaSoftware software, OldServerListType type, int defaultPort)
    {
        // An empty or missing server list returns false, which is the signal that no migration is
        // needed.
        string[] addresses = LoadFromRegistryOld(profiler, software, type, Property.Server);
        if (addresses.Length == 0)
            return false;

        // Import is required
        string[] ports = LoadFromRegistryOld(profiler, software, type, Property.Port);
        string[] lastTimes = LoadFromRegistryOld(profiler, software, type, Property.LastTime);
        // These reads have no effect on the result; old alias, location and description are not
        // imported.
        LoadFromRegistryOld(profiler, software, type, Property.Alias);
        LoadFromRegistryOld(profiler, software, type, Property.Location);
        LoadFromRegistryOld(profiler, software, type, Property.Description);


        bool bIsFavorite = type == OldServerListType.Favorite;

        for (int i = 0; i < addresses.Length; i++)
        {
            string address = addresses[i];
            // Never reached, because LoadFromRegistryOld already drops empty entries.
            if (string.IsNullOrEmpty(address))
                continue;
            string port;
            // A missing, non-numeric, zero or negative old port falls back to defaultPort.
            if (i < ports.Length && int.TryParse(ports[i], out int portInt) && portInt > 0)
                port = ports[i];
            else
                port = defaultPort.ToString();

            // Search: Already in list?
            var serverItemRegistry = items.Find(x => x.server == address);
            if (serverItemRegistry != null)
            {
                // Add favorite
                // Do not overwrite anything else!
                if (bIsFavorite)
                    serverItemRegistry.Favorite = true;
                continue;
            }

            // Add
            string lastTime = i < lastTimes.Length ? lastTimes[i] : (-i).ToString();  // unique last times for all registry items

            serverItemRegistry = new ServerItemRegistry(address, port, string.Empty, string.Empty, string.Empty, lastTime, bIsFavorite);
            items.Add(serverItemRegistry);
        }

        return true;
    }


    /// <summary>
    /// Loads one value from registry.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="type">The type.</param>
    /// <param name="prop">The specific value.</param>
    /// <returns></returns>
    private static string[] LoadFromRegistryOld(IProfiler profiler, qualeliaSoftware software, OldServerListType type, Property prop)
    {
        // The old format stores each property as one string joined by a separator, and the
        // property index pairs values across lists.
        var entries = profiler.ReadProfileString(clientSection, GetOldRegistryName(software, type, prop), string.Empty)
          .Split(GetOldSeparator(prop));

        // Empty segments from doubled or trailing separators are removed, which shifts the indices
        // of later values.
        if (entries.Any(string.IsNullOrEmpty))
        {
            var list = entries.ToList();
            list.RemoveAll(string.IsNullOrEmpty);
            entries = list.ToArray();
        }
        return entries;
    }

    /// <summary>
    /// Gets the old separator (Registry storage mistake).
    /// </summary>
    /// <param name="prop">The property.</param>
    private static char GetOldSeparator(Property prop)
    {
        // Addresses, ports and times used ':' while the text fields used tab. This means an old
        // address could not itself contain ':'.
        switch (prop)
        {
            case Property.Server:
            case Property.Port:
            case Property.LastTime:
                return ':';
            default:
                return '\t';
        }
    }

    /// <summary>
    /// Deletes from old registry.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="type">Type - favorite; history.</param>
    private static void DeleteFromOldRegistry(IProfiler profiler, qualeliaSoftware software, OldServerListType type)
    {
        // Every Property value is deleted, including ones that were never written; the profiler
        // must tolerate missing values.
        foreach (Property p in Enum.GetValues(typeof(Property)))
        {
            profiler.DeleteValue(clientSection, GetOldRegistryName(software, type, p));
        }
    }

    /// <summary>
    /// Gets the registry string name.
    /// </summary>
    /// <param name="software">The software.</param>
    /// <param name="type">The type.</param>
    /// <param name="p">The property.</param>
    private static string GetOldRegistryName(qualeliaSoftware software, OldServerListType type, Property p)
    {
        // Special string formats for the server history list
        if (type == OldServerListType.History && p == Property.Server)
        {
            // The old history server lists for HD and PDA used fixed names; all other combinations
            // are composed below.
            if (software == qualeliaSoftware.HD)
                return @"HdServersMRUList";
            if (software == qualeliaSoftware.PDA)
                return @"ServersMRUList";
        }

        string item = @"Servers";

        string property = GetPropertyString(p);

        string groupType = type == OldServerListType.History ? "History" : "Favorites";

        return qualeliaSoftwareNames.GetSoftwareName(software) + "_MRUList_" + groupType + "_" + item + "_" + property;
    }
    #endregion
}

/// <summary>
/// Contains a static list of server history items which is loaded from the registry.
/// </summary>
public class ServerRegistryList
{
    /// <summary>
    /// Only non-favorite entries count toward this cap; favorites are never removed by it.
    /// </summary>
    private const int maxHistoryItems = 10; // but favorites do not count do

    /// <summary>
    /// Gets the items to remove because of maximum history cap.
    /// </summary>
    /// <returns></returns>
    private static List<ServerItemRegistry> GetItemsToRemoveBecauseOfMaxHistory(List<ServerItemRegistry> items)
    {
        // Favorites don't count, but history items do
        int itemsToRemoveCount = items.Count(x => x.Favorite == false) - maxHistoryItems;
        if (itemsToRemoveCount > 0)
        {
            var itemsToRemove = new List<ServerItemRegistry>(items);
            itemsToRemove.RemoveAll(x => x.Favorite);
            // Sorted newest first, so the range at the end holds the oldest items. Items without a
            // known time (-1, or negative import indices) go first.
            itemsToRemove.Sort((x, y) => y.LastUTCTime.CompareTo(x.LastUTCTime));  // reverse
            return itemsToRemove.GetRange(itemsToRemove.Count - itemsToRemoveCount, itemsToRemoveCount);
        }
        return new List<ServerItemRegistry>();
    }

    /// <summary>
    /// Checks the maximum history items and deletes exceeding history items, keeping favorites.
    /// </summary>
    internal static void CheckMaxHistoryItems(IProfiler profiler, qualeliaSoftware software)
    {
        var items = new List<ServerItemRegistry>();
        // A default port of -1 is enough here, because only server names are used to delete
        // entries.
        ServerItemRegistry.LoadFromRegistry(profiler, items, software, -1);
        foreach (var i in GetItemsToRemoveBecauseOfMaxHistory(items))  // Get items to remove now, since "items" is modified
            i.DeleteFromRegistry(profiler, software);

    }

    /// <summary>
    /// Checks the maximum history items and deletes exceeding history items, keeping favorites. Returns a modified list.
    /// </summary>
    internal static void CheckMaxHistoryItems(List<ServerItemRegistry> items)
    {
        foreach (var i in GetItemsToRemoveBecauseOfMaxHistory(items))
            items.Remove(i);

    }

    public static List<ServerItemRegistry> Load(IProfiler profiler, qualeliaSoftware software, int defaultPort)
    {
        var items = new List<ServerItemRegistry>();

        // A null profiler yields an empty list instead of throwing.
        if (profiler == null) // Failsafe
        {
            return items;
        }

        ServerItemRegistry.LoadFromRegistry(profiler, items, software, defaultPort);

        return items;
    }

    public static void Save(IProfiler profiler, qualeliaSoftware software, List<ServerItemRegistry> items)
    {
        // sort
        var itemsCopy = new List<ServerItemRegistry>(items);
        // Items without an address are dropped, because the server string is the registry key.
        itemsCopy.RemoveAll(x => string.IsNullOrEmpty(x.Server));
        itemsCopy.Sort((x, y) => y.LastUTCTime.CompareTo(x.LastUTCTime));

        // delete too much items
        CheckMaxHistoryItems(itemsCopy);

        // save
        ServerItemRegistry.SaveToRegistryAndRemoveOthers(profiler, itemsCopy, software);

    }

    /// <summary>
    /// Updates the registry item. If not in registry, add it.
    /// </summary>
    /// <param name="address">The server address in registry style.</param>
    /// <param name="bUpdateLastConnectionTime">Update the last connection time?</param>
    public static void UpdateRegistry(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData SystemMetaData, int port, bool bUpdateLastConnectionTime)
    {
        // When the time is not updated, null is passed, so the stored LastTime is kept.
        string lastTime = bUpdateLastConnectionTime ? DateTime.UtcNow.Ticks.ToString() : null;
        // The cap is enforced only when the update created a new entry, since only then can the
        // history count grow.
        if (ServerItemRegistry.UpdateRegistry(profiler, software, address, SystemMetaData, port, lastTime))
        {
            CheckMaxHistoryItems(profiler, software);
        }
    }

    /// <summary>
    /// Deletes from registry.
    /// </summary>
    /// <param name="address">The address.</param>
    public static void DeleteFromRegistry(IProfiler profiler, qualeliaSoftware software, string address)
    {
        ServerItemRegistry.DeleteFromRegistry(profiler, software, address);
    }

    public static string GetDisplayName(IProfiler profiler, qualeliaSoftware software, string server)
    {
        // A missing key still returns an item built from defaults, so this shows the address with
        // an empty alias rather than falling back.
        var item = ServerItemRegistry.LoadFromRegistry(profiler, software, server, -1);
        return item != null ? SystemMetaData.GetDisplayName(item.Server, item.Alias) : server;
    }
}

/// <summary>
/// Type of an old server list in the registry.
/// </summary>
internal enum OldServerListType
{
    History,
    Favorite
}

/// <summary>
/// Property of a server entry in the registry.
/// </summary>
internal enum Property
{
    Server,
    Port,
    Invalid,
    LastTime,
    Alias,
    Location,
    Description,
    IsFavorite
}
