/*
 * Code-behind for a XAML page that forwards each focus-lost and combo-box selection event to the
 * same-named handler on its binding context, cast to NewTripViewModel, passing sender and
 * arguments through unchanged.
 */
using SollaRia.ViewModels.ServiceTravel.NewTripViews;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace SollaRia.Views.NewTripViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTripStepOne
    {
        public NewTripStepOne()
        {
            // Builds the compiled XAML and attaches the handlers below. The binding context must
            // be a NewTripViewModel before any of them fires, or the cast fails.
            InitializeComponent();
        }

        /// <summary>
        /// The cast is redone on every event, so a binding context replaced later is used from the
        /// next event on.
        /// </summary>
        private void OnTitleUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel) BindingContext).OnTitleUnfocused(sender, e);
        }

        private void OnFAM_CH_NOMUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnFAM_CH_NOMUnfocused(sender, e);
        }

        private void OnFAM_CH_PRENOMUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnFAM_CH_PRENOMUnfocused(sender, e);
        }

        private void OnFAM_CH_TELUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnFAM_CH_TELUnfocused(sender, e);
        }

        private void OnFAM_CH_EMAILUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnFAM_CH_EMAILUnfocused(sender, e);
        }

        private void OnTransportModeUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnTransportModeUnfocused(sender, e);
        }

        private void OnTravelReasonUnfocused(object sender, FocusEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnTravelReasonUnfocused(sender, e);
        }

        /// <summary>
        /// SelectionChangedEventArgs is the Syncfusion combo-box type, aliased above so that it
        /// does not clash with the Xamarin.Forms type of the same name.
        /// </summary>
        private void OnTitleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnTitleSelectionChanged(sender, e);
        }

        private void OnTravelReasonChanged(object sender, SelectionChangedEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnTravelReasonChanged(sender, e);
        }

        private void OnTransportModeChanged(object sender, SelectionChangedEventArgs e)
        {
            ((NewTripViewModel)BindingContext).OnTransportModeChanged(sender, e);
        }
    }
}
