/*
 * Wraps Windows networking queries and changes in static helpers that report failure through bool
 * results, sentinel values or enum codes rather than by throwing. Adapters are found through WMI
 * (Win32_NetworkAdapter and its configuration class), through NetworkInterface enumeration, or
 * through the Tcpip interface keys in the registry. They are identified by description, WMI
 * interface index or adapter GUID, and uint.MaxValue stands for "no interface" wherever an index
 * is returned or accepted. GetConnectionID and GetInterfaceGUID turn a description into the index
 * and GUID that the other methods take. ARP and interface-metric calls go straight to iphlpapi
 * through structs whose layout mirrors the native rows, while the subnet helpers mask IPv4
 * addresses held as big-endian uints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Management;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace qualelia.Utility
{
	public static class Network
	{
		/// <summary>
		/// Result of GetConnectionID. NoEntries covers three cases: no matching adapter, a match
		/// with no connection name, and a match with no interface index. Exception is returned
		/// whenever the WMI path does not reach one of the other results.
		/// </summary>
		public enum ConnIDResult
		{
			OK,
			Exception,
			MultipleEntries,
			NoEntries,
		}

		/// <summary>
		/// Native lookup of the interface used to reach a destination. It shares its name with the
		/// managed GetBestInterface overloads further down, which differ only in parameter types.
		/// </summary>
		[DllImport("iphlpapi.dll", SetLastError = true)]
		static extern int GetBestInterface(UInt32 dwDestAddr, out UInt32 pdwBestIfIndex);

		// https://docs.microsoft.com/en-us/windows/desktop/api/frnipattr/ns-frnipattr-mib_ipnetrow_lh
		[StructLayout(LayoutKind.Sequential)]
		internal struct MIB_IPNETROW_LH
		{
			/// <summary>
			/// The fields must keep this order and width, because the struct is marshaled
			/// sequentially and passed by reference to the ARP entry functions. dwIndex names the
			/// interface that owns the entry.
			/// </summary>
			public uint dwIndex;
			public uint dwPhysAddrLen;
			/// <summary>
			/// The MAC buffer is marshaled inline as exactly 8 bytes, so every instance must be
			/// given an 8-element array. dwPhysAddrLen says how many of those bytes are in use.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] bPhysAddr;
			public uint dwAddr;  // IP Address
			public uint dwType;  // (4 static, 3 dynamic)
		}

		// https://stackoverflow.com/a/21327975
		[DllImport("iphlpapi.dll", SetLastError = true)]
		internal static extern int DeleteIpNetEntry([MarshalAs(UnmanagedType.Struct)] ref MIB_IPNETROW_LH context);

		// https://stackoverflow.com/a/21327975
		[DllImport("iphlpapi.dll", SetLastError = true)]
		internal static extern int CreateIpNetEntry([MarshalAs(UnmanagedType.Struct)] ref MIB_IPNETROW_LH context);

		// https://stackoverflow.com/a/21327975
		[DllImport("iphlpapi.dll", SetLastError = true)]
		internal static extern int SetIpNetEntry([MarshalAs(UnmanagedType.Struct)] ref MIB_IPNETROW_LH context);

		// https://docs.microsoft.com/en-us/windows/win32/api/iphlpapi/ns-iphlpapi-mib_ipforwardrow
		public enum ForwardProtocol
		{
			/// <summary>
			/// These values are the native protocol codes and must not be renumbered. The NT_
			/// entries sit in the platform range above 10000.
			/// </summary>
			Other = 1,
			Local = 2,
			NetMGMT = 3,
			ICMP = 4,
			EGP = 5,
			GGP = 6,
			Hello = 7,
			RIP = 8,
			IS_IS = 9,
			ES_IS = 10,
			CISCO = 11,
			BBN = 12,
			OSPF = 13,
			BGP = 14,

			NT_AUTOSTATIC = 10002,
			NT_STATIC = 10006,
			NT_STATIC_NON_DOD = 10007
		}

		// https://docs.microsoft.com/en-us/windows/win32/api/iphlpapi/ns-iphlpapi-mib_ipforwardrow
		public enum ForwardType
		{
			Other = 1,
			Invalid = 2,
			Direct = 3,
			Indirect = 4
		}

		// https://docs.microsoft.com/en-us/windows/win32/api/iphlpapi/ns-iphlpapi-mib_ipforwardrow
		[StructLayout(LayoutKind.Sequential)]
		public struct MIB_IPFORWARDROW
		{
			/// <summary>
			/// Field order and widths mirror the native route row so the struct can be passed by
			/// reference. Destination, mask and next hop hold raw IPv4 values as the native row
			/// stores them.
			/// </summary>
			public UInt32 dwForwardDest;
			public UInt32 dwForwardMask;
			public Int32 dwForwardPolicy;
			public UInt32 dwForwardNextHop;
			public Int32 dwForwardIfIndex;
			public ForwardType dwForwardType;
			public ForwardProtocol dwForwardProto;
			public Int32 dwForwardAge;
			public Int32 dwForwardNextHopAS;
			public Int32 dwForwardMetric1;
			public Int32 dwForwardMetric2;
			public Int32 dwForwardMetric3;
			public Int32 dwForwardMetric4;
			public Int32 dwForwardMetric5;
		}

		/// <summary>
		/// Each route function returns zero on success, otherwise a Win32 error code.
		/// </summary>
		[DllImport("Iphlpapi.dll", SetLastError = true)]
		public static extern int CreateIpForwardEntry(ref MIB_IPFORWARDROW pRoute);

		[DllImport("Iphlpapi.dll", SetLastError = true)]
		public static extern int DeleteIpForwardEntry(ref MIB_IPFORWARDROW pRoute);

		[DllImport("Iphlpapi.dll", SetLastError = true)]
		public static extern int SetIpForwardEntry(ref MIB_IPFORWARDROW pRoute);

		[DllImport("Iphlpapi.dll", SetLastError = true)]
		public static extern int GetBestRoute(UInt32 dwDestAddr, UInt32 dwSourceAddr, ref MIB_IPFORWARDROW pBestRoute);


		// https://docs.microsoft.com/en-us/windows/win32/api/netioapi/ns-netioapi-mib_ipinterface_row
		[StructLayout(LayoutKind.Sequential)]
		private struct MIB_IPINTERFACE_ROW
		{
			/// <summary>
			/// Layout mirrors the native interface row field for field. Family and InterfaceIndex
			/// are the inputs that GetInterfaceMetric fills before the call.
			/// </summary>
			public UInt16 Family;
			public UInt64 InterfaceLuid;
			public UInt32 InterfaceIndex;
			public UInt32 MaxReassemblySize;
			public UInt64 InterfaceIdentifier;
			public UInt32 MinRouterAdvertisementInterval;
			public UInt32 MaxRouterAdvertisementInterval;
			/// <summary>
			/// U1 keeps each Boolean one byte wide, as in the native row, instead of the four-byte
			/// default. With the default, every later offset, including Metric, would be misread.
			/// </summary>
			[MarshalAs(UnmanagedType.U1)]
			public Boolean AdvertisingEnabled;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean ForwardingEnabled;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean WeakHostSend;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean WeakHostReceive;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean UseAutomaticMetric;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean UseNeighborUnreachabilityDetection;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean ManagedAddressConfigurationSupported;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean OtherStatefulConfigurationSupported;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean AdvertiseDefaultRoute;
			public Int32 RouterDiscoveryBehavior;
			public UInt32 DadTransmits;
			public UInt32 BaseReachableTime;
			public UInt32 RetransmitTime;
			public UInt32 PathMtuDiscoveryTimeout;
			public Int32 LinkLocalAddressBehavior;
			public UInt32 LinkLocalAddressTimeout;
			/// <summary>
			/// The zone index array is marshaled inline with exactly 16 entries to match the native
			/// size.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public uint[] ZoneIndices;
			public UInt32 SitePrefixLength;
			public UInt32 Metric;
			public UInt32 NlMtu;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean Connected;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean SupportsWakeUpPatterns;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean SupportsNeighborDiscovery;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean SupportsRouterDiscovery;
			public UInt32 ReachableTime;
			public Byte TransmitOffload;
			public Byte ReceiveOffload;
			[MarshalAs(UnmanagedType.U1)]
			public Boolean DisableDefaultRoutes;
		}

		// https://docs.microsoft.com/en-us/windows/win32/api/netioapi/nf-netioapi-getipinterfaceentry
		[DllImport("Iphlpapi.dll", SetLastError = true)]
		private static extern int GetIpInterfaceEntry(ref MIB_IPINTERFACE_ROW Row);


		public static bool TryParseMAC(string input, out PhysicalAddress macAddress)
		{
			macAddress = null;
			// https://stackoverflow.com/a/78843
			try
			{
				// Colons become hyphens because PhysicalAddress.Parse takes hyphen-separated
				// groups, so 00:1A:2B:3C:4D:5E is parsed as 00-1A-2B-3C-4D-5E. A null or malformed
				// input throws, and the catch turns that into false with macAddress still null.
				macAddress = PhysicalAddress.Parse(input.Replace(':', '-'));
				return true;
			}
			catch
			{ }
			return false;
		}

		public static string MACToString(PhysicalAddress macAddress)
		{
			return MACToString(macAddress?.GetAddressBytes());
		}

		public static string MACToString(byte[] macBytes)
		{
			// Only six-byte addresses are formatted; null or any other length gives an empty
			// string. The output is upper-case hex joined by colons, a form TryParseMAC accepts.
			if (macBytes == null || macBytes.Length != 6) return string.Empty;
			return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}",
				macBytes[0], macBytes[1], macBytes[2], macBytes[3], macBytes[4], macBytes[5]);
		}


		// https://superuser.com/a/1005669
		public static bool IsValidHostname(string hostname)
		{
			// Matches a single label only: 1 to 63 letters, digits or hyphens, not made only of
			// digits, and neither starting nor ending with a hyphen. A dotted name such as
			// host.example fails because the dot is outside the character class.
			Regex rx = new Regex("^(?![0-9]+$)(?!.*-$)(?!-)[a-zA-Z0-9-]{1,63}$");
			return rx.IsMatch(hostname);
		}

		public static bool CheckIfLocalHost(string address)
		{
			try
			{
				// An IP literal counts as local if it is loopback or equals any address in the
				// resolver's list for this host. A non-IP string is compared by name instead. Any
				// exception, for example from DNS, yields false.
				if (IPAddress.TryParse(address, out var ip))
				{
					if (IPAddress.IsLoopback(ip)) return true;

					var hosts = Dns.GetHostAddresses("");
					for (int i = 0; i < hosts.Length; i++)
						if (ip.Equals(hosts[i])) return true;
				}
				else
				{
					// Both name comparisons ignore case, so LOCALHOST or the machine name in any
					// casing matches.
					if (string.Compare(address, "localhost", true) == 0) return true;
					if (string.Compare(address, Environment.MachineName, true) == 0) return true;
				}
			}
			catch (Exception ) {  }
			return false;
		}

		private static string EscapeWqlString(string value)
		{
			// Backslashes must be doubled before quotes are escaped. Otherwise the backslash added
			// in front of each quote would itself be doubled, and a"b would become a\\"b instead
			// of a\"b. Null passes through as null.
			return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		public static uint GetInterfaceIndexByDescription(string description)
		{
			try
			{
				using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_NetworkAdapter WHERE Description=\"{EscapeWqlString(description)}\""))
				{
					using (var searchData = searcher.Get())
					{
						// Zero matches and several matches both give uint.MaxValue, so a duplicate
						// description never returns an arbitrary adapter's index.
						if (searchData == null || searchData.Count != 1) return uint.MaxValue;
						foreach (var queryObj in searchData)
						{
							return (uint)((ManagementObject)queryObj)["InterfaceIndex"];
						}
					}
				}
			}
			catch (Exception ) {  }
			return uint.MaxValue;
		}

		public static ConnIDResult GetConnectionID(string description, out string netConnectionID, out uint itfIndex)
		{
			netConnectionID = null;
			itfIndex = uint.MaxValue;
			try
			{
				using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_NetworkAdapter WHERE Description=\"{EscapeWqlString(description)}\""))
				{
					using (var searchData = searcher.Get())
					{
						// The out values are reset on every exit path, so callers can rely on null
						// and uint.MaxValue whenever the result is not OK.
						if (searchData == null || searchData.Count == 0)
						{
							netConnectionID = null;
							itfIndex = uint.MaxValue;
							return ConnIDResult.NoEntries;

						}
						else if (searchData.Count == 1)
						{
							foreach (var queryObj in searchData)
							{
								netConnectionID = (string)((ManagementObject)queryObj)["NetConnectionID"];
								// A single adapter match is still rejected when it has no
								// connection name or no usable index, for example a hidden adapter
								// with NetConnectionID unset.
								if (string.IsNullOrEmpty(netConnectionID)) return ConnIDResult.NoEntries;
								itfIndex = (uint)((ManagementObject)queryObj)["InterfaceIndex"];
								if (itfIndex == uint.MaxValue) return ConnIDResult.NoEntries;
								return ConnIDResult.OK;
							}
						}
						else if (searchData.Count > 1)
						{
							netConnectionID = null;
							itfIndex = uint.MaxValue;
							return ConnIDResult.MultipleEntries;
						}
					}
				}
			}
			catch (Exception ) { }
			// Reached when the query throws, and also if the loop ends without returning.
			netConnectionID = null;
			itfIndex = uint.MaxValue;
			return ConnIDResult.Exception;
		}


		public static bool SetConnectionID(uint itfIndex, string newName)
		{
			// https://stackoverflow.com/questions/26503278/how-to-rename-local-area-connection
			try
			{
				// obtain ManagementObject from original one:
				using (var searcher = new ManagementObjectSearcher(new SelectQuery("Win32_NetworkAdapter", $"InterfaceIndex={itfIndex}")))
				{
					using (var searchData = searcher.Get())
					{
						// Only an unambiguous single match is renamed; zero or several matches
						// give false without touching anything.
						if (searchData.Count == 1)
						{
							foreach (var queryObj in searchData)
							{
								PutOptions putOptions = new PutOptions();
								// UpdateOnly makes Put modify the existing adapter instance and
								// never create a new one.
								putOptions.Type = PutType.UpdateOnly;
								((ManagementObject)queryObj)["NetConnectionID"] = newName;
								((ManagementObject)queryObj).Put(putOptions);
								return true;
							}
						}
						return false;
					}
				}

			}
			catch { }
			return false;
		}

		public static bool GetInterfaceGUIDFromPNPId(string pnpDevId, out string itfGUID)
		{
			itfGUID = null;
			try
			{
				// The device id is escaped inline the same way EscapeWqlString does, because PnP
				// ids contain backslashes. A null id throws inside the try and ends as false.
				using (var searcher = new ManagementObjectSearcher("SELECT GUID FROM Win32_NetworkAdapter WHERE PNPDeviceId=\"" + pnpDevId.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""))
				{
					using (var searchData = searcher.Get())
					{
						if (searchData == null) return false;
						if (searchData.Count != 1) return false;
						foreach (var queryObj in searchData)
						{
							itfGUID = (string)((ManagementObject)queryObj)["GUID"];
							return true;
						}
					}
				}
			}
			catch (Exception ) {  }
			return false;
		}

		public static bool GetInterfaceGUID(string itfName, out string itfGUID, out PhysicalAddress mac)
		{
			itfGUID = null;
			mac = null;
			NetworkInterface[] itfs;
			try
			{
				itfs = NetworkInterface.GetAllNetworkInterfaces();
			}
			catch { return false; }
			if (itfs == null) return false;
			foreach (var itf in itfs)
			{
				// Exact description matches, ignoring case, win over prefix matches, and only the
				// exact case also returns the MAC.
				if (string.Compare(itf.Description, itfName, true) == 0)
				{
					itfGUID = itf.Id;
					mac = itf.GetPhysicalAddress();
					return true;
				}
			}
			// Fallback: the first adapter whose description starts with the name. mac stays null
			// on this path, so callers must not assume a MAC whenever the result is true.
			foreach (var itf in itfs)
			{
				if (itf.Description.StartsWith(itfName, StringComparison.InvariantCultureIgnoreCase))
				{
					itfGUID = itf.Id;
					return true;
				}
			}
			return false;
		}

		public static bool SetActualIpAddress_Registry(string id, IPInformation ipInfo)
		{
			// Both the static address and the mask must be present even when DHCP is enabled,
			// because all three values are always written.
			if (string.IsNullOrEmpty(id)) return false;
			if (ipInfo?.IPAddress == null || ipInfo.SubnetMask == null) return false;
			try
			{
				using (RegistryKey interfacesKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\Tcpip\Parameters\Interfaces", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.SetValue))
				{
					if (interfacesKey == null) return false;
					using (RegistryKey interfaceKey = interfacesKey.OpenSubKey(id, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.SetValue))
					{
						if (interfaceKey == null) return false;
						// The adapter's key is named by its GUID under the Tcpip interfaces key.
						// EnableDHCP is a DWORD 1 or 0.
						interfaceKey.SetValue("EnableDHCP", ipInfo.DHCPEnabled ? 1 : 0, RegistryValueKind.DWord);
						// Address and mask are stored as one-element multi-strings, the value kind
						// ReadIpAddressValue reads back through its MultiString case.
						interfaceKey.SetValue("IPAddress", new string[] { ipInfo.IPAddress.ToString() }, RegistryValueKind.MultiString);
						interfaceKey.SetValue("SubnetMask", new string[] { ipInfo.SubnetMask.ToString() }, RegistryValueKind.MultiString);
						return true;
					}
				}
			}
			catch (Exception ) { }
			return false;
		}

		public static bool SetActualIpAddress_WMI(uint itfIndex, IPInformation ipInfo)
		{
			// uint.MaxValue is the "no interface" sentinel returned by
			// GetInterfaceIndexByDescription and GetConnectionID.
			if (itfIndex == uint.MaxValue) return false;
			if (ipInfo?.IPAddress == null || ipInfo.SubnetMask == null) return false;
			try
			{
				// Only the first configuration returned is acted on; each branch returns from
				// inside the loop. No match gives false.
				using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_NetworkAdapterConfiguration WHERE InterfaceIndex=\"{itfIndex}\""))
				{
					using (var searchData = searcher.Get())
					{
						foreach (var queryObj in searchData)
						{
							if (ipInfo.DHCPEnabled)
							{
								// EnableDHCP takes no parameters, and its uint return value is
								// zero on success.
								return (uint)(((ManagementObject)queryObj).InvokeMethod("EnableDHCP", null)) == 0;
							}
							else
							{
								using (var parameters = ((ManagementObject)queryObj).GetMethodParameters("EnableStatic"))
								{
									parameters["IPAddress"] = new string[] { ipInfo.IPAddress.ToString() };
									parameters["SubnetMask"] = new string[] { ipInfo.SubnetMask.ToString() };
									var options = ((ManagementObject)queryObj).InvokeMethod("EnableStatic", parameters, null);

									// A null out-parameter object from EnableStatic counts as
									// failure. Otherwise ReturnValue zero means success.
									if (options != null)
									{
										return (uint)options.GetPropertyValue("ReturnValue") == 0;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ) {  }
			return false;
		}

		public static bool GetActualIpAddress_Registry(string id, out string ipAddress)
		{
			ipAddress = null;
			if (string.IsNullOrEmpty(id)) return false;
			try
			{
				// The key is opened with write rights although only reads follow, so the call
				// needs the same access as the setter.
				using (RegistryKey interfaceKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + id, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.QueryValues | System.Security.AccessControl.RegistryRights.SetValue))
				{
					if (interfaceKey == null) return false;
					// A static IPAddress value takes precedence, and DhcpIPAddress is tried only
					// when that value is missing or unreadable.
					if (ReadIpAddressValue(interfaceKey, "IPAddress", out ipAddress)) return true;
					if (ReadIpAddressValue(interfaceKey, "DhcpIPAddress", out ipAddress)) return true;
				}
			}
			catch { }
			return false;
		}

		static bool ReadIpAddressValue(RegistryKey parentKey, string valueName, out string ipAddress)
		{
			ipAddress = null;
			if (parentKey == null || string.IsNullOrEmpty(valueName)) return false;
			try
			{
				// GetValueKind throws for a missing value, which the catch turns into false so the
				// caller can fall back to the next name.
				RegistryValueKind kind = parentKey.GetValueKind(valueName);
				object val = parentKey.GetValue(valueName, null);
				switch (kind)
				{
					case RegistryValueKind.ExpandString:
					case RegistryValueKind.String:
						// String values are reparsed and reformatted, so the caller always gets
						// the normalized text form of the address.
						if (IPAddress.TryParse((string)val, out var adr))
						{
							ipAddress = adr.ToString();
							return true;
						}
						break;
					// Binary data is taken as raw address bytes. Any length other than 4 or 16
					// makes the IPAddress constructor throw, which ends as false.
					case RegistryValueKind.Binary:
						var byteArray = (byte[]) val;
						var bytewiseIp = new IPAddress(byteArray);
						ipAddress = bytewiseIp.ToString();
						return true;
					case RegistryValueKind.MultiString:
						var arr = (string[])val;
						// Only the first entry of a multi-string is used, matching the one-element
						// arrays written by SetActualIpAddress_Registry.
						if (arr.Length > 0 && IPAddress.TryParse(arr[0], out adr))
						{
							ipAddress = adr.ToString();
							return true;
						}
						break;
				}
			}
			catch
			{  }
			return false;
		}

		public static bool IsIpAddressInUse(IPInformation ipInfo)
		{
			// Passing null as the current address counts every local IPv4 address as a conflict,
			// including one already on the adapter being configured.
			IPAddress nextFreeIp = CheckIpAddressUnique(null, ipInfo.IPAddress, ipInfo.SubnetMask);
			// A null result means no free address was found or the lookup failed, and that reports
			// "not in use". Any shifted address means the proposed one collides.
			return nextFreeIp != null && !nextFreeIp.Equals(ipInfo.IPAddress);
		}

		public static bool GetBestInterface(string address, out IPAddress localIp, out IPAddress remoteIp)
		{
			localIp = null;
			remoteIp = null;
			if (string.IsNullOrEmpty(address) || address == IPAddress.Any.ToString()) return false;
			try
			{
				// Connecting a UDP socket sends nothing but makes the OS pick a route and bind a
				// local endpoint. The local address is therefore the source address used toward
				// that destination; port 1 only satisfies the constructor. Host names are resolved
				// first.
				UdpClient u = new UdpClient(address, 1);
				localIp = ((IPEndPoint)u.Client.LocalEndPoint)?.Address;
				remoteIp = ((IPEndPoint)u.Client.RemoteEndPoint)?.Address;
				return true;
			}
			catch { }
			return false;
		}

		public static bool GetBestInterface(string hostname, out string adapterId)
		{
			adapterId = null;
			if (string.IsNullOrEmpty(hostname) || hostname == IPAddress.Any.ToString()) return false;
			try
			{
				// Same routing probe as the overload above. The chosen local address is then
				// matched against every adapter's unicast addresses to find the owning adapter.
				UdpClient u = new UdpClient(hostname, 1);
				var localIp = ((IPEndPoint)u.Client.LocalEndPoint)?.Address;
				if (localIp == null) return false;
				var allItfs = NetworkInterface.GetAllNetworkInterfaces();
				// The first adapter holding the address wins. If none holds it, for example
				// because it disappeared meanwhile, the result is false.
				foreach (var itf in allItfs)
				{
					var itfProps = itf.GetIPProperties();
					if (itfProps == null) continue;
					foreach (var addr in itfProps.UnicastAddresses)
					{
						if (addr.Address.Equals(localIp))
						{
							adapterId = itf.Id;
							return true;
						}
					}
				}
			}
			catch { }
			return false;
		}

		public static IPAddress CheckIpAddressUnique(IPAddress currentIp, IPAddress proposedIp, IPAddress subnetMask)
		{
			// see https://stackoverflow.com/q/72725012
			if (proposedIp == null || subnetMask == null) return null;

			// Holds every local IPv4 address with its mask, except currentIp. Excluding currentIp
			// lets an adapter keep its own address without it counting as a collision.
			var ips = new List<Tuple<IPAddress, IPAddress>>();
			NetworkInterface[] itfs;
			try
			{
				itfs = NetworkInterface.GetAllNetworkInterfaces();
			}
			catch (Exception ) { return null; }
			if (itfs == null) return null;
			foreach (var itf in itfs)
			{
				IPInterfaceProperties props;
				try
				{
					props = itf.GetIPProperties();
				}
				catch (Exception ) { return null; }
				if (props == null) return null;
				UnicastIPAddressInformationCollection uipac = props.UnicastAddresses;
				if (uipac == null) return null;
				foreach (var address in uipac)
				{
					if (address == null) continue;
					var ip = address.Address;
					if (ip == null || ip.AddressFamily != AddressFamily.InterNetwork) continue;
					if (currentIp == null || !currentIp.Equals(ip))
					{
						ips.Add(new Tuple<IPAddress, IPAddress>(ip, address.IPv4Mask));
					}
				}
			}
			var ip_as_in32 = ConvertIpToUInt32(proposedIp);
			var subnetMask_as_in32 = ConvertIpToUInt32(subnetMask);
			bool done = true;
			for (int attempt = 0; attempt < 512; attempt++)
			{
				done = false;
				foreach (var pair in ips)
				{
					var pairIp_as_in32 = ConvertIpToUInt32(pair.Item1);
					var pairMask_as_in32 = ConvertIpToUInt32(pair.Item2);

					var mask = Math.Min(subnetMask_as_in32, pairMask_as_in32);
					if ((pairIp_as_in32 & mask) == (ip_as_in32 & mask))
					{
						int i = 0;
						// i becomes the lowest set bit of the mask, which is the unit of the
						// network part: 8 for /24, 16 for /16.
						for (; i < 32; i++) if ((mask >> i & 1U) != 0U) break;
						ip_as_in32 = (ip_as_in32 & mask) + (1U << i) | (ip_as_in32 & ~mask);
						done = true;
						break;
					}

				}
				// A pass with no collision ends the search with the current candidate.
				if (!done) break;
			}
			// If all 512 attempts still collided, no candidate is returned. With no local
			// addresses, the proposed address comes back unchanged.
			if (done) return null;
			// The byte swap puts the first octet in the low byte, where the IPAddress(long)
			// constructor reads it.
			return new IPAddress(HostToNetworkLong(ip_as_in32));
		}

		private static uint ConvertIpToUInt32(IPAddress ipAddr)
		{
			// Null and non-IPv4 addresses both map to 0. This value also acts as an all-zero mask.
			if (ipAddr == null) return 0;
			var bytes = ipAddr.GetAddressBytes();
			if (bytes == null || bytes.Length != 4) return 0;
			return (uint)(bytes[3] | (bytes[2] << 8) | (bytes[1] << 16) | (bytes[0] << 24));
		}

		private static uint HostToNetworkLong(uint src)
		{
			// Reverses the four bytes: 0xC0A8010A becomes 0x0A01A8C0.
			return (src & 0x000000FF) << 24 | ((src & 0x0000FF00) << 8) | ((src & 0x00FF0000) >> 8) | ((src & 0xFF000000) >> 24);
		}

		public static bool GetMAC(string adapterId, out PhysicalAddress macAddress)
		{
			macAddress = null;
			if (string.IsNullOrEmpty(adapterId)) return false;
			try
			{
				// Everything before the first '{' is dropped, so an id with a device-path prefix
				// reduces to the braced GUID. The comparison with NetworkInterface.Id that follows
				// is exact and case-sensitive.
				int indexOfCurly = adapterId.IndexOf('{');
				if (indexOfCurly == -1) return false;
				adapterId = adapterId.Substring(indexOfCurly);
				var allItfs = NetworkInterface.GetAllNetworkInterfaces();
				foreach (var itf in allItfs)
				{
					if (itf.Id != adapterId) continue;
					macAddress = itf.GetPhysicalAddress();
					return true;
				}
			}
			catch { }
			return false;
		}

		/// <summary>
		/// Get the network address for a specific IP adress on the subnet, indicated by the subnet mask
		/// See https://stackoverflow.com/a/53420751
		/// </summary>
		/// <param name="address"></param>
		/// <param name="subnetMask"></param>
		/// <returns></returns>
		public static IPAddress GetNetworkAddress(IPAddress address, IPAddress subnetMask)
		{
			// Null arguments throw here and are not caught; mixing an IPv4 address with an IPv6
			// mask throws ArgumentException.
			byte[] ipAdressBytes = address.GetAddressBytes();
			byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

			if (ipAdressBytes.Length != subnetMaskBytes.Length)
				throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

			byte[] broadcastAddress = new byte[ipAdressBytes.Length];
			for (int i = 0; i < broadcastAddress.Length; i++)
			{
				broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
			}
			return new IPAddress(broadcastAddress);
		}

		public static bool IsInSameSubnet(IPAddress address2, IPAddress address, IPAddress subnetMask)
		{
			// see https://stackoverflow.com/a/17152198
			IPAddress network1 = GetNetworkAddress(address, subnetMask);
			IPAddress network2 = GetNetworkAddress(address2, subnetMask);

			return network1.Equals(network2);
		}

		public static bool RemoveARPEntry(IPAddress ipAddress, out string errorMsg)
		{
			errorMsg = "";
			try
			{
				using (var searcher = new ManagementObjectSearcher("SELECT InterfaceIndex FROM Win32_NetworkAdapter"))
				{
					using (var searchData = searcher.Get())
					{
						// The entry is deleted on every adapter WMI lists, since the interface
						// that holds it is not known in advance.
						if (searchData == null) return true;
						foreach (var queryObj in searchData)
						{
							uint index = (uint)((ManagementObject)queryObj)["InterfaceIndex"];
							if (index != uint.MaxValue)
							{
								int result = RemoveARPEntry(index, ipAddress);
								// A failure on one interface does not stop the loop, and each
								// failure overwrites the previous message. The method always
								// returns true, so callers must inspect errorMsg.
								if (result != 0) errorMsg = "Error removing ARP entry; error code " + result.ToString("X8");
							}
						}
					}
				}

			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
			}

			return true;
		}

		// https://stackoverflow.com/a/21327975
		public static int RemoveARPEntry(uint itfIndex, IPAddress ipAddress)
		{
			MIB_IPNETROW_LH entry;
			entry.dwIndex = itfIndex;
			// Deletion needs only the interface index and IP. The MAC length is zero, but the
			// buffer still has to be 8 bytes for marshaling.
			entry.dwPhysAddrLen = (uint)0;
			entry.bPhysAddr = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
			// BitConverter reads the octets in memory order, so dwAddr keeps the address bytes in
			// network order as the native row stores them.
			entry.dwAddr = BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);
			entry.dwType = (uint)0;
			return DeleteIpNetEntry(ref entry);
		}

		// https://stackoverflow.com/a/21327975
		public static bool AddARPEntry(uint itfIndex, PhysicalAddress mac, IPAddress ipAddress, out string errorMsg)
		{
			errorMsg = "";
			byte[] macBytes = mac.GetAddressBytes();
			// Addresses up to 8 bytes fit the fixed buffer; shorter ones are zero-padded and
			// dwPhysAddrLen records the real length.
			if (macBytes.Length > 8)
			{
				errorMsg = "MAC address length is greater than 8 bytes";
				return false;
			}

			MIB_IPNETROW_LH entry = new MIB_IPNETROW_LH();
			entry.dwIndex = itfIndex;
			entry.dwPhysAddrLen = (uint)macBytes.Length;
			entry.bPhysAddr = new byte[8];
			Array.Copy(macBytes, entry.bPhysAddr, macBytes.Length);

			entry.dwAddr = BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);
			entry.dwType = (uint)4; // static
			int result = CreateIpNetEntry(ref entry);
			// An existing entry for the same interface and IP is overwritten by SetIpNetEntry, so
			// adding is idempotent.
			if (result == 5010) // ERROR_OBJECT_ALREADY_EXISTS
			{
				result = SetIpNetEntry(ref entry);
			}
			// The Win32 code is formatted as eight hex digits; the result of the update attempt
			// replaces the create result when both ran.
			if (result != 0) errorMsg = "Error code " + result.ToString("X8");
			return result == 0;
		}

		// https://stackoverflow.com/a/1256474
		// https://docs.microsoft.com/en-gb/windows/win32/api/netioapi/nf-netioapi-getipinterfaceentry
		public static bool GetInterfaceMetric(uint itfIndex, out int metric)
		{
			var row = new MIB_IPINTERFACE_ROW();
			// The native lookup keys on family plus interface index; the other fields are filled
			// by the call.
			row.Family = 2; // IPv4
			row.InterfaceIndex = itfIndex;
			int error = GetIpInterfaceEntry(ref row);
			if (error != 0)
			{
				metric = 0;
				return false;
			}
			// The metric is the value currently in effect, whether set automatically or manually.
			metric = (int) row.Metric;
			return true;
		}
	}
}
