/*
 * Tests for the service pages: needs assessment, immigration, accommodation, schools and
 * departure. They change rows in the in-memory store before login to shape what the pages show,
 * then drive the app and read screens, widgets and stored answers. SkipNaf goes past the
 * needs-assessment step to reach a service's list. SendNafForm posts the web form with HttpClient
 * in place of the web page and returns the address the server redirects to. That address is then
 * fed back to the web view with "go nafWB".
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using FFImageLoading.Forms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class ServicePagesTests
    {
        // The needs assessment of the service is skipped, as a user who has no time for it does.
        static string SkipNaf(AppRun run, string tile, bool logIn = true)
        {
            // logIn is false after Restart, where the session from the earlier login is kept.
            if (logIn) run.LogIn();
            return run.Do("tap " + tile, "tap Needs assessment", "tap Skip", "tap Yes");
        }

        /// <summary>
        /// Reads the address shown by the web view named nafWB; the casts expect a WebView holding
        /// a UrlWebViewSource.
        /// </summary>
        static string WebUrl(AppRun run) => ((UrlWebViewSource)((WebView)run.Phone.Find("nafWB")).Source).Url;

        /// <summary>
        /// Lists the Source text of each visible CachedImage on the current page, using "" when a
        /// source is null; tests match the entries by how the file name ends.
        /// </summary>
        static List<string> Pictures(AppRun run) =>
            Host.Phone.Visible(run.Phone.CurrentPage).OfType<CachedImage>().Select(i => i.Source?.ToString() ?? "").ToList();

        // What the web form page does when the user fills it in and sends it: the server answers with the page to go to.
        static string SendNafForm(AppRun run, string formUrl, Dictionary<long, string> answersByQuestion)
        {
            // The instance id is the last path segment before any query. For example,
            // ".../naf/9001?x=1" splits to "9001?x=1" and then to "9001".
            var miq = long.Parse(formUrl.Split('/').Last().Split('?')[0]);
            var answers = run.Api.Store.Get("nafInstances", "MIQ_N_ID", miq)["answers"].AsArray().OfType<JsonObject>();
            // Builds field names of the form "q" plus the answer's MIQD_N_ID, and only for
            // questions given a value. ToDictionary throws if two answers share an MIQD_N_ID.
            var fields = answers.Where(a => answersByQuestion.ContainsKey(a.N("QUE_N_ID")))
                .ToDictionary(a => "q" + a.N("MIQD_N_ID"), a => answersByQuestion[a.N("QUE_N_ID")]);
            // Redirects are turned off so the Location header can be read instead of followed.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var response = http.PostAsync(formUrl, new FormUrlEncodedContent(fields)).Result;
            // The Location is made absolute by prepending BaseUrl, which ends in "/", after
            // trimming leading slashes: "/x?movenext=true" becomes BaseUrl + "x?movenext=true". A
            // response with no Location header throws here.
            return run.Api.BaseUrl + response.Headers.Location.OriginalString.TrimStart('/');
        }

        [Fact]
        public void NeedsAssessmentFormOfTheChosenOrderThenTheList()
        {
            using var run = new AppRun();
            // Order 8001 is cloned as order 8009 with its own title, so the order picker has two
            // entries; the first is shown by default.
            var second = run.Api.Store.Get("nafCdc", "Idcdc", 8001).DeepClone().AsObject();
            second["Idcdc"] = 8009L;
            second["CDC_CH_COMMANDE"] = "Accommodation needs – temporary flat";
            run.Api.Store.Add("nafCdc", second);
            run.LogIn();
            var screen = run.Do("tap Accommodation");
            Assert.StartsWith("== NAFInfoPage", screen);
            Assert.Contains("SfComboBox: Accommodation needs – London", screen);

            // Index 1 selects the clone, and the form that opens must belong to that order.
            screen = run.Do("pick SfComboBox 1", "tap Needs assessment");
            Assert.True(screen.StartsWith("== NAFWebViewPage"), screen);
            var url = WebUrl(run);
            Assert.StartsWith(run.Api.BaseUrl + "naf/", url);
            // The form page is fetched directly, and its title proves which order it was built
            // for.
            Assert.Contains("<title>Accommodation needs – temporary flat</title>", new HttpClient().GetStringAsync(url).Result);

            // Answers questions 8111, 8112 and 8115; any other question in the instance is not
            // sent.
            var next = SendNafForm(run, url, new Dictionary<long, string> { [8111] = "2", [8112] = "3", [8115] = "2027-01-15" });
            Assert.Contains("movenext=true", next);
            // Sending the web view to the redirect address is what moves the app on to the list.
            screen = run.Do("go nafWB " + next);
            Assert.StartsWith("== AccommodationListPage", screen);
            var answers = run.Api.Store.Get("nafInstances", "Idcdc", 8009)["answers"].AsArray().OfType<JsonObject>();
            // The value posted for question 8112 is stored on the answers of the cloned order
            // 8009.
            Assert.Equal("3", answers.Single(a => a.N("QUE_N_ID") == 8112).S("MIQD_CH_VALEUR"));
        }

        [Fact]
        public void NeedsAssessmentSkipAsksFirstAndAnAnsweredFormGoesStraightToTheList()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap School search", "tap Needs assessment", "tap Skip");
            // Skip asks first; No stays on the form, and Yes opens the list.
            Assert.StartsWith("== popup NConfirmationPopup", screen);
            Assert.Contains("Skip the needs assessment?", screen);
            Assert.StartsWith("== NAFWebViewPage", run.Do("tap No"));
            Assert.StartsWith("== SchoolListPage", run.Do("tap Skip", "tap Yes"));

            // The form sent once: the server gives no address any more and the list opens at once.
            Assert.StartsWith("== NAFWebViewPage", run.Do("back"));
            SendNafForm(run, WebUrl(run), new Dictionary<long, string> { [8121] = "3" });
            screen = run.Do("back", "tap Needs assessment");
            Assert.StartsWith("== SchoolListPage", screen);
        }

        [Fact]
        public void ImmigrationShowsDatedStepsMediaAndChecklist()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Immigration");
            Assert.StartsWith("== ImmigrationListPage", screen);
            Assert.DoesNotContain("No data found", screen);
            // Stripping "\r" lets the check hold whatever the line endings; the date, the visa and
            // the step label must come in this order.
            Assert.Contains("Label: 25 Nov\n  Label: Skilled Worker visa\n  Label: Application filed", screen.Replace("\r", ""));

            screen = run.Do("tap Media");
            Assert.Contains("Label: Welcome to London", screen);
            Assert.Contains("Label: A short guide to your first weeks.", screen);

            screen = run.Do("tap Checklist");
            Assert.Contains("Label: Passport copy", screen);
            Assert.Contains("Label: Employment contract", screen);
            Assert.Contains("All pages with a stamp or a visa, in colour.", run.Do("tap Info"));
        }

        [Fact]
        public void ImmigrationWithoutStepsShowsTheNoDataLabel()
        {
            using var run = new AppRun();
            // With step 4005 removed, the list shows its no-data label instead of the step.
            run.Api.Store.Remove("steps", s => s.N("DPR_N_ID") == 4005);
            run.LogIn();
            var screen = run.Do("tap Immigration");
            Assert.StartsWith("== ImmigrationListPage", screen);
            Assert.Contains("Label: No data found", screen);
            Assert.DoesNotContain("Application filed", screen);
        }

        [Fact]
        public void ProposedAndScheduledAccommodations()
        {
            using var run = new AppRun();
            // A proposed property with no visit date yet.
            var undated = (JsonObject)run.Api.Store.Get("properties", "MVL_N_ID", 6001).DeepClone();
            // The clone gets a new id and address, and its visit date is removed.
            undated["MVL_N_ID"] = 6004;
            undated["MVL_CH_ADRESSE1"] = "3 Ladbroke Grove";
            undated.Remove("MVL_DT_DATE");
            run.Api.Store.Add("properties", undated);
            var screen = SkipNaf(run, "Accommodation");
            Assert.StartsWith("== AccommodationListPage", screen);
            Assert.DoesNotContain("No data found", screen);

            // Item 1 of the selector shows the proposed properties, including the undated clone
            // but not the Canonbury one.
            screen = run.Do("pick ServicesListSelection 1");
            Assert.Contains("Label: 14 Elgin Crescent", screen);
            Assert.Contains("Label: 7 Kelmscott Road", screen);
            Assert.Contains("Label: 3 Ladbroke Grove", screen);
            Assert.DoesNotContain("Canonbury", screen);

            // The scheduled tab lists visits with date, time and address in that order, and item 1
            // of ServicesListV is chosen before reading.
            screen = run.Do("tap Scheduled", "pick ServicesListV 1").Replace("\r", "");
            Assert.Contains("Label: 17 Dec\n  Label: 14:00\n  Label: Address\n  Label: 22 Canonbury Park North", screen);
            Assert.Contains("Label: 15 Dec\n  Label: 11:00", screen);
            Assert.Contains("Label: 5100 GBP\n  Label: Get directions\n  Label: More info\n  Label: 09:30", screen);
        }

        [Fact]
        public void DirectionsOpenTheMapAtTheProperty()
        {
            using var run = new AppRun();
            var flat = run.Api.Store.Get("properties", "MVL_N_ID", 6002);
            // Only property 6002 loses its coordinates. The first "Get directions" still opens
            // another property's map, and "#2" picks the second button of that name.
            flat.Remove("MVL_N_LATITUDE");
            flat.Remove("MVL_N_LONGITUDE");
            SkipNaf(run, "Accommodation");
            Assert.Contains("opened Map: 51.5468,-0.0921", run.Do("tap Scheduled", "tap Get directions"));
            // Without coordinates the map opens at 0,0: the code checks nothing.
            Assert.Contains("opened Map: 0,0", run.Do("tap Get directions#2"));
        }

        [Fact]
        public void AccommodationDetailsWithItsMedia()
        {
            using var run = new AppRun();
            SkipNaf(run, "Accommodation");
            // "#3" picks the third "More info", which here is the 14 Elgin Crescent property 6001.
            var screen = run.Do("tap Scheduled", "tap More info#3");
            Assert.StartsWith("== AccommodationDetailsPage", screen);
            Assert.Contains("Label lblTitle: 14 Elgin Crescent", screen);
            Assert.Contains(Pictures(run), p => p.EndsWith("files/flat-6001-living.png"));

            screen = run.Do("tap Media");
            Assert.Contains("Label: Living room", screen);
            Assert.Contains("Label: Virtual tour", screen);
            // Item 2 of the media list is the tour file, and it opens in the browser.
            Assert.Contains("opened Browser: " + run.Api.BaseUrl + "files/flat-6001-tour.pdf", run.Do("pick SfListView 2"));
            Assert.Contains("opened Map: 51.5146,-0.2049", run.Do("tap Overview", "tap Get directions"));
        }

        [Fact]
        public void RankAndCommentAreStoredAndTheSameRankSendsNothing()
        {
            using var run = new AppRun();
            SkipNaf(run, "Accommodation");
            var screen = run.Do("tap Scheduled", "tap More info#3", "tap More info");
            Assert.StartsWith("== AccommodationFullDetailsPage", screen);
            // Rank choices are the strings "1" to "3", so index 1 selects "2".
            Assert.Equal(new[] { "1", "2", "3" }, ((SfComboBox)run.Phone.Find("SfComboBox")).DataSource.Cast<string>());

            // The rank and the comment are stored without any Save tap.
            run.Do("pick SfComboBox 1", "type Editor Close to the tube, good light.");
            var flat = run.Api.Store.Get("properties", "MVL_N_ID", 6001);
            Assert.Equal(2, flat.N("MVL_N_CLASSEMENT_FAMILLE"));
            Assert.Equal("Close to the tube, good light.", flat.S("MVL_CH_COMMENTAIRES_FAMILLE_MOBILE"));

            run.Restart();
            SkipNaf(run, "Accommodation", false);
            // The list is read here, before the server comment changes on the next line.
            run.Do("tap Scheduled", "tap More info#3");
            // Changed on the server since the list was read: a call from the page would write the old comment back.
            flat["MVL_CH_COMMENTAIRES_FAMILLE_MOBILE"] = "Seen by the coordinator";
            screen = run.Do("tap More info");
            Assert.Contains("SfComboBox: 2", screen);
            Assert.Contains("Editor: [Close to the tube, good light.]", screen);
            // Index 1 is rank 2 again, the same as stored, so nothing is sent and the server's
            // newer comment survives.
            run.Do("pick SfComboBox 1");
            Assert.Equal("Seen by the coordinator", run.Api.Store.Get("properties", "MVL_N_ID", 6001).S("MVL_CH_COMMENTAIRES_FAMILLE_MOBILE"));
        }

        [Fact]
        public void SchoolVisitsAndChecklist()
        {
            using var run = new AppRun();
            var screen = SkipNaf(run, "School search").Replace("\r", "");
            Assert.StartsWith("== SchoolListPage", screen);
            // After "\r" is stripped, the first school visit shows date, time and school name in
            // sequence.
            Assert.Contains("Label: 16 Dec\n  Label: 10:00\n  Label: Lycée Français Charles de Gaulle", screen);
            Assert.Contains("Label: More info\n  Label: 14:30\n  Label: International School of London", screen);
            // "#2" picks the second school's directions.
            Assert.Contains("opened Map: 51.5053,-0.2807", run.Do("tap Get directions#2"));
            Assert.Contains("Label: School reports", run.Do("tap Checklist"));
        }

        [Fact]
        public void SchoolDetailsPhotosWebsiteAndDirections()
        {
            using var run = new AppRun();
            SkipNaf(run, "School search");
            var screen = run.Do("tap More info");
            Assert.StartsWith("== SchoolDetailsPage", screen);
            Assert.Contains("Label: French curriculum school in South Kensington.", screen);
            var site = run.Api.BaseUrl + "files/lycee-charles-de-gaulle.pdf";
            // The website is opened by tapping its link text.
            Assert.Contains("opened Browser: " + site, run.Do("tap " + site));
            Assert.Contains("opened Map: 51.4951,-0.1746", run.Do("tap Get directions"));

            run.Do("tap Media");
            Assert.Contains(Pictures(run), p => p.EndsWith("files/school-6501-front.png"));
            Assert.Contains(Pictures(run), p => p.EndsWith("files/school-6501-yard.png"));
        }

        [Fact]
        public void DepartureInfoLeadsToTheDepartureListAndItsServiceFilter()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Departure");
            Assert.StartsWith("== DepartureInfoPage", screen);
            // The departure info page greets the user as Susan.
            Assert.Contains("Welcome Susan,", screen);
            Assert.StartsWith("== DepartureAssessmentPage", run.Do("tap Needs assessment"));
            // Next on the assessment page opens the list, whose default view omits Travel.
            screen = run.Do("tap Next");
            Assert.StartsWith("== DepartureListPage", screen);
            Assert.Contains("Bank Account", screen);
            Assert.DoesNotContain("Label: Travel", screen);

            // Travel appears only among the filter choices; choosing Bank keeps Bank Account and
            // still leaves Travel out.
            Assert.Contains("Label: Travel", run.Do("tap Filter"));
            screen = run.Do("tap Bank");
            Assert.DoesNotContain("Label: Travel", screen);
            Assert.Contains("Bank Account", screen);
        }
    }
}
