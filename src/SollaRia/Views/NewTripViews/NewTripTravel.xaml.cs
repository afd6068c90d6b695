/*
 * Code-behind for a trip-entry view that forwards events to its view model. Each handler casts
 * BindingContext to NewTripViewModel and calls the view-model method of the same name, passing the
 * original sender and event arguments, so all field logic lives in the view model. Focus-lost
 * handlers for the code, city, airport, date and time fields discard any exception. Syncfusion
 * combo-box selection handlers instead hand the exception to Utils.Utils.HandleError. The view
 * holds no state of its own; everything it does depends on BindingContext being set to a
 * NewTripViewModel before the user interacts with it.
 */
using SollaRia.Utils;
using SollaRia.ViewModels.ServiceTravel.NewTripViews;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace SollaRia.Views.NewTripViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTripTravel : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the controls from the compiled XAML; without it the view is
        /// empty and no control can raise the events handled below.
        /// </summary>
        public NewTripTravel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs when the departure country code field loses focus; every Unfocused handler in this
        /// class follows the same forward-and-discard shape.
        /// </summary>
        void OnPA_CH_CODE_DEPARTUnfocused(object sender, FocusEventArgs e)
        {
            // A null BindingContext makes the call throw NullReferenceException, and a
            // BindingContext of another type makes the cast throw InvalidCastException; both are
            // caught here, so the focus event simply has no effect.
            try
            {
                ((NewTripViewModel)BindingContext).OnPA_CH_CODE_DEPARTUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }
        void OnTRA_CH_DEPART_VILLEUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_CH_DEPART_VILLEUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }
        void OnTRA_CH_DEPART_AEROPORTUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_CH_DEPART_AEROPORTUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }
        void OnPA_CH_CODE_DESTINATIONUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnPA_CH_CODE_DESTINATIONUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }
        void OnTRA_CH_DESTINATION_VILLEUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_CH_DESTINATION_VILLEUnfocused(sender, e);

            }
            catch (System.Exception)
            {
            }
        }
        void OnTRA_CH_DESTINATION_AEROPORTUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_CH_DESTINATION_AEROPORTUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Forwards loss of focus on the departure date; any date handling happens in the view
        /// model, not in this view.
        /// </summary>
        void OnTRA_DT_DEPARTUnfocused(object sender, FocusEventArgs e)
        {
            try
            {

                ((NewTripViewModel)BindingContext).OnTRA_DT_DEPARTUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }


        void OnTRA_CH_HORAIRE_DEPARTUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_CH_HORAIRE_DEPARTUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Return date counterpart of the departure date handler; the view does not check the
        /// return date against the departure date.
        /// </summary>
        void OnTRA_DT_RETOURUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_DT_RETOURUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }
        void OnTRA_CH_HORAIRE_RETOURUnfocused(object sender, FocusEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnTRA_CH_HORAIRE_RETOURUnfocused(sender, e);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Selection handlers differ from the Unfocused ones only in what they do with a failure:
        /// the exception is passed on instead of being dropped. SelectionChangedEventArgs here is
        /// the Syncfusion ComboBox type, aliased in the using directives, not the Xamarin.Forms
        /// class of the same name.
        /// </summary>
        void OnDepartureCountrySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnDepartureCountrySelectionChanged(sender, e);
            }
            catch (System.Exception ex)
            {
                // The caught exception, including a cast failure from a missing or wrong
                // BindingContext, goes to the shared error helper.
                Utils.Utils.HandleError(ex);
            }
        }

        void OnDestinationCountrySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnDestinationCountrySelectionChanged(sender, e);
            }
            catch (System.Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Runs when a departure airport is picked; the view model receives the combo box as sender
        /// and reads the choice from it or from the event arguments.
        /// </summary>
        void OnDepartureAirportSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnDepartureAirportSelectionChanged(sender, e);
            }
            catch (System.Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        void OnDestinationAirportSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnDestinationAirportSelectionChanged(sender, e);
            }
            catch (System.Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Departure time picked from a combo box, as opposed to the departure time field that
        /// loses focus handled above.
        /// </summary>
        void OnDepartureTimeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnDepartureTimeSelectionChanged(sender, e);
            }
            catch (System.Exception ex)
            {
                Utils.Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// Return time counterpart of the departure time selection handler.
        /// </summary>
        void OnSelectedReturnTimeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ((NewTripViewModel)BindingContext).OnSelectedReturnTimeSelectionChanged(sender, e);
            }
            catch (System.Exception ex)
            {
                // Same error path as the other selection handlers, so a failure here is reported
                // rather than silently ignored.
                Utils.Utils.HandleError(ex);
            }

        }
    }
}
