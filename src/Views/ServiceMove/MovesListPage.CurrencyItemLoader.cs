/*
 * Builds in code the card shown for each currency item: a rounded, shadowless frame holding a
 * two-row grid, with a large title above a smaller uppercase caption. The labels and the
 * background bind to properties of the list item. The tap command is instead resolved through the
 * BindingContext of the MovesListPage found in parentValues.
 */
using System.Linq;
using Xamarin.Forms;

namespace SollaRia.Views.ServiceMove {
    public partial class MovesListPage : global::Xamarin.Forms.ContentPage, global::SollaRia.ViewModels.MovesListViewModel.IHasSfListView {
        sealed partial class dd {
            internal object LoadDataTemplate() {
                // The page is looked up here because the item's own binding context does not carry
                // the tap command.
                var page = parentValues.OfType<MovesListPage>().FirstOrDefault();

                var tapGesture = new TapGestureRecognizer();
                // The path starts at the page's BindingContext, since this template's binding
                // context is the list item rather than the page's view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapCurrencyCommand", source: page));
                // Binding to "." passes the tapped item itself to OnTapCurrencyCommand.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var frame = new Frame {
                    Padding = new Thickness(20d),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 20f,
                    HasShadow = false
                };
                frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));
                // The gesture sits on the frame, so a tap anywhere on the card, padding included,
                // fires the command.
                frame.GestureRecognizers.Add(tapGesture);

                var grid = new Grid {
                    RowSpacing = 0d,
                    ColumnSpacing = 0d,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The star row takes all height the auto row leaves over, so the title fills the
                // card and the caption keeps just its own height at the bottom.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var titleLabel = new Label {
                    FontFamily = "RobotoBold",
                    FontSize = 45d,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("CurrencyTitle"));
                titleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                grid.Children.Add(titleLabel);

                var textLabel = new Label {
                    FontFamily = "RobotoRegular",
                    TextTransform = TextTransform.Uppercase,
                    FontSize = 18d,
                    Opacity = 0.87d,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(textLabel, 1);
                textLabel.SetBinding(Label.TextProperty, new Binding("CurrencyText"));
                // Both labels bind to the same TextColor, so title and caption always match.
                textLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                grid.Children.Add(textLabel);

                frame.Content = grid;
                return frame;
            }
        }
        sealed partial class de {
            /// <summary>
            /// Each field is only declared here, and nothing in this class reads it.
            /// </summary>
            internal object[] parentValues;
            internal global::SollaRia.Views.ServiceMove.MovesListPage root;
        }
    }
}
