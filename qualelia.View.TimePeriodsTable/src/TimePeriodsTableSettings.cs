/*
 * Holds the configuration of a time-periods table view and moves it between three places: a
 * profiler-backed registry store, an XML document, and in-memory copies. A new instance starts
 * from hard-coded defaults and then overlays the subset of values kept in the registry.
 * LoadFromXml overlays a larger set from an XML node, and SaveToXml and SaveToRegistry write the
 * matching sets back. CheckStandardColumns keeps the column list consistent and runs after every
 * column-loading path except an XML node with no Columns element. Clone makes a copy through the
 * copy constructor, IsSame compares two instances field by field and list by list, and grid fonts
 * are derived lazily from scaledFont and cached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using qualelia.HD.Common;
using qualelia.Utility;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;

namespace qualelia.View.TimePeriodsTable
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;

    public class TimePeriodsTableSettings
    {
        private const string registrySection = "";
        /// <summary>
        /// Profile store behind LoadFromRegistry, SaveToRegistry and the column registry helpers.
        /// Only the HostType constructor assigns it, and every call passes registrySection as the
        /// section.
        /// </summary>
        private readonly qualelia.Utilities.Interfaces.IProfiler profiler;

        public PlayMode Mode;
        public int MaxLiveRows;
        public int MaxQueryRows;
        public bool AutoClearFilter;
        public bool ShowSignalTree;
        public bool AutoSelectNewRow;
        public bool UseMaxIdleTime;
        public int MaxIdleTime;
        public bool UseGrouping;
        public string GroupColumn;
        public bool AutoSelectAllLiveIds;
        /// <summary>
        /// Ordered live IDs. IsSame compares them in order, XML stores each as a ChannelId child,
        /// and ConvertLiveIdsToTimePeriodKeys maps each to a key. They are not part of the registry
        /// set.
        /// </summary>
        public List<string> LiveIds;
        /// <summary>
        /// Null and an empty list differ here. SaveToXml writes no StoreFilter element for either,
        /// LoadFromXml turns an absent or empty element into null, and IsSame treats null and
        /// non-null as unequal.
        /// </summary>
        public List<string> StoreNameFilter;
        public bool ShowUnits;
        public bool ShowComments;
        public bool ShowDate;
        public bool ShowShortYear;
        public bool ShowMilliseconds;
        public bool InfoFieldColumnsAuto;

        /// <summary>
        /// Display columns in display order. CheckStandardColumns makes sure every standard column
        /// name is present and drops standard-typed entries whose name is not a standard one.
        /// </summary>
        public List<TimePeriodColumn> Columns;
        public GridSortedColumns SortedColumns;
        public List<ColorRule> ColorRules;
        public bool CommandAll;
        public bool CommandOnSelect;
        public bool AutoTriggerInvisibleTable;
        public List<CommandRule> CommandRules;
        public bool UseTimePeriodOffset;
        public OffsetMode OffsetModeBeforeTimePeriod;
        public int OffsetValueBeforeTimePeriod;
        public OffsetMode OffsetModeAfterTimePeriod;
        public int OffsetValueAfterTimePeriod;

        /// <summary>
        /// Base font from which the four styled fonts below are derived. The copy constructor
        /// clones it, and it is persisted under the name Font in both XML and the registry.
        /// </summary>
        public ScaledFont scaledFont = new ScaledFont(new Font("Arial", 9));
        /// <summary>
        /// Cache of styled variants of scaledFont.ActualFont, filled and refreshed by UpdateFonts.
        /// These stay null until GetFont first runs, and the copy constructor does not copy them.
        /// </summary>
        private Font fontRegular;
        private Font fontBold;
        private Font fontItalic;
        private Font fontBoldItalic;
        public Color BackColor;
        public Color ForeColor;
        public Color GridColor;
        public UserInteractionSettings UserInteractionSettings;

        /// <summary>
        /// Saved as children of a Queries element and compared element by element in IsSame.
        /// </summary>
        public List<IMultiHdQuery> Queries;
        /// <summary>
        /// May be null. LoadFromXml replaces it only when a SelectedQuery element exists, so when
        /// the element is absent the previous value is kept.
        /// </summary>
        public IMultiHdQuery SelectedQuery;
        public List<string> ExpandedNodes;
        public int SplitterDistance;
        public int MinimumColumnWidth;
        public GridSelectedRowDisplayStyle SelectedRowDisplayStyle;
        public bool ShowTable;

        /// <summary>
        /// Applies defaults first and reads the registry last, because every registry read uses the
        /// current field value as its fallback. A registry entry that is missing therefore leaves
        /// the default set here.
        /// </summary>
        public TimePeriodsTableSettings(HostType hostType)
        {
            // The profiler is chosen by host type and then shared with UserInteractionSettings
            // below.
            profiler = TimePeriodsTablePlugin.GetProfiler(hostType);

            Mode = PlayMode.Live;
            MaxLiveRows = 100;
            MaxQueryRows = 500;
            AutoClearFilter = false;
            ShowSignalTree = false;
            AutoSelectNewRow = true;
            UseMaxIdleTime = false;
            MaxIdleTime = 60;
            UseGrouping = false;
            GroupColumn = "Name";
            AutoSelectAllLiveIds = false;
            LiveIds = new List<string>();
            StoreNameFilter = null;
            ShowUnits = true;
            ShowComments = true;
            ShowDate = true;
            ShowShortYear = true;
            ShowMilliseconds = false;
            InfoFieldColumnsAuto = true;

            Columns = new List<TimePeriodColumn>();
            // Seeds the nine standard columns. LoadFromRegistry later clears Columns and rebuilds
            // them from the stored column strings before running the same check again.
            CheckStandardColumns();
            SortedColumns = new GridSortedColumns();
            ColorRules = new List<ColorRule>();
            CommandAll = true;
            CommandOnSelect = false;
            AutoTriggerInvisibleTable = false;
            CommandRules = new List<CommandRule>();
            UseTimePeriodOffset = false;
            OffsetModeBeforeTimePeriod = OffsetMode.Percentage;
            OffsetValueBeforeTimePeriod = 1;
            OffsetModeAfterTimePeriod = OffsetMode.Percentage;
            OffsetValueAfterTimePeriod = 1;

            // System colors serve as defaults until the registry or an XML document supplies
            // stored colors.
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            GridColor = SystemColors.ActiveBorder;

            UserInteractionSettings = new UserInteractionSettings(profiler);

            Queries = new List<IMultiHdQuery>();
            SelectedQuery = null;
            ExpandedNodes = new List<string>();
            SplitterDistance = 170;
            MinimumColumnWidth = 100;
            SelectedRowDisplayStyle = GridSelectedRowDisplayStyle.FullRow;
            ShowTable = true;

            // Overlays only the fields LoadFromRegistry reads. Mode, grouping, live IDs, store
            // filter, rules, queries, expanded nodes and splitter distance keep the defaults set
            // above.
            LoadFromRegistry();
        }

        /// <summary>
        /// Builds a copy with new lists. Columns, rules, queries, the sorted-column state, the font
        /// and the user interaction settings are duplicated through their Clone methods. The
        /// profiler field and the cached fonts are not copied, so the copy's fonts are built on its
        /// first GetFont call.
        /// </summary>
        public TimePeriodsTableSettings(TimePeriodsTableSettings other)
        {
            Mode = other.Mode;
            MaxLiveRows = other.MaxLiveRows;
            MaxQueryRows = other.MaxQueryRows;
            AutoClearFilter = other.AutoClearFilter;
            ShowSignalTree = other.ShowSignalTree;
            AutoSelectNewRow = other.AutoSelectNewRow;
            UseMaxIdleTime = other.UseMaxIdleTime;
            MaxIdleTime = other.MaxIdleTime;
            UseGrouping = other.UseGrouping;
            GroupColumn = other.GroupColumn;
            AutoSelectAllLiveIds = other.AutoSelectAllLiveIds;
            LiveIds = new List<string>();
            LiveIds.AddRange(other.LiveIds);
            // Keeps the difference between a null filter and an empty one, which IsSame relies on.
            if (other.StoreNameFilter == null)
            {
                StoreNameFilter = null;
            }
            else
            {
                StoreNameFilter = new List<string>(other.StoreNameFilter);
            }
            ShowUnits = other.ShowUnits;
            ShowComments = other.ShowComments;
            ShowDate = other.ShowDate;
            ShowShortYear = other.ShowShortYear;
            ShowMilliseconds = other.ShowMilliseconds;
            InfoFieldColumnsAuto = other.InfoFieldColumnsAuto;

            Columns = new List<TimePeriodColumn>();
            foreach (TimePeriodColumn col in other.Columns)
            {
                // Each column is cloned, not shared, so later changes to the source's column
                // entries go through their Clone result rather than this list.
                Columns.Add(col.Clone());
            }
            SortedColumns = other.SortedColumns.Clone();
            ColorRules = new List<ColorRule>();
            foreach (ColorRule rule in other.ColorRules)
            {
                ColorRules.Add(rule.Clone());
            }
            CommandAll = other.CommandAll;
            CommandOnSelect = other.CommandOnSelect;
            AutoTriggerInvisibleTable = other.AutoTriggerInvisibleTable;
            CommandRules = new List<CommandRule>();
            foreach (CommandRule rule in other.CommandRules)
            {
                CommandRules.Add(rule.Clone());
            }
            UseTimePeriodOffset = other.UseTimePeriodOffset;
            OffsetModeBeforeTimePeriod = other.OffsetModeBeforeTimePeriod;
            OffsetValueBeforeTimePeriod = other.OffsetValueBeforeTimePeriod;
            OffsetModeAfterTimePeriod = other.OffsetModeAfterTimePeriod;
            OffsetValueAfterTimePeriod = other.OffsetValueAfterTimePeriod;

            scaledFont = other.scaledFont.Clone();
            BackColor = other.BackColor;
            ForeColor = other.ForeColor;
            GridColor = other.GridColor;

            UserInteractionSettings = other.UserInteractionSettings.Clone();

            Queries = new List<IMultiHdQuery>();
            foreach (IMultiHdQuery query in other.Queries)
            {
                Queries.Add(query.Clone());
            }
            // Stays null when the source has no selected query; otherwise the query gets its own
            // Clone call, separate from the Queries loop above.
            SelectedQuery = null;
            if (other.SelectedQuery != null)
            {
                SelectedQuery = other.SelectedQuery.Clone();
            }
            ExpandedNodes = new List<string>(other.ExpandedNodes);
            SplitterDistance = other.SplitterDistance;
            MinimumColumnWidth = other.MinimumColumnWidth;
            SelectedRowDisplayStyle = other.SelectedRowDisplayStyle;
            ShowTable = other.ShowTable;
        }

        /// <summary>
        /// Rebuilds each cached style variant only when it is missing or when its family or size no
        /// longer matches scaledFont.ActualFont. Repeated GetFont calls therefore reuse the same
        /// Font objects until the base font changes. The four checks are independent, so one
        /// variant can be rebuilt while the others are kept.
        /// </summary>
        private void UpdateFonts()
        {
            if (fontBold == null || fontBold.FontFamily != scaledFont.ActualFont.FontFamily
                || fontBold.Size != scaledFont.ActualFont.Size)
            {
                fontBold = new Font(scaledFont.ActualFont, FontStyle.Bold);
            }
            if (fontItalic == null || fontItalic.FontFamily != scaledFont.ActualFont.FontFamily
                || fontItalic.Size != scaledFont.ActualFont.Size)
            {
                fontItalic = new Font(scaledFont.ActualFont, FontStyle.Italic);
            }
            if (fontRegular == null || fontRegular.FontFamily != scaledFont.ActualFont.FontFamily
                || fontRegular.Size != scaledFont.ActualFont.Size)
            {
                fontRegular = new Font(scaledFont.ActualFont, FontStyle.Regular);
            }
            if (fontBoldItalic == null || fontBoldItalic.FontFamily != scaledFont.ActualFont.FontFamily
                || fontBoldItalic.Size != scaledFont.ActualFont.Size)
            {
                fontBoldItalic = new Font(scaledFont.ActualFont, FontStyle.Bold | FontStyle.Italic);
            }
        }

        /// <summary>
        /// Refreshes the cache, then picks a variant by the flags. Bold and italic give the
        /// bold-italic font, bold alone gives the bold one, italic alone the italic one, and
        /// neither gives the regular one. Callers receive the cached instance, which later calls
        /// return again.
        /// </summary>
        public Font GetFont(bool bold, bool italic)
        {
            UpdateFonts();
            if (bold && italic) return fontBoldItalic;
            if (bold) return fontBold;
            if (italic) return fontItalic;
            return fontRegular;
        }

        /// <summary>
        /// Overlays settings from the child elements of xmlIn. For scalar values the current field
        /// is passed as the fallback, so a missing element keeps the current value. Lists are
        /// cleared first and refilled from their container element, so an absent container leaves
        /// that list empty. A null node returns without changing anything.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            if (xmlIn == null) return;
            // Unlike the other scalars, the fallback passed for Mode is PlayMode.Live rather than
            // the current Mode.
            Mode = XmlHelper.LoadElementEnum(xmlIn, "Mode", PlayMode.Live);
            MaxLiveRows = XmlHelper.LoadElementInt(xmlIn, "MaxLiveRows", MaxLiveRows);
            MaxQueryRows = XmlHelper.LoadElementInt(xmlIn, "MaxQueryRows", MaxQueryRows);
            AutoClearFilter = XmlHelper.LoadElementBool(xmlIn, "AutoClearFilter", AutoClearFilter);
            ShowSignalTree = XmlHelper.LoadElementBool(xmlIn, "ShowSignalTree", ShowSignalTree);
            AutoSelectNewRow = XmlHelper.LoadElementBool(xmlIn, "AutoSelectNewRow", AutoSelectNewRow);
            UseMaxIdleTime = XmlHelper.LoadElementBool(xmlIn, "UseMaxIdleTime", UseMaxIdleTime);
            MaxIdleTime = XmlHelper.LoadElementInt(xmlIn, "MaxIdleTime", MaxIdleTime);
            UseGrouping = XmlHelper.LoadElementBool(xmlIn, "UseGrouping", UseGrouping);
            GroupColumn = XmlHelper.LoadElementString(xmlIn, "GroupColumn", GroupColumn);
            AutoSelectAllLiveIds = XmlHelper.LoadElementBool(xmlIn, "AutoSelectAllLiveIds", AutoSelectAllLiveIds);
            LiveIds.Clear();
            // Each child's text becomes one live ID, whatever the child element is named.
            XmlNodeList nodes = xmlIn["LiveIds"]?.ChildNodes;
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    LiveIds.Add(node.InnerText);
                }
            }
            this.StoreNameFilter = null;
            nodes = xmlIn["StoreFilter"]?.ChildNodes;
            // An empty StoreFilter element is read as null, the same as no element. This matches
            // SaveToXml, which writes the element only for a non-empty list.
            if (nodes != null && nodes.Count > 0)
            {
                // The list is sized to the child count before filling.
                this.StoreNameFilter = new List<string>(nodes.Count);
                foreach (XmlNode node in nodes)
                {
                    StoreNameFilter.Add(node.InnerText);
                }
            }
            ShowUnits = XmlHelper.LoadElementBool(xmlIn, "ShowUnits", ShowUnits);
            ShowComments = XmlHelper.LoadElementBool(xmlIn, "ShowComments", ShowComments);
            ShowDate = XmlHelper.LoadElementBool(xmlIn, "ShowDate", ShowDate);
            ShowShortYear = XmlHelper.LoadElementBool(xmlIn, "ShowShortYear", ShowShortYear);
            ShowMilliseconds = XmlHelper.LoadElementBool(xmlIn, "ShowMilliseconds", ShowMilliseconds);
            InfoFieldColumnsAuto = XmlHelper.LoadElementBool(xmlIn, "InfoFieldColumnsAuto", InfoFieldColumnsAuto);

            Columns.Clear();
            nodes = xmlIn["Columns"]?.ChildNodes;
            // CheckStandardColumns runs only when a Columns element exists. Without one, Columns
            // stays empty after the Clear above.
            if (nodes != null)
            {
                foreach (XmlNode childNode in nodes)
                {
                    TimePeriodColumn col = TimePeriodColumn.LoadFromXml(childNode);
                    Columns.Add(col);
                }
                // Make sure all standard columns are added.
                CheckStandardColumns();
            }
            // Reads the element named SortedColumns, the same name SaveToXml writes through
            // nameof.
            SortedColumns.LoadFromXml(xmlIn, nameof(SortedColumns));
            // UseInfoFieldColumns is read here but never written by SaveToXml, so for saved
            // documents it falls back to true. When a document sets it false, every info-field
            // column just loaded is removed, running backwards so RemoveAt does not shift entries
            // not yet visited.
            if (!XmlHelper.LoadElementBool(xmlIn, "UseInfoFieldColumns", true))
            {
                for (int i = Columns.Count - 1; i >= 0; i--)
                {
                    if (Columns[i].ColumnType == TimePeriodColumnType.InfoFieldColumn)
                    {
                        Columns.RemoveAt(i);
                    }
                }
            }
            CommandAll = XmlHelper.LoadElementBool(xmlIn, "CommandAll", CommandAll);
            CommandOnSelect = XmlHelper.LoadElementBool(xmlIn, "CommandOnSelect", CommandOnSelect);
            AutoTriggerInvisibleTable = XmlHelper.LoadElementBool(xmlIn, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            UseTimePeriodOffset = XmlHelper.LoadElementBool(xmlIn, "UseTimePeriodOffset", UseTimePeriodOffset);
            OffsetModeBeforeTimePeriod = XmlHelper.LoadElementEnum(xmlIn, "OffsetModeBeforeTimePeriod", OffsetModeBeforeTimePeriod);
            OffsetValueBeforeTimePeriod = XmlHelper.LoadElementInt(xmlIn, "OffsetValueBeforeTimePeriod", OffsetValueBeforeTimePeriod);
            OffsetModeAfterTimePeriod = XmlHelper.LoadElementEnum(xmlIn, "OffsetModeAfterTimePeriod", OffsetModeAfterTimePeriod);
            OffsetValueAfterTimePeriod = XmlHelper.LoadElementInt(xmlIn, "OffsetValueAfterTimePeriod", OffsetValueAfterTimePeriod);
            // Command rules are read with false as the second argument, while SaveToXml writes
            // them with true.
            CommandRules.Clear();
            nodes = xmlIn["Commands"]?.ChildNodes;
            if (nodes != null)
            {
                foreach (XmlNode xrule in nodes)
                {
                    CommandRules.Add(CommandRule.LoadFromXml(xrule, false));
                }
            }
            scaledFont.LoadFromXml("Font", xmlIn);
            BackColor = XmlHelper.LoadElementColor(xmlIn, "BackColor", BackColor);
            ForeColor = XmlHelper.LoadElementColor(xmlIn, "ForeColor", ForeColor);
            GridColor = XmlHelper.LoadElementColor(xmlIn, "GridColor", GridColor);
            // Row color rules are stored under the RowStyles element name rather than ColorRules.
            ColorRules.Clear();
            nodes = xmlIn["RowStyles"]?.ChildNodes;
            if (nodes != null)
            {
                foreach (XmlNode xrule in nodes)
                {
                    ColorRules.Add(ColorRule.LoadFromXml(xrule, false));
                }
            }

            // The user interaction settings read their own elements from the same node.
            UserInteractionSettings.LoadFromXml(xmlIn);

            Queries.Clear();
            nodes = xmlIn["Queries"]?.ChildNodes;
            if (nodes != null)
            {
                foreach (XmlNode xquery in nodes)
                {
                    Queries.Add(MultiHdQuery.LoadFromXml(xquery, false));
                }
            }
            // Without a SelectedQuery element, the previous SelectedQuery stays in place because
            // it is not cleared beforehand.
            XmlNode nodeSelectedQuery = xmlIn["SelectedQuery"];
            if (nodeSelectedQuery != null)
            {
                SelectedQuery = MultiHdQuery.LoadFromXml(nodeSelectedQuery, false);
            }
            SplitterDistance = XmlHelper.LoadElementInt(xmlIn, "SplitterDistance", SplitterDistance);
            ExpandedNodes.Clear();
            nodes = xmlIn["ExpandedTreeNodes"]?.ChildNodes;
            if (nodes != null)
            {
                foreach (XmlNode xnode in nodes)
                {
                    // InnerXml is stored as it is, unlike the InnerText used for live IDs and
                    // store names, so any markup or entity escapes inside a Node element stay in
                    // the string.
                    string text = xnode.InnerXml;
                    ExpandedNodes.Add(text);
                }
            }
            MinimumColumnWidth = XmlHelper.LoadElementInt(xmlIn, "MinimumColumnWidth", MinimumColumnWidth);
            SelectedRowDisplayStyle = XmlHelper.LoadElementEnum(xmlIn, "SelectedRowDisplayStyle", SelectedRowDisplayStyle);
            ShowTable = XmlHelper.LoadElementBool(xmlIn, "ShowTable", ShowTable);
        }

        /// <summary>
        /// Writes the settings as sibling elements into whatever element is currently open on
        /// xmlOut, so the caller owns the enclosing element. Element names match those LoadFromXml
        /// reads, so a saved block can be loaded back, apart from the cases noted below.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            // Query and Offline are stored as they are. Any other mode is written as Live.
            XmlHelper.AddElementEnum(xmlOut, "Mode", Mode == PlayMode.Query || Mode == PlayMode.Offline ? Mode : PlayMode.Live);
            XmlHelper.AddElement(xmlOut, "MaxLiveRows", MaxLiveRows);
            XmlHelper.AddElement(xmlOut, "MaxQueryRows", MaxQueryRows);
            XmlHelper.AddElement(xmlOut, "AutoClearFilter", AutoClearFilter);
            XmlHelper.AddElement(xmlOut, "ShowSignalTree", ShowSignalTree);
            XmlHelper.AddElement(xmlOut, "AutoSelectNewRow", AutoSelectNewRow);
            XmlHelper.AddElement(xmlOut, "UseMaxIdleTime", UseMaxIdleTime);
            XmlHelper.AddElement(xmlOut, "MaxIdleTime", MaxIdleTime);
            XmlHelper.AddElement(xmlOut, "UseGrouping", UseGrouping);
            XmlHelper.AddElement(xmlOut, "GroupColumn", GroupColumn);
            XmlHelper.AddElement(xmlOut, "AutoSelectAllLiveIds", AutoSelectAllLiveIds);
            // The LiveIds element is always written, even when empty, and reloads as an empty
            // list.
            xmlOut.WriteStartElement("LiveIds");
            foreach (string channelId in LiveIds)
            {
                XmlHelper.AddElement(xmlOut, "ChannelId", channelId);
            }
            xmlOut.WriteEndElement();
            // Skipped for a null or empty filter; both cases reload as null.
            if (this.StoreNameFilter != null && StoreNameFilter.Count > 0)
            {
                xmlOut.WriteStartElement("StoreFilter");
                foreach (string name in StoreNameFilter)
                {
                    XmlHelper.AddElement(xmlOut, "store", name);
                }
                xmlOut.WriteEndElement();
            }
            XmlHelper.AddElement(xmlOut, "ShowUnits", ShowUnits);
            XmlHelper.AddElement(xmlOut, "ShowComments", ShowComments);
            XmlHelper.AddElement(xmlOut, "ShowDate", ShowDate);
            XmlHelper.AddElement(xmlOut, "ShowShortYear", ShowShortYear);
            XmlHelper.AddElement(xmlOut, "ShowMilliseconds", ShowMilliseconds);
            XmlHelper.AddElement(xmlOut, "InfoFieldColumnsAuto", InfoFieldColumnsAuto);
            
            // Columns are written in list order. LoadFromXml restores that order and then appends
            // any missing standard column.
            xmlOut.WriteStartElement("Columns");
            foreach (TimePeriodColumn col in Columns)
            {
                col.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();
            // Written under the element name SortedColumns through nameof, matching the load side.
            SortedColumns.SaveToXml(xmlOut, nameof(SortedColumns));
            XmlHelper.AddElement(xmlOut, "CommandAll", CommandAll);
            XmlHelper.AddElement(xmlOut, "CommandOnSelect", CommandOnSelect);
            XmlHelper.AddElement(xmlOut, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            XmlHelper.AddElement(xmlOut, "UseTimePeriodOffset", UseTimePeriodOffset);
            XmlHelper.AddElementEnum(xmlOut, "OffsetModeBeforeTimePeriod", OffsetModeBeforeTimePeriod);
            XmlHelper.AddElement(xmlOut, "OffsetValueBeforeTimePeriod", OffsetValueBeforeTimePeriod);
            XmlHelper.AddElementEnum(xmlOut, "OffsetModeAfterTimePeriod", OffsetModeAfterTimePeriod);
            XmlHelper.AddElement(xmlOut, "OffsetValueAfterTimePeriod", OffsetValueAfterTimePeriod);
            xmlOut.WriteStartElement("Commands");
            foreach (CommandRule rule in CommandRules)
            {
                rule.SaveToXml(xmlOut, true);
            }
            xmlOut.WriteEndElement();
            // The font is written as an element named Font, which scaledFont.LoadFromXml reads
            // back.
            scaledFont.SaveToXml("Font", xmlOut);
            XmlHelper.AddElement(xmlOut, "BackColor", BackColor);
            XmlHelper.AddElement(xmlOut, "ForeColor", ForeColor);
            XmlHelper.AddElement(xmlOut, "GridColor", GridColor);
            xmlOut.WriteStartElement("RowStyles");
            foreach (ColorRule rule in ColorRules)
            {
                rule.SaveToXml(xmlOut, true);
            }
            xmlOut.WriteEndElement();

            UserInteractionSettings.SaveToXml(xmlOut);

            // Each query is written with true as its flag, while the selected query below uses
            // false.
            xmlOut.WriteStartElement("Queries");
            foreach (IMultiHdQuery query in Queries)
            {
                query.SaveToXml(xmlOut, true);
            }
            xmlOut.WriteEndElement();
            // The selected query is wrapped in its own SelectedQuery element. LoadFromXml passes
            // that wrapper node to MultiHdQuery.LoadFromXml.
            if (SelectedQuery != null)
            {
                xmlOut.WriteStartElement("SelectedQuery");
                SelectedQuery.SaveToXml(xmlOut, false);
                xmlOut.WriteEndElement();
            }
            XmlHelper.AddElement(xmlOut, "SplitterDistance", SplitterDistance);
            xmlOut.WriteStartElement("ExpandedTreeNodes");
            foreach (string text in ExpandedNodes)
            {
                // Each expanded node string becomes a Node child, which LoadFromXml reads back
                // through InnerXml.
                XmlHelper.AddElement(xmlOut, "Node", text);
            }
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "MinimumColumnWidth", MinimumColumnWidth);
            XmlHelper.AddElementEnum(xmlOut, "SelectedRowDisplayStyle", SelectedRowDisplayStyle);
            XmlHelper.AddElement(xmlOut, "ShowTable", ShowTable);
        }

        /// <summary>
        /// Overlays the registry-backed subset of settings, using each current value as the
        /// fallback for a missing entry. It reads the same keys SaveToRegistry writes. Enum
        /// settings are stored as integers and cast back. Columns are rebuilt, not merged.
        /// </summary>
        public void LoadFromRegistry()
        {
            MaxLiveRows = profiler.ReadProfileInt(registrySection, "MaxLiveRows", MaxLiveRows);
            MaxQueryRows = profiler.ReadProfileInt(registrySection, "MaxQueryRows", MaxQueryRows);
            AutoClearFilter = profiler.ReadProfileBool(registrySection, "AutoClearFilter", AutoClearFilter);
            ShowSignalTree = profiler.ReadProfileBool(registrySection, "ShowSignalTree", ShowSignalTree);
            AutoSelectNewRow = profiler.ReadProfileBool(registrySection, "AutoSelectNewRow", AutoSelectNewRow);
            ShowTable = profiler.ReadProfileBool(registrySection, "ShowTable", ShowTable);
            AutoSelectAllLiveIds = profiler.ReadProfileBool(registrySection, "AutoSelectAllLiveIds", AutoSelectAllLiveIds);
            UseMaxIdleTime = profiler.ReadProfileBool(registrySection, "UseMaxIdleTime", UseMaxIdleTime);
            MaxIdleTime = profiler.ReadProfileInt(registrySection, "MaxIdleTime", MaxIdleTime);
            ShowUnits = profiler.ReadProfileBool(registrySection, "ShowUnits", ShowUnits);
            ShowComments = profiler.ReadProfileBool(registrySection, "ShowComments", ShowComments);
            ShowDate = profiler.ReadProfileBool(registrySection, "ShowDate", ShowDate);
            ShowShortYear = profiler.ReadProfileBool(registrySection, "ShowShortYear", ShowShortYear);
            ShowMilliseconds = profiler.ReadProfileBool(registrySection, "ShowMilliseconds", ShowMilliseconds);
            InfoFieldColumnsAuto = profiler.ReadProfileBool(registrySection, "InfoFieldColumnsAuto", InfoFieldColumnsAuto);
            // Replaces Columns entirely, including the standard columns seeded by the constructor.
            LoadColumnsFromRegistry();
            CommandAll = profiler.ReadProfileBool(registrySection, "CommandAll", CommandAll);
            CommandOnSelect = profiler.ReadProfileBool(registrySection, "CommandOnSelect", CommandOnSelect);
            AutoTriggerInvisibleTable = profiler.ReadProfileBool(registrySection, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            UseTimePeriodOffset = profiler.ReadProfileBool(registrySection, "UseTimePeriodOffset", UseTimePeriodOffset);
            OffsetModeBeforeTimePeriod = (OffsetMode)profiler.ReadProfileInt(registrySection, "OffsetModeBeforeTimePeriod", (int)OffsetModeBeforeTimePeriod);
            OffsetValueBeforeTimePeriod = profiler.ReadProfileInt(registrySection, "OffsetValueBeforeTimePeriod", OffsetValueBeforeTimePeriod);
            OffsetModeAfterTimePeriod = (OffsetMode)profiler.ReadProfileInt(registrySection, "OffsetModeAfterTimePeriod", (int)OffsetModeAfterTimePeriod);
            OffsetValueAfterTimePeriod = profiler.ReadProfileInt(registrySection, "OffsetValueAfterTimePeriod", OffsetValueAfterTimePeriod);
            // Font values are kept under the name Font in the same section.
            scaledFont.LoadFromRegistry(profiler, registrySection, "Font");
            BackColor = profiler.ReadProfileColor(registrySection, "BackColor", BackColor);
            ForeColor = profiler.ReadProfileColor(registrySection, "ForeColor", ForeColor);
            GridColor = profiler.ReadProfileColor(registrySection, "GridColor", GridColor);
            MinimumColumnWidth = profiler.ReadProfileInt(registrySection, "MinimumColumnWidth", MinimumColumnWidth);
            SelectedRowDisplayStyle = (GridSelectedRowDisplayStyle) profiler.ReadProfileInt(registrySection, "SelectedRowDisplayStyle", (int)SelectedRowDisplayStyle);
        }

        /// <summary>
        /// Writes the same subset LoadFromRegistry reads, each value to its own key. ForeColor is
        /// written before BackColor, but the keys are distinct.
        /// </summary>
        public void SaveToRegistry()
        {
            profiler.WriteProfileInt(registrySection, "MaxLiveRows", MaxLiveRows);
            profiler.WriteProfileInt(registrySection, "MaxQueryRows", MaxQueryRows);
            profiler.WriteProfileBool(registrySection, "AutoClearFilter", AutoClearFilter);
            profiler.WriteProfileBool(registrySection, "ShowSignalTree", ShowSignalTree);
            profiler.WriteProfileBool(registrySection, "AutoSelectNewRow", AutoSelectNewRow);
            profiler.WriteProfileBool(registrySection, "ShowTable", ShowTable);
            profiler.WriteProfileBool(registrySection, "AutoSelectAllLiveIds", AutoSelectAllLiveIds);
            profiler.WriteProfileBool(registrySection, "UseMaxIdleTime", UseMaxIdleTime);
            profiler.WriteProfileInt(registrySection, "MaxIdleTime", MaxIdleTime);
            profiler.WriteProfileBool(registrySection, "ShowUnits", ShowUnits);
            profiler.WriteProfileBool(registrySection, "ShowComments", ShowComments);
            profiler.WriteProfileBool(registrySection, "ShowDate", ShowDate);
            profiler.WriteProfileBool(registrySection, "ShowShortYear", ShowShortYear);
            profiler.WriteProfileBool(registrySection, "ShowMilliseconds", ShowMilliseconds);
            profiler.WriteProfileBool(registrySection, "InfoFieldColumnsAuto", InfoFieldColumnsAuto);
            // Column names, widths and types go to three separate keys through
            // SaveColumnsToRegistry.
            SaveColumnsToRegistry();
            profiler.WriteProfileBool(registrySection, "CommandAll", CommandAll);
            profiler.WriteProfileBool(registrySection, "CommandOnSelect", CommandOnSelect);
            profiler.WriteProfileBool(registrySection, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            profiler.WriteProfileBool(registrySection, "UseTimePeriodOffset", UseTimePeriodOffset);
            profiler.WriteProfileInt(registrySection, "OffsetModeBeforeTimePeriod", (int)OffsetModeBeforeTimePeriod);
            profiler.WriteProfileInt(registrySection, "OffsetValueBeforeTimePeriod", OffsetValueBeforeTimePeriod);
            profiler.WriteProfileInt(registrySection, "OffsetModeAfterTimePeriod", (int)OffsetModeAfterTimePeriod);
            profiler.WriteProfileInt(registrySection, "OffsetValueAfterTimePeriod", OffsetValueAfterTimePeriod);
            scaledFont.SaveToRegistry(profiler, registrySection, "Font");
            profiler.WriteProfileColor(registrySection, "ForeColor", ForeColor);
            profiler.WriteProfileColor(registrySection, "BackColor", BackColor);
            profiler.WriteProfileColor(registrySection, "GridColor", GridColor);
            profiler.WriteProfileInt(registrySection, "MinimumColumnWidth", MinimumColumnWidth);
            profiler.WriteProfileInt(registrySection, "SelectedRowDisplayStyle", (int) SelectedRowDisplayStyle);
        }

        /// <summary>
        /// Keeps Columns in line with the fixed set of nine standard columns. It first drops any
        /// StandardColumn entry whose name is not in the set, then appends a new default column for
        /// each standard name not present. Presence is judged by name only, so a column of another
        /// type with a standard name counts as present. Existing entries keep their order and
        /// settings; new ones go to the end in the listed order.
        /// </summary>
        private void CheckStandardColumns()
        {
            // This list is built anew on each call, so appended columns are never shared between
            // calls or instances.
            List<TimePeriodColumn> standardColumns = new List<TimePeriodColumn>()
            {
                new TimePeriodColumn(StandardColumns.Name, TimePeriodColumnType.StandardColumn, true),
                new TimePeriodColumn(StandardColumns.StartTime, TimePeriodColumnType.StandardColumn, true),
                new TimePeriodColumn(StandardColumns.EndTime, TimePeriodColumnType.StandardColumn, true),
                new TimePeriodColumn(StandardColumns.StartTrigger, TimePeriodColumnType.StandardColumn, false),
                new TimePeriodColumn(StandardColumns.StopTrigger, TimePeriodColumnType.StandardColumn, false),
                new TimePeriodColumn(StandardColumns.StoreName, TimePeriodColumnType.StandardColumn, false),
                new TimePeriodColumn(StandardColumns.TimePeriodConfigName, TimePeriodColumnType.StandardColumn, false),
                new TimePeriodColumn(StandardColumns.AutoClosed, TimePeriodColumnType.StandardColumn, false),
                new TimePeriodColumn(StandardColumns.DataMissing, TimePeriodColumnType.StandardColumn, false),
            };
            // Check if some columns must be removed.
            for (int i = Columns.Count - 1; i >= 0; i--)
            {
                // Walks backwards so a removal does not skip the entry after the removed one.
                TimePeriodColumn col = Columns[i];
                if (col.ColumnType == TimePeriodColumnType.StandardColumn
                    && !standardColumns.Exists(c => c.Name == col.Name))
                {
                    Columns.RemoveAt(i);
                }
            }
            // check if a standard column must be added.
            foreach (TimePeriodColumn standardCol in standardColumns)
            {
                // For example, with Columns holding Name, a StandardColumn entry with a name
                // outside the set, and an info-field column, the second entry is removed and the
                // eight missing standard columns are appended after the info-field column.
                if (!Columns.Exists(c => c.Name == standardCol.Name))
                {
                    Columns.Add(standardCol);
                }
            }
        }

        /// <summary>
        /// Rebuilds Columns from three tab-separated registry strings written by
        /// SaveColumnsToRegistry, pairing entries by position. When nothing is stored, each string
        /// splits into one empty entry whose empty width fails to parse, so only the standard
        /// columns added by CheckStandardColumns remain.
        /// </summary>
        private void LoadColumnsFromRegistry()
        {
            // Column names must not contain a tab, since the tab separates entries in all three
            // strings.
            string[] names = profiler.ReadProfileString(registrySection, "ColumnNames", string.Empty).Split('\t');
            string[] widths = profiler.ReadProfileString(registrySection, "ColumnWidths", string.Empty).Split('\t');
            string[] types = profiler.ReadProfileString(registrySection, "ColumnTypes", string.Empty).Split('\t');
            Columns.Clear();
            // Only as many positions as the shortest list are used. For example, 3 names, 2 widths
            // and 3 types give arrayLength 2, so the third name is ignored.
            int arrayLength = Math.Min(Math.Min(names.Length, widths.Length), types.Length);
            for (int i = 0; i < arrayLength; i++)
            {
                // Enum.TryParse accepts the numeric form SaveColumnsToRegistry writes as well as
                // enum names. A value that does not parse becomes Undefined instead of dropping
                // the column.
                if (!Enum.TryParse(types[i], out TimePeriodColumnType colType))
                {
                    colType = TimePeriodColumnType.Undefined;
                }

                // A width that does not parse drops the whole entry, so its name and type are
                // lost.
                if (Int32.TryParse(widths[i], out int width))
                {
                    Columns.Add(new TimePeriodColumn(names[i], width, colType));
                }
            }
            CheckStandardColumns();
        }

        /// <summary>
        /// Stores names, widths and integer column types as three parallel tab-joined strings in
        /// Columns order, which LoadColumnsFromRegistry pairs by position.
        /// </summary>
        private void SaveColumnsToRegistry()
        {
            string names = string.Join("\t", Columns.Select(cd => cd.Name));
            string widths = string.Join("\t", Columns.Select(cd => cd.Width));
            string types = string.Join("\t", Columns.Select(cd => (int)cd.ColumnType));
            profiler.WriteProfileString(registrySection, "ColumnNames", names);
            profiler.WriteProfileString(registrySection, "ColumnWidths", widths);
            profiler.WriteProfileString(registrySection, "ColumnTypes", types);
        }

        /// <summary>
        /// Returns a new list holding the Columns entries of the given type in Columns order. The
        /// entries are the same objects, so changes to them show in the settings, while adding to
        /// or removing from the returned list does not.
        /// </summary>
        public List<TimePeriodColumn> GetColumns(TimePeriodColumnType columnType)
        {
            List<TimePeriodColumn> list = new List<TimePeriodColumn>();
            foreach (TimePeriodColumn col in Columns)
            {
                if (col.ColumnType == columnType)
                {
                    list.Add(col);
                }
            }
            return list;
        }

        /// <summary>
        /// Removes all standard columns, sets every remaining column's Width to -1, then lets
        /// CheckStandardColumns append new standard columns. As a result the standard columns move
        /// to the end of the list, after the remaining ones, with their default construction.
        /// </summary>
        internal void ResetColumns()
        {
            Columns.RemoveAll(c => c.ColumnType == TimePeriodColumnType.StandardColumn);
            Columns.ForEach(c => c.Width = -1);
            CheckStandardColumns();
        }

        /// <summary>
        /// Uses the copy constructor; see there for what is and is not copied.
        /// </summary>
        public TimePeriodsTableSettings Clone()
        {
            return new TimePeriodsTableSettings(this);
        }

        /// <summary>
        /// Field-by-field comparison of two settings objects, where a null argument gives false.
        /// MinimumColumnWidth is not compared. List counts are checked before the element-wise
        /// loops, so those loops can index the other object's lists without going out of range.
        /// Every list is compared in order, so the same entries in a different order count as
        /// different.
        /// </summary>
        public bool IsSame(TimePeriodsTableSettings other)
        {
            if (other == null) return false;
            if (Mode != other.Mode
                || MaxLiveRows != other.MaxLiveRows
                || MaxQueryRows != other.MaxQueryRows
                || AutoClearFilter != other.AutoClearFilter
                || ShowSignalTree != other.ShowSignalTree
                || AutoSelectNewRow != other.AutoSelectNewRow
                || UseGrouping != other.UseGrouping
                || GroupColumn != other.GroupColumn
                || AutoSelectAllLiveIds != other.AutoSelectAllLiveIds
                || ShowUnits != other.ShowUnits
                || ShowComments != other.ShowComments
                || ShowDate != other.ShowDate
                || ShowShortYear != other.ShowShortYear
                || ShowMilliseconds != other.ShowMilliseconds
                || ShowTable != other.ShowTable
                || UseMaxIdleTime != other.UseMaxIdleTime
                || MaxIdleTime != other.MaxIdleTime
            )
            {
                return false;
            }
            if (InfoFieldColumnsAuto != other.InfoFieldColumnsAuto)
            {
                return false;
            }
            if (CommandAll != other.CommandAll
                || CommandOnSelect != other.CommandOnSelect
                || AutoTriggerInvisibleTable != other.AutoTriggerInvisibleTable
                || UseTimePeriodOffset != other.UseTimePeriodOffset
                || OffsetModeBeforeTimePeriod != other.OffsetModeBeforeTimePeriod
                || OffsetValueBeforeTimePeriod != other.OffsetValueBeforeTimePeriod
                || OffsetModeAfterTimePeriod != other.OffsetModeAfterTimePeriod
                || OffsetValueAfterTimePeriod != other.OffsetValueAfterTimePeriod)
            {
                return false;
            }
            // Colors are compared by ARGB value, so a system color and a plain color with the same
            // ARGB compare equal. The cached fonts take part too, and each exists only after
            // GetFont has run on that instance.
            if ((scaledFont == null ? other.scaledFont != null : !scaledFont.IsSame(other.scaledFont))
                || (fontRegular == null ? other.fontRegular != null : !fontRegular.Equals(other.fontRegular))
                || (fontBold == null ? other.fontBold != null : !fontBold.Equals(other.fontBold))
                || (fontItalic == null ? other.fontItalic != null : !fontItalic.Equals(other.fontItalic))
                || (fontBoldItalic == null ? other.fontBoldItalic != null : !fontBoldItalic.Equals(other.fontBoldItalic))
                || BackColor.ToArgb() != other.BackColor.ToArgb()
                || ForeColor.ToArgb() != other.ForeColor.ToArgb()
                || GridColor.ToArgb() != other.GridColor.ToArgb()
                || SelectedRowDisplayStyle != other.SelectedRowDisplayStyle
                )
            {
                return false;
            }
            // A null UserInteractionSettings equals only another null one.
            if (UserInteractionSettings == null ? other.UserInteractionSettings != null : !UserInteractionSettings.IsSame(other.UserInteractionSettings))
            {
                return false;
            }
            // The selected query is compared with false as the second argument, the same as the
            // Queries loop below.
            if (SelectedQuery == null ? other.SelectedQuery != null : !SelectedQuery.Equals(other.SelectedQuery, false))
            {
                return false;
            }
            if (SplitterDistance != other.SplitterDistance)
            {
                return false;
            }
            if (LiveIds.Count != other.LiveIds.Count
                || ExpandedNodes.Count != other.ExpandedNodes.Count)
            {
                return false;
            }
            if (Columns.Count != other.Columns.Count
                || ColorRules.Count != other.ColorRules.Count
                || CommandRules.Count != other.CommandRules.Count
                || Queries.Count != other.Queries.Count)
            {
                return false;
            }
            if (!LiveIds.SequenceEqual(other.LiveIds)
                || !ExpandedNodes.SequenceEqual(other.ExpandedNodes))
            {
                return false;
            }
            // A null filter and an empty list count as different here.
            if ((StoreNameFilter == null) != (other.StoreNameFilter == null))
            {
                return false;
            }
            // Both filters are non-null at this point, so the sequences are compared in order.
            if(StoreNameFilter != null && !StoreNameFilter.SequenceEqual(other.StoreNameFilter))
            {
                return false;
            }
            for (int i = 0; i < Queries.Count; i++)
            {
                if (!Queries[i].Equals(other.Queries[i], false))
                {
                    return false;
                }
            }
            for (int i = 0; i < CommandRules.Count; i++)
            {
                if (!CommandRules[i].IsSame(other.CommandRules[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < ColorRules.Count; i++)
            {
                if (!ColorRules[i].IsSame(other.ColorRules[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < Columns.Count; i++)
            {
                if (!Columns[i].IsSame(other.Columns[i]))
                {
                    return false;
                }
            }
            // The sorted-column state is checked last, after all list comparisons have passed.
            if (!SortedColumns.IsSame(other.SortedColumns))
            {
                return false;
            }
            return true;
        }

        /// <returns>The time period keys for all LiveIDs which refer to specific time periods (meta or generic).</returns>
        public List<string> ConvertLiveIdsToTimePeriodKeys()
        {
            // Produces one key per live ID in LiveIds order, duplicates included. HdId splits each
            // ID into its store name and time period store name, and
            // InfoFieldMetaData.CreateTimePeriodKey combines the pair.
            List<string> keys = new List<string>();
            foreach(string liveId in LiveIds)
            {
                string storeName = HdId.GetStoreName(liveId);
                string timePeriodName = HdId.GetTimePeriodStoreName(liveId);
                keys.Add(qualelia.View.TimePeriodsTable.Data.InfoFieldMetaData.CreateTimePeriodKey(storeName, timePeriodName));
            }
            return keys;
        }

    }
}
