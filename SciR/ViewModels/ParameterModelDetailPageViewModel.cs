/*
 * Builds the detail-page state for one UniversalModel: the title comes from its parameter name,
 * and a flat list of text lines is made from the model summary, then the Y summary, then a scan
 * count. Two logo flags are also set from that content. Each setter raises a property change, so
 * bound views update when a value is assigned.
 */
using SciR.Classes;
using SciR.Views;
using Syncfusion.SfChart.XForms;
using System;

using System.Collections.ObjectModel;
using Xamarin.Forms;
using SciR.Services;


namespace SciR.ViewModels
{
    public class ParameterModelDetailPageViewModel : BaseViewModel
    {
        private bool _spectralLogoVisible;
        public bool spectralLogoVisible
        {
            get
            {
                return _spectralLogoVisible;
            }
            set
            {
                _spectralLogoVisible = value;
                OnPropertyChanged("spectralLogoVisible");
            }
        }

        private bool _embrapaLogoVisible;
        public bool embrapaLogoVisible
        {
            get
            {
                return _embrapaLogoVisible;
            }
            set
            {
                _embrapaLogoVisible = value;
                OnPropertyChanged("embrapaLogoVisible");
            }
        }
        public UniversalModel Item { get; set; }

        ModelDescription _modelDescItem;
        public ModelDescription modelDescItem
        {
            get
            {
                return _modelDescItem;
            }
            set
            {
                _modelDescItem = value;
                OnPropertyChanged("modelDescItem");
            }
        }

        ObservableCollection<ModelDescription> _descriptions;
        public ObservableCollection<ModelDescription> Descriptions
        {
            get
            {
                return _descriptions;
            }
            set
            {
                _descriptions = value;
                OnPropertyChanged("Descriptions");
            }
        }

        /// <summary>
        /// With a null item the title is null, Descriptions stays null and only the spectral logo
        /// flag is true.
        /// </summary>
        public ParameterModelDetailPageViewModel(UniversalModel item = null)
        {
            Title = item?.ParameterName;
            Item = item;
            embrapaLogoVisible = false;
            spectralLogoVisible = true;
            // Both summaries must be present, or no list is built and Descriptions keeps its
            // previous value, null here.
            if (item != null && item.ModelSummary != null && item.Ysummary != null)
            {
                Descriptions = new ObservableCollection<ModelDescription>();
                for (int i = 0; i < item.ModelSummary.Count; i++)
                {
                    var desc = new ModelDescription();
                    desc.descriptionText = item.ModelSummary[i];
                    Descriptions.Add(desc);
                    // One matching line is enough to swap the logos, and nothing swaps them back.
                    // The match is case-sensitive, so "Embrapa" leaves the defaults.
                    if(desc.descriptionText.Contains("EMBRAPA"))
                    {
                        embrapaLogoVisible = true;
                        spectralLogoVisible = false;
                    }
                }
                // Y summary lines are appended after all model summary lines and are not checked
                // for the logo text.
                for (int i = 0; i < item.Ysummary.Count; i++)
                {
                    var desc = new ModelDescription();
                    desc.descriptionText = item.Ysummary[i];
                    Descriptions.Add(desc);
                }
                // The last entry shows the scan count, for example a Scans value of 120 gives
                // "Scans: 120".
                var nScans = new ModelDescription();
                nScans.descriptionText = "Scans: " +item.Scans.ToString();
                Descriptions.Add(nScans);

            }
        }
       
    }
    /// <summary>
    /// Wraps one text line so each can be bound as a list item.
    /// </summary>
    public class ModelDescription
    {
        public string descriptionText { get; set; }
    }
}
