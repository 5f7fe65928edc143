/*
 * Asks for the archives password in a masked box; OK copies the typed text into pass as the dialog
 * closes, while Cancel or Escape leave pass unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SynchroSaver
{
    public class Form2 : Form
    {
        private TextBox textBox1;
        private Label label1;
        private Button button1;
        private Button button2;

        /// <summary>
        /// The typed password, set when OK is pressed.
        /// </summary>
        public string pass;

        private void InitializeComponent()
        {
            textBox1 = new TextBox();
            label1 = new Label();
            button1 = new Button();
            button2 = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(96, 13);
            label1.TabIndex = 0;
            label1.Text = "Archives password";
            // 
            // textBox1
            // 
            textBox1.Location = new Point(12, 28);
            textBox1.Name = "textBox1";
            textBox1.PasswordChar = '*';
            textBox1.Size = new Size(210, 20);
            textBox1.TabIndex = 1;
            // 
            // button1
            // 
            button1.DialogResult = DialogResult.OK;
            button1.Location = new Point(66, 57);
            button1.Name = "button1";
            button1.Size = new Size(75, 21);
            button1.TabIndex = 2;
            button1.Text = "OK";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // button2
            // 
            button2.DialogResult = DialogResult.Cancel;
            button2.Location = new Point(147, 57);
            button2.Name = "button2";
            button2.Size = new Size(75, 21);
            button2.TabIndex = 3;
            button2.Text = "Cancel";
            button2.UseVisualStyleBackColor = true;
            // 
            // Form2
            // 
            AcceptButton = button1;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = button2;
            ClientSize = new Size(234, 90);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(textBox1);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form2";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Password";
            ResumeLayout(false);
            PerformLayout();
        }

        public Form2()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            pass = textBox1.Text;
        }
    }
}
