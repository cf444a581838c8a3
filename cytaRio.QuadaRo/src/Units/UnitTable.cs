/*
 * Provides extension helpers built around ColumnType for the DevExpress unit grid. Each column
 * type maps to a localized text from the project resources, and grid columns and bands are matched
 * against a ColumnType kept in their Tag. A separate helper empties a ToolStrip item collection,
 * either disposing each item or only removing it.
 */
using System;
using System.Windows.Forms;
using qualelia.Logging;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using cytaRio.Shared.Units;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Utils.Editors;
using DevExpress.XtraGrid.Scrolling;
using qualelia;
using qualelia.Utilities;

namespace cytaRio.QuadaRo.Units
{
    internal static class ColumnTypeExtensions
    {
        /// <summary>
        /// Maps each listed column type to its resource string; any value not listed falls through
        /// to an empty string instead of throwing.
        /// </summary>
        public static string GetLocalizableText(this ColumnType value)
        {
            switch (value)
            {
                case ColumnType.Category:
                    return Properties.Resources.ColumnCategory;
                case ColumnType.Description:
                    return Properties.Resources.ColumnDescription;
                case ColumnType.Name:
                    return Properties.Resources.ColumnName;
                case ColumnType.Abbreviation:
                    return Properties.Resources.ColumnAbbreviation;
                case ColumnType.ScalingFactor:
                    return Properties.Resources.ColumnScalingFactor;
                case ColumnType.ScalingOffset:
                    return Properties.Resources.ColumnScalingOffset;
                case ColumnType.Test:
                    return Properties.Resources.ColumnTest;
                case ColumnType.Active:
                    return Properties.Resources.ColumnActive;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Returns true only when the column exists, its Tag holds a boxed ColumnType, and that
        /// value equals the requested one; a null column or a Tag of any other type gives false.
        /// </summary>
        public static bool IsColumnType(this GridColumn column, ColumnType columnType)
        {
            if (column?.Tag is ColumnType colType)
            {
                if (colType == columnType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same rule as the column overload, but to a band's Tag.
        /// </summary>
        public static bool IsColumnType(this GridBand band, ColumnType columnType)
        {
            if (band?.Tag is ColumnType colType)
            {
                if (colType == columnType)
                    return true;
            }
            return false;
        }
    }

    static public class ToolStripExtensions
    {
        static public void Clear(this ToolStripItemCollection controls, bool dispose)
        {
            // Walks from the last index down so that removing an item does not shift the indices
            // still to be visited.
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                // With dispose set, each item is disposed rather than passed to RemoveAt;
                // otherwise it is only taken out of the collection and left undisposed.
                if (dispose)
                    controls[i].Dispose();
                else
                    controls.RemoveAt(i);
            }
        }
    }
}
