/*
 * Code-behind for a Xamarin.Forms ViewCell whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageChatOutgoingVoiceTemplate : ViewCell
    {
        public MessageChatOutgoingVoiceTemplate()
        {
            // Builds the XAML-declared child views; without this call the cell would show nothing.
            InitializeComponent();
        }
    }
}
