/*
 * Describes one additional value recorded in every tp file: the signal it comes from, its database
 * column name and type, texts and unit, when the value is sampled, and a schema action.
 * HDTimePeriodDataConfiguration keeps a list of these, wraps each in a TpInfoField element when
 * saving, and rebuilds them on load with the parameterless constructor followed by LoadFromXml.
 * IsSame lets that class compare two configurations field by field.
 */
using System;
using System.Xml;
using qualelia.SqlDialect;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.HD.Common;
using XmlHelper = qualelia.Utility.XmlHelper;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// This class represents a tp info field which means an extra field that gets stored into each tp file.
    /// </summary>
    public class HDTimePeriodInfoField
    {
        /// <summary>
        /// Used by the XML loader. DbName stays empty until LoadFromXml or a setter fills it.
        /// </summary>
        public HDTimePeriodInfoField() : this(String.Empty)
        {
        }

        public HDTimePeriodInfoField(string dbName)
        {
            // These defaults are also the fallbacks LoadFromXml keeps for any missing element. For
            // example, a node without an Active element loads as active.
            Active = true;
            SignalId = qualelia.SignalId.Unassigned;
            Name = String.Empty;
            DbName = dbName;
            Comment1 = String.Empty;
            Comment2 = String.Empty;
            Unit = String.Empty;
            SampleMode = AcquireValueMode.AtStartTrigger;

            // DbType and SchemaAction start at the zero value of their enums. UnitId is not
            // assigned here, so it stays null.
            DbType = default(DbDataType);
            SchemaAction = default(HdWriterSchemaAction);
        }

        public bool Active { get; set; }
        public SignalId SignalId { get; set; }

        /// <summary>
        /// Numeric view of SignalId. The setter replaces SignalId with a new SignalId built from
        /// the number.
        /// </summary>
        public ulong CompactSignalId
        {
            get => SignalId.CompactNr;
            set => SignalId = new SignalId(value);
        }
        public string Name { get; set; }
        public string DbName { get; set; }
        public string Comment1 { get; set; }
        public string Comment2 { get; set; }
        public string Unit { get; set; }
        public string UnitId { get; set; }
        public AcquireValueMode SampleMode { get; set; }
        public DbDataType DbType { get; set; }
        /// <summary>
        /// Text view of DbType through DataTypeExt, casting between DbDataType and DataType. The
        /// setter discards the second output of ConvertFromString.
        /// </summary>
        public string DbTypePda
        {
            get => DataTypeExt.ConvertToString((DataType)DbType);
            set => DbType = (DbDataType)DataTypeExt.ConvertFromString(value, out _);
        }
        public HdWriterSchemaAction SchemaAction { get; set; }
        /// <summary>
        /// Writes flat child elements into whatever element the caller has opened. UnitId is not
        /// written.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "Sig", SignalId);
            XmlHelper.AddElement(xmlOut, "DbName", DbName);
            XmlHelper.AddElementEnum(xmlOut, "DbType", DbType);
            XmlHelper.AddElement(xmlOut, "Unit", Unit);
            XmlHelper.AddElement(xmlOut, "Comment1", Comment1);
            XmlHelper.AddElement(xmlOut, "Comment2", Comment2);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElementEnum(xmlOut, "Sample", SampleMode);
            XmlHelper.AddElementEnum(xmlOut, "SchemaAction", SchemaAction);
        }

        /// <summary>
        /// Elements are found by name, so their order need not match SaveToXml.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            this.Active = XmlHelper.LoadElementBool(node, "Active", this.Active);
            this.SignalId = XmlHelper.LoadElementSignalId(node, "Sig", this.SignalId);
            this.DbName = XmlHelper.LoadElementString(node, "DbName", this.DbName);
            this.DbType = XmlHelper.LoadElementEnum<DbDataType>(node, "DbType", this.DbType);
            this.Unit = XmlHelper.LoadElementString(node, "Unit", this.Unit);
            this.Comment1 = XmlHelper.LoadElementString(node, "Comment1", this.Comment1);
            this.Comment2 = XmlHelper.LoadElementString(node, "Comment2", this.Comment2);
            this.Name = XmlHelper.LoadElementString(node, "Name", this.Name);
            this.SampleMode = XmlHelper.LoadElementEnum<AcquireValueMode>(node, "Sample", this.SampleMode);
            this.SchemaAction = XmlHelper.LoadElementEnum<HdWriterSchemaAction>(node, "SchemaAction", this.SchemaAction);
        }

        /// <summary>
        /// Returns false for null. Otherwise it compares the ten stored properties one by one,
        /// which leaves out UnitId and the two derived views.
        /// </summary>
        public bool IsSame(HDTimePeriodInfoField other)
        {
            if (other == null) return false;
            if (Active != other.Active) return false;
            if (SignalId != other.SignalId) return false;
            if (Name != other.Name) return false;
            if (DbName != other.DbName) return false;
            if (Comment1 != other.Comment1) return false;
            if (Comment2 != other.Comment2) return false;
            if (Unit != other.Unit) return false;
            if (SampleMode != other.SampleMode) return false;
            if (DbType != other.DbType) return false;
            if (SchemaAction != other.SchemaAction) return false;
            return true;
        }
    }
}
