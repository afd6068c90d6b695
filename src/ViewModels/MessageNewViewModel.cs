/*
 * Drives a screen for composing a new communication: it loads the selectable services, checks that
 * one is chosen, and sends the text to the API. GetData, which is public and not called by the
 * constructor, fills AllServices through a helper that calls the fetch delegate and then the
 * success callback. OnServiceSelectionChanged copies the chosen service id into Communication and
 * refreshes IsIdServiceInvalid. The send command checks the selection first and only then runs
 * AddCommunicationAsync, which converts line breaks, posts the message and either closes the page
 * or shows an alert. LeavePg opens a confirmation popup over CurrentPage.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Models.Zenvivan.Communication;
using SollaRia.Models.Zenvivan.Dashboard;
using SollaRia.Models.Local;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using SollaRia.Helpers;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using static SollaRia.Utils.AppPostAndGetApiRequestUtils;

namespace SollaRia.ViewModels
{
    public class MessageNewViewModel : BaseViewModel
    {
        IApiService _apiService;

        ObservableCollection<SollaRia.Models.Zenvivan.Dashboard.Service> _allServices = new ObservableCollection<SollaRia.Models.Zenvivan.Dashboard.Service>();
        SollaRia.Models.Zenvivan.Dashboard.Service _selectedService = new SollaRia.Models.Zenvivan.Dashboard.Service();

        /// <summary>
        /// Set once in the constructor from the msgType argument, at most one of the two can be
        /// true; any other value leaves both false.
        /// </summary>
        bool _isMsgTypeText, _isMsgTypeVoice;
        bool _isIdServiceInvalid;

        string messagestring = string.Empty;

        Communication _communication = new Communication();
        bool _canTapSendCommand = true;

        /// <summary>
        /// Passed to the confirmation popup in LeavePg, so it has to be assigned before LeavePg is
        /// called.
        /// </summary>
        public Xamarin.Forms.Page CurrentPage;

        public ObservableCollection<SollaRia.Models.Zenvivan.Dashboard.Service> AllServices
        {
            get => _allServices;
            set => SetProperty(ref _allServices, value);
        }

        public SollaRia.Models.Zenvivan.Dashboard.Service SelectedService
        {
            get => _selectedService;
            set => SetProperty(ref _selectedService, value);
        }

        public bool IsMsgTypeText { get => _isMsgTypeText; set => SetProperty(ref _isMsgTypeText, value); }
        public bool IsMsgTypeVoice { get => _isMsgTypeVoice; set => SetProperty(ref _isMsgTypeVoice, value); }

        public bool IsIdServiceInvalid { get => _isIdServiceInvalid; set => SetProperty(ref _isIdServiceInvalid, value); }

        public string MessageString
        {
            get => messagestring;
            set => SetProperty(ref messagestring, value);
        }

        public Communication Communication
        {
            get => _communication;
            set => SetProperty(ref _communication, value);
        }

        public MessageNewViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService, string msgType)
        {
            _apiService = apiService;

            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // String.Equals on the literal is ordinal and case-sensitive and also handles a null
            // argument: msgType "TEXT" sets this flag, while "text" or null leaves it false.
            IsMsgTypeText = "TEXT".Equals(msgType);
            IsMsgTypeVoice = "VOICE".Equals(msgType);

            // OnTapSend is async void, so Execute returns at its first await; _canTapSendCommand
            // keeps the button disabled until the send has finished.
            OnTapSendCommand = new Command(() => OnTapSend(), () => _canTapSendCommand);
        }

        public void GetData()
        {
            AppPostAndGetApiRequestUtils.GetDataList(PopupNavigation, true, Dialogs, AppResource.LOADING_MSG, GetRequestCommonListServicesCommunication, OnRequestCommonListServicesCommunicationSuccess, true);
        }

        async Task<List<SollaRia.Models.Zenvivan.Dashboard.Service>> GetRequestCommonListServicesCommunication()
        {
            return await BusinessLogic.SharedInstance().GetCommonListServicesCommunication(true);
        }

        /// <summary>
        /// Returns the service count as a double, e.g. 4 services give 4; on a null list it returns
        /// 0 and leaves AllServices as it was.
        /// </summary>
        async Task<double> OnRequestCommonListServicesCommunicationSuccess(List<SollaRia.Models.Zenvivan.Dashboard.Service> services)
        {
            if (services != null)
            {
                // The collection is replaced as a whole, so bound lists get one property change
                // rather than an event for each item.
                AllServices = new ObservableCollection<SollaRia.Models.Zenvivan.Dashboard.Service>(services);

                return services.Count;
            }

            return 0;
        }

        public ICommand OnTapSendCommand { get; }
        void CanInitiateOnTapSend(bool value)
        {
            _canTapSendCommand = value;

            ((Command)OnTapSendCommand).ChangeCanExecute();
        }

        async void OnTapSend()
        {
            CanInitiateOnTapSend(false);

            // When validation fails, no request is made and the command is enabled again straight
            // away.
            if (ValidateReqFields())
            {
                AppCenterUtils.TrackEvent(nameof(MessageNewViewModel) + "." + nameof(OnTapSend) + " after " + nameof(ValidateReqFields));

                await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, AddCommunicationAsync);
            }

            CanInitiateOnTapSend(true);
        }

        public void OnIdServiceUnfocused(object sender, FocusEventArgs e)
        {
            IsIdServiceInvalid = !ValidateIdService();
        }

        bool ValidateIdService()
        {
            // A missing selection or a DPR_N_ID of 0 both count as invalid.
            return SelectedService != null && SelectedService.DPR_N_ID != 0;
        }

        public void OnServiceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AppCenterUtils.TrackEvent(nameof(MessageNewViewModel) + "." + nameof(OnServiceSelectionChanged), new Dictionary<string, string> { { $"{nameof(e)}?.{nameof(e.Value)}", e?.Value?.ToString() }, { $"{nameof(SelectedService)}?.{nameof(SelectedService.DPR_N_ID)}", SelectedService?.DPR_N_ID.ToString() } });

                if (string.Empty != e.Value)
                {
                    if (SelectedService != null)
                    {
                        // With a null selection, IdService keeps its earlier value; validation
                        // checks SelectedService, not this field.
                        Communication.IdService = SelectedService.DPR_N_ID;
                    }

                    // The validity flag is set on the main thread, so the binding that shows the
                    // error updates on the UI thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsIdServiceInvalid = !ValidateIdService();
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from tracking or from the update are passed to the handler and are
                // not rethrown to the control that raised the event.
                Utils.Utils.HandleError(ex);
            }
        }

        bool ValidateReqFields()
        {
            if (!ValidateIdService())
            {
                // On this path ValidateIdService returns false again, so the flag is set to true
                // and the error appears even if the field never lost focus.
                IsIdServiceInvalid = !ValidateIdService();
                return false;
            }

            return true;
        }

        async Task<double> AddCommunicationAsync()
        {
            AppCenterUtils.TrackEvent(nameof(MessageNewViewModel) + "." + nameof(AddCommunicationAsync));

            try
            {
                if (!string.IsNullOrEmpty(MessageString))
                {
                    // Line breaks are converted before sending, e.g. "a\nb" becomes "a<br>b"; the
                    // converted text is written back to MessageString, so a second send finds no
                    // '\n' left to convert.
                    MessageString = MessageString.Replace("\n", "<br>");
                }

                Communication.CCO_CH_TEXT = MessageString;

                ApiResponseBase<ApiResponseBaseResult<object>> response = await _apiService.AddCommunication(Communication);

                if (response != null)
                {
                    // An empty string from GetErrorMsg leads to the result check; any other value
                    // is shown to the user in an alert popup.
                    string msg = AppPostAndGetApiRequestUtils.GetErrorMsg(response.ReferenceErrorCode);

                    if (msg == string.Empty)
                    {
                        // Only a result of "OK" closes the page; any other result leaves the page
                        // open and falls through to the final return.
                        if ("OK".Equals(response.Result.res))
                        {
                            // Pops without animation and returns to the page that pushed this one.
                            await Navigation?.PopAsync(false);

                            return 0;
                        }
                    }
                    else
                    {
                        await PopupNavigationUtils.PushPopupPage(new AlertPopup(msg, "CLOSE"), false);

                        return 0;
                    }
                }
                else
                {
                    // A null response goes to the shared handler instead of the error-code lookup.
                    await Utils.Utils.HandleAPI_RESPONSE_BASE_NULL();
                }
            }
            catch (Exception exc)
            {
                await Utils.Utils.HandleError(exc);
            }

            // Every path returns 0, so callers cannot tell success from failure by this value.
            return 0;
        }

        public async Task LeavePg(bool isOnTabReselected)
        {
            // Carries the flag that tells the popup whether the leave request came from
            // reselecting the tab.
            ConfirmationPopupOptions options = new ConfirmationPopupOptions { IsOnTabReselected = isOnTabReselected };

            try
            {
                // Tracked before the popup is pushed; the event after it records how many popups
                // are then on the stack.
                AppCenterUtils.TrackEvent(nameof(MessageNewViewModel) + "." + nameof(LeavePg), new Dictionary<string, string> { { "PushAsync(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false))", "before" } });

                await PopupNavigationUtils.PushPopupPage(new ConfirmationPopup(CurrentPage, AppResource.COMMON_ARE_YOU_WANT_TO_LEAVE_THIS_PG, string.Empty, Constants.CONFIRMATION, null, Constants.CONFIRMATION_LEAVE_PG, options), false);

                AppCenterUtils.TrackEvent(nameof(MessageNewViewModel) + "." + nameof(LeavePg), new Dictionary<string, string> { { $"{nameof(PopupNavigation)}?.{nameof(PopupNavigation.PopupStack)}?.{nameof(PopupNavigation.PopupStack.Count)}", PopupNavigation.PopupStack?.Count.ToString() } });
            }
            catch (Exception exc)
            {
                await Utils.Utils.HandleError(exc);
            }
        }
    }
}
