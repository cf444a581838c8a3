using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DevExpress.Data;
using qualelia.SqlDialect;

namespace qualelia.View.TimePeriodsTable.Data
{
    /// <summary>
    /// A column of the table as kept in the settings: name, width (negative = hidden, size kept),
    /// type, data type of the grid column and, for info fields, the db column names it shows.
    /// </summary>
    public class TimePeriodColumn
    {
        public const int DefaultWidth = 100;

        public TimePeriodColumn(string name, TimePeriodColumnType columnType, bool visible)
            : this(name, visible ? DefaultWidth : -DefaultWidth, columnType)
        {
        }

        public TimePeriodColumn(string name, int width, TimePeriodColumnType columnType)
        {
            Name = name;
            Width = width;
            ColumnType = columnType;
            Keys = new List<string>();
            // Standard columns bind to the row's properties, the group column and info fields are unbound.
            if (columnType == TimePeriodColumnType.InfoFieldColumn)
                ColumnDataType = UnboundColumnType.Decimal;
            else if (name == "Group")
                ColumnDataType = UnboundColumnType.String;
            else
                ColumnDataType = UnboundColumnType.Bound;
        }

        public string Name { get; set; }
        public int Width { get; set; }
        public TimePeriodColumnType ColumnType { get; set; }
        public UnboundColumnType ColumnDataType { get; set; }
        public List<string> Keys { get; set; }

        public bool IsTimestampColumn()
        {
            return ColumnType == TimePeriodColumnType.StandardColumn && (Name == StandardColumns.StartTime || Name == StandardColumns.EndTime);
        }

        public string GetLocalizableName()
        {
            return StandardColumns.GetLocalizableName(Name);
        }

        public void SetUnboundType(DbDataType? type)
        {
            switch (type)
            {
                case DbDataType.dtString:
                case DbDataType.dtWString:
                    ColumnDataType = UnboundColumnType.String;
                    break;
                case DbDataType.dtBool:
                case DbDataType.dtInt16:
                case DbDataType.dtUInt32:
                case DbDataType.dtByte:
                case DbDataType.dtUInt16:
                case DbDataType.dtInt32:
                case DbDataType.dtSInt8:
                case DbDataType.dtInt64:
                    ColumnDataType = UnboundColumnType.Integer;
                    break;
                default:
                    ColumnDataType = UnboundColumnType.Decimal;
                    break;
            }
        }

        public TimePeriodColumn Clone()
        {
            return new TimePeriodColumn(Name, Width, ColumnType) { ColumnDataType = ColumnDataType, Keys = new List<string>(Keys) };
        }

        public bool IsSame(TimePeriodColumn other)
        {
            return other != null && Name == other.Name && Width == other.Width && ColumnType == other.ColumnType;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Column");
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("Width", Width.ToString(CultureInfo.InvariantCulture));
            xmlOut.WriteAttributeString("Type", ColumnType.ToString());
            xmlOut.WriteEndElement();
        }

        public static TimePeriodColumn LoadFromXml(XmlNode node)
        {
            int.TryParse(node.Attributes?["Width"]?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int width);
            if (!System.Enum.TryParse(node.Attributes?["Type"]?.Value, out TimePeriodColumnType type))
                type = TimePeriodColumnType.Undefined;
            return new TimePeriodColumn(node.Attributes?["Name"]?.Value ?? string.Empty, width, type);
        }
    }
}
