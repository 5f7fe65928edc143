/*
 * Drives the main window through whole backup runs over a temporary tree with Docs, Docs/sub and
 * Other folders, then checks what lands in the backup folder. Open fills the list, backup path,
 * password and since-date; Run presses RUN and pumps until it finishes; ReadZip reads Docs.zip.
 * Dialogs answers any window that opens while pumping, and Dispose deletes the root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace SynchroSaver.Tests
{
    public class BackupRunTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "synchrosaver-" + Guid.NewGuid());
        private readonly string docs;
        private readonly string backup;
        private readonly string other;
        private readonly string zip;

        public BackupRunTests()
        {
            docs = Path.Combine(root, "Docs");
            backup = Path.Combine(root, "bak");
            // A second folder, which a run that stops in Docs never reaches.
            other = Path.Combine(root, "Other");
            // The archive a compressed run of Docs is expected to write: the source folder's name
            // plus .zip, inside the backup folder.
            zip = Path.Combine(backup, "Docs.zip");
            Write(Path.Combine(docs, "a.txt"), "a1");
            Write(Path.Combine(docs, "sub", "b.txt"), "b1");
            Write(Path.Combine(other, "c.txt"), "c1");
            Directory.CreateDirectory(backup);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static Form1 Open(string backupDir, string password, params string[] folders)
        {
            Ui.ClearSettings();
            Form1 form = Ui.Open();
            CheckedListBox list = Ui.Get<CheckedListBox>(form, "listBox1");
            foreach (string folder in folders)
            {
                // A folder named with a trailing "*" is ticked to be compressed.
                list.Items.Add(folder.TrimEnd('*'));
                // Count - 1 is the index of the item just added, so each folder's tick follows its
                // own name.
                list.SetItemChecked(list.Items.Count - 1, folder.EndsWith("*"));
            }
            Ui.Get<TextBox>(form, "textBox1").Text = backupDir;
            Ui.Get<TextBox>(form, "textBox2").Text = password;
            // Yesterday as the since-date makes the files the constructor writes count as changed,
            // while files dated three days back do not.
            Ui.Get<DateTimePicker>(form, "dateTimePicker1").Value = DateTime.Now.AddDays(-1);
            return form;
        }

        private static void Run(string backupDir, string password, params string[] folders)
        {
            using (Form1 form = Open(backupDir, password, folders))
            {
                Ui.Run(form);
            }
        }

        private static Dictionary<string, string> ReadZip(string path, string password)
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            using (ZipFile file = new ZipFile(path))
            {
                file.Password = password;
                foreach (ZipEntry entry in file)
                {
                    // Every entry must be encrypted exactly when a password is given; Add throws
                    // if an entry name repeats.
                    Assert.Equal(password != null, entry.IsCrypted);
                    entries.Add(entry.Name, new StreamReader(file.GetInputStream(entry)).ReadToEnd());
                }
            }
            return entries;
        }

        private static void AnswerPassword(Form dialog, string password, string button)
        {
            // textBox1 is the password dialog's box; the pressed button decides whether its text
            // is taken.
            Ui.Get<TextBox>(dialog, "textBox1").Text = password;
            Ui.Press(dialog, button);
        }

        private byte[] PackEncrypted()
        {
            Run(backup, "pw", docs + "*");
            return File.ReadAllBytes(zip);
        }

        private void AssertStoppedWithArchiveKept(byte[] packed)
        {
            // Equal bytes show the archive was not rewritten; no Docs copy and no Other copy show
            // the run stopped before the next folder.
            Assert.Equal(packed, File.ReadAllBytes(zip));
            Assert.False(Directory.Exists(Path.Combine(backup, "Docs")));
            Assert.False(Directory.Exists(Path.Combine(backup, "Other")));
        }

        [Fact]
        public void PlainRun_CopiesChangedFilesWithSubfoldersAndSkipsOldOnes()
        {
            string old = Path.Combine(docs, "old.txt");
            Write(old, "old");
            // Three days back is before Open's since-date of yesterday, so this file must be
            // skipped.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-3));

            Run(backup, "", docs);

            string copy = Path.Combine(backup, "Docs", "a.txt");
            Assert.Equal("a1", File.ReadAllText(copy));
            Assert.Equal("b1", File.ReadAllText(Path.Combine(backup, "Docs", "sub", "b.txt")));
            Assert.False(File.Exists(Path.Combine(backup, "Docs", "old.txt")));

            // A copy not older than its source is left alone.
            File.WriteAllText(copy, "kept");
            // Copy and source get the same time, so the copy is not older and the second run must
            // keep its changed text.
            File.SetLastWriteTime(copy, DateTime.Today);
            File.SetLastWriteTime(Path.Combine(docs, "a.txt"), DateTime.Today);
            Run(backup, "", docs);
            Assert.Equal("kept", File.ReadAllText(copy));
        }

        [Fact]
        public void Today_CopiesOnlyFilesChangedSinceMidnight()
        {
            // One minute before midnight lies after the far-past date set below but before today,
            // so only the today choice on radioButton2 can leave b.txt out.
            File.SetLastWriteTime(Path.Combine(docs, "sub", "b.txt"), DateTime.Today.AddMinutes(-1));
            using (Form1 form = Open(backup, "", docs))
            {
                Ui.Get<DateTimePicker>(form, "dateTimePicker1").Value = new DateTime(2000, 1, 1);
                Ui.Get<RadioButton>(form, "radioButton2").Checked = true;
                Ui.Run(form);
            }
            Assert.True(File.Exists(Path.Combine(backup, "Docs", "a.txt")));
            Assert.False(File.Exists(Path.Combine(backup, "Docs", "sub", "b.txt")));
        }

        [Fact]
        public void Run_DoesNothingWithNoFoldersOrNoBackupFolder()
        {
            Run(backup, "");
            Assert.Empty(Directory.GetFileSystemEntries(backup));

            // A backup path that does not exist is not created, even with a folder to back up.
            string missing = Path.Combine(root, "missing");
            Run(missing, "", docs);
            Assert.False(Directory.Exists(missing));
        }

        [Fact]
        public void CompressedRun_PacksRelativeEntriesAndSyncsTheArchiveOnTheNextRun()
        {
            Run(backup, "", docs + "*");
            // Entry names are relative to Docs, with a separate entry for the sub folder, and no
            // plain copy of Docs is left beside the archive.
            Assert.Equal(new[] { "a.txt", "sub/", "sub/b.txt" }, ReadZip(zip, null).Keys.OrderBy(n => n));
            Assert.False(Directory.Exists(Path.Combine(backup, "Docs")));

            File.WriteAllText(Path.Combine(docs, "a.txt"), "a2");
            Run(backup, "", docs + "*");
            Dictionary<string, string> entries = ReadZip(zip, null);
            Assert.Equal("a2", entries["a.txt"]);
            Assert.Equal("b1", entries["sub/b.txt"]);
            Assert.False(Directory.Exists(Path.Combine(backup, "Docs")));
        }

        [Fact]
        public void CompressedRun_WithNothingChangedPacksAnEmptyArchiveAndGoesOn()
        {
            foreach (string file in Directory.GetFiles(docs, "*", SearchOption.AllDirectories))
            {
                // Dating every Docs file before the since-date leaves nothing to pack.
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-3));
            }
            using (Dialogs dialogs = new Dialogs(dialog => Ui.Press(dialog, "OK")))
            {
                Run(backup, "", docs + "*", other);
                // No window opens, the archive is empty and Other is still copied, so an empty
                // pack does not stop the run.
                Assert.Empty(dialogs.Seen);
            }
            Assert.Empty(ReadZip(zip, null));
            Assert.True(File.Exists(Path.Combine(backup, "Other", "c.txt")));
        }

        [Fact]
        public void Password_EncryptsTheArchiveAndIsAskedOncePerRunWhenTheBoxIsEmpty()
        {
            Run(backup, "pw", docs + "*");
            Assert.Equal("a1", ReadZip(zip, "pw")["a.txt"]);

            File.WriteAllText(Path.Combine(docs, "a.txt"), "a2");
            using (Dialogs dialogs = new Dialogs(dialog => AnswerPassword(dialog, "pw", "OK")))
            {
                // With the box empty, exactly one Password dialog appears for the run, and its
                // answer is used to rewrite the archive with a2.
                Run(backup, "", docs + "*");
                Assert.Equal(new[] { "Password" }, dialogs.Seen);
            }
            Assert.Equal("a2", ReadZip(zip, "pw")["a.txt"]);
        }

        [Fact]
        public void PasswordPrompt_CancelOrEmptyStopsTheRunAndKeepsTheArchive()
        {
            byte[] packed = PackEncrypted();

            foreach (string button in new[] { "Cancel", "OK" })
            {
                using (new Dialogs(dialog => AnswerPassword(dialog, "", button)))
                {
                    Run(backup, "", docs + "*", other);
                }
                AssertStoppedWithArchiveKept(packed);
            }
        }

        [Fact]
        public void WrongPassword_ShowsTheErrorStopsTheRunAndKeepsTheArchive()
        {
            byte[] packed = PackEncrypted();

            using (Dialogs dialogs = new Dialogs(dialog => Ui.Press(dialog, "OK")))
            {
                // A password other than pw must bring up a single Error window, pressed away with
                // OK.
                Run(backup, "bad", docs + "*", other);
                Assert.Equal(new[] { "Error" }, dialogs.Seen);
            }
            AssertStoppedWithArchiveKept(packed);
        }

        [Fact]
        public void Cancel_StopsTheBusyRunAndTheWindowStaysOpenUntilThen()
        {
            // Copying a named pipe waits for a writer, so the run stays busy until the test writes.
            string pipe = Path.Combine(docs, "pipe");
            // WaitForExit makes sure the pipe exists before the run starts.
            Process.Start("mkfifo", pipe).WaitForExit();
            using (Form1 form = Open(backup, "", docs, other))
            {
                Button run = Ui.Get<Button>(form, "button4");
                run.PerformClick();
                Assert.Equal("Cancel", run.Text);
                // Closing while busy must be refused: after one pump the window is still visible.
                form.Close();
                Application.DoEvents();
                Assert.True(form.Visible);

                // Pressing again cancels; the write on another thread releases the blocked copy,
                // and pumping goes on until the button reads RUN.
                run.PerformClick();
                new Thread(() => File.WriteAllText(pipe, "p")).Start();
                Ui.PumpUntil(() => run.Text == "RUN");
            }
            // Other comes after Docs in the list, so its absence shows the run stopped instead of
            // going on.
            Assert.False(Directory.Exists(Path.Combine(backup, "Other")));
        }
    }
}
