/*
 * Drives the expense screens through AppRun text commands and checks two things: the rendered
 * screen text that run.Do returns, and the rows left in run.Api.Store. Each test builds its own
 * AppRun, logs in, and then taps, types and picks; the helpers at the top read claims, expenses
 * and bank rows back from the store. Bank accounts decide where the expenses tile leads. A claim
 * is stored once it has a title and the user either taps Add an expense or Submit later. Expenses
 * need an amount, a receipt photo, a currency and a sub-category. Tests that need a clean start
 * open a second AppRun rather than undoing the first one's changes.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class ExpenseTests
    {
        // Anna's draft claim "December visits" (one restaurant expense) and her other claims.
        const long DecemberVisits = 15002;

        /// <summary>
        /// Looks a claim up by its EXR_N_ID key; after a claim is deleted the tests expect this to
        /// return null.
        /// </summary>
        static JsonObject Claim(AppRun run, long id) => run.Api.Store.Get("claims", "EXR_N_ID", id);

        /// <summary>
        /// All expense rows whose EXR_N_ID points at the given claim, turned into an array so that
        /// Single, Empty and Length work on it.
        /// </summary>
        static JsonObject[] Expenses(AppRun run, long claim) => run.Api.Store.Rows("expenses", "EXR_N_ID", claim).ToArray();

        /// <summary>
        /// Bank rows of one family, leaving out any row whose FRI_CH_ACTIF reads exactly "False",
        /// so inactive rows do not count in the totals the tests assert.
        /// </summary>
        static JsonObject[] Banks(AppRun run, long family) => run.Api.Store.Rows("banks", "FAM_N_ID", family).Where(b => b.S("FRI_CH_ACTIF") != "False").ToArray();

        // From the dashboard's expenses tile to the follow-up list (claims newest first: December visits, House-hunting, Pre-move).
        static string FollowUp(AppRun run)
        {
            // Logs in with the default account, the one that already has bank details and the
            // three claims listed above.
            run.LogIn();
            return run.Do("tap Expenses", "tap Follow-up");
        }

        // A receipt photo on the phone, given to the camera or the gallery by the next "photo" command.
        static string Receipt(AppRun run) => run.Photo("receipt.jpg", 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9);

        // The sub-category field shows half a second after the expense page opens; the user waits for it.
        static string WaitFor(AppRun run, string text)
        {
            // Polls the screen every 50 ms and stops after 3000 ms, so about sixty checks at most.
            // On timeout it still returns the screen, and the picks that follow then fail on the
            // missing field instead of this helper failing.
            var clock = Stopwatch.StartNew();
            while (!run.Screen.Contains(text) && clock.ElapsedMilliseconds < 3000) Thread.Sleep(50);
            return run.Screen;
        }

        [Fact]
        public void TheBankGate()
        {
            using (var run = new AppRun())
            {
                // This account has no bank account, so the expenses tile opens the bank
                // information page instead of the expenses page.
                run.LogIn(AppRun.Bruno, AppRun.BrunoPwd);
                var screen = run.Do("tap Expenses");
                Assert.StartsWith("== BankInfoPage", screen);
                Assert.Contains("No bank account yet.", screen);
            }
            using (var run = new AppRun())
            {
                // A fresh AppRun with the default account, which has bank details, so the same
                // tile opens the expenses page.
                run.LogIn();
                var screen = run.Do("tap Expenses");
                Assert.StartsWith("== ExpensesPage", screen);
                Assert.Contains("New expense report", screen);
                Assert.Contains("Bank details", screen);
            }
        }

        [Fact]
        public void ListViewAddEditAndDeleteBankAccounts()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Expenses", "tap Bank details");
            Assert.StartsWith("== BankAccountsListPage", screen);
            Assert.Contains("Main account", screen);
            Assert.Contains("UK account", screen);
            Assert.Contains("Default account", screen);

            screen = run.Do("tap UK account");
            Assert.StartsWith("== BankAccountDetailsPage", screen);
            // The details page shows the stored SWIFT code in brackets and has no Save, so viewing
            // an account is read-only.
            Assert.Contains("[NWBKGB2L]", screen);
            Assert.DoesNotContain("Save", screen);

            // The currency is chosen by index 3 and the default box is left unticked; the store
            // checks below show these as CHF and "False".
            screen = run.Do("back", "tap Add bank account", "type name Savings", "type holder Anna Martin", "type IBAN FR76 1111 2222 3333 4444 5555 666",
                "type SWIFT BNPAFRPP", "pick SfComboBox 3", "tap Save");
            Assert.StartsWith("== BankAccountsListPage", screen);
            Assert.Contains("Savings", screen);
            var savings = Banks(run, 1001).Single(b => b.S("FRI_CH_NOM") == "Savings");
            Assert.Equal("CHF", savings.S("DEV_CH_DEVISE"));
            Assert.Equal("False", savings.S("FRI_CH_DEFAUT"));

            // The second pencil edits the row with FRI_N_ID 14002, the one listed as UK account.
            screen = run.Do("tap pencil#2", "type name UK current", "tap Save");
            Assert.Contains("UK current", screen);
            Assert.Equal("UK current", run.Api.Store.Get("banks", "FRI_N_ID", 14002).S("FRI_CH_NOM"));

            // The third pencil belongs to the new Savings account, which is not the default, so
            // Delete asks for confirmation instead of refusing.
            screen = run.Do("tap pencil#3", "tap Delete");
            Assert.Contains("Delete this bank account?", screen);
            screen = run.Do("tap Yes");
            Assert.StartsWith("== BankAccountsListPage", screen);
            Assert.DoesNotContain("Savings", screen);
            // Two active accounts remain for family 1001 after the deletion.
            Assert.Equal(2, Banks(run, 1001).Length);
        }

        [Fact]
        public void BankAccountRules_RequiredFieldsDefaultAccountAndTheLastOne()
        {
            using var run = new AppRun();
            run.LogIn(AppRun.Bruno, AppRun.BrunoPwd);
            // Saving an empty form marks all five fields as required and writes nothing for family
            // 1002.
            var screen = run.Do("tap Expenses", "tap Add bank account", "tap Save");
            foreach (var field in new[] { "Account name", "Account holder", "IBAN / account number", "SWIFT / BIC", "Currency" })
                Assert.Contains(field + " ! Required", screen);
            Assert.Empty(Banks(run, 1002));

            // Ticking SfCheckBox makes the new account the default. Delete on a default account
            // shows a refusal message instead of a confirmation.
            screen = run.Do("type name Zurich current", "type holder Bruno Keller", "type IBAN CH93 0076 2011 6238 5295 7", "type SWIFT UBSWCHZH",
                "pick SfComboBox 3", "tap SfCheckBox", "tap Save", "tap pencil", "tap Delete");
            Assert.Contains("The default bank account cannot be deleted.", screen);

            // Unticking the box and saving again lets the same account be deleted. With no account
            // left, the app lands on the bank information page again.
            screen = run.Do("tap Close", "tap SfCheckBox", "tap Save", "tap pencil", "tap Delete", "tap Yes");
            Assert.StartsWith("== BankInfoPage", screen);
            Assert.Empty(Banks(run, 1002));
        }

        [Fact]
        public void EditAClaimAndMakeANewOne()
        {
            using var run = new AppRun();
            var screen = FollowUp(run);
            // The first eye opens the newest claim, December visits.
            screen = run.Do("tap eye");
            Assert.Contains("Entry: [December visits]", screen);
            // Picking index 1 in the second combo box stores bank 14002 on the claim, which keeps
            // its one expense.
            screen = run.Do("type Title December visits in London", "pick SfComboBox#2 1", "tap Submit later");
            Assert.StartsWith("== FollowUpPage", screen);
            Assert.Contains("December visits in London", screen);
            Assert.Equal("December visits in London", Claim(run, DecemberVisits).S("EXR_CH_TITRE"));
            Assert.Equal(14002, Claim(run, DecemberVisits).N("FRI_N_ID"));
            Assert.Single(Expenses(run, DecemberVisits));

            // A new report without a title is refused at Submit later; the claim count staying at
            // three shows nothing was stored.
            screen = run.Do("back", "tap New expense report", "tap Add an expense", "tap Submit later");
            Assert.Contains("Title ! Required", screen);
            Assert.Equal(3, run.Api.Store.Rows("claims").Count);

            // With a title, Submit later saves. Index 2 in the first combo box is stored as
            // CCH_N_ID 3, and the bank and FAMS ids are filled without being picked here.
            screen = run.Do("type Title Flat viewing in London", "pick SfComboBox 2", "tap Submit later");
            Assert.StartsWith("== FollowUpPage", screen);
            Assert.Contains("Flat viewing in London", screen);
            var claim = run.Api.Store.Rows("claims").Single(c => c.S("EXR_CH_TITRE") == "Flat viewing in London");
            Assert.Equal(3, claim.N("CCH_N_ID"));
            Assert.Equal(14001, claim.N("FRI_N_ID"));
            Assert.Equal(2001, claim.N("FAMS_N_ID"));
        }

        [Fact]
        public void AddViewAndEditAnExpenseWithAReceipt()
        {
            using var run = new AppRun();
            run.LogIn();
            // The photo is registered before the taps so that the camera step below has a file to
            // return.
            var photo = Receipt(run);
            var screen = run.Do("tap Expenses", "tap New expense report", "type Title Flat viewing in London", "tap Add an expense");
            Assert.StartsWith("== ExpenseDetailsPage", screen);
            // Tapping Add an expense has already stored the new claim, so its id can be read
            // before the expense exists.
            var claim = run.Api.Store.Rows("claims").Single(c => c.S("EXR_CH_TITRE") == "Flat viewing in London").N("EXR_N_ID");

            // Without this wait the first pick could land before the sub-category field appears.
            WaitFor(run, "Sub-category");
            // No currency is picked, yet the saved expense shows GBP. Index 1 in the sub-category
            // box is shown as Train and stored as CCHD_N_ID 12.
            screen = run.Do("pick SfComboBox 1", "type Amount 42.50", "type Invoice TR-881", "photo " + photo, "tap Add a photo", "tap Take a photo", "tap Save");
            Assert.StartsWith("== ExpenseClaimPage", screen);
            Assert.Contains("Label lblTitle: Flat viewing in London", screen);
            Assert.Contains("Train", screen);
            Assert.Contains("42.50 GBP", screen);
            var expense = Expenses(run, claim).Single();
            Assert.Equal("TR-881", expense.S("EXP_CH_FACTURE"));
            Assert.Equal(12, expense.N("CCHD_N_ID"));
            // The receipt may land in either blob slot, so both are tried before its bytes are
            // compared with the file on disk.
            var receipt = expense.S("_Blob1") ?? expense.S("_Blob2");
            Assert.Equal(File.ReadAllBytes(photo), run.Api.Store.Blobs[receipt].Data);

            // Tapping the amount opens the expense read-only, with its single photo listed.
            screen = run.Do("tap 42.50 GBP");
            Assert.Contains("Entry: [42.50]", screen);
            Assert.Contains("SfComboBox: Train", screen);
            Assert.DoesNotContain("Save", screen);
            Assert.Single(run.Phone.Find("photosList").LogicalChildren);

            // Editing goes through the option menu; typing 45 is stored as "45.00", and the
            // receipt is kept.
            screen = run.Do("back", "tap option", "tap Edit", "type Amount 45", "tap Save");
            Assert.Contains("45.00 GBP", screen);
            expense = Expenses(run, claim).Single();
            Assert.Equal("45.00", expense.S("EXP_N_MONTANT"));
            Assert.Equal(File.ReadAllBytes(photo), run.Api.Store.Blobs[expense.S("_Blob1") ?? expense.S("_Blob2")].Data);
        }

        [Fact]
        public void ExpenseChecks_AmountPhotoCurrencySubCategoryAndAThirdPhoto()
        {
            using var run = new AppRun();
            var photo = Receipt(run);
            FollowUp(run);
            run.Do("tap eye", "tap Add an expense");
            WaitFor(run, "Sub-category");
            // The checks run in a fixed order: amount, then photo, then currency, then
            // sub-category. Each shows a popup that Close dismisses before the next try.
            Assert.Contains("Please enter a valid amount.", run.Do("tap Save"));
            // "012" is refused just like an empty amount, while "12" passes on to the photo check.
            Assert.Contains("Please enter a valid amount.", run.Do("tap Close", "type Amount 012", "tap Save"));
            Assert.Contains("Please attach at least one photo of the receipt.", run.Do("tap Close", "type Amount 12", "tap Save"));
            // One photo comes from the camera and one from the gallery, each after its own photo
            // command.
            run.Do("tap Close", "photo " + photo, "tap Add a photo", "tap Take a photo", "photo " + photo, "tap Add a photo", "tap Choose a photo");
            // With two photos attached, a third Add a photo is refused.
            Assert.Contains("You can attach up to two photos.", run.Do("tap Add a photo"));
            // Index -1 leaves the currency box empty, which the currency check then reports.
            Assert.Contains("Please select a currency.", run.Do("tap Close", "pick SfComboBox#2 -1", "tap Save"));
            // The currency is picked again so that only the cleared sub-category fails.
            Assert.Contains("Please select a sub-category.", run.Do("tap Close", "pick SfComboBox#2 2", "pick SfComboBox -1", "tap Save"));
            // None of the refused saves added an expense to the claim.
            Assert.Single(Expenses(run, DecemberVisits));
        }

        [Fact]
        public void DeleteAnExpenseFromTheClaimAndFromItsPage()
        {
            // Two runs, so each deletion path starts from the claim's one expense.
            using (var run = new AppRun())
            {
                FollowUp(run);
                // Deleting from the option menu on the claim page shows a confirmation, then a
                // message popup that must be closed.
                var screen = run.Do("tap eye", "tap option", "tap Delete");
                Assert.Contains("Delete this expense?", screen);
                Assert.Contains("The expense has been deleted.", run.Do("tap Yes"));
                screen = run.Do("tap Close");
                Assert.Contains("No expense yet", screen);
                Assert.Empty(Expenses(run, DecemberVisits));
            }
            using (var run = new AppRun())
            {
                FollowUp(run);
                // Deleting from the expense's edit page returns straight to the claim page.
                var screen = run.Do("tap eye", "tap option", "tap Edit", "tap Delete");
                Assert.Contains("Delete this expense?", screen);
                screen = run.Do("tap Yes");
                Assert.StartsWith("== ExpenseClaimPage", screen);
                Assert.Contains("No expense yet", screen);
                Assert.Empty(Expenses(run, DecemberVisits));
            }
        }

        [Fact]
        public void SubmitAClaim()
        {
            using var run = new AppRun();
            run.LogIn();
            // A report with no expense cannot be submitted, and it is not stored either.
            var screen = run.Do("tap Expenses", "tap New expense report", "type Title Empty one", "tap Validate and submit");
            Assert.Contains("Add at least one expense before submitting the report.", screen);
            Assert.Equal(3, run.Api.Store.Rows("claims").Count);

            // Leaving the unsaved report asks for confirmation. The December claim, which has one
            // expense, is then opened and submitted.
            screen = run.Do("tap Close", "tap btnBack", "tap Yes", "tap Follow-up", "tap eye", "tap Validate and submit");
            Assert.Contains("Submit this expense report?", screen);
            screen = run.Do("tap Yes");
            Assert.StartsWith("== FollowUpPage", screen);
            // Submitting fills EXR_DT_ENVOI.
            Assert.NotNull(J.Date(Claim(run, DecemberVisits)["EXR_DT_ENVOI"]));

            // A submitted claim leaves the Draft filter and appears under In progress, where it
            // opens read-only with only Close.
            screen = run.Do("tap Draft");
            Assert.DoesNotContain("December visits", screen);
            screen = run.Do("tap In progress", "tap eye");
            Assert.Contains("Label lblTitle: December visits", screen);
            Assert.Contains("SfButton: Close", screen);
            Assert.DoesNotContain("Add an expense", screen);
            Assert.DoesNotContain("Validate and submit", screen);
        }

        [Fact]
        public void DeleteAClaim()
        {
            using var run = new AppRun();
            run.LogIn();
            // Deleting a report before it is saved still asks for confirmation and leaves the
            // three stored claims unchanged.
            var screen = run.Do("tap Expenses", "tap New expense report", "tap Delete");
            Assert.Contains("Delete this expense report?", screen);
            screen = run.Do("tap Yes");
            Assert.StartsWith("== ExpensesPage", screen);
            Assert.Equal(3, run.Api.Store.Rows("claims").Count);

            // Deleting a stored claim also removes its expenses.
            screen = run.Do("tap Follow-up", "tap eye", "tap Delete", "tap Yes");
            Assert.StartsWith("== FollowUpPage", screen);
            Assert.DoesNotContain("December visits", screen);
            Assert.Null(Claim(run, DecemberVisits));
            Assert.Empty(Expenses(run, DecemberVisits));
        }

        [Fact]
        public void FollowUpByStatus()
        {
            using var run = new AppRun();
            var screen = FollowUp(run);
            Assert.StartsWith("== FollowUpPage", screen);
            // Checks the newest-first order by comparing where each title appears in the screen
            // text.
            Assert.True(screen.IndexOf("December visits") < screen.IndexOf("House-hunting trip")
                && screen.IndexOf("House-hunting trip") < screen.IndexOf("Pre-move survey day"));

            // Each status filter shows only its own claims: Paid shows the pre-move survey, Draft
            // the December claim, and In progress the house-hunting trip.
            screen = run.Do("tap Paid");
            Assert.Contains("Pre-move survey day", screen);
            Assert.DoesNotContain("December visits", screen);
            Assert.DoesNotContain("House-hunting trip", screen);
            screen = run.Do("tap Draft");
            Assert.Contains("December visits", screen);
            Assert.DoesNotContain("Pre-move survey day", screen);
            screen = run.Do("tap In progress");
            Assert.Contains("House-hunting trip", screen);
            Assert.DoesNotContain("December visits", screen);
            screen = run.Do("tap All");
            Assert.Contains("December visits", screen);
            Assert.Contains("Pre-move survey day", screen);

            // eye#2 opens the second claim listed under All.
            screen = run.Do("tap eye#2");
            Assert.Contains("Label lblTitle: House-hunting trip", screen);
            Assert.Contains("245.00 EUR", screen);
        }
    }
}
