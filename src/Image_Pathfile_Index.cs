/*
 * Empties or trims the image list in Form1's dataGridView1 and resets the registered-image count,
 * progress texts, progress bars and start and end time fields. all_Clear removes every row and
 * clears both pictures; selection_Clear removes only selected rows, counting down for those
 * holding a path, and tops the grid back up with blank rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Color_Dithering
{
    public class image_pathfile_index
    {
        grobal_parameter Glbl = new grobal_parameter();
        public image_pathfile_index() { }

        public void all_Clear(Form1 Fm1)
        {
            int row_index;
            // Removing from the last row down keeps the remaining indexes valid.
            for (row_index = Fm1.dataGridView1.Rows.Count - 1; row_index >= 0; row_index--)
            {
                Fm1.dataGridView1.Rows.RemoveAt(row_index);
            }
            Glbl.Regist_ImageCount = 0;
            Fm1.textBox5.Text = Convert.ToString(Glbl.Regist_ImageCount);

            // With the count just reset this reads "(0/0枚)".
            Fm1.textBox3.Text = "(0/" + Convert.ToString(Glbl.Regist_ImageCount) + "枚)";
            Fm1.textBox2.Text = "(0/100%)";

            Fm1.progressBar1.Value = 0;
            Fm1.progressBar2.Value = 0;

            Fm1.pictureBox1.Image = null;
            Fm1.pictureBox2.Image = null;

            // The format has no date or time fields, so the current time does not appear and both
            // stamps get the same zeroed text.
            Glbl.taskDateTime_start = System.DateTime.Now.ToString("0000-00-00 00:00:00 .000");
            Fm1.SetDateTime_Start();
            Glbl.taskDateTime_end = System.DateTime.Now.ToString("0000-00-00 00:00:00 .000");
            Fm1.SetDateTime_End();

        }

        public void selection_Clear(Form1 Fm1)
        {
            string file;
            foreach(DataGridViewRow dg_row in Fm1.dataGridView1.SelectedRows)
            {
                // Skips the grid's uncommitted new row, which cannot be removed.
                if(dg_row.IsNewRow == false)
                {
                    file = (string)dg_row.Cells[0].Value;
                    // Only a non-empty path in column 0 counts as a registered image; blank
                    // padding rows leave the count alone.
                    if (file != null && file != "")
                    {
                        Glbl.Regist_ImageCount = Glbl.Regist_ImageCount - 1;
                    }
                    Fm1.dataGridView1.Rows.Remove(dg_row);
                    // With 10 lines and 10 rows, removing one leaves 9, so a blank row is
                    // appended.
                    if (Fm1.dataGridView1.Rows.Count < Glbl.Looking_ImageListLine)
                    {
                        Fm1.dataGridView1.Rows.Add();
                    }
                }
            }
            Fm1.textBox5.Text = Convert.ToString(Glbl.Regist_ImageCount);

            Fm1.textBox3.Text = "(0/" + Convert.ToString(Glbl.Regist_ImageCount) + "枚)";
            Fm1.textBox2.Text = "(0/100%)";

            Fm1.progressBar1.Value = 0;
            Fm1.progressBar2.Value = 0;

            Glbl.taskDateTime_start = System.DateTime.Now.ToString("0000-00-00 00:00:00 .000");
            Fm1.SetDateTime_Start();
            Glbl.taskDateTime_end = System.DateTime.Now.ToString("0000-00-00 00:00:00 .000");
            Fm1.SetDateTime_End();

        }

    }








}
