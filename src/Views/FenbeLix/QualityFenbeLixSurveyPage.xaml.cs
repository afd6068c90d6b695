/*
 * Hosts a survey page that builds its view model from the passed data along with dialog, popup and
 * API services, binds to it, and then titles the top nav bar. Rating changes and comment unfocus
 * events go straight to the view model.
 */
using System;
using FFImageLoading.Forms;
using SollaRia.Utils;
using SollaRia.ViewModels.FenbeLix;
using SollaRia.Views.NavBars;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using SollaRia.i18n;
using SollaRia.Models.FenbeLix;
using SollaRia.Helpers;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SollaRia.Views.FenbeLix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FenbeLixQualitySurveyPage : ContentPage
    {
        FenbeLixQualitySurveyViewModel viewModel;
        public FenbeLixQualitySurveyPage(QQModel data)
        {
            InitializeComponent();
            viewModel = new FenbeLixQualitySurveyViewModel(Navigation, UserDialogs.Instance, PopupNavigation.Instance, new ApiService(new RequestProvider()), data);
            BindingContext = viewModel;
            // Called only after the view model is created, because the title reads its survey
            // type. As an async void method, it is not awaited, and any error is passed to
            // HandleError.
            SetTopNavBarTitle();
        }

        public async void SetTopNavBarTitle()
        {
            try
            {
                var moveType = AppResource.FENBELIX_QS_DESTINATION;

                // A type of "OS" selects the departure label, and any other value keeps the
                // destination label.
                if (viewModel.qualitySurveyType == "OS")
                {
                    moveType = AppResource.FENBELIX_QS_DEPARTURE;
                }

                // The title joins the stored survey number and the label, for example "<number> -
                // <departure label>".
                var title = Settings.SeletedFenbeLixSurveyNo + " - " + moveType;

                topNavBar.Init(this, true, title, false);
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        void OnRatingValueChanged(System.Object sender, Syncfusion.SfRating.XForms.ValueEventArgs e)
        {
            viewModel.OnRatingValueChanged(sender, e);
        }

        void OnCommentUnfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            viewModel.OnCommentUnfocused(sender, e);
        }
    }
}
