/*
 * Converts a decoded bitmap into a new 96 DPI Bgra32 bitmap by converting its pixel format and
 * copying the pixels into a fresh BitmapSource.
 */
namespace App.Tree;

public class BitmapConverter
{
    public static System.Windows.Media.Imaging.BitmapSource ConvertToBgra32(System.Windows.Media.Imaging.BitmapImage image)
    {
        var w = image.PixelWidth;
        var h = image.PixelHeight;
        // Bgra32 uses four bytes per pixel, so a 10-pixel-wide image has a 40-byte stride and a
        // 10x5 image needs 200 bytes.
        var s = w * 4;
        var pixels = new byte[s * h];
        var converted = new System.Windows.Media.Imaging.FormatConvertedBitmap(image, System.Windows.Media.PixelFormats.Bgra32, null, 0);
        converted.CopyPixels(pixels, s, 0);
        return System.Windows.Media.Imaging.BitmapSource.Create(
            w, h,
            96.0, 96.0,
            System.Windows.Media.PixelFormats.Bgra32,
            image.Palette,
            pixels,
            s
        );
    }
}
