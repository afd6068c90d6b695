/*
 * Builds the bank account details page in code. A 60-unit nav bar row sits above a scrolling
 * content grid that holds four text fields, a currency combo box, a default-account checkbox and
 * two button grids. Both button grids sit in row 13, and each shows or hides through its own
 * binding. Every control binds by property name to the page's binding context, and the text fields
 * and the combo box pass focus loss to handlers in the other part of the class.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.ComboBox;
using SollaRia.Views;
using SollaRia.Views.NavBars;
using Acr.UserDialogs;
using SollaRia.Utils;
using SollaRia.Utils.i18n;
using FFImageLoading.Forms;
using static SollaRia.Constants.Enums;
using SollaRia.Models.ServiceExpense;
using SollaRia.Views.ServiceExpense.Bank;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TextInputLayout;
using static SollaRia.Constants.GlobalSettings;

namespace SollaRia.Views.ServiceExpense.Bank
{
    public partial class BankAccountDetailsPage : ContentPage
    {
        private TopNavBar topNavBar;

        /// <summary>
        /// Assembles the whole tree before assigning Content. Content-grid rows 1, 3, 5 and 7 are
        /// 86 units tall and hold the text fields, with 15-unit spacer rows between them; row 9
        /// holds currency, row 11 the checkbox and row 13 the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarIsVisible(this, false);
            BackgroundColor = Color.FromHex("#F2F2F2");

            var mainGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            topNavBar = new TopNavBar
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(topNavBar, 0);
            mainGrid.Children.Add(topNavBar);

            var scrollView = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(scrollView, 1);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            var rowHeights = new GridLength[] { 16, 86, 15, 86, 15, 86, 15, 86, 15, GridLength.Auto, 24, 45, 24, GridLength.Auto, 20 };
            foreach (var height in rowHeights)
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = height });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });

            contentGrid.Children.Add(CreateTextFieldFrame(1, "IsAcctNameValid", "BANK_ACC_DETAILS_ACC_NAME", "ExpenseBank.FRI_CH_NOM", OnAcctNameUnfocused));
            contentGrid.Children.Add(CreateTextFieldFrame(3, "IsAcctOwnerValid", "BANK_ACC_DETAILS_ACC_OWNER", "ExpenseBank.FRI_CH_TITULAIRE", OnAcctOwnerUnfocused));
            contentGrid.Children.Add(CreateTextFieldFrame(5, "IsIbanValid", "BANK_ACC_DETAILS_IBAN_BIC", "ExpenseBank.FRI_CH_COMPTE", OnIbanUnfocused));
            contentGrid.Children.Add(CreateTextFieldFrame(7, "IsSwiftValid", "BANK_ACC_DETAILS_SWIFT", "ExpenseBank.FRI_CH_SWIFT", OnSwiftUnfocused));

            // Currency selection
            var currencyHeight = new OnPlatform<double>();
            currencyHeight.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = 64d });
            currencyHeight.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = 32d });

            var currencyComboBox = new SfComboBox
            {
                DisplayMemberPath = "CUR_CH_ISO3",
                SuggestionBoxPlacement = SuggestionBoxPlacement.Top,
                ShowSuggestionsOnFocus = true,
                SuggestionMode = SuggestionMode.Contains,
                AllowFiltering = true,
                ShowClearButton = true,
                NoResultsFoundText = Translate("COMMON_NO_RESULT_FOUND"),
                NoResultsFoundTextColor = Color.FromHex("#E94041"),
                NoResultsFoundFontSize = 16,
                NoResultsFoundFontAttributes = FontAttributes.Bold,
                MaximumDropDownHeight = 128,
                DropDownTextSize = 16,
                Opacity = 0.69,
                FontFamily = "RobotoRegular",
                TextSize = 16,
                HeightRequest = (double)currencyHeight
            };
            currencyComboBox.SetBinding(SfComboBox.DataSourceProperty, "AllArcaniaCurrencies");
            currencyComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedCurrency", BindingMode.TwoWay);
            currencyComboBox.SetBinding(VisualElement.IsEnabledProperty, "IsCurrencyEnabled");
            currencyComboBox.SetBinding(SfComboBox.IsEditableModeProperty, "IsCurrencyEnabled");
            currencyComboBox.SelectionChanged += OnCurrencyChange;
            currencyComboBox.Unfocused += OnCurrencyUnfocused;

            var currencyInputLayout = new SfTextInputLayout
            {
                ErrorColor = Color.FromHex("#E94041"),
                ErrorText = Translate("COMMON_REQUIRED"),
                Hint = Translate("BANK_ACC_DETAILS_CURRENCY"),
                ContainerType = ContainerType.Outlined,
                ContainerBackgroundColor = Color.White,
                InputView = currencyComboBox
            };
            currencyInputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "IsCurrencyValid");
            Grid.SetRow(currencyInputLayout, 0);
            Grid.SetRowSpan(currencyInputLayout, 2);

            var currencyFrame = new Frame
            {
                Padding = new Thickness(10, 0),
                Margin = new Thickness(0, 0, 0, 20),
                IsClippedToBounds = true,
                CornerRadius = 20,
                BackgroundColor = Color.White,
                HasShadow = false,
                Content = currencyInputLayout
            };
            Grid.SetRow(currencyFrame, 9);
            Grid.SetColumn(currencyFrame, 1);
            contentGrid.Children.Add(currencyFrame);

            // Default account checkbox
            var checkBoxGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            checkBoxGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCheckBoxVisible");
            checkBoxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 48 });
            checkBoxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 8 });
            checkBoxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(checkBoxGrid, 11);
            Grid.SetColumn(checkBoxGrid, 1);

            var defaultCheckBox = new SfCheckBox
            {
                CornerRadius = 5,
                CheckedColor = Color.FromHex("#41B983"),
                TickColor = Color.White,
                ControlSize = 45
            };
            defaultCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, "IsCheckboxChecked", BindingMode.TwoWay);
            Grid.SetColumn(defaultCheckBox, 0);
            checkBoxGrid.Children.Add(defaultCheckBox);

            var defaultLabel = new Label
            {
                Text = Translate("BANK_ACC_DETAILS_SET_DEFAULT"),
                FontFamily = "RobotoRegular",
                FontSize = 13,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.87
            };
            Grid.SetColumn(defaultLabel, 2);
            checkBoxGrid.Children.Add(defaultLabel);
            contentGrid.Children.Add(checkBoxGrid);

            // Buttons when creating an account
            var createGrid = new Grid
            {
                Padding = new Thickness(30, 0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            createGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCreate");
            Grid.SetRow(createGrid, 13);
            Grid.SetColumn(createGrid, 1);

            var createSaveButton = new SfButton
            {
                Text = Translate("BANK_ACC_DETAILS_SAVE"),
                HeightRequest = 56,
                TextColor = Color.White,
                FontFamily = "RobotoMedium",
                FontSize = 13,
                CornerRadius = new Thickness(20),
                BackgroundColor = Color.FromHex("#E94041")
            };
            createSaveButton.SetBinding(SfButton.CommandProperty, "OnTapSaveCommand");
            createGrid.Children.Add(createSaveButton);
            contentGrid.Children.Add(createGrid);

            // Buttons when updating an account
            var updateGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            updateGrid.SetBinding(VisualElement.IsVisibleProperty, "IsUpdate");
            updateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            updateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 15 });
            updateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(updateGrid, 13);
            Grid.SetColumn(updateGrid, 1);

            var deleteButton = new SfButton
            {
                HeightRequest = 56,
                Text = Translate("BANK_ACC_DETAILS_DELETE"),
                TextColor = Color.FromHex("#5B5E62"),
                FontFamily = "RobotoMedium",
                FontSize = 13,
                CornerRadius = new Thickness(20),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.FromHex("#5B5E62"),
                BorderWidth = 1
            };
            deleteButton.SetBinding(SfButton.CommandProperty, "OnTapDeleteCommand");
            Grid.SetColumn(deleteButton, 0);
            updateGrid.Children.Add(deleteButton);

            var updateSaveButton = new SfButton
            {
                HeightRequest = 56,
                Text = Translate("BANK_ACC_DETAILS_SAVE"),
                TextColor = Color.White,
                FontFamily = "RobotoMedium",
                FontSize = 13,
                CornerRadius = new Thickness(20),
                BackgroundColor = Color.FromHex("#E94041")
            };
            updateSaveButton.SetBinding(SfButton.CommandProperty, "OnTapSaveCommand");
            Grid.SetColumn(updateSaveButton, 2);
            updateGrid.Children.Add(updateSaveButton);
            contentGrid.Children.Add(updateGrid);

            scrollView.Content = contentGrid;
            mainGrid.Children.Add(scrollView);
            Content = mainGrid;
        }

        /// <summary>
        /// The row argument must be an index into the content grid's row definitions. errorPath and
        /// textPath are binding paths resolved against the inherited binding context.
        /// </summary>
        private Frame CreateTextFieldFrame(int row, string errorPath, string hintKey, string textPath, EventHandler<FocusEventArgs> unfocusedHandler)
        {
            var entry = new Entry
            {
                Keyboard = Keyboard.Text,
                FontSize = 16,
                Opacity = 0.69,
                FontFamily = "RobotoRegular",
                TextColor = Color.FromHex("#1A1A1A")
            };
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            // All four fields bind to the same IsReadOnly path, so they lock and unlock together.
            entry.SetBinding(InputView.IsReadOnlyProperty, "IsReadOnly");
            entry.Unfocused += unfocusedHandler;

            var inputLayout = new SfTextInputLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                ErrorColor = Color.FromHex("#E94041"),
                ErrorText = Translate("COMMON_REQUIRED"),
                Hint = Translate(hintKey),
                ContainerBackgroundColor = Color.White,
                InputView = entry
            };
            // When the bound flag is true, the layout shows the translated required message in
            // red.
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, errorPath);
            Grid.SetRow(inputLayout, 0);
            Grid.SetColumn(inputLayout, 0);
            // Spanning all three columns lets the input use the full width, while the underline
            // stays in the middle column between the 20-unit insets.
            Grid.SetColumnSpan(inputLayout, 3);

            var underline = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#1A1A1A")
            };
            Grid.SetRow(underline, 1);
            Grid.SetColumn(underline, 1);

            var fieldGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            fieldGrid.RowDefinitions.Add(new RowDefinition { Height = 0 });
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });
            fieldGrid.Children.Add(inputLayout);
            fieldGrid.Children.Add(underline);

            var frame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 20,
                HasShadow = false,
                BackgroundColor = Color.White,
                Content = fieldGrid
            };
            // Column 1 places the frame between the content grid's 20-unit gutters.
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, 1);
            return frame;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with a null service provider, and the result is cast to
            // string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
