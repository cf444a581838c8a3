/*
 * Holds every option of a grid of events: play mode, row limits, filters, fonts and colors, color
 * and command rules, column layout, acknowledgement, offline queries and Pareto analysis. It moves
 * these values between its public fields, an XML document (LoadFromXml/SaveToXml) and a profile
 * store reached through IProfiler (LoadFromRegistry/SaveToRegistry). Each constructor first calls
 * Init to set built-in defaults and then LoadFromRegistry, so stored profile values override those
 * defaults before any XML is applied. The profile store holds only a scalar subset; lists, rules,
 * queries and Pareto options travel only through XML. A field added to the class needs matching
 * lines in Init, Clone, IsSame and whichever load/save pair should store it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using DevExpress.Data;
using qualelia.View.Utility.Enums;
using qualelia.View.Utility;
using qualelia.HD.Common;
using qualelia.Utilities.Interfaces;

namespace qualelia.View.EventTable
{
    public class EventTableSettings
    {
        /// <summary>
        /// Section name passed to every profiler read and write, so all profile keys of this class
        /// share one section.
        /// </summary>
        private const string section = "";
        /// <summary>
        /// Display name of the reserved color rule that SetAlarmOutgoingStyle inserts at the front
        /// of ColorRules and later searches for or removes; a loaded rule with this display name
        /// and exactly one expression is reused instead of adding a second one.
        /// </summary>
        internal const string AlarmOutStyleRuleName = "__ALARMOUTSTYLE__";

        /// <summary>
        /// Decides how SaveToXml remaps the play mode and which profiler Init obtains; Clone passes
        /// it to the new instance.
        /// </summary>
        private HostType hostType;
        /// <summary>
        /// Profile store used by LoadFromRegistry, SaveToRegistry and the UserInteractionSettings
        /// created in Init; it must be set before any of them run.
        /// </summary>
        private IProfiler profiler;


        // Settings
        public PlayMode Mode;
        public bool X1X2Mode;
        /// <summary>
        /// Defaults to 100 in Init, LoadFromXml and LoadFromRegistry alike; MaxQueryRows likewise
        /// defaults to 500 in all three.
        /// </summary>
        public int MaxRows;
        public int MaxQueryRows;
        public bool FullLiveSubset; //Show events that start before the query range? TRUE: use HiBeginTime & LoBeginTime in subset query; FALSE: use HiEndTime & LoEndTime (new style queries usually return only events that are completely within the range)
        public bool UseFilters;
        public List<InfoFieldFilter> InfoFieldFilters;
        public List<string> LiveIds;
        public bool AutoClearFilter;
        public bool ShowSignalTree;
        public bool AutoSelectNewRow;
        public bool UseMaxIdleTime;
        /// <summary>
        /// Defaults to 60; both loaders fall back to the current value when the entry is missing.
        /// </summary>
        public Int32 MaxIdleTime;
        public bool ShowDate;
        public bool ShowShortYear;
        public bool ShowMilliseconds;
        public bool UseGrouping;
        public string GroupField;
        public string GroupSignalId;
        /// <summary>
        /// Base font from which GetFont derives its four style variants; its ActualFont is checked
        /// against the cached variants on every GetFont call.
        /// </summary>
        public ScaledFont scaledFont = new ScaledFont(new Font("Arial", 9));
        /// <summary>
        /// Cache of style variants of scaledFont.ActualFont, filled lazily by UpdateFonts; Clone
        /// does not copy these, so a clone builds its own on its first GetFont call.
        /// </summary>
        private Font fontRegular;
        private Font fontBold;
        private Font fontItalic;
        private Font fontBoldItalic;
        public Color BackColor;
        public Color ForeColor;
        public Color GridColor;
        public bool CommandAll;
        public bool CommandOnSelect;
        public bool AutoTriggerInvisibleTable;
        public bool CommandPrecedingEvts;
        public List<ColorRule> ColorRules;
        public List<CommandRule> CommandRules;
        /// <summary>
        /// Column keys with widths for the normal grid, with a separate set for Pareto mode; Init
        /// fills both through the Reset methods.
        /// </summary>
        public GridVisibleColumns VisibleColumns;
        public GridVisibleColumns VisibleColumnsParetoMode;
        /// <summary>
        /// Sort settings kept apart for Pareto mode and for every other mode; ResetSortedColumns
        /// picks which one to clear.
        /// </summary>
        public GridSortedColumns SortedColumnsLiveMode;
        public GridSortedColumns SortedColumnsParetoMode;
        public bool AllowAck;
        public bool ForceAckComment;
        public bool AllowAckTextInput;
        public List<string> AckComments;
        public bool AutoColumnsFields;
        public List<string> ColumnFieldIds;
        public bool AutoAck;
        public bool LocalAck;
        public bool UseAlarmOutStyle;
        public UserInteractionSettings UserInteractionSettings;

        // Offline
        public List<IMultiHdQuery> Queries;
        /// <summary>
        /// Null means no query is selected; Clone and SaveToXml skip it when null, and IsSame
        /// treats two nulls as equal.
        /// </summary>
        public IMultiHdQuery SelectedQuery = null;
        public List<string> ExpandedNodes;
        public int SplitterDistance;
        public int MinimumColumnWidth;
        public GridSelectedRowDisplayStyle SelectedRowDisplayStyle;

        /// <summary>
        /// Stays null when built through the HostType constructor; every use goes through ?., so a
        /// null value only skips offline loading, saving and cloning, and IsSame then requires the
        /// other side to be null too.
        /// </summary>
        public OfflineEventTableSettingsBase OfflineSettings;

        /// <summary>
        /// Starts as the 14 days before construction; replaced outright whenever the XML carries a
        /// Pareto element.
        /// </summary>
        public QueryRange ParetoRange;
        public bool ParetoAlarmsOnly;
        /// <summary>
        /// When true, ParetoSignals stays empty after loading and the Signals element is neither
        /// read nor written.
        /// </summary>
        public bool ParetoUseLiveSignals;
        public List<string> ParetoSignals;
        

        /// <summary>
        /// Builds settings around a private copy of offlineSettings, which must not be null because
        /// it is cloned in both branches; bLoadFromRegistry only decides whether that copy is also
        /// overlaid with profile values.
        /// </summary>
        public EventTableSettings(OfflineEventTableSettingsBase offlineSettings, bool bLoadFromRegistry)
        {
            // Assigned before LoadFromRegistry so the ?. call there reaches the offline part and
            // reads its profile values too.
            if(bLoadFromRegistry)
                OfflineSettings = offlineSettings.Clone();
            Init(hostType);
            LoadFromRegistry();

            // Assigned after LoadFromRegistry, so the profile store never touches the offline part
            // and the copy keeps the values passed in.
            if(!bLoadFromRegistry)
                OfflineSettings = offlineSettings.Clone();
        }

        /// <summary>
        /// Builds defaults and then overlays profile values; OfflineSettings stays null here. Clone
        /// creates its instance through this constructor.
        /// </summary>
        public EventTableSettings(HostType hostType)
        {
            Init(hostType);
            LoadFromRegistry();
        }

        /// <summary>
        /// Resets every field except OfflineSettings to its built-in default and fetches the
        /// profiler for the host type; callers then run LoadFromRegistry, which depends on the
        /// profiler set here.
        /// </summary>
        private void Init(HostType hostType)
        {
            this.hostType = hostType;
            // Must come before the UserInteractionSettings creation below and before any profile
            // access, since both use this profiler.
            profiler = EventTablePlugin.GetProfiler(hostType);
            MaxRows = 100;
            MaxQueryRows = 500;
            Mode = PlayMode.Live;
            X1X2Mode = false;
            FullLiveSubset = false;
            InfoFieldFilters = new List<InfoFieldFilter>();
            LiveIds = new List<string>();
            AutoClearFilter = false;
            ShowSignalTree = false;
            AutoSelectNewRow = true;
            UseMaxIdleTime = false;
            MaxIdleTime = 60;
            UseFilters = false;
            ShowDate = true;
            ShowShortYear = true;
            ShowMilliseconds = false;
            UseGrouping = false;
            GroupSignalId = string.Empty;
            GroupField = string.Empty;
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            GridColor = SystemColors.ActiveBorder;
            CommandAll = true;
            CommandOnSelect = false;
            AutoTriggerInvisibleTable = false;
            CommandPrecedingEvts = false;
            ColorRules = new List<ColorRule>();
            CommandRules = new List<CommandRule>();
            // Builds new column objects rather than clearing the old ones, so references already
            // handed out to the old objects keep their contents.
            ResetVisibleColumns();
            ResetVisibleColumnsParetoMode();
            SortedColumnsLiveMode = new GridSortedColumns();
            SortedColumnsParetoMode = new GridSortedColumns();
            AllowAck = true;
            ForceAckComment = false;
            AllowAckTextInput = true;
            AckComments = new List<string>();
            AutoColumnsFields = true;
            ColumnFieldIds = new List<string>();
            AutoAck = false;
            LocalAck = false;
            UseAlarmOutStyle = false;
            UserInteractionSettings = new UserInteractionSettings(profiler);

            Queries = new List<IMultiHdQuery>();
            SelectedQuery = null;
            ExpandedNodes = new List<string>();
            SplitterDistance = 200;
            MinimumColumnWidth = 100;
            SelectedRowDisplayStyle = GridSelectedRowDisplayStyle.Frame;

            // Pareto range ends now and starts 14 days earlier: with ticksEnd = T the start is T -
            // 14 * 864,000,000,000 ticks, that is T - 12,096,000,000,000.
            long ticksEnd = DateTime.UtcNow.Ticks;
            ParetoRange = new QueryRange(false, true, new TimeRangeUtc(ticksEnd - TimeSpan.FromDays(14).Ticks, ticksEnd, true), QueryRange.RangeUnit.Days);
            ParetoAlarmsOnly = false;
            ParetoUseLiveSignals = true;
            ParetoSignals = new List<string>();
        }

        /// <summary>
        /// Creates the copy through the HostType constructor, which has already run Init and
        /// LoadFromRegistry, and then overwrites every field with this instance's values. Rules,
        /// queries, column objects, the scaled font and the Pareto range are cloned one by one;
        /// InfoFieldFilters, ExpandedNodes and ParetoSignals get new lists that hold the same
        /// elements.
        /// </summary>
        public EventTableSettings Clone()
        {
            EventTableSettings clone = new EventTableSettings(hostType);
            clone.Mode = Mode;
            clone.X1X2Mode = X1X2Mode;
            clone.MaxRows = MaxRows;
            clone.MaxQueryRows = MaxQueryRows;
            // LiveIds, AckComments and ColumnFieldIds are still empty in the new instance because
            // neither Init nor LoadFromRegistry fills them, so AddRange yields an exact copy.
            clone.LiveIds.AddRange(LiveIds);
            clone.FullLiveSubset = FullLiveSubset;
            clone.AutoClearFilter = AutoClearFilter;
            clone.ShowSignalTree = ShowSignalTree;
            clone.AutoSelectNewRow = AutoSelectNewRow;
            clone.UseMaxIdleTime = UseMaxIdleTime;
            clone.MaxIdleTime = MaxIdleTime;
            clone.UseFilters = UseFilters;
            // A new list, but the filter objects themselves are shared with the source instance.
            clone.InfoFieldFilters = new List<InfoFieldFilter>(InfoFieldFilters);
            clone.ShowDate = ShowDate;
            clone.ShowShortYear = ShowShortYear;
            clone.ShowMilliseconds = ShowMilliseconds;
            clone.UseGrouping = UseGrouping;
            clone.GroupField = GroupField;
            clone.GroupSignalId = GroupSignalId;
            clone.scaledFont = scaledFont.Clone();
            clone.BackColor = BackColor;
            clone.ForeColor = ForeColor;
            clone.GridColor = GridColor;
            clone.CommandAll = CommandAll;
            clone.CommandOnSelect = CommandOnSelect;
            clone.AutoTriggerInvisibleTable = AutoTriggerInvisibleTable;
            clone.CommandPrecedingEvts = CommandPrecedingEvts;
            // Clearing first matters: LoadFromRegistry in the constructor may already have
            // inserted the alarm outgoing rule, and without Clear the clone would hold that rule
            // twice.
            clone.ColorRules.Clear();
            ColorRules.ForEach(delegate(ColorRule r) { clone.ColorRules.Add(r.Clone()); });
            clone.CommandRules.Clear();
            CommandRules.ForEach(delegate(CommandRule r) { clone.CommandRules.Add(r.Clone()); });
            // Replaces the column objects that Init built and LoadFromRegistry filled, so only
            // this instance's layout carries over.
            clone.VisibleColumns = VisibleColumns.Clone();
            clone.VisibleColumnsParetoMode = VisibleColumnsParetoMode.Clone();
            clone.SortedColumnsLiveMode = SortedColumnsLiveMode.Clone();
            clone.SortedColumnsParetoMode = SortedColumnsParetoMode.Clone();
            clone.AllowAck = AllowAck;
            clone.ForceAckComment = ForceAckComment;
            clone.AllowAckTextInput = AllowAckTextInput;
            clone.AckComments.AddRange(AckComments);
            clone.AutoColumnsFields = AutoColumnsFields;
            clone.ColumnFieldIds.AddRange(ColumnFieldIds);
            clone.AutoAck = AutoAck;
            clone.LocalAck = LocalAck;
            clone.UseAlarmOutStyle = UseAlarmOutStyle;
            clone.UserInteractionSettings = UserInteractionSettings.Clone();

            clone.Queries.Clear();
            Queries.ForEach(delegate(IMultiHdQuery q) { clone.Queries.Add(q.Clone()); });
            // Without a selection the clone keeps the null that Init left.
            if(SelectedQuery != null)
                clone.SelectedQuery = SelectedQuery.Clone();
            clone.SplitterDistance = SplitterDistance;
            clone.ExpandedNodes = new List<string>(ExpandedNodes);
            clone.MinimumColumnWidth = MinimumColumnWidth;
            clone.SelectedRowDisplayStyle = SelectedRowDisplayStyle;
            clone.ParetoRange = ParetoRange.Clone();
            clone.ParetoAlarmsOnly = ParetoAlarmsOnly;
            clone.ParetoUseLiveSignals = ParetoUseLiveSignals;
            clone.ParetoSignals = new List<string>(ParetoSignals);

            // A null OfflineSettings stays null in the clone.
            clone.OfflineSettings = OfflineSettings?.Clone();

            return clone;
        }

        /// <summary>
        /// Rebuilds each cached style variant only when it is missing or its family or size no
        /// longer matches scaledFont.ActualFont, so repeated GetFont calls reuse the same Font
        /// objects. Example: after the scaled font changes from 9 to 12 points, the next call
        /// builds all four variants again at 12 points.
        /// </summary>
        private void UpdateFonts()
        {
            if (fontBold == null || fontBold.FontFamily != scaledFont.ActualFont.FontFamily ||
                fontBold.Size != scaledFont.ActualFont.Size)
                fontBold = new Font(scaledFont.ActualFont, FontStyle.Bold);
            if (fontItalic == null || fontItalic.FontFamily != scaledFont.ActualFont.FontFamily ||
                fontItalic.Size != scaledFont.ActualFont.Size)
                fontItalic = new Font(scaledFont.ActualFont, FontStyle.Italic);
            if (fontRegular == null || fontRegular.FontFamily != scaledFont.ActualFont.FontFamily ||
                fontRegular.Size != scaledFont.ActualFont.Size)
                fontRegular = new Font(scaledFont.ActualFont, FontStyle.Regular);
            if (fontBoldItalic == null || fontBoldItalic.FontFamily != scaledFont.ActualFont.FontFamily ||
                fontBoldItalic.Size != scaledFont.ActualFont.Size)
                fontBoldItalic = new Font(scaledFont.ActualFont, FontStyle.Bold|FontStyle.Italic);
        }

        /// <summary>
        /// Returns one of the four cached variants; bold and italic together take precedence, so
        /// GetFont(true, true) yields the bold-italic font rather than the bold one. The same
        /// instance comes back on later calls until the base font changes, so callers share it.
        /// </summary>
        public Font GetFont(bool bold, bool italic)
        {
            UpdateFonts();

            if (bold && italic)
                return fontBoldItalic;
            else if (bold)
                return fontBold;
            else if (italic)
                return fontItalic;
            else
                return fontRegular;
        }

        /// <summary>
        /// Overlays the values found under xmlIn onto this instance; a null node leaves everything
        /// unchanged. A missing element falls back either to a literal default (MaxRows,
        /// CommandAll, Mode and others) or to the current field value, so a partial document resets
        /// the first group but keeps the second. Every list is cleared before its children are
        /// read, so the XML replaces rather than appends.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            if (xmlIn == null) return;
            // Literal defaults here mirror Init, so a missing element restores the built-in value
            // rather than keeping the current one.
            MaxRows = XmlHelper.LoadElementInt(xmlIn, "MaxRows", 100);
            MaxQueryRows = XmlHelper.LoadElementInt(xmlIn, "MaxQueryRows", 500);
            CommandAll = XmlHelper.LoadElementBool(xmlIn, "CommandAll", true);
            CommandOnSelect = XmlHelper.LoadElementBool(xmlIn, "CommandOnSelect", false);
            AutoTriggerInvisibleTable = XmlHelper.LoadElementBool(xmlIn, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            CommandPrecedingEvts = XmlHelper.LoadElementBool(xmlIn, "CommandPrevious", false);
            FullLiveSubset = XmlHelper.LoadElementBool(xmlIn, "FullLiveSubset", false);
            UseFilters = XmlHelper.LoadElementBool(xmlIn, "UseFilters", false);
            // Stored as the enum's integer value; a missing element gives 0 cast to PlayMode.
            Mode = (PlayMode)XmlHelper.LoadElementInt(xmlIn, "Mode", 0);
            X1X2Mode = XmlHelper.LoadElementBool(xmlIn, "X1X2Mode", false);
            AutoClearFilter = XmlHelper.LoadElementBool(xmlIn, "AutoClearFilter", false);
            ShowSignalTree = XmlHelper.LoadElementBool(xmlIn, "ShowSignalTree", false);
            AutoSelectNewRow = XmlHelper.LoadElementBool(xmlIn, "AutoSelectNewRow", AutoSelectNewRow);
            UseMaxIdleTime = XmlHelper.LoadElementBool(xmlIn, "UseMaxIdleTime", UseMaxIdleTime);
            MaxIdleTime = XmlHelper.LoadElementInt(xmlIn, "MaxIdleTime", MaxIdleTime);
            ShowDate = XmlHelper.LoadElementBool(xmlIn, "ShowDate", ShowDate);
            ShowShortYear = XmlHelper.LoadElementBool(xmlIn, "ShowShortYear", ShowShortYear);
            ShowMilliseconds = XmlHelper.LoadElementBool(xmlIn, "ShowMilliseconds", ShowMilliseconds);
            UseGrouping = XmlHelper.LoadElementBool(xmlIn, "UseGrouping", UseGrouping);
            GroupField = XmlHelper.LoadElementString(xmlIn, "GroupField", GroupField);
            GroupSignalId = XmlHelper.LoadElementString(xmlIn, "GroupSignalId", GroupSignalId);
            scaledFont.LoadFromXml("Font", xmlIn);
            BackColor = (Color)XmlHelper.LoadElementColor(xmlIn, "Back", BackColor);
            ForeColor = (Color)XmlHelper.LoadElementColor(xmlIn, "Fore", ForeColor);
            GridColor = (Color)XmlHelper.LoadElementColor(xmlIn, "Grid", GridColor);
            LiveIds.Clear();
            // Takes the text of each ChannelId under Live; an absent Live element yields no nodes
            // and leaves LiveIds empty.
            XmlNodeList nodes = xmlIn.SelectNodes("child::Live/child::ChannelId");
            if (nodes != null)
                foreach (XmlNode n in nodes)
                {
                    LiveIds.Add(n.InnerText);
                }
            InfoFieldFilters.Clear();
            nodes = xmlIn.SelectNodes("child::InfoFilters/child::*");
            if (nodes != null)
                foreach (XmlNode n in nodes)
                {
                    // Each child element, whatever its name, is parsed as one filter; the rule and
                    // comment sections below follow the same pattern.
                    InfoFieldFilters.Add(InfoFieldFilter.LoadFromXml(n, false));
                }
            // Loaded before SetAlarmOutgoingStyle runs further down, so that call can find a
            // stored alarm outgoing rule instead of inserting a second one.
            ColorRules.Clear();
            nodes = xmlIn.SelectNodes("child::RowStyles/child::*");
            if (nodes != null)
                foreach (XmlNode n in nodes)
                {
                    ColorRules.Add(ColorRule.LoadFromXml(n, false));
                }
            CommandRules.Clear();
            nodes = xmlIn.SelectNodes("child::Commands/child::*");
            if (nodes != null)
                foreach (XmlNode n in nodes)
                {
                    CommandRules.Add(CommandRule.LoadFromXml(n, false));
                }
            // Each column object reads its own section by the name given here; these names must
            // match the ones SaveToXml passes.
            VisibleColumns.LoadFromXml(xmlIn, "Columns");
            VisibleColumnsParetoMode.LoadFromXml(xmlIn, "ColumnsParetoMode");
            SortedColumnsLiveMode.LoadFromXml(xmlIn, "SortedColumnsLiveMode");
            SortedColumnsParetoMode.LoadFromXml(xmlIn, "SortedColumnsParetoMode");
            AllowAck = XmlHelper.LoadElementBool(xmlIn, "AllowAck", AllowAck);
            ForceAckComment = XmlHelper.LoadElementBool(xmlIn, "ForceAckComment", ForceAckComment);
            AllowAckTextInput = XmlHelper.LoadElementBool(xmlIn, "AllowAckTextInput", AllowAckTextInput);
            AckComments.Clear();
            nodes = xmlIn.SelectNodes("child::AckComments/child::*");
            if (nodes != null)
                foreach (XmlNode n in nodes)
                {
                    AckComments.Add(n.InnerText);
                }
            AutoColumnsFields = XmlHelper.LoadElementBool(xmlIn, "AutoColumnsFields", AutoColumnsFields);
            ColumnFieldIds.Clear();
            nodes = xmlIn.SelectNodes("child::ColumnFieldIds/child::*");
            if (nodes != null)
                foreach (XmlNode n in nodes)
                {
                    ColumnFieldIds.Add(n.InnerText);
                }
            // When UseColumnFields is present and false, the IDs just read are discarded;
            // SaveToXml never writes that element, so documents it produces keep their IDs.
            if (!XmlHelper.LoadElementBool(xmlIn, "UseColumnFields", true)) ColumnFieldIds.Clear();
            LocalAck = XmlHelper.LoadElementBool(xmlIn, "AlarmLocalAck", LocalAck);
            AutoAck = XmlHelper.LoadElementBool(xmlIn, "AlarmAutoAck", AutoAck);
            // Goes through SetAlarmOutgoingStyle rather than a plain assignment so the reserved
            // rule in ColorRules is added or removed to match the flag.
            SetAlarmOutgoingStyle(XmlHelper.LoadElementBool(xmlIn, "AlarmUseOutStyle", UseAlarmOutStyle));
            UserInteractionSettings.LoadFromXml(xmlIn);

            // Offline
            Queries.Clear();
            // The indexer returns the first direct child with that name or null, so a missing
            // Queries element leaves the list empty.
            var queryNodes = xmlIn["Queries"]?.ChildNodes;
            if (queryNodes != null)
                foreach (XmlNode n in queryNodes)
                    Queries.Add(MultiEventQuery.LoadFromXml(n, false));

            // The older MultiQuery element name is accepted when SelectedQuery is absent; with
            // neither present, SelectedQuery keeps its current value rather than being reset to
            // null.
            XmlNode selectedQueryNode = xmlIn["SelectedQuery"];
            if (selectedQueryNode == null)
                selectedQueryNode = xmlIn["MultiQuery"]; //legacy

            if (selectedQueryNode != null)
                SelectedQuery = MultiEventQuery.LoadFromXml(selectedQueryNode, false);

            SplitterDistance = XmlHelper.LoadElementInt(xmlIn, "SplitterDistance", SplitterDistance);

            ExpandedNodes.Clear();
            var expandedTreeNodes = xmlIn["ExpandedTreeNodes"]?.ChildNodes;
            if (expandedTreeNodes != null)
                foreach (var itemObj in expandedTreeNodes)
                {
                    var item = (XmlNode)itemObj;
                    string innerXml = item.InnerXml;
                    ExpandedNodes.Add(innerXml);
                }

            MinimumColumnWidth = XmlHelper.LoadElementInt(xmlIn, "MinimumColumnWidth", MinimumColumnWidth);
            SelectedRowDisplayStyle = XmlHelper.LoadElementEnum<GridSelectedRowDisplayStyle>(xmlIn, "SelectedRowDisplayStyle", SelectedRowDisplayStyle);

            // The offline part reads its own elements from the same node as this class.
            OfflineSettings?.LoadFromXml(xmlIn);

            //Pareto
            var paretoNode = xmlIn["Pareto"];
            // Without a Pareto element all Pareto fields keep their current values; with one,
            // ParetoRange is replaced by whatever QueryRange parses from it.
            if(paretoNode != null)
            {
                ParetoAlarmsOnly = XmlHelper.LoadElementBool(paretoNode, "AlarmsOnly", ParetoAlarmsOnly);
                ParetoUseLiveSignals = XmlHelper.LoadElementBool(paretoNode, "UseLiveSignals", ParetoUseLiveSignals);
                ParetoRange = QueryRange.LoadFromXml(paretoNode, true);
                ParetoSignals.Clear();
                // Signals are read only when live signals are off, matching SaveToXml, which
                // writes them under the same condition; ParetoUseLiveSignals must therefore be
                // loaded before this test.
                if(!ParetoUseLiveSignals)
                {
                    var paretoSignals = paretoNode["Signals"]?.ChildNodes;
                    if(paretoSignals != null)
                        foreach(XmlNode n in paretoSignals)
                            ParetoSignals.Add(n.InnerText);
                }
            }
        }

        /// <summary>
        /// Writes the settings as child elements at the writer's current position, so the caller
        /// must open and later close the enclosing element. The element order differs from
        /// LoadFromXml, which finds every value by name or path.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            // Only the written value is remapped; Mode in memory stays as it is. Example: a paused
            // table is saved as Offline on HDViewer and as Live on any other host, while Query is
            // saved unchanged on both.
            PlayMode playMode = Mode;

            //Make sure these modes are saved correctly depending on the Viewer or Remote application the modes are compatible with
            if (hostType == HostType.HDViewer)
            {
                if (Mode != PlayMode.Query)
                    playMode = PlayMode.Offline;
            }
            else //qualelia.View
            {
                if (Mode == PlayMode.Pause)
                    playMode = PlayMode.Live;
            }

            // Written as its integer value, which LoadFromXml casts back to PlayMode.
            XmlHelper.AddElement(xmlOut, "Mode", (int)playMode);
            XmlHelper.AddElement(xmlOut, "X1X2Mode", X1X2Mode);
            XmlHelper.AddElement(xmlOut, "FullLiveSubset", FullLiveSubset);
            XmlHelper.AddElement(xmlOut, "UseFilters", UseFilters);
            XmlHelper.AddElement(xmlOut, "CommandAll", CommandAll);
            XmlHelper.AddElement(xmlOut, "CommandOnSelect", CommandOnSelect);
            XmlHelper.AddElement(xmlOut, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            XmlHelper.AddElement(xmlOut, "CommandPrevious", CommandPrecedingEvts);
            XmlHelper.AddElement(xmlOut, "MaxRows", MaxRows);
            XmlHelper.AddElement(xmlOut, "MaxQueryRows", MaxQueryRows);
            XmlHelper.AddElement(xmlOut, "AutoClearFilter", AutoClearFilter);
            XmlHelper.AddElement(xmlOut, "ShowSignalTree", ShowSignalTree);
            XmlHelper.AddElement(xmlOut, "AutoSelectNewRow", AutoSelectNewRow);
            XmlHelper.AddElement(xmlOut, "UseMaxIdleTime", UseMaxIdleTime);
            XmlHelper.AddElement(xmlOut, "MaxIdleTime", MaxIdleTime);
            XmlHelper.AddElement(xmlOut, "ShowDate", ShowDate);
            XmlHelper.AddElement(xmlOut, "ShowShortYear", ShowShortYear);
            XmlHelper.AddElement(xmlOut, "ShowMilliseconds", ShowMilliseconds);
            XmlHelper.AddElement(xmlOut, "UseGrouping", UseGrouping);
            XmlHelper.AddElement(xmlOut, "GroupField", GroupField);
            XmlHelper.AddElement(xmlOut, "GroupSignalId", GroupSignalId);
            scaledFont.SaveToXml("Font", xmlOut);
            XmlHelper.AddElement(xmlOut, "Back", BackColor);
            XmlHelper.AddElement(xmlOut, "Fore", ForeColor);
            XmlHelper.AddElement(xmlOut, "Grid", GridColor);
            // Each list gets its own container element so the child paths used by LoadFromXml find
            // it; an empty list still writes an empty container.
            xmlOut.WriteStartElement("Live");
            LiveIds.ForEach(delegate(string id) { XmlHelper.AddElement(xmlOut, "ChannelId", id); });
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("InfoFilters");
            InfoFieldFilters.ForEach(delegate(InfoFieldFilter filter) { filter.SaveToXml(xmlOut, true); });
            xmlOut.WriteEndElement();
            VisibleColumns.SaveToXml(xmlOut, "Columns");
            VisibleColumnsParetoMode.SaveToXml(xmlOut, "ColumnsParetoMode");
            SortedColumnsLiveMode.SaveToXml(xmlOut, "SortedColumnsLiveMode");
            SortedColumnsParetoMode.SaveToXml(xmlOut, "SortedColumnsParetoMode");
            xmlOut.WriteStartElement("RowStyles");
            ColorRules.ForEach(delegate(ColorRule r) { r.SaveToXml(xmlOut, true); });
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("Commands");
            CommandRules.ForEach(delegate(CommandRule r) { r.SaveToXml(xmlOut, true); });
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "AllowAck", AllowAck);
            XmlHelper.AddElement(xmlOut, "ForceAckComment", ForceAckComment);
            XmlHelper.AddElement(xmlOut, "AllowAckTextInput", AllowAckTextInput);
            xmlOut.WriteStartElement("AckComments");
            AckComments.ForEach(delegate(string c) { XmlHelper.AddElement(xmlOut, "Comment", c); });
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "AutoColumnsFields", AutoColumnsFields);
            xmlOut.WriteStartElement("ColumnFieldIds");
            ColumnFieldIds.ForEach(delegate(string f) { XmlHelper.AddElement(xmlOut, "Field", f); });
            xmlOut.WriteEndElement();
            // UserInteractionSettings writes its own elements at this level, and LoadFromXml hands
            // it the same node.
            UserInteractionSettings.SaveToXml(xmlOut);

            XmlHelper.AddElement(xmlOut, "AlarmLocalAck", LocalAck);
            XmlHelper.AddElement(xmlOut, "AlarmAutoAck", AutoAck);
            // Written as the plain flag; on load SetAlarmOutgoingStyle reconciles it with the
            // rules saved under RowStyles.
            XmlHelper.AddElement(xmlOut, "AlarmUseOutStyle", UseAlarmOutStyle);

            // Offline
            xmlOut.WriteStartElement("Queries");
            // Each stored query is written with the flag true, while SelectedQuery below is
            // written with false inside an explicit SelectedQuery wrapper that LoadFromXml looks
            // up by name.
            foreach (IMultiHdQuery q in Queries)
                q.SaveToXml(xmlOut, true);
            xmlOut.WriteEndElement();

            // Skipped when null, so loading the file later keeps whatever SelectedQuery the target
            // instance already had.
            if (SelectedQuery != null)
            {
                xmlOut.WriteStartElement("SelectedQuery");
                SelectedQuery.SaveToXml(xmlOut, false);
                xmlOut.WriteEndElement();
            }

            XmlHelper.AddElement(xmlOut, "SplitterDistance", SplitterDistance);

            xmlOut.WriteStartElement("ExpandedTreeNodes");
            foreach (string node in ExpandedNodes)
            {
                XmlHelper.AddElement(xmlOut, "Node", node);
            }
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "MinimumColumnWidth", MinimumColumnWidth);
            XmlHelper.AddElementEnum(xmlOut, "SelectedRowDisplayStyle", SelectedRowDisplayStyle);

            // Writes nothing when OfflineSettings is null.
            OfflineSettings?.SaveToXml(xmlOut);

            //Pareto settings
            xmlOut.WriteStartElement("Pareto");
            // The Pareto element is always written, so loading a file produced here always
            // replaces ParetoRange.
            ParetoRange.SaveToXml(xmlOut, true);
            XmlHelper.AddElement(xmlOut, "AlarmsOnly", ParetoAlarmsOnly);
            XmlHelper.AddElement(xmlOut, "UseLiveSignals", ParetoUseLiveSignals);
            if (!ParetoUseLiveSignals)
            {
                xmlOut.WriteStartElement("Signals");
                // Each signal ID becomes one Signal element, read back through its InnerText.
                ParetoSignals.ForEach(delegate (string id) { XmlHelper.AddElement(xmlOut, "Signal", id); });
                xmlOut.WriteEndElement();   //Signals
            }
            xmlOut.WriteEndElement();   //Pareto
        }

        /// <summary>
        /// Sets UseAlarmOutStyle and keeps ColorRules in step with it. Enabling returns an existing
        /// reserved rule or inserts a new one, a Trigger equals "1" expression drawn in window text
        /// on window background, regular style, Alarm style mode, and returns it. Disabling removes
        /// the reserved rule and returns null.
        /// </summary>
        public ColorRule SetAlarmOutgoingStyle(bool enabled)
        {
            UseAlarmOutStyle = enabled;

            if(enabled)
            {
                foreach(ColorRule rule in ColorRules)
                {
                    // A match needs both the reserved DisplayName and a single expression; a rule
                    // with that name but another expression count is not reused, and a new rule is
                    // added beside it.
                    if(rule.DisplayName == AlarmOutStyleRuleName && rule.Expressions.Count == 1)
                        return rule;
                }

                ColorRule newRule = new ColorRule(AlarmOutStyleRuleName, new List<RuleExpression>() { new RuleExpression(RuleField.Trigger, "1") },
                                           false, new ColorStyle(SystemColors.WindowText, SystemColors.Window, FontStyle.Regular),
                                           StyleModes.Alarm);

                // Index 0 places the rule ahead of every other rule in ColorRules order.
                ColorRules.Insert(0, newRule);
                return newRule;
            }
            else
            {
                // Removes every rule whose Name equals the reserved name, not just the first one.
                ColorRules.RemoveAll(x => x.Name == AlarmOutStyleRuleName);
                return null;
            }
        }

        ////////////////////////////////////////////////////////
        /// Load/Save Registry
        public void LoadFromRegistry()
        {
            // Reads the scalar settings from the profiler, each with a default used when the key
            // is missing; lists, rules, queries, Pareto options, the Pareto columns and the sort
            // orders are not stored here and keep their values.
            scaledFont.LoadFromRegistry(profiler, section, "font");
            ForeColor = profiler.ReadProfileColor(section, "foreColor", ForeColor);
            BackColor = profiler.ReadProfileColor(section, "backColor", BackColor);
            GridColor = profiler.ReadProfileColor(section, "gridColor", GridColor);
            // Literal defaults here match Init, so a missing key restores the built-in value.
            MaxRows = profiler.ReadProfileInt(section, "maxRows", 100);
            MaxQueryRows = profiler.ReadProfileInt(section, "maxQueryRows", 500);
            CommandAll = profiler.ReadProfileBool(section, "commandAll", true);
            CommandOnSelect = profiler.ReadProfileBool(section, "commandOnSelect", false);
            AutoTriggerInvisibleTable = profiler.ReadProfileBool(section, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            CommandPrecedingEvts = profiler.ReadProfileBool(section, "commandPrevious", false);
            FullLiveSubset = profiler.ReadProfileBool(section, "fullLiveSubset", false);
            UseFilters = profiler.ReadProfileBool(section, "UseFilters", false);
            AutoClearFilter = profiler.ReadProfileBool(section, "AutoClearFilter", false);
            ShowSignalTree = profiler.ReadProfileBool(section, "ShowSignalTree", false);
            AutoSelectNewRow = profiler.ReadProfileBool(section, "AutoSelectNewRow", AutoSelectNewRow);
            UseMaxIdleTime = profiler.ReadProfileBool(section, "UseMaxIdleTime", UseMaxIdleTime);
            MaxIdleTime = profiler.ReadProfileInt(section, "MaxIdleTime", MaxIdleTime);
            ShowDate = profiler.ReadProfileBool(section, "ShowDate", true);
            ShowShortYear = profiler.ReadProfileBool(section, "ShowShortYear", true);
            ShowMilliseconds = profiler.ReadProfileBool(section, "showMilliseconds", false);
            UseGrouping = profiler.ReadProfileBool(section, "UseGrouping", false);
            GroupField = profiler.ReadProfileString(section, "GroupField", string.Empty);
            GroupSignalId = profiler.ReadProfileString(section, "GroupSignalId", string.Empty);
            // Only the live-mode column layout is kept in the profile store; the Pareto columns
            // and both sort orders travel only through XML.
            VisibleColumns.LoadFromRegistry(profiler, section, "columns");
            AllowAck = profiler.ReadProfileBool(section, "AllowAck", true);
            ForceAckComment = profiler.ReadProfileBool(section, "ForceAckComment", false);
            AllowAckTextInput = profiler.ReadProfileBool(section, "AllowAckTextInput", true);
            AutoColumnsFields = profiler.ReadProfileBool(section, "AutoColumnsFields", true);
            AutoAck = profiler.ReadProfileBool(section, "AlarmAutoAck", false);
            LocalAck = profiler.ReadProfileBool(section, "AlarmLocalAck", false);
            // Because this key defaults to true, a profile without it turns on the alarm outgoing
            // style and inserts the reserved rule into ColorRules.
            SetAlarmOutgoingStyle(profiler.ReadProfileBool(section, "AlarmUseOutStyle", true));
            MinimumColumnWidth = profiler.ReadProfileInt(section, "MinimumColumnWidth", MinimumColumnWidth);
            // Stored as the enum's integer value and cast back on read.
            SelectedRowDisplayStyle = (GridSelectedRowDisplayStyle)profiler.ReadProfileInt(section, "SelectedRowDisplayStyle", (int)SelectedRowDisplayStyle);
            // Reaches the offline part only when OfflineSettings was assigned before this call, as
            // in the constructor taking offlineSettings with bLoadFromRegistry true.
            OfflineSettings?.LoadFromRegistry(profiler, section);
        }

        /// <summary>
        /// Writes the same keys LoadFromRegistry reads, with the same names and case (for example
        /// showMilliseconds and AlarmUseOutStyle), so a save followed by a load restores these
        /// fields.
        /// </summary>
        public void SaveToRegistry()
        {
            scaledFont.SaveToRegistry(profiler, section, "font");
            profiler.WriteProfileColor(section, "foreColor", ForeColor);
            profiler.WriteProfileColor(section, "backColor", BackColor);
            profiler.WriteProfileColor(section, "gridColor", GridColor);
            profiler.WriteProfileInt(section, "maxRows", MaxRows);
            profiler.WriteProfileInt(section, "maxQueryRows", MaxQueryRows);
            profiler.WriteProfileBool(section, "commandAll", CommandAll);
            profiler.WriteProfileBool(section, "commandOnSelect", CommandOnSelect);
            profiler.WriteProfileBool(section, "AutoTriggerInvisibleTable", AutoTriggerInvisibleTable);
            profiler.WriteProfileBool(section, "commandPrevious", CommandPrecedingEvts);
            profiler.WriteProfileBool(section, "fullLiveSubset", FullLiveSubset);
            profiler.WriteProfileBool(section, "UseFilters", UseFilters);
            profiler.WriteProfileBool(section, "AutoClearFilter", AutoClearFilter);
            profiler.WriteProfileBool(section, "ShowSignalTree", ShowSignalTree);
            profiler.WriteProfileBool(section, "AutoSelectNewRow", AutoSelectNewRow);
            profiler.WriteProfileBool(section, "UseMaxIdleTime", UseMaxIdleTime);
            profiler.WriteProfileInt(section, "MaxIdleTime", MaxIdleTime);
            profiler.WriteProfileBool(section, "ShowDate", ShowDate);
            profiler.WriteProfileBool(section, "ShowShortYear", ShowShortYear);
            profiler.WriteProfileBool(section, "showMilliseconds", ShowMilliseconds);
            profiler.WriteProfileBool(section, "UseGrouping", UseGrouping);
            profiler.WriteProfileString(section, "GroupField", GroupField);
            profiler.WriteProfileString(section, "GroupSignalId", GroupSignalId);
            VisibleColumns.SaveToRegistry(profiler, section, "columns");
            profiler.WriteProfileBool(section, "AllowAck", AllowAck);
            profiler.WriteProfileBool(section, "ForceAckComment", ForceAckComment);
            profiler.WriteProfileBool(section, "AllowAckTextInput", AllowAckTextInput);
            profiler.WriteProfileBool(section, "AutoColumnsFields", AutoColumnsFields);
            profiler.WriteProfileBool(section, "AlarmAutoAck", AutoAck);
            profiler.WriteProfileBool(section, "AlarmLocalAck", LocalAck);
            profiler.WriteProfileBool(section, "AlarmUseOutStyle", UseAlarmOutStyle);
            profiler.WriteProfileInt(section, "MinimumColumnWidth", MinimumColumnWidth);
            profiler.WriteProfileInt(section, "SelectedRowDisplayStyle", (int)SelectedRowDisplayStyle);
            OfflineSettings?.SaveToRegistry(profiler, section);
        }

        ///
        ////////////////////////////////////////////////////////

        public bool IsSame(EventTableSettings other)
        {
            // Compares field by field and returns false at the first difference; a null other is
            // never the same.
            if (other == null) return false;

            if (Mode != other.Mode) return false;
            if (MaxRows != other.MaxRows) return false;
            if (MaxQueryRows != other.MaxQueryRows) return false;
            if (FullLiveSubset != other.FullLiveSubset) return false;
            if (UseFilters != other.UseFilters) return false;

            // Lists are compared by position, so the same items in another order count as
            // different.
            if (InfoFieldFilters.Count != other.InfoFieldFilters.Count) return false;
            for (int i = 0; i < InfoFieldFilters.Count; i++)
                if (!InfoFieldFilters[i].Equals(other.InfoFieldFilters[i])) return false;

            if (LiveIds.Count != other.LiveIds.Count) return false;
            for (int i = 0; i < LiveIds.Count; i++)
                if (LiveIds[i] != other.LiveIds[i]) return false;

            if (AutoClearFilter != other.AutoClearFilter) return false;
            if (ShowSignalTree != other.ShowSignalTree) return false;
            if (AutoSelectNewRow != other.AutoSelectNewRow) return false;
            if (UseMaxIdleTime != other.UseMaxIdleTime) return false;
            if (MaxIdleTime != other.MaxIdleTime) return false;
            if (ShowDate != other.ShowDate) return false;
            if (ShowShortYear != other.ShowShortYear) return false;
            if (ShowMilliseconds != other.ShowMilliseconds) return false;
            if (UseGrouping != other.UseGrouping) return false;
            if (GroupField != other.GroupField) return false;
            if (GroupSignalId != other.GroupSignalId) return false;
            // The ?. form skips a check when this side's value is null: null == false is false, so
            // only a non-null value that differs fails. The cached fonts are compared the same
            // way, so an instance that never called GetFont matches any other on them.
            if (scaledFont?.IsSame(other.scaledFont) == false) return false;
            if (fontRegular?.Equals(other.fontRegular) == false) return false;
            if (fontBold?.Equals(other.fontBold) == false) return false;
            if (fontItalic?.Equals(other.fontItalic) == false) return false;
            if (fontBoldItalic?.Equals(other.fontBoldItalic) == false) return false;
            // Colors are compared by ARGB value, so a named system color equals a plain color with
            // the same components.
            if (BackColor.ToArgb() != other.BackColor.ToArgb()) return false;
            if (ForeColor.ToArgb() != other.ForeColor.ToArgb()) return false;
            if (GridColor.ToArgb() != other.GridColor.ToArgb()) return false;
            if (CommandAll != other.CommandAll) return false;
            if (CommandOnSelect != other.CommandOnSelect) return false;
            if (AutoTriggerInvisibleTable != other.AutoTriggerInvisibleTable) return false;
            if (CommandPrecedingEvts != other.CommandPrecedingEvts) return false;
            if (ColorRules.Count != other.ColorRules.Count) return false;
            for (int i = 0; i < ColorRules.Count; i++)
                if (!ColorRules[i].IsSame(other.ColorRules[i])) return false;
            if (CommandRules.Count != other.CommandRules.Count) return false;
            for (int i = 0; i < CommandRules.Count; i++)
                if (!CommandRules[i].IsSame(other.CommandRules[i])) return false;
            if (!VisibleColumns.IsSame(other.VisibleColumns)) return false;
            if (!VisibleColumnsParetoMode.IsSame(other.VisibleColumnsParetoMode)) return false;
            if (!SortedColumnsLiveMode.IsSame(other.SortedColumnsLiveMode)) return false;
            if (!SortedColumnsParetoMode.IsSame(other.SortedColumnsParetoMode)) return false;
            if (AllowAck != other.AllowAck) return false;
            if (ForceAckComment != other.ForceAckComment) return false;
            if (AllowAckTextInput != other.AllowAckTextInput) return false;
            if (AckComments.Count != other.AckComments.Count) return false;
            for (int i = 0; i < AckComments.Count; i++)
                if (AckComments[i] != other.AckComments[i]) return false;
            if (AutoColumnsFields != other.AutoColumnsFields) return false;
            if (ColumnFieldIds.Count != other.ColumnFieldIds.Count) return false;
            for (int i = 0; i < ColumnFieldIds.Count; i++)
                if (ColumnFieldIds[i] != other.ColumnFieldIds[i]) return false;

            if (AutoAck != other.AutoAck) return false;
            if (LocalAck != other.LocalAck) return false;
            if (UseAlarmOutStyle != other.UseAlarmOutStyle) return false;

            if (!UserInteractionSettings.IsSame(other.UserInteractionSettings)) return false;

            //Offline
            if (Queries.Count != other.Queries.Count) return false;
            for (int i = 0; i < Queries.Count; i++)
                if (!Queries[i].Equals(other.Queries[i])) return false;

            // When SelectedQuery is null the test becomes whether other.SelectedQuery is null too;
            // otherwise the query's own Equals with false decides.
            if (!(SelectedQuery?.Equals(other.SelectedQuery, false) ?? other.SelectedQuery == null)) return false;
            if (MinimumColumnWidth != other.MinimumColumnWidth) return false;
            if (SelectedRowDisplayStyle != other.SelectedRowDisplayStyle) return false;

            if (!ParetoRange.Equals(other.ParetoRange)) return false;
            if (ParetoAlarmsOnly != other.ParetoAlarmsOnly) return false;
            if (ParetoUseLiveSignals != other.ParetoUseLiveSignals) return false;
            if (ParetoSignals.Count != other.ParetoSignals.Count) return false;
            for (int i = 0; i < ParetoSignals.Count; i++)
                if (ParetoSignals[i] != other.ParetoSignals[i]) return false;

            // Null on both sides counts as equal; null on only one side does not.
            if (OfflineSettings != null)
            {
                if (!OfflineSettings.IsSame(other.OfflineSettings))
                    return false;
            }
            else if (other.OfflineSettings != null)
                return false;

            // Every compared field matched; X1X2Mode, SplitterDistance and ExpandedNodes are not
            // among the compared fields.
            return true;
        }
        /// <summary>
        /// Replaces the live-mode column list with the five default columns, each keyed by field
        /// name with a width value, for example Message at 220; Init calls it.
        /// </summary>
        internal void ResetVisibleColumns()
        {
            VisibleColumns = new GridVisibleColumns
            {
                new KeyValuePair<string, int>("Name", 60),
                new KeyValuePair<string, int>("Stamp", 60),
                new KeyValuePair<string, int>("Message", 220),
                new KeyValuePair<string, int>("Priority", 45),
                new KeyValuePair<string, int>("AckState", 30)
            };
        }

        /// <summary>
        /// Same for Pareto mode: Count, Name, Message and Priority, each with width 60.
        /// </summary>
        internal void ResetVisibleColumnsParetoMode()
        {
            VisibleColumnsParetoMode = new GridVisibleColumns
            {
                new KeyValuePair<string, int>("Count", 60),
                new KeyValuePair<string, int>("Name", 60),
                new KeyValuePair<string, int>("Message", 60),
                new KeyValuePair<string, int>("Priority", 60)
            };
        }

        /// <summary>
        /// Clears only the sort list belonging to mode: AlarmPareto clears the Pareto list, and
        /// every other mode clears the live list, which those modes share.
        /// </summary>
        internal void ResetSortedColumns(PlayMode mode)
        {
            if(mode == PlayMode.AlarmPareto)
                SortedColumnsParetoMode.Clear();
            else
                SortedColumnsLiveMode.Clear();
        }
    }
}
