// Stands in for the criteria language reader of DevExpress.Data.Filtering (CriteriaOperator.Parse, DevExpress WinForms):
// reads the filter text that the criteria classes write ([Field] = 'x', And/Or/Not, Like, Between, IsNull(), Contains() ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    internal class CriteriaParser
    {
        static readonly Regex Token = new Regex(@"\s*(\[[^\]]*\]|'(?:[^']|'')*'|#[^#]*#|-?\d+(?:\.\d+)?|<>|>=|<=|!=|==|[=<>(),]|[A-Za-z_][A-Za-z_0-9]*)");
        readonly List<string> tokens = new List<string>();
        int pos;

        CriteriaParser(string text)
        {
            int i = 0;
            for (var m = Token.Match(text); m.Success && m.Index == i; m = m.NextMatch()) { tokens.Add(m.Groups[1].Value); i = m.Index + m.Length; }
            if (text.Substring(i).Trim().Length > 0) throw new FormatException("Criteria syntax error at " + i + ": " + text);
        }

        internal static CriteriaOperator Parse(string text)
        {
            var p = new CriteriaParser(text ?? "");
            if (p.tokens.Count == 0) return null;
            var result = p.Or();
            if (p.pos < p.tokens.Count) throw new FormatException("Criteria syntax error near '" + p.tokens[p.pos] + "': " + text);
            return result;
        }

        string Peek => pos < tokens.Count ? tokens[pos] : "";
        bool Take(string t) { if (!string.Equals(Peek, t, StringComparison.OrdinalIgnoreCase)) return false; pos++; return true; }
        void Expect(string t) { if (!Take(t)) throw new FormatException("Criteria syntax error: '" + t + "' expected near '" + Peek + "'"); }

        CriteriaOperator Or() { var l = new List<CriteriaOperator> { And() }; while (Take("Or")) l.Add(And()); return l.Count == 1 ? l[0] : new GroupOperator(GroupOperatorType.Or, l.ToArray()); }
        CriteriaOperator And() { var l = new List<CriteriaOperator> { Unary() }; while (Take("And")) l.Add(Unary()); return l.Count == 1 ? l[0] : new GroupOperator(GroupOperatorType.And, l.ToArray()); }

        CriteriaOperator Unary()
        {
            if (Take("Not")) return new NotOperator(Unary());
            var left = Operand();
            var ops = new Dictionary<string, BinaryOperatorType>(StringComparer.OrdinalIgnoreCase)
            { ["="] = BinaryOperatorType.Equal, ["=="] = BinaryOperatorType.Equal, ["<>"] = BinaryOperatorType.NotEqual, ["!="] = BinaryOperatorType.NotEqual, [">"] = BinaryOperatorType.Greater,
              ["<"] = BinaryOperatorType.Less, [">="] = BinaryOperatorType.GreaterOrEqual, ["<="] = BinaryOperatorType.LessOrEqual, ["Like"] = BinaryOperatorType.Like };
            if (ops.TryGetValue(Peek, out var type)) { pos++; return new BinaryOperator(left, Operand(), type); }
            if (Take("Between")) { Expect("("); var b = Operand(); Expect(","); var e = Operand(); Expect(")"); return new BetweenOperator { TestExpression = left, BeginExpression = b, EndExpression = e }; }
            if (Take("Is")) { bool not = Take("Not"); Expect("Null"); var n = new UnaryOperator(UnaryOperatorType.IsNull, left); return not ? new NotOperator(n) : (CriteriaOperator)n; }
            return left;
        }

        CriteriaOperator Operand()
        {
            string t = Peek;
            pos++;
            if (t == "(") { var inner = Or(); Expect(")"); return inner; }
            if (t.StartsWith("[")) return new OperandProperty(t.Substring(1, t.Length - 2));
            if (t.StartsWith("'")) return new OperandValue(t.Substring(1, t.Length - 2).Replace("''", "'"));
            if (t.StartsWith("#")) return new OperandValue(DateTime.Parse(t.Trim('#'), CultureInfo.InvariantCulture));
            if (t.Length > 0 && (char.IsDigit(t[0]) || t[0] == '-'))
                return new OperandValue(t.Contains(".") ? (object)double.Parse(t, CultureInfo.InvariantCulture) : long.TryParse(t, out long l) && l >= int.MinValue && l <= int.MaxValue ? (int)l : (object)l);
            if (t.Equals("True", StringComparison.OrdinalIgnoreCase) || t.Equals("False", StringComparison.OrdinalIgnoreCase)) return new OperandValue(bool.Parse(t));
            if (t.Equals("Null", StringComparison.OrdinalIgnoreCase)) return new OperandValue(null);
            if (Take("("))
            {
                var args = new List<CriteriaOperator>();
                if (!Take(")")) { do args.Add(Or()); while (Take(",")); Expect(")"); }
                if (t.Equals("IsNull", StringComparison.OrdinalIgnoreCase) && args.Count == 1) return new UnaryOperator(UnaryOperatorType.IsNull, args[0]);
                if (Enum.TryParse(t, true, out FunctionOperatorType f)) return new FunctionOperator(f, args.ToArray());
            }
            throw new FormatException("Criteria syntax error near '" + t + "'");
        }
    }
}
