/*
 * Builds the row view for each service item in the accommodation list. Both nested template
 * holders call the same builder, so normal and selection rows look identical. Each row is a
 * two-column grid. The row content sits in the first column, and a tap on it runs a command on the
 * page's view model with the row's item as the parameter.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;

using SollaRia.Utils;
using SollaRia.ViewModels.ServiceAccommodation.Properties;
using SollaRia.Views.CustomViews;

namespace SollaRia.Views.ServiceAccommodation.Properties
{
    public partial class AccommodationListPage : ContentPage, AccommodationListViewModel.IHasSfListView
    {
        private sealed class ServicesTemplate
        {
            internal AccommodationListPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => root.CreateServiceItemView();
        }

        private sealed class ServicesSelectionTemplate
        {
            internal AccommodationListPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate() => root.CreateServiceItemView();
        }

        private Grid CreateServiceItemView()
        {
            var itemGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The fixed 13-unit second column stays empty, so the star column takes up all the
            // remaining width.
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(13) });

            var contentGrid = new Grid();
            Grid.SetColumn(contentGrid, 0);

            var tapGesture = new TapGestureRecognizer();
            // The command binding uses the page as its source, so the command comes from the
            // page's view model rather than from the row's item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapServiceCommand", source: this));
            // The path "." passes the row's own binding context, which is the service item, as the
            // command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            contentGrid.GestureRecognizers.Add(tapGesture);

            var serviceView = new CustomService
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The tap recognizer sits on contentGrid, so taps on this wrapped service view reach
            // it.
            contentGrid.Children.Add(new ContentView { Content = serviceView });

            itemGrid.Children.Add(contentGrid);
            return itemGrid;
        }
    }
}
