// Stands in for DevExpress.Data and DevExpress.Data.Filtering (DevExpress WinForms): sort/unbound/summary enums,
// selection events, and filter criteria that a grid view evaluates on its rows.
using System;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs() : this(CollectionChangeAction.Refresh, int.MinValue) { }
        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow) { Action = action; ControllerRow = controllerRow; }
        public CollectionChangeAction Action { get; }
        public int ControllerRow { get; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace DevExpress.Data.Filtering
{
    public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like }
    public enum GroupOperatorType { And, Or }
    public enum UnaryOperatorType { Not, IsNull, Minus, Plus, BitwiseNot }
    public enum FunctionOperatorType { Contains, StartsWith, EndsWith, IsNullOrEmpty, Upper, Lower }

    /// <summary>A filter condition; Fit tells whether a row (its values by field name) passes.</summary>
    public abstract class CriteriaOperator
    {
        public abstract bool Fit(Func<string, object> getValue);

        public static CriteriaOperator And(params CriteriaOperator[] operands) => new GroupOperator(GroupOperatorType.And, operands);
        public static CriteriaOperator Or(params CriteriaOperator[] operands) => new GroupOperator(GroupOperatorType.Or, operands);
        public static bool ReferenceEqualsNull(CriteriaOperator op) => ReferenceEquals(op, null);
        public static string ToString(CriteriaOperator op) => op?.ToString() ?? "";
        /// <summary>Reads criteria text as ToString writes it, e.g. "[IsUsed] = True And StartsWith([Name], 'a')".</summary>
        public static CriteriaOperator Parse(string text, params object[] parameters) => CriteriaParser.Parse(text);

        internal static int Compare(object a, object b)
        {
            if (a == DBNull.Value) a = null;
            if (b == DBNull.Value) b = null;
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a.GetType() != b.GetType())
            {
                try { b = Convert.ChangeType(b, a.GetType()); } catch { return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase); }
            }
            return a is IComparable c ? c.CompareTo(b) : string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty() { }
        public OperandProperty(string propertyName) { PropertyName = propertyName; }
        public string PropertyName { get; set; }
        public override bool Fit(Func<string, object> getValue) => getValue(PropertyName) is bool b && b;
        public override string ToString() => "[" + PropertyName + "]";
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue() { }
        public OperandValue(object value) { Value = value; }
        public object Value { get; set; }
        public override bool Fit(Func<string, object> getValue) => Value is bool b && b;
        public override string ToString() => Value is string s ? "'" + s.Replace("'", "''") + "'" : Value is DateTime d ? "#" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + "#" : Value == null ? "Null" : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator() { }
        public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type) : this(new OperandProperty(propertyName), new OperandValue(value), type) { }
        public BinaryOperator(CriteriaOperator left, CriteriaOperator right, BinaryOperatorType type) { LeftOperand = left; RightOperand = right; OperatorType = type; }
        public CriteriaOperator LeftOperand { get; set; }
        public CriteriaOperator RightOperand { get; set; }
        public BinaryOperatorType OperatorType { get; set; }

        internal static object Eval(CriteriaOperator op, Func<string, object> getValue) =>
            op is OperandProperty p ? getValue(p.PropertyName) : op is OperandValue v ? v.Value : null;

        public override bool Fit(Func<string, object> getValue)
        {
            object l = Eval(LeftOperand, getValue), r = Eval(RightOperand, getValue);
            if (OperatorType == BinaryOperatorType.Like)
            {
                string pattern = "^" + Regex.Escape(Convert.ToString(r)).Replace("%", ".*").Replace("_", ".") + "$";
                return Regex.IsMatch(Convert.ToString(l) ?? "", pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            int c = Compare(l, r);
            switch (OperatorType)
            {
                case BinaryOperatorType.Equal: return c == 0;
                case BinaryOperatorType.NotEqual: return c != 0;
                case BinaryOperatorType.Greater: return c > 0;
                case BinaryOperatorType.Less: return c < 0;
                case BinaryOperatorType.GreaterOrEqual: return c >= 0;
                default: return c <= 0;
            }
        }
        public override string ToString()
        {
            string op = OperatorType == BinaryOperatorType.Equal ? "=" : OperatorType == BinaryOperatorType.NotEqual ? "<>" : OperatorType == BinaryOperatorType.Greater ? ">"
                : OperatorType == BinaryOperatorType.Less ? "<" : OperatorType == BinaryOperatorType.GreaterOrEqual ? ">=" : OperatorType == BinaryOperatorType.LessOrEqual ? "<=" : "Like";
            return LeftOperand + " " + op + " " + RightOperand;
        }
    }

    public class BetweenOperator : CriteriaOperator
    {
        public BetweenOperator() { }
        public BetweenOperator(string propertyName, object begin, object end) { TestExpression = new OperandProperty(propertyName); BeginExpression = new OperandValue(begin); EndExpression = new OperandValue(end); }
        public CriteriaOperator TestExpression { get; set; }
        public CriteriaOperator BeginExpression { get; set; }
        public CriteriaOperator EndExpression { get; set; }
        public override bool Fit(Func<string, object> getValue)
        {
            object v = BinaryOperator.Eval(TestExpression, getValue);
            return Compare(v, BinaryOperator.Eval(BeginExpression, getValue)) >= 0 && Compare(v, BinaryOperator.Eval(EndExpression, getValue)) <= 0;
        }
        public override string ToString() => TestExpression + " Between(" + BeginExpression + ", " + EndExpression + ")";
    }

    public class UnaryOperator : CriteriaOperator
    {
        public UnaryOperator() { }
        public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand) { OperatorType = type; Operand = operand; }
        public UnaryOperator(UnaryOperatorType type, string propertyName) : this(type, new OperandProperty(propertyName)) { }
        public UnaryOperatorType OperatorType { get; set; }
        public CriteriaOperator Operand { get; set; }
        public override bool Fit(Func<string, object> getValue)
        {
            if (OperatorType == UnaryOperatorType.IsNull) { var v = BinaryOperator.Eval(Operand, getValue); return v == null || v == DBNull.Value; }
            return OperatorType == UnaryOperatorType.Not ? !(Operand?.Fit(getValue) ?? false) : Operand?.Fit(getValue) ?? false;
        }
        public override string ToString() => (OperatorType == UnaryOperatorType.IsNull ? "IsNull(" : "Not (") + Operand + ")";
    }

    public class NotOperator : UnaryOperator
    {
        public NotOperator() { OperatorType = UnaryOperatorType.Not; }
        public NotOperator(CriteriaOperator operand) : base(UnaryOperatorType.Not, operand) { }
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator() { }
        public GroupOperator(params CriteriaOperator[] operands) : this(GroupOperatorType.And, operands) { }
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            foreach (var o in operands) if (!ReferenceEquals(o, null)) Operands.Add(o);
        }
        public GroupOperatorType OperatorType { get; set; }
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();
        public override bool Fit(Func<string, object> getValue)
        {
            foreach (CriteriaOperator o in Operands)
            {
                bool f = o.Fit(getValue);
                if (OperatorType == GroupOperatorType.And && !f) return false;
                if (OperatorType == GroupOperatorType.Or && f) return true;
            }
            return OperatorType == GroupOperatorType.And;
        }
        public override string ToString() => string.Join(OperatorType == GroupOperatorType.And ? " And " : " Or ", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<CriteriaOperator>(Operands), o => "(" + o + ")"));
    }

    public class CriteriaOperatorCollection : System.Collections.Generic.List<CriteriaOperator> { }

    public class FunctionOperator : CriteriaOperator
    {
        public FunctionOperator() { }
        public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands) { OperatorType = type; Operands.AddRange(operands); }
        public FunctionOperatorType OperatorType { get; set; }
        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();
        public override bool Fit(Func<string, object> getValue)
        {
            string a = Convert.ToString(Operands.Count > 0 ? BinaryOperator.Eval(Operands[0], getValue) : null) ?? "";
            string b = Convert.ToString(Operands.Count > 1 ? BinaryOperator.Eval(Operands[1], getValue) : null) ?? "";
            switch (OperatorType)
            {
                case FunctionOperatorType.Contains: return a.IndexOf(b, StringComparison.CurrentCultureIgnoreCase) >= 0;
                case FunctionOperatorType.StartsWith: return a.StartsWith(b, StringComparison.CurrentCultureIgnoreCase);
                case FunctionOperatorType.EndsWith: return a.EndsWith(b, StringComparison.CurrentCultureIgnoreCase);
                case FunctionOperatorType.IsNullOrEmpty: return a.Length == 0;
                default: return false;
            }
        }
        public override string ToString() => OperatorType + "(" + string.Join(", ", Operands) + ")";
    }
}
