using VFU;
using VFU.DeviceInitInformations;

partial class VFUDeviceRegister
{
    private int m_cb;

    /// <summary>
    /// Registers deviceConnectCB with the SDK's plug notification once; a second call changes
    /// nothing.
    /// </summary>
    public _vfu_error initializeSDK()
    {
        if (!m_isInitialized)
        {
            m_cb = PlugNotification.Register(deviceConnectCB);
            m_isInitialized = true;
        }
        return _vfu_error.VFU_SUCCESS;
    }

    /// <summary>
    /// Runs on the dispatcher. Plugged-in cameras not listed yet are added; plugged-out ones move to
    /// the list of cameras prepared to finalize.
    /// </summary>
    private void updateDevices(PlugInOutDevicesContainer value)
    {
        foreach (IVFUCam camera in value.devices)
        {
            int id;
            camera.CamIdGet(out id);
            VFUDevice device;
            if (value.action == PlugAction.PluggedIn)
            {
                if (!m_cameraList.ContainsKey(id))
                {
                    device = new VFUDevice(camera);
                    m_cameraList.Add(device.cameraID(), device);
                }
            }
            else if (m_cameraList.TryGetValue(id, out device))
            {
                m_cameraList.Remove(id);
                m_cameraListPreparedToFinalize[id] = device;
            }
        }
    }
}
