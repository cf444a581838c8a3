/*
 * Provides one shared KeysConverter that also knows the four arrow keys under resource-string
 * names. Its constructor reaches the base converter's non-public KeyNames and DisplayOrder
 * properties by reflection and adds each name to both. Those names then convert to Keys and appear
 * among the listed names. If either property is missing or of another type, the converter stays
 * unchanged.
 */
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace cytaRio.Shared
{
    /// <summary>
    /// Extends KeysConverter which supports all keys available in System.Windows.Forms.Keys, including the arrow keys etc.
    /// </summary>
    public class qualeliaKeysConverter : KeysConverter
    {
        /// <summary>
        /// Set once by the static constructor; the private constructor allows no other instances.
        /// </summary>
        public static qualeliaKeysConverter Instance;
        static qualeliaKeysConverter()
        {
            Instance = new qualeliaKeysConverter();
        }

        private qualeliaKeysConverter()
        {
            Init();
        }

        private void Init()
        {
            IDictionary keyNames = typeof(KeysConverter).GetProperty("KeyNames", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this) as IDictionary;
            if (keyNames == null)
                return;

            List<string>? displayOrder = typeof(KeysConverter).GetProperty("DisplayOrder", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this) as List<string>;

            if (displayOrder == null)
                return;

            AddKey(keyNames, displayOrder, cytaRio.Shared.Properties.Resources.KeyUp, Keys.Up);
            AddKey(keyNames, displayOrder, cytaRio.Shared.Properties.Resources.KeyDown, Keys.Down);
            AddKey(keyNames, displayOrder, cytaRio.Shared.Properties.Resources.KeyLeft, Keys.Left);
            AddKey(keyNames, displayOrder, cytaRio.Shared.Properties.Resources.KeyRight, Keys.Right);
        }

        private static void AddKey(IDictionary keyNames, List<string> displayOrder, string key, Keys value)
        {
            keyNames[key] = value;
            displayOrder.Add(key);
        }
    }
}
