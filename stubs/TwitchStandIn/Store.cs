// The stand-in's in-memory store: each Data/<table>.json file is a JSON array of records,
// loaded at start. Routes read and change the tables under the store's lock.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public class Store
{
    private readonly Dictionary<string, JsonArray> tables = new Dictionary<string, JsonArray>();

    public object Lock { get; } = new object();

    public static Store Load(string folder)
    {
        var store = new Store();
        foreach (var file in Directory.GetFiles(folder, "*.json"))
            store.tables[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file)).AsArray();
        return store;
    }

    /// <summary>The table of that name; an unknown name starts an empty one.</summary>
    public JsonArray Table(string name)
    {
        if (!tables.TryGetValue(name, out var table))
            tables[name] = table = new JsonArray();
        return table;
    }

    /// <summary>The records whose field equals one of the values.</summary>
    public List<JsonObject> Where(string table, string field, IEnumerable<string> values)
    {
        var wanted = new HashSet<string>(values);
        return Table(table).OfType<JsonObject>().Where(r => wanted.Contains((string)r[field])).ToList();
    }
}
