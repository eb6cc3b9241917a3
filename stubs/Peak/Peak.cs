// Stands in for the IDS peak .NET API (namespaces peak.core and peak.core.nodes): one simulated camera whose remote
// node map holds typed nodes (float, integer, boolean, string, enumeration, command) with ranges, increments and
// access status. The Gain range follows GainSelector, AcquisitionStart locks the image format nodes until
// AcquisitionStop, closing the device makes every handle invalid for good (opening it again gives a new node map over
// the same camera settings), and a lost connection makes node access fail with an IO error.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using peak.core.nodes;

namespace peak.core
{
    public enum NodeAccessStatus { NotImplemented, NotAvailable, ReadOnly, WriteOnly, ReadWrite }

    public enum NodeType { IntegerNode, FloatNode, BooleanNode, StringNode, EnumerationNode, EnumerationEntryNode, CommandNode }

    public enum NodeIncrementType { NoIncrement, FixedIncrement }

    /// <summary>
    /// A simulated camera, opened on creation.
    /// </summary>
    public class Device
    {
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        public Device(string serialNumber)
        {
            var map = new NodeMap(this);
            var exposure = map.Add(new FloatNode("ExposureTime", 10, 1000000, 0.5, 10000));
            var frameRate = map.Add(new FloatNode("AcquisitionFrameRate", 1, 100, 0, 25));
            // The frame rate can't outrun the exposure time.
            exposure.Changed = () =>
            {
                frameRate.Max = Math.Min(100, 1000000 / exposure.Val);
                frameRate.Val = Math.Min(frameRate.Val, frameRate.Max);
            };
            var gain = map.Add(new FloatNode("Gain", 1, 4, 0, 1));
            var gains = new Dictionary<string, (double Min, double Max, double Value)>
            {
                ["AnalogAll"] = (1, 4, 1),
                ["DigitalAll"] = (1, 8, 1),
            };
            var gainSelector = map.Add(new EnumerationNode("GainSelector", "AnalogAll", "DigitalAll"));
            // The Gain node shows the range and value of the selected channel.
            gainSelector.Changing = entry =>
            {
                gains[gainSelector.Current] = (gain.Min, gain.Max, gain.Val);
                (gain.Min, gain.Max, gain.Val) = gains[entry];
            };
            map.Add(new FloatNode("Gamma", 0.3, 3, 0, 1) { Access = NodeAccessStatus.NotAvailable });
            map.Add(new IntegerNode("Width", 16, 2048, 4, 2048) { LockedWhileAcquiring = true });
            map.Add(new IntegerNode("Height", 2, 1536, 2, 1536) { LockedWhileAcquiring = true });
            map.Add(new IntegerNode("Timestamp", 0, long.MaxValue, 1, 0) { Access = NodeAccessStatus.ReadOnly, Read = () => _clock.Elapsed.Ticks * 100 });
            map.Add(new EnumerationNode("PixelFormat", "Mono8", "Mono10", "Mono12") { LockedWhileAcquiring = true });
            map.Add(new BooleanNode("ReverseX"));
            map.Add(new StringNode("DeviceModelName", "Simulated mono camera"));
            map.Add(new StringNode("DeviceSerialNumber", serialNumber));
            map.Add(new CommandNode("AcquisitionStart", () => Acquiring = true));
            map.Add(new CommandNode("AcquisitionStop", () => Acquiring = false));
            RemoteNodeMap = map;
            IsOpen = true;
        }

        public NodeMap RemoteNodeMap { get; private set; }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// False while the cable is out: node access then fails with an IO error.
        /// </summary>
        public bool Connected { get; set; } = true;

        public bool Acquiring { get; private set; }

        public void Open()
        {
            if (!Connected)
            {
                throw new Exception("PEAK_RETURN_CODE_IO: device not reachable");
            }

            if (!IsOpen)
            {
                RemoteNodeMap = RemoteNodeMap.Reopened();
            }

            IsOpen = true;
        }

        /// <summary>
        /// The node map stays invalid; Open gives a new one.
        /// </summary>
        public void Close()
        {
            IsOpen = false;
            Acquiring = false;
        }
    }

    public class NodeMap
    {
        private readonly Dictionary<string, Node> _nodes = new();
        private bool _stale;

        internal NodeMap(Device device)
        {
            Device = device;
        }

        internal Device Device { get; }

        internal T Add<T>(T node) where T : Node
        {
            node.Map = this;
            _nodes[node.NodeName] = node;
            return node;
        }

        /// <summary>
        /// A new map over the same nodes; this map becomes invalid.
        /// </summary>
        internal NodeMap Reopened()
        {
            _stale = true;
            var map = new NodeMap(Device);
            foreach (var node in _nodes.Values)
            {
                map.Add(node);
            }

            return map;
        }

        internal void Check()
        {
            if (!Device.IsOpen || _stale)
            {
                throw new Exception("PEAK_RETURN_CODE_INVALID_HANDLE: the device is closed");
            }

            if (!Device.Connected)
            {
                throw new Exception("PEAK_RETURN_CODE_IO: no answer from the device");
            }
        }

        public bool HasNode(string name)
        {
            Check();
            return _nodes.ContainsKey(name);
        }

        public T FindNode<T>(string name) where T : Node
        {
            Check();
            if (!_nodes.TryGetValue(name, out var node))
            {
                throw new Exception("PEAK_RETURN_CODE_NOT_FOUND: " + name);
            }

            return node as T ?? throw new Exception("PEAK_RETURN_CODE_INVALID_CAST: " + name + " is a " + node.NodeType);
        }
    }
}

namespace peak.core.nodes
{
    public abstract class Node
    {
        protected Node(string name, NodeType type)
        {
            NodeName = name;
            NodeType = type;
        }

        internal NodeMap Map { get; set; } = null!;
        internal string NodeName { get; }
        internal NodeType NodeType { get; }
        internal NodeAccessStatus Access { get; init; } = NodeAccessStatus.ReadWrite;
        internal bool LockedWhileAcquiring { get; init; }

        public string Name()
        {
            Map.Check();
            return NodeName;
        }

        public NodeType Type()
        {
            Map.Check();
            return NodeType;
        }

        public NodeAccessStatus AccessStatus()
        {
            Map.Check();
            return LockedWhileAcquiring && Map.Device.Acquiring ? NodeAccessStatus.ReadOnly : Access;
        }

        protected void CheckReadable()
        {
            var access = AccessStatus();
            if (access != NodeAccessStatus.ReadOnly && access != NodeAccessStatus.ReadWrite)
            {
                throw new Exception("PEAK_RETURN_CODE_ACCESS_DENIED: " + NodeName + " is not readable");
            }
        }

        protected void CheckWritable()
        {
            var access = AccessStatus();
            if (access != NodeAccessStatus.WriteOnly && access != NodeAccessStatus.ReadWrite)
            {
                throw new Exception("PEAK_RETURN_CODE_ACCESS_DENIED: " + NodeName + " is not writable");
            }
        }

        protected static Exception OutOfRange(string name, object value)
        {
            return new Exception("PEAK_RETURN_CODE_OUT_OF_RANGE: " + value + " for " + name);
        }
    }

    public class FloatNode : Node
    {
        internal double Min, Max, Inc, Val;
        internal Action? Changed;

        internal FloatNode(string name, double min, double max, double inc, double value) : base(name, NodeType.FloatNode)
        {
            (Min, Max, Inc, Val) = (min, max, inc, value);
        }

        public NodeIncrementType IncrementType()
        {
            Map.Check();
            return Inc > 0 ? NodeIncrementType.FixedIncrement : NodeIncrementType.NoIncrement;
        }

        public bool HasConstantIncrement()
        {
            return IncrementType() == NodeIncrementType.FixedIncrement;
        }

        public double Increment()
        {
            Map.Check();
            return Inc;
        }

        public double Minimum()
        {
            CheckReadable();
            return Min;
        }

        public double Maximum()
        {
            CheckReadable();
            return Max;
        }

        public double Value()
        {
            CheckReadable();
            return Val;
        }

        public void SetValue(double value)
        {
            CheckWritable();
            if (value < Min || value > Max)
            {
                throw OutOfRange(NodeName, value);
            }

            Val = value;
            Changed?.Invoke();
        }
    }

    public class IntegerNode : Node
    {
        internal long Min, Max, Inc, Val;
        internal Func<long>? Read;

        internal IntegerNode(string name, long min, long max, long inc, long value) : base(name, NodeType.IntegerNode)
        {
            (Min, Max, Inc, Val) = (min, max, inc, value);
        }

        public NodeIncrementType IncrementType()
        {
            Map.Check();
            return NodeIncrementType.FixedIncrement;
        }

        public long Increment()
        {
            Map.Check();
            return Inc;
        }

        public long Minimum()
        {
            CheckReadable();
            return Min;
        }

        public long Maximum()
        {
            CheckReadable();
            return Max;
        }

        public long Value()
        {
            CheckReadable();
            return Read?.Invoke() ?? Val;
        }

        public void SetValue(long value)
        {
            CheckWritable();
            // Valid values are Minimum + k * Increment up to Maximum.
            if (value < Min || value > Max || (value - Min) % Inc != 0)
            {
                throw OutOfRange(NodeName, value);
            }

            Val = value;
        }
    }

    public class BooleanNode : Node
    {
        private bool _value;

        internal BooleanNode(string name) : base(name, NodeType.BooleanNode)
        {
        }

        public bool Value()
        {
            CheckReadable();
            return _value;
        }

        public void SetValue(bool value)
        {
            CheckWritable();
            _value = value;
        }
    }

    public class StringNode : Node
    {
        private readonly string _value;

        internal StringNode(string name, string value) : base(name, NodeType.StringNode)
        {
            _value = value;
        }

        public string Value()
        {
            CheckReadable();
            return _value;
        }
    }

    public class EnumerationEntryNode : Node
    {
        internal EnumerationEntryNode(string symbolicValue) : base(symbolicValue, NodeType.EnumerationEntryNode)
        {
        }

        public string SymbolicValue()
        {
            Map.Check();
            return NodeName;
        }
    }

    public class EnumerationNode : Node
    {
        private readonly string[] _entries;
        internal string Current;
        internal Action<string>? Changing;

        internal EnumerationNode(string name, params string[] entries) : base(name, NodeType.EnumerationNode)
        {
            _entries = entries;
            Current = entries[0];
        }

        public EnumerationEntryNode CurrentEntry()
        {
            CheckReadable();
            return new EnumerationEntryNode(Current) { Map = Map };
        }

        public void SetCurrentEntry(string symbolicValue)
        {
            CheckWritable();
            if (Array.IndexOf(_entries, symbolicValue) < 0)
            {
                throw new Exception("PEAK_RETURN_CODE_INVALID_ARGUMENT: no entry " + symbolicValue + " in " + NodeName);
            }

            Changing?.Invoke(symbolicValue);
            Current = symbolicValue;
        }
    }

    public class CommandNode : Node
    {
        private readonly Action _action;

        internal CommandNode(string name, Action action) : base(name, NodeType.CommandNode)
        {
            _action = action;
        }

        public void Execute()
        {
            CheckWritable();
            _action();
        }

        /// <summary>
        /// This stub's WaitUntilDone only checks that the handle is still valid and returns at
        /// once, because Execute has already run the action synchronously; the real command node
        /// waits until the device reports the command as done.
        /// </summary>
        public void WaitUntilDone()
        {
            Map.Check();
        }
    }
}
