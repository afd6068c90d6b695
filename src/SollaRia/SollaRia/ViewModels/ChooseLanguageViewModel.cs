/*
 * Runs a language picker with four tiles, each shown through a pair of border and background color
 * properties. Tapping a tile calls OnTapLang, which opens a confirmation popup only when the
 * tapped code differs from the stored language. SetLang closes every open popup, resets all tiles
 * to the inactive colors, highlights the chosen tile, stores the code in Settings and, unless it
 * runs during construction, reloads the app language. Both commands turn their CanExecute off
 * while their work runs, so a second tap is ignored.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Models.Zenvivan;
using SollaRia.Services;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using System.Threading.Tasks;
using SollaRia.Helpers;
using SollaRia.Views;
using SollaRia.Views.Popups;
using SollaRia.i18n;
using System.Windows;
using SollaRia.Utils;
using SollaRia.Utils.i18n;

namespace SollaRia.ViewModels
{
    public class ChooseLanguageViewModel : BaseViewModel
    {
        /// <summary>
        /// The field defaults mark English as selected, but the constructor's SetLang call replaces
        /// them at once with the colors for the stored language.
        /// </summary>
        private string _frenchBorderColor = Constants.UnselectedBorderColor;
        private string _frenchBackgroundColor = "#F2F2F2";
        private string _englishBorderColor = "#E94041";
        private string _englishBackgroundColor = "#FFFFFF";
        private string _spanishBorderColor = Constants.UnselectedBorderColor;
        private string _spanishBackgroundColor = "#F2F2F2";
        private string _germanBorderColor = Constants.UnselectedBorderColor;
        private string _germanBackgroundColor = "#F2F2F2";
        /// <summary>
        /// Passed to the confirmation popup by OnTapLang. This class never assigns it, so it holds
        /// whatever was set from outside.
        /// </summary>
        public Page CurrentPage;

        public string FrenchBorderColor
        {
            get { return _frenchBorderColor; }
            set { SetProperty(ref _frenchBorderColor, value); }
        }

        public string FrenchBackgroundColor
        {
            get { return _frenchBackgroundColor; }
            set { SetProperty(ref _frenchBackgroundColor, value); }
        }

        public string EnglishBorderColor
        {
            get { return _englishBorderColor; }
            set { SetProperty(ref _englishBorderColor, value); }
        }

        public string EnglishBackgroundColor
        {
            get { return _englishBackgroundColor; }
            set { SetProperty(ref _englishBackgroundColor, value); }
        }

        public string SpanishBorderColor
        {
            get { return _spanishBorderColor; }
            set { SetProperty(ref _spanishBorderColor, value); }
        }

        public string SpanishBackgroundColor
        {
            get { return _spanishBackgroundColor; }
            set { SetProperty(ref _spanishBackgroundColor, value); }
        }

        public string GermanBorderColor
        {
            get { return _germanBorderColor; }
            set { SetProperty(ref _germanBorderColor, value); }
        }

        public string GermanBackgroundColor
        {
            get { return _germanBackgroundColor; }
            set { SetProperty(ref _germanBackgroundColor, value); }
        }

        private bool _canTapCloseCommand = true;
        public ICommand OnTapCloseCommand { get; }
        private void CanInitiateOnClose(bool value)
        {
            _canTapCloseCommand = value;
            ((Command)OnTapCloseCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Backs the CanExecute of OnTapLangCommand. Both helpers below write it and then raise
        /// ChangeCanExecute.
        /// </summary>
        private bool _canTapLangCommand = true;
        public ICommand OnTapLangCommand { get; }

        private void CanInitiateOnLangCommand(bool value)
        {
            _canTapLangCommand = value;
            ((Command)OnTapLangCommand).ChangeCanExecute();
        }

        private void CanInitiateOnLang(bool value)
        {
            _canTapLangCommand = value;
            ((Command)OnTapLangCommand).ChangeCanExecute();
        }

        public ChooseLanguageViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            
            // The language command takes the language code as its parameter. SetLang runs with
            // isLoading true, so only the highlight and setting are prepared and no language
            // reload happens while the view model is built.
            OnTapCloseCommand = new Command(async () => { await OnTapClose(); }, () => _canTapCloseCommand);
            OnTapLangCommand = new Command<string>((selectedLang) => { OnTapLang(selectedLang); }, (selectedLang) => _canTapLangCommand);
            SetLang(Settings.Language, true);
        }

        async Task OnTapClose()
        {
            CanInitiateOnClose(false);
            AppCenterUtils.TrackEvent("ChooseLanguageViewModel.OnTapClose");

            await PopupNavigationUtils.PopWhenContainsPg();
            CanInitiateOnClose(true);
        }

        public async void OnTapLang(string selectedLang)
        {
            CanInitiateOnLang(false);
            // Tapping the tile whose code already equals Settings.Language skips the popup and
            // only toggles the command.
            if (selectedLang != Settings.Language)
            {
                AppCenterUtils.TrackEvent("ChooseLanguageViewModel.OnTapLang", new System.Collections.Generic.Dictionary<string, string>
{
{ "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.CHOOSE_LANGUAGE_CONFIRM_LANGUAGE_SELECTION, string.Empty, Constants.CONFIRMATION, selectedLang), false))", "before" },
});
                // The selected code travels with the confirmation popup. This method never calls
                // SetLang, so nothing is stored or highlighted here.
                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.CHOOSE_LANGUAGE_CONFIRM_LANGUAGE_SELECTION, string.Empty, Constants.CONFIRMATION, selectedLang));
                AppCenterUtils.TrackEvent("ChooseLanguageViewModel.OnTapLang", new System.Collections.Generic.Dictionary<string, string>
{
{ "PopupNavigation?.PopupStack?.Count", PopupNavigation?.PopupStack?.Count.ToString() },
});
            }


            CanInitiateOnLang(true);
        }

        /// <summary>
        /// Applies a language code in four steps: close popups, update the highlight, store the
        /// setting, and optionally reload. It is async void, so callers cannot await it.
        /// </summary>
        public async void SetLang(string selectedLang, bool isLoading = false)
        {
            AppCenterUtils.TrackEvent("ChooseLanguageViewModel.SetLang", new System.Collections.Generic.Dictionary<string, string>
{
{ "selectedLang", selectedLang },
});
    
            // Pops every open popup without animation before any color changes. The stack count is
            // logged before and after the pop.
            if(PopupNavigation?.PopupStack.Count > 0)
            {
                AppCenterUtils.TrackTriggerEvent(this, functionName: null, properties: new System.Collections.Generic.Dictionary<string, string>
    {
{ "PopupNavigation?.PopupStack", PopupNavigation?.PopupStack.Count.ToString() },
});
                await PopupNavigation?.PopAllAsync(false);
                AppCenterUtils.TrackTriggerEvent(this, functionName: null, properties: new System.Collections.Generic.Dictionary<string, string>
    {
{ "PopupNavigation?.PopupStack", PopupNavigation?.PopupStack.Count.ToString() },
});
            }

            // Resets every tile first, so at most one tile ends up highlighted. An unknown, empty
            // or null code leaves all four tiles inactive.
            SetAllLanguagesInactive();
            switch (selectedLang)
            {
                case Constants.LANG_FR_FR:
                    FrenchBorderColor = "#E94041";
                    FrenchBackgroundColor = "#FFFFFF";
                    break;
                case Constants.LANG_EN_GB:
                    EnglishBorderColor = "#E94041";
                    EnglishBackgroundColor = "#FFFFFF";
                    break;
                case Constants.LANG_ES_ES:
                    SpanishBorderColor = "#E94041";
                    SpanishBackgroundColor = "#FFFFFF";
                    break;
                case Constants.LANG_DE_DE:
                    GermanBorderColor = "#E94041";
                    GermanBackgroundColor = "#FFFFFF";
                    break;
                case "":
                    SetAllLanguagesInactive();
                    break;
                case null:
                    SetAllLanguagesInactive();
                    break;
            }

            // Writes the setting only when it differs, so calling this with the stored code leaves
            // Settings untouched.
            if (selectedLang != Settings.Language)
            {
                Settings.Language = selectedLang;
            }

            // With isLoading true the reload is skipped. Otherwise a non-zero LoginToken selects
            // ReloadAppLangauge(false), and a zero token selects ReloadAppLangauge(true).
            if (!isLoading)
            {
                if (Settings.LoginToken != 0)
                {
                    LanguageManager.ReloadAppLangauge(false);
                }
                else
                {
                    LanguageManager.ReloadAppLangauge(true);
                }
            }
        }

        /// <summary>
        /// Gives all four tiles the unselected border and background values. The same background
        /// value is the initial value of every non-English field.
        /// </summary>
        private void SetAllLanguagesInactive()
        {
            FrenchBorderColor = Constants.UnselectedBorderColor;
            EnglishBorderColor = Constants.UnselectedBorderColor;
            SpanishBorderColor = Constants.UnselectedBorderColor;
            GermanBorderColor = Constants.UnselectedBorderColor;
            FrenchBackgroundColor = "#F2F2F2";
            EnglishBackgroundColor = "#F2F2F2";
            SpanishBackgroundColor = "#F2F2F2";
            GermanBackgroundColor = "#F2F2F2";
        }
    }
}
