/*
 * A fixed dialog that reports a successful connection test. Its OK button closes it with
 * DialogResult.OK, and its help link opens a solution page. The page path is the configured
 * success-help page appended to Settings.ConfigDirPath.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrinoVan
{
    public class ResultFormTestOK : Form
    {
        /// <summary>
        /// May be null, in which case the help link ignores clicks.
        /// </summary>
        private Settings settings;
        private IContainer components;
        private LinkLabel lnkHelp;
        private Button btnOK;
        private TextBox textBox1;

        public ResultFormTestOK(Settings set)
        {
            settings = set;
            InitializeComponent();
        }

        private void LinkLblHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (settings != null)
            {
                string solutionPage = Settings.ConfigDirPath;
                string helpLinkInstPC = settings.InstrumentPCApplicationHelp.ConnectionTestSuccessHelpPage;
                // An empty page name shows an error box instead of opening a page.
                if (helpLinkInstPC.Length > 0)
                {
                    // This is plain concatenation, so ConfigDirPath needs its own trailing
                    // separator.
                    solutionPage += helpLinkInstPC;
                    // Invoke runs ShowSolution synchronously on this form's UI thread and passes
                    // false for both flags.
                    Invoke(new Action<string, bool, bool>(SolutionForm.ShowSolution), solutionPage, false, false);
                }
                else
                {
                    string msg = "No help page is defined for the authentication help!";
                    MessageBoxEx.Show(this, msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Releases the designer container before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ResultFormTestOK));
            lnkHelp = new LinkLabel();
            btnOK = new Button();
            textBox1 = new TextBox();
            SuspendLayout();
            // 
            // lnkHelp
            // 
            lnkHelp.ActiveLinkColor = Color.FromArgb(0, 102, 128);
            lnkHelp.AutoSize = true;
            lnkHelp.DisabledLinkColor = Color.FromArgb(85, 87, 89);
            lnkHelp.Font = new Font("Microsoft Sans Serif", 13f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            lnkHelp.LinkBehavior = LinkBehavior.NeverUnderline;
            lnkHelp.LinkColor = Color.FromArgb(0, 102, 128);
            lnkHelp.Location = new Point(95, 70);
            lnkHelp.Name = "lnkHelp";
            lnkHelp.Size = new Size(141, 16);
            lnkHelp.TabIndex = 0;
            lnkHelp.TabStop = true;
            lnkHelp.Text = "What should I do now?";
            lnkHelp.TextAlign = ContentAlignment.TopCenter;
            lnkHelp.VisitedLinkColor = Color.FromArgb(0, 102, 128);
            lnkHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkLblHelpLinkClicked);
            // 
            // btnOK
            // 
            btnOK.DialogResult = DialogResult.OK;
            btnOK.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            btnOK.FlatStyle = FlatStyle.Flat;
            btnOK.Font = new Font("Microsoft Sans Serif", 13f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            btnOK.ForeColor = Color.Black;
            btnOK.Location = new Point(115, 101);
            btnOK.Margin = new Padding(5);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(100, 30);
            btnOK.TabIndex = 5;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            textBox1.AccessibleRole = AccessibleRole.None;
            textBox1.BackColor = Color.FromArgb(237, 237, 237);
            textBox1.BorderStyle = BorderStyle.None;
            textBox1.CausesValidation = false;
            textBox1.Cursor = Cursors.Arrow;
            textBox1.Font = new Font("Microsoft Sans Serif", 18.5f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            textBox1.ForeColor = Color.Black;
            textBox1.Location = new Point(20, 10);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.ReadOnly = true;
            textBox1.ShortcutsEnabled = false;
            textBox1.Size = new Size(291, 53);
            textBox1.TabIndex = 6;
            textBox1.TabStop = false;
            textBox1.Text = "A TeamViewer connection to this computer can now be established.";
            textBox1.TextAlign = HorizontalAlignment.Center;
            // 
            // ResultFormTestOK
            // 
            BackColor = Color.FromArgb(237, 237, 237);
            ClientSize = new Size(330, 137);
            Controls.Add(textBox1);
            Controls.Add(btnOK);
            Controls.Add(lnkHelp);
            Font = new Font("Microsoft Sans Serif", 13f, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            ForeColor = Color.FromArgb(85, 87, 89);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ResultFormTestOK";
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Result";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
