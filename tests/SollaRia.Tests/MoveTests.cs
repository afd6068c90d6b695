/*
 * Drives the move screens for the default account. It covers the operations list and its steps,
 * and the start of a valued inventory (currency and valuation method). It then covers the
 * inventory's valuable items, vehicles, rooms, room items, summary and submission. Each test gets
 * a fresh AppRun, runs commands that return the screen as text, and checks rows in the itemFiles,
 * roomFiles and inventories tables of run.Api.Store. Some tests change the store before logging in
 * so that the app then reads the altered data. OpenValuableItems is the shared entry point: Next
 * moves from valuable items to vehicles to room selection, and Done reaches the summary.
 */
using System.Linq;
using System.Text.Json.Nodes;
using SollaRia.Host;
using SollaRia.Views.ServiceMove;
using Syncfusion.XForms.TabView;
using Xunit;
using ZenvivanApi;

namespace SollaRia.Tests
{
    public class MoveTests
    {
        // Anna's first operation (Paris → London) already has its inventory: EUR, replacement value, rooms, items, a car, a painting.
        const long Inventory = 11001;

        /// <summary>
        /// Item row by its IdItem key; null once the item is deleted.
        /// </summary>
        static JsonObject Item(AppRun run, long id) => run.Api.Store.Get("itemFiles", "IdItem", id);

        /// <summary>
        /// Item rows of one inventory, by default the one declared above.
        /// </summary>
        static JsonObject[] Items(AppRun run, long vin = Inventory) => run.Api.Store.Rows("itemFiles", "VIN_N_ID", vin).ToArray();

        // From the dashboard's move tile to the valuable items of the first operation (its stored currency picks itself).
        static string OpenValuableItems(AppRun run)
        {
            run.LogIn();
            // Index 0 in the inventory list is the operation that already has an inventory.
            return run.Do("tap Move", "tap Valued inventory", "pick ServicesLvValueInventory 0", "tap Replacement value");
        }

        /// <summary>
        /// Finds the one visible SfTabView on the current page and returns its selected tab; Single
        /// throws if there is none or more than one.
        /// </summary>
        static int TabOf(Phone phone) => Phone.Visible(phone.CurrentPage).OfType<SfTabView>().Single().SelectedIndex;

        [Fact]
        public void OperationsAndTheirSteps()
        {
            using var run = new AppRun();
            run.LogIn();
            var screen = run.Do("tap Move");
            Assert.StartsWith("== MovesListPage", screen);
            Assert.Contains("Volume : 38.5 m3", screen);
            Assert.Contains("Amount : 24450 €", screen);
            Assert.Contains("Le Havre", screen);
            Assert.Contains("Pre-move survey", screen);

            // Picking the second operation replaces the first one's steps with its own.
            screen = run.Do("pick OperationsLV 1");
            Assert.Contains("Container booked", screen);
            Assert.DoesNotContain("Pre-move survey", screen);

            screen = run.Do("tap Checklist");
            Assert.Contains("Customs inventory form", screen);
        }

        [Fact]
        public void AnOperationWithoutStepsSaysSo()
        {
            using var run = new AppRun();
            // The second operation's steps are emptied before login, so its step list shows the
            // empty message.
            run.Api.Store.Get("operations", "OPE_N_ID", 10002)["steps"] = new JsonArray();
            run.LogIn();
            var screen = run.Do("tap Move", "pick OperationsLV 1");
            Assert.Contains("No data found", screen);
        }

        [Fact]
        public void StartAValuedInventory()
        {
            using var run = new AppRun();
            run.LogIn();
            // The second operation has no inventory yet, so a currency choice (Gbp) is offered
            // first.
            var screen = run.Do("tap Move", "tap Valued inventory", "pick ServicesLvValueInventory 1");
            Assert.Contains("Gbp", screen);
            screen = run.Do("tap £");
            Assert.StartsWith("== MoveValorisationMethodsPage", screen);
            Assert.Contains("Declared value", screen);
            // Choosing the currency and a method stores a new inventory row for operation 10002,
            // with GBP and method 2.
            Assert.StartsWith("== AllPreciousItemsList", run.Do("tap Purchase value"));

            var vin = run.Api.Store.Rows("inventories", "OPE_N_ID", 10002).Single();
            Assert.Equal("GBP", vin.S("CUR_CH_ISO3"));
            Assert.Equal(2, vin.N("VME_N_ID"));
        }

        [Fact]
        public void ASingleValuationMethodIsTakenWithoutAsking()
        {
            using var run = new AppRun();
            // With only valuation method 1 left, tapping a currency goes straight to the item list
            // without the methods page.
            run.Api.Store.Remove("valorisationMethods", m => m.N("VME_N_ID") != 1);
            run.LogIn();
            var screen = run.Do("tap Move", "tap Valued inventory", "pick ServicesLvValueInventory 1", "tap $");
            Assert.StartsWith("== AllPreciousItemsList", screen);
            // The test expects the new inventory row to carry no currency code.
            Assert.Null(run.Api.Store.Rows("inventories", "OPE_N_ID", 10002).Single().S("CUR_CH_ISO3"));
        }

        [Fact]
        public void PreciousItems()
        {
            using var run = new AppRun();
            var screen = OpenValuableItems(run);
            Assert.Contains("6500 €", screen);

            // Category index 3 is stored as TYP_N_ID 332 and shown as Jewellery, and the value
            // 1250.50 is shown as 1250.5 €.
            screen = run.Do("tap Add an item", "pick SfComboBox 3", "pick Description 1", "type Editor Grandmother's ring",
                "type Quantity 2", "type NumericEntry 1250.50", "tap Save");
            Assert.StartsWith("== AllPreciousItemsList", screen);
            Assert.Contains("Jewellery", screen);
            Assert.Contains("1250.5 €", screen);
            var ring = Items(run).Single(i => i.S("VIRI_CH_COMPL_INFO") == "Grandmother's ring");
            Assert.True(ring.B("VIRI_B_PRECIOUS"));
            Assert.Equal(332, ring.N("TYP_N_ID"));
            Assert.Equal(2, ring.N("VIRI_N_QTY"));

            // The first option belongs to item 13004, the painting.
            screen = run.Do("tap option", "tap Edit");
            Assert.Contains("[Oil painting, 1920]", screen);
            Assert.Contains("7000 €", run.Do("type NumericEntry 7000", "tap Save"));
            Assert.Equal("7000", Item(run, 13004).S("VIRI_N_AMOUNT"));

            // Deleting asks for confirmation and then removes the row.
            Assert.Contains("Delete this valuable item?", run.Do("tap option", "tap Delete"));
            screen = run.Do("tap Yes");
            Assert.DoesNotContain("Painting", screen);
            Assert.Null(Item(run, 13004));
        }

        [Fact]
        public void ItemAndVehicleFormsFlagWhatIsMissingOrWrong()
        {
            using var run = new AppRun();
            OpenValuableItems(run);
            // Comparing the item count before and after shows that no refused form is stored.
            var before = Items(run).Length;

            // Saving the empty form flags four fields; the quantity is checked as it is typed.
            var screen = run.Do("tap Add an item", "tap Save");
            Assert.Contains("Item category ! Required", screen);
            Assert.Contains("Description ! Required", screen);
            Assert.Contains("Additional information ! Required", screen);
            Assert.Contains("Total value ! Required", screen);
            // 0 counts as no quantity, and "3x" keeps only the digit, giving 3.
            Assert.Contains("Quantity ! Required", run.Do("type Quantity 0"));
            Assert.Contains("Entry: [3]", run.Do("type Quantity 3x"));
            // A total with a leading zero, 0150, is refused and the page stays open.
            screen = run.Do("pick SfComboBox 3", "pick Description 0", "type Editor Sketch", "type NumericEntry 0150", "tap Save");
            Assert.StartsWith("== AddPreciousItemPage", screen);
            Assert.Contains("Total value ! Please enter a valid amount.", screen);

            // back leaves the item form, and Next moves on to the vehicles page.
            screen = run.Do("back", "tap Next", "tap Add a vehicle", "tap Save");
            Assert.StartsWith("== AddVehicleItemPage", screen);
            foreach (var field in new[] { "Vehicle type", "Make", "Model", "Year", "Registration number", "Fuel type", "Value" })
                Assert.Contains(field + " ! Required", screen);
            Assert.Equal(before, Items(run).Length);
        }

        [Fact]
        public void Vehicles()
        {
            using var run = new AppRun();
            OpenValuableItems(run);
            var screen = run.Do("tap Next");
            Assert.StartsWith("== AllVehicleListPage", screen);
            Assert.Contains("14000 €", screen);

            // Make, model, year, registration, an empty fifth slot and the fuel name are joined
            // with semicolons into VIRI_CH_COMPL_INFO. Fuel index 2 is Electric, and type index 1
            // is TYP_N_ID 902, shown as Motorbike.
            screen = run.Do("tap Add a vehicle", "pick SfComboBox 1", "type Make Honda", "type Model CB500", "type Year 2021",
                "type Registration GB-456-ZZ", "pick Fuel 2", "type Value 5200", "tap Save");
            Assert.StartsWith("== AllVehicleListPage", screen);
            Assert.Contains("Motorbike", screen);
            var bike = Items(run).Single(i => i.N("TYP_N_ID") == 902);
            Assert.True(bike.B("VIRI_B_VEHICULE"));
            Assert.Equal("Honda;CB500;2021;GB-456-ZZ;;Electric", bike.S("VIRI_CH_COMPL_INFO"));
            Assert.Equal("5200", bike.S("VIRI_N_AMOUNT"));

            // Editing the stored car fills a field from its fifth slot, and the saved string keeps
            // that slot along with the new year.
            screen = run.Do("tap option", "tap Edit");
            Assert.Contains("[VF3LBHNZ6KS000001]", screen);
            Assert.Contains("Petrol", screen);
            run.Do("type Year 2020", "tap Save");
            Assert.Equal("Peugeot;308;2020;AB-123-CD;VF3LBHNZ6KS000001;Petrol", Item(run, 13005).S("VIRI_CH_COMPL_INFO"));

            Assert.Contains("Delete this vehicle?", run.Do("tap option", "tap Delete"));
            screen = run.Do("tap Yes");
            Assert.DoesNotContain("Car", screen);
            Assert.Null(Item(run, 13005));
        }

        [Fact]
        public void Rooms()
        {
            using var run = new AppRun();
            OpenValuableItems(run);
            // Two Next taps pass the items and vehicles pages to reach room selection.
            var screen = run.Do("tap Next", "tap Next");
            Assert.StartsWith("== MoveRoomSelectionPage", screen);
            Assert.Contains("Garage", screen);
            screen = run.Do("tap Bedroom");
            Assert.StartsWith("== MoveRoomFilePage", screen);
            Assert.Contains("Emma's bedroom", screen);

            // The add popup requires a name; the new room is stored under the inventory with
            // TPI_N_ID 2.
            screen = run.Do("tap ADD BEDROOM", "tap Save");
            Assert.Contains("PopUpLbl: Add Bedroom", screen);
            Assert.Contains("Name ! Required", screen);
            Assert.Contains("Guest room", run.Do("type EntryLbl Guest room", "tap Save"));

            // Tapping an existing room opens the same popup in edit mode.
            Assert.Contains("PopUpLbl: Edit Bedroom", run.Do("tap Emma's bedroom"));
            Assert.Contains("Emma and Leo", run.Do("type EntryLbl Emma and Leo", "tap Save"));
            var rooms = run.Api.Store.Rows("roomFiles", "VIN_N_ID", Inventory);
            Assert.Contains(rooms, r => r.S("VIR_CH_COMMENT") == "Guest room" && r.N("TPI_N_ID") == 2);
            Assert.Equal("Emma and Leo", run.Api.Store.Get("roomFiles", "VIR_N_ID", 12003).S("VIR_CH_COMMENT"));

            // The bin deletes the master bedroom, row 12002, and item 13003 is removed along with
            // it.
            Assert.Contains("Delete this room?", run.Do("tap bin"));
            screen = run.Do("tap Yes");
            Assert.DoesNotContain("Master bedroom", screen);
            Assert.Null(run.Api.Store.Get("roomFiles", "VIR_N_ID", 12002));
            Assert.Null(Item(run, 13003));
        }

        [Fact]
        public void ItemsOfARoom()
        {
            using var run = new AppRun();
            OpenValuableItems(run);
            var screen = run.Do("tap Next", "tap Next", "tap Living room", "tap Next");
            Assert.StartsWith("== MoveRoomItemFilePage", screen);
            // Adding an item is refused until a room is picked.
            Assert.Contains("Please select a room first.", run.Do("tap Add an item"));

            screen = run.Do("tap CLOSE", "pick SfComboBox 0");
            Assert.Contains("Television", screen);
            // The new item is tied to room 12001, the one picked above, and is not marked
            // precious.
            screen = run.Do("tap Add an item", "pick SfComboBox 0", "pick Description 2", "type Editor Oak, seats six",
                "type NumericEntry 900", "tap Save");
            Assert.StartsWith("== MoveRoomItemFilePage", screen);
            Assert.Contains("Dining table", screen);
            var table = Items(run).Single(i => i.N("TYP_N_ID") == 303);
            Assert.Equal(12001, table.N("VIR_N_ID"));
            Assert.False(table.B("VIRI_B_PRECIOUS"));

            // The first option is item 13001, whose quantity becomes 3.
            run.Do("tap option", "tap Edit", "type Quantity 3", "tap Save");
            Assert.Equal(3, Item(run, 13001).N("VIRI_N_QTY"));

            Assert.Contains("Delete this item from the room?", run.Do("tap option", "tap Delete"));
            screen = run.Do("tap Yes");
            Assert.DoesNotContain("Sofa", screen);
            Assert.Null(Item(run, 13001));
        }

        [Fact]
        public void SummaryByRoom()
        {
            using var run = new AppRun();
            OpenValuableItems(run);
            // Done on the room selection page opens the summary, grouped by room, precious items
            // and vehicles.
            var screen = run.Do("tap Next", "tap Next", "tap Done");
            Assert.StartsWith("== MoveRoomSummaryPage", screen);
            Assert.Contains("Living room (€)", screen);
            Assert.Contains("Precious items (€)", screen);
            Assert.Contains("Vehicles (€)", screen);
            Assert.Contains("14000", screen);

            // Editing from the summary returns to the summary, with the new amount stored on item
            // 13001.
            screen = run.Do("tap option", "tap Edit", "type NumericEntry 2100", "tap Save");
            Assert.StartsWith("== MoveRoomSummaryPage", screen);
            Assert.Contains("2100", screen);
            Assert.Equal("2100", Item(run, 13001).S("VIRI_N_AMOUNT"));

            Assert.Contains("Delete this item from the summary?", run.Do("tap option", "tap Delete"));
            Assert.DoesNotContain("Sofa", run.Do("tap Yes"));
            Assert.Null(Item(run, 13001));
        }

        [Fact]
        public void AVehicleOfTheSummaryIsEditedOnTheVehiclePage()
        {
            using var run = new AppRun();
            // Removing every non-vehicle item makes the first option in the summary a vehicle.
            run.Api.Store.Remove("itemFiles", i => !i.B("VIRI_B_VEHICULE"));
            OpenValuableItems(run);
            var screen = run.Do("tap Next", "tap Next", "tap Done", "tap option", "tap Edit");
            Assert.StartsWith("== AddVehicleItemPage", screen);
            // Saving on the vehicle page returns to the summary, not to the vehicle list.
            Assert.StartsWith("== MoveRoomSummaryPage", run.Do("type Value 15000", "tap Save"));
            Assert.Equal("15000", Item(run, 13005).S("VIRI_N_AMOUNT"));
        }

        [Fact]
        public void SubmitTheInventoryThenItIsReadOnly()
        {
            using var run = new AppRun();
            OpenValuableItems(run);
            // The row is read once here and checked again after the taps, so the test relies on
            // the store updating this same object.
            var vin = run.Api.Store.Get("inventories", "VIN_N_ID", Inventory);
            var screen = run.Do("tap Next", "tap Next", "tap Done", "tap Submit inventory");
            Assert.StartsWith("== popup NConfirmationPopup", screen);
            // No closes the popup and leaves the submission date empty.
            Assert.StartsWith("== MoveRoomSummaryPage", run.Do("tap No"));
            Assert.Null(J.Date(vin["VIN_DT_SUBMISSION"]));

            screen = run.Do("tap Submit inventory", "tap Yes");
            Assert.StartsWith("== MovesListPage", screen);
            // After Yes the moves list opens on tab index 2 and shows the submitted summary.
            Assert.Equal(2, TabOf(run.Phone));
            Assert.NotNull(J.Date(vin["VIN_DT_SUBMISSION"]));
            Assert.Contains("Master bedroom (€)", screen);
            Assert.Contains("Painting", screen);

            // Later: the submitted operation shows its summary only, the other one still asks for a currency.
            screen = run.Do("pick ServicesLvValueInventory 0");
            Assert.Contains("Living room (€)", screen);
            Assert.DoesNotContain("Gbp", screen);
            // run.Phone.Do returns a message when no option control exists, which shows that the
            // submitted summary offers no edit menu.
            Assert.StartsWith("! nothing called option", run.Phone.Do("tap option"));
            screen = run.Do("pick ServicesLvValueInventory 1");
            Assert.Contains("Gbp", screen);
            Assert.DoesNotContain("Living room", screen);
            // back from the moves list reaches the dashboard.
            Assert.StartsWith("== DashboardPage", run.Do("back"));
        }

        [Fact]
        public void UnreachableMovePagesStillLoad()
        {
            using var run = new AppRun();
            run.LogIn();
            Xamarin.Forms.Page edit = null, precious = null;
            // Both pages are built directly inside run.Phone.Run, with PreciousItemsPage given
            // null.
            run.Phone.Run(() => { edit = new MoveEditRoomPage(); precious = new PreciousItemsPage(null); });
            // Joins the text of every visible label on a page with "|" so that one Contains call
            // can check them all.
            string Texts(Xamarin.Forms.Page page) => string.Join("|", Phone.Visible(page).OfType<Xamarin.Forms.Label>().Select(l => l.Text));
            Assert.Contains("Chaise", Texts(edit));
            Assert.Contains("Valuation method", Texts(precious));
        }
    }
}
