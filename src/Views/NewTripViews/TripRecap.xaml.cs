/*
 * Builds a template for passenger rows in the trip recap, rendering each bound item as one label
 * that reads first name, last name, then travel class. The factory lambda creates a fresh label
 * and spans whenever the template is instantiated, and each span binds against the item's
 * BindingContext.
 */
#pragma warning disable XFO0001 // Ajouter des balises x:DataType qui sont requises pour la compilation en tant que XAML lié
using System;
using SollaRia.Models;
using SollaRia.Helpers;
using SollaRia.Utils.i18n;
using SollaRia.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using Xamarin.Essentials;
using SollaRia.ViewModels.ServiceTravel;
using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace SollaRia.Views.NewTripViews
{
    public partial class TripRecap : ContentView
    {
        /// <summary>
        /// Static and stateless, so every call returns a new, independent template.
        /// </summary>
        private static DataTemplate CreatePassengerTemplate()
        {
            return new DataTemplate(() =>
            {
                // WordWrap with MaxLines 2 keeps long names to at most two lines, aligned to the
                // bottom.
                var label = new Label
                {
                    FontFamily = "RobotoRegular",
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    LineBreakMode = LineBreakMode.WordWrap,
                    MaxLines = 2,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.End,
                    FontSize = 14.0,
                    TextColor = new Color(0.10196078568696976, 0.10196078568696976, 0.10196078568696976, 1d),
                    Opacity = 0.87
                };

                var text = new FormattedString();

                var firstName = new Span();
                firstName.SetBinding(Span.TextProperty, "FAM_CH_PRENOM");
                text.Spans.Add(firstName);

                // The separator spans are literal, so " " and " - " still appear when a bound name
                // is empty.
                text.Spans.Add(new Span { Text = " " });

                var lastName = new Span();
                lastName.SetBinding(Span.TextProperty, "FAM_CH_NOM");
                text.Spans.Add(lastName);

                text.Spans.Add(new Span { Text = " - " });

                var travelClass = new Span();
                // The path goes through selectedClassIn to its Value, so a null selectedClassIn
                // leaves this span blank.
                travelClass.SetBinding(Span.TextProperty, "selectedClassIn.Value");
                text.Spans.Add(travelClass);

                // FormattedText is used because each part is bound separately on its own span.
                label.FormattedText = text;
                return label;
            });
        }
    }
}
