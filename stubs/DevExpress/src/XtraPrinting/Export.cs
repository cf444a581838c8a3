// Stands in for DevExpress.XtraPrinting export options and the grid's export/print (DevExpress WinForms): text/CSV written
// here, XLSX and XLS through NPOI, printing through a Windows Forms PrintDocument.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using NPOI.SS.UserModel;

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value, Text }
    public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
    public enum XlsExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }

    public class ExportOptionsBase { }

    public class TextExportOptions : ExportOptionsBase
    {
        public TextExportOptions() { }
        public TextExportOptions(string separator) { Separator = separator; }
        public TextExportOptions(string separator, Encoding encoding) : this(separator) { Encoding = encoding; }
        public TextExportOptions(string separator, Encoding encoding, TextExportMode mode) : this(separator, encoding) { TextExportMode = mode; }
        public string Separator { get; set; } = "\t";
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public TextExportMode TextExportMode { get; set; } = TextExportMode.Text;
        public bool QuoteStringsWithSeparators { get; set; }
    }

    public class CsvExportOptions : TextExportOptions
    {
        public CsvExportOptions() { Separator = ","; QuoteStringsWithSeparators = true; }
        public CsvExportOptions(string separator, Encoding encoding) : this() { Separator = separator; Encoding = encoding; }
    }

    public class XlExportOptionsBase : ExportOptionsBase
    {
        public TextExportMode TextExportMode { get; set; } = TextExportMode.Value;
        public string SheetName { get; set; } = "Sheet";
        public bool ShowGridLines { get; set; } = true;
    }

    public class XlsxExportOptions : XlExportOptionsBase
    {
        public XlsxExportOptions() { }
        public XlsxExportOptions(TextExportMode mode) { TextExportMode = mode; }
        public XlsxExportMode ExportMode { get; set; }
    }

    public class XlsExportOptions : XlExportOptionsBase
    {
        public XlsExportOptions() { }
        public XlsExportOptions(TextExportMode mode) { TextExportMode = mode; }
        public XlsExportMode ExportMode { get; set; }
    }

    public class XlsxExportOptionsEx : XlsxExportOptions
    {
        public DevExpress.Export.ExportType ExportType { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowGrouping { get; set; }
        public DevExpress.Utils.DefaultBoolean ShowColumnHeaders { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowSortingAndFiltering { get; set; }
    }

    public class XlsExportOptionsEx : XlsExportOptions
    {
        public DevExpress.Export.ExportType ExportType { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowGrouping { get; set; }
        public DevExpress.Utils.DefaultBoolean ShowColumnHeaders { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowSortingAndFiltering { get; set; }
    }

    /// <summary>Writes a grid view's visible columns and rows to files or the printer.</summary>
    internal static class GridExporter
    {
        public static void ExportText(ColumnView view, string path, TextExportOptions o)
        {
            if (view == null) return;
            var cols = view.VisibleColumns;
            using (var w = new StreamWriter(path, false, o.Encoding ?? Encoding.UTF8))
            {
                w.WriteLine(string.Join(o.Separator, cols.Select(c => Quote(c.Caption, o))));
                foreach (int h in Rows(view))
                    w.WriteLine(string.Join(o.Separator, cols.Select(c => Quote(o.TextExportMode == TextExportMode.Value ? Convert.ToString(view.GetRowCellValue(h, c)) : view.GetRowCellDisplayText(h, c), o))));
            }
        }

        /// <summary>The data rows written: only the selected ones where the view's OptionsPrint.PrintSelectedRowsOnly is set.</summary>
        static int[] Rows(ColumnView view) => Enumerable.Range(0, view.DataRowCount).Where(h => !view.OptionsPrint.PrintSelectedRowsOnly || view.IsRowSelected(h)).ToArray();

        static string Quote(string s, TextExportOptions o)
        {
            s = s ?? "";
            if (o.QuoteStringsWithSeparators && (s.Contains(o.Separator) || s.Contains("\"") || s.Contains("\n"))) return "\"" + s.Replace("\"", "\"\"") + "\"";
            return s;
        }

        /// <summary>XLSX (xssf) or XLS (hssf) through NPOI: a header row, then one row per grid row; values typed where TextExportMode is Value.</summary>
        public static void ExportExcel(ColumnView view, string path, XlExportOptionsBase o, bool xlsx)
        {
            if (view == null) return;
            IWorkbook wb = xlsx ? (IWorkbook)new NPOI.XSSF.UserModel.XSSFWorkbook() : new NPOI.HSSF.UserModel.HSSFWorkbook();
            var sheet = wb.CreateSheet(string.IsNullOrEmpty(o.SheetName) ? "Sheet" : o.SheetName);
            var cols = view.VisibleColumns;
            var bold = wb.CreateFont(); bold.IsBold = true;
            var headStyle = wb.CreateCellStyle(); headStyle.SetFont(bold);
            var dateStyle = wb.CreateCellStyle(); dateStyle.DataFormat = wb.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");
            var head = sheet.CreateRow(0);
            for (int i = 0; i < cols.Count; i++) { var cell = head.CreateCell(i); cell.SetCellValue(cols[i].Caption ?? ""); cell.CellStyle = headStyle; }
            int n = 0;
            foreach (int h in Rows(view))
            {
                var row = sheet.CreateRow(++n);
                for (int i = 0; i < cols.Count; i++)
                {
                    var cell = row.CreateCell(i);
                    object v = view.GetRowCellValue(h, cols[i]);
                    if (o.TextExportMode == TextExportMode.Text || v == null || v == DBNull.Value) { cell.SetCellValue(view.GetRowCellDisplayText(h, cols[i])); continue; }
                    switch (v)
                    {
                        case bool b: cell.SetCellValue(b); break;
                        case DateTime d: cell.SetCellValue(d); cell.CellStyle = dateStyle; break;
                        case string s: cell.SetCellValue(s); break;
                        case Enum _: cell.SetCellValue(view.GetRowCellDisplayText(h, cols[i])); break;
                        case IConvertible c when !(v is char): cell.SetCellValue(c.ToDouble(System.Globalization.CultureInfo.InvariantCulture)); break;
                        default: cell.SetCellValue(view.GetRowCellDisplayText(h, cols[i])); break;
                    }
                }
            }
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write)) wb.Write(fs);
        }

        public static void ExportHtml(ColumnView view, string path)
        {
            if (view == null) return;
            var cols = view.VisibleColumns;
            var sb = new StringBuilder("<html><body><table border=\"1\"><tr>");
            foreach (var c in cols) sb.Append("<th>").Append(System.Net.WebUtility.HtmlEncode(c.Caption)).Append("</th>");
            sb.Append("</tr>");
            for (int h = 0; h < view.DataRowCount; h++)
            {
                sb.Append("<tr>");
                foreach (var c in cols) sb.Append("<td>").Append(System.Net.WebUtility.HtmlEncode(view.GetRowCellDisplayText(h, c))).Append("</td>");
                sb.Append("</tr>");
            }
            File.WriteAllText(path, sb.Append("</table></body></html>").ToString());
        }

        /// <summary>Prints the rows as a simple table, or shows a print preview of it.</summary>
        public static void Print(ColumnView view, bool preview)
        {
            if (view == null) return;
            var cols = view.VisibleColumns;
            int next = 0;
            var doc = new PrintDocument();
            doc.BeginPrint += (s, e) => next = 0;
            doc.PrintPage += (s, e) =>
            {
                var font = view.GridControl?.Font ?? Control.DefaultFont;
                float lh = font.GetHeight(e.Graphics) + 4, x0 = e.MarginBounds.Left, y = e.MarginBounds.Top;
                float cw = e.MarginBounds.Width / (float)Math.Max(1, cols.Count);
                using (var bold = new Font(font, FontStyle.Bold))
                    for (int i = 0; i < cols.Count; i++) e.Graphics.DrawString(cols[i].Caption, bold, Brushes.Black, new RectangleF(x0 + i * cw, y, cw, lh));
                y += lh;
                while (next < view.DataRowCount && y + lh <= e.MarginBounds.Bottom)
                {
                    for (int i = 0; i < cols.Count; i++) e.Graphics.DrawString(view.GetRowCellDisplayText(next, cols[i]), font, Brushes.Black, new RectangleF(x0 + i * cw, y, cw, lh));
                    y += lh; next++;
                }
                e.HasMorePages = next < view.DataRowCount;
            };
            if (preview) using (var dlg = new PrintPreviewDialog { Document = doc }) dlg.ShowDialog();
            else doc.Print();
        }
    }
}

namespace DevExpress.Export
{
    public enum ExportType { Default, DataAware, WYSIWYG }
    public enum ClipboardMode { Default, PlainText, Formatted }
}
