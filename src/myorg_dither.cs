/*
 * Dithers the image held in Form1's bmp_pic_box1 into a reduced palette by error diffusion.
 * Painting copies it onto a canvas padded by the ImageLeftTop margins, copies the locked pixels
 * into byte_Image_Array and seeds three per-channel error arrays with small random offsets. It
 * then walks the canvas one anti-diagonal at a time, alternating direction, and calls fs_engine1
 * when ComboBox2_Parameter is 1 and fs_engine2 otherwise. Each engine quantizes one pixel in place
 * and spreads its error over a 7x7 neighbourhood of line_r1/line_g1/line_b1, flipping the
 * dither_vecter toggles between two matrices. If the run was not stopped, the array is copied back
 * and the margins are cropped off, with an extra PC-8801 aspect step when checkBox5 is set; the
 * result is then shown.
 */
using System;
using System.Threading.Tasks;

using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Threading;

using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Color_Dithering
{
  public class myorg_dither
  {
	/// <summary>
	/// Settings read by Painting, fs_engine1 and bmp_area_check. Painting writes the padded canvas
	/// size into Image_X_Width and Image_Y_Height, and those values bound the walk and every range
	/// check.
	/// </summary>
	grobal_parameter Glbl = new grobal_parameter();
	/// <summary>
	/// Used only when checkBox5 is checked: the half-size step runs before dithering and the
	/// full-size step after it.
	/// </summary>
	pc8801_aspect PC8801 = new pc8801_aspect();

	/// <summary>
	/// Accumulated red error per pixel, indexed [y, x]. The array stays empty until Painting
	/// allocates it at canvas size, and each engine adds it to the current pixel and scatters new
	/// error into it.
	/// </summary>
	int[,] line_r1 = new int[0, 0];
	int[,] line_g1 = new int[0, 0];
	int[,] line_b1 = new int[0, 0];

	/// <summary>
	/// Matrix selector for even diagonals (vector 0): 0 picks matrix 1 and 1 picks matrix 2. Every
	/// engine call flips it, so consecutive in-image pixels alternate between the two matrices.
	/// </summary>
	int dither_vecter1;
	/// <summary>
	/// Matrix selector for odd diagonals (vector 1): 0 picks matrix 3 and 1 picks matrix 4, flipped
	/// after each use just like dither_vecter1.
	/// </summary>
	int dither_vecter2 = 1;

	/// <summary>
	/// Scratch value for fs_engine2's mid-grey error correction; no value carries over from one
	/// call to the next.
	/// </summary>
	int color_abs128_val;

	/// <summary>
	/// Managed copy of the locked pixels, 4 bytes per pixel in blue, green, red, alpha order. Pixel
	/// (x, y) starts at Width * 4 * y + 4 * x.
	/// </summary>
	byte[] byte_Image_Array;

	/// <summary>
	/// Lock descriptor from LockBits. Scan0 is both the source and the target of Marshal.Copy, and
	/// Width is used in every pixel index. It must be passed to UnlockBits on both the finished and
	/// the stopped path.
	/// </summary>
	BitmapData bmp_mem_data;


	/////////////////////////////////////////////////////////////
	public void Painting(int col, int pal, Form1 Fm1)
	{
	  // Points at the padded canvas, the same object as Fm1.bmp_pic_box2. It is disposed after the
	  // cropped result has been drawn.
	  Bitmap bmpMem = null;

	  // Walk direction passed to the engines: 0 on even diagonals (moving down-left), 1 on odd
	  // ones (moving up-right).
	  int vector = 0;

	  // last_diagonal = padded width + height - 1. For example, a 4x3 canvas gives 6, so i runs
	  // 0..6.
	  int last_diagonal, i, walk_y;

	  int walk_x = 0;
	  int progress_val = 0;
	  // Last progress value sent to the UI, so the form is updated only when the integer
	  // percentage changes.
	  int progress_old = 0;

	  int memPixSize = 0;
	  int bmpMemWidth = 0, bmpMemHeight = 0;

	  int loop_y = 0;
	  int loop_x = 0;

	  int step_down, step_up, rnd_val;

	  // Starting state of the xorshift-style generator used to seed the error arrays. y is also
	  // advanced once per row.
	  int x = 1234567;
	  int y = 4292874;

	  // Read once per run. The value 1 sends every pixel to fs_engine1; any other value sends it
	  // to fs_engine2.
	  int color_mode = Glbl.ComboBox2_Parameter;

	  //グローバル変数パラメータをセット

	  Object thistask = new Object();

	  // Each step is started as a task and waited on before the next one begins, so the steps run
	  // strictly in order.
	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  Fm1.bmp_pic_box2?.Dispose();
		  // The canvas is larger than the source by the margin sizes, and the source is drawn at
		  // that offset. For example, a 100x80 source with margins 8 and 4 gives a 108x84 canvas
		  // with the image at (8,4).
		  Fm1.bmp_pic_box2 = new Bitmap(Fm1.bmp_pic_box1.Width + Glbl.ImageLeftTop_W_px, Fm1.bmp_pic_box1.Height + Glbl.ImageLeftTop_H_px);

		  Graphics gra_bmp2_1 = Graphics.FromImage(Fm1.bmp_pic_box2);
		  gra_bmp2_1.InterpolationMode = InterpolationMode.HighQualityBicubic;

		  gra_bmp2_1.DrawImage(Fm1.bmp_pic_box1, Glbl.ImageLeftTop_W_px, Glbl.ImageLeftTop_H_px, Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
		  gra_bmp2_1.Dispose();
		}
	  }).Wait();

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  Fm1.FS_SideSpace_ImgCopy();
		}
	  }).Wait();

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  // Invoke runs the picture box update on the UI thread; here it shows the unprocessed
		  // source.
		  Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box1);
		}
	  }).Wait();

	  System.Threading.Thread.Sleep(100);

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width;
		  Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height;

		  // From here until the end of Painting these hold the padded size, so diagonal bounds and
		  // bmp_area_check cover the margins too.
		  Glbl.Image_X_Width = Glbl.Image_X_Width + Glbl.ImageLeftTop_W_px;
		  Glbl.Image_Y_Height = Glbl.Image_Y_Height + Glbl.ImageLeftTop_H_px;
		}
	  }).Wait();

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  if (Fm1.checkBox5.Checked)
		  {
			// Runs before bmpMem is taken from bmp_pic_box2, so whatever this step leaves there is
			// what gets dithered.
			PC8801.pc88_deform_image_half_size(Fm1);
		  }
		}
	  }).Wait();

	  //**************************************************************************
	  //-----代入------Mem-------------------------

	  last_diagonal = Glbl.Image_X_Width + Glbl.Image_Y_Height - 1;

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  // A reference assignment, so LockBits and the later Dispose act on Fm1.bmp_pic_box2
		  // itself.
		  bmpMem = Fm1.bmp_pic_box2;
		}
	  }).Wait();

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  bmpMemWidth = Glbl.Image_X_Width;
		  bmpMemHeight = Glbl.Image_Y_Height;
		}
	  }).Wait();

	  Task.Factory.StartNew(() =>
	  {
		lock (thistask)
		{
		  // Locks the whole padded area as 32bpp ARGB for reading and writing. It stays locked
		  // during the whole walk.
		  bmp_mem_data = bmpMem.LockBits(new Rectangle(0, 0, bmpMemWidth, bmpMemHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		}
	  }).Wait();

	  lock (thistask)
	  {
		byte_Image_Array = new byte[bmpMemWidth * bmpMemHeight * 4];
		// The engines work only on this managed copy, so no change reaches the bitmap until the
		// copy back after the walk. For example, a 108x84 canvas gives 36288 bytes.
		Marshal.Copy(bmp_mem_data.Scan0, byte_Image_Array, 0, byte_Image_Array.Length);
	  }

	  lock (thistask)
	  {
		memPixSize = bmpMemWidth * bmpMemHeight * 4;
	  }

	  //-----------------------------------------------

	  line_r1 = new int[Glbl.Image_Y_Height, Glbl.Image_X_Width];
	  // New int arrays start zero-filled, so after seeding each cell holds only its random offset.
	  line_g1 = new int[Glbl.Image_Y_Height, Glbl.Image_X_Width];
	  line_b1 = new int[Glbl.Image_Y_Height, Glbl.Image_X_Width];

	  //----------------------------------------------

	  if (Glbl.FS_canvas_OtherRGBRandomValue_Set)
	  {
		// When set, every channel draws its own random value, taking three generator steps per
		// pixel. Otherwise one draw is shared by all three channels, so the starting noise is
		// grey.
		for (loop_y = 0; loop_y < Glbl.Image_Y_Height; loop_y++)
		{
		  y = y + Glbl.Image_X_Width + loop_y;

		  for (loop_x = 0; loop_x < Glbl.Image_X_Width; loop_x++)
		  {

			// Xorshift-style mixing of x with the row value y. Values below 1000 are raised by
			// 1000 before their last four characters are taken.
			x ^= (x << 23);
			x ^= (x >> 7);
			x ^= y;
			x ^= (y >> 26);

			if (x < 1000)
			{
			  x = x + 1000;
			}

			string mojiretu = Convert.ToString(x);

			// Concatenating the int 1 appends the digit "1" to the last four digits before
			// parsing. For example, "4567" becomes 45671, and 45671 % 20 = 11. rnd_val therefore lies
			// in 0..19, so each seed offset lies in -7..+12.
			rnd_val = Convert.ToInt32(mojiretu.Substring(mojiretu.Length - 4, 4) + 1) % 20;

			// Cells start at zero, so this stores just the offset of -7..+12.
			line_r1[loop_y, loop_x] = line_r1[loop_y, loop_x] - 7 + rnd_val;

			x ^= (x << 23);
			x ^= (x >> 7);
			x ^= y;
			x ^= (y >> 26);


			if (x < 1000)
			{
			  x = x + 1000;
			}

			mojiretu = Convert.ToString(x);

			rnd_val = Convert.ToInt32(mojiretu.Substring(mojiretu.Length - 4, 4) + 1) % 20;

			line_g1[loop_y, loop_x] = line_g1[loop_y, loop_x] - 7 + rnd_val;


			x ^= (x << 23);
			x ^= (x >> 7);
			x ^= y;
			x ^= (y >> 26);

			if (x < 1000)
			{
			  x = x + 1000;
			}

			mojiretu = Convert.ToString(x);

			rnd_val = Convert.ToInt32(mojiretu.Substring(mojiretu.Length - 4, 4) + 1) % 20;

			line_b1[loop_y, loop_x] = line_b1[loop_y, loop_x] - 7 + rnd_val;


		  }
		}
	  }
	  else
	  {
		for (loop_y = 0; loop_y < Glbl.Image_Y_Height; loop_y++)
		{

		  // y grows by width plus the row index, so each row mixes a different value into x.
		  y = y + Glbl.Image_X_Width + loop_y;

		  for (loop_x = 0; loop_x < Glbl.Image_X_Width; loop_x++)
		  {

			x ^= (x << 23);
			x ^= (x >> 7);
			x ^= y;
			x ^= (y >> 26);

			if (x < 1000)
			{
			  x = x + 1000;
			}

			string mojiretu = Convert.ToString(x);

			rnd_val = Convert.ToInt32(mojiretu.Substring(mojiretu.Length - 4, 4) + 1) % 20;

			// The same rnd_val goes to all three channels, so the three offsets are equal.
			line_r1[loop_y, loop_x] = line_r1[loop_y, loop_x] - 7 + rnd_val;
			line_g1[loop_y, loop_x] = line_g1[loop_y, loop_x] - 7 + rnd_val;
			line_b1[loop_y, loop_x] = line_b1[loop_y, loop_x] - 7 + rnd_val;


		  }
		}
	  }

	  //----------------------------------------------
	  step_down = 0;
	  // Both step counters are reset again in their own for loops, so these starting values are
	  // not used by the walk.
	  step_up = 0 - Glbl.Image_Y_Height;
	  walk_x = 0;
	  progress_val = 0;

	  //-------------------------------------------------------------------------

	  for (i = 0; i <= last_diagonal; i++)
	  {

		// Pumps UI messages once per diagonal so that a stop request can set Stop_flag to 2.
		// Breaking leaves the bitmap untouched, and only UnlockBits runs afterwards.
		Application.DoEvents();
		if (Glbl.Stop_flag == 2)
		{
		  break;
		}

		// Reset at the start of every diagonal, so an even diagonal's first pixel uses matrix 1
		// and an odd one's uses matrix 4.
		dither_vecter1 = 0;        //error diffusion vecter 0
		dither_vecter2 = 1;        //error diffusion vecter 1 

		// Even i gives the down-left walk, odd i the up-right walk, so the direction alternates
		// between neighbouring diagonals.
		if (Math.Abs(i) % 2 == 0)
		{

		  // Starts at (i, 0) in the top row and takes Image_Y_Height steps. For example, with i =
		  // 4 on a 3x3 canvas it visits (4,0) and (3,1), both outside, then (2,2).
		  walk_x = i;
		  walk_y = 0;
		  vector = 0;

		  // walk_x can start past the right edge or go negative. Out-of-image cells are skipped by
		  // bmp_area_check, but they still flip the diffusion-matrix selector.
		  for (step_down = 0; step_down < Glbl.Image_Y_Height; step_down++)
		  {

			if (bmp_area_check(walk_x, walk_y, 0, 0))
			{

			  if (color_mode == 1)
			  {
				// fs_engine1 overwrites the 256 with ComboBox2_Parameter, which is 1 on this path.
				// The trailing 0 keeps its early return from firing.
				fs_engine1(walk_x, walk_y, vector, 256, 0, memPixSize, Fm1);
			  }
			  else
			  {
				// fs_engine2 replaces the 999 with ComboBox2_Parameter from its own settings
				// instance.
				fs_engine2(walk_x, walk_y, vector, 999, 0, memPixSize, Fm1);
			  }

			}
			else
			{
			  // A skipped cell with x >= 0, one to the right of the canvas, sets selector 1 to 1
			  // when it was 0. Any other skipped cell resets it to 0. Selector 2 is always set to
			  // the opposite value.
			  if (dither_vecter1 == 0 && 0 <= walk_x)
			  {
				dither_vecter1 = 1;
				dither_vecter2 = 0;
			  }
			  else
			  {
				dither_vecter1 = 0;
				dither_vecter2 = 1;
			  }
			}

			walk_x = walk_x - 1;
			walk_y = walk_y + 1;

		  }

		}
		else
		{
		  if (Glbl.Stop_flag == 2)
		  {
			break;
		  }
		  dither_vecter1 = 0;        //error diffusion vecter 0
		  dither_vecter2 = 1;        //error diffusion vecter 1 

		  // Starting x for the odd walk. For example, with height 3 and i = 5, walk_x = -2 + 5 = 3 at
		  // walk_y = 2, and walk_x then rises while walk_y falls.
		  walk_x = 0 - (Glbl.Image_Y_Height - 1) + i;

		  walk_y = Glbl.Image_Y_Height - 1;
		  vector = 1;
		  step_up = 0 - (Glbl.Image_Y_Height - 1);

		  // Runs Image_Y_Height - 1 + Image_X_Width steps. For example, height 3 and width 4 give
		  // 6 steps, enough to reach from the bottom row to the top.
		  for (step_up = 0 - (Glbl.Image_Y_Height - 1); step_up < Glbl.Image_X_Width; step_up++)
		  {

			if (bmp_area_check(walk_x, walk_y, 0, 0))
			{

			  if (color_mode == 1)
			  {
				fs_engine1(walk_x, walk_y, vector, 256, 0, memPixSize, Fm1);
			  }
			  else
			  {
				fs_engine2(walk_x, walk_y, vector, 999, 0, memPixSize, Fm1);
			  }

			}
			else
			{
			  if (dither_vecter1 == 0 && 0 <= walk_x)
			  {
				dither_vecter1 = 1;
				dither_vecter2 = 0;
			  }
			  else
			  {
				dither_vecter1 = 0;
				dither_vecter2 = 1;
			  }
			}

			walk_y = walk_y - 1;
			// Moves up and to the right, the reverse of the even walk.
			walk_x = walk_x + 1;

		  }

		}

		// Percent done, offset by 1. For example, i = 0 reports 1, and i = last_diagonal reports 101.
		progress_val = (int)((double)i / last_diagonal * 100 + 1);

		if (progress_val != progress_old)
		{
		  // Both progress controls are only updated when the percentage changes, so a run sends at
		  // most about 101 updates.
		  Fm1.progressTxt1_Update(progress_val);
		  Fm1.progressBar1_Update(progress_val);
		  progress_old = progress_val;
		}

	  }//end for i

	  //*********************************************
	  //**************************************************************************

	  if (Glbl.Stop_flag != 2)
	  {
		// Only a walk that finished writes its result back; copying to Scan0 and then unlocking
		// makes the dithered pixels part of bmpMem.
		Marshal.Copy(byte_Image_Array, 0, bmp_mem_data.Scan0, byte_Image_Array.Length);
		bmpMem.UnlockBits(bmp_mem_data);

		//***************************

		Bitmap bmpMem_new = new Bitmap(Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
		// A separate copy of the padded result. It is still needed for the second crop after
		// bmpMem has been disposed.
		Bitmap tempBmp1 = new Bitmap(Fm1.bmp_pic_box2);

		Graphics gra1 = Graphics.FromImage(bmpMem_new);
		gra1.InterpolationMode = InterpolationMode.HighQualityBicubic;

		// Cuts the margins off. For example, margins of 8 and 4 on a 108x84 canvas give the source
		// rectangle (8,4,100,80), drawn into a 100x80 bitmap.
		Rectangle srcRect = new Rectangle(Glbl.ImageLeftTop_W_px, Glbl.ImageLeftTop_H_px, Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
		Rectangle destRect = new Rectangle(0, 0, srcRect.Width, srcRect.Height);
		gra1.DrawImage(tempBmp1, destRect, srcRect, GraphicsUnit.Pixel);

		bmpMem.Dispose();
		// From here on bmp_pic_box2 holds the unpadded result and no longer the canvas.
		Fm1.bmp_pic_box2 = bmpMem_new;

		if (!(Fm1.checkBox5.Checked))
		{
		  Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), bmpMem_new);
		}

		if (Fm1.checkBox5.Checked)
		{
		  // Redraws from the padded copy using half the top margin as the source top. For example,
		  // 4 becomes 2. This overwrites the crop drawn above.
		  Rectangle srcRect_dst = new Rectangle(Glbl.ImageLeftTop_W_px, Glbl.ImageLeftTop_H_px / 2, Fm1.bmp_pic_box1.Width, Fm1.bmp_pic_box1.Height);
		  Rectangle destRect_dst = new Rectangle(0, 0, srcRect_dst.Width, srcRect_dst.Height);
		  gra1.DrawImage(tempBmp1, destRect_dst, srcRect_dst, GraphicsUnit.Pixel);

		  Fm1.bmp_pic_box2 = bmpMem_new;

		  Glbl.Image_X_Width = Fm1.bmp_pic_box1.Width;

		  if ((Fm1.bmp_pic_box1.Height % 2) == 0)
		  {
			// Half the original height, rounded up for odd heights. For example, 80 gives 40 and
			// 81 gives 41.
			Glbl.Image_Y_Height = Fm1.bmp_pic_box1.Height / 2;
		  }
		  else
		  {
			Glbl.Image_Y_Height = (Fm1.bmp_pic_box1.Height + 1) / 2;
		  }

		  Glbl.Org_image_Y_size = Fm1.bmp_pic_box1.Height;

		  // Runs with Image_Y_Height at the halved value and Org_image_Y_size at the full height,
		  // both set just above.
		  PC8801.pc88_deform_image_full_size(Fm1);

		  Fm1.Invoke(new PictureBox_Update2(Fm1.DlgtPictureBox2_Update), Fm1.bmp_pic_box2);

		  // Margins are added back so that the common subtraction after this block leaves the
		  // unpadded sizes.
		  Glbl.Image_X_Width = Glbl.Image_X_Width + Glbl.ImageLeftTop_W_px;
		  Glbl.Image_Y_Height = Glbl.Image_Y_Height + Glbl.ImageLeftTop_H_px;

		}

		tempBmp1.Dispose();
		gra1.Dispose();

	  }
	  else
	  {
		// Stopped path: the lock is released without copying, so the work in byte_Image_Array is
		// dropped and bmp_pic_box2 keeps the padded canvas.
		bmpMem.UnlockBits(bmp_mem_data);
	  }
	  //-----

	  Glbl.Image_X_Width = Glbl.Image_X_Width - Glbl.ImageLeftTop_W_px;
	  // Removes the margins added at the start, so imageXY_Update receives the unpadded size.
	  Glbl.Image_Y_Height = Glbl.Image_Y_Height - Glbl.ImageLeftTop_H_px;

	  Fm1.imageXY_Update(Glbl.Image_X_Width, Glbl.Image_Y_Height);

	  if (Fm1.checkBox12.Checked)
	  {
		Fm1.x2_ImageSizeChange(Fm1);
	  }

	  Fm1.ConvertResult_ImageCopy(Fm1);

	  // Repeats the last computed percentage, so a stopped run shows how far it got.
	  Fm1.progressTxt1_Update(progress_val);
	  Fm1.progressBar1_Update(progress_val);

	}
	//----------------------------------------------------
	//--------Error-Diffusion-for-Image-Convert-----
	public void fs_engine1(int i, int j, int vector, int color_mode, int array_rotate_flag, long pixsize, Form1 Fm1)
	{

	  // Quantizes the pixel at column i, row j. It reads BGRA from byte_Image_Array, applies
	  // gamma, an optional highlight curve and a colour boost, then picks output levels from value
	  // plus accumulated error. Next it spreads that error through the matrix picked by vector and
	  // the selectors, and remaps some output triples before writing back. i and j must be inside
	  // the canvas; Painting checks this with bmp_area_check first.
	  int b, r, g, a;

	  // Per-channel limits for the bright branch. Their thirds (83, 82, 81) and eighths (31, 31,
	  // 30) set the error offsets used below.
	  int r13 = 249;
	  int g13 = 248;
	  int b13 = 245;

	  int rr = 0;
	  int rg = 0;
	  int rb = 0;

	  int row, col;
	  float fs_matrix_manbun;

	  int r1 = 0;
	  int r2 = 0;
	  int r3 = 0;
	  int er = 0;
	  int eg = 0;
	  int eb = 0;

	  // Each neighbour's share is error / 23.1 * (weight / 2).
	  float matrix_div = 23.1f;

	  color_mode = Glbl.ComboBox2_Parameter;

	  //-----------------------------------------------

	  if (array_rotate_flag == 1) { return; }

	  //-----

	  b = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 0];
	  g = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 1];
	  r = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 2];
	  a = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 3];

	  a = a & 0xff;
	  g = g & 0xff;
	  r = r & 0xff;
	  b = b & 0xff;

	  //---------
	  rr = r;
	  // Unadjusted source channels, kept for the white-threshold test at the end.
	  rg = g;
	  rb = b;

	  //---------

	  r = (int)(255 * Math.Pow((double)r / 255, (1 + ((Glbl.Gamma_Pluse_or_Minus + 0.6d) * 0.14d))));
	  // All three channels use the exponent 1 + (Gamma_Pluse_or_Minus + 0.6) * 0.14. With a
	  // setting of 0 that is 1.084, so 128 becomes 120.
	  g = (int)(255 * Math.Pow((double)g / 255, (1 + ((Glbl.Gamma_Pluse_or_Minus + 0.6d) * 0.14d))));
	  b = (int)(255 * Math.Pow((double)b / 255, (1 + ((Glbl.Gamma_Pluse_or_Minus + 0.6d) * 0.14d))));

	  //----

	  if (Fm1.radioButton10.Checked)
	  {
		// With threshold T, values above T + 170 become (v - T - 150)^2 / 107 + T + 165. For T =
		// 0, 200 becomes 188 and 255 becomes 268, which is clamped later.
		if (r > (Glbl.FS_8color_Dither_Dark_Threshold + 120 + 50))
		{
		  r = (int)(Math.Pow(r - Glbl.FS_8color_Dither_Dark_Threshold - 100 - 50, 2.0d) / 107.0d + Glbl.FS_8color_Dither_Dark_Threshold + 115.0d + 50d);
		}

		if (g > (Glbl.FS_8color_Dither_Dark_Threshold + 120 + 50))
		{
		  g = (int)(Math.Pow(g - Glbl.FS_8color_Dither_Dark_Threshold - 100 - 50, 2.0d) / 107.0d + Glbl.FS_8color_Dither_Dark_Threshold + 115.0d + 50d);
		}

		if (b > (Glbl.FS_8color_Dither_Dark_Threshold + 120 + 50))
		{
		  b = (int)(Math.Pow(b - Glbl.FS_8color_Dither_Dark_Threshold - 100 - 50, 2.0d) / 107.0d + Glbl.FS_8color_Dither_Dark_Threshold + 115.0d + 50d);
		}
	  }

	  //-----
	  r1 = 0;
	  r2 = 0;
	  r3 = 0;

	  r1 = r - (int)(Math.Sqrt(r) - r) * r13;
	  r2 = g - (int)(Math.Sqrt(g) - g) * g13;
	  r3 = b - (int)(Math.Sqrt(b) - b) * b13;


	  if (color_mode == 1)
	  {
		// Lifts dark values from 3 to 31 by 64 / (v + 1), using integer division. For example, 3
		// becomes 19 and 31 becomes 33.
		if (r < 32 && r > 2)
		  r = r + (128 / (r + 1)) / 2;

		if (g < 32 && g > 2)
		  g = g + (128 / (g + 1)) / 2;

		if (b < 32 && b > 2)
		  b = b + (128 / (b + 1)) / 2;
	  }


	  if (color_mode == 1)
	  {

		// A channel at least 5 above both others is boosted most. For example, (100, 50, 50)
		// becomes (105, 51, 51). The later tests cover two-channel mixes and near-greys.
		if (r > (g + 4) && r > (b + 4))
		{
		  r = (int)(r * 1.05d);
		  g = (int)(g * 1.03d);
		  b = (int)(b * 1.03d);
		}
		else if (g > (r + 4) && g > (b + 4))
		{
		  r = (int)(r * 1.01d);
		  g = (int)(g * 1.07d);
		  b = (int)(b * 1.03d);
		}
		else if (b > (r + 4) && b > (g + 4))
		{
		  r = (int)(r * 1.01d);
		  g = (int)(g * 1.03d);
		  b = (int)(b * 1.07d);
		}

		//Red > Blue (>Green) 
		else if ((r > (g + 4) && b < (g + 4)) && (Math.Abs(r - b) <= 4))
		{
		  r = (int)(r * 1.05d);
		  g = (int)(g * 1.03d);
		  b = (int)(b * 1.07d);
		}
		//Green > Blue (>Red) 
		else if ((r < (b + 4) && g > (b + 4)) && (Math.Abs(r - g) <= 4))
		{
		  r = (int)(r * 1.05d);
		  g = (int)(g * 1.07d);
		  b = (int)(b * 1.03d);
		}
		//Red > Green (>Blue) 
		else if ((g > (r + 4) && b < (r + 4)) && (Math.Abs(g - b) <= 4))
		{
		  r = (int)(r * 1.01d);
		  g = (int)(g * 1.07d);
		  b = (int)(b * 1.07d);
		}
		//gray color group 
		else if ((Math.Abs(r - g) <= 2 && Math.Abs(r - b) <= 2 && Math.Abs(g - b) <= 2)
		  && (Math.Abs(140 - b) <= 110) && color_mode <= 3)
		{
		  r = (int)(r * 1.02d);
		  g = (int)(g * 1.04d);
		  b = (int)(b * 1.04d);
		}
		else
		{
		  r = (int)(r * 1.01d);
		  g = (int)(g * 1.03d);
		  b = (int)(b * 1.03d);
		}

	  }

	  if (vector == 0)//LeftTop >>> Left Maximum Vector
	  {

		if (Glbl.Image_X_Width > Glbl.Image_Y_Height)
		{
		  row = Glbl.Image_Y_Height - 1;
		  col = Glbl.Image_Y_Height - 1 - j;
		}
		else
		{
		  row = Glbl.Image_X_Width - 1;
		  col = Glbl.Image_X_Width - 1 - i;
		}


		// Bright branch: if any channel plus its error exceeds its limit, each channel is set
		// either to a high level or to 0. The error is measured from the limit, or from an eighth
		// of it. For example, r = 240 with error 20 gives 260 > 249, so er = 11 and r = 246.
		if (r + line_r1[j, i] > r13 || g + line_g1[j, i] > g13 || b + line_b1[j, i] > b13)
		{

		  r1 = r;
		  r2 = g;
		  r3 = b;

		  if (r + line_r1[j, i] > r13 && r2 < (r1 + 222) && r3 < (r1 + 222))
		  {
			er = r + line_r1[j, i] - r13;
			r = 246;
		  }
		  else
		  {
			er = r + line_r1[j, i] - (r13 / 8);
			r = 0;
		  }

		  // Green is tested against g13 - 6 = 242, a lower limit than red and blue use.
		  if (g + line_g1[j, i] > (g13 - 6) && r1 < (r2 + 222) && r3 < (r2 + 222))
		  {
			eg = g + line_g1[j, i] - g13;
			g = 245;
		  }
		  else
		  {
			eg = g + line_g1[j, i] - (g13 / 8);
			g = 0;
		  }

		  if (b + line_b1[j, i] > b13 && r2 < (r3 + 222) && r1 < (r3 + 222))
		  {
			eb = b + line_b1[j, i] - b13;
			b = 247;
		  }
		  else
		  {
			eb = b + line_b1[j, i] - (b13 / 8);
			b = 0;
		  }

		}
		else
		{
		  //--****--白色度の高いRGB色を抽出--------
		  if (r + line_r1[j, i] > ((r13 / 2) + 86) && g + line_g1[j, i] > ((g13 / 2) + 86) && b + line_b1[j, i] > ((b13 / 2) + 86))
		  {
			// With all three above about 210 (208 for blue), the pixel becomes the mid grey
			// 169/168/171. Each error is value plus error minus 135 for red, 134 for green and 133
			// for blue.
			er = r + line_r1[j, i] - (r13 / 3) - 52;
			r = 169;
			eg = g + line_g1[j, i] - (g13 / 3) - 52;
			g = 168;
			eb = b + line_b1[j, i] - (b13 / 3) - 52;
			b = 171;
		  }
		  else
		  {

			// Each channel on its own: at or above 195 (191 for blue) it takes the lower level
			// 114/113/115, with error value + error - 52. Below that it becomes 0, and the error
			// grows by 37 unless the value is 2 or less.
			if (r + line_r1[j, i] > ((r13 / 2) + 86 - 15))
			{
			  er = r + line_r1[j, i] - (r13 / 3) + 31;
			  r = 114;
			}
			else
			{
			  if (r > 2)
			  {
				er = r + line_r1[j, i] + 37;
			  }
			  else
			  {
				er = r / 2 + line_r1[j, i] - 4;
			  }

			  r = 0;
			}

			if (g + line_g1[j, i] > ((g13 / 2) + 86 - 15))
			{
			  eg = g + line_g1[j, i] - (g13 / 3) + 31;
			  g = 113;
			}
			else
			{
			  if (g > 2)
			  {
				eg = g + line_g1[j, i] + 37;
			  }
			  else
			  {
				eg = g / 2 + line_g1[j, i] - 4;
			  }

			  g = 0;
			}

			if (b + line_b1[j, i] > ((b13 / 2) + 86 - 17))
			{
			  eb = b + line_b1[j, i] - (b13 / 3) + 31;
			  b = 115;
			}
			else
			{
			  if (b > 2)
			  {
				eb = b + line_b1[j, i] + 37;
			  }
			  else
			  {
				eb = b / 2 + line_b1[j, i] - 4;
			  }

			  b = 0;
			}

		  }

		}

		//------
		if (dither_vecter1 == 0)
		{
		  // Weights above 33 or equal to 0 are skipped, and the others are halved. Only targets
		  // inside the canvas, within 3 cells, are changed. For example, er = 22 with weight 14
		  // adds Convert.ToInt32(22 / 23.1 * 7) = 7.
		  for (row = 0; row < 7; row++)//FS-Engine 49 data
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = Glbl.fs_matrix_get(row, col, 1);

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2;

				if (bmp_area_check(i + col - 3, j + row - 3, 0, 0))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  // Flipped after use, so the next in-image pixel on an even diagonal uses matrix 2.
		  dither_vecter1 = 1;
		}//end if(dither_vecter1==0) 
		else
		{
		  for (row = 0; row < 7; row++)//FS-Engine 49 data
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = Glbl.fs_matrix_get(row, col, 2);

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2;

				if (bmp_area_check(i + col - 3, j + row - 3, 0, 0))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter1 = 0;
		}

	  }//if(vector==0)

	  //---------------------
	  if (vector == 1)//Right >>> Left Maximum Vector
	  {

		if (Glbl.Image_X_Width > Glbl.Image_Y_Height)
		{
		  // The row and col values set here are replaced by the diffusion loops below.
		  row = Glbl.Image_Y_Height;
		  col = j;
		}
		else
		{
		  row = Glbl.Image_X_Width;
		  col = i;
		}

		// Same level choice as for vector 0. Only the matrices chosen below differ.
		if (r + line_r1[j, i] > r13 || g + line_g1[j, i] > g13 || b + line_b1[j, i] > b13)
		{

		  r1 = r;
		  r2 = g;
		  r3 = b;

		  if (r + line_r1[j, i] > r13 && r2 < (r1 + 222) && r3 < (r1 + 222))
		  {
			er = r + line_r1[j, i] - r13;
			r = 246;
		  }
		  else
		  {
			er = r + line_r1[j, i] - (r13 / 8);
			r = 0;
		  }

		  if (g + line_g1[j, i] > (g13 - 6) && r1 < (r2 + 222) && r3 < (r2 + 222))
		  {
			eg = g + line_g1[j, i] - g13;
			g = 245;
		  }
		  else
		  {
			eg = g + line_g1[j, i] - (g13 / 8);
			g = 0;
		  }

		  if (b + line_b1[j, i] > b13 && r2 < (r3 + 222) && r1 < (r3 + 222))
		  {
			eb = b + line_b1[j, i] - b13;
			b = 247;
		  }
		  else
		  {
			eb = b + line_b1[j, i] - (b13 / 8);
			b = 0;
		  }

		}
		else
		{
		  //--****--白色度の高いRGB色を抽出--------
		  if (r + line_r1[j, i] > ((r13 / 2) + 86) && g + line_g1[j, i] > ((g13 / 2) + 86) && b + line_b1[j, i] > ((b13 / 2) + 86))
		  {
			er = r + line_r1[j, i] - (r13 / 3) - 52;
			r = 169;
			eg = g + line_g1[j, i] - (g13 / 3) - 52;
			g = 168;
			eb = b + line_b1[j, i] - (b13 / 3) - 52;
			b = 171;
		  }
		  else
		  {

			if (r + line_r1[j, i] > ((r13 / 2) + 86 - 15))
			{
			  er = r + line_r1[j, i] - (r13 / 3) + 31;
			  r = 114;
			}
			else
			{
			  if (r > 2)
			  {
				er = r + line_r1[j, i] + 37;
			  }
			  else
			  {
				er = r / 2 + line_r1[j, i] - 4;
			  }

			  r = 0;
			}

			if (g + line_g1[j, i] > ((g13 / 2) + 86 - 15))
			{
			  eg = g + line_g1[j, i] - (g13 / 3) + 31;
			  g = 113;
			}
			else
			{
			  if (g > 2)
			  {
				eg = g + line_g1[j, i] + 37;
			  }
			  else
			  {
				eg = g / 2 + line_g1[j, i] - 4;
			  }

			  g = 0;
			}

			if (b + line_b1[j, i] > ((b13 / 2) + 86 - 17))
			{
			  eb = b + line_b1[j, i] - (b13 / 3) + 31;
			  b = 115;
			}
			else
			{
			  if (b > 2)
			  {
				eb = b + line_b1[j, i] + 37;
			  }
			  else
			  {
				eb = b / 2 + line_b1[j, i] - 4;
			  }

			  b = 0;
			}

		  }

		}

		//------

		if (dither_vecter2 == 0)
		{
		  // Matrix 3 when selector 2 is 0, then flipped; otherwise matrix 4, flipped back.
		  for (row = 0; row < 7; row++)//FS-Engine 49 data
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = Glbl.fs_matrix_get(row, col, 3);

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2;

				if (bmp_area_check(i + col - 3, j + row - 3, 0, 0))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter2 = 1;
		}//end if(dither_vecter2==0) 
		else
		{
		  for (row = 0; row < 7; row++)//FS-Engine 49 data
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = Glbl.fs_matrix_get(row, col, 4);

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2;

				if (bmp_area_check(i + col - 3, j + row - 3, 0, 0))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter2 = 0;
		}

	  }//if(vector==1)

	  //-----------------------------
	  r = (int)(r / 1.05d);
	  g = (int)(g / 1.05d);
	  b = (int)(b / 1.05d);


	  if (r < 0) r = 0;
	  if (g < 0) g = 0;
	  if (b < 0) b = 0;

	  if (r > 255) r = 255;
	  if (g > 255) g = 255;
	  if (b > 255) b = 255;

	  //--****--減色した色を白色に変更する 例：169,168,171-->144,145,147
	  if (r == 169 && g == 168 && b == 171)
	  {
		r = 144;
		g = 145;
		b = 147;
	  }

	  if (r == 114 && g == 113 && b == 115)
	  {
		r = 110;
		g = 114;
		b = 118;
	  }

	  if (r == 0 && g == 245 && b == 247)
	  {
		r = 0;
		g = 235;
		b = 237;
	  }

	  if (r == 0 && g == 113 && b == 115)
	  {
		r = 0;
		g = 133;
		b = 135;
	  }

	  if (r == 246 && g == 0 && b == 0)
	  {
		r = 246;
		g = 30;
		b = 0;
	  }

	  if (r == 114 && g == 0 && b == 0)
	  {
		r = 114;
		g = 20;
		b = 0;
	  }

	  if (r == 246 && g == 245 && b == 0)
	  {
		r = 236;
		g = 245;
		b = 0;
	  }

	  if (r == 114 && g == 113 && b == 0)
	  {
		r = 132;
		g = 130;
		b = 0;
	  }

	  //--****--Alphaカラーを最大255にする
	  if (Glbl.Alpha_color_max_flag)
	  {
		// With the flag set, every written pixel is opaque no matter its source alpha.
		a = 255;
	  }

	  //--****--白色ドットを多く出す
	  if (Glbl.White_RGB255_flag)
	  {

		// Uses the untouched source values against the threshold minus 2, minus 1 and minus 0. For
		// example, a threshold of 250 needs r >= 248, g >= 249 and b >= 250. The error has already
		// been diffused at this point.
		if (rr >= Glbl.White_Color_threshold - 2 && rg >= Glbl.White_Color_threshold - 1 && rb >= Glbl.White_Color_threshold)
		{
		  r = 255;
		  g = 255;
		  b = 255;
		}


		// Turns the full bright triple, as divided above, into pure white.
		if (r == 234 && g == 233 && b == 235)
		{
		  r = 255;
		  g = 255;
		  b = 255;
		}

	  }
	  else
	  {
		if (r == 234 && g == 233 && b == 235)
		{
		  r = 255;
		  g = 255;
		  b = 255;
		}
	  }

	  // The channels were clamped to 0..255 above, so the byte casts keep their values.
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 0] = (byte)b;
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 1] = (byte)g;
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 2] = (byte)r;
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 3] = (byte)a;

	}

	//----------------------------------------------------
	//--------Error-Diffusion-for-Image-Convert-----
	public void fs_engine2(int i, int j, int vector, int color_modeX, int array_rotate_flag, long pixsize, Form1 Fm1)
	{

	  // This engine reads mode, gamma, sizes and flags from this instance, built anew on each
	  // call, and not from Glbl. bmp_area_check still uses Glbl's sizes.
	  grobal_parameter Glo_x = new grobal_parameter();

	  int a, r, g, b;

	  int rr = 0;
	  int rg = 0;
	  int rb = 0;

	  int row, col;

	  int ro = 0;
	  int go = 0;
	  int bo = 0;

	  int rgb_mean = 0;

	  int r1 = 0;
	  int r2 = 0;
	  int r3 = 0;

	  int er = 0;
	  int eg = 0;
	  int eb = 0;

	  float matrix_div = 21.7f;

	  int[] color_array;

	  int sub = 250;
	  int subg = 248;
	  int subb = 252;

	  int level = 255;
	  int level_next = 0;

	  int level_index = 0;

	  int temp = 0;

	  float fs_matrix_manbun;

	  ////----------------------------

	  color_modeX = Glo_x.ComboBox2_Parameter;

	  // Each mode sets its own divisor and palette size. The loop below treats color_array as
	  // levels in decreasing order ending with a 0 entry.
	  switch (color_modeX)
	  {
		case 0:
		  matrix_div = 19.1f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(8);
		  break;
		case 1:
		  matrix_div = 20.7f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(16);
		  break;
		case 2:
		  matrix_div = 17.8f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(27);
		  break;
		case 3:
		  matrix_div = 17.0f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(64);
		  break;
		case 4:
		  matrix_div = 16.2f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(125);
		  break;
		case 5:
		  matrix_div = 18.7f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(216);
		  break;
		case 6:
		  matrix_div = 18.2f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(343);
		  break;
		case 7:
		  matrix_div = 18.2f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(512);
		  break;
		default:
		  matrix_div = 20.7f;
		  color_array = Glo_x.Dither_FS_Color_Segment_Get(16);
		  break;
	  }

	  //-----

	  b = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 0];
	  g = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 1];
	  r = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 2];
	  a = byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 3];

	  a = a & 0xff;
	  g = g & 0xff;
	  r = r & 0xff;
	  b = b & 0xff;


	  // Unadjusted source channels, kept for the white-threshold test at the end.
	  rg = g;
	  rr = r;
	  rb = b;

	  //-----


	  switch (color_modeX)
	  {

		case 0:
		  // Mode 0 uses the exponent 1 + (G - 0.7) * 0.14. With G = 0 that is 0.902, so 128
		  // becomes 136 and the image is lightened.
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus - 0.7d) * 0.14d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus - 0.7d) * 0.14d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus - 0.7d) * 0.14d))));
		  break;

		case 1:
		  // Modes 1 and 4 to 7 use 1 + G * 0.2, which leaves values unchanged when G is 0.
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  break;

		case 2:
		  // Mode 2 uses 1 + (G + 2.1) * 0.13. With G = 0 that is 1.273, which darkens midtones.
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus + 2.1d) * 0.13d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus + 2.1d) * 0.13d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus + 2.1d) * 0.13d))));
		  break;
		case 3:
		  // Mode 3 uses 1 + (G - 1) * 0.12. With G = 0 that is 0.88, which lightens midtones.
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus - 1.0d) * 0.12d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus - 1.0d) * 0.12d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + ((Glo_x.Gamma_Pluse_or_Minus - 1.0d) * 0.12d))));
		  break;

		case 4:
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  break;

		case 5:
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  break;

		case 6:
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  break;

		case 7:
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  break;

		default:
		  g = (int)(255 * Math.Pow((double)g / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  r = (int)(255 * Math.Pow((double)r / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  b = (int)(255 * Math.Pow((double)b / 255, (1 + (Glo_x.Gamma_Pluse_or_Minus * 0.2d))));
		  break;

	  }

	  //--****--白色度の高いRGB色を抽出

	  rgb_mean = (r + g + b) / 3;

	  //-----
	  if (vector == 0)
	  {

		if (Glo_x.Image_X_Width > Glo_x.Image_Y_Height)
		{
		  row = Glo_x.Image_Y_Height - 1;
		  col = Glo_x.Image_Y_Height - 1 - j;
		}
		else
		{
		  row = Glo_x.Image_X_Width - 1;
		  col = Glo_x.Image_X_Width - 1 - i;
		}

	  }


	  //-----
	  if (vector == 1)
	  {

		if (Glo_x.Image_X_Width > Glo_x.Image_Y_Height)
		{
		  row = Glo_x.Image_Y_Height;
		  col = j;
		}
		else
		{
		  row = Glo_x.Image_X_Width;
		  col = i;
		}

	  }

	  // Pixels whose column and row are both multiples of 3, one in nine, get 3 taken off each
	  // channel's error before quantizing.
	  if (i % 3 == 0 && j % 3 == 0)
	  {
		line_r1[j, i] = line_r1[j, i] - 3;
		line_g1[j, i] = line_g1[j, i] - 3;
		line_b1[j, i] = line_b1[j, i] - 3;
	  }
	  //-----
	  while (color_array[level_index] != 0)
	  {
		// Each pass looks at the band between level and the next lower level. ro, go and bo record
		// whether a channel has already taken a level, so a channel keeps the first, highest level
		// it reaches.
		level = color_array[level_index];
		level_next = color_array[level_index + 1];

		sub = level;
		subg = level;
		subb = level;

		// These lifts sit inside the level loop, so a value still in a band gets its step again on
		// each pass. For example, 150 gains 5 per pass while it stays below 210.
		if (color_modeX == 2)
		{
		  if (g >= 230 && g <= 240)
		  {
			g = g + 1;
		  }

		  if (r >= 230 && r <= 240)
		  {
			r = r + 1;
		  }

		  if (b >= 230 && b <= 240)
		  {
			b = b + 1;
		  }

		  //-----
		  if (g >= 220 && g < 230)
		  {
			g = g + 3;
		  }

		  if (r >= 220 && r < 230)
		  {
			r = r + 3;
		  }

		  if (b >= 220 && b < 230)
		  {
			b = b + 3;
		  }

		  //-----
		  if (g >= 210 && g < 220)
		  {
			g = g + 4;
		  }

		  if (r >= 210 && r < 220)
		  {
			r = r + 4;
		  }

		  if (b >= 210 && b < 220)
		  {
			b = b + 4;
		  }
		  //-----
		  if (g >= 110 && g < 210)
		  {
			g = g + 5;
		  }

		  if (r >= 110 && r < 210)
		  {
			r = r + 5;
		  }

		  if (b >= 110 && b < 210)
		  {
			b = b + 5;
		  }

		  //-----
		  if (g >= 90 && g < 110)
		  {
			g = g + 5;
		  }

		  if (r >= 90 && r < 110)
		  {
			r = r + 5;
		  }

		  if (b >= 90 && b < 110)
		  {
			b = b + 5;
		  }

		  //-----
		  if (g >= 70 && g < 90)
		  {
			g = g + 4;
		  }

		  if (r >= 70 && r < 90)
		  {
			r = r + 4;
		  }

		  if (b >= 70 && b < 90)
		  {
			b = b + 4;
		  }
		  //-----
		  if (g >= 60 && g < 70)
		  {
			g = g + 3;
		  }

		  if (r >= 60 && r < 70)
		  {
			r = r + 3;
		  }

		  if (b >= 60 && b < 70)
		  {
			b = b + 3;
		  }
		  //-----
		  if (g >= 50 && g < 60)
		  {
			g = g + 2;
		  }

		  if (r >= 50 && r < 60)
		  {
			r = r + 2;
		  }

		  if (b >= 50 && b < 60)
		  {
			b = b + 2;
		  }

		  //-----
		  if (g >= 40 && g < 50)
		  {
			g = g + 1;
		  }

		  if (r >= 40 && r < 50)
		  {
			r = r + 1;
		  }

		  if (b >= 40 && b < 50)
		  {
			b = b + 1;
		  }

		}


		if (color_modeX == 0)
		{
		  // temp becomes the midpoint bias. For levels 255 and 0 it is 128, so r + error + 128 >=
		  // 255 takes 255 from 127 upward. Without radioButton10 the bias is 0.
		  temp = level - (Math.Abs(level - level_next) / 2);

		  if (Fm1.radioButton10.Checked)
		  {
			if (r > Glo_x.FS_8color_Dither_Dark_Threshold)
			{
			  // With threshold T = 64, the value 200 becomes 136^2 / 250 + 64 = 137.
			  r = (int)((Math.Pow(r - Glo_x.FS_8color_Dither_Dark_Threshold, 2.0d) / 250.0f) + Glo_x.FS_8color_Dither_Dark_Threshold);
			}

			if (g > Glo_x.FS_8color_Dither_Dark_Threshold)
			{
			  g = (int)((Math.Pow(g - Glo_x.FS_8color_Dither_Dark_Threshold, 2.0d) / 250.0f) + Glo_x.FS_8color_Dither_Dark_Threshold);
			}

			if (b > Glo_x.FS_8color_Dither_Dark_Threshold)
			{
			  b = (int)((Math.Pow(b - Glo_x.FS_8color_Dither_Dark_Threshold, 2.0d) / 250.0f) + Glo_x.FS_8color_Dither_Dark_Threshold);
			}
		  }
		  else
		  {
			temp = 0;
		  }
		}

		//-----種類０と１

		if (ro + go + bo == 0 && r > level_next && g > level_next && b > level_next && r < level && g < level && b < level && color_modeX >= 2)
		{
		  // Only when no channel has a level yet, all three lie inside this band and the mode is
		  // at least 2: a channel more than 2 from the mean gets its own error moved 3 further
		  // from grey.
		  if (Math.Abs(r - rgb_mean) > 3 || Math.Abs(g - rgb_mean) > 3 || Math.Abs(b - rgb_mean) > 3)
		  {
			if (r < rgb_mean - 2)
			{
			  line_r1[j, i] = line_r1[j, i] - 3;
			}
			else if (r > rgb_mean + 2)
			{
			  line_r1[j, i] = line_r1[j, i] + 3;
			}

			if (g < rgb_mean - 2)
			{
			  line_g1[j, i] = line_g1[j, i] - 3;
			}
			else if (g > rgb_mean + 2)
			{
			  line_g1[j, i] = line_g1[j, i] + 3;
			}

			if (b < rgb_mean - 2)
			{
			  line_b1[j, i] = line_b1[j, i] - 3;
			}
			else if (b > rgb_mean + 2)
			{
			  line_b1[j, i] = line_b1[j, i] + 3;
			}
		  }
		}

		//-----

		if (level_next > r && level_next > g && level_next > b)
		{
		  // All three channels are below the next level, so this level is skipped and no error is
		  // set.
		  level_index = level_index + 1;
		}
		else
		{
		  if (color_modeX >= 2)
		  {
			// Modes 2 and up add 5, which slightly favours the upper level of the band.
			temp = 5;
		  }

		  // A channel takes the level when its value plus error plus temp reaches it. Its error is
		  // then measured from that level, minus 5 and the mid-grey term.
		  if (r + line_r1[j, i] + temp >= sub && ro == 0)
		  {
			// Extra error subtraction, largest near mid-grey, from the level r1 takes. For a level
			// of 128: 129 * 0.77 = 99, and 99 * 0.1 = 9.
			color_abs128_val = (129 - Math.Abs(128 - sub));
			color_abs128_val = (int)(color_abs128_val * 0.77);

			if (color_abs128_val <= 1) { color_abs128_val = 1; }
			color_abs128_val = (int)(color_abs128_val * 0.1);

			er = r + line_r1[j, i] - sub - 5 - color_abs128_val;
			r1 = sub;

			ro = ro + 1;
		  }
		  else if (r + line_r1[j, i] + temp < sub && ro == 0)
		  {
			// Temporary error toward 90% of the next level, replaced if the channel takes a lower
			// level later. For example, r = 200 with next level 128 gives 200 - 115.2, so 84.
			er = (int)(r + line_r1[j, i] - level_next * 0.9);//stabilizer
		  }

		  //-----

		  if (g + line_g1[j, i] + temp >= subg && go == 0)
		  {
			color_abs128_val = (129 - Math.Abs(128 - subg));
			color_abs128_val = (int)(color_abs128_val * 0.77);
			if (color_abs128_val <= 1) { color_abs128_val = 1; }
			color_abs128_val = (int)(color_abs128_val * 0.1);

			eg = g + line_g1[j, i] - subg - 5 - color_abs128_val;
			r2 = subg;

			go = go + 1;
		  }
		  else if (g + line_g1[j, i] + temp < subg && go == 0)
		  {
			eg = (int)(g + line_g1[j, i] - level_next * 0.9);
		  }

		  //-----

		  if (b + line_b1[j, i] + temp >= subb && bo == 0)
		  {
			color_abs128_val = (129 - Math.Abs(128 - subb));
			color_abs128_val = (int)(color_abs128_val * 0.77);
			if (color_abs128_val <= 1) { color_abs128_val = 1; }
			color_abs128_val = (int)(color_abs128_val * 0.1);

			eb = b + line_b1[j, i] - subb - 5 - color_abs128_val;
			r3 = subb;

			bo = bo + 1;
		  }
		  else if (b + line_b1[j, i] + temp < subb && bo == 0)
		  {
			eb = (int)(b + line_b1[j, i] - level_next * 0.9);
		  }

		  level_index = level_index + 1;//screening
		}

	  }

	  //-----

	  r = r1 - 1;
	  // Chosen levels are shifted by channel: red minus 1, green minus 2, blue unchanged. For
	  // example, level 164 on all three gives 163/162/164.
	  g = r2 - 2;
	  b = r3;


	  if (ro == 1 && go == 1 && bo == 1)
	  {
		// When all three channels took a level, their errors grow by 14% and equal greys from 31
		// to 103 are darkened by a further 1/11.
		er = (int)(er * 1.14d);
		eg = (int)(eg * 1.14d);
		eb = (int)(eb * 1.14d);
		if (r == g && r == b)
		{
		  if (r < 104 && r > 30)
		  {
			r = r - r / 11;
			g = g - g / 11;
			b = b - b / 11;
		  }
		}
	  }

	  // A channel that reached no level is output as 0.
	  if (ro == 0)
		r = 0;
	  if (go == 0)
		g = 0;
	  if (bo == 0)
		b = 0;


	  //-----


	  if (vector == 0)
	  {

		if (dither_vecter1 == 0)
		{
		  for (row = 0; row < 7; row++)
			for (col = 0; col < 7; col++)
			{
			  // Weights are scaled by 1.27 before the 33 limit and then divided by 2.5. For
			  // example, 20 becomes 25.4 and then 10.16, while raw weights of 26 or more are
			  // dropped.
			  fs_matrix_manbun = (float)(Glo_x.fs_matrix_get(row, col, 1) * 1.27);//回転 RGB68で確認

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2.5f;

				if (bmp_area_check(i + col - 3, j + row - 3, rg, row))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter1 = 1;
		}//end if(dither_vecter1==0) 
		else
		{
		  for (row = 0; row < 7; row++)//FS-Engine 49 data
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = (float)(Glo_x.fs_matrix_get(row, col, 2) * 1.27);//回転 RGB68で確認

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2.5f;

				if (bmp_area_check(i + col - 3, j + row - 3, rg, row))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter1 = 0;
		}
	  }//if(vector==0)

	  //-----

	  if (vector == 1)
	  {

		// Odd-diagonal diffusion: matrix 3 when selector 2 is 0 and matrix 4 otherwise, flipped
		// after each pixel.
		if (dither_vecter2 == 0)
		{
		  for (row = 0; row < 7; row++)//色拡散方法
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = (float)(Glo_x.fs_matrix_get(row, col, 3) * 1.27);//通常 RGB68で確認

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2.5f;

				if (bmp_area_check(i + col - 3, j + row - 3, rg, row))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter2 = 1;

		}//end if(dither_vecter2==0) 
		else//４番目のデータが左右どちらに拡散する色誤差データかを判定している
		{
		  for (row = 0; row < 7; row++)//色拡散方法
			for (col = 0; col < 7; col++)
			{
			  fs_matrix_manbun = (float)(Glo_x.fs_matrix_get(row, col, 4) * 1.27);//通常 RGB68で確認

			  if (fs_matrix_manbun <= 33 && fs_matrix_manbun != 0)
			  {
				fs_matrix_manbun = fs_matrix_manbun / 2.5f;

				if (bmp_area_check(i + col - 3, j + row - 3, rg, row))
				{
				  line_r1[j + row - 3, i + col - 3] = line_r1[j + row - 3, i + col - 3] + Convert.ToInt32(er / matrix_div * fs_matrix_manbun);//to_right
				  line_g1[j + row - 3, i + col - 3] = line_g1[j + row - 3, i + col - 3] + Convert.ToInt32(eg / matrix_div * fs_matrix_manbun);
				  line_b1[j + row - 3, i + col - 3] = line_b1[j + row - 3, i + col - 3] + Convert.ToInt32(eb / matrix_div * fs_matrix_manbun);
				}
			  }
			}
		  dither_vecter2 = 0;
		}

	  }//if(vector==1)

	  //-----

	  if (color_modeX == 2 && r == 163 && g == 162 && b == 255)
	  {
		r = 160;
		g = 188;
	  }

	  if (color_modeX == 2 && r == 0 && g == 162 && b == 164)
	  {
		g = 165;
		b = 182;
	  }

	  if (color_modeX == 2 && r == 163 && g == 0 && b == 164)
	  {
		r = 154;
		b = 193;
	  }

	  if (color_modeX == 2 && r == 163 && g == 162 && b == 0)
	  {
		r = 173;
		g = 172;
	  }
	  //---
	  if (color_modeX == 2 && r == 163 && g == 253 && b == 255)
	  {
		r = 193;
		g = 253;
		b = 255;
	  }

	  if (color_modeX == 2 && r == 137 && g == 253 && b == 233)
	  {
		r = 167;
		g = 253;
		b = 255;
	  }

	  if (color_modeX == 2 && r == 254 && g == 162 && b == 164)
	  {
		r = 254;
		g = 192;
		b = 194;
	  }

	  if (color_modeX == 2 && r == 163 && g == 162 && b == 164)
	  {
		r = 173;
		g = 172;
		b = 174;
	  }


	  if (color_modeX == 3 && r == 163 && g == 162 && b == 255)
	  {
		r = 160;
		g = 188;
	  }

	  //---

	  if (color_modeX == 3 && r == 163 && g == 253 && b == 255)
	  {
		r = 193;
		g = 253;
		b = 255;
	  }

	  if (color_modeX == 3 && r == 137 && g == 253 && b == 233)
	  {
		r = 167;
		g = 253;
		b = 255;
	  }

	  // Clamped before the byte casts; the error terms can push levels below 0.
	  if (r < 0) r = 0;
	  if (g < 0) g = 0;
	  if (b < 0) b = 0;

	  if (r > 255) r = 255;
	  if (g > 255) g = 255;
	  if (b > 255) b = 255;


	  if (Glo_x.Alpha_color_max_flag)
	  {
		a = 255;
	  }

	  //--****--白色ドットを多く出す
	  if (Glo_x.White_RGB255_flag)
	  {

		if (rr >= Glo_x.White_Color_threshold - 2 && rg >= Glo_x.White_Color_threshold - 1 && rb >= Glo_x.White_Color_threshold)
		{
		  r = 255;
		  g = 255;
		  b = 255;
		}


		// Compares the unshifted chosen levels, so a pixel given the top levels in all three
		// channels is forced to white.
		if (r1 >= 246 && r2 >= 245 && r3 >= 247)
		{
		  r = 255;
		  g = 255;
		  b = 255;
		}

	  }


	  // Written back in the same BGRA slots it was read from.
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 0] = (byte)b;
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 1] = (byte)g;
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 2] = (byte)r;
	  byte_Image_Array[(bmp_mem_data.Width * j * 4) + (i * 4) + 3] = (byte)a;


	}

	//-----
	public bool bmp_area_check(int i, int j, int x, int array_length)
	{
	  // Returns true only when 0 <= i < Image_X_Width and 0 <= j < Image_Y_Height, taken from
	  // Glbl. During Painting these are the padded sizes.
	  bool bmp_area_bool = true;

	  if (i < 0) bmp_area_bool = false;
	  if (i >= Glbl.Image_X_Width) bmp_area_bool = false;

	  if (j < 0) bmp_area_bool = false;
	  if (j >= Glbl.Image_Y_Height) bmp_area_bool = false;

	  return bmp_area_bool;

	}

	//--------

	public bool RadioButton11
	{
	  get; set;
	}


	public bool radioButton11
	{
	  get; 
	  set;
	}

	////
  }//************************
}
