/*
 * Tests for the side menu, the profile page and the change-password page. Each test builds its own
 * AppRun, drives it with text commands such as "tap btnMenu" or "type Surname Lee", and checks two
 * things: the screen text that comes back, and the rows held in run.Api.Store. Anna reads the
 * stored family row so a test can see what a Save really wrote. OpenProfile gives most tests the
 * same starting page. Each run is created with using, so it is disposed when its test ends.
 */
using System;
using System.IO;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Looks up the families row with FAM_N_ID 1001 again at each call, so every assertion
        /// reads the store as it is at that moment.
        /// </summary>
        static System.Text.Json.Nodes.JsonObject Anna(AppRun run) => run.Api.Store.Get("families", "FAM_N_ID", 1001);

        /// <summary>
        /// Logs in, opens the side menu and taps the avatar. It returns the text of the last
        /// screen, which callers expect to begin with "== ProfilePage".
        /// </summary>
        static string OpenProfile(AppRun run)
        {
            run.LogIn();
            return run.Do("tap btnMenu", "tap sfAvatarView");
        }

        [Fact]
        public void SideMenuShowsTheProfileAndJumpsToATab()
        {
            using var run = new AppRun();
            run.LogIn();
            // Do returns the screen text after its commands; a page is named on the first line as
            // "== PageName".
            var screen = run.Do("tap btnMenu");
            Assert.StartsWith("== SideMenuPage", screen);
            Assert.Contains("lblName: Anna Martin", screen);
            Assert.Contains("lblCompanyName: Globex Corporation", screen);
            Assert.Contains("lblCoordinatorName: Sophie Durand", screen);
            Assert.Contains("Label: Documents", screen);

            // A tab label in the menu moves straight to that tab; the "*" marks the selected tab.
            screen = run.Do("tap Schedule");
            Assert.StartsWith("== SchedulePage", screen);
            Assert.Contains("*Schedule", screen);
        }

        [Fact]
        public void CallTheCoordinator()
        {
            using var run = new AppRun();
            run.LogIn();
            Assert.StartsWith("opened PhoneDialer: +33 1 40 20 30 40", run.Do("tap btnMenu", "tap framePhone"));
        }

        [Fact]
        public void MailTheCoordinator()
        {
            using var run = new AppRun();
            run.LogIn();
            Assert.StartsWith("opened Email: sophie.durand@zenvivan.example", run.Do("tap btnMenu", "tap frameMail"));
        }

        [Fact]
        public void CoordinatorWithoutPhoneHasNoPhoneButton()
        {
            using var run = new AppRun();
            // The coordinator row is blanked before login so the side menu is built from the
            // changed row.
            run.Api.Store.Get("coordinators", "PERSO_N_ID", 501)["PERSO_CH_TEL1"] = "";
            run.LogIn();
            run.Do("tap btnMenu");
            // A tap on an element that is not there comes back as text starting with "!", so the
            // missing button is checked without failing the run.
            Assert.StartsWith("! nothing called framePhone", run.Phone.Do("tap framePhone"));
            Assert.StartsWith("opened Email: sophie.durand@zenvivan.example", run.Do("tap frameMail"));
        }

        [Fact]
        public void EditTheProfileAndTheMenuShowsTheNewName()
        {
            using var run = new AppRun();
            var screen = OpenProfile(run);
            Assert.StartsWith("== ProfilePage", screen);
            Assert.Contains("Entry: [+33 6 12 34 56 78]", screen);

            // The commands run in the order given, so all three fields are filled before Save.
            screen = run.Do("type Surname Martin-Lee", "type Phone +44 7700 900123", "type Email anna.lee@example.com", "tap Save");
            Assert.Contains("Your changes have been saved.", screen);
            Assert.Equal("Martin-Lee", Anna(run).S("FAM_CH_LASTNAME"));
            Assert.Equal("+44 7700 900123", Anna(run).S("FAM_CH_TEL"));
            Assert.Equal("anna.lee@example.com", Anna(run).S("FAM_CH_EMAIL"));

            // The name in the menu shows the saved surname, so the menu reads the updated profile
            // after the save.
            screen = run.Do("tap stackLayoutClose", "tap btnBack");
            Assert.StartsWith("== SideMenuPage", screen);
            Assert.Contains("lblName: Anna Martin-Lee", screen);
        }

        [Fact]
        public void ProfileRefusesEmptyFieldsAndABadEmail()
        {
            using var run = new AppRun();
            OpenProfile(run);
            // A command ending in a space types an empty value, which clears First and Phone.
            var screen = run.Do("type First ", "type Phone ", "type Email anna@bad", "tap Save");
            Assert.Contains("SfTextInputLayout: First name ! Required", screen);
            Assert.Contains("SfTextInputLayout: Phone number ! Required", screen);
            Assert.Contains("SfTextInputLayout: Email ! Invalid email address", screen);
            // Once "\r" is stripped, the Surname label is followed directly by a newline, which
            // shows the untouched field carries no " ! " error.
            Assert.Contains("SfTextInputLayout: Surname\n", screen.Replace("\r", ""));
            // An empty email is reported as Required, not as Invalid.
            Assert.Contains("SfTextInputLayout: Email ! Required", run.Do("type Email ", "tap Save"));
            Assert.StartsWith("== ProfilePage", run.Screen);
            // A refused Save leaves the stored first name and email as they were.
            Assert.Equal("Anna", Anna(run).S("FAM_CH_FIRSTNAME"));
            Assert.Equal("anna.martin@example.com", Anna(run).S("FAM_CH_EMAIL"));
        }

        [Fact]
        public void ChangePasswordAndTheNextLoginNeedsTheNewOne()
        {
            using var run = new AppRun();
            OpenProfile(run);
            Assert.StartsWith("== ChangePasswordPage", run.Do("tap Change password"));
            var screen = run.Do("type Current " + AppRun.AnnaPwd, "type New Settled4!", "tap Save");
            Assert.Contains("Your changes have been saved.", screen);
            Assert.StartsWith("== ProfilePage", run.Do("tap stackLayoutClose"));
            Assert.Equal("Settled4!", Anna(run).S("_Pwd"));

            // The same account on a phone with nothing saved.
            File.Delete(Environment.GetEnvironmentVariable("SOLLARIA_SETTINGS_FILE"));
            run.Restart();
            // LogIn types the old password, so the server refuses it.
            Assert.Contains("Wrong email or password.", run.LogIn());
            // Only the password is typed again, so the email LogIn entered must still be in its
            // field.
            Assert.StartsWith("== DashboardPage", run.Do("tap stackLayoutClose", "type Password Settled4!", "tap Log in"));
        }

        [Fact]
        public void ChangePasswordRefusesShortSameEmptyAndWrongPasswords()
        {
            using var run = new AppRun();
            OpenProfile(run);
            run.Do("tap Change password");
            // "abc" has 3 characters, below the minimum of 6.
            var screen = run.Do("type Current " + AppRun.AnnaPwd, "type New abc", "tap Save");
            Assert.Contains("The new password must be at least 6 characters long.", screen);
            // After the alert closes, the field itself keeps an error mark.
            Assert.Contains("New password ! Invalid password", run.Do("tap stackLayoutClose"));

            Assert.Contains("The new password must differ from the current one.", run.Do("type New " + AppRun.AnnaPwd, "tap Save"));
            screen = run.Do("tap stackLayoutClose", "type Current ", "type New ", "tap Save");
            Assert.Contains("Current password ! Required", screen);
            Assert.Contains("New password ! Required", screen);

            // A wrong current password with an acceptable new one is refused, and the stored
            // password stays the same.
            Assert.Contains("Access denied.", run.Do("type Current nope12", "type New Settled4!", "tap Save"));
            Assert.Equal(AppRun.AnnaPwd, Anna(run).S("_Pwd"));
        }

        [Fact]
        public void LeavingTheProfileWithUnsavedChangesAsksFirst()
        {
            using var run = new AppRun();
            OpenProfile(run);
            // One edited field is enough for the back button to ask before leaving.
            var screen = run.Do("type First Annabel", "tap btnBack");
            Assert.StartsWith("== popup ConfirmationPopup", screen);
            Assert.Contains("Leave this page? Unsaved changes will be lost.", screen);

            screen = run.Do("tap No");
            Assert.StartsWith("== ProfilePage", screen);
            // No keeps the page and the typed value.
            Assert.Contains("Entry: [Annabel]", screen);

            // Yes discards the edit: the menu and the store both keep the old first name.
            screen = run.Do("tap btnBack", "tap Yes");
            Assert.StartsWith("== SideMenuPage", screen);
            Assert.Contains("lblName: Anna Martin", screen);
            Assert.Equal("Anna", Anna(run).S("FAM_CH_FIRSTNAME"));
        }

        [Fact]
        public void ProfileLeavesWithoutAskingWhenNothingChangedAndAsksBeforeChangePassword()
        {
            using var run = new AppRun();
            OpenProfile(run);
            // With nothing changed, back leaves at once.
            Assert.StartsWith("== SideMenuPage", run.Do("tap btnBack"));

            // From the menu, the avatar opens the profile again; an edit followed by Change
            // password also asks first.
            run.Do("tap sfAvatarView", "type Surname Lee", "tap Change password");
            Assert.StartsWith("== popup ConfirmationPopup", run.Screen);
            Assert.StartsWith("== ChangePasswordPage", run.Do("tap Yes"));
        }
    }
}
