/*
 * Builds, in code, the item template for an options list on the expense claim page: each item is a
 * small menu with an edit action, a thin separator and a delete action. Each action row passes a
 * tap to a command on the page's binding context and sends the tapped item itself as the
 * parameter, so the view model decides what edit or delete does. Label text comes from the
 * translation extension, and icons load through a cached image control.
 */
using FFImageLoading.Forms;
using SollaRia.Utils.i18n;
using Xamarin.Forms;

namespace SollaRia.Views {
    public partial class ExpenseClaimPage : ContentPage {

        private DataTemplate CreateOptionTemplate() {
            // The lambda runs each time the template creates a view, so every item gets its own
            // controls and gesture recognizers instead of sharing one tree.
            return new DataTemplate(() => {
                var root = new Grid {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0d,
                    ColumnSpacing = 0d
                };
                // Row heights are fixed at 48, 1 and 48, so each item is 97 units tall whatever
                // its data holds.
                root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });
                root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });
                // The two 12-unit outer columns act as side margins, and every child goes in the
                // star column between them.
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });

                var editRow = new Grid {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0d,
                    ColumnSpacing = 0d
                };
                Grid.SetRow(editRow, 0);
                Grid.SetColumn(editRow, 1);
                var editTap = new TapGestureRecognizer();
                // The path starts at BindingContext with the page as its source, so it resolves
                // against the page's view model. Inside the template, the item is the binding
                // context, so without this source the command would be looked up on the item.
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapOptionEditCommand", source: this));
                // The "." path binds the whole item, so the command receives the option that was
                // tapped.
                editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                editRow.GestureRecognizers.Add(editTap);
                editRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star column holds the label, 20 units leave a gap, and the last column is 18
                // wide to match the 18-unit icon.
                editRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                editRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(18) });

                // The text is resolved once, when the view is built, by calling the markup
                // extension directly with no service provider.
                var editLabel = new Label {
                    Text = (string)new TranslateExtension { Text = "EXPENSE_RPT_OPTION_BTN_EDIT" }.ProvideValue(null),
                    FontFamily = "RobotoRegular",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 13d,
                    TextColor = Color.FromRgb(26, 26, 26),
                    Opacity = 0.87d
                };
                Grid.SetColumn(editLabel, 0);
                editRow.Children.Add(editLabel);

                var editIcon = new CachedImage {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 18d,
                    HeightRequest = 18d,
                    Aspect = Aspect.AspectFit,
                    Source = "pencil"
                };
                Grid.SetColumn(editIcon, 2);
                editRow.Children.Add(editIcon);
                root.Children.Add(editRow);

                // The separator fills only the 1-unit middle row in the content column, so the
                // margins leave it short of both edges, and 0.3 opacity lightens the grey.
                var separator = new BoxView {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgb(189, 189, 189),
                    Opacity = 0.3d
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumn(separator, 1);
                root.Children.Add(separator);

                var deleteRow = new Grid {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0d,
                    ColumnSpacing = 0d
                };
                Grid.SetRow(deleteRow, 2);
                Grid.SetColumn(deleteRow, 1);
                var deleteTap = new TapGestureRecognizer();
                // This mirrors the edit row but targets the delete command, again on the page's
                // view model with the item as the parameter.
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapOptionDeleteCommand", source: this));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteRow.GestureRecognizers.Add(deleteTap);
                deleteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                deleteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                // The last column is 17 units here, not 18, to match the smaller delete icon
                // below.
                deleteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(17) });

                var deleteLabel = new Label {
                    Text = (string)new TranslateExtension { Text = "EXPENSE_RPT_OPTION_BTN_DEL" }.ProvideValue(null),
                    FontFamily = "RobotoRegular",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 13d,
                    TextColor = Color.FromRgb(26, 26, 26),
                    Opacity = 0.87d
                };
                Grid.SetColumn(deleteLabel, 0);
                deleteRow.Children.Add(deleteLabel);

                var deleteIcon = new CachedImage {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 17d,
                    HeightRequest = 17d,
                    Aspect = Aspect.AspectFit,
                    Source = "close_red"
                };
                Grid.SetColumn(deleteIcon, 2);
                deleteRow.Children.Add(deleteIcon);
                root.Children.Add(deleteRow);

                // The returned grid becomes the item's view, and each new item gets a newly built
                // one.
                return root;
            });
        }
    }
}
