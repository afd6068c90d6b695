// Stand-in for Syncfusion.SfPdfViewer.XForms: a viewer that holds the PDF document it was given.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer), null);

        // The document shown (a copy of the stream given to LoadDocument).
        public Stream InputFileStream { get => (Stream)GetValue(InputFileStreamProperty); set => SetValue(InputFileStreamProperty, value); }

        public void LoadDocument(Stream stream)
        {
            var document = new MemoryStream();
            stream.CopyTo(document);
            document.Position = 0;
            InputFileStream = document;
        }
    }
}
