// Stand-in for the camera maker's VFU SDK, which can't be had here: the enums, value types,
// delegates and exception that the library uses, with only the members it calls.
using System;

namespace VFU
{
    public enum VfImageFormat { VFU_IMAGE_FORMAT_BGR8 }

    // A camera starts in hardware trigger, where no frame comes here: frames flow once it is Off.
    public enum TriggerMode { Off, Hardware }

    public enum SubsamplingMode { Off }

    // Each value is the factor by which the image is skipped in that direction.
    public enum SkipFactor { Off = 1, Skip2 = 2, Skip4 = 4 }

    public enum PlugAction { PluggedIn, PluggedOut }

    public enum Target { Ccd, Isp, Internal, External }

    public enum FlipMode { Off, Horizontal, Vertical, Both }

    public enum Gain { Blue, BothGreen, Green1, Green2, Red, All }

    /// <summary>A frame: Width * Height pixels of three bytes each, in B, G, R order.</summary>
    public class VfImage
    {
        public VfImage()
        {
        }

        public VfImage(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public byte[] Data { get; private set; }
    }
}

namespace VFU.Streaming
{
    public delegate void StreamCallbackDelegate(VfImage image);
    public delegate void StreamFrameDroppedCallbackDelegate();
    public delegate void StreamErrorCallbackDelegate(Exception e);
}

namespace VFU.SelfDescribingInformation
{
    public struct Range<T>
    {
        public Range(T minValue, T maxValue, T defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
        }

        public T MinValue;
        public T MaxValue;
        public T DefaultValue;
    }

    public struct RoiRange
    {
        public Range<int> X;
        public Range<int> Y;
        public Range<int> Width;
        public Range<int> Height;
    }

    public struct ImageRoiInfoExt { public RoiRange ImageRoi; }
    public struct AutoBrightnessRoiInfo { public RoiRange Roi; }
    public struct AutoBrightnessSpeedFactorInfo { public Range<double> SpeedFactor; }
    public struct AutoBrightnessTargetBrightnessInfo { public Range<double> TargetBrightness; }
    public struct GainInfo { public Range<double> gainFactor; }
    public struct IntegrationTimeRegInfo { public Range<int> integrationRegValue; }
    public struct PixelClockInfo { public Range<byte> FrequencyMHz; }

    public struct WhiteBalanceFactorsInfo
    {
        public Range<double> RedFactor;
        public Range<double> GreenFactor;
        public Range<double> BlueFactor;
    }
}

namespace VFU.ImageProcessing
{
    public class WhiteBalanceFactors
    {
        public double RedFactor { get; set; }
        public double GreenFactor { get; set; }
        public double BlueFactor { get; set; }
    }
}

namespace VFU.Exceptions
{
    /// <summary>Thrown by a plain set whose value lies outside the camera's range.</summary>
    public class ValueOutOfRangeException : Exception
    {
        public ValueOutOfRangeException(string message)
            : base(message)
        {
        }
    }
}
