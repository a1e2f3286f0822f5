// Stands in for the company's back end: a replacement server written from the app's calls (src/Utils/UrlServices.cs).
// POST Send* store what they are sent (a parent's posted child lists replace its stored ones); Validate* check without writing.
using System.Globalization;
using System.Text.Json.Nodes;

namespace DrameVia.Server;

public static partial class Api
{
    // (list in the Enviar*Ent unit / DataServer, table). The Logueo tables are scoped to (iIdSondaje, fVersion).
    static readonly (string list, string table)[] SondajeLists =
    [
        ("SondajesCollar", "SondajeCollar"), ("SondajesSurvey", "SondajeSurvey"), ("SondajesCaracteristica", "SondajeCaracteristica"),
        ("SondajesTramoLogueado", "SondajeTramoLogueado"), ("SondajesRqd", "SondajeRqd"), ("SondajeFoto", "SondajeFoto"),
        ("SondajeFotoParticion", "SondajeFotoParticion"), ("SondajesAssay", "Muestra"),
        ("SondajesLogueoLitologia", "LogueoLitologia"), ("SondajesLogueoAlteracion", "LogueoAlteracion"),
        ("SondajesLogueoMineralogia", "LogueoMineralogia"), ("SondajesLogueoEstructura", "LogueoEstructura"),
        ("SondajesLogueoBrecha", "LogueoLitologiaBrecha"),
    ];
    static readonly (string list, string table)[] CanalLists =
    [
        ("CanalesSurvey", "CanalSurvey"), ("CanalesLitologia", "CanalLitologia"), ("CanalesAssay", "Muestra"),
        ("CanalesAlteracion", "CanalAlteracion"), ("CanalesMineralogia", "CanalMineralogia"), ("CanalesEstructura", "CanalEstructura"),
        ("CanalesLitologiaBrecha", "CanalLitologiaBrecha"),
    ];
    static readonly (string section, string table)[] TarjetaSections =
    [
        ("TarjetaAlteracion", "TarjetaAlteracion"), ("TarjetaEstructura", "TarjetaEstructura"), ("TarjetaLitologia", "TarjetaLitologia"),
        ("TarjetaMineralogia", "TarjetaMineralogia"), ("TarjetaDescriptor", "TarjetaHorizonteDescriptor"),
    ];

    /// The body as a list of units: one unit or an array of units, whatever the content type.
    static async Task<List<JsonObject>> Units(HttpRequest rq)
    {
        using var reader = new StreamReader(rq.Body);
        var text = await reader.ReadToEndAsync();
        JsonNode node;
        try { node = string.IsNullOrWhiteSpace(text) ? null : J.Parse(text); }
        catch (System.Text.Json.JsonException) { node = null; } // not JSON: answered as an empty batch (false)
        return node switch { JsonArray a => a.OfType<JsonObject>().ToList(), JsonObject o => [o], _ => [] };
    }

    static IEnumerable<JsonObject> List(JsonObject unit, string name) => (unit[name] as JsonArray)?.OfType<JsonObject>() ?? [];
    static bool IsDelete(JsonObject parent) => J.Eq(parent["SendTask"], "-3");
    static JsonValue Id(JsonObject row, string prop)
    {
        if (string.IsNullOrEmpty(J.S(row, prop))) J.Set(row, prop, Guid.NewGuid().ToString());
        return JsonValue.Create(J.S(row, prop));
    }
    static void Stamp(JsonObject row, JsonObject unit)
    {
        if (!J.Has(row, "iIdSede") || J.S(row, "iIdSede") == null)
            if (J.S(unit["Sede"] as JsonObject, "iIdSede") is { } s) row["iIdSede"] = long.Parse(s, CultureInfo.InvariantCulture);
    }

    static void DeleteChildren(string prop, string id, IEnumerable<string> tables)
    {
        foreach (var t in tables.Distinct()) db.Delete(t, r => J.Eq(r[prop], id));
    }

    static void SendSondaje(JsonObject unit)
    {
        var s = (JsonObject)unit["Sondaje"]!;
        var id = Id(s, "iIdSondaje");
        if (IsDelete(s))
        {
            db.Delete("Sondaje", r => J.Eq(r["iIdSondaje"], (string)id));
            DeleteChildren("iIdSondaje", (string)id, SondajeLists.Select(l => l.table).Append("SondajeVersion"));
            return;
        }
        Stamp(s, unit);
        var version = JsonValue.Create(J.D(s, "fVersion") ?? 0);
        // a posted collar list gives the hole the position of its highest coordinate type, as the app does offline
        var collar = List(unit, "SondajesCollar").OrderByDescending(c => J.D(c, "iIdTipoCoordenada") ?? 0).FirstOrDefault();
        if (collar != null)
            foreach (var p in new[] { "fEste", "fNorte", "fCota" }) s[p] = collar[p]?.DeepClone();
        db.Upsert("Sondaje", s);
        db.Upsert("SondajeVersion", J.Clone(s));
        foreach (var (list, table) in SondajeLists)
            if (unit[list] is JsonArray)
            {
                if (VersionedTables.Contains(table)) db.Replace(table, List(unit, list), ("iIdSondaje", id), ("fVersion", version));
                else db.Replace(table, List(unit, list), ("iIdSondaje", id));
            }
        if (collar == null) return;
        // and its azimuth and dip to the survey station at depth 0, made first when the hole has no survey
        var surveys = db.All("SondajeSurvey").Where(r => J.Eq(r["iIdSondaje"], (string)id)).ToList();
        var station = surveys.Count > 0 ? surveys.FirstOrDefault(r => J.D(r, "fProfundidad") == 0)
            : With(J.Obj(), ("iIdSondajeSurvey", Guid.NewGuid().ToString()), ("iIdSondaje", id.DeepClone()), ("fProfundidad", 0.0), ("fVersion", 1.0),
                ("bExportado", false), ("bActivo", true), ("vUsuarioCreacion", J.S(collar, "vUsuarioModificacion") ?? J.S(collar, "vUsuarioCreacion")), ("dFechaCreacion", Now));
        if (station == null) return;
        station["fAzimuth"] = collar["fAzimuth"]?.DeepClone();
        station["fDip"] = collar["fDip"]?.DeepClone();
        db.Upsert("SondajeSurvey", station);
    }

    static string SendCanal(JsonObject unit)
    {
        if (unit["Canal"] is not JsonObject c) return "-1|No se envió el canal";
        var id = Id(c, "iIdCanal");
        if (IsDelete(c))
        {
            db.Delete("Canal", r => J.Eq(r["iIdCanal"], (string)id));
            DeleteChildren("iIdCanal", (string)id, CanalLists.Select(l => l.table));
            return "true";
        }
        Stamp(c, unit);
        db.Upsert("Canal", c);
        foreach (var (list, table) in CanalLists)
            if (unit[list] is JsonArray) db.Replace(table, List(unit, list), ("iIdCanal", id));
        return "true";
    }

    static void SendTarjeta(JsonObject unit)
    {
        var t = (JsonObject)unit["Tarjeta"]!;
        var id = Id(t, "iIdMuestra");
        var tables = TarjetaSections.Select(x => x.table).Append("TarjetaLitologiaBrecha");
        if (IsDelete(t))
        {
            db.Delete("Muestra", r => J.Eq(r["iIdMuestra"], (string)id));
            DeleteChildren("iIdMuestra", (string)id, tables);
            return;
        }
        Stamp(t, unit);
        if (J.S(t, "iIdTipoMuestra") == null) t["iIdTipoMuestra"] = 1;
        db.Upsert("Muestra", t);
        foreach (var (section, table) in TarjetaSections) // a card's single sections: null deletes
            db.Replace(table, unit[section] is JsonObject o ? [o] : [], ("iIdMuestra", id));
        if (unit["TarjetaLitologiaBrecha"] is JsonArray)
            db.Replace("TarjetaLitologiaBrecha", List(unit, "TarjetaLitologiaBrecha"), ("iIdMuestra", id));
    }

    static void SendDespacho(JsonObject unit)
    {
        var d = (JsonObject)unit["Despacho"]!;
        var id = Id(d, "iIdDespacho");
        string sid = (string)id;
        void Release(Func<JsonObject, bool> which) =>
            db.Upsert("Muestra", db.All("Muestra").Where(m => J.Eq(m["iIdDespacho"], sid) && which(m)).Select(m => { m["iIdDespacho"] = null; return m; }).ToList());
        if (IsDelete(d))
        {
            db.Delete("Despacho", r => J.Eq(r["iIdDespacho"], sid));
            DeleteChildren("iIdDespacho", sid, ["DespachoTramo", "MuestraControl"]);
            Release(_ => true);
            return;
        }
        Stamp(d, unit);
        db.Upsert("Despacho", d);
        if (unit["DespachoTramos"] is JsonArray) db.Replace("DespachoTramo", List(unit, "DespachoTramos"), ("iIdDespacho", id));
        if (unit["Muestras"] is JsonArray)
        {
            var posted = List(unit, "Muestras").Select(m => { var c = J.Clone(m); Id(c, "iIdMuestra"); c["iIdDespacho"] = sid; return c; }).ToList();
            db.Upsert("Muestra", posted);
            // A sample stays on the shipment while one of its bag ranges holds it: a range save posts only that range's
            // samples, a range delete and the QAQC saves post the shipment's whole list.
            var ranges = db.All("DespachoTramo").Where(t => J.Eq(t["iIdDespacho"], sid)).ToList();
            Release(m => !(long.TryParse(J.S(m, "vMuestra"), out var n) && ranges.Any(t => n >= J.D(t, "iDesde") && n <= J.D(t, "iHasta"))));
        }
        if (unit["MuestrasControlEstandar"] is JsonArray || unit["MuestrasControlDuplicadas"] is JsonArray)
            db.Replace("MuestraControl", List(unit, "MuestrasControlEstandar").Concat(List(unit, "MuestrasControlDuplicadas")), ("iIdDespacho", id));
    }

    static readonly object sendGate = new(); // one send at a time: replace-by-parent is delete + insert

    static async Task<IResult> Each(HttpRequest rq, string parent, Action<JsonObject> send)
    {
        var units = await Units(rq);
        if (units.Count == 0 || units.Any(u => u[parent] is not JsonObject)) return Json(false);
        lock (sendGate) foreach (var u in units) send(u);
        return Json(true);
    }

    static void MapPosts(WebApplication app)
    {
        app.MapPost("/api/sondaje/SendSondaje", (HttpRequest rq) => Each(rq, "Sondaje", SendSondaje));
        app.MapPost("/api/sondaje/SendSondajeVersion", (HttpRequest rq) => Each(rq, "Sondaje", SendSondaje));
        app.MapPost("/api/tarjeta/SendTarjeta", (HttpRequest rq) => Each(rq, "Tarjeta", SendTarjeta));
        app.MapPost("/api/Despacho/SendDespacho", (HttpRequest rq) => Each(rq, "Despacho", SendDespacho));
        app.MapPost("/api/MuestraControl/addMuestraControl", (HttpRequest rq) => Each(rq, "MuestraControl", u =>
        {
            var mc = (JsonObject)u["MuestraControl"]!;
            Id(mc, "iIdMuestraControl");
            Stamp(mc, u);
            db.Upsert("MuestraControl", mc);
        }));
        app.MapPost("/api/Canal/SendCanal", async (HttpRequest rq) =>
        {
            var units = await Units(rq);
            if (units.Count == 0) return Results.Text("-1|No se recibió ningún canal", "text/plain");
            lock (sendGate)
                foreach (var u in units)
                    if (SendCanal(u) is var r && r != "true") return Results.Text(r, "text/plain");
            return Results.Text("true", "application/json");
        });

        app.MapPost("/api/sondaje/ValidateSondaje", async (HttpRequest rq) => Json((await Units(rq)).Select(u => Validate(u, "Sondaje", "vSondaje", "iIdSondaje",
            SondajeLists.Where(l => l.table != "Muestra").Select(l => l.list), "SondajesAssay"))));
        app.MapPost("/api/Canal/ValidateCanal", async (HttpRequest rq) => Json((await Units(rq)).Select(u => Validate(u, "Canal", "vCanal", "iIdCanal",
            CanalLists.Where(l => l.table != "Muestra").Select(l => l.list), "CanalesAssay"))));
        app.MapPost("/api/tarjeta/Validatetarjeta", async (HttpRequest rq) => Json((await Units(rq)).Select(u => Validate(u, "Tarjeta", "vMuestra", "iIdMuestra",
            [], null))));
        app.MapPost("/api/Despacho/ValidateDespacho", async (HttpRequest rq) => Json((await Units(rq)).Select(u => Validate(u, "Despacho", "vDespacho", "iIdDespacho",
            [], null))));
    }

    /// One ValidateSodajeEnt per unit; nothing is written.
    static JsonObject Validate(JsonObject unit, string parentName, string codeProp, string idProp, IEnumerable<string> intervalLists, string assayList)
    {
        var p = unit[parentName] as JsonObject ?? J.Obj();
        var errors = new List<string>();
        string code = J.S(p, codeProp), id = J.S(p, idProp);
        string table = parentName == "Tarjeta" ? "Muestra" : parentName;
        if (string.IsNullOrWhiteSpace(code)) errors.Add($"Falta el código ({codeProp})");
        var same = db.All(table).Where(r => J.Eq(r[codeProp], code)).ToList();
        if (same.Any(r => !J.Eq(r[idProp], id))) errors.Add($"El código {code} ya existe con otro identificador");
        if (same.Any(r => J.Eq(r[idProp], id) && J.B(r, "bBloqueado"))) errors.Add($"{code} está bloqueado");
        var proj = db.All("Proyecto").FirstOrDefault(x => J.Eq(x["iIdProyecto"], J.S(p, "iIdProyecto")));
        if (proj == null) errors.Add("El proyecto no existe");

        var counts = new List<string>();
        void Intervals(string list, IEnumerable<JsonObject> rows, string from = "fDesde", string to = "fHasta")
        {
            var sorted = rows.OrderBy(r => J.D(r, from) ?? 0).ToList();
            counts.Add($"{list}: {sorted.Count}");
            double? prev = null;
            foreach (var r in sorted)
            {
                double? a = J.D(r, from), b = J.D(r, to);
                if (a == null || b == null) continue;
                if (a > b || (from == "fDesde" && a == b)) errors.Add($"{list}: desde {a} no es menor que hasta {b}");
                if (prev != null && a < prev) errors.Add($"{list}: el tramo {a}-{b} se superpone");
                prev = Math.Max(prev ?? double.MinValue, b.Value);
            }
        }
        foreach (var list in intervalLists)
            if (List(unit, list).Any(r => J.Has(r, "fDesde") && J.Has(r, "fHasta"))) Intervals(list, List(unit, list));
            else counts.Add($"{list}: {List(unit, list).Count()}");
        var samples = assayList == null ? (parentName == "Tarjeta" ? [p] : []) : List(unit, assayList).ToList();
        if (assayList != null) Intervals(assayList, samples);
        foreach (var m in samples)
            foreach (var other in db.All("Muestra").Where(x => J.Eq(x["vMuestra"], J.S(m, "vMuestra")) && !J.Eq(x["iIdMuestra"], J.S(m, "iIdMuestra"))))
                errors.Add($"La muestra {J.S(m, "vMuestra")} ya existe en otro registro");
        if (parentName == "Despacho")
        {
            Intervals("DespachoTramos", List(unit, "DespachoTramos"), "iDesde", "iHasta");
            var dispatches = db.All("Despacho");
            foreach (var t in List(unit, "DespachoTramos"))
                for (long n = (long)(J.D(t, "iDesde") ?? 0); n <= (long)(J.D(t, "iHasta") ?? -1) && n - (long)(J.D(t, "iDesde") ?? 0) < 100000; n++)
                    foreach (var m in db.All("Muestra").Where(x => J.Eq(x["vMuestra"], n.ToString(CultureInfo.InvariantCulture)) && J.S(x, "iIdDespacho") != null && !J.Eq(x["iIdDespacho"], id)))
                        errors.Add($"La muestra {n} ya está en el despacho {J.Lookup(dispatches, "iIdDespacho", J.S(m, "iIdDespacho"), "vDespacho")}");
        }

        var o = J.Obj();
        o[codeProp] = code;
        o["vDescripcion"] = J.S(p, "vDescripcion") ?? J.S(p, "vObservacion") ?? "";
        o["Mina_Proyecto"] = J.S(proj, "vDescripcion") ?? "";
        o["vUsuarioCreacion"] = J.S(p, "vUsuarioCreacion") ?? "";
        o["dFechaCreacion"] = J.S(p, "dFechaCreacion") ?? Now;
        o["bEstado"] = errors.Count == 0;
        o["vError"] = string.Join("; ", errors.Distinct());
        o["Color"] = errors.Count == 0 ? 0 : 1;
        o["Datos"] = string.Join(", ", counts);
        return o;
    }
}
