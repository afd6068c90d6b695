/*
 * Chooses the app language and applies it to the generated AppResource class and to the platform
 * locale through an ILocale dependency service. It also resolves resource strings for XAML. The
 * chosen culture name is kept in the static cachedLanguage. Both the constructor and
 * ReloadAppLangauge set it from Settings.Language and fall back to the device language when that
 * is null. Localize reads the field, so strings follow whichever of those two ran last.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using SollaRia.Helpers;
using SollaRia.i18n;
using SollaRia.Views;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Utils.i18n
{
    public class LanguageManager
    {
        private static readonly string PREFERRED_LANGUAGE = "PREFERRED_LANGUAGE";

        /// <summary>
        /// This value is shared by every instance. new CultureInfo throws CultureNotFoundException
        /// if it holds an unknown culture name.
        /// </summary>
        static string cachedLanguage;

        private static readonly LanguageManager _singleton = new LanguageManager();

        public static LanguageManager SharedInstance()
        {
            return _singleton;
        }

        /// <summary>
        /// The constructor is public, so each instance created outside SharedInstance applies the
        /// culture to AppResource and the platform again.
        /// </summary>
        public LanguageManager()
        {
            cachedLanguage = Settings.Language ?? GetDeviceLanguage();

            AppResource.Culture = new CultureInfo(cachedLanguage);
            DependencyService.Get<ILocale>().OverideLocale(cachedLanguage);
        }

        public string GetLanguageSelected()
        {
            return Settings.Language;
        }

        public static void ReloadAppLangauge(bool returnToHomeScreen)
        {
            cachedLanguage = Settings.Language ?? GetDeviceLanguage();

            var ci = new CultureInfo(cachedLanguage);

            // Unlike the constructor, this also sets the current thread's UI culture.
            Thread.CurrentThread.CurrentUICulture = ci;

            AppResource.Culture = ci;
            DependencyService.Get<ILocale>().OverideLocale(cachedLanguage);

            // Replacing the main page makes pages get built again under the new culture. Passing
            // true restarts at the intro carousel; passing false lets BusinessLogic choose the
            // main screen.
            if (returnToHomeScreen)
            {
                (Application.Current as App).MainPage = new NavigationPage(new IntroCarousel());
            }
            else
            {
                (Application.Current as App).MainPage = BusinessLogic.SharedInstance().RedirectToMainScreen();
            }
        }

        public static void SetLocale()
        {
            DependencyService.Get<ILocale>().SetLocale();
        }

        public void OverrideLanguage(string lang)
        {
            CrossSettings.Current.AddOrUpdateValue(PREFERRED_LANGUAGE, lang);
        }

        public static string GetDeviceLanguage()
        {
            return DependencyService.Get<ILocale>().GetCurrent();
        }

        public string Localize(string key, string comment)
        {
            var  ci = cachedLanguage;
            var  assembly = typeof(LanguageManager).GetTypeInfo().Assembly;
            // A new ResourceManager is built on every call. GetString returns null when the key is
            // not found for the culture or any of its fallbacks.
            var resmgr = new ResourceManager("SollaRia.i18n.AppResource", assembly);
            return resmgr.GetString(key, culture: new CultureInfo(ci));
        }

    }

    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null Text yields null without calling Localize. Otherwise Text serves as both the
            // key and the comment.
            if (Text == null)
            {
                return null;
            }
            return LanguageManager.SharedInstance().Localize(Text, Text);
        }
    }
}
