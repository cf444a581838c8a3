/*
 * Reflection-based ISerializable support used by types such as ClientInfo and
 * PdaServerVersionInfo. Serialize writes an int under "<TypeName>.Version" and then each field
 * declared directly on the given type, and Deserialize reads the same names back into the object.
 * Only fields declared on the passed Type are handled, so a class hierarchy must call these once
 * per level with the matching type. Deserialize skips any field whose read or assignment fails,
 * which lets streams that lack newer fields still load.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace qualelia
{
    public static class SerializationHelper
    {
        public static void Serialize(object obj, Type type, SerializationInfo info)
        {
            // Uses version 1 by default.
            Serialize(obj, type, info, 1);
        }
        public static void Serialize(object obj, Type type, SerializationInfo info, int version)
        {
            // The key is prefixed with the type name, for example "ClientInfo.Version", so each
            // level of a hierarchy can store its own version without a clash.
            info.AddValue(type.Name + ".Version", version);

            BindingFlags flags = (BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly);
            // DeclaredOnly leaves out inherited fields, while NonPublic brings in private fields
            // and the backing fields of auto-properties.
            FieldInfo[] fields = type.GetFields(flags);
            foreach (FieldInfo fi in fields)
            {
                // Fields marked [NonSerialized] are left out, matching what Deserialize skips.
                if (fi.IsNotSerialized)
                    continue;
                // Values are stored under the bare field name, and AddValue throws on a duplicate
                // name, so same-named fields at two hierarchy levels cannot share one
                // SerializationInfo.
                info.AddValue(fi.Name, fi.GetValue(obj));
            }
        }
        /// <summary>
        /// Same as the four-argument form but skips the single field whose name exactly matches
        /// ignoreField. The matching Deserialize overload skips the same field.
        /// </summary>
        public static void Serialize(object obj, Type type, SerializationInfo info, int version, string ignoreField)
        {
            info.AddValue(type.Name + ".Version", version);

            BindingFlags flags = (BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly);
            FieldInfo[] fields = type.GetFields(flags);
            foreach (FieldInfo fi in fields)
            {
                if (fi.IsNotSerialized || fi.Name == ignoreField)
                    continue;
                info.AddValue(fi.Name, fi.GetValue(obj));
            }
        }

        /// <summary>
        /// Reads the version written by Serialize. Any failure, such as a stream written without a
        /// version entry, yields 0, so 0 means no version was stored.
        /// </summary>
        public static int GetVersion(SerializationInfo info, Type type)
        {
            try
            {
                return info.GetInt32(type.Name + ".Version");
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Call this from the serialization constructor. Field initializers have already run by
        /// then, so any entry that is missing or fails to load leaves its initialized value in
        /// place.
        /// </summary>
        public static void Deserialize(object obj, Type type, SerializationInfo info)
        {
            BindingFlags flags = (BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly);
            FieldInfo[] fields = type.GetFields(flags);
            foreach (FieldInfo fi in fields)
            {
                if (fi.IsNotSerialized)
                    continue;

                try
                {
                    // GetValue converts the stored value to the field's type, and a missing name
                    // or a failed conversion throws into the catch below.
                    object value = info.GetValue(fi.Name, fi.FieldType);
                    fi.SetValue(obj, value);
                }
                catch (Exception)
                {
                    // if an exception occurs, default value will not be overwritten
                }
            }
        }
        /// <summary>
        /// Counterpart of the ignoreField Serialize overload. The ignored field is left with
        /// whatever value the object already holds.
        /// </summary>
        public static void Deserialize(object obj, Type type, SerializationInfo info, string ignoreField)
        {
            BindingFlags flags = (BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly);
            FieldInfo[] fields = type.GetFields(flags);
            foreach (FieldInfo fi in fields)
            {
                if (fi.IsNotSerialized || fi.Name == ignoreField)
                    continue;

                try
                {
                    object value = info.GetValue(fi.Name, fi.FieldType);
                    fi.SetValue(obj, value);
                }
                catch (Exception)
                {
                    // if an exception occurs, default value will not be overwritten
                }
            }
        }
    }
}
