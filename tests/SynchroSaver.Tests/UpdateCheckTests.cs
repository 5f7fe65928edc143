/*
 * Starts the update server program as the HTTP proxy on a free local port, then clicks Check for
 * updates three times, rewriting the date file the server reads on each request. The windows that
 * answer must read new version, no new version, then error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace SynchroSaver.Tests
{
    public class UpdateCheckTests
    {
        [Fact]
        public void CheckForUpdates_AnswersFromTheReleaseDateOnTheServer()
        {
            string dates = Path.GetTempFileName();
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the server to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("UpdateServer.exe {0} \"{1}\"", port, dates));
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // As the README starts the program: its requests reach the stand-in as their proxy.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
            using (Process server = Process.Start(start))
            using (Dialogs dialogs = new Dialogs(dialog => Ui.Press(dialog, dialog.Text == "New version" ? "No" : "OK")))
            {
                // Waits for the server's listening line so no click comes before it accepts
                // requests.
                server.StandardOutput.ReadLine();
                try
                {
                    Ui.ClearSettings();
                    using (Form1 form = Ui.Open())
                    {
                        ToolStripItem check = Ui.Get<PictureBox>(form, "pictureBox1").ContextMenuStrip.Items["checkForUpdatesToolStripMenuItem"];
                        // A date far ahead, one in the past, and a name other than synchrosaver,
                        // which the server answers with 404.
                        foreach (string line in new[] { "synchrosaver 2100-01-01", "synchrosaver 2000-01-01", "other 2100-01-01" })
                        {
                            File.WriteAllText(dates, line);
                            check.PerformClick();
                        }
                    }
                    Assert.Equal(new[] { "New version", "No new version", "Error" }, dialogs.Seen);
                }
                finally
                {
                    server.Kill();
                    File.Delete(dates);
                }
            }
        }
    }
}
