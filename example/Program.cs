/*
 * Runs the camera library from a console. Main initializes the SDK through the register singleton,
 * passes each listed device to showCamera, then unplugs the second listed camera and prints the
 * register's counts. showCamera reads the mode and properties through pointer-taking getters,
 * streams for one second and then asks for a computed white balance.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using VFU.DeviceInitInformations;

/// <summary>
/// Does a native caller's part once for each use of the library: discovery, capture modes,
/// a property readout, streaming, white-balance calculation and an unplugged camera.
/// </summary>
class Program
{
    [STAThread]
    static void Main()
    {
        VFUDeviceRegister register = VFUDeviceRegister.instance;
        register.initializeSDK();
        foreach (VFUDevice device in register.cameraList().Values)
        {
            showCamera(device);
        }

        // ElementAt(1) throws ArgumentOutOfRangeException unless at least two cameras are listed.
        PlugNotification.Unplug(register.cameraList().Values.ElementAt(1).camera());
        Console.WriteLine("After unplugging the second camera: {0} device(s), {1} prepared to finalize",
            register.devicesCount(), register.cameraListPreparedToFinalize().Count);
    }

    unsafe static void showCamera(VFUDevice device)
    {
        Console.WriteLine("Camera {0}: {1}, serial {2}", device.cameraID(), device.model(), device.serial());
        // Starts at -1, so a mode the call does not write prints as -1.
        int modeID = -1;
        device.currentMode(&modeID);
        Console.WriteLine("  current mode: {0}", modeID);
        VFUPropertyController properties = device.propertyController;
        // The getters fill stack locals through their addresses; the garbage collector does not
        // move locals, so no fixed statement is needed.
        _image_roi roi;
        Console.WriteLine("  setCurrentMode(1): {0}", device.setCurrentMode(1));
        properties.get_imageRoi(&roi);
        Console.WriteLine("  roi {0},{1} {2}x{3}, skip {4}x{5}", roi.roi_x, roi.roi_y, roi.roi_width, roi.roi_height, roi.xskip, roi.yskip);

        try
        {
            Console.WriteLine("  auto brightness enabled: {0}", properties.autoBrightnessEnable);
        }
        catch (VFUExceptionUnsupportedProperty)
        {
            Console.WriteLine("  auto brightness: not supported");
        }
        _gain_channel gain;
        properties.get_gainOfChannel(&gain, _vfu_gain_channel.VFU_RED);
        Console.WriteLine("  red gain: {0} ({1}..{2})", gain.cur_val, gain.min_val, gain.max_val);
        _integration_time time;
        properties.get_integrationTime(&time);
        Console.WriteLine("  integration time: {0} us, register {1}", time.time_in_us, time.cur_reg);
        _white_balance wb;
        properties.get_whitebalance(&wb);
        Console.WriteLine("  white balance: {0} {1} {2}", wb.red, wb.green, wb.blue);

        device.startStream();
        // PushFrame pumps a nested message loop on this thread. The single Tick stops the timer
        // and ends the frame, so PushFrame returns after about one second of streaming.
        DispatcherFrame frame = new DispatcherFrame();
        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(1);
        timer.Tick += delegate { timer.Stop(); frame.Continue = false; };
        timer.Start();
        Dispatcher.PushFrame(frame);
        device.stopStream();
        Console.WriteLine("  buffer after streaming: {0}x{1}", device.buffer.PixelWidth, device.buffer.PixelHeight);

        // This overwrites the white balance read earlier into wb.
        properties.get_calculateWhiteBalance(&wb);
        Console.WriteLine("  calculated white balance: {0:F3} {1:F3} {2:F3}", wb.red, wb.green, wb.blue);
    }
}
