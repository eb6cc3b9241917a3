/*
 * Declares name-based access to a camera's feature nodes. It covers typed setters and getters,
 * setting a numeric node to its maximum, running command nodes, reading the current enumeration
 * entry, querying a node's range settings and testing whether a node exists.
 */
using static Jallavia.Hardware.Device.Devices.Cameras.Camera;

namespace Jallavia.Hardware.IDS
{
    public interface INodeMapService
    {
        void SetValue(string nodeName, float value);
        void SetValue(string nodeName, bool value);
        void SetValue(string nodeName, int value);
        void SetValue(string nodeName, string value);
        void SetValueMaximum(string nodeName);

        void ExecuteCommand(string commandNodeName);
        int GetValueInt(string nodeName);
        long GetValueLong(string nodeName);

        float GetValueFloat(string nodeName);
        string GetValueString(string nodeName);
        bool GetValueBool(string nodeName);
        string GetCurrentEnumValue(string nodeName);
        DataTypeSettings GetDataTypeSettings(string propName);

        bool HasNode(string nodeName);
    }
}
