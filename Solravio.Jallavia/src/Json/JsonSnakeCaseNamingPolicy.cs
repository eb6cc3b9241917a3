/*
 * Converts PascalCase to snake_case. Every letter is lowered, and an underscore goes before each
 * capital after the first, so BytesPerLine becomes bytes_per_line.
 */
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Solravio.Jallavia.Json
{
    public class JsonSnakeCaseNamingPolicy : JsonNamingPolicy
    {
        public override string ConvertName(string name)
        {
            return string.Concat(name.Select((x, i) => i > 0 && char.IsUpper(x) ? "_" + x.ToString(CultureInfo.InvariantCulture).ToLower() : x.ToString(CultureInfo.InvariantCulture).ToLower()));
        }
    }
}
