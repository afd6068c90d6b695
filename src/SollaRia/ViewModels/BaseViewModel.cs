/*
 * Shared base for view models. It holds navigation, dialog and popup services that callers assign,
 * and it implements property change notification. Derived properties store values through
 * SetProperty, which raises PropertyChanged under the caller's property name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public INavigation Navigation { get; set; }

        public IUserDialogs Dialogs { get; set; }

        public IPopupNavigation PopupNavigation { get; set; }

        bool hasNoMsg = false;
        public bool HasNoMsg
        {
            get { return hasNoMsg; }
            set { SetProperty(ref hasNoMsg, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "")
        {
            // Equal values, by the type's default comparer, return false with no event, so setting
            // the same value twice does not refresh bindings.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
