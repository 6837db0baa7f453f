/*
 * Round-trips a small bitmap through FunSaveImageToByte and FunGetImageFromByte. Pixels in the
 * colour of the top-left corner are expected to come back transparent, and other pixels are
 * expected to keep their colour. It also expects null for a null image, non-image bytes, a
 * negative index and an empty name.
 */
using System.Drawing;
using System.Drawing.Imaging;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 3: images to and from bytes, and the look-ups that give null before any query.
    /// </summary>
    public class ImageTests
    {
        [Fact]
        public void AnImageGoesToBytesAndBackWithItsCornerColourTransparent()
        {
            // Green sits at the top-left and again below it, so both pixels are expected
            // transparent. Blue and red are expected unchanged.
            Bitmap pImage = new Bitmap(2, 2);
            pImage.SetPixel(0, 0, Color.Green);
            pImage.SetPixel(1, 0, Color.Blue);
            pImage.SetPixel(0, 1, Color.Green);
            pImage.SetPixel(1, 1, Color.Red);

            byte[] pBytes = KJACommonFunDefine.FunSaveImageToByte(pImage, ImageFormat.Png);
            Bitmap pBack = (Bitmap)KJACommonFunDefine.FunGetImageFromByte(pBytes);

            Assert.Equal(2, pBack.Width);
            Assert.Equal(Color.Blue.ToArgb(), pBack.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), pBack.GetPixel(1, 1).ToArgb());
            Assert.Equal(0, pBack.GetPixel(0, 1).A);
            Assert.Equal(0, pBack.GetPixel(0, 0).A);
        }

        [Fact]
        public void BadInputGivesNull()
        {
            // Each bad input is expected to give null rather than throw.
            Assert.Null(KJACommonFunDefine.FunSaveImageToByte(null, ImageFormat.Png));
            Assert.Null(KJACommonFunDefine.FunGetImageFromByte(new byte[] { 1, 2, 3 }));
            Assert.Null(KJACommonFunDefine.FunGetImgByIndexFromDB(-1));
            Assert.Null(KJACommonFunDefine.FunGetImgByImageNameFromDB(""));
        }
    }
}
