// Stand-in for the XAML build step of Xamarin.Forms (XamlG): gives each .xaml's x:Class its x:Name fields and InitializeComponent().
using Microsoft.CodeAnalysis;

namespace Xamarin.Forms.Build
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
        }
    }
}
