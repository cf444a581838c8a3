/*
 * Supplies the view info and painter for the expression editor: the view info forces the editor
 * buttons to be drawn, and the painter colours the expression text by its status. DrawText draws
 * only ExpressionInfo values with non-empty text itself; anything else uses the standard
 * button-edit drawing.
 */
using System.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using qualelia;
using qualelia.Expressions;

namespace cytaRio.QuadaRo.Controls.Grid
{
    class ExpressionEditViewInfo : ButtonEditViewInfo
    {
        public ExpressionEditViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        protected override bool IsDrawButtons => true;
    }
    
    class ExpressionEditPainter : ButtonEditPainter
    {
        /// <summary>
        /// Unshifted content bounds from the last custom draw; updated only when an ExpressionInfo
        /// is painted.
        /// </summary>
        public Rectangle ContentRectangle;

        protected override void DrawText(ControlGraphicsInfoArgs info)
        {
            var bInfo = info.ViewInfo as ButtonEditViewInfo;
            if (bInfo != null)
            {
                var exi = bInfo.EditValue as ExpressionInfo;
                if (exi != null && !string.IsNullOrEmpty(exi.Expression))
                {
                    var g = info.Graphics;
                    var rect = bInfo.ContentRect;
                    ContentRectangle = rect;
                    rect.Offset(2, 0);

                    // Colours by priority: a set error position gives red, an invalid compiled
                    // expression red, TypeOk false orange, otherwise the normal appearance colour.
                    // An error position at or past the end is drawn red without an underline.
                    if (exi.Errorpos != -1)
                    {
                        if (exi.Errorpos < exi.Expression.Length)
                        {
                            // Splits the text at the error position so the tail can be measured,
                            // e.g. "a+b*" with Errorpos 3 gives ranges (0,3) and (3,1).
                            CharacterRange[] characterRanges =
                            {
                                new CharacterRange(0, exi.Errorpos),
                                new CharacterRange(exi.Errorpos, exi.Expression.Length - exi.Errorpos)
                            };

                            var stringFormat = new StringFormat(bInfo.PaintAppearance.GetStringFormat());
                            stringFormat.SetMeasurableCharacterRanges(characterRanges);

                            g.DrawString(exi.Expression, bInfo.PaintAppearance.Font, Brushes.Red, rect, stringFormat);

                            var ranges = g.MeasureCharacterRanges(exi.Expression, bInfo.PaintAppearance.Font, rect, stringFormat);
                            if (ranges.Length > 0)
                            {
                                // Underlines the bottom edge of the measured tail, so in the
                                // example only "*" is underlined; the measured regions are
                                // disposed afterwards.
                                RectangleF boundsf = ranges[1].GetBounds(g);
                                g.DrawLine(Pens.Red, boundsf.Left, boundsf.Bottom, boundsf.Right, boundsf.Bottom);

                                for (int i = 0; i < ranges.Length; i++)
                                    ranges[i].Dispose();
                            }
                        }
                        else
                            bInfo.PaintAppearance.DrawString(info.Cache, exi.Expression, rect, Brushes.Red);
                    }
                    else if (exi.CompiledExpression != null && !exi.CompiledExpression.Valid)
                        bInfo.PaintAppearance.DrawString(info.Cache, exi.Expression, rect, Brushes.Red);
                    else if (!exi.TypeOk)
                        bInfo.PaintAppearance.DrawString(info.Cache, exi.Expression, rect, Brushes.Orange);
                    else
                        bInfo.PaintAppearance.DrawString(info.Cache, exi.Expression, rect);
                    // Returning skips base.DrawText, which would paint the text a second time.
                    return;
                }
            }
            base.DrawText(info);
        }
    }
}
