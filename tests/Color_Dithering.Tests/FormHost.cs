using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Color_Dithering;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Color_Dithering.Tests
{
    /// <summary>
    /// Runs the real Form1 as Main does, on an STA thread with its own message loop, and makes
    /// the test pictures in a folder of their own.
    /// </summary>
    public sealed class FormHost : IDisposable
    {
        public Form1 Form;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "Color_Dithering.Tests", Guid.NewGuid().ToString("N"));
        readonly Thread thread;

        public FormHost()
        {
            Directory.CreateDirectory(Folder);
            ManualResetEventSlim shown = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                // Every run is checked: a control touched off the form's thread throws.
                Control.CheckForIllegalCrossThreadCalls = true;
                Form = new Form1();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!shown.Wait(TimeSpan.FromSeconds(60))) { throw new TimeoutException("Form1 did not open"); }
            // The counts are shared by every window of the process, so each test starts clear.
            Ui(() => Form.button4.PerformClick());
        }

        public T Ui<T>(Func<T> func) { return (T)Form.Invoke(func); }

        public void Ui(Action action) { Form.Invoke(action); }

        public string Picture(string name, int width, int height, Func<int, int, Color> color)
        {
            string file = Path.Combine(Folder, name + ".png");
            using (Bitmap bmp = new Bitmap(width, height))
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++) { bmp.SetPixel(x, y, color(x, y)); }
                }
                bmp.Save(file);
            }
            return file;
        }

        /// <summary>Clicks start and waits until the run has ended.</summary>
        public void Run(Action after_start = null)
        {
            Ui(() => Form.button2.PerformClick());
            after_start?.Invoke();
            DateTime limit = DateTime.Now.AddMinutes(3);
            while (!Ui(() => Form.button2.Enabled))
            {
                if (DateTime.Now > limit) { throw new TimeoutException("the run did not end"); }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            Ui(() => Form.Close());
            thread.Join();
            Directory.Delete(Folder, true);
        }
    }
}
