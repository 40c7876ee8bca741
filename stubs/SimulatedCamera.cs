// Stand-in for a camera on the VFU SDK, which can't be had here: it keeps its own settings and
// ranges, and makes its frames from a fixed scene with a colour cast.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using VFU.Exceptions;
using VFU.ImageProcessing;
using VFU.SelfDescribingInformation;
using VFU.Streaming;

namespace VFU
{
    class SimulatedCamera : IVFUCam
    {
        const int FramePeriodMs = 40;
        static readonly Range<double> WhiteBalanceRange = new Range<double>(0.1, 4.0, 1.0);

        readonly int m_id;
        readonly string m_name;
        readonly string m_serial;
        readonly Size m_sensor;
        readonly bool m_hasAutoBrightness;
        readonly byte m_pixelClock;

        Rectangle m_roi;
        SkipFactor m_xSkip = SkipFactor.Off;
        SkipFactor m_ySkip = SkipFactor.Off;
        TriggerMode m_triggerMode = TriggerMode.Hardware;
        readonly Dictionary<Gain, double> m_gain = new Dictionary<Gain, double>();
        int m_integrationReg = 500;
        FlipMode m_flip = FlipMode.Off;
        bool m_autoBrightnessEnabled;
        Target m_aec = Target.Internal;
        Target m_agc = Target.Internal;
        Rectangle m_autoBrightnessRoi;
        double m_targetBrightness = 128;
        bool m_whiteBalanceEnabled;
        WhiteBalanceFactors m_whiteBalance = Factors(1, 1, 1);

        Timer m_streamTimer;
        int m_frameRunning;

        public SimulatedCamera(int id, string name, string serial, Size sensor, bool hasAutoBrightness, byte pixelClock)
        {
            m_id = id;
            m_name = name;
            m_serial = serial;
            m_sensor = sensor;
            m_hasAutoBrightness = hasAutoBrightness;
            m_pixelClock = pixelClock;
            m_roi = new Rectangle(Point.Empty, sensor);
            m_autoBrightnessRoi = m_roi;
            foreach (Gain channel in Enum.GetValues(typeof(Gain)))
            {
                m_gain[channel] = 1.0;
            }
        }

        public void CamIdGet(out int id) { id = m_id; }
        public void CameraNameGet(out string name) { name = m_name; }
        public void CameraInfoSerialNumberGet(out string serial) { serial = m_serial; }

        /// <summary>
        /// Delivers a frame every FramePeriodMs from a pool thread while the trigger mode is Off. A
        /// frame that falls due while the previous frame's callback still runs is reported dropped.
        /// </summary>
        public void StreamStart(VfImageFormat format, StreamCallbackDelegate frameArrived, StreamFrameDroppedCallbackDelegate frameDropped, StreamErrorCallbackDelegate error)
        {
            if (m_streamTimer != null)
            {
                throw new InvalidOperationException("The stream is already running.");
            }
            m_streamTimer = new Timer(delegate
            {
                if (m_triggerMode != TriggerMode.Off)
                {
                    return;
                }
                if (Interlocked.CompareExchange(ref m_frameRunning, 1, 0) != 0)
                {
                    frameDropped();
                    return;
                }
                try
                {
                    VfImage image;
                    ImageGet(format, out image);
                    frameArrived(image);
                }
                catch (Exception e)
                {
                    error(e);
                }
                finally
                {
                    m_frameRunning = 0;
                }
            }, null, 0, FramePeriodMs);
        }

        /// <summary>Stops the stream and returns once no frame callback is running.</summary>
        public void StreamStop()
        {
            if (m_streamTimer == null)
            {
                return;
            }
            using (ManualResetEvent stopped = new ManualResetEvent(false))
            {
                m_streamTimer.Dispose(stopped);
                stopped.WaitOne();
            }
            m_streamTimer = null;
        }

        public void IsStreamRunning(out bool running) { running = m_streamTimer != null; }

        public void TriggerModeSet(TriggerMode mode, out bool success)
        {
            m_triggerMode = mode;
            success = true;
        }

        public void ImageRoiGet(out Rectangle roi, out SubsamplingMode subsampling, out SkipFactor xSkip, out SkipFactor ySkip)
        {
            roi = m_roi;
            subsampling = SubsamplingMode.Off;
            xSkip = m_xSkip;
            ySkip = m_ySkip;
        }

        public void ImageRoiGet(Rectangle roi, SubsamplingMode subsampling, SkipFactor xSkip, SkipFactor ySkip, out bool available, out ImageRoiInfoExt info)
        {
            available = true;
            info = new ImageRoiInfoExt { ImageRoi = SensorRange() };
        }

        /// <summary>Applies the ROI when it lies on the sensor; valid tells whether it did.</summary>
        public void ImageRoiSet(Rectangle roi, SubsamplingMode subsampling, SkipFactor xSkip, SkipFactor ySkip, out bool valid, out ImageRoiInfoExt info)
        {
            info = new ImageRoiInfoExt { ImageRoi = SensorRange() };
            valid = roi.Width > 0 && roi.Height > 0 && new Rectangle(Point.Empty, m_sensor).Contains(roi);
            if (valid)
            {
                m_roi = roi;
                m_xSkip = xSkip;
                m_ySkip = ySkip;
            }
        }

        public void ImageRoiSet(Rectangle roi, SubsamplingMode subsampling, SkipFactor xSkip, SkipFactor ySkip)
        {
            bool valid;
            ImageRoiInfoExt info;
            ImageRoiSet(roi, subsampling, xSkip, ySkip, out valid, out info);
            if (!valid)
            {
                throw new ValueOutOfRangeException(string.Format("ROI {0} does not lie on the {1}x{2} sensor.", roi, m_sensor.Width, m_sensor.Height));
            }
        }

        RoiRange SensorRange()
        {
            return new RoiRange
            {
                X = new Range<int>(0, m_sensor.Width - 1, 0),
                Y = new Range<int>(0, m_sensor.Height - 1, 0),
                Width = new Range<int>(1, m_sensor.Width, m_sensor.Width),
                Height = new Range<int>(1, m_sensor.Height, m_sensor.Height)
            };
        }

        public void AutoBrightnessControlGet(Target aec, Target agc, out bool available) { available = m_hasAutoBrightness; }

        public void AutoBrightnessControlGet(out Target aec, out Target agc)
        {
            aec = m_aec;
            agc = m_agc;
        }

        public void AutoBrightnessControlSet(Target aec, Target agc, out bool success)
        {
            m_aec = aec;
            m_agc = agc;
            success = true;
        }

        public void AutoBrightnessEnableGet(bool enable, out bool available) { available = m_hasAutoBrightness; }
        public void AutoBrightnessEnableGet(out bool enabled) { enabled = m_autoBrightnessEnabled; }
        public void AutoBrightnessEnableSet(bool enable) { m_autoBrightnessEnabled = enable; }

        public void AutoBrightnessRoiGet(Rectangle roi, out bool available, out AutoBrightnessRoiInfo info)
        {
            available = m_hasAutoBrightness;
            info = new AutoBrightnessRoiInfo { Roi = SensorRange() };
        }

        public void AutoBrightnessRoiGet(out Rectangle roi) { roi = m_autoBrightnessRoi; }

        public void AutoBrightnessSpeedFactorGet(double speedFactor, out bool available, out AutoBrightnessSpeedFactorInfo info)
        {
            available = m_hasAutoBrightness;
            info = new AutoBrightnessSpeedFactorInfo { SpeedFactor = new Range<double>(0.1, 1.0, 0.5) };
        }

        public void AutoBrightnessTargetBrightnessGet(double targetBrightness, out bool available, out AutoBrightnessTargetBrightnessInfo info)
        {
            available = m_hasAutoBrightness;
            info = new AutoBrightnessTargetBrightnessInfo { TargetBrightness = new Range<double>(0, 255, 128) };
        }

        public void AutoBrightnessTargetBrightnessGet(out double targetBrightness) { targetBrightness = m_targetBrightness; }

        public void FlipImageGet(FlipMode mode, out bool available) { available = true; }
        public void FlipImageGet(out FlipMode mode) { mode = m_flip; }

        public void GainGet(Gain channel, double gain, out bool available, out GainInfo info)
        {
            available = true;
            info = new GainInfo { gainFactor = new Range<double>(1.0, 16.0, 1.0) };
        }

        public void GainGet(Gain channel, out double gain) { gain = m_gain[channel]; }

        public void IntegrationTimeGet(int regValue, out bool available, out IntegrationTimeRegInfo info)
        {
            available = true;
            info = new IntegrationTimeRegInfo { integrationRegValue = new Range<int>(1, 4095, 500) };
        }

        /// <summary>One register step is one sensor line read out at the pixel clock.</summary>
        public void IntegrationTimeGet(out double timeInUs) { timeInUs = m_integrationReg * (double)m_sensor.Width / m_pixelClock; }
        public void IntegrationTimeGet(out int regValue) { regValue = m_integrationReg; }

        public void PixelClockGet(byte clockMHz, out bool available, out PixelClockInfo info)
        {
            available = true;
            info = new PixelClockInfo { FrequencyMHz = new Range<byte>(5, 48, m_pixelClock) };
        }

        public void PixelClockGet(out byte clockMHz) { clockMHz = m_pixelClock; }

        public void WhiteBalanceFactorsGet(WhiteBalanceFactors factors, out bool available, out WhiteBalanceFactorsInfo info)
        {
            available = true;
            info = new WhiteBalanceFactorsInfo { RedFactor = WhiteBalanceRange, GreenFactor = WhiteBalanceRange, BlueFactor = WhiteBalanceRange };
        }

        public void WhiteBalanceFactorsGet(out WhiteBalanceFactors factors)
        {
            factors = Factors(m_whiteBalance.RedFactor, m_whiteBalance.GreenFactor, m_whiteBalance.BlueFactor);
        }

        public void WhiteBalanceFactorsSet(WhiteBalanceFactors factors)
        {
            foreach (double factor in new double[] { factors.RedFactor, factors.GreenFactor, factors.BlueFactor })
            {
                if (!(factor >= WhiteBalanceRange.MinValue && factor <= WhiteBalanceRange.MaxValue))
                {
                    throw new ValueOutOfRangeException(string.Format("White-balance factor {0} is outside {1}..{2}.", factor, WhiteBalanceRange.MinValue, WhiteBalanceRange.MaxValue));
                }
            }
            m_whiteBalance = Factors(factors.RedFactor, factors.GreenFactor, factors.BlueFactor);
        }

        public void WhiteBalanceStatusGet(bool enable, out bool available) { available = true; }
        public void WhiteBalanceStatusGet(out bool enabled) { enabled = m_whiteBalanceEnabled; }
        public void WhiteBalanceStatusSet(bool enable) { m_whiteBalanceEnabled = enable; }

        public void ImageGet(VfImageFormat format, VfImage image, out bool available) { available = format == VfImageFormat.VFU_IMAGE_FORMAT_BGR8; }

        /// <summary>
        /// One BGR8 frame of the current ROI, every x and y skip factor's pixel taken. The scene is a
        /// grey ramp seen with a cast (red 0.8, blue 0.6 of green), multiplied by the white-balance
        /// factors while white balance is enabled.
        /// </summary>
        public void ImageGet(VfImageFormat format, out VfImage image)
        {
            int xStep = (int)m_xSkip, yStep = (int)m_ySkip;
            int width = m_roi.Width / xStep, height = m_roi.Height / yStep;
            WhiteBalanceFactors wb = m_whiteBalanceEnabled ? m_whiteBalance : Factors(1, 1, 1);
            byte[] data = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double grey = 40 + (m_roi.X + x * xStep + m_roi.Y + y * yStep) % 200;
                    int i = (y * width + x) * 3;
                    data[i] = Channel(grey * 0.6 * wb.BlueFactor);
                    data[i + 1] = Channel(grey * wb.GreenFactor);
                    data[i + 2] = Channel(grey * 0.8 * wb.RedFactor);
                }
            }
            image = new VfImage(width, height, data);
        }

        // The factors are copied in and out, so a caller's object never aliases the camera's.
        static WhiteBalanceFactors Factors(double red, double green, double blue)
        {
            return new WhiteBalanceFactors { RedFactor = red, GreenFactor = green, BlueFactor = blue };
        }

        static byte Channel(double value)
        {
            return (byte)Math.Min(255, Math.Round(value));
        }
    }
}
