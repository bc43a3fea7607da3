using fastJSON;

/// <summary>
/// Helpers on JsonData for reading with a fallback and for logging.
/// </summary>
public static class JsonDataExtension
{
    /// <summary>
    /// The value of key as T, or @default when the key is missing, null or not convertible.
    /// </summary>
    public static T TryValue<T>(this JsonData json, string key, T @default)
    {
        if (json == null || json[key] == null)
            return @default;
        try
        {
            return (T)JSON.ChangeType(json[key], typeof(T));
        }
        catch (System.Exception)
        {
            return @default;
        }
    }

    /// <summary>
    /// Compact JSON with non-ASCII text left readable.
    /// </summary>
    public static string ToDecodeString(this JsonData json)
    {
        return json == null ? "null" : JSON.ToJSON(json, false);
    }

    public static string ToNiceString(this JsonData json)
    {
        return json == null ? "null" : JSON.Beautify(JSON.ToJSON(json, false));
    }
}
