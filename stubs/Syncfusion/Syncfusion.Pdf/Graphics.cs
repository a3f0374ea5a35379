// Stand-in for Syncfusion.Pdf.Graphics: graphics, fonts, brushes, pens, images and text elements, drawn with PdfSharpCore.
using System;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Grid;

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        internal readonly XGraphics G;

        // The origin moves to the page margins; ClientSize is what lies inside them.
        internal PdfGraphics(PdfSharpCore.Pdf.PdfPage page, float margin)
        {
            G = XGraphics.FromPdfPage(page);
            G.TranslateTransform(margin, margin);
            ClientSize = new SizeF((float)page.Width.Point - 2 * margin, (float)page.Height.Point - 2 * margin);
        }

        public SizeF ClientSize { get; }

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point) => DrawText(s, font, brush, point);

        // Draws each line of the text below the last, top-left at point; gives the area covered.
        internal RectangleF DrawText(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            var lines = s.Split('\n');
            float height = (float)font.X.GetHeight(), width = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                G.DrawString(lines[i], font.X, brush.X, point.X, point.Y + i * height, XStringFormats.TopLeft);
                width = Math.Max(width, font.MeasureString(lines[i]).Width);
            }
            return new RectangleF(point.X, point.Y, width, lines.Length * height);
        }

        public void DrawImage(PdfImage image, RectangleF bounds) => G.DrawImage(image.X, Rect(bounds));

        public void DrawRectangle(PdfBrush brush, RectangleF bounds) => G.DrawRectangle(brush.X, Rect(bounds));

        public void DrawLine(PdfPen pen, PointF start, PointF end) => G.DrawLine(pen.X, start.X, start.Y, end.X, end.Y);

        internal void DrawCell(PdfGridCell cell, RectangleF r)
        {
            var style = cell.Style;
            if (style.BackgroundBrush != null) G.DrawRectangle(style.BackgroundBrush.X, Rect(r));
            var b = style.Borders;
            G.DrawLine(b.Top.X, r.X, r.Y, r.Right, r.Y);
            G.DrawLine(b.Bottom.X, r.X, r.Bottom, r.Right, r.Bottom);
            G.DrawLine(b.Left.X, r.X, r.Y, r.X, r.Bottom);
            G.DrawLine(b.Right.X, r.Right, r.Y, r.Right, r.Bottom);
            G.Save();
            G.IntersectClip(Rect(r));
            G.DrawString(cell.Value, style.Font.X, style.TextBrush.X, new XRect(r.X + 2, r.Y, r.Width - 4, r.Height), (cell.StringFormat ?? new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle)).X);
            G.Restore();
        }

        static XRect Rect(RectangleF r) => new XRect(r.X, r.Y, r.Width, r.Height);
    }

    public enum PdfFontFamily { Helvetica, TimesRoman }

    public enum PdfFontStyle { Regular }

    public abstract class PdfFont
    {
        static readonly XGraphics Measure;
        static PdfFont()
        {
            GlobalFontSettings.FontResolver = new StandardFontResolver();
            Measure = XGraphics.CreateMeasureContext(new XSize(1, 1), XGraphicsUnit.Point, XPageDirection.Downwards);
        }
        internal XFont X;
        protected PdfFont(string family, float size) { X = new XFont(family, size, XFontStyle.Regular, new XPdfFontOptions(PdfSharpCore.Pdf.PdfFontEncoding.Unicode)); }

        public SizeF MeasureString(string text)
        {
            var size = Measure.MeasureString(text, X);
            return new SizeF((float)size.Width, (float)size.Height);
        }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily family, float size, PdfFontStyle style = PdfFontStyle.Regular) : base(family.ToString(), size) { }
    }

    // Maps the standard font families to TrueType files on the machine (stubs/Syncfusion/install-fonts.sh installs them).
    class StandardFontResolver : IFontResolver
    {
        const string Root = "/usr/share/fonts";
        static readonly string[] Sans = { "LiberationSans-Regular.ttf", "DejaVuSans.ttf" }, Serif = { "LiberationSerif-Regular.ttf", "DejaVuSerif.ttf" };

        public string DefaultFontName => nameof(PdfFontFamily.Helvetica);

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
            new FontResolverInfo(familyName == nameof(PdfFontFamily.TimesRoman) ? nameof(PdfFontFamily.TimesRoman) : nameof(PdfFontFamily.Helvetica));

        /// <summary>
        /// A missing font file throws here, while Syncfusion's standard fonts are the PDF base
        /// fonts and need no files.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            var names = faceName == nameof(PdfFontFamily.TimesRoman) ? Serif : Sans;
            var files = Directory.Exists(Root) ? Directory.GetFiles(Root, "*.ttf", SearchOption.AllDirectories) : new string[0];
            var file = names.Select(n => files.FirstOrDefault(f => Path.GetFileName(f) == n)).FirstOrDefault(f => f != null)
                ?? throw new FileNotFoundException($"No {string.Join(" or ", names)} under {Root}: run stubs/Syncfusion/install-fonts.sh");
            return File.ReadAllBytes(file);
        }
    }

    public class PdfColor
    {
        internal readonly XColor X;
        public PdfColor(byte red, byte green, byte blue) { X = XColor.FromArgb(red, green, blue); }
    }

    public abstract class PdfBrush
    {
        internal XBrush X;
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color) { X = new XSolidBrush(color.X); }
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(new PdfColor(0, 0, 0));
        public static PdfBrush White => new PdfSolidBrush(new PdfColor(255, 255, 255));
    }

    public class PdfPen
    {
        internal readonly XPen X;
        public PdfPen(PdfColor color, float width = 1) { X = new XPen(color.X, width); }
    }

    public static class PdfPens
    {
        public static PdfPen White => new PdfPen(new PdfColor(255, 255, 255));
    }

    public class PdfImage
    {
        internal XImage X;
        public static PdfImage FromStream(Stream stream)
        {
            if (ImageSource.ImageSourceImpl == null) ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return new PdfImage { X = XImage.FromStream(() => new MemoryStream(bytes.ToArray())) };
        }
    }

    public enum PdfTextAlignment { Left, Right }

    public enum PdfVerticalAlignment { Middle }

    public class PdfStringFormat
    {
        internal readonly XStringFormat X;
        public PdfStringFormat(PdfTextAlignment alignment, PdfVerticalAlignment lineAlignment)
        {
            X = new XStringFormat
            {
                Alignment = alignment == PdfTextAlignment.Left ? XStringAlignment.Near : XStringAlignment.Far,
                LineAlignment = XLineAlignment.Center
            };
        }
    }

    public class PdfTextElement
    {
        readonly string text;
        readonly PdfFont font;
        public PdfTextElement(string text, PdfFont font) { this.text = text; this.font = font; }
        public PdfBrush Brush { get; set; } = PdfBrushes.Black;

        /// <summary>
        /// The text is neither wrapped nor carried to a new page here, unlike Syncfusion, which
        /// lays it out within the page.
        /// </summary>
        public PdfLayoutResult Draw(PdfPage page, PointF location) => new PdfLayoutResult(page.Graphics.DrawText(text, font, Brush, location));
    }

    public class PdfLayoutResult
    {
        internal PdfLayoutResult(RectangleF bounds) { Bounds = bounds; }
        public RectangleF Bounds { get; }
    }

    public enum PdfLayoutType { Paginate }
}
