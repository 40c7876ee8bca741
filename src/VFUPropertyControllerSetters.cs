using VFU.ImageProcessing;

partial class VFUPropertyController
{
    /// <summary>
    /// Sets the camera's white-balance factors from the red, green and blue of the value.
    /// </summary>
    public _white_balance whitebalance
    {
        set
        {
            WhiteBalanceFactors factors = new WhiteBalanceFactors();
            factors.RedFactor = value.red;
            factors.GreenFactor = value.green;
            factors.BlueFactor = value.blue;
            m_device.camera().WhiteBalanceFactorsSet(factors);
        }
    }
}
