/*
 * Finds bracketed signal references in an expression string and records each one that resolves to
 * a signal. ParsedExpressionItem holds the resolved object, whether it matched by id or by name,
 * and its bracket positions; ParsedExpression collects these items for one string.
 * SimpleExpressionParser fills them through its RepositoryItemExpressionEdit, preparing that
 * item's configuration cache before the scan and resetting it afterwards.
 */
using System.Collections.Generic;
using qualelia;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class ParsedExpressionItem
    {
        public object Item;
        public IntellisenseType Type;

        /// <summary>
        /// -1 means unset; the parser discards every item whose EndIndex stays -1.
        /// </summary>
        public int StartIndex = -1;
        public int EndIndex = -1;
    }

    public class ParsedExpression
    {
        public string Expression;

        public List<ParsedExpressionItem> ParsedItems = new List<ParsedExpressionItem>();
    }

    class SimpleExpressionParser
    {
        private readonly RepositoryItemExpressionEdit expressionRepositoryItem;

        internal SimpleExpressionParser(RepositoryItemExpressionEdit exprRepItem)
        {
            expressionRepositoryItem = exprRepItem;
        }

        public ParsedExpression ParseExpression(string expression)
        {
            ParsedExpression pExpression = new ParsedExpression();
            pExpression.Expression = expression;

            List<ParsedExpressionItem> parseList = pExpression.ParsedItems;

            if (string.IsNullOrEmpty(expression))
                return pExpression;

            // Called only after the empty check, so an empty expression neither prepares nor
            // resets the cache.
            expressionRepositoryItem.InitConfigurationCacheBasedOnIntellisenseType(IntellisenseType.SignalIds, true);

            for (int i = 0; i < expression.Length; i++)
            {
                char c = expression[i];
                if (c == '[')
                {
                    ParsedExpressionItem pItem = new ParsedExpressionItem();
                    pItem.StartIndex = i;
                    pItem.Type = IntellisenseType.SignalIds; //first try with Ids
                    parseList.Add(pItem);
                }
                else if (c == ']')
                {
                    //find last item without valid Endpos
                    ParsedExpressionItem pItem = parseList.FindLast(x => x.EndIndex < 0 && x.Type == IntellisenseType.SignalIds);

                    if (pItem != null)
                    {
                        // Measures the text strictly between the brackets: for "[A]", start 0 and
                        // i 2 give length 1 and "A". An empty "[]" gives 0 and is never looked up.
                        int length = i - pItem.StartIndex - 1;
                        if (length > 0)
                        {
                            int idx;
                            var sgn = expressionRepositoryItem.FindSignalById(expression.Substring(pItem.StartIndex + 1, length), out idx);

                            // Falls back to lookup by name and marks the item SignalNames even if
                            // that lookup fails too; such an item keeps EndIndex -1 and is
                            // removed.
                            if (sgn == null)
                            {
                                sgn = expressionRepositoryItem.FindSignalByName(expression.Substring(pItem.StartIndex + 1, length), out idx);
                                pItem.Type = IntellisenseType.SignalNames;
                            }

                            // Only a successful lookup closes an item, and every item still open
                            // is then dropped. In "[a[B]" the outer '[' at 0 is discarded once
                            // "[B]" resolves.
                            if (sgn != null)
                            {
                                pItem.EndIndex = i;
                                pItem.Item = sgn;
                            }
                        }
                    }
                    //remove all items without end
                    parseList.RemoveAll(x => x.EndIndex < 0);
                }
            }

            //remove all unclosed items
            parseList.RemoveAll(x => x.EndIndex < 0 || x.StartIndex < 0);
            // Resets the cache after the final cleanup, which drops any '[' never followed by ']',
            // such as the "[B" in "[A]+[B".
            expressionRepositoryItem.ResetConfigurationCache();
            return pExpression;
        }

    }
}
