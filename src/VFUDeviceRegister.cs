/*
 * Keeps the process-wide register of camera devices in one static instance. Active devices and
 * devices set aside for finalization sit in two int-keyed dictionaries. Plug events reach
 * deviceConnectCB, which wraps the action and cameras in a PlugInOutDevicesContainer and runs
 * updateDevices with it on the register's dispatcher thread.
 */
using System.Collections.Generic;
using VFU;
using System.Windows.Threading;
using VFU.Exceptions;
using Microsoft.VisualC;

partial class VFUDeviceRegister : DispatcherObject
{
    /// <summary>
    /// As a DispatcherObject, the register binds to the dispatcher of whichever thread runs this
    /// static initializer, and updateDevices runs on that thread.
    /// </summary>
    public static readonly VFUDeviceRegister instance = new VFUDeviceRegister();
    private delegate void updateDevicesDelegate(PlugInOutDevicesContainer value);
    private updateDevicesDelegate m_updatedDevices;
    private Dictionary<int, VFUDevice> m_cameraList;
    private Dictionary<int, VFUDevice> m_cameraListPreparedToFinalize;
    private bool m_isInitialized=false;

    
    unsafe private void* m_ctx;
    public unsafe VFUDeviceRegister()
    {
        m_cameraList = new Dictionary<int, VFUDevice>();
        m_cameraListPreparedToFinalize = new Dictionary<int, VFUDevice>();
        m_updatedDevices = new updateDevicesDelegate(updateDevices);
        m_cb = 0;
    }

    public _vfu_error deinitializeSDK()
    {
        return _vfu_error.VFU_SUCCESS;
    }
    
    public int devicesCount()
    {
        return m_cameraList.Count;
    }

    public Dictionary<int, VFUDevice> cameraList()
    {
        return m_cameraList;
    }

    public Dictionary<int, VFUDevice> cameraListPreparedToFinalize()
    {
        return m_cameraListPreparedToFinalize;
    }
    private void deviceConnectCB(PlugAction plugAction, IVFUCam[] pnpVfuCameraObjects)
    {
        PlugInOutDevicesContainer container = new PlugInOutDevicesContainer(plugAction, pnpVfuCameraObjects);
        // Invoke at Send priority blocks the calling thread until updateDevices has run on the
        // dispatcher thread, so each plug event is fully handled before the callback returns.
        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, m_updatedDevices, container);

    }
}
