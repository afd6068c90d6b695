/*
 * Backs a step-based departure assessment screen with three commands, each guarded by a boolean
 * flag that its CanExecute predicate reads, so a handler can disable its own button while it runs.
 * The constructor stores the navigation and dialog services, wires the Next and Save commands with
 * their flag predicates, and then calls GetData. Next pushes a DepartureListPage.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class DepartureAssessmentViewModel : BaseViewModel
    {
		#region Properties

		private int _currentStep = 1;
        private int _lastStep = 5;
        private bool _canTapPreviousCommand = true;
        private bool _canTapNextCommand = true;
        private bool _canTapSaveCommand = true;

        public ICommand OnTapPreviousCommand { get; }
        private void CanInitiateOnTapPrevious(bool value)
        {
            _canTapPreviousCommand = value;
            ((Command)OnTapPreviousCommand).ChangeCanExecute();
        }

        public ICommand OnTapNextCommand { get; }
        /// <summary>
        /// Stores the flag that the command's predicate returns, then calls ChangeCanExecute so
        /// bound controls re-query it. The Previous and Save helpers follow the same pattern.
        /// </summary>
        private void CanInitiateOnTapNext(bool value)
        {
            _canTapNextCommand = value;
            ((Command)OnTapNextCommand).ChangeCanExecute();
        }

        public ICommand OnTapSaveCommand { get; }
        private void CanInitiateOnTapSave(bool value)
        {
            _canTapSaveCommand = value;
            ((Command)OnTapSaveCommand).ChangeCanExecute();
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DepartureAssessmentViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            OnTapNextCommand = new Command(async () => await OnTapNext(),
           () => _canTapNextCommand);
            OnTapSaveCommand = new Command(async () => await OnTapSave(), 
                () => _canTapSaveCommand);
            GetData();
        }

        async System.Threading.Tasks.Task OnTapNext()
        {
            // Next stays disabled until the unanimated push completes, so repeated taps during
            // navigation cannot push the page twice.
            CanInitiateOnTapNext(false);
            await Navigation?.PushAsync(new Views.DepartureListPage(), false);
            CanInitiateOnTapNext(true);
        }

        async System.Threading.Tasks.Task OnTapSave()
        {
            CanInitiateOnTapSave(false);
            CanInitiateOnTapSave(true);
        }

        void GetData()
        {
        }
    }
}
