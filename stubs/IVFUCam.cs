// Stand-in for the camera maker's VFU SDK: the camera interface, with the members the library calls.
// An overload that takes a value and gives "out bool" and an info object is a probe: it tells whether
// the property is available and gives its range; the overload with only "out" gives the current value.
using System.Drawing;
using VFU.ImageProcessing;
using VFU.SelfDescribingInformation;
using VFU.Streaming;

namespace VFU
{
    public interface IVFUCam
    {
        void CamIdGet(out int id);
        void CameraNameGet(out string name);
        void CameraInfoSerialNumberGet(out string serial);

        void StreamStart(VfImageFormat format, StreamCallbackDelegate frameArrived, StreamFrameDroppedCallbackDelegate frameDropped, StreamErrorCallbackDelegate error);
        void StreamStop();
        void IsStreamRunning(out bool running);
        void TriggerModeSet(TriggerMode mode, out bool success);

        void ImageRoiGet(out Rectangle roi, out SubsamplingMode subsampling, out SkipFactor xSkip, out SkipFactor ySkip);
        void ImageRoiGet(Rectangle roi, SubsamplingMode subsampling, SkipFactor xSkip, SkipFactor ySkip, out bool available, out ImageRoiInfoExt info);
        void ImageRoiSet(Rectangle roi, SubsamplingMode subsampling, SkipFactor xSkip, SkipFactor ySkip, out bool valid, out ImageRoiInfoExt info);
        void ImageRoiSet(Rectangle roi, SubsamplingMode subsampling, SkipFactor xSkip, SkipFactor ySkip);

        void AutoBrightnessControlGet(Target aec, Target agc, out bool available);
        void AutoBrightnessControlGet(out Target aec, out Target agc);
        void AutoBrightnessControlSet(Target aec, Target agc, out bool success);
        void AutoBrightnessEnableGet(bool enable, out bool available);
        void AutoBrightnessEnableGet(out bool enabled);
        void AutoBrightnessEnableSet(bool enable);
        void AutoBrightnessRoiGet(Rectangle roi, out bool available, out AutoBrightnessRoiInfo info);
        void AutoBrightnessRoiGet(out Rectangle roi);
        void AutoBrightnessSpeedFactorGet(double speedFactor, out bool available, out AutoBrightnessSpeedFactorInfo info);
        void AutoBrightnessTargetBrightnessGet(double targetBrightness, out bool available, out AutoBrightnessTargetBrightnessInfo info);
        void AutoBrightnessTargetBrightnessGet(out double targetBrightness);

        void FlipImageGet(FlipMode mode, out bool available);
        void FlipImageGet(out FlipMode mode);
        void GainGet(Gain channel, double gain, out bool available, out GainInfo info);
        void GainGet(Gain channel, out double gain);
        void IntegrationTimeGet(int regValue, out bool available, out IntegrationTimeRegInfo info);
        void IntegrationTimeGet(out double timeInUs);
        void IntegrationTimeGet(out int regValue);
        void PixelClockGet(byte clockMHz, out bool available, out PixelClockInfo info);
        void PixelClockGet(out byte clockMHz);

        void WhiteBalanceFactorsGet(WhiteBalanceFactors factors, out bool available, out WhiteBalanceFactorsInfo info);
        void WhiteBalanceFactorsGet(out WhiteBalanceFactors factors);
        void WhiteBalanceFactorsSet(WhiteBalanceFactors factors);
        void WhiteBalanceStatusGet(bool enable, out bool available);
        void WhiteBalanceStatusGet(out bool enabled);
        void WhiteBalanceStatusSet(bool enable);

        void ImageGet(VfImageFormat format, VfImage image, out bool available);
        void ImageGet(VfImageFormat format, out VfImage image);
    }
}
