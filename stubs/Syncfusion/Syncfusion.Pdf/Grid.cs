// Stand-in for Syncfusion.Pdf.Grid: a grid whose columns are the public properties of its data source's items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Tables;

namespace Syncfusion.Pdf.Grid
{
    public class PdfGrid
    {
        readonly List<PdfGridRow> rows = new List<PdfGridRow>();

        public List<PdfGridRow> Headers { get; } = new List<PdfGridRow>();

        // One header row with the property names, then one row per item with the property values.
        public object DataSource
        {
            set
            {
                var items = ((IEnumerable)value).Cast<object>().ToList();
                var type = items.FirstOrDefault()?.GetType() ?? value.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(object);
                var props = type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
                Headers.Clear();
                Headers.Add(new PdfGridRow(props.Select(p => p.Name)));
                rows.Clear();
                rows.AddRange(items.Select(item => new PdfGridRow(props.Select(p => p.GetValue(item)?.ToString() ?? ""))));
            }
        }

        // Equal-width columns across the bounds; rows that pass the bounds or the page go on a new page when paginating.
        public void Draw(PdfPage page, RectangleF bounds, PdfGridLayoutFormat format)
        {
            float y = bounds.Y, width = bounds.Width / Math.Max(1, Headers.Count > 0 ? Headers[0].Cells.Count : 1);
            foreach (var row in Headers.Concat(rows))
            {
                // Each row is one line high, and longer cell text is clipped, where Syncfusion
                // wraps it and makes the row taller.
                float height = row.Cells.Select(c => (float)c.Style.Font.X.GetHeight() + 4).DefaultIfEmpty(0).Max();
                if (y + height > Math.Min(bounds.Bottom, page.Graphics.ClientSize.Height) && y > 0)
                {
                    if (format?.Layout != PdfLayoutType.Paginate) break;
                    page = page.Document.Pages.Add();
                    y = 0;
                    bounds = new RectangleF(bounds.X, 0, bounds.Width, page.Graphics.ClientSize.Height);
                }
                for (int i = 0; i < row.Cells.Count; i++) page.Graphics.DrawCell(row.Cells[i], new RectangleF(bounds.X + i * width, y, width, height));
                y += height;
            }
        }
    }

    public class PdfGridRow
    {
        internal PdfGridRow(IEnumerable<string> values) { Cells = values.Select(v => new PdfGridCell { Value = v }).ToList(); }
        public List<PdfGridCell> Cells { get; }
        public void ApplyStyle(PdfGridCellStyle style) => Cells.ForEach(c => c.Style = style);
    }

    public class PdfGridCell
    {
        internal string Value;
        internal PdfGridCellStyle Style = new PdfGridCellStyle();
        public PdfStringFormat StringFormat { get; set; }
    }

    public class PdfGridCellStyle
    {
        public PdfBorders Borders { get; } = new PdfBorders();
        public PdfBrush BackgroundBrush { get; set; }
        public PdfBrush TextBrush { get; set; } = PdfBrushes.Black;
        public PdfFont Font { get; set; } = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
    }

    public class PdfGridLayoutFormat
    {
        public PdfLayoutType Layout { get; set; }
    }
}
