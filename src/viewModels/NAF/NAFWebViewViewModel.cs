/*
 * Backs the page that shows a questionnaire URL in a web view and offers two ways out. Back goes
 * through BusinessLogic.LeavePg, passing PopPg as the callback that pops the page. Skip shows a
 * confirmation popup whose confirm action calls BusinessLogic.SkipNAF. LoadDataForPage sets the
 * URL that the view binds to. Each tap command clears its own can-execute flag while it runs and
 * sets the flag back afterwards.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models.Local;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace SollaRia.ViewModels.NAF
{

    public class NAFWebViewViewModel : BaseViewModel
    {
        public string NAFURL
        {
            get => _nafURL;
            set
            {
                SetProperty(ref _nafURL, value);
            }
        }

        public ICommand OnTapBackCommand { get; }
        private void CanInitiateOnTapBack(bool value)
        {
            _canTapBackCommand = value;
            ((Command)OnTapBackCommand)?.ChangeCanExecute();
        }
        public ICommand OnTapSkipCommand { get; }
        private void CanInitiateOnTapSkip(bool value)
        {
            _canTapSkipCommand = value;
            ((Command)OnTapSkipCommand)?.ChangeCanExecute();
        }

        private string _nafURL = string.Empty;
        private bool _canTapBackCommand = true;
        private bool _canTapSkipCommand = true;

        public NAFWebViewViewModel(
            INavigation navigation,
            IUserDialogs dialogs,
            IPopupNavigation popupNavigation) : base()
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            OnTapBackCommand = new Command(async () => await OnTapBack(), () => _canTapBackCommand);
            // OnTapSkip is async void, so this lambda returns at its first await. The
            // _canTapSkipCommand flag, which is cleared before that await, is what blocks a second
            // tap.
            OnTapSkipCommand = new Command(() => OnTapSkip(), () => _canTapSkipCommand);
        }

        public async void LoadDataForPage(string url)
        {
            NAFURL = url;
        }

        private async Task OnTapBack()
        {
            CanInitiateOnTapBack(false);
            AppCenterUtils.TrackTriggerEvent(this);

            await LeavePg(false);
            CanInitiateOnTapBack(true);
        }
        private async void OnTapSkip()
        {
            CanInitiateOnTapSkip(false);
            AppCenterUtils.TrackTriggerEvent(this);
            // Skip is handed to the popup as its confirm action, so SkipNAF runs only when the
            // popup invokes it. The skip command stays disabled until this await returns.
            await PopupNavigationUtils.ShowConfirmationPopUp(AppResource.SKIP_ASSESSMENT_FORM, string.Empty, Skip);
            CanInitiateOnTapSkip(true);
        }
        private async void Skip()
        {
            await BusinessLogic.SharedInstance().SkipNAF(Navigation);
        }
        /// <summary>
        /// OnTapBack always passes false. The isOnTabReselected value is carried in the options,
        /// logged as a field dump, and given to BusinessLogic.LeavePg together with PopPg.
        /// </summary>
        public async Task LeavePg(bool isOnTabReselected)
        {
            ConfirmationPopupOptions options = new ConfirmationPopupOptions()
            {
                IsOnTabReselected = isOnTabReselected
            };
            AppCenterUtils.TrackTriggerEvent(this,
                null,
               ClassUtils.GetAllFieldObj(options, "options"));

            await BusinessLogic.SharedInstance()
                .LeavePg(options, PopPg);
        }

        /// <summary>
        /// Pops this page through NavigationUtils.Pop, using false as its flag.
        /// </summary>
        private async void PopPg()
        {
            await NavigationUtils.Pop(Navigation, false);
        }
    }
}
