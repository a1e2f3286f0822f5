// Stands in for the company's back end: a replacement server written from the app's calls (src/Utils/UrlServices.cs).
// Storage: one SQLite table per entity, each row the entity's JSON exactly as seeded or posted (app property names).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace DrameVia.Server;

public sealed class Store
{
    readonly object gate = new();
    readonly HashSet<string> known = new(StringComparer.OrdinalIgnoreCase);
    public string DbPath { get; }
    string Cs => new SqliteConnectionStringBuilder { DataSource = DbPath, Mode = SqliteOpenMode.ReadWriteCreate }.ToString();

    // Row key per table: the model's primary key; tables not listed use "iId" + table name.
    static readonly Dictionary<string, string[]> Keys = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Sede"] = ["vAbreviatura"], ["SistemaMensajes"] = ["vAbreviatura"], ["SistemaUsuario"] = ["vUsuario"],
        ["SistemaUsuarioValorOrganizacional"] = ["vUsuario", "vValor"],
        ["SistemaUsuarioOpcionesAcciones"] = ["vUsuario", "iIdOpcion", "vAccion"],
        ["SistemaOpciones"] = ["idOpcion"], ["ProyectoDatum"] = ["iIdProyecto", "iIdDatum"],
        ["ConjuntoAnalisisMetodo"] = ["iIdConjuntoAnalisis", "iIdMetodoLaboratorio"],
        ["SondajeVersion"] = ["iIdSondaje", "fVersion"], ["SistemaUsuarioSesion"] = [],
        ["ReporteUsuario"] = ["iIdSede", "iIdSistemaReporte", "vUsuario", "ControlName"],
    };

    public Store(string dbPath, string seedPath)
    {
        DbPath = Path.GetFullPath(dbPath);
        Directory.CreateDirectory(Path.GetDirectoryName(DbPath)!);
        bool fresh = !File.Exists(DbPath);
        if (!fresh) foreach (var t in Tables()) known.Add(t);
        if (fresh && seedPath != null && File.Exists(seedPath))
        {
            var seed = J.Parse(File.ReadAllText(seedPath)) as JsonObject;
            foreach (var (table, rows) in seed!)
                if (!table.StartsWith('_') && rows is JsonArray arr)
                    Upsert(table, arr.OfType<JsonObject>().Select(r => (JsonObject)r.DeepClone()));
        }
    }

    static string Check(string table) =>
        Regex.IsMatch(table, "^[A-Za-z][A-Za-z0-9]*$") ? table : throw new ArgumentException("bad table name");

    SqliteConnection Open()
    {
        var c = new SqliteConnection(Cs);
        c.Open();
        return c;
    }

    void Ensure(SqliteConnection c, string table)
    {
        if (known.Contains(table)) return;
        using var cmd = c.CreateCommand();
        cmd.CommandText = $"CREATE TABLE IF NOT EXISTS \"{Check(table)}\" (k TEXT PRIMARY KEY, json TEXT NOT NULL)";
        cmd.ExecuteNonQuery();
        known.Add(table);
    }

    public List<string> Tables()
    {
        lock (gate)
        {
            using var c = Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' ORDER BY name";
            using var r = cmd.ExecuteReader();
            var list = new List<string>();
            while (r.Read()) list.Add(r.GetString(0));
            return list;
        }
    }

    public List<JsonObject> All(string table)
    {
        lock (gate)
        {
            using var c = Open();
            Ensure(c, table);
            using var cmd = c.CreateCommand();
            cmd.CommandText = $"SELECT json FROM \"{Check(table)}\" ORDER BY rowid";
            using var r = cmd.ExecuteReader();
            var list = new List<JsonObject>();
            while (r.Read()) list.Add((JsonObject)J.Parse(r.GetString(0)));
            return list;
        }
    }

    string KeyOf(string table, JsonObject row)
    {
        var props = Keys.TryGetValue(table, out var k) ? k : ["iId" + table];
        if (props.Length == 0) return Guid.NewGuid().ToString();
        if (props.Length == 1 && string.IsNullOrEmpty(J.S(row, props[0])))
            J.Set(row, props[0], Guid.NewGuid().ToString());
        return string.Join("|", props.Select(p => J.S(row, p) ?? "")).ToLowerInvariant();
    }

    public void Upsert(string table, IEnumerable<JsonObject> rows)
    {
        lock (gate)
        {
            using var c = Open();
            Ensure(c, table);
            using var tx = c.BeginTransaction();
            foreach (var row in rows)
            {
                using var cmd = c.CreateCommand();
                cmd.Transaction = tx;
                cmd.CommandText = $"INSERT OR REPLACE INTO \"{Check(table)}\" (k, json) VALUES ($k, $j)";
                cmd.Parameters.AddWithValue("$k", KeyOf(table, row));
                cmd.Parameters.AddWithValue("$j", row.ToJsonString(J.Write));
                cmd.ExecuteNonQuery();
            }
            tx.Commit();
        }
    }

    public void Upsert(string table, JsonObject row) => Upsert(table, [row]);

    /// Deletes the rows for which the predicate holds; returns how many.
    public int Delete(string table, Func<JsonObject, bool> pred)
    {
        lock (gate)
        {
            var doomed = new List<string>();
            using var c = Open();
            Ensure(c, table);
            using (var sel = c.CreateCommand())
            {
                sel.CommandText = $"SELECT k, json FROM \"{Check(table)}\"";
                using var r = sel.ExecuteReader();
                while (r.Read()) if (pred((JsonObject)J.Parse(r.GetString(1)))) doomed.Add(r.GetString(0));
            }
            using var tx = c.BeginTransaction();
            foreach (var k in doomed)
            {
                using var del = c.CreateCommand();
                del.Transaction = tx;
                del.CommandText = $"DELETE FROM \"{Check(table)}\" WHERE k = $k";
                del.Parameters.AddWithValue("$k", k);
                del.ExecuteNonQuery();
            }
            tx.Commit();
            return doomed.Count;
        }
    }

    /// Replace-by-parent: delete the rows of `table` matching the scope, then insert `rows`
    /// with the scope's properties filled in where missing.
    public void Replace(string table, IEnumerable<JsonObject> rows, params (string prop, JsonNode value)[] scope)
    {
        Delete(table, r => scope.All(s => J.Eq(r[s.prop], J.Str(s.value))));
        var list = rows.Select(r => (JsonObject)r.DeepClone()).ToList();
        foreach (var r in list)
            foreach (var (p, v) in scope)
                if (string.IsNullOrEmpty(J.S(r, p))) J.Set(r, p, v?.DeepClone());
        Upsert(table, list);
    }

    /// Runs one read-only statement on a read-only connection; rows as (columns, values).
    public (List<string> cols, List<string[]> rows) Query(string sql)
    {
        var cs = new SqliteConnectionStringBuilder { DataSource = DbPath, Mode = SqliteOpenMode.ReadOnly }.ToString();
        using var c = new SqliteConnection(cs);
        c.Open();
        using (var q = c.CreateCommand()) { q.CommandText = "PRAGMA query_only = 1"; q.ExecuteNonQuery(); }
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        using var r = cmd.ExecuteReader();
        var cols = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToList();
        var rows = new List<string[]>();
        while (r.Read())
            rows.Add(Enumerable.Range(0, r.FieldCount)
                .Select(i => r.IsDBNull(i) ? "" : Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture)).ToArray());
        return (cols, rows);
    }

    public long Scalar(string sql)
    {
        lock (gate)
        {
            using var c = Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            return Convert.ToInt64(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
        }
    }
}

/// JSON helpers: property names are matched without regard to case, like Newtonsoft on the app side.
public static class J
{
    static readonly JsonNodeOptions Opt = new() { PropertyNameCaseInsensitive = true };
    public static readonly JsonSerializerOptions Write = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public static JsonNode Parse(string s) => JsonNode.Parse(s, Opt);
    public static JsonObject Obj() => new(Opt);
    public static JsonArray Arr(IEnumerable<JsonNode> items) => new(items.Select(i => i?.DeepClone()).ToArray());
    public static JsonObject Clone(JsonObject o) => (JsonObject)Parse(o.ToJsonString());

    public static void Set(JsonObject o, string name, JsonNode value)
    {
        var existing = o.Select(p => p.Key).FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
        o[existing ?? name] = value;
    }

    public static string Str(JsonNode n)
    {
        if (n is not JsonValue v) return null;
        return v.GetValueKind() switch
        {
            JsonValueKind.String => v.TryGetValue<string>(out var s) ? s : JsonSerializer.Deserialize<string>(v.ToJsonString()),
            JsonValueKind.Number => double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture),
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => null,
        };
    }

    public static string S(JsonObject o, string name) => o == null ? null : Str(o[name]);
    public static double? D(JsonObject o, string name) =>
        double.TryParse(S(o, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;
    public static bool B(JsonObject o, string name) => S(o, name) is "true" or "1";
    /// The `field` of the first row whose `key` equals `value` (a catalogue lookup); null when none.
    public static string Lookup(IEnumerable<JsonObject> rows, string key, string value, string field) => S(rows.FirstOrDefault(r => Eq(r[key], value)), field);
    public static bool Has(JsonObject o, string name) => o.Any(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase));

    /// Numbers equal when they parse equal (1 = 1.0); otherwise strings equal ignoring case.
    public static bool Eq(JsonNode n, string value)
    {
        var s = Str(n);
        if (s == null || value == null) return s == value;
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var a) &&
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var b)) return a == b;
        return s.Equals(value, StringComparison.OrdinalIgnoreCase);
    }

    public static bool Contains(JsonObject o, string name, string part) =>
        (S(o, name) ?? "").Contains(part, StringComparison.OrdinalIgnoreCase);
}

/// The app keeps vClave DES-encrypted (src/Helpers/Encryptation.cs: key = IV = "UExBQ0VIT0w=", CBC, PKCS7).
public static class Des
{
    static readonly byte[] Key = Convert.FromBase64String("UExBQ0VIT0w=");

    public static string Decrypt(string b64)
    {
        try
        {
            using var des = DES.Create();
            des.Key = Key;
            return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromBase64String(b64), Key));
        }
        catch (Exception) { return null; }
    }

    public static string Encrypt(string plain)
    {
        using var des = DES.Create();
        des.Key = Key;
        return Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes(plain), Key));
    }
}
