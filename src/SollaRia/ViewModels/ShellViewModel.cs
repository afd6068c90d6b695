/*
 * Keeps the shell's badge text in step with messages that DashboardViewModel sends through
 * MessagingCenter: "ChangeText" sets it and "RemoveBadge" clears it.
 */
using SollaRia.Views;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class ShellViewModel : BaseViewModel
    {
        string _badgeText = string.Empty;

        public ShellViewModel() 
        {
            MessagingCenter.Subscribe<DashboardViewModel>(this, "RemoveBadge", RemoveBadge);
            MessagingCenter.Subscribe<DashboardViewModel, string>(this, "ChangeText", (sender, arg) =>
            {
                ChangeText(arg);
            });
        }

        public string BadgeText
        {
            get => _badgeText;
            set
            {
                _badgeText = value;
                OnPropertyChanged();
            }
        }

        void ChangeText(string counter)
        {
            // A null or empty counter is ignored, so the badge keeps its last text; clearing goes
            // only through RemoveBadge.
            if(!string.IsNullOrEmpty(counter))
            {
                BadgeText = counter;
            }
        }

        void RemoveBadge(DashboardViewModel page)
        {
            BadgeText = string.Empty;
            OnPropertyChanged("BadgeText");
        }
    }
}
