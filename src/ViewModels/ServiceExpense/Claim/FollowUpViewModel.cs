/*
 * Loads the user's expense claims from the API, keeps them newest first, filters them by the
 * selected status chip for display, and opens a claim's page when one is tapped. LoadData runs
 * GetListClaimsAsync under a loading dialog; that method first resets the chip selection to the
 * "all" entry, then fills both the full and the filtered list with one sorted collection. A chip
 * change calls OnStatusSelectionChanged, which rebuilds the filtered list from the full one
 * through ClaimsFilter. SfChipGrpStatus must be assigned before LoadData runs, because UpdateUI
 * reads its items.
 */
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Utils;
using SollaRia.Models.Zenvivan.ServiceExpense.Claim;
using SollaRia.Services;
using SollaRia.Views;
using SollaRia.Views.Popups;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels.ServiceExpense.Claim
{
    public class FollowUpViewModel : BaseViewModel
    {

           private IApiService _apiService;
        /// <summary>
        /// Full, unfiltered claim list; it is only replaced as a whole by a successful load and is
        /// the source for every filter.
        /// </summary>
        private ObservableCollection<ExpenseClaimLight> _allExpenseClaims = new ObservableCollection<ExpenseClaimLight>();
        public ObservableCollection<ExpenseClaimLight> AllExpenseClaims
        {
            get { return _allExpenseClaims; }
            set { SetProperty(ref _allExpenseClaims, value); }
        }

        /// <summary>
        /// Collection the view shows; right after a load it is the same instance as
        /// AllExpenseClaims, and each chip change swaps in a new one.
        /// </summary>
        private ObservableCollection<ExpenseClaimLight> _fltrExpenseClaims = new ObservableCollection<ExpenseClaimLight>();
        public ObservableCollection<ExpenseClaimLight> FltrExpenseClaims
        {
            get { return _fltrExpenseClaims; }
            set { SetProperty(ref _fltrExpenseClaims, value); }
        }

        private ObservableCollection<FlyoutPageItem> _allStatus = new ObservableCollection<FlyoutPageItem>();
        public ObservableCollection<FlyoutPageItem> AllStatus
        {
            get { return _allStatus; }
            set { SetProperty(ref _allStatus, value); }
        }

        /// <summary>
        /// Plain public field with no change notification, so it has to be set from outside before
        /// UpdateUI dereferences it.
        /// </summary>
        public SfChipGroup SfChipGrpStatus;

        private SfChip _selectedStatus = new SfChip();
        public SfChip SelectedStatus
        {
            get { return _selectedStatus; }
            set { SetProperty(ref _selectedStatus, value); }
        }

        public ICommand OnTapViewCommand { get; }


        // To prevent multiple tapping on the view
        private bool _canTapViewCommand = true;

        /// <summary>
        /// ChangeCanExecute makes bound controls re-query the predicate, so taps are refused while
        /// the flag is false.
        /// </summary>
        private void CanInitiateOnTapView(bool value)
        {
            _canTapViewCommand = value;
            ((Command)OnTapViewCommand).ChangeCanExecute();
        }
        public FollowUpViewModel(
        INavigation navigation,
        IUserDialogs dialogs,
        IPopupNavigation popupNavigation,
        IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;        
    
            // ViewCommand = Tap on Item
            OnTapViewCommand = new Command<ExpenseClaimLight>(
            async (ExpenseClaimLight selectedExpenseClaim) =>
            {
                // The canExecute predicate below ignores its argument and only reads
                // _canTapViewCommand.
                await OnTapView(selectedExpenseClaim);
            }, (ExpenseClaimLight selectedExpenseClaim) => _canTapViewCommand
            );        

        }
        public async Task LoadData()
        {
                   
            // GetListClaimsAsync is passed as the work delegate; the double it returns is always 0
            // and carries no data.
            await AppPostAndGetApiRequestUtils.GetData(Dialogs, AppResource.LOADING_MSG, 
                                                          async () => await GetListClaimsAsync(),
                                                          null);
        }
        private async Task OnTapView(ExpenseClaimLight selectedExpenseClaim) 
        {
             // Disabling taps before the awaited navigation stops a second tap from pushing
             // another page; they are re-enabled only once the push or popup has completed.
             CanInitiateOnTapView(false);  
                // An ID of 0 opens no claim page; an alert popup is shown instead.
                if (selectedExpenseClaim.EXR_N_ID != 0)
                {
                    AppCenterUtils.TrackEvent("FollowUpViewModel.OnTapView", new Dictionary<string, string> { { "selectedExpenseClaim?.EXR_N_ID", selectedExpenseClaim?.EXR_N_ID.ToString() } });
                    await Navigation?.PushAsync(new ExpenseClaimPage(selectedExpenseClaim.EXR_N_ID), false);
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup("ID 0", "CLOSE", null, ""), false);
                }
           CanInitiateOnTapView(true);
        }

        private async Task<double> GetListClaimsAsync()
        {
            // Resetting the chip to "all" first keeps the selection consistent with the unfiltered
            // list assigned below.
            UpdateUI();
            var apiResponseBase = await _apiService.GetListClaims();
            if (apiResponseBase == null)
            {
                await PopupNavigationUtils.PushPopupPage(new AlertPopup("apiResponseBase null", "CLOSE", this, ""), false);
            }
            else
            {
                // An empty message from GetErrorMsg is treated as success; any other text is shown
                // in an alert and the lists stay unchanged.
                var errorMessage = AppPostAndGetApiRequestUtils.GetErrorMsg(apiResponseBase.ReferenceErrorCode);
                if (errorMessage == "")
                {
                    // Both properties get the same collection, ordered by EXR_DT_CREATION
                    // descending, so a claim created later appears above one created earlier.
                    AllExpenseClaims = FltrExpenseClaims =
                        new ObservableCollection<ExpenseClaimLight>(apiResponseBase.Result.OrderByDescending(c => c.EXR_DT_CREATION));
                    AppCenterUtils.TrackEvent("FollowUpViewModel.GetListClaimsAsync apiResponseBase.Result.OrderByDescending(c => c.EXR_DT_CREATION)", null);
                }
                else
                {
                    await PopupNavigationUtils.PushPopupPage(new AlertPopup(errorMessage, "CLOSE", this, ""), false);
                }
                  
            }
            return 0;
        }

        public void UpdateUI()
        {
            // Picks the first chip whose text equals the localized "all" label; FirstOrDefault
            // yields null when none matches.
            var selectedStatus = SfChipGrpStatus.Items.Where(c => c.Text == AppResource.FOLLOW_UP_ALL)
                                                           .FirstOrDefault();
            SelectedStatus = selectedStatus;
        }
        public void OnStatusSelectionChanged()
        {
            AppCenterUtils.TrackEvent("FollowUpViewModel.OnStatusSelectionChanged", new Dictionary<string, string> { { "SelectedStatus?.Text", SelectedStatus?.Text.ToString() } });

            // A new collection is assigned rather than editing the old one, so SetProperty raises
            // the change for the bound view.
            FltrExpenseClaims = new ObservableCollection<ExpenseClaimLight>(ClaimsFilter());
        }

        public List<ExpenseClaimLight> ClaimsFilter()
        {
            var result = new List<ExpenseClaimLight>();

            // Chip text is matched against localized labels, while claim statuses are lowercased
            // and matched against fixed English words, so "Paid" passes under the paid chip. A
            // chip matching none of the four labels falls through to the "empty" status.
            if (AppResource.FOLLOW_UP_ALL == SelectedStatus.Text)
            {
                result = AllExpenseClaims.ToList();
            }           
            else if (AppResource.FOLLOW_UP_PAID == SelectedStatus.Text)
            {
                result = AllExpenseClaims.Where(t => t.status.ToLower() == "paid").ToList();
            }
            else if (AppResource.FOLLOW_UP_DRAFT == SelectedStatus.Text)
            {
                result = AllExpenseClaims.Where(t => t.status.ToLower() == "draft").ToList();
            }            
            else if (AppResource.FOLLOW_UP_IN_PROGRESS == SelectedStatus.Text)
            {
                result = AllExpenseClaims.Where(t => t.status.ToLower() == "in progress").ToList();
            }
            else 
            {
                result = AllExpenseClaims.Where(t => t.status.ToLower() == "empty").ToList();
            }
            return result;
        }

    }
}
