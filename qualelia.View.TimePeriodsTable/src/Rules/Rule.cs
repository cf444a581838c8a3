/*
 * Base rule: a named list of RuleExpression conditions combined either all with AND or all with
 * OR. AppliesTo evaluates that combination against TimePeriodData. Statement builds a readable
 * form of the conditions, and DisplayName prefers Name over it. The copy constructor and Clone
 * deep-copy the expressions so that edits to a copy do not reach the source.
 */
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace qualelia.View.TimePeriodsTable.Rules
{
    public class Rule
    {
        public Rule(string name, IEnumerable<RuleExpression> expressions, bool or)
        {
            Or = or;
            Name = name;
            // The passed sequence is copied into a new list, so later changes to the caller's
            // collection do not change this rule.
            Expressions = new List<RuleExpression>(expressions);
        }

        public Rule(Rule other)
        {
            Or = other.Or;
            Name = other.Name;

            Expressions = new List<RuleExpression>(other.Expressions.Count);
            foreach (var expr in other.Expressions)
            {
                Expressions.Add(expr.Clone());
            }
        }

        public bool Or { get; set; }

        public string Name { get; set; }

        public List<RuleExpression> Expressions { get; set; }

        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                    return Name;
                // An empty or null Name falls back to the generated statement text.
                return Statement;
            }
        }
                
        public string Statement
        {
            get
            {
                StringBuilder result = new StringBuilder();

                // Use comma as delimiter instead of or, if all rule expressions are over the TimePeriod field.
                if (Or && Expressions.TrueForAll(expr => expr.Field == RuleField.TimePeriod))
                {
                    // write first expression without a comma
                    if (Expressions.Count > 0)
                        result.Append(Expressions[0].Value);

                    // write the rest with comma delimiter
                    for (int i = 1; i < Expressions.Count; i++)
                    {
                        result.Append(", ");    // hard code the comma delimiter for selection of that many signals
                        // Only Value is appended here, e.g. values "A" and "B" give "A, B", while
                        // the other branch uses each expression's ToString.
                        result.Append(Expressions[i].Value);
                    }
                }
                else
                {
                    string delim = Or ? " | " : " & ";

                    if (Expressions.Count > 0)
                        result.Append(Expressions[0]);

                    for (int i = 1; i < Expressions.Count; i++)
                    {
                        result.Append(delim);
                        result.Append(Expressions[i]);
                    }
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Does the given operation represent the same settings as this.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual bool IsSame(Rule other)
        {
            if (other == null)
                return false;

            // Name is compared by ordinal string equality, and a null Name matches only another
            // null Name.
            if (Or != other.Or || Name != other.Name)
                return false;

            if (Expressions.Count != other.Expressions.Count)
                return false;

            // Expressions are compared position by position, so the same conditions in a different
            // order do not count as the same.
            for (int i = 0; i < Expressions.Count; i++)
            {
                if (!Expressions[i].IsSame(other.Expressions[i]))
                    return false;
            }

            return true;
        }

        public Rule Clone()
        {
            return new Rule(this);
        }

        public bool AppliesTo(TimePeriodData data)
        {
            // The seed is the neutral value: true for AND, false for OR. An AND rule with no
            // expressions therefore applies to everything, and an OR rule with none applies to
            // nothing.
            bool result = !Or;

            foreach (var expr in Expressions)
            {
                // The short-circuit operators skip evaluation once the outcome is fixed, e.g.
                // under OR with results false then true, result becomes true and later expressions
                // are not called.
                result = Or ? result || expr.AppliesTo(data) : result && expr.AppliesTo(data);
            }

            return result;
        }
    }
}
