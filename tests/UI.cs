using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Norvetor.PBox;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norvetor.PBox.Tests
{
    /// <summary>
    /// The program's main window, made as the program makes it, on a UI thread of its own that
    /// runs its messages; and waits for what the program shows.
    /// </summary>
    public static class UI
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        private static readonly Lazy<MainForm> form = new Lazy<MainForm>(Start);

        public static MainForm Form
        {
            get { return form.Value; }
        }

        private static MainForm Start()
        {
            MainForm made = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                made = new MainForm();
                IntPtr handle = made.Handle;
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return made;
        }

        public static T Get<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        /// <summary>The named control in the given window, or in the main window.</summary>
        public static T Control<T>(string name, Form window = null) where T : Control
        {
            return (T)(window ?? Form).Controls.Find(name, true)[0];
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 15)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Waits for a window with the given title.</summary>
        public static Form FindWindow(string title, int seconds = 15)
        {
            Form found = null;
            WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible)) != null, seconds);
            return found;
        }

        /// <summary>Waits for a modal window with the given title and closes it with the answer.</summary>
        public static Form CloseWindow(string title, int seconds = 15, DialogResult answer = DialogResult.Cancel)
        {
            Form found = FindWindow(title, seconds);
            if (found != null) found.Invoke(new MethodInvoker(() => found.DialogResult = answer));
            return found;
        }
    }
}
