/*
 * Forwards focus-loss and combo-box selection events from the trip accommodation form to handlers
 * of the same name on the bound NewTripViewModel, passing the original sender and event arguments.
 * Each handler casts BindingContext directly, so a null context or one of another type throws when
 * the event fires.
 */
namespace SollaRia.Views.NewTripViews
{
    using SollaRia.ViewModels.ServiceTravel.NewTripViews;
    using Syncfusion.XForms.ComboBox;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTripAccomodation : ContentView
    {
        public NewTripAccomodation()
        {
            // Loads the XAML layout compiled by the XamlCompilation attribute.
            InitializeComponent();
        }

        private void OnPA_CH_CODE_HOTELUnfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            ((NewTripViewModel)this.BindingContext).OnPA_CH_CODE_HOTELUnfocused(sender, e);
        }

        private void OnTRA_CH_HOTEL_VILLEUnfocused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            ((NewTripViewModel)this.BindingContext).OnTRA_CH_HOTEL_VILLEUnfocused(sender, e);
        }

        private void OnTRA_DT_HOTELUnfocused(object sender, Xamarin.Forms.FocusEventArgs e) {
            ((NewTripViewModel)this.BindingContext).OnTRA_DT_HOTELUnfocused(sender, e);
        }

        /// <summary>
        /// Takes Syncfusion's SelectionChangedEventArgs rather than the Xamarin one, matching the
        /// Syncfusion combo box event.
        /// </summary>
        private void OnPA_CH_CODE_HOTELSelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            ((NewTripViewModel)this.BindingContext).OnPA_CH_CODE_HOTELSelectionChanged(sender, e);
        }

    }
}
