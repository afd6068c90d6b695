// Stand-in for Rg.Plugins.Popup's PopupPage: a content page shown over the current screen by PopupNavigation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

// The real library's extension methods live here; the app imports the namespace and calls none of them.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
    }
}
