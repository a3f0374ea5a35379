// Stand-in for Syncfusion.Pdf: document, pages and page settings, written out through PdfSharpCore.
using System.Collections.Generic;
using System.IO;
using Syncfusion.Pdf.Graphics;
using PdfSharpCore;
using Core = PdfSharpCore.Pdf;

namespace Syncfusion.Pdf
{
    public enum PdfPageOrientation { Portrait }

    public class PdfMargins
    {
        public float All { get; set; } = 40;
    }

    public class PdfPageSettings
    {
        public PdfPageOrientation Orientation { get; set; }
        public PdfMargins Margins { get; } = new PdfMargins();
    }

    public class PdfDocument
    {
        internal readonly Core.PdfDocument Doc = new Core.PdfDocument();
        public PdfDocument() { Pages = new PdfPageCollection(this); }
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
        public PdfPageCollection Pages { get; }

        // PdfSharpCore writes a page's content when its graphics are disposed, so that happens first.
        public void Save(Stream stream)
        {
            foreach (var page in Pages.List) page.Graphics.G.Dispose();
            Doc.Save(stream, false);
        }

        public void Close(bool completely) => Doc.Close();
    }

    public class PdfPageCollection
    {
        readonly PdfDocument document;
        internal readonly List<PdfPage> List = new List<PdfPage>();
        internal PdfPageCollection(PdfDocument document) { this.document = document; }

        public PdfPage Add()
        {
            var core = document.Doc.AddPage();
            // Every page is A4 and PageSettings.Orientation is not read, while Syncfusion builds
            // its pages from the document's page settings.
            core.Size = PageSize.A4;
            var page = new PdfPage(document, core, document.PageSettings.Margins.All);
            List.Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal PdfPage(PdfDocument document, Core.PdfPage page, float margin)
        {
            Document = document;
            Graphics = new PdfGraphics(page, margin);
        }
        internal PdfDocument Document { get; }
        public PdfGraphics Graphics { get; }
    }
}
