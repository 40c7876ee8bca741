/*
 * Answers property queries for one VFUDevice by reading its IVFUCam and copying the results into
 * unmanaged structs supplied by the caller, returning the same pointer it received. Most getters
 * make two calls: an overload with an availability flag and an info object yields the status and
 * the min, max and default limits, and a plain overload yields the current value. Switch
 * statements translate between the camera's Target, FlipMode and Gain values and the _vfu_ enums,
 * each with a fallback default. Besides the autoBrightnessEnable setter,
 * get_autoBrightessControlSupported and get_calculateWhiteBalance also write to the camera.
 */
using VFU;
using VFU.SelfDescribingInformation;
using System.Drawing;
using VFU.ImageProcessing.Tools;
using VFU.ImageProcessing;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;
using VFU.DeviceInitInformations;

partial class VFUPropertyController
{
    /// <summary>
    /// Back-reference to the owning device. Every camera call in this class goes through
    /// m_device.camera().
    /// </summary>
    private VFUDevice m_device;

    public VFUPropertyController(VFUDevice device)
    {
        m_device = device;
    }

    /// <summary>
    /// Reads the current aec and agc targets and maps each to a _vfu_brightness_target with the
    /// same switch. Any Target outside the four named cases falls back to VFU_BRIGHTNESS_INTERNAL,
    /// and status is set to 1 unconditionally.
    /// </summary>
    [SpecialName]
    unsafe public _auto_brightness_control* get_autoBrightessControl(_auto_brightness_control* brightness)
    {

        _vfu_brightness_target aec;
        _vfu_brightness_target agc;

        Target aecT = Target.Internal;
        Target agcT = Target.Internal;
        bool valueExists = false;
        m_device.camera().AutoBrightnessControlGet(Target.Internal, Target.Internal, out valueExists);

        m_device.camera().AutoBrightnessControlGet(out aecT,out agcT);
        
        switch (aecT)
        {
            case Target.Ccd:
                aec = _vfu_brightness_target.VFU_BRIGHTNESS_CCD;
                break;
            case Target.Isp:
                aec = _vfu_brightness_target.VFU_BRIGHTNESS_ISP;
                break;
            case Target.Internal:
                aec = _vfu_brightness_target.VFU_BRIGHTNESS_INTERNAL;  
                break;
            case Target.External:
                aec = _vfu_brightness_target.VFU_BRIGHTNESS_EXTERN;
                break;
            default:
                aec = _vfu_brightness_target.VFU_BRIGHTNESS_INTERNAL;
                break;
        }

        brightness->aec = aec;
        switch (agcT)
        {
            case Target.Ccd:
                agc = _vfu_brightness_target.VFU_BRIGHTNESS_CCD;
                break;
            case Target.Isp:
                agc = _vfu_brightness_target.VFU_BRIGHTNESS_ISP;
                break;
            case Target.Internal:
                agc = _vfu_brightness_target.VFU_BRIGHTNESS_INTERNAL;
                break;
            case Target.External:
                agc = _vfu_brightness_target.VFU_BRIGHTNESS_EXTERN;
                break;
            default:
                agc = _vfu_brightness_target.VFU_BRIGHTNESS_INTERNAL;
                break;
        }
        brightness->agc = agc;
        brightness->status = 1;


        return brightness;
    }

    /// <summary>
    /// Maps both _vfu_brightness_target values to Target, with unknown values becoming
    /// Target.Internal, and passes them to AutoBrightnessControlSet. The returned bool is that
    /// call's success flag, so calling this writes the targets to the camera rather than only
    /// testing them.
    /// </summary>
    [SpecialName]
    unsafe public bool get_autoBrightessControlSupported(_vfu_brightness_target aec, _vfu_brightness_target agc)
    {
        Target aecT;
        Target agcT;
        switch (aec)
        {
            case _vfu_brightness_target.VFU_BRIGHTNESS_CCD:
                aecT = Target.Ccd;
                break;
            case _vfu_brightness_target.VFU_BRIGHTNESS_ISP:
                aecT = Target.Isp;
                break;
            case _vfu_brightness_target.VFU_BRIGHTNESS_INTERNAL:
                aecT = Target.Internal;
                break;
            case _vfu_brightness_target.VFU_BRIGHTNESS_EXTERN:
                aecT = Target.External;
                break;
            default:
                aecT = Target.Internal;
                break;
        }

        switch (agc)
        {
            case _vfu_brightness_target.VFU_BRIGHTNESS_CCD:
                agcT = Target.Ccd;
                break;
            case _vfu_brightness_target.VFU_BRIGHTNESS_ISP:
                agcT = Target.Isp;
                break;
            case _vfu_brightness_target.VFU_BRIGHTNESS_INTERNAL:
                agcT = Target.Internal;
                break;
            case _vfu_brightness_target.VFU_BRIGHTNESS_EXTERN:
                agcT = Target.External;
                break;
            default:
                agcT = Target.Internal;
                break;
        }
        bool success=false;
        m_device.camera().AutoBrightnessControlSet(aecT, agcT, out success);

        return success;
    }

    /// <summary>
    /// The getter checks availability first and throws VFUExceptionUnsupportedProperty when the
    /// camera reports the property unavailable, so callers reading it must be ready to catch that.
    /// The setter writes the value with no such check.
    /// </summary>
    public bool autoBrightnessEnable
    {
        get
        {
            bool available = false;
            bool retVal = true;

            m_device.camera().AutoBrightnessEnableGet(true, out available);
            if (!available)
            {
                throw new VFUExceptionUnsupportedProperty();
            }
            m_device.camera().AutoBrightnessEnableGet(out retVal);

            return retVal;
        }

        set
        {
            m_device.camera().AutoBrightnessEnableSet(value);
        }
    }

    /// <summary>
    /// Fills X, Y, Width and Height of the auto-brightness ROI, each with its current value and the
    /// min, max and default from AutoBrightnessRoiInfo. status is the availability flag from the
    /// same query.
    /// </summary>
    [SpecialName]
    unsafe public _auto_brightness_roi* get_autoBrightnessRoi(_auto_brightness_roi* autoBrightnessRoi)
    {
        bool isAvailable;
        Rectangle roi = new Rectangle();
        isAvailable = false;
        AutoBrightnessRoiInfo autoBrightnessRoiInfo = new AutoBrightnessRoiInfo();
        m_device.camera().AutoBrightnessRoiGet(roi, out isAvailable, out autoBrightnessRoiInfo);
        // The info query above runs with an empty rectangle. This call then overwrites roi with
        // the current region, which supplies x, y, width and height.
        m_device.camera().AutoBrightnessRoiGet(out roi);
        autoBrightnessRoi->x = roi.X;
        autoBrightnessRoi->x_max = autoBrightnessRoiInfo.Roi.X.MaxValue;
        autoBrightnessRoi->x_min = autoBrightnessRoiInfo.Roi.X.MinValue;
        autoBrightnessRoi->x_default = autoBrightnessRoiInfo.Roi.X.DefaultValue;

        autoBrightnessRoi->y = roi.Y;
        autoBrightnessRoi->y_max = autoBrightnessRoiInfo.Roi.Y.MaxValue;
        autoBrightnessRoi->y_min = autoBrightnessRoiInfo.Roi.Y.MinValue;
        autoBrightnessRoi->y_default = autoBrightnessRoiInfo.Roi.Y.DefaultValue;

        autoBrightnessRoi->width = roi.Width;
        autoBrightnessRoi->width_max = autoBrightnessRoiInfo.Roi.Width.MaxValue;
        autoBrightnessRoi->width_min = autoBrightnessRoiInfo.Roi.Width.MinValue;
        autoBrightnessRoi->width_default = autoBrightnessRoiInfo.Roi.Width.DefaultValue;

        autoBrightnessRoi->height = roi.Height;
        autoBrightnessRoi->height_max = autoBrightnessRoiInfo.Roi.Height.MaxValue;
        autoBrightnessRoi->height_min = autoBrightnessRoiInfo.Roi.Height.MinValue;
        autoBrightnessRoi->height_default = autoBrightnessRoiInfo.Roi.Height.DefaultValue;

        autoBrightnessRoi->status = isAvailable;

        return autoBrightnessRoi;
    }

    /// <summary>
    /// Fills status and the min, max and default speed factor from the info query. cur_val is
    /// written as 0, and no current value is read.
    /// </summary>
    [SpecialName]
    unsafe public _auto_brightness_speedfactor* get_autoBrightnessSpeedFactor(_auto_brightness_speedfactor* brightnessSpeed)
    {
        
        bool isAvailable = false;
        AutoBrightnessSpeedFactorInfo autoBrightnessSpeed = new AutoBrightnessSpeedFactorInfo();
        m_device.camera().AutoBrightnessSpeedFactorGet(0, out isAvailable, out autoBrightnessSpeed);
        
        brightnessSpeed->cur_val = 0;

        brightnessSpeed->status = isAvailable;
        brightnessSpeed->min_val = autoBrightnessSpeed.SpeedFactor.MinValue;
        brightnessSpeed->max_val = autoBrightnessSpeed.SpeedFactor.MaxValue;
        brightnessSpeed->val_default = autoBrightnessSpeed.SpeedFactor.DefaultValue;    
        return brightnessSpeed;
    }

    /// <summary>
    /// Limits and availability come from the info overload, and cur_val comes from the plain
    /// overload called right after it.
    /// </summary>
    [SpecialName]
    unsafe public _auto_brightness_target* get_autoBrightnessTarget(_auto_brightness_target* brightnessTarget)
    {
        
        bool isAvailable = false;
        double curVal = 0;
        AutoBrightnessTargetBrightnessInfo autoBrightnessTargetBrightness = new AutoBrightnessTargetBrightnessInfo();
        m_device.camera().AutoBrightnessTargetBrightnessGet(0, out isAvailable, out autoBrightnessTargetBrightness);

        m_device.camera().AutoBrightnessTargetBrightnessGet(out curVal);
        brightnessTarget->cur_val = curVal;

        brightnessTarget->status = isAvailable;
        brightnessTarget->min_val = autoBrightnessTargetBrightness.TargetBrightness.MinValue;
        brightnessTarget->max_val = autoBrightnessTargetBrightness.TargetBrightness.MaxValue;
        brightnessTarget->val_default = autoBrightnessTargetBrightness.TargetBrightness.DefaultValue;

        return brightnessTarget;
    }

    /// <summary>
    /// status is the availability flag from the first call, and the mode comes from the second. A
    /// FlipMode outside the four cases maps to VFU_FLIP_NO.
    /// </summary>
    [SpecialName]
    unsafe public _flip_mode* get_flip(_flip_mode* flipMode)
    {

        _vfu_flip_mode curMode;
        bool valueExists = false;
        FlipMode mode = FlipMode.Off;
        m_device.camera().FlipImageGet(FlipMode.Off, out valueExists);

        m_device.camera().FlipImageGet(out mode);
        switch (mode)
        {
            case FlipMode.Off:
                curMode = _vfu_flip_mode.VFU_FLIP_NO;
                break;
            case FlipMode.Horizontal:
                curMode = _vfu_flip_mode.VFU_FLIP_VERTICALLY;
                break;
            case FlipMode.Vertical:
                curMode = _vfu_flip_mode.VFU_FLIP_HORICONTALLY;
                break;
            case FlipMode.Both:
                curMode = _vfu_flip_mode.VFU_FLIP_VERT_HORIZ;
                break;
            default:
                curMode = _vfu_flip_mode.VFU_FLIP_NO;
                break;
        }
        flipMode->flip_mode=curMode;
        flipMode->status=(valueExists); 

        return flipMode;
    }

    /// <summary>
    /// Maps the requested channel to a Gain selector, with unknown values falling back to
    /// Gain.Blue, then reads that selector's limits and current gain. For example, VFU_ALL becomes
    /// Gain.All for both GainGet calls. The channel field echoes the caller's _vfu_gain_channel as
    /// an int, not the mapped selector.
    /// </summary>
    [SpecialName]
    unsafe public _gain_channel* get_gainOfChannel(_gain_channel* gainChannel, _vfu_gain_channel channel)
    {
        Gain c;
        switch (channel)
        {
            case _vfu_gain_channel.VFU_BLUE:
                c = Gain.Blue;
                break;
            case _vfu_gain_channel.VFU_BOTH_GREEN:
                c = Gain.BothGreen;
                break;
            case _vfu_gain_channel.VFU_GREEN1:
                c = Gain.Green1;
                break;
            case _vfu_gain_channel.VFU_GREEN2:
                c = Gain.Green2;
                break;
            case _vfu_gain_channel.VFU_RED:
                c = Gain.Red;
                break;
            case _vfu_gain_channel.VFU_ALL:
                c = Gain.All;
                break;
            default:
                c = Gain.Blue;
                break;
        }


        bool valueExists = false;
        double gain = 0;
        GainInfo gainInfo = new GainInfo();
        m_device.camera().GainGet(c, 0, out valueExists, out gainInfo);

        m_device.camera().GainGet(c, out gain);

        gainChannel->channel = ((int)channel);
        gainChannel->cur_val = gain;
        gainChannel->min_val = gainInfo.gainFactor.MinValue;
        gainChannel->max_val = gainInfo.gainFactor.MaxValue;
        gainChannel->val_default = gainInfo.gainFactor.DefaultValue;

        gainChannel->status = valueExists;

        return gainChannel;
    }

    /// <summary>
    /// Makes three reads: the time in microseconds, the register limits with availability, and the
    /// current register value. These fill time_in_us, the reg_ fields with status, and cur_reg.
    /// </summary>
    [SpecialName]
    unsafe public _integration_time* get_integrationTime(_integration_time* integrationTime)
    {

        int curRegVal = 0;
        double curTimeInUs = 0;
        
        bool integrationStatus = false;
        IntegrationTimeRegInfo integrationTimeRegInfo = new IntegrationTimeRegInfo();
        m_device.camera().IntegrationTimeGet(out curTimeInUs);
        // curRegVal is still 0 at this point because only the next call fills it, so the info
        // query receives 0 as its argument.
        m_device.camera().IntegrationTimeGet(curRegVal, out integrationStatus, out integrationTimeRegInfo);
        m_device.camera().IntegrationTimeGet(out curRegVal);
        
        integrationTime->time_in_us = curTimeInUs;
        integrationTime->status = integrationStatus;
        integrationTime->reg_min = integrationTimeRegInfo.integrationRegValue.MinValue;
        integrationTime->reg_max = integrationTimeRegInfo.integrationRegValue.MaxValue;
        integrationTime->reg_default = integrationTimeRegInfo.integrationRegValue.DefaultValue;

        integrationTime->cur_reg = curRegVal;
        return integrationTime;
    }
    
    /// <summary>
    /// Copies the current red, green and blue factors and, for each, the min, max and default from
    /// the info query. status is that query's availability flag.
    /// </summary>
    [SpecialName]
    unsafe public _white_balance* get_whitebalance(_white_balance* whiteBalance)
    {
        WhiteBalanceFactors whiteBalanceFactors = new WhiteBalanceFactors();

        bool isAvailable = false;
        WhiteBalanceFactorsInfo whiteBalanceFactorsInfo = new WhiteBalanceFactorsInfo();

        // The freshly constructed factors object only serves as the argument of this info query.
        // The next call replaces it with the current factors.
        m_device.camera().WhiteBalanceFactorsGet(whiteBalanceFactors, out isAvailable, out whiteBalanceFactorsInfo);

        m_device.camera().WhiteBalanceFactorsGet(out whiteBalanceFactors);

        whiteBalance->red = whiteBalanceFactors.RedFactor;
        whiteBalance->red_min = (whiteBalanceFactorsInfo.RedFactor.MinValue);
        whiteBalance->red_max = whiteBalanceFactorsInfo.RedFactor.MaxValue;
        whiteBalance->red_default = whiteBalanceFactorsInfo.RedFactor.DefaultValue;

        whiteBalance->green = whiteBalanceFactors.GreenFactor;
        whiteBalance->green_min = whiteBalanceFactorsInfo.GreenFactor.MinValue;
        whiteBalance->green_max = whiteBalanceFactorsInfo.GreenFactor.MaxValue;
        whiteBalance->green_default = whiteBalanceFactorsInfo.GreenFactor.DefaultValue;

        whiteBalance->blue = whiteBalanceFactors.BlueFactor;
        whiteBalance->blue_min = whiteBalanceFactorsInfo.BlueFactor.MinValue;
        whiteBalance->blue_max = whiteBalanceFactorsInfo.BlueFactor.MaxValue;
        whiteBalance->blue_default = whiteBalanceFactorsInfo.BlueFactor.DefaultValue;

        whiteBalance->status = isAvailable;
        return whiteBalance;
    }

    /// <summary>
    /// enabled comes from the current white-balance status and status comes from the availability
    /// query, so a caller can tell an unavailable switch from one that is merely off.
    /// </summary>
    [SpecialName]
    unsafe public _auto_whitebalance* get_whiteBalanceEnabled(_auto_whitebalance* wbEnabled)
    {

        bool itIsEnabled=false;
        bool isPossible=false;
        
        m_device.camera().WhiteBalanceStatusGet(false,out isPossible);

        m_device.camera().WhiteBalanceStatusGet(out itIsEnabled);

        wbEnabled->enabled = itIsEnabled;
        wbEnabled->status = isPossible;

        return wbEnabled;
    }

    /// <summary>
    /// The factors are zeroed first, so the struct reads 0, 0, 0 when no image is available.
    /// Otherwise the camera's white balance is off whenever the BGR8 frame is taken, so the factors
    /// come from an image without that correction. They are then stored in whitebalance, and the
    /// earlier white-balance state is set again.
    /// </summary>
    [SpecialName]
    unsafe public _white_balance* get_calculateWhiteBalance(_white_balance* wb)
    {

        wb->red = 0;
        wb->green = 0;
        wb->blue = 0;

        bool imageExists = false;
        // This overload only reports through imageExists whether a frame can be obtained. The
        // frame used for the calculation is read in the branch below.
        m_device.camera().ImageGet(VfImageFormat.VFU_IMAGE_FORMAT_BGR8, new VfImage(), out imageExists);
        if (imageExists)
        {
            bool whiteBalanceIsEnabled=false;
            m_device.camera().WhiteBalanceStatusGet(out whiteBalanceIsEnabled);
            VfImage image = new VfImage();
            if (whiteBalanceIsEnabled)
            {
                m_device.camera().WhiteBalanceStatusSet(false);
                m_device.camera().ImageGet(VfImageFormat.VFU_IMAGE_FORMAT_BGR8, out image);
            }
            else
            {
                m_device.camera().ImageGet(VfImageFormat.VFU_IMAGE_FORMAT_BGR8, out image);
            }
            // The returned array is read as red, green and blue at indices 0, 1 and 2.
            double[] colorfactors = WhiteBalance.CalculateWhiteBalanceRgbFactors(image, true);
                wb->red = colorfactors[0];
                wb->green = colorfactors[1];
                wb->blue = colorfactors[2];

                whitebalance = (*wb);
                m_device.camera().WhiteBalanceStatusSet(whiteBalanceIsEnabled);
        }
        return wb;
    }

    /// <summary>
    /// Fills the frequency limits from the info query and the current clock from the plain read.
    /// PixelClockGet overwrites clock_number's starting value before it is stored in
    /// cur_clock_freq_mhz.
    /// </summary>
    [SpecialName]
    unsafe public _pixel_clock* get_pixelClock(_pixel_clock* pixel)
    {

        byte clock_number = 48;
        bool pixelClockValueExists = false;
        PixelClockInfo pixelClockInfo = new PixelClockInfo();
        m_device.camera().PixelClockGet(48, out pixelClockValueExists, out pixelClockInfo);
        m_device.camera().PixelClockGet(out clock_number);
        pixel->max_clock_freq_mhz = pixelClockInfo.FrequencyMHz.MaxValue;
        pixel->min_clock_freq_mhz = pixelClockInfo.FrequencyMHz.MinValue;
        pixel->default_clock_freq_mhz = pixelClockInfo.FrequencyMHz.DefaultValue;
        pixel->cur_clock_freq_mhz =clock_number;
        return pixel;
    }

    /// <summary>
    /// Reports the live image ROI with the min, max and default for each field from the info query,
    /// plus the subsampling mode and both skip factors.
    /// </summary>
    [SpecialName]
    unsafe public _image_roi* get_imageRoi(_image_roi* imageRoi)
    {
        Rectangle roi;

        SkipFactor xskip;
        SkipFactor yskip;
        SubsamplingMode ss_mode = SubsamplingMode.Off;
        yskip = SkipFactor.Off;
        xskip = SkipFactor.Off;
        bool valueExists = false;

        ImageRoiInfoExt imageRoiInfo = new ImageRoiInfoExt();
        roi = new Rectangle();

        m_device.camera().ImageRoiGet(roi, SubsamplingMode.Off, SkipFactor.Off, SkipFactor.Off, out valueExists, out imageRoiInfo);

        m_device.camera().ImageRoiGet(out roi, out ss_mode, out xskip, out yskip);

        imageRoi->roi_x = roi.X;
        imageRoi->roi_x_max = imageRoiInfo.ImageRoi.X.MaxValue;
        imageRoi->roi_x_min = imageRoiInfo.ImageRoi.X.MinValue;
        imageRoi->roi_x_default = imageRoiInfo.ImageRoi.X.DefaultValue;

        imageRoi->roi_y = roi.Y;
        imageRoi->roi_y_max = imageRoiInfo.ImageRoi.Y.MaxValue;
        imageRoi->roi_y_min = imageRoiInfo.ImageRoi.Y.MinValue;
        imageRoi->roi_y_default = imageRoiInfo.ImageRoi.Y.DefaultValue;

        imageRoi->roi_width = roi.Width;
        imageRoi->roi_width_max = imageRoiInfo.ImageRoi.Width.MaxValue;
        imageRoi->roi_width_min = imageRoiInfo.ImageRoi.Width.MinValue;
        imageRoi->roi_width_default = imageRoiInfo.ImageRoi.Width.DefaultValue;

        imageRoi->roi_height = roi.Height;
        imageRoi->roi_height_max = imageRoiInfo.ImageRoi.Height.MaxValue;
        imageRoi->roi_height_min = imageRoiInfo.ImageRoi.Height.MinValue;
        imageRoi->roi_height_default = imageRoiInfo.ImageRoi.Height.DefaultValue;

        // These enums are written as their numeric values, the same values init divides by when
        // naming modes. A skip factor whose value is 2 is stored as 2.
        imageRoi->ss_mode =(uint) ss_mode;
        imageRoi->xskip = (uint)xskip;
        imageRoi->yskip = (uint)yskip;

        return imageRoi;
    }

}
