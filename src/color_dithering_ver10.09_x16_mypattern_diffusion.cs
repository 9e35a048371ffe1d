/*
 * Turns the image in bmp_pic_box1 into a reduced-colour copy in bmp_pic_box2 by ordered dithering
 * with a 16x16 threshold pattern, choosing each pixel's colour from banded segment and paint
 * tables held in a grobal_parameter instance. Painting copies the source and shows the copy. It
 * optionally runs the PC-8801 half-size step, loads the tables for the selected mode, then
 * processes one row at a time inside Form.Invoke, so the loop's pixel reads and writes run on the
 * form's thread. Within a row, per-channel error terms carry from pixel to pixel and are cleared
 * when the row ends. Afterwards the optional resize steps run, and either the result or, after a
 * stop request, the source is shown. Three small helpers return the maximum, minimum and integer
 * mean of three channel values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace Color_Dithering
{
    /// <summary>
    /// Each instance owns its grobal_parameter and pc8801_aspect objects. Painting loads the tables
    /// through the four X16_*_SET calls itself before any lookup.
    /// </summary>
    public class x16_mypat_dither
    {
        /// <summary>
        /// Supplies the image size, the stop and colour flags, the gamma step, the 16x16 pattern
        /// and the segment and paint tables that the pixel loop reads. The size is written at the
        /// start of Painting from bmp_pic_box1.
        /// </summary>
        private grobal_parameter Glbl = new grobal_parameter();
        /// <summary>
        /// Used only around the pixel loop: the half-size step before it and the full-size step
        /// after it, both when checkBox5 is ticked.
        /// </summary>
        private pc8801_aspect PC8801 = new pc8801_aspect();
        /// <summary>
        /// Fm1 supplies both bitmaps, the mode, the checkboxes and the progress and display
        /// updates. The method blocks on every Invoke, so it expects to run off the form's thread:
        /// the Task below marshals to that thread while Wait holds the caller.
        /// </summary>
        public void Painting(int col, Form1 Fm1)
        {
            System.Drawing.Color getcolor;

            // Integer mean of the three channels, used only in the grey stage to pick a grey band.
            int x16_RGB_mid_value;
            int i = 0;
            int j = 0;
            int k = 0;
            int n = 0;
            // Per-mode thresholds and margins for the whitish-colour check, set in the switch near
            // the end of the colour stage.
            int tight_limit = 0;
            int loose_limit = 0;
            int tight_margin = 0;
            int loose_margin = 0;
            // Read once from the form. It selects the tone curves, the four tables and the
            // whitish-check limits.
            int color_mode = Fm1.X16_ComboBox4_Parameter;
            int color_A = 0;
            int color_R = 0;
            int color_G = 0;
            int color_B = 0;
            int color_R_org = 0;
            int color_G_org = 0;
            int color_B_org = 0;
            // Error terms carried from band to band within a pixel. Because they are reset only
            // after each row, they also carry from pixel to pixel along a row.
            int color_R_diff = 0;
            int color_G_diff = 0;
            int color_B_diff = 0;
            // Copies of the source that receive the grey tone curve. They replace the colour
            // values only when the whitish check falls back to grey.
            int color_R_mono = 0;
            int color_G_mono = 0;
            int color_B_mono = 0;
            // Upper and lower bound of the current band, read from the colour or the grey segment
            // table at indexes k and k+1.
            int max_color = 0;
            int min_color = 0;
            // Raw pattern threshold for the pixel's position. x16_color is the working copy that
            // gets floored and lowered, while the whitish check keeps testing this raw value.
            int x16_value = 0;
            int x16_color = 0;
            int x16_RGB_max_value = 0;
            int rgb_count = 0;
            // Set to 1 once a pixel falls back to grey. This stops the colour stage and enables
            // the grey stage for the remaining passes of that pixel.
            int mono_color_flag = 0;

            // Counts band passes for the current pixel. The value 255 marks the pixel as finished;
            // the increment at the end of the pass then makes it 256 and ends the loop.
            int loop_cnt = 0;

            // The previous output bitmap is disposed and replaced by a fresh copy of the source,
            // which is then read and overwritten pixel by pixel.
            Fm1.bmp_pic_box2?.Dispose();
            Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1);

            //동시 사용불가(등록정보가 다른애에서 이미 만들어짐)를... 별도의 객체에서 만든객체의 invoke를 사용하여 해결함.
            object thistask = new object();

            // The copy is shown before dithering starts, and Invoke plus Wait block until the
            // form's thread has run DlgtPictureBox2_Update. The lock on thistask is the same one
            // taken around each GetPixel below. Because thistask is a local object, it orders only
            // this method's own accesses.
            Task.Factory.StartNew(() =>
            {
                lock (thistask) { Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box2); }

            }).Wait();

            // Loop bounds come from the source bitmap at this point, before the optional half-size
            // step.
            Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width;
            Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height;

            System.Threading.Thread.Sleep(400);
            if (Fm1.checkBox5.Checked == true)
            {
                PC8801.pc88_deform_image_half_size(Fm1);
                System.Threading.Thread.Sleep(100);
            }
            // All four tables are loaded for the current mode before the loop, because every pass
            // reads segment bounds and paint levels from them.
            Glbl.X16_DITHER_COLOR_SET(color_mode);
            Glbl.X16_DITHER_MONO_SET(color_mode);
            Glbl.X16_DITHER_PAINT_COLOR_SET(color_mode);
            Glbl.X16_DITHER_PAINT_MONO_SET(color_mode);

            // progress_val holds the last progress percentage and previous_progress the last value
            // shown, so the UI is only updated when the percentage changes.
            int progress_val = 0;
            int previous_progress = 0;

            // Rows run top to bottom. Error terms make pixel order within a row matter, but each
            // row starts from zero error.
            for (j = 0; j < Glbl.Image_Y_Height; j++)
            {
                // Checked once per row, so a stop request takes effect only between rows; a row
                // already handed to Invoke finishes. With the flag at 2, the source image is shown
                // at the end instead of the result.
                if (Glbl.Stop_flag == 2)
                {
                    break;
                }
                // The whole row runs inside one synchronous Invoke on the form's thread. The
                // lambda captures this method's locals, so i, k, n, the error terms and the flags
                // are shared with the outer loop. The error terms keep their values from one pixel
                // to the next.
                Fm1.Invoke(
                (MethodInvoker)(() =>
                {
                    for (i = 0; i < Glbl.Image_X_Width; i++)
                    {
                        // Per-pixel reset. The error terms are not among these values, so they
                        // carry over from the previous pixel.
                        loop_cnt = 0;
                        k = 0;
                        n = 0;
                        mono_color_flag = 0;
                        try
                        {
                            lock (thistask)
                            {
                                // If GetPixel throws, the catch returns from the row lambda. The
                                // rest of this row keeps its current pixels, and the outer loop
                                // moves on to the next row.
                                getcolor = Fm1.bmp_pic_box2.GetPixel(i, j);
                                color_R = getcolor.R;
                                color_G = getcolor.G;
                                color_B = getcolor.B;
                                color_A = getcolor.A;
                            }
                        }
                        catch { return; }

                        // The unchanged source values kept here drive the whitish check, the
                        // end-of-pass error terms and the white override.
                        color_R_org = color_R;
                        color_G_org = color_G;
                        color_B_org = color_B;
                        color_R_mono = color_R;
                        color_G_mono = color_G;
                        color_B_mono = color_B;

                        // Each mode applies one power curve to the colour channels and a different
                        // one to the grey copies. Exponents above 1 darken mid-tones and those
                        // below 1 brighten them. For example, mode 2 maps 127 to
                        // (128/256)^1.724*255, about 77, and maps 255 to 255.
                        switch (color_mode)
                        {
                            case 0:
                                // In modes 0 and 4 the colour curve tops out below 255: 255 gives
                                // 256*1.03/266 ≈ 0.991, which raised to the power 5/3 is about
                                // 0.986, and times 240 gives 236. The grey curve of mode 0 adds 20
                                // first, so 0 becomes about 4 and 255 about 285, which the clamp
                                // below cuts to 255.
                                color_R = (int)(Math.Pow(((color_R + 1) * 1.03) / 266.0, 1.6666666666666667) * 240.0);
                                color_G = (int)(Math.Pow(((color_G + 1) * 1.03) / 266.0, 1.6666666666666667) * 240.0);
                                color_B = (int)(Math.Pow(((color_B + 1) * 1.03) / 266.0, 1.6666666666666667) * 240.0);
                                color_R_mono = (int)(Math.Pow(((color_R_mono + 20) / 256.0), 1.5873015873015872) * 255);
                                color_G_mono = (int)(Math.Pow(((color_G_mono + 20) / 256.0), 1.5873015873015872) * 255);
                                color_B_mono = (int)(Math.Pow(((color_B_mono + 20) / 256.0), 1.5873015873015872) * 255);
                                break;
                            case 1:
                                color_R = (int)(Math.Pow(((color_R + 1) * 1.03) / 261.0, 1.6666666666666667) * 240.0);
                                color_G = (int)(Math.Pow(((color_G + 1) * 1.03) / 261.0, 1.6666666666666667) * 240.0);
                                color_B = (int)(Math.Pow(((color_B + 1) * 1.03) / 261.0, 1.6666666666666667) * 240.0);
                                color_R_mono = (int)(Math.Pow(((color_R_mono + 4) / 256.0), 0.5780346820809249) * 255);
                                color_G_mono = (int)(Math.Pow(((color_G_mono + 4) / 256.0), 0.5780346820809249) * 255);
                                color_B_mono = (int)(Math.Pow(((color_B_mono + 4) / 256.0), 0.5780346820809249) * 255);
                                break;
                            case 2:
                                color_R = (int)(Math.Pow((color_R + 1) / 256.0, 1.7241379310344829) * 255);
                                color_G = (int)(Math.Pow((color_G + 1) / 256.0, 1.7241379310344829) * 255);
                                color_B = (int)(Math.Pow((color_B + 1) / 256.0, 1.7241379310344829) * 255);
                                color_R_mono = (int)(Math.Pow(((color_R_mono + 0.1) / 256.0), 0.42194092827004215) * 255);
                                color_G_mono = (int)(Math.Pow(((color_G_mono + 0.1) / 256.0), 0.42194092827004215) * 255);
                                color_B_mono = (int)(Math.Pow(((color_B_mono + 0.1) / 256.0), 0.42194092827004215) * 255);
                                break;
                            case 3:
                                color_R = (int)(Math.Pow((color_R + 1) / 256.0, 1.8867924528301885) * 255);
                                color_G = (int)(Math.Pow((color_G + 1) / 256.0, 1.8867924528301885) * 255);
                                color_B = (int)(Math.Pow((color_B + 1) / 256.0, 1.8867924528301885) * 255);
                                color_R_mono = (int)(Math.Pow(((color_R_mono + 1) / 256.0), 0.6134969325153374) * 255);
                                color_G_mono = (int)(Math.Pow(((color_G_mono + 1) / 256.0), 0.6134969325153374) * 255);
                                color_B_mono = (int)(Math.Pow(((color_B_mono + 1) / 256.0), 0.6134969325153374) * 255);
                                break;
                            case 4:
                                color_R = (int)(Math.Pow(((color_R + 1) * 1.03) / 266.0, 1.6666666666666667) * 240.0);
                                color_G = (int)(Math.Pow(((color_G + 1) * 1.03) / 266.0, 1.6666666666666667) * 240.0);
                                color_B = (int)(Math.Pow(((color_B + 1) * 1.03) / 266.0, 1.6666666666666667) * 240.0);
                                color_R_mono = (int)(Math.Pow(((color_R_mono + 5) / 256.0), 0.7518796992481203) * 255);
                                color_G_mono = (int)(Math.Pow(((color_G_mono + 5) / 256.0), 0.7518796992481203) * 255);
                                color_B_mono = (int)(Math.Pow(((color_B_mono + 5) / 256.0), 0.7518796992481203) * 255);
                                break;
                            case 5:
                                // Mode 5 scales by 267 and 257, so bright inputs overshoot. On the
                                // colour curve 255 gives about 265, and the clamp below brings it
                                // back to 255.
                                color_R = (int)(Math.Pow((color_R + 0.2) / 256.0, 1.639344262295082) * 267);
                                color_G = (int)(Math.Pow((color_G + 0.2) / 256.0, 1.639344262295082) * 267);
                                color_B = (int)(Math.Pow((color_B + 0.2) / 256.0, 1.639344262295082) * 267);
                                color_R_mono = (int)(Math.Pow(((color_R_mono + 0.1) / 256.0), 0.5235602094240838) * 257);
                                color_G_mono = (int)(Math.Pow(((color_G_mono + 0.1) / 256.0), 0.5235602094240838) * 257);
                                color_B_mono = (int)(Math.Pow(((color_B_mono + 0.1) / 256.0), 0.5235602094240838) * 257);
                                break;
                            default:
                                // With no curve, the amount subtracted grows toward mid-grey and
                                // vanishes at the ends. 128 loses (int)(128*0.51)=65 and becomes
                                // 63, while 0 and 255 stay put (255 loses (int)(1*0.51)=0). The
                                // grey copies use 0.55 instead.
                                color_R -= (int)((128 - Math.Abs(128 - color_R)) * 0.51);
                                color_G -= (int)((128 - Math.Abs(128 - color_G)) * 0.51);
                                color_B -= (int)((128 - Math.Abs(128 - color_B)) * 0.51);
                                color_R_mono -= (int)((128 - Math.Abs(128 - color_R_mono)) * 0.55);
                                color_G_mono -= (int)((128 - Math.Abs(128 - color_G_mono)) * 0.55);
                                color_B_mono -= (int)((128 - Math.Abs(128 - color_B_mono)) * 0.55);
                                break;
                        }
                        // The two halves of each branch use the same formula, so the >=128 and
                        // <128 split has no effect on the result. Each branch tests first the
                        // half that its step moves away from 128, so no channel is stepped twice.
                        // Only the sign and step of Gamma_Pluse_or_Minus matter: 0.1 per unit when
                        // it is zero or below, and 0.05 when above. For example, with a value of
                        // 2, mid-grey 128 loses (int)(128*2*0.05)=12 and becomes 116. A negative
                        // value raises the channel.
                        if (Glbl.Gamma_Pluse_or_Minus <= 0)
                        {
                            if (color_R >= 128) { color_R -= (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.1); }
                            if (color_G >= 128) { color_G -= (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.1); }
                            if (color_B >= 128) { color_B -= (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.1); }

                            if (color_R < 128) { color_R -= (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.1); }
                            if (color_G < 128) { color_G -= (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.1); }
                            if (color_B < 128) { color_B -= (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.1); }
                        }
                        else
                        {
                            if (color_R < 128) { color_R -= (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.05); }
                            if (color_G < 128) { color_G -= (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.05); }
                            if (color_B < 128) { color_B -= (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.05); }

                            if (color_R >= 128) { color_R -= (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.05); }
                            if (color_G >= 128) { color_G -= (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.05); }
                            if (color_B >= 128) { color_B -= (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.05); }
                        }
                        // The pattern repeats every 16 pixels in each direction; pixel (35, 18)
                        // reads cell (3, 2). The threshold depends only on position, not on
                        // colour.
                        x16_value = Glbl.X16_PATTERN_DITHER1(i % 16, j % 16);

                        // Clamps to 0..255 after the curves and the gamma step, both of which can
                        // leave that range.
                        if (color_R < 0) { color_R = 0; }
                        if (color_G < 0) { color_G = 0; }
                        if (color_B < 0) { color_B = 0; }
                        if (color_R > 255) { color_R = 255; }
                        if (color_G > 255) { color_G = 255; }
                        if (color_B > 255) { color_B = 255; }

                        if (color_R_mono < 0) { color_R_mono = 0; }
                        if (color_G_mono < 0) { color_G_mono = 0; }
                        if (color_B_mono < 0) { color_B_mono = 0; }
                        if (color_R_mono > 255) { color_R_mono = 255; }
                        if (color_G_mono > 255) { color_G_mono = 255; }
                        if (color_B_mono > 255) { color_B_mono = 255; }

                        if (Glbl.Alpha_color_max_flag == true) { color_A = 255; }

                        // Taken from the clamped values before any band pass changes them. It is
                        // reused for every band to decide whether the colour stage may run.
                        x16_RGB_max_value = x16_max_color_value(color_R, color_G, color_B);

                        // Scans bands from k=0 upward, with at most 13 passes unless the grey
                        // fallback resets loop_cnt. k is never reset within a pixel, so after a
                        // fallback the grey tables are read from the band where the colour stage
                        // stopped.
                        while (loop_cnt <= 12)
                        {
                            max_color = Glbl.X16_DITHER_COLOR_SEGMENT(k);
                            min_color = Glbl.X16_DITHER_COLOR_SEGMENT(k + 1);
                            x16_color = x16_value;
                            // The floor of 1 applies before the lattice step below, which can
                            // still take the threshold down to -3.
                            if (x16_color < 1) { x16_color = 1; }
                            rgb_count = 0;

                            // By operator grouping, every pixel with i and j both multiples of 32
                            // gets a threshold 4 lower. The pixel at offset (16, 16) within each
                            // 32-pixel tile gets this only when all three channels are below 20.
                            if ((((i % 32) == 0) && ((j % 32) == 0)) || ((((i % 32) == 16) && ((j % 32) == 16)) && ((color_R < 20) && (color_G < 20) && (color_B < 20))))
                            {
                                x16_color = x16_color - 4;
                            }
                            // Applies when any channel is within 2 of the band's upper bound, and
                            // only outside mode 0. The threshold loses a sixteenth by integer
                            // division (40 becomes 38; values below 16 stay the same). The
                            // channels also get a small extra gamma-style step: with
                            // Gamma_Pluse_or_Minus at 0, a channel of 128 loses
                            // (int)(128*0.88*0.03)=3.
                            if ((Math.Abs((max_color) - color_R) < 3) ||
                                (Math.Abs((max_color) - color_G) < 3) ||
                                (Math.Abs((max_color) - color_B) < 3))
                            {
                                if (color_mode != 0)
                                {
                                    x16_color = x16_color - (x16_color / 16);
                                    color_R -= (int)((128 - Math.Abs(128 - color_R)) * (Glbl.Gamma_Pluse_or_Minus + 0.88) * 0.03);
                                    color_G -= (int)((128 - Math.Abs(128 - color_G)) * (Glbl.Gamma_Pluse_or_Minus + 0.88) * 0.03);
                                    color_B -= (int)((128 - Math.Abs(128 - color_B)) * (Glbl.Gamma_Pluse_or_Minus + 0.88) * 0.03);
                                    // A channel inside the open range (min+x16_color,
                                    // max+x16_color) is squeezed toward the band bottom and
                                    // rounded down to even. With min 64, max 96, x16_color 10 and
                                    // a channel of 95, the result is 31*0.28 + 3.7 + 64 = 76.38,
                                    // giving 76. The error term is only incremented here.
                                    if ((((min_color) + x16_color) < color_R) && (color_R < ((max_color) + x16_color)))
                                    {
                                        color_R = (int)((color_R - (min_color)) * 0.28 + (x16_color * 0.37) + min_color);
                                        color_R = color_R - (color_R % 2);
                                        color_R_diff++;
                                    }
                                    if ((((min_color) + x16_color) < color_G) && (color_G < ((max_color) + x16_color)))
                                    {
                                        color_G = (int)((color_G - (min_color)) * 0.28 + (x16_color * 0.37) + min_color);
                                        color_G = color_G - (color_G % 2);
                                        color_G_diff++;
                                    }
                                    if ((((min_color) + x16_color) < color_B) && (color_B < ((max_color) + x16_color)))
                                    {
                                        color_B = (int)((color_B - (min_color)) * 0.28 + (x16_color * 0.37) + min_color);
                                        color_B = color_B - (color_B % 2);
                                        color_B_diff++;
                                    }
                                }
                            }
                            // The colour stage is entered when any channel plus its error reaches
                            // the band's lower bound. loop_cnt is still below 255 at this point in
                            // every pass, so the loop_cnt tests here always hold, and a band with
                            // lower bound 0 always qualifies.
                            if (((color_R + color_R_diff >= min_color)
                               || (color_G + color_G_diff >= min_color)
                               || (color_B + color_B_diff >= min_color && loop_cnt < 255)
                               || (min_color == 0 && loop_cnt < 255)))

                            {
                                // Colour is painted only while the brightest channel reaches the
                                // band and the pixel has not fallen back to grey. Each channel is
                                // scaled to 0..255 relative to the band top and compared with the
                                // threshold. With max_color 127 and a channel of 64, 255/128*64
                                // gives 127, so any threshold up to 127 lights that channel.
                                if (x16_RGB_max_value >= min_color && mono_color_flag != 1 && loop_cnt < 255)
                                {
                                    if ((int)((255.0f / (max_color + 1)) * color_R) - color_R_diff >= (x16_color))
                                    {
                                        // Both arms give the same new error: channel + error -
                                        // paint level.
                                        if (Glbl.X16_PAINT_COLOR_R(k) > (color_R - color_R_diff))
                                        { color_R_diff = ((Glbl.X16_PAINT_COLOR_R(k) - color_R - color_R_diff) * -1); }
                                        else
                                        { color_R_diff = ((color_R + color_R_diff) - Glbl.X16_PAINT_COLOR_R(k)); }
                                        color_R = Glbl.X16_PAINT_COLOR_R(k);
                                        rgb_count++;
                                    }
                                    else
                                    {
                                        // An unlit channel goes to 0. Its error becomes channel +
                                        // error - the next band's paint level when that level
                                        // exceeds channel - error, and channel + error otherwise.
                                        if (Glbl.X16_PAINT_COLOR_R(k + 1) > (color_R - color_R_diff))
                                        { color_R_diff = ((Glbl.X16_PAINT_COLOR_R(k + 1) - color_R - color_R_diff) * -1); }
                                        else
                                        { color_R_diff = (color_R + color_R_diff); }
                                        color_R = 0;
                                    }
                                    if ((int)((255.0f / (max_color + 1)) * color_G) - color_G_diff >= (x16_color))
                                    {
                                        if (Glbl.X16_PAINT_COLOR_G(k) > (color_G - color_G_diff))
                                        { color_G_diff = ((Glbl.X16_PAINT_COLOR_G(k) - color_G - color_G_diff) * -1); }
                                        else
                                        { color_G_diff = ((color_G + color_G_diff) - Glbl.X16_PAINT_COLOR_G(k)); }
                                        color_G = Glbl.X16_PAINT_COLOR_G(k);
                                        rgb_count++;
                                    }
                                    else
                                    {
                                        if (Glbl.X16_PAINT_COLOR_G(k + 1) > (color_G - color_G_diff))
                                        { color_G_diff = ((Glbl.X16_PAINT_COLOR_G(k + 1) - color_G - color_G_diff) * -1); }
                                        else
                                        { color_G_diff = (color_G + color_G_diff); }
                                        color_G = 0;
                                    }
                                    if ((int)((255.0f / (max_color + 1)) * color_B) - color_B_diff >= (x16_color))
                                    {
                                        if (Glbl.X16_PAINT_COLOR_B(k) > (color_B - color_B_diff))
                                        { color_B_diff = ((Glbl.X16_PAINT_COLOR_B(k) - color_B - color_B_diff) * -1); }
                                        else
                                        { color_B_diff = ((color_B + color_B_diff) - Glbl.X16_PAINT_COLOR_B(k)); }
                                        color_B = Glbl.X16_PAINT_COLOR_B(k);
                                        rgb_count++;
                                    }
                                    else
                                    {
                                        if (Glbl.X16_PAINT_COLOR_B(k + 1) > (color_B - color_B_diff))
                                        { color_B_diff = ((Glbl.X16_PAINT_COLOR_B(k + 1) - color_B - color_B_diff) * -1); }
                                        else
                                        { color_B_diff = (color_B + color_B_diff); }
                                        color_B = 0;
                                    }
                                    // Marks the pixel as finished: after the error step at the end
                                    // of this pass, loop_cnt becomes 256 and the while loop stops.
                                    // The grey fallback below can still reset it.
                                    loop_cnt = 255;
                                    // When all three channels are lit, the result would be a
                                    // whitish colour. The source is then checked for a dominant or
                                    // a missing channel, using a tighter margin (tight_margin with
                                    // threshold tight_limit) first and a looser one (loose_margin
                                    // with threshold loose_limit) after.
                                    if (rgb_count == 3 && color_R + color_G + color_B > 0)
                                    {
                                        // The limits are compared with the raw pattern value
                                        // x16_value, not with the adjusted x16_color. The lattice
                                        // and near-top adjustments therefore do not affect this
                                        // check.
                                        switch (color_mode)
                                        {
                                            case 0: tight_limit = 6; loose_limit = 8; tight_margin = 28; loose_margin = 26; break;
                                            case 1: tight_limit = 6; loose_limit = 8; tight_margin = 28; loose_margin = 24; break;
                                            case 2: tight_limit = 6; loose_limit = 8; tight_margin = 24; loose_margin = 22; break;
                                            case 3: tight_limit = 8; loose_limit = 8; tight_margin = 24; loose_margin = 16; break;
                                            case 4: tight_limit = 8; loose_limit = 8; tight_margin = 24; loose_margin = 12; break;
                                            case 5: tight_limit = 6; loose_limit = 4; tight_margin = 16; loose_margin = 10; break;
                                            default: tight_limit = 6; loose_limit = 8; tight_margin = 28; loose_margin = 26; break;
                                        }

                                        // Tested in order, and the first match wins. A dominant
                                        // channel is kept alone, a missing channel is dropped, and
                                        // the tight margin is tried before the loose one. In mode
                                        // 0 a source of (200, 150, 150) exceeds 150+28 in both
                                        // comparisons, so with x16_value below 6, green and blue
                                        // are zeroed.
                                        if ((color_R_org > color_G_org + tight_margin && color_R_org > color_B_org + tight_margin && x16_value < tight_limit))
                                        { color_G = 0; color_B = 0; }
                                        else if ((color_G_org > color_R_org + tight_margin && color_G_org > color_B_org + tight_margin && x16_value < tight_limit))
                                        { color_R = 0; color_B = 0; }
                                        else if ((color_B_org > color_R_org + tight_margin && color_B_org > color_G_org + tight_margin && x16_value < tight_limit))
                                        { color_R = 0; color_G = 0; }
                                        else if (color_R_org + tight_margin < color_G_org && color_R_org + tight_margin < color_B_org && x16_value < tight_limit)
                                        { color_R = 0; }
                                        else if (color_G_org + tight_margin < color_R_org && color_G_org + tight_margin < color_B_org && x16_value < tight_limit)
                                        { color_G = 0; }
                                        else if (color_B_org + tight_margin < color_R_org && color_B_org + tight_margin < color_G_org && x16_value < tight_limit)
                                        { color_B = 0; }

                                        else if ((color_R_org > color_G_org + loose_margin && color_R_org > color_B_org + loose_margin && x16_value < loose_limit))
                                        { color_G = 0; color_B = 0; }
                                        else if ((color_G_org > color_R_org + loose_margin && color_G_org > color_B_org + loose_margin && x16_value < loose_limit))
                                        { color_R = 0; color_B = 0; }
                                        else if ((color_B_org > color_R_org + loose_margin && color_B_org > color_G_org + loose_margin && x16_value < loose_limit))
                                        { color_R = 0; color_G = 0; }
                                        else if (color_R_org + loose_margin < color_G_org && color_R_org + loose_margin < color_B_org && x16_value < loose_limit)
                                        { color_R = 0; }
                                        else if (color_G_org + loose_margin < color_R_org && color_G_org + loose_margin < color_B_org && x16_value < loose_limit)
                                        { color_G = 0; }
                                        else if (color_B_org + loose_margin < color_R_org && color_B_org + loose_margin < color_G_org && x16_value < loose_limit)
                                        { color_B = 0; }

                                        else
                                        {
                                            // With no dominant or missing channel, the pixel is
                                            // redone in grey. Resetting loop_cnt to 0 lets the
                                            // grey stage below run in this same pass. If no grey
                                            // band matches, the search continues with the next k.
                                            color_R = color_R_mono;
                                            color_G = color_G_mono;
                                            color_B = color_B_mono;
                                            rgb_count = 0;
                                            mono_color_flag = 1;
                                            loop_cnt = 0;
                                        }
                                    }
                                }
                                // Runs in the pass where the fallback happened and in any later
                                // passes, since the colour stage is skipped once mono_color_flag
                                // is 1.
                                if (mono_color_flag == 1 && loop_cnt < 255)
                                {
                                    x16_RGB_mid_value = x16_mid_color_value(color_R, color_G, color_B);
                                    max_color = Glbl.X16_DITHER_MONO_SEGMENT(k);
                                    min_color = Glbl.X16_DITHER_MONO_SEGMENT(k + 1);
                                    if (x16_RGB_mid_value >= min_color || min_color == 0)
                                    {
                                        // n places the grey mean on a 0..264 scale within the
                                        // band. With min 64, max 128 and a mean of 96, n is 32 /
                                        // (64/264.0), about 132. n is compared with the threshold
                                        // only in the last two arms.
                                        n = (int)((x16_RGB_mid_value - (min_color)) / ((max_color - (min_color)) / 264.0));
                                        // With a threshold below 8, a mean within 16 of the band
                                        // top takes paint level k-1, and a mean within 16 of the
                                        // band bottom takes level k+1. The k > 0 test keeps k-1
                                        // from going below 0.
                                        if (k > 0 && (max_color) - x16_RGB_mid_value < 16 && x16_color < 8)
                                        {
                                            color_R_diff = (color_R - Glbl.X16_PAINT_COLOR_M(k - 1));
                                            color_G_diff = (color_G - Glbl.X16_PAINT_COLOR_M(k - 1));
                                            color_B_diff = (color_B - Glbl.X16_PAINT_COLOR_M(k - 1));
                                            color_R = Glbl.X16_PAINT_COLOR_M(k - 1);
                                            color_G = Glbl.X16_PAINT_COLOR_M(k - 1);
                                            color_B = Glbl.X16_PAINT_COLOR_M(k - 1);
                                            loop_cnt = 255;
                                        }
                                        else if (x16_RGB_mid_value - (min_color) < 16 && x16_color < 8)
                                        {
                                            color_R_diff = (color_R - Glbl.X16_PAINT_COLOR_M(k + 1));
                                            color_G_diff = (color_G - Glbl.X16_PAINT_COLOR_M(k + 1));
                                            color_B_diff = (color_B - Glbl.X16_PAINT_COLOR_M(k + 1));
                                            color_R = Glbl.X16_PAINT_COLOR_M(k + 1);
                                            color_G = Glbl.X16_PAINT_COLOR_M(k + 1);
                                            color_B = Glbl.X16_PAINT_COLOR_M(k + 1);
                                            loop_cnt = 255;
                                        }
                                        else if ((n >= x16_color))
                                        {
                                            // This arm stores paint level minus channel, while the
                                            // other three arms store channel minus paint level.
                                            color_R_diff = Glbl.X16_PAINT_COLOR_M(k) - color_R;
                                            color_G_diff = Glbl.X16_PAINT_COLOR_M(k) - color_G;
                                            color_B_diff = Glbl.X16_PAINT_COLOR_M(k) - color_B;
                                            color_R = Glbl.X16_PAINT_COLOR_M(k);
                                            color_G = Glbl.X16_PAINT_COLOR_M(k);
                                            color_B = Glbl.X16_PAINT_COLOR_M(k);
                                            loop_cnt = 255;
                                        }
                                        else
                                        {
                                            color_R_diff = (color_R - Glbl.X16_PAINT_COLOR_M(k + 1));
                                            color_G_diff = (color_G - Glbl.X16_PAINT_COLOR_M(k + 1));
                                            color_B_diff = (color_B - Glbl.X16_PAINT_COLOR_M(k + 1));
                                            color_R = Glbl.X16_PAINT_COLOR_M(k + 1);
                                            color_G = Glbl.X16_PAINT_COLOR_M(k + 1);
                                            color_B = Glbl.X16_PAINT_COLOR_M(k + 1);
                                            loop_cnt = 255;
                                        }
                                    }
                                }
                            }
                            // Recomputed at the end of every pass from the source values and
                            // whichever bounds were loaded last, colour or grey, overwriting any
                            // error set above. These are the values the next pass and the next
                            // pixel see. Sources above the band get a small negative term, sources
                            // below it a small positive one, and sources inside it 0. For example,
                            // max 128 and source 200 give (128-200-6)*0.046 = -3.59, so -3.
                            if ((i % 2) + (j % 2) <= 1 && (x16_color > 52) && (x16_color % 8) >= 4)
                            {
                                if (max_color <= color_R_org) { color_R_diff = (int)((max_color - color_R_org - 6) * 0.046); }
                                else if (color_R_org <= min_color) { color_R_diff = (int)((color_R_org - min_color) * -0.045); }
                                else { color_R_diff = 0; }
                                if (max_color <= color_G_org) { color_G_diff = (int)((max_color - color_G_org - 6) * 0.046); }
                                else if (color_G_org <= min_color) { color_G_diff = (int)((color_G_org - min_color) * -0.045); }
                                else { color_G_diff = 0; }
                                if (max_color <= color_B_org) { color_B_diff = (int)((max_color - color_B_org - 6) * 0.046); }
                                else if (color_B_org <= min_color) { color_B_diff = (int)((color_B_org - min_color) * -0.045); }
                                else { color_B_diff = 0; }
                            }
                            else if ((i % 2) + (j % 2) <= 1 && (x16_color > 52) && (x16_color % 8) < 4)
                            {
                                // Same scheme with +6 and a 0.021 factor when the threshold's
                                // remainder mod 8 is below 4. Both of the first two arms need
                                // x16_color above 52 and a pixel where i and j are not both odd.
                                if (max_color <= color_R_org) { color_R_diff = (int)((max_color - color_R_org + 6) * 0.021); }
                                else if (color_R_org <= min_color) { color_R_diff = (int)((color_R_org - min_color) * -0.045); }
                                else { color_R_diff = 0; }
                                if (max_color <= color_G_org) { color_G_diff = (int)((max_color - color_G_org + 6) * 0.021); }
                                else if (color_G_org <= min_color) { color_G_diff = (int)((color_G_org - min_color) * -0.045); }
                                else { color_G_diff = 0; }
                                if (max_color <= color_B_org) { color_B_diff = (int)((max_color - color_B_org + 6) * 0.021); }
                                else if (color_B_org <= min_color) { color_B_diff = (int)((color_B_org - min_color) * -0.045); }
                                else { color_B_diff = 0; }
                            }
                            else if ((x16_color % 8) >= 4)
                            {
                                // The last two arms cover all other pixels, with offsets of 4 and
                                // a 0.051 factor below the band. A source of 30 under a lower
                                // bound of 64 gives (int)(34*0.051)=1.
                                if (max_color <= color_R_org) { color_R_diff = (int)((max_color - color_R_org - 4) * 0.046); }
                                else if (color_R_org <= min_color) { color_R_diff = (int)((color_R_org - min_color) * -0.051); }
                                else { color_R_diff = 0; }
                                if (max_color <= color_G_org) { color_G_diff = (int)((max_color - color_G_org - 4) * 0.046); }
                                else if (color_G_org <= min_color) { color_G_diff = (int)((color_G_org - min_color) * -0.051); }
                                else { color_G_diff = 0; }
                                if (max_color <= color_B_org) { color_B_diff = (int)((max_color - color_B_org - 4) * 0.046); }
                                else if (color_B_org <= min_color) { color_B_diff = (int)((color_B_org - min_color) * -0.051); }
                                else { color_B_diff = 0; }
                            }
                            else
                            {
                                if (max_color <= color_R_org) { color_R_diff = (int)((max_color - color_R_org + 4) * 0.021); }
                                else if (color_R_org <= min_color) color_R_diff = (int)((color_R_org - min_color) * -0.051);
                                else { color_R_diff = 0; }
                                if (max_color <= color_G_org) { color_G_diff = (int)((max_color - color_G_org + 4) * 0.021); }
                                else if (color_G_org <= min_color) color_G_diff = (int)((color_G_org - min_color) * -0.051);
                                else { color_G_diff = 0; }
                                if (max_color <= color_B_org) { color_B_diff = (int)((max_color - color_B_org + 4) * 0.021); }
                                else if (color_B_org <= min_color) color_B_diff = (int)((color_B_org - min_color) * -0.051);
                                else { color_B_diff = 0; }
                            }
                            // Moves to the next band pair, k+1 and k+2, for the following pass.
                            loop_cnt++;
                            k++;
                        }
                        // Applied after banding and overrides it. The source must reach the
                        // threshold minus 1 for red, minus 2 for green and the threshold itself
                        // for blue. With a threshold of 250, a source of (249, 248, 250) becomes
                        // white.
                        if (Glbl.White_RGB255_flag == true && color_R_org >= Glbl.White_Color_threshold - 1 && color_G_org >= Glbl.White_Color_threshold - 2 && color_B_org >= Glbl.White_Color_threshold)
                        {
                            color_R = 255;
                            color_G = 255;
                            color_B = 255;
                        }
                        // Written into the same bitmap it was read from. Each pixel is read before
                        // it is written and never read again, so the output never feeds back into
                        // the input.
                        Fm1.bmp_pic_box2.SetPixel(i, j, Color.FromArgb(color_A, color_R, color_G, color_B));
                    }
                    // Error terms are cleared after each row, so error travels only left to right
                    // within one row.
                    color_R_diff = 0;
                    color_G_diff = 0;
                    color_B_diff = 0;

                }));
                // Progress runs from 1 to 101: row 0 gives 1 and the last row gives 101. For a
                // 201-row image, row 100 shows 51.
                progress_val = (int)((double)j / (Glbl.Image_Y_Height - 1) * 100.0d + 1.0d);
                if (progress_val != previous_progress) { Fm1.progressTxt1_Update(progress_val); Fm1.progressBar1_Update(progress_val); previous_progress = progress_val; }
            }

            // Pairs with the half-size step at the start; both are gated on checkBox5.
            // x2_ImageSizeChange runs when checkBox12 is ticked.
            if (Fm1.checkBox5.Checked == true) { PC8801.pc88_deform_image_full_size(Fm1); }
            if (Fm1.checkBox12.Checked == true) { Fm1.x2_ImageSizeChange(Fm1); }
            // Runs whether or not the loop was stopped.
            Fm1.ConvertResult_ImageCopy(Fm1);
            try
            {
                // After a stop, the source image is put back in the second picture box. If the
                // display call throws, the box is cleared instead.
                if (Glbl.Stop_flag != 2)
                {
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box2);
                }
                else
                {
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box1);
                }
            }
            catch { Fm1.Invoke((MethodInvoker)(() => { Fm1.pictureBox2.Image = null; })); }
            // Shows the progress value of the last processed row again, which is 101 after a full
            // run.
            Fm1.progressTxt1_Update(progress_val); Fm1.progressBar1_Update(progress_val);
        }

        /// <summary>
        /// For (10, 30, 20), red and green give 30, and blue at 20 does not exceed it, so the
        /// result is 30. It is used on the clamped colour channels to decide whether the colour
        /// stage may run.
        /// </summary>
        public int x16_max_color_value(int r_clr, int g_clr, int b_clr)
        {
            int max_clr = 0;

            if (r_clr >= g_clr) { max_clr = r_clr; } else { max_clr = g_clr; }
            if (b_clr >= max_clr) { max_clr = b_clr; }

            return max_clr;
        }

        /// <summary>
        /// Mirror of the maximum: (10, 30, 20) gives 10.
        /// </summary>
        public int x16_min_color_value(int r_clr, int g_clr, int b_clr)
        {
            int min_clr = 0;

            if (r_clr <= g_clr) { min_clr = r_clr; } else { min_clr = g_clr; }
            if (b_clr <= min_clr) { min_clr = b_clr; }

            return min_clr;
        }

        /// <summary>
        /// Integer division truncates: (255, 255, 254) sums to 764 and gives 254, not 255. The
        /// result stays within 0..255 when the inputs do.
        /// </summary>
        public int x16_mid_color_value(int r_clr, int g_clr, int b_clr)
        {
            int mid_clr;
            mid_clr = (r_clr + g_clr + b_clr) / 3;

            return mid_clr;
        }
    }
}
