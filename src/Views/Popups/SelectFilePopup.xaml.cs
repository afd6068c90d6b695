/*
 * Lets the user add a photo to an expense view model, either by taking one with the camera or by
 * picking an existing one, and then closes the popup. The popup binds to the given
 * ExpenseDetailsViewModel, appends each result to its AllPhotos and sets DisplayPhotos. Each
 * handler has its own bool flag that makes repeated taps return at once while an earlier call is
 * still awaiting.
 */
using System;
using SollaRia.Helpers;
using SollaRia.Utils;
using SollaRia.ViewModels.ServiceExpense.Claim;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectFilePopup
    {
        /// <summary>
        /// True while a close is in progress; closePopup returns early while it is set.
        /// </summary>
        private bool canClose;
        private ExpenseDetailsViewModel viewmodel;
        private bool canTakePhoto;
        private bool canSelectPhoto;

        /// <summary>
        /// VM is both the binding context and the list that new photos are appended to.
        /// </summary>
        public SelectFilePopup(ExpenseDetailsViewModel VM)
        {
            InitializeComponent();

            viewmodel = VM;

            BindingContext = viewmodel;
        }

        private async void TakePhotoClicked(object sender, EventArgs e)
        {
            // If TakePhotoAsync or the pop throws, this flag is never reset, so later taps return
            // here.
            if (canTakePhoto)
            {
                return;
            }
            canTakePhoto = true;

            AppCenterUtils.TrackEvent("SelectFilePopup.TakePhotoClicked");

            var photoModel = await TakephotoLogic.SharedInstance().TakePhotoAsync();

            // A null result adds nothing, but the popup is still closed below.
            if (photoModel != null)
            {
                //khi có 1 ảnh, thì set select ảnh lại
                if (viewmodel.AllPhotos.Count == 1)
                {
                    // With one existing photo, the new one gets the opposite IsPhoto1 value:
                    // existing true gives new false, existing false gives new true. With zero or
                    // two or more photos, IsPhoto1 is left as returned.
                    if (viewmodel.AllPhotos[0].IsPhoto1)
                    {
                        photoModel.IsPhoto1 = false;
                    }
                    else
                    {
                        photoModel.IsPhoto1 = true;
                    }
                }

                viewmodel.AllPhotos.Add(photoModel);
                viewmodel.DisplayPhotos = true;
                base.OnPropertyChanged("DisplayPhotos");
            }

            AppCenterUtils.TrackEvent("SelectFilePopup.TakePhotoClicked await PopupNavigationUtils.PopWhenContainsPg(false)");

            // Runs whether or not a photo was obtained.
            await PopupNavigationUtils.PopWhenContainsPg(false);

            canTakePhoto = false;
        }

        private async void SelectPhotoClicked(object sender, EventArgs e)
        {
            if (canSelectPhoto)
            {
                return;
            }
            canSelectPhoto = true;

            AppCenterUtils.TrackEvent("SelectFilePopup.SelectPhotoClicked");

            var photoModel = await TakephotoLogic.SharedInstance().SelectPhotoAsync();

            if (photoModel != null)
            {
                //khi có 1 ảnh, thì set select ảnh lại
                if (viewmodel.AllPhotos.Count == 1)
                {
                    // Same opposite-value rule as in TakePhotoClicked.
                    if (viewmodel.AllPhotos[0].IsPhoto1)
                    {
                        photoModel.IsPhoto1 = false;
                    }
                    else
                    {
                        photoModel.IsPhoto1 = true;
                    }
                }

                viewmodel.AllPhotos.Add(photoModel);
                viewmodel.DisplayPhotos = true;
                base.OnPropertyChanged("DisplayPhotos");
            }

            AppCenterUtils.TrackEvent("SelectFilePopup.SelectPhotoClicked await PopupNavigationUtils.PopWhenContainsPg(false)");

            await PopupNavigationUtils.PopWhenContainsPg(false);

            canSelectPhoto = false;
        }

        private void SelectPDFClicked(object sender, EventArgs e)
        {

        }

        private async void closePopup(object sender, EventArgs e)
        {
            AppCenterUtils.TrackEvent("SelectFilePopup.closePopup");

            // Repeated taps during an ongoing pop are ignored, though each tap is still tracked
            // above.
            if (canClose)
            {
                return;
            }
            canClose = true;
            await PopupNavigationUtils.PopWhenContainsPg(false);
            canClose = false;
        }
    }
}
