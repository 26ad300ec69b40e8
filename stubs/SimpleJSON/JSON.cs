// Stands in for SimpleJSON's JSON.Parse, reading with System.Text.Json.
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // Scalars are kept as their text; JSON null reads as missing; "" gives null. Malformed text throws JsonException.
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) return null;
            aJSON = aJSON.TrimStart('\uFEFF');
            if (aJSON.Trim().Length == 0) return null;
            var options = new JsonReaderOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
                MaxDepth = 1024
            };
            // Unlike SimpleJSON's own lenient parser, which takes unquoted keys and values as
            // text, this stub reads strict JSON through Utf8JsonReader, so such input throws
            // JsonException here.
            var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(aJSON), options);
            reader.Read();
            JSONNode root = ReadValue(ref reader);
            reader.Read(); // throws if anything but whitespace follows the value
            return root ?? new JSONMissing();
        }

        // Reads the value at the reader's current token; null for JSON null.
        private static JSONNode ReadValue(ref Utf8JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.StartObject:
                    var obj = new JSONClass();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                    {
                        string key = reader.GetString();
                        reader.Read();
                        obj[key] = ReadValue(ref reader);
                    }
                    return obj;
                case JsonTokenType.StartArray:
                    var arr = new JSONArray();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                        arr[-1] = ReadValue(ref reader);
                    return arr;
                case JsonTokenType.String:
                    return new JSONData(reader.GetString());
                case JsonTokenType.Number:
                    return new JSONData(Encoding.UTF8.GetString(reader.ValueSpan));
                case JsonTokenType.True:
                    return new JSONData("true");
                case JsonTokenType.False:
                    return new JSONData("false");
                case JsonTokenType.Null:
                    return null;
                default:
                    throw new JsonException("Unexpected JSON token " + reader.TokenType);
            }
        }
    }
}
