/*
 * Shows the details of the currently selected tracking file. The constructor starts GetData, which
 * records a trigger event and asks BusinessLogic for the details, passing this instance as the
 * listener. The result arrives later in onReturnTrackingGetFileDetailsModel and replaces
 * TrackingGetFileDetailsModel, which notifies bound views.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Models.FenbeLix;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.FenbeLix;
using PanCardView;
using Rg.Plugins.Popup.Contracts;
using System;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace SollaRia.ViewModels.FenbeLix
{
    public class FenbeLixInfosViewModel : BaseViewModel, TrackingGetFileDetailsModel.GetTrackingGetFileDetailsModelListener

    {
        private TrackingGetFileDetailsModel _trackingGetFileDetailsModel = new TrackingGetFileDetailsModel();

        public TrackingGetFileDetailsModel TrackingGetFileDetailsModel
        {
            get { return _trackingGetFileDetailsModel; }
            set { SetProperty(ref _trackingGetFileDetailsModel, value); }
        }

        public FenbeLixInfosViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // GetData is async void, so the constructor returns before the details are loaded.
            // Until then the property holds the empty model created with the field.
            GetData();
        }

        public async void GetData()
        {
            AppCenterUtils.TrackTriggerEvent(this);
            await BusinessLogic.SharedInstance().GetFenbelixGetDetailsBySurveyNo(PopupNavigation, Dialogs, this);
        }

        public void onReturnTrackingGetFileDetailsModel(TrackingGetFileDetailsModel data)
        {
            TrackingGetFileDetailsModel = data;
        }
    }
}
