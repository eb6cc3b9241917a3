/*
 * A named tree node with parameter pairs and child nodes. Both lists start empty rather than null,
 * and ToString shows only the name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jallavia.Breeze.Client.Core
{
    public class GraphNode
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Id { get; set; }
        public int Index { get; set; }
        public List<NodeParam> Params { get; set; } = new List<NodeParam>();
        public List<GraphNode> Nodes { get; set; } = new List<GraphNode>();

        public override string ToString()
        {
            return Name;
        }
    }
}
