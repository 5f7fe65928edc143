using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SynchroSaver.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SynchroSaver.Tests
{
    /// <summary>
    /// Opens the main window as Program.Main does and works it as a user would.
    /// </summary>
    static class Ui
    {
        public static Form1 Open()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form1 form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static void ClearSettings()
        {
            Settings.Default.Username.Clear();
            Settings.Default.Compressed.Clear();
            Settings.Default.BackupDir = "";
            Settings.Default.sinceMode = 1;
        }

        public static T Get<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Presses RUN and pumps until the button reads RUN again.
        /// </summary>
        public static void Run(Form1 form)
        {
            Button run = Get<Button>(form, "button4");
            run.PerformClick();
            PumpUntil(() => run.Text == "RUN");
        }

        public static void PumpUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static void Press(Form form, string text)
        {
            form.Controls.Cast<Control>().OfType<Button>().Single(b => b.Text == text).PerformClick();
        }
    }

    /// <summary>
    /// Answers each window other than the main one that opens while the test pumps, on that
    /// window's own thread, and keeps the captions in the order seen.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Dialogs(Action<Form> answer)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (!(form is Form1) && form.Visible && answered.Add(form))
                    {
                        Seen.Add(form.Text);
                        form.BeginInvoke((MethodInvoker)(() => answer(form)));
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
