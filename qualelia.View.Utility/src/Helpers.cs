using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    public static class ReplaceUtil
    {
        /// <summary>
        /// Puts a control in the place of a designer placeholder (same parent, bounds, anchor, dock
        /// and tab index) and disposes the placeholder.
        /// </summary>
        public static T ReplaceControl<T>(Control placeholder, T control) where T : Control
        {
            control.Bounds = placeholder.Bounds;
            control.Anchor = placeholder.Anchor;
            control.Dock = placeholder.Dock;
            control.TabIndex = placeholder.TabIndex;
            control.Visible = placeholder.Visible;
            var parent = placeholder.Parent;
            if (parent != null)
            {
                int index = parent.Controls.GetChildIndex(placeholder);
                parent.Controls.Remove(placeholder);
                parent.Controls.Add(control);
                parent.Controls.SetChildIndex(control, index);
            }
            placeholder.Dispose();
            return control;
        }

        /// <summary>
        /// Puts a user string editor where the placeholder control is.
        /// </summary>
        public static IUserStringControl ReplaceToUserStringControl(this Control placeholder, qualelia.Client.View.IViewHost host, bool online)
        {
            return ReplaceControl(placeholder, new UserStringCombobox(host as qualelia.Client.View.IViewHost3));
        }
    }

    public static class DoubleEx
    {
        public static bool IsNaNOrInfinity(this double d) => double.IsNaN(d) || double.IsInfinity(d);

        public static bool IsNaNOrInfinity(this float f) => float.IsNaN(f) || float.IsInfinity(f);
    }

    public static class SingleEx
    {
        public static bool IsNaNOrInfinity(float f) => float.IsNaN(f) || float.IsInfinity(f);
    }

    /// <summary>
    /// Time since the user's last input.
    /// </summary>
    public static class IdleTimer
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private static int lastInputTick = Environment.TickCount;
        private static bool filterInstalled;

        public static double GetIdleSeconds()
        {
            return GetIdleSeconds(0);
        }

        /// <summary>
        /// Seconds since the last input, or since sinceTickCount when that is later.
        /// </summary>
        public static double GetIdleSeconds(int sinceTickCount)
        {
            int last = LastInput();
            if (sinceTickCount != 0 && sinceTickCount - last > 0)
                last = sinceTickCount;
            return unchecked(Environment.TickCount - last) / 1000.0;
        }

        public static double GetIdleSeconds(uint sinceTickCount)
        {
            return GetIdleSeconds(unchecked((int)sinceTickCount));
        }

        private static int LastInput()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
                if (GetLastInputInfo(ref info))
                    return (int)info.dwTime;
            }
            // Elsewhere the input messages of this program count.
            if (!filterInstalled)
            {
                filterInstalled = true;
                Application.AddMessageFilter(new InputFilter());
            }
            return lastInputTick;
        }

        private class InputFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if ((m.Msg >= 0x0100 && m.Msg <= 0x0109) || (m.Msg >= 0x0200 && m.Msg <= 0x020E))
                    lastInputTick = Environment.TickCount;
                return false;
            }
        }
    }

    /// <summary>
    /// An enum value with its display name.
    /// </summary>
    public class EnumWithName<T>
    {
        public EnumWithName(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// Display names of an enum's values from one resource string: the names in value order,
    /// separated by '|' (or ';').
    /// </summary>
    public class EnumNameRetriever<T> where T : struct
    {
        private readonly Dictionary<T, string> names = new Dictionary<T, string>();
        private readonly List<T> values;

        public EnumNameRetriever(string splitString)
        {
            values = Enum.GetValues(typeof(T)).Cast<T>().ToList();
            var parts = (splitString ?? "").Split(splitString != null && splitString.Contains('|') ? '|' : ';');
            for (int i = 0; i < values.Count; i++)
                names[values[i]] = i < parts.Length && parts[i].Trim().Length > 0 ? parts[i].Trim() : values[i].ToString();
        }

        public string GetName(T value)
        {
            return names.TryGetValue(value, out var n) ? n : value.ToString();
        }

        public List<EnumWithName<T>> GetEnumWithNames()
        {
            return values.Select(v => new EnumWithName<T>(v, names[v])).ToList();
        }
    }

    /// <summary>
    /// A combo box of an enum's values with display names.
    /// </summary>
    public class LocalizableCombobox : ComboBox
    {
        public LocalizableCombobox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Puts a combo box of the enum's values in the place of the placeholder. The items are the
        /// enum values themselves.
        /// </summary>
        public static LocalizableCombobox ReplaceControlWithLocalizableCombobox(Control placeholder, Type enumType)
        {
            var combo = new LocalizableCombobox();
            foreach (var v in Enum.GetValues(enumType))
                combo.Items.Add(v);
            return ReplaceUtil.ReplaceControl(placeholder, combo);
        }
    }
}
