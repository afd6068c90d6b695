// Stand-in for Syncfusion.Core.XForms (namespace Syncfusion.XForms.Themes): the theme resources of the Syncfusion controls.
using Xamarin.Forms;

namespace Syncfusion.XForms.Themes
{
    public class SyncfusionThemeDictionary : ResourceDictionary { }
}
