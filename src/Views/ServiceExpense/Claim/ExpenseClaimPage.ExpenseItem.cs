/*
 * Builds the row view for one expense item in the claim page's list. Each cell binds to the row's
 * own binding context, while commands and state flags come from the page's BindingContext. The row
 * is a six-column grid holding date, spacer, title, spacer, amount with currency, and an action
 * cell. The action cell stacks two views in the same column, shown according to the page's
 * IsUnsubmitted and IsSubmitted flags: an options popup, or an eye icon that opens the expense.
 * CreateExpenseItemLabel gives the three text cells a shared style.
 */
using System;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using SollaRia.Models;
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using SollaRia.ViewModels.ServiceExpense.Claim;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    public partial class ExpenseClaimPage : ContentPage
    {
        private View CreateExpenseClaimItemView()
        {
            // The fixed columns take 80+8+8+60+45 = 201 units and the star column gets the rest.
            // The fixed height of 48 with clipping keeps long content from growing the row.
            var grid = new Grid
            {
                IsClippedToBounds = true,
                HeightRequest = 48,
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = new GridLength(8) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(8) },
                    new ColumnDefinition { Width = new GridLength(60) },
                    new ColumnDefinition { Width = new GridLength(45) }
                }
            };

            var viewExpenseTap = new TapGestureRecognizer();
            // source: this starts the path at the page, since the row's own context is the item.
            // The item itself is passed as the parameter by the "." binding, so tapping anywhere
            // on the row opens that expense.
            viewExpenseTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapViewExpenseCommand", source: this));
            viewExpenseTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(viewExpenseTap);

            var dateLabel = CreateExpenseItemLabel();
            // Day and month are padded to two digits, followed by a four-digit year.
            dateLabel.SetBinding(Label.TextProperty, new Binding("EXP_DT_DATE", stringFormat: "{0:dd/MM/yyyy}"));
            Grid.SetColumn(dateLabel, 0);
            grid.Children.Add(dateLabel);

            var titleLabel = CreateExpenseItemLabel();
            // The title shares the leftover star width, so long titles are cut with an ellipsis
            // rather than wrapping inside the 48-unit row.
            titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
            titleLabel.SetBinding(Label.TextProperty, new Binding("TCCHD_CH_TITRE"));
            Grid.SetColumn(titleLabel, 2);
            grid.Children.Add(titleLabel);

            var amountSpan = new Span();
            amountSpan.SetBinding(Span.TextProperty, new Binding("EXP_N_MONTANT", BindingMode.TwoWay));
            var currencySpan = new Span();
            currencySpan.SetBinding(Span.TextProperty, new Binding("EXP_CH_MONAIE"));
            var amountLabel = CreateExpenseItemLabel();
            // Amount, a literal space and currency form one label, so they share one style and
            // flow as a single line of text.
            amountLabel.FormattedText = new FormattedString
            {
                Spans = { amountSpan, new Span { Text = " " }, currencySpan }
            };
            Grid.SetColumn(amountLabel, 4);
            grid.Children.Add(amountLabel);

            var optionsPopup = new SfPopupLayout();
            Grid.SetColumn(optionsPopup, 5);
            // The popup is bound to the page's IsUnsubmitted flag rather than to the item's state.
            optionsPopup.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsUnsubmitted", source: this));
            // With header and footer hidden, the popup shows only the template content, sized to
            // its height.
            optionsPopup.PopupView = new PopupView
            {
                HeightRequest = 97,
                ShowHeader = false,
                ShowFooter = false,
                AutoSizeMode = AutoSizeMode.Height,
                PopupStyle = new PopupStyle { CornerRadius = 20 },
                ContentTemplate = CreateOptionTemplate()
            };

            var optionLayout = new StackLayout
            {
                WidthRequest = 45,
                Orientation = StackOrientation.Vertical
            };
            var optionTap = new TapGestureRecognizer();
            // Unlike the other taps, this one uses the Tapped event. The bound CommandParameter is
            // the item, which reaches the handler through the event arguments' Parameter.
            optionTap.Tapped += OnTapExpenseOption;
            optionTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            optionLayout.GestureRecognizers.Add(optionTap);
            optionLayout.Children.Add(new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 38,
                HeightRequest = 45,
                Aspect = Aspect.AspectFit,
                Source = "option"
            });
            optionsPopup.Content = optionLayout;
            grid.Children.Add(optionsPopup);

            var viewLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(viewLayout, 5);
            // This view shares column 5 with the options popup and follows IsSubmitted. Its tap
            // runs the same command as the whole-row tap.
            viewLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsSubmitted", source: this));
            var viewTap = new TapGestureRecognizer();
            viewTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTapViewExpenseCommand", source: this));
            viewTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            viewLayout.GestureRecognizers.Add(viewTap);
            viewLayout.Children.Add(new SvgCachedImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                WidthRequest = 25,
                HeightRequest = 18,
                Source = new EmbeddedResourceImageSource(new Uri("resource://SollaRia.Resources.Eye.svg"))
            });
            grid.Children.Add(viewLayout);

            return grid;
        }

        /// <summary>
        /// This is a factory, not a shared instance, because a view can have only one parent. Each
        /// cell needs its own Label.
        /// </summary>
        private static Label CreateExpenseItemLabel()
        {
            return new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                FontFamily = "RobotoRegular",
                FontSize = 13.0,
                Opacity = 0.87,
                TextColor = Color.FromHex("#1A1A1A")
            };
        }
    }
}
