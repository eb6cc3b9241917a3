/*
 * Reads and writes named feature nodes of an IDS peak camera through NodeMap, looking each node up
 * by name on every call. When an exception message contains PEAK_RETURN_CODE_INVALID_HANDLE,
 * SetNewNodeMap reinitializes the camera and swaps in its remote node map, and the operation runs
 * once more. The set and get wrappers apply this retry around whole actions, and FindNode applies
 * it around single lookups. NodeMap must be assigned before use, because the constructor stores
 * only the camera.
 */
using System;
using System.Linq;
using NLog;
using Jallavia.Breeze.Api.ErrorHandling;
using Jallavia.Hardware.Device.Devices.Cameras;
using static Jallavia.Hardware.Device.Devices.Cameras.Camera;
using Jallavia.Hardware.Device.Devices.Cameras.IDS;
using Jallavia.Hardware.Device.Devices.Cameras.IDSApi;
using peak.core;
using peak.core.nodes;

namespace Jallavia.Hardware.IDS
{
    public class NodeMapService : INodeMapService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private IDSCamera camera;

        /// <summary>
        /// SetNewNodeMap replaces this map, so a node fetched earlier may belong to the old map.
        /// </summary>
        public NodeMap NodeMap { get; set; }

        public NodeMapService(IDSCamera camera)
        {
            this.camera = camera;
        }

        private static void SetValue(FloatNode node, float value)
        {
            // With a fixed increment the value is rounded down to a multiple of it, then clamped
            // to [Minimum, Maximum]. Example: increment 0.5, value 3.7 gives 3.5. Otherwise
            // increment is the value itself, so value % value is 0 and only clamping applies.
            var increment = node?.IncrementType() == NodeIncrementType.FixedIncrement 
                ? node.Increment() : value;
            node?.SetValue(Math.Max(Math.Min(increment != 0 ? value - (value % increment) : value, node.Maximum()),
                node.Minimum()));
        }

        /// <summary>
        /// Uses the same rounding and clamping as the float overload, and the int cast truncates
        /// the result. Example: increment 4 and value 10 give 10 - 2 = 8, and with maximum 6 the
        /// result becomes 6.
        /// </summary>
        private static void SetValue(IntegerNode node, float value)
        {
            float increment = node?.IncrementType() == NodeIncrementType.FixedIncrement 
                ? node.Increment() : value;
            node?.SetValue((int)Math.Max(Math.Min(increment != 0 ? value - value % increment : value, (float)node.Maximum()),
                (float)node.Minimum()));
        }

        private static void SetValue(BooleanNode node, bool value)
        {
            node?.SetValue(value);
        }

        public void SetValue(string nodeName, float value)
        {
            SafeWrapNodeSetAction(() => SetValue(FindNode<FloatNode>(nodeName), value), nodeName);
        }

        public void SetValue(string nodeName, bool value)
        {
            SafeWrapNodeSetAction(() => SetValue(FindNode<BooleanNode>(nodeName), value), nodeName);
        }

        /// <summary>
        /// Reinitializes the camera after the handle turned invalid and takes its new node map;
        /// callers look nodes up again afterwards, not reusing nodes from before.
        /// </summary>
        private void SetNewNodeMap()
        {
            Logger.Warn("PEAK_RETURN_CODE_INVALID_HANDLE - Reinitializing");
            camera.ReInitialize();
            NodeMap = camera.RemoteNodeMap;
        }

        /// <summary>
        /// Writes only when the node is writable. A read-only or unavailable node is left unchanged
        /// without an error.
        /// </summary>
        public void SetValue(string nodeName, string enumValue)
        {
            try
            {
                var accessStatus = FindNode<EnumerationNode>(nodeName).AccessStatus();
                if (accessStatus == NodeAccessStatus.WriteOnly || accessStatus == NodeAccessStatus.ReadWrite)
                {
                    FindNode<EnumerationNode>(nodeName).SetCurrentEntry(enumValue);
                }
            }
            catch (Exception ex) when (ex.Message.Contains("PEAK_RETURN_CODE_INVALID_HANDLE"))
            {
                // The check and write are repeated once against the new map. A failure here is not
                // handled by the clause below.
                SetNewNodeMap();
                var accessStatus = FindNode<EnumerationNode>(nodeName).AccessStatus();
                if (accessStatus == NodeAccessStatus.WriteOnly || accessStatus == NodeAccessStatus.ReadWrite)
                {
                    FindNode<EnumerationNode>(nodeName).SetCurrentEntry(enumValue);
                }
            }
            catch (Exception)
            {
                Logger.Error("Error getting value for " + nodeName);
                throw;
            }
        }

        /// <summary>
        /// isRetry allows one reinitialization per lookup. The recursive call passes true, so a
        /// second invalid-handle failure reaches the logging clause and is rethrown.
        /// </summary>
        private T FindNode<T>(string nodeName, bool isRetry = false) where T : Node
        {
            try
            {
                if (NodeMap.HasNode(nodeName))
                {
                    return NodeMap.FindNode<T>(nodeName);
                }

                // This message lacks the invalid-handle code, so a missing name is logged and
                // rethrown rather than triggering reinitialization.
                throw new CodedException(CodedMessage.IDSError, "Could not find node: " + nodeName);
            }
            catch (Exception ex) when (ex.Message.Contains("PEAK_RETURN_CODE_INVALID_HANDLE") && !isRetry)
            {
                SetNewNodeMap();
                return FindNode<T>(nodeName, true);
            }
            catch (Exception)
            {
                Logger.Error("Error getting value for " + nodeName);
                throw;
            }
        }

        /// <summary>
        /// Only integer and float nodes are changed; other types are ignored. There is no
        /// action-level retry here, only FindNode's per-lookup one.
        /// </summary>
        public void SetValueMaximum(string nodeName)
        {
            var node = FindNode<Node>(nodeName);

            if (node.Type() == NodeType.IntegerNode)
            {
                var value = FindNode<IntegerNode>(nodeName).Maximum();
                FindNode<IntegerNode>(nodeName).SetValue(value);
            }
            else if (node.Type() == NodeType.FloatNode)
            {
                var value = FindNode<FloatNode>(nodeName).Maximum();
                FindNode<FloatNode>(nodeName).SetValue(value);
            }
        }

        public void SetValue(string nodeName, int value)
        {
            SafeWrapNodeSetAction(() => SetValue(FindNode<IntegerNode>(nodeName), value), nodeName);
        }

        /// <summary>
        /// On an invalid-handle retry the whole lambda reruns, so Execute can be issued a second
        /// time.
        /// </summary>
        public void ExecuteCommand(string commandNodeName)
        {
            SafeWrapNodeSetAction(() =>
            {
                FindNode<CommandNode>(commandNodeName).Execute();
                FindNode<CommandNode>(commandNodeName).WaitUntilDone();
            }, commandNodeName);
        }

        /// <summary>
        /// The retry call sits outside the try, so its failure propagates without this logging.
        /// Other exceptions are logged with the node name and rethrown unchanged.
        /// </summary>
        private void SafeWrapNodeSetAction(Action action, string nodeName)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex) when (ex.Message.Contains("PEAK_RETURN_CODE_INVALID_HANDLE"))
            {
                SetNewNodeMap();
                action.Invoke();
            }
            catch (Exception)
            {
                Logger.Error("Error Set Action for " + nodeName);
                throw;
            }
        }

        /// <summary>
        /// Narrows the 64-bit node value with an int cast, whereas GetValueLong returns it whole.
        /// </summary>
        public int GetValueInt(string nodeName)
        {
            return SafeWrapNodeGetAction(() => (int)FindNode<IntegerNode>(nodeName).Value(), nodeName);
        }

        public long GetValueLong(string nodeName)
        {
            return SafeWrapNodeGetAction(() => FindNode<IntegerNode>(nodeName).Value(), nodeName);
        }


        public float GetValueFloat(string nodeName)
        {
            return (float)SafeWrapNodeGetAction(() => FindNode<FloatNode>(nodeName).Value(), nodeName);
        }

        public string GetValueString(string nodeName)
        {
            return SafeWrapNodeGetAction(() => FindNode<StringNode>(nodeName).Value(), nodeName);
        }

        public bool GetValueBool(string nodeName)
        {
            return SafeWrapNodeGetAction(() => FindNode<BooleanNode>(nodeName).Value(), nodeName);
        }

        public string GetCurrentEnumValue(string nodeName)
        {
            return SafeWrapNodeGetAction(() => FindNode<EnumerationNode>(nodeName).CurrentEntry().SymbolicValue(),
                nodeName);
        }

        /// <summary>
        /// Adds one case to the set wrapper: an exception mentioning PEAK_RETURN_CODE_IO is logged
        /// and replaced by an IDSError CodedException. The invalid-handle filter is tested first,
        /// so a message containing both codes leads to reinitialization instead.
        /// </summary>
        private T SafeWrapNodeGetAction<T>(Func<T> action, string nodeName)
        {
            try
            {
                return action.Invoke();
            }
            catch (Exception ex) when (ex.Message.Contains("PEAK_RETURN_CODE_INVALID_HANDLE"))
            {
                SetNewNodeMap();
                return action.Invoke();
            }
            catch (Exception ex) when (ex.Message.Contains("PEAK_RETURN_CODE_IO"))
            {
                Logger.Error("Error getting value for " + nodeName);
                throw new CodedException(CodedMessage.IDSError, "Could not get value for " + nodeName);
            }
            catch (Exception)
            {
                Logger.Error("Error getting value for " + nodeName);
                throw;
            }
        }

        public DataTypeSettings GetDataTypeSettings(string propName)
        {
            return GetDataTypeSettings(propName, false);
        }

        /// <summary>
        /// Any exception, including one from a null NodeMap, yields false, and no reinitialization
        /// is attempted.
        /// </summary>
        public bool HasNode(string nodeName)
        {
            try
            {
                return this.NodeMap.HasNode(nodeName);
            }
            catch(Exception)
            {
                
            }

            return false;
        }

        /// <summary>
        /// For "AnalogAll" and names starting with "Digital", the name is written as the
        /// GainSelector entry and the shared Gain node is read. The returned range therefore
        /// belongs to that selected gain.
        /// </summary>
        private DataTypeSettings GetDataTypeSettings(string propName, bool isRetry)
        {
            Node node;
            try
            {
                if (propName == "AnalogAll"
                    || propName.StartsWith("Digital"))
                {
                    SetValue("GainSelector", propName);
                    node = FindNode<Node>("Gain");
                }
                else
                {
                    node = FindNode<Node>(propName);
                }
            }
            catch (Exception) when (!isRetry)
            {
                SetNewNodeMap();
                return GetDataTypeSettings(propName, true);
            }

            // Only float and integer nodes that are available have a range. Other nodes give a
            // false flag with NaN in all three numeric positions.
            var isRangeNode = node.Type() == NodeType.FloatNode || node.Type() == NodeType.IntegerNode;
            if (!isRangeNode || node.AccessStatus() == NodeAccessStatus.NotAvailable || node.AccessStatus() == NodeAccessStatus.NotImplemented)
            {
                return new DataTypeSettings(false, double.NaN, double.NaN, double.NaN);
            }

            // The typed node is fetched again by node.Name(), which is "Gain" on the gain path. A
            // float node without a constant increment reports NaN as its increment, while an
            // integer node always reports its increment.
            if (node.Type() == NodeType.FloatNode)
            {
                var typedNode = FindNode<FloatNode>(node.Name());
                return new DataTypeSettings(true, typedNode.Minimum(), typedNode.Maximum(),
                    typedNode.HasConstantIncrement() ? typedNode.Increment() : double.NaN);
            }

            var typedIntegerNode = FindNode<IntegerNode>(node.Name());
            return new DataTypeSettings(true, typedIntegerNode.Minimum(), typedIntegerNode.Maximum(),
                typedIntegerNode.Increment());

        }


    }
}
