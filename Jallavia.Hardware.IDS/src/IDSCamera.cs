using Jallavia.Hardware.Device.Devices.Cameras.IDSApi;

namespace Jallavia.Hardware.Device.Devices.Cameras.IDS
{
    /// <summary>
    /// The camera a NodeMapService works for: it owns the opened peak device and reopens it when
    /// the service finds its handles invalid.
    /// </summary>
    public class IDSCamera : IIDSCamera
    {
        private readonly peak.core.Device _device;

        public IDSCamera(peak.core.Device device)
        {
            _device = device;
        }

        /// <summary>
        /// The node map of the device as opened now; reopening gives a new one.
        /// </summary>
        public peak.core.NodeMap RemoteNodeMap => _device.RemoteNodeMap;

        public void ReInitialize()
        {
            _device.Close();
            _device.Open();
        }
    }
}

namespace Jallavia.Hardware.Device.Devices.Cameras.IDSApi
{
    public interface IIDSCamera
    {
        /// <summary>
        /// Reopens the device; node maps from before stay invalid.
        /// </summary>
        void ReInitialize();
    }
}
