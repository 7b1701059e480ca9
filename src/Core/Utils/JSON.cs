/*
 * Loose JSON for saved files and native callbacks: JsonDecode gives a Hashtable for an object, an
 * ArrayList for an array, and strings, bools, null and numbers (int where the number fits, else
 * long, else double); it gives null for text that is not JSON. JsonEncode writes the same shapes
 * back. Parsing and writing are handed on to System.Text.Json.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Core.Utils
{
    public static class JSON
    {
        public static object JsonDecode(string json)
        {
            // Null or empty text never reaches the parser, which would throw on it.
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                // Decode copies every value into new strings, tables and lists before the using
                // block disposes the document. The result therefore outlives it.
                using (JsonDocument document = JsonDocument.Parse(json))
                    return Decode(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Decode(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                        table[property.Name] = Decode(property.Value);
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                        list.Add(Decode(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // Integral values that fit Int32 come back as int, for example 42. Larger ones
                    // such as 3000000000 come back as long, and fractions such as 1.5 come back as
                    // double.
                    if (element.TryGetInt32(out int i))
                        return i;
                    if (element.TryGetInt64(out long l))
                        return l;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                // JSON null, and any kind not listed above, decodes to null.
                default:
                    return null;
            }
        }

        public static string JsonEncode(object json)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Encode(writer, json);
                // Reading the stream only after the writer's using block ends matters: disposing
                // the writer flushes its buffered bytes, and without that the output would be cut
                // short.
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Encode(Utf8JsonWriter writer, object value)
        {
            // Case order is load-bearing. A string is IEnumerable and would become an array of
            // characters. A Hashtable is IEnumerable and would lose its keys. An enum is
            // IConvertible and would reach the number case.
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case IDictionary dictionary:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        // Keys go through the invariant culture, so an int key 5 becomes the
                        // property "5" and a decimal key keeps "." as separator.
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Encode(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable list:
                    writer.WriteStartArray();
                    foreach (object item in list)
                        Encode(writer, item);
                    writer.WriteEndArray();
                    break;
                case Enum e:
                    // Enums are written as their underlying integer, not their name.
                    writer.WriteNumberValue(Convert.ToInt64(e));
                    break;
                case IConvertible number when IsNumber(number):
                    // Numbers are written as their invariant text, so 1.5 stays "1.5" under a
                    // culture that uses a decimal comma.
                    writer.WriteRawValue(Convert.ToString(number, CultureInfo.InvariantCulture));
                    break;
                default:
                    writer.WriteStringValue(value.ToString());
                    break;
            }
        }

        private static bool IsNumber(IConvertible value)
        {
            TypeCode code = value.GetTypeCode();
            // Only SByte through Decimal count as numbers. Char sits just below that range and
            // DateTime just above it, so both fall through to the default case and are written as
            // strings.
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }
    }
}
