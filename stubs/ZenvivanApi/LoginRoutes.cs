// Stand-in for the Zenvivan API's Login, Dashboard, Services and Communication routes.
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class LoginRoutes
{
    static string Email(string e) => (e ?? "").Trim().Replace(' ', '+').ToLowerInvariant();
    public static JsonObject ByEmail(Store s, string email) => s.Rows("families").FirstOrDefault(f => Email(f.S("LoginEmail")) == Email(email) && Email(email).Length > 0);
    static bool PasswordOk(JsonObject fam, string pwd) => !string.IsNullOrEmpty(pwd) && (fam.S("_Pwd") == pwd || fam.S("_TempPwd") == pwd);

    // The family record as the app's Login model: profile, client and coordinator joined.
    static JsonObject Profile(Req r, JsonObject fam)
    {
        var o = r.OutObj(fam);
        if (r.S.Get("clients", "CLI_N_ID", fam.N("CLI_N_ID")) is { } cli)
            J.Copy(r.OutObj(cli), o, "CLI_CH_RAISON_SOCIAL", "CLI_CH_STYLE");
        if (r.S.Get("coordinators", "PERSO_N_ID", fam.N("PERSO_N_ID")) is { } co)
            J.Copy(co, o, "PERSO_CH_PRENOM", "PERSO_CH_NOM", "PERSO_CH_TEL1", "PERSO_CH_EMAIL");
        return o;
    }

    public static void Map(IEndpointRouteBuilder g, Store s)
    {
        g.Post("Login/Login/Authentification", s, r =>
        {
            var fam = ByEmail(s, r.B.S("LoginEmail"));
            if (fam == null || !PasswordOk(fam, r.B.S("Pwd"))) throw Req.Unauthorised("Wrong e-mail or password");
            var idlog = s.NewId("sessions", "idlog");
            var ip = r.Http.Connection.RemoteIpAddress.ToString();
            s.Add("sessions", J.Obj(("idlog", idlog), ("FAM_N_ID", fam.N("FAM_N_ID")), ("Ip", ip), ("Date", J.Iso(DateTimeOffset.Now))));
            if (!string.IsNullOrEmpty(r.B.S("Token")))
                SaveToken(s, fam.N("FAM_N_ID"), "login", r.B.S("Token"), r.B.S("OsStyle"));
            var o = Profile(r, fam);
            o["idlog"] = idlog;
            o["Ip"] = ip;
            return Api.Ok(o);
        });

        g.Post("Login/Login/ForgetPwd", s, r =>
        {
            var fam = ByEmail(s, r.B.S("LoginEmail")) ?? throw Req.Refuse("Unknown e-mail");
            var temp = Convert.ToHexString(Guid.NewGuid().ToByteArray())[..8].ToLowerInvariant();
            fam["_TempPwd"] = temp;
            s.Add("outbox", J.Obj(("To", fam.S("LoginEmail")), ("Subject", "Password reset"), ("Body", "Your temporary password: " + temp), ("Date", J.Iso(DateTimeOffset.Now))));
            return Api.Ok(J.Obj(("LoginEmail", fam.S("LoginEmail"))));
        });

        g.Post("Login/Login/ResetPwd", s, r =>
        {
            // Body: a 4-tuple (family id, base, old password, new password); names Item1..Item4 or any, taken in order.
            var vals = r.B.Select(kv => kv.Value).ToList();
            string Item(int i) => r.B.S("Item" + (i + 1)) ?? (i < vals.Count ? J.S(vals[i]) : null);
            var fam = r.Family(J.N(JsonValue.Create(Item(0))));
            if (!PasswordOk(fam, Item(2))) throw Req.Unauthorised("Wrong password");
            fam["_Pwd"] = Item(3);
            fam.Remove("_TempPwd");
            return Api.Ack();
        });

        g.Get("Login/Login/GetProfile", s, r => Api.Ok(Profile(r, r.Family(r.L("IdFam")))));

        g.Post("Login/Login/UpdateProfile", s, r =>
        {
            var fam = r.Family(r.B.N("FAM_N_ID"));
            J.Copy(r.B, fam, "FAM_CH_FIRSTNAME", "FAM_CH_LASTNAME", "FAM_CH_TEL", "FAM_CH_EMAIL");
            return Api.Ack();
        });

        g.Post("Login/Login/RefreshToken", s, r =>
        {
            var fam = r.Family(r.B.N("IdFam"));
            SaveToken(s, fam.N("FAM_N_ID"), r.B.S("DeviceId"), r.B.S("Token"), r.B.S("OsStyle"));
            return Api.Ack();
        });

        g.Get("Login/Login/GetCurrentVersion", s, r => Api.Ok(J.Obj(("res", s.CurrentVersion))));

        g.Get("Login/Dashboard/ListFiles", s, r =>
        {
            var fam = r.Family(r.L("IdFamille"));
            return Api.Ok(r.OutList(s.Rows("files", "FAM_N_ID", fam.N("FAM_N_ID")).Select(f =>
            {
                var o = r.OutObj(f);
                o["FAM_CH_NOM"] = fam.S("FAM_CH_LASTNAME");
                o["FAM_CH_PRENOM"] = fam.S("FAM_CH_FIRSTNAME");
                o["NbNewMessages"] = s.Rows("communications", "IdFile", f.N("FAMS_N_ID")).Count(m => !m.B("IsMine") && !m.B("_Read"));
                o["HasQQ"] = s.Rows("qqCdc", "IdFile", f.N("FAMS_N_ID")).Count > 0;
                return o;
            })));
        });

        g.Get("Login/Dashboard/ListServices", s, r =>
        {
            var file = r.File(r.L("IdFile"));
            var byType = Instances(s, file.N("FAMS_N_ID"), 0).GroupBy(d => d.N("PAB_N_ID"));
            return Api.Ok(new JsonArray(byType.Select(grp => (JsonNode)ServiceOut(r, grp.First(), grp.ToList())).ToArray()));
        });

        foreach (var kind in new[] { "ServicesStep", "ServicesChecklist", "ServicesCommunication" })
            g.Get("Common/Services/" + kind, s, r =>
            {
                var file = r.File(r.L("IdFile"));
                var list = Instances(s, file.N("FAMS_N_ID"), r.L("PAB_N_ID"));
                if (kind == "ServicesChecklist") list = list.Where(d => s.Rows("checklist", "DPR_N_ID", d.N("DPR_N_ID")).Count > 0).ToList();
                return Api.Ok(new JsonArray(list.Select(d => (JsonNode)ServiceOut(r, d, [d])).ToArray()));
            });

        g.Get("Common/Services/ListSteps", s, r =>
        {
            var file = r.File(r.L("IdFile"));
            var dpr = r.L("DPR_N_ID");
            var inst = Instances(s, file.N("FAMS_N_ID"), r.L("PAB_N_ID")).Where(d => dpr == 0 || d.N("DPR_N_ID") == dpr).Select(d => d.N("DPR_N_ID")).ToHashSet();
            return Api.Ok(r.OutList(s.Rows("steps").Where(st => inst.Contains(st.N("DPR_N_ID"))).OrderBy(st => J.Date(st["ladate"]) ?? DateTimeOffset.MaxValue)));
        });

        g.Get("Communication/Communication/ListCommunications", s, r =>
        {
            var file = r.File(r.L("IdFile"));
            var dpr = r.L("IdService");
            var list = s.Rows("communications", "IdFile", file.N("FAMS_N_ID")).Where(m => dpr == 0 || m.N("IdService") == dpr).OrderBy(m => J.Date(m["CCO_DT_DATE"])).ToList();
            var result = r.OutList(list.Select(m =>
            {
                var o = r.OutObj(m);
                o["leservice"] = ServiceLabel(r, m.N("IdService"));
                return o;
            }));
            foreach (var m in list) m["_Read"] = true;
            return Api.Ok(result);
        });

        g.Post("Communication/Communication/AddCommunication", s, r =>
        {
            var file = r.File(r.B.N("IdFile"));
            var fam = s.Get("families", "FAM_N_ID", file.N("FAM_N_ID"));
            s.Add("communications", J.Obj(("CCO_N_ID", s.NewId("communications", "CCO_N_ID")), ("IdFile", file.N("FAMS_N_ID")), ("IdService", r.B.N("IdService")),
                ("CCO_DT_DATE", J.Iso(DateTimeOffset.Now)), ("CCO_CH_TEXT", r.B.S("CCO_CH_TEXT")), ("auteur", $"{fam?.S("FAM_CH_FIRSTNAME")} {fam?.S("FAM_CH_LASTNAME")}".Trim()),
                ("IsMine", true), ("Base", file.S("Base"))));
            return Api.Ack();
        });
    }

    static void SaveToken(Store s, long fam, string device, string token, string os)
    {
        s.Remove("deviceTokens", t => t.N("IdFam") == fam && t.S("DeviceId") == device);
        s.Add("deviceTokens", J.Obj(("IdFam", fam), ("DeviceId", device), ("Token", token), ("OsStyle", os), ("Date", J.Iso(DateTimeOffset.Now))));
    }

    // The service instances (DPR) of a file, of one service type unless pab is 0.
    public static List<JsonObject> Instances(Store s, long file, long pab) =>
        s.Rows("services", "FAMS_N_ID", file).Where(d => pab == 0 || d.N("PAB_N_ID") == pab).OrderBy(d => d.N("PAB_N_ID")).ThenBy(d => d.N("DPR_N_ID")).ToList();

    public static string ServiceLabel(Req r, long dpr)
    {
        var d = r.S.Get("services", "DPR_N_ID", dpr);
        if (d == null) return null;
        return d["TPAB_CH_LIBELLE"] != null ? r.Text(d["TPAB_CH_LIBELLE"]) : r.Text(r.S.Get("serviceTypes", "PAB_N_ID", d.N("PAB_N_ID"))?["TPAB_CH_LIBELLE"]);
    }

    // A Service entry: type label and icon, progress = completed steps / all steps of the given instances.
    static JsonObject ServiceOut(Req r, JsonObject d, List<JsonObject> instances)
    {
        var type = r.S.Get("serviceTypes", "PAB_N_ID", d.N("PAB_N_ID"));
        var ids = instances.Select(i => i.N("DPR_N_ID")).ToHashSet();
        var steps = r.S.Rows("steps").Where(st => ids.Contains(st.N("DPR_N_ID"))).ToList();
        return J.Obj(("PAB_N_ID", d.N("PAB_N_ID")), ("DPR_N_ID", d.N("DPR_N_ID")), ("TPAB_CH_LIBELLE", ServiceLabel(r, d.N("DPR_N_ID"))),
            ("PAB_CH_IMAGE_SVG", type?.S("PAB_CH_IMAGE_SVG")), ("PAB_CH_PROGRESS_BAR", type?.B("PAB_CH_PROGRESS_BAR") ?? false),
            ("Avancement", steps.Count == 0 ? 0 : (float)Math.Round(100.0 * steps.Count(st => st.B("IsCompleted")) / steps.Count, 1)));
    }
}
