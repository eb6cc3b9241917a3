/*
 * Reads an int array that the JSON gives either as an array or as one bare number, and always
 * writes it back as an array. Any other starting token, such as a string, throws JsonException.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Solravio.Jallavia.Json
{
    public class IntArrayConverter : JsonConverter<int[]>
    {
        public override int[] Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.StartArray)
            {
                // Deserialize as an array of integers
                var list = new List<int>();
                // Reads up to the closing bracket, keeping number tokens and skipping any others.
                // So ["a",3,4] yields [3,4], and an empty array yields an empty array.
                while (reader.Read())
                {
                    if (reader.TokenType == JsonTokenType.EndArray)
                        break;
                    if (reader.TokenType == JsonTokenType.Number)
                        list.Add(reader.GetInt32());
                }

                return list.ToArray();
            }

            if (reader.TokenType == JsonTokenType.Number)
            {
                // Deserialize as a single integer
                var singleValue = reader.GetInt32();
                return new[] { singleValue };
            }

            throw new JsonException("Invalid JSON format for Exposure.");
        }

        public override void Write(Utf8JsonWriter writer, int[] value, JsonSerializerOptions options)
        {
            // A single number read in as [5] is written back as [5], not as 5.
            writer.WriteStartArray();
            foreach (var item in value)
            {
                writer.WriteNumberValue(item);
            }
            writer.WriteEndArray();
        }
    }
}
