/*
 * Backs the vehicle form with an AddVehicleItemPageVM that the page creates itself and binds as
 * its context. Each handler reacts to a field losing focus, a combo box selection changing or the
 * amount text changing by clearing that field's invalid flag on the view model. A validation error
 * shown for a field therefore disappears as soon as the user interacts with that field again.
 */
using Acr.UserDialogs;
using SollaRia.Utils;
using SollaRia.ViewModels.ServiceMove;
using System;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.ServiceMove
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVehicleItemPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and shared with the XAML bindings; every handler below reads
        /// and writes its invalid flags.
        /// </summary>
        private AddVehicleItemPageVM ViewModel { get; }
        public INavigation topNavigation;

        /// <summary>
        /// InitializeComponent runs before the view model exists, so bindings resolve only once
        /// BindingContext is assigned; any exception from these steps is logged rather than
        /// rethrown, leaving the page constructed.
        /// </summary>
        public AddVehicleItemPage()
        {
            try
            {
                InitializeComponent();
                ViewModel = new AddVehicleItemPageVM();
                BindingContext = ViewModel;
            }
            catch (Exception ex)
            {
                LogManager.Log.LogError(ex);
            }
        }

        private void OnMakeVehicleUnfocused(object sender, FocusEventArgs e)
        {
            // Checking first means the flag is written only when it is currently true; the same
            // pattern repeats in every handler below.
            if (ViewModel.IsMakeVehicleInvalid)
                ViewModel.IsMakeVehicleInvalid = false;
        }

        private void OnModelVehicleUnfocused(object sender, FocusEventArgs e)
        {
            if (ViewModel.IsModelVehicleInvalid)
                ViewModel.IsModelVehicleInvalid = false;
        }

        private void OnYearVehicleUnfocused(object sender, FocusEventArgs e)
        {
            if (ViewModel.IsYearVehicleInvalid)
                ViewModel.IsYearVehicleInvalid = false;
        }

        private void OnRegVehicleUnfocused(object sender, FocusEventArgs e)
        {
            if (ViewModel.IsRegVehicleInvalid)
                ViewModel.IsRegVehicleInvalid = false;
        }

        /// <summary>
        /// The type combo box clears its flag on both selection change and focus loss, so either
        /// action dismisses the error.
        /// </summary>
        private void OnTypeVehicleSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (ViewModel.IsTypeVehicleInvalid)
                ViewModel.IsTypeVehicleInvalid = false;
        }

        private void OnTypeVehicleUnfocused(object sender, FocusEventArgs e)
        {
            if (ViewModel.IsTypeVehicleInvalid)
                ViewModel.IsTypeVehicleInvalid = false;
        }

        private void OnEnergySelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (ViewModel.IsEnergyInvalid)
                ViewModel.IsEnergyInvalid = false;
        }

        private void OnEnergyUnfocused(object sender, FocusEventArgs e)
        {
            if (ViewModel.IsEnergyInvalid)
                ViewModel.IsEnergyInvalid = false;
        }

        /// <summary>
        /// Fires on each text change, so the amount error clears as soon as the user types, before
        /// focus leaves the field.
        /// </summary>
        private void AmountChanged(object sender, System.EventArgs e)
        {
            if (ViewModel.Is_AmountInvalid)
                ViewModel.Is_AmountInvalid = false;
        }

        private void OnAmtUnfocused(object sender, FocusEventArgs e)
        {
            if (ViewModel.Is_AmountInvalid)
                ViewModel.Is_AmountInvalid = false;
        }
    }
}
