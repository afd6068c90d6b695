/*
 * Loads the selected tracking file's details for the move screen. GetData is started from the
 * constructor; it records a trigger event and requests the details with this instance as the
 * listener. onReturnTrackingGetFileDetailsModel then stores the result in the bound property.
 */
using Acr.UserDialogs;
using SollaRia.Helpers;
using SollaRia.Models.FenbeLix;
using SollaRia.Services;
using SollaRia.Utils;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace SollaRia.ViewModels.FenbeLix
{
    public class FenbeLixMoveViewModel : BaseViewModel, TrackingGetFileDetailsModel.GetTrackingGetFileDetailsModelListener

    {
        private TrackingGetFileDetailsModel _trackingGetFileDetailsModel = new TrackingGetFileDetailsModel();

        public TrackingGetFileDetailsModel TrackingGetFileDetailsModel
        {
            get { return _trackingGetFileDetailsModel; }
            set { SetProperty(ref _trackingGetFileDetailsModel, value); }
        }

        private IApiService _apiService;

        public FenbeLixMoveViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;
            // This call is fire-and-forget, so the empty model created with the field stays in
            // place until the details callback runs.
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
