/*
 * Shows a PDF downloaded from a URL on a page without a navigation bar. The constructor stores the
 * URL and starts the download at once. A loading indicator stays up until the stream reaches the
 * viewer. An empty URL or any thrown exception goes to one error path that hides the indicator and
 * shows an alert naming the URL.
 */
namespace SollaRia.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SfPdfViewerPage : ContentPage {
        
        private string _url;
        
        public SfPdfViewerPage(string url) {
            this.InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            this._url = url;
            // This call is not awaited, so the constructor returns while the download is still
            // running.
            this.LoadPDFFromURL();
        }
        
        public async void LoadPDFFromURL() {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(SollaRia.i18n.AppResource.LOADING_MSG);
            try {
                if (!(string.IsNullOrEmpty(this._url))) {
                    System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                    System.Net.Http.HttpResponseMessage httpRespose = await client.GetAsync(this._url);
                    System.IO.Stream documentStream = await httpRespose.Content.ReadAsStreamAsync();
                    this.pdfViewerControl.LoadDocument(documentStream);
                    // The indicator is hidden here only on success; both failure paths hide it in
                    // OnErrorLoadPDF instead.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
                else {
                    this.OnErrorLoadPDF();
                }
            }
            catch (System.Exception) {
                this.OnErrorLoadPDF();
            }
        }
        
        private async void OnErrorLoadPDF() {
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync((SollaRia.i18n.AppResource.COMMON_ERROR_OPENING_LINK + this._url), SollaRia.i18n.AppResource.ERROR, SollaRia.i18n.AppResource.OK);
        }
    }
}
