/*
 * Builds the traveller details form entirely in code: a 60-unit top navigation bar above a
 * scrolling grid of rounded white frames, each wrapping an input layout around an entry, combo box
 * or date picker. The controls are bound by path strings to the page's binding context, which
 * supplies field values, per-field error flags, visibility of optional rows and the save command.
 * Static helpers build the repeated pieces and attach focus-loss handlers as each control is
 * created.
 */
using System;
using System.Linq;
using SollaRia.ViewModels.ServiceTravel.Traveller;
using SollaRia.Views.NavBars;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using SollaRia.Utils.i18n;

namespace SollaRia.Views.ServiceTravel
{
    public partial class TravellerDetailsPage : ContentPage
    {
        public TravellerDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigned in InitializeComponent and null until then.
        /// </summary>
        private TopNavBar topNavBar;

        /// <summary>
        /// Form rows: 0 relation, 1 title, 2–4 name, first name and birth date, 5–6 telephone and
        /// email, 7–8 passport, 9 save, 10 bottom spacing. Rows 0, 1, 5 and 6 are Auto, so they
        /// collapse when their content is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            Shell.SetNavBarIsVisible(this, false);
            BackgroundColor = Color.FromHex("#F2F2F2");

            var rootGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            topNavBar = new TopNavBar();
            Grid.SetRow(topNavBar, 0);
            rootGrid.Children.Add(topNavBar);

            var formGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(96) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(96) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(96) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(96) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(96) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });

            // Relation to the main traveller
            var relationGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 16),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            relationGrid.SetBinding(VisualElement.IsVisibleProperty, "IsRelationVisible");
            relationGrid.SetBinding(VisualElement.IsEnabledProperty, "IsCreate");
            Grid.SetRow(relationGrid, 0);
            Grid.SetColumn(relationGrid, 1);
            var relationGroup = new SfRadioGroup { Orientation = StackOrientation.Horizontal };
            relationGroup.CheckedChanged += OnRelationSfRadioGroupCheckedChanged;
            relationGroup.Children.Add(CreateRelationRadioButton("IsRelationSpouse", "TRAVELER_RELATION_SPOUSE"));
            relationGroup.Children.Add(CreateRelationRadioButton("IsRelationChild", "TRAVELER_RELATION_CHILD"));
            relationGrid.Children.Add(relationGroup);
            formGrid.Children.Add(relationGrid);

            // Title
            var titleFrame = CreateFieldFrame(1, new Thickness(10, 0), new Thickness(0, 0, 0, 20));
            var titleLayout = new SfTextInputLayout
            {
                ErrorColor = Color.FromHex("#E94041"),
                ErrorText = Translate("COMMON_REQUIRED"),
                Hint = Translate("TRAVELER_TITLE"),
                ContainerType = ContainerType.Outlined,
                ContainerBackgroundColor = Color.White
            };
            titleLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "IsTIT_N_IDInvalid");
            var titleComboBox = new SfComboBox
            {
                ShowClearButton = true,
                DisplayMemberPath = "TTIT_CH_NAME",
                AllowFiltering = true,
                ShowSuggestionsOnFocus = true,
                SuggestionMode = SuggestionMode.Contains,
                NoResultsFoundText = Translate("COMMON_NO_RESULT_FOUND"),
                NoResultsFoundTextColor = Color.FromHex("#E94041"),
                NoResultsFoundFontSize = 16,
                NoResultsFoundFontAttributes = FontAttributes.Bold,
                IsEditableMode = true,
                HeightRequest = Device.RuntimePlatform == Device.Android ? 64 : Device.RuntimePlatform == Device.iOS ? 32 : 0
            };
            titleComboBox.SetBinding(SfComboBox.DataSourceProperty, "AllMitatorTitles");
            titleComboBox.SetBinding(SfComboBox.SelectedItemProperty, "SelectedMitatorTitle");
            titleComboBox.Unfocused += OnTitleUnfocused;
            titleComboBox.SelectionChanged += OnTitleSelectionChanged;
            titleLayout.InputView = titleComboBox;
            titleFrame.Content = titleLayout;
            formGrid.Children.Add(titleFrame);

            // Name
            var nameFrame = CreateFieldFrame(2, new Thickness(0), new Thickness(0, 0, 0, 16));
            var nameLayout = CreateInputLayout("IsFAM_CH_NOMInvalid", "TRAVELER_NAME");
            nameLayout.InputView = CreateEntry("Traveller.FAM_CH_NOM", Keyboard.Text, OnFAM_CH_NOMUnfocused);
            nameFrame.Content = nameLayout;
            formGrid.Children.Add(nameFrame);

            // First name
            var firstNameFrame = CreateFieldFrame(3, new Thickness(0), new Thickness(0, 0, 0, 16));
            var firstNameLayout = CreateInputLayout("IsFAM_CH_PRENOMInvalid", "TRAVELER_FIRST_NAME");
            firstNameLayout.InputView = CreateEntry("Traveller.FAM_CH_PRENOM", Keyboard.Text, OnFAM_CH_PRENOMUnfocused);
            firstNameFrame.Content = firstNameLayout;
            formGrid.Children.Add(firstNameFrame);

            // Date of birth
            var birthDateFrame = CreateFieldFrame(4, new Thickness(0), new Thickness(0, 0, 0, 16));
            var birthDateLayout = CreateInputLayout("IsFAM_DT_NAISSANCEInvalid", "TRAVELER_DOB");
            birthDateLayout.InputView = CreateDatePicker("DOB", BindingMode.TwoWay, OnFAM_DT_NAISSANCEUnfocused);
            birthDateFrame.Content = birthDateLayout;
            formGrid.Children.Add(birthDateFrame);

            // Telephone
            var telephoneFrame = CreateFieldFrame(5, new Thickness(0), new Thickness(0, 0, 0, 16));
            telephoneFrame.SetBinding(VisualElement.IsVisibleProperty, "IsTelephoneVisible");
            var telephoneLayout = CreateInputLayout("IsFAM_CH_TELInvalid", "TRAVELER_TELEPHONE");
            telephoneLayout.InputView = CreateEntry("Traveller.FAM_CH_TEL", Keyboard.Telephone, OnFAM_CH_TELUnfocused);
            telephoneFrame.Content = telephoneLayout;
            formGrid.Children.Add(telephoneFrame);

            // Email
            var emailFrame = CreateFieldFrame(6, new Thickness(0), new Thickness(0, 0, 0, 16));
            emailFrame.SetBinding(VisualElement.IsVisibleProperty, "IsEmailVisible");
            var emailLayout = new SfTextInputLayout
            {
                ErrorColor = Color.FromHex("#E94041"),
                Padding = new Thickness(10, 0, 10, 0),
                Hint = Translate("TRAVELER_EMAIL"),
                ContainerBackgroundColor = Color.White
            };
            emailLayout.SetBinding(SfTextInputLayout.HasErrorProperty, "IsFAM_CH_EMAILInvalid");
            emailLayout.SetBinding(SfTextInputLayout.ErrorTextProperty, "EmailErrTxt");
            emailLayout.InputView = CreateEntry("Traveller.FAM_CH_EMAIL", Keyboard.Email, OnFAM_CH_EMAILUnfocused);
            emailFrame.Content = emailLayout;
            formGrid.Children.Add(emailFrame);

            // Passport
            var passportFrame = CreateFieldFrame(7, new Thickness(0), new Thickness(0, 0, 0, 16));
            var passportLayout = CreateInputLayout("IsFAM_CH_PASSPORTInvalid", "TRAVELER_PASSPORT");
            passportLayout.InputView = CreateEntry("Traveller.FAM_CH_PASSPORT", Keyboard.Text, OnFAM_CH_PASSPORTUnfocused);
            passportFrame.Content = passportLayout;
            formGrid.Children.Add(passportFrame);

            // Passport expiry date
            var passportExpiryFrame = CreateFieldFrame(8, new Thickness(0), new Thickness(0, 0, 0, 16));
            var passportExpiryLayout = CreateInputLayout("IsFAM_DT_EXPIRATION_PASSPORTInvalid", "TRAVELER_PASSPORT_EXPIRY_DATE");
            passportExpiryLayout.InputView = CreateDatePicker("Passport", BindingMode.Default, OnFAM_DT_EXPIRATION_PASSPORTUnfocused);
            passportExpiryFrame.Content = passportExpiryLayout;
            formGrid.Children.Add(passportExpiryFrame);

            // Save
            var saveButton = new SfButton
            {
                Text = Translate("TRAVELER_SAVE"),
                TextColor = Color.White,
                FontFamily = "RobotoMedium",
                FontSize = 13,
                CornerRadius = new Thickness(20),
                BackgroundColor = Color.FromHex("#E94041")
            };
            saveButton.SetBinding(SfButton.CommandProperty, "OnTapSaveCommand");
            Grid.SetRow(saveButton, 9);
            Grid.SetColumn(saveButton, 1);
            formGrid.Children.Add(saveButton);

            var scrollView = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = formGrid
            };
            Grid.SetRow(scrollView, 1);
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with no service provider, so each string is assigned once
            // rather than bound.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static SfRadioButton CreateRelationRadioButton(string isCheckedPath, string textKey)
        {
            var radioButton = new SfRadioButton
            {
                FontFamily = "RobotoRegular",
                FontSize = 12,
                TextColor = Color.FromHex("#5B5E62"),
                CheckedColor = Color.FromHex("#41B983"),
                Text = Translate(textKey)
            };
            // For example, "IsRelationSpouse" drives whether the spouse option shows as checked.
            radioButton.SetBinding(SfRadioButton.IsCheckedProperty, isCheckedPath);
            return radioButton;
        }

        private static Frame CreateFieldFrame(int row, Thickness padding, Thickness margin)
        {
            var frame = new Frame
            {
                Padding = padding,
                Margin = margin,
                IsClippedToBounds = true,
                CornerRadius = 20f,
                HasShadow = false,
                BackgroundColor = Color.White
            };
            // The caller picks the row; column 1 is the star column between the two 20-unit
            // gutters.
            Grid.SetRow(frame, row);
            Grid.SetColumn(frame, 1);
            return frame;
        }

        private static SfTextInputLayout CreateInputLayout(string hasErrorPath, string hintKey)
        {
            var inputLayout = new SfTextInputLayout
            {
                ErrorColor = Color.FromHex("#E94041"),
                ErrorText = Translate("COMMON_REQUIRED"),
                Padding = new Thickness(10, 0, 10, 0),
                Hint = Translate(hintKey),
                ContainerBackgroundColor = Color.White
            };
            // Shows the shared "required" error text whenever the bound flag is true.
            inputLayout.SetBinding(SfTextInputLayout.HasErrorProperty, hasErrorPath);
            return inputLayout;
        }

        private static Entry CreateEntry(string textPath, Keyboard keyboard, EventHandler<FocusEventArgs> unfocused)
        {
            var entry = new Entry
            {
                Keyboard = keyboard,
                FontSize = 16,
                Opacity = 0.69,
                FontFamily = "RobotoRegular",
                TextColor = Color.FromHex("#1A1A1A")
            };
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.Unfocused += unfocused;
            return entry;
        }

        private static DatePicker CreateDatePicker(string datePath, BindingMode mode, EventHandler<FocusEventArgs> unfocused)
        {
            var datePicker = new DatePicker
            {
                Format = "dd/MM/yyyy",
                FontFamily = "RobotoRegular",
                FontSize = 16,
                Opacity = 0.69,
                TextColor = Color.Black
            };
            // The caller chooses the mode: TwoWay for date of birth, Default for passport expiry.
            datePicker.SetBinding(DatePicker.DateProperty, datePath, mode);
            datePicker.Unfocused += unfocused;
            return datePicker;
        }
    }
}
