/*
 * Fills Form1's controls with starting content: one method pads dataGridView1 with blank rows, the
 * other loads five combo boxes with option texts and shows the stored choice in each. All counts,
 * texts and choices come from this object's own grobal_parameter instance.
 */
using System.Windows.Forms;

namespace Color_Dithering
{
    public class form_items_init
    {
        grobal_parameter Glbl = new grobal_parameter();

        public form_items_init() { }

        /// <summary>
        /// Appends Looking_ImageListLine rows (10 gives ten more rows), each with its first three
        /// cells set to empty strings rather than left null.
        /// </summary>
        public void dataGridView1_Update(Form1 Fm)
        {
            int i_count = 0;
            int i_loop_time;
            for (i_loop_time = 0; i_loop_time < Glbl.Looking_ImageListLine; i_loop_time++)
            {
                Fm.dataGridView1.Rows.Add();
                // Count minus one is the index of the row just added, taken as the last row.
                i_count = Fm.dataGridView1.Rows.Count - 1;

                Fm.dataGridView1.Rows[i_count].Cells[0].Value = "";
                Fm.dataGridView1.Rows[i_count].Cells[1].Value = "";
                Fm.dataGridView1.Rows[i_count].Cells[2].Value = "";

            }

        }

        public void comboBox_Update(Form1 Fm1)
        {
            int i_loop_time;

            // The bound is inclusive, so a Max_Value of 3 adds four items for indexes 0 to 3; a
            // null text becomes "" so each item's position still equals its index.
            for (i_loop_time = 0; i_loop_time <= Glbl.ComboBox1_Max_Value; i_loop_time++)
            {
                Fm1.comboBox1.Items.Add(Glbl.ComboBox1_Text_Get(i_loop_time) ?? "");
            }
            // Shows the text for the stored index; the four boxes below repeat this pattern.
            Fm1.comboBox1.Text = Glbl.ComboBox1_Text_Get(Glbl.ComboBox1_Parameter);

            for (i_loop_time = 0; i_loop_time <= Glbl.ComboBox2_Max_Value; i_loop_time++)
            {
                Fm1.comboBox2.Items.Add(Glbl.ComboBox2_Text_Get(i_loop_time) ?? "");
            }
            Fm1.comboBox2.Text = Glbl.ComboBox2_Text_Get(Glbl.ComboBox2_Parameter);
            
            for (i_loop_time = 0; i_loop_time <= Glbl.ComboBox3_Max_Value; i_loop_time++)
            {
                Fm1.comboBox3.Items.Add(Glbl.ComboBox3_Text_Get(i_loop_time) ?? "");
            }
            Fm1.comboBox3.Text = Glbl.ComboBox3_Text_Get(Glbl.ComboBox3_Parameter);
            
            for (i_loop_time = 0; i_loop_time <= Glbl.ComboBox4_Max_Value; i_loop_time++)
            {
                Fm1.X16_comboBox4.Items.Add(Glbl.ComboBox4_Text_Get(i_loop_time) ?? "");
            }
            Fm1.X16_comboBox4.Text = Glbl.ComboBox4_Text_Get(Glbl.ComboBox4_Parameter);
            
            for (i_loop_time = 0; i_loop_time <= Glbl.ComboBox5_Max_Value; i_loop_time++)
            {
                Fm1.X8n_comboBox5.Items.Add(Glbl.ComboBox5_Text_Get(i_loop_time) ?? "");
            }
            Fm1.X8n_comboBox5.Text = Glbl.ComboBox5_Text_Get(Glbl.ComboBox5_Parameter);
        }
    }
}
