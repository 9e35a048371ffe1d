/*
 * Dithers a bitmap to a fixed palette by error diffusion and shows the result on the form.
 * Painting draws the source onto a larger bitmap offset by the Glbl padding, locks its pixels into
 * a BGRA byte array and seeds per-pixel noise into three integer accumulators. It then walks the
 * image one anti-diagonal at a time, alternating direction, and hands each in-bounds pixel to
 * X8n_fs_engine. The engine reshapes the pixel with a mode-specific tone curve, searches palette
 * segments through convert_color, convert_mono_color and the helpers, writes the chosen colour
 * back, and spreads the leftover error through a 7x7 matrix. The helpers pass every intermediate
 * value through instance fields, so they must run in the order the engine calls them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Threading;
using System.Drawing.Drawing2D;

namespace Color_Dithering
{
    /// <summary>
    /// Every working value sits in an instance field shared by Painting, the engine and the
    /// helpers, so two Painting calls on one instance must not overlap.
    /// </summary>
    public class X8n_myfs_dither
    {
        /// <summary>
        /// Holds the image size, padding, option flags and the segment, paint and matrix lookups;
        /// Painting adds the padding to Image_X_Width and Image_Y_Height for the run and subtracts
        /// it again at the end.
        /// </summary>
        grobal_parameter Glbl = new grobal_parameter();
        pc8801_aspect PC8801 = new pc8801_aspect();
        /// <summary>
        /// Per-pixel red accumulator indexed [row, column]. Painting fills it with noise, the
        /// engine adds diffused error into it, and convert_color adds it to the channel when
        /// testing segment bounds; line_g1 and line_b1 do the same for green and blue.
        /// </summary>
        int[,] line_r1 = new int[0, 0];
        int[,] line_g1 = new int[0, 0];
        int[,] line_b1 = new int[0, 0];
        /// <summary>
        /// Error left by the pixel just quantised. It is diffused to neighbours and, being a field,
        /// also survives into the next pixel, where several convert_color branches scale and reuse
        /// it.
        /// </summary>
        int diff_R = 0;
        int diff_G = 0;
        int diff_B = 0;
        /// <summary>
        /// Select which diffusion matrix the engine uses next: dither_vecter1 chooses between
        /// matrices 1 and 2 on down-left walks, dither_vecter2 between 3 and 4 on up-right walks.
        /// The engine flips the one it used after each pixel, so neighbouring pixels on a diagonal
        /// alternate matrices.
        /// </summary>
        int dither_vecter1 = 0;
        int dither_vecter2 = 1;
        /// <summary>
        /// Copy of the locked bitmap, four bytes per pixel in B, G, R, A order as Format32bppArgb
        /// stores them; pixel (i, j) starts at (Width * j + i) * 4.
        /// </summary>
        byte[] byte_Image_Array;
        BitmapData bmp_mem_data;
        /// <summary>
        /// Divisor applied to the error before weighting. Its last assignment before the diffusion
        /// step wins: color_max_change1's value for a colour pixel, or color_max_change2's once the
        /// grey pass has run.
        /// </summary>
        float fs_div = 0;
        /// <summary>
        /// Index of the current palette segment; segment k spans from X8nFS_COLOR_SEGMENT(k) down
        /// to X8nFS_COLOR_SEGMENT(k + 1), and the same k picks the paint colour.
        /// </summary>
        int k = 0;
        int color_mode = 0;
        /// <summary>
        /// Upper and lower bounds of segment k, reloaded on each search pass; color_max_change1 and
        /// color_max_change2 may raise max_color to 680.
        /// </summary>
        int max_color = 0;
        int min_color = 0;
        int color_A = 0;
        int color_R = 0;
        int color_G = 0;
        int color_B = 0;
        /// <summary>
        /// Channel values as read from the bitmap before any curve, used for the near-black,
        /// near-white and blackout tests.
        /// </summary>
        int color_R_org = 0;
        int color_G_org = 0;
        int color_B_org = 0;
        /// <summary>
        /// A second copy of the channels passed through its own curve; the grey tests in
        /// convert_mono_color and expand_mono_color_area use these instead of color_R, color_G and
        /// color_B.
        /// </summary>
        int color_R_mono = 0;
        int color_G_mono = 0;
        int color_B_mono = 0;
        /// <summary>
        /// Search loop guard: the segment loops run while it is below 255, and a helper ends the
        /// search by setting it to 255.
        /// </summary>
        int loop_cnt = 0;
        /// <summary>
        /// Search marker: 0 means no full match yet, 3 means all channels fit a segment or a grey
        /// match was made, and 33 is a transient value that expand_mono_color_area sets and clears
        /// within one call. Any nonzero value blocks convert_mono_color.
        /// </summary>
        int rgb_count = 0;
        /// <summary>
        /// Runs one full dither of Fm1.bmp_pic_box1 in palette mode col and returns when done or
        /// stopped. Each Task.Factory.StartNew(...).Wait() below runs one step on a pool thread and
        /// waits for it, so the steps execute strictly in order.
        /// </summary>
        public void Painting(int col, Form1 Fm1)
        {
            Bitmap bmpMem = null;

            int i = 0;
            int last_diagonal, x, y;
            int rnd_val;

            int previous_progress = 0;
            int progress_val = 0;

            int bmpMemWidth = 0;
            int bmpMemHeight = 0;

            // Fixed seeds make the noise the same on every run for the same image size.
            x = 1234567;
            y = 4292874;

            // The mode is stored in Glbl and in the color_mode field; the engine also receives col
            // as its own color_mode parameter, so all three agree.
            Glbl.ComboBox5_Parameter = col;

            long loop_y;
            long loop_x;
            long array_length;

            color_mode = Glbl.ComboBox5_Parameter;

            // diff_R, diff_G and diff_B persist across calls, so they are cleared before the first
            // pixel reads them.
            diff_R = 0;
            diff_G = 0;
            diff_B = 0;

            var thistask = new object();

            // 変換後の画像を描画するBitmapのインスタンスを作成する
            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    // Replaces bmp_pic_box2 with a bitmap larger than the source by the Glbl
                    // padding on both axes, then draws the source at the padding offset, leaving
                    // the top and left strips outside the drawn image.
                    Fm1.bmp_pic_box2?.Dispose();
                    Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1.Width + Glbl.ImageLeftTop_W_px, Fm1.bmp_pic_box1.Height + Glbl.ImageLeftTop_H_px);

                    Graphics g = Graphics.FromImage(Fm1.bmp_pic_box2);

                    // 補完方法を変更（補完方法は正しいか不明です）
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // 変換後の画像をBitmapに描画する
                    g.DrawImage(Fm1.bmp_pic_box1, Glbl.ImageLeftTop_W_px, Glbl.ImageLeftTop_H_px, Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
                    g.Dispose();
                }
            })).Wait();
            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    Fm1.FS_SideSpace_ImgCopy();
                }
            })).Wait();

            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    // 編集前のBitmapPictureBox   1
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box1);
                }
            })).Wait();
            Thread.Sleep(100);

            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    // From here on, Image_X_Width and Image_Y_Height include the padding; the loop
                    // ranges, bmp_area_check and the lock rectangle all rely on that. A 640x400
                    // source with one pixel of padding each way gives 641x401.
                    Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width;
                    Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height;

                    Glbl.Image_X_Width = Glbl.Image_X_Width + Glbl.ImageLeftTop_W_px;
                    Glbl.Image_Y_Height = Glbl.Image_Y_Height + Glbl.ImageLeftTop_H_px;
                }
            })).Wait();
            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    //ハーフサイズ化
                    if (Fm1.checkBox5.Checked)
                    {
                        // With half size on, the helper may change Image_Y_Height. That is why
                        // last_diagonal and the lock rectangle are computed only after this step.
                        PC8801.pc88_deform_image_half_size(Fm1);
                    }

                }
            })).Wait();
            // Count of anti-diagonals minus one. For width 4 and height 3, last_diagonal = 6, so
            // diagonals 0..6 are visited. Progress divides by it, so it is 0 for a 1x1 padded image.
            last_diagonal = Glbl.Image_X_Width + Glbl.Image_Y_Height - 1;

            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    // bmpMem refers to the same Bitmap object as Fm1.bmp_pic_box2, so unlocking or
                    // disposing one affects the other.
                    bmpMem = Fm1.bmp_pic_box2;
                }
            })).Wait();
            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    bmpMemWidth = Glbl.Image_X_Width;
                    bmpMemHeight = Glbl.Image_Y_Height;
                }
            })).Wait();
            Task.Factory.StartNew(new Action(() =>
            {
                lock (thistask)
                {
                    // Locks the padded area as 32-bit ARGB for reading and writing. The rectangle
                    // comes from the Glbl sizes, so they must not exceed the bitmap's real size or
                    // LockBits throws. The lock stays held through the whole walk and is released
                    // on both the finished and the stopped path.
                    bmp_mem_data = bmpMem.LockBits(new Rectangle(0, 0, bmpMemWidth, bmpMemHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                }
            })).Wait();

            lock (thistask)
            {
                // bitmapのデータをByte配列にコピーする
                byte_Image_Array = new byte[(bmpMemWidth * bmpMemHeight) * 4];
                // Copies the locked area in one block, which assumes rows lie exactly Width * 4
                // bytes apart; at 32 bits per pixel the stride matches that.
                System.Runtime.InteropServices.Marshal.Copy(bmp_mem_data.Scan0, byte_Image_Array, 0, byte_Image_Array.Length);
            }



            lock (thistask)
            {
                //*************************
                //  byte[]配列の数
                //*************************
                array_length = (bmpMemWidth * bmpMemHeight) * 4;
            }
            // Fresh zero-filled accumulators sized [height, width] of the padded image, so no
            // noise or error carries over from an earlier run.
            line_r1 = new int[Glbl.Image_Y_Height, Glbl.Image_X_Width];
            line_g1 = new int[Glbl.Image_Y_Height, Glbl.Image_X_Width];
            line_b1 = new int[Glbl.Image_Y_Height, Glbl.Image_X_Width];
            // With this option set, each channel draws its own noise value per pixel; otherwise
            // one value is shared by all three channels.
            if (Glbl.FS_canvas_OtherRGBRandomValue_Set == true)
            {
                loop_y = 0;
                while (loop_y < Glbl.Image_Y_Height)
                {
                    // y changes once per row, by the width plus the row number, and is mixed into
                    // x on every draw, so each row's draws depend on its row index.
                    y = y + Glbl.Image_X_Width + (int)loop_y;
                    loop_x = 0;
                    while (loop_x < Glbl.Image_X_Width)
                    {
                        //乱数生成
                        x ^= (x << 23);
                        // Shift-and-xor scramble of x mixed with y; the int arithmetic wraps
                        // silently in the default unchecked context.
                        x ^= (x >> 7);
                        x ^= y;
                        x ^= (y >> 26);
                        // Raises small values by 1000 so that a non-negative x has at least four
                        // digits for the Substring below.
                        if (x < 1000)
                        {
                            x = x + 1000;
                        }

                        var rnd_str = Convert.ToString(x);
                        // The last four digits get a "1" appended, and the five-digit number is
                        // taken modulo 20. A number ending in 1 leaves remainder 1 or 11, so
                        // rnd_val is 1 when x is even and 11 when x is odd. For example, digits
                        // 5678 give 56781 % 20 = 1, and digits 5679 give 56791 % 20 = 11.
                        rnd_val = Convert.ToInt32(rnd_str.Substring(rnd_str.Length - 4, 4) + 1.ToString()) % 20;
                        // Adds -7 + rnd_val to the zero-filled accumulator, so each cell starts at
                        // -6 for even x or +4 for odd x.
                        line_r1[loop_y, loop_x] = line_r1[loop_y, loop_x] - 7 + rnd_val;

                        //乱数生成
                        x ^= (x << 23);
                        x ^= (x >> 7);
                        x ^= y;
                        x ^= (y >> 26);
                        if (x < 1000)
                        {
                            x = x + 1000;
                        }

                        var rnd_str1 = Convert.ToString(x);
                        rnd_val = Convert.ToInt32(rnd_str1.Substring(rnd_str1.Length - 4, 4) + 1.ToString()) % 20;
                        line_g1[loop_y, loop_x] = line_g1[loop_y, loop_x] - 7 + rnd_val;

                        //乱数生成
                        x ^= (x << 23);
                        x ^= (x >> 7);
                        x ^= y;
                        x ^= (y >> 26);
                        if (x < 1000)
                        {
                            x = x + 1000;
                        }

                        var rnd_str2 = Convert.ToString(x);
                        rnd_val = Convert.ToInt32(rnd_str2.Substring(rnd_str2.Length - 4, 4) + 1.ToString()) % 20;
                        line_b1[loop_y, loop_x] = line_b1[loop_y, loop_x] - 7 + rnd_val;

                        loop_x++;
                    }
                    loop_y++;
                }
            }
            else
            {
                loop_y = 0;

                while (loop_y < Glbl.Image_Y_Height)
                {
                    y = y + Glbl.Image_X_Width + (int)loop_y;
                    loop_x = 0;
                    while (loop_x < Glbl.Image_X_Width)
                    {
                        //乱数生成
                        x ^= (x << 23);
                        x ^= (x >> 7);
                        x ^= y;
                        x ^= (y >> 26);
                        if (x < 1000)
                        {
                            x = x + 1000;
                        }

                        var rnd_str = Convert.ToString(x);
                        rnd_val = Convert.ToInt32(rnd_str.Substring(rnd_str.Length - 4, 4) + 1.ToString()) % 20;
                        // One draw feeds all three channels, so each pixel gets the same offset on
                        // red, green and blue.
                        line_r1[loop_y, loop_x] = line_r1[loop_y, loop_x] - 7 + rnd_val;
                        line_g1[loop_y, loop_x] = line_g1[loop_y, loop_x] - 7 + rnd_val;
                        line_b1[loop_y, loop_x] = line_b1[loop_y, loop_x] - 7 + rnd_val;

                        loop_x++;
                    }
                    loop_y++;
                }
            }

            //*******************************
            // X8n エンジン(左から右 右から左)
            //*******************************
            int walk_y = 0;
            // walk_x and walk_y are the column and row of the current cell. Every cell visited on
            // diagonal i satisfies walk_x + walk_y == i, and bmp_area_check skips those outside
            // the image.
            int walk_x = 0;
            int vector = 0;

            int step_down = 0;
            int step_up = 0;
            // Diagonal i holds the cells whose column plus row equals i. Even diagonals are walked
            // from the top row downward and to the left, odd ones from the bottom row upward and
            // to the right, so consecutive diagonals run in opposite directions.
            for (i = 0; i <= last_diagonal; i++)
            {
                // Lets the form process pending messages between diagonals; a Stop_flag of 2 ends
                // the walk before the next diagonal starts.
                Application.DoEvents();

                if (Glbl.Stop_flag == 2)
                {
                    break;
                }

                // Each diagonal starts with matrix 1 on a down-left walk and matrix 4 on an
                // up-right walk, since the engine picks matrix 1 when dither_vecter1 is 0 and
                // matrix 4 when dither_vecter2 is 1.
                dither_vecter1 = 0;
                dither_vecter2 = 1;

                if (Math.Abs(i) % 2 == 0)
                {
                    // i は偶数 左から右 j 右から左
                    walk_x = i;
                    // Starts at column i in the top row and takes Image_Y_Height steps. With width
                    // 4 and height 3, diagonal 4 visits (4,0), which is skipped, then (3,1) and
                    // (2,2).
                    walk_y = 0;
                    vector = 0;
                    step_down = 0;
                    while (step_down < Glbl.Image_Y_Height)
                    {

                        // An off-image cell with a non-negative column sets dither_vecter1 to 1
                        // and dither_vecter2 to 0, but only while dither_vecter1 is 0. Any other
                        // off-image cell resets them to 0 and 1. This decides which matrix the
                        // next in-image pixel on this diagonal uses.
                        if (bmp_area_check(walk_x, walk_y, 0, 0) == true)
                        {
                            X8n_fs_engine(walk_y, walk_x, vector, col, 0, array_length, Fm1);
                        }
                        else if (dither_vecter1 == 0 && 0 <= walk_x)
                        {
                            dither_vecter1 = 1;
                            dither_vecter2 = 0;
                        }
                        else
                        {
                            dither_vecter1 = 0;
                            dither_vecter2 = 1;
                        }
                        walk_x = walk_x - 1;
                        walk_y = walk_y + 1;
                        step_down++;
                    }
                }
                else
                {
                    // i は奇数 右から左 j 左から右
                    if (Glbl.Stop_flag == 2)
                    {
                        break;
                    }

                    dither_vecter1 = 0;
                    dither_vecter2 = 1;

                    // Starts in the bottom row at column i - (height - 1) and moves up and right
                    // for width + height - 1 steps, covering every row of the diagonal. With width
                    // 4 and height 3, diagonal 1 visits (-1,2), which is skipped, then (0,1) and
                    // (1,0), then cells above the top row, which are skipped.
                    walk_x = (0 - (Glbl.Image_Y_Height - 1)) + i;
                    walk_y = (Glbl.Image_Y_Height - 1);
                    // vector 1 tells the engine this pixel lies on an up-right walk, which selects
                    // matrices 3 and 4.
                    vector = 1;
                    step_up = 0 - (Glbl.Image_Y_Height - 1);
                    while (step_up < Glbl.Image_X_Width)
                    {
                        if (bmp_area_check(walk_x, walk_y, 0, 0) == true)
                        {
                            X8n_fs_engine(walk_y, walk_x, vector, col, 0, array_length, Fm1);
                        }
                        else if (dither_vecter1 == 0 && 0 <= walk_x)
                        {
                            dither_vecter1 = 1;
                            dither_vecter2 = 0;
                        }
                        else
                        {
                            dither_vecter1 = 0;
                            dither_vecter2 = 1;
                        }

                        walk_y = walk_y - 1;
                        walk_x = walk_x + 1;
                        step_up++;
                    }
                }
                // Progress as a percentage plus one, e.g. i = 3, last_diagonal = 6 gives 51. The last diagonal
                // reports 101. The UI is refreshed only when the integer value changes.
                progress_val = (int)((double)i / last_diagonal * 100 + 1);
                if (progress_val != previous_progress)
                {
                    Fm1.progressTxt1_Update(progress_val);
                    Fm1.progressBar1_Update(progress_val);
                    previous_progress = progress_val;
                }
            }

            // On a stop request the pixel array is discarded and the lock is released without
            // copying, so the bitmap keeps its padded, undithered contents.
            if (Glbl.Stop_flag != 2)
            {
                // bitmapにByte配列をコピーする
                System.Runtime.InteropServices.Marshal.Copy(byte_Image_Array, 0, bmp_mem_data.Scan0, byte_Image_Array.Length);
                // The unlock must follow the copy back, because Scan0 is valid only while the bits
                // are locked.
                bmpMem.UnlockBits(bmp_mem_data);

                //*****************************
                // 新しいbitmap描画領域作成
                // 画像の左と上のドットを削除
                //*****************************
                Bitmap bmpMem_new = new System.Drawing.Bitmap(Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
                Bitmap bmpMem2 = new System.Drawing.Bitmap(Fm1.bmp_pic_box2);

                Graphics g = Graphics.FromImage(bmpMem_new);

                // 補完方法を変更（補完方法は正しいか不明です）
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // 変換後の画像をBitmapに描画する
                Rectangle srcRect = new Rectangle(Glbl.ImageLeftTop_W_px, Glbl.ImageLeftTop_H_px, Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
                Rectangle destRect = new Rectangle(0, 0, srcRect.Width, srcRect.Height);
                g.DrawImage(bmpMem2, destRect, srcRect, System.Drawing.GraphicsUnit.Pixel);

                // bmpMem is the old bmp_pic_box2, so it is disposed before the field points at the
                // cropped result.
                bmpMem.Dispose();
                Fm1.bmp_pic_box2 = bmpMem_new;

                // Without half size the cropped bitmap is shown directly; with half size it is
                // first redrawn and expanded below.
                if (Fm1.checkBox5.Checked == false)
                {
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), bmpMem_new);
                }

                if (Fm1.checkBox5.Checked == true)
                {
                    // Redraws the crop from a vertical offset of half the top padding, overwriting
                    // the first draw. Integer division makes a padding of 1 start at row 0 and a
                    // padding of 3 start at row 1.
                    Rectangle srcRect_dst = new Rectangle(Glbl.ImageLeftTop_W_px, Glbl.ImageLeftTop_H_px / 2, Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
                    Rectangle destRect_dst = new Rectangle(0, 0, srcRect_dst.Width, srcRect_dst.Height);
                    g.DrawImage(bmpMem2, destRect_dst, srcRect_dst, System.Drawing.GraphicsUnit.Pixel);


                    Fm1.bmp_pic_box2 = bmpMem_new;



                    // Sets the sizes to the source width and half its height rounded up, so 401
                    // rows give 201, and records the full height before
                    // pc88_deform_image_full_size is called.
                    Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width;
                    if (Fm1.bmp_pic_box1.Height % 2 == 0)
                    {
                        Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height / 2;
                    }
                    else
                    {
                        Glbl.Image_Y_Height = (Fm1.bmp_pic_box1.Height + 1) / 2;
                    }
                    Glbl.Org_image_Y_size = Fm1.bmp_pic_box1.Height;

                    PC8801.pc88_deform_image_full_size(Fm1);
                    Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box2);

                    // Adds the padding back so that the common subtraction after this branch
                    // leaves the half height, 201 in the example above, for imageXY_Update.
                    Glbl.Image_X_Width = Glbl.Image_X_Width + Glbl.ImageLeftTop_W_px;
                    Glbl.Image_Y_Height = Glbl.Image_Y_Height + Glbl.ImageLeftTop_H_px;

                }

                // bmpMem2 and g are disposed only on the finished path, after every draw from
                // them.
                bmpMem2.Dispose();
                g.Dispose();
            }
            else
            {
                bmpMem.UnlockBits(bmp_mem_data);
            }

            // Both paths remove the padding added earlier, so Glbl ends the run with unpadded
            // sizes.
            Glbl.Image_X_Width = Glbl.Image_X_Width - Glbl.ImageLeftTop_W_px;
            Glbl.Image_Y_Height = Glbl.Image_Y_Height - Glbl.ImageLeftTop_H_px;

            Fm1.imageXY_Update(Glbl.Image_X_Width, Glbl.Image_Y_Height);

            // The optional size change and the result copy run on the stopped path as well as the
            // finished one.
            if (Fm1.checkBox12.Checked)
            {
                Fm1.x2_ImageSizeChange(Fm1);
            }

            Fm1.ConvertResult_ImageCopy(Fm1);

            // Shows the last computed progress again: 101 after a full walk, or after a stop the
            // value from the last diagonal that completed.
            Fm1.progressTxt1_Update(progress_val);
            Fm1.progressBar1_Update(progress_val);
        }


        /// <summary>
        /// Two independent auto-properties; C# names are case-sensitive, so RadioButton11 and
        /// radioButton11 hold separate values.
        /// </summary>
        public bool RadioButton11 { set; get; }//パターン
        public bool radioButton11 // get_set
        {
            get; set;
        }

        /// <summary>
        /// Quantises the pixel at column i, row j of byte_Image_Array and diffuses its error.
        /// vector is 0 on down-left walks and 1 on up-right walks. The color_mode parameter hides
        /// the field of the same name, and Painting passes col for both.
        /// </summary>
        public void X8n_fs_engine(int j, int i, int vector, int color_mode, int array_rotate_flag, long pixsize, Form1 Fm1)
        {
            // The per-pixel fields are reset here. Only diff_R, diff_G, diff_B and the matrix
            // selectors carry over from the previous pixel into this one.
            color_R_mono = 0;
            color_G_mono = 0;
            color_B_mono = 0;

            k = 0;
            rgb_count = 0;
            loop_cnt = 0;

            int local_e = 0;
            int local_m = 0;
            int local_n = 0;
            int local_p = 0;

            //************************
            // X8 LUT
            //************************
            float matrix_val = 0;
            // Default divisor, overwritten for modes 0 to 5 by color_max_change1; only a mode
            // outside that range keeps 23.6 for a colour pixel.
            fs_div = 23.6F;

            // Painting always passes 0 here, so this early return is not reached from that caller.
            if (array_rotate_flag == 1)
            {
                return;
            }


            var thistask = new object();
            lock (thistask)
            {
                //************************
                // X16 LUT
                // 初期値0
                //************************
                Glbl.X8nFS_COLOR_SET(color_mode);
                Glbl.X8nFS_PAINT_COLOR_SET(color_mode);
                Glbl.X8nFS_MONO_SET(color_mode);
                Glbl.X8nFS_PAINT_MONO_SET(color_mode);
            }
            lock (thistask)
            {
                //上-----
                color_B = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4)];
                color_G = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 1];
                color_R = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 2];
                color_A = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 3];

                color_A = color_A & 0xff;
                color_R = color_R & 0xff;
                color_G = color_G & 0xff;
                color_B = color_B & 0xff;

                color_R_mono = color_R;
                color_G_mono = color_G;
                color_B_mono = color_B;

                // Keeps the untouched values for the near-black, white and blackout tests, which
                // run after the curves have changed the working channels.
                color_R_org = color_R;
                color_G_org = color_G;
                color_B_org = color_B;
            }
            lock (thistask)
            {
                // Each mode applies one curve to the colour channels and a separate one to the
                // mono copies; some modes then compress values above a knee.
                switch (color_mode)
                {
                    case 0:
                        // Mode 0 pulls midtones down and leaves the ends alone: it subtracts 0.47
                        // times the distance to the nearer end. So 128 becomes 128 - 60 = 68,
                        // while 0 and 255 stay put. A value of 200 becomes 174, and the knee below
                        // maps it to 170.
                        color_R = color_R - (int)((128 - Math.Abs(128 - color_R)) * 0.47);
                        color_G = color_G - (int)((128 - Math.Abs(128 - color_G)) * 0.47);
                        color_B = color_B - (int)((128 - Math.Abs(128 - color_B)) * 0.47);

                        color_R_mono = color_R_mono - (int)((128 - Math.Abs(128 - color_R_mono)) * 0.55);
                        color_G_mono = color_G_mono - (int)((128 - Math.Abs(128 - color_G_mono)) * 0.55);
                        color_B_mono = color_B_mono - (int)((128 - Math.Abs(128 - color_B_mono)) * 0.55);
                        //PC-8801mkⅡSR
                        if (color_R > 107)
                        {
                            color_R = (int)((color_R - 107) * 0.95) + 107;
                        }
                        if (color_G > 107)
                        {
                            color_G = (int)((color_G - 107) * 0.95) + 107;
                        }
                        if (color_B > 107)
                        {
                            color_B = (int)((color_B - 107) * 0.95) + 107;
                        }

                        if (color_R_mono > 107)
                        {
                            color_R_mono = (int)((color_R_mono - 107) * 0.97) + 107;
                        }
                        if (color_G_mono > 107)
                        {
                            color_G_mono = (int)((color_G_mono - 107) * 0.97) + 107;
                        }
                        if (color_B_mono > 107)
                        {
                            color_B_mono = (int)((color_B_mono - 107) * 0.97) + 107;
                        }

                        break;

                    case 1:

                        // Mode 1 uses a power curve: the value divided by 260, raised to 1/0.54
                        // and scaled by 248. So 128 becomes 66, and 255 becomes 239, which the
                        // knee then compresses to 228.
                        color_R = (int)(Math.Pow((double)color_R / 260, 1 / 0.54) * 248);
                        color_G = (int)(Math.Pow((double)color_G / 260, 1 / 0.54) * 248);
                        color_B = (int)(Math.Pow((double)color_B / 260, 1 / 0.54) * 248);

                        // Mode 1's mono curve divides by 232, so a raw 232 maps to 254 and 255
                        // maps to 287; the knee reduces that to 276, and the later clamp to 255.
                        color_R_mono = (int)(Math.Pow((double)color_R_mono / 232, 1 / 0.76) * 254);
                        color_G_mono = (int)(Math.Pow((double)color_G_mono / 232, 1 / 0.76) * 254);
                        color_B_mono = (int)(Math.Pow((double)color_B_mono / 232, 1 / 0.76) * 254);

                        if (color_R > 107)
                        {
                            color_R = (int)((color_R - 107) * 0.92) + 107;
                        }
                        if (color_G > 107)
                        {
                            color_G = (int)((color_G - 107) * 0.92) + 107;
                        }
                        if (color_B > 107)
                        {
                            color_B = (int)((color_B - 107) * 0.92) + 107;
                        }

                        if (color_R_mono > 107)
                        {
                            color_R_mono = (int)((color_R_mono - 107) * 0.94) + 107;
                        }
                        if (color_G_mono > 107)
                        {
                            color_G_mono = (int)((color_G_mono - 107) * 0.94) + 107;
                        }
                        if (color_B_mono > 107)
                        {
                            color_B_mono = (int)((color_B_mono - 107) * 0.94) + 107;
                        }
                        break;

                    case 2:

                        // Mode 2 compresses only the colour channels above 127, by 0.51, so 200
                        // becomes 37 + 127 = 164; mode 3 does the same with 0.61. Neither mode
                        // applies a knee to its mono copies.
                        color_R = (int)(Math.Pow((double)color_R / 255, 1 / 0.58) * 251);
                        color_G = (int)(Math.Pow((double)color_G / 255, 1 / 0.58) * 251);
                        color_B = (int)(Math.Pow((double)color_B / 255, 1 / 0.58) * 251);

                        color_R_mono = (int)(Math.Pow((double)color_R_mono / 295, 1 / 0.51) * 261);
                        color_G_mono = (int)(Math.Pow((double)color_G_mono / 295, 1 / 0.51) * 261);
                        color_B_mono = (int)(Math.Pow((double)color_B_mono / 295, 1 / 0.51) * 261);

                        //PC-8801mkⅡSR
                        if (color_R > 127)
                        {
                            color_R = (int)((color_R - 127) * 0.51) + 127;
                        }
                        if (color_G > 127)
                        {
                            color_G = (int)((color_G - 127) * 0.51) + 127;
                        }
                        if (color_B > 127)
                        {
                            color_B = (int)((color_B - 127) * 0.51) + 127;
                        }
                        break;

                    case 3:

                        color_R = (int)(Math.Pow((double)color_R / 258, 1 / 0.58) * 255);
                        color_G = (int)(Math.Pow((double)color_G / 258, 1 / 0.58) * 255);
                        color_B = (int)(Math.Pow((double)color_B / 258, 1 / 0.58) * 255);

                        color_R_mono = (int)(Math.Pow((double)color_R_mono / 265, 1 / 0.56) * 249);
                        color_G_mono = (int)(Math.Pow((double)color_G_mono / 265, 1 / 0.56) * 249);
                        color_B_mono = (int)(Math.Pow((double)color_B_mono / 265, 1 / 0.56) * 249);
                        //PC-9801
                        if (color_R > 127)
                        {
                            color_R = (int)((color_R - 127) * 0.61) + 127;
                        }
                        if (color_G > 127)
                        {
                            color_G = (int)((color_G - 127) * 0.61) + 127;
                        }
                        if (color_B > 127)
                        {
                            color_B = (int)((color_B - 127) * 0.61) + 127;
                        }
                        break;

                    case 4:

                        // Modes 4 and 5 apply only power curves, with no knee.
                        color_R = (int)(Math.Pow((double)color_R / 297, 1 / 0.58) * 253);
                        color_G = (int)(Math.Pow((double)color_G / 297, 1 / 0.58) * 253);
                        color_B = (int)(Math.Pow((double)color_B / 297, 1 / 0.58) * 253);

                        // Mode 4's mono divisor of 327 exceeds 255, so even a raw 255 maps only to
                        // 174.
                        color_R_mono = (int)(Math.Pow((double)color_R_mono / 327, 1 / 0.77) * 241);
                        color_G_mono = (int)(Math.Pow((double)color_G_mono / 327, 1 / 0.77) * 241);
                        color_B_mono = (int)(Math.Pow((double)color_B_mono / 327, 1 / 0.77) * 241);

                        break;

                    case 5:

                        color_R = (int)(Math.Pow((color_R + 0.2) / 270, 1 / 0.68) * 233);
                        color_G = (int)(Math.Pow((color_G + 0.2) / 270, 1 / 0.68) * 233);
                        color_B = (int)(Math.Pow((color_B + 0.2) / 270, 1 / 0.68) * 233);

                        // Mode 5's mono exponent, 1/1.13, is the only one in this switch below 1;
                        // 128 maps to 124 on a scale of 246.
                        color_R_mono = (int)(Math.Pow((color_R_mono + 0.1) / 277, 1 / 1.13) * 246);
                        color_G_mono = (int)(Math.Pow((color_G_mono + 0.1) / 277, 1 / 1.13) * 246);
                        color_B_mono = (int)(Math.Pow((color_B_mono + 0.1) / 277, 1 / 1.13) * 246);

                        break;

                    default:


                        // Any other mode uses the mode 0 shape with 0.51 on the colour channels
                        // and no knee.
                        color_R = color_R - (int)((128 - Math.Abs(128 - color_R)) * 0.51);
                        color_G = color_G - (int)((128 - Math.Abs(128 - color_G)) * 0.51);
                        color_B = color_B - (int)((128 - Math.Abs(128 - color_B)) * 0.51);

                        color_R_mono = color_R_mono - (int)((128 - Math.Abs(128 - color_R_mono)) * 0.55);
                        color_G_mono = color_G_mono - (int)((128 - Math.Abs(128 - color_G_mono)) * 0.55);
                        color_B_mono = color_B_mono - (int)((128 - Math.Abs(128 - color_B_mono)) * 0.55);
                        break;


                }
            }

            //Gamma Pulse　＋

            if (Glbl.Gamma_Pluse_or_Minus <= 0)
            {
                // With a zero or negative setting, the midtone term times the setting times 0.1 is
                // subtracted, which brightens. Only one of each channel's two tests fires, because
                // brightening a value of 128 or more cannot take it below 128. A setting of -2
                // turns 100 into 100 + 20 = 120.
                if (color_R >= 128)
                {
                    color_R = color_R - (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.1);
                }
                if (color_G >= 128)
                {
                    color_G = color_G - (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.1);
                }
                if (color_B >= 128)
                {
                    color_B = color_B - (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.1);
                }

                if (color_R < 128)
                {
                    color_R = color_R - (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.1);
                }
                if (color_G < 128)
                {
                    color_G = color_G - (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.1);
                }
                if (color_B < 128)
                {
                    color_B = color_B - (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.1);
                }

            }
            else
            {
                // A positive setting darkens instead, with factor 0.05. The below-128 test comes
                // first, so a darkened low value is not adjusted again. A setting of 2 turns 100
                // into 90.
                if (color_R < 128)
                {
                    color_R = color_R - (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.05);
                }
                if (color_G < 128)
                {
                    color_G = color_G - (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.05);
                }
                if (color_B < 128)
                {
                    color_B = color_B - (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.05);
                }

                if (color_R >= 128)
                {
                    color_R = color_R - (int)((128 - Math.Abs(128 - color_R)) * Glbl.Gamma_Pluse_or_Minus * 0.05);
                }
                if (color_G >= 128)
                {
                    color_G = color_G - (int)((128 - Math.Abs(128 - color_G)) * Glbl.Gamma_Pluse_or_Minus * 0.05);
                }
                if (color_B >= 128)
                {
                    color_B = color_B - (int)((128 - Math.Abs(128 - color_B)) * Glbl.Gamma_Pluse_or_Minus * 0.05);
                }
            }

            lock (thistask)
            {
                // Clamps both sets of channels to 0..255 before the segment search, since the
                // gamma step can push values outside that range.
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

                if (color_R_mono < 0)
                {
                    color_R_mono = 0;
                }
                if (color_G_mono < 0)
                {
                    color_G_mono = 0;
                }
                if (color_B_mono < 0)
                {
                    color_B_mono = 0;
                }

                if (color_R_mono > 255)
                {
                    color_R_mono = 255;
                }
                if (color_G_mono > 255)
                {
                    color_G_mono = 255;
                }
                if (color_B_mono > 255)
                {
                    color_B_mono = 255;
                }

                // 左から右
                if (vector == 0)
                { //X8nFS_COLOR_SEGMENT
                    if (Glbl.Image_X_Width > Glbl.Image_Y_Height)
                    {
                        local_m = Glbl.Image_Y_Height - 1;
                        local_e = (Glbl.Image_Y_Height - 1) - j;
                    }
                    else
                    {
                        local_m = Glbl.Image_X_Width - 1;
                        local_e = (Glbl.Image_X_Width - 1) - i;
                    }
                    // Segment search: each pass loads the bounds for k and k + 1, adjusts them,
                    // may nudge one channel, then tests. convert_color either advances k or ends
                    // the loop by setting loop_cnt to 255. It ends only on a match or on a segment
                    // whose max_color is 0, so the segment table must reach 0.
                    while (loop_cnt < 255)
                    {
                        max_color = Glbl.X8nFS_COLOR_SEGMENT(k);
                        min_color = Glbl.X8nFS_COLOR_SEGMENT(k + 1);

                        color_max_change1();
                        expand_mono_color_area(i, j);
                        convert_color(i, j);
                    }
                    // Resets the search state so the grey pass starts from segment 0 with
                    // rgb_count 0, which convert_mono_color requires.
                    k = 0;
                    loop_cnt = 0;
                    rgb_count = 0;
                    // グレースケール処理
                    if (color_R == color_G && color_R == color_B)
                    {
                        // Runs only when the colour search left equal channels, which includes the
                        // all-zero result. convert_mono_color stops the loop on a grey match. If
                        // the list reaches max_color 0 without one, the pixel takes that segment's
                        // grey paint colour. k advances on every pass.
                        while (loop_cnt < 255)
                        {
                            max_color = Glbl.X8nFS_MONO_SEGMENT(k);
                            min_color = Glbl.X8nFS_MONO_SEGMENT(k + 1);

                            //以下の数値が少ないほどキツくなる（小さい値で固める）
                            fs_div = 21.6F;

                            // color_max_change2 overwrites the 21.6 just set for modes 0 to 5, so
                            // 21.6 applies only to other modes.
                            color_max_change2();
                            convert_mono_color(i, j);
                            if (max_color <= 0 && rgb_count == 0)
                            {


                                color_R = Glbl.X8n_PAINT_COLOR_M(k);
                                color_G = Glbl.X8n_PAINT_COLOR_M(k);
                                color_B = Glbl.X8n_PAINT_COLOR_M(k);

                                loop_cnt = 255;
                            }
                            k++;
                        }
                    }

                    // Source pixels with every channel at 5 or less become black. The error
                    // already in diff_R, diff_G and diff_B is left as computed, so it still
                    // spreads to neighbours.
                    if (color_R_org <= 5 && color_G_org <= 5 && color_B_org <= 5)
                    {
                        color_R = 0;
                        color_G = 0;
                        color_B = 0;
                    }




                    //********************************
                    // X8n 誤差拡散マトリックス
                    //********************************
                    if (dither_vecter1 == 0)
                    {
                        // Spreads the error over a 7x7 window centred on this pixel: entry (p, n)
                        // targets column i + n - 3, row j + p - 3. Entries that are 0 or above 33
                        // are skipped and the rest are halved. Each target gains diff / fs_div *
                        // weight, rounded by Convert.ToInt32. With diff_R 43, fs_div 18.4 and a
                        // table entry of 10, red gains 43 / 18.4 * 5 = 11.7, stored as 12.
                        local_p = 0;
                        while (local_p < 7)
                        {
                            local_n = 0;

                            while (local_n < 7)
                            {
                                matrix_val = Glbl.fs_matrix_get(local_p, local_n, 1);
                                if (matrix_val <= 33 && matrix_val != 0)
                                {
                                    matrix_val = matrix_val / 2;

                                    // Targets outside the padded image are skipped, so an edge
                                    // pixel loses the part of its error that would land outside.
                                    if (bmp_area_check(i + local_n - 3, j + local_p - 3, local_e, local_m) == true)
                                    {
                                        line_r1[j + local_p - 3, i + local_n - 3] = line_r1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_R / fs_div * matrix_val);
                                        line_g1[j + local_p - 3, i + local_n - 3] = line_g1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_G / fs_div * matrix_val);
                                        line_b1[j + local_p - 3, i + local_n - 3] = line_b1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_B / fs_div * matrix_val);
                                    }

                                    local_n++;
                                    continue;
                                }
                                local_n++;
                            }
                            local_p++;
                        }

                        // Switches to matrix 2 for the next pixel on this diagonal, unless
                        // Painting resets the selector first.
                        dither_vecter1 = 1;
                    }
                    else
                    {
                        // Matrix 2 is used here, and the selector then switches back to matrix 1
                        // for the next pixel.
                        local_p = 0;

                        while (local_p < 7)
                        {
                            local_n = 0;

                            while (local_n < 7)
                            {
                                matrix_val = Glbl.fs_matrix_get(local_p, local_n, 2);
                                if (matrix_val <= 33 && matrix_val != 0)
                                {
                                    matrix_val = matrix_val / 2;

                                    if (bmp_area_check(i + local_n - 3, j + local_p - 3, local_e, local_m) == true)
                                    {
                                        line_r1[j + local_p - 3, i + local_n - 3] = line_r1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_R / fs_div * matrix_val);
                                        line_g1[j + local_p - 3, i + local_n - 3] = line_g1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_G / fs_div * matrix_val);
                                        line_b1[j + local_p - 3, i + local_n - 3] = line_b1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_B / fs_div * matrix_val);
                                    }

                                    local_n++;
                                    continue;
                                }
                                local_n++;
                            }
                            local_p++;
                        }
                        dither_vecter1 = 0;
                    }
                }


                // 右から左
                if (vector == 1)
                {
                    //X8nFS_COLOR_SEGMENT
                    if (Glbl.Image_X_Width > Glbl.Image_Y_Height)
                    {
                        local_m = Glbl.Image_Y_Height;
                        local_e = j;
                    }
                    else
                    {
                        local_m = Glbl.Image_X_Width;
                        local_e = i;
                    }

                    k = 0;

                    loop_cnt = 0;
                    rgb_count = 0;
                    while (loop_cnt < 255)
                    {
                        max_color = Glbl.X8nFS_COLOR_SEGMENT(k);
                        min_color = Glbl.X8nFS_COLOR_SEGMENT(k + 1);

                        color_max_change1();
                        expand_mono_color_area(i, j);
                        convert_color(i, j);
                    }
                    k = 0;

                    loop_cnt = 0;
                    rgb_count = 0;
                    // グレースケール処理
                    if (color_R == color_G && color_R == color_B)
                    {
                        while (loop_cnt < 255)
                        {
                            max_color = Glbl.X8nFS_MONO_SEGMENT(k);
                            min_color = Glbl.X8nFS_MONO_SEGMENT(k + 1);


                            //以下の数値が少ないほどキツくなる（小さい値で固める）
                            fs_div = 21.6F;

                            color_max_change2();
                            convert_mono_color(i, j);

                            //色の飽和が0だったら絶対にモノクロ化
                            if (max_color <= 0 && rgb_count == 0)
                            {
                                color_R = Glbl.X8n_PAINT_COLOR_M(k);
                                color_G = Glbl.X8n_PAINT_COLOR_M(k);
                                color_B = Glbl.X8n_PAINT_COLOR_M(k);

                                loop_cnt = 255;
                            }
                            k++;
                        }
                    }

                    //********************************
                    // X8nFS_ マトリックス
                    //********************************
                    if (dither_vecter2 == 0)
                    {
                        // Up-right pixels alternate between matrices 3 and 4, with the same
                        // window, weighting and bounds rules as matrices 1 and 2.
                        for (local_p = 0; local_p < 7; local_p++)
                        {
                            for (local_n = 0; local_n < 7; local_n++)
                            {
                                matrix_val = Glbl.fs_matrix_get(local_p, local_n, 3);
                                if (matrix_val <= 33 && matrix_val != 0)
                                {
                                    matrix_val = matrix_val / 2;

                                    if (bmp_area_check(i + local_n - 3, j + local_p - 3, local_e, local_m) == true)
                                    {
                                        line_r1[j + local_p - 3, i + local_n - 3] = line_r1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_R / fs_div * matrix_val);
                                        line_g1[j + local_p - 3, i + local_n - 3] = line_g1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_G / fs_div * matrix_val);
                                        line_b1[j + local_p - 3, i + local_n - 3] = line_b1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_B / fs_div * matrix_val);
                                    }
                                }
                            }
                        }
                        dither_vecter2 = 1;
                    }
                    else
                    {
                        for (local_p = 0; local_p < 7; local_p++)
                        {
                            for (local_n = 0; local_n < 7; local_n++)
                            {
                                matrix_val = Glbl.fs_matrix_get(local_p, local_n, 4);
                                if (matrix_val <= 33 && matrix_val != 0)
                                {
                                    matrix_val = matrix_val / 2;

                                    if (bmp_area_check(i + local_n - 3, j + local_p - 3, local_e, local_m) == true)
                                    {
                                        line_r1[j + local_p - 3, i + local_n - 3] = line_r1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_R / fs_div * matrix_val);
                                        line_g1[j + local_p - 3, i + local_n - 3] = line_g1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_G / fs_div * matrix_val);
                                        line_b1[j + local_p - 3, i + local_n - 3] = line_b1[j + local_p - 3, i + local_n - 3] + Convert.ToInt32(diff_B / fs_div * matrix_val);
                                    }
                                }
                            }
                        }
                        dither_vecter2 = 0;
                    }
                }



                //α系アルファ値固定
                if (Glbl.Alpha_color_max_flag == true)
                {
                    // Forces full opacity when the flag is set; otherwise the source alpha is
                    // written back as read.
                    color_A = 255;
                }

                if (Glbl.White_RGB255_flag == true)
                {
                    // The white test uses the untouched source, with the threshold lowered by 2
                    // for red and 1 for green; with a threshold of 250, a source of 248, 249, 250
                    // becomes pure white. It runs after diffusion, so the error already sent to
                    // neighbours is unchanged.
                    if (color_R_org >= Glbl.White_Color_threshold - 2 && color_G_org >= Glbl.White_Color_threshold - 1 && color_B_org >= Glbl.White_Color_threshold)
                    {
                        color_R = 255;
                        color_G = 255;
                        color_B = 255;
                    }
                }

                // Clamps again before the byte casts, which would otherwise wrap values outside
                // 0..255.
                if (color_R < 0) { color_R = 0; }
                if (color_G < 0) { color_G = 0; }
                if (color_B < 0) { color_B = 0; }

                if (color_R > 255) { color_R = 255; }
                if (color_G > 255) { color_G = 255; }
                if (color_B > 255) { color_B = 255; }

                //X8n  RGB配列セット
                byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4)] = (byte)color_B;
                byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 1] = (byte)color_G;
                byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 2] = (byte)color_R;
                byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 3] = (byte)color_A;

            }
        }

        /// <summary>
        /// Tests segment k against each channel plus its accumulator. If any channel fits, every
        /// fitting channel takes the segment's paint colour, and its error becomes its distance
        /// above min_color plus a share of the accumulator. Every other channel becomes 0 and
        /// carries a fraction of the previous diff plus its full value. If none fits, a nonzero
        /// max_color moves on to the next segment. A zero max_color ends the search with all
        /// channels black and their full values as error.
        /// </summary>
        public void convert_color(int local_i, int local_j)
        {
            switch (color_mode)
            {

                // Modes 0 and the default add the accumulator to max_color on the upper test and
                // to the channel on the lower test. Modes 1 to 5 add it to the channel in both
                // tests.
                case 0:
                    if ((max_color + line_r1[local_j, local_i] >= color_R && color_R + line_r1[local_j, local_i] >= min_color) ||
                    (max_color + line_g1[local_j, local_i] >= color_G && color_G + line_g1[local_j, local_i] >= min_color) ||
                    (max_color + line_b1[local_j, local_i] >= color_B && color_B + line_b1[local_j, local_i] >= min_color))
                    {
                        if (max_color + line_r1[local_j, local_i] >= color_R && color_R + line_r1[local_j, local_i] >= min_color)
                        {
                            // Example: min_color 120, color_R 150 and accumulator -6 give 30 +
                            // (int)(-2.82) = 30 - 2 = 28.
                            diff_R = (color_R - min_color) + (int)((line_r1[local_j, local_i]) * 0.47);
                            color_R = Glbl.X8n_PAINT_COLOR_R(k);
                        }
                        else
                        {
                            // The previous diff_R is kept at 14 percent, so 50 becomes 7, before
                            // this channel's value and accumulator are added.
                            diff_R = (int)(diff_R * 0.14) + color_R + line_r1[local_j, local_i];
                            color_R = 0;
                        }

                        if (max_color + line_g1[local_j, local_i] >= color_G && color_G + line_g1[local_j, local_i] >= min_color)
                        {
                            diff_G = (color_G - min_color) + (int)((line_g1[local_j, local_i]) * 0.47);
                            color_G = Glbl.X8n_PAINT_COLOR_G(k);
                        }
                        else
                        {
                            diff_G = (int)(diff_G * 0.14) + color_G + line_g1[local_j, local_i];
                            color_G = 0;
                        }

                        if (max_color + line_b1[local_j, local_i] >= color_B && color_B + line_b1[local_j, local_i] >= min_color)
                        {
                            diff_B = (color_B - min_color) + (int)((line_b1[local_j, local_i]) * 0.47);
                            color_B = Glbl.X8n_PAINT_COLOR_B(k);
                        }
                        else
                        {
                            diff_B = (int)(diff_B * 0.14) + color_B + line_b1[local_j, local_i];
                            color_B = 0;
                        }

                        // Setting loop_cnt to 255 ends the engine's while loop, with k left on the
                        // matched segment.
                        loop_cnt = 255;
                        break;
                    }
                    else if (max_color != 0)
                    {
                        // Only k changes, so the engine reloads the bounds for the next segment
                        // and tests again.
                        k++;
                        break;
                    }
                    else
                    {
                        // End of the segment list: every channel goes black, and its whole value
                        // plus accumulator becomes error.
                        diff_R = color_R + line_r1[local_j, local_i];
                        diff_G = color_G + line_g1[local_j, local_i];
                        diff_B = color_B + line_b1[local_j, local_i];
                        color_R = 0;
                        color_G = 0;
                        color_B = 0;

                        loop_cnt = 255;
                        break;
                    }

                case 1:
                    if ((max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color) ||
                    (max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color) ||
                    (max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color))
                    {
                        if (max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color)
                        {
                            // Mode 1 amplifies the accumulator by 1.18 in the error, so an
                            // accumulator of 10 adds 11.
                            diff_R = color_R - min_color + (int)((line_r1[local_j, local_i]) * 1.18);
                            color_R = Glbl.X8n_PAINT_COLOR_R(k);
                        }
                        else
                        {
                            diff_R = (int)(diff_R * 0.14) + color_R + line_r1[local_j, local_i];
                            color_R = 0;
                        }

                        if (max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color)
                        {
                            diff_G = color_G - min_color + (int)((line_g1[local_j, local_i]) * 1.18);
                            color_G = Glbl.X8n_PAINT_COLOR_G(k);
                        }
                        else
                        {
                            diff_G = (int)(diff_G * 0.14) + color_G + line_g1[local_j, local_i];
                            color_G = 0;
                        }

                        if (max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color)
                        {
                            diff_B = color_B - min_color + (int)((line_b1[local_j, local_i]) * 1.18);
                            color_B = Glbl.X8n_PAINT_COLOR_B(k);
                        }
                        else
                        {
                            diff_B = (int)(diff_B * 0.14) + color_B + line_b1[local_j, local_i];
                            color_B = 0;
                        }

                        loop_cnt = 255;
                        break;
                    }
                    else if (max_color != 0)
                    {
                        k++;
                        break;
                    }
                    else
                    {
                        diff_R = color_R + line_r1[local_j, local_i];
                        diff_G = color_G + line_g1[local_j, local_i];
                        diff_B = color_B + line_b1[local_j, local_i];
                        color_R = 0;
                        color_G = 0;
                        color_B = 0;

                        loop_cnt = 255;
                        break;
                    }

                case 2:
                case 3:
                    if ((max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color) ||
                    (max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color) ||
                    (max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color))
                    {
                        if (max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color)
                        {
                            // Modes 2 and 3 keep a sixth of the accumulator, truncated toward
                            // zero, so -6 adds -1 and 4 adds 0. Channels that miss keep 35 percent
                            // of the previous diff.
                            diff_R = color_R - min_color + line_r1[local_j, local_i] / 6;

                            color_R = Glbl.X8n_PAINT_COLOR_R(k);
                        }
                        else
                        {
                            diff_R = (int)(diff_R * 0.35) + color_R + line_r1[local_j, local_i];
                            color_R = 0;
                        }

                        if (max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color)
                        {
                            diff_G = color_G - min_color + line_g1[local_j, local_i] / 6;
                            color_G = Glbl.X8n_PAINT_COLOR_G(k);
                        }
                        else
                        {
                            diff_G = (int)(diff_G * 0.35) + color_G + line_g1[local_j, local_i];
                            color_G = 0;
                        }

                        if (max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color)
                        {
                            diff_B = color_B - min_color + line_b1[local_j, local_i] / 6;
                            color_B = Glbl.X8n_PAINT_COLOR_B(k);
                        }
                        else
                        {
                            diff_B = (int)(diff_B * 0.35) + color_B + line_b1[local_j, local_i];
                            color_B = 0;
                        }

                        loop_cnt = 255;
                        break;
                    }
                    else if (max_color != 0)
                    {
                        k++;
                        break;
                    }
                    else
                    {
                        diff_R = color_R + line_r1[local_j, local_i];
                        diff_G = color_G + line_g1[local_j, local_i];
                        diff_B = color_B + line_b1[local_j, local_i];
                        color_R = 0;
                        color_G = 0;
                        color_B = 0;

                        loop_cnt = 255;
                        break;
                    }

                case 4:
                case 5:
                    if ((max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color) ||
                    (max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color) ||
                    (max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color))
                    {
                        if (max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color)
                        {
                            // Modes 4 and 5 keep half the accumulator; channels that miss keep 15
                            // percent of the previous diff.
                            diff_R = color_R - min_color + line_r1[local_j, local_i] / 2;
                            color_R = Glbl.X8n_PAINT_COLOR_R(k);
                        }
                        else
                        {
                            diff_R = (int)(diff_R * 0.15) + color_R + line_r1[local_j, local_i];
                            color_R = 0;
                        }

                        if (max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color)
                        {
                            diff_G = color_G - min_color + line_g1[local_j, local_i] / 2;
                            color_G = Glbl.X8n_PAINT_COLOR_G(k);
                        }
                        else
                        {
                            diff_G = (int)(diff_G * 0.15) + color_G + line_g1[local_j, local_i];
                            color_G = 0;
                        }

                        if (max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color)
                        {
                            diff_B = color_B - min_color + line_b1[local_j, local_i] / 2;
                            color_B = Glbl.X8n_PAINT_COLOR_B(k);
                        }
                        else
                        {
                            diff_B = (int)(diff_B * 0.15) + color_B + line_b1[local_j, local_i];
                            color_B = 0;
                        }

                        loop_cnt = 255;
                        break;
                    }
                    else if (max_color != 0)
                    {
                        k++;
                        break;
                    }
                    else
                    {
                        diff_R = color_R + line_r1[local_j, local_i];
                        diff_G = color_G + line_g1[local_j, local_i];
                        diff_B = color_B + line_b1[local_j, local_i];
                        color_R = 0;
                        color_G = 0;
                        color_B = 0;

                        loop_cnt = 255;
                        break;
                    }

                default:
                    if ((max_color + line_r1[local_j, local_i] >= color_R && color_R + line_r1[local_j, local_i] >= min_color) ||
                    (max_color + line_g1[local_j, local_i] >= color_G && color_G + line_g1[local_j, local_i] >= min_color) ||
                    (max_color + line_b1[local_j, local_i] >= color_B && color_B + line_b1[local_j, local_i] >= min_color))
                    {
                        if (max_color + line_r1[local_j, local_i] >= color_R && color_R + line_r1[local_j, local_i] >= min_color)
                        {
                            diff_R = color_R - min_color + (int)((line_r1[local_j, local_i] * 0.47));
                            color_R = Glbl.X8n_PAINT_COLOR_R(k);
                        }
                        else
                        {
                            // The default mode keeps 31 percent of the previous diff for channels
                            // that miss.
                            diff_R = (int)(diff_R * 0.31) + color_R + line_r1[local_j, local_i];
                            color_R = 0;
                        }

                        if (max_color + line_g1[local_j, local_i] >= color_G && color_G + line_g1[local_j, local_i] >= min_color)
                        {
                            diff_G = color_G - min_color + (int)(line_g1[local_j, local_i] * 0.47);
                            color_G = Glbl.X8n_PAINT_COLOR_G(k);
                        }
                        else
                        {
                            diff_G = (int)(diff_G * 0.31) + color_G + line_g1[local_j, local_i];
                            color_G = 0;
                        }

                        if (max_color + line_b1[local_j, local_i] >= color_B && color_B + line_b1[local_j, local_i] >= min_color)
                        {
                            diff_B = color_B - min_color + (int)(line_b1[local_j, local_i] * 0.47);
                            color_B = Glbl.X8n_PAINT_COLOR_B(k);
                        }
                        else
                        {
                            diff_B = (int)(diff_B * 0.31) + color_B + line_b1[local_j, local_i];
                            color_B = 0;
                        }

                        loop_cnt = 255;
                        break;
                    }
                    else if (max_color != 0)
                    {
                        k++;
                        break;
                    }
                    else
                    {
                        diff_R = color_R + line_r1[local_j, local_i];
                        diff_G = color_G + line_g1[local_j, local_i];
                        diff_B = color_B + line_b1[local_j, local_i];
                        color_R = 0;
                        color_G = 0;
                        color_B = 0;

                        loop_cnt = 255;
                        break;
                    }
            }
        }

        /// <summary>
        /// Grey matching for a pixel whose quantised channels are equal while rgb_count is still 0.
        /// It averages the three mono values plus the three accumulators and tests that average
        /// against segment k. On a match, every channel takes the grey paint colour, the error
        /// folds in part of the previous diff, and loop_cnt and rgb_count are set so the engine's
        /// grey loop stops. A miss changes nothing, and the engine advances k.
        /// </summary>
        public void convert_mono_color(int local_i, int local_j)
        {
            switch (color_mode)
            {

                case 0:
                    // Example: mono values of 100 each and accumulators of -6 each sum to 282,
                    // which averages 94 with integer division. In a segment from 80 to 120 this
                    // matches, and each diff becomes (int)(diff * 1.27) + 282 / 5 - 80, that is
                    // (int)(diff * 1.27) - 24.
                    if (color_R == color_G && color_R == color_B && rgb_count == 0 &&
                    max_color >= ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 &&
                    ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 >= min_color)
                    {
                        color_R = Glbl.X8n_PAINT_COLOR_M(k);
                        color_G = Glbl.X8n_PAINT_COLOR_M(k);
                        color_B = Glbl.X8n_PAINT_COLOR_M(k);
                        diff_R = (int)(diff_R * 1.27) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 5 - min_color);
                        diff_G = (int)(diff_G * 1.27) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 5 - min_color);
                        diff_B = (int)(diff_B * 1.27) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 5 - min_color);

                        loop_cnt = 255;
                        rgb_count = 3;
                    }
                    break;

                case 1:
                    // Mode 1 divides the mono sum and the accumulator sum by 3 separately. With
                    // monos 100 each and accumulators -7, -6, -6 this gives 100 + (-6) = 94, where
                    // a single division of 281 by 3 would give 93.
                    if (color_R == color_G && color_R == color_B && rgb_count == 0 && max_color >= ((color_R_mono + color_G_mono + color_B_mono) / 3) + (line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 && ((color_R_mono + color_G_mono + color_B_mono) / 3) + (line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 >= min_color)
                    {
                        color_R = Glbl.X8n_PAINT_COLOR_M(k);
                        color_G = Glbl.X8n_PAINT_COLOR_M(k);
                        color_B = Glbl.X8n_PAINT_COLOR_M(k);
                        diff_R = (int)(diff_R * 0.36) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_G = (int)(diff_G * 0.36) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_B = (int)(diff_B * 0.36) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);

                        // If the source plus the new error minus the accumulator stays below 246
                        // on every channel and the segment floor is 20 or less, the pixel is
                        // forced black and its mono copies are zeroed.
                        if (color_R_org + diff_R - line_r1[local_j, local_i] < 246 && color_G_org + diff_G - line_g1[local_j, local_i] < 246 && color_B_org + diff_B - line_b1[local_j, local_i] < 246 && min_color <= 20)
                        {
                            color_R = 0;
                            color_G = 0;
                            color_B = 0;
                            color_R_mono = 0;
                            color_G_mono = 0;
                            color_B_mono = 0;
                        }
                        loop_cnt = 255;
                        rgb_count = 3;
                    }
                    break;

                case 2:
                    if (color_R == color_G && color_R == color_B && rgb_count == 0 && max_color >= ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 && ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 >= min_color)
                    {
                        color_R = Glbl.X8n_PAINT_COLOR_M(k);
                        color_G = Glbl.X8n_PAINT_COLOR_M(k);
                        color_B = Glbl.X8n_PAINT_COLOR_M(k);
                        // diff / 12 + diff / 4 keeps about a third of the previous error with
                        // integer division, so 24 gives 2 + 6 = 8.
                        diff_R = (diff_R / 12) + (diff_R / 4) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_G = (diff_G / 12) + (diff_G / 4) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_B = (diff_B / 12) + (diff_B / 4) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);

                        // Same blackout rule as mode 1, with a limit of 236 and a floor of 30.
                        if (color_R_org + diff_R - line_r1[local_j, local_i] < 236 && color_G_org + diff_G - line_g1[local_j, local_i] < 236 && color_B_org + diff_B - line_b1[local_j, local_i] < 236 && min_color <= 30)
                        {
                            color_R = 0;
                            color_G = 0;
                            color_B = 0;
                            color_R_mono = 0;
                            color_G_mono = 0;
                            color_B_mono = 0;
                        }
                        loop_cnt = 255;
                        rgb_count = 3;
                    }
                    break;

                case 3:
                    if (color_R == color_G && color_R == color_B && rgb_count == 0 && max_color >= ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 && ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 >= min_color)
                    {
                        color_R = Glbl.X8n_PAINT_COLOR_M(k);
                        color_G = Glbl.X8n_PAINT_COLOR_M(k);
                        color_B = Glbl.X8n_PAINT_COLOR_M(k);
                        diff_R = (int)(diff_R * 0.77) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_G = (int)(diff_G * 0.77) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_B = (int)(diff_B * 0.77) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);

                        // Mode 3 applies the blackout rule with a limit of 216 and a floor of 30.
                        if (color_R_org + diff_R - line_r1[local_j, local_i] < 216 && color_G_org + diff_G - line_g1[local_j, local_i] < 216 && color_B_org + diff_B - line_b1[local_j, local_i] < 216 && min_color <= 30)
                        {
                            color_R = 0;
                            color_G = 0;
                            color_B = 0;
                            color_R_mono = 0;
                            color_G_mono = 0;
                            color_B_mono = 0;
                        }
                        loop_cnt = 255;
                        rgb_count = 3;
                    }
                    break;

                case 4:
                case 5:
                    if (color_R == color_G && color_R == color_B && rgb_count == 0 && max_color >= ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 && ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 >= min_color)
                    {
                        color_R = Glbl.X8n_PAINT_COLOR_M(k);
                        color_G = Glbl.X8n_PAINT_COLOR_M(k);
                        color_B = Glbl.X8n_PAINT_COLOR_M(k);
                        // diff / 2 + diff / 18 keeps a little over half, so 36 gives 18 + 2 = 20.
                        diff_R = (diff_R / 2) + (diff_R / 18) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_G = (diff_G / 2) + (diff_G / 18) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);
                        diff_B = (diff_B / 2) + (diff_B / 18) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 - min_color);

                        loop_cnt = 255;
                        rgb_count = 3;
                    }
                    break;

                default:
                    if (color_R == color_G && color_R == color_B && rgb_count == 0 && max_color >= ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 && ((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 3 >= min_color)
                    {
                        color_R = Glbl.X8n_PAINT_COLOR_M(k);
                        color_G = Glbl.X8n_PAINT_COLOR_M(k);
                        color_B = Glbl.X8n_PAINT_COLOR_M(k);
                        // The default mode scales the previous diff by 1.37 and, like mode 0,
                        // divides the sum by 5 for the new part.
                        diff_R = (int)(diff_R * 1.37) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 5 - min_color);
                        diff_G = (int)(diff_G * 1.37) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 5 - min_color);
                        diff_B = (int)(diff_B * 1.37) + (((color_R_mono + color_G_mono + color_B_mono) + line_r1[local_j, local_i] + line_g1[local_j, local_i] + line_b1[local_j, local_i]) / 5 - min_color);

                        loop_cnt = 255;
                        rgb_count = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets rgb_count to 3 when all three channels plus accumulators fall inside segment k.
        /// When rgb_count is 3, one channel more than 8 below both others is lowered by 12, or one
        /// more than 8 above both is raised by 12, with the opposite change to its error. R 100, G
        /// 120, B 115 lowers R to 88 and adds 12 to diff_R. rgb_count is not cleared here, so a 3
        /// left from an earlier pass still triggers the push.
        /// </summary>
        public void expand_mono_color_area(int local_i, int local_j)
        {
            if (max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color &&
            max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color &&
            max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color)
            {
                rgb_count = 3;
            }
            if (max_color >= color_R + line_r1[local_j, local_i] && color_R + line_r1[local_j, local_i] >= min_color &&
            max_color >= color_G + line_g1[local_j, local_i] && color_G + line_g1[local_j, local_i] >= min_color &&
            max_color >= color_B + line_b1[local_j, local_i] && color_B + line_b1[local_j, local_i] >= min_color &&
            Math.Abs((color_R_mono + line_r1[local_j, local_i]) - (color_G_mono + line_g1[local_j, local_i])) < 5 &&
            Math.Abs((color_R_mono + line_r1[local_j, local_i]) - (color_B_mono + line_b1[local_j, local_i])) < 5 &&
            Math.Abs((color_G_mono + line_g1[local_j, local_i]) - (color_B_mono + line_b1[local_j, local_i])) < 5)
            {
                // 33 marks a full match whose mono values plus accumulators lie within 4 of each
                // other. It lasts only long enough to skip the push below and is turned back into
                // 3 before returning.
                rgb_count = 33;
            }
            if (rgb_count == 3)
            {
                if (color_R < color_G - 8 && color_R < color_B - 8)
                {
                    color_R -= 12;
                    diff_R += 12;
                }
                else if (color_G < color_R - 8 && color_G < color_B - 8)
                {
                    color_G -= 12;
                    diff_G += 12;
                }
                else if (color_B < color_R - 8 && color_B < color_G - 8)
                {
                    color_B -= 12;
                    diff_B += 12;
                }
                else if (color_R > color_G + 8 && color_R > color_B + 8)
                {
                    color_R += 12;
                    diff_R -= 12;
                }
                else if (color_G > color_R + 8 && color_G > color_B + 8)
                {
                    color_G += 12;
                    diff_G -= 12;
                }
                else if (color_B > color_R + 8 && color_B > color_G + 8)
                {
                    color_B += 12;
                    diff_B -= 12;
                }
            }
            if (rgb_count == 33)
            {
                rgb_count = 3;
            }
        }

        /// <summary>
        /// Sets the colour-search divisor per mode; a lower value gives larger diffused steps. For
        /// modes 2 to 5 it widens any segment whose top exceeds 240 to 680, so the top segment
        /// still accepts bright channels after positive accumulator values. Modes outside 0..5
        /// leave fs_div untouched.
        /// </summary>
        public void color_max_change1() //Dither Engine内
        {
            if (color_mode == 0)
            {
                fs_div = 18.4F;
            }
            if (color_mode == 1)
            {
                fs_div = 23.3F;
            }
            if (color_mode == 2)
            {
                fs_div = 24.6F;
            }
            if (color_mode == 3)
            {
                fs_div = 18.6F;
            }
            if (color_mode == 4)
            {
                fs_div = 16.6F;
            }
            if (color_mode == 5)
            {
                fs_div = 18.6F;
            }
            // Example: in mode 3, a segment top of 250 becomes 680, so a channel of 255 with
            // accumulator +4 still passes the upper test.
            if (color_mode == 2 && max_color > 240) { max_color = 680; }
            if (color_mode == 3 && max_color > 240) { max_color = 680; }
            if (color_mode == 4 && max_color > 240) { max_color = 680; }
            if (color_mode == 5 && max_color > 240) { max_color = 680; }
        }
        /// <summary>
        /// Grey-search counterpart with its own divisor per mode and the same widening to 680. It
        /// runs on every grey pass, so whenever the grey pass ran, its divisor is the one the
        /// diffusion uses.
        /// </summary>
        public void color_max_change2() //Dither Engine内
        {
            if (color_mode == 0)
            {
                fs_div = 21.6F;
            }
            if (color_mode == 1)
            {
                fs_div = 24.6F;
            }
            if (color_mode == 2)
            {
                fs_div = 18.6F;
            }
            if (color_mode == 3)
            {
                fs_div = 24.6F;
            }
            if (color_mode == 4)
            {
                fs_div = 23.6F;
            }
            if (color_mode == 5)
            {
                fs_div = 21.4F;
            }
            if (color_mode == 2 && max_color > 240) { max_color = 680; }
            if (color_mode == 3 && max_color > 240) { max_color = 680; }
            if (color_mode == 4 && max_color > 240) { max_color = 680; }
            if (color_mode == 5 && max_color > 240) { max_color = 680; }
        }

        /// <summary>
        /// Returns true only for a column from 0 to Image_X_Width - 1 and a row from 0 to
        /// Image_Y_Height - 1 of the padded image, so callers can then index the accumulators and
        /// the byte array with that pair.
        /// </summary>
        public bool bmp_area_check(int i, int j, int x, int array_length)
        {
            bool bmpJudgeMent = true;

            if (i < 0) { bmpJudgeMent = false; }
            if (i >= Glbl.Image_X_Width) { bmpJudgeMent = false; }

            if (j < 0) { bmpJudgeMent = false; }
            if (j >= Glbl.Image_Y_Height) { bmpJudgeMent = false; }

            return bmpJudgeMent;
        }
    }

}
