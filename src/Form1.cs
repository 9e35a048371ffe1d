using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Color_Dithering
{
    /// <summary>
    /// Shows a bitmap in pictureBox2; the engines Invoke it onto the form's thread.
    /// </summary>
    public delegate void PictureBox_Update2(Bitmap bmp);

    /// <summary>
    /// The main window: registers pictures, runs the chosen engine over each of them on a worker
    /// thread, stops it, and writes each result beside its source.
    /// </summary>
    public partial class Form1 : Form
    {
        grobal_parameter Glbl = new grobal_parameter();

        // The source picture and the working bitmap, which holds the result at the end.
        public Bitmap bmp_pic_box1;
        public Bitmap bmp_pic_box2;
        // The x16 mode, stored so the worker thread never reads the combo box.
        public int X16_ComboBox4_Parameter;
        // The finished result that ConvertResult_ImageCopy keeps for writing out.
        Bitmap convert_result;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            form_items_init items_init = new form_items_init();
            items_init.dataGridView1_Update(this);
            items_init.comboBox_Update(this);
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            Glbl.ComboBox1_Parameter = comboBox1.SelectedIndex;
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            Glbl.ComboBox2_Parameter = comboBox2.SelectedIndex;
        }

        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            Glbl.ComboBox3_Parameter = comboBox3.SelectedIndex;
            Glbl.Gamma_Pluse_or_Minus = Convert.ToDouble((string)comboBox3.SelectedItem);
        }

        private void X16_comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            Glbl.ComboBox4_Parameter = X16_comboBox4.SelectedIndex;
            X16_ComboBox4_Parameter = X16_comboBox4.SelectedIndex;
        }

        private void X8n_comboBox5_SelectedIndexChanged(object sender, EventArgs e)
        {
            Glbl.ComboBox5_Parameter = X8n_comboBox5.SelectedIndex;
        }

        // 画像追加
        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "画像ファイル|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                ImageFile_Regist(dialog.FileNames);
            }
        }

        /// <summary>
        /// Puts each file into the first blank row (Cells[0] null or ""), or a new row when none
        /// is left, with its size in Cells[1].
        /// </summary>
        public void ImageFile_Regist(string[] FileNames)
        {
            foreach (string file in FileNames)
            {
                Size size;
                using (Image img = Image.FromFile(file)) { size = img.Size; }

                int row = -1;
                foreach (DataGridViewRow dg_row in dataGridView1.Rows)
                {
                    if (string.IsNullOrEmpty((string)dg_row.Cells[0].Value)) { row = dg_row.Index; break; }
                }
                if (row < 0) { row = dataGridView1.Rows.Add(); }

                dataGridView1.Rows[row].Cells[0].Value = file;
                dataGridView1.Rows[row].Cells[1].Value = size.Width + " x " + size.Height;
                dataGridView1.Rows[row].Cells[2].Value = "";
                Glbl.Regist_ImageCount = Glbl.Regist_ImageCount + 1;
            }
            textBox5.Text = Convert.ToString(Glbl.Regist_ImageCount);
            textBox3.Text = "(0/" + Convert.ToString(Glbl.Regist_ImageCount) + "枚)";
        }

        // 変換開始
        private void button2_Click(object sender, EventArgs e)
        {
            List<DataGridViewRow> rows = new List<DataGridViewRow>();
            foreach (DataGridViewRow dg_row in dataGridView1.Rows)
            {
                if (!string.IsNullOrEmpty((string)dg_row.Cells[0].Value)) { rows.Add(dg_row); }
            }
            button2.Enabled = false;
            progressBar2.Maximum = rows.Count;
            progressBar2.Value = 0;
            textBox3.Text = "(0/" + Convert.ToString(rows.Count) + "枚)";
            Glbl.Stop_flag = 0;
            Glbl.taskDateTime_start = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss .fff");
            SetDateTime_Start();

            // The engines Invoke onto this thread for every row, so it must not wait for them.
            Thread worker = new Thread(() => Convert_Run(rows));
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// Runs the chosen engine over each registered picture in order and writes each result as
        /// name_dither.png beside its source. A stop ends the run without writing that picture.
        /// </summary>
        private void Convert_Run(List<DataGridViewRow> rows)
        {
            int done = 0;
            foreach (DataGridViewRow dg_row in rows)
            {
                string file = (string)dg_row.Cells[0].Value;
                bmp_pic_box1?.Dispose();
                using (Bitmap source = new Bitmap(file)) { bmp_pic_box1 = new Bitmap(source); }
                Invoke((MethodInvoker)(() =>
                {
                    Image shown = pictureBox1.Image;
                    pictureBox1.Image = new Bitmap(bmp_pic_box1);
                    shown?.Dispose();
                }));
                convert_result = null;

                switch (Glbl.ComboBox1_Parameter)
                {
                    case 0: new myorg_dither().Painting(Glbl.ComboBox2_Parameter, 0, this); break;
                    case 1: new mypat_dither().Painting1(Glbl.ComboBox2_Parameter, 0, this); break;
                    case 2: new mypat_dither().Painting2(Glbl.ComboBox2_Parameter, 0, this); break;
                    case 3: new mypat_dither().Painting3(Glbl.ComboBox2_Parameter, 0, this); break;
                    case 4: new x16_mypat_dither().Painting(X16_ComboBox4_Parameter, this); break;
                    default: new X8n_myfs_dither().Painting(Glbl.ComboBox5_Parameter, this); break;
                }
                if (Glbl.Stop_flag == 2) { break; }

                if (convert_result != null)
                {
                    string name = Path.GetFileNameWithoutExtension(file) + "_dither.png";
                    convert_result.Save(Path.Combine(Path.GetDirectoryName(file), name), ImageFormat.Png);
                    Invoke((MethodInvoker)(() => { dg_row.Cells[2].Value = name; }));
                }
                done++;
                Invoke((MethodInvoker)(() =>
                {
                    progressBar2.Value = done;
                    textBox3.Text = "(" + Convert.ToString(done) + "/" + Convert.ToString(rows.Count) + "枚)";
                }));
            }
            Glbl.taskDateTime_end = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss .fff");
            Invoke((MethodInvoker)(() =>
            {
                SetDateTime_End();
                button2.Enabled = true;
            }));
        }

        // 変換停止
        private void button3_Click(object sender, EventArgs e)
        {
            Glbl.Stop_flag = 2;
        }

        // 全てクリア
        private void button4_Click(object sender, EventArgs e)
        {
            new image_pathfile_index().all_Clear(this);
            new form_items_init().dataGridView1_Update(this);
        }

        // 選択クリア
        private void button5_Click(object sender, EventArgs e)
        {
            new image_pathfile_index().selection_Clear(this);
        }

        public void DlgtPictureBox2_Update(Bitmap bmp)
        {
            Image shown = pictureBox2.Image;
            pictureBox2.Image = new Bitmap(bmp);
            shown?.Dispose();
        }

        public void progressBar1_Update(int value)
        {
            if (InvokeRequired) { Invoke(new Action<int>(progressBar1_Update), value); return; }
            progressBar1.Value = Math.Max(progressBar1.Minimum, Math.Min(progressBar1.Maximum, value));
        }

        public void progressTxt1_Update(int value)
        {
            if (InvokeRequired) { Invoke(new Action<int>(progressTxt1_Update), value); return; }
            textBox2.Text = "(" + Convert.ToString(Math.Max(0, Math.Min(100, value))) + "/100%)";
        }

        public void imageXY_Update(int width, int height)
        {
            if (InvokeRequired) { Invoke(new Action<int, int>(imageXY_Update), width, height); return; }
            textBox1.Text = Convert.ToString(width) + " x " + Convert.ToString(height);
        }

        /// <summary>
        /// Fills the left and top padding of bmp_pic_box2 with the nearest picture pixel, so the
        /// padding dithers like the picture's edge. The result is a new bitmap of the same size.
        /// </summary>
        public void FS_SideSpace_ImgCopy()
        {
            int w_px = Glbl.ImageLeftTop_W_px;
            int h_px = Glbl.ImageLeftTop_H_px;
            Bitmap bmp_side = new Bitmap(bmp_pic_box2.Width, bmp_pic_box2.Height);
            for (int y = 0; y < bmp_side.Height; y++)
            {
                for (int x = 0; x < bmp_side.Width; x++)
                {
                    bmp_side.SetPixel(x, y, bmp_pic_box2.GetPixel(Math.Max(x, w_px), Math.Max(y, h_px)));
                }
            }
            bmp_pic_box2.Dispose();
            bmp_pic_box2 = bmp_side;
        }

        public void FmSetPixelColor(int x, int y, int a, int r, int g, int b)
        {
            bmp_pic_box2.SetPixel(x, y, Color.FromArgb(a, r, g, b));
        }

        /// <summary>
        /// Doubles bmp_pic_box2 in both directions, each pixel becoming a 2x2 block.
        /// </summary>
        public void x2_ImageSizeChange(Form1 Fm1)
        {
            Bitmap bmp_x2 = new Bitmap(Fm1.bmp_pic_box2.Width * 2, Fm1.bmp_pic_box2.Height * 2);
            for (int y = 0; y < bmp_x2.Height; y++)
            {
                for (int x = 0; x < bmp_x2.Width; x++)
                {
                    bmp_x2.SetPixel(x, y, Fm1.bmp_pic_box2.GetPixel(x / 2, y / 2));
                }
            }
            Fm1.bmp_pic_box2.Dispose();
            Fm1.bmp_pic_box2 = bmp_x2;
        }

        /// <summary>
        /// Keeps a copy of the finished bmp_pic_box2 for writing out; a stopped run keeps nothing.
        /// </summary>
        public void ConvertResult_ImageCopy(Form1 Fm1)
        {
            Fm1.convert_result = (Glbl.Stop_flag == 2) ? null : new Bitmap(Fm1.bmp_pic_box2);
        }

        public void SetDateTime_Start()
        {
            textBox4.Text = Glbl.taskDateTime_start;
        }

        public void SetDateTime_End()
        {
            textBox6.Text = Glbl.taskDateTime_end;
        }
    }
}
