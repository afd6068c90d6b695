/*
 * Keeps the date range picked in a calendar popup and offers a close command that pops the popup
 * page. The command turns itself off while the pop is running, so extra taps cannot start a second
 * pop.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Syncfusion.SfCalendar.XForms;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using System.Threading.Tasks;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Models.Zenvivan;

namespace SollaRia.ViewModels
{
    public class CalendarViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty SelectionRange rather than null, so bindings read a valid object
        /// before anything is selected.
        /// </summary>
        private SelectionRange _selectedRange = new SelectionRange();

        public SelectionRange SelectedRange
        {
            get { return _selectedRange; }
            set { SetProperty(ref _selectedRange, value); }
        }

        private bool _canTapCloseCommand = true;
        public ICommand OnTapCloseCommand { get; }

        private void CanInitiateOnClose(bool value)
        {
            _canTapCloseCommand = value;
            ((Command)OnTapCloseCommand).ChangeCanExecute();
        }

        public CalendarViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            
            OnTapCloseCommand = new Command(async () => { await OnTapClose(); }, () => _canTapCloseCommand);
        }

        async Task OnTapClose()
        {
            // Turned off before the await and back on after it; without this, taps made during the
            // pop would start more pops.
            CanInitiateOnClose(false);
            await PopupNavigationUtils.PopWhenContainsPg();
            CanInitiateOnClose(true);
        }
    }
}
