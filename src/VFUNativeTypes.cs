/// <summary>
/// The library's C API types: plain unmanaged enums and structs that the native caller shares.
/// </summary>
enum _vfu_error
{
    /// <summary>
    /// No member has an explicit value, so they count from 0 in declared order: VFU_SUCCESS is 0
    /// and VFU_ERROR is 1. initializeSDK returns VFU_SUCCESS on every call.
    /// </summary>
    VFU_SUCCESS,
    VFU_ERROR
}

enum _vfu_brightness_target
{
    /// <summary>
    /// Inserting or reordering a member renumbers every later member of this enum, because its
    /// values come only from declared order.
    /// </summary>
    VFU_BRIGHTNESS_CCD,
    VFU_BRIGHTNESS_ISP,
    VFU_BRIGHTNESS_INTERNAL,
    VFU_BRIGHTNESS_EXTERN
}

enum _vfu_flip_mode
{
    VFU_FLIP_NO,
    VFU_FLIP_VERTICALLY,
    VFU_FLIP_HORICONTALLY,
    VFU_FLIP_VERT_HORIZ
}

enum _vfu_gain_channel
{
    VFU_BLUE,
    VFU_BOTH_GREEN,
    VFU_GREEN1,
    VFU_GREEN2,
    VFU_RED,
    VFU_ALL
}

struct _auto_brightness_control
{
    /// <summary>
    /// C# lays out struct fields sequentially by default, so in each struct here the declared order
    /// is the memory order; moving a field shifts every later offset.
    /// </summary>
    public _vfu_brightness_target aec;
    public _vfu_brightness_target agc;
    /// <summary>
    /// status is an int here, where the other structs hold a bool. A bool field marshalled with
    /// default settings also takes four bytes.
    /// </summary>
    public int status;
}

struct _auto_brightness_roi
{
    public int x, x_min, x_max, x_default;
    public int y, y_min, y_max, y_default;
    public int width, width_min, width_max, width_default;
    public int height, height_min, height_max, height_default;
    public bool status;
}

struct _auto_brightness_speedfactor
{
    public double cur_val, min_val, max_val, val_default;
    public bool status;
}

struct _auto_brightness_target
{
    public double cur_val, min_val, max_val, val_default;
    public bool status;
}

struct _flip_mode
{
    public _vfu_flip_mode flip_mode;
    public bool status;
}

struct _gain_channel
{
    public int channel;
    public double cur_val, min_val, max_val, val_default;
    public bool status;
}

struct _integration_time
{
    public double time_in_us;
    public int cur_reg, reg_min, reg_max, reg_default;
    public bool status;
}

struct _white_balance
{
    /// <summary>
    /// Setting VFUPropertyController.whitebalance reads only red, green and blue; the min, max and
    /// default fields play no part there.
    /// </summary>
    public double red, red_min, red_max, red_default;
    public double green, green_min, green_max, green_default;
    public double blue, blue_min, blue_max, blue_default;
    public bool status;
}

struct _auto_whitebalance
{
    public bool enabled;
    public bool status;
}

struct _pixel_clock
{
    public uint cur_clock_freq_mhz, min_clock_freq_mhz, max_clock_freq_mhz, default_clock_freq_mhz;
}

struct _image_roi
{
    public int roi_x, roi_x_min, roi_x_max, roi_x_default;
    public int roi_y, roi_y_min, roi_y_max, roi_y_default;
    public int roi_width, roi_width_min, roi_width_max, roi_width_default;
    public int roi_height, roi_height_min, roi_height_max, roi_height_default;
    public uint ss_mode, xskip, yskip;
}
