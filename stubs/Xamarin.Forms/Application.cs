// Stand-in for Xamarin.Forms: Application (MainPage, lifecycle) and Forms.Init's main-thread capture used by Device.
using System;

namespace Xamarin.Forms
{
    public class Application : Element
    {
        static Application current;
        Page mainPage;
        ResourceDictionary resources;

        public Application() => Current = this;

        public static Application Current
        {
            get => current;
            set => current = value;
        }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (mainPage == value) return;
                var old = mainPage;
                if (old != null)
                {
                    old.SendDisappearing();
                    RemoveLogicalChild(old);
                }
                mainPage = value;
                AddLogicalChild(value);
                OnPropertyChanged();
                // The screen shows the new page once the current piece of main-thread work is done, as the platform would.
                Device.BeginInvokeOnMainThread(() => { if (mainPage == value) value.SendAppearing(); });
            }
        }

        public ResourceDictionary Resources
        {
            get => resources ?? (resources = new ResourceDictionary());
            set => resources = value;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() => OnStart();
    }
}
