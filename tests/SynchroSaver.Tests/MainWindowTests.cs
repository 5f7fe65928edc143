/*
 * Checks the main window's own behaviour without running a backup: how saved settings fill it on
 * load, what the About entry shows, and how removing a folder works.
 */
using System.Linq;
using System.Windows.Forms;
using SynchroSaver.Properties;
using Xunit;

namespace SynchroSaver.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void Load_FillsFoldersTicksBackupFolderAndTodayFromSettings()
        {
            Ui.ClearSettings();
            // Username and Compressed are parallel lists: the entry at a folder's index holds
            // "True" or "False" for its tick.
            Settings.Default.Username.Add("/data/a");
            Settings.Default.Compressed.Add("False");
            Settings.Default.Username.Add("/data/b");
            Settings.Default.Compressed.Add("True");
            Settings.Default.BackupDir = "/backup";
            // sinceMode 2, instead of the 1 that ClearSettings stores, must select radioButton2
            // and clear radioButton1.
            Settings.Default.sinceMode = 2;
            using (Form1 form = Ui.Open())
            {
                CheckedListBox list = Ui.Get<CheckedListBox>(form, "listBox1");
                Assert.Equal(new object[] { "/data/a", "/data/b" }, list.Items.Cast<object>().ToArray());
                Assert.False(list.GetItemChecked(0));
                Assert.True(list.GetItemChecked(1));
                Assert.Equal("/backup", Ui.Get<TextBox>(form, "textBox1").Text);
                Assert.True(Ui.Get<RadioButton>(form, "radioButton2").Checked);
                Assert.False(Ui.Get<RadioButton>(form, "radioButton1").Checked);
            }
        }

        [Fact]
        public void About_ShowsNameAndVersion()
        {
            Ui.ClearSettings();
            using (Form1 form = Ui.Open())
            {
                string shown = null;
                PictureBox picture = Ui.Get<PictureBox>(form, "pictureBox1");
                using (new Dialogs(dialog =>
                {
                    // The texts of all the dialog's controls are joined before OK closes it, so
                    // the name and version can be checked afterwards.
                    shown = string.Join("\n", dialog.Controls.Cast<Control>().Select(c => c.Text));
                    Ui.Press(dialog, "OK");
                }))
                {
                    picture.ContextMenuStrip.Items["aboutToolStripMenuItem"].PerformClick();
                }
                Assert.Contains("SynchroSaver", shown);
                Assert.Contains("1.0.0.0", shown);
            }
        }

        [Fact]
        public void RemoveDirectory_RemovesOnlyTheSelectedFolder()
        {
            Ui.ClearSettings();
            using (Form1 form = Ui.Open())
            {
                CheckedListBox list = Ui.Get<CheckedListBox>(form, "listBox1");
                Button remove = Ui.Get<Button>(form, "button2");
                list.Items.AddRange(new object[] { "/data/a", "/data/b", "/data/c" });
                // With nothing selected, Remove must leave all three items in place.
                remove.PerformClick();
                Assert.Equal(3, list.Items.Count);
                // Selecting the middle item must remove just that one.
                list.SelectedIndex = 1;
                remove.PerformClick();
                Assert.Equal(new object[] { "/data/a", "/data/c" }, list.Items.Cast<object>().ToArray());
            }
        }
    }
}
