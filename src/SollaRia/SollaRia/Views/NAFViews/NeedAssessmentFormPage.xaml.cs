/*
 * Shows a need assessment form page: hides the navigation bar, sets up the top bar, builds its
 * view model with dialog, popup and API services, and binds to it. The page hands itself to the
 * view model, and if a NafCDC is given, its data is loaded afterwards. Public skip, save and leave
 * methods pass straight through to the view model.
 */
using SollaRia.Models.Zenvivan.Common.NAF;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels.NAF;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.NAFViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NeedAssessmentFormPage : ContentPage
    {
        /// <summary>
        /// Skip is 1, so ExitForm is 2 and SaveForm is 3.
        /// </summary>
        public enum RequestOf { Skip = 1, ExitForm, SaveForm }

        NeedAssessmentFormViewModel viewModel;
        public NeedAssessmentFormPage(NafCDC nafCDC = null)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            topNavBar.Init(this, true, i18n.AppResource.NEED_ASSESSMENT_FORM, false);

            viewModel = new NeedAssessmentFormViewModel(
                this.Navigation,
                Acr.UserDialogs.UserDialogs.Instance,
                Rg.Plugins.Popup.Services.PopupNavigation.Instance,
                new ApiService(new RequestProvider()));

            BindingContext = viewModel;

            // Get x:name reference in order to use it in VM 
            SetXNameToVM();

            // With the default null, nothing is loaded here.
            if(nafCDC != null)
            {
                // The view model already holds the page at this point, since SetXNameToVM runs
                // first.
                viewModel.LoadDataForPage(nafCDC);
            }
        }

        // Get xname to use dynamic widgets
        void SetXNameToVM()
        {
            viewModel.CurrentPage = this;
        }

        void OnTextQuestionUnfocused(object sender, FocusEventArgs e)
        {
        }

        void OnListQuestionUnfocused(object sender, FocusEventArgs e)
        {
        }

        void OnDateQuestionUnfocused(object sender, FocusEventArgs e)
        {
        }

        public void SkipFunctionality()
        {
            viewModel.SkipFunctionality();
        }

        public void SaveFunctionality()
        {
            viewModel.SaveFunctionality();
        }

        public async Task OnConfirmLeavePg(bool isOnTabReselected) {
            // Passes on whether leaving was triggered by reselecting a tab.
            await viewModel.LeavePg(isOnTabReselected);
        }

    }
}
