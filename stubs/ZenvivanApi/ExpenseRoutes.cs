// Stand-in for the Zenvivan API's Expense routes: bank accounts, expense claims, expenses and their receipts.
using System.Globalization;
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class ExpenseRoutes
{
    public static void Map(IEndpointRouteBuilder g, Store s)
    {
        List<JsonObject> Banks(long fam) => s.Rows("banks", "FAM_N_ID", fam).Where(b => b.S("FRI_CH_ACTIF") != "False").ToList();

        g.Get("Expense/Bank/TestBank", s, r => Api.Ok(J.Obj(("res", Banks(r.Family(r.L("IdFamily")).N("FAM_N_ID")).Count > 0))));

        g.Get("Expense/Bank/ListBanks", s, r => Api.Ok(r.OutList(Banks(r.Family(r.L("IdFamily")).N("FAM_N_ID")))));

        g.Post("Expense/Bank/UpdateBank", s, r =>
        {
            var b = r.B;
            var bank = s.Get("banks", "FRI_N_ID", b.N("FRI_N_ID"));
            if (bank == null && b.N("FRI_N_ID") != 0) throw Req.Refuse("Unknown bank account");
            // The owner (the app's ExpenseBank names none): named in the body, else the account's, else the family last
            // logged in on that base, else the only family of that base (a saved login outlives a server restart).
            var famId = b.N("FAM_N_ID") != 0 ? b.N("FAM_N_ID") : b.N("IdFamily") != 0 ? b.N("IdFamily") : bank?.N("FAM_N_ID")
                ?? s.Rows("sessions").Select(x => s.Get("families", "FAM_N_ID", x.N("FAM_N_ID"))).LastOrDefault(f => f != null && f.S("Base") == b.S("Base"))?.N("FAM_N_ID")
                ?? (s.Rows("families").Where(f => f.S("Base") == b.S("Base")).ToList() is [var only] ? only.N("FAM_N_ID") : 0);
            var fam = r.Family(famId);
            if (b.S("FRI_CH_ACTIF") == "False")
            {
                if (bank == null) throw Req.Refuse("Unknown bank account");
                s.Remove("banks", x => x.N("FRI_N_ID") == bank.N("FRI_N_ID"));
                return Api.Ok(r.OutObj(bank));
            }
            bank ??= s.Add("banks", J.Obj(("FRI_N_ID", s.NewId("banks", "FRI_N_ID")), ("FAM_N_ID", fam.N("FAM_N_ID"))));
            J.Copy(b, bank, "FRI_CH_NOM", "FRI_CH_TITULAIRE", "FRI_CH_COMPTE", "FRI_CH_SWIFT", "DEV_CH_DEVISE");
            bank["FRI_CH_DEFAUT"] = b.S("FRI_CH_DEFAUT") == "True" ? "True" : "False";
            bank["FRI_CH_ACTIF"] = "True";
            bank["Base"] = fam.S("Base");
            if (bank.S("FRI_CH_DEFAUT") == "True")
                foreach (var o in Banks(fam.N("FAM_N_ID")).Where(o => o != bank)) o["FRI_CH_DEFAUT"] = "False";
            return Api.Ok(r.OutObj(bank));
        });

        g.Get("Expense/Claim/ListClaims", s, r => Api.Ok(new JsonArray(s.Rows("claims", "FAMS_N_ID", r.File(r.L("IdFile")).N("FAMS_N_ID"))
            .OrderByDescending(c => J.Date(c["EXR_DT_CREATION"])).Select(c =>
            {
                var exps = s.Rows("expenses", "EXR_N_ID", c.N("EXR_N_ID"));
                string Total(string iso) => exps.Sum(e => J.D(e["EXP_N_MONTANT"]) * Rate(s, e.S("EXP_CH_MONAIE")) / Rate(s, iso)).ToString("0.00", CultureInfo.InvariantCulture);
                return (JsonNode)J.Obj(("EXR_N_ID", c.N("EXR_N_ID")), ("EXR_DT_CREATION", c.S("EXR_DT_CREATION")), ("EXR_CH_TYPE", c.S("EXR_CH_TYPE")),
                    ("EXR_CH_TITRE", c.S("EXR_CH_TITRE")), ("montantEuro", Total("EUR")), ("montantUsd", Total("USD")), ("status", Status(s, c)));
            }).ToArray())));

        g.Get("Expense/Claim/InfoClaim", s, r => Api.Ok(ClaimOut(r, s.Get("claims", "EXR_N_ID", r.L("Idexr")) ?? throw Req.Refuse("Unknown claim"))));

        g.Post("Expense/Claim/UpdateClaim", s, r =>
        {
            var b = r.B;
            var claim = s.Get("claims", "EXR_N_ID", b.N("EXR_N_ID"));
            if (claim == null && b.N("EXR_N_ID") != 0) throw Req.Refuse("Unknown claim");
            var file = r.File(claim?.N("FAMS_N_ID") ?? b.N("FAMS_N_ID"));
            claim ??= s.Add("claims", J.Obj(("EXR_N_ID", s.NewId("claims", "EXR_N_ID")), ("FAMS_N_ID", file.N("FAMS_N_ID")),
                ("EXR_DT_CREATION", J.Iso(DateTimeOffset.Now)), ("EXR_CH_TYPE", b.S("EXR_CH_TYPE") ?? "mobility")));
            J.Copy(b, claim, "EXR_CH_TITRE", "FRI_N_ID", "CCH_N_ID");
            if (J.Date(b["EXR_DT_ENVOI"]) is { } sent) claim["EXR_DT_ENVOI"] = J.Iso(sent);
            return Api.Ok(ClaimOut(r, claim));
        });

        g.Post("Expense/Claim/DeleteClaim", s, r =>
        {
            var claim = s.Get("claims", "EXR_N_ID", r.B.N("EXR_N_ID")) ?? throw Req.Refuse("Unknown claim");
            foreach (var e in s.Rows("expenses", "EXR_N_ID", claim.N("EXR_N_ID"))) DropPhotos(s, e);
            s.Remove("expenses", e => e.N("EXR_N_ID") == claim.N("EXR_N_ID"));
            s.Remove("claims", c => c.N("EXR_N_ID") == claim.N("EXR_N_ID"));
            return Api.Ack();
        });

        g.Get("Expense/Claim/ListCategory", s, r =>
        {
            var cli = r.Family(r.L("IdFamille")).N("CLI_N_ID");
            return Api.Ok(r.OutList(s.Rows("expenseCategories").Where(c => c.N("CLI_N_ID") == 0 || c.N("CLI_N_ID") == cli)));
        });

        g.Post("Expense/Claim/InfosExpense", s, r =>
        {
            var e = s.Get("expenses", "EXP_N_ID", r.L("Idexp")) ?? throw Req.Refuse("Unknown expense");
            var o = ExpenseOut(r, e);
            foreach (var i in new[] { 1, 2 })
                if (e.S("_Blob" + i) is { } blob && s.Blobs.TryGetValue(blob, out var data)) o["EXD_CH_BASE" + i] = Convert.ToBase64String(data.Data);
            return Api.Ok(o);
        });

        g.Post("Expense/Claim/UpdateExpense", s, r =>
        {
            var b = r.B;
            var claim = s.Get("claims", "EXR_N_ID", b.N("EXR_N_ID")) ?? throw Req.Refuse("Unknown claim");
            var e = s.Get("expenses", "EXP_N_ID", b.N("EXP_N_ID"));
            if (e == null && b.N("EXP_N_ID") != 0) throw Req.Refuse("Unknown expense");
            var sub = Categories(s).SelectMany(c => (c["ListSubCategory"] as JsonArray ?? []).OfType<JsonObject>().Select(sc => (c, sc))).FirstOrDefault(x => x.sc.N("CCHD_N_ID") == b.N("CCHD_N_ID"));
            if (sub.sc == null) throw Req.Refuse("Unknown category");
            e ??= s.Add("expenses", J.Obj(("EXP_N_ID", s.NewId("expenses", "EXP_N_ID")), ("EXR_N_ID", claim.N("EXR_N_ID")), ("EXP_DT_CREATION", J.Iso(DateTimeOffset.Now))));
            J.Copy(b, e, "EXP_DT_DATE", "EXP_CH_FACTURE", "EXP_CH_MONAIE", "EXP_N_TAUX", "EXP_CH_COMMENTAIRES");
            e["EXP_N_MONTANT"] = J.D(b["EXP_N_MONTANT"]).ToString("0.00", CultureInfo.InvariantCulture);
            e["CCH_N_ID"] = sub.c.N("CCH_N_ID");
            e["CCHD_N_ID"] = sub.sc.N("CCHD_N_ID");
            foreach (var i in new[] { 1, 2 })
            {
                if (b.S("EXD_CH_BASE" + i) is { Length: > 0 } b64)
                {
                    var data = Convert.FromBase64String(b64);
                    DropPhoto(s, e, i);
                    var id = s.NewId("expensePhotos", () => s.Rows("expenses").SelectMany(x => new[] { x.N("EXD_N_ID1"), x.N("EXD_N_ID2") }).DefaultIfEmpty(0).Max());
                    var name = $"receipt-{id}.jpg";
                    s.Blobs[name] = (data, "image/jpeg");
                    e["EXD_N_ID" + i] = id;
                    e["EXD_CH_URL" + i] = "files/" + name;
                    e["_Blob" + i] = name;
                }
                else if (b.N("EXD_N_ID" + i) == 0 || b.N("EXD_N_ID" + i) != e.N("EXD_N_ID" + i)) DropPhoto(s, e, i);
            }
            return Api.Ok(ClaimOut(r, claim));
        });

        g.Post("Expense/Claim/DeleteExpense", s, r =>
        {
            var e = s.Get("expenses", "EXP_N_ID", r.B.N("EXP_N_ID")) ?? throw Req.Refuse("Unknown expense");
            DropPhotos(s, e);
            s.Remove("expenses", x => x.N("EXP_N_ID") == e.N("EXP_N_ID"));
            return Api.Ack();
        });
    }

    static List<JsonObject> Categories(Store s) => s.Rows("expenseCategories");
    static bool Submitted(JsonObject claim) => claim != null && J.Date(claim["EXR_DT_ENVOI"]) != null;
    static double Rate(Store s, string iso) => s.Rows("currencies").FirstOrDefault(c => c.S("CUR_CH_ISO3") == iso)?.D("_EUR") is > 0 and var v ? v : 1;

    static string Status(Store s, JsonObject c) =>
        c.B("_Paid") ? "paid" : Submitted(c) ? "in progress" : s.Rows("expenses", "EXR_N_ID", c.N("EXR_N_ID")).Count == 0 ? "empty" : "draft";

    static void DropPhotos(Store s, JsonObject e) { DropPhoto(s, e, 1); DropPhoto(s, e, 2); }
    static void DropPhoto(Store s, JsonObject e, int i)
    {
        if (e.S("_Blob" + i) is { } blob) s.Blobs.Remove(blob);
        e["EXD_N_ID" + i] = null; e["EXD_CH_URL" + i] = null; e.Remove("_Blob" + i);
    }

    static JsonObject ExpenseOut(Req r, JsonObject e)
    {
        var o = r.OutObj(e);
        var cat = Categories(r.S).FirstOrDefault(c => c.N("CCH_N_ID") == e.N("CCH_N_ID"));
        o["TCCH_CH_TITRE"] = r.Text(cat?["Category"]);
        o["TCCHD_CH_TITRE"] = r.Text((cat?["ListSubCategory"] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(sc => sc.N("CCHD_N_ID") == e.N("CCHD_N_ID"))?["TCCHD_CH_TITRE"]);
        return o;
    }

    static JsonObject ClaimOut(Req r, JsonObject c)
    {
        var o = r.OutObj(c);
        o["EXR_DT_ENVOI"] = J.Date(c["EXR_DT_ENVOI"]) is { } d ? d.ToString("yyyy-MM-dd'T'HH:mm:ss") : null;
        o["status"] = Status(r.S, c);
        // The claim's expenses come without their claim's id: the app reads a set EXR_N_ID as "a new expense for this claim".
        o["Expenses"] = new JsonArray(r.S.Rows("expenses", "EXR_N_ID", c.N("EXR_N_ID")).OrderBy(e => J.Date(e["EXP_DT_DATE"]))
            .Select(e => { var x = ExpenseOut(r, e); x.Remove("EXR_N_ID"); return (JsonNode)x; }).ToArray());
        return o;
    }
}
