/*
 * Range is a field, which System.Text.Json skips unless IncludeFields is set.
 */
using System.Collections.Generic;

namespace Solravio.Jallavia.Models
{
    public class SimpleRange
    {
        public List<List<int>> Range;
    }
}
