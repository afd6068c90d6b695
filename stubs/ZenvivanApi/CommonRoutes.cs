// Stand-in for the Zenvivan API's Common routes (checklists, media, NAF, QQ), the schedule, the NAF web form and the file server.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class CommonRoutes
{
    public static void Map(IEndpointRouteBuilder g, Store s)
    {
        g.Post("Common/Checklist/ListChecklist", s, r =>
        {
            var file = r.File(r.L("IdFile"));
            long dpr = r.L("IdService"), pab = r.L("PAB_N_ID");
            var lines = s.Rows("checklist", "FAMS_N_ID", file.N("FAMS_N_ID")).Where(l => (dpr == 0 || l.N("DPR_N_ID") == dpr)
                && (pab == 0 || s.Get("services", "DPR_N_ID", l.N("DPR_N_ID"))?.N("PAB_N_ID") == pab));
            return Api.Ok(new JsonArray(lines.Select(l => (JsonNode)DocOut(r, l)).ToArray()));
        });

        g.Post("Common/Checklist/AddDocument", s, r =>
        {
            var line = s.Get("checklist", "LTD_N_ID", r.B.N("LTD_N_ID")) ?? s.Rows("checklist").FirstOrDefault(l => r.Text(l["TLTD_CH_TITRE"]) == r.B.S("TLTD_CH_TITRE")
                && (r.B.N("DPR_N_ID") == 0 || l.N("DPR_N_ID") == r.B.N("DPR_N_ID")) && (r.B.N("FAMS_N_ID") == 0 || l.N("FAMS_N_ID") == r.B.N("FAMS_N_ID")))
                ?? throw Req.Refuse("Unknown checklist document");
            var data = Convert.FromBase64String(r.B.S("Base64") ?? "");
            var ext = (r.B.S("DOC_EXTENSION") ?? "").ToLowerInvariant();
            if (ext.Length > 0 && ext[0] != '.') ext = "." + ext;
            var name = $"doc-{line.N("LTD_N_ID")}-{s.NewId("blobs", () => 0)}{ext}";
            s.Blobs[name] = (data, ContentType(name));
            line["DOC_CH_FICHIER"] = "files/" + name;
            line["DOC_EXTENSION"] = ext;
            line["_FileName"] = r.B.S("DOC_CH_FICHIER");
            line["DCK_CH_STATUT"] = "pending";
            return Api.Ok(DocOut(r, line));
        });

        g.Get("Common/POI/ListPhotoCIByIdFile", s, r =>
            Api.Ok(r.OutList(s.Rows("media", "FAMS_N_ID", r.File(r.L("IdFile")).N("FAMS_N_ID")).Where(m => m.N("MVL_N_ID") == 0))));

        g.Get("Common/NAF/ListNafCDC", s, r =>
        {
            var file = r.File(r.L("IdFile"));
            return Api.Ok(new JsonArray(s.Rows("nafCdc", "FAMS_N_ID", file.N("FAMS_N_ID")).Where(c => c.N("PAB_N_ID") == r.L("PabNId"))
                .Select(c => (JsonNode)J.Obj(("Idcdc", c.N("Idcdc")), ("CDC_CH_COMMANDE", r.Text(c["CDC_CH_COMMANDE"])))).ToArray()));
        });

        g.Get("Common/NAF/GenerateURLQuestionNAF", s, r =>
        {
            var miq = NafInstance(r);
            var url = miq.B("_Closed") ? null : $"{r.Host}naf/{miq.N("MIQ_N_ID")}?lang={r.Lang}";
            return Api.Ok(J.Obj(("MIQ_N_ID", miq.N("MIQ_N_ID")), ("Url", url)));
        });

        g.Get("Common/NAF/ListBlocs", s, r => Api.Ok(NafBlocs(r, NafInstance(r))));

        g.Post("Common/NAF/UpdateNaf", s, r =>
        {
            var miq = s.Get("nafInstances", "MIQ_N_ID", r.B.N("MIQ_N_ID")) ?? throw Req.Refuse("Unknown questionnaire");
            var answers = miq["answers"].AsArray().OfType<JsonObject>().ToList();
            foreach (var v in (r.B["LISTVALUES"] as JsonArray ?? []).OfType<JsonObject>())
                if (answers.FirstOrDefault(a => a.N("MIQD_N_ID") == v.N("MIQD_N_ID")) is { } a) a["MIQD_CH_VALEUR"] = v.S("MIQD_CH_VALEUR");
            miq["MIQ_DT_REPONSE"] = J.Iso(DateTimeOffset.Now);
            if (r.B.S("MIQ_CH_COMMENTAIRES") is { Length: > 0 } c) miq["MIQ_CH_COMMENTAIRES"] = c;
            return Api.Ack();
        });

        g.Get("Common/QQ/ListQQ", s, r =>
            Api.Ok(new JsonArray(s.Rows("qqCdc", "IdFile", r.File(r.L("IdFile")).N("FAMS_N_ID"))
                .Select(c => (JsonNode)J.Obj(("Idcdc", c.N("Idcdc")), ("CDC_CH_COMMANDE", r.Text(c["CDC_CH_COMMANDE"])), ("IdFile", c.N("IdFile")))).ToArray())));

        g.Get("Common/QQ/ListQualityBlocsAndStatus", s, r =>
        {
            var cdc = s.Get("qqCdc", "Idcdc", r.L("IdCdc")) ?? throw Req.Refuse("Unknown questionnaire");
            return Api.Ok(J.Obj(("IsClosed", cdc.B("IsClosed")), ("MIQ_CH_COMMENTAIRES", cdc.S("MIQ_CH_COMMENTAIRES") ?? ""), ("qualityBlocs", r.Out(cdc["qualityBlocs"] ?? new JsonArray()))));
        });

        g.Post("Common/QQ/UpdateQQ", s, r =>
        {
            var cdc = s.Get("qqCdc", "Idcdc", r.B.N("CDC_N_ID")) ?? throw Req.Refuse("Unknown questionnaire");
            var blocs = (cdc["qualityBlocs"] ?? new JsonArray()).DeepClone().AsArray();
            var questions = blocs.OfType<JsonObject>().SelectMany(b => (b["LISTEQUESTION"] as JsonArray ?? []).OfType<JsonObject>()).ToList();
            foreach (var v in (r.B["LISTVALUES"] as JsonArray ?? []).OfType<JsonObject>())
                if (questions.FirstOrDefault(q => q.N("MIQD_N_ID") == v.N("MIQD_N_ID")) is { } q) q["MIQD_N_VALEUR"] = v.S("MIQD_N_VALEUR");
            cdc["qualityBlocs"] = blocs;
            cdc["MIQ_CH_COMMENTAIRES"] = r.B.S("MIQ_CH_COMMENTAIRES") ?? "";
            cdc["IsClosed"] = true;
            return Api.Ack();
        });

        g.Get("Accommodation/Schedule/GetSchedules", s, r =>
        {
            var file = r.File(r.L("IdFile")).N("FAMS_N_ID");
            var dpr = r.L("IdService");
            bool In(JsonObject o) => dpr == 0 || o.N("DPR_N_ID") == dpr;
            var now = DateTimeOffset.Now;
            var inst = LoginRoutes.Instances(s, file, 0).Where(In).Select(d => d.N("DPR_N_ID")).ToHashSet();
            var list = new List<(DateTimeOffset When, JsonObject Item)>();
            void Add(JsonNode date, string type, string title, string details, bool done, long d, bool timed)
            {
                if (J.Date(date) is not { } when) return;
                list.Add((when, J.Obj(("dt_debut", J.Iso(when)), ("dt_debut_dtoffset", J.Iso(when)), ("Titre", title), ("Details", details), ("type", type),
                    ("IsVisit", type == "visit"), ("IsCI", type == "ci"), ("IsStep", type == "step"), ("IsTimeVisible", timed),
                    ("IconSource", done ? "completed" : "pending"), ("DPR_N_ID", d))));
            }
            foreach (var st in s.Rows("steps").Where(st => inst.Contains(st.N("DPR_N_ID"))))
                Add(st["ladate"], "step", r.Text(st["TCDPE_CH_TITRE"]), r.Text(st["TPRO_CH_LIBELLE"]) ?? LoginRoutes.ServiceLabel(r, st.N("DPR_N_ID")), st.B("IsCompleted"), st.N("DPR_N_ID"), false);
            foreach (var p in s.Rows("properties", "FAMS_N_ID", file).Where(In))
                Add(p["MVL_DT_DATE"], "visit", p.S("MVL_CH_ADRESSE1"), $"{p.S("MVL_CH_CP")} {p.S("MVL_CH_VILLE")}", J.Date(p["MVL_DT_DATE"]) < now, p.N("DPR_N_ID"), true);
            foreach (var c in s.Rows("schools", "FAMS_N_ID", file).Where(In))
                Add(c["FIT_DT_DEBUT"], "ci", r.Text(c["TCIN_CH_NOM"]), $"{c.S("CIN_CH_ADRESSE1")}, {c.S("CIN_CH_VILLE")}", J.Date(c["FIT_DT_DEBUT"]) < now, c.N("DPR_N_ID"), true);
            return Api.Ok(new JsonArray(list.OrderBy(x => x.When).Select(x => (JsonNode)x.Item).ToArray()));
        });
    }

    static JsonObject DocOut(Req r, JsonObject line)
    {
        var o = r.OutObj(line);
        var status = line.S("DCK_CH_STATUT") ?? "missing";
        bool hasFile = !string.IsNullOrEmpty(line.S("DOC_CH_FICHIER"));
        o["DCK_CH_STATUT"] = status;
        o["HasDescription"] = !string.IsNullOrEmpty(o.S("TLTD_CH_DESCRIPTION"));
        o["HasComments"] = !string.IsNullOrEmpty(o.S("DCK_CH_COMMENTAIRES"));
        o["HasNoAttachment"] = !hasFile || status == "rejected";
        o["IsViewIconVisible"] = hasFile;
        return o;
    }

    // The questionnaire instance (MIQ) of a NAF CDC of the asked file, made on first use with one answer per question.
    static JsonObject NafInstance(Req r)
    {
        var s = r.S;
        var cdc = s.Get("nafCdc", "Idcdc", r.L("Idcdc")) ?? throw Req.Refuse("Unknown questionnaire");
        if (s.Rows("nafInstances", "Idcdc", cdc.N("Idcdc")).FirstOrDefault() is { } miq) return miq;
        var answers = new JsonArray();
        foreach (var q in Questions(cdc))
            answers.Add(J.Obj(("MIQD_N_ID", s.NewId("nafAnswers", () => 0)), ("QUE_N_ID", q.N("QUE_N_ID")), ("MIQD_CH_VALEUR", "")));
        return s.Add("nafInstances", J.Obj(("MIQ_N_ID", s.NewId("nafInstances", "MIQ_N_ID")), ("Idcdc", cdc.N("Idcdc")), ("FAMS_N_ID", cdc.N("FAMS_N_ID")), ("answers", answers)));
    }

    static IEnumerable<JsonObject> Questions(JsonObject cdc) =>
        (cdc["blocs"] as JsonArray ?? []).OfType<JsonObject>().SelectMany(b => (b["LISTEQUESTION"] as JsonArray ?? []).OfType<JsonObject>());

    // The CDC's blocks and questions joined with the instance's answers (the app's NafBloc list).
    static JsonArray NafBlocs(Req r, JsonObject miq)
    {
        var cdc = r.S.Get("nafCdc", "Idcdc", miq.N("Idcdc"));
        var answers = miq["answers"].AsArray().OfType<JsonObject>().ToList();
        return new JsonArray((cdc["blocs"] as JsonArray ?? []).OfType<JsonObject>().Select(b => (JsonNode)J.Obj(("BLO_N_ID", b.N("BLO_N_ID")), ("MIQ_N_ID", miq.N("MIQ_N_ID")),
            ("TBLO_CH_TITRE", r.Text(b["TBLO_CH_TITRE"])),
            ("LISTEQUESTION", new JsonArray((b["LISTEQUESTION"] as JsonArray ?? []).OfType<JsonObject>().Select(q =>
            {
                var o = r.OutObj(q);
                o["QUE_CH_TYPE_REPONSE"] = q.S("QUE_CH_TYPE_REPONSE") ?? "";
                o["LISTEREPONSE"] ??= new JsonArray();
                var a = answers.FirstOrDefault(a => a.N("QUE_N_ID") == q.N("QUE_N_ID"));
                o["MIQD_N_ID"] = a?.N("MIQD_N_ID") ?? 0;
                o["MIQD_CH_VALEUR"] = a?.S("MIQD_CH_VALEUR") ?? "";
                return (JsonNode)o;
            }).ToArray())))).ToArray());
    }

    // The NAF web form the app's WebView opens, and the file server.
    public static void MapPages(WebApplication app, Store s)
    {
        app.MapGet("/naf/{miq:long}", (HttpContext c, long miq) => { lock (s) return NafPage(c, s, miq, null); });
        app.MapPost("/naf/{miq:long}", async (HttpContext c, long miq) =>
        {
            var form = await c.Request.ReadFormAsync();
            lock (s)
            {
                var inst = s.Get("nafInstances", "MIQ_N_ID", miq);
                if (inst == null || inst.B("_Closed")) return Results.NotFound();
                var cdc = s.Get("nafCdc", "Idcdc", inst.N("Idcdc"));
                var answers = inst["answers"].AsArray().OfType<JsonObject>().ToList();
                var values = new Dictionary<long, string>();
                foreach (var q in Questions(cdc))
                {
                    var a = answers.First(a => a.N("QUE_N_ID") == q.N("QUE_N_ID"));
                    string v = form["q" + a.N("MIQD_N_ID")];
                    var type = q.S("QUE_CH_TYPE_REPONSE") ?? "";
                    if (type == "checkbox") v = v == null ? "False" : "True";
                    else if (type == "date" && DateTime.TryParse(v, out var d)) v = d.ToString("dd/MM/yyyy");
                    if (type.Length > 0 && q.B("QUE_CH_OBLIGATOIRE") && string.IsNullOrWhiteSpace(v))
                        return NafPage(c, s, miq, "Please answer: " + J.S(new Req(c, s, null).Out(q["QUE_CH_TITRE"])));
                    values[a.N("MIQD_N_ID")] = v ?? "";
                }
                foreach (var a in answers) if (values.TryGetValue(a.N("MIQD_N_ID"), out var v)) a["MIQD_CH_VALEUR"] = v;
                inst["MIQ_DT_REPONSE"] = J.Iso(DateTimeOffset.Now);
                inst["_Closed"] = true;
                return Results.Redirect($"/naf/{miq}/done?movenext=true");
            }
        });
        app.MapGet("/naf/{miq:long}/done", () => Results.Content(Html("Thank you", "<p>Your answers have been saved.</p>"), "text/html; charset=utf-8"));

        app.MapGet("/files/{name}", (string name) =>
        {
            lock (s)
                if (s.Blobs.TryGetValue(name, out var b)) return Results.Bytes(b.Data, b.Type);
            var type = ContentType(name);
            if (type == "application/pdf") return Results.Bytes(Pdf(Path.GetFileNameWithoutExtension(name)), type);
            if (type.StartsWith("image/")) return Results.Bytes(Convert.FromBase64String(Png), "image/png");
            return Results.NotFound();
        });
    }

    static IResult NafPage(HttpContext c, Store s, long miq, string error)
    {
        var inst = s.Get("nafInstances", "MIQ_N_ID", miq);
        if (inst == null) return Results.NotFound();
        if (inst.B("_Closed")) return Results.Redirect($"/naf/{miq}/done?movenext=true");
        var r = new Req(c, s, null);
        var cdc = s.Get("nafCdc", "Idcdc", inst.N("Idcdc"));
        var h = new StringBuilder();
        if (error != null) h.Append($"<p class=\"error\">{E(error)}</p>");
        h.Append($"<form method=\"post\" action=\"/naf/{miq}?lang={r.Lang}\">");
        foreach (var b in NafBlocs(r, inst).OfType<JsonObject>())
        {
            h.Append($"<fieldset><legend>{E(b.S("TBLO_CH_TITRE"))}</legend>");
            foreach (var q in b["LISTEQUESTION"].AsArray().OfType<JsonObject>())
            {
                string name = "q" + q.N("MIQD_N_ID"), val = q.S("MIQD_CH_VALEUR") ?? "", type = q.S("QUE_CH_TYPE_REPONSE");
                h.Append($"<p><label for=\"{name}\">{E(q.S("QUE_CH_TITRE"))}{(q.B("QUE_CH_OBLIGATOIRE") ? " *" : "")}</label><br>");
                h.Append(type switch
                {
                    "liste" => $"<select id=\"{name}\" name=\"{name}\"><option value=\"\"></option>" + string.Concat(q["LISTEREPONSE"].AsArray().OfType<JsonObject>()
                        .Select(o => $"<option value=\"{E(o.S("XXX_N_ID"))}\"{(o.S("XXX_N_ID") == val ? " selected" : "")}>{E(o.S("XXX_CH_VALEUR"))}</option>")) + "</select>",
                    "checkbox" => $"<input type=\"checkbox\" id=\"{name}\" name=\"{name}\" value=\"True\"{(val == "True" ? " checked" : "")}>",
                    "numerique" => $"<input type=\"number\" id=\"{name}\" name=\"{name}\" value=\"{E(val)}\">",
                    "date" => $"<input type=\"date\" id=\"{name}\" name=\"{name}\" value=\"{(DateTime.TryParseExact(val, "dd/MM/yyyy", null, 0, out var d) ? d.ToString("yyyy-MM-dd") : "")}\">",
                    "url" => $"<input type=\"url\" id=\"{name}\" name=\"{name}\" value=\"{E(val)}\">",
                    "text" => $"<input type=\"text\" id=\"{name}\" name=\"{name}\" value=\"{E(val)}\">",
                    _ => "",
                });
                h.Append("</p>");
            }
            h.Append("</fieldset>");
        }
        h.Append("<p><button type=\"submit\">Send</button></p></form>");
        return Results.Content(Html(r.Text(cdc["CDC_CH_COMMANDE"]), h.ToString()), "text/html; charset=utf-8");
    }

    static string E(string s) => WebUtility.HtmlEncode(s ?? "");
    static string Html(string title, string body) =>
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{E(title)}</title></head><body><h1>{E(title)}</h1>{body}</body></html>";

    public static string ContentType(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".pdf" => "application/pdf", ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".gif" => "image/gif",
        ".doc" => "application/msword", ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
        _ => "application/octet-stream",
    };

    const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

    // A one-page PDF showing a line of text.
    public static byte[] Pdf(string text)
    {
        var t = (text ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var content = $"BT /F1 18 Tf 72 770 Td ({t}) Tj ET";
        string[] objs =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.ASCII.GetByteCount(content)} >>\nstream\n{content}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        ];
        var sb = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objs.Length; i++) { offsets.Add(Encoding.ASCII.GetByteCount(sb.ToString())); sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
        var xref = Encoding.ASCII.GetByteCount(sb.ToString());
        sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) sb.Append($"{o:D10} 00000 n \n");
        sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(sb.ToString());
    }
}
