/*
 * Tests for starting the app, the intro carousel, language choice, login, forgotten password,
 * logout, version check, connectivity and the push token. Besides the screen text, they check the
 * saved values in Settings and the server's sessions, outbox and deviceTokens rows. Restart starts
 * the app again on the same settings, which is how a kept login or language is verified.
 */
using System.Linq;
using SollaRia.Helpers;
using SollaRia.Host;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class SessionTests
    {
        [Fact]
        public void IntroCarouselLeadsToLogin()
        {
            using var run = new AppRun();
            Assert.StartsWith("== IntroCarousel", run.Screen);
            Assert.Contains("Immigration", run.Screen);
            // Picking position 7 of the carousel shows the Get started button.
            var screen = run.Do("pick CarouselView 7");
            Assert.Contains("Get started", screen);
            Assert.StartsWith("== LoginPage", run.Do("tap Get started"));
        }

        [Fact]
        public void ChosenLanguageChangesTheTextsAndReloadsTheApp()
        {
            using var run = new AppRun();
            Assert.StartsWith("== popup ChooseLanguagePopup", run.Do("tap IconFlag"));
            // Choosing another language asks for confirmation, and Yes reloads the app at the
            // intro in that language.
            Assert.StartsWith("== popup ConfirmationPopup", run.Do("tap Français"));
            var screen = run.Do("tap Yes");
            Assert.StartsWith("== IntroCarousel", screen);
            Assert.Contains("Suivez vos démarches de visa", screen);
            Assert.Equal("fr-FR", Settings.Language);
            // The skip and login texts are now in French.
            Assert.Contains("Se connecter", run.Do("pick CarouselView 1", "tap Passer"));

            run.Restart();
            // After Restart the app stays French, so the French field names and buttons are used
            // to log in.
            run.Do("pick CarouselView 1", "tap Passer", "type E-mail " + AppRun.Anna, "type passe " + AppRun.AnnaPwd, "tap Se connecter");
            // From the menu, "web" opens the language choice; with Deutsch confirmed, a logged-in
            // user comes back to the dashboard in German.
            run.Do("tap btnMenu", "tap web", "tap Deutsch");
            screen = run.Do("tap AcceptBtn");
            Assert.StartsWith("== DashboardPage", screen);
            Assert.Contains("Leistungen", screen);
            Assert.Contains("*Start | Termine | Dokumente", screen);
            Assert.Equal("de-DE", Settings.Language);
        }

        [Fact]
        public void ChoosingTheLanguageInUseAsksNothing()
        {
            using var run = new AppRun();
            run.Do("tap IconFlag", "tap Español", "tap Yes", "tap IconFlag");
            // Choosing the language already in use leaves the popup open, with no confirmation and
            // no change to Settings.Language.
            var screen = run.Do("tap Español");
            Assert.StartsWith("== popup ChooseLanguagePopup", screen);
            Assert.Equal("es-ES", Settings.Language);
        }

        [Fact]
        public void LoginOpensTheDashboardAndIsKeptForTheNextStart()
        {
            using var run = new AppRun();
            var screen = run.LogIn();
            Assert.StartsWith("== DashboardPage", screen);
            Assert.Contains("Paris", screen);
            Assert.Contains("Accommodation", screen);
            // The email is saved, and Restart then goes straight to the dashboard.
            Assert.Equal(AppRun.Anna, Settings.LoginEmail);

            run.Restart();
            Assert.StartsWith("== DashboardPage", run.Screen);
        }

        [Fact]
        public void LoginRefusesEmptyFieldsBadEmailsAndWrongPasswords()
        {
            using var run = new AppRun();
            // Position 1 of the carousel has a SKIP button that leads to login.
            run.Do("pick CarouselView 1", "tap SKIP");
            Assert.Contains("Please enter your email and password.", run.Do("tap Log in"));
            var screen = run.Do("tap stackLayoutClose");
            Assert.Contains("Email ! Required", screen);
            Assert.Contains("Password ! Required", screen);

            // "anna.martin" has no "@", so the email check refuses it before any password check.
            Assert.Contains("Please enter a valid email address.", run.Do("type Email anna.martin", "type Password x", "tap Log in"));
            Assert.Contains("Email ! Invalid email address", run.Do("tap stackLayoutClose"));

            Assert.Contains("Wrong email or password.", run.Do("type Email " + AppRun.Anna, "type Password wrong", "tap Log in"));
            Assert.StartsWith("== LoginPage", run.Do("tap stackLayoutClose"));
            // After the failed attempts no token is saved and the server holds no sessions.
            Assert.Equal(0, Settings.LoginToken);
            Assert.Empty(run.Api.Store.Rows("sessions"));
        }

        [Fact]
        public void ForgottenPasswordMailsANewOneThatLogsIn()
        {
            using var run = new AppRun();
            run.Do("pick CarouselView 1", "tap SKIP", "tap Forgot password?");
            var screen = run.Do("type Email " + AppRun.Anna, "tap Submit");
            Assert.Contains("An email with your new password has been sent.", screen);
            Assert.StartsWith("== LoginPage", run.Do("tap stackLayoutClose"));

            // Exactly one mail is sent, to the account's address.
            var mail = run.Api.Store.Rows("outbox").Single();
            Assert.Equal(AppRun.Anna, mail.S("To"));
            // The new password is taken as the last space-separated word of the mail body.
            var temp = mail.S("Body").Split(' ').Last();
            Assert.StartsWith("== DashboardPage", run.Do("type Email " + AppRun.Anna, "type Password " + temp, "tap Log in"));
        }

        [Fact]
        public void ForgottenPasswordRefusesEmptyBadAndUnknownEmails()
        {
            using var run = new AppRun();
            run.Do("pick CarouselView 1", "tap SKIP", "tap Forgot password?");
            Assert.Contains("Please enter your email address.", run.Do("tap Submit"));
            Assert.Contains("Email ! Required", run.Do("tap stackLayoutClose"));
            // While typing, "anna@" is marked in the field, yet Submit still answers as for an
            // empty email.
            Assert.Contains("Email ! Email required", run.Do("type Email anna@"));
            Assert.Contains("Please enter your email address.", run.Do("tap Submit"));

            // An unknown address gets a generic refusal, and no mail is queued.
            Assert.Contains("This request could not be processed.", run.Do("tap stackLayoutClose", "type Email nobody@example.com", "tap Submit"));
            Assert.Empty(run.Api.Store.Rows("outbox"));
        }

        [Fact]
        public void LogoutClearsTheSessionAndShowsTheIntro()
        {
            using var run = new AppRun();
            run.LogIn();
            Assert.Contains("Do you want to log out?", run.Do("tap btnMenu", "tap logout"));
            Assert.StartsWith("== SideMenuPage", run.Do("tap No"));
            // Logging out clears both the token and the email, so Restart opens the intro.
            Assert.StartsWith("== IntroCarousel", run.Do("tap logout", "tap Yes"));
            Assert.Equal(0, Settings.LoginToken);
            Assert.Null(Settings.LoginEmail);

            run.Restart();
            Assert.StartsWith("== IntroCarousel", run.Screen);
        }

        [Fact]
        public void NewerVersionLeadsToTheStore()
        {
            using var run = new AppRun();
            Assert.StartsWith("== DashboardPage", run.LogIn());

            // The server now reports 1.2.0, and the next start shows the update dialog.
            run.Api.Store.CurrentVersion = "1.2.0";
            run.Restart();
            Assert.StartsWith("== dialog Update available", run.Screen);
            // The store request count is taken before Yes, so the assertion below counts exactly
            // one more request.
            var asked = AppStore.Requests;
            var screen = run.Do("tap Yes");
            Assert.StartsWith("opened store", screen);
            Assert.Contains("== IntroCarousel", screen);
            Assert.Equal(asked + 1, AppStore.Requests);
            // After the store opens, the app shows the intro with the token cleared.
            Assert.Equal(0, Settings.LoginToken);
        }

        [Fact]
        public void OfflineShowsTheNoConnectionPopupUntilBackOnline()
        {
            using var run = new AppRun();
            run.Do("pick CarouselView 1", "tap SKIP", "type Email " + AppRun.Anna, "type Password " + AppRun.AnnaPwd);
            var screen = run.Do("network off");
            Assert.StartsWith("== popup AlertPopup", screen);
            Assert.Contains("No internet connection.", screen);
            // The offline popup has no close button, so it cannot be dismissed while offline.
            Assert.Throws<System.InvalidOperationException>(() => run.Phone.Find("stackLayoutClose"));
            Assert.StartsWith("== LoginPage", run.Do("network on"));

            // "back" dismisses the popup while still offline, so Log in fails with a generic error
            // and creates no session.
            run.Do("network off", "back");
            Assert.Contains("Something went wrong.", run.Do("tap Log in"));
            Assert.Empty(run.Api.Store.Rows("sessions"));
        }

        [Fact]
        public void TokenRefreshWhileLoggedInIsStored()
        {
            using var run = new AppRun();
            run.LogIn();
            // "token" simulates a token refresh; with a user logged in, it is stored under this
            // device's id and family 1001.
            run.Do("token tok-8");
            var token = run.Api.Store.Rows("deviceTokens").Single(t => t.S("DeviceId") == Settings.DeviceId);
            Assert.Equal("tok-8", token.S("Token"));
            Assert.Equal(1001, token.N("IdFam"));
        }

        [Fact]
        public void TokenIsSentAtLoginAndRefreshedOnlyWhenLoggedInAndOnline()
        {
            using var run = new AppRun();
            // A token refreshed before login is not sent then, but it is sent at login.
            run.Do("token tok-early");
            Assert.Empty(run.Api.Store.Rows("deviceTokens"));
            run.LogIn();
            Assert.Equal("tok-early", run.Api.Store.Rows("deviceTokens").Single().S("Token"));

            // A refresh while offline is not stored, and the app stays on the dashboard.
            run.Do("network off", "token tok-offline", "network on");
            Assert.DoesNotContain(run.Api.Store.Rows("deviceTokens"), t => t.S("Token") == "tok-offline");
            Assert.StartsWith("== DashboardPage", run.Screen);
        }
    }
}
