// Stand-in for the VFU SDK's plug notification: two simulated cameras are attached, and Unplug is
// the only way a pulled cable can be shown here.
using System.Collections.Generic;
using System.Drawing;

namespace VFU.DeviceInitInformations
{
    public delegate void PlugInOutCallback(PlugAction plugAction, IVFUCam[] cameras);

    public static class PlugNotification
    {
        static readonly List<IVFUCam> s_attached = new List<IVFUCam>
        {
            new SimulatedCamera(1, "VFU 640 colour", "VF0001", new Size(640, 480), true, 40),
            new SimulatedCamera(2, "VFU 752 colour", "VF0002", new Size(752, 480), false, 27)
        };
        static readonly List<PlugInOutCallback> s_callbacks = new List<PlugInOutCallback>();

        /// <summary>
        /// Registers the callback and at once reports the attached cameras to it as plugged in, on
        /// the caller's thread. Returns the registration's handle, never 0.
        /// </summary>
        public static int Register(PlugInOutCallback callback)
        {
            s_callbacks.Add(callback);
            callback(PlugAction.PluggedIn, s_attached.ToArray());
            return s_callbacks.Count;
        }

        /// <summary>Stops the camera's stream, detaches it and reports it plugged out.</summary>
        public static void Unplug(IVFUCam camera)
        {
            if (!s_attached.Remove(camera))
            {
                return;
            }
            camera.StreamStop();
            foreach (PlugInOutCallback callback in s_callbacks)
            {
                callback(PlugAction.PluggedOut, new IVFUCam[] { camera });
            }
        }
    }
}
