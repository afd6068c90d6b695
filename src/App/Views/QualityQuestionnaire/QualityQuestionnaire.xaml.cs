/*
 * Builds a full-screen survey page for one id, with its own top bar, a view model wired to
 * navigation, dialogs, popups and an API service, and loading started as the page is built.
 * Leaving the page is handed to the view model.
 */
using FFImageLoading;
using SollaRia.Models;
using SollaRia.ViewModels;
using SollaRia.ViewModels.QQ;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.QualityQuestionnaire
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QualityQuestionnairePage : ContentPage
    {
        private QQViewModel viewModel;

        public QualityQuestionnairePage(long idcdc)
        {
            InitializeComponent();
            // The system bar is hidden; topNavBar below supplies the title instead.
            NavigationPage.SetHasNavigationBar(this, false);

            topNavBar.Init(this, hasBackButton: false, title: i18n.AppResource.ACCOMMODATION_QUALITY_SURVEY, isWhite: true);

            viewModel = new QQViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, PopupNavigation.Instance, new Services.ApiService(new Services.RequestProvider.RequestProvider()));
            BindingContext = viewModel;

            // The id is assigned before LoadDataForPage is called.
            viewModel.SelectedIdCdc = idcdc;

            viewModel.LoadDataForPage();
        }

        /// <summary>
        /// Gives the view model a reference to this page through CurrentPage.
        /// </summary>
        private void SetXNameToVM() => viewModel.CurrentPage = this;

        /// <summary>
        /// Awaits LeavePg, passing on whether the leave came from reselecting a tab.
        /// </summary>
        public async Task OnConfirmLeavePg(bool isOnTabReselected) => await viewModel.LeavePg(isOnTabReselected);
    }
}
