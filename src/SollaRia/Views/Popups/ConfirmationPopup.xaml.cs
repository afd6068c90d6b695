/*
 * Shows a titled message popup that acts either as a one-button alert or as a confirm/reject
 * prompt, and on confirm calls back into the page that opened it. The caller passes itself as the
 * source page, plus an optional selected value, a numeric request code and options. The
 * constructor stores these in fields that the click handlers read later. Cancel only closes the
 * popup. Confirm picks an action from the source page's runtime type and, for some pages, the
 * request code, then usually closes the popup. Each button has its own busy flag so that repeated
 * taps during an await are ignored.
 */
using SollaRia.Utils;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPopup : PopupPage
    {
        /// <summary>
        /// Request code from the caller. Depending on the source page, it is matched against the
        /// RequestOf values of ExpenseClaimPage, NeedAssessmentFormPage or ProfilePage, and it
        /// stays null when the caller gives none.
        /// </summary>
        private int? functionRequest;
        /// <summary>
        /// Never null once the constructor has run. Only IsOnTabReselected is read, and it is
        /// forwarded to NavigationUtils.Pop.
        /// </summary>
        private Models.Local.ConfirmationPopupOptions confirmationPopupOptions;
        /// <summary>
        /// Despite the names, true means a click on that button is being handled. While a flag is
        /// set, further clicks on that button return at once.
        /// </summary>
        private bool canClickOnCancel = false;
        private bool canClickOnConfirm = false;

        /// <summary>
        /// Page that opened the popup. Its runtime type decides which branch ConfirmClicked takes.
        /// </summary>
        private Page PageFrom;
        /// <summary>
        /// Passed unchanged to OnConfirmChangeLang by the two language popup branches; every other
        /// branch ignores it.
        /// </summary>
        private string selectedValueFromPrevPage;

        /// <summary>
        /// With only a page and a title, this builds a prompt of the Constants.CONFIRMATION type
        /// with an empty message, no request code, no selected value and default options.
        /// </summary>
        public ConfirmationPopup(Page P, string title, string message = "", string type = Constants.CONFIRMATION, string selectedValue = null, int? fnRequest = null, Models.Local.ConfirmationPopupOptions options = null)
        {
            InitializeComponent();

            PageFrom = P;

            TitleLbl.Text = title;
            MsgLbl.Text = message;

            selectedValueFromPrevPage = selectedValue;
            functionRequest = fnRequest;
            // Substitutes default options for null so that later reads of IsOnTabReselected need
            // no null check.
            confirmationPopupOptions = options == null ? new Models.Local.ConfirmationPopupOptions() : options;

            // Only the exact, case-sensitive strings "alert" and "confirmation" change button
            // visibility. Any other value, such as "Alert", leaves the buttons as the XAML
            // declares them.
            switch (type)
            {
                // An alert hides the accept/reject pair and shows only the single acknowledge
                // button.
                case "alert":
                    RejectBtn.IsVisible = false;
                    AcceptBtn.IsVisible = false;
                    AlerMsgBtn.IsVisible = true;
                    break;
                case "confirmation":
                    RejectBtn.IsVisible = true;
                    AcceptBtn.IsVisible = true;
                    AlerMsgBtn.IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// The event is tracked before the busy check, so ignored repeat taps are still counted.
        /// </summary>
        private async void CancelClicked(object sender, System.EventArgs e)
        {
            AppCenterUtils.TrackEvent(nameof(ConfirmationPopup) + '.' + nameof(CancelClicked));
            if (canClickOnCancel == true)
                return;

            // Set before the await so a second tap during the close returns early. It is cleared
            // once the pop completes.
            canClickOnCancel = true;

            // Close the Confirmation Popup
            await PopupNavigationUtils.PopWhenContainsPg(false);
            canClickOnCancel = false;
        }

        private async void ConfirmClicked(object sender, System.EventArgs e)
        {
            // Tracked before the busy check, like the cancel handler.
            AppCenterUtils.TrackEvent(nameof(ConfirmationPopup) + '.' + nameof(ConfirmClicked));
            if (canClickOnConfirm == true)
                return;

            // Cleared at the end of the method, after the try/catch, so the next tap works whether
            // the branch finished or its exception was handled.
            canClickOnConfirm = true;

            try
            {
                // Branches are tested top to bottom against the source page's runtime type, and
                // only the first match runs. A page with no branch falls to the final else, which
                // pops a page and then the popup.
                if (PageFrom is ChooseLanguagePopup)
                {
                    ChooseLanguagePopup chooseLanguagePopupPage = (ChooseLanguagePopup)PageFrom;
                    chooseLanguagePopupPage.OnConfirmChangeLang(selectedValueFromPrevPage);
                }
                else if (PageFrom is ChooseLanguageSideMenuPopup)
                {
                    ChooseLanguageSideMenuPopup chooseLanguageSideMenuPopupPage = (ChooseLanguageSideMenuPopup)PageFrom;
                    chooseLanguageSideMenuPopupPage.OnConfirmChangeLang(selectedValueFromPrevPage);
                }
                else if (PageFrom is ExpenseClaimPage)
                {
                    ExpenseClaimPage expenseClaimPage = (ExpenseClaimPage)PageFrom;

                    // A null code or an unlisted value lands in the default case. For example, a
                    // null fnRequest deletes a single expense rather than the whole claim.
                    switch (functionRequest)
                    {
                        case (int)ExpenseClaimPage.RequestOf.Delete:
                            // The claim deletion is awaited, so the popup stays on screen until it
                            // finishes. The submit call below is made without await.
                            await expenseClaimPage.OnConfirmDeleteExpenseClaim();
                            await PopupNavigationUtils.PopWhenContainsPg();
                            break;
                        case (int)ExpenseClaimPage.RequestOf.ValidateAndSubmit:
                            expenseClaimPage.OnConfirmValidateAndSubmitExpenseClaim();
                            await PopupNavigationUtils.PopWhenContainsPg();
                            break;
                        case (int)ExpenseClaimPage.RequestOf.BackPage:
                            // Pops through this popup's own Navigation, forwarding the options'
                            // IsOnTabReselected, and only then closes the popup.
                            await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                            await PopupNavigationUtils.PopWhenContainsPg();
                            break;
                        default:
                            expenseClaimPage.OnConfirmDeleteExpense();
                            await PopupNavigationUtils.PopWhenContainsPg();
                            break;
                    }
                }
                else if (PageFrom is ServiceExpense.Claim.ExpenseDetailsPage)
                {
                    ServiceExpense.Claim.ExpenseDetailsPage expenseDetailsPage = (ServiceExpense.Claim.ExpenseDetailsPage)PageFrom;

                    // This page reuses ExpenseClaimPage.RequestOf.BackPage as its back code. Any
                    // other value, including null, deletes instead.
                    if (functionRequest != null && functionRequest == (int)ExpenseClaimPage.RequestOf.BackPage)
                    {
                        await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                    else
                    {
                        expenseDetailsPage.OnConfirmDeleteExpense();
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                }
                else if (PageFrom is ServiceExpense.Bank.BankAccountDetailsPage)
                {
                    ServiceExpense.Bank.BankAccountDetailsPage bankAccountDetailsPage = (ServiceExpense.Bank.BankAccountDetailsPage)PageFrom;

                    // Same back-or-delete rule as the expense details page, keyed on
                    // ExpenseClaimPage.RequestOf.BackPage.
                    if (functionRequest != null && functionRequest == (int)ExpenseClaimPage.RequestOf.BackPage)
                    {
                        await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                    else
                    {
                        bankAccountDetailsPage.OnConfirmDeleteBankDetails();
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                }
                else if (PageFrom is FlyoutMenu.SideMenuPage)
                {
                    ((FlyoutMenu.SideMenuPage)PageFrom).LogoutConfirmed();
                    // Logout runs before the popup is closed.
                    await PopupNavigationUtils.PopWhenContainsPg();
                }
                else if (PageFrom is NAFViews.NeedAssessmentFormPage)
                {
                    NAFViews.NeedAssessmentFormPage needAssessmentFormPage = (NAFViews.NeedAssessmentFormPage)PageFrom;

                    // With a null code, or a code matching no case below, nothing runs and the
                    // popup stays open.
                    if (functionRequest != null)
                    {
                        switch (functionRequest)
                        {
                            case (int)NAFViews.NeedAssessmentFormPage.RequestOf.Skip:
                                // Skip runs the page's handler first and then closes the popup.
                                needAssessmentFormPage.SkipFunctionality();
                                await PopupNavigationUtils.PopWhenContainsPg();
                                break;
                            case (int)NAFViews.NeedAssessmentFormPage.RequestOf.ExitForm:
                                // Exit leaves the form page through navigation and then closes the
                                // popup.
                                await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                                await PopupNavigationUtils.PopWhenContainsPg();
                                break;
                            case (int)NAFViews.NeedAssessmentFormPage.RequestOf.SaveForm:
                                // Save only calls the page's save method. This branch does not
                                // close the popup itself.
                                needAssessmentFormPage.SaveFunctionality();
                                break;
                        }
                    }
                }
                else if (PageFrom is ProfilePage)
                {
                    ProfilePage profilePage = (ProfilePage)PageFrom;

                    // As with the assessment form, a null or unlisted code does nothing and leaves
                    // the popup open.
                    if (functionRequest != null)
                    {
                        switch (functionRequest)
                        {
                            case (int)ProfilePage.RequestOf.BackPage:
                                await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                                await PopupNavigationUtils.PopWhenContainsPg();
                                break;
                            case (int)ProfilePage.RequestOf.ChangePassword:
                                // Pushes the password page onto this popup's Navigation without
                                // animation, then closes the popup.
                                await Navigation?.PushAsync(new ChangePasswordPage(), false);
                                await PopupNavigationUtils.PopWhenContainsPg();
                                break;
                        }
                    }
                }
                else if (PageFrom is ServiceMove.MoveRoomFilePage)
                {
                    ServiceMove.MoveRoomFilePage moveRoomFilePage = (ServiceMove.MoveRoomFilePage)PageFrom;
                    // Each move page awaits its own delete callback before the popup is closed.
                    await moveRoomFilePage.OnConfirmDeleteRoomFile();
                    await PopupNavigationUtils.PopWhenContainsPg();
                }
                else if (PageFrom is ServiceMove.MoveRoomItemFilePage)
                {
                    ServiceMove.MoveRoomItemFilePage moveRoomItemFilePage = (ServiceMove.MoveRoomItemFilePage)PageFrom;
                    await moveRoomItemFilePage.OnConfirmDeleteItemFile();
                    await PopupNavigationUtils.PopWhenContainsPg();
                }
                else if (PageFrom is ServiceMove.AllPreciousItemsList)
                {
                    ServiceMove.AllPreciousItemsList allPreciousItemsList = (ServiceMove.AllPreciousItemsList)PageFrom;
                    // The popup closes only inside this block, after the precious item delete
                    // completes.
                    if (allPreciousItemsList != null)
                    {
                        await allPreciousItemsList.OnConfirmDeletePreciousItem();
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                }
                else if (PageFrom is ServiceMove.AddPreciousItemPage)
                {
                    ServiceMove.AddPreciousItemPage addPreciousItemPage = (ServiceMove.AddPreciousItemPage)PageFrom;

                    // Back-or-delete rule again: BackPage pops the page, and any other value
                    // deletes the item.
                    if (functionRequest != null && functionRequest == (int)ExpenseClaimPage.RequestOf.BackPage)
                    {
                        await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                    else
                    {
                        await addPreciousItemPage.OnConfirmDeleteMoveItem();
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                }
                else if (PageFrom is ServiceMove.AllVehicleListPage)
                {
                    ServiceMove.AllVehicleListPage allVehicleListPage = (ServiceMove.AllVehicleListPage)PageFrom;
                    if (allVehicleListPage != null)
                    {
                        // The popup is closed only after the vehicle delete completes.
                        await allVehicleListPage.OnConfirmDeleteVehicleItem();
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                }
                else if (PageFrom is ServiceMove.MoveRoomSummaryPage)
                {
                    ServiceMove.MoveRoomSummaryPage moveRoomSummaryPage = (ServiceMove.MoveRoomSummaryPage)PageFrom;
                    // The summary item delete is awaited before closing.
                    await moveRoomSummaryPage.OnConfirmDeleteSummaryItem();
                    await PopupNavigationUtils.PopWhenContainsPg();
                }
                else if (PageFrom is ServiceMove.AddVehicleItemPage)
                {
                    ServiceMove.AddVehicleItemPage addVehicleItemPage = (ServiceMove.AddVehicleItemPage)PageFrom;

                    // The same BackPage code as the other detail pages leaves the page; anything
                    // else deletes the vehicle.
                    if (functionRequest != null && functionRequest == (int)ExpenseClaimPage.RequestOf.BackPage)
                    {
                        await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                    else
                    {
                        await addVehicleItemPage.OnConfirmDeleteVehicle();
                        await PopupNavigationUtils.PopWhenContainsPg();
                    }
                }
                else
                {
                    // Fallback for any other source page: pop a page using the options'
                    // tab-reselect setting, then close the popup.
                    await NavigationUtils.Pop(Navigation, confirmationPopupOptions.IsOnTabReselected);
                    await PopupNavigationUtils.PopWhenContainsPg();
                }
            }
            catch (System.Exception ex)
            {
                // Log Error
                await Utils.Utils.HandleError(ex);
            }

            // Reached after success or a handled exception, so confirm taps are accepted again.
            canClickOnConfirm = false;
        }
    }
}
