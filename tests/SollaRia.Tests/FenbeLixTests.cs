/*
 * Checks a second login path, where the account's login opens the FenbeLix dashboard. On that
 * dashboard a combo box chooses one file, and the side menu, the information page, the move page
 * and the quality surveys all follow that choice. Tests drive the app with AppRun text commands.
 * They check screen text, the static Settings values and rows in the surveys table of
 * run.Api.Store. MenuEntries turns a screen dump into the side menu's label texts so that whole
 * menus can be compared as arrays.
 */
using System.Linq;
using SollaRia.Helpers;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class FenbeLixTests
    {
        [Fact]
        public void FenbeLixDashboardShowsTheFirstFileAndReloadsAnother()
        {
            using var run = new AppRun();
            // Besides opening the FenbeLix dashboard, this login sets Settings.Source and
            // Settings.LoginToken.
            var screen = run.LogIn(AppRun.Carla, AppRun.CarlaPwd);
            Assert.StartsWith("== FenbeLixDashboardPage", screen);
            Assert.Equal("FENBELIX", Settings.Source);
            Assert.Equal(7001, Settings.LoginToken);
            Assert.Contains("SfComboBox: SV-10452", screen);
            Assert.Contains("Calle Mayor 12 3º B 28013 Madrid Spain", screen);
            Assert.Contains("Quality survey - origin", screen);
            Assert.Contains("Quality survey - destination", screen);

            // Choosing the second file swaps the address and drops the survey tiles, and its menu
            // has only the two fixed entries.
            screen = run.Do("pick SfComboBox 1");
            Assert.Contains("SfComboBox: SV-10488", screen);
            Assert.Contains("1 Raffles Place #20-01 048616 Singapore Singapore", screen);
            Assert.DoesNotContain("Madrid", screen);
            Assert.DoesNotContain("Quality survey", screen);
            Assert.Equal(new[] { "Information", "Move" }, MenuEntries(run.Do("tap Menu")));

            // After a restart the dashboard shows the first file again, not the one picked before.
            run.Restart();
            Assert.StartsWith("== FenbeLixDashboardPage", run.Screen);
            Assert.Contains("SfComboBox: SV-10452", run.Screen);
        }

        [Fact]
        public void FenbeLixInfosFromTheSideMenuShowTheFileContacts()
        {
            using var run = new AppRun();
            run.LogIn(AppRun.Carla, AppRun.CarlaPwd);
            // The menu header shows the name but no coordinator label for this file.
            var screen = run.Do("tap Menu");
            Assert.Contains("lblName: Carla Ruiz", screen);
            Assert.DoesNotContain("lblCoordinatorName", screen);
            Assert.Equal(new[] { "Information", "Move", "Quality survey - origin", "Quality survey - destination" }, MenuEntries(screen));
            screen = run.Do("tap Information");
            Assert.StartsWith("== FenbeLixInfosPage", screen);
            Assert.Contains("SV-10452 - Information", screen);
            Assert.Contains("Label: Ruiz", screen);
            Assert.Contains("Label: carla.ruiz+moves@example.com", screen);
            Assert.Contains("Label: +44 7700 900123", screen);
        }

        [Fact]
        public void FenbeLixMoveShowsTheStagesOfTheChosenFile()
        {
            using var run = new AppRun();
            run.LogIn(AppRun.Carla, AppRun.CarlaPwd);
            // The move page follows the file picked on the dashboard.
            run.Do("pick SfComboBox 1");
            var screen = run.Do("tap Move");
            Assert.StartsWith("== FenbeLixMovePage", screen);
            Assert.Contains("SV-10488 - Move", screen);
            Assert.Contains("Label: to be planned", screen);
            Assert.DoesNotContain("Delivery", screen);
        }

        [Fact]
        public void RateTheDepartureServiceWithACommentThenReadOnly()
        {
            using var run = new AppRun();
            run.LogIn(AppRun.Carla, AppRun.CarlaPwd);
            // A rating of 2 asks for a comment.
            var screen = run.Do("tap Quality survey - origin", "pick rating 2");
            Assert.Contains("SfRating rating: 2 stars", screen);
            Assert.Contains("Tell us more about your experience.", screen);
            screen = run.Do("type Editor Boxes arrived late.", "tap Submit");
            Assert.Contains("Thank you, your answers have been sent.", screen);
            // The answer is stored by file number and survey type OS, with the rating kept as
            // text.
            var stored = run.Api.Store.Rows("surveys").Single(q => q.S("FileNumber") == "SV-10452" && q.S("Type") == "OS");
            Assert.Equal("2", stored.S("Rating"));
            Assert.Equal("Boxes arrived late.", stored.S("Comment"));

            Assert.StartsWith("== FenbeLixDashboardPage", run.Do("tap Close"));
            // Reopening the answered survey shows the rating and the comment read-only, with no
            // Submit.
            screen = run.Do("tap Quality survey - origin");
            Assert.Contains("SfRating rating: 2 stars (read-only)", screen);
            Assert.Contains("Editor: [Boxes arrived late.]", screen);
            Assert.DoesNotContain("Submit", screen);
        }

        [Fact]
        public void QualitySurveyRefusesNoRatingAndALowRatingWithoutComment()
        {
            using var run = new AppRun();
            run.LogIn(AppRun.Carla, AppRun.CarlaPwd);
            // Without a rating, Submit opens an alert popup.
            var screen = run.Do("tap Quality survey - origin", "tap Submit");
            Assert.StartsWith("== popup AlertPopup", screen);
            Assert.Contains("Please give a rating.", screen);

            // A rating of 3 without a comment is also refused, and no OS survey row is written.
            screen = run.Do("tap Close", "pick rating 3", "tap Submit");
            Assert.Contains("SfTextInputLayout: Comment ! Required", screen);
            Assert.DoesNotContain(run.Api.Store.Rows("surveys"), q => q.S("Type") == "OS");
        }

        [Fact]
        public void SamplePageIsBuiltButNothingOpensIt()
        {
            using var run = new AppRun();
            Assert.DoesNotContain("Sample", run.LogIn());
            // The page is pushed onto the current page's navigation inside run.Phone.Run, because
            // the screen after login offers no way to it.
            run.Phone.Run(() => run.Phone.CurrentPage.Navigation.PushAsync(new SollaRia.Views.SampleViewPage()));
            Assert.Contains("Sample view page UI here", run.Screen);
        }

        /// <summary>
        /// Keeps every trimmed line that starts with "Label: " and strips those seven characters,
        /// so "  Label: Move" gives "Move"; lines from other controls are skipped.
        /// </summary>
        static string[] MenuEntries(string screen) =>
            screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Label: ")).Select(l => l.Substring(7)).ToArray();
    }
}
