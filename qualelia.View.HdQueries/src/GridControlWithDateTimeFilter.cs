/*
 * Supplies a DevExpress grid whose default view filters date-edit columns by a time span instead
 * of an exact instant. The control registers a registrator under a view name, CreateDefaultView
 * asks for that name, and the registrator builds GridViewWithDateTimeFilter, so the name string
 * must match in all three places. The view replaces the auto-filter row criterion for Default,
 * Equals and DoesNotEqual on columns edited with RepositoryItemDateEdit. It turns the entered
 * value into an inclusive Between range whose end CalculateEndDate derives from the value's
 * trailing zero components.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using cytaRio.QuadaRo.Common.Controls.Grid;
using qualelia.Utility.Win32;

namespace qualelia.View.HdQueries
{
    public class GridControlWithDateTimeFilter : GridControl2
    {
        public GridControlWithDateTimeFilter()
        {
            // Reading Handle creates the window during construction, so the WS_EX_CONTROLPARENT
            // extended style can be applied to it at once.
            WindowsAPI.ModifyStyleEx(Handle, 0, 0x00010000 /* WS_EX_CONTROLPARENT */);
        }

        protected override void RegisterAvailableViewsCore(InfoCollection collection)
        {
            // The base views are registered first, and the added registrator contributes one more
            // view name.
            base.RegisterAvailableViewsCore(collection);
            collection.Add(new GridControlWithDateTimeFilterRegistrator());
        }

        protected override BaseView CreateDefaultView()
        {
            return CreateView("GridControlWithDateTimeFilter");
        }
    }

    internal class GridControlWithDateTimeFilterRegistrator : GridInfoRegistrator
    {
        public override string ViewName => "GridControlWithDateTimeFilter";

        public override BaseView CreateView(GridControl grid)
        {
            return new GridViewWithDateTimeFilter(grid);
        }
    }

    public class GridViewWithDateTimeFilter : GridView
    {
        protected override string ViewName => "GridControlWithDateTimeFilter";

        public GridViewWithDateTimeFilter() : this(null)
        {
        }

        public GridViewWithDateTimeFilter(GridControl grid) : base(grid)
        {
        }

        protected override CriteriaOperator CreateAutoFilterCriterion(GridColumn column,
                                                                      AutoFilterCondition condition,
                                                                      object value,
                                                                      string strVal)
        {
            // Other conditions such as Greater or Less, and columns without a date editor, fall
            // through to the default criterion at the end.
            bool isDateTime = (column.ColumnEdit is RepositoryItemDateEdit) &&
                              (condition == AutoFilterCondition.Default ||
                               condition == AutoFilterCondition.Equals ||
                               condition == AutoFilterCondition.DoesNotEqual);
            if (isDateTime)
            {
                // Here value is cast directly to DateTime, so the column's filter value must be
                // one.
                var start = (DateTime) value;
                // reduce precision if not defined
                var startDt = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second);
                // Dropping milliseconds first means the end is derived from whole seconds. For
                // example, an entered 09:30:00.250 becomes 09:30:00, which has zero seconds but
                // not zero minutes, so it matches 09:30:00 through 09:30:59.999.
                DateTime endDt = CalculateEndDate(startDt);
                // BetweenOperator includes both ends, so the .999 end covers the last millisecond
                // of the span without reaching the next one.
                CriteriaOperator criterion = new BetweenOperator(column.FieldName, startDt, endDt);
                // DoesNotEqual negates the same range, so it excludes every row inside the span
                // rather than one exact instant.
                if (condition == AutoFilterCondition.DoesNotEqual)
                    criterion = new NotOperator(criterion);
                return criterion;
            }

            return base.CreateAutoFilterCriterion(column, condition, value, strVal);
        }

        /// <summary>
        /// The trailing zero components pick the span: hour, minute and second 0 mean the whole day,
        /// minute and second 0 the hour, second 0 the minute. Otherwise it is one second. For
        /// example, 14:00:00 spans to 14:59:59.999 and 14:30:15 to 14:30:15.999.
        /// </summary>
        private static DateTime CalculateEndDate(DateTime dateTime)
        {
            if (dateTime.Hour == 0 && dateTime.Minute == 0 && dateTime.Second == 0)
            {
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59, 999);
            }
            if (dateTime.Minute ==0 && dateTime.Second == 0)
            {
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,dateTime.Hour, 59, 59, 999);
            }
            if (dateTime.Second == 0)
            {
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 59, 999);
            }

            {
                return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, 999);
            }
        }
    }
}
