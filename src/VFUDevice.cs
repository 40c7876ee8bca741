/*
 * Wraps one IVFUCam for a C-style caller that receives _vfu_error codes and raw pointers.
 * VFUDevice caches the camera's id, model and serial, and builds a table of VFUDeviceMode entries
 * from the sensor's full ROI, one per skip factor. setCurrentMode switches between these modes,
 * stopping a running stream before the change and restarting it after. Streaming starts with three
 * callback delegates held in fields. Dropped-frame callbacks that arrive off the dispatcher thread
 * are forwarded to frameDropped there, with at most one forward outstanding.
 * PlugInOutDevicesContainer carries a plug action and its cameras as one object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VFU;
using VFU.Streaming;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VFU.Exceptions;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using VFU.SelfDescribingInformation;
using System.Drawing;
using Microsoft.VisualC;
using VFU.ImageProcessing.Tools;
using System.Runtime.InteropServices;

/// <summary>
/// One selectable readout configuration. currentMode matches a mode only when roi, subsampling,
/// xskip and yskip all equal the camera's live values. modename plays no part in matching and is
/// only the label handed out by modeName.
/// </summary>
class VFUDeviceMode
{
    Rectangle m_roi;
    SubsamplingMode m_subsampling;
    SkipFactor m_xSkip;
    SkipFactor m_ySkip;

    string m_modename;
    int m_id;
    /// <summary>
    /// Copies modename into a new block from Marshal.StringToHGlobalAnsi and returns it as a signed
    /// char pointer. Nothing here keeps the block, so whoever receives the pointer must release it
    /// with Marshal.FreeHGlobal. A null modename gives a null pointer.
    /// </summary>
    public unsafe sbyte* modeName()
    {
        return (sbyte*)Marshal.StringToHGlobalAnsi(m_modename).ToPointer();
    }

    /// <summary>
    /// init passes the dictionary's current count here, so the id equals the key the mode is stored
    /// under.
    /// </summary>
    public VFUDeviceMode(int id)
    {
        m_id = id;
    }

    public Rectangle roi
    {
        get
        {
            return m_roi;
        }
        set
        {
            m_roi = value;
        }
    }
    public SubsamplingMode subsampling
    {
        get
        {
            return m_subsampling;
        }
        set
        {
            m_subsampling = value;
        }
    }
    public SkipFactor xskip
    {
        get
        {
            return m_xSkip;
        }
        set
        {
            m_xSkip = value;
        }
    }
    public SkipFactor yskip
    {
        get
        {
            return m_ySkip;
        }
        set
        {
            m_ySkip = value;
        }
    }

    public string modename
    {
        get
        {
            return m_modename;
        }
        set
        {
            m_modename=value;
        }
    }
}
partial class VFUDevice : DispatcherObject, IDisposable
{
    private IVFUCam m_camera;
    /// <summary>
    /// Keyed by mode id and filled by init with keys 0, 1, 2 and so on in insertion order.
    /// currentMode and setCurrentMode look modes up here.
    /// </summary>
    Dictionary<int,VFUDeviceMode> m_deviceModes;
    /// <summary>
    /// The three callback delegates live in fields so the same instances passed to StreamStart stay
    /// referenced for the lifetime of the device, not just during that call.
    /// </summary>
    private StreamCallbackDelegate m_streamCallbackDelegate;
    private StreamFrameDroppedCallbackDelegate m_streamFrameDroppedCallbackDelegate;
    private StreamErrorCallbackDelegate m_streamErrorCallbackDelegate;
    unsafe private void* m_userFrameArrivedCBCtx;
    unsafe private void* m_userFrameDroppedCBCtx;
    int m_id = 0;

    private bool m_deviceFinalizationRunning=false;

    private string m_cameraSerial;
    private string m_cameraModel;
    VFUPropertyController m_propertyController = null;

    unsafe private _image_roi* m_imageRoi;
    private WriteableBitmap m_buffer;
    private Dispatcher m_dispatcher;
    private DispatcherOperation m_streamOperation;
    /// <summary>
    /// Holds the last operation posted by processDroppedFrame, so a new post is skipped while that
    /// one is still queued or running. It is null until the first post.
    /// </summary>
    private DispatcherOperation m_frameDroppedProcessOperation;

    /// <summary>
    /// Order matters here. The delegates and the property controller exist before any camera call,
    /// the identity values are cached next, and init runs last because it queries the sensor's ROI
    /// limits to build the mode table.
    /// </summary>
    unsafe public VFUDevice(IVFUCam camera)
    {
        m_camera = camera;
        m_deviceModes = new Dictionary<int, VFUDeviceMode>();
        m_streamCallbackDelegate = new StreamCallbackDelegate(processArrivedFrame);
        m_streamFrameDroppedCallbackDelegate = new StreamFrameDroppedCallbackDelegate(processDroppedFrame);
        m_streamErrorCallbackDelegate = new StreamErrorCallbackDelegate(streamError);
        m_propertyController = new VFUPropertyController(this);
        //allocate initial size for rgb8 image format
        System.Windows.Media.PixelFormat imageFormat = System.Windows.Media.PixelFormats.Rgb24;
        // The bitmap starts as a 1x1 placeholder at 96 DPI and is exposed through buffer.
        m_buffer = new WriteableBitmap(1, 1, 96, 96, imageFormat, null);
        // This unmanaged block is not zeroed, so its contents are undefined until something fills
        // it. Dispose frees it.
        m_imageRoi = (_image_roi*)Marshal.AllocHGlobal(sizeof(_image_roi)).ToPointer();
        // The id, model name and serial number are read once here. cameraID, model and serial
        // return these cached copies without asking the camera again.
        m_camera.CamIdGet(out m_id);
        m_streamOperation = null;
        m_frameDroppedProcessOperation = null;
        m_camera.CameraNameGet(out m_cameraModel);
        m_camera.CameraInfoSerialNumberGet(out m_cameraSerial);
        init();
    }
    private void ek()
    {
    }

    private void el()
    {
    }
    public string model()
    {
        return m_cameraModel;
    }
    public string serial()
    {
        return m_cameraSerial;
    }

    public int cameraID()
    {
        return m_id;
    }
    public _vfu_error link()
    {
        return _vfu_error.VFU_SUCCESS;
    }
    public _vfu_error unlink()
    {
        return _vfu_error.VFU_SUCCESS;
    }
    /// <summary>
    /// Starts BGR8 streaming with the stored callbacks, then switches trigger mode off. The result
    /// is VFU_SUCCESS only when TriggerModeSet reports success. An exception from either call is
    /// caught, logged and turned into VFU_ERROR.
    /// </summary>
    public _vfu_error startStream()
    {
        _vfu_error retVal;
        try
        {
            bool triggerstatus = true;
            
            m_camera.StreamStart(VfImageFormat.VFU_IMAGE_FORMAT_BGR8, m_streamCallbackDelegate, m_streamFrameDroppedCallbackDelegate, m_streamErrorCallbackDelegate);
            if (triggerstatus)
            {
                // TriggerModeSet overwrites triggerstatus through its out parameter, and that
                // value alone decides the result from here on.
                m_camera.TriggerModeSet(TriggerMode.Off,out triggerstatus);
                if(triggerstatus)
                {
                    retVal = _vfu_error.VFU_SUCCESS;
                }
                else
                {
                    retVal = _vfu_error.VFU_ERROR;
                }
            }
            else
            {
                retVal = _vfu_error.VFU_ERROR;
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(string.Format("Exception occured in startStream():{0}", e.Message));
            // Any exception is logged and reported to the caller as VFU_ERROR.
            return _vfu_error.VFU_ERROR;
        }
        return retVal;
    }
    public _vfu_error stopStream()
    {
        try
        {
            m_camera.StreamStop();
        }
        catch (Exception e)
        {
            Trace.WriteLine(string.Format("Exception occured in stopStream():{0}", e.Message));
            // Like startStream, a failure here is logged and returns VFU_ERROR.
            return _vfu_error.VFU_ERROR;
        }
        return _vfu_error.VFU_SUCCESS;
    }

    /// <summary>
    /// Reads the live ROI, subsampling and skip factors, then writes the key of the first mode
    /// whose four fields all equal them; Rectangle equality compares X, Y, Width and Height. When
    /// no mode matches, *modeID keeps whatever the caller put there and the result is still
    /// VFU_SUCCESS, so callers need a preset value to tell the two cases apart.
    /// </summary>
    unsafe public _vfu_error currentMode(int* modeID)
    {
        VFUDeviceMode mode = null;
        SkipFactor xskipFactor;
        SkipFactor yskipFactor;
        SubsamplingMode ssMode;
        Rectangle roi = new Rectangle();
        
        m_camera.ImageRoiGet(out roi, out ssMode, out xskipFactor, out yskipFactor);

        foreach (int imode in m_deviceModes.Keys)
        {
            if ((m_deviceModes.TryGetValue(imode, out mode)))
            {
                if (mode.roi == roi && mode.subsampling == ssMode && mode.xskip == xskipFactor && mode.yskip == yskipFactor)
                {
                    *modeID = imode;
                    return _vfu_error.VFU_SUCCESS;
                }
            }
        }
        return _vfu_error.VFU_SUCCESS;
    }
    /// <summary>
    /// Applies a stored mode by id, and an unknown id returns VFU_ERROR before the camera is
    /// touched. A running stream is stopped first and restarted at the end, so in that case the
    /// result comes from startStream. An idle stream stays idle and the result is VFU_SUCCESS.
    /// </summary>
    unsafe public _vfu_error setCurrentMode(int modeID)
    {
        VFUDeviceMode mode = null;
        if (m_deviceModes.TryGetValue(modeID, out mode))
        {
            bool isStreamRunning=false;
            m_camera.IsStreamRunning(out isStreamRunning);
            // If the stop fails, the new mode is not applied and VFU_ERROR is returned.
            if (isStreamRunning && stopStream() != _vfu_error.VFU_SUCCESS)
                return _vfu_error.VFU_ERROR;

            bool roiValid = false;
            ImageRoiInfoExt ext = new ImageRoiInfoExt();
            Trace.WriteLine(string.Format("width:{0},height:{1}",mode.roi.Width,mode.roi.Height));
       
            // This overload reports validity through roiValid and ext before the plain set below. Both
            // use the same mode values.
            m_camera.ImageRoiSet(mode.roi
                , mode.subsampling
                , mode.xskip
                , mode.yskip
                , out roiValid
                , out ext
                );
            m_camera.ImageRoiSet(mode.roi
                , mode.subsampling
                , mode.xskip
                , mode.yskip
                );
            Rectangle roi=new Rectangle();
            SubsamplingMode ssMode;
            SkipFactor xskipFactor;
            SkipFactor yskipFactor;
            m_camera.ImageRoiGet( out roi
                                           , out ssMode
                                           , out xskipFactor
                                           , out yskipFactor
                                           );


            // Runs after the new ROI is set and while the stream is still stopped, before any
            // restart.
            updateImageRoi();
            if (isStreamRunning)
                return startStream();
            
            return _vfu_error.VFU_SUCCESS;
        }
        else
        {
            return _vfu_error.VFU_ERROR;
        }
    }
    /// <summary>
    /// Adds one mode per skip factor over the sensor's full ROI, ids from 0 in the enum's order.
    /// </summary>
    private void init()
    {
        bool available = false;
        ImageRoiInfoExt info = new ImageRoiInfoExt();
        // Only the info output is used here. The X, Y, Width and Height defaults it reports form
        // the full-sensor rectangle that every mode shares.
        m_camera.ImageRoiGet(new Rectangle(), SubsamplingMode.Off, SkipFactor.Off, SkipFactor.Off, out available, out info);
        Rectangle fullRoi = new Rectangle(info.ImageRoi.X.DefaultValue, info.ImageRoi.Y.DefaultValue, info.ImageRoi.Width.DefaultValue, info.ImageRoi.Height.DefaultValue);
        // Enum.GetValues yields the values sorted by numeric value. Each mode's id and key are the
        // dictionary count before its Add, so ids run consecutively from 0.
        foreach (SkipFactor skip in Enum.GetValues(typeof(SkipFactor)))
        {
            VFUDeviceMode mode = new VFUDeviceMode(m_deviceModes.Count);
            mode.roi = fullRoi;
            mode.subsampling = SubsamplingMode.Off;
            mode.xskip = skip;
            mode.yskip = skip;
            // A skip factor's value is its step, so the mode gives a frame that many times smaller.
            mode.modename = string.Format("{0}x{1}", fullRoi.Width / (int)skip, fullRoi.Height / (int)skip);
            if (skip != SkipFactor.Off)
                mode.modename += string.Format(" skip {0}", (int)skip);
            m_deviceModes.Add(m_deviceModes.Count, mode);
        }
    }
    public bool isEqual(IVFUCam camera)
    {
        return false;
    }

    public IVFUCam camera()
    {
        return m_camera;
    }
    public VFUPropertyController propertyController
    {
        get
        {
            return m_propertyController;
        }
    }
    public WriteableBitmap buffer
    {
        get
        {
            return m_buffer;
        }
    }
    unsafe public void* frameArrivedContext
    {
        get
        {
            return m_userFrameArrivedCBCtx;
        }
    }
    unsafe public void* frameDroppedContext
    {
        get
        {
            return m_userFrameDroppedCBCtx;
        }
    }
    public bool deviceFinalizationRunning
    {
        get
        {
            return m_deviceFinalizationRunning;
        }
        set
        {
            m_deviceFinalizationRunning = value;
        }
    }
    /// <summary>
    /// When called off the dispatcher thread, this posts frameDropped at Send priority, but only if
    /// nothing has been posted yet or the last post has completed. A pending, executing or aborted
    /// post makes the call return without posting, so a burst of drops collapses into one
    /// notification. Called on the dispatcher thread itself, it does nothing.
    /// </summary>
    private void processDroppedFrame()
    {

        try
        {
            if (this.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                // Reading the field once means the null check and the status check test the same
                // operation.
                DispatcherOperation lastOperation = m_frameDroppedProcessOperation;
                if (lastOperation == null || lastOperation.Status == DispatcherOperationStatus.Completed)
                {
                    frameDroppedDelegate frameDroppedProcessCb = new frameDroppedDelegate(frameDropped);

                    m_frameDroppedProcessOperation = Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, frameDroppedProcessCb);
                }
                else 
                {
                    return;
                }

            }
        }
        catch (Exception e)
        {
            // Exceptions are logged and swallowed, so none propagates out of the callback.
            System.Diagnostics.Trace.WriteLine(string.Format("Exception in processDroppedFrame:{0}", e.Message));
        }
    }

    private void streamError(Exception e)
    {

    }

    public delegate void frameDroppedDelegate();

    public delegate void updateBufferDelegate(VfImage image);

    // Protected implementation of Dispose pattern. 
    unsafe protected virtual void Dispose(bool disposing)
    {
        // The disposing flag is not consulted, and the unmanaged ROI block is freed on every call.
        // Nulling the pointer makes a second call pass IntPtr.Zero, which FreeHGlobal ignores.
        Marshal.FreeHGlobal(new IntPtr(m_imageRoi));
        m_imageRoi = null;
    }

    public void Dispose()
    {
        Dispose(true);
        // Take yourself off of the Finalization queue 
        // to prevent finalization code for this object
        // from executing a second time.
        System.GC.SuppressFinalize(this);
    }

}
/// <summary>
/// Bundles a plug action with its cameras so both travel as the single argument that
/// VFUDeviceRegister passes through Dispatcher.Invoke.
/// </summary>
class PlugInOutDevicesContainer
{
    public PlugInOutDevicesContainer(PlugAction plugAction, IVFUCam[] pnpVfuCameraObjects)
    {
        m_plugAction = plugAction;
        m_devices = pnpVfuCameraObjects;
    }
    public PlugAction action
    {
        get
        {
            return m_plugAction;
        }
    }
    public IVFUCam[] devices
    {
        get
        {
            return m_devices;
        }
    }

    PlugAction m_plugAction;
    IVFUCam[] m_devices;
}
