/*
 * Opens a read-only window with the text of one help page file and lets the user ask for support
 * about that page. The event is static, so every open instance reaches the same subscribers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PrinoVan
{
    /// <summary>
    /// Shows a help page from the Config folder. Its request support button raises
    /// SupportRequestEv with the page shown, which the main window turns into a support mail.
    /// </summary>
    public class SolutionForm : Form
    {
        public static event Action<string> SupportRequestEv;

        private readonly string shownUrl;
        private TextBox txtPage;
        private Button btnSupport;
        private Button btnClose;

        private SolutionForm(string url)
        {
            shownUrl = url;
            InitializeComponent();
            Text = "RAPID help - " + Path.GetFileNameWithoutExtension(url);
            // Line endings are first folded to \n and then all turned into \r\n, so files with
            // LF-only or mixed endings still show their line breaks in the multiline TextBox.
            txtPage.Text = File.ReadAllText(url).Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        public static void ShowSolution(string url, bool modal, bool topMost)
        {
            SolutionForm form = new SolutionForm(url);
            form.TopMost = topMost;
            if (modal)
            {
                form.ShowDialog();
                // Only the modal form is disposed here, after ShowDialog returns.
                form.Dispose();
            }
            else
            {
                form.Show();
            }
        }

        private void BtnSupportClick(object sender, EventArgs e)
        {
            SupportRequestEv?.Invoke(shownUrl);
        }

        private void InitializeComponent()
        {
            txtPage = new TextBox();
            btnSupport = new Button();
            btnClose = new Button();
            SuspendLayout();
            // 
            // txtPage
            // 
            txtPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtPage.BackColor = Color.White;
            txtPage.Location = new Point(12, 12);
            txtPage.Multiline = true;
            txtPage.Name = "txtPage";
            txtPage.ReadOnly = true;
            txtPage.ScrollBars = ScrollBars.Vertical;
            txtPage.Size = new Size(536, 300);
            txtPage.TabStop = false;
            // 
            // btnSupport
            // 
            btnSupport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSupport.FlatStyle = FlatStyle.Flat;
            btnSupport.Location = new Point(288, 322);
            btnSupport.Name = "btnSupport";
            btnSupport.Size = new Size(150, 31);
            btnSupport.TabIndex = 0;
            btnSupport.Text = "Request support";
            btnSupport.Click += BtnSupportClick;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.FlatStyle = FlatStyle.Flat;
            btnClose.Location = new Point(448, 322);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(100, 31);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            btnClose.Click += (sender, e) => Close();
            // 
            // SolutionForm
            // 
            BackColor = Color.FromArgb(237, 237, 237);
            CancelButton = btnClose;
            ClientSize = new Size(560, 365);
            Controls.Add(txtPage);
            Controls.Add(btnSupport);
            Controls.Add(btnClose);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            ForeColor = Color.Black;
            Name = "SolutionForm";
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
