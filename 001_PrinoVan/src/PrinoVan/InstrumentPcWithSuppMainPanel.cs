/*
 * Builds a two-row status panel and takes its background, location and name from a template
 * control. It wires each row's action control to its light and forwards presenter callbacks to all
 * four sub-panels. Setting Presenter hands the presenter to the sub-panels, gives each action
 * control a command set ID, and registers the view. Completed, busy, error, warning, OK and reset
 * events are relayed, and the status-message, start, VPN-state and IP-address callbacks leave the
 * panel unchanged. A Paint handler draws separator lines whose positions come from the two row
 * panels.
 */
using System;
using System.Windows.Forms;
using ManagedEnums;
using RAPIDWiz;
using System.Drawing;

namespace PrinoVan
{
    /// <summary>
    /// Status panel with one row for the local network and one for remote-support access, each
    /// pairing a result light on the left with an action control on the right. Every presenter
    /// event is fanned out to all four sub-panels, and each sub-panel ignores command types it was
    /// not given.
    /// </summary>
    public class InstrumentPcWithSuppMainPanel : UserControl, IView
    {
        /// <summary>
        /// Kept so the setter can call UnregisterView on the previous presenter before it is
        /// replaced.
        /// </summary>
        private Presenter presenter;

        // Components
        private System.ComponentModel.IContainer components;
        private Label label5;
        private ResultSignPanelRight pnlResultActionUVnc;
        private System.Windows.Forms.Panel panel2;
        private Label label1;
        private Panel panel1;
        private ResultSignPanelRight pnlResultActionNetwork;
        private Label label3;
        /// <summary>
        /// ResultSignPanelLeft instances are the lights and ResultSignPanelRight instances the
        /// action controls; each pair sits inside its own row panel.
        /// </summary>
        private ResultSignPanelLeft pnlResultLightNetwork;
        private ResultSignPanelLeft pnlResultLightUVnc;

        public InstrumentPcWithSuppMainPanel(UserControl template)
        {
            // This must run first, because the sub-panel fields stay null until it creates them
            // and the subscriptions below would otherwise fail.
            this.InitializeComponent();
            // Only these three properties come from the template, which must not be null; size,
            // fonts and the rest keep their designer values. Name overwrites the designer name.
            this.BackColor = template.BackColor;
            this.Location = template.Location;
            this.Name = template.Name;

            // Pressing reset on an action control dims the matching light, so the two sides of a
            // row never show different states after a reset.
            this.pnlResultActionNetwork.ResetEv += this.pnlResultLightNetwork.HandleResetEvent;
            this.pnlResultActionUVnc.ResetEv += this.pnlResultLightUVnc.HandleResetEvent;

            // Order matters for the lights: a light turns green only when its last added command
            // succeeds. Each light gets one command, so that command alone decides green.
            this.pnlResultActionNetwork.AddCommandType(RpdCommandType.VpnConnect);
            this.pnlResultActionNetwork.AddCommandType(RpdCommandType.VpnDisconnect);
            this.pnlResultActionUVnc.AddCommandType(RpdCommandType.EnabeWinLogin);
            this.pnlResultActionUVnc.AddCommandType(RpdCommandType.DisableWinLogin);
            this.pnlResultLightNetwork.AddCommandType(RpdCommandType.VpnConnect);
            this.pnlResultLightUVnc.AddCommandType(RpdCommandType.EnabeWinLogin);
        }

        #region IView
        public Presenter Presenter
        {
            get
            {
                return presenter;
            }
            // Unregisters from the old presenter before switching, so a view never receives events
            // from two presenters. Null is allowed and leaves the view unregistered.
            set
            {
                if (presenter != null)
                {
                    presenter.UnregisterView(this);
                }
                presenter = value;
                // The sub-panels get the new presenter, and the action controls their set IDs,
                // before RegisterView is called at the end of the setter.
                this.pnlResultActionNetwork.Presenter = value;
                this.pnlResultActionUVnc.Presenter = value;
                this.pnlResultLightNetwork.Presenter = value;
                this.pnlResultLightUVnc.Presenter = value;
                // The set IDs are assigned on every presenter change, null included, so each
                // action control always runs its own command set.
                this.pnlResultActionNetwork.CommandExecutionSetID = CommandSet.NetworkActions;
                this.pnlResultActionUVnc.CommandExecutionSetID = CommandSet.UVncSettings;
                if (presenter != null)
                {
                    presenter.RegisterView(this);
                }
            }
        }

        public void CommandStatusMessageEvent(object obj, StringEventArgs e)
        {
        }

        public void CommandExecutionStartedEvent(object obj, CommandStartedEventArgs e)
        {
        }

        /// <summary>
        /// Completion carries no command type, so every sub-panel is told to stop whichever command
        /// ran.
        /// </summary>
        public void CommandExecutionCompletedEvent(object obj, EventArgs e)
        {
            this.pnlResultActionNetwork.HandleCommandExecutionStop();
            this.pnlResultActionUVnc.HandleCommandExecutionStop();
            this.pnlResultLightNetwork.HandleCommandExecutionStop();
            this.pnlResultLightUVnc.HandleCommandExecutionStop();
        }

        public void ConnectionStateVpnChanged(object obj, VpnConnectionChangedEventArgs e)
        {
        }

        public void IPAddressVpnChanged(object obj, StringEventArgs e)
        {
        }

        public void CommandExecutionBusy(object obj, CommandResultEventArgs e)
        {
            // Busy passes only the command type, with no result or ResultType, unlike the three
            // result handlers below.
            this.pnlResultActionNetwork.HandleCommandBusy(e.CommandType);
            this.pnlResultActionUVnc.HandleCommandBusy(e.CommandType);
            this.pnlResultLightNetwork.HandleCommandBusy(e.CommandType);
            this.pnlResultLightUVnc.HandleCommandBusy(e.CommandType);
        }

        public void CommandExecutionError(object obj, CommandResultEventArgs e)
        {
            // Error and warning forward the presenter's own CommandResult and differ only in the
            // ResultType flag.
            this.pnlResultActionNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Error);
            this.pnlResultActionUVnc.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Error);
            this.pnlResultLightNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Error);
            this.pnlResultLightUVnc.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Error);
        }

        public void CommandExecutionWarning(object obj, CommandResultEventArgs e)
        {
            this.pnlResultActionNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Warning);
            this.pnlResultActionUVnc.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Warning);
            this.pnlResultLightNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Warning);
            this.pnlResultLightUVnc.HandleCommandResult(e.CommandType, e.CommandResult, ResultType.Warning);
        }

        /// <summary>
        /// e.CommandResult is not read here; RpdCommandResult.Ok is passed for every successful
        /// command.
        /// </summary>
        public void CommandExecutionOK(object obj, CommandResultEventArgs e)
        {
            // Success is passed with ResultType.None, which sets no error or warning flag. A light
            // can then turn green if the command is its last added one.
            this.pnlResultActionNetwork.HandleCommandResult(e.CommandType, RpdCommandResult.Ok, ResultType.None);
            this.pnlResultActionUVnc.HandleCommandResult(e.CommandType, RpdCommandResult.Ok, ResultType.None);
            this.pnlResultLightNetwork.HandleCommandResult(e.CommandType, RpdCommandResult.Ok, ResultType.None);
            this.pnlResultLightUVnc.HandleCommandResult(e.CommandType, RpdCommandResult.Ok, ResultType.None);
        }

        public void ResetUIEvent(object obj, EventArgs e)
        {
            // This reset comes from the presenter and clears the action controls and the lights
            // directly, whereas the ResetEv wiring in the constructor only reaches the lights.
            pnlResultActionNetwork.Reset();
            pnlResultActionUVnc.Reset();
            pnlResultLightNetwork.Reset();
            pnlResultLightUVnc.Reset();
        }
        #endregion

        /// <summary>
        /// Draws three separator lines across the width of panel1: 12 px above panel1, halfway in
        /// the gap between the panels, and 12 px below panel2. With the designer layout these fall
        /// at y = 35, (47 + 77 + 136) / 2 = 130 and 136 + 77 + 12 = 225.
        /// </summary>
        private void InstrumentPcWithSuppMainPanelPaint(object sender, PaintEventArgs e)
        {
            // A medium-gray pen (RGB 153, 153, 153) is shared by all three lines.
            var penLine = new System.Drawing.Pen(Color.FromArgb(153, 153, 153));
            System.Drawing.Point p1;
            System.Drawing.Point p2;

            p1 = new System.Drawing.Point(
                this.panel1.Location.X,
                this.panel1.Location.Y - 12);

            p2 = new System.Drawing.Point(
                this.panel1.Location.X + this.panel1.Size.Width,
                this.panel1.Location.Y - 12);

            e.Graphics.DrawLine(penLine, p1, p2);

            // p1.X and p2.X keep the values from the first line, so all three lines span panel1's
            // width, 0 to 409. The division is integer, so an odd sum such as 261 would truncate
            // to 130.
            p1.Y = p2.Y = (this.panel1.Location.Y + this.panel1.Size.Height + this.panel2.Location.Y)
                / 2;
            e.Graphics.DrawLine(penLine, p1, p2);

            // This line depends on panel2's location and height: moving panel2 to y = 140 would
            // move the line to 229, beyond the designer height of 225.
            p1.Y = p2.Y =
                this.panel2.Location.Y + this.panel2.Size.Height + 12;
            e.Graphics.DrawLine(penLine, p1, p2);

            // A new pen is created on every paint, so it is released here to avoid leaking GDI
            // handles.
            penLine.Dispose();
        }

        /// <summary>
        /// Child controls held in Controls are released by the base Control.Dispose. The components
        /// container is disposed only when disposing is true and it exists.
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
        /// Layout is suspended on panel1, panel2 and the control itself while the children are
        /// added and placed, then resumed with PerformLayout so layout runs once. Both rows use the
        /// same coordinates inside their own panel (light at x = 24, action control at x = 358), so
        /// only the panel locations, y = 47 and y = 136, separate them vertically.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();

            this.panel2 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();

            this.label3 = new System.Windows.Forms.Label();

            this.pnlResultLightNetwork = new ResultSignPanelLeft();
            this.pnlResultActionNetwork = new ResultSignPanelRight();
            this.pnlResultLightUVnc = new ResultSignPanelLeft();
            this.pnlResultActionUVnc = new ResultSignPanelRight();

            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();

            this.SuspendLayout();

            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;

            this.panel1.Controls.Add(pnlResultLightNetwork);

            this.panel1.Controls.Add(label1);
            this.panel1.Controls.Add(pnlResultActionNetwork);
            this.panel1.ForeColor = System.Drawing.Color.Black;
            this.panel1.Location = new System.Drawing.Point(0, 47);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(409, 77);
            this.panel1.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new Font("Arial", 21, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(39, 25);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(173, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "     Local Network";

            // 
            // panel2
            // 
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel2.Controls.Add(pnlResultLightUVnc);
            this.panel2.Controls.Add(label5);
            this.panel2.Controls.Add(pnlResultActionUVnc);
            this.panel2.ForeColor = System.Drawing.Color.Black;
            this.panel2.Location = new System.Drawing.Point(0, 136);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(409, 77);
            this.panel2.TabIndex = 9;

            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new Font("Arial", 21, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Location = new System.Drawing.Point(39, 26);
            this.label5.Margin = new Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(125, 24);
            this.label5.TabIndex = 0;
            this.label5.Text = "     TeamViewer";
            // 
            //label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Bold, GraphicsUnit.Pixel, 0);
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(24, 2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 16);
            this.label3.TabIndex = 12;
            this.label3.Text = "Status";

            // 
            // pnlResultLightNetwork
            //
            this.pnlResultLightNetwork.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.pnlResultLightNetwork.Location = new System.Drawing.Point(24, 1);
            this.pnlResultLightNetwork.Margin = new Padding(4);

            this.pnlResultLightNetwork.Name = "pnlResultLightNetwork";
            this.pnlResultLightNetwork.Size = new System.Drawing.Size(32, 77);
            this.pnlResultLightNetwork.TabIndex = 5;

            //
            // pnlResultActionNetwork
            //
            this.pnlResultActionNetwork.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.pnlResultActionNetwork.Location = new System.Drawing.Point(358, 0);
            this.pnlResultActionNetwork.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);

            this.pnlResultActionNetwork.Name = "pnlResultActionNetwork";
            this.pnlResultActionNetwork.Size = new System.Drawing.Size(44, 77);
            this.pnlResultActionNetwork.TabIndex = 4;

            //
            // pnlResultLightUVnc
            //
            this.pnlResultLightUVnc.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.pnlResultLightUVnc.Location = new System.Drawing.Point(24, 1);
            this.pnlResultLightUVnc.Margin = new Padding(4);

            this.pnlResultLightUVnc.Name = "pnlResultLightUVnc";
            this.pnlResultLightUVnc.Size = new System.Drawing.Size(32, 77);
            this.pnlResultLightUVnc.TabIndex = 11;

            // 
            // pnlResultActionUVnc
            //
            this.pnlResultActionUVnc.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.pnlResultActionUVnc.Location = new System.Drawing.Point(358, 0);
            this.pnlResultActionUVnc.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);

            this.pnlResultActionUVnc.Name = "pnlResultActionUVnc";
            this.pnlResultActionUVnc.Size = new System.Drawing.Size(44, 77);
            this.pnlResultActionUVnc.TabIndex = 10;

            // 
            // InstrumentPcWithSuppMainPanel
            // 
            this.BackColor = Color.FromArgb(237, 237, 237);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ForeColor = Color.FromArgb(85, 87, 89);
            this.Margin = new Padding(4);
            this.Name = "InstrumentPcWithSuppMainPanel";
            this.Size = new System.Drawing.Size(412, 225);
            this.Paint += new PaintEventHandler(this.InstrumentPcWithSuppMainPanelPaint);

            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();

            this.ResumeLayout(false);
            this.PerformLayout();

        }


    }
}
