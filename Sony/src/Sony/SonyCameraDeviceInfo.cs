/*
 * Holds the identity of a discovered camera, a pointer and device count pair, and a process-wide
 * map from native pointers to CameraEvents instances. SerialNumber reads the last six characters
 * of Id as hex and prints them in decimal, so "0001F4" gives "500"; an Id shorter than six
 * characters makes Substring throw.
 */
using System;
using System.Collections.Concurrent;

namespace Sony
{
    public class SonyCameraDeviceInfo
    {        
        public SonyCameraDeviceInfo(string id, string model, string connectionType) {
            Id = id;
            Model = model;
            ConnectionType = connectionType;
        }

        /// <summary>
        /// Device ID. Used to initiate connecting to the specific camera
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Displayable portion of the Id property
        /// </summary>
        public string SerialNumber => Convert.ToUInt32("0x" + Id.Substring(Id.Length - 6, 6), 16).ToString();

        public string Model {  get; }
        public string ConnectionType { get; }
    }

    internal struct CameraDeviceIterationContext
    {
        public readonly IntPtr pContext;
        public readonly int nDevices;

        public CameraDeviceIterationContext(IntPtr context, int devices) {
            pContext = context;
            nDevices = devices;
        }
    }

    public static class GlobalCameraEvents
    {
        /// <summary>
        /// ConcurrentDictionary allows entries to be added, read and removed from different threads
        /// without extra locking.
        /// </summary>
        public static ConcurrentDictionary<IntPtr, CameraEvents> Events { get; } = new();
    }
}
