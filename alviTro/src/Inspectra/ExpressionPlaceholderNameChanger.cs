/*
 * Renames placeholders inside expression strings by swapping each bracketed old name for its
 * bracketed new name, and checks beforehand whether any rename would touch an expression. Null,
 * empty and the constant "0" expressions are returned unchanged or reported as needing no rename.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    static class ExpressionPlaceholderNameChanger
    {
        #region public methods
        public static string ChangePlaceholderNames(string expression, Dictionary<string, string> nameChanges)
        {
            if (string.IsNullOrEmpty(expression) || expression == "0")
                return expression;


            // Each rename is a case-sensitive, ordinal String.Replace of the whole bracketed
            // token. For example, speed to rpm turns "{speed} * 2" into "{rpm} * 2". Renames are
            // applied one after another in dictionary order.
            foreach (var nameChange in nameChanges.Keys)
            {
                var oldName = nameChange;
                var newName = nameChanges[oldName];

                expression = expression.Replace(PlaceholderDefinition.GetPlaceholderStringWithBrackets(oldName), PlaceholderDefinition.GetPlaceholderStringWithBrackets(newName));
            }
            return expression;
        }

        public static bool PlaceholderNameChangedRequired(string expression, Dictionary<string, string> nameChanges)
        {
            if (string.IsNullOrEmpty(expression) || expression == "0")
                return false;

            foreach (var nameChange in nameChanges.Keys)
            {
                if (expression.Contains(PlaceholderDefinition.GetPlaceholderStringWithBrackets(nameChange)))
                    return true;
            }
            return false;
        }
        #endregion
    }
}
