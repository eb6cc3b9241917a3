/*
 * Display directions, defaulting to vertical, right and up, that Save writes as attributes of a
 * new "visualization" element appended to the given settings element. The element is created
 * through the node's owner document, so the node must already belong to one.
 */
using System.Xml;

namespace Jallavia.Breeze.Client.Core
{
    public class Visualization
        {
            public string Direction { get; set; } = "vertical";
            public string HorizontalDirection { get; set; } = "right";
            public string VerticalDirection { get; set; } = "up";

            public void Save(XmlElement settingsNode)
            {
                var element = settingsNode.OwnerDocument.CreateElement("visualization");
                settingsNode.AppendChild(element);

                element.SetAttribute("direction", Direction);
                element.SetAttribute("horizontalDirection", HorizontalDirection);
                element.SetAttribute("verticalDirection", VerticalDirection);
            }
        }
}
