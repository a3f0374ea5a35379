using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microcharts;
using SciR.Classes;
using SciR.Models;
using SciR.Services;
using SkiaSharp;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Entry = Microcharts.Entry;

namespace SciR.ViewModels
{
    /// <summary>
    /// One stored sample for SampleDetailPage: its fields, a chart of its predicted values, its
    /// spectrum and the PDF report.
    /// </summary>
    public class SampleDetailViewModel : BaseViewModel
    {
        public SampleDetailViewModel(SampleData sample)
        {
            Title = sample.Name;
            SampleHolder = sample;
            var pallete = new ColorPallete();
            ChartPred = new BarChart
            {
                Entries = sample.PredictedValues.Select(p => new Entry((float)p.Value) { Label = p.ParameterName, ValueLabel = p.Value.ToString(), Color = SKColor.Parse(pallete.GetRandomColor()) }).ToList()
            };
            // One point per wavelength with its signal value.
            nirSpectrumDataChart = new ObservableCollection<ChartDataPoint>(sample.Wavelenght.Zip(sample.Signal, (w, s) => new ChartDataPoint(w, s)));
            ExportPDFCommand = new Command(() => ExportReports.exportSingleSampleReportToPDF(SampleHolder, TableStorageService.loggedInCustomer));
        }

        public SampleData SampleHolder { get; }
        public Chart ChartPred { get; }
        public ObservableCollection<ChartDataPoint> nirSpectrumDataChart { get; }
        public ICommand ExportPDFCommand { get; }
    }
}
