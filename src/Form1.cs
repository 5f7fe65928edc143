/*
 * Mirrors chosen folders into one backup folder from a WinForms window, copying only files changed
 * after a cutoff time that are also newer than the copy already there. The RUN handler copies the
 * folder list, compress flags, password and cutoff into settings and fields, then starts a
 * BackgroundWorker whose DoWork calls BackupDir once per folder. BackupDir recurses through
 * subfolders, shares its slice of the 0–100 progress range among them, and copies files through
 * NeedToCopy and CopyFile. For a folder flagged to compress, it first unpacks any earlier zip into
 * a plain folder, syncs into it, then zips it again and deletes the folder. The worker thread
 * passes the status text to the UI thread through the shared currentStatus field, set just before
 * each ReportProgress call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using SynchroSaver.Properties;

namespace SynchroSaver
{
    public class Form1 : Form
    {
        private IContainer components;
        private Button button1;
        private Button button2;
        private DateTimePicker dateTimePicker1;
        private Label label1;
        private TextBox textBox1;
        private Button button3;
        private Button button4;
        private ProgressBar progressBar1;
        private BackgroundWorker backgroundWorker1;
        private FolderBrowserDialog folderBrowserDialog1;
        private CheckedListBox listBox1;
        private Label label2;
        private Label label3;
        private Label label4;
        private PictureBox pictureBox1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private TextBox textBox2;
        private Label label5;
        private RadioButton radioButton1;
        private RadioButton radioButton2;

        /// <summary>
        /// Same object as Settings.Default, assigned in Form1_Load; Username and Compressed are
        /// parallel lists in which index i holds a source folder path and its compress flag as
        /// "True" or "False".
        /// </summary>
        private Settings sets;
        /// <summary>
        /// Top-level source folder being backed up. Every nested BackupDir call uses it to map
        /// paths, so it must stay unchanged until that folder's recursion returns.
        /// </summary>
        private string currentFolder;
        /// <summary>
        /// Written by the worker before each ReportProgress call and read on the UI thread in
        /// backgroundWorker1_ProgressChanged.
        /// </summary>
        private string currentStatus;
        /// <summary>
        /// Zip password for both reading and writing. DecompressFile may fill it from a prompt, and
        /// the value found there is then used when the same folder is zipped again.
        /// </summary>
        private string password;
        /// <summary>
        /// Cutoff taken once per run: a file is copied only if its last write time is strictly
        /// later than this.
        /// </summary>
        private DateTime currentSinceWhen;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The date picker's Value and the form's Location are data-bound to the
        /// matching Settings properties, so changing them updates the settings object straight
        /// away.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            button1 = new Button();
            button2 = new Button();
            dateTimePicker1 = new DateTimePicker();
            label1 = new Label();
            textBox1 = new TextBox();
            button3 = new Button();
            button4 = new Button();
            progressBar1 = new ProgressBar();
            backgroundWorker1 = new BackgroundWorker();
            folderBrowserDialog1 = new FolderBrowserDialog();
            listBox1 = new CheckedListBox();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            pictureBox1 = new PictureBox();
            contextMenuStrip1 = new ContextMenuStrip(components);
            aboutToolStripMenuItem = new ToolStripMenuItem();
            checkForUpdatesToolStripMenuItem = new ToolStripMenuItem();
            textBox2 = new TextBox();
            label5 = new Label();
            radioButton1 = new RadioButton();
            radioButton2 = new RadioButton();
            ((ISupportInitialize)pictureBox1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new Point(12, 116);
            button1.Name = "button1";
            button1.Size = new Size(106, 21);
            button1.TabIndex = 1;
            button1.Text = "Add directory";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.Location = new Point(170, 116);
            button2.Name = "button2";
            button2.Size = new Size(106, 21);
            button2.TabIndex = 2;
            button2.Text = "Remove directory";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // 
            // dateTimePicker1
            // 
            dateTimePicker1.CustomFormat = "HH:mm dd.MM.yy";
            dateTimePicker1.DataBindings.Add(new Binding("Value", Settings.Default, "SinceWhen", true, DataSourceUpdateMode.OnPropertyChanged));
            dateTimePicker1.Format = DateTimePickerFormat.Custom;
            dateTimePicker1.Location = new Point(181, 143);
            dateTimePicker1.Name = "dateTimePicker1";
            dateTimePicker1.Size = new Size(95, 20);
            dateTimePicker1.TabIndex = 3;
            dateTimePicker1.Value = Settings.Default.SinceWhen;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 147);
            label1.Name = "label1";
            label1.Size = new Size(107, 13);
            label1.TabIndex = 4;
            label1.Text = "Backup files modified";
            // 
            // textBox1
            // 
            textBox1.Location = new Point(12, 210);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(264, 20);
            textBox1.TabIndex = 5;
            // 
            // button3
            // 
            button3.Location = new Point(170, 183);
            button3.Name = "button3";
            button3.Size = new Size(106, 21);
            button3.TabIndex = 6;
            button3.Text = "Browse...";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // 
            // button4
            // 
            button4.Location = new Point(66, 262);
            button4.Name = "button4";
            button4.Size = new Size(210, 21);
            button4.TabIndex = 7;
            button4.Text = "RUN";
            button4.UseVisualStyleBackColor = true;
            button4.Click += new EventHandler(button4_Click);
            // 
            // progressBar1
            // 
            progressBar1.Location = new Point(12, 336);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(264, 23);
            progressBar1.TabIndex = 8;
            progressBar1.Visible = false;
            // 
            // backgroundWorker1
            // 
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);
            backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            // 
            // listBox1
            // 
            listBox1.FormattingEnabled = true;
            listBox1.HorizontalScrollbar = true;
            listBox1.Location = new Point(12, 16);
            listBox1.Name = "listBox1";
            listBox1.Size = new Size(264, 94);
            listBox1.TabIndex = 9;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(12, 0);
            label2.Name = "label2";
            label2.Size = new Size(178, 13);
            label2.TabIndex = 10;
            label2.Text = "Folders to save (check to compress)";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(12, 187);
            label3.Name = "label3";
            label3.Size = new Size(88, 13);
            label3.TabIndex = 11;
            label3.Text = "Backup to folder:";
            // 
            // label4
            // 
            label4.Location = new Point(12, 291);
            label4.Name = "label4";
            label4.Size = new Size(264, 44);
            label4.TabIndex = 12;
            label4.Text = "Current status: Ready";
            // 
            // pictureBox1
            // 
            pictureBox1.ContextMenuStrip = contextMenuStrip1;
            pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new Point(12, 236);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(48, 48);
            pictureBox1.TabIndex = 13;
            pictureBox1.TabStop = false;
            pictureBox1.MouseUp += new MouseEventHandler(pictureBox1_MouseUp);
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                aboutToolStripMenuItem,
                checkForUpdatesToolStripMenuItem});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(164, 48);
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            aboutToolStripMenuItem.Size = new Size(163, 22);
            aboutToolStripMenuItem.Text = "About...";
            aboutToolStripMenuItem.Click += new EventHandler(aboutToolStripMenuItem_Click);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            checkForUpdatesToolStripMenuItem.Size = new Size(163, 22);
            checkForUpdatesToolStripMenuItem.Text = "Check for updates";
            checkForUpdatesToolStripMenuItem.Click += new EventHandler(checkForUpdatesToolStripMenuItem_Click);
            // 
            // textBox2
            // 
            textBox2.Location = new Point(182, 236);
            textBox2.Name = "textBox2";
            textBox2.PasswordChar = '*';
            textBox2.Size = new Size(94, 20);
            textBox2.TabIndex = 14;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(63, 239);
            label5.Name = "label5";
            label5.Size = new Size(96, 13);
            label5.TabIndex = 15;
            label5.Text = "Archives password";
            // 
            // radioButton1
            // 
            radioButton1.AutoSize = true;
            radioButton1.Checked = true;
            radioButton1.Location = new Point(125, 143);
            radioButton1.Name = "radioButton1";
            radioButton1.Size = new Size(50, 17);
            radioButton1.TabIndex = 16;
            radioButton1.TabStop = true;
            radioButton1.Text = "since";
            radioButton1.UseVisualStyleBackColor = true;
            radioButton1.CheckedChanged += new EventHandler(radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            radioButton2.AutoSize = true;
            radioButton2.Location = new Point(125, 160);
            radioButton2.Name = "radioButton2";
            radioButton2.Size = new Size(51, 17);
            radioButton2.TabIndex = 17;
            radioButton2.TabStop = true;
            radioButton2.Text = "today";
            radioButton2.UseVisualStyleBackColor = true;
            radioButton2.CheckedChanged += new EventHandler(radioButton2_CheckedChanged);
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(288, 371);
            Controls.Add(radioButton2);
            Controls.Add(radioButton1);
            Controls.Add(label2);
            Controls.Add(label5);
            Controls.Add(textBox2);
            Controls.Add(pictureBox1);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(listBox1);
            Controls.Add(progressBar1);
            Controls.Add(button4);
            Controls.Add(label1);
            Controls.Add(button3);
            Controls.Add(textBox1);
            Controls.Add(dateTimePicker1);
            Controls.Add(button2);
            Controls.Add(button1);
            DataBindings.Add(new Binding("Location", Settings.Default, "Location", true, DataSourceUpdateMode.OnPropertyChanged));
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Location = Settings.Default.Location;
            MaximizeBox = false;
            Name = "Form1";
            Text = "SynchroSaver";
            FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            Load += new EventHandler(Form1_Load);
            ((ISupportInitialize)pictureBox1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        public Form1()
        {
            InitializeComponent();
            currentStatus = "Current status: Ready";
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                listBox1.Items.Add(folderBrowserDialog1.SelectedPath);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex != -1)
            {
                listBox1.Items.RemoveAt(listBox1.SelectedIndex);
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Serves as both start and cancel: while the worker runs, the button reads "Cancel" and
        /// only requests cancellation, which the loops in BackupDir and DoWork check between items.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            if (backgroundWorker1.IsBusy)
            {
                backgroundWorker1.CancelAsync();
                return;
            }
            // With an empty list or a missing backup folder it returns without any message.
            if (listBox1.Items.Count == 0)
            {
                return;
            }
            if (!Directory.Exists(textBox1.Text))
            {
                return;
            }
            DisableControls();
            sets.SinceWhen = dateTimePicker1.Value;
            sets.BackupDir = textBox1.Text;
            // Clearing and refilling both collections in the same loop keeps Username[i] and
            // Compressed[i] aligned. DoWork then reads only these collections and fields, never
            // the controls.
            sets.Username.Clear();
            sets.Compressed.Clear();
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                sets.Username.Add(listBox1.Items[i].ToString());
                sets.Compressed.Add(listBox1.GetItemChecked(i).ToString());
            }
            password = textBox2.Text;
            // sinceMode 1 uses the picked date and time. Any other value, such as 2 from the
            // "today" button, uses midnight of the current day.
            currentSinceWhen = sets.sinceMode == 1 ? sets.SinceWhen : DateTime.Today;
            backgroundWorker1.RunWorkerAsync();
        }

        private void DisableControls()
        {
            button1.Enabled = false;
            button2.Enabled = false;
            button3.Enabled = false;
            progressBar1.Visible = true;
            listBox1.Enabled = false;
            textBox1.Enabled = false;
            dateTimePicker1.Enabled = false;
            textBox2.Enabled = false;
            button4.Text = "Cancel";
        }

        /// <summary>
        /// Runs on the UI thread when the worker finishes, whether it completed, was cancelled or
        /// stopped after an error.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EnableControls();
            label4.Text = "Current status: Ready";
        }

        private void EnableControls()
        {
            button1.Enabled = true;
            button2.Enabled = true;
            button3.Enabled = true;
            progressBar1.Visible = false;
            listBox1.Enabled = true;
            textBox1.Enabled = true;
            dateTimePicker1.Enabled = true;
            textBox2.Enabled = true;
            button4.Text = "RUN";
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            label4.Text = currentStatus;
            progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Each folder gets an equal integer share of the bar. With 3 folders the share is 100 / 3
        /// = 33 and the starts are 0, 33 and 66. The last ReportProgress(100) fills the bar and
        /// makes up the rounding loss.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            backgroundWorker1.ReportProgress(0);
            for (int i = 0; i < sets.Username.Count; i++)
            {
                currentFolder = sets.Username[i];
                // The compress flag goes only into this top-level call; recursive calls always
                // pass false.
                BackupDir(sets.Username[i], i * 100 / sets.Username.Count, 100 / sets.Username.Count, bool.Parse(sets.Compressed[i]));
                if (backgroundWorker1.CancellationPending)
                {
                    break;
                }
            }
            backgroundWorker1.ReportProgress(100);
        }

        /// <summary>
        /// progrStart and progr give this call's slice of the progress range. A compressed folder
        /// splits its slice in three: unpacking, syncing and re-zipping.
        /// </summary>
        private void BackupDir(string dir, float progrStart, float progr, bool compress)
        {
            if (compress)
            {
                // With a 33-point slice starting at 33, progr becomes 11. Unpacking reports 33,
                // syncing runs from 44, compressing reports 55, and the end reports 66.
                progr /= 3f;
                // An earlier archive of this folder is unpacked into a folder of the same name, so
                // the sync below adds only changed files to it, and the zip is then rebuilt from
                // the full contents.
                if (File.Exists(sets.BackupDir + Path.DirectorySeparatorChar + Path.GetFileName(currentFolder) + ".zip"))
                {
                    currentStatus = string.Format("Current status: decompressing {0}", dir);
                    backgroundWorker1.ReportProgress((int)progrStart);
                    string target = sets.BackupDir + Path.DirectorySeparatorChar + Path.GetFileName(currentFolder);
                    Directory.CreateDirectory(target);
                    try
                    {
                        ZipConstants.DefaultCodePage = CultureInfo.CurrentCulture.TextInfo.OEMCodePage;
                        // On false, the password was refused or a CRC check failed. The half-built
                        // folder is removed and the old zip is kept, and the worker has already
                        // been asked to cancel.
                        if (!DecompressFile(target + ".zip", target))
                        {
                            Directory.Delete(target, true);
                            return;
                        }
                        // The zip is removed only after a full unpack; it is recreated in the
                        // compress step.
                        File.Delete(target + ".zip");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error occured during decompression.\n" + ex.Message, "Error");
                        Directory.Delete(target, true);
                        backgroundWorker1.CancelAsync();
                        return;
                    }
                }
                // Moves the start past the unpacking third whether or not an archive existed, so
                // the sync and compress thirds keep their places.
                progrStart += progr;
            }

            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            DirectoryInfo[] subDirs = dirInfo.GetDirectories();
            currentStatus = string.Format("Current status: synchronizing {0}", dir);
            backgroundWorker1.ReportProgress((int)progrStart);
            for (int i = 0; i < subDirs.Length; i++)
            {
                // Subfolders are handled before this folder's own files. Each gets an equal part
                // of this slice; with progr 30 and 3 subfolders, each gets 10, starting at
                // progrStart, +10 and +20.
                BackupDir(subDirs[i].FullName, progrStart + i * progr / subDirs.Length, progr / subDirs.Length, false);
                if (backgroundWorker1.CancellationPending)
                {
                    return;
                }
            }

            FileInfo[] files = dirInfo.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                // Both tests must pass: changed after the cutoff, and either no backup copy yet or
                // a source newer than the copy.
                if (files[i].LastWriteTime > currentSinceWhen && NeedToCopy(files[i].FullName, currentFolder))
                {
                    try
                    {
                        CopyFile(files[i].FullName, currentFolder);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error occured during copying file.\n" + ex.Message, "Error");
                        backgroundWorker1.CancelAsync();
                        return;
                    }
                    if (backgroundWorker1.CancellationPending)
                    {
                        break;
                    }
                }
            }

            // Only the top-level call for a checked folder reaches this, because recursive calls
            // pass compress as false.
            if (compress)
            {
                currentStatus = string.Format("Current status: compressing {0}", dir);
                backgroundWorker1.ReportProgress((int)(progrStart + progr));
                string target = sets.BackupDir + Path.DirectorySeparatorChar + Path.GetFileName(currentFolder);
                try
                {
                    ZipConstants.DefaultCodePage = CultureInfo.CurrentCulture.TextInfo.OEMCodePage;
                    // With no archive yet and no file copied, the folder does not exist yet.
                    Directory.CreateDirectory(target);
                    CompressDirectory(target, target + ".zip");
                    // The plain folder is removed after zipping, so between runs only the .zip is
                    // left in the backup folder.
                    Directory.Delete(target, true);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error occured during compression.\n" + ex.Message, "Error");
                    backgroundWorker1.CancelAsync();
                    return;
                }
                // Marks the end of the compress third; the sync third ended at progrStart + progr.
                backgroundWorker1.ReportProgress((int)(progrStart + progr * 2f));
                return;
            }
            backgroundWorker1.ReportProgress((int)(progrStart + progr));
        }

        private void CopyFile(string fn, string dir)
        {
            // Maps a source path to the backup by swapping the top-level folder for BackupDir plus
            // that folder's name. With currentFolder C:\Docs and BackupDir D:\Bak, C:\Docs\a\b.txt
            // becomes D:\Bak\Docs\a\b.txt.
            string target = fn.Replace(currentFolder, sets.BackupDir + Path.DirectorySeparatorChar + Path.GetFileName(currentFolder));
            if (!Directory.Exists(Path.GetDirectoryName(target)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
            }
            // Overwrites an existing backup copy; NeedToCopy has already checked that the source
            // is newer.
            File.Copy(fn, target, true);
        }

        /// <summary>
        /// Uses the same path mapping as CopyFile, so the copy it checks is the one CopyFile would
        /// write.
        /// </summary>
        private bool NeedToCopy(string fn, string dir)
        {
            string target = fn.Replace(currentFolder, sets.BackupDir + Path.DirectorySeparatorChar + Path.GetFileName(currentFolder));
            if (File.Exists(target))
            {
                FileInfo source = new FileInfo(fn);
                FileInfo existing = new FileInfo(target);
                return source.LastWriteTime > existing.LastWriteTime;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the list and its checkboxes from the parallel settings lists; bool.Parse
        /// expects each Compressed entry to be "True" or "False".
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            sets = Settings.Default;
            for (int i = 0; i < sets.Username.Count; i++)
            {
                listBox1.Items.Add(sets.Username[i]);
                listBox1.SetItemChecked(i, bool.Parse(sets.Compressed[i]));
            }
            textBox1.Text = sets.BackupDir;
            dateTimePicker1.Value = sets.SinceWhen;
            // Checking the second radio button raises CheckedChanged, which writes sinceMode back.
            // Each handler sets its mode without testing whether its button became checked or
            // unchecked.
            if (sets.sinceMode == 2)
            {
                radioButton2.Checked = true;
            }
        }

        /// <summary>
        /// A normal close is blocked while the worker runs. On Windows shutdown, a running backup
        /// is asked to cancel and the window closes without saving settings.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                if (backgroundWorker1.IsBusy)
                {
                    backgroundWorker1.CancelAsync();
                    return;
                }
                sets.Save();
                return;
            }
            if (backgroundWorker1.IsBusy)
            {
                e.Cancel = true;
                return;
            }
            sets.Save();
        }

        /// <summary>
        /// Shows the menu at the release point on any mouse button, not only the right one.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            contextMenuStrip1.Show(pictureBox1.PointToScreen(e.Location));
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutForm about = new AboutForm();
            about.ShowDialog(this);
            about.Dispose();
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CheckForUpdates();
        }

        /// <summary>
        /// Compares the release date returned by the update service with the UTC last-write time of
        /// the running executable file. A later server date offers to open the download page. Any
        /// failure, including an unparsable reply, is shown in a message box.
        /// </summary>
        public static void CheckForUpdates()
        {
            try
            {
                DateTime buildDate, latestDate;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://www.updates.example/cgi-bin/update.cgi?cmd=GetUpdateDate&name=synchrosaver");
                request.ContentType = "text/html";
                request.Method = "GET";
                request.UserAgent = "Lector";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string text = reader.ReadToEnd();
                reader.Close();
                // The reply body must be a date string in invariant-culture format.
                latestDate = DateTime.Parse(text, DateTimeFormatInfo.InvariantInfo);
                FileInfo exeInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                buildDate = exeInfo.LastWriteTimeUtc;
                if (buildDate < latestDate)
                {
                    if (MessageBox.Show("New version is available.\nDo you want to visit download page now?", "New version", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start("http://www.updates.example/index.cgi?lang=en&style=original&page=product&item=synchrosaver");
                    }
                }
                else
                {
                    MessageBox.Show("No new version.", "No new version");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occured during checking...\n" + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Unpacks every entry of the zip into dir and returns false if the user gives no password
        /// or a CRC check fails; archive read errors throw to the caller. A password is asked for
        /// at most once while the field stays set.
        /// </summary>
        private bool DecompressFile(string file, string dir)
        {
            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(file)))
            {
                ZipEntry entry;
                Crc32 crc = new Crc32();
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (entry.IsCrypted)
                    {
                        if (string.IsNullOrEmpty(password))
                        {
                            Form2 passwordForm = new Form2();
                            if (passwordForm.ShowDialog() == DialogResult.OK)
                            {
                                password = passwordForm.pass;
                                zipStream.Password = password;
                            }
                            // Covers both a cancelled dialog and an empty entry.
                            if (string.IsNullOrEmpty(password))
                            {
                                zipStream.Close();
                                backgroundWorker1.CancelAsync();
                                return false;
                            }
                        }
                        else
                        {
                            zipStream.Password = password;
                        }
                    }
                    // Entries whose names resolve outside dir are skipped without any message.
                    string entryPath = GetEntryPath(dir, entry.Name);
                    if (entryPath == null)
                    {
                        continue;
                    }
                    if (entry.IsDirectory)
                    {
                        if (!Directory.Exists(entryPath))
                        {
                            Directory.CreateDirectory(entryPath);
                        }
                    }
                    else
                    {
                        crc.Reset();
                        string entryDir = Path.GetDirectoryName(entryPath);
                        if (!Directory.Exists(entryDir))
                        {
                            Directory.CreateDirectory(entryDir);
                        }
                        using (FileStream output = File.Create(entryPath))
                        {
                            int size = 2048;
                            byte[] buffer = new byte[2048];
                            while (true)
                            {
                                size = zipStream.Read(buffer, 0, buffer.Length);
                                // The CRC is built from the bytes actually read, so a wrong
                                // password shows up as a mismatch below rather than as a read
                                // error.
                                crc.Update(new ArraySegment<byte>(buffer, 0, size));
                                if (size <= 0)
                                {
                                    break;
                                }
                                output.Write(buffer, 0, size);
                            }
                            output.Close();
                            if (crc.Value != entry.Crc)
                            {
                                MessageBox.Show(string.Format("File {0} failed CRC check. Possibly wrong password.", dir + Path.DirectorySeparatorChar + entry.Name), "Error");
                                zipStream.Close();
                                backgroundWorker1.CancelAsync();
                                return false;
                            }
                        }
                        // The unpacked file keeps the time it was packed, so NeedToCopy replaces
                        // it only with a file changed since.
                        File.SetLastWriteTime(entryPath, entry.DateTime);
                    }
                }
                zipStream.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns the full target path for an entry, or null if it escapes dir. With dir
        /// D:\Bak\Docs, "a/b.txt" gives D:\Bak\Docs\a\b.txt, while "../x.txt" resolves to
        /// D:\Bak\x.txt and gives null.
        /// </summary>
        private static string GetEntryPath(string dir, string entryName)
        {
            string root = Path.GetFullPath(dir + Path.DirectorySeparatorChar);
            string path = Path.GetFullPath(dir + Path.DirectorySeparatorChar + entryName);
            // The root ends with a separator, so a sibling folder such as D:\Bak\Docs2 does not
            // pass the prefix test.
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? path : null;
        }

        /// <summary>
        /// Writes a new zip at compression level 5. When a password is set, every entry is flagged
        /// as encrypted with it.
        /// </summary>
        private void CompressDirectory(string dir, string zipfile)
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipfile)))
            {
                zipStream.SetLevel(5);
                if (!string.IsNullOrEmpty(password))
                {
                    zipStream.Password = password;
                }
                AddDirectoryContentToZip(dir, dir + Path.DirectorySeparatorChar, zipStream);
                zipStream.Finish();
                zipStream.Close();
            }
        }

        /// <summary>
        /// Files come first, then each subfolder as an entry ending in "/", followed by its
        /// contents. Thanks to these folder entries, empty folders survive a pack and unpack cycle.
        /// rootDir stays the same through the recursion, so every name is relative to the top
        /// folder.
        /// </summary>
        private void AddDirectoryContentToZip(string dir, string rootDir, ZipOutputStream s)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            byte[] buffer = new byte[32000];
            int size = 32000;
            ZipEntry entry;
            foreach (FileInfo fileInfo in dirInfo.GetFiles())
            {
                using (FileStream input = File.OpenRead(fileInfo.FullName))
                {
                    // rootDir ends with a separator, so names are relative without a leading separator.
                    // For example, D:\Bak\Docs\a\b.txt becomes a/b.txt.
                    entry = new ZipEntry(ZipEntry.CleanName(fileInfo.FullName.Replace(rootDir, "")));
                    if (!string.IsNullOrEmpty(password))
                    {
                        entry.IsCrypted = true;
                    }
                    s.PutNextEntry(entry);
                    while ((size = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        s.Write(buffer, 0, size);
                    }
                    input.Close();
                }
            }
            foreach (DirectoryInfo subDir in dirInfo.GetDirectories())
            {
                // The trailing "/" marks this as a folder entry, which DecompressFile recreates
                // through IsDirectory.
                entry = new ZipEntry(ZipEntry.CleanName(subDir.FullName.Replace(rootDir, "") + "/"));
                if (!string.IsNullOrEmpty(password))
                {
                    entry.IsCrypted = true;
                }
                s.PutNextEntry(entry);
                AddDirectoryContentToZip(subDir.FullName, rootDir, s);
            }
        }

        /// <summary>
        /// The mode is stored in settings and read when RUN is pressed, so switching buttons during
        /// a run has no effect until the next run.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            sets.sinceMode = 2;
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            sets.sinceMode = 1;
        }
    }
}
