/*
 * A minimal view model that only stores the navigation, dialog and popup services it is given,
 * with no state or commands of its own.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using SollaRia.Services;

namespace SollaRia.ViewModels
{
    public class SampleViewModel : BaseViewModel
    {
        public SampleViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
        }
    }
}
