/*
 * Creates the settings, model and presenter in that order and subscribes the presenter to the
 * command manager's events. It then swaps the two placeholder controls for the real panels at the
 * same stacking position. The presenter reports progress through the IView methods, and each
 * handler that touches controls goes through InvokeIfRequired. Two flags describe the current run.
 * Connect sets bConnectRun, an error result sets bErrorInRun, and a run start clears bErrorInRun.
 * The completion handler reads both flags to decide on the success dialog, then clears
 * bConnectRun.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedEnums;
using RAPIDWiz.Environment.RapidEnvironment;
using RAPIDWiz.Properties;
using RAPIDWiz.Utils;

namespace PrinoVan
{
    /// <summary>
    /// The wizard's window: the status panel of this station, the VPN state, the Connect,
    /// Disconnect and Cancel buttons, the VPN countdown and the logs. It creates the settings,
    /// model and presenter and joins the command manager's events to the presenter. Started
    /// minimized it waits in the system tray; closing it disconnects what the wizard opened.
    /// </summary>
    public class MainForm : Form, IView
    {
        private readonly Settings settings;
        private readonly Model model;
        private readonly Presenter presenter;
        private readonly UserControl statusPanel;
        private readonly BottomPanel bottomPanel;
        /// <summary>
        /// Set from the constructor argument and read once, when the form is first shown.
        /// </summary>
        private bool bStartMinimized;
        private bool bConnectRun;
        private bool bErrorInRun;
        /// <summary>
        /// Holds a wait form only while a run that asked for one is in progress. Otherwise it is
        /// null.
        /// </summary>
        private WaitForm waitForm;

        private Panel pnlHeader;
        private UserControl statusPanelTemplate;
        private UserControl bottomPanelTemplate;
        private Label lblStation;
        private Label lblVpn;
        private Panel pnlVpnState;
        private Label lblVpnState;
        private Label lblIPAddress;
        private Button btnConnect;
        private Button btnDisconnect;
        private Button btnCancel;
        private TimerPanel timerPanel;
        private Button btnLogs;
        private NotifyIcon notifyIcon;
        private System.ComponentModel.IContainer components;

        public MainForm(bool minimized)
        {
            InitializeComponent();
            bStartMinimized = minimized;
            notifyIcon.Icon = Icon;

            settings = new Settings();
            model = new Model(settings);
            presenter = new Presenter(model);
            JoinCommandManager(model.CommandManager);

            // The station's status panel takes the place of the template control.
            if (RapidEnvironment.Instance.Type == InstallationType.Viewer)
            {
                // A Viewer installation gets the engineer panel. Every other installation type
                // gets the instrument panel.
                var engineerPanel = new EngineerPcMainPanel(statusPanelTemplate);
                engineerPanel.Presenter = presenter;
                statusPanel = engineerPanel;
            }
            else
            {
                var instrumentPanel = new InstrumentPcWithSuppMainPanel(statusPanelTemplate);
                instrumentPanel.Presenter = presenter;
                statusPanel = instrumentPanel;
            }
            ReplaceTemplate(statusPanelTemplate, statusPanel);

            bottomPanel = new BottomPanel(bottomPanelTemplate);
            bottomPanel.Presenter = presenter;
            ReplaceTemplate(bottomPanelTemplate, bottomPanel);
            SolutionForm.SupportRequestEv += bottomPanel.MailEventHandler;

            timerPanel.InitializeComponent(presenter, settings);
            // The countdown shows the remaining time as its own text each time the timer changes.
            timerPanel.TimerChangedEv += (sender, e) => timerPanel.Text = e.TimeLeft;

            // The view is registered last, once every control it updates exists.
            presenter.RegisterView(this);
            lblStation.Text = "Station: " + RapidEnvironment.Instance.Type;
        }

        /// <summary>
        /// The manager's events go to the presenter's methods of the same shape.
        /// </summary>
        private void JoinCommandManager(ICommandManager manager)
        {
            manager.CommandExecutionMessageEv += presenter.NewStatusMessage;
            manager.CommandStartedEv += presenter.CommandStarted;
            manager.CommandCanceledEv += presenter.CommandCanceled;
            manager.CommandResultErrorEv += presenter.CommandResultError;
            manager.CommandResultWarningEv += presenter.CommandResultWarning;
            manager.CommandResultOkEv += presenter.CommandResultOk;
            manager.NetworkSettingAvailableEv += presenter.NetworkSettingsAvailable;
        }

        private void ReplaceTemplate(Control template, Control control)
        {
            // Stores the template's index so the replacement takes its place in the stacking
            // order. The template is then disposed, because nothing else refers to it.
            int index = Controls.GetChildIndex(template);
            Controls.Remove(template);
            Controls.Add(control);
            Controls.SetChildIndex(control, index);
            template.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // SupportRequestEv is a static event. Without this line it would keep the bottom
                // panel and this form reachable after disposal.
                SolutionForm.SupportRequestEv -= bottomPanel.MailEventHandler;
                presenter.UnregisterView(this);
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnShown(EventArgs e)
        {
            // Under Mono, Invoke on a control without a window handle runs on the calling thread, so
            // the hidden countdown gets its handle here, on the window's thread.
            _ = timerPanel.Handle;
            base.OnShown(e);
            // Hides only after the first display, which leaves the tray icon as the way back in.
            if (bStartMinimized)
            {
                bStartMinimized = false;
                Hide();
            }
        }

        /// <summary>
        /// A second instance of the wizard broadcasts WM_SHOW_APPLICATION to bring this one forward.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == Native.WM_SHOW_APPLICATION)
            {
                ShowFromTray();
            }
            // The base handler still runs for every message, including the show request.
            base.WndProc(ref m);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Runs for every close reason and never cancels the close, so the disconnect always
            // precedes the window going away.
            presenter.DisconnectOnExit();
            base.OnFormClosing(e);
        }

        private void ShowFromTray()
        {
            // Show alone does not restore a minimized window, so the state is reset and the window
            // is activated.
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        #region IView

        public void CommandStatusMessageEvent(object obj, StringEventArgs e)
        {
        }

        public void CommandExecutionStartedEvent(object obj, CommandStartedEventArgs e)
        {
            // Cleared at each run start, so only errors from this run block the success dialog.
            bErrorInRun = false;
            this.InvokeIfRequired(form =>
            {
                EnableButtons(false);
                if (e.ShowWaitForm)
                {
                    waitForm = new WaitForm();
                    waitForm.Show(this);
                }
            });
        }

        /// <summary>
        /// After a Connect without an error, a station that is reached by TeamViewer says that it
        /// can now be reached. The dialog is shown after this event, so the run ends first.
        /// </summary>
        public void CommandExecutionCompletedEvent(object obj, EventArgs e)
        {
            this.InvokeIfRequired(form =>
            {
                EnableButtons(true);
                waitForm?.Close();
                waitForm = null;
                InstallationType type = RapidEnvironment.Instance.Type;
                // For example, a Connect with no error on a Server station opens the dialog. A
                // Disconnect run, a run with an error, or a Viewer station never does.
                if (bConnectRun && !bErrorInRun && (type == InstallationType.Server || type == InstallationType.Microscope || type == InstallationType.Supervisor))
                {
                    BeginInvoke(new Action(() =>
                    {
                        using (var resultForm = new ResultFormTestOK(settings))
                        {
                            resultForm.ShowDialog(this);
                        }
                    }));
                }
                // Cleared after every completion, so only the Connect button can arm the next
                // dialog.
                bConnectRun = false;
            });
        }

        public void ConnectionStateVpnChanged(object obj, VpnConnectionChangedEventArgs e)
        {
            this.InvokeIfRequired(form =>
            {
                // Connecting and Restarting share the same image. Any state other than these and
                // Connected shows the disconnected image.
                switch (e.VpnConnectionState)
                {
                    case VpnConnectionState.Connected:
                        pnlVpnState.BackgroundImage = Resources.Connected;
                        break;
                    case VpnConnectionState.Connecting:
                    case VpnConnectionState.Restarting:
                        pnlVpnState.BackgroundImage = Resources.Connecting;
                        break;
                    default:
                        pnlVpnState.BackgroundImage = Resources.Disconnected;
                        break;
                }
                lblVpnState.Text = e.VpnConnectionState.ToString();
                // The address is cleared only when the connection is fully disconnected, not while
                // it restarts.
                if (e.VpnConnectionState == VpnConnectionState.Disconnected)
                {
                    lblIPAddress.Text = "";
                }
            });
        }

        public void IPAddressVpnChanged(object obj, StringEventArgs e)
        {
            this.InvokeIfRequired(form => lblIPAddress.Text = e.Message);
        }

        public void CommandExecutionBusy(object obj, CommandResultEventArgs e)
        {
        }

        public void CommandExecutionError(object obj, CommandResultEventArgs e)
        {
            // Set directly on the calling thread. It is read only by the completion handler.
            bErrorInRun = true;
        }

        public void CommandExecutionWarning(object obj, CommandResultEventArgs e)
        {
        }

        public void CommandExecutionOK(object obj, CommandResultEventArgs e)
        {
        }

        public void ResetUIEvent(object obj, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// An idle form enables Connect and Disconnect and disables Cancel; during a run it is the
        /// other way round.
        /// </summary>
        private void EnableButtons(bool idle)
        {
            btnConnect.Enabled = idle;
            btnDisconnect.Enabled = idle;
            btnCancel.Enabled = !idle;
        }

        private void BtnConnectClick(object sender, EventArgs e)
        {
            bConnectRun = true;
            presenter.FullExecute();
        }

        private void BtnDisconnectClick(object sender, EventArgs e)
        {
            presenter.Disconnect();
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            presenter.CancelCommandExecution();
        }

        /// <summary>
        /// Hides or shows the logs; the window shrinks or grows by their height.
        /// </summary>
        private void BtnLogsClick(object sender, EventArgs e)
        {
            // The new visibility is the opposite of the current one, so repeated clicks alternate.
            bool show = !bottomPanel.Visible;
            bottomPanel.Visible = show;
            if (show)
            {
                this.IncreaseHeightBy(bottomPanel.Height);
            }
            else
            {
                this.ReduceHeightBy(bottomPanel.Height);
            }
            btnLogs.Text = show ? "Hide logs" : "Show logs";
            btnLogs.Image = show ? Resources.AdvancedClose : Resources.AdvanceOpen;
        }

        private void NotifyIconClick(object sender, EventArgs e)
        {
            ShowFromTray();
        }

        /// <summary>
        /// Builds a fixed-size window of 1010 by 737 with a single border and no maximize box. The
        /// two template controls are handed to the real panels' constructors before being replaced.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pnlHeader = new Panel();
            statusPanelTemplate = new UserControl();
            bottomPanelTemplate = new UserControl();
            lblStation = new Label();
            lblVpn = new Label();
            pnlVpnState = new Panel();
            lblVpnState = new Label();
            lblIPAddress = new Label();
            btnConnect = new Button();
            btnDisconnect = new Button();
            btnCancel = new Button();
            timerPanel = new TimerPanel();
            btnLogs = new Button();
            notifyIcon = new NotifyIcon(components);
            SuspendLayout();
            // 
            // pnlHeader
            // 
            pnlHeader.BackgroundImage = Resources.BraroTec_top;
            pnlHeader.BackgroundImageLayout = ImageLayout.Stretch;
            pnlHeader.Location = new Point(0, 0);
            pnlHeader.Name = "pnlHeader";
            pnlHeader.Size = new Size(1010, 60);
            // 
            // statusPanelTemplate
            // 
            statusPanelTemplate.BackColor = Color.FromArgb(237, 237, 237);
            statusPanelTemplate.Location = new Point(8, 70);
            statusPanelTemplate.Name = "statusPanel";
            statusPanelTemplate.Size = new Size(412, 314);
            // 
            // lblStation
            // 
            lblStation.AutoSize = true;
            lblStation.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            lblStation.ForeColor = Color.Black;
            lblStation.Location = new Point(460, 72);
            lblStation.Name = "lblStation";
            // 
            // lblVpn
            // 
            lblVpn.AutoSize = true;
            lblVpn.ForeColor = Color.Black;
            lblVpn.Location = new Point(460, 120);
            lblVpn.Name = "lblVpn";
            lblVpn.Text = "VPN connection:";
            // 
            // pnlVpnState
            // 
            pnlVpnState.BackgroundImage = Resources.Disconnected;
            pnlVpnState.BackgroundImageLayout = ImageLayout.Center;
            pnlVpnState.Location = new Point(460, 145);
            pnlVpnState.Name = "pnlVpnState";
            pnlVpnState.Size = new Size(48, 48);
            // 
            // lblVpnState
            // 
            lblVpnState.AutoSize = true;
            lblVpnState.Font = new Font("Arial", 21F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            lblVpnState.ForeColor = Color.Black;
            lblVpnState.Location = new Point(520, 145);
            lblVpnState.Name = "lblVpnState";
            lblVpnState.Text = "Disconnected";
            // 
            // lblIPAddress
            // 
            lblIPAddress.AutoSize = true;
            lblIPAddress.ForeColor = Color.Black;
            lblIPAddress.Location = new Point(520, 175);
            lblIPAddress.Name = "lblIPAddress";
            // 
            // btnConnect
            // 
            btnConnect.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            btnConnect.FlatStyle = FlatStyle.Flat;
            btnConnect.ForeColor = Color.Black;
            btnConnect.Location = new Point(460, 230);
            btnConnect.Name = "btnConnect";
            btnConnect.Size = new Size(128, 31);
            btnConnect.TabIndex = 0;
            btnConnect.Text = "Connect";
            btnConnect.Click += BtnConnectClick;
            // 
            // btnDisconnect
            // 
            btnDisconnect.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            btnDisconnect.FlatStyle = FlatStyle.Flat;
            btnDisconnect.ForeColor = Color.Black;
            btnDisconnect.Location = new Point(598, 230);
            btnDisconnect.Name = "btnDisconnect";
            btnDisconnect.Size = new Size(128, 31);
            btnDisconnect.TabIndex = 1;
            btnDisconnect.Text = "Disconnect";
            btnDisconnect.Click += BtnDisconnectClick;
            // 
            // btnCancel
            // 
            btnCancel.Enabled = false;
            btnCancel.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.ForeColor = Color.Black;
            btnCancel.Location = new Point(736, 230);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(128, 31);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.Click += BtnCancelClick;
            // 
            // timerPanel
            // 
            timerPanel.FlatStyle = FlatStyle.Flat;
            timerPanel.ForeColor = Color.Black;
            timerPanel.Location = new Point(460, 290);
            timerPanel.Name = "timerPanel";
            timerPanel.Size = new Size(128, 31);
            timerPanel.TabIndex = 3;
            // 
            // btnLogs
            // 
            btnLogs.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
            btnLogs.FlatStyle = FlatStyle.Flat;
            btnLogs.ForeColor = Color.Black;
            btnLogs.Image = Resources.AdvancedClose;
            btnLogs.ImageAlign = ContentAlignment.MiddleLeft;
            btnLogs.Location = new Point(736, 290);
            btnLogs.Name = "btnLogs";
            btnLogs.Size = new Size(128, 31);
            btnLogs.TabIndex = 4;
            btnLogs.Text = "Hide logs";
            btnLogs.Click += BtnLogsClick;
            // 
            // notifyIcon
            // 
            notifyIcon.Text = "RAPID Connection Wizard";
            notifyIcon.Visible = true;
            notifyIcon.Click += NotifyIconClick;
            // 
            // bottomPanelTemplate
            // 
            bottomPanelTemplate.BackColor = Color.FromArgb(237, 237, 237);
            bottomPanelTemplate.Location = new Point(8, 392);
            bottomPanelTemplate.Name = "bottomPanel";
            bottomPanelTemplate.Size = new Size(994, 337);
            // 
            // MainForm
            // 
            BackColor = Color.FromArgb(237, 237, 237);
            ClientSize = new Size(1010, 737);
            Controls.Add(pnlHeader);
            Controls.Add(statusPanelTemplate);
            Controls.Add(lblStation);
            Controls.Add(lblVpn);
            Controls.Add(pnlVpnState);
            Controls.Add(lblVpnState);
            Controls.Add(lblIPAddress);
            Controls.Add(btnConnect);
            Controls.Add(btnDisconnect);
            Controls.Add(btnCancel);
            Controls.Add(timerPanel);
            Controls.Add(btnLogs);
            Controls.Add(bottomPanelTemplate);
            Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            ForeColor = Color.FromArgb(85, 87, 89);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "RAPID Connection Wizard";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
