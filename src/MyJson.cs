/*
 * Reads integer fields by key over System.Text.Json. GetDictItem steps into one property and AsInt
 * reads it as Int32. A missing key or a non-integer value throws.
 */
using System.Text.Json;

/// <summary>
/// Minimal JSON reader over System.Text.Json: the manifest's {"dataversion":N}.
/// </summary>
public class MyJson
{
    public interface IJsonNode
    {
        IJsonNode GetDictItem(string key);
        int AsInt();
    }

    class Node : IJsonNode
    {
        JsonElement element;

        public Node(JsonElement e)
        {
            element = e;
        }

        public IJsonNode GetDictItem(string key)
        {
            return new Node(element.GetProperty(key));
        }

        public int AsInt()
        {
            return element.GetInt32();
        }
    }

    public static IJsonNode Parse(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            // The clone stays valid after the using block disposes the JsonDocument.
            return new Node(doc.RootElement.Clone());
        }
    }
}
