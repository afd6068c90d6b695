/*
 * Offers three ways to choose a file from a popup: take a photo, pick a photo, or pick a PDF. Each
 * handler logs an event and sets its own flag so repeat taps are ignored while its awaits are
 * pending. It then passes any non-null result to the success callback given at construction and
 * calls PopWhenContainsPg. Closing runs the close callback instead, and exceptions go to the
 * shared error handler.
 */
using SollaRia.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using SollaRia.Helpers;
using SollaRia.Models.Local;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectFileWithPdfPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private System.Action<object> OnSuccessPickFile;
        private System.Action OnClosePickFile;
        /// <summary>
        /// These flags mean "handler already running", not permission; each is true only while its
        /// handler awaits.
        /// </summary>
        private bool canClose = false;
        private bool canSelectPhoto = false;
        private bool canSelectPDF = false;
        private bool canTakePhoto = false;
        private string PhotoPath = string.Empty;

        /// <summary>
        /// The success callback takes object: a PhotoModel from the camera, a FileResult for a PDF,
        /// or whatever SelectPhotoAsync returns.
        /// </summary>
        public SelectFileWithPdfPopup(System.Action<object> onSuccessPickFile, System.Action onClosePickFile)
        {
            InitializeComponent();
            OnSuccessPickFile = onSuccessPickFile;
            OnClosePickFile = onClosePickFile;
        }

        private async void closePopup(object sender, EventArgs e)
        {
            AppCenterUtils.TrackEvent("SelectFileWithPdfPopup.closePopup");
            try
            {
                if (canClose) return;
                canClose = true;
                // The close callback runs before the pop is awaited, so the caller is notified
                // even if popping throws.
                OnClosePickFile?.Invoke();
                await PopupNavigationUtils.PopWhenContainsPg();
                canClose = false;
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
        }

        private async void TakePhotoClicked(object sender, EventArgs e)
        {
            AppCenterUtils.TrackEvent("SelectFileWithPdfPopup.TakePhotoClicked");
            if (canTakePhoto == true)
                return;

            canTakePhoto = true;
            try
            {
                PhotoModel photoModel = await TakephotoLogic.SharedInstance().TakePhotoAsync();

                // A null model skips the callback but still pops the popup.
                if (photoModel != null)
                {
                    this.OnSuccessPickFile(photoModel);
                }

                await PopupNavigationUtils.PopWhenContainsPg();
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            // The reset sits after the catch, so the button works again even after an error.
            canTakePhoto = false;
            return;
        }

        private async void SelectPhotoClicked(object sender, EventArgs e)
        {
            AppCenterUtils.TrackEvent("SelectFileWithPdfPopup.SelectPhotoClicked");
            if (canSelectPhoto == true)
                return;

            canSelectPhoto = true;

            try
            {
                var result = await TakephotoLogic.SharedInstance().SelectPhotoAsync();

                if (result != null)
                {
                    this.OnSuccessPickFile(result);
                }

                await PopupNavigationUtils.PopWhenContainsPg();

            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            canSelectPhoto = false;
        }

        private async void SelectPDFClicked(object sender, EventArgs e)
        {
            AppCenterUtils.TrackEvent("SelectFileWithPdfPopup.SelectPDFClicked");
            if (canSelectPDF == true)
                return;

            canSelectPDF = true;
            try
            {
                PickOptions options = new PickOptions() { FileTypes = FilePickerFileType.Pdf };
                FileResult pdfFile = await TakephotoLogic.SharedInstance().PickPDF(options);
                await Task.Delay(1000);

                // If Instance or PopupStack is null, the comparison is null > 0, which is false,
                // so the pop is skipped.
                if (PopupNavigation.Instance?.PopupStack?.Count > 0)
                {
                    await PopupNavigationUtils.PopWhenContainsPg();
                }
                // Unlike the photo handlers, the PDF is handed to the callback only after the
                // popup has been popped.
                if (pdfFile != null)
                    this.OnSuccessPickFile(pdfFile);
            }
            catch (Exception ex)
            {
                await Utils.Utils.HandleError(ex);
            }
            canSelectPDF = false;
        }
    }

}
