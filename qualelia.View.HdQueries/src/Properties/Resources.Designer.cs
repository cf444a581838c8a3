namespace qualelia.View.HdQueries.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("qualelia.View.HdQueries.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddFolder => ResourceManager.GetString("AddFolder", resourceCulture);
        internal static string AddQuery => ResourceManager.GetString("AddQuery", resourceCulture);
        internal static string AvailableTimerange => ResourceManager.GetString("AvailableTimerange", resourceCulture);
        internal static string CollapseAll => ResourceManager.GetString("CollapseAll", resourceCulture);
        internal static string CopyKeyword => ResourceManager.GetString("CopyKeyword", resourceCulture);
        internal static string CopySelectedElements => ResourceManager.GetString("CopySelectedElements", resourceCulture);
        internal static string CutSelectedElements => ResourceManager.GetString("CutSelectedElements", resourceCulture);
        internal static string DeleteAllElements => ResourceManager.GetString("DeleteAllElements", resourceCulture);
        internal static string DeleteSelectedElements => ResourceManager.GetString("DeleteSelectedElements", resourceCulture);
        internal static string DuplicateQueryNames => ResourceManager.GetString("DuplicateQueryNames", resourceCulture);
        internal static string DuplicateQueryNamesWarning => ResourceManager.GetString("DuplicateQueryNamesWarning", resourceCulture);
        internal static string EditQueries => ResourceManager.GetString("EditQueries", resourceCulture);
        internal static string EventQueryConfiguration => ResourceManager.GetString("EventQueryConfiguration", resourceCulture);
        internal static string ExpandAll => ResourceManager.GetString("ExpandAll", resourceCulture);
        internal static string InvalidQueryRange => ResourceManager.GetString("InvalidQueryRange", resourceCulture);
        internal static string InvalidTimeRange => ResourceManager.GetString("InvalidTimeRange", resourceCulture);
        internal static string LocalNode => ResourceManager.GetString("LocalNode", resourceCulture);
        internal static string MoveSelectedElementsDown => ResourceManager.GetString("MoveSelectedElementsDown", resourceCulture);
        internal static string MoveSelectedElementsUp => ResourceManager.GetString("MoveSelectedElementsUp", resourceCulture);
        internal static string NewEventName => ResourceManager.GetString("NewEventName", resourceCulture);
        internal static string NewFieldName => ResourceManager.GetString("NewFieldName", resourceCulture);
        internal static string NewFolderBaseName => ResourceManager.GetString("NewFolderBaseName", resourceCulture);
        internal static string NewQueryBaseName => ResourceManager.GetString("NewQueryBaseName", resourceCulture);
        internal static string NewTextValue => ResourceManager.GetString("NewTextValue", resourceCulture);
        internal static string NewTimePeriodName => ResourceManager.GetString("NewTimePeriodName", resourceCulture);
        internal static string NewVariableName => ResourceManager.GetString("NewVariableName", resourceCulture);
        internal static string PasteSelectedElements => ResourceManager.GetString("PasteSelectedElements", resourceCulture);
        internal static string QueryBegins => ResourceManager.GetString("QueryBegins", resourceCulture);
        internal static string QueryConfig => ResourceManager.GetString("QueryConfig", resourceCulture);
        internal static string QueryContains => ResourceManager.GetString("QueryContains", resourceCulture);
        internal static string QueryEnds => ResourceManager.GetString("QueryEnds", resourceCulture);
        internal static string QueryEqual => ResourceManager.GetString("QueryEqual", resourceCulture);
        internal static string QueryExecute => ResourceManager.GetString("QueryExecute", resourceCulture);
        internal static string QueryFormConnectionErrorCaption => ResourceManager.GetString("QueryFormConnectionErrorCaption", resourceCulture);
        internal static string QueryFormConnectionErrorText => ResourceManager.GetString("QueryFormConnectionErrorText", resourceCulture);
        internal static string QueryGreater => ResourceManager.GetString("QueryGreater", resourceCulture);
        internal static string QueryGreaterEqual => ResourceManager.GetString("QueryGreaterEqual", resourceCulture);
        internal static string QueryLess => ResourceManager.GetString("QueryLess", resourceCulture);
        internal static string QueryLessEqual => ResourceManager.GetString("QueryLessEqual", resourceCulture);
        internal static string QueryNotBegins => ResourceManager.GetString("QueryNotBegins", resourceCulture);
        internal static string QueryNotContains => ResourceManager.GetString("QueryNotContains", resourceCulture);
        internal static string QueryNotEnds => ResourceManager.GetString("QueryNotEnds", resourceCulture);
        internal static string QueryNotEqual => ResourceManager.GetString("QueryNotEqual", resourceCulture);
        internal static string QuerySelection => ResourceManager.GetString("QuerySelection", resourceCulture);
        internal static string QueryTextAll => ResourceManager.GetString("QueryTextAll", resourceCulture);
        internal static string QueryTextAnd => ResourceManager.GetString("QueryTextAnd", resourceCulture);
        internal static string QueryTextAny => ResourceManager.GetString("QueryTextAny", resourceCulture);
        internal static string QueryTextAvg => ResourceManager.GetString("QueryTextAvg", resourceCulture);
        internal static string QueryTextCount => ResourceManager.GetString("QueryTextCount", resourceCulture);
        internal static string QueryTextFrom => ResourceManager.GetString("QueryTextFrom", resourceCulture);
        internal static string QueryTextMax => ResourceManager.GetString("QueryTextMax", resourceCulture);
        internal static string QueryTextMin => ResourceManager.GetString("QueryTextMin", resourceCulture);
        internal static string QueryTextOr => ResourceManager.GetString("QueryTextOr", resourceCulture);
        internal static string QueryTextSelect => ResourceManager.GetString("QueryTextSelect", resourceCulture);
        internal static string QueryTextSub => ResourceManager.GetString("QueryTextSub", resourceCulture);
        internal static string QueryTooltipAdd => ResourceManager.GetString("QueryTooltipAdd", resourceCulture);
        internal static string QueryTooltipBranch => ResourceManager.GetString("QueryTooltipBranch", resourceCulture);
        internal static string QueryTooltipRemove => ResourceManager.GetString("QueryTooltipRemove", resourceCulture);
        internal static string QueryTooltipType => ResourceManager.GetString("QueryTooltipType", resourceCulture);
        internal static string QueryWhere => ResourceManager.GetString("QueryWhere", resourceCulture);
        internal static string RenameElement => ResourceManager.GetString("RenameElement", resourceCulture);
        internal static string ServerNode => ResourceManager.GetString("ServerNode", resourceCulture);
        internal static string TimePeriodQueryConfiguration => ResourceManager.GetString("TimePeriodQueryConfiguration", resourceCulture);
        internal static string UserInput => ResourceManager.GetString("UserInput", resourceCulture);
    }
}
