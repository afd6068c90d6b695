/*
 * Drives the travel feature end to end through the AppRun harness: each test logs in, sends tap,
 * pick, type and back commands through run.Do, and checks both the returned screen text and the
 * rows held afterwards by the fake API store. The helpers open the Travel tile, read the items a
 * drop-down offers and fetch a relative row by first name. The tests cover the three tiles, the
 * five-step new-trip wizard and its validation, the list and summary of earlier requests, and
 * adding and editing travellers. The row counts they assert assume each new AppRun starts from the
 * same seed of two travels and two relatives.
 */
using System.Linq;
using System.Text.Json.Nodes;
using SollaRia.Helpers;
using SollaRia.Host;
using SollaRia.Models.Zenvivan.ServiceTravel;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class TravelTests
    {
        /// <summary>
        /// Logs in first, then taps the Travel tile and returns the screen text that run.Do reports
        /// for the page that opens.
        /// </summary>
        static string OpenTravel(AppRun run)
        {
            run.LogIn();
            return run.Do("tap Travel");
        }

        // Step 1 and 2 of a new trip filled: plane, a reason, Anna travelling in economy out and business back.
        static string ToStepThree(AppRun run)
        {
            OpenTravel(run);
            return run.Do("tap New trip", "pick Mode of transport 0", "pick Reason for the trip 1", "tap Next",
                "tap Anna", "pick Class (outward) 0", "pick Class (return) 1", "tap Next");
        }

        // What the drop-down under that caption offers.
        static string[] Offered(AppRun run, string caption)
        {
            // Finds the control by its caption and expects an SfTextInputLayout that wraps an
            // SfComboBox; any other control makes a cast fail.
            var box = (SfComboBox)((Syncfusion.XForms.TextInputLayout.SfTextInputLayout)run.Phone.Find(caption)).InputView;
            // Reads each item's DisplayMemberPath property by reflection, so the result is the
            // shown text in data-source order; an item type lacking that property makes
            // GetProperty return null and the call throw.
            return box.DataSource.Cast<object>().Select(i => (string)i.GetType().GetProperty(box.DisplayMemberPath).GetValue(i)).ToArray();
        }

        /// <summary>
        /// Single fails the test if no relative, or more than one, has that FAM_CH_PRENOM, so added
        /// relatives need distinct first names.
        /// </summary>
        static JsonObject Relative(AppRun run, string firstName) => run.Api.Store.Rows("relatives").Single(r => r.S("FAM_CH_PRENOM") == firstName);

        [Fact]
        public void TheThreeTilesOpenTheirPages()
        {
            using var run = new AppRun();
            var screen = OpenTravel(run);
            Assert.StartsWith("== TravelPage", screen);
            Assert.Contains("Label: New trip", screen);
            Assert.StartsWith("== NewTripPage", run.Do("tap New trip"));
            // Back from each tile page must land on TravelPage again so that the next tile can be
            // tapped.
            Assert.StartsWith("== TravelPage", run.Do("back"));
            Assert.StartsWith("== PreviousDemandsPage", run.Do("tap Previous requests"));
            Assert.StartsWith("== TravelPage", run.Do("back"));
            Assert.StartsWith("== TravellersPage", run.Do("tap Travellers"));
        }

        [Fact]
        public void NewTripInFiveStepsIsStoredAndListed()
        {
            using var run = new AppRun();
            OpenTravel(run);
            var screen = run.Do("tap New trip");
            // Step one opens prefilled from the logged-in profile, with Title Mrs and the stored
            // email.
            Assert.Contains("SfComboBox: Mrs", screen);
            Assert.Contains("Entry: [anna.martin@example.com]", screen);
            Assert.Equal(new[] { "House hunting", "School visits", "Final relocation", "Immigration appointment" }, Offered(run, "Reason for the trip"));

            // Mode index 0 and reason index 1 (School visits) come back in the stored row as
            // "avion" and 2, so the stored reason is one higher than its list index.
            screen = run.Do("pick Mode of transport 0", "pick Reason for the trip 1", "tap Next");
            Assert.Contains("Label: Travellers", screen);
            Assert.Contains("Label: Luc", screen);
            Assert.Contains("Label: Emma", screen);

            // Anna gets Economy out and business back, and the #2 captions drive Emma's second set
            // of class pickers; Luc stays unselected, so he appears nowhere in the saved trip.
            screen = run.Do("tap Anna", "pick Class (outward) 0", "pick Class (return) 1", "tap Emma", "pick Class (outward)#2 0", "pick Class (return)#2 0", "tap Next");
            Assert.Contains("Label: Departure", screen);
            Assert.Contains("France", Offered(run, "Country"));
            // Country 0 is France and Country#2 6 is the United Kingdom, as the stored codes FR
            // and GB confirm; each country choice narrows its own airport list.
            run.Do("pick Country 0", "pick Country#2 6");
            Assert.Equal(new[] { "Nice Côte d'Azur", "Paris Charles de Gaulle", "Paris Orly" }, Offered(run, "Airport"));
            Assert.Equal(new[] { "London City", "London Gatwick", "London Heathrow" }, Offered(run, "Airport#2"));
            // The return date field stays hidden until the Switch turns the round trip on.
            Assert.DoesNotContain("Return date", run.Screen);
            // Airport 1 is Paris Charles de Gaulle, stored as CDG, Airport#2 2 is London Heathrow,
            // stored as LHR, and return Time of day index 2 is stored as "s".
            screen = run.Do("type City Paris", "pick Airport 1", "type DatePicker 2027-03-01", "pick Time of day 0",
                "type City#2 London", "pick Airport#2 2", "tap Switch", "type DatePicker#2 2027-03-08", "pick Time of day#2 2");
            Assert.Contains("SfTextInputLayout: Return date", screen);

            screen = run.Do("tap Next");
            Assert.Contains("Label: Accommodation needed at destination", screen);
            // Accommodation fields stay hidden until their switch is on; turning it on prefills
            // country and city from the destination.
            Assert.DoesNotContain("SfComboBox: United Kingdom", screen);
            screen = run.Do("tap Switch");
            Assert.Contains("SfComboBox: United Kingdom", screen);
            Assert.Contains("Entry: [London]", screen);

            screen = run.Do("tap Next");
            // Each traveller is listed with the outward class only: Anna chose Economy out and
            // business back, yet shows Economy.
            Assert.Contains("Label: Anna Martin - Economy", screen);
            Assert.Contains("Label: Emma Martin - Economy", screen);
            Assert.Contains("Label: (CDG)", screen);
            Assert.Contains("Label: (LHR)", screen);
            // Dates display as day/month/year, so 2027-03-08 becomes 08/03/2027, and the
            // accommodation line reuses the departure date 01/03/2027.
            Assert.Contains("Label: 08/03/2027", screen);
            Assert.Contains("Label: Accommodation requested : United Kingdom : London : 01/03/2027", screen);

            screen = run.Do("tap Save");
            Assert.StartsWith("== PreviousDemandsPage", screen);
            // With two travels seeded, the new row gets id 18003, shown zero-padded as TR-018003
            // on the list that Save navigates to.
            Assert.Contains("Label: TR-018003", screen);
            var trip = run.Api.Store.Get("travels", "TRA_N_ID", 18003);
            // 1001 is the logged-in family's id, which also owns the relatives in the traveller
            // tests.
            Assert.Equal(1001, trip.N("FAM_N_ID"));
            Assert.Equal(("avion", 2L, "FR", "CDG", "GB", "LHR"), (trip.S("TRA_CH_MODE_TRANSPORT"), trip.N("TRA_N_MOTIF"), trip.S("PA_CH_CODE_DEPART"),
                trip.S("TRA_CH_DEPART_AEROPORT"), trip.S("PA_CH_CODE_DESTINATION"), trip.S("TRA_CH_DESTINATION_AEROPORT")));
            // Outward class index 0 is stored as "eco" and return index 1 as "business"; the
            // round-trip and hotel flags are stored as the string "true".
            Assert.Equal(("true", "s", "true", "GB", "eco", "business"), (trip.S("TRA_CH_AR"), trip.S("TRA_CH_HORAIRE_RETOUR"), trip.S("TRA_CH_HOTEL"),
                trip.S("PA_CH_CODE_HOTEL"), trip.S("TRA_CH_CLASS_ALLER"), trip.S("TRA_CH_CLASS_RETOUR")));
            // Travellers are split by role: Anna goes to travelTravellers, Emma as a child goes to
            // travelsDemandesEnfants with her FAME_N_ID 3201, and no spouse was chosen, so
            // travelsDemandesConjoints is empty.
            Assert.Equal("Anna", ((JsonArray)trip["travelTravellers"]).Single()["FAM_CH_PRENOM"].GetValue<string>());
            Assert.Empty((JsonArray)trip["travelsDemandesConjoints"]);
            Assert.Equal(3201, ((JsonArray)trip["travelsDemandesEnfants"]).Single()["FAME_N_ID"].GetValue<long>());
            Assert.Contains("Label: Emma Martin - Economy", run.Do("tap More info"));
        }

        [Fact]
        public void NewTripStopsOnWhatIsMissingAtEachStep()
        {
            using var run = new AppRun();
            OpenTravel(run);
            // A type command with no text clears the field, and Email gets a value without a
            // domain, so the format check fires rather than the required check.
            run.Do("tap New trip", "type Surname", "type Phone", "type Email anna@");
            var screen = run.Do("tap Next");
            Assert.Contains("Surname ! Required", screen);
            Assert.Contains("Phone ! Required", screen);
            Assert.Contains("Email ! Invalid email address", screen);
            Assert.Contains("Mode of transport ! Required", screen);
            Assert.Contains("Who is travelling?", screen);

            screen = run.Do("type Surname Martin", "type Phone +33 6 12 34 56 78", "type Email anna.martin@example.com",
                "pick Mode of transport 1", "pick Reason for the trip 0", "pick Title -1", "tap Next");
            Assert.Contains("Title ! Required", screen);
            Assert.Contains("Who is travelling?", screen);
            // The first Next leaves step one; the second, on the traveller step with nobody
            // selected, raises the alert popup.
            screen = run.Do("pick Title 0", "tap Next", "tap Next");
            Assert.StartsWith("== popup AlertPopup", screen);
            Assert.Contains("Please select at least one traveller.", screen);
            // Selecting Luc without choosing his classes fails the required-field check for that
            // traveller.
            screen = run.Do("tap Close", "tap Luc", "tap Next");
            Assert.Contains("Please fill in all required fields.", screen);

            // Next is tapped twice, once past the traveller step and once on an empty step three,
            // where mode index 1 shows no Airport field.
            screen = run.Do("tap Close", "pick Class (outward) 0", "pick Class (return) 0", "tap Next", "tap Next");
            Assert.Contains("City ! Required", screen);
            Assert.Contains("Departure date ! Required", screen);
            Assert.DoesNotContain("Airport", screen);
            // Turning the return trip on without a return time of day blocks on Time of day.
            screen = run.Do("pick Country 0", "type City Paris", "type DatePicker 2027-03-01", "pick Time of day 0",
                "pick Country#2 6", "type City#2 London", "tap Switch", "tap Next");
            Assert.Contains("Time of day ! Required", screen);
            Assert.Contains("Label: Return trip", screen);
            // The return trip is switched off to pass step three; on the accommodation step the
            // switch is turned on and the prefilled City cleared to get its required error.
            screen = run.Do("tap Switch", "tap Next", "tap Switch", "type City", "tap Next");
            Assert.Contains("City ! Required", screen);
            // Only the two seeded travels remain, because none of the failed steps stored
            // anything.
            Assert.Equal(2, run.Api.Store.Rows("travels").Count);
        }

        [Fact]
        public void PreviousRequestsAndTheRecapOfOne()
        {
            using var run = new AppRun();
            OpenTravel(run);
            var screen = run.Do("tap Previous requests");
            Assert.Contains("Label: TR-018002", screen);
            Assert.Contains("Label: (LHR)", screen);
            Assert.Contains("Label: 14/01/2027", screen);
            Assert.Contains("Label: N/A", screen);
            Assert.Contains("Label: 17/12/2026", screen);
            run.Phone.Run(() =>
            {
                // Each request row has a BoxView bound to its Travel, and its background must
                // equal that Travel's StatusColor hex, checked for both seeded requests.
                var boxes = Phone.Visible(run.Phone.CurrentPage).OfType<BoxView>().Where(b => b.BindingContext is Travel).ToList();
                Assert.Equal(2, boxes.Count);
                Assert.All(boxes, b => Assert.Equal(Color.FromHex(((Travel)b.BindingContext).StatusColor), b.BackgroundColor));
            });

            // More info opens NewTripPage in summary mode, showing the saved values with no Next
            // button.
            screen = run.Do("tap More info");
            Assert.StartsWith("== NewTripPage", screen);
            Assert.Contains("lblTitle: Summary", screen);
            Assert.Contains("Label: TR-018002", screen);
            Assert.Contains("Label: Anna Martin - Premium", screen);
            Assert.Contains("Label: Luc Martin - Premium", screen);
            Assert.Contains("Label: Emma Martin - Premium", screen);
            Assert.Contains("Label: Final relocation", screen);
            Assert.Contains("Label: (CDG)", screen);
            Assert.Contains("Label: N/A", screen);
            Assert.DoesNotContain("Next", screen);

            // Emptying the store and reopening the list shows the empty message, so the list is
            // fetched again each time the page opens.
            run.Api.Store.Remove("travels", t => true);
            Assert.Contains("Label: No data found", run.Do("back", "back", "tap Previous requests"));
        }

        [Fact]
        public void AddASpouseAndAChildAndEditOne()
        {
            using var run = new AppRun();
            OpenTravel(run);
            var screen = run.Do("tap Travellers");
            Assert.Contains("Label: Anna Martin", screen);
            Assert.Contains("Label: Luc Martin", screen);

            // Without tapping Child, the new relative is saved with type spouse under family 1001.
            screen = run.Do("tap +", "pick Title 0", "type Surname Dupont", "type First Marc", "type DatePicker 1980-04-02",
                "type Phone +33 6 11 22 33 44", "type Email marc.dupont@example.com", "type Passport 19XY11111", "type DatePicker#2 2030-05-01", "tap Save");
            Assert.StartsWith("== TravellersPage", screen);
            Assert.Contains("Label: Marc Dupont", screen);
            var marc = Relative(run, "Marc");
            Assert.Equal(("spouse", 1001L, "marc.dupont@example.com", "19XY11111"), (marc.S("type"), marc.N("FAM_N_ID"), marc.S("FAM_CH_EMAIL"), marc.S("FAM_CH_PASSPORT")));

            // The Child toggle hides Phone and Email, and the child row is stored with both empty.
            screen = run.Do("tap +", "tap Child");
            Assert.DoesNotContain("Phone", screen);
            Assert.DoesNotContain("Email", screen);
            screen = run.Do("pick Title 2", "type Surname Martin", "type First Léa", "type DatePicker 2019-03-15", "type Passport 22GH13579", "tap Save");
            Assert.Contains("Label: Léa Martin", screen);
            var lea = Relative(run, "Léa");
            Assert.Equal("child", lea.S("type"));
            Assert.True(string.IsNullOrEmpty(lea.S("FAM_CH_TEL")) && string.IsNullOrEmpty(lea.S("FAM_CH_EMAIL")));

            // Editing Luc changes his passport in place; the count of four is the two seeded
            // relatives plus Marc and Léa.
            screen = run.Do("tap Luc Martin", "type Passport 30ZZ99999", "tap Save");
            Assert.StartsWith("== TravellersPage", screen);
            Assert.Equal("30ZZ99999", Relative(run, "Luc").S("FAM_CH_PASSPORT"));
            Assert.Equal(4, run.Api.Store.Rows("relatives").Count);
        }

        [Fact]
        public void TravellerFormRequiredFieldsAndTheMainTravellersName()
        {
            using var run = new AppRun();
            OpenTravel(run);
            // An empty spouse form lists every required field at once.
            var screen = run.Do("tap Travellers", "tap +", "tap Save");
            Assert.Contains("Title ! Required", screen);
            Assert.Contains("Surname ! Required", screen);
            Assert.Contains("Email ! Required", screen);
            Assert.Contains("Passport number ! Required", screen);
            // Switching to Child removes Email and adds First name to the errors, and neither
            // failed save adds a row.
            screen = run.Do("tap Child", "tap Save");
            Assert.Contains("First name ! Required", screen);
            Assert.DoesNotContain("Email", screen);
            Assert.Equal(2, run.Api.Store.Rows("relatives").Count);

            // Anna is the main traveller, whose data sits in the families row rather than among
            // the relatives.
            screen = run.Do("back", "tap Anna Martin", "type First Annabel", "type Email annabel@", "tap Save");
            Assert.Contains("Email ! Invalid email address", screen);
            screen = run.Do("type Email annabel.martin@example.com", "tap Save");
            Assert.Contains("Label: Annabel Martin", screen);
            // Saving the main traveller updates the families row, the first name kept in Settings
            // and the name shown in the menu.
            Assert.Equal("Annabel", run.Api.Store.Get("families", "FAM_N_ID", 1001).S("FAM_CH_FIRSTNAME"));
            Assert.Equal("Annabel", Settings.FamChFirstName);
            Assert.Contains("lblName: Annabel Martin", run.Do("back", "back", "tap btnMenu"));
        }
    }
}
