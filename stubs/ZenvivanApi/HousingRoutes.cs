// Stand-in for the Zenvivan API's Accommodation and School routes: proposed properties, their media, agreements, school visits and photos.
using System.Text.Json.Nodes;

namespace ZenvivanApi;

public static class HousingRoutes
{
    public static void Map(IEndpointRouteBuilder g, Store s)
    {
        const string P = "Accommodation/Properties/";

        JsonArray Properties(Req r, bool preselectedOnly)
        {
            var dpr = r.L("IdService");
            return r.OutList(s.Rows("properties", "FAMS_N_ID", r.File(r.L("IdFile")).N("FAMS_N_ID"))
                .Where(p => (dpr == 0 || p.N("DPR_N_ID") == dpr) && (!preselectedOnly || p.B("MVL_CH_PRESELECTION"))));
        }

        g.Get(P + "ListProperties", s, r => Api.Ok(Properties(r, false)));
        g.Get(P + "ListAccommodationPreselected", s, r => Api.Ok(Properties(r, true)));

        g.Post(P + "ListMedia", s, r =>
        {
            var p = s.Get("properties", "MVL_N_ID", r.L("IdProperty")) ?? throw Req.Refuse("Unknown property");
            return Api.Ok(r.OutList(s.Rows("media", "MVL_N_ID", p.N("MVL_N_ID"))));
        });

        g.Post(P + "UpdateAccommodation", s, r =>
        {
            var p = s.Get("properties", "MVL_N_ID", r.B.N("menuLisAccommodationId")) ?? throw Req.Refuse("Unknown property");
            var ranking = r.B["ranking"] == null ? (long?)null : r.B.N("ranking");
            var others = s.Rows("properties", "DPR_N_ID", p.N("DPR_N_ID")).Where(o => o != p).ToList();
            // A ranking stays unique within the service: the property holding it takes the one given up.
            if (ranking > 0 && others.FirstOrDefault(o => o.N("MVL_N_CLASSEMENT_FAMILLE") == ranking) is { } holder)
                holder["MVL_N_CLASSEMENT_FAMILLE"] = p["MVL_N_CLASSEMENT_FAMILLE"]?.DeepClone();
            p["MVL_N_CLASSEMENT_FAMILLE"] = ranking is > 0 ? ranking : null;
            p["MVL_CH_COMMENTAIRES_FAMILLE_MOBILE"] = r.B.S("menuLisFamilyFriendlyComment");
            return Api.Ack();
        });

        g.Get(P + "ListAgreements", s, r => Api.Ok(new JsonArray(s.Rows("agreements", "FAMS_N_ID", r.File(r.L("IdFile")).N("FAMS_N_ID")).Select(a =>
        {
            var o = r.OutObj(a);
            foreach (var k in new[] { "FCO_DT_DATE_CONTRAT", "FCO_DT_DEBUT", "FCO_DT_FIN" }) o[k] = J.Date(a[k]) is { } d ? d.ToString("yyyy-MM-dd'T'HH:mm:ss") : J.NoDate;
            return (JsonNode)o;
        }).ToArray())));

        g.Get("School/Visits/ListSchool", s, r =>
        {
            var dpr = r.L("IdService");
            return Api.Ok(r.OutList(s.Rows("schools", "FAMS_N_ID", r.File(r.L("IdFile")).N("FAMS_N_ID"))
                .Where(c => dpr == 0 || c.N("DPR_N_ID") == dpr).OrderBy(c => J.Date(c["FIT_DT_DEBUT"]))));
        });

        g.Get("Common/POI/ListPhotoCI", s, r =>
        {
            var school = s.Get("schools", "CIN_N_ID", r.L("IdCi")) ?? throw Req.Refuse("Unknown school");
            return Api.Ok(r.OutList(s.Rows("photosCI", "CIN_N_ID", school.N("CIN_N_ID"))));
        });
    }
}
