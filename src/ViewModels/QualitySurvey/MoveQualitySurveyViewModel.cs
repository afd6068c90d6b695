/*
 * Backs a survey screen. The constructor sets Name and fills AllQuestions with three fixed
 * question titles. There are no commands or service calls.
 */
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Services;
using SollaRia.Utils;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class MoveQualitySurveyViewModel : BaseViewModel
    {
        string _name = string.Empty;
        ObservableCollection<FlyoutPageItem> _allQuestions = new ObservableCollection<FlyoutPageItem>();

        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public ObservableCollection<FlyoutPageItem> AllQuestions { get => _allQuestions; set => SetProperty(ref _allQuestions, value); }

        public MoveQualitySurveyViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs, Rg.Plugins.Popup.Contracts.IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            GetData();
        }

        /// <summary>
        /// Assigns new values on each call: AllQuestions is replaced by a new collection rather
        /// than added to, and Name is set again.
        /// </summary>
        private void GetData()
        {
            Name = "Camille";
            AllQuestions = new ObservableCollection<FlyoutPageItem>();
            AllQuestions.Add(new FlyoutPageItem { Title = "Expertise de votre interlocuteur" });
            AllQuestions.Add(new FlyoutPageItem { Title = "Soin apporté au chargement (emballage, démontage des meubles, chargement)" });
            AllQuestions.Add(new FlyoutPageItem { Title = "Test scroll quand beaucoup questions" });
        }
    }
}
