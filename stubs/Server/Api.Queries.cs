// Stands in for the company's back end: a replacement server written from the app's calls (src/Utils/UrlServices.cs).
// GET endpoints that compute something (server.md §4.4) and the IT-admin endpoints (§4.6).
using System.Globalization;
using System.Text.Json.Nodes;

namespace DrameVia.Server;

public static partial class Api
{
    static readonly string[] MaestrasLists =
    [
        "SistemaPrefijoEnt", "MetodoPreparacionEnt", "LaboratorioEnt", "ConjuntoAnalisisEnt", "TipoMuestreoEnt", "ProspectoEnt",
        "SistemaUsuarioEnt", "SistemaUsuarioValorOrganizacionalEnt", "ConjuntoAnalisisMetodoEnt", "ProyectoEnt", "SubTipoMuestraEnt",
        "TipoMuestraEnt", "LitologiaEnt", "LitologiaSubtipoEnt", "LitologiaComposicionEnt", "MetodoMuestreoEnt", "AlteracionEnt",
        "AlteracionIntensidadEnt", "AlteracionEstiloEnt", "MineralEnt", "MineralEstiloEnt", "EstructuraEnt", "TipoRellenoEnt",
        "ComposicionBrechaEnt", "TexturaBrechaEnt", "ProyectoDatumEnt", "DatumEnt", "MetodoCalculoEnt", "NivelEnt", "LaborEnt", "CorteEnt",
        "MetodoLaboratorioEnt", "SistemaUsuarioOpcionesAccionesEnt", "SistemaOpcionesEnt", "ZonaProyectoEnt", "CompaniaPerforadoraEnt",
        "LitologiaFormaEnt", "FormacionEnt", "LitologiaAmbienteEnt", "TamanoGranoEnt", "LitologiaTexturaEnt", "ZonaMineralizadaEnt",
        "LitologiaInterpretadaEnt", "AlteracionInterpretadaEnt", "HorizonteDescriptorEnt", "HorizonteEnt", "Tamiz", "TipoSuperficieEnt",
        "MaterialMuestreoEnt", "SedeEnt", "SistemaMensajes",
    ];

    static IEnumerable<JsonObject> UserRows(string table, string user) =>
        db.All(table).Where(r => string.IsNullOrEmpty(user) || J.Eq(r["vUsuario"], user));

    static string[] Vo(JsonObject r) => (J.S(r, "vValor") ?? "").Split(',');

    static void MapSeguridad(WebApplication app)
    {
        app.MapGet("/api/seguridad/user", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var user = db.All("SistemaUsuario").FirstOrDefault(u => J.Eq(u["vUsuario"], Q(q, "username").Trim()) && J.B(u, "bActivo"));
            if (user == null || Des.Decrypt(J.S(user, "vClave")) != Q(q, "password")) return Json((JsonNode)null);
            var site = Site(q);
            var abbrev = Q(q, "abreviatura") is { Length: > 0 } a ? a : J.S(site, "vAbreviatura");
            bool allowed = UserRows("SistemaUsuarioValorOrganizacional", J.S(user, "vUsuario"))
                .Any(r => Vo(r).Length > 1 && Vo(r)[1].Equals(abbrev, StringComparison.OrdinalIgnoreCase));
            user["vObservacion"] = allowed ? "" : "El usuario no tiene permiso en la sede " + abbrev;
            return Json(user);
        });

        app.MapGet("/api/seguridad/Maestras", (HttpRequest rq) =>
        {
            var site = Site(rq.Query);
            var m = J.Obj();
            foreach (var p in MaestrasLists)
            {
                var table = p.EndsWith("Ent") ? p[..^3] : p;
                m[p] = J.Arr(Out(Rows(table, site), site));
            }
            return Json(m);
        });

        app.MapGet("/api/seguridad/GetOpcionByUsuario", (HttpRequest rq) =>
        {
            var site = Site(rq.Query);
            var user = Q(rq.Query, "vUsuario");
            var o = J.Obj();
            o["Usuario"] = J.Arr(UserRows("SistemaUsuario", user));
            o["OpcionesAcciones"] = J.Arr(UserRows("SistemaUsuarioOpcionesAcciones", user));
            o["ValorOrganizacional"] = J.Arr(UserRows("SistemaUsuarioValorOrganizacional", user));
            o["Sedes"] = J.Arr(db.All("Sede"));
            o["Proyectos"] = J.Arr(Rows("Proyecto", site));
            return Json(o);
        });

        app.MapGet("/api/Seguridad/SaveSistemaUsuarioSesion", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var tipo = Q(q, "iIdTipoSesion");
            var prefijo = db.All("SistemaPrefijo").FirstOrDefault(p => J.Eq(p["iIdSistemaPrefijo"], tipo));
            var s = J.Obj();
            s["iIdTipoSesion"] = long.TryParse(tipo, out var t) ? t : 0;
            s["iIdSede"] = long.TryParse(Q(q, "iIdSede"), out var sd) ? sd : long.Parse(SiteId(Site(q)) ?? "0");
            s["vUsuario"] = Q(q, "vUsuario");
            s["vTipoSesion"] = J.S(prefijo, "vDescripcion") ?? "";
            s["vPc"] = Q(q, "vPc");
            s["vIp"] = Q(q, "vIp");
            s["vVersionAPP"] = Q(q, "vVersionAPP");
            s["dFecha"] = Now;
            db.Upsert("SistemaUsuarioSesion", s);
            return Json(true);
        });

        app.MapGet("/api/Seguridad/SearchSistemaUsuarioSesion", (HttpRequest rq) =>
        {
            var q = rq.Query;
            string tipo = Q(q, "iTipoSesion"), user = Q(q, "vUsuario");
            return Json(Rows("SistemaUsuarioSesion", Site(q))
                .Where(r => Between(r, "dFecha", Q(q, "dFechaInicio"), Q(q, "dFechaFin")))
                .Where(r => Empty(tipo) || J.Eq(r["iIdTipoSesion"], tipo))
                .Where(r => string.IsNullOrEmpty(user) || J.Eq(r["vUsuario"], user))
                .OrderByDescending(r => J.S(r, "dFecha")));
        });

        app.MapGet("/api/seguridad/SistemaUsuarioSeguridadSearchList", (HttpRequest rq) =>
        {
            string sede = Q(rq.Query, "vAbreviaturaSede"), user = Q(rq.Query, "vUsuario");
            var users = db.All("SistemaUsuario");
            var rows = from v in UserRows("SistemaUsuarioValorOrganizacional", user)
                       let parts = Vo(v)
                       where parts.Length > 2 && (string.IsNullOrEmpty(sede) || parts[1].Equals(sede, StringComparison.OrdinalIgnoreCase))
                       let u = users.FirstOrDefault(x => J.Eq(x["vUsuario"], J.S(v, "vUsuario")))
                       where u != null
                       select With(J.Clone(u), ("vSede", parts[1]), ("vProyecto", parts[2]), ("vUserSca", parts[0]));
            return Json(rows);
        });

        app.MapGet("/api/seguridad/DataServerSearchSync", (HttpRequest rq) => Json(DataServer(rq.Query, false)));
        app.MapGet("/api/seguridad/dataserver", (HttpRequest rq) => Json(DataServer(rq.Query, true)));
    }

    static JsonObject With(JsonObject o, params (string k, JsonNode v)[] props)
    {
        foreach (var (k, v) in props) J.Set(o, k, v);
        return o;
    }

    static bool ParentMatch(JsonObject r, IQueryCollection q, string codeProp, string codeParam, string projectParam = "iIdProyecto") =>
        (Q(q, codeParam) is not { Length: > 0 } code || J.Contains(r, codeProp, code))
        && Between(r, "dFechaCreacion", Q(q, "dateInit"), Q(q, "dateEnd"))
        && (Empty(Q(q, projectParam)) || J.Eq(r["iIdProyecto"], Q(q, projectParam)));

    static JsonObject DataServer(IQueryCollection q, bool children)
    {
        var site = Site(q);
        var holes = Rows("Sondaje", site).Where(r => ParentMatch(r, q, "vSondaje", "holeId", "idProyecto")).ToList();
        var chans = Rows("Canal", site).Where(r => ParentMatch(r, q, "vCanal", "holeId", "idProyecto")).ToList();
        var cards = Rows("Muestra", site).Where(r => J.Eq(r["iIdTipoMuestra"], "1") && ParentMatch(r, q, "vMuestra", "holeId", "idProyecto")).ToList();
        var o = J.Obj();
        o["Sede"] = site?.DeepClone();
        o["Sondaje"] = J.Arr(holes); o["Canal"] = J.Arr(chans); o["TarjetasAssay"] = J.Arr(cards);
        if (!children) return o;
        HashSet<string> Ids(List<JsonObject> rows, string p) => rows.Select(r => J.S(r, p)?.ToLowerInvariant()).Where(s => s != null).ToHashSet();
        var hIds = Ids(holes, "iIdSondaje"); var cIds = Ids(chans, "iIdCanal"); var tIds = Ids(cards, "iIdMuestra");
        JsonArray Of(string table, string p, HashSet<string> ids) => J.Arr(db.All(table).Where(r => ids.Contains(J.S(r, p)?.ToLowerInvariant() ?? "")));
        foreach (var (k, t) in SondajeLists) o[k] = Of(t, "iIdSondaje", hIds);
        foreach (var (k, t) in CanalLists) o[k] = Of(t, "iIdCanal", cIds);
        foreach (var (k, t) in new[] { ("TarjetaAlteracion", "TarjetaAlteracion"), ("TarjetaEstructura", "TarjetaEstructura"),
                     ("TarjetaLitologiaBrecha", "TarjetaLitologiaBrecha"), ("TarjetaLitologia", "TarjetaLitologia"), ("TarjetaMineralogia", "TarjetaMineralogia") })
            o[k] = Of(t, "iIdMuestra", tIds);
        foreach (var (prefix, assay) in new[] { ("Sondaje", "SondajesAssay"), ("Canales", "CanalesAssay") })
        {
            var dIds = o[assay]!.AsArray().OfType<JsonObject>().Select(m => J.S(m, "iIdDespacho")?.ToLowerInvariant()).Where(s => s != null).ToHashSet();
            o[prefix + "Despacho"] = Of("Despacho", "iIdDespacho", dIds);
            o[prefix + "DespachoTramos"] = Of("DespachoTramo", "iIdDespacho", dIds);
            o[prefix + "MuestrasControl"] = Of("MuestraControl", "iIdDespacho", dIds);
        }
        return o;
    }

    static void MapQueries(WebApplication app)
    {
        app.MapGet("/api/Sondaje/SearchSondajeProject", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var site = Site(q);
            var withSample = SampleOwners(site, Q(q, "vMuestra"), "iIdSondaje");
            var projects = db.All("Proyecto");
            return Json(Rows("Sondaje", site).Where(r => ParentMatch(r, q, "vSondaje", "vSondaje") && (withSample == null || withSample.Contains(J.S(r, "iIdSondaje")?.ToLowerInvariant()))).Select(r =>
            {
                // the list's project column
                r["vNameProject"] = J.Lookup(projects, "iIdProyecto", J.S(r, "iIdProyecto"), "vDescripcion");
                return r;
            }));
        });
        app.MapGet("/api/Canal/SearchCanal", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var site = Site(q);
            var withSample = SampleOwners(site, Q(q, "vMuestra"), "iIdCanal");
            var projects = db.All("Proyecto"); var prospects = db.All("Prospecto");
            return Json(Rows("Canal", site).Where(r => ParentMatch(r, q, "vCanal", "vCanal") && (withSample == null || withSample.Contains(J.S(r, "iIdCanal")?.ToLowerInvariant())))
                .OrderBy(r => J.Eq(r["vCanal"], Q(q, "vCanal")) ? 0 : 1) // an exact code first: the collar screen's "exists" check
                .Select(r =>
                {
                    // the list's project and veta columns, as the hole and card searches name them
                    r["vNameProject"] = J.Lookup(projects, "iIdProyecto", J.S(r, "iIdProyecto"), "vDescripcion");
                    r["vNameProspecto"] = J.Lookup(prospects, "iIdProspecto", J.S(r, "iIdProspecto"), "vAbreviatura");
                    return r;
                }));
        });
        app.MapGet("/api/Tarjeta/SearchTarjeta", (HttpRequest rq) =>
        {
            var projects = db.All("Proyecto"); var prospects = db.All("Prospecto");
            return Json(Rows("Muestra", Site(rq.Query)).Where(r => J.Eq(r["iIdTipoMuestra"], "1") && ParentMatch(r, rq.Query, "vMuestra", "vMuestra")).Select(r =>
            {
                // the list's project and veta columns, named as the app's offline search names them
                r["vNameProject"] = J.Lookup(projects, "iIdProyecto", J.S(r, "iIdProyecto"), "vDescripcion");
                r["vNameProspecto"] = J.Lookup(prospects, "iIdProspecto", J.S(r, "iIdProspecto"), "vAbreviatura");
                return r;
            }));
        });
        app.MapGet("/api/Despacho/SearchDespacho", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var site = Site(q);
            var code = Q(q, "vMuestraControl");
            HashSet<string> owners = code == "" ? null : Rows("MuestraControl", site).Where(m => J.Contains(m, "vMuestraControl", code))
                .Select(m => J.S(m, "iIdDespacho")?.ToLowerInvariant()).ToHashSet();
            var labs = db.All("Laboratorio"); var projects = db.All("Proyecto");
            return Json(Rows("Despacho", site).Where(r => ParentMatch(r, q, "vDespacho", "vDespacho") && (owners == null || owners.Contains(J.S(r, "iIdDespacho")?.ToLowerInvariant()))).Select(r =>
            {
                // the list's laboratory and project columns
                r["vDescripcionLaboratory"] = J.Lookup(labs, "iIdLaboratorio", J.S(r, "iIdLaboratorio"), "vDescripcion");
                r["vNameProject"] = J.Lookup(projects, "iIdProyecto", J.S(r, "iIdProyecto"), "vDescripcion");
                return r;
            }));
        });

        app.MapGet("/api/MuestraControl/MuestraControlByDespacho", (HttpRequest rq) =>
        {
            var samples = db.All("Muestra");
            var types = db.All("TipoMuestra"); var subtypes = db.All("SubTipoMuestra");
            return Json(Filter("MuestraControl", rq.Query, "iIdDespacho").Select(mc =>
            {
                var m = samples.FirstOrDefault(s => J.Eq(s["iIdMuestra"], J.S(mc, "iIdMuestra")));
                mc["Muestra"] = J.S(m, "vMuestra") ?? "";
                // the lists' and reports' type columns
                mc["TipoMuestra"] = J.Lookup(types, "iIdTipoMuestra", J.S(mc, "iIdTipoMuestraControl"), "vDescripcion");
                mc["TipoQAQC"] = J.Lookup(subtypes, "iIdSubTipoMuestra", J.S(mc, "iIdSubTipoMuestraControl"), "vDescripcion");
                return mc;
            }));
        });

        app.MapGet("/api/MuestraControl/SondajeGraficoLogueo", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var id = Q(q, "ID");
            var hole = db.All("Sondaje").FirstOrDefault(s => J.Eq(s["iIdSondaje"], id));
            var table = Q(q, "tipoLogueo").ToUpperInvariant() switch
            { "L" => "LogueoLitologia", "A" => "LogueoAlteracion", "M" => "LogueoMineralogia", "E" => "LogueoEstructura", _ => null };
            if (table != null)
            {
                var rows = Intervals(table, id, J.D(hole, "fVersion"));
                if (rows.Count == 0) return Json(new JsonArray());
                var o = J.Obj(); o["fMaxHasta"] = rows.Max(r => J.D(r, "fHasta") ?? 0); o["iIdSondaje"] = id;
                return Json(new JsonArray(o));
            }
            var types = db.All("TipoMuestra");
            return Json(db.All("Muestra").Where(m => J.Eq(m["iIdSondaje"], id)).GroupBy(m => J.S(m, "iIdTipoMuestra") ?? "").Select(g =>
            {
                var o = J.Obj();
                o["TipoMuestra"] = J.Lookup(types, "iIdTipoMuestra", g.Key, "vDescripcion") ?? g.Key;
                o["iCantidad"] = g.Count();
                return o;
            }));
        });

        app.MapGet("/api/MuestraControl/SondajePorcAvanceLogueo", (HttpRequest rq) =>
        {
            var id = Q(rq.Query, "ID");
            var hole = db.All("Sondaje").FirstOrDefault(s => J.Eq(s["iIdSondaje"], id));
            double depth = J.D(hole, "fProfundidad") ?? 0;
            var v = J.D(hole, "fVersion");
            return Json(new[] { "LogueoLitologia", "LogueoAlteracion", "LogueoMineralogia", "LogueoEstructura", "SondajeRqd" }.Select(t =>
            {
                var rows = t == "SondajeRqd" ? db.All(t).Where(r => J.Eq(r["iIdSondaje"], id)).ToList() : Intervals(t, id, v);
                double sum = rows.Sum(r => (J.D(r, "fHasta") ?? 0) - (J.D(r, "fDesde") ?? 0));
                var o = J.Obj();
                o["dPorcAvance"] = depth > 0 ? Math.Min(100, Math.Round(100 * sum / depth, 2)) : 0;
                o["TipoMuestra"] = t;
                return o;
            }));
        });

        app.MapGet("/api/Administracion/AllDespachoTramoResumen", (HttpRequest rq) =>
        {
            var id = Q(rq.Query, "ID");
            var types = db.All("TipoMuestra");
            var typeIds = db.All("Muestra").Where(m => J.Eq(m["iIdDespacho"], id)).Select(m => J.S(m, "iIdTipoMuestra"))
                .Concat(db.All("MuestraControl").Where(m => J.Eq(m["iIdDespacho"], id)).Select(m => J.S(m, "iIdTipoMuestraControl")));
            return Json(typeIds.GroupBy(t => t ?? "").Select(g =>
            {
                var o = J.Obj();
                o["iIdDespacho"] = id;
                o["vAbreviatura"] = J.Lookup(types, "iIdTipoMuestra", g.Key, "vAbreviatura") ?? g.Key;
                o["Cant"] = g.Count();
                return o;
            }));
        });

        app.MapGet("/api/Muestra/ValidaExistMuestra", (HttpRequest rq) => Json(ValidaMuestra(Q(rq.Query, "ID"))));
        app.MapGet("/api/Muestra/ValidaExistMuestraInAllMuestra", (HttpRequest rq) =>
        {
            var q = rq.Query;
            if (!Q(q, "vTable").Equals("SampleInDespatch", StringComparison.OrdinalIgnoreCase)) return Json(ValidaMuestra(Q(q, "vMuestra")));
            var dispatches = db.All("Despacho");
            foreach (var m in db.All("Muestra").Where(m => J.Eq(m["vMuestra"], Q(q, "vMuestra")) && J.S(m, "iIdDespacho") != null))
            {
                var d = dispatches.FirstOrDefault(x => J.Eq(x["iIdDespacho"], J.S(m, "iIdDespacho")));
                if (d != null && !J.Eq(d["vDespacho"], Q(q, "vSondaje")))
                {
                    var o = J.Obj();
                    o["VTabla"] = "Muestra"; o["VMuestra"] = $"La muestra {J.S(m, "vMuestra")} ya está en el despacho {J.S(d, "vDespacho")}";
                    o["IIdMuestra"] = J.S(m, "iIdMuestra"); o["IIdDespacho"] = J.S(d, "iIdDespacho"); o["VDespacho"] = J.S(d, "vDespacho");
                    o["BExisteMuestraenBD"] = true;
                    return Json(new JsonArray(o));
                }
            }
            return Json(new JsonArray());
        });

        app.MapGet("/api/Overlap/GetAllOverlapsSearchList", (HttpRequest rq) =>
        {
            var q = rq.Query;
            var site = SiteBy(Q(q, "conn1"), null, Q(q, "vSede"));
            var proj = db.All("Proyecto").FirstOrDefault(p => J.Eq(p["vAbreviatura"], Q(q, "vProyecto")));
            var result = new List<JsonObject>();
            foreach (var h in Rows("Sondaje", site).Where(h => J.Contains(h, "vSondaje", Q(q, "vHoleId"))
                         && (Q(q, "vProyecto") == "" || (proj != null && J.Eq(h["iIdProyecto"], J.S(proj, "iIdProyecto"))))))
            {
                string id = J.S(h, "iIdSondaje");
                var v = J.D(h, "fVersion");
                var tables = new Dictionary<string, List<JsonObject>>
                {
                    ["Muestra"] = db.All("Muestra").Where(r => J.Eq(r["iIdSondaje"], id)).ToList(),
                    ["SondajeRqd"] = db.All("SondajeRqd").Where(r => J.Eq(r["iIdSondaje"], id)).ToList(),
                    ["SondajeTramoLogueado"] = db.All("SondajeTramoLogueado").Where(r => J.Eq(r["iIdSondaje"], id)).ToList(),
                };
                foreach (var t in VersionedTables) tables[t] = Intervals(t, id, v);
                foreach (var (t, rows) in tables)
                {
                    double? prev = null;
                    foreach (var r in rows.OrderBy(r => J.D(r, "fDesde") ?? 0))
                    {
                        double from = J.D(r, "fDesde") ?? 0, to = J.D(r, "fHasta") ?? 0;
                        if (prev is { } p && from < p)
                        {
                            var o = J.Obj();
                            o["vHoleId"] = J.S(h, "vSondaje"); o["vType"] = "Overlap"; o["vTable"] = t;
                            o["vSampleID"] = J.S(r, "vMuestra") ?? J.S(r, "iId" + t);
                            o["fFrom"] = from; o["fTo"] = to;
                            o["vMessage"] = $"{from.ToString(CultureInfo.InvariantCulture)}-{to.ToString(CultureInfo.InvariantCulture)} se superpone con el tramo anterior (hasta {p.ToString(CultureInfo.InvariantCulture)})";
                            o["dDate"] = Now;
                            result.Add(o);
                        }
                        prev = Math.Max(prev ?? double.MinValue, to);
                    }
                }
            }
            return Json(result);
        });

        app.MapGet("/api/Reporte/GetDatosHojaLogueo", (HttpRequest rq) => Json(HojaLogueo(rq.Query)));

        app.MapGet("/api/ReporteUsuario/SavePreferenciaUsuario", (HttpRequest rq) =>
        {
            var q = rq.Query;
            string sede = Q(q, "iIdSede"), rep = Q(q, "iIdSistemaReporte"), user = Q(q, "vUsuario");
            db.Delete("ReporteUsuario", r => J.Eq(r["iIdSede"], sede) && J.Eq(r["iIdSistemaReporte"], rep) && J.Eq(r["vUsuario"], user));
            var rows = Q(q, "vPreferences").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(p =>
            {
                int comma = p.IndexOf(',');
                var o = J.Obj();
                o["iIdSede"] = sede; o["iIdSistemaReporte"] = rep; o["vUsuario"] = user;
                o["ControlName"] = comma < 0 ? p : p[..comma];
                o["ControlValue"] = comma < 0 ? "" : p[(comma + 1)..];
                return o;
            });
            db.Upsert("ReporteUsuario", rows);
            return Json(true);
        });
    }

    static readonly string[] VersionedTables = ["LogueoLitologia", "LogueoAlteracion", "LogueoMineralogia", "LogueoEstructura", "LogueoLitologiaBrecha"];

    /// Interval rows of a hole, at the given version when there is one.
    static List<JsonObject> Intervals(string table, string holeId, double? version) =>
        db.All(table).Where(r => J.Eq(r["iIdSondaje"], holeId) && (version == null || J.D(r, "fVersion") == version)).ToList();

    /// Ids (lower case) of the parents owning a sample whose code contains `code`; null when no code is given.
    static HashSet<string> SampleOwners(JsonObject site, string code, string parentProp) =>
        string.IsNullOrEmpty(code) ? null
            : Rows("Muestra", site).Where(m => J.Contains(m, "vMuestra", code)).Select(m => J.S(m, parentProp)?.ToLowerInvariant()).Where(s => s != null).ToHashSet();

    static List<JsonObject> ValidaMuestra(string code)
    {
        var types = db.All("TipoMuestra");
        var holes = db.All("Sondaje"); var chans = db.All("Canal"); var disp = db.All("Despacho");
        string Code(List<JsonObject> rows, string idProp, string codeProp, string id) =>
            id == null ? "" : J.Lookup(rows, idProp, id, codeProp) ?? "";
        JsonObject Row(JsonObject m, string tabla, string type, string codeProp)
        {
            var o = J.Obj();
            o["IIdSede"] = J.S(m, "iIdSede") is { } s ? long.Parse(s, CultureInfo.InvariantCulture) : null;
            o["VTabla"] = tabla; o["IIdMuestra"] = J.S(m, tabla == "Muestra" ? "iIdMuestra" : "iIdMuestraControl");
            o["IIdTipoMuestra"] = type is { } t ? long.Parse(t, CultureInfo.InvariantCulture) : null;
            o["VTipoMuestra"] = J.Lookup(types, "iIdTipoMuestra", type, "vDescripcion") ?? "";
            o["VMuestra"] = J.S(m, codeProp); o["FDesde"] = J.D(m, "fDesde"); o["FHasta"] = J.D(m, "fHasta");
            o["IIdSondaje"] = J.S(m, "iIdSondaje"); o["VSondaje"] = Code(holes, "iIdSondaje", "vSondaje", J.S(m, "iIdSondaje"));
            o["IIdCanal"] = J.S(m, "iIdCanal"); o["VCanal"] = Code(chans, "iIdCanal", "vCanal", J.S(m, "iIdCanal"));
            o["IIdDespacho"] = J.S(m, "iIdDespacho"); o["VDespacho"] = Code(disp, "iIdDespacho", "vDespacho", J.S(m, "iIdDespacho"));
            o["BExisteMuestraenBD"] = true;
            return o;
        }
        if (string.IsNullOrEmpty(code)) return [];
        return db.All("Muestra").Where(m => J.Eq(m["vMuestra"], code)).Select(m => Row(m, "Muestra", J.S(m, "iIdTipoMuestra"), "vMuestra"))
            .Concat(db.All("MuestraControl").Where(m => J.Eq(m["vMuestraControl"], code))
                .Select(m => Row(m, "MuestraControl", J.S(m, "iIdTipoMuestraControl"), "vMuestraControl"))).ToList();
    }

    static readonly string[] HojaColumns =
    [
        "Desde", "Hasta", "vSondaje", "fProfundidad", "fEste", "fNorte", "fCota", "dFechaInicio", "Objetivo", "Azimuth", "Dip", "Geologo",
        "Datum", "TipoCaracteristica", "Diametro", "Tipo", "SubTipo", "Composicion", "Forma", "Textura", "Alteracion", "Intensidad", "Estilo",
        "Mineral", "EstiloMineral", "Zona Min", "Estructura", "fAnguloReferencial", "AbrevLitologia", "DescSubtipoLitologia", "AbrevSubtipo",
        "DescComposicion", "AbrevComposicion", "DescForma", "AbrevForma", "DescTextura", "AbrevTextura", "DescAlteracion", "AbrevAlteracion",
        "DescIntensidad", "AbrevIntensidad", "DescEstilo", "AbrevEstilo", "DescMineral", "AbrevMineral", "DescEstiloMineral",
        "AbrevEstiloMineral", "DescZonaMineral", "AbrevZonaMineral", "DescEstructura", "AbrevEstructura", "Muestra", "DescLitologia", "Descripcion",
    ];

    /// Log sheet: one Table per LogueoLitologia interval, the 54 SondajeHojaLogueoEnt columns plus one per element code.
    static JsonObject HojaLogueo(IQueryCollection q)
    {
        var site = Site(q);
        var hole = Rows("Sondaje", site).FirstOrDefault(h => J.Eq(h["vSondaje"], Q(q, "vSondaje")));
        var elements = Q(q, "vElementos").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var cols = HojaColumns.Concat(elements).ToList();
        if (hole == null) return DataSet(cols, []);
        string id = J.S(hole, "iIdSondaje");
        double? version = double.TryParse(Q(q, "fVersion"), NumberStyles.Float, CultureInfo.InvariantCulture, out var fv) ? fv : J.D(hole, "fVersion");
        var collar = db.All("SondajeCollar").FirstOrDefault(c => J.Eq(c["iIdSondaje"], id));
        var samples = db.All("Muestra").Where(m => J.Eq(m["iIdSondaje"], id)).ToList();
        var lookups = new Dictionary<string, List<JsonObject>>();
        JsonObject Cat(string table, string id2) => id2 == null ? null :
            (lookups.TryGetValue(table, out var l) ? l : lookups[table] = db.All(table)).FirstOrDefault(r => J.Eq(r["iId" + table], id2));
        string Num(double? d) => d?.ToString(CultureInfo.InvariantCulture) ?? "";
        string Rgb(JsonObject c) => c == null ? "" : $"{Num(J.D(c, "fColorR") ?? 0)},{Num(J.D(c, "fColorG") ?? 0)},{Num(J.D(c, "fColorB") ?? 0)}";
        var alts = Intervals("LogueoAlteracion", id, version); var mins = Intervals("LogueoMineralogia", id, version);
        var ests = Intervals("LogueoEstructura", id, version);
        JsonObject At(List<JsonObject> rows, double from) => rows.FirstOrDefault(r => (J.D(r, "fDesde") ?? 0) <= from && from < (J.D(r, "fHasta") ?? 0));
        var rowsOut = new List<IList<string>>();
        foreach (var l in Intervals("LogueoLitologia", id, version).OrderBy(r => J.D(r, "fDesde") ?? 0))
        {
            double from = J.D(l, "fDesde") ?? 0, to = J.D(l, "fHasta") ?? 0;
            var lit = Cat("Litologia", J.S(l, "iIdLitologia")); var sub = Cat("LitologiaSubtipo", J.S(l, "iIdLitologiaSubtipo"));
            var com = Cat("LitologiaComposicion", J.S(l, "iIdLitologiaComposicion")); var form = Cat("LitologiaForma", J.S(l, "iIdLitologiaForma"));
            var tex = Cat("LitologiaTextura", J.S(l, "iIdLitologiaTextura1"));
            var a = At(alts, from); var alt = Cat("Alteracion", J.S(a, "iIdAlteracion1"));
            var inten = Cat("AlteracionIntensidad", J.S(a, "iIdAlteracionIntensidad1")); var est = Cat("AlteracionEstilo", J.S(a, "iIdAlteracionEstilo1"));
            var m = At(mins, from); var min = Cat("Mineral", J.S(m, "iIdMineral1")); var mest = Cat("MineralEstilo", J.S(m, "iIdMineralEstilo1"));
            var zona = Cat("ZonaMineralizada", J.S(m, "iIdZonaMineralizada"));
            var e = At(ests, from); var estr = Cat("Estructura", J.S(e, "iIdEstructura"));
            var sample = samples.FirstOrDefault(s => (J.D(s, "fDesde") ?? 0) < to && from < (J.D(s, "fHasta") ?? 0));
            string A(JsonObject c) => J.S(c, "vAbreviatura") ?? ""; string Dsc(JsonObject c) => J.S(c, "vDescripcion") ?? "";
            var v = new List<string>
            {
                Num(from), Num(to), J.S(hole, "vSondaje"), Num(J.D(hole, "fProfundidad")), Num(J.D(collar, "fEste") ?? J.D(hole, "fEste")),
                Num(J.D(collar, "fNorte") ?? J.D(hole, "fNorte")), Num(J.D(collar, "fCota") ?? J.D(hole, "fCota")),
                J.S(hole, "dFechaInicio") ?? J.S(hole, "dFechaCreacion") ?? Now, J.S(hole, "iIdObjetivo") ?? "",
                Num(J.D(collar, "fAzimuth")), Num(J.D(collar, "fDip")), J.S(l, "vUsuarioCreacion") ?? "",
                J.S(Cat("Datum", J.S(hole, "iIdDatum")), "vAbreviatura") ?? "", "", "",
                Rgb(lit), Rgb(sub), Rgb(com), Rgb(form), Rgb(tex), Rgb(alt), Rgb(inten), Rgb(est), Rgb(min), Rgb(mest), Rgb(zona), Rgb(estr),
                Num(J.D(e, "fAnguloReferencial")), A(lit), Dsc(sub), A(sub), Dsc(com), A(com), Dsc(form), A(form), Dsc(tex), A(tex),
                Dsc(alt), A(alt), Dsc(inten), A(inten), Dsc(est), A(est), Dsc(min), A(min), Dsc(mest), A(mest), Dsc(zona), A(zona), Dsc(estr), A(estr),
                J.S(sample, "vMuestra") ?? "", Dsc(lit), J.S(l, "vObservacion") ?? "",
            };
            v.AddRange(elements.Select(_ => "")); // no assay values are stored: the element columns stay empty
            rowsOut.Add(v);
        }
        return DataSet(cols, rowsOut);
    }

    static void MapItAdmin(WebApplication app)
    {
        bool Known(string conn, string prop) => !string.IsNullOrEmpty(conn) && db.All("Sede").Any(s => J.S(s, prop) == conn);
        JsonObject Estado(bool ok, string dbName)
        {
            var o = J.Obj();
            o["vServidor"] = "127.0.0.1"; o["vBaseDatos"] = dbName; o["vEstado"] = ok ? "1" : "0";
            return o;
        }
        app.MapGet("/api/TestConnection/TestConexionServ", (HttpRequest rq) =>
            Json(Estado(Known(Q(rq.Query, "conn1"), "vCadena"), Path.GetFileName(db.DbPath))));
        app.MapGet("/api/TestConnection/TestConexionSeguridadServ", (HttpRequest rq) =>
            Json(Estado(Known(Q(rq.Query, "conn2"), "vCadenaSeguridad"), "seguridad")));

        app.MapGet("/api/TestConnection/EjecutarScript", (HttpRequest rq) =>
        {
            var sql = Q(rq.Query, "vScript").Trim().TrimEnd(';').Trim();
            var head = sql.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.ToUpperInvariant();
            if (head is not ("SELECT" or "WITH" or "PRAGMA") || sql.Contains(';'))
                return Json(DataSet([], [], "Solo se permite una sentencia SELECT, WITH o PRAGMA."));
            try
            {
                var (cols, rows) = db.Query(sql);
                return Json(DataSet(cols, rows));
            }
            catch (Exception ex) { return Json(DataSet([], [], ex.Message)); }
        });

        app.MapGet("/api/EspacioDiscoController/GetEspacioEnDisco", () =>
        {
            long pageSize = db.Scalar("PRAGMA page_size"), pages = db.Scalar("PRAGMA page_count"), free = db.Scalar("PRAGMA freelist_count");
            var drive = new DriveInfo(Path.GetPathRoot(db.DbPath) ?? "/");
            var o = J.Obj();
            o["iFileId"] = 1; o["iFileType"] = 0; o["vDrive"] = drive.RootDirectory.FullName;
            o["vLogicalName"] = Path.GetFileNameWithoutExtension(db.DbPath); o["vPhysicalName"] = db.DbPath;
            o["fFileSizeMB"] = new FileInfo(db.DbPath).Length / 1048576.0;
            o["fSpaceUsedMB"] = (pages - free) * pageSize / 1048576.0;
            o["fFreeSpace"] = drive.AvailableFreeSpace / 1048576.0;
            o["iMaxSize"] = -1; o["bPercentGrowthEnabled"] = false; o["fGrowthRate"] = 0; o["dCurrentDate"] = Now;
            return Json(new JsonArray(o));
        });

        app.MapGet("/api/TablaSistemaController/GetTamanioTablas", () => Json(db.Tables().Select(t =>
        {
            var rows = db.All(t);
            var o = J.Obj();
            o["vTable"] = t; o["iTotalRows"] = rows.Count;
            o["fUsedMb"] = Math.Round(rows.Sum(r => (long)r.ToJsonString().Length) / 1048576.0, 6);
            o["fAllocatedMb"] = o["fUsedMb"]!.DeepClone();
            return o;
        })));
    }
}
