/*
 * A modal credentials dialog that fills the user name, and the password if allowed, from a
 * Settings object. On an accepted OK it writes both back and saves them to file, and on load it
 * centers itself on the process's main window. The OK and Cancel click handlers set the shared
 * bClose flag, and FormClosing then reads it to allow or veto the close before resetting it to
 * true. The two help links each choose a help page by installation type, append it to the config
 * directory path and pass the result to SolutionForm.ShowSolution.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RAPIDWiz.Environment.RapidEnvironment;

namespace PrinoVan
{
    public class AuthenticationForm : Form
    {

        private Settings settings;
        private IContainer components;
        private Label lblUserName;
        private Label lblPassword;
        private TextBox edtUserName;
        private TextBox edtPassword;
        private Button btnOK;
        private Button btnCancel;
        private Label lblWarning;
        private LinkLabel lnkHelpPassword;
        private LinkLabel lnkHelpUser;
        /// <summary>
        /// Starts true so that every close other than a turned-down OK goes through; BtnOKClick
        /// sets it to false to keep the dialog open.
        /// </summary>
        private bool bClose = true;
        /// <summary>
        /// Set from the constructor; the password is filled in only when this and
        /// Settings.StoreSessionPassword are both true.
        /// </summary>
        private bool bShowPassword = true;


        public AuthenticationForm(Settings set, bool bUseSettingsPassword)
        {
            settings = set;
            bShowPassword = bUseSettingsPassword;

            InitializeComponent();
            TopMost = true;
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            // Cancel always closes the dialog, whatever an earlier OK left in the flag.
            bClose = true;
        }

        private void BtnOKClick(object sender, EventArgs e)
        {
            // An empty user name keeps the dialog open and leaves the settings untouched.
            bClose = edtUserName.Text.Length != 0;

            // Trimming only changes a name with leading or trailing whitespace, so " bob" triggers
            // the question and "bob" does not.
            if (edtUserName.Text.Trim() != edtUserName.Text)
            {
                DialogResult result = MessageBoxEx.Show(this,
                          "The user name contains white spaces at the begin/end.\n" +
                          "Are you sure this is OK?",
                          "White spaces found",
                          MessageBoxButtons.YesNo,
                          MessageBoxIcon.Question);

                // Answering Yes keeps the name untrimmed, exactly as typed; No keeps the dialog
                // open for editing.
                bClose = (result != DialogResult.No);
            }

            // User name and password are stored as typed and written to file on every accepted OK,
            // not only when they changed.
            if (bClose)
            {
                settings.UserName = edtUserName.Text;
                settings.Password = edtPassword.Text;

                Settings.SaveSettingsToFile(settings);
            }
        }

        private void AuthenticationFormLoad(object sender, EventArgs e)
        {
            edtUserName.Text = settings.UserName;
            // Otherwise the password box is cleared, so a stored password is not shown.
            if (settings.StoreSessionPassword && bShowPassword)
            {
                edtPassword.Text = settings.Password;
            }
            else
            {
                edtPassword.Text = "";
            }

            // With a known user name, the cursor starts in the password box.
            if (edtUserName.Text.Length > 0)
            {
                edtPassword.Select();
                edtPassword.Focus();
            }

            btnOK.Enabled = (edtUserName.Text.Length > 0);

            // The dialog is centered on the main window of the current process rather than on a
            // parent form.
            Process rapidProcess = Process.GetCurrentProcess();

            // Get the screen of the main control.
            Screen screen = Screen.FromHandle(rapidProcess.MainWindowHandle);

            // If GetWindowRect fails, the fallback is the working area of that screen.
            Rectangle clientBounds = screen.WorkingArea;
            {
                // Get the window location and extent of the main control.
                if (Native.GetWindowRect(rapidProcess.MainWindowHandle, out Native.RECT pRect))
                {
                    // Converts the Win32 edge coordinates to location and size. For example, Left
                    // 100 and Right 900 give a width of 800.
                    clientBounds.Location = new Point(pRect.Left, pRect.Top);
                    clientBounds.Width = pRect.Right - pRect.Left;
                    clientBounds.Height = pRect.Bottom - pRect.Top;
                }
            }



            // Calculate the center of the selected screen.
            Point loc = new Point(clientBounds.Left, clientBounds.Top);
            // Example: a window at (100, 50) sized 800x600 has its center at (500, 350); a dialog
            // of 380x190 then gets Location (310, 255).
            loc.X += clientBounds.Width / 2;
            loc.Y += clientBounds.Height / 2;

            // Calculate the origin of this dialog relative to the center of the selected screen.
            loc.X -= Size.Width / 2;
            loc.Y -= Size.Height / 2;

            Location = loc;
        }

        private void EdtUserNameKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                edtPassword.Focus();
            }
        }



        /// <summary>
        /// Enter in the password box triggers OK through PerformClick, so it takes the same path as
        /// a mouse click.
        /// </summary>
        private void EdtPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (edtPassword.Focused)
            {
                if (e.KeyCode == Keys.Return)
                {
                    btnOK.PerformClick();
                }
            }
        }

        private void EdtUserNameTextChanged(object sender, EventArgs e)
        {
            // Keeps OK disabled while the user name is empty.
            btnOK.Enabled = (edtUserName.Text.Length > 0);
        }

        private void AuthenticationFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // This is the only gate on closing, and it covers the OK, Cancel, Escape and title-bar
            // close paths alike. A turned-down OK keeps the dialog open once, so a later close by
            // the title bar still goes through.
            e.Cancel = !bClose;
            bClose = true;
        }

        /// <summary>
        /// Does nothing when settings is null. For AMP, or any type not listed, suburl stays empty
        /// and an error box is shown instead.
        /// </summary>
        private void LnkHelpPasswordLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (settings != null)
            {
                string helpurl = Settings.ConfigDirPath;
                string suburl = string.Empty;

                switch (RapidEnvironment.Instance.Type)
                {
                    case ManagedEnums.InstallationType.Supporter:
                        suburl = settings.SupportPCApplicationHelp.AuthenticationPasswordHelpPage;
                        break;
                    case ManagedEnums.InstallationType.Engineer:
                        suburl = settings.EngineerPCApplicationHelp.AuthenticationPasswordHelpPage;
                        break;
                    case ManagedEnums.InstallationType.AMP:
                        break;
                }

                if (suburl.Length > 0)
                {
                    // The page is appended directly to ConfigDirPath, so the two strings must
                    // already join into a valid path.
                    helpurl += suburl;

                    // This will decouple the handling from the object this was invokeed by.
                    Invoke((Action<string, bool, bool>)SolutionForm.ShowSolution, helpurl, false, true);
                }
                else
                {
                    string errmsg = "No help page is defined for the authentication help!";
                    MessageBoxEx.Show(this, errmsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Works the same way as the password link but uses AuthenticationUserHelpPage.
        /// </summary>
        private void LnkHelpUserLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (settings != null)
            {
                string helpurl = Settings.ConfigDirPath;
                string suburl = "";

                switch (RapidEnvironment.Instance.Type)
                {
                    case ManagedEnums.InstallationType.Supporter:
                        suburl = settings.SupportPCApplicationHelp.AuthenticationUserHelpPage;
                        break;
                    case ManagedEnums.InstallationType.Engineer:
                        suburl = settings.EngineerPCApplicationHelp.AuthenticationUserHelpPage;
                        break;
                    case ManagedEnums.InstallationType.AMP:
                        break;
                }

                if (suburl.Length > 0)
                {
                    helpurl += suburl;

                    // This will decouple the handling from the object this was invokeed by.
                    Invoke((Action<string, bool, bool>)SolutionForm.ShowSolution, helpurl, false, true);
                }
                else
                {
                    string errmsg = "No help page is defined for the authentication help!";
                    MessageBoxEx.Show(this, errmsg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Disposes the components container if there is one, then lets the base Form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The password box masks its input and holds at most 49 characters.
        /// AcceptButton and CancelButton map Enter and Escape to OK and Cancel, and the Load and
        /// FormClosing handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AuthenticationForm));
            this.lblUserName = new Label();
            this.lblPassword = new Label();
            this.edtUserName = new TextBox();
            this.edtPassword = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.lblWarning = new Label();
            this.lnkHelpPassword = new LinkLabel();
            this.lnkHelpUser = new LinkLabel();
            this.SuspendLayout();
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.ForeColor = Color.Black;
            this.lblUserName.Location = new Point(16, 40);
            this.lblUserName.Margin = new Padding(4, 0, 4, 0);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new Size(74, 16);
            this.lblUserName.TabIndex = 0;
            this.lblUserName.Text = "Username:";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.ForeColor = Color.Black;
            this.lblPassword.Location = new Point(16, 74);
            this.lblPassword.Margin = new Padding(4, 0, 4, 0);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new Size(71, 16);
            this.lblPassword.TabIndex = 1;
            this.lblPassword.Text = "Password:";
            // 
            // edtUserName
            // 
            this.edtUserName.ForeColor = Color.Black;
            this.edtUserName.Location = new Point(101, 35);
            this.edtUserName.Margin = new Padding(4);
            this.edtUserName.Name = "edtUserName";
            this.edtUserName.Size = new Size(247, 22);
            this.edtUserName.TabIndex = 2;
            this.edtUserName.TextChanged += new EventHandler(this.EdtUserNameTextChanged);
            this.edtUserName.KeyUp += new KeyEventHandler(this.EdtUserNameKeyUp);
            // 
            // edtPassword
            // 
            this.edtPassword.ForeColor = Color.Black;
            this.edtPassword.Location = new Point(101, 71);
            this.edtPassword.Margin = new Padding(4);
            this.edtPassword.MaxLength = 49;
            this.edtPassword.Name = "edtPassword";
            this.edtPassword.Size = new Size(247, 22);
            this.edtPassword.TabIndex = 3;
            this.edtPassword.UseSystemPasswordChar = true;
            this.edtPassword.KeyDown += new KeyEventHandler(this.EdtPasswordKeyDown);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            this.btnOK.FlatStyle = FlatStyle.Flat;
            this.btnOK.ForeColor = Color.Black;
            this.btnOK.Location = new Point(141, 114);
            this.btnOK.Margin = new Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(100, 32);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.BtnOKClick);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.ForeColor = Color.Black;
            this.btnCancel.Location = new Point(249, 114);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 32);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.BtnCancelClick);
            // 
            // lblWarning
            // 
            this.lblWarning.AutoSize = true;
            this.lblWarning.ForeColor = Color.Black;
            this.lblWarning.Location = new Point(5, 8);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new Size(249, 16);
            this.lblWarning.TabIndex = 6;
            this.lblWarning.Text = "Please enter your OpenVPN credentials:";
            // 
            // lnkHelpPassword
            // 
            this.lnkHelpPassword.ActiveLinkColor = Color.FromArgb(0, 102, 128);
            this.lnkHelpPassword.AutoSize = true;
            this.lnkHelpPassword.DisabledLinkColor = Color.FromArgb(85, 87, 89);
            this.lnkHelpPassword.LinkBehavior = LinkBehavior.NeverUnderline;
            this.lnkHelpPassword.LinkColor = Color.FromArgb(0, 102, 128);
            this.lnkHelpPassword.Location = new Point(5, 129);
            this.lnkHelpPassword.Name = "lnkHelpPassword";
            this.lnkHelpPassword.Size = new Size(116, 16);
            this.lnkHelpPassword.TabIndex = 7;
            this.lnkHelpPassword.TabStop = true;
            this.lnkHelpPassword.Text = "Forgot password?";
            this.lnkHelpPassword.VisitedLinkColor = Color.FromArgb(0, 102, 128);
            this.lnkHelpPassword.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LnkHelpPasswordLinkClicked);
            // 
            // lnkHelpUser
            // 
            this.lnkHelpUser.ActiveLinkColor = Color.FromArgb(0, 102, 128);
            this.lnkHelpUser.AutoSize = true;
            this.lnkHelpUser.DisabledLinkColor = Color.FromArgb(85, 87, 89);
            this.lnkHelpUser.LinkBehavior = LinkBehavior.NeverUnderline;
            this.lnkHelpUser.LinkColor = Color.FromArgb(0, 102, 128);
            this.lnkHelpUser.Location = new Point(6, 104);
            this.lnkHelpUser.Name = "lnkHelpUser";
            this.lnkHelpUser.Size = new Size(71, 16);
            this.lnkHelpUser.TabIndex = 8;
            this.lnkHelpUser.TabStop = true;
            this.lnkHelpUser.Text = "New user?";
            this.lnkHelpUser.VisitedLinkColor = Color.FromArgb(0, 102, 128);
            this.lnkHelpUser.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LnkHelpUserLinkClicked);
            // 
            // AuthenticationForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoValidate = AutoValidate.EnableAllowFocusChange;
            this.BackColor = Color.FromArgb(237, 237, 237);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(362, 153);
            this.Controls.Add(this.lnkHelpUser);
            this.Controls.Add(this.lnkHelpPassword);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.edtPassword);
            this.Controls.Add(this.edtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lblUserName);
            this.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AuthenticationForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "OpenVPN Authentication";
            this.FormClosing += new FormClosingEventHandler(this.AuthenticationFormFormClosing);
            this.Load += new EventHandler(this.AuthenticationFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
