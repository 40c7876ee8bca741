// Stand-in for the camera maker's VFU SDK: its white-balance tool, a grey-world estimate.
namespace VFU.ImageProcessing.Tools
{
    public static class WhiteBalance
    {
        /// <summary>
        /// Returns {red, green, blue} factors that bring the image's mean red and blue to its mean
        /// green. bgrOrder tells whether each pixel's bytes are B, G, R (else R, G, B).
        /// </summary>
        public static double[] CalculateWhiteBalanceRgbFactors(VfImage image, bool bgrOrder)
        {
            double first = 0, green = 0, third = 0;
            byte[] data = image.Data;
            for (int i = 0; i + 2 < data.Length; i += 3)
            {
                first += data[i];
                green += data[i + 1];
                third += data[i + 2];
            }
            double red = bgrOrder ? third : first;
            double blue = bgrOrder ? first : third;
            return new double[] { green / red, 1.0, green / blue };
        }
    }
}
