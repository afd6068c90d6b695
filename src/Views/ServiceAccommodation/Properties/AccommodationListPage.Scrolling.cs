/*
 * Scrolls the services selection list to index 2 when the page appears and again after a delayed
 * update, and hands the view model the page's other list view.
 */
using System;
using System.Threading.Tasks;
using SollaRia.Utils;
using SollaRia.ViewModels;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Views.CustomViews;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationListPage : ContentPage, AccommodationListViewModel.IHasSfListView
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ServicesListSelection.ScrollTo(2);
        }

        public async Task CaretlistUpdateScrollPosition()
        {
            // Waits 300 ms before scrolling, so callers awaiting this resume only after the scroll
            // is requested.
            await Task.Delay(300);
            ServicesListSelection.ScrollTo(2);
        }

        /// <summary>
        /// Returns ServicesListV, not the scrolled ServicesListSelection.
        /// </summary>
        public SfListView SfListView
        {
            get{ return ServicesListV; }
        }
    }
}
