/*
 * Starts the application with visual styles and the default text rendering turned off, then runs
 * Form1 until it closes.
 */
using System;
using System.Windows.Forms;

namespace Color_Dithering
{
    static class Program
    {
        /// <summary>
        /// Starts the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
