// Stands in for the JSONObject parser script. A plain stand-in written for this project from its callers:
// parsing is done by System.Text.Json and the result converted to a tree of JSONObject.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public float n;
    public string str;
    public bool b;

    // An empty object.
    public JSONObject() { type = Type.OBJECT; }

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
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = (float)e.GetDouble();
                break;
            case JsonValueKind.True: type = Type.BOOL; b = true; break;
            case JsonValueKind.False: type = Type.BOOL; b = false; break;
            default: type = Type.NULL; break;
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
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(new JSONObject { type = Type.NUMBER, n = value });
    }
}
