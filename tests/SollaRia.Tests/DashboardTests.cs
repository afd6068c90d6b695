using System;
using System.Linq;
using SollaRia.Helpers;
using SollaRia.Models;
using SollaRia.ViewModels;
using SollaRia.Views;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class DashboardTests
    {
        // Taps a dashboard tile, notes the page that opened, and goes back to the dashboard.
        static string OpenService(AppRun run, string tile)
        {
            // Do fails the test at once if the tap gives a refused screen (one starting with "!
            // ").
            run.Do("tap " + tile);
            // The page type is read right after the tap, before any other command can navigate
            // away.
            var page = run.Phone.CurrentPage.GetType().Name;
            // Going back must land on the dashboard, so each OpenService call starts from the same
            // screen and the calls can be chained.
            Assert.StartsWith("== DashboardPage", run.Do("back"));
            return page;
        }

        [Fact]
        public void DashboardShowsTheCurrentFileItsServicesAndTheNewMessages()
        {
            using var run = new AppRun();
            var screen = run.LogIn();
            Assert.StartsWith("== DashboardPage", screen);
            Assert.Contains("Label: 05/10/2026", screen);
            Assert.Contains("Label: United Kingdom", screen);
            Assert.Contains("Label: London", screen);
            // Removing "\r" keeps the check independent of line endings; it needs the Immigration
            // label to be directly followed by its progress label (66.7%).
            Assert.Contains("Label: Immigration\n  Label: 66.7%", screen.Replace("\r", ""));
            Assert.Contains("Label: Expenses", screen);
            Assert.DoesNotContain("Singapore", screen);
            Assert.Contains("Messages (2)", screen);
            // Logging in alone must already have stored the current file's destination currency in
            // Settings.
            Assert.Equal("GBP", Settings.DestinationCurrency);
        }

        [Fact]
        public void SwitchingFileShowsItsServicesAndLaterCallsUseIt()
        {
            using var run = new AppRun();
            run.LogIn();
            // "tap down" must show the second file's date (01/12/2026) before that file is picked.
            var screen = run.Do("tap down");
            Assert.Contains("Label: 01/12/2026", screen);
            screen = run.Do("tap Singapore");
            Assert.Contains("Label: Work permit", screen);
            Assert.DoesNotContain("Label: Move", screen);
            Assert.DoesNotContain("05/10/2026", screen);
            // Picking Singapore must switch both the stored file id (2002) and the currency (SGD).
            Assert.Equal(2002, Settings.FamsNId);
            Assert.Equal("SGD", Settings.DestinationCurrency);

            // The schedule is opened after the switch, so its Singapore-only events show that
            // later API calls use the new file id and not the first file.
            screen = run.Do("tap Schedule");
            Assert.Contains("Employment Pass application", screen);
            Assert.DoesNotContain("Pre-move survey", screen);
        }

        [Fact]
        public void EachServiceTileOpensItsPage()
        {
            using var run = new AppRun();
            run.LogIn();
            Assert.Equal("MovesListPage", OpenService(run, "Move"));
            Assert.Equal("NAFInfoPage", OpenService(run, "Accommodation"));
            Assert.Equal("TravelPage", OpenService(run, "Travel"));
            Assert.Equal("ImmigrationListPage", OpenService(run, "Immigration"));
            Assert.Equal("DepartureInfoPage", OpenService(run, "Departure"));
            Assert.Equal("ExpensesPage", OpenService(run, "Expenses"));

            // A file whose accommodation has no need assessment: straight to its list.
            run.Do("tap down", "tap Singapore");
            // The same Accommodation tile opens a different page here, because this file has no
            // need assessment.
            Assert.Equal("AccommodationListPage", OpenService(run, "Accommodation"));
        }

        [Fact]
        public void TheHiddenToDosOpenTheirPageWhenTheCommandRuns()
        {
            using var run = new AppRun();
            var screen = run.LogIn();
            Assert.DoesNotContain("See all", screen);
            // "See all" is not on screen, so no tap can reach it; the view model's command is
            // executed directly inside Phone.Run instead.
            run.Phone.Run(() => ((DashboardViewModel)run.Phone.CurrentPage.BindingContext).OnTapToDosSeeAllCommand.Execute(null));
            Assert.IsType<ToDosPage>(run.Phone.CurrentPage);
        }

        [Fact]
        public void AnswerTheQualityQuestionnaire()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Quality survey");
            Assert.StartsWith("== QQInfoPage", screen);
            // With two surveys, the info page lists them in a combo box instead of opening one
            // directly.
            Assert.Contains("SfComboBox: Quality survey – Move", screen);

            // The answered one is read-only.
            screen = run.Do("pick SfComboBox 1", "tap SfButton");
            // Index 1 is the survey that was already answered; its page shows the stored comment
            // and has no Save button.
            Assert.StartsWith("== QualityQuestionnairePage", screen);
            Assert.Contains("Editor: [Very helpful consultant.]", screen);
            Assert.DoesNotContain("Save", screen);

            // Index 0 is the unanswered survey; Save then Yes with nothing filled in must name the
            // first required question.
            run.Do("back", "pick SfComboBox 0", "tap SfButton");
            screen = run.Do("tap Save", "tap Yes");
            Assert.Contains("bodyMsg: Please enter a value for: Were the movers on time?", screen);
            // Answering only the first question and saving again moves the error on to the next
            // required question.
            run.Do("tap CLOSE", "tap OK", "tap SfRadioButton#2", "tap Save", "tap Yes");
            Assert.Contains("Please enter a value for: Care taken with your belongings", run.Screen);
            // After the failed saves the stored questionnaire 8101 must still be open, so a
            // refused save must not close it.
            var cdc = run.Api.Store.Get("qqCdc", "Idcdc", 8101);
            Assert.False(cdc.B("IsClosed"));

            run.Do("tap CLOSE", "tap OK", "tap SfRadioButton#4", "type CustomEntry Call the day before", "type Editor Thanks to the team");
            screen = run.Do("tap Save", "tap Yes");
            Assert.Contains("bodyMsg: Thank you, your answers have been saved.", screen);
            // The stored answers are read in question order; both radio taps are expected to store
            // the value 2, and the free-text answer is stored as typed.
            var answers = cdc["qualityBlocs"][0]["LISTEQUESTION"].AsArray().Select(q => q["MIQD_N_VALEUR"].ToString()).ToArray();
            Assert.Equal(new[] { "2", "2", "Call the day before" }, answers);
            Assert.Equal("Thanks to the team", cdc.S("MIQ_CH_COMMENTAIRES"));
            // A successful save closes the questionnaire on the server.
            Assert.True(cdc.B("IsClosed"));

            screen = run.Do("tap CLOSE");
            // Once the dialog is closed, the page is read-only and still shows the saved text
            // answer.
            Assert.DoesNotContain("Save", screen);
            Assert.Contains("CustomEntry: [Call the day before]", screen);
        }

        [Fact]
        public void OneQualityQuestionnaireOpensDirectly()
        {
            using var run = new AppRun();
            run.LogIn(AppRun.Bruno, AppRun.BrunoPwd);
            var screen = run.Do("tap Quality survey");
            // Bruno has a single questionnaire, so the tile skips QQInfoPage and opens it straight
            // away.
            Assert.StartsWith("== QualityQuestionnairePage", screen);
            Assert.Contains("Was the NIE appointment well prepared?", screen);
        }

        [Fact]
        public void ScheduleOfAllServicesAndOfOne()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Schedule");
            Assert.StartsWith("== SchedulePage", screen);
            Assert.Contains("Label: Pre-move survey", screen);
            Assert.Contains("Label: 7 Kelmscott Road", screen);
            Assert.Contains("Label: Lycée Français Charles de Gaulle", screen);

            // The service filter keeps only Accommodation events; the address must show for both
            // views.
            screen = run.Do("tap Accommodation");
            Assert.Contains("Label: House-hunting day", screen);
            Assert.Contains("Label: 7 Kelmscott Road", screen);
            Assert.DoesNotContain("Pre-move survey", screen);
            Assert.DoesNotContain("No data found", screen);

            screen = run.Do("tap Travel");
            // Travel has no scheduled events, so the empty-list label appears and the previous
            // filter's items are gone.
            Assert.Contains("Label: No data found", screen);
            Assert.DoesNotContain("House-hunting day", screen);
        }

        [Fact]
        public void DocumentsListFilterHelpOpenAndUpload()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Documents");
            Assert.StartsWith("== DocsPage", screen);
            Assert.Contains("Label: School reports", screen);

            screen = run.Do("tap Immigration");
            Assert.Contains("Label: Passport photo", screen);
            Assert.DoesNotContain("School reports", screen);

            // "Info#2" is the second Info button; its tip and the document error each open a popup
            // that must be closed with CLOSE.
            screen = run.Do("tap Info#2");
            Assert.Contains("title: Tip", screen);
            Assert.Contains("bodyMsg: Signed by both parties.", screen);
            screen = run.Do("tap CLOSE", "tap Error_doc");
            Assert.Contains("title: Document error", screen);
            Assert.Contains("bodyMsg: The signature page is missing, please upload the full contract.", screen);

            screen = run.Do("tap CLOSE", "tap Eye");
            Assert.StartsWith("== SfPdfViewerPage", screen);
            Assert.Contains("SfPdfViewer pdfViewerControl: PDF, 1 page(s): passport-copy", screen);

            // The bytes begin with the PNG signature, and the file is written into the run's
            // temporary folder so the "photo" command can hand it to the picker.
            var photo = run.Photo("passport-photo.png", 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4);
            screen = run.Do("back", "tap Upload");
            Assert.StartsWith("== popup SelectFileWithPdfPopup", screen);
            screen = run.Do("photo " + photo, "tap Take a photo");
            Assert.Contains("bodyMsg: Your document has been uploaded.", screen);
            var line = run.Api.Store.Get("checklist", "LTD_N_ID", 5003);
            var stored = line.S("DOC_CH_FICHIER");
            Assert.Equal("pending", line.S("DCK_CH_STATUT"));
            // The stored path has the form "files/<name>", and Store.Blobs is keyed by that name,
            // so stripping the prefix finds the exact bytes sent.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 }, run.Api.Store.Blobs[stored.Substring("files/".Length)].Data);

            // The reloaded list shows it; a picture opens in the browser.
            screen = run.Do("tap CLOSE", "tap Eye#3");
            Assert.Contains("opened Browser: http://127.0.0.1:", screen);
            Assert.Contains(stored, screen);
        }

        [Fact]
        public void MessagesListFilterAndSend()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Messages");
            Assert.StartsWith("== MessagesListPage", screen);
            Assert.Contains("Label: Thank you, that works for us.", screen);
            Assert.Contains("Label: Hello Anna," + Environment.NewLine + "    I have scheduled three visits", screen);
            Assert.Contains("Label: The packing team will arrive at 8:00 on 12 January.", screen);

            screen = run.Do("tap Immigration");
            Assert.Contains("Label: Your employment contract was refused: the signature page is missing.", screen);
            Assert.DoesNotContain("packing team", screen);

            // The message count is taken before sending, to prove that a refused send adds
            // nothing.
            var count = run.Api.Store.Rows("communications").Count;
            screen = run.Do("tap New message", "type Editor Could we move the appointment?", "tap send");
            Assert.StartsWith("== MessageNewPage", screen);
            Assert.Contains("SfTextInputLayout: Service ! Required", screen);
            Assert.Equal(count, run.Api.Store.Rows("communications").Count);

            screen = run.Do("type Editor Could we move the appointment?\\nThe 16th suits us.", "pick SfComboBox 4", "tap send");
            Assert.StartsWith("== MessagesListPage", screen);
            Assert.Contains("Label: Could we move the appointment?" + Environment.NewLine + "    The 16th suits us.", screen);
            var sent = run.Api.Store.Rows("communications").Last();
            // Picking combo index 4 must send service id 4005.
            Assert.Equal(4005, sent.N("IdService"));
            Assert.Equal("Could we move the appointment?<br>The 16th suits us.", sent.S("CCO_CH_TEXT"));
        }

        [Fact]
        public void TheMockMessageThreadShowsWhenPushed()
        {
            using var run = new AppRun();
            run.LogIn();
            run.Do("tap Messages");
            // The page is pushed with a FlyoutPageItem whose Status is "Thread". The screen must
            // then show the page's built-in thread content rather than data from the API.
            run.Phone.Run(() => run.Phone.CurrentPage.Navigation.PushAsync(new MessageDetailsPage(new FlyoutPageItem { Status = "Thread" })));
            Assert.IsType<MessageDetailsPage>(run.Phone.CurrentPage);
            Assert.Contains("2eme auteur", run.Screen);
        }
    }
}
