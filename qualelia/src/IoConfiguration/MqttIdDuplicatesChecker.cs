/*
 * Keeps a registry of MQTT client IDs per lowercased address, each ID marked as belonging to an
 * archiver or a realtime connection. IsValidId both checks and reserves an ID, GetDefaultClientId
 * builds timestamp IDs until one is accepted, Release frees one ID and Clear frees every ID of one
 * kind. All of them lock on the shared instance around the one dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace qualelia.IoConfiguration
{
    public class MqttIdDuplicatesChecker
    {
        static MqttIdDuplicatesChecker instance = null;

        private MqttIdDuplicatesChecker()
        {
            currentIds = new Dictionary<string, Dictionary<string, bool>>();
        }

        public static MqttIdDuplicatesChecker Instance => instance ?? (instance = new MqttIdDuplicatesChecker());

        /// <summary>
        /// Get a default ID from the current Timestamp.
        /// </summary>
        /// <param name="isArchiver">Whether its for an archiver or a realtime connection.</param>
        public string GetDefaultClientId(string Ip, bool isArchiver)
        {
            DateTime time = DateTime.Now;
            string clientId;
            lock (this)
            {
                do
                {
                    // When the sanitized ID for this second is already taken, the loop tries the
                    // next second, so the returned ID is already reserved for this address.
                    clientId = CMqttConnectorSettings.SanitizeId((isArchiver ? "qualeliaPDAMQTTstore" : "qualeliaPDAMQTT") + time.ToString("yyMMddhhmmss"));
                    time = time.AddSeconds(1);
                } while (!IsValidId(Ip, clientId, isArchiver));
            }
            return clientId;
        }

        public bool IsValidId(string Ip, string ClientId, bool isArchiver)
        {
            lock (this)
            {
                Dictionary<string, bool> idList;
                // Lowercasing makes addresses that differ only in case share one ID list, which is
                // created on first use.
                if (!currentIds.TryGetValue(Ip.ToLower(), out idList))
                {
                    // doesn't exist yet
                    idList = new Dictionary<string, bool>();
                    currentIds.Add(Ip.ToLower(), idList);
                }
                if (idList.ContainsKey(ClientId))
                    return false;
                // A successful check also reserves the ID, so a caller that only tests a candidate
                // has to call Release to free it again.
                idList.Add(ClientId, isArchiver);
            }
            return true;
        }

        /// <summary>
        /// Frees one id of this address, e.g. a default id that a loaded one replaces.
        /// </summary>
        public void Release(string Ip, string ClientId)
        {
            lock (this)
            {
                Dictionary<string, bool> idList;
                // A null ID or an address that has no list does nothing.
                if (ClientId != null && currentIds.TryGetValue(Ip.ToLower(), out idList))
                    idList.Remove(ClientId);
            }
        }

        public void Clear(bool isArchiver)
        {
            lock (this)
            {
                foreach (var dict in currentIds.Values)
                {
                    // collect keys that need to be removed
                    List<string> removeKeys = new List<string>();
                    foreach (var item in dict)
                    {
                        if (item.Value == isArchiver)
                            removeKeys.Add(item.Key);
                    }
                    foreach (string key in removeKeys)
                        dict.Remove(key);
                }
            }
        }

        /// <summary>
        /// Outer key is the lowercased address, inner key the client ID, and the value is true for
        /// archiver IDs.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, bool>> currentIds;
    }
}
