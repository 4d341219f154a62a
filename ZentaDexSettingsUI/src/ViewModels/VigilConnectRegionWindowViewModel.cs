using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    /// <summary>
    /// Region picker; the selection is always one of the supplied regions, or empty when the list
    /// is empty.
    /// </summary>
    public class VigilConnectRegionWindowViewModel : ViewModelBase
    {
        readonly ObservableCollection<string> regionItems;

        public VigilConnectRegionWindowViewModel(List<string> allRegions, string currentRegion)
        {
            // Set the selected region correctly
            if (allRegions.Contains(currentRegion))
            {
                // If the current region is in the list of all regions then set the selected item 
                // to that region
                SelectedRegionItem = currentRegion;
            }
            else if (allRegions.Count > 0)
            {
                // Otherwise, if the list is not empty then select the first region
                SelectedRegionItem = allRegions[0];
            }
            else
            {
                // Otherwise the list is empty and there is nothing selected
                SelectedRegionItem = "";
            }

            // The collection copies the list, so later changes to allRegions are not reflected.
            regionItems = new ObservableCollection<string>(allRegions);
		}

        public string SelectedRegionItem { get; set; }

        public ObservableCollection<string> RegionItems
        {
            get { return regionItems; }
        }

        public void OnOK()
        {
            OK = true;
            Close();
        }

        public void OnCancel()
        {
            Close();
        }
    }
}
