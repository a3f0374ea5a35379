// Stand-in for Syncfusion.Pdf.Tables: the cell borders of a grid.
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Tables
{
    public class PdfBorders
    {
        public PdfPen All { set { Left = Top = Right = Bottom = value; } }
        public PdfPen Left { get; set; } = new PdfPen(new PdfColor(0, 0, 0));
        public PdfPen Top { get; set; } = new PdfPen(new PdfColor(0, 0, 0));
        public PdfPen Right { get; set; } = new PdfPen(new PdfColor(0, 0, 0));
        public PdfPen Bottom { get; set; } = new PdfPen(new PdfColor(0, 0, 0));
    }
}
