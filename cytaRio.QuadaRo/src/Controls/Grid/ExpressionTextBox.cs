/*
 * Selects the expression token under the mouse on double-click instead of using the default
 * selection. OnDoubleClick converts the cursor to client coordinates and passes it to
 * AutoSelectTextFromPoint. That method classifies the clicked character and scans a private copy
 * of the text left and right with IsCharIn, then sets SelectionStart and SelectionLength on the
 * TextBox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using qualelia.Utilities.Forms;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class ExpressionTextBox : TextBoxMaskBox 
    {
        public ExpressionTextBox(TextEdit edit)
            : base(edit)
        {
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            AutoSelectTextFromPoint(this, PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Returns whether the character at pos appears in filter, except that a '*' directly
        /// followed by a quote or '=' never matches, so such pairs are not treated as delimiters;
        /// pos must be a valid index.
        /// </summary>
        private static bool IsCharIn(char[] src, int pos, string filter)
        {
            if (filter.IndexOf(src[pos]) < 0)
                return false;

            if (src[pos] == '*' && pos + 1 < src.Length)
            {
                if (src[pos + 1] == '\'' || src[pos + 1] == '=')
                    return false;
            }

            return true;
        }

        public static void AutoSelectTextFromPoint(TextBox tb, Point p)
        {
            int charIndex = TBHelper.CharFromPos(tb, p);
            if (charIndex < 0)
            {
                //no char exists at this point
                return;
            }

            char[] content = tb.Text.ToCharArray();
            int innerStart;
            int innerEnd = content.Length;

            // A position at or past the end of the text gives an empty selection there, with start
            // equal to end and length 0.
            if (charIndex > innerEnd)
            {
                //no char exists at this point
                innerStart = innerEnd;
            }
            else if (charIndex == innerEnd)
            {
                innerStart = charIndex;
            }
            else if (IsCharIn(content, charIndex, "()+-//*"))
            {
                // A lone operator or parenthesis is selected by itself, e.g. clicking '+' in "a+b"
                // selects only index 1.
                innerStart = charIndex;
                innerEnd = charIndex + 1;
            }
            else
            {
                // Spaces inside square brackets become '_' in the local copy only, so "[my
                // signal]" is not split at the space by the scans below; a stray ']' keeps the
                // count at 0.
                int opened = 0;
                for (var i = 0; i < content.Length; i++)
                {
                    switch (content[i])
                    {
                        case '[':
                            opened++;
                            break;
                        case ']':
                            opened = Math.Max(0, opened - 1);
                            break;
                        case ' ':
                            if (opened > 0)
                                content[i] = '_';
                            break;
                    }
                }

                // Scans left from the clicked character. An opening '[' or quote is included, any
                // other delimiter is excluded, and with no delimiter the token starts at 0.
                innerStart = 0;
                for (var i = charIndex - 1; i >= 0; i--)
                {
                    if (IsCharIn(content, i, "['"))
                    {
                        innerStart = i;
                        break;
                    }
                    if (IsCharIn(content, i, @"()]+-//*, "))
                    {
                        innerStart = i + 1;
                        break;
                    }
                }

                // Scans right from the clicked character itself. A ']' or quote is included, while
                // ')', '[', operators and ',' end the token before them; with no delimiter the
                // token runs to the end.
                for (var i = charIndex; i < content.Length; i++)
                {
                    if (IsCharIn(content, i, "]\'"))
                    {
                        innerEnd = i + 1;
                        break;
                    }
                    if (IsCharIn(content, i, ")[+-//*,"))
                    {
                        innerEnd = i;
                        break;
                    }
                    if (!IsCharIn(content, i, "( "))
                        continue;

                    // A space or '(' ends the token unless the next non-space character is '('. In
                    // "a + foo (x)", clicking 'f' at 4 gives start 4; the scan skips from the
                    // space at 7 to '(' at 8 and counts to ')' at 10, so "foo (x)" is selected
                    // with end 11.
                    innerEnd = i;

                    while (i < content.Length)
                    {
                        if (content[i] != ' ')
                            break;
                        i++;
                    }

                    if (i < content.Length && content[i] == '(')
                    {
                        int parentheses = 1;
                        while (parentheses != 0 && ++i < content.Length)
                        {
                            if (content[i] == '(')
                                parentheses++;
                            else if (content[i] == ')')
                                parentheses--;
                        }
                        innerEnd = i + 1;
                        break;
                    }
                    break;
                }
            }

            tb.SelectionStart = innerStart;
            tb.SelectionLength = innerEnd - innerStart;
        }

    }
}
