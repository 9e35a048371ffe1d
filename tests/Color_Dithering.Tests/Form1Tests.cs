/*
 * Drives the main window end to end through FormHost. Each test writes generated pictures, sets
 * the selectors and check boxes, registers the files, runs the conversion, then reads the result
 * PNG back from disk and checks its size, palette or pixel pattern. Convert is the shared path for
 * most of these steps. Form controls are read and written only inside host.Ui calls, whose return
 * value carries readings out. Tests that run more than once on one host click button4 first, so
 * each run starts from an empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Color_Dithering.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// A deterministic colour for pixel (x, y). For example, (31, 23) gives R 248, G 230 and B
        /// 713 % 256 = 201. On the 32 x 24 pictures only blue wraps, so the input spans many
        /// colours.
        /// </summary>
        static Color Gradient(int x, int y) { return Color.FromArgb(255, x * 8 % 256, y * 10 % 256, x * y % 256); }

        /// <summary>
        /// Reads every pixel in row order, so two results compare pixel for pixel.
        /// </summary>
        static List<Color> Colors(Bitmap bmp)
        {
            List<Color> colors = new List<Color>();
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++) { colors.Add(bmp.GetPixel(x, y)); }
            }
            return colors;
        }

        /// <summary>
        /// The path the conversion is expected to write: for example, dir/grad.png becomes
        /// dir/grad_dither.png in the same folder.
        /// </summary>
        static string Result(string picture) { return Path.Combine(Path.GetDirectoryName(picture), Path.GetFileNameWithoutExtension(picture) + "_dither.png"); }

        // Selects the method and its options, registers the picture and runs it.
        static Bitmap Convert(FormHost host, string picture, int method, int colors = 0, int mode = 0, bool pc88 = false, bool x2 = false, bool pattern1_x2 = false, string gamma = "0")
        {
            host.Ui(() =>
            {
                host.Form.comboBox1.SelectedIndex = method;
                host.Form.comboBox2.SelectedIndex = colors;
                host.Form.X16_comboBox4.SelectedIndex = mode;
                host.Form.X8n_comboBox5.SelectedIndex = mode;
                host.Form.checkBox5.Checked = pc88;
                host.Form.checkBox12.Checked = x2;
                host.Form.checkBox1.Checked = pattern1_x2;
                host.Form.comboBox3.SelectedItem = gamma;
                host.Form.ImageFile_Regist(new[] { picture });
            });
            host.Run();
            // Copies the loaded file into a new bitmap, so the returned image does not keep the
            // result file open when a later run writes it again.
            using (Bitmap result = new Bitmap(Result(picture))) { return new Bitmap(result); }
        }

        [Fact]
        public void Start_fills_the_list_and_the_five_selectors()
        {
            using (FormHost host = new FormHost())
            {
                Form1 form = host.Form;
                ComboBox[] boxes = { form.comboBox1, form.comboBox2, form.comboBox3, form.X16_comboBox4, form.X8n_comboBox5 };
                // Item counts per selector in array order: methods, colours, gamma, x16 modes and
                // X8n modes.
                Assert.Equal(new[] { 6, 8, 7, 6, 6 }, host.Ui(() => boxes.Select(box => box.Items.Count).ToArray()));
                Assert.All(host.Ui(() => boxes.Select(box => box.SelectedIndex).ToArray()), index => Assert.True(index >= 0));
                Assert.Equal("512色", host.Ui(() => (string)form.comboBox2.Items[7]));
                // The grid starts with ten blank rows before anything is registered.
                Assert.Equal(10, host.Ui(() => form.dataGridView1.Rows.Count));
            }
        }

        [Fact]
        public void Registering_and_clearing_keep_the_count()
        {
            using (FormHost host = new FormHost())
            {
                Form1 form = host.Form;
                // Sizes differ so the "W x H" text in column 1 can be matched to each file.
                string first = host.Picture("first", 6, 4, Gradient);
                string second = host.Picture("second", 3, 5, Gradient);
                host.Ui(() => form.ImageFile_Regist(new[] { first, second }));
                Assert.Equal(new[] { first, "6 x 4", second, "3 x 5" }, host.Ui(() => new[] {
                    (string)form.dataGridView1.Rows[0].Cells[0].Value, (string)form.dataGridView1.Rows[0].Cells[1].Value,
                    (string)form.dataGridView1.Rows[1].Cells[0].Value, (string)form.dataGridView1.Rows[1].Cells[1].Value }));
                Assert.Equal("2", host.Ui(() => form.textBox5.Text));
                Assert.Equal("(0/2枚)", host.Ui(() => form.textBox3.Text));

                // A selected blank row goes and comes back blank; the count stays.
                host.Ui(() => { form.dataGridView1.ClearSelection(); form.dataGridView1.Rows[5].Selected = true; form.button5.PerformClick(); });
                Assert.Equal("2", host.Ui(() => form.textBox5.Text));
                // Removing the filled row 0 lowers the count but keeps ten rows. Because row 1 is
                // then taken by the next picture, the second file must have moved up to row 0.
                host.Ui(() => { form.dataGridView1.ClearSelection(); form.dataGridView1.Rows[0].Selected = true; form.button5.PerformClick(); });
                Assert.Equal("1", host.Ui(() => form.textBox5.Text));
                Assert.Equal(10, host.Ui(() => form.dataGridView1.Rows.Count));

                // The next picture takes the first blank row; past the last blank row rows are added.
                host.Ui(() => form.ImageFile_Regist(Enumerable.Repeat(first, 10).ToArray()));
                Assert.Equal(first, host.Ui(() => (string)form.dataGridView1.Rows[1].Cells[0].Value));
                // Nine blank rows (1 to 9) take nine copies and the tenth adds a row: 11 rows and
                // a count of 1 + 10 = 11.
                Assert.Equal(11, host.Ui(() => form.dataGridView1.Rows.Count));
                Assert.Equal("11", host.Ui(() => form.textBox5.Text));

                // button4 empties every path cell and trims the grid back to ten rows.
                host.Ui(() => form.button4.PerformClick());
                Assert.Equal("0", host.Ui(() => form.textBox5.Text));
                Assert.Equal(10, host.Ui(() => form.dataGridView1.Rows.Count));
                Assert.True(host.Ui(() => form.dataGridView1.Rows.Cast<DataGridViewRow>().All(row => (string)row.Cells[0].Value == "")));
            }
        }

        /// <summary>
        /// The sixteen colours allowed from patterns 1 and 3, which fall to the default case below.
        /// </summary>
        static readonly Color[] pattern16 =
        {
            Color.FromArgb(0, 0, 0), Color.FromArgb(0, 0, 115), Color.FromArgb(0, 0, 247), Color.FromArgb(0, 114, 0),
            Color.FromArgb(0, 133, 135), Color.FromArgb(0, 235, 237), Color.FromArgb(0, 245, 0), Color.FromArgb(110, 114, 118),
            Color.FromArgb(113, 0, 115), Color.FromArgb(113, 20, 0), Color.FromArgb(132, 130, 0), Color.FromArgb(154, 155, 157),
            Color.FromArgb(236, 245, 0), Color.FromArgb(246, 0, 247), Color.FromArgb(246, 245, 247), Color.FromArgb(246, 30, 0),
        };

        /// <summary>
        /// Each channel is checked against its own list, so any mix of listed values passes.
        /// </summary>
        static bool Channels(Color c, int[] r, int[] g, int[] b) { return r.Contains(c.R) && g.Contains(c.G) && b.Contains(c.B); }

        // One level of the 8-colour set for the whole pixel, or a grey.
        static bool Levels(Color c, int[] levels, int[] greys)
        {
            // Every non-zero channel must equal one shared level. For example, with levels 255 and
            // 127, (127, 0, 127) passes but (255, 0, 127) does not.
            return levels.Any(level => new[] { c.R, c.G, c.B }.All(v => v == 0 || v == level)) || (c.R == c.G && c.G == c.B && greys.Contains(c.R));
        }

        [Theory]
        [InlineData(0, 0, 0)] // myorg FS, 8 colours
        [InlineData(1, 0, 0)] // pattern 1
        [InlineData(2, 3, 0)] // pattern 2, 64 colours
        [InlineData(3, 0, 0)] // pattern 3
        [InlineData(4, 0, 1)] // x16, mode 1
        [InlineData(5, 0, 2)] // X8n, mode 2 (PC-8801mkⅡSR 512 colours)
        public void Each_method_writes_its_result_in_its_palette(int method, int colors, int mode)
        {
            Func<Color, bool> palette;
            switch (method)
            {
                // Two values per channel allow 8 colours. Three of the four lists in the 64-colour
                // case are the same, while blue's values differ.
                case 0: palette = c => Channels(c, new[] { 0, 254 }, new[] { 0, 253 }, new[] { 0, 255 }); break;
                case 2: palette = c => Channels(c, new[] { 0, 84, 169, 254 }, new[] { 0, 84, 169, 254 }, new[] { 0, 86, 171, 255 }); break;
                case 4: palette = c => Levels(c, new[] { 255, 127 }, new[] { 255, 191, 127, 63, 0 }); break;
                case 5: palette = c => Levels(c, new[] { 255, 219, 182, 146, 109, 73, 36 }, new[] { 255, 219, 182, 146, 109, 73, 36, 0 }); break;
                default: palette = c => pattern16.Any(p => p.R == c.R && p.G == c.G && p.B == c.B); break;
            }
            using (FormHost host = new FormHost())
            {
                string picture = host.Picture("grad", 32, 24, Gradient);
                using (Bitmap result = Convert(host, picture, method, colors, mode))
                {
                    List<Color> found = Colors(result);
                    Assert.Equal(new Size(32, 24), result.Size);
                    Assert.All(found, c => Assert.True(palette(c), c.ToString()));
                    // At least four distinct colours shows the gradient was not flattened to a
                    // single colour.
                    Assert.True(found.Distinct().Count() >= 4);
                }
                // Column 2 shows only the file name of the result, not its full path.
                Assert.Equal("grad_dither.png", host.Ui(() => (string)host.Form.dataGridView1.Rows[0].Cells[2].Value));
                Assert.Equal("(1/1枚)", host.Ui(() => host.Form.textBox3.Text));
                // A timestamp of date, time, a space, then a dot and three-digit milliseconds,
                // checked on textBox4 and textBox6.
                Regex time = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \.\d{3}$");
                Assert.Matches(time, host.Ui(() => host.Form.textBox4.Text));
                Assert.Matches(time, host.Ui(() => host.Form.textBox6.Text));
            }
        }

        [Fact]
        public void Gamma_selector_reaches_the_engine()
        {
            using (FormHost host = new FormHost())
            {
                // Clears the list first so each run converts only this picture, then returns the
                // mean of R + G + B over the result, from 0 to 765.
                Func<string, int, string, double> brightness = (picture, method, gamma) =>
                {
                    host.Ui(() => host.Form.button4.PerformClick());
                    using (Bitmap result = Convert(host, picture, method, gamma: gamma)) { return Colors(result).Average(c => c.R + c.G + c.B); }
                };
                string grey = host.Picture("grey", 24, 24, (x, y) => Color.FromArgb(255, 128, 128, 128));
                double light = brightness(grey, 0, "-3"), dark = brightness(grey, 0, "+3");
                // On mid-grey, "-3" must come out clearly lighter than "+3", by more than 60 in
                // summed channels.
                Assert.True(light > dark + 60, light + " " + dark);

                // x16 at +3 steps each channel once, so a brighter red never comes out darker.
                double red170 = brightness(host.Picture("red170", 32, 16, (x, y) => Color.FromArgb(255, 170, 0, 0)), 4, "+3");
                // The mode argument is left at its default, so this runs x16 mode 0.
                double red180 = brightness(host.Picture("red180", 32, 16, (x, y) => Color.FromArgb(255, 180, 0, 0)), 4, "+3");
                Assert.True(red180 > red170, red170 + " " + red180);
            }
        }

        [Fact]
        public void Segment_tables_keep_white_white_and_X8n_from_running_away()
        {
            using (FormHost host = new FormHost())
            {
                // A light bluish block covers the middle half of each axis on a white ground.
                string rectangle = host.Picture("rect", 160, 120, (x, y) => x >= 40 && x < 120 && y >= 30 && y < 90 ? Color.FromArgb(255, 205, 210, 235) : Color.White);
                string white = host.Picture("white", 64, 48, (x, y) => Color.White);
                // method, mode, picture, least mean brightness: X8n mode 1 once spread a solid
                // block from the rectangle; X8n mode 4 and x16 mode 0 once darkened white.
                foreach (Tuple<int, int, string, double> run in new[] { Tuple.Create(5, 1, rectangle, 0.85), Tuple.Create(5, 4, white, 0.97), Tuple.Create(4, 0, white, 0.97) })
                {
                    host.Ui(() => host.Form.button4.PerformClick());
                    using (Bitmap result = Convert(host, run.Item3, run.Item1, mode: run.Item2))
                    {
                        // Brightness is scaled to 0 to 1 by dividing the channel sum by 765.
                        double brightness = Colors(result).Average(c => (c.R + c.G + c.B) / 765.0);
                        Assert.True(brightness >= run.Item4, run + ": " + brightness);
                    }
                }
            }
        }

        [Fact]
        public void Stop_leaves_no_result_and_ends_the_run()
        {
            using (FormHost host = new FormHost())
            {
                string first = host.Picture("first", 160, 120, Gradient);
                string second = host.Picture("second", 160, 120, Gradient);
                // Two large pictures are registered so a run is still under way across more than
                // one file. PC-8801 and x2 are cleared so output size plays no part.
                host.Ui(() =>
                {
                    host.Form.comboBox1.SelectedIndex = 4;
                    host.Form.checkBox5.Checked = false;
                    host.Form.checkBox12.Checked = false;
                    host.Form.ImageFile_Regist(new[] { first, second });
                });
                // button3 is clicked through the action handed to host.Run. Afterwards neither
                // result file may exist, the result cell stays empty and the counter still reads 0
                // of 2.
                host.Run(() => host.Ui(() => host.Form.button3.PerformClick()));
                Assert.False(File.Exists(Result(first)));
                Assert.False(File.Exists(Result(second)));
                Assert.Equal("", host.Ui(() => (string)host.Form.dataGridView1.Rows[0].Cells[2].Value));
                Assert.Equal("(0/2枚)", host.Ui(() => host.Form.textBox3.Text));
            }
        }

        [Theory]
        [InlineData(0)] // myorg: cropped padding, Org_image_Y_size set
        [InlineData(4)] // x16: neither
        public void PC8801_option_keeps_the_size_with_rows_in_pairs(int method)
        {
            using (FormHost host = new FormHost())
            {
                // An odd height checks that the size is kept rather than rounded to whole row
                // pairs.
                string picture = host.Picture("grad", 24, 15, Gradient);
                using (Bitmap result = Convert(host, picture, method, pc88: true))
                {
                    Assert.Equal(new Size(24, 15), result.Size);
                    // Compares rows 0 and 1, then 2 and 3, and so on to 12 and 13. The last row,
                    // 14, has no partner and is not checked.
                    for (int y = 0; y + 1 < result.Height; y += 2)
                    {
                        for (int x = 0; x < result.Width; x++) { Assert.Equal(result.GetPixel(x, y), result.GetPixel(x, y + 1)); }
                    }
                }
            }
        }

        [Theory]
        [InlineData(3, false, 2)]
        [InlineData(1, false, 1)] // pattern 1 doubles only with checkBox1 or checkBox4
        [InlineData(1, true, 2)]
        public void X2_option_doubles_the_result(int method, bool pattern1_x2, int scale)
        {
            using (FormHost host = new FormHost())
            {
                string picture = host.Picture("grad", 12, 9, Gradient);
                using (Bitmap result = Convert(host, picture, method, x2: true, pattern1_x2: pattern1_x2))
                {
                    // Scale 1 means x2 had no effect on pattern 1 without its own option.
                    Assert.Equal(new Size(12 * scale, 9 * scale), result.Size);
                    for (int y = 0; y < result.Height; y++)
                    {
                        // Each pixel must equal the top-left pixel of its scale-by-scale block.
                        // For example, with scale 2, pixel (5, 3) is compared with (4, 2). At
                        // scale 1 each pixel is compared with itself, so only the size matters.
                        for (int x = 0; x < result.Width; x++) { Assert.Equal(result.GetPixel(x - x % scale, y - y % scale), result.GetPixel(x, y)); }
                    }
                }
            }
        }

        [Fact]
        public void Pattern1_remaps_dark_cyan_and_retries_dark_red()
        {
            using (FormHost host = new FormHost())
            {
                // A flat dark cyan that pattern 1 must map to the palette's (0, 133, 135).
                string picture = host.Picture("cyan", 16, 16, (x, y) => Color.FromArgb(255, 0, 60, 60));
                using (Bitmap result = Convert(host, picture, 1))
                {
                    List<Color> found = Colors(result);
                    Assert.Contains(Color.FromArgb(255, 0, 133, 135), found);
                    Assert.DoesNotContain(Color.FromArgb(255, 0, 114, 115), found);
                }

                // Where the white pass leaves a red pixel black, the dark retry takes dark red.
                host.Ui(() => host.Form.button4.PerformClick());
                using (Bitmap result = Convert(host, host.Picture("red", 16, 16, (x, y) => Color.FromArgb(255, 200, 20, 20)), 1))
                {
                    // (113, 20, 0) is the palette's dark red entry.
                    Assert.Contains(Color.FromArgb(255, 113, 20, 0), Colors(result));
                }
            }
        }
    }
}
