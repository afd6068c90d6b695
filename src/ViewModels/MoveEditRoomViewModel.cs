/*
 * Backs a screen that lists items and offers a back command. The constructor fills AllItems from a
 * fixed set of entries, so the list exists as soon as the view model is created. OnTapBack pops
 * the page without animation and keeps the command off until the pop completes.
 */
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using SollaRia.Views.Popups;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class MoveEditRoomViewModel : BaseViewModel
    {

        ObservableCollection<FlyoutPageItem> _allItems = new ObservableCollection<FlyoutPageItem>();

        private bool _canTapBackCommand = true;

        public ObservableCollection<FlyoutPageItem> AllItems { get => _allItems; set => SetProperty(ref _allItems, value); }
        public ICommand OnTapBackCommand { get; }

        /// <summary>
        /// Stores the flag read by OnTapBackCommand's CanExecute and raises CanExecuteChanged so
        /// the bound control updates.
        /// </summary>
        private void CanInitiateOnTapBack(bool value)
        {
            _canTapBackCommand = value;
            (OnTapBackCommand as Command).ChangeCanExecute();
        }

        public MoveEditRoomViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs, Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            OnTapBackCommand = new Command(async () => await OnTapBack(), () => _canTapBackCommand);

            GetData();
        }

        private async Task OnTapBack()
        {
            CanInitiateOnTapBack(false);
            await Navigation?.PopAsync(false);
            CanInitiateOnTapBack(true);
        }

        /// <summary>
        /// Replaces AllItems with a new collection of seven fixed entries. Two of them have long
        /// names, which exercises the layout of long text. Calling it again replaces the list
        /// rather than adding to it.
        /// </summary>
        private void GetData()
        {
            AllItems = new ObservableCollection<FlyoutPageItem> { };
            AllItems.Add(new FlyoutPageItem { FirstName = "Chaise" });
            AllItems.Add(new FlyoutPageItem { FirstName = "Porte-manteaux tres tres tres tres tres tres tres tres tres tres tres tres tres long texte" });
            AllItems.Add(new FlyoutPageItem { FirstName = "Porte-manteaux tres tres tres tres tres tres tres tres tres tres tres tres long texte" });
            AllItems.Add(new FlyoutPageItem { FirstName = "Fauteuil" });
            AllItems.Add(new FlyoutPageItem { FirstName = "Horloge" });
            AllItems.Add(new FlyoutPageItem { FirstName = "Miroir" });
            AllItems.Add(new FlyoutPageItem { FirstName = "Chaussures" });
        }
    }
}
