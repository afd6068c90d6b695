/*
 * Sets up the intro page: it hides the navigation bar, builds its view model with the page's
 * navigation, dialog, popup and API services, and binds to that model. Tapping login pushes the
 * login page. Tapping the language picker opens a language popup, and analytics events are tracked
 * around that step. Each tap handler keeps a flag set while its push is awaited, so repeated taps
 * are ignored until the push completes. The flag icon is refreshed from the stored language
 * setting every time the page appears.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SollaRia.Helpers;
using SollaRia.Utils;
using PanCardView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SollaRia.Services;
using SollaRia.Services.RequestProvider;
using SollaRia.ViewModels;

namespace SollaRia.Views
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class IntroCarousel : ContentPage
   {
      IntroCarouselViewModel viewModel;

      public IntroCarousel()
      {
         InitializeComponent();

         NavigationPage.SetHasNavigationBar(this, false);
         viewModel = new IntroCarouselViewModel(Navigation, Acr.UserDialogs.UserDialogs.Instance, Rg.Plugins.Popup.Services.PopupNavigation.Instance, new ApiService(new RequestProvider()));
         BindingContext = viewModel;
      }

      protected override void OnAppearing()
      {
         base.OnAppearing();

         // Runs on every appearance, so the icon is refreshed when the user comes back to this
         // page.
         LoadSelectedLanguageIcon();
      }

      /// <summary>
      /// True while the login push is in progress, even though the name suggests the opposite; taps
      /// that arrive meanwhile return early.
      /// </summary>
      bool canOpenLogin;
      async void OpenLogin(object sender, EventArgs e)
      {
         AppCenterUtils.TrackEvent(nameof(IntroCarousel) + "." + "OpenLogin");

         if (canOpenLogin)
         {
            return;
         }
         canOpenLogin = true;

         await Navigation.PushAsync(new LoginPage(), false);

         canOpenLogin = false;
      }

      bool canOpenLangugePopup;
      async void ChooseLanguageTapped(object sender, EventArgs e)
      {
         if (canOpenLangugePopup)
         {
            return;
         }
         canOpenLangugePopup = true;

         AppCenterUtils.TrackEvent(nameof(IntroCarousel) + "." + "ChooseLanguageTapped", new Dictionary<string, string> { { "PushAsync(new ChooseLanguagePopup(), false)", "before" } });
         await Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PushAsync(new Popups.ChooseLanguagePopup(), false);
         // Logs the popup stack count after the push; the value is null if the popup service or
         // its stack is null.
         AppCenterUtils.TrackEvent(nameof(IntroCarousel) + "." + "ChooseLanguageTapped", new Dictionary<string, string> { { "PopupNavigation?.PopupStack?.Count", Rg.Plugins.Popup.Services.PopupNavigation.Instance?.PopupStack?.Count.ToString() } });

         canOpenLangugePopup = false;
      }

      public void LoadSelectedLanguageIcon()
      {
         // Choose language icon
         if (!string.IsNullOrEmpty(Settings.Language))
         {
            // A language code not listed here leaves the current icon unchanged.
            switch (Settings.Language)
            {
               case "en-GB":
                  this.IconFlag.Source = "england_flag.png";
                  break;
               case "fr-FR":
                  this.IconFlag.Source = "france_flag.png";
                  break;
               case "es-ES":
                  this.IconFlag.Source = "spain_flag.png";
                  break;
               case "de-DE":
                  this.IconFlag.Source = "germany_flag.png";
                  break;
            }
         }
      }
   }
}
