// Stand-in for the Zenvivan API's Services/Move routes: operations, valorised inventory, room files and item files.
using System.Globalization;
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class MoveRoutes
{
    public static void Map(IEndpointRouteBuilder g, Store s)
    {
        const string P = "Services/Move/";

        g.Get(P + "ListOperations", s, r =>
            Api.Ok(new JsonArray(s.Rows("operations", "FAMS_N_ID", r.File(r.L("IdFile")).N("FAMS_N_ID")).Select(op =>
            {
                var vin = Inventory(s, op);
                var o = r.OutObj(op);
                o.Remove("steps");
                o["VIN_N_ID"] = vin.N("VIN_N_ID");
                o["IsSubmitted"] = Submitted(vin);
                o["Montant"] = Items(s, vin.N("VIN_N_ID")).Sum(Amount);
                o["Currency"] = vin.S("CUR_CH_ISO3");
                o["CurrencySymbol"] = vin.S("CUR_CH_ISO3");
                return (JsonNode)o;
            }).ToArray())));

        g.Get(P + "ListOperationSteps", s, r => Api.Ok(new JsonArray((Operation(r, r.L("IdOperation"))["steps"] as JsonArray ?? [])
            .OfType<JsonObject>().Select(st => (JsonNode)J.Obj(("Name", r.Text(st["Name"])), ("TheDate", J.Date(st["TheDate"]) is { } d ? J.Iso(d) : J.NoDate))).ToArray())));

        g.Get(P + "GetVIByOPeration", s, r =>
        {
            var op = Operation(r, r.L("IdOperation"));
            return Api.Ok(InventoryOut(s, Inventory(s, op)));
        });

        g.Get(P + "ListValorisationMethods", s, r => Api.Ok(r.OutList(s.Rows("valorisationMethods"))));

        g.Post(P + "UpdateValorisedInvetory", s, r =>
        {
            var vin = Vin(r, r.B.N("movesId"));
            var method = s.Get("valorisationMethods", "VME_N_ID", r.B.N("methodId")) ?? throw Req.Refuse("Unknown valorisation method");
            vin["CUR_CH_ISO3"] = r.B.S("praiseDegree");
            vin["VME_N_ID"] = method.N("VME_N_ID");
            vin["VIN_CH_VALORISATION_METHOD"] = r.B.S("ValorizationMethodLabel") ?? r.Text(method["VME_CH_TITRE"]);
            return Api.Ack();
        });

        g.Post(P + "SubmitValorisedInventory", s, r =>
        {
            // Body: one number (the inventory id) whatever its property name.
            var id = r.Body is JsonValue ? J.N(r.Body) : r.B.Select(kv => J.N(kv.Value)).FirstOrDefault(v => v != 0);
            var vin = Vin(r, id);
            vin["VIN_DT_SUBMISSION"] = J.Iso(DateTimeOffset.Now);
            return Api.Ack();
        });

        g.Get(P + "ListSummary", s, r =>
        {
            // No inventory chosen yet (IdVI=0 on a first visit of the valued-inventory tab): nothing to sum up.
            if (s.Get("inventories", "VIN_N_ID", r.L("IdVI")) is not { } vin) return Api.Ok(new JsonArray());
            var items = Items(s, vin.N("VIN_N_ID"));
            var groups = new JsonArray();
            JsonObject Group(long id, string title, string svg, IEnumerable<JsonObject> list) => J.Obj(("VIRI_N_ID", id), ("Title", title), ("TPI_CH_IMAGESVG", svg),
                ("Currency", vin.S("CUR_CH_ISO3")), ("RoomItems", new JsonArray(list.Select(i => (JsonNode)J.Obj(("IdItem", i.N("IdItem")), ("ItemName", Title(r, i)), ("VIRI_N_AMOUNT", i.S("VIRI_N_AMOUNT")))).ToArray())));
            foreach (var room in s.Rows("roomFiles", "VIN_N_ID", vin.N("VIN_N_ID")))
                groups.Add(Group(room.N("VIR_N_ID"), room.S("VIR_CH_COMMENT"), s.Get("roomTypes", "TPI_N_ID", room.N("TPI_N_ID"))?.S("TPI_CH_IMAGESVG"), items.Where(i => i.N("VIR_N_ID") == room.N("VIR_N_ID"))));
            var precious = items.Where(i => i.N("VIR_N_ID") == 0 && i.B("VIRI_B_PRECIOUS")).ToList();
            var vehicles = items.Where(i => i.N("VIR_N_ID") == 0 && i.B("VIRI_B_VEHICULE")).ToList();
            if (precious.Count > 0) groups.Add(Group(0, r.Text(s.Root["labels"]?["precious"]), "precious.svg", precious));
            if (vehicles.Count > 0) groups.Add(Group(0, r.Text(s.Root["labels"]?["vehicles"]), "vehicle.svg", vehicles));
            return Api.Ok(groups);
        });

        g.Get(P + "ListRooms", s, r =>
        {
            var rooms = s.Rows("roomFiles", "VIN_N_ID", Vin(r, r.L("IdVI")).N("VIN_N_ID"));
            return Api.Ok(new JsonArray(s.Rows("roomTypes").Select(t =>
            {
                var o = r.OutObj(t);
                o["nbRoom"] = rooms.Count(f => f.N("TPI_N_ID") == t.N("TPI_N_ID"));
                return (JsonNode)o;
            }).ToArray()));
        });

        g.Get(P + "ListRoomFile", s, r => Api.Ok(RoomFiles(r, Vin(r, r.L("IdVI")).N("VIN_N_ID"), r.L("IdTpi"))));

        g.Post(P + "AddOrUpdateRoomFile", s, r =>
        {
            var vin = Vin(r, r.B.N("VIN_N_ID"));
            var type = s.Get("roomTypes", "TPI_N_ID", r.B.N("TPI_N_ID")) ?? throw Req.Refuse("Unknown room type");
            var name = r.B.S("VIR_CH_COMMENT")?.Trim();
            var room = s.Get("roomFiles", "VIR_N_ID", r.B.N("VIR_N_ID"));
            if (room == null && r.B.N("VIR_N_ID") != 0) throw Req.Refuse("Unknown room");
            room ??= s.Add("roomFiles", J.Obj(("VIR_N_ID", s.NewId("roomFiles", "VIR_N_ID")), ("VIN_N_ID", vin.N("VIN_N_ID")), ("TPI_N_ID", type.N("TPI_N_ID")),
                ("FAMS_N_ID", s.Get("operations", "OPE_N_ID", vin.N("OPE_N_ID"))?.N("FAMS_N_ID") ?? 0)));
            room["VIR_CH_COMMENT"] = name;
            return Api.Ok(RoomFiles(r, vin.N("VIN_N_ID"), room.N("TPI_N_ID")));
        });

        g.Post(P + "DeleteRoomFile", s, r =>
        {
            var room = s.Get("roomFiles", "VIR_N_ID", r.B.N("VIR_N_ID")) ?? throw Req.Refuse("Unknown room");
            s.Remove("itemFiles", i => i.N("VIR_N_ID") == room.N("VIR_N_ID"));
            s.Remove("roomFiles", f => f.N("VIR_N_ID") == room.N("VIR_N_ID"));
            return Api.Ack();
        });

        g.Get(P + "ListItemCategory", s, r => Api.Ok(r.OutList(s.Rows("itemCategories"))));

        g.Get(P + "ListItem", s, r => Api.Ok(new JsonArray(s.Rows("items", "IdCategory", r.L("IdCategory"))
            .Select(i => (JsonNode)J.Obj(("IdItem", i.N("IdItem")), ("TYPT_CH_TITRE", r.Text(i["TYPT_CH_TITRE"])), ("TYP_CH_IMAGESVG", i.S("TYP_CH_IMAGESVG")))).ToArray())));

        g.Get(P + "ListItemFile", s, r =>
        {
            var vin = Vin(r, r.L("idVI"));
            return Api.Ok(ItemsOut(r, Items(s, vin.N("VIN_N_ID")).Where(i => i.N("VIR_N_ID") == r.L("IdVIRoom"))));
        });

        g.Get(P + "ItemFileDetails", s, r => Api.Ok(ItemOut(r, s.Get("itemFiles", "IdItem", r.L("IdVIItem")) ?? throw Req.Refuse("Unknown item"))));

        g.Post(P + "AddOrUpdateItemFile", s, r =>
        {
            var b = r.B;
            var item = s.Get("itemFiles", "IdItem", b.N("IdItem"));
            if (item == null && b.N("IdItem") != 0) throw Req.Refuse("Unknown item");
            var room = s.Get("roomFiles", "VIR_N_ID", b.N("VIR_N_ID"));
            if (room == null && b.N("VIR_N_ID") != 0) throw Req.Refuse("Unknown room");
            var vin = Vin(r, b.N("VIN_N_ID") != 0 ? b.N("VIN_N_ID") : room?.N("VIN_N_ID") ?? item?.N("VIN_N_ID") ?? 0);
            bool vehicle = b.B("VIRI_B_VEHICULE");
            var amount = J.D(b["VIRI_N_AMOUNT"]);
            item ??= s.Add("itemFiles", J.Obj(("IdItem", s.NewId("itemFiles", "IdItem"))));
            item["VIN_N_ID"] = vin.N("VIN_N_ID");
            item["VIR_N_ID"] = room?.N("VIR_N_ID") ?? 0;
            item["VIRI_N_AMOUNT"] = amount.ToString("0.##", CultureInfo.InvariantCulture);
            item["VIRI_B_PRECIOUS"] = b.B("VIRI_B_PRECIOUS");
            item["VIRI_B_VEHICULE"] = vehicle;
            item["TYP_N_ID"] = b.N("TYP_N_ID");
            item["RUB_N_ID"] = vehicle ? 0 : s.Get("items", "IdItem", b.N("TYP_N_ID")).N("IdCategory");
            item["VIRI_N_QTY"] = J.D(b["VIRI_N_QTY"]);
            item["VIRI_CH_COMPL_INFO"] = b.S("VIRI_CH_COMPL_INFO") ?? "";
            return Api.Ok(ItemsOut(r, Siblings(s, item)));
        });

        g.Get(P + "DeleteItemFile", s, r =>
        {
            var item = s.Get("itemFiles", "IdItem", r.L("IdItem")) ?? throw Req.Refuse("Unknown item");
            var rest = Siblings(s, item).Where(i => i != item).ToList();
            s.Remove("itemFiles", i => i.N("IdItem") == item.N("IdItem"));
            return Api.Ok(ItemsOut(r, rest));
        });

        g.Get(P + "ListItemFileVehicules", s, r => Api.Ok(ItemsOut(r, Items(s, Vin(r, r.L("IdVI")).N("VIN_N_ID")).Where(i => i.B("VIRI_B_VEHICULE")))));

        g.Get(P + "ListVIPreciousItems", s, r =>
        {
            var room = r.L("IdVIRoom");
            return Api.Ok(ItemsOut(r, Items(s, Vin(r, r.L("idVI")).N("VIN_N_ID")).Where(i => i.B("VIRI_B_PRECIOUS") && (room == 0 || i.N("VIR_N_ID") == room))));
        });
    }

    static JsonObject Operation(Req r, long id) => r.S.Get("operations", "OPE_N_ID", id) ?? throw Req.Refuse("Unknown operation");
    static JsonObject Vin(Req r, long id) => r.S.Get("inventories", "VIN_N_ID", id) ?? throw Req.Refuse("Unknown inventory");
    static bool Submitted(JsonObject vin) => J.Date(vin["VIN_DT_SUBMISSION"]) != null;

    // The valorised inventory of an operation, made on first access.
    static JsonObject Inventory(Store s, JsonObject op) =>
        s.Rows("inventories", "OPE_N_ID", op.N("OPE_N_ID")).FirstOrDefault()
        ?? s.Add("inventories", J.Obj(("VIN_N_ID", s.NewId("inventories", "VIN_N_ID")), ("OPE_N_ID", op.N("OPE_N_ID")), ("CUR_CH_ISO3", null), ("VIN_DT_SUBMISSION", null),
            ("VIN_CH_BASE_ZENVIVAN", s.Get("files", "FAMS_N_ID", op.N("FAMS_N_ID"))?.S("Base"))));

    static JsonObject InventoryOut(Store s, JsonObject vin) => J.Obj(("VIN_N_ID", vin.N("VIN_N_ID")), ("CUR_CH_ISO3", vin.S("CUR_CH_ISO3")),
        ("VIN_CH_VALORISATION_METHOD", vin.S("VIN_CH_VALORISATION_METHOD")), ("VIN_DT_SUBMISSION", J.Date(vin["VIN_DT_SUBMISSION"]) is { } d ? J.Iso(d) : null),
        ("VIN_CH_BASE_ZENVIVAN", vin.S("VIN_CH_BASE_ZENVIVAN")), ("OPE_N_ID_ZENVIVAN", vin.N("OPE_N_ID")));

    static List<JsonObject> Items(Store s, long vin) => s.Rows("itemFiles", "VIN_N_ID", vin);
    static double Amount(JsonObject i) => J.D(i["VIRI_N_AMOUNT"]);

    // The items that share a list with this one: same room file, or (outside rooms) the same precious or vehicle set.
    static List<JsonObject> Siblings(Store s, JsonObject item) => Items(s, item.N("VIN_N_ID")).Where(i => i.N("VIR_N_ID") == item.N("VIR_N_ID")
        && (item.N("VIR_N_ID") != 0 || (i.B("VIRI_B_VEHICULE") == item.B("VIRI_B_VEHICULE") && i.B("VIRI_B_PRECIOUS") == item.B("VIRI_B_PRECIOUS")))).ToList();

    static JsonObject ItemType(Store s, JsonObject i) => i.B("VIRI_B_VEHICULE") ? s.Get("vehicleTypes", "TYP_N_ID", i.N("TYP_N_ID")) : s.Get("items", "IdItem", i.N("TYP_N_ID"));
    static string Title(Req r, JsonObject i) => r.Text(ItemType(r.S, i)?["TYPT_CH_TITRE"]);

    static JsonObject ItemOut(Req r, JsonObject i)
    {
        var o = r.OutObj(i);
        o["TYPT_CH_TITRE"] = Title(r, i);
        o["TYP_CH_IMAGESVG"] = ItemType(r.S, i)?.S("TYP_CH_IMAGESVG") ?? "";
        o["Currency"] = r.S.Get("inventories", "VIN_N_ID", i.N("VIN_N_ID"))?.S("CUR_CH_ISO3");
        o["lang"] = r.Q("lang") ?? r.B.S("lang");
        return o;
    }

    static JsonArray ItemsOut(Req r, IEnumerable<JsonObject> items) => new(items.Select(i => (JsonNode)ItemOut(r, i)).ToArray());

    static JsonArray RoomFiles(Req r, long vin, long tpi) => new(r.S.Rows("roomFiles", "VIN_N_ID", vin).Where(f => f.N("TPI_N_ID") == tpi).Select(f =>
    {
        var o = r.OutObj(f);
        o["TPIT_CH_TITRE"] = r.Text(r.S.Get("roomTypes", "TPI_N_ID", tpi)?["TPIT_CH_TITRE"]);
        o["Base"] = r.S.Get("inventories", "VIN_N_ID", vin)?.S("VIN_CH_BASE_ZENVIVAN");
        return (JsonNode)o;
    }).ToArray());
}
