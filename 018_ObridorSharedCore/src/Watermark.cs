/*
 * Blends an overlay bitmap onto a base bitmap in place at a fixed opacity and returns the same
 * base instance. Both methods scale the overlay's alpha channel with a color matrix and draw it
 * unscaled at the top-left corner. The overlay is also changed by MakeTransparent.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Obridor.Shared.Core
{
    public class Watermark
    {
        public static Bitmap WatermarkBitmap(Bitmap BaseImage, Bitmap OverlayImage)
        {
            var gImage = Graphics.FromImage(BaseImage);
            // White pixels of the overlay become fully transparent, so only its non-white content
            // shows.
            OverlayImage.MakeTransparent(Color.White);

            // The fourth row multiplies alpha by 0.3, so an opaque overlay pixel is drawn at 30%
            // opacity while colors pass through unchanged.
            ColorMatrix cm = new ColorMatrix(new[]
            {
        new[]{1F,0,0,0,0},
        new[]{0F,1,0,0,0},
        new[]{0F,0,1,0,0},
        new[]{0F,0,0,0.3F,0},
        new[]{0F,0,0,0,1F}
    });
            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Rectangle rectangleSource = new Rectangle(0, 0, OverlayImage.Width, OverlayImage.Height);
            gImage.DrawImage(OverlayImage, rectangleSource, 0, 0, OverlayImage.Width, OverlayImage.Height, GraphicsUnit.Pixel, ia);
            gImage.Dispose();
            return BaseImage;
        }
        public static Bitmap OverlayBitmap(Bitmap BaseImage, Bitmap OverlayImage)
        {
            var gImage = Graphics.FromImage(BaseImage);
            OverlayImage.MakeTransparent(Color.Transparent);
            // Same as WatermarkBitmap, except alpha is scaled by 0.7, giving 70% opacity.
            System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(new[]
            {
        new[]{1F,0,0,0,0},
        new[]{0F,1,0,0,0},
        new[]{0F,0,1,0,0},
        new[]{0F,0,0,0.7F,0},
        new[]{0F,0,0,0,1F}
    });
            ImageAttributes ia = new ImageAttributes();

            ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            Rectangle rectangleSource = new Rectangle(0, 0, OverlayImage.Width, OverlayImage.Height);
            gImage.DrawImage(OverlayImage, rectangleSource, 0, 0, OverlayImage.Width, OverlayImage.Height, GraphicsUnit.Pixel, ia);
            gImage.Dispose();
            return BaseImage;
        }
    }
}
