// Stand-in for the Arcania reference-list API and the FenbeLix tracking and quality-survey routes.
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class ReferenceRoutes
{
    public static void Map(IEndpointRouteBuilder zenvivan, IEndpointRouteBuilder arcania, IEndpointRouteBuilder arcaniaTest, Store s)
    {
        // Arcania: bare JSON arrays, localised by lang.
        arcania.Get("ArcaniaGetTitles", s, r => r.OutList(s.Rows("titles")), bare: true);
        arcania.Get("ArcaniaGetCountries", s, r => r.OutList(s.Rows("countries")), bare: true);
        arcania.Get("ArcaniaGetListAirports", s, r =>
        {
            var iso = r.Q("pays_iso2");
            return r.OutList(s.Rows("airports").Where(a => string.IsNullOrEmpty(iso) || string.Equals(
                s.Get("countries", "COU_N_ID", a.N("COU_N_ID"))?.S("COU_CH_ISO2"), iso.Trim(), StringComparison.OrdinalIgnoreCase)));
        }, bare: true);
        arcania.Get("ArcaniaGetCurrencies", s, r => r.OutList(s.Rows("currencies")), bare: true);
        arcania.Get("ArcaniaGetVehiculesEnergies", s, r => r.OutList(s.Rows("vehicleEnergies")), bare: true);
        arcania.Get("ArcaniaGetListTypeVehicules", s, r => r.OutList(s.Rows("vehicleTypes")), bare: true);

        // FenbeLix tracking, enveloped with { errors, response }.
        zenvivan.Get("FenbeLix/TrackingNSI/GetFilesPerClient", s, r =>
        {
            var email = Email(r.Q("fileId"));
            var files = s.Rows("trackingFiles").Where(f => Email(f.S("client_email")) == email && email.Length > 0);
            return Api.Ok(J.Obj(("errors", null), ("response", new JsonArray(files.Select(f => (JsonNode)J.Obj(("file_id", f.N("file_id")), ("survey_number", f.S("survey_number")))).ToArray()))));
        });

        zenvivan.Get("FenbeLix/TrackingNSI/GetDetails", s, r =>
        {
            var f = Tracking(s, r.Q("fileId")) ?? throw Req.Refuse("Unknown survey number");
            var d = r.OutObj(f["details"] ?? new JsonObject());
            d["survey_number"] = f.S("survey_number");
            d["email"] ??= f.S("client_email");
            d["client_cellphone"] ??= new JsonArray();
            d["stage_data"] ??= new JsonArray();
            return Api.Ok(J.Obj(("errors", null), ("response", d)));
        });

        // Quality surveys of a tracking file: one record per survey sent (OS = origin, DS = destination), each carrying both sent dates.
        arcaniaTest.Get("QQGetDetails", s, r =>
        {
            var f = Tracking(s, r.Q("file_number"));
            if (f == null) return new JsonArray();
            var list = new JsonArray();
            foreach (var type in new[] { "OS", "DS" })
            {
                if (J.Date(f["EmailSent" + type]) == null) continue;
                var rec = s.Rows("surveys").FirstOrDefault(q => q.S("FileNumber") == f.S("survey_number") && q.S("Type") == type);
                var o = rec != null ? r.OutObj(rec) : J.Obj(("QQ_ID", 0), ("FileNumber", f.S("survey_number")), ("Type", type), ("Rating", null), ("Comment", null));
                o["ContactPreference"] ??= f.S("ContactPreference");
                o["EmailSentOS"] = f.S("EmailSentOS");
                o["EmailSentDS"] = f.S("EmailSentDS");
                list.Add(o);
            }
            return list;
        }, bare: true);

        arcaniaTest.Post("QQAdd", s, r =>
        {
            // Body: (FileNumber, Type, Rating, Comment) by these names, as Item1..Item4, or in order.
            var b = r.B;
            var vals = b.Select(kv => J.S(kv.Value)).ToList();
            string Arg(string name, int i) => b.S(name) ?? b.S("Item" + (i + 1)) ?? b.S("param" + (i + 1)) ?? (i < vals.Count ? vals[i] : null);
            string number = Arg("FileNumber", 0), type = Arg("Type", 1), rating = Arg("Rating", 2), comment = Arg("Comment", 3);
            var f = Tracking(s, number);
            if (f == null) return J.Obj(("Status", "error"), ("Errors", new JsonArray("Unknown file number")), ("Result", null));
            var rec = s.Rows("surveys").FirstOrDefault(q => q.S("FileNumber") == f.S("survey_number") && q.S("Type") == type)
                ?? s.Add("surveys", J.Obj(("QQ_ID", s.NewId("surveys", "QQ_ID")), ("FileNumber", f.S("survey_number")), ("Type", type)));
            rec["Rating"] = rating;
            rec["Comment"] = comment ?? "";
            rec["Date"] = J.Iso(DateTimeOffset.Now);
            return J.Obj(("Status", "success"), ("Errors", new JsonArray()), ("Result", rec.N("QQ_ID").ToString()));
        }, bare: true);
    }

    static string Email(string e) => (e ?? "").Trim().Replace(' ', '+').ToLowerInvariant();
    static JsonObject Tracking(Store s, string number) =>
        string.IsNullOrWhiteSpace(number) ? null : s.Rows("trackingFiles").FirstOrDefault(f => string.Equals(f.S("survey_number"), number.Trim(), StringComparison.OrdinalIgnoreCase));
}
