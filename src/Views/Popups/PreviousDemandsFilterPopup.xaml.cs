/*
 * Shows a popup page whose XAML controls bind to the view model instance the caller passes in, not
 * to a new one.
 */
using SollaRia.Utils.i18n;
using SollaRia.ViewModels.ServiceTravel;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviousDemandsFilterPopup : PopupPage
    {
        public PreviousDemandsFilterPopup(PreviousDemandsViewModel previousDemandsViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this instance.
            BindingContext = previousDemandsViewModel;
        }
    }
}
