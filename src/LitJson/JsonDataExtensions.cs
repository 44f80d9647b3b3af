using System.Collections;
using LitJson;

/// <summary>
/// JsonData.EnsureDictionary, public in the project's own LitJson copy; in the global namespace so that the files
/// naming LitJson.JsonData without a using see it as they saw the member.
/// </summary>
public static class JsonDataExtensions
{
    /// <summary>
    /// The JsonData as its dictionary; an untyped JsonData becomes an object first.
    /// </summary>
    public static IDictionary EnsureDictionary(this JsonData data)
    {
        if (data.GetJsonType() == JsonType.None)
        {
            data.SetJsonType(JsonType.Object);
        }
        return (IDictionary)data;
    }
}
