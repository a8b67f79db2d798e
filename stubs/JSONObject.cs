// Stands in for the JSONObject parser script. A plain stand-in written for this project from its callers:
// parsing is done by System.Text.Json and the result converted to a tree of JSONObject.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public float n;
    public string str;

    // An empty object.
    public JSONObject() { }

    public JSONObject(string text)
    {
        using (JsonDocument doc = JsonDocument.Parse(text, new JsonDocumentOptions
        {
            AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip
        }))
            Fill(doc.RootElement);
    }

    private JSONObject(JsonElement e) { Fill(e); }

    private void Fill(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String: str = e.GetString(); break;
            case JsonValueKind.Number: n = (float)e.GetDouble(); break;
        }
    }

    public JSONObject this[string key]
    {
        get
        {
            int i = keys.IndexOf(key);
            return i >= 0 ? list[i] : null;
        }
    }

    public JSONObject this[int index] => list[index];

    public bool HasField(string name) => keys.Contains(name);

    public void AddField(string name, int value)
    {
        keys.Add(name);
        list.Add(new JSONObject { n = value });
    }
}
