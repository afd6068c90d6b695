/*
 * Exposes a single command guarded by a flag that its can-execute check reads. The handler clears
 * the flag, which disables the command through ChangeCanExecute, and then sets it again straight
 * away.
 */
using Acr.UserDialogs;
using SollaRia.Services;
using SollaRia.Utils;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceMove
{
    public class MoveValorisationMethodsViewModel : BaseViewModel
    {
        private IApiService _apiService;

        private bool _canTapValorisationMethodCommand = true;
        public ICommand OnTapValorisationMethodCommand { get; }
        private void CanInitiateOnTapValorisationMethod(bool value)
        {
            _canTapValorisationMethodCommand = value;
            ((Command)OnTapValorisationMethodCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Unlike the room selection screen, this constructor does not call GetData.
        /// </summary>
        public MoveValorisationMethodsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // The can-execute lambda reads only _canTapValorisationMethodCommand, so the command
            // is enabled whenever that flag is true.
            OnTapValorisationMethodCommand = new Command(async () => await OnTapValorisationMethod(), () => _canTapValorisationMethodCommand);

        }

        private async Task OnTapValorisationMethod()
        {
            // Prevent spam clicking
            CanInitiateOnTapValorisationMethod(false);

            CanInitiateOnTapValorisationMethod(true);
        }

        public void GetData()
        {

        }
    }
}
