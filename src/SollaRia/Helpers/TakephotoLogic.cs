/*
 * A singleton helper that gets files and photos from the device. PickPDF wraps FilePicker.
 * TakePhotoAsync and SelectPhotoAsync each initialize the media plugin, check a capability,
 * capture or pick a photo, then read the whole file and return its path and base64 contents in a
 * PhotoModel. Failures caught inside these methods end in a null result. Expected failures push an
 * AlertPopup between two AppCenter events, while any other exception is only written to the
 * console, so callers must treat null as either cancellation or failure.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using SollaRia.i18n;
using SollaRia.Utils;
using SollaRia.Views.Popups;
using Xamarin.Forms;
using SollaRia.Models.Local;

namespace SollaRia.Helpers
{
    public class TakephotoLogic
    {
        /// <summary>
        /// The constructor is private, so the only instance is the static _singleton, reached
        /// through SharedInstance.
        /// </summary>
        private TakephotoLogic()
        {
        }

        /// <summary>
        /// Returns the same instance on every call; the instance has no fields, so callers share no
        /// state through it.
        /// </summary>
        public static TakephotoLogic SharedInstance()
        {
            return _singleton;
        }

        /// <summary>
        /// The file types offered depend entirely on the options passed in. The method returns null
        /// when the picker yields nothing or when picking throws; in the second case it first shows
        /// an AlertPopup with AppResource.CAMERA_NO_CAMERA_F.
        /// </summary>
        public async Task<FileResult> PickPDF(PickOptions options)
        {
            try
            {
                return await FilePicker.PickAsync(options);
            }
            catch (Exception ex)
            {
                // One event is tracked before the push and one after it. The second records the
                // popup stack count, which becomes a null string value when
                // PopupNavigation.Instance or its stack is null.
                AppCenterUtils.TrackEvent(
                    "TakephotoLogic.PickPDF",
                    new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                    }
                );
                // The push is awaited with animation off, so the following event runs only after
                // PushAsync completes.
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false);
                AppCenterUtils.TrackEvent(
                    "TakephotoLogic.PickPDF",
                    new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } }
                );
            }
            return null;
        }


        public async Task<PhotoModel> TakePhotoAsync()
        {
            try
            {
                // Initialize is awaited first because the plugin's availability flags are read
                // right after it.
                await CrossMedia.Current.Initialize();

                // If there is no camera, or capture is unsupported, the camera never opens; the
                // user sees the no-camera alert and the method returns null.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    AppCenterUtils.TrackEvent(
                        "TakephotoLogic.TakePhotoAsync !CrossMedia.Current.IsCameraAvailable",
                        new System.Collections.Generic.Dictionary<string, string>()
                        {
                            { "PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                        }
                    );
                    await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false);
                    AppCenterUtils.TrackEvent(
                        "TakephotoLogic.TakePhotoAsync !CrossMedia.Current.IsCameraAvailable",
                        new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } }
                    );
                    return null;
                }
                MediaFile file = null;

                // Both branches save to the album under the "Zenvivan" directory at quality 99 and
                // full size. The Android options leave AllowCropping and SaveMetaData unset, so
                // plugin defaults apply there, while other platforms set both to false.
                if (Device.RuntimePlatform == "Android")
                {
                    file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Zenvivan",
                        SaveToAlbum = true,
                        CompressionQuality = 99,
                        PhotoSize = PhotoSize.Full
                    });

                }
                else
                {
                    file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Zenvivan",
                        SaveToAlbum = true,
                        AllowCropping = false,
                        SaveMetaData = false,
                        CompressionQuality = 99,
                        PhotoSize = PhotoSize.Full
                    });
                }

                // A null MediaFile, as when capture is cancelled, returns null without any popup.
                if (file == null)
                    return null;


                // An empty path falls through to the final return null. Base64Convert reads the
                // whole file at once, so a full-size photo is held in memory both as bytes and as
                // a string about 4/3 that size; for example, 3,000,000 bytes become a
                // 4,000,000-character string.
                if (!String.IsNullOrEmpty(file.Path))
                {
                    PhotoModel photo = new PhotoModel
                    {
                        base64string = Base64Convert(file.Path),
                        ImagePath = file.Path
                    };
                    return photo;
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException fnsEx)
            {
                //Feature Not Supported
                AppCenterUtils.TrackEvent(
                    "TakephotoLogic.TakePhotoAsync",
                    new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                    }
                );
                // FeatureNotSupportedException shows the same no-camera message as the capability
                // check above.
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false);
                AppCenterUtils.TrackEvent(
                    "TakephotoLogic.TakePhotoAsync",
                    new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } }
                );
            }
            catch (Xamarin.Essentials.PermissionException pEx)
            {
                //Permission Exception
                AppCenterUtils.TrackEvent(
                    "TakephotoLogic.TakePhotoAsync",
                    new System.Collections.Generic.Dictionary<string, string>()
                    {
                        { "PushAsync(new AlertPopup(AppResource.CAMERA_NO_PERMISSION, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                    }
                );
                // A PermissionException shows the no-permission message instead.
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.CAMERA_NO_PERMISSION, Constants.BUTTON_TYPE_CLOSE, null), false);
                AppCenterUtils.TrackEvent(
                    "TakephotoLogic.TakePhotoAsync",
                    new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } }
                );
            }
            catch (Exception ex)
            {
                // Any other exception, including a failed read inside Base64Convert, is only
                // written to the console; the caller still gets null and sees no popup.
                Console.WriteLine("CapturePhotoAsync THREW: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Follows the same shape as TakePhotoAsync but picks from the gallery. The pick options
        /// set only quality and size, with no directory or album saving.
        /// </summary>
        public async Task<PhotoModel> SelectPhotoAsync()
        {
            try
            {
                await Plugin.Media.CrossMedia.Current.Initialize();

                // With no gallery support, the user sees NO_GALLERY_AVAILABLE and the method
                // returns null before any picker opens.
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    AppCenterUtils.TrackEvent(
                        "TakephotoLogic.SelectPhotoAsync",
                        new System.Collections.Generic.Dictionary<string, string>()
                        {
                            { "PushAsync(new AlertPopup(AppResource.NO_GALLERY_AVAILABLE, Constants.BUTTON_TYPE_CLOSE, null), false)", "before" }
                        }
                    );
                    await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.NO_GALLERY_AVAILABLE, Constants.BUTTON_TYPE_CLOSE, null), false);
                    AppCenterUtils.TrackEvent(
                        "TakephotoLogic.SelectPhotoAsync",
                        new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } }
                    );
                    return null;
                }

                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(
                    new Plugin.Media.Abstractions.PickMediaOptions { CompressionQuality = 99, PhotoSize = PhotoSize.Full }
                );

                // A cancelled pick returns null without any popup.
                if (file == null)
                    return null;

                // Packages the result the same way as TakePhotoAsync; an empty path falls through
                // to the final null.
                if (!String.IsNullOrEmpty(file.Path))
                {
                    PhotoModel photo = new PhotoModel
                    {
                        base64string = Base64Convert(file.Path),
                        ImagePath = file.Path
                    };
                    return photo;
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException fnsEx)
            {
                //Feature Not Supported

                AppCenterUtils.TrackEvent("TakephotoLogic.SelectPhotoAsync", new System.Collections.Generic.Dictionary<string, string>() { { "PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false), false)", "before" } });
                // This catch also shows the no-camera message, even though this path picks from
                // the gallery.
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.CAMERA_NO_CAMERA_F, Constants.BUTTON_TYPE_CLOSE, null), false);
                AppCenterUtils.TrackEvent("TakephotoLogic.SelectPhotoAsync", new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } });
            }
            catch (Xamarin.Essentials.PermissionException pEx)
            {
                //Permission Exception
                await PopupNavigation.Instance?.PushAsync(new AlertPopup(AppResource.CAMERA_NO_PERMISSION, Constants.BUTTON_TYPE_CLOSE, null), false);
                // In this branch only the event after the push is tracked.
                AppCenterUtils.TrackEvent("TakephotoLogic.SelectPhotoAsync", new System.Collections.Generic.Dictionary<string, string>() { { "PopupNavigation?.PopupStack?.Count", PopupNavigation.Instance?.PopupStack?.Count.ToString() } });
            }
            catch (Exception ex)
            {
                // Other exceptions are logged to the console only, and the method ends with null.
                Console.WriteLine("CapturePhotoAsync THREW: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Encodes the file's full contents as base64. File.ReadAllBytes throws for a missing or
        /// unreadable path, and when this method is called directly that exception reaches the
        /// caller.
        /// </summary>
        public string Base64Convert(string PathOfPhoto)
        {
            return Convert.ToBase64String(System.IO.File.ReadAllBytes(PathOfPhoto));
        }


        /// <summary>
        /// The static field is initialized before SharedInstance can read it, so its position after
        /// the methods does not matter.
        /// </summary>
        private static readonly TakephotoLogic _singleton = new TakephotoLogic();
    }
}
