/*
 * Shows a three-row status view for Local Network, OpenVPN and TeamViewer. Each row pairs a left
 * light panel with a right action panel. Assigning a Presenter hands it to all six panels, loads
 * their command types from the settings, and registers the view so that presenter callbacks reach
 * it. Each busy, result, completion or reset callback is forwarded unchanged to all six panels.
 * The Paint handler draws grey separator lines between the rows.
 */
using ManagedEnums;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace PrinoVan
{
    public class EngineerPcMainPanel : UserControl, IView
	{
		/// <summary>
		/// Null until the Presenter property is set, and reset to null when null is assigned; the
		/// same reference is handed to all six child panels.
		/// </summary>
		private Presenter presenter;
		private IContainer components = null;
		private Label label1;
		private Panel panel1;
		private ResultSignPanelRight pnlResultActionNetwork;
		private Panel mainPanel;
		private ResultSignPanelRight pnlResultActionOpenVpn;
		private Label label4;
		private ResultSignPanelRight pnlResultActionUVncEngineerPC;
		private Panel panel3;
		private Panel panel2;
		private Label lblOpenVPN;
		private Label label6;
		private ResultSignPanelLeft pnlResultLightNetwork;
		private ResultSignPanelTeamViewer pnlResultLightUVncEngineerPC;
		private ResultSignPanelLeft pnlResultLightOpenVpn;
		/// <summary>
		/// Copies BackColor, Location and Name from the template, which is read directly and so
		/// must be non-null; the panel wiring after that repeats the parameterless constructor and
		/// must be kept in step with it.
		/// </summary>
		public EngineerPcMainPanel(UserControl template)
		{
			InitializeComponent();
			BackColor = template.BackColor;
			Location = template.Location;
			Name = template.Name;
			// Subscribes each light panel's HandleResetEvent to the ResetEv of the action panel in
			// the same row, so a reset raised by an action panel reaches its own light only.
			pnlResultActionNetwork.ResetEv += pnlResultLightNetwork.HandleResetEvent;
			pnlResultActionOpenVpn.ResetEv += pnlResultLightOpenVpn.HandleResetEvent;
			pnlResultActionUVncEngineerPC.ResetEv += pnlResultLightUVncEngineerPC.HandleResetEvent;
			// Each action panel is tagged with the command set of its row: network, OpenVPN, or
			// the set named UVnc for the TeamViewer row.
			pnlResultActionNetwork.CommandExecutionSetID = ManagedEnums.CommandSet.CommandSetNetwork;
			pnlResultActionOpenVpn.CommandExecutionSetID = ManagedEnums.CommandSet.CommandSetOpenVpn;
			pnlResultActionUVncEngineerPC.CommandExecutionSetID = ManagedEnums.CommandSet.CommandSetUVnc;
		}
		public EngineerPcMainPanel()
		{
			InitializeComponent();
			pnlResultActionNetwork.ResetEv += pnlResultLightNetwork.HandleResetEvent;
			pnlResultActionOpenVpn.ResetEv += pnlResultLightOpenVpn.HandleResetEvent;
			pnlResultActionUVncEngineerPC.ResetEv += pnlResultLightUVncEngineerPC.HandleResetEvent;
			pnlResultActionNetwork.CommandExecutionSetID = ManagedEnums.CommandSet.CommandSetNetwork;
			pnlResultActionOpenVpn.CommandExecutionSetID = ManagedEnums.CommandSet.CommandSetOpenVpn;
			pnlResultActionUVncEngineerPC.CommandExecutionSetID = ManagedEnums.CommandSet.CommandSetUVnc;
		}
		public Presenter Presenter
		{
			get
			{
				return presenter;
			}
			set
			{
				// Unhooks the old presenter first, so a replaced presenter no longer calls this
				// view and a settings change does not fire SettingsChanged twice.
				if (null != presenter)
				{
					presenter.UnregisterView(this);
					presenter.RpdSettings.ChangedEv -= SettingsChanged;
				}
				// All six panels get the new value, including null, so they never keep a presenter
				// the view has dropped.
				presenter = value;
				pnlResultActionNetwork.Presenter = value;
				pnlResultActionOpenVpn.Presenter = value;
				pnlResultActionUVncEngineerPC.Presenter = value;
				pnlResultLightNetwork.Presenter = value;
				pnlResultLightOpenVpn.Presenter = value;
				pnlResultLightUVncEngineerPC.Presenter = value;
				if (null != presenter)
				{
					// Runs before subscribing so the panels have their command lists at once; it
					// is only reached with a non-null presenter, because SettingsChanged reads
					// presenter.RpdSettings without a check.
					SettingsChanged();
					presenter.RpdSettings.ChangedEv += SettingsChanged;
					presenter.RegisterView(this);
				}
			}
		}
		/// <summary>
		/// Rebuilds each panel's command list, clearing before adding so repeated calls do not pile
		/// up duplicates. When OpenVPN connect is enabled, the network row tracks 5 types (external
		/// ping plus four more) and the OpenVPN row tracks 6; when disabled, the network row tracks
		/// only the external ping.
		/// </summary>
		public void SettingsChanged()
		{
			pnlResultActionNetwork.ClearCommandTypes();
			pnlResultActionNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypePingExternal);
			pnlResultLightNetwork.ClearCommandTypes();
			pnlResultLightNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypePingExternal);
			if (presenter.RpdSettings.OpenVPNConnectEnabled)
			{
				pnlResultActionNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypePingInternal);
				pnlResultActionNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeProxyConfig);
				pnlResultActionNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeVPNInternalServer);
				pnlResultActionNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeIDSID);
				pnlResultActionOpenVpn.ClearCommandTypes();
				pnlResultActionOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnKill);
				pnlResultActionOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnInstall);
				pnlResultActionOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnCopy);
				pnlResultActionOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnConnect);
				pnlResultActionOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnGetAdapterIP);
				pnlResultActionOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeFixNicOrder);
				pnlResultLightNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypePingInternal);
				pnlResultLightNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeProxyConfig);
				pnlResultLightNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeVPNInternalServer);
				pnlResultLightNetwork.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeIDSID);
				pnlResultLightOpenVpn.ClearCommandTypes();
				pnlResultLightOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnKill);
				pnlResultLightOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnInstall);
				pnlResultLightOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnCopy);
				pnlResultLightOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnConnect);
				pnlResultLightOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeOpenVpnGetAdapterIP);
				pnlResultLightOpenVpn.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeFixNicOrder);
				lblOpenVPN.Enabled = true;
				// Same text and leading spaces as the designer sets, so re-enabling restores the
				// original label.
				lblOpenVPN.Text = "     OpenVPN to RAPID server";
			}
			else
			{
				// When OpenVPN is off, the label is greyed and both OpenVPN panels are reset, so a
				// result left from an earlier run is no longer shown.
				lblOpenVPN.Enabled = false;
				lblOpenVPN.Text = "     OpenVPN (skipped)";
				pnlResultActionOpenVpn.Reset();
				pnlResultLightOpenVpn.Reset();
			}
			// The TeamViewer row tracks the same single command whatever the settings.
			pnlResultActionUVncEngineerPC.ClearCommandTypes();
			pnlResultActionUVncEngineerPC.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeTeamViewerGetIDPassword);
			pnlResultLightUVncEngineerPC.ClearCommandTypes();
			pnlResultLightUVncEngineerPC.AddCommandType(ManagedEnums.RpdCommandType.CommandTypeTeamViewerGetIDPassword);
		}
		/// <summary>
		/// Left empty; this view shows nothing for status messages, start notices or VPN state and
		/// IP changes.
		/// </summary>
		public void CommandStatusMessageEvent(object obj, StringEventArgs e)
		{
		}
		public void CommandExecutionStartedEvent(object obj, CommandStartedEventArgs e)
		{
		}
		/// <summary>
		/// Completion is not tied to one command, so every panel is told that execution has
		/// stopped.
		/// </summary>
		public void CommandExecutionCompletedEvent(object obj, EventArgs e)
		{
			pnlResultActionNetwork.HandleCommandExecutionStop();
			pnlResultActionOpenVpn.HandleCommandExecutionStop();
			pnlResultActionUVncEngineerPC.HandleCommandExecutionStop();
			pnlResultLightNetwork.HandleCommandExecutionStop();
			pnlResultLightOpenVpn.HandleCommandExecutionStop();
			pnlResultLightUVncEngineerPC.HandleCommandExecutionStop();
		}
		public void ConnectionStateVpnChanged(object obj, VpnConnectionChangedEventArgs e)
		{
		}
		public void IPAddressVpnChanged(object obj, StringEventArgs e)
		{
		}
		public void CommandExecutionBusy(object obj, CommandResultEventArgs e)
		{
			// The same command type is passed to all six panels; only the presenter's event
			// decides which command it is.
			pnlResultActionNetwork.HandleCommandBusy(e.CommandType);
			pnlResultActionOpenVpn.HandleCommandBusy(e.CommandType);
			pnlResultActionUVncEngineerPC.HandleCommandBusy(e.CommandType);
			pnlResultLightNetwork.HandleCommandBusy(e.CommandType);
			pnlResultLightOpenVpn.HandleCommandBusy(e.CommandType);
			pnlResultLightUVncEngineerPC.HandleCommandBusy(e.CommandType);
		}
		public void CommandExecutionError(object obj, CommandResultEventArgs e)
		{
			// Forwards the presenter's result code, flagged as a failure.
			pnlResultActionNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultFail);
			pnlResultActionOpenVpn.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultFail);
			pnlResultActionUVncEngineerPC.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultFail);
			pnlResultLightNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultFail);
			pnlResultLightOpenVpn.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultFail);
			pnlResultLightUVncEngineerPC.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultFail);
		}
		public void CommandExecutionWarning(object obj, CommandResultEventArgs e)
		{
			// Same fan-out as the error case, flagged as a warning.
			pnlResultActionNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultWarning);
			pnlResultActionOpenVpn.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultWarning);
			pnlResultActionUVncEngineerPC.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultWarning);
			pnlResultLightNetwork.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultWarning);
			pnlResultLightOpenVpn.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultWarning);
			pnlResultLightUVncEngineerPC.HandleCommandResult(e.CommandType, e.CommandResult, ManagedEnums.ResultType.ResultWarning);
		}
		public void CommandExecutionOK(object obj, CommandResultEventArgs e)
		{
			// Passes CommandEnumOK instead of e.CommandResult, so a success always shows the plain
			// OK result.
			pnlResultActionNetwork.HandleCommandResult(e.CommandType, ManagedEnums.RpdCommandResult.CommandEnumOK,  ManagedEnums.ResultType.ResultOK);
			pnlResultActionOpenVpn.HandleCommandResult(e.CommandType, ManagedEnums.RpdCommandResult.CommandEnumOK, ManagedEnums.ResultType.ResultOK);
			pnlResultActionUVncEngineerPC.HandleCommandResult(e.CommandType, ManagedEnums.RpdCommandResult.CommandEnumOK, ManagedEnums.ResultType.ResultOK);
			pnlResultLightNetwork.HandleCommandResult(e.CommandType,  ManagedEnums.RpdCommandResult.CommandEnumOK, ManagedEnums.ResultType.ResultOK);
			pnlResultLightOpenVpn.HandleCommandResult(e.CommandType,  ManagedEnums.RpdCommandResult.CommandEnumOK, ManagedEnums.ResultType.ResultOK);
			pnlResultLightUVncEngineerPC.HandleCommandResult(e.CommandType,  ManagedEnums.RpdCommandResult.CommandEnumOK, ManagedEnums.ResultType.ResultOK);
		}
		/// <summary>
		/// Clears every panel, including the OpenVPN panels even while OpenVPN is disabled.
		/// </summary>
		public void ResetUIEvent(object obj, EventArgs e)
		{
			pnlResultActionNetwork.Reset();
			pnlResultActionOpenVpn.Reset();
			pnlResultActionUVncEngineerPC.Reset();
			pnlResultLightNetwork.Reset();
			pnlResultLightOpenVpn.Reset();
			pnlResultLightUVncEngineerPC.Reset();
		}
		/// <summary>
		/// Draws four lines across panel1's width, from x=1 to x=409. With the designer layout they
		/// fall at y=35 (12 above panel1 at 47), y=130 ((47+77+136)/2), y=219 ((136+77+225)/2) and
		/// y=314 (225+77+12).
		/// </summary>
		private void MainPanelPaint(object sender, PaintEventArgs e)
		{
			Pen pen = new Pen(Color.FromArgb(153, 153, 153));
			Point p = new Point(panel1.Location.X, panel1.Location.Y - 12);
			Point p2 = new Point((panel1.Location.X + panel1.Size.Width), panel1.Location.Y - 12);
			e.Graphics.DrawLine(pen, p, p2);
			p.Y = p2.Y = (((panel1.Location.Y + panel1.Size.Height) + panel2.Location.Y) / 2);
			e.Graphics.DrawLine(pen, p, p2);
			p.Y = p2.Y = (((panel2.Location.Y + panel2.Size.Height) + panel3.Location.Y) / 2);
			e.Graphics.DrawLine(pen, p, p2);
			p.Y = p2.Y = panel3.Location.Y + panel3.Size.Height + 12;
			e.Graphics.DrawLine(pen, p, p2);
			// The pen wraps a GDI resource, so it is released after every paint rather than left
			// to the finalizer.
			pen.Dispose();
		}
		protected override void Dispose(bool disposing)
		{
			// components stays null in this class, so disposing mostly falls through to the base,
			// which disposes the child controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Lays out three rows, each 408x77, at y=47, 136 and 225: a light panel at x=24 (32 wide),
		/// a label at x=39 and an action panel at x=357 (44 wide). Layout stays suspended until
		/// every control has been added, and the Paint handler is attached to mainPanel here.
		/// </summary>
		private void InitializeComponent()
		{
			mainPanel = new System.Windows.Forms.Panel();
			label6 = new System.Windows.Forms.Label();
			panel3 = new System.Windows.Forms.Panel();
			pnlResultLightUVncEngineerPC = new PrinoVan.ResultSignPanelTeamViewer();
			label4 = new System.Windows.Forms.Label();
			pnlResultActionUVncEngineerPC = new PrinoVan.ResultSignPanelRight();
			panel2 = new System.Windows.Forms.Panel();
			pnlResultLightOpenVpn = new PrinoVan.ResultSignPanelLeft();
			lblOpenVPN = new System.Windows.Forms.Label();
			pnlResultActionOpenVpn = new PrinoVan.ResultSignPanelRight();
			panel1 = new System.Windows.Forms.Panel();
			pnlResultLightNetwork = new PrinoVan.ResultSignPanelLeft();
			label1 = new System.Windows.Forms.Label();
			pnlResultActionNetwork = new PrinoVan.ResultSignPanelRight();
			mainPanel.SuspendLayout();
			panel3.SuspendLayout();
			panel2.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();
			// mainPanel
			mainPanel.BackColor = System.Drawing.Color.FromArgb(237, 237, 237);
			mainPanel.Controls.Add(label6);
			mainPanel.Controls.Add(panel3);
			mainPanel.Controls.Add(panel2);
			mainPanel.Controls.Add(panel1);
			mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			mainPanel.ForeColor = System.Drawing.Color.Black;
			mainPanel.Location = new System.Drawing.Point(0, 0);
			mainPanel.Name = "mainPanel";
			mainPanel.Size = new System.Drawing.Size(412, 314);
			mainPanel.TabIndex = 3;
			mainPanel.Paint += MainPanelPaint;
			// label6
			label6.AutoSize = true;
			label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, 0);
			label6.ForeColor = System.Drawing.Color.Black;
			label6.Location = new System.Drawing.Point(24, 2);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(51, 16);
			label6.TabIndex = 14;
			label6.Text = "Status";
			// panel3
			panel3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			panel3.Controls.Add(pnlResultLightUVncEngineerPC);
			panel3.Controls.Add(label4);
			panel3.Controls.Add(pnlResultActionUVncEngineerPC);
			panel3.ForeColor = System.Drawing.Color.Black;
			panel3.Location = new System.Drawing.Point(1, 225);
			panel3.Name = "panel3";
			panel3.Size = new System.Drawing.Size(408, 77);
			panel3.TabIndex = 5;
			// pnlResultLightUVncEngineerPC
			pnlResultLightUVncEngineerPC.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			pnlResultLightUVncEngineerPC.Location = new System.Drawing.Point(24, 1);
			pnlResultLightUVncEngineerPC.Margin = new System.Windows.Forms.Padding(4);
			pnlResultLightUVncEngineerPC.Name = "pnlResultLightUVncEngineerPC";
			pnlResultLightUVncEngineerPC.Size = new System.Drawing.Size(32, 77);
			pnlResultLightUVncEngineerPC.TabIndex = 7;
			// label4
			label4.AutoSize = true;
			label4.BackColor = System.Drawing.Color.Transparent;
			label4.Font = new System.Drawing.Font("Arial", 21F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			label4.ForeColor = System.Drawing.Color.Black;
			label4.Location = new System.Drawing.Point(39, 26);
			label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(195, 24);
			label4.TabIndex = 0;
			label4.Text = "     TeamViewer";
			// pnlResultActionUVncEngineerPC
			pnlResultActionUVncEngineerPC.BackColor = System.Drawing.Color.FromArgb(237, 237, 237);
			pnlResultActionUVncEngineerPC.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			pnlResultActionUVncEngineerPC.Location = new System.Drawing.Point(357, 0);
			pnlResultActionUVncEngineerPC.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			pnlResultActionUVncEngineerPC.Name = "pnlResultActionUVncEngineerPC";
			pnlResultActionUVncEngineerPC.Size = new System.Drawing.Size(44, 77);
			pnlResultActionUVncEngineerPC.TabIndex = 6;
			// panel2
			panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			panel2.Controls.Add(pnlResultLightOpenVpn);
			panel2.Controls.Add(lblOpenVPN);
			panel2.Controls.Add(pnlResultActionOpenVpn);
			panel2.ForeColor = System.Drawing.Color.Black;
			panel2.Location = new System.Drawing.Point(1, 136);
			panel2.Name = "panel2";
			panel2.Size = new System.Drawing.Size(408, 77);
			panel2.TabIndex = 3;
			// pnlResultLightOpenVpn
			pnlResultLightOpenVpn.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			pnlResultLightOpenVpn.Location = new System.Drawing.Point(24, 1);
			pnlResultLightOpenVpn.Margin = new System.Windows.Forms.Padding(4);
			pnlResultLightOpenVpn.Name = "pnlResultLightOpenVpn";
			pnlResultLightOpenVpn.Size = new System.Drawing.Size(32, 77);
			pnlResultLightOpenVpn.TabIndex = 11;
			// lblOpenVPN
			lblOpenVPN.AutoSize = true;
			lblOpenVPN.BackColor = System.Drawing.Color.Transparent;
			lblOpenVPN.Font = new System.Drawing.Font("Arial", 21F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			lblOpenVPN.ForeColor = System.Drawing.Color.Black;
			lblOpenVPN.Location = new System.Drawing.Point(39, 25);
			lblOpenVPN.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblOpenVPN.Name = "lblOpenVPN";
			lblOpenVPN.Size = new System.Drawing.Size(290, 24);
			lblOpenVPN.TabIndex = 0;
			lblOpenVPN.Text = "     OpenVPN to RAPID server";
			// pnlResultActionOpenVpn
			pnlResultActionOpenVpn.BackColor = System.Drawing.Color.FromArgb(237, 237, 237);
			pnlResultActionOpenVpn.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			pnlResultActionOpenVpn.Location = new System.Drawing.Point(357, 0);
			pnlResultActionOpenVpn.Margin = new System.Windows.Forms.Padding(7, 2, 7, 2);
			pnlResultActionOpenVpn.Name = "pnlResultActionOpenVpn";
			pnlResultActionOpenVpn.Size = new System.Drawing.Size(44, 77);
			pnlResultActionOpenVpn.TabIndex = 10;
			// panel1
			panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			panel1.Controls.Add(pnlResultLightNetwork);
			panel1.Controls.Add(label1);
			panel1.Controls.Add(pnlResultActionNetwork);
			panel1.ForeColor = System.Drawing.Color.Black;
			panel1.Location = new System.Drawing.Point(1, 47);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(408, 77);
			panel1.TabIndex = 1;
			// pnlResultLightNetwork
			pnlResultLightNetwork.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			pnlResultLightNetwork.Location = new System.Drawing.Point(24, 1);
			pnlResultLightNetwork.Margin = new System.Windows.Forms.Padding(4);
			pnlResultLightNetwork.Name = "pnlResultLightNetwork";
			pnlResultLightNetwork.Size = new System.Drawing.Size(32, 77);
			pnlResultLightNetwork.TabIndex = 3;
			// label1
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.Transparent;
			label1.Font = new System.Drawing.Font("Arial", 21F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			label1.ForeColor = System.Drawing.Color.Black;
			label1.Location = new System.Drawing.Point(39, 26);
			label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(173, 24);
			label1.TabIndex = 0;
			label1.Text = "     Local Network";
			// pnlResultActionNetwork
			pnlResultActionNetwork.BackColor = System.Drawing.Color.FromArgb(237, 237, 237);
			pnlResultActionNetwork.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			pnlResultActionNetwork.Location = new System.Drawing.Point(357, 0);
			pnlResultActionNetwork.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			pnlResultActionNetwork.Name = "pnlResultActionNetwork";
			pnlResultActionNetwork.Size = new System.Drawing.Size(44, 77);
			pnlResultActionNetwork.TabIndex = 2;
			// EngineerPcMainPanel
			this.BackColor = System.Drawing.Color.FromArgb(237, 237, 237);
			this.Controls.Add(mainPanel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, 0);
			this.ForeColor = System.Drawing.Color.FromArgb(85, 87, 89);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "EngineerPcMainPanel";
			this.Size = new System.Drawing.Size(412, 314);
			mainPanel.ResumeLayout(false);
			mainPanel.PerformLayout();
			panel3.ResumeLayout(false);
			panel3.PerformLayout();
			panel2.ResumeLayout(false);
			panel2.PerformLayout();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			ResumeLayout(false);
		}
	}
}
