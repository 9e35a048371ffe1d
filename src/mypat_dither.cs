/*
 * Turns the image in the form's bmp_pic_box1 into a dithered copy in bmp_pic_box2. Each pass
 * copies the source, curves its channels, and compares them with values from tiled threshold
 * matrices indexed by pixel position. Each channel is then written at one of a few levels. Two
 * passes snap channels to fixed level triples through cascades of brightness bands; the third,
 * Painting2, quantizes against a band table chosen by the palette mode and, in mode 0, picks
 * between two matrix types per pixel from its neighbours. All passes read tuning values and
 * matrices from the shared grobal_parameter object and report progress once per row. They stop
 * between rows when Stop_flag is 2, then bracket the pixel work with the optional checkBox5 resize
 * steps and show either the result or the source in the second picture box.
 */
using System;
using System.Threading.Tasks;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;

namespace Color_Dithering
{
    /// <summary>
    /// All per-pixel state lives in locals of each Painting method; the only fields are the two
    /// helper objects below, which every method reads through, so nothing carries over from one
    /// call to the next except what those objects and the form hold.
    /// </summary>
    public class mypat_dither
    {
        /// <summary>
        /// Source of every tuning value the passes read (gamma offset, white-noise thresholds,
        /// white and alpha flags, palette mode, Stop_flag) and of the dither matrices, always
        /// indexed by pixel position modulo Pat_Dither_Width and Pat_Dither_Height; each pass also
        /// writes the image size into it before looping.
        /// </summary>
        grobal_parameter Glbl = new grobal_parameter();
        /// <summary>
        /// Used only when checkBox5 is checked: its half-size step runs before a pass walks the
        /// pixels and its full-size step runs after the loop, so each pair of calls brackets the
        /// dithering.
        /// </summary>
        pc8801_aspect PC8801 = new pc8801_aspect();

        /// <summary>
        /// Dithers each pixel to a few fixed level triples through a long cascade of brightness and
        /// grayness bands. After a fixed gamma curve, one matrix value per position becomes a
        /// threshold pat_val that falls as the matrix value rises. Each band compares the channels
        /// with pat_val minus a band-specific offset, sets passing channels to the high level (246,
        /// 245 or 247) and the rest to 0, and may then swap the triple for a middle gray (168, 169,
        /// 171) or a low level (113, 114, 115). A finishing stage shared in form with the other
        /// passes then cleans, clamps, remaps and writes the pixel.
        /// </summary>
        public void Painting1(int col, int pal, Form1 Fm1)
        {
            Color getcolor;
            int i = 0, j = 0;
            // pat_val is this pixel's threshold derived from the matrix; pat_val_org is only used
            // in the finishing stage, where it holds a rotated copy of the raw matrix value.
            int pat_val = 0, pat_val_org = 0;
            int color_A = 0;
            int color_R = 0, color_G = 0, color_B = 0;
            // Saved channel values for the sub-bands that redo an all-zero first pass with a lower
            // cut and the low levels.
            int color_tmp_R = 0, color_tmp_G = 0, color_tmp_B = 0;
            // Pre-gamma source channels, used by the white-noise step and the white test at the
            // end.
            int color_R_org = 0, color_G_org = 0, color_B_org = 0;
            // percent_old holds the last value sent to the form, so the progress calls are skipped
            // while the whole-number percentage stays the same.
            int percent = 0, percent_old = 0;
            // Fixed at 1.70 here; its only effect is the constant 1.70 × 3.50 = 5.95 added to
            // every threshold at the pat_val step.
            float fs_div = 1.70f;
            // Band bases for the cascade: the first band needs every channel at 98 or more (76 +
            // 22), and the second fires when any channel reaches 175 (76 + 99).
            int Threshold = 76;

            // Frees the previous result and starts the new one as a full copy of the source, so
            // any pixel the loop does not reach keeps its source colour.
            Fm1.bmp_pic_box2?.Dispose();
            Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1);

            object ThisTask = new object();

            // Shows the fresh copy in the second picture box through the form's delegate, which
            // runs on the form's thread, and blocks until that call returns, so the display is set
            // before any pixel work starts.
            Task.Factory.StartNew(() =>
            {
                lock (ThisTask)
                {
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box2 });
                }
            }).Wait();

            // The loop bounds come from the source size now, before the optional half-size step;
            // if the bitmap is later smaller than these bounds, GetPixel throws and the catch
            // below ends that row.
            Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width; Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height;
            // Fixed 400 ms pause on the calling thread before the optional resize step and the
            // pixel loop.
            Thread.Sleep(400);

            if (Fm1.checkBox5.Checked)
            {
                // Runs before the loop so the pixel pass sees the image as this step leaves it;
                // the matching full-size call runs after the loop, and both depend on the same
                // checkBox5 state.
                PC8801.pc88_deform_image_half_size(Fm1);
                Thread.Sleep(100);
            }

            // j is the row (y) and i the column (x). Each row's pixel work runs inside one Invoke
            // on the form's thread, while the stop check and the progress update run on the
            // calling thread between rows.
            for (j = 0; j < Glbl.Image_Y_Height; j++)
            {
                // A stop request is seen only at the start of a row, so a started row is always
                // finished; the final display then shows the source image instead of the partial
                // result.
                if (Glbl.Stop_flag == 2) { break; }
                // Control.Invoke runs the delegate on the form's thread and returns only when it
                // has finished; i, j and the colour locals are captured by the delegate, so they
                // are the same variables the outer code uses.
                Fm1.Invoke(new MethodInvoker(delegate ()
                {
                    for (i = 0; i < Glbl.Image_X_Width; i++)
                    {
                        // If GetPixel throws, for example when the stored width exceeds the
                        // bitmap, the catch leaves this row's inner loop and the next row still
                        // runs, so the rest of this row keeps its copied colours.
                        try
                        {
                            lock (this)
                            {
                                // Reads from the result copy: each pixel is read before this pass
                                // writes it, and no neighbour is read, so every read sees the
                                // value the copy held when the loop started.
                                getcolor = Fm1.bmp_pic_box2.GetPixel(i, j);
                                color_A = getcolor.A;
                                color_R = getcolor.R;
                                color_G = getcolor.G;
                                color_B = getcolor.B;
                            }
                        }
                        catch { break; }

                        // These untouched values feed the white-noise step and the
                        // White_RGB255_flag test at the end, which judge the source colour rather
                        // than the curved or dithered one.
                        color_R_org = color_R;
                        color_G_org = color_G;
                        color_B_org = color_B;

                        // Power curve with exponent 1 + 0.2 × Gamma_Pluse_or_Minus; for a positive
                        // exponent, 0 and 255 map to themselves. With an offset of 1 and a channel
                        // of 128: 128/255 = 0.502, 0.502^1.2 = 0.437, times 255 is 111.5,
                        // truncated to 111. A negative offset lowers the exponent and brightens
                        // mid-tones.
                        color_R = (int)(255.00 * Math.Pow(color_R / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                        color_G = (int)(255.00 * Math.Pow(color_G / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                        color_B = (int)(255.00 * Math.Pow(color_B / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));

                        if (Fm1.checkBox5.Checked)
                        {
                            if (Fm1.radioButton5.Checked)
                            {
                                pat_val = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j  % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                pat_val = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            }
                            pat_val = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                        }
                        else
                        {
                            pat_val = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                        }

                        // Spreads the matrix value to a 0..255-like scale before it is turned into
                        // a threshold; a matrix value of 1 gives 0 and 16 gives 255.
                        pat_val = (pat_val - 1) * 17;

                        // Inverts and compresses the scaled value: 102 + (144 − 0.57 × scaled) +
                        // 5.95. A matrix value of 1 gives 251, a value of 8 gives 119 scaled and
                        // then 184 (102 + 76.17 + 5.95, truncated), and a value of 16 gives 106,
                        // so larger matrix values make every later cut easier to pass.
                        pat_val = (int)(102.00 + (144.00 - pat_val * 0.57) + fs_div * 3.50);

                        // Snaps channels within 5 of the top to 255 and channels of 3 or less to
                        // 0, after gamma and before any band test, so these extremes enter the
                        // band sums as exact 0 or 255.
                        if (color_R >= 250)
                        {
                            color_R = 255;
                        }
                        if (color_G >= 250)
                        {
                            color_G = 255;
                        }
                        if (color_B >= 250)
                        {
                            color_B = 255;
                        }
                        if (color_R <= 3)
                        {
                            color_R = 0;
                        }
                        if (color_G <= 3)
                        {
                            color_G = 0;
                        }
                        if (color_B <= 3)
                        {
                            color_B = 0;
                        }

                        // First band: every channel at least 98 and a threshold of at least 192. A
                        // channel passes when it reaches pat_val − 14 and takes its high level;
                        // the rest go to 0. For pat_val 200 and input (190, 180, 200) the cut is
                        // 186, giving (246, 0, 247), a mixed triple that the remaps later leave as
                        // it is.
                        if (color_R >= Threshold + 22 && color_G >= Threshold + 22 && color_B >= Threshold + 22 && pat_val >= 192)
                        {
                            if (color_R >= pat_val - 14)
                            {
                                color_R = 246;
                            }
                            else
                            {
                                color_R = 0;
                            }
                            if (color_G >= pat_val - 14)
                            {
                                color_G = 245;
                            }
                            else
                            {
                                color_G = 0;
                            }
                            if (color_B >= pat_val - 14)
                            {
                                color_B = 247;
                            }
                            else
                            {
                                color_B = 0;
                            }
                            if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 555)
                            {
                                color_R = 168;
                                color_G = 169;
                                color_B = 171;
                            }
                            if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 44)
                            {
                                color_R = 168;
                                color_G = 169;
                                color_B = 171;
                            }
                        }
                        else if (color_R >= Threshold + 99 || color_G >= Threshold + 99 || color_B >= Threshold + 99 ||
                            color_R + color_G + color_B > 247 && (color_R > 55 || color_G > 55 || color_B > 55))
                        {
                            // Second band, entered when any channel is at least 175, or when the
                            // sum exceeds 247 with some channel above 55; && binds tighter than
                            // ||, so the sum clause is one alternative. The sum and the channel
                            // spread then pick a sub-band, tested from brightest down, and the
                            // first match wins; this brightest one (sum above 412) cuts at pat_val
                            // − 14.
                            if (color_R + color_G + color_B > 412)
                            {
                                if (color_R >= pat_val - 14)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 14)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 14)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                // The two fallbacks act only on an all-zero result and run in
                                // order, so once the first turns it gray the second no longer sees
                                // zeros. With pat_val 185 and input (150, 140, 130) the cut is
                                // 171, every channel fails, 185 is not above 354 but is above 180,
                                // and the pixel becomes the low level.
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 354)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 180)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 20)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                            }
                            else if (color_R + color_G + color_B > 339 &&
                                Math.Abs(color_R - color_G) < 4 &&
                                Math.Abs(color_R - color_B) < 4 &&
                                Math.Abs(color_B - color_G) < 4) // Gray lite灰色
                            {
                                // Near-neutral light sub-band (sum above 339, every pairwise
                                // difference under 4), cut at pat_val − 23. For (120, 118, 121)
                                // and pat_val 140 the cut is 117, every channel passes, and the
                                // pixel takes the full high triple, which the later check for
                                // pat_val under 120 leaves alone.
                                if (color_R >= pat_val - 23)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 23)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 23)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                // Same ordered fallback as the brightest sub-band, with limits 424
                                // and 154 in place of 354 and 180, followed by a gray replacement
                                // for a full high triple when pat_val is under 120.
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 424)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 154)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 120)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                            }
                            else if (color_R + color_G + color_B > 339)
                            {
                                // Remaining sums above 339 use the same pat_val − 23 cut but keep
                                // whatever mix of high and zero channels results; this sub-band
                                // has no gray or low fallback.
                                if (color_R >= pat_val - 23)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 23)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 23)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }

                            }
                            else if (color_R + color_G + color_B > 304 &&
                                Math.Abs(color_R - color_G) < 12 &&
                                Math.Abs(color_R - color_B) < 12 &&
                                Math.Abs(color_B - color_G) < 12) // Gray白灰色
                            {
                                // Near-neutral sub-band for sums 305 to 339 with pairwise
                                // differences under 12, cut at pat_val − 33, also without a
                                // fallback, so a failing gray pixel ends black.
                                if (color_R >= pat_val - 33)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 33)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 33)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                            }
                            else if (color_R + color_G + color_B > 304 &&
                                pat_val > 62)
                            {
                                // Other sums from 305 to 339, taken only when pat_val exceeds 62:
                                // cut at pat_val − 32, then all-zero fallbacks at 341 (gray) and
                                // 260 (low), and a gray replacement for a full high triple when
                                // pat_val is under 58.
                                if (color_R >= pat_val - 32)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 32)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 32)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 341)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 260)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 58)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                            }
                            else if (color_R + color_G + color_B > 251 &&
                                Math.Abs(color_R - color_G) < 24 &&
                                Math.Abs(color_R - color_B) < 24 &&
                                Math.Abs(color_B - color_G) < 24) // Gray灰色
                            {
                                // Neutral sub-band for sums 252 to 304 with pairwise differences
                                // under 24, plus sums 305 to 339 that the two previous tests
                                // passed over. The input is saved so that an all-zero first pass
                                // at pat_val − 29 can be redone at the lower cut pat_val − 44 with
                                // the low levels.
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;

                                if (color_R >= pat_val - 29)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 29)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 29)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                // Worked case with curved input (90, 85, 88) and pat_val 130: the
                                // first cut 101 fails every channel; the retry cut 86 passes red
                                // and blue, giving (113, 0, 115), which the later checks in this
                                // sub-band and the remaps leave unchanged.
                                if (color_R + color_G + color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    if (color_R >= pat_val - 44)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 44)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 44)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }


                                // These checks run in order and each sees the result of the one
                                // before: a zero triple with pat_val above 262 turns gray, so the
                                // next test, for a zero triple above 242, no longer matches it.
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 108)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 133)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 262)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 242)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                            }
                            else if (color_R + color_G + color_B > 328 &&
                                pat_val > 90) // Gray中灰色
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;

                                if (color_R >= pat_val - 43 && pat_val > 150)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 43 && pat_val > 150)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 43 && pat_val > 150)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }

                                if (color_R + color_G + color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    if (color_R >= pat_val - 28)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 28)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 28)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 284)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 173)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 192)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }


                            }
                            else if (color_R + color_G + color_B > 231)
                            {
                                // Remaining pixels with sum above 231: the high level needs both
                                // pat_val above 57 and a channel of at least pat_val − 37; on an
                                // all-zero result the saved input is retried at pat_val − 46 with
                                // the low levels, and the checks after that swap full or low
                                // triples for gray or lift zeros to low by pat_val.
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;

                                if (color_R >= pat_val - 37 && pat_val > 57)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 37 && pat_val > 57)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 37 && pat_val > 57)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R + color_G + color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    if (color_R >= pat_val - 46)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 46)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 46)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }

                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 284)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 173)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 252)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }

                            }
                            else if (color_R + color_G + color_B > 61) // Black 黒色
                            {
                                // Sums 62 to 231. Inside this band such a sum is reached only when
                                // one channel is at least 175, so this handles strongly coloured
                                // pixels such as (200, 10, 5). The cut is pat_val − 28 for the
                                // high level, and an all-zero result turns low only when pat_val
                                // exceeds 252.
                                if (color_R >= pat_val - 28)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 28)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 28)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 173)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 252)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                            }
                            else
                            {
                                if (color_R >= pat_val - 13)
                                {
                                    color_R = 113;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 13)
                                {
                                    color_G = 114;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 13)
                                {
                                    color_B = 115;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 270)
                                {
                                    color_R = 163;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 173)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                            }
                        }
                        else if (color_R >= pat_val / 2 + 40 && color_G >= pat_val / 2 + 40 && color_B >= pat_val / 2 + 40 &&
                            pat_val >= 75) // 1 ゆうれい
                        {
                            // Near-neutral input (differences under 10) becomes light gray
                            // whenever red is at least 15.
                            if (Math.Abs(color_R - color_G) < 10 &&
                                Math.Abs(color_R - color_B) < 10 &&
                                Math.Abs(color_B - color_G) < 10) // Gray
                            {
                                if (color_R >= 15)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                            }
                            else
                            {
                                // Coloured case of the third band, reached when neither earlier
                                // band matched and every channel is at least pat_val / 2 + 40 with
                                // pat_val of 75 or more. A channel takes the low level when twice
                                // its value reaches pat_val + 21 and it exceeds 8; three low
                                // channels with pat_val above 45 become middle gray.
                                if (color_R * 2 >= pat_val + 21 && pat_val > 12 && color_R > 8)
                                {
                                    color_R = 113;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G * 2 >= pat_val + 21 && pat_val > 12 && color_G > 8)
                                {
                                    color_G = 114;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B * 2 >= pat_val + 21 && pat_val > 12 && color_B > 8)
                                {
                                    color_B = 115;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 45)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                            }
                        }
                        else if (color_R >= pat_val / 2 - 12 && color_G >= pat_val / 2 - 12 && color_B >= pat_val / 2 - 12 &&
                            pat_val <= 305 && pat_val > 45) // 2 一般的な画像パターン
                        {
                            // Fourth band: every channel at least pat_val / 2 − 12 (integer
                            // division), with pat_val from 46 to 305. Near-neutral pixels
                            // (differences under 14) try the high level at pat_val − 25; on an
                            // all-zero result the saved input is retried at pat_val − 63, where
                            // only channels above 32 can take the low level.
                            if (Math.Abs(color_R - color_G) < 14 &&
                                Math.Abs(color_R - color_B) < 14 &&
                                Math.Abs(color_B - color_G) < 14 && pat_val > 55) // Gray
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;

                                if (color_R >= pat_val - 25)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 25)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 25)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R + color_G + color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    if (color_R >= pat_val - 63 && pat_val > 32 && color_R > 32)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 63 && pat_val > 32 && color_G > 32)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 63 && pat_val > 32 && color_B > 32)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val > -11)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 339)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val < 46)
                                {
                                    color_R = 0;
                                    color_G = 0;
                                    color_B = 0;
                                }
                            }
                            else if (color_R + color_G + color_B > 128 && pat_val < 232)
                            {
                                // Coloured pixels of this band with sum above 128 and pat_val
                                // under 232: the high level at pat_val − 36 for channels above 18,
                                // then a low-level retry at pat_val − 45 when all three failed.
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;

                                if (color_R >= pat_val - 36 && pat_val > 55 && color_R > 18)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 36 && pat_val > 55 && color_G > 18)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 36 && pat_val > 55 && color_B > 18)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R + color_G + color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    if (color_R >= pat_val - 45)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 45)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 45)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }
                                if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val < 445)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                            }
                            else
                            {
                                // Remaining pixels of this band use the widest cut, pat_val − 56,
                                // keep any mix of high and zero channels, and send channels of 4
                                // or less to 0 regardless of pat_val.
                                if (color_R >= pat_val - 56 && pat_val > 6 && color_R > 4)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val - 56 && pat_val > 6 && color_G > 4)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val - 56 && pat_val > 6 && color_B > 4)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                            }
                        }
                        else
                        {
                            // Last band, for everything else. With pat_val above 166 and some
                            // channel at least pat_val / 2 + 15, bright pixels (sum above 356) try
                            // the high level at pat_val − 24 and fall back to the low level when
                            // all fail and pat_val exceeds 130.
                            if ((color_R >= pat_val / 2 + 15 || color_G >= pat_val / 2 + 15 || color_B >= pat_val / 2 + 15) && pat_val > 166)
                            {
                                if (color_R + color_G + color_B > 356)
                                {
                                    if (color_R >= pat_val - 24 && pat_val > 22 && color_R > 4)
                                    {
                                        color_R = 246;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 24 && pat_val > 22 && color_G > 4)
                                    {
                                        color_G = 245;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 24 && pat_val > 22 && color_B > 4)
                                    {
                                        color_B = 247;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                    if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 130)
                                    {
                                        color_R = 113;
                                        color_G = 114;
                                        color_B = 115;
                                    }
                                    if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val > 3)
                                    {
                                        color_R = 168;
                                        color_G = 169;
                                        color_B = 171;
                                    }
                                }
                                else
                                {
                                    color_tmp_R = color_R;
                                    color_tmp_G = color_G;
                                    color_tmp_B = color_B;

                                    // Dimmer case: the high level needs a channel above 188 that
                                    // is also within 28 of pat_val; an all-zero result is retried
                                    // with the wide cut pat_val − 128 for the low level, and a
                                    // full high triple turns gray when pat_val exceeds 173.
                                    if (color_R >= pat_val - 28 && pat_val > 162 && color_R > 188)
                                    {
                                        color_R = 246;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 28 && pat_val > 162 && color_G > 188)
                                    {
                                        color_G = 245;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 28 && pat_val > 162 && color_B > 188)
                                    {
                                        color_B = 247;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                    if (color_R + color_G + color_B == 0)
                                    {
                                        color_R = color_tmp_R;
                                        color_G = color_tmp_G;
                                        color_B = color_tmp_B;
                                        if (color_R >= pat_val - 128 && pat_val > 122 && color_R > 6)
                                        {
                                            color_R = 113;
                                        }
                                        else
                                        {
                                            color_R = 0;
                                        }
                                        if (color_G >= pat_val - 128 && pat_val > 122 && color_G > 6)
                                        {
                                            color_G = 114;
                                        }
                                        else
                                        {
                                            color_G = 0;
                                        }
                                        if (color_B >= pat_val - 128 && pat_val > 122 && color_B > 6)
                                        {
                                            color_B = 115;
                                        }
                                        else
                                        {
                                            color_B = 0;
                                        }
                                    }
                                    if (color_R == 246 && color_G == 245 && color_B == 247 && pat_val > 173)
                                    {
                                        color_R = 168;
                                        color_G = 169;
                                        color_B = 171;
                                    }
                                    if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 60)
                                    {
                                        color_R = 113;
                                        color_G = 114;
                                        color_B = 115;
                                    }

                                }
                            }
                            else
                            {
                                // Pixels with some channel above 18 go through the brighter
                                // sub-cases here; pixels whose channels are all 18 or less go to
                                // the darkest case at the end.
                                if (color_R > 18 || color_G > 18 || color_B > 18)
                                {
                                    if (color_R > 99 && color_G > 99 && color_B > 99)
                                    {
                                        // Every channel exceeds 99 at this point, so only pat_val
                                        // above 122 decides which of the two sub-cases runs.
                                        if ((color_R > 44 || color_G > 44 || color_B > 44) && pat_val > 122)
                                        {
                                            color_tmp_R = color_R;
                                            color_tmp_G = color_G;
                                            color_tmp_B = color_B;

                                            // The cut here uses twice the channel: a channel
                                            // passes when 2 × value ≥ pat_val + 6, so 130 passes
                                            // with pat_val 150 (260 ≥ 156). If all three fail, the
                                            // retry gives the low level only to channels strictly
                                            // above pat_val, and only when pat_val is above 151.
                                            if (color_R * 2 >= pat_val + 6 && color_R > 4)
                                            {
                                                color_R = 246;
                                            }
                                            else
                                            {
                                                color_R = 0;
                                            }
                                            if (color_G * 2 >= pat_val + 6 && color_G > 4)
                                            {
                                                color_G = 245;
                                            }
                                            else
                                            {
                                                color_G = 0;
                                            }
                                            if (color_B * 2 >= pat_val + 6 && color_B > 4)
                                            {
                                                color_B = 247;
                                            }
                                            else
                                            {
                                                color_B = 0;
                                            }
                                            if (color_R + color_G + color_B == 0)
                                            {
                                                color_R = color_tmp_R;
                                                color_G = color_tmp_G;
                                                color_B = color_tmp_B;
                                                if (pat_val > 151 && color_R > pat_val)
                                                {
                                                    color_R = 113;
                                                }
                                                else
                                                {
                                                    color_R = 0;
                                                }
                                                if (pat_val > 151 && color_G > pat_val)
                                                {
                                                    color_G = 114;
                                                }
                                                else
                                                {
                                                    color_G = 0;
                                                }
                                                if (pat_val > 151 && color_B > pat_val)
                                                {
                                                    color_B = 115;
                                                }
                                                else
                                                {
                                                    color_B = 0;
                                                }
                                            }
                                            if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 280)
                                            {
                                                color_R = 113;
                                                color_G = 114;
                                                color_B = 115;
                                            }
                                            if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 533)
                                            {
                                                color_R = 168;
                                                color_G = 169;
                                                color_B = 171;
                                            }

                                        }
                                        else
                                        {
                                            color_tmp_R = color_R;
                                            color_tmp_G = color_G;
                                            color_tmp_B = color_B;

                                            if (color_R * 2 >= pat_val + 96 && pat_val > 150 && color_R > 18)
                                            {
                                                color_R = 246;
                                            }
                                            else
                                            {
                                                color_R = 0;
                                            }
                                            if (color_G * 2 >= pat_val + 96 && pat_val > 150 && color_G > 18)
                                            {
                                                color_G = 245;
                                            }
                                            else
                                            {
                                                color_G = 0;
                                            }
                                            if (color_B * 2 >= pat_val + 96 && pat_val > 150 && color_B > 18)
                                            {
                                                color_B = 247;
                                            }
                                            else
                                            {
                                                color_B = 0;
                                            }
                                            if (color_R + color_G + color_B == 0)
                                            {
                                                color_R = color_tmp_R;
                                                color_G = color_tmp_G;
                                                color_B = color_tmp_B;
                                                if (color_R * 2 >= pat_val - 46 && pat_val > 11)
                                                {
                                                    color_R = 113;
                                                }
                                                else
                                                {
                                                    color_R = 0;
                                                }
                                                if (color_G * 2 >= pat_val - 46 && pat_val > 11)
                                                {
                                                    color_G = 114;
                                                }
                                                else
                                                {
                                                    color_G = 0;
                                                }
                                                if (color_B * 2 >= pat_val - 46 && pat_val > 11)
                                                {
                                                    color_B = 115;
                                                }
                                                else
                                                {
                                                    color_B = 0;
                                                }
                                            }
                                            if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 133)
                                            {
                                                color_R = 168;
                                                color_G = 169;
                                                color_B = 171;
                                            }
                                            if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 210)
                                            {
                                                color_R = 113;
                                                color_G = 114;
                                                color_B = 115;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Some channel above 18 but not all above 99: the high
                                        // level at pat_val − 47 only when pat_val exceeds 124.
                                        // Otherwise the saved input is retried at pat_val − 78 for
                                        // the low level (channels above 4). A zero result turns
                                        // low above 260, and a low triple turns gray above 133.
                                        color_tmp_R = color_R;
                                        color_tmp_G = color_G;
                                        color_tmp_B = color_B;

                                        if (color_R >= pat_val - 47 && pat_val > 124)
                                        {
                                            color_R = 246;
                                        }
                                        else
                                        {
                                            color_R = 0;
                                        }
                                        if (color_G >= pat_val - 47 && pat_val > 124)
                                        {
                                            color_G = 245;
                                        }
                                        else
                                        {
                                            color_G = 0;
                                        }
                                        if (color_B >= pat_val - 47 && pat_val > 124)
                                        {
                                            color_B = 247;
                                        }
                                        else
                                        {
                                            color_B = 0;
                                        }
                                        if (color_R + color_G + color_B == 0)
                                        {
                                            color_R = color_tmp_R;
                                            color_G = color_tmp_G;
                                            color_B = color_tmp_B;
                                            if (color_R >= pat_val - 78 && pat_val > 12 && color_R > 4)
                                            {
                                                color_R = 113;
                                            }
                                            else
                                            {
                                                color_R = 0;
                                            }
                                            if (color_G >= pat_val - 78 && pat_val > 12 && color_G > 4)
                                            {
                                                color_G = 114;
                                            }
                                            else
                                            {
                                                color_G = 0;
                                            }
                                            if (color_B >= pat_val - 78 && pat_val > 12 && color_B > 4)
                                            {
                                                color_B = 115;
                                            }
                                            else
                                            {
                                                color_B = 0;
                                            }
                                        }
                                        if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val > 260)
                                        {
                                            color_R = 113;
                                            color_G = 114;
                                            color_B = 115;
                                        }
                                        if (color_R == 113 && color_G == 114 && color_B == 115 && pat_val > 133)
                                        {
                                            color_R = 168;
                                            color_G = 169;
                                            color_B = 171;
                                        }
                                    }
                                }
                                else
                                {
                                    // Every channel is 18 or less here: only the low level is
                                    // possible, at pat_val − 17, for channels above 4 and pat_val
                                    // above 4.
                                    if (color_R >= pat_val - 17 && pat_val > 4 && color_R > 4)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val - 17 && pat_val > 4 && color_G > 4)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val - 17 && pat_val > 4 && color_B > 4)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }
                            }
                        }



                        //最後の補正処理 ---------

                        pat_val_org = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                        // Recomputes the raw matrix value for this position and rotates it by 4: 3
                        // becomes 7, and 13 becomes 17 and then 1. The white-noise test below
                        // compares this rotated value with Dither_White_Nize_4x4area_Threshold, so
                        // it selects a shifted set of matrix positions.
                        pat_val_org = pat_val_org + 4;
                        if (pat_val_org >= 16)
                        {
                            pat_val_org = pat_val_org - 16;
                        }

                        //白ノイズ対策
                        if (Fm1.checkBox7.Checked && color_R >= 246 && color_G >= 245 && color_B >= 247 && 
                            pat_val_org > Glbl.Dither_White_Nize_4x4area_Threshold)
                        {
                            // Applies only when checkBox7 is on, the pixel came out at the full
                            // high triple and the rotated value is above the area threshold. A
                            // channel whose source value is strictly the smallest of the three,
                            // and below its level + 6 − Param1, is cleared; with Param1 20, red
                            // must be under 232. Tied smallest channels are both kept.
                            if (color_R_org < color_G_org && color_R_org < color_B_org && color_R_org < 246 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                            {
                                color_R = 0;
                            }
                            if (color_G_org < color_B_org && color_G_org < color_R_org && color_G_org < 245 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                            {
                                color_G = 0;
                            }
                            if (color_B_org < color_R_org && color_B_org < color_G_org && color_B_org < 247 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                            {
                                color_B = 0;
                            }
                            // Once one channel has been cleared, at most one more goes: the first
                            // cleared channel in R, G, B order decides, and of the other two the
                            // one with the smaller output is tested against its level + 16 −
                            // Param2 using its source value. With red cleared, green (245) is
                            // below blue (247), so green is the one tested.
                            if (color_R == 0)
                            {
                                if (color_G < color_B && color_G_org < 245 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_G = 0;
                                }
                                else if (color_B < color_G && color_B_org < 247 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_B = 0;
                                }
                            }
                            else if (color_G == 0)
                            {
                                if (color_R < color_B && color_R_org < 246 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_R = 0;
                                }
                                else if (color_B < color_R && color_B_org < 247 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_B = 0;
                                }
                            }
                            else if (color_B == 0)
                            {
                                if (color_R < color_G && color_R_org < 246 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_R = 0;
                                }
                                else if (color_G < color_R && color_G_org < 245 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_G = 0;
                                }
                            }
                        }

                        // Keeps each channel in 0..255, because Color.FromArgb throws for values
                        // outside that range; the clamps run before the exact-triple remaps that
                        // follow.
                        if (color_R < 0)
                        {
                            color_R = 0;
                        }
                        if (color_G < 0)
                        {
                            color_G = 0;
                        }
                        if (color_B < 0)
                        {
                            color_B = 0;
                        }

                        if (color_R > 255)
                        {
                            color_R = 255;
                        }
                        if (color_G > 255)
                        {
                            color_G = 255;
                        }
                        if (color_B > 255)
                        {
                            color_B = 255;
                        }

                        // Exact-triple remaps from the working levels to the written colours. No
                        // rule's output matches a later rule's input, so their order does not
                        // matter. Triples not listed, such as (246, 245, 247), (0, 0, 247) or
                        // (113, 0, 115), pass through unchanged.
                        if (color_R == 168 && color_G == 169 && color_B == 171)
	                    {
		                    color_R = 154;
		                    color_G = 155;
		                    color_B = 157;
	                    }
	                    if (color_R == 113 && color_G == 114 && color_B == 115) 
	                    {
		                    color_R = 110;
		                    color_G = 114;
		                    color_B = 118;
	                    }
                        if (color_R == 0 && color_G == 245 && color_B == 247)
                        {
                            color_R = 0;
                            color_G = 235;
                            color_B = 237;
                        }
                        if (color_R == 0 && color_G == 114 && color_B == 115)
                        {
                            color_R = 0;
                            color_G = 133;
                            color_B = 135;
                        }
                        if (color_R == 246 && color_G == 0 && color_B == 0)
                        {
                            color_R = 246;
                            color_G = 30;
                            color_B = 0;
                        }
                        if (color_R == 113 && color_G == 0 && color_B == 0)
                        {
                            color_R = 113;
                            color_G = 20;
                            color_B = 0;
                        }
                        if (color_R == 246 && color_G == 245 && color_B == 0)
                        {
                            color_R = 236;
                            color_G = 245;
                            color_B = 0;
                        }
                        if (color_R == 113 && color_G == 114 && color_B == 0)
                        {
                            color_R = 132;
                            color_G = 130;
                            color_B = 0;
                        }
                        // With Alpha_color_max_flag the pixel is written opaque; otherwise the
                        // source alpha read at the top is kept.
                        if (Glbl.Alpha_color_max_flag == true)
                        {
                            color_A = 255;
                        }

                        // With White_RGB255_flag, a source pixel at or above the white threshold
                        // becomes pure white regardless of the dither result. Red needs the
                        // threshold − 1, green the threshold − 2, and blue the threshold itself,
                        // so 250 accepts (249, 248, 250). Any remaining full high triple is also
                        // raised to 255.
                        if (Glbl.White_RGB255_flag == true)
                        {
                            if (color_R_org >= Glbl.White_Color_threshold - 1 && color_G_org >= Glbl.White_Color_threshold - 2 &&
                                color_B_org >= Glbl.White_Color_threshold)
                            {
                                color_R = 255;
                                color_G = 255;
                                color_B = 255;
                            }
                            if (color_R == 246 && color_G == 245 && color_B == 247)
                            {
                                color_R = 255;
                                color_G = 255;
                                color_B = 255;
                            }
                        }
                        // Writes into the result copy; this runs inside the per-row Invoke, so all
                        // reads and writes of the bitmap happen on the form's thread.
                        Fm1.bmp_pic_box2.SetPixel(i, j, Color.FromArgb(color_A, color_R, color_G, color_B)); //設定した色を座標(x,y)のドットにセットする
                    }
                }));
                // Progress is the finished-row fraction plus one: for a 201-row image, row 100
                // gives 100 / 200 × 100 + 1 = 51. The form is called only when the whole-number
                // value changes.
                percent = (int)((double)j / (Glbl.Image_Y_Height - 1) * 100.00 + 1.00);
                if (percent != percent_old)
                {
                    Fm1.progressTxt1_Update(percent);
                    Fm1.progressBar1_Update(percent);
                    percent_old = percent;
                }
            }

            // Post-processing runs in a fixed order: the full-size step (checkBox5), then the
            // optional resize, then ConvertResult_ImageCopy, and only then is the picture box
            // updated.
            if (Fm1.checkBox5.Checked)
            {
                PC8801.pc88_deform_image_full_size(Fm1);
            }
            if (Fm1.checkBox12.Checked)
            {
                // Here the resize also needs checkBox1 or checkBox4; the other two passes resize
                // on checkBox12 alone.
                if (Fm1.checkBox1.Checked || Fm1.checkBox4.Checked)
                {
                    Fm1.x2_ImageSizeChange(Fm1);
                }
            }
            Fm1.ConvertResult_ImageCopy(Fm1);
            try
            {
                // After a stop the source is shown instead of the partial result; if the Invoke
                // throws, the catch clears the second picture box on the form's thread.
                if (Glbl.Stop_flag != 2) { Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box2 }); }
                else { Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box1 }); }
            }
            catch { Fm1.Invoke(new MethodInvoker(delegate () { Fm1.pictureBox2.Image = null; })); }
            // Repeats the last percentage; after a stop this is the value from the last finished
            // row.
            Fm1.progressTxt1_Update(percent);
            Fm1.progressBar1_Update(percent);
        }

        /// <summary>
        /// Fixed-level dither whose matrix adapts to brightness. A tone curve steeper for darker
        /// channels and a small mid-tone adjustment come first. The brightest channel then picks
        /// one of five matrix families and a scaling formula, and the biased maximum from
        /// max_color_value picks a band whose factor turns the matrix value into one cut for all
        /// channels. Each band tries the high levels first and, when every channel fails, retries
        /// the saved values at a lower cut for the low levels. The finishing stage follows
        /// Painting1's, except that the white-noise step tests the saved color_tmp values.
        /// </summary>
        public void Painting3(int col, int pal, Form1 Fm1)
        {
            Color getcolor;
            int i = 0, j = 0;
            int pat_val = 0, pat_val_org = 0;
            int gray_mode = 0;
            int color_A = 0;
            int color_R = 0, color_G = 0, color_B = 0;
            int color_R_org = 0, color_G_org = 0, color_B_org = 0;
            int color_tmp_R = 0, color_tmp_G = 0, color_tmp_B = 0;
            // Biased maximum from max_color_value, taken before the 250/3 snapping; it selects the
            // band in the main cascade.
            int max_color_val = 0;
            int percent = 0, percent_old = 0;
            // Fixed at 2.64 here; it only enters the matrix scaling formulas below as fs_div × k.
            float fs_div = 2.64f;
            // Band limits for the biased maximum, from 222 down to 0; several bands also compare
            // the saved channel sum with three times a limit (624, 519, 180).
            int Threshold0 = 222;
            int Threshold1 = 208;
            int Threshold2 = 173;
            int Threshold3 = 60;
            int Threshold4 = 34;
            int Threshold5 = 4;
            int Threshold6 = 0;

            // As in Painting1, the result starts as a copy of the source and is shown before the
            // pixel loop begins.
            Fm1.bmp_pic_box2?.Dispose();
            Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1);

            object ThisTask = new object();
            Task.Factory.StartNew(() =>
            {
                lock (ThisTask)
                {
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box2 });
                }
            }).Wait();

            Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width; Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height;
            Thread.Sleep(400);

            if (Fm1.checkBox5.Checked)
            {
                PC8801.pc88_deform_image_half_size(Fm1);
                Thread.Sleep(100);
            }

            // As in Painting1, j is the row; each row's pixel work runs in one Invoke on the
            // form's thread, and stop requests are seen only between rows.
            for (j = 0; j < Glbl.Image_Y_Height; j++)
            {
                if (Glbl.Stop_flag == 2) { break; }
                Fm1.Invoke(new MethodInvoker(delegate ()
                {
                    for (i = 0; i < Glbl.Image_X_Width; i++)
                    {
                        try
                        {
                            // Reads the result copy, which still holds this pixel's value because
                            // every pixel is read before it is written and no neighbour is read; a
                            // failed read ends only this row.
                            lock (ThisTask)
                            {
                                getcolor = Fm1.bmp_pic_box2.GetPixel(i, j);
                                color_A = getcolor.A;
                                color_R = getcolor.R;
                                color_G = getcolor.G;
                                color_B = getcolor.B;
                            }
                        }
                        catch { break; }


                        // Pre-curve source values, kept for the white test at the end.
                        color_R_org = color_R;
                        color_G_org = color_G;
                        color_B_org = color_B;

                        if (Fm1.checkBox5.Checked)
                        {
                            // Tone curve with exponent 1 + (offset + 7.5) × (0.04 + 0.00022 × (255
                            // − c)), so darker channels get steeper curves. With offset 0 and c =
                            // 128: 0.04 + 127 × 0.00022 = 0.068, times 7.5 is 0.51, and 255 ×
                            // (128/255)^1.51 = 90. A channel of 255 stays 255.
                            color_R = (int)(255.00 * Math.Pow(color_R / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 7.50) * (0.04 + (255.00 - color_R) * 0.00022))));
                            color_G = (int)(255.00 * Math.Pow(color_G / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 7.50) * (0.04 + (255.00 - color_G) * 0.00022))));
                            color_B = (int)(255.00 * Math.Pow(color_B / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 7.50) * (0.04 + (255.00 - color_B) * 0.00022))));
                        }
                        else
                        {
                            color_R = (int)(255.00 * Math.Pow(color_R / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 7.50) * (0.04 + (255.00 - color_R) * 0.00022))));
                            color_G = (int)(255.00 * Math.Pow(color_G / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 7.50) * (0.04 + (255.00 - color_G) * 0.00022))));
                            color_B = (int)(255.00 * Math.Pow(color_B / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 7.50) * (0.04 + (255.00 - color_B) * 0.00022))));
                        }

                        // Mid-tone adjustment only when every channel is under 183: the first
                        // range whose lower limit all three channels exceed scales all of them,
                        // darkening above 140 (× 0.93) and 105 (× 0.98) and brightening below.
                        // (150, 150, 150) becomes 139 each, while (150, 30, 30) matches no range,
                        // including the last one that needs all channels at 35 or less, and stays
                        // unchanged.
                        if (color_R < 183 && color_G < 183 && color_B < 183)
                        {
                            if (color_R > 140 && color_G > 140 && color_B > 140)
                            {
                                color_R = (int)(color_R * 0.93);
                                color_G = (int)(color_G * 0.93);
                                color_B = (int)(color_B * 0.93);
                            }
                            else if (color_R > 105 && color_G > 105 && color_B > 105)
                            {
                                color_R = (int)(color_R * 0.98);
                                color_G = (int)(color_G * 0.98);
                                color_B = (int)(color_B * 0.98);
                            }
                            else if (color_R > 75 && color_G > 75 && color_B > 75)
                            {
                                color_R = (int)(color_R * 1.02);
                                color_G = (int)(color_G * 1.02);
                                color_B = (int)(color_B * 1.02);
                            }
                            else if (color_R > 59 && color_G > 59 && color_B > 59)
                            {
                                color_R = (int)(color_R * 1.04);
                                color_G = (int)(color_G * 1.04);
                                color_B = (int)(color_B * 1.04);
                            }
                            else if (color_R > 35 && color_G > 35 && color_B > 35)
                            {
                                color_R = (int)(color_R * 1.07);
                                color_G = (int)(color_G * 1.07);
                                color_B = (int)(color_B * 1.07);
                            }
                            else if (color_R <= 35 && color_G <= 35 && color_B <= 35)
                            {
                                color_R = (int)(color_R * 1.02);
                                color_G = (int)(color_G * 1.02);
                                color_B = (int)(color_B * 1.02);
                            }
                        }

                        if (Math.Abs(color_R - color_G) < 3 &&
                            Math.Abs(color_B - color_G) < 3 &&
                            Math.Abs(color_R - color_B) < 3)
                        {
                            gray_mode = 1111;
                        }
                        else
                        {
                            gray_mode = 0;
                        }

                        pat_val = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                        pat_val_org = pat_val;

                        // The brightest curved channel picks the matrix family and scaling: A and
                        // B for bright pixels, C for mid-tones, D and E for dark ones. Each
                        // formula is value + (−0.02 × value + fs_div × k) / d, a small shift. In
                        // the top band a matrix value of 8 gives 8 + (−0.16 + 12.14) / 2.2 = 13.4,
                        // stored as 13.
                        if (color_R > 246 || color_G > 246 || color_B > 246)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16B(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.6) / 2.2);
                        }
                        else if (color_R > 233 || color_G > 233 || color_B > 233)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16A(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.4) / 2.00);
                        }
                        else if (color_R > 224 || color_G > 224 || color_B > 224)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16A(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.20) / 2.00);
                        }
                        else if (color_R > 212 || color_G > 212 || color_B > 212)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16A(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            // This range also subtracts 0.6 before truncation, and the ranges
                            // above 122 and 110 subtract 1 and 3, which lowers their values by one
                            // step more often.
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.4) / 2.00 - 0.6);
                        }
                        else if (color_R > 197 || color_G > 197 || color_B > 197)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16A(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 3.3) / 2.00);
                        }
                        else if (color_R > 182 || color_G > 182 || color_B > 182)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16B(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.00) / 2.00);
                        }
                        else if (color_R > 164 || color_G > 164 || color_B > 164)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16B(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.00) / 2.30);
                        }
                        else if (color_R > 144 || color_G > 144 || color_B > 144)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16B(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.00) / 3.00);
                        }
                        else if (color_R > 122 || color_G > 122 || color_B > 122)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16C(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.40) / 4.00 - 1.00);
                        }
                        else if (color_R > 110 || color_G > 110 || color_B > 110)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16C(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 3.90) / 4.00 - 3.00);
                        }
                        else if (color_R > 77 || color_G > 77 || color_B > 77)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16C(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 4.30) / 4.00);
                        }
                        else if (color_R > 66 || color_G > 66 || color_B > 66)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16D(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 5.50) / 7.20);
                        }
                        else if (color_R > 35 || color_G > 35 || color_B > 35)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16D(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 2.90) / 3.70);
                        }
                        else if (color_R > 15 || color_G > 15 || color_B > 15)
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16E(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 1.60) / 5.00);
                        }
                        else
                        {
                            pat_val = Glbl.Pat_Dither_Matrix_16E(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                            pat_val = (int)(pat_val + (pat_val - pat_val * 1.02 + fs_div * 1.60) / 5.00);
                        }

                        //処理 ---------

                        max_color_val = max_color_value(color_R, color_G, color_B);

                        // pat_val_org now keeps the scaled matrix value for the second-pass cuts
                        // and the minimum checks in the bands, while pat_val itself is multiplied
                        // by each band's factor.
                        pat_val_org = pat_val;

                        // Same snapping as Painting1, but after the biased maximum was taken, so a
                        // channel of 251 enters the band choice at its own value and only the
                        // per-channel tests see 255.
                        if (color_R >= 250)
                        {
                            color_R = 255;
                        }
                        if (color_G >= 250)
                        {
                            color_G = 255;
                        }
                        if (color_B >= 250)
                        {
                            color_B = 255;
                        }
                        if (color_R <= 3)
                        {
                            color_R = 0;
                        }
                        if (color_G <= 3)
                        {
                            color_G = 0;
                        }
                        if (color_B <= 3)
                        {
                            color_B = 0;
                        }

                        if (gray_mode != 1)
                        {
                            // Bands by biased maximum. Each first pass multiplies the scaled
                            // matrix value by a band factor to get one cut for all channels: with
                            // pat_val 13 in this top band, 13 × 11.7 = 152, so channels of 152 or
                            // more take the high level.
                            if (max_color_val >= Threshold0) // 222
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;
                                pat_val = (int)(pat_val * 11.7);
                                if (color_R >= pat_val)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold1 * 3 < 50)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    pat_val = pat_val_org;
                                    pat_val = pat_val * 6;
                                    if (color_R >= pat_val)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }




                            }
                            else if (max_color_val >= Threshold1)  // 208
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;
                                // Band 208 to 221: cut pat_val × 10.8, and the high level also
                                // needs pat_val_org above 6. Worked case: (215, 210, 200) has
                                // biased maximum 213. With pat_val 20 the cut is 216, every
                                // channel fails, and the saved sum 625 exceeds 624, so the pixel
                                // becomes middle gray. With a lower sum, the second pass would
                                // retry at 20 × 6 = 120 for the low level.
                                pat_val = (int)(pat_val * 10.8);
                                if (color_R >= pat_val && pat_val_org > 6)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val && pat_val_org > 6)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val && pat_val_org > 6)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold1 * 3 > 0)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    pat_val = pat_val_org;
                                    pat_val = (int)(pat_val * 6.0);

                                    if (color_R >= pat_val)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }

                            }
                            else if (max_color_val >= Threshold2) // 173
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;
                                // Band 173 to 207: cut pat_val × 11.4 with pat_val_org above 6. An
                                // all-zero result becomes gray only when the saved sum exceeds 569
                                // (519 + 50); otherwise the second pass uses pat_val × 5.2 for the
                                // low level.
                                pat_val = (int)(pat_val * 11.4);
                                if (color_R * 1.00 >= pat_val && pat_val_org > 6)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G * 1.00 >= pat_val && pat_val_org > 6)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B * 1.00 >= pat_val && pat_val_org > 6)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }

                                if (color_R == 0 && color_G == 0 && color_B == 0 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold2 * 3 > 50)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    pat_val = pat_val_org;
                                    pat_val = (int)(pat_val * 5.20);
                                    if (color_R >= pat_val)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }


                            }
                            else if (max_color_val >= Threshold3)  // 60
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;
                                // Band 60 to 172: cut pat_val × 11.2. The two gray tests run in
                                // sequence on the same sum, so a full high triple whose saved sum
                                // is under 200 drops to gray and then straight to the low level.
                                // An all-zero result is retried at pat_val_org × 5.5, and if still
                                // zero with a sum above 322 (180 + 142) it becomes gray.
                                pat_val = (int)(pat_val * 11.2);
                                if (color_R >= pat_val && pat_val_org > 5)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val && pat_val_org > 5)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val && pat_val_org > 5)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }

                                if (color_R == 246 && color_G == 245 && color_B == 247 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold3 * 3 < 20)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }
                                if (color_R == 168 && color_G == 169 && color_B == 171 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold3 * 3 < 20)
                                {
                                    color_R = 113;
                                    color_G = 114;
                                    color_B = 115;
                                }
                                if (color_R == 0 && color_G == 0 && color_B == 0 && pat_val_org > 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    pat_val = (int)(pat_val_org * 5.50);
                                    if (color_R >= pat_val)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }

                                if (color_R == 0 && color_G == 0 && color_B == 0 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold3 * 3 > 142)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }

                            }

                            else if (max_color_val >= Threshold4) // 34
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;
                                // Band 34 to 59: cut pat_val × 10.3 with pat_val_org above 4; an
                                // all-zero result is retried at pat_val_org × 5.2 for the low
                                // level.
                                pat_val = (int)(pat_val * 10.3);
                                if (color_R >= pat_val && pat_val_org > 4)
                                {
                                    color_R = 246;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val && pat_val_org > 4)
                                {
                                    color_G = 245;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val && pat_val_org > 4)
                                {
                                    color_B = 247;
                                }
                                else
                                {
                                    color_B = 0;
                                }

                                if (color_R == 113 && color_G == 114 && color_B == 115 && color_tmp_R + color_tmp_G + color_tmp_B - Threshold4 * 3 > 220 && 
                                    pat_val / 7 > fs_div * 4.00f - 2.00f)
                                {
                                    color_R = 168;
                                    color_G = 169;
                                    color_B = 171;
                                }

                                if (color_R == 0 && color_G == 0 && color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    pat_val = (int)(pat_val_org * 5.2);
                                    if (color_R >= pat_val)
                                    {
                                        color_R = 113;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val)
                                    {
                                        color_G = 114;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val)
                                    {
                                        color_B = 115;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }


                            }
                            else if (max_color_val >= Threshold5) // 4
                            {
                                color_tmp_R = color_R;
                                color_tmp_G = color_G;
                                color_tmp_B = color_B;
                                // Band 4 to 33: only the low level is possible, at pat_val × 6,
                                // and channels below that cut end at 0.
                                pat_val = (int)(pat_val * 6.00);
                                if (color_R >= pat_val)
                                {
                                    color_R = 113;
                                }
                                else
                                {
                                    color_R = 0;
                                }
                                if (color_G >= pat_val)
                                {
                                    color_G = 114;
                                }
                                else
                                {
                                    color_G = 0;
                                }
                                if (color_B >= pat_val)
                                {
                                    color_B = 115;
                                }
                                else
                                {
                                    color_B = 0;
                                }

                                if (color_R == 0 && color_G == 0 && color_B == 0)
                                {
                                    color_R = color_tmp_R;
                                    color_G = color_tmp_G;
                                    color_B = color_tmp_B;
                                    pat_val = (int)(pat_val_org * 5.0);
                                    if (color_R >= pat_val)
                                    {
                                        color_R = 0;
                                    }
                                    else
                                    {
                                        color_R = 0;
                                    }
                                    if (color_G >= pat_val)
                                    {
                                        color_G = 0;
                                    }
                                    else
                                    {
                                        color_G = 0;
                                    }
                                    if (color_B >= pat_val)
                                    {
                                        color_B = 0;
                                    }
                                    else
                                    {
                                        color_B = 0;
                                    }
                                }
                            }

                            else if (max_color_val >= Threshold6)
                            {
                                color_R = 0;
                                color_G = 0;
                                color_B = 0;
                            }
                            else
                            {
                                color_R = 0;
                                color_G = 0;
                                color_B = 0;
                            }
                        }



                        //最後の補正処理 ---------

                        pat_val_org = Glbl.Pat_Dither_Matrix(i % Glbl.Pat_Dither_Width, j % Glbl.Pat_Dither_Height);
                        // Same rotated matrix index as in Painting1, compared with the area
                        // threshold below.
                        pat_val_org = pat_val_org + 4;
                        if (pat_val_org >= 16)
                        {
                            pat_val_org = pat_val_org - 16;
                        }

                        if (Fm1.checkBox7.Checked && color_R >= 246 && color_G >= 245 && color_B >= 247 && 
                            pat_val_org > Glbl.Dither_White_Nize_4x4area_Threshold)
                        {
                            // Unlike Painting1, the smallest-channel tests use the color_tmp
                            // values. Every band that can run saves them first, so they hold this
                            // pixel's channels after the curve, the mid-tone adjustment and the
                            // snapping, not the raw source values.
                            if (color_tmp_R < color_tmp_G && color_tmp_R < color_tmp_B && color_tmp_R < 246 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                            {
                                color_R = 0;
                            }
                            if (color_tmp_G < color_tmp_B && color_tmp_G < color_tmp_R && color_tmp_G < 245 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                            {
                                color_G = 0;
                            }
                            if (color_tmp_B < color_tmp_R && color_tmp_B < color_tmp_G && color_tmp_B < 247 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                            {
                                color_B = 0;
                            }
                            if (color_R == 0)
                            {
                                if (color_G < color_B && color_tmp_G < 245 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_G = 0;
                                }
                                else if (color_B < color_G && color_tmp_B < 247 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_B = 0;
                                }
                            }
                            else if (color_G == 0)
                            {
                                if (color_R < color_B && color_tmp_R < 246 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_R = 0;
                                }
                                else if (color_B < color_R && color_tmp_B < 247 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_B = 0;
                                }
                            }
                            else if (color_B == 0)
                            {
                                if (color_R < color_G && color_tmp_R < 246 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_R = 0;
                                }
                                else if (color_G < color_R && color_tmp_G < 245 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                                {
                                    color_G = 0;
                                }
                            }
                        }

                        // Keeps each channel in 0..255, because Color.FromArgb throws for values
                        // outside that range.
                        if (color_R < 0)
                        {
                            color_R = 0;
                        }
                        if (color_G < 0)
                        {
                            color_G = 0;
                        }
                        if (color_B < 0)
                        {
                            color_B = 0;
                        }

                        if (color_R > 255)
                        {
                            color_R = 255;
                        }
                        if (color_G > 255)
                        {
                            color_G = 255;
                        }
                        if (color_B > 255)
                        {
                            color_B = 255;
                        }

                        // Same exact-triple remap table as Painting1; unlisted triples, including
                        // the full high triple, are written as they are unless the white flag
                        // below applies.
                        if (color_R == 168 && color_G == 169 && color_B == 171)
                        {
                            color_R = 154;
                            color_G = 155;
                            color_B = 157;
                        }
                        if (color_R == 113 && color_G == 114 && color_B == 115)
                        {
                            color_R = 110;
                            color_G = 114;
                            color_B = 118;
                        }
                        if (color_R == 0 && color_G == 245 && color_B == 247)
                        {
                            color_R = 0;
                            color_G = 235;
                            color_B = 237;
                        }
                        if (color_R == 0 && color_G == 114 && color_B == 115)
                        {
                            color_R = 0;
                            color_G = 133;
                            color_B = 135;
                        }
                        if (color_R == 246 && color_G == 0 && color_B == 0)
                        {
                            color_R = 246;
                            color_G = 30;
                            color_B = 0;
                        }
                        if (color_R == 113 && color_G == 0 && color_B == 0)
                        {
                            color_R = 113;
                            color_G = 20;
                            color_B = 0;
                        }
                        if (color_R == 246 && color_G == 245 && color_B == 0)
                        {
                            color_R = 236;
                            color_G = 245;
                            color_B = 0;
                        }
                        if (color_R == 113 && color_G == 114 && color_B == 0)
                        {
                            color_R = 132;
                            color_G = 130;
                            color_B = 0;
                        }

                        // With Alpha_color_max_flag the pixel is written opaque; otherwise the
                        // source alpha is kept.
                        if (Glbl.Alpha_color_max_flag == true)
                        {
                            color_A = 255;
                        }
                        // The white test reads the source values captured before the tone curve,
                        // so a pixel's original whiteness wins over its dither result.
                        if (Glbl.White_RGB255_flag == true)
                        {
                            if (color_R_org >= Glbl.White_Color_threshold - 1 && color_G_org >= Glbl.White_Color_threshold - 2 &&
                                color_B_org >= Glbl.White_Color_threshold)
                            {
                                color_R = 255;
                                color_G = 255;
                                color_B = 255;
                            }
                            if (color_R == 246 && color_G == 245 && color_B == 247)
                            {
                                color_R = 255;
                                color_G = 255;
                                color_B = 255;
                            }
                        }
                        Fm1.bmp_pic_box2.SetPixel(i, j, Color.FromArgb(color_A, color_R, color_G, color_B)); //設定した色を座標(x,y)のドットにセットする
                    }
                }));
                // Same progress formula as Painting1, computed on the calling thread after each
                // row's Invoke returns.
                percent = (int)((double)j / (Glbl.Image_Y_Height - 1) * 100.00 + 1.00);

                if (percent != percent_old)
                {
                    Fm1.progressTxt1_Update(percent);
                    Fm1.progressBar1_Update(percent);

                    percent_old = percent;
                }
            }
            if (Fm1.checkBox5.Checked)
            {
                PC8801.pc88_deform_image_full_size(Fm1);
            }
            // Unlike Painting1, the resize here depends on checkBox12 alone.
            if (Fm1.checkBox12.Checked)
            {
                Fm1.x2_ImageSizeChange(Fm1);
            }

            Fm1.ConvertResult_ImageCopy(Fm1);

            try
            {
                if (Glbl.Stop_flag != 2)
                {
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box2 });
                }
                else { Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box1 }); }
            }
            catch { Fm1.Invoke(new MethodInvoker(delegate () { Fm1.pictureBox2.Image = null; })); }
            Fm1.progressTxt1_Update(percent);
            Fm1.progressBar1_Update(percent);
        }

        /// <summary>
        /// Quantizes each channel against a band table chosen by color_mode. A per-mode gamma curve
        /// comes first, then a matrix value v scaled by brightness and mode. A walk through the
        /// table follows, in which each channel latches to the top of the first band whose
        /// v-dependent cut it reaches. Mode 0 also reads the left and right neighbours to choose
        /// between two matrix types per pixel in hybrid mode, and injects sparse dots for very dark
        /// channels. Unlike the other passes, i is the row and j the column, pixels are read
        /// without Invoke, and results are written through Fm1.FmSetPixelColor.
        /// </summary>
        public void Painting2(int col, int pal, Form1 Fm1)
        {
            int percent = 0, percent_old = 0;
            // m, n and p are latch flags for red, green and blue in the band walk; hybrid_type is
            // the mode-0 matrix type chosen for this pixel.
            int i = 0, j = 0, hybrid_type = 0, m = 0, n = 0, p = 0;
            // hybrid_type_prev carries the 8-colour type decision from the previous pixel along a
            // row, so the choice near the hybrid threshold has hysteresis. It is reset to 1 at each
            // row start.
            int hybrid_type_prev = 1, v = 0, pat_val_org = 0, color_mode = 0;
            // A zero-terminated list read as overlapping pairs: entry k is a band top and entry k
            // + 1 its bottom, so consecutive bands share a boundary.
            int[] color_table;
            int color_table_index = 0;
            int color_table_max = 255, color_table_min = 0;
            // Sum limit, compared with the three pre-latch channels when radioButton7 is on, that
            // decides whether a fully latched pixel is pushed to black or to the next band.
            int color_table_threshold = 0;
            // Mean of the three channels, used to widen their spread in modes 3 and up.
            int mean_val = 0;
            // Set per mode below; it is negative in every numbered mode, so the fs_div × k terms
            // in the v formulas pull v down.
            float fs_div = 0.40f;

            // Biased maxima (max_color_value) of this pixel, its right neighbour (tp1) and its
            // left neighbour (tp2); the neighbours only differ from the pixel itself in mode 0.
            int depth_org = 0, depth_tp1 = 0, depth_tp2 = 0;
            Color getcolor;
            int A_val = 0;
            int R_val = 0, G_val = 0, B_val = 0;
            int R_org = 0, G_org = 0, B_org = 0;

            int Rtp1 = 0, Gtp1 = 0, Btp1 = 0;
            int Rtp2 = 0, Gtp2 = 0, Btp2 = 0;
            // Rdp, Gdp and Bdp first hold the curved channels that pick v's band and the dark-dot
            // rules. They are then reset to the values after those tweaks, which the radioButton7
            // test sums and restores.
            int Rdp = 0, Gdp = 0, Bdp = 0;

            Fm1.bmp_pic_box2?.Dispose();
            Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1);

            object ThisTask = new object();
            Task.Factory.StartNew(() =>
            {
                lock (ThisTask)
                {
                    // Disposes the copy made just above and makes another before showing it, so
                    // the bitmap shown and processed is this second copy.
                    Fm1.bmp_pic_box2.Dispose();
                    Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1);
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box2 });
                }
            }).Wait();

            // The image size is fixed here, before the half-size step; if the bitmap is smaller
            // afterwards, GetPixel throws and the catch returns from the method.
            Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width; Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height;

            // The combo index selects the palette size and the matching fs_div. The same color_mode
            // later selects the gamma curve, the matrix family and the threshold slope, so all of
            // these must stay aligned with this mapping.
            color_mode = Glbl.ComboBox2_Parameter;
            switch (color_mode)
            {
                // Mode 0 is the only mode that reads neighbours, has two gamma curves and uses the
                // hybrid matrix choice; its fs_div also depends on checkBox5.
                case 0: //8
                    if (Fm1.checkBox5.Checked)
                    {
                        fs_div = -1.20f;
                    }
                    else
                    {
                        fs_div = -1.30f;
                    }
                    color_table = Glbl.Dither_PT_Color_Segment_Get(8); //8色カラーモード
                    break;
                case 1: //16
                    fs_div = -1.20f;
                    color_table = Glbl.Dither_PT_Color_Segment_Get(16); //16色カラーモード
                    break;
                // Mode 2 shares the 16-series matrices and the modes 0 to 2 latch rule with modes
                // 0 and 1, but has its own curve and a larger offset (+9) in the black-test limit.
                case 2: //27 n8
                    if (Fm1.checkBox5.Checked)
                    {
                        fs_div = -3.90f;
                    }
                    else
                    {
                        fs_div = -3.80f;
                    }
                    color_table = Glbl.Dither_PT_Color_Segment_Get(27); //27色カラーモード
                    break;
                // Mode 3, and mode 4 below, share the 64-series matrices and the modes-3-and-up
                // latch rule, including the spread widening.
                case 3: //64
                    fs_div = -2.70f;
                    color_table = Glbl.Dither_PT_Color_Segment_Get(64); //64色カラーモード
                    break;
                case 4: //125 n27
                    if (Fm1.checkBox5.Checked)
                    {
                        fs_div = -2.80f;
                    }
                    else
                    {
                        fs_div = -3.60f;
                    }
                    color_table = Glbl.Dither_PT_Color_Segment_Get(125); //125色カラーモード
                    break;
                // Modes 5 to 7 share the 512A matrix, or PC88_NonIN_tp1_8A under checkBox5; mode 5
                // has its own scaling branch, and modes 6 and 7 share another.
                case 5: //216
                    fs_div = -2.40f;
                    color_table = Glbl.Dither_PT_Color_Segment_Get(216); //216色カラーモード
                    break;
                case 6: //343
                    fs_div = -2.30f;
                    color_table = Glbl.Dither_PT_Color_Segment_Get(343); //343色カラーモード
                    break;
                case 7://512
                    fs_div = -2.60f;
                    color_table = Glbl.Dither_PT_Color_Segment_Get(512); //512色カラーモード
                    break;
                // Any other value uses the 16 table with fs_div 0. Later, a negative value takes
                // the mode-0 v branch and the modes 0 to 2 latch rule, while values of 8 and up
                // take the modes-6-and-up v branch and the modes-3-and-up latch rule.
                default:
                    fs_div = 0.00f;
                    color_table = Glbl.Dither_PT_Color_Segment_Get(16); //16色カラーモード
                    break;
            }

            Thread.Sleep(400);

            if (Fm1.checkBox5.Checked)
            {
                PC8801.pc88_deform_image_half_size(Fm1);
                Thread.Sleep(100);
            }

            // Here i walks rows (y) and j columns (x), the reverse of the other passes; every
            // matrix lookup uses (j % width, i % height) to match.
            for (i = 0; i < Glbl.Image_Y_Height; i++)
            {
                hybrid_type_prev = 1;

                // A stop is seen at each row start. The pixel work is not wrapped in Invoke, so
                // the bitmap reads happen on the calling thread.
                if (Glbl.Stop_flag == 2) { break; }

                for (j = 0; j < Glbl.Image_X_Width; j++)
                {
                    // A failed read returns from the method at once, so the post-processing, the
                    // final display and the last progress update do not run for this call.
                    try
                    {
                        getcolor = Fm1.bmp_pic_box2.GetPixel(j, i);
                        A_val = getcolor.A;
                        R_val = getcolor.R;
                        G_val = getcolor.G;
                        B_val = getcolor.B;
                    }
                    catch { return; }

                    try
                    {
                        // Right neighbour, read in mode 0 only; at the last column, and in every
                        // other mode, the pixel's own colour is used, so depth_tp1 then equals the
                        // pixel's own depth.
                        if (j < Glbl.Image_X_Width - 1 && color_mode == 0)
                        {
                            getcolor = Fm1.bmp_pic_box2.GetPixel(j + 1, i);
                            Rtp1 = getcolor.R;
                            Gtp1 = getcolor.G;
                            Btp1 = getcolor.B;
                        }
                        else
                        {
                            getcolor = Fm1.bmp_pic_box2.GetPixel(j, i);
                            Rtp1 = getcolor.R;
                            Gtp1 = getcolor.G;
                            Btp1 = getcolor.B;
                        }
                    }
                    catch { return; }

                    try
                    {
                        // Left neighbour, with the same rule at the first column.
                        if (j > 0 && color_mode == 0)
                        {
                            getcolor = Fm1.bmp_pic_box2.GetPixel(j - 1, i);
                            Rtp2 = getcolor.R;
                            Gtp2 = getcolor.G;
                            Btp2 = getcolor.B;
                        }
                        else
                        {
                            getcolor = Fm1.bmp_pic_box2.GetPixel(j, i);
                            Rtp2 = getcolor.R;
                            Gtp2 = getcolor.G;
                            Btp2 = getcolor.B;
                        }
                    }
                    catch { return; }

                    // Measured before gamma, to choose the curve in hybrid mode. It is measured
                    // again after gamma for the hybrid_type decision.
                    depth_org = max_color_value(R_val, G_val, B_val);
                    if (color_mode == 0)
                    {
                        depth_tp1 = max_color_value(Rtp1, Gtp1, Btp1);
                        depth_tp2 = max_color_value(Rtp2, Gtp2, Btp2);
                    }

                    // Pre-gamma source channels, used only by the white-noise step near the end.
                    R_org = R_val;
                    G_org = G_val;
                    B_org = B_val;

                    switch (color_mode)
                    {
                        case 0:
                            if (Fm1.checkBox5.Checked)
                            {
                                // Mode 0 with checkBox5: the first curve is used when radioButton6
                                // is on, or when radioButton9 is on and the pre-gamma depth is at
                                // or below the hybrid threshold. It maps c to 245 × (c / 244)^e
                                // with e = 1.41 + 0.41 × offset; at offset 0, 200 becomes 185.
                                // Inputs above 244 come out above 245 (255 gives 260), and the
                                // final clamp limits them.
                                if (Fm1.radioButton6.Checked || (Fm1.radioButton9.Checked && Glbl.Dither_8Color_Hybrid_mode_Threshold >= depth_org))
                                {
                                    if (Glbl.PC88_Interlaces_Mode_Flag)
                                    {
                                        R_val = (int)(245.00 * Math.Pow(R_val / 244.00, 0.71 + ((Glbl.Gamma_Pluse_or_Minus + 1.00) * 0.41) + 0.29));
                                        G_val = (int)(245.00 * Math.Pow(G_val / 244.00, 0.71 + ((Glbl.Gamma_Pluse_or_Minus + 1.00) * 0.41) + 0.29));
                                        B_val = (int)(245.00 * Math.Pow(B_val / 244.00, 0.71 + ((Glbl.Gamma_Pluse_or_Minus + 1.00) * 0.41) + 0.29));
                                    }
                                    else
                                    {
                                        R_val = (int)(245.00 * Math.Pow(R_val / 244.00, 0.71 + ((Glbl.Gamma_Pluse_or_Minus + 1.00) * 0.41) + 0.29));
                                        G_val = (int)(245.00 * Math.Pow(G_val / 244.00, 0.71 + ((Glbl.Gamma_Pluse_or_Minus + 1.00) * 0.41) + 0.29));
                                        B_val = (int)(245.00 * Math.Pow(B_val / 244.00, 0.71 + ((Glbl.Gamma_Pluse_or_Minus + 1.00) * 0.41) + 0.29));
                                    }
                                }
                                else
                                {
                                    if (Glbl.PC88_Interlaces_Mode_Flag)
                                    {
                                        // Second curve: 243 × (c / 253)^e with e = 0.85 + 0.43 ×
                                        // (offset + 2.3), which is 1.839 at offset 0, so 200
                                        // becomes 157. When PC88_Interlaces_Mode_Flag is off the
                                        // curve uses 242 and 252 instead.
                                        R_val = (int)(243.00 * Math.Pow(R_val / 253.00, 0.68 + ((Glbl.Gamma_Pluse_or_Minus + 2.30) * 0.43) + 0.17));
                                        G_val = (int)(243.00 * Math.Pow(G_val / 253.00, 0.68 + ((Glbl.Gamma_Pluse_or_Minus + 2.30) * 0.43) + 0.17));
                                        B_val = (int)(243.00 * Math.Pow(B_val / 253.00, 0.68 + ((Glbl.Gamma_Pluse_or_Minus + 2.30) * 0.43) + 0.17));
                                    }
                                    else
                                    {
                                        R_val = (int)(242.00 * Math.Pow(R_val / 252.00, 0.68 + ((Glbl.Gamma_Pluse_or_Minus + 2.30) * 0.43) + 0.17));
                                        G_val = (int)(242.00 * Math.Pow(G_val / 252.00, 0.68 + ((Glbl.Gamma_Pluse_or_Minus + 2.30) * 0.43) + 0.17));
                                        B_val = (int)(242.00 * Math.Pow(B_val / 252.00, 0.68 + ((Glbl.Gamma_Pluse_or_Minus + 2.30) * 0.43) + 0.17));
                                    }
                                }
                            }
                            else
                            {
                                if (Fm1.radioButton6.Checked || (Fm1.radioButton9.Checked && Glbl.Dither_8Color_Hybrid_mode_Threshold >= depth_org))
                                {
                                    // Without checkBox5 the curve is 255 × (c / 255)^(1 + 0.62 ×
                                    // (offset + 1.41)); at offset 0 the exponent is 1.874 and 200
                                    // becomes 161.
                                    R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.39 + 1.02) * 0.62)));
                                    G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.39 + 1.02) * 0.62)));
                                    B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.39 + 1.02) * 0.62)));
                                }
                                else
                                {
                                    R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.39 + 1.02) * 0.62)));
                                    G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.39 + 1.02) * 0.62)));
                                    B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.39 + 1.02) * 0.62)));
                                }
                            }
                            break;
                        case 1:
                            // Mode 1: exponent 1 + 0.2 × (offset + 0.3), so an offset of 0 already
                            // darkens slightly, with exponent 1.06.
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.30) * 0.20)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.30) * 0.20)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 0.30) * 0.20)));
                            break; //16
                        case 2:
                            if (Fm1.checkBox5.Checked)
                            {
                                // Mode 2: 235 × (c / 245)^e with e = 1 + (offset + 2) × (0.14 +
                                // 0.00091 × (195 − c)). The slope falls from 0.317 at c = 0 to
                                // 0.085 at 255, so dark channels are curved hardest. At offset 0
                                // and c = 100 the slope is 0.226, e = 1.453, and the result is 63.
                                // Without checkBox5 the offset term is + 2.1.
                                R_val = (int)(235.00 * Math.Pow(R_val / 245.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 2d) * (0.14 + ((195 - R_val) * 0.00091)))));
                                G_val = (int)(235.00 * Math.Pow(G_val / 245.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 2d) * (0.14 + ((195 - G_val) * 0.00091)))));
                                B_val = (int)(235.00 * Math.Pow(B_val / 245.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 2d) * (0.14 + ((195 - B_val) * 0.00091)))));
                            }
                            else
                            {
                                R_val = (int)(235.00 * Math.Pow(R_val / 245.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 2.10) * (0.14 + ((195 - R_val) * 0.00091)))));
                                G_val = (int)(235.00 * Math.Pow(G_val / 245.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 2.10) * (0.14 + ((195 - G_val) * 0.00091)))));
                                B_val = (int)(235.00 * Math.Pow(B_val / 245.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus + 2.10) * (0.14 + ((195 - B_val) * 0.00091)))));
                            }
                            break;//27
                        case 3:
                            // Mode 3: exponent 1 + 0.14 × (offset − 0.7), which is 0.902 at offset
                            // 0 and lifts mid-tones: 128 becomes 136.
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus - 0.7) * 0.14)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus - 0.7) * 0.14)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + ((Glbl.Gamma_Pluse_or_Minus - 0.7) * 0.14)));
                            break; //64
                        case 4:
                            // Modes 4 to 7 and any other value use the same curve as Painting1, 1
                            // + 0.2 × offset.
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            break; //125
                        case 5:
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            break;
                        case 6:
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            break;
                        case 7:
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            break;
                        default:
                            R_val = (int)(255.00 * Math.Pow(R_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            G_val = (int)(255.00 * Math.Pow(G_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            B_val = (int)(255.00 * Math.Pow(B_val / 255.00, 1.00 + (Glbl.Gamma_Pluse_or_Minus * 0.20)));
                            break;
                    }
                    // Rdp to Bdp keep the curved channels; the v band choices and the mode-0
                    // dark-dot rules below test these copies while R_val to B_val may be changed.
                    Rdp = R_val;
                    Gdp = G_val;
                    Bdp = B_val;

                    depth_org = max_color_value(R_val, G_val, B_val);
                    if (color_mode == 0)
                    {
                        depth_tp1 = max_color_value(Rtp1, Gtp1, Btp1);
                        depth_tp2 = max_color_value(Rtp2, Gtp2, Btp2);
                    }

                    // color_mode only takes 0..7 from the combo mapping above, so the 999, 777, 444
                    // and 555 blocks do not run.
                    if (color_mode == 999)
                    {
                        if (R_val > G_val + 4 && R_val > B_val + 4)
                        {
                            R_val = (int)(R_val * 1.01);
                            G_val = (int)(G_val * 1.02);
                            B_val = (int)(B_val * 1.01);
                        }
                        else if (G_val > R_val + 4 && G_val > B_val + 4)
                        {
                            R_val = (int)(R_val * 1.01);
                            G_val = (int)(G_val * 1.04);
                            B_val = (int)(B_val * 1.03);
                        }
                        else if (B_val > R_val + 4 && B_val > G_val + 4)
                        {
                            R_val = (int)(R_val * 0.99);
                            G_val = (int)(G_val * 1.04);
                            B_val = (int)(B_val * 1.03);
                        }
                        else if (R_val > G_val + 4 && B_val < G_val + 4 && Math.Abs(R_val - B_val) <= 4)
                        {
                            R_val = (int)(R_val * 1.01);
                        }
                        else if (R_val < B_val + 4 && G_val > B_val + 4 && Math.Abs(R_val - G_val) <= 4)
                        {
                            G_val = (int)(G_val * 1.01);
                        }
                        else if (G_val > R_val + 4 && B_val < R_val + 4 && Math.Abs(G_val - B_val) <= 4)
                        {
                            B_val = (int)(B_val * 1.01);
                        }
                        else if (Math.Abs(R_val - G_val) <= 2 && Math.Abs(R_val - B_val) <= 2 && Math.Abs(G_val - B_val) <= 2 &&
                            Math.Abs(140 - B_val) <= 110 && color_mode <= 3)
                        {
                            R_val = (int)(R_val * 1.00 - 2.00);
                        }
                        else
                        {
                            R_val = (int)(R_val * 1.03);
                            G_val = (int)(G_val * 1.03);
                            B_val = (int)(B_val * 1.03);
                        }
                    }
                    else if (color_mode == 777)
                    {
                        if (R_val > G_val + 7 && R_val > B_val + 7)
                        {
                            R_val = (int)(R_val * 1.11);
                            G_val = (int)(G_val * 1.03);
                            B_val = (int)(B_val * 1.03);
                        }
                        else if (G_val > R_val + 7 && G_val > B_val + 7)
                        {
                            R_val = (int)(R_val * 1.03);
                            G_val = (int)(G_val * 1.11);
                            B_val = (int)(B_val * 1.03);
                        }
                        else if (B_val > R_val + 7 && B_val > G_val + 7)
                        {
                            R_val = (int)(R_val * 1.03);
                            G_val = (int)(G_val * 1.03);
                            B_val = (int)(B_val * 1.11);
                        }
                        else if (R_val > G_val + 7 && B_val < G_val + 7 && Math.Abs(R_val - B_val) <= 4)
                        {
                            R_val = (int)(R_val * 1.11);
                            G_val = (int)(G_val * 1.03);
                            B_val = (int)(B_val * 1.11);
                        }
                        else if (R_val < B_val + 7 && G_val > B_val + 7 && Math.Abs(R_val - G_val) <= 4)
                        {
                            R_val = (int)(R_val * 1.11);
                            G_val = (int)(G_val * 1.11);
                            B_val = (int)(B_val * 1.03);
                        }
                        else if (G_val > R_val + 7 && B_val < R_val + 7 && Math.Abs(G_val - B_val) <= 4)
                        {
                            R_val = (int)(R_val * 1.03);
                            G_val = (int)(G_val * 1.11);
                            B_val = (int)(B_val * 1.11);
                        }
                        else if (Math.Abs(R_val - G_val) <= 4 && Math.Abs(R_val - B_val) <= 14 && Math.Abs(G_val - B_val) <= 14)
                        {
                            R_val = (int)(R_val * 1.33);
                            G_val = (int)(G_val * 1.33);
                            B_val = (int)(B_val * 1.33);
                        }
                    }

                    if (color_mode == 444)//9外し
                    {
                        if (R_val > 20 && R_val < 120)
                        {
                            R_val = R_val + (int)((165.00 - (R_val - 20.00)) * 0.14);
                        }
                        if (G_val > 20 && G_val < 120)
                        {
                            G_val = G_val + (int)((165.00 - (G_val - 20.00)) * 0.14);
                        }
                        if (B_val > 20 && B_val < 120)
                        {
                            B_val = B_val + (int)((165.00 - (B_val - 20.00)) * 0.14);
                        }
                        if (R_val > 70)
                        {
                            R_val = R_val + 15;
                        }
                        if (G_val > 70)
                        {
                            G_val = G_val + 15;
                        }
                        if (B_val > 70)
                        {
                            B_val = B_val + 15;
                        }
                    }
                    if (color_mode == 555 && Fm1.checkBox5.Checked == false)//27 n8
                    {

                        if (R_val > 30)
                        {
                            R_val = R_val + (int)((225.00 - (R_val - 30.00)) * 0.24);
                        }
                        if (G_val > 30)
                        {
                            G_val = G_val + (int)((225.00 - (G_val - 30.00)) * 0.24);
                        }
                        if (B_val > 30)
                        {
                            B_val = B_val + (int)((225.00 - (B_val - 30.00)) * 0.24);
                        }
                        if (R_val > 100)
                        {
                            R_val = R_val + 20;
                        }
                        if (G_val > 100)
                        {
                            G_val = G_val + 20;
                        }
                        if (B_val > 100)
                        {
                            B_val = B_val + 20;
                        }
                    }

                    if (color_mode == 777)//4000みたいなやつ
                    {
                        R_val = (int)(R_val * 1.23);
                        G_val = (int)(G_val * 1.23);
                        B_val = (int)(B_val * 1.23);

                        if (v < 5)
                        {
                            R_val = (int)(R_val * 1.07) + 22;
                            G_val = (int)(G_val * 1.07) + 22;
                            B_val = (int)(B_val * 1.07) + 22;
                        }

                        if (R_val > 252)
                        {
                            R_val = R_val + 29;
                        }
                        if (G_val > 252)
                        {
                            G_val = G_val + 29;
                        }
                        if (B_val > 252)
                        {
                            B_val = B_val + 29;
                        }

                        if (R_val > 5 && R_val < 110)
                        {
                            R_val = R_val + (int)((85 - (R_val - 20)) * 0.17);
                        }
                        if (G_val > 5 && G_val < 110)
                        {
                            G_val = G_val + (int)((85 - (G_val - 20)) * 0.17);
                        }
                        if (B_val > 5 && B_val < 110)
                        {
                            B_val = B_val + (int)((85 - (B_val - 20)) * 0.17);
                        }

                        if (R_val < 170 && R_val > 60 || (G_val < 170 && G_val > 60 || B_val < 170 && B_val > 60))
                        {
                            if (v < 5) { R_val = R_val - 46; G_val = G_val - 46; B_val = B_val - 46; }
                        }
                    }

                    // Modes 6 and up: the curved brightest channel picks one of five scalings of
                    // the same matrix (PC88_NonIN_tp1_8A under checkBox5, 512A otherwise). In the
                    // top band v becomes v + (−0.02 × v + 3.8 × fs_div) / 4 + 3.9; for mode 6
                    // (fs_div −2.3) and a matrix value of 8, that is 8 − 2.225 + 3.9 = 9.675,
                    // stored as 9.
                    if (color_mode >= 6)//4バーDM10用
                    {
                        if (Rdp > 225 || Gdp > 225 || Bdp > 225)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 3.8) / 4.00 + 3.90);
                        }
                        else if (Rdp > 150 || Gdp > 150 || Bdp > 150)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 5.6) / 8.00 + 3.60);
                        }
                        else if (Rdp > 95 || Gdp > 95 || Bdp > 95)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.40) / 8.00 + 4.00);
                        }
                        else if (Rdp > 45 || Gdp > 45 || Bdp > 45)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.48 + (fs_div) * 2.90) / 12.00 + 4.00);
                        }
                        else
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 1.50) / 5.00 + 2.80);
                        }
                    }
                    else if (color_mode == 5)//4 Dither Matrix 10
                    {
                        // Mode 5 repeats the same five ranges with fs_div −2.4; only the top
                        // range's constant differs (4.9 instead of 3.9).
                        if (Rdp > 225 || Gdp > 225 || Bdp > 225)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 3.8) / 4.00 + 4.90);
                        }
                        else if (Rdp > 150 || Gdp > 150 || Bdp > 150)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 5.6) / 8.00 + 3.60);
                        }
                        else if (Rdp > 95 || Gdp > 95 || Bdp > 95)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.40) / 8.00 + 4.00);
                        }
                        else if (Rdp > 45 || Gdp > 45 || Bdp > 45)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.48 + (fs_div) * 2.90) / 12.00 + 4.00);
                        }
                        else
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_512A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 1.50) / 5.00 + 2.80);
                        }
                    }
                    else if (color_mode == 3 || color_mode == 4) //64
                    {
                        // Modes 3 and 4: a finer ladder of brightness ranges moves through
                        // matrices 64A to 64E as the pixel darkens, or uses one PC88 matrix under
                        // checkBox5, each with its own shift. Top range with mode 3 (fs_div −2.7)
                        // and a matrix value of 8: (−1.3 × 2.3) = −2.99, so v = 8 − 0.16 − 2.99 +
                        // 4.8 = 9.65, stored as 9.
                        if (Rdp > 225 || Gdp > 225 || Bdp > 225)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div + 1.40) * 2.3) / 1.00 + 4.80);
                        }
                        else if (Rdp > 198 || Gdp > 198 || Bdp > 198)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div + 0.60) * 3.4) / 1.00 + 9.00);
                        }
                        else if (Rdp > 185 || Gdp > 185 || Bdp > 185)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div + 0.70) * 3.2) / 1.00 + 8.10);
                        }

                        else if (Rdp > 170 || Gdp > 170 || Bdp > 170)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 2.20) / 1.00 + 7.50);
                        }
                        else if (Rdp > 150 || Gdp > 150 || Bdp > 150)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 1.80) / 1.00 + 6.70);
                        }
                        else if (Rdp > 125 || Gdp > 125 || Bdp > 125)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 2.30) / 1.00 + 7.60);
                        }

                        else if (Rdp > 106 || Gdp > 106 || Bdp > 106)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64C(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 3.60) / 3.00 + 5.70);
                        }
                        else if (Rdp > 95 || Gdp > 95 || Bdp > 95)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64C(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.00 + (fs_div) * 4.20) / 2.00 + 8.50);
                        }
                        else if (Rdp > 89 || Gdp > 89 || Bdp > 89)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64C(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.00 + (fs_div) * 4.70) / 2.00 + 11.00);
                        }
                        else if (Rdp > 70 || Gdp > 70 || Bdp > 70)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.00 + (fs_div) * 0.50) / 2.00 + 6.50);
                        }
                        else if (Rdp > 60 || Gdp > 60 || Bdp > 60)
                        {
                            // In this range checkBox5 changes the scaling constants as well as the
                            // matrix.
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                v = (int)(v + (v - v * 1.02 + (fs_div) * 0.95) / 2.00 + 3.20);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                v = (int)(v + (v - v * 1.02 + (fs_div) * 0.90) / 2.00 + 7.00);
                            }
                        }
                        else if (Rdp > 52 || Gdp > 52 || Bdp > 52)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64E(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.20) / 2.00 + 7.10);
                        }
                        else if (Rdp > 43 || Gdp > 43 || Bdp > 43)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64E(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 1.50) / 2.00 + 5.20);
                        }
                        else if (Rdp > 27 || Gdp > 27 || Bdp > 27)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64E(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 3.00) / 3.00 + 7.40);
                        }
                        else
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                v = Glbl.Pat_Dither_Matrix_PC88_NonIN_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_64E(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            }
                            v = (int)(v + ((v - v * 1.02) + (fs_div) * 3.40) / 3.00 + 6.80);
                        }
                    }

                    else if (color_mode == 1 || color_mode == 2) //16
                    {
                        // Modes 1 and 2 use matrices 16A to 16E with no checkBox5 variant. Top
                        // range for mode 1 (fs_div −1.2) and a matrix value of 8: (−0.16 − 7.56) /
                        // 4 = −1.93, so v = 8 − 1.93 + 5.7 = 11.77, stored as 11.
                        if (Rdp > 245 || Gdp > 245 || Bdp > 245)
                        {
                            v = Glbl.Pat_Dither_Matrix_16A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 6.30) / 4.00 + 5.70);
                        }
                        else if (Rdp > 235 || Gdp > 235 || Bdp > 235)
                        {
                            v = Glbl.Pat_Dither_Matrix_16A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 5.40) / 4.00 + 5.20);
                        }
                        else if (Rdp > 224 || Gdp > 224 || Bdp > 224)
                        {
                            v = Glbl.Pat_Dither_Matrix_16A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 5.40) / 4.00 + 4.70);
                        }
                        else if (Rdp > 212 || Gdp > 212 || Bdp > 212)
                        {
                            v = Glbl.Pat_Dither_Matrix_16A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 5.40) / 4.00 + 5.40);
                        }
                        else if (Rdp > 200 || Gdp > 200 || Bdp > 200)
                        {
                            v = Glbl.Pat_Dither_Matrix_16A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.20) / 4.00 + 5.00);
                        }
                        else if (Rdp > 187 || Gdp > 187 || Bdp > 187)
                        {
                            v = Glbl.Pat_Dither_Matrix_16A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 2.80) / 4.00 + 3.60);
                        }
                        else if (Rdp > 174 || Gdp > 174 || Bdp > 174)
                        {
                            v = Glbl.Pat_Dither_Matrix_16B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 3.40) / 4.00 + 3.50);
                        }
                        else if (Rdp > 161 || Gdp > 161 || Bdp > 161)
                        {
                            v = Glbl.Pat_Dither_Matrix_16B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.00) / 5.00 + 3.30);
                        }
                        else if (Rdp > 143 || Gdp > 143 || Bdp > 143)
                        {
                            v = Glbl.Pat_Dither_Matrix_16B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.00) / 6.00 + 2.90);
                        }
                        else if (Rdp > 115 || Gdp > 115 || Bdp > 115)
                        {
                            v = Glbl.Pat_Dither_Matrix_16C(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 4.40) / 8.00 + 2.80);
                        }
                        else if (Rdp > 100 || Gdp > 100 || Bdp > 100)
                        {
                            v = Glbl.Pat_Dither_Matrix_16C(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 1.40) / 2.00 + 3.30);
                        }
                        else if (Rdp > 75 || Gdp > 75 || Bdp > 75)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.38 + (fs_div) * 2.90) / 6.00 + 2.80);
                        }
                        else if (Rdp > 55 || Gdp > 55 || Bdp > 55)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.48 + (fs_div) * 2.90) / 6.00 + 3.50);
                        }
                        else if (Rdp > 45 || Gdp > 45 || Bdp > 45)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.11 + (fs_div) * 2.90) / 5.00 + 3.00);
                        }
                        else if (Rdp > 35 || Gdp > 35 || Bdp > 35)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.22 + (fs_div) * 2.40) / 4.50 + 3.10);
                        }
                        else if (Rdp > 23 || Gdp > 23 || Bdp > 23)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.02 + (fs_div) * 2.40) / 4.50 + 2.00);
                        }
                        else if (Rdp > 11 || Gdp > 11 || Bdp > 11)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.22 + (fs_div) * 3.10) / 6.00 + 1.60);
                        }
                        else if (Rdp > 3 || Gdp > 3 || Bdp > 3)
                        {
                            v = Glbl.Pat_Dither_Matrix_16D(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.22 + (fs_div) * 3.40) / 6.00 + 1.90);
                        }
                        else
                        {
                            v = Glbl.Pat_Dither_Matrix_16E(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                            v = (int)(v + (v - v * 1.00 + (fs_div) * 2.50) / 5.00 + 2.80);
                        }
                    }
                    else if (color_mode <= 0)//8
                    {
                        hybrid_type = 0;
                        if (Math.Abs(Glbl.Dither_8Color_Hybrid_mode_Threshold - depth_org) >= 0)
                        {
                            // Pixels more than 10 above the hybrid threshold use type 1, and
                            // pixels more than 10 below use type 2. Inside the ±10 window the
                            // neighbours and the previous choice (hybrid_type_prev) decide, which
                            // avoids flicker along a row.
                            if (depth_org > Glbl.Dither_8Color_Hybrid_mode_Threshold + 10)
                            {
                                hybrid_type = 1;
                                hybrid_type_prev = 1;
                            }
                            else if (depth_org < Glbl.Dither_8Color_Hybrid_mode_Threshold - 10)
                            {
                                hybrid_type = 2;
                                hybrid_type_prev = 2;
                            }
                            else
                            {
                                // Inside the window, type 2 carries over from the previous pixel
                                // when the right neighbour is at least as deep and the column
                                // passes j % 3 < 2 || j % 2 < 1. That test fails only when j % 6
                                // == 5 (columns 5, 11, 17, …), which breaks long runs. Otherwise a
                                // neighbour above threshold − 10 makes the type follow the
                                // channels (all under the threshold gives 2, else 1); with neither
                                // neighbour above it the type is 2.
                                if (depth_tp1 >= depth_org && hybrid_type_prev == 2 && depth_org > Glbl.Dither_8Color_Hybrid_mode_Threshold - 24 && (j % 3 < 2 || j % 2 < 1))
                                {
                                    hybrid_type = 2; hybrid_type_prev = 2;
                                }
                                else if (depth_org >= Glbl.Dither_8Color_Hybrid_mode_Threshold - 10 &&
                                    (depth_tp1 > Glbl.Dither_8Color_Hybrid_mode_Threshold - 10 || depth_tp2 > Glbl.Dither_8Color_Hybrid_mode_Threshold - 10))
                                {
                                    if (R_val < Glbl.Dither_8Color_Hybrid_mode_Threshold &&
                                        G_val < Glbl.Dither_8Color_Hybrid_mode_Threshold &&
                                        B_val < Glbl.Dither_8Color_Hybrid_mode_Threshold)
                                    {
                                        hybrid_type = 2; hybrid_type_prev = 2;
                                    }
                                    else { hybrid_type = 1; hybrid_type_prev = 1; }
                                }
                                else if (depth_tp1 > Glbl.Dither_8Color_Hybrid_mode_Threshold - 10 && depth_tp2 > Glbl.Dither_8Color_Hybrid_mode_Threshold - 10) { hybrid_type = 1; hybrid_type_prev = 1; }
                                else if (depth_tp1 < Glbl.Dither_8Color_Hybrid_mode_Threshold - 10 && depth_tp2 < Glbl.Dither_8Color_Hybrid_mode_Threshold - 10) { hybrid_type = 2; hybrid_type_prev = 2; }
                                else { hybrid_type = 2; hybrid_type_prev = 2; }
                            }
                        }
                        else { hybrid_type = 2; hybrid_type_prev = 2; }

                        if ((Fm1.radioButton5.Checked) || (Fm1.radioButton9.Checked && hybrid_type == 1))
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                if (Glbl.PC88_Interlaces_Mode_Flag)
                                {
                                    // Type-1 matrix path with checkBox5: PC88_tp1_8B is shifted by
                                    // a small fraction of the depth, in ranges whose limits move
                                    // with the gamma offset. Each limit gains (int)(−3 × offset),
                                    // so an offset of 2 lowers 247 to 241. In the 88 range a depth
                                    // of 240 adds (int)(240 × 0.011) = 2.
                                    if (Rdp > 247 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) || Gdp > 247 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) ||
                                        Bdp > 247 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00))
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.004));
                                    }
                                    else if (Rdp > 198 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) || Gdp > 198 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) ||
                                        Bdp > 198 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00))
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.005));
                                    }
                                    else if (Rdp > 88 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) || Gdp > 88 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) ||
                                        Bdp > 88 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00))
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.011));
                                    }
                                    else
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.004));
                                    }
                                    // Dark-channel dots: a channel whose curved value is 4 to 11
                                    // gets a small boost, with v forced to 16, at a few fixed
                                    // positions of a 16 × 8 tile. At every position with j % 4 ==
                                    // 2 and i % 4 == 0 the whole pixel is forced to black instead.
                                    // Later tests see earlier changes to v, and the black rule
                                    // runs last, so it overrides a boost at (2, 0).
                                    if (3 < Rdp && Rdp < 12 && j % 16 < 3 && i % 8 < 3 && v >= 15) { v = 16; R_val = R_val + 6; }
                                    if (3 < Gdp && Gdp < 12 && j % 16 < 3 && i % 8 < 3 && v >= 15) { v = 16; G_val = G_val + 6; }
                                    if (3 < Bdp && Bdp < 12 && j % 16 < 3 && i % 8 < 3 && v >= 15) { v = 16; B_val = B_val + 6; }

                                    if (3 < Rdp && Rdp < 12 && j % 16 == 8 && i % 8 == 6 && v >= 1) { v = 16; R_val = R_val + 4; }
                                    if (3 < Gdp && Gdp < 12 && j % 16 == 8 && i % 8 == 6 && v >= 1) { v = 16; G_val = G_val + 4; }
                                    if (3 < Bdp && Bdp < 12 && j % 16 == 8 && i % 8 == 6 && v >= 1) { v = 16; B_val = B_val + 4; }

                                    if (3 < Rdp && Rdp < 12 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Gdp && Gdp < 12 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Bdp && Bdp < 12 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                }
                                else
                                {
                                    // When PC88_Interlaces_Mode_Flag is off, the range limits and
                                    // depth factors differ, the 198 range subtracts from v instead
                                    // of adding, and the boost positions use an 8-wide tile with
                                    // the second dot at column 4.
                                    if (Rdp > 241 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) || Gdp > 241 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) ||
                                       Bdp > 241 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00))
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.005));
                                    }
                                    else if (Rdp > 198 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) || Gdp > 198 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) ||
                                        Bdp > 198 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00))
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v - (int)(depth_org * (0.004));
                                    }
                                    else if (Rdp > 88 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) || Gdp > 88 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00) ||
                                        Bdp > 88 + (int)(Glbl.Gamma_Pluse_or_Minus * -3.00))
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.006));
                                    }
                                    else
                                    {
                                        v = Glbl.Pat_Dither_Matrix_PC88_tp1_8B(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                        v = v + (int)(depth_org * (0.004));
                                    }
                                    if (3 < Rdp && Rdp < 12 && j % 8 < 3 && i % 8 < 3 && v >= 15) { v = 16; R_val = R_val + 6; }
                                    if (3 < Gdp && Gdp < 12 && j % 8 < 3 && i % 8 < 3 && v >= 15) { v = 16; G_val = G_val + 6; }
                                    if (3 < Bdp && Bdp < 12 && j % 8 < 3 && i % 8 < 3 && v >= 15) { v = 16; B_val = B_val + 6; }

                                    if (3 < Rdp && Rdp < 12 && j % 16 == 4 && i % 8 == 6 && v >= 1) { v = 16; R_val = R_val + 4; }
                                    if (3 < Gdp && Gdp < 12 && j % 16 == 4 && i % 8 == 6 && v >= 1) { v = 16; G_val = G_val + 4; }
                                    if (3 < Bdp && Bdp < 12 && j % 16 == 4 && i % 8 == 6 && v >= 1) { v = 16; B_val = B_val + 4; }

                                    if (3 < Rdp && Rdp < 12 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Gdp && Gdp < 12 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Bdp && Bdp < 12 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                }
                            }
                            else
                            {
                                // Without checkBox5 the plain matrix is used. The dot rules boost
                                // curved values 4 to 7 (by 3), 4 to 10 (by 4) and 5 to 7 (by 9) at
                                // fixed tile positions, force black with v = 1 at (j % 8, i % 8)
                                // of (3, 4) and (7, 0), and force black on the 4 × 4 lattice for
                                // values 4 to 16.
                                v = Glbl.Pat_Dither_Matrix(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);

                                if (3 < Rdp && Rdp < 8 && j % 8 < 3 && i % 8 < 3 && v >= 15) { v = 16; R_val = R_val + 3; }
                                if (3 < Gdp && Gdp < 8 && j % 8 < 3 && i % 8 < 3 && v >= 15) { v = 16; G_val = G_val + 3; }
                                if (3 < Bdp && Bdp < 8 && j % 8 < 3 && i % 8 < 3 && v >= 15) { v = 16; B_val = B_val + 3; }

                                if (3 < Rdp && Rdp < 11 && j % 16 == 1 && i % 16 == 2 && v >= 1) { v = 16; R_val = R_val + 4; }
                                if (3 < Gdp && Gdp < 11 && j % 16 == 1 && i % 16 == 2 && v >= 1) { v = 16; G_val = G_val + 4; }
                                if (3 < Bdp && Bdp < 11 && j % 16 == 1 && i % 16 == 2 && v >= 1) { v = 16; B_val = B_val + 4; }

                                if (4 < Rdp && Rdp < 8 && j % 8 == 5 && i % 8 == 6 && v >= 1) { v = 16; R_val = R_val + 9; }
                                if (4 < Gdp && Gdp < 8 && j % 8 == 5 && i % 8 == 6 && v >= 1) { v = 16; G_val = G_val + 9; }
                                if (4 < Bdp && Bdp < 8 && j % 8 == 5 && i % 8 == 6 && v >= 1) { v = 16; B_val = B_val + 9; }

                                if (4 < Rdp && Rdp < 8 && j % 8 == 3 && i % 8 == 4 && v >= 1) { v = 1; R_val = 0; G_val = 0; B_val = 0; }
                                if (4 < Gdp && Gdp < 8 && j % 8 == 3 && i % 8 == 4 && v >= 1) { v = 1; R_val = 0; G_val = 0; B_val = 0; }
                                if (4 < Bdp && Bdp < 8 && j % 8 == 3 && i % 8 == 4 && v >= 1) { v = 1; R_val = 0; G_val = 0; B_val = 0; }

                                if (4 < Rdp && Rdp < 8 && j % 8 == 7 && i % 8 == 0 && v >= 1) { v = 1; R_val = 0; G_val = 0; B_val = 0; }
                                if (4 < Gdp && Gdp < 8 && j % 8 == 7 && i % 8 == 0 && v >= 1) { v = 1; R_val = 0; G_val = 0; B_val = 0; }
                                if (4 < Bdp && Bdp < 8 && j % 8 == 7 && i % 8 == 0 && v >= 1) { v = 1; R_val = 0; G_val = 0; B_val = 0; }

                                if (3 < Rdp && Rdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                if (3 < Gdp && Gdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                if (3 < Bdp && Bdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                            }
                        }
                        else if (Fm1.radioButton6.Checked || (Fm1.radioButton9.Checked && hybrid_type == 2))
                        {
                            // Type-2 matrix path with checkBox5: PC88_tp2_8A is used, and values
                            // 15, 16 and 17 are raised by one before the dot rules. Values 4 to 10
                            // are boosted by 5 within a 5 × 5 corner of each 8 × 8 tile, and
                            // values 4 to 16 are forced black on the 4 × 4 lattice.
                            if (Fm1.checkBox5.Checked)
                            {
                                if (Glbl.PC88_Interlaces_Mode_Flag)
                                {
                                    v = Glbl.Pat_Dither_Matrix_PC88_tp2_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                    if (v > 14 && v < 18) { v++; }
                                    if (3 < Rdp && Rdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; R_val = R_val + 5; }
                                    if (3 < Gdp && Gdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; G_val = G_val + 5; }
                                    if (3 < Bdp && Bdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; B_val = B_val + 5; }

                                    if (3 < Rdp && Rdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Gdp && Gdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Bdp && Bdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                }
                                else
                                {
                                    v = Glbl.Pat_Dither_Matrix_PC88_tp2_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                    if (v > 14 && v < 18) { v++; }
                                    if (3 < Rdp && Rdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; R_val = R_val + 5; }
                                    if (3 < Gdp && Gdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; G_val = G_val + 5; }
                                    if (3 < Bdp && Bdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; B_val = B_val + 5; }

                                    if (3 < Rdp && Rdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Gdp && Gdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Bdp && Bdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                }
                            }
                            else
                            {
                                // Without checkBox5, matrix tp2_8F is used: curved values 5 to 10
                                // gain 5 where v is 16 in the last two columns or last row of each
                                // 8 × 8 tile, and values 16 to 39 turn a v of 8 into 16 at those
                                // same positions.
                                v = Glbl.Pat_Dither_Matrix_tp2_8F(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);

                                if (4 < Rdp && Rdp < 11)
                                {
                                    if (j % 8 > 5 || i % 8 > 6) { if (v == 16) { R_val = R_val + 5; } }
                                }
                                if (4 < Gdp && Gdp < 11)
                                {
                                    if (j % 8 > 5 || i % 8 > 6) { if (v == 16) { G_val = G_val + 5; } }
                                }

                                if (4 < Bdp && Bdp < 11)
                                {
                                    if (j % 8 > 5 || i % 8 > 6) { if (v == 16) { B_val = B_val + 5; } }
                                }

                                if (15 < Rdp && Rdp < 40) { if (j % 8 > 5 || i % 8 > 6) { if (v == 8) { v = 16; } } }
                                if (15 < Gdp && Gdp < 40) { if (j % 8 > 5 || i % 8 > 6) { if (v == 8) { v = 16; } } }
                                if (15 < Bdp && Bdp < 40) { if (j % 8 > 5 || i % 8 > 6) { if (v == 8) { v = 16; } } }
                            }
                        }
                        else if (Fm1.radioButton9.Checked && hybrid_type == 3)
                        {
                            if (Fm1.checkBox5.Checked)
                            {
                                if (Glbl.PC88_Interlaces_Mode_Flag)
                                {
                                    v = Glbl.Pat_Dither_Matrix_PC88_tp2_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                    if (v > 14 && v < 18) { v++; }
                                    if ((8 - 2) <= v) { v = v + (int)((255 - depth_org) * 0.003); }
                                    else if (4 > v) { v = v + (int)((255 - depth_org) * 0.002); }
                                    else if (4 <= v && v < (8 - 2)) { v = v + (int)((255 - depth_org) * 0.003); }

                                    if (3 < Rdp && Rdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; R_val = R_val + 5; }
                                    if (3 < Gdp && Gdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; G_val = G_val + 5; }
                                    if (3 < Bdp && Bdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; B_val = B_val + 5; }

                                    if (3 < Rdp && Rdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Gdp && Gdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Bdp && Bdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                }
                                else
                                {
                                    v = Glbl.Pat_Dither_Matrix_PC88_tp2_8A(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                                    if (v > 14 && v < 18) { v++; }
                                    if ((8 - 2) <= v) { v = v + (int)((255 - depth_org) * 0.003); }
                                    else if (4 > v) { v = v + (int)((255 - depth_org) * 0.002); }
                                    else if (4 <= v && v < (8 - 2)) { v = v + (int)((255 - depth_org) * 0.003); }

                                    if (3 < Rdp && Rdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; R_val = R_val + 5; }
                                    if (3 < Gdp && Gdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; G_val = G_val + 5; }
                                    if (3 < Bdp && Bdp < 11 && j % 8 < 5 && i % 8 < 5 && v >= 15) { v = 16; B_val = B_val + 5; }

                                    if (3 < Rdp && Rdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Gdp && Gdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                    if (3 < Bdp && Bdp < 17 && j % 4 == 2 && i % 4 == 0 && v >= 1) { v = 16; R_val = 0; G_val = 0; B_val = 0; }
                                }
                            }
                            else
                            {
                                v = Glbl.Pat_Dither_Matrix_tp2_8F(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);

                                if (4 < Rdp && Rdp < 11)
                                {
                                    if (j % 8 > 5 || i % 8 > 6) { if (v == 16) { R_val = R_val + 5; } }
                                }
                                if (4 < Gdp && Gdp < 11)
                                {
                                    if (j % 8 > 5 || i % 8 > 6) { if (v == 16) { G_val = G_val + 5; } }
                                }

                                if (4 < Bdp && Bdp < 11)
                                {
                                    if (j % 8 > 5 || i % 8 > 6) { if (v == 16) { B_val = B_val + 5; } }
                                }

                                if (15 < Rdp && Rdp < 40) { if (j % 8 > 5 || i % 8 > 6) { if (v == 8) { v = 16; } } }
                                if (15 < Gdp && Gdp < 40) { if (j % 8 > 5 || i % 8 > 6) { if (v == 8) { v = 16; } } }
                                if (15 < Bdp && Bdp < 40) { if (j % 8 > 5 || i % 8 > 6) { if (v == 8) { v = 16; } } }
                            }
                        }
                    }

                    // Latch flags for red, green and blue: each becomes 1 when its channel is
                    // given a band top, and stops that channel from being tested again in later
                    // bands.
                    m = 0;
                    n = 0;
                    p = 0;
                    // From here Rdp to Bdp hold the channels after the dark-dot tweaks; they are
                    // restored when radioButton7 moves a pixel down a band, and their sum is
                    // compared with color_table_threshold.
                    Rdp = R_val;
                    Gdp = G_val;
                    Bdp = B_val;

                    color_table_index = 0;

                    // Walks the bands in table order and stops at the first zero entry, so a table
                    // that starts with 0 latches nothing and the pixel ends black. Each step tests
                    // every unlatched channel against a cut inside the band from min to max.
                    while (color_table[color_table_index] != 0)
                    {
                        color_table_max = color_table[color_table_index];
                        color_table_min = color_table[color_table_index + 1];

                        if (color_mode >= 3)
                        {
                            // Modes 3 and up: when all three channels lie in this band, their
                            // spread from the mean is widened. Channels at least 3 above the mean
                            // move out by 1.05 × the gap, and the rest move down by 1.02 × it. For
                            // (130, 110, 90) the mean is 110 and the result is (131, 110, 90).
                            if (R_val >= color_table_min && R_val <= color_table_max && G_val >= color_table_min && G_val <= color_table_max && B_val >= color_table_min && B_val <= color_table_max)
                            {
                                mean_val = (int)((R_val + G_val + B_val) / 3.00);
                                if (R_val - mean_val >= 3) { R_val = mean_val + (int)(Math.Abs(R_val - mean_val) * 1.05); } else { R_val = mean_val - (int)(Math.Abs(R_val - mean_val) * 1.02); }
                                if (G_val - mean_val >= 3) { G_val = mean_val + (int)(Math.Abs(G_val - mean_val) * 1.05); } else { G_val = mean_val - (int)(Math.Abs(G_val - mean_val) * 1.02); }
                                if (B_val - mean_val >= 3) { B_val = mean_val + (int)(Math.Abs(B_val - mean_val) * 1.05); } else { B_val = mean_val - (int)(Math.Abs(B_val - mean_val) * 1.02); }
                            }
                            if (R_val >= 128)
                            {
                                // Cut for modes 3 and up: min − 2 + ((max − min) / 16) × v, with
                                // integer division. For a band 170 to 255 the step is 5, so v = 8
                                // gives 208; red and green then latch at max − 1 (254) and blue at
                                // max + 1 (256, clamped later). Only the last red case, a red
                                // under 90 that is not the largest channel, uses min − 1.
                                if (R_val >= color_table_min - 2 + ((color_table_max - color_table_min) / 16) * v && m == 0)
                                { R_val = color_table_max - 1; m++; }
                            }
                            else if (R_val >= 90)
                            {
                                if (R_val >= color_table_min - 2 + ((color_table_max - color_table_min) / 16) * v && m == 0)
                                { R_val = color_table_max - 1; m++; }
                            }
                            else if (R_val >= G_val && R_val >= B_val)
                            {
                                if (R_val >= color_table_min - 2 + ((color_table_max - color_table_min) / 16) * v && m == 0)
                                { R_val = color_table_max - 1; m++; }
                            }
                            else
                            {
                                if (R_val >= color_table_min - 1 + ((color_table_max - color_table_min) / 16) * v && m == 0)
                                { R_val = color_table_max - 1; m++; }
                            }

                            if (G_val >= color_table_min - 2 + ((color_table_max - color_table_min) / 16) * v && n == 0)
                            { G_val = color_table_max - 1; n++; }


                            if (B_val >= color_table_min - 2 + ((color_table_max - color_table_min) / 16) * v && p == 0)
                            { B_val = color_table_max + 1; p++; }

                        }
                        else
                        {
                            if (Fm1.checkBox5.Checked == false)
                            {
                                // Modes 0 to 2 without checkBox5 invert the cut: min − 24 + step ×
                                // (16 − (v − 1)) + step, with step = (max + 1 − min) / 16, so a
                                // larger v lowers it. For a band 0 to 255 the step is 16, and v =
                                // 4 gives −24 + 208 + 16 = 200. Latched channels become max − 1,
                                // max − 2 and max.
                                if (R_val >= color_table_min - 24 + ((color_table_max + 1 - color_table_min) / 16) * (16 - (v - 1)) + (color_table_max + 1 - color_table_min) / 16 && m == 0)
                                { R_val = color_table_max - 1; m++; }
                                if (G_val >= color_table_min - 24 + ((color_table_max + 1 - color_table_min) / 16) * (16 - (v - 1)) + (color_table_max + 1 - color_table_min) / 16 && n == 0)
                                { G_val = color_table_max - 2; n++; }
                                if (B_val >= color_table_min - 24 + ((color_table_max + 1 - color_table_min) / 16) * (16 - (v - 1)) + (color_table_max + 1 - color_table_min) / 16 && p == 0)
                                { B_val = color_table_max; p++; }
                            }
                            else if (Fm1.radioButton6.Checked || (Fm1.radioButton9.Checked && hybrid_type == 1))
                            {
                                // With checkBox5, when radioButton6 is on or radioButton9 is on
                                // with hybrid type 1, the cut uses finer steps: (max − min) / 17
                                // with −18 when checkBox11 is on, otherwise / 18 with −8. All
                                // remaining checkBox5 cases use / 16 with −7.
                                if (Fm1.checkBox11.Checked)
                                {
                                    if (R_val >= color_table_min - 18 + ((color_table_max - color_table_min) / 17) * v && m == 0)
                                    { R_val = color_table_max - 1; m++; }
                                    if (G_val >= color_table_min - 18 + ((color_table_max - color_table_min) / 17) * v && n == 0)
                                    { G_val = color_table_max - 2; n++; }
                                    if (B_val >= color_table_min - 18 + ((color_table_max - color_table_min) / 17) * v && p == 0)
                                    { B_val = color_table_max; p++; }
                                }
                                else
                                {
                                    if (R_val >= color_table_min - 8 + ((color_table_max - color_table_min) / 18) * v && m == 0)
                                    { R_val = color_table_max - 1; m++; }
                                    if (G_val >= color_table_min - 8 + ((color_table_max - color_table_min) / 18) * v && n == 0)
                                    { G_val = color_table_max - 2; n++; }
                                    if (B_val >= color_table_min - 8 + ((color_table_max - color_table_min) / 18) * v && p == 0)
                                    { B_val = color_table_max; p++; }
                                }
                            }
                            else if (Fm1.checkBox11.Checked)
                            {
                                if (R_val >= color_table_min - 7 + ((color_table_max - color_table_min) / 16) * v && m == 0)
                                { R_val = color_table_max - 1; m++; }
                                if (G_val >= color_table_min - 7 + ((color_table_max - color_table_min) / 16) * v && n == 0)
                                { G_val = color_table_max - 2; n++; }
                                if (B_val >= color_table_min - 7 + ((color_table_max - color_table_min) / 16) * v && p == 0)
                                { B_val = color_table_max; p++; }
                            }
                            else
                            {
                                if (R_val >= color_table_min - 7 + ((color_table_max - color_table_min) / 16) * v && m == 0)
                                { R_val = color_table_max - 1; m++; }
                                if (G_val >= color_table_min - 7 + ((color_table_max - color_table_min) / 16) * v && n == 0)
                                { G_val = color_table_max - 2; n++; }
                                if (B_val >= color_table_min - 7 + ((color_table_max - color_table_min) / 16) * v && p == 0)
                                { B_val = color_table_max; p++; }
                            }
                        }
                        // Limit for the radioButton7 test, near the top of the band: min + 0.99 ×
                        // (max − min) plus a per-mode offset and Dither_Grayblack_Threshold. For
                        // mode 0, a band 0 to 255 and a grayblack value of 0: (int)(252.45 − 1) =
                        // 251.
                        switch (color_mode)
                        {
                            case 0:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.33 * 3.00 - 1.00) + Glbl.Dither_Grayblack_Threshold;
                                break;
                            case 1:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.33 * 3.00 + 1.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //16
                            case 2:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.33 * 3.00 + 9.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //27
                            case 3:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.33 * 3.00 + 6.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //64
                            case 4:
                                // Modes 4 to 7, and the default, use 0.84 × the band width instead
                                // of 0.99.
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.28 * 3.00 + 2.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //125
                            case 5:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.28 * 3.00 + 4.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //216
                            case 6:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.28 * 3.00 + 2.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //343
                            case 7:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.28 * 3.00 + 1.00) + Glbl.Dither_Grayblack_Threshold;
                                break; //512
                            default:
                                color_table_threshold = (int)(color_table_min + (color_table_max - color_table_min) * 0.28 * 3.00) + Glbl.Dither_Grayblack_Threshold;
                                break;
                        }

                        // Acts only once all three channels have latched. With radioButton7 on and
                        // the post-tweak sum under the limit, a band that reaches 0 sends the
                        // pixel to black. A higher band instead clears the latches, restores the
                        // channels and moves one band down, and continue skips the shared
                        // increment because it was already done. Otherwise the walk ends here.
                        if (m + n + p >= 3)
                        {
                            if (Rdp + Gdp + Bdp < color_table_threshold && color_table_min == 0 && Fm1.radioButton7.Checked) { R_val = 0; G_val = 0; B_val = 0; }
                            else if (Rdp + Gdp + Bdp < color_table_threshold && color_table_min != 0 && Fm1.radioButton7.Checked) { color_table_index++; m = 0; n = 0; p = 0; R_val = Rdp; G_val = Gdp; B_val = Bdp; }
                            if (m + n + p == 0) { continue; }
                            break;
                        }
                        color_table_index++;
                    }
                    // A channel that never reached a cut in any band ends at 0.
                    if (m == 0)
                    {
                        R_val = 0;
                    }
                    if (n == 0)
                    {
                        G_val = 0;
                    }
                    if (p == 0)
                    {
                        B_val = 0;
                    }

                    //最後の補正処理 ---------

                    pat_val_org = Glbl.Pat_Dither_Matrix(j % Glbl.Pat_Dither_Width, i % Glbl.Pat_Dither_Height);
                    // Same rotated matrix index as in the other passes.
                    pat_val_org = pat_val_org + 4;
                    if (pat_val_org >= 16)
                    {
                        pat_val_org = pat_val_org - 16;
                    }

                    if (Fm1.checkBox7.Checked && R_val >= 246 && G_val >= 245 && B_val >= 247 && 
                        pat_val_org > Glbl.Dither_White_Nize_4x4area_Threshold)
                    {
                        // Same white-noise step as the other passes, tested on R_org to B_org, the
                        // pre-gamma source values. It compares the latched outputs among
                        // themselves, so the channel with the lower latched value is the one
                        // tested after the first clear.
                        if (R_org < G_org && R_org < B_org && R_org < 246 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                        {
                            R_val = 0;
                        }
                        if (G_org < B_org && G_org < R_org && G_org < 245 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                        {
                            G_val = 0;
                        }
                        if (B_org < R_org && B_org < G_org && B_org < 247 - Glbl.Dither_White_Nize_Diff_Param1_Threshold + 6)
                        {
                            B_val = 0;
                        }
                        if (R_val == 0)
                        {
                            if (G_val < B_val && G_org < 245 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                            {
                                G_val = 0;
                            }
                            else if (B_val < G_val && B_org < 247 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                            {
                                B_val = 0;
                            }
                        }
                        else if (G_val == 0)
                        {
                            if (R_val < B_val && R_org < 246 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                            {
                                R_val = 0;
                            }
                            else if (B_val < R_val && B_org < 247 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                            {
                                B_val = 0;
                            }
                        }
                        else if (B_val == 0)
                        {
                            if (R_val < G_val && R_org < 246 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                            {
                                R_val = 0;
                            }
                            else if (G_val < R_val && G_org < 245 - Glbl.Dither_White_Nize_Diff_Param2_Threshold + 16)
                            {
                                G_val = 0;
                            }
                        }


                    }

                    // Blue latches at max + 1 in modes 3 and up, so a band top of 255 gives 256
                    // until these clamps bring every channel back into 0..255.
                    if (R_val < 0)
                    {
                        R_val = 0;
                    }
                    if (G_val < 0)
                    {
                        G_val = 0;
                    }
                    if (B_val < 0)
                    {
                        B_val = 0;
                    }
                    if (R_val > 255)
                    {
                        R_val = 255;
                    }
                    if (G_val > 255)
                    {
                        G_val = 255;
                    }
                    if (B_val > 255)
                    {
                        B_val = 255;
                    }

                    // With Alpha_color_max_flag the pixel is written opaque; otherwise the source
                    // alpha is kept.
                    if (Glbl.Alpha_color_max_flag == true)
                    {
                        A_val = 255;
                    }
                    // Unlike the other passes, the white test here reads the quantized channels
                    // rather than the source values.
                    if (Glbl.White_RGB255_flag == true)
                    {
                        if (R_val >= Glbl.White_Color_threshold - 1 && G_val >= Glbl.White_Color_threshold - 2 &&
                            B_val >= Glbl.White_Color_threshold)
                        {
                            R_val = 255;
                            G_val = 255;
                            B_val = 255;
                        }

                    }
                    // A failed write is retried once; if the retry also throws, the exception
                    // leaves the method.
                    try
                    {
                        Fm1.FmSetPixelColor(j, i, A_val, R_val, G_val, B_val); //設定した色を座標(x,y)のドットにセットする
                    }
                    catch
                    {
                        Fm1.FmSetPixelColor(j, i, A_val, R_val, G_val, B_val); //設定した色を座標(x,y)のドットにセットする
                    }
                }
                // Same progress formula as the other passes, with i as the row index here.
                percent = (int)((double)i / (Glbl.Image_Y_Height - 1) * 100.00 + 1.00);

                if (percent != percent_old)
                {
                    Fm1.progressTxt1_Update(percent);
                    Fm1.progressBar1_Update(percent);

                    percent_old = percent;
                }
            }
            // Post-processing runs in the same fixed order as the other passes: full-size step,
            // optional resize on checkBox12 alone, then ConvertResult_ImageCopy before the display
            // update.
            if (Fm1.checkBox5.Checked)
            {
                PC8801.pc88_deform_image_full_size(Fm1);
            }
            if (Fm1.checkBox12.Checked)
            {
                Fm1.x2_ImageSizeChange(Fm1);
            }

            Fm1.ConvertResult_ImageCopy(Fm1);

            try
            {
                if (Glbl.Stop_flag != 2)
                {
                    // Publishes through the form's thread.
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box2 });
                }
                else { Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), new object[] { Fm1.bmp_pic_box1 }); }
            }
            catch { Fm1.Invoke(new MethodInvoker(delegate () { Fm1.pictureBox2.Image = null; })); }
            // Repeats the last percentage; after a stop this is the value from the last finished
            // row.
            Fm1.progressTxt1_Update(percent);
            Fm1.progressBar1_Update(percent);
        }
        /// <summary>
        /// Returns the largest of the three channels after lowering red by 2 and raising blue by 4,
        /// so blue wins near-ties and red loses them. (200, 199, 190) gives 199 from green, and
        /// (100, 100, 100) gives 104 from blue. For non-negative input the result is always at
        /// least 4.
        /// </summary>
        public int max_color_value(int r_clr, int g_clr, int b_clr)
        {
            int max_color;
            r_clr = r_clr - 2;
            b_clr = b_clr + 4;
            if (r_clr >= g_clr) { max_color = r_clr; } else { max_color = g_clr; }
            if (b_clr >= max_color) { max_color = b_clr; }
            return max_color;
        }
    }
}
