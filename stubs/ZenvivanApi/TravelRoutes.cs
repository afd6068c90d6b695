// Stand-in for the Zenvivan API's Travel routes: travel reasons, travellers (main, spouse, children) and trip requests.
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class TravelRoutes
{
    static readonly string[] PersonFields = ["FAM_CH_NOM", "FAM_CH_PRENOM", "TIT_N_ID", "FAM_CH_TEL", "FAM_CH_EMAIL", "FAM_CH_PASSPORT", "FAM_DT_NAISSANCE", "FAM_DT_EXPIRATION_PASSPORT", "TRA_CH_COMMENTAIRES"];

    public static void Map(IEndpointRouteBuilder g, Store s)
    {
        const string P = "Travel/Travellers/";

        g.Get(P + "ListTravelReasons", s, r => Api.Ok(r.OutList(s.Rows("travelReasons"))));

        g.Get(P + "ListTravels", s, r =>
        {
            var fam = r.Family(r.L("IdFamille"));
            var file = r.L("IdFile");
            return Api.Ok(new JsonArray(s.Rows("travels", "FAM_N_ID", fam.N("FAM_N_ID")).Where(t => file == 0 || t.N("FAMS_N_ID") == 0 || t.N("FAMS_N_ID") == file)
                .OrderByDescending(t => J.Date(t["TRA_DT_DATE"])).Select(t =>
                {
                    var o = r.OutObj(t);
                    o["TMT_CH_MOTIF"] = r.Text(s.Get("travelReasons", "TMO_N_ID", t.N("TRA_N_MOTIF"))?["TMT_CH_MOTIF"]);
                    if (J.Date(t["TRA_DT_RETOUR"]) == null) o["TRA_DT_RETOUR"] = J.NoDate;
                    o["CountryDeparture"] = Country(r, t.S("PA_CH_CODE_DEPART"));
                    o["CountryArrival"] = Country(r, t.S("PA_CH_CODE_DESTINATION"));
                    o["CountryHotel"] = Country(r, t.S("PA_CH_CODE_HOTEL"));
                    o["StatusColor"] = J.Date(t["TRA_DT_DEPART"]) < DateTimeOffset.Now ? "#41B983" : "#FBB32D";
                    foreach (var k in new[] { "travelTravellers", "travelsDemandesConjoints", "travelsDemandesEnfants" }) o[k] ??= new JsonArray();
                    // The spouse and children of the request travel too: each as ListTravellers gives it, with the request's classes.
                    foreach (var (list, key, cls) in new[] { ("travelsDemandesConjoints", "FAMC_N_ID", "TRAC_CH_CLASS_"), ("travelsDemandesEnfants", "FAME_N_ID", "TRAE_CH_CLASS_") })
                        foreach (var d in ((JsonArray)o[list]).OfType<JsonObject>())
                            if (s.Get("relatives", key, d.N(key)) is { } x)
                            {
                                var p = (JsonObject)Person(r, x);
                                J.Copy(d, p, cls + "ALLER", cls + "RETOUR");
                                ((JsonArray)o["travelTravellers"]).Add(p);
                            }
                    return (JsonNode)o;
                }).ToArray()));
        });

        g.Get(P + "ListTravellers", s, r =>
        {
            var fam = r.Family(r.L("IdFamille"));
            var list = new List<JsonNode> { MainTraveller(fam) };
            list.AddRange(s.Rows("relatives", "FAM_N_ID", fam.N("FAM_N_ID")).OrderBy(x => x.S("type") == "spouse" ? 0 : 1).Select(x => Person(r, x)));
            return Api.Ok(new JsonArray(list.ToArray()));
        });

        g.Get(P + "InfosTraveller", s, r => Api.Ok(MainTraveller(r.Family(r.L("IdFamille")))));

        g.Post(P + "UpdateTravellers", s, r => { Save(r, r.B); return Api.Ack(); });
        g.Post(P + "AddTraveller", s, r =>
        {
            foreach (var t in (r.Body as JsonArray ?? []).OfType<JsonObject>()) Save(r, t);
            return Api.Ack();
        });

        g.Post(P + "UpdateTravel", s, r =>
        {
            var b = r.B;
            // The owner: in the body, else the main traveller's family, else the family of a travelling spouse or child.
            IEnumerable<JsonObject> List(string k) => (b[k] as JsonArray ?? []).OfType<JsonObject>();
            var owner = new[] { b.N("FAM_N_ID") }.Concat(List("travelTravellers").Select(t => t.N("FAM_N_ID")))
                .Concat(List("travelsDemandesConjoints").Select(t => s.Get("relatives", "FAMC_N_ID", t.N("FAMC_N_ID"))?.N("FAM_N_ID") ?? 0))
                .Concat(List("travelsDemandesEnfants").Select(t => s.Get("relatives", "FAME_N_ID", t.N("FAME_N_ID"))?.N("FAM_N_ID") ?? 0)).FirstOrDefault(id => id != 0);
            var fam = r.Family(owner);
            var t = (JsonObject)b.DeepClone();
            var id = s.NewId("travels", "TRA_N_ID");
            t["TRA_N_ID"] = id;
            t["TRA_CH_CODE"] = $"TR-{id:D6}";
            t["TRA_DT_DATE"] = J.Iso(DateTimeOffset.Now);
            t["FAM_N_ID"] = fam.N("FAM_N_ID");
            t["FAMS_N_ID"] = b.N("FAMS_N_ID");
            s.Add("travels", t);
            return Api.Ack();
        });
    }

    // A country's name in the asked language, by its ISO2 code (the app's PA_CH_CODE_*).
    static string Country(Req r, string iso) => string.IsNullOrEmpty(iso) ? null
        : r.Text(r.S.Rows("countries").FirstOrDefault(c => string.Equals(c.S("COU_CH_ISO2"), iso, StringComparison.OrdinalIgnoreCase))?["TCOU_CH_NAME"]);

    // The family member as a traveller (type "main"); dates are never null (1900-01-01 = not given).
    static JsonObject MainTraveller(JsonObject fam) => J.Obj(("type", "main"), ("FAM_N_ID", fam.N("FAM_N_ID")), ("FAMC_N_ID", null), ("FAME_N_ID", null), ("Base", fam.S("Base")),
        ("FAM_CH_NOM", fam.S("FAM_CH_LASTNAME")), ("FAM_CH_PRENOM", fam.S("FAM_CH_FIRSTNAME")), ("TIT_N_ID", fam["TIT_N_ID"]?.DeepClone()),
        ("FAM_CH_TEL", fam.S("FAM_CH_TEL")), ("FAM_CH_EMAIL", fam.S("FAM_CH_EMAIL")), ("FAM_CH_PASSPORT", fam.S("FAM_CH_PASSPORT")),
        ("FAM_DT_NAISSANCE", DateOrNone(fam["FAM_DT_NAISSANCE"])), ("FAM_DT_EXPIRATION_PASSPORT", DateOrNone(fam["FAM_DT_EXPIRATION_PASSPORT"])),
        ("TRA_CH_COMMENTAIRES", fam.S("TRA_CH_COMMENTAIRES")));

    static JsonNode Person(Req r, JsonObject x)
    {
        var o = r.OutObj(x);
        o["FAM_DT_NAISSANCE"] = DateOrNone(x["FAM_DT_NAISSANCE"]);
        o["FAM_DT_EXPIRATION_PASSPORT"] = DateOrNone(x["FAM_DT_EXPIRATION_PASSPORT"]);
        return o;
    }

    static string DateOrNone(JsonNode n) => J.Date(n) is { } d ? J.Iso(d) : J.NoDate + "+00:00";

    // Upserts a traveller: "main" is the family member itself, a spouse by FAMC_N_ID, a child by FAME_N_ID (none = a new one).
    static void Save(Req r, JsonObject b)
    {
        var s = r.S;
        var fam = r.Family(b.N("FAM_N_ID"));
        var type = b.S("type");
        if (type == "main")
        {
            fam["FAM_CH_LASTNAME"] = b.S("FAM_CH_NOM");
            fam["FAM_CH_FIRSTNAME"] = b.S("FAM_CH_PRENOM");
            J.Copy(b, fam, PersonFields.Skip(2).ToArray());
            return;
        }
        var key = type switch { "spouse" => "FAMC_N_ID", "child" => "FAME_N_ID", _ => throw Req.Refuse("Unknown traveller type") };
        var x = s.Get("relatives", key, b.N(key));
        if (x == null && b.N(key) != 0) throw Req.Refuse("Unknown traveller");
        x ??= s.Add("relatives", J.Obj(("type", type), (key, s.NewId("relatives", key)), ("FAM_N_ID", fam.N("FAM_N_ID")), ("Base", fam.S("Base"))));
        J.Copy(b, x, PersonFields);
        foreach (var k in new[] { "TRAC_CH_CLASS_ALLER", "TRAC_CH_CLASS_RETOUR", "TRAE_CH_CLASS_ALLER", "TRAE_CH_CLASS_RETOUR" }) J.Copy(b, x, k);
    }
}
