/*
 * Builds PDF sample reports with Syncfusion and an Excel export of the locally stored samples with
 * EPPlus. The PDF methods share one layout: a logo from an embedded resource, dark title bars
 * filled across the page width, white headings, regular-font text blocks and a thin rule under
 * each block. Each element's position comes from the layout result or bounds of the element before
 * it. Each finished document is saved to a memory stream and handed to the platform ISave service.
 * The Excel path reads every sample from the local datasource, builds a time-stamped file name
 * under the documents folder, writes one row per sample with wavelength and predicted-parameter
 * columns, then opens the system share sheet; getDummyData supplies fixed samples to the test PDF
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using OfficeOpenXml;
using static SciR.Services.TableStorageService;
using SciR.SqliteDatabase.LocalDatasource;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Tables;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using System.Text.RegularExpressions;

namespace SciR.Classes
{
    /// <summary>
    /// Static class with no state except the whitespace regex that ReplaceWhitespace uses to build
    /// export file names.
    /// </summary>
    public static class ExportReports
    {
        /// <summary>
        /// Smallest end-to-end run of the PDF pipeline: one page with one Helvetica 20 line at the
        /// top-left of the client area, saved to memory and passed to ISave.
        /// </summary>
        public static void testPDF()
        {
            // Any failure while building, saving or handing off the document goes to
            // App.TrackException and is not rethrown, so the caller gets no sign that no PDF was
            // produced.
            try
            {
                //Create a new PDF document.
                PdfDocument document = new PdfDocument();

                //Create PDF graphics for the page
                PdfGraphics graphics = document.Pages.Add().Graphics;

                //Set the standard font.
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 20);

                //Draw the text
                graphics.DrawString("Hello World!!!", font, PdfBrushes.Black, new PointF(0, 0));

                // saving the PDF doc
                MemoryStream stream = new MemoryStream();

                // Saving has to happen before Close(true), which disposes the document and its
                // pages.
                document.Save(stream);

                //Close the document.
                document.Close(true);

                //Save and view the Pdf file
                DependencyService.Get<ISave>().SaveAndView("Output.pdf", "application / pdf", stream);
            }
            catch (Exception ex)
            {
                // Swallowed after tracking; the method returns normally either way.
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Draws the report header (logo, REPORT bar with the current date, user block and rule),
        /// then a grid built from the dummy samples, paginated onto further pages when it runs past
        /// the first.
        /// </summary>
        public static void testPDF2()
        {
            // Failures end in App.TrackException as in testPDF, with nothing rethrown.
            try
            {
                //Create a new PDF document.
                PdfDocument document = new PdfDocument();
                // Portrait with 15-point margins on every side; the ClientSize used below is the
                // page minus these margins, so every width computed from it spans only the
                // printable area.
                document.PageSettings.Orientation = Syncfusion.Pdf.PdfPageOrientation.Portrait;
                document.PageSettings.Margins.All = 15;

                //Addd a new page to the document
                PdfPage page = document.Pages.Add();

                //Create PDF graphics for the page
                PdfGraphics graphics = page.Graphics;

               

                // The logo comes from an embedded resource in the assembly that holds App;
                // GetManifestResourceStream returns null when no resource has that exact name.
                var assembly = typeof(App).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream("SciR.Resources.login_ss.png");
                // The logo fills a 78 by 78 point square at the top-left corner of the client
                // area.
                RectangleF initBounds = new RectangleF(0, 0, 78, 78 );
                PdfImage headerImage = PdfImage.FromStream(stream);
                page.Graphics.DrawImage(headerImage, initBounds);

                PdfBrush blackBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));

                // The first bar starts 90 points below the logo's bottom (78 + 90 = 168), is 30
                // points high and spans the full client width.
                initBounds = new RectangleF(0, initBounds.Bottom + 90, graphics.ClientSize.Width, 30);
            // Because this overload takes a brush, the rectangle is filled in the dark colour
            // rather than outlined.
            graphics.DrawRectangle(blackBrush, initBounds);


            //Create the font to draw the text
            PdfFont boldFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 14);

            //Create the string element 
            PdfTextElement title = new PdfTextElement("REPORT ", boldFont);
            // White text so the heading shows on the dark (33, 33, 33) bar; the same brush is
            // reused for the date.
            title.Brush = PdfBrushes.White;

            //Store the end point of the string element
            PdfLayoutResult result = title.Draw(page, new PointF(10, initBounds.Top + 8));


            ///Measure the width of the text
            string invoiceText = "DATE " + DateTime.Now.ToString("MM/dd/yyyy");
            // The date string is measured so it can be right-aligned: x = client width − text
            // width − 10, which mirrors the title's 10-point left inset. Its y reuses the title's
            // drawn top, so both sit on one line inside the bar.
            SizeF textSize = boldFont.MeasureString(invoiceText);

            //Measure the position for printing the text 
            PointF textPosition = new PointF(graphics.ClientSize.Width - textSize.Width - 10, result.Bounds.Y);

            //Draw the text
            graphics.DrawString(invoiceText, boldFont, title.Brush, textPosition);


            // User name, email, company and site info
            PdfFont regularFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 10);

            string name = "User: User Complete Name" + "\n";
            string address = "E-mail: useremail@mail.example" + "\n";
            string company = "Company: Example Labs" + "\n";
            string site = "Site: Rio Grande do Sul" + "\n";
            // The lines are joined with "\n" into one text element, so the block is laid out as a
            // unit and its result bounds give the block's bottom for the rule below it.
            title = new PdfTextElement(name+ address + company + site, regularFont);
            title.Brush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            // The block starts 25 points below the bottom of the REPORT text, not below the bar.
            result = title.Draw(page, new PointF(10, result.Bounds.Bottom + 25));

            //Draw a line at the bottom of the address
            PdfPen linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            // The rule is 3 points under the text block and spans the full client width; later
            // content is placed relative to this same result.
            PointF startPoint = new PointF(0, result.Bounds.Bottom + 3);
            PointF endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);



           

            
            //Associate the data source
            var myList = getDummyData();
            // The grid takes its header row and data rows from the bound list, so the header row
            // is read only after this assignment.
            PdfGrid pdfGrid = new PdfGrid();
            pdfGrid.DataSource = myList;

            //Apply the cell layout settings
            PdfGridCellStyle cellStyle = new PdfGridCellStyle();
            cellStyle.Borders.All = PdfPens.White;
            PdfGridRow header = pdfGrid.Headers[0];

            //Create the header row style
            PdfGridCellStyle headerStyle = new PdfGridCellStyle();
            // Header border and background use the same dark colour as the title bars, so the
            // header row reads as one more bar.
            headerStyle.Borders.All = new PdfPen(new PdfColor(33,33,33));
            
            headerStyle.BackgroundBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            headerStyle.TextBrush = PdfBrushes.White;
            headerStyle.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, 14f, PdfFontStyle.Regular);


            //Set the alignment of the header cells
            for (int i = 0; i < header.Cells.Count; i++)
            {
                // The first two columns are left-aligned and every later column is right-aligned;
                // all header cells are centred vertically.
                if (i == 0 || i == 1)
                {
                    header.Cells[i].StringFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);
                }
                else
                {
                    header.Cells[i].StringFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);
                }
            }

            //Set the row style
            header.ApplyStyle(headerStyle);


            cellStyle.Borders.Bottom = new PdfPen(new PdfColor(217, 217, 217), 0.7f);
            cellStyle.Font = new PdfStandardFont(PdfFontFamily.TimesRoman, 12f);
            cellStyle.TextBrush = new PdfSolidBrush(new  PdfColor(131, 130, 136));

            //Creating the layout format for grid
            PdfGridLayoutFormat layoutFormat = new PdfGridLayoutFormat();

            //Paginate the grid across pages
            layoutFormat.Layout = PdfLayoutType.Paginate;

            //Draw the grid
            pdfGrid.Draw(page, new RectangleF(new PointF(0, result.Bounds.Bottom + 40), new SizeF(graphics.ClientSize.Width, graphics.ClientSize.Height - 100)), layoutFormat);



                // saving the PDF doc
                MemoryStream stream2 = new MemoryStream();

                // Save before Close, as in testPDF; the stream is then passed to ISave as
                // "Output.pdf".
                document.Save(stream2);

                //Close the document.
                document.Close(true);

                //Save and view the Pdf file
                DependencyService.Get<ISave>().SaveAndView("Output.pdf", "application/pdf", stream2);
            }
            catch (Exception ex)
            {
                // The failure is tracked and not rethrown.
                App.TrackException(ex);
            }

        }

        /// <summary>
        /// Draws the full report layout from the first dummy sample: the header as in testPDF2, a
        /// SAMPLE INFO block of fixed lines and a PREDICTED PARAMETERS block built from that
        /// sample's predicted values.
        /// </summary>
        public static void testPDF3()
        {
            try
            {
                //Create a new PDF document.
                PdfDocument document = new PdfDocument();
                document.PageSettings.Orientation = Syncfusion.Pdf.PdfPageOrientation.Portrait;
                document.PageSettings.Margins.All = 15;

                //Addd a new page to the document
                PdfPage page = document.Pages.Add();

                //Create PDF graphics for the page
                PdfGraphics graphics = page.Graphics;

               

                // The logo and first bar are placed exactly as in testPDF2, with the bar at y 168.
                var assembly = typeof(App).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream("SciR.Resources.login_ss.png");
                RectangleF initBounds = new RectangleF(0, 0, 78, 78 );
                PdfImage headerImage = PdfImage.FromStream(stream);
                page.Graphics.DrawImage(headerImage, initBounds);

                PdfBrush blackBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));

                // initBounds still holds the logo square here, so the bar position chains from the
                // logo's bottom.
                initBounds = new RectangleF(0, initBounds.Bottom + 90, graphics.ClientSize.Width, 30);
            graphics.DrawRectangle(blackBrush, initBounds);


            //Create the font to draw the text
            PdfFont boldFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 14);

            //Create the string element 
            PdfTextElement title = new PdfTextElement("REPORT ", boldFont);
            title.Brush = PdfBrushes.White;

            //Store the end point of the string element
            PdfLayoutResult result = title.Draw(page, new PointF(10, initBounds.Top + 8));


            ///Measure the width of the text
            string invoiceText = "DATE " + DateTime.Now.ToString("MM/dd/yyyy");
            SizeF textSize = boldFont.MeasureString(invoiceText);

            //Measure the position for printing the text 
            PointF textPosition = new PointF(graphics.ClientSize.Width - textSize.Width - 10, result.Bounds.Y);

            //Draw the text
            graphics.DrawString(invoiceText, boldFont, title.Brush, textPosition);


            // User name, email, company and site info
            PdfFont regularFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 10);

            string name = "User: User Complete Name" + "\n";
            string address = "E-mail: useremail@mail.example" + "\n";
            string company = "Company: Example Labs" + "\n";
            string site = "Site: Rio Grande do Sul" + "\n";
            title = new PdfTextElement(name + address + company + site, regularFont);
            title.Brush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            result = title.Draw(page, new PointF(10, result.Bounds.Bottom + 25));

            //Draw a line at the bottom of the address
            PdfPen linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            PointF startPoint = new PointF(0, result.Bounds.Bottom + 3);
            PointF endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);

            /////////////////////////////////////////////// Sample info //////////////////////////////////////////////

           
            //Associate the data source
            var myList = getDummyData();

            //add sample informations title area
            PdfBrush sampleInfoBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            // Bars chain from the previous bar, not from the text under it: 168 + 30 + 90 = 288
            // for this bar.
            initBounds = new RectangleF(0, initBounds.Bottom + 90, graphics.ClientSize.Width, 30);
            graphics.DrawRectangle(sampleInfoBrush, initBounds);
            // The object initializer sets the white brush before Draw. Replacing result makes the
            // next text block start below this heading rather than below the user block.
            result = new PdfTextElement("SAMPLE INFO ", boldFont) { Brush = PdfBrushes.White }.Draw(page, new PointF(10, initBounds.Top + 8));

            string date = "Date: 29/06/2022 15:11" + "\n";
            string user = "User: John Doe" + "\n";
            string sampleName = "Sample name: test01" + "\n";
            string appType = "Application/Type: POLYMER-ID" + "\n";
            string temperature = "Temperature: 13" + "\n";
            string serial = "Serial: M-00123" + "\n";
            string comment = "Comment: Rio Grande do Sul" + "\n";
            result = new PdfTextElement(date+ user + sampleName + appType + temperature + serial + comment, regularFont) { Brush = new PdfSolidBrush(new PdfColor(33, 33, 33)) }.Draw(page, new PointF(10, result.Bounds.Bottom + 25));
            linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            startPoint = new PointF(0, result.Bounds.Bottom + 3);
            endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);

            /////////////////////////////////////////////// Predicted values //////////////////////////////////////////////



            //add predicted parameters title area
            PdfBrush predictBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            // Fixed 120 points below the SAMPLE INFO bar: 288 + 30 + 120 = 438. The position
            // depends only on that bar, not on the height of the sample text.
            initBounds = new RectangleF(0, initBounds.Bottom + 120, graphics.ClientSize.Width, 30);
            graphics.DrawRectangle(predictBrush, initBounds);
            result = new PdfTextElement("PREDICTED PARAMETERS ", boldFont) { Brush = PdfBrushes.White }.Draw(page, new PointF(10, initBounds.Top + 8));

            // Accumulates the block text; each value is added to the front, as traced below.
            string predicteds = "";

            // Only myList[0], the first dummy sample, is reported here.
            foreach(PredictedValues predictedValue in myList[0].PredictedValues)
            {
                // Prepending reverses the order and leaves a leading newline: for PP 99.1, PE 98.1
                // and POM 97.1 the text becomes "\nPOM: 97.1\nPE: 98.1\nPP: 99.1".
                // Value.ToString() uses the current culture, so the decimal separator may be a
                // comma.
                predicteds =  "\n" + predictedValue.ParameterName +": "+predictedValue.Value.ToString() + predicteds;
            }
            // Starts 25 points below the PREDICTED PARAMETERS heading; the leading newline adds
            // one more empty line above the first value.
            result = new PdfTextElement(predicteds, regularFont) { Brush = new PdfSolidBrush(new PdfColor(33, 33, 33)) }.Draw(page, new PointF(10, result.Bounds.Bottom + 25));
            linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            startPoint = new PointF(0, result.Bounds.Bottom + 3);
            endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);




            // saving the PDF doc
            MemoryStream stream2 = new MemoryStream();

                // Saved and handed off as "Output.pdf" in the same way as the other test methods.
                document.Save(stream2);

                //Close the document.
                document.Close(true);

                //Save and view the Pdf file
                DependencyService.Get<ISave>().SaveAndView("Output.pdf", "application/pdf", stream2);
            }
            catch (Exception ex)
            {
                // Tracked and swallowed.
                App.TrackException(ex);
            }

        }

        /// <summary>
        /// Produces the report for one real sample and customer, using the testPDF3 layout but with
        /// field values in place of fixed text. The predicted-parameters bar is pushed down when
        /// the sample text is tall. A null sample, customer or sample.PredictedValues raises a
        /// NullReferenceException inside the try, so it is only tracked and no PDF is produced.
        /// </summary>
        public static void exportSingleSampleReportToPDF(SampleData sample, CustomerEntity customer)
        {
            try
            {
                //Create a new PDF document.
                PdfDocument document = new PdfDocument();
                document.PageSettings.Orientation = Syncfusion.Pdf.PdfPageOrientation.Portrait;
                document.PageSettings.Margins.All = 15;

                //Addd a new page to the document
                PdfPage page = document.Pages.Add();

                //Create PDF graphics for the page
                PdfGraphics graphics = page.Graphics;

               

                // Header logo and first bar are placed as in testPDF2 (bar at y 168).
                var assembly = typeof(App).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream("SciR.Resources.login_ss.png");
                RectangleF initBounds = new RectangleF(0, 0, 78, 78 );
                PdfImage headerImage = PdfImage.FromStream(stream);
                page.Graphics.DrawImage(headerImage, initBounds);

                PdfBrush blackBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));

                initBounds = new RectangleF(0, initBounds.Bottom + 90, graphics.ClientSize.Width, 30);
            graphics.DrawRectangle(blackBrush, initBounds);


            //Create the font to draw the text
            PdfFont boldFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 14);

            //Create the string element 
            PdfTextElement title = new PdfTextElement("REPORT ", boldFont);
            title.Brush = PdfBrushes.White;

            //Store the end point of the string element
            PdfLayoutResult result = title.Draw(page, new PointF(10, initBounds.Top + 8));


            ///Measure the width of the text
            string invoiceText = "DATE " + DateTime.Now.ToString("MM/dd/yyyy");
            SizeF textSize = boldFont.MeasureString(invoiceText);

            //Measure the position for printing the text 
            PointF textPosition = new PointF(graphics.ClientSize.Width - textSize.Width - 10, result.Bounds.Y);

            //Draw the text
            graphics.DrawString(invoiceText, boldFont, title.Brush, textPosition);


            // User name, email, company and site info
            PdfFont regularFont = new PdfStandardFont(PdfFontFamily.TimesRoman, 10);

            // A null customer field is concatenated as empty text, so the line keeps its label
            // with nothing after it.
            string name = "User: " + customer.Name+ "\n";
            string address = "E-mail: "+ customer.Email + "\n";
            string company = "Company: "+ customer.Company + "\n";
            string site = "Site: "+customer .Site+ "\n" ;
            title = new PdfTextElement(name + address + company + site, regularFont);
            title.Brush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            // The customer block starts 25 points below the REPORT text, and the rule follows 3
            // points under it.
            result = title.Draw(page, new PointF(10, result.Bounds.Bottom + 25));

            //Draw a line at the bottom of the address
            PdfPen linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            PointF startPoint = new PointF(0, result.Bounds.Bottom + 3);
            PointF endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);

            /////////////////////////////////////////////// Sample info //////////////////////////////////////////////


            //add sample informations title area
            PdfBrush sampleInfoBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            // The SAMPLE INFO bar chains from the REPORT bar: 198 + 90 = 288.
            initBounds = new RectangleF(0, initBounds.Bottom + 90, graphics.ClientSize.Width, 30);
            graphics.DrawRectangle(sampleInfoBrush, initBounds);
            result = new PdfTextElement("SAMPLE INFO ", boldFont) { Brush = PdfBrushes.White }.Draw(page, new PointF(10, initBounds.Top + 8));

            // sample.DateTime is written exactly as stored; getDummyData fills it with
            // DateTime.Now.ToString(), so its format is whatever culture was active when it was
            // stored.
            string date = "Date: " + sample.DateTime + "\n";
            string user = "User: " + sample.UserName + "\n";
            string sampleName = "Sample name: " + sample.Name + "\n";
            string appType = "Application/Type: " + sample.Type + "\n";
            // Temperature is formatted with the current culture, so 35.54 may show as "35,54".
            string temperature = "Temperature: " + sample.Temperature.ToString () + "\n";
            string serial = "Serial: " + sample.SerialNumber + "\n";
            string comment = "Comment: " + sample.Comment + "\n";
            // The seven lines form one text element, so result.Bounds.Bottom is the bottom of the
            // whole block, which the predicted bar's Math.Max check compares against.
            result = new PdfTextElement(date + user + sampleName + appType + temperature + serial + comment, regularFont) { Brush = new PdfSolidBrush(new PdfColor(33, 33, 33)) }.Draw(page, new PointF(10, result.Bounds.Bottom + 25));
            linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            startPoint = new PointF(0, result.Bounds.Bottom + 3);
            endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);

            /////////////////////////////////////////////// Predicted values //////////////////////////////////////////////



            //add predicted parameters title area
            PdfBrush predictBrush = new PdfSolidBrush(new PdfColor(33, 33, 33));
            // This bar sits 120 points below the SAMPLE INFO bar (the bars at y 168, 288 and 438),
            // or lower where the sample text runs past that, so it never covers the text.
            initBounds = new RectangleF(0, Math.Max(initBounds.Bottom + 120, result.Bounds.Bottom + 10), graphics.ClientSize.Width, 30);
            // Filled dark bar, 30 points high across the client width.
            graphics.DrawRectangle(predictBrush, initBounds);
            result = new PdfTextElement("PREDICTED PARAMETERS ", boldFont) { Brush = PdfBrushes.White }.Draw(page, new PointF(10, initBounds.Top + 8));

            // Built by prepending, so the printed order is the reverse of sample.PredictedValues.
            string predicteds = "";

            foreach (PredictedValues predictedValue in sample.PredictedValues)
            {
                // For values A, B and C in list order, the text is "\nC: …\nB: …\nA: …", with
                // culture-dependent decimals.
                predicteds = "\n" + predictedValue.ParameterName +": "+predictedValue.Value.ToString() + predicteds;
            }
            // The block starts 25 points below the heading text, and the closing rule sits 3
            // points under the block.
            result = new PdfTextElement(predicteds, regularFont) { Brush = new PdfSolidBrush(new PdfColor(33, 33, 33)) }.Draw(page, new PointF(10, result.Bounds.Bottom + 25));
            linePen = new PdfPen(new PdfColor(33, 33, 33), 0.7f);
            startPoint = new PointF(0, result.Bounds.Bottom + 3);
            endPoint = new PointF(graphics.ClientSize.Width, result.Bounds.Bottom + 3);
            graphics.DrawLine(linePen, startPoint, endPoint);




            // saving the PDF doc
            MemoryStream stream2 = new MemoryStream();

                // Save must come before Close(true); the stream is then handed to ISave as
                // "Output.pdf".
                document.Save(stream2);

                //Close the document.
                document.Close(true);

                //Save and view the Pdf file
                DependencyService.Get<ISave>().SaveAndView("Output.pdf", "application/pdf", stream2);
            }
            catch (Exception ex)
            {
                // Any failure in layout or hand-off is tracked here and never reaches the caller.
                App.TrackException(ex);
            }

        }

        /// <summary>
        /// Matches each run of one or more whitespace characters; static readonly, so it is created
        /// once and shared by every ReplaceWhitespace call.
        /// </summary>
        private static readonly Regex sWhitespace = new Regex(@"\s+");

        /// <summary>
        /// Returns a new list of three fixed samples with IDs 1, 2 and 3. They differ in ID, name
        /// and first predicted parameter (PP, PVC, PET). All share the serial, temperature 35.54,
        /// type, site and the PE 98.1 and POM 97.1 values.
        /// </summary>
        public static List<SampleData> getDummyData()
        {
            // A fresh list on each call, so callers may change it without affecting later calls.
            List<SampleData> result = new List<SampleData>();

            SampleData sampleData = new SampleData();
            sampleData.geoLocation = "{ }";
            sampleData.cloudSync = true;
            sampleData.UserSite = "RS";
            sampleData.Comment = "test comment";
            // DateTime is stored as a string in the current culture's default format.
            sampleData.DateTime = DateTime.Now.ToString();
            sampleData.ID = 1;
            sampleData.Name = "Sample Name Test 1";
            sampleData.SerialNumber = "M000-000123";
            sampleData.Temperature = 35.54;
            sampleData.UserName = "John Doe";
            sampleData.Type = "POLYMER-ID";
            PredictedValues predictedValue1 = new PredictedValues();
            predictedValue1.Value = 99.1;
            predictedValue1.ParameterName = "PP";
            PredictedValues predictedValue2 = new PredictedValues();
            predictedValue2.Value = 98.1;
            predictedValue2.ParameterName = "PE";
            PredictedValues predictedValue3 = new PredictedValues();
            predictedValue3.Value = 97.1;
            predictedValue3.ParameterName = "POM";
            // Each sample gets its own PredictedValues list, so no two samples share list objects.
            List<PredictedValues> pvs = new List<PredictedValues>();
            pvs.Add(predictedValue1);
            pvs.Add(predictedValue2);
            pvs.Add(predictedValue3);
            sampleData.PredictedValues = pvs;
            result.Add(sampleData);

            // A new SampleData is created instead of reusing the variable's object; otherwise all
            // list entries would be the same object and hold only the last values.
            sampleData = new SampleData();
            sampleData.geoLocation = "{ }";
            sampleData.cloudSync = true;
            sampleData.UserSite = "RS";
            sampleData.Comment = "test comment";
            sampleData.DateTime = DateTime.Now.ToString();
            sampleData.ID = 2;
            sampleData.Name = "Sample Name Test 2";
            sampleData.SerialNumber = "M000-000123";
            sampleData.Temperature = 35.54;
            sampleData.UserName = "John Doe";
            sampleData.Type = "POLYMER-ID";
            // New PredictedValues objects for the same reason; changing the first sample's objects
            // would alter its list.
            predictedValue1 = new PredictedValues();
            predictedValue1.Value = 99.1;
            predictedValue1.ParameterName = "PVC";
            predictedValue2 = new PredictedValues();
            predictedValue2.Value = 98.1;
            predictedValue2.ParameterName = "PE";
            predictedValue3 = new PredictedValues();
            predictedValue3.Value = 97.1;
            predictedValue3.ParameterName = "POM";
            pvs = new List<PredictedValues>();
            pvs.Add(predictedValue1);
            pvs.Add(predictedValue2);
            pvs.Add(predictedValue3);
            sampleData.PredictedValues = pvs;
            result.Add(sampleData);

            sampleData = new SampleData();
            sampleData.geoLocation = "{ }";
            sampleData.cloudSync = true;
            sampleData.UserSite = "RS";
            sampleData.Comment = "test comment";
            sampleData.DateTime = DateTime.Now.ToString();
            sampleData.ID = 3;
            sampleData.Name = "Sample Name Test 3";
            sampleData.SerialNumber = "M000-000123";
            sampleData.Temperature = 35.54;
            sampleData.UserName = "John Doe";
            sampleData.Type = "POLYMER-ID";
            predictedValue1 = new PredictedValues();
            predictedValue1.Value = 99.1;
            predictedValue1.ParameterName = "PET";
            predictedValue2 = new PredictedValues();
            predictedValue2.Value = 98.1;
            predictedValue2.ParameterName = "PE";
            predictedValue3 = new PredictedValues();
            predictedValue3.Value = 97.1;
            predictedValue3.ParameterName = "POM";
            pvs = new List<PredictedValues>();
            pvs.Add(predictedValue1);
            pvs.Add(predictedValue2);
            pvs.Add(predictedValue3);
            sampleData.PredictedValues = pvs;
            result.Add(sampleData);


            // The list always holds exactly three samples, in ID order.
            return result;
        }

        


        /// <summary>
        /// Exports every locally stored sample to an .xlsx file in the "Dados_Analisados" folder
        /// under the documents folder, then shares it. Only the datasource read is awaited;
        /// WriteAnaliseToExcel runs synchronously and posts the share step to the main thread.
        /// </summary>
        public static async Task WriteLiteDBofAnaliseToExcel()
        {
            try
            {
                CultureInfo customCulture = new CultureInfo("en-US", true);
                customCulture.NumberFormat.CurrencyDecimalSeparator = ".";

                // The current time goes through a string and back under the current culture. Only
                // day, month, year, hour and minute are read from it, so dropping fractional
                // seconds does not matter.
                string currentDateTime = System.DateTime.Now.ToString();
                System.DateTime datevalue = System.Convert.ToDateTime(
                    currentDateTime);

                String day = datevalue.Day.ToString();
                String month = datevalue.ToString("MMM");
                String year = datevalue.Year.ToString();
                // Day without zero padding, the culture's abbreviated month name and the full
                // year, joined by hyphens.
                string dataLogName = day + "-" + month + "-" + year;
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                // The folder is created when missing, so later CreateDirectory calls have a parent
                // to work in.
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // The trailing separator lets the file name be appended with plain string
                // concatenation when the file path is built.
                var reportPath = System.IO.Path.Combine(folderPath, "Dados_Analisados") + System.IO.Path.DirectorySeparatorChar;

                if (!Directory.Exists(reportPath))
                {
                    Directory.CreateDirectory(reportPath);
                }

                // The datasource is resolved through DependencyService, and the whole sample table
                // is read into memory in one call.
                var samples = await DependencyService.Get<ISampleLocalDatasource>().GetAllAsListAsync();
                List<SampleData> samplesToExport = new List<SampleData>();
                // Every sample is copied to the export list, and a console line is written for
                // each one.
                foreach (SampleData sampled in samples)
                {
                    string txt = string.Format("SerialNumber null  or Wavelenght null. ID:{0} Name:{1}  ", sampled.ID, sampled.Name);
                    Console.WriteLine("Class FileIO WriteLiteDBofAnaliseToExcel(string FileName): " + txt);
                    samplesToExport.Add(sampled);
                }
                // Required because WriteAnaliseToExcel reads LoadedData[0]. An empty database
                // writes no file and opens no share sheet.
                if (samplesToExport != null && samplesToExport.Count() != 0)
                {
                    // The name is "MicroNIR" + date part + hour + "-" + minute + ".xlsx" with all
                    // whitespace removed; hour and minute are not zero-padded, so 9 and 5 give
                    // "9-5". Two exports in the same minute get the same name, and the later one
                    // deletes the earlier file.
                    WriteAnaliseToExcel(samplesToExport, reportPath + (
                    ReplaceWhitespace("MicroNIR" + dataLogName + datevalue.Hour.ToString() + "-" + datevalue.Minute.ToString() + ".xlsx", "")));
                }
            }
            catch (IOException e)
            {
                // Only IOException is handled here; any other exception, such as one from the
                // datasource, reaches the awaiting caller.
                Console.WriteLine("Class FileIO WriteLiteDBofAnaliseToExcel(string FileName): " + e.Message + "\nStackTrace: " + e.StackTrace);
            }
        }
        /// <summary>
        /// Writes one worksheet: row 1 holds headers and sample n goes to row n + 2. Columns 1 to
        /// 11 hold fixed fields, columns from 12 hold one column per wavelength of the first
        /// sample, and columns from 137 hold one column per distinct predicted parameter name. The
        /// caller must pass at least one sample.
        /// </summary>
        private static void WriteAnaliseToExcel(List<SampleData> LoadedData, String file)
        {
            FileInfo excelFile = new FileInfo(file);
            //First Delete the file if already exists
            if (excelFile.Exists)
            {
                // Deleting first makes ExcelPackage start a new, empty workbook. With an existing
                // file it would load that workbook, and adding "SCIR" would clash with its sheet
                // of that name.
                excelFile.Delete();
            }
            // The package is disposed only after Save and after the share request has been posted.
            using (var package = new ExcelPackage(excelFile))
            {
                var worksheet = package.Workbook.Worksheets.Add("SCIR");
                // EPPlus cell indexes are 1-based, so [1, 1] is A1.
                worksheet.Cells[1, 1].Value = "ID";
                worksheet.Cells[1, 2].Value = "User Name";
                worksheet.Cells[1, 3].Value = "Site";
                worksheet.Cells[1, 4].Value = "Sample Name";
                worksheet.Cells[1, 5].Value = "Datetime";
                worksheet.Cells[1, 6].Value = "Type";
                worksheet.Cells[1, 7].Value = "Comment";
                worksheet.Cells[1, 8].Value = "S/N";
                worksheet.Cells[1, 9].Value = "Temperature";
                worksheet.Cells[1, 10].Value = "Sample Temperature";
                worksheet.Cells[1, 11].Value = "Geolocation";

                // Wavelength headers come from the first sample only: column 12 + i holds
                // wavelength i, so 125 wavelengths fill columns 12 to 136, just before the
                // parameter block.
                for (int loop0 = 0; loop0 != LoadedData[0].Wavelenght.Count(); loop0++)
                    worksheet.Cells[1, 12 + loop0].Value = LoadedData[0].Wavelenght[loop0];

                // Collects the distinct parameter names in first-seen order across all samples;
                // the dummy data gives PP, PE, POM, PVC, PET.
                List<string> parameterNames = new List<string>();

                for (int loop0 = 0; loop0 != LoadedData.Count(); loop0++)
                {
                    for (int loop1 = 0; loop1!= LoadedData[loop0].PredictedValues.Count(); loop1++)
                    {
                        var parameterName = LoadedData[loop0].PredictedValues[loop1].ParameterName;
                        // Checking before adding keeps each name once, so each parameter gets
                        // exactly one column.
                        if (!parameterNames.Contains(parameterName))
                        {
                            parameterNames.Add(LoadedData[loop0].PredictedValues[loop1].ParameterName);
                        }
                    }
                }

                // The parameter block starts at the fixed column 137 whatever the wavelength
                // count: with the order above, PP is at 137, PE at 138, POM at 139, PVC at 140 and
                // PET at 141.
                for (int loop0 = 0; loop0 != parameterNames.Count(); loop0++)
                   worksheet.Cells[1, 137 + loop0].Value = parameterNames[loop0];


                // Row loop0 + 2, because row 1 holds the headers.
                for (int loop0 = 0; loop0 != LoadedData.Count(); loop0++)
                {
                    // A failure in one row, such as a null Signal list, is tracked and the loop
                    // moves on to the next sample. Cells already written for that row stay in the
                    // sheet.
                    try
                    {
                        worksheet.Cells[loop0 + 2, 1].Value = LoadedData[loop0].ID;
                        worksheet.Cells[loop0 + 2, 2].Value = LoadedData[loop0].UserName;
                        worksheet.Cells[loop0 + 2, 3].Value = LoadedData[loop0].UserSite;
                        worksheet.Cells[loop0 + 2, 4].Value = LoadedData[loop0].Name;
                        worksheet.Cells[loop0 + 2, 5].Value = LoadedData[loop0].DateTime;
                        worksheet.Cells[loop0 + 2, 6].Value = LoadedData[loop0].Type;
                        // A null comment leaves the cell empty rather than writing a null value.
                        if (LoadedData[loop0].Comment != null)
                        {
                            worksheet.Cells[loop0 + 2, 7].Value = LoadedData[loop0].Comment;
                        }
                        worksheet.Cells[loop0 + 2, 8].Value = LoadedData[loop0].SerialNumber;
                        worksheet.Cells[loop0 + 2, 9].Value = LoadedData[loop0].Temperature;
                        worksheet.Cells[loop0 + 2, 11].Value = LoadedData[loop0].geoLocation;


                        // Loops over this sample's own wavelength count, while the headers used
                        // the first sample's count.
                        for (int loop1 = 0; loop1 != LoadedData[loop0].Wavelenght.Count(); loop1++)
                        {
                            // When Signal is shorter than Wavelenght, the missing cells are
                            // padded; signal points beyond the wavelength count are not written.
                            if (loop1 < LoadedData[loop0].Signal.Count())
                            {
                                worksheet.Cells[loop0 + 2, 12 + loop1].Value = LoadedData[loop0].Signal[loop1];
                            }
                            else
                            {
                                // The padding is the text "0", not a number, so these cells hold
                                // strings in the sheet.
                                worksheet.Cells[loop0 + 2, 12 + loop1].Value = "0";
                            }
                        }

                        // Each predicted value goes to the column of its parameter name, so
                        // samples with different parameter sets still line up by name.
                        for (int defPar = 0; defPar != LoadedData[loop0].PredictedValues.Count(); defPar++)
                        {
                            var parameter = LoadedData[loop0].PredictedValues[defPar].ParameterName;
                            // IndexOf cannot return -1 here, since every name was collected from
                            // these same lists. For example PVC has index 3 and goes to column
                            // 140.
                            int index = parameterNames.IndexOf(parameter);
                            worksheet.Cells[loop0 + 2, 137 + index].Value = LoadedData[loop0].PredictedValues[defPar].Value;
                        }
                    }
                    catch (Exception ex)
                    {
                        App.TrackException(ex);
                    }
                }

                package.Workbook.Properties.Title = "SCIR Analized database";
                package.Workbook.Properties.Author = "EXAMPLE LABS";
                package.Save();

                // The share runs on the main thread after Save has written the file. This method
                // returns without waiting for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {

                        // The share title ends with the current millisecond (0 to 999).
                        // ConfigureAwait(false) means no code after the await returns to the main
                        // thread, and none follows.
                        await Share.RequestAsync(new ShareFileRequest()
                        {
                            Title = "exported_localdatabase_" + System.DateTime.Now.Millisecond,
                            File = new ShareFile(file)
                        }).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    catch (FeatureNotEnabledException fbne)
                    {
                        // Only FeatureNotEnabledException is caught inside the posted callback.
                        System.Console.WriteLine(fbne.ToString());
                    };
                });

            }
        }

        /// <summary>
        /// Replaces each whitespace run with the replacement: "a b\t c" with "" gives "abc", and
        /// with "_" gives "a_b_c".
        /// </summary>
        public static string ReplaceWhitespace(string input, string replacement)
        {
            return sWhitespace.Replace(input, replacement);
        }
    }
}
