/*
 * Print-related data: a named color with its purpose, a print command with an optional Guid and a
 * display name, and field names for offline results.
 */
using System;
using System.Drawing;

namespace qualelia.Client.View
{
    public class PrintColor
    {
        public PrintColor(string description, ColorPurpose purpose,Color color)
        {
            Description = description;
            Purpose = purpose;
            Color = color;
        }

        public Color Color
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public ColorPurpose Purpose
        {
            get;
            set;
        }
    }

    public class PrintObject
    {
        public PrintObject(PrintCommand command,
            Guid id, string displayName)
        {
            this.command = command;
            this.id = id;
            this.displayName = displayName;
        }

        /// <summary>
        /// Uses Guid.Empty, so ToCommmandInfo gives no arguments for objects built this way.
        /// </summary>
        public PrintObject(PrintCommand command, string displayName)
        {
            this.command = command;
            this.id = Guid.Empty;
            this.displayName = displayName;
        }

        /// <summary>
        /// Each public field and its read-only property share storage, so writing the field changes
        /// what the property returns.
        /// </summary>
        public PrintCommand command;

        public PrintCommand Command => command;

        public Guid id;

        public Guid Id => id;

        public string displayName;

        public string DisplayName => displayName;

        /// <summary>
        /// Returns a one-element array holding Id when it is set, otherwise an empty array.
        /// </summary>
        public object[] ToCommmandInfo()
        {
            if (Id != Guid.Empty)
                return new object[] { Id };
            return System.Array.Empty<object>();
        }
    }

    public static class OfflineFields
    {
        /// <summary>
        /// These are static but not readonly, so an assignment anywhere changes them for every
        /// reader.
        /// </summary>
        public static string NameField = "Results.Name";
        public static string ValueField = "Results.Value";
        public static string UnitField = "Results.Unit";
    }
}
