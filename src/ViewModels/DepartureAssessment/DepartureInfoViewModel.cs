/*
 * Holds a display name and one command that opens a DepartureAssessmentPage. The constructor
 * stores the navigation and dialog services, wires the command with a flag-based CanExecute, and
 * fills Name through GetData.
 */
using Acr.UserDialogs;
using FFImageLoading;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class DepartureInfoViewModel : BaseViewModel
    {
		#region Properties

        private string _name = string.Empty;
        private bool _canTapNeedAssessmentCommand = true;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public ICommand OnTapNeedAssessmentCommand { get; }
        /// <summary>
        /// Stores the flag that the command's predicate returns and calls ChangeCanExecute, so a
        /// bound button updates its enabled state.
        /// </summary>
        private void CanInitiateOnTapNeedAssessment(bool value)
        {
            _canTapNeedAssessmentCommand = value;
            ((Command)OnTapNeedAssessmentCommand).ChangeCanExecute();
        }
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public DepartureInfoViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            OnTapNeedAssessmentCommand = new Command(async () => await OnTapNeedAssessment(),
          () => _canTapNeedAssessmentCommand);
            GetData();
        }

        void GetData()
        {
            Name = "Susan";
        }
        
        async System.Threading.Tasks.Task OnTapNeedAssessment()
        {
            // The push runs without animation, and the command stays disabled until it completes,
            // which blocks a second push from a double tap.
            CanInitiateOnTapNeedAssessment(false);
            await Navigation?.PushAsync(new Views.DepartureAssessmentPage(), false);
            CanInitiateOnTapNeedAssessment(true);
        }
    }
}
