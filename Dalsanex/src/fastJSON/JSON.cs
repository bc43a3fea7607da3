/*
 * Parses JSON text into JsonData trees, writes values back out as JSON text, and converts parsed
 * values into typed objects. Parse hands the text to System.Text.Json and FromElement copies each
 * element into JsonData: objects become keyed pairs, arrays become a JsonData wrapping a
 * List<object>, and scalars become string, int, long, double, bool or null. ToJSON goes through
 * WriteValue, which picks an output form by runtime type and recurses through WritePairs, with
 * WriteString doing all quoting. ChangeType turns parsed values into a target type, recursing into
 * arrays, lists and dictionaries and using Fill to set members through Reflection.Instance.
 * ToJsonData turns a non-JsonData value into JsonData by writing it with ToJSON and parsing the
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace fastJSON
{
    /// <summary>
    /// This delegate and Deserialize below convert a value to a string and back.
    /// </summary>
    public delegate string Serialize(object data);
    public delegate object Deserialize(string data);

    /// <summary>
    /// Parse and write JSON. Parse reads through System.Text.Json into JsonData; writing is done
    /// here so that JsonData, lists, dictionaries and plain objects all come out the same way.
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// Parse and Beautify share these options, so trailing commas are accepted and comments are
        /// dropped instead of raising an error.
        /// </summary>
        private static readonly System.Text.Json.JsonDocumentOptions s_ParseOptions = new System.Text.Json.JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = System.Text.Json.JsonCommentHandling.Skip
        };

        /// <summary>
        /// Throws on text that is not a JSON object or array.
        /// </summary>
        public static JsonData Parse(string json)
        {
            // The document is disposed when this block ends, so FromElement copies every string
            // and number out of it first; the returned JsonData keeps no reference to the
            // document.
            using (var doc = System.Text.Json.JsonDocument.Parse(json, s_ParseOptions))
            {
                // A scalar root such as 42 comes back from FromElement as an int, and the as-cast
                // turns it into null; a literal null root does the same.
                var data = FromElement(doc.RootElement) as JsonData;
                if (data == null)
                    throw new FormatException("JSON text is not an object or array");
                return data;
            }
        }

        /// <summary>
        /// Re-emits the parsed document indented, so any comments in the input are lost and
        /// trailing commas are removed. The relaxed encoder leaves non-ASCII characters and
        /// characters such as &lt; unescaped.
        /// </summary>
        public static string Beautify(string input)
        {
            using (var doc = System.Text.Json.JsonDocument.Parse(input, s_ParseOptions))
            {
                var options = new System.Text.Json.JsonWriterOptions
                {
                    Indented = true,
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                using (var ms = new System.IO.MemoryStream())
                {
                    using (var writer = new System.Text.Json.Utf8JsonWriter(ms, options))
                        doc.WriteTo(writer);
                    // The inner using disposes the writer, which flushes it, before ToArray reads
                    // the stream; reading inside that block could return an incomplete buffer.
                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        private static object FromElement(System.Text.Json.JsonElement e)
        {
            switch (e.ValueKind)
            {
                case System.Text.Json.JsonValueKind.Object:
                    var obj = new JsonData();
                    foreach (var p in e.EnumerateObject())
                        obj[p.Name] = FromElement(p.Value);
                    return obj;
                case System.Text.Json.JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in e.EnumerateArray())
                        list.Add(FromElement(item));
                    // Arrays are also wrapped in JsonData, so both object and array roots pass the
                    // as-cast in Parse.
                    return new JsonData(list);
                case System.Text.Json.JsonValueKind.String:
                    return e.GetString();
                case System.Text.Json.JsonValueKind.Number:
                    int i;
                    long l;
                    // The narrowest type that fits is used: 42 becomes int, 3000000000 is above
                    // Int32.MaxValue and becomes long, and 1.5 becomes double. Integers too large
                    // for long also fall through to double and lose precision.
                    if (e.TryGetInt32(out i))
                        return i;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case System.Text.Json.JsonValueKind.True:
                    return true;
                case System.Text.Json.JsonValueKind.False:
                    return false;
                default:
                    // Null and any other kind map to null.
                    return null;
            }
        }

        /// <summary>
        /// escapeUnicode writes characters above 0x7F as \uXXXX.
        /// </summary>
        internal static string ToJSON(object obj, bool escapeUnicode)
        {
            var sb = new StringBuilder();
            WriteValue(sb, obj, escapeUnicode, 0);
            return sb.ToString();
        }

        private static void WriteValue(StringBuilder sb, object v, bool esc, int depth)
        {
            // Each nested array or object adds one to depth, so a self-referencing graph throws
            // here rather than overflowing the stack.
            if (depth > 64)
                throw new InvalidOperationException("JSON nesting too deep (cycle?)");
            // The order of tests matters: string is IEnumerable and JsonData may be a dictionary
            // or list, so both must be caught before the general collection branches. Enums are
            // written by name, which ChangeType reads back with a case-insensitive Enum.Parse.
            if (v == null || v is DBNull)
                sb.Append("null");
            else if (v is string || v is char || v is Guid)
                WriteString(sb, v.ToString(), esc);
            else if (v is bool)
                sb.Append((bool)v ? "true" : "false");
            else if (v is Enum)
                WriteString(sb, v.ToString(), esc);
            else if (v is float || v is double)
            {
                // JSON has no literal for NaN or infinity, so they are written as null. A float is
                // formatted as a float, so 0.1f prints as 0.1 and not as its wider double value.
                double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                    sb.Append("null");
                else
                    sb.Append(v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (v.GetType().IsPrimitive || v is decimal)
                sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (v is DateTime)
                WriteString(sb, ((DateTime)v).ToString("o", CultureInfo.InvariantCulture), esc);
            else if (v is byte[])
                WriteString(sb, Convert.ToBase64String((byte[])v), esc);
            else if (v is JsonData && ((JsonData)v).m_ListData == null)
                WritePairs(sb, ((JsonData)v).Data, esc, depth);
            else if (v is JsonData)
                WriteValue(sb, ((JsonData)v).m_ListData, esc, depth);
            else if (v is IDictionary)
                WritePairs(sb, (IDictionary)v, esc, depth);
            else if (v is IEnumerable)
            {
                // Covers arrays, lists and the list inside a JsonData array; each item is written
                // one level deeper.
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)v)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    WriteValue(sb, item, esc, depth + 1);
                }
                sb.Append(']');
            }
            else
            {
                // Any other object is written as a JSON object built from the public getters that
                // Reflection supplies, keyed by getter name.
                var pairs = new Dictionary<string, object>();
                foreach (Getters g in Reflection.Instance.GetGetters(v.GetType()))
                    pairs[g.Name] = g.Getter(v);
                WritePairs(sb, pairs, esc, depth);
            }
        }

        private static void WritePairs(StringBuilder sb, IDictionary pairs, bool esc, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry kv in pairs)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                // Keys are turned into strings with the invariant culture, so an int key 5 is
                // written as "5".
                WriteString(sb, Convert.ToString(kv.Key, CultureInfo.InvariantCulture), esc);
                sb.Append(':');
                WriteValue(sb, kv.Value, esc, depth + 1);
            }
            sb.Append('}');
        }

        private static void WriteString(StringBuilder sb, string s, bool esc)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20 || (esc && c > 0x7e))
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>
        /// A nested JsonData as it is; any other list, dictionary or object through its JSON text.
        /// </summary>
        internal static JsonData ToJsonData(object v)
        {
            // Null passes through as a null JsonData. Strings and primitives are rejected because
            // they cannot become an object or array.
            if (v == null || v is JsonData)
                return (JsonData)v;
            if (v is string || v.GetType().IsPrimitive)
                throw new InvalidCastException("JSON value is not an object or array: " + v);
            return Parse(ToJSON(v, false));
        }

        /// <summary>
        /// Converts a parsed value to type t: numbers, strings, enums (by name or number), arrays,
        /// lists, dictionaries, and classes or structs filled from an object.
        /// </summary>
        internal static object ChangeType(object v, Type t)
        {
            // Null becomes the default for value types, for example 0 for int; for Nullable<int>,
            // CreateInstance gives null.
            if (v == null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v))
                return v;
            // A nullable target converts to its underlying type, so a parsed long 5 into int?
            // becomes the int 5.
            Type nt = Nullable.GetUnderlyingType(t);
            if (nt != null)
                return ChangeType(v, nt);
            if (t == typeof(string))
                return v is JsonData ? v.ToString() : Convert.ToString(v, CultureInfo.InvariantCulture);
            // Names match without regard to case, so "sword" parses to Sword; numbers convert
            // through Int64.
            if (t.IsEnum)
                return v is string ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (t == typeof(Guid))
                return new Guid(v.ToString());
            if (t == typeof(DateTime))
                return DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (t == typeof(byte[]) && v is string)
                return Convert.FromBase64String((string)v);
            // Convert.ChangeType does range checks and rounding: a long 3000000000 into int throws
            // OverflowException, and a double 1.5 into int becomes 2.
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (t == typeof(JsonData))
                return ToJsonData(v);

            // From here on only a parsed object or array can be converted.
            JsonData json = v as JsonData;
            if (json == null)
                throw new InvalidCastException(string.Format("Cannot convert {0} to {1}", v.GetType().Name, t.Name));
            if (json.m_ListData != null)
            {
                if (t.IsArray)
                {
                    Type et = t.GetElementType();
                    Array arr = Array.CreateInstance(et, json.m_ListData.Count);
                    for (int i = 0; i < arr.Length; i++)
                        arr.SetValue(ChangeType(json.m_ListData[i], et), i);
                    return arr;
                }
                // The element type is the first generic argument, or object for a non-generic
                // list. An interface target such as IList<T> is built as List<T>, since an
                // interface cannot be instantiated.
                Type lt = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
                IList list = (IList)Activator.CreateInstance(t.IsInterface ? typeof(List<>).MakeGenericType(lt) : t);
                foreach (object item in json.m_ListData)
                    list.Add(ChangeType(item, lt));
                return list;
            }
            if (typeof(IDictionary).IsAssignableFrom(t) || (t.IsInterface && t.IsGenericType))
            {
                // Non-generic dictionaries get string keys and object values. Each key is run
                // through ChangeType, so "5" becomes 5 for an int key type.
                Type[] ga = t.IsGenericType ? t.GetGenericArguments() : new[] { typeof(string), typeof(object) };
                IDictionary dict = (IDictionary)Activator.CreateInstance(t.IsInterface ? typeof(Dictionary<,>).MakeGenericType(ga) : t);
                foreach (var kv in json.Data)
                    dict[ChangeType(kv.Key, ga[0])] = ChangeType(kv.Value, ga[1]);
                return dict;
            }
            // Any other type needs a parameterless constructor and is filled from the object's
            // pairs.
            return Fill(Activator.CreateInstance(t), t, json, false);
        }

        /// <summary>
        /// Sets the members of obj (or the static members of t) named by the keys; unknown keys are
        /// skipped. Returns obj, which for a struct is the filled box.
        /// </summary>
        internal static object Fill(object obj, Type t, JsonData json, bool statics)
        {
            // A JsonData that wraps a list has no pairs, so an array cannot fill an object.
            if (json.Data == null)
                throw new InvalidCastException("JSON array cannot fill " + t.Name);
            Dictionary<string, myPropInfo> props = Reflection.Instance.Getproperties(t, statics);
            foreach (var kv in json.Data)
            {
                myPropInfo p;
                // The key is lower-cased before lookup, so "UserName" and "username" reach the
                // same member. Unknown keys and members that cannot be written are skipped without
                // error.
                if (props.TryGetValue(kv.Key.ToLowerInvariant(), out p) && p.CanWrite)
                    obj = p.setter(obj, ChangeType(kv.Value, p.pt));
            }
            return obj;
        }
    }
}
