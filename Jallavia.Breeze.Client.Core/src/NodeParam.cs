/*
 * A name and value pair held in GraphNode.Params; ToString gives "Name=Value".
 */
namespace Jallavia.Breeze.Client.Core
{
    public class NodeParam
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }
}
