/*
 * Builds, in code, the row view for one item inside a room group: a fixed-height grid shows the
 * item's name on the left and its amount on the right. The grid sits in a white rounded frame,
 * which is wrapped in a ContentView and returned.
 */
using SollaRia.ViewModels;
using Xamarin.Forms;

namespace SollaRia.Views.ServiceMove {

    public partial class MovesListPage : ContentPage, MovesListViewModel.IHasSfListView {

        private sealed partial class RoomGroupTemplate {

            internal sealed partial class RoomItemTemplate {

                /// <summary>
                /// Each call creates a fresh view tree, so every row gets its own controls. The
                /// path bindings below have no explicit source, so they resolve against the
                /// BindingContext the returned view receives.
                /// </summary>
                internal object LoadDataTemplate() {
                    var grid = new Grid {
                        HeightRequest = 56D,
                        RowSpacing = 0D,
                        ColumnSpacing = 0D
                    };
                    // There are five columns: 16-unit edge, name (Star), 8-unit gap, amount (Auto)
                    // and 16-unit edge. The amount column is sized to its text first, and the name
                    // takes whatever width remains.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16D) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8D) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(16D) });

                    var nameLabel = new Label {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontFamily = "RobotoRegular",
                        FontSize = 13.0D,
                        Opacity = 0.87D,
                        TextColor = new Color(0.10196078568696976D, 0.10196078568696976D, 0.10196078568696976D, 1D)
                    };
                    Grid.SetColumn(nameLabel, 1);
                    nameLabel.SetBinding(Label.TextProperty, "ItemName");
                    grid.Children.Add(nameLabel);

                    var amountLabel = new Label {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.End,
                        FontFamily = "RobotoRegular",
                        FontSize = 13.0D,
                        Opacity = 0.87D,
                        TextColor = new Color(0.10196078568696976D, 0.10196078568696976D, 0.10196078568696976D, 1D)
                    };
                    // Column 3 is the Auto column, so a longer amount narrows the name column
                    // rather than being clipped.
                    Grid.SetColumn(amountLabel, 3);
                    amountLabel.SetBinding(Label.TextProperty, "VIRI_N_AMOUNT");
                    grid.Children.Add(amountLabel);

                    // Zero padding leaves the 16-unit grid columns as the only horizontal insets.
                    var frame = new Frame {
                        BackgroundColor = new Color(1D, 1D, 1D, 1D),
                        CornerRadius = 20F,
                        Padding = new Thickness(0D),
                        HasShadow = false,
                        Content = grid
                    };

                    var view = new ContentView {
                        Content = frame
                    };
                    return view;
                }
            }
        }
    }
}
