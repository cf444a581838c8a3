using System;
using System.Linq;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.Utility;

namespace cytaRio.Shared
{
    /// <summary>
    /// Unique ids: description
    /// [m:id:s]					== normal signal
    /// {t:section_name}			== Techno string signal
    /// {c:[m:id:s]}				== Special camera signal
    /// </summary>
    public static class PdaId
    {
        /// <summary>
        /// Creates the unique string from the given signal.
        /// Do not use this to create id of module signals!!!
        /// </summary>
        public static string CreateId(CSignal signal)
        {
            // Camera is tested before text, so a camera signal that is also text still gets the
            // {c:...} form.
            if (signal is CCameraSignal)
            {
                return CreateCameraId(signal.Id.ToString());
            }
            else if (signal.IsText)
            {
                return CreateTextId(signal.Id.ToString());
            }
            else
            {
                // A normal signal id is used as is; only camera and text ids get a brace prefix.
                return signal.Id.ToString();
            }
        }

        /// <summary>
        /// Parses the signal id.
        /// </summary>
        public static bool ParseSignalId(string id, out SignalId signalId)
        {
            // Camera and text prefixes are stripped first, so "{c:[m:100]:1}" parses the same as
            // "[m:100]:1".
            id = RemovePrefixFromSignalId(id);
            bool ok;
            SignalId sigId = SignalId.Parse(id, out ok);
            signalId = sigId;
            return ok;
        }

        /// <summary>
        /// Removes the prefix from given id: {c:[m:100]:s} => [m:100]:s
        /// If there is no prefix, the given id is returned.
        /// </summary>
        public static string RemovePrefixFromSignalId(string fullId)
        {
            // An id starting with '[' is a plain signal id and needs no stripping; checking this
            // first also skips the prefix tests.
            if (fullId.Length > 0 && fullId[0] == '[')
            {
                return fullId;
            }
            else if (IsCameraId(fullId))
            {
                // Drops the 3-character "{c:" prefix and the closing brace: "{c:[m:100]:1}" (13
                // chars) gives Substring(3, 9) = "[m:100]:1". This assumes the last character is
                // '}'.
                return fullId.Substring(3, fullId.Length - 4);
            }
            else if (IsTextId(fullId))
            {
                return fullId.Substring(3, fullId.Length - 4);
            }
            else
            {
                // Ids with any other prefix, such as {p:, {v:, {w: or {i:, come back unchanged and
                // then fail as signal ids.
                return fullId;
            }
        }

        #region Text signal

        /// <summary>
        /// Check if the given unique id is belonging to a text signal.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsTextId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (id.StartsWith("{t:"))
                return true;
            return false;
        }

        /// <summary>
        /// Create a text id from a section name. Should only be used to create a text id of a techno string signal
        /// </summary>
        public static string CreateTextId(string fullSectionName)
        {
            return "{t:" + fullSectionName + "}";
        }

        /// <summary>
        /// Checks if techno string id and parses the text section name if it is
        /// </summary>
        public static bool ParseTextId(string id, out string fullSectionName)
        {
            fullSectionName = null;
            if (!IsTextId(id))
            {
                return false;
            }

            // Removes "{t:" and the final character; "{t:a.b}" gives "a.b". An id that is exactly
            // "{t:" has length 3, so the length argument is -1 and Substring throws.
            fullSectionName = id.Substring(3, id.Length - 4);

            // "{t:}" yields an empty section name, and that is reported as a failure.
            return !String.IsNullOrEmpty(fullSectionName);
        }

        /// <summary>
        /// Checks if the given unique id is a techno string id. 
        /// Look at the description of this class to see what a techno string id looks like.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsTechnostring(string id)
        {
            // A text id whose body is wrapped in brackets, such as "{t:[m:1]:2]}", is excluded.
            // Length > 4 rejects "{t:}" and also guarantees that id[3] exists. Unlike IsTextId, a
            // null id throws here.
            return (id.Length > 4 && id.StartsWith("{t:") && id.EndsWith("}") && !(id[3] == '[' && id.EndsWith("]}")));
        }
        #endregion

        #region PQU measurements
        /// <summary>
        /// Check if the given unique id is belonging to a pqu measurement signal.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsPQUId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (id.StartsWith("{p:"))
                return true;
            return false;
        }

        public static string CreatePQUId(int moduleId)
        {
            return "{p:" + moduleId + "}";
        }

        public static bool ParsePQUId(string id, out int moduleId)
        {
            moduleId = -1;
            if (!IsPQUId(id)) return false;
            // Same slicing as the other brace ids: "{p:12}" gives "12".
            string moduleIdAsString = id.Substring(3, id.Length - 4);
            try
            {
                // Convert.ToInt32 throws on text that is not a number and also on values outside
                // the int range; both are caught and reported as a parse failure.
                moduleId = Convert.ToInt32(moduleIdAsString);
            }
            catch (Exception)
            {
                return false;
            }

            // Negative module ids parse as numbers but are rejected.
            return moduleId >= 0;
        }

        #endregion PQU measurements

        #region Inspectra

        /// <summary>
        /// Check if the given unique id is belonging to an inspectra signal.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsInspectraId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (id.StartsWith("{i:"))
                return true;
            return false;
        }

        public static string CreateInspectraId(int moduleId)
        {
            return "{i:" + moduleId + "}";
        }

        public static bool ParseInspectraId(string id, out int moduleId)
        {
            moduleId = -1;
            if (!IsInspectraId(id)) return false;
            string moduleIdAsString = id.Substring(3, id.Length - 4);
            try
            {
                moduleId = Convert.ToInt32(moduleIdAsString);
            }
            catch (Exception)
            {
                return false;
            }

            return moduleId >= 0;
        }

        #endregion Inspectra

        #region Vector Element

        /// <summary>
        /// Check if the given unique id is belonging to a vector element signal.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsVectorId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (id.StartsWith("{v:"))
                return true;
            return false;
        }

        public static string CreateVectorId(string vectorName)
        {
            return "{v:" + vectorName + "}";
        }

        public static bool ParseVectorId(string id, out string vectorName)
        {
            vectorName = null;
            if (!IsVectorId(id)) return false;
            // No check is made on the content, so "{v:}" succeeds with an empty vector name.
            vectorName = id.Substring(3, id.Length - 4);
            return true;
        }

        #endregion Vector Element

        #region Special Camera signal
        /// <summary>
        /// Check if the given unique id is a camera id.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsCameraId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (id.StartsWith("{c:"))
                return true;
            return false;
        }

        /// <summary>
        /// Create a camera id from a signal id:
        /// "[m:100]:1" => "{c:[m:100]:1}"
        /// </summary>
        public static string CreateCameraId(string signalId)
        {
            return "{c:" + signalId + "}";
        }

        /// <summary>
        /// Parses the signal id of a special camera signal:
        /// "{c:[m:100]:1}" => SignalId([m:100]:1)
        /// </summary>
        public static bool ParseCameraId(string id, out SignalId signalId)
        {
            // This goes through the generic prefix removal, so a plain "[m:100]:1" or a text id is
            // also accepted here, not only camera ids.
            id = RemovePrefixFromSignalId(id);
            bool ok;
            SignalId sigId = SignalId.Parse(id, out ok);
            signalId = sigId;
            return ok;
        }

        #endregion Special Camera signal

        #region Wago

        /// <summary>
        /// Check if the given unique id is belonging to a wago measurement signal.
        /// This function only checks the prefix and won't parse the unique id!!
        /// </summary>
        public static bool IsWagoId(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (id.StartsWith("{w:"))
                return true;
            return false;
        }

        public static string CreateWagoId(int moduleId)
        {
            return "{w:" + moduleId + "}";
        }

        public static bool ParseWagoId(string id, out int moduleId)
        {
            moduleId = -1;
            if (!IsWagoId(id)) return false;
            string moduleIdAsString = id.Substring(3, id.Length - 4);
            try
            {
                // Unlike the PQU and Inspectra parsers, this uses Int16, so "{w:40000}" overflows
                // and returns false even though CreateWagoId can produce it from an int.
                moduleId = Convert.ToInt16(moduleIdAsString);
            }
            catch (Exception)
            {
                return false;
            }

            return moduleId >= 0;
        }

        #endregion Wago
    }
}
