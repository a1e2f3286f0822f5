// Stands in for the company's back end: a replacement server written from the app's calls (src/Utils/UrlServices.cs).
// Routes and query names follow UrlServices.cs; answers use the property names of src/Models/**.
// conn1/conn2 are opaque site labels: they only pick the site, are never connected to, logged or echoed.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Xml;

namespace DrameVia.Server;

public static partial class Api
{
    static Store db;

    // Generic GET routes: (route under api/, table, the property that the ID parameter names).
    static readonly (string route, string table, string id)[] Generic =
    [
        ("Administracion/AllTipoMuestra", "TipoMuestra", null), ("Administracion/AllSubTipoMuestra", "SubTipoMuestra", null),
        ("Administracion/AllTipoRelleno", "TipoRelleno", null), ("Administracion/AllEstructura", "Estructura", null),
        ("Administracion/AllMineral", "Mineral", null), ("Administracion/AllAlteracion", "Alteracion", null),
        ("Administracion/AllAlteracionIntensidad", "AlteracionIntensidad", null), ("Administracion/AllTexturaBrecha", "TexturaBrecha", null),
        ("Administracion/AllComposicionBrecha", "ComposicionBrecha", null), ("Administracion/AllLitologia", "Litologia", null),
        ("Administracion/AllZonaMineralizada", "ZonaMineralizada", null), ("Administracion/AllMineralEstilo", "MineralEstilo", null),
        ("Administracion/AllAlteracionEstilo", "AlteracionEstilo", null), ("Administracion/AllAlteracionInterpretada", "AlteracionInterpretada", null),
        ("Administracion/AllLitologiaSubtipo", "LitologiaSubtipo", null), ("Administracion/AllLitologiaComposicionByIdLitologia", "LitologiaComposicion", null),
        ("Administracion/AllLitologiaForma", "LitologiaForma", null), ("Administracion/AllLitologiaAmbiente", "LitologiaAmbiente", null),
        ("Administracion/AllLitologiaTextura", "LitologiaTextura", null), ("Administracion/AllLitologiaInterpretada", "LitologiaInterpretada", null),
        ("Administracion/AllFormacion", "Formacion", null), ("Administracion/AllTamanoGrano", "TamanoGrano", null),
        ("Administracion/AllTipoMuestreo", "TipoMuestreo", null), ("Administracion/AllMetodoMuestreoForCanal", "MetodoMuestreo", null),
        ("Administracion/AllMetodoCalculo", "MetodoCalculo", null), ("Administracion/AllLaboratorio", "Laboratorio", null),
        ("Administracion/AllConjuntoAnalisis", "ConjuntoAnalisis", null), ("Administracion/AllMetodoPreparacion", "MetodoPreparacion", null),
        ("Administracion/AllConjuntoAnalisisMetodo", "ConjuntoAnalisisMetodo", null), ("Administracion/AllMetodoLaboratorio", "MetodoLaboratorio", null),
        ("Administracion/SistemaPrefijo", "SistemaPrefijo", null), ("Administracion/AllCompaniaPerforadora", "CompaniaPerforadora", null),
        ("Administracion/GetAllSistemaMensajes", "SistemaMensajes", null),
        ("Administracion/AllTarjetaAlteracion", "TarjetaAlteracion", null), ("Administracion/AllTarjetaLitologia", "TarjetaLitologia", null),
        ("Administracion/AllTarjetaLitologiaBrecha", "TarjetaLitologiaBrecha", null), ("Administracion/AllTarjetaMineralogia", "TarjetaMineralogia", null),
        ("Administracion/AllTarjetaEstructura", "TarjetaEstructura", null), ("Administracion/AllTarjetaHorizonteDescriptor", "TarjetaHorizonteDescriptor", null),
        ("Administracion/AllCanalSurvey", "CanalSurvey", "iIdCanal"), ("Administracion/AllCanalLitologiaBrecha", "CanalLitologiaBrecha", "iIdCanal"),
        ("Administracion/AllCanalLitologia", "CanalLitologia", "iIdCanal"), ("Administracion/AllCanalAlteracion", "CanalAlteracion", "iIdCanal"),
        ("Administracion/AllCanalMineralogia", "CanalMineralogia", "iIdCanal"), ("Administracion/AllCanalEstructura", "CanalEstructura", "iIdCanal"),
        ("Administracion/AllSondajeCaracteristica", "SondajeCaracteristica", "iIdSondaje"), ("Administracion/AllSondajeCollar", "SondajeCollar", "iIdSondaje"),
        ("Administracion/AllSondajeSurvey", "SondajeSurvey", "iIdSondaje"), ("Administracion/AllSondajeTramoLogueado", "SondajeTramoLogueado", "iIdSondaje"),
        ("Administracion/AllSondajeFoto", "SondajeFoto", "iIdSondaje"), ("Administracion/AllSondajeFotoParticion", "SondajeFotoParticion", "iIdSondaje"),
        ("Administracion/AllSondajeRQD", "SondajeRqd", "iIdSondaje"),
        ("Administracion/AllLogueoLitologiaVersion", "LogueoLitologia", "iIdSondaje"), ("Administracion/AllLogueoAlteracionVersion", "LogueoAlteracion", "iIdSondaje"),
        ("Administracion/AllLogueoMineralogiaVersion", "LogueoMineralogia", "iIdSondaje"), ("Administracion/AllLogueoEstructuraVersion", "LogueoEstructura", "iIdSondaje"),
        ("Administracion/AllLogueoLitologiaBrechaVersion", "LogueoLitologiaBrecha", "iIdSondaje"),
        ("Administracion/AllDespachoTramo", "DespachoTramo", "iIdDespacho"),
        ("General/AllProspecto", "Prospecto", null), ("General/AllNivel", "Nivel", null), ("General/AllCorte", "Corte", null),
        ("General/AllLabor", "Labor", "iIdLabor"), ("General/AllProyectoDatum", "ProyectoDatum", null), ("General/AllDatum", "Datum", null),
        ("zonaproyecto/AllZonaProyecto", "ZonaProyecto", null), ("proyecto/AllProyecto", "Proyecto", null), ("Sede/GetAllSede", "Sede", null),
        ("Sondaje/AllSondaje", "Sondaje", "vSondaje"), ("Sondaje/GetSondajeVersion", "SondajeVersion", null),
        ("Muestra/AllMuestraByDespacho", "Muestra", null), ("Muestra/SondajeAssay", "Muestra", "iIdSondaje"),
        ("Muestra/AllMuestra", "Muestra", null), ("Muestra/CanalAllAssay", "Muestra", "iIdCanal"),
        ("Seguridad/AllSistemaUsuario", "SistemaUsuario", null), ("Seguridad/AllSistemaUsuarioPELBEFEN", "SistemaUsuario", null),
        ("ReporteCampo/GetAllReporteCampo", "ReporteCampo", null),
        ("ReporteUsuario/GetListPreferenceFiltresByUser", "ReporteUsuario", null),
    ];

    static readonly HashSet<string> NotFilters = new(StringComparer.OrdinalIgnoreCase) { "conn1", "conn2", "language", "appname" };
    // Parameters that always filter (a row without the property does not match); others apply only to tables that have the property.
    static readonly HashSet<string> Strict = new(StringComparer.OrdinalIgnoreCase)
        { "ID", "iIdTarjeta", "version", "vIdSondaje", "IDFoto", "iIdDespacho", "vMuestra", "iIdSistemaEntidad", "iIdReporte", "iIdSistemaReporte", "vUsuario" };
    static readonly Dictionary<string, string> Alias = new(StringComparer.OrdinalIgnoreCase)
    {
        ["iIdTarjeta"] = "iIdMuestra", ["version"] = "fVersion", ["IDFoto"] = "iIdSondajeFoto",
        ["vIdSondaje"] = "iIdSondaje", ["IDSede"] = "iIdSede",
    };

    public static void Map(WebApplication app, Store store)
    {
        db = store;
        foreach (var g in Generic)
            app.MapGet("/api/" + g.route, (HttpRequest rq) => Json(Names(g.table, Out(Filter(g.table, rq.Query, g.id), Site(rq.Query)))));
        MapSeguridad(app);
        MapQueries(app);
        MapPosts(app);
        MapItAdmin(app);
        MapStore(app);
    }

    // Display fields the back end joins into the log intervals and the channel and card lists (the app's offline lists look them up the same way):
    // table -> (id property, catalogue, name field, name property; the first catalogue of a table also gives colorHexa).
    static readonly Dictionary<string, (string id, string catalogue, string field, string name)[]> Joined = new()
    {
        ["LogueoLitologia"] = [("iIdLitologia", "Litologia", "vAbreviatura", "litologiaName"),
            ("iIdLitologiaSubtipo", "LitologiaSubtipo", "vAbreviatura", "subTipoName"), ("iIdLitologiaComposicion", "LitologiaComposicion", "vAbreviatura", "composicionName")],
        ["LogueoAlteracion"] = [("iIdAlteracion1", "Alteracion", "vAbreviatura", "alteracion1Name")],
        ["LogueoMineralogia"] = [("iIdZonaMineralizada", "ZonaMineralizada", "vAbreviatura", "nameZonaMinAbreviatura"),
            ("iIdZonaMineralizada", "ZonaMineralizada", "vDescripcion", "nameZonaMinDescripcion"), ("iIdMineral1", "Mineral", "vDescripcion", "nameMineral1")],
        ["LogueoEstructura"] = [("iIdEstructura", "Estructura", "vDescripcion", "nameEstructura")],
        ["CanalAlteracion"] = [("iIdMuestra", "Muestra", "vMuestra", "MuestraName")],
        ["CanalMineralogia"] = [("iIdMuestra", "Muestra", "vMuestra", "MuestraName")],
        ["CanalEstructura"] = [("iIdMuestra", "Muestra", "vMuestra", "MuestraName")],
        ["CanalLitologiaBrecha"] = [("iIdMuestra", "Muestra", "vMuestra", "MuestraName"), ("iIdComponente", "SistemaPrefijo", "vDescripcion", "Componente")],
        ["TarjetaLitologiaBrecha"] = [("iIdComponente", "SistemaPrefijo", "vDescripcion", "MuestraName"),
            ("iIdComposicionBrecha", "ComposicionBrecha", "vDescripcion", "ComposicionBX"), ("iIdTexturaBrecha", "TexturaBrecha", "vDescripcion", "TexturaBX")],
    };

    static IEnumerable<JsonObject> Names(string table, IEnumerable<JsonObject> rows)
    {
        if (!Joined.TryGetValue(table, out var joins)) return rows;
        var catalogues = joins.Select(j => j.catalogue).Distinct().ToDictionary(c => c, db.All);
        return rows.Select(r =>
        {
            foreach (var (id, catalogue, field, name) in joins)
            {
                var c = catalogues[catalogue].FirstOrDefault(x => J.S(r, id) != null && J.Eq(x["iId" + catalogue], J.S(r, id)));
                if (c == null) continue;
                r[name] = J.S(c, field);
                if (id == joins[0].id && J.D(c, "fColorR") is { } red && J.D(c, "fColorG") is { } green && J.D(c, "fColorB") is { } blue)
                    r["colorHexa"] = $"#{(int)red:X2}{(int)green:X2}{(int)blue:X2}";
            }
            return r;
        }).ToList();
    }

    // ---- helpers ----

    internal static IResult Json(JsonNode node) => Results.Text(node?.ToJsonString(J.Write) ?? "null", "application/json");
    internal static IResult Json(IEnumerable<JsonObject> rows) => Json(J.Arr(rows));
    internal static string Q(IQueryCollection q, string name) => q.TryGetValue(name, out var v) ? v.ToString() : "";
    static bool Empty(string v) => string.IsNullOrWhiteSpace(v) || v == "0" || v == Guid.Empty.ToString();

    /// The current site: the Sede whose vCadena equals conn1, else the id/abbreviation given, else the first.
    internal static JsonObject Site(IQueryCollection q) =>
        SiteBy(Q(q, "conn1"), new[] { "idsede", "iIdSede", "IDSede" }.Select(n => Q(q, n)).FirstOrDefault(v => v != ""),
               Q(q, "abreviatura"));

    internal static JsonObject SiteBy(string conn1, string id, string abbrev)
    {
        var sedes = db.All("Sede");
        return sedes.FirstOrDefault(s => !string.IsNullOrEmpty(conn1) && J.S(s, "vCadena") == conn1)
            ?? sedes.FirstOrDefault(s => !string.IsNullOrEmpty(id) && J.Eq(s["iIdSede"], id))
            ?? sedes.FirstOrDefault(s => !string.IsNullOrEmpty(abbrev) && J.Eq(s["vAbreviatura"], abbrev))
            ?? sedes.FirstOrDefault();
    }

    internal static string SiteId(JsonObject site) => J.S(site, "iIdSede");
    internal static bool InSite(JsonObject row, JsonObject site) => J.S(row, "iIdSede") is not { } v || site == null || J.Eq(row["iIdSede"], SiteId(site));
    internal static IEnumerable<JsonObject> Rows(string table, JsonObject site) => db.All(table).Where(r => table == "Sede" || InSite(r, site));

    /// Shared rows (no iIdSede) are answered with the current site's id, as the site's own data would be.
    internal static IEnumerable<JsonObject> Out(IEnumerable<JsonObject> rows, JsonObject site)
    {
        foreach (var r in rows)
        {
            if (site != null && !J.Has(r, "iIdSede") && (r.ContainsKey("vAbreviatura") || r.ContainsKey("vDescripcion")))
                r["iIdSede"] = JsonValue.Create(long.Parse(SiteId(site)));
            yield return r;
        }
    }

    /// Rows of `table` matching every non-empty query parameter whose (aliased) name the rows carry.
    internal static IEnumerable<JsonObject> Filter(string table, IQueryCollection q, string idProp)
    {
        var site = Site(q);
        var rows = Rows(table, site).ToList();
        foreach (var (name, values) in q)
        {
            string value = values.ToString();
            if (NotFilters.Contains(name) || string.IsNullOrWhiteSpace(value)) continue;
            string prop = name.Equals("ID", StringComparison.OrdinalIgnoreCase) ? idProp : Alias.GetValueOrDefault(name, name);
            if (prop == null || (Empty(value) && prop != "fVersion") || (!Strict.Contains(name) && !rows.Any(r => J.Has(r, prop)))) continue;
            bool sede = prop.Equals("iIdSede", StringComparison.OrdinalIgnoreCase);
            rows = rows.Where(r => J.S(r, prop) == null ? sede : J.Eq(r[prop], value)).ToList();
        }
        return rows;
    }

    internal static bool Between(JsonObject r, string dateProp, string from, string to)
    {
        var d = J.S(r, dateProp) ?? "";
        d = d.Length >= 10 ? d[..10] : d;
        return (string.IsNullOrEmpty(from) || string.CompareOrdinal(d, from) >= 0) && (string.IsNullOrEmpty(to) || string.CompareOrdinal(d, to) <= 0);
    }

    internal static string Now => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    /// RespuestaSQLEnt with <NewDataSet><Table><col>v</col>…</Table>…</NewDataSet>.
    internal static JsonObject DataSet(IList<string> cols, IEnumerable<IList<string>> rows, string error = "")
    {
        var sb = new System.Text.StringBuilder();
        using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            w.WriteStartElement("NewDataSet");
            int n = 0;
            foreach (var row in rows)
            {
                n++;
                w.WriteStartElement("Table");
                for (int i = 0; i < cols.Count; i++)
                    w.WriteElementString(XmlConvert.EncodeLocalName(string.IsNullOrEmpty(cols[i]) ? "Column" + (i + 1) : cols[i]), row[i] ?? "");
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.Flush();
            var o = J.Obj();
            o["vResultadoXML"] = sb.ToString();
            o["vMNensajeError"] = error;
            o["iNroFilas"] = n;
            return o;
        }
    }
}
