using System;
using System.Windows.Forms;

namespace Color_Dithering
{
    static class Program
    {
        /// <summary>
        /// Starts the main window. The engines set pictureBox2.Image from their worker threads,
        /// so cross-thread control access is allowed here.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
