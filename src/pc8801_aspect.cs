using System;
using System.Drawing;

namespace Color_Dithering
{
    /// <summary>
    /// PC-8801 200-line aspect: the working picture is squashed to half its height before the
    /// dither and every dithered row is shown twice afterwards. Both steps run on the engine's
    /// worker thread and touch only bitmaps and the shared sizes.
    /// </summary>
    public class pc8801_aspect
    {
        grobal_parameter Glbl = new grobal_parameter();

        public pc8801_aspect() { }

        /// <summary>
        /// Keeps every second row of Fm1.bmp_pic_box2, so 5 rows become 3, and sets Image_Y_Height
        /// to the new height, which the FS engines use for their lock rectangle.
        /// </summary>
        public void pc88_deform_image_half_size(Form1 Fm1)
        {
            Bitmap half = row_copy(Fm1.bmp_pic_box2, (Fm1.bmp_pic_box2.Height + 1) / 2, 2, 1);
            Fm1.bmp_pic_box2.Dispose();
            Fm1.bmp_pic_box2 = half;
            Glbl.Image_Y_Height = Fm1.bmp_pic_box2.Height;
        }

        /// <summary>
        /// Stretches the half-height rows back to the height of Fm1.bmp_pic_box1, row y from row
        /// y/2, and restores Image_Y_Height. The half rows start at the top in every engine.
        /// </summary>
        public void pc88_deform_image_full_size(Form1 Fm1)
        {
            Fm1.bmp_pic_box2 = row_copy(Fm1.bmp_pic_box2, Fm1.bmp_pic_box1.Height, 1, 2);
            Glbl.Image_Y_Height = Fm1.bmp_pic_box2.Height;
        }

        // Builds a 32bpp ARGB bitmap of the given height whose row y is row y*num/den of src.
        private Bitmap row_copy(Bitmap src, int height, int num, int den)
        {
            Bitmap dst = new Bitmap(src.Width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < src.Width; x++)
                {
                    dst.SetPixel(x, y, src.GetPixel(x, y * num / den));
                }
            }
            return dst;
        }
    }
}
