/*
 * Converts JSON to float and back for System.Text.Json. It accepts either a JSON number or a
 * numeric string, so both 1.5 and "1.5" read as 1.5f. It always writes a plain number.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Solravio.Jallavia.Json
{
    public class FloatConverter : JsonConverter<float>
    {
        public override float Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                return reader.GetSingle();
            }

            if (reader.TokenType == JsonTokenType.String)
            {
                // The string is parsed with the invariant culture and NumberStyles.Float, which
                // allows no thousands separators. So "1.5" parses, while "1,5" fails and throws.
                if (float.TryParse(reader.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
                {
                    return result;
                }
                throw new JsonException($"Unable to convert \"{reader.GetString()}\" to float.");
            }

            throw new JsonException($"Unexpected token {reader.TokenType} when parsing float.");
        }

        public override void Write(Utf8JsonWriter writer, float value, JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}
