/*
 * Connects over loopback TCP to the service's control port when shown, then reads the service's
 * messages on a background thread and hands each to the UI thread, where its handler changes the
 * rule list through the internal methods at the end. The buttons only build messages from the
 * selected rule and the text fields and write them to the service. The list is never changed by a
 * click, only by what the service sends back. Each list item is keyed by its local port, kept in
 * Tag, which FindRule and SelectedPort read back. m_Closed tells a close by the user or the
 * service apart from a lost connection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using RENDARIO.PortForwarder.Other;
using Message = RENDARIO.PortForwarder.Other.Message;

namespace RENDARIO.PortForwarder.UI {
    /// <summary>
    /// Control window: lists the service's rules and sends the user's changes to the service. The
    /// list changes only when the service reports a change, so it always shows the service's state.
    /// </summary>
    internal class MainForm : Form {
        /// <summary>
        /// Shown when the connection cannot be made, when reading stops while the window is still
        /// open, and when a send fails.
        /// </summary>
        private const string NoServiceText = "The Port Forwarder service does not answer. Start the service and open this window again.";
        /// <summary>
        /// Every item must get its local port as an int Tag, because FindRule and SelectedPort cast
        /// Tag straight back to int.
        /// </summary>
        private readonly ListView m_Rules = new ListView {
            Name = "rules", Location = new Point(8, 8), Size = new Size(544, 216), View = View.Details,
            FullRowSelect = true, HideSelection = false, MultiSelect = false,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
        };
        private readonly TextBox m_LocalPort = new TextBox { Name = "localPort" };
        private readonly TextBox m_Destination = new TextBox { Name = "destination" };
        private readonly TextBox m_DestinationPort = new TextBox { Name = "destinationPort" };
        /// <summary>
        /// Stays null when the window closes before OnShown connects; OnFormClosed closes it only
        /// if it was set.
        /// </summary>
        private TcpClient m_Client;
        private BinaryWriter m_Writer;
        /// <summary>
        /// Set on close so Receive, whose read then fails, does not report a lost service for a
        /// window that is already closing.
        /// </summary>
        private bool m_Closed;

        internal MainForm() {
            this.Text = "Port Forwarder";
            this.Icon = Properties.Resources.PortForwarder;
            this.ClientSize = new Size(560, 320);
            // The column order fixes the sub-item indexes used below: 0 local port, 1 destination,
            // 2 destination port, 3 connections.
            this.m_Rules.Columns.Add("Local port", 90);
            this.m_Rules.Columns.Add("Destination", 200);
            this.m_Rules.Columns.Add("Destination port", 110);
            this.m_Rules.Columns.Add("Connections", 100);
            this.m_Rules.SelectedIndexChanged += this.RuleSelected;
            this.Controls.Add(this.m_Rules);
            this.AddField("Local port", this.m_LocalPort, 8, 90);
            this.AddField("Destination", this.m_Destination, 106, 200);
            this.AddField("Destination port", this.m_DestinationPort, 314, 110);
            this.AddButton("add", "Add", 8, 90, this.AddClicked);
            this.AddButton("update", "Update", 106, 90, this.UpdateClicked);
            this.AddButton("remove", "Remove", 204, 90, this.RemoveClicked);
            this.AddButton("closeConnections", "Close connections", 302, 130, this.CloseConnectionsClicked);
        }

        private void AddField(string label, TextBox textBox, int x, int width) {
            // Labels at y 232 and boxes at y 252, anchored bottom-left, so they stay below the
            // list, which grows with the window.
            this.Controls.Add(new Label { Text = label, Location = new Point(x, 232), Size = new Size(width, 18), Anchor = AnchorStyles.Bottom | AnchorStyles.Left });
            textBox.Location = new Point(x, 252);
            textBox.Width = width;
            textBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.Controls.Add(textBox);
        }

        private void AddButton(string name, string text, int x, int width, EventHandler click) {
            Button button = new Button { Name = name, Text = text, Location = new Point(x, 284), Size = new Size(width, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            button.Click += click;
            this.Controls.Add(button);
        }

        /// <summary>
        /// Connects once the window is shown, so messages from the service can be handed to it.
        /// Without an answer the window says so and closes.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Connect blocks the UI thread until it succeeds or fails; only a SocketException is
            // caught here.
            try {
                this.m_Client = new TcpClient();
                this.m_Client.Connect(IPAddress.Loopback, PortForwarderService.ControlPort);
            } catch (SocketException exp) {
                Logger.Log("Cannot reach the service: " + exp.Message);
                this.ShowMessage(NoServiceText);
                this.Close();
                return;
            }
            // The writer is used only on the UI thread, through Send, while the thread started
            // below only reads.
            this.m_Writer = new BinaryWriter(this.m_Client.GetStream());
            new Thread(this.Receive) { IsBackground = true, Name = "Messages from the service" }.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e) {
            // Set before the client is closed, so the read that then fails in Receive already sees
            // it.
            this.m_Closed = true;
            this.m_Client?.Close();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Reads the service's messages and handles each on the UI thread. A connection lost
        /// without a shutdown message is reported and closes the window.
        /// </summary>
        private void Receive() {
            try {
                BinaryReader br = new BinaryReader(this.m_Client.GetStream());
                Message message;
                // A null message ends the loop just like a broken stream does, and both lead to
                // the check below.
                while ((message = Message.Receive(br)) != null) {
                    // Invoke waits for the handler, so messages are applied in the order they
                    // arrive, and the captured variable is not overwritten before its handler
                    // runs.
                    this.Invoke(new Action(() => message.Handle(this)));
                }
            } catch (Exception) {
                // Connection closed
            }
            try {
                // After a shutdown message the handler has already closed the window by the time
                // the read fails, so no warning follows.
                if (!this.m_Closed) {
                    // BeginInvoke does not wait, so this thread ends at once; on a window whose
                    // handle is gone it throws, which the catch absorbs.
                    this.BeginInvoke(new Action(() => {
                        this.ShowMessage(NoServiceText);
                        this.Close();
                    }));
                }
            } catch (Exception) {
                // Window already gone
            }
        }

        /// <summary>
        /// Every message box of the window goes through here.
        /// </summary>
        private void ShowMessage(string text) {
            MessageBox.Show(this, text, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void Send(Message message) {
            try {
                message.Send(this.m_Writer);
                // Flush pushes the buffered bytes of the message to the network stream at once.
                this.m_Writer.Flush();
            } catch (Exception exp) {
                Logger.LogException("Cannot send " + message, exp);
                // The window stays open after a failed send, and the list is unchanged because
                // only the service's reports change it.
                this.ShowMessage(NoServiceText);
            }
        }

        /// <summary>
        /// Linear search; gives the first item whose Tag equals the port, or null when none does.
        /// </summary>
        private ListViewItem FindRule(int localPort) {
            foreach (ListViewItem item in this.m_Rules.Items) {
                if ((int)item.Tag == localPort) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Local port of the selected rule, or null after telling the user to select one.
        /// </summary>
        private int? SelectedPort() {
            if (this.m_Rules.SelectedItems.Count == 0) {
                this.ShowMessage("Select a rule first.");
                return null;
            }
            // MultiSelect is off, so the first selected item is the only one.
            return (int)this.m_Rules.SelectedItems[0].Tag;
        }

        /// <summary>
        /// False, after telling the user, when a port field is not a number.
        /// </summary>
        private bool ReadPorts(out int localPort, out int destinationPort) {
            // Assigned first because when the local port does not parse, && skips the second
            // TryParse and the out parameter would be left unset.
            destinationPort = 0;
            // Both fields are trimmed; any int passes, since the port range is not checked here.
            if (int.TryParse(this.m_LocalPort.Text.Trim(), out localPort) && int.TryParse(this.m_DestinationPort.Text.Trim(), out destinationPort)) {
                return true;
            }
            this.ShowMessage("Local port and destination port must be numbers.");
            return false;
        }

        private void RuleSelected(object sender, EventArgs e) {
            if (this.m_Rules.SelectedItems.Count > 0) {
                ListViewItem item = this.m_Rules.SelectedItems[0];
                // Copies the row into the fields so Update starts from the rule's current values.
                this.m_LocalPort.Text = item.SubItems[0].Text;
                this.m_Destination.Text = item.SubItems[1].Text;
                this.m_DestinationPort.Text = item.SubItems[2].Text;
            }
        }

        private void AddClicked(object sender, EventArgs e) {
            int localPort, destinationPort;
            if (this.ReadPorts(out localPort, out destinationPort)) {
                // The destination is sent as typed after trimming; it is not checked and may be
                // empty.
                this.Send(new MessageAddRedirect(localPort, this.m_Destination.Text.Trim(), destinationPort));
            }
        }

        private void UpdateClicked(object sender, EventArgs e) {
            int? oldLocalPort = this.SelectedPort();
            int localPort, destinationPort;
            // If nothing is selected, SelectedPort has already warned and && skips ReadPorts, so
            // the user sees one message. Example: with rule 8080 selected and 8081 typed as local
            // port, the message carries 8080 as old and 8081 as new port.
            if ((oldLocalPort != null) && this.ReadPorts(out localPort, out destinationPort)) {
                this.Send(new MessageUpdateRedirect(oldLocalPort.Value, localPort, this.m_Destination.Text.Trim(), destinationPort));
            }
        }

        private void RemoveClicked(object sender, EventArgs e) {
            int? localPort = this.SelectedPort();
            if (localPort != null) {
                this.Send(new MessageRemoveRedirect(localPort.Value));
            }
        }

        private void CloseConnectionsClicked(object sender, EventArgs e) {
            int? localPort = this.SelectedPort();
            if (localPort != null) {
                this.Send(new MessageCloseAllConnections(localPort.Value));
            }
        }

        /// <summary>
        /// Also used for a rule the window already lists, which then only gets the new values.
        /// </summary>
        internal void AddRedirection(int localPort, string destination, int destinationPort) {
            // A second add for port 8080 keeps the row and its connection count, changing only
            // destination and destination port; a new row starts at 0 connections.
            ListViewItem item = this.FindRule(localPort);
            if (item == null) {
                item = new ListViewItem(new[] { localPort.ToString(), destination, destinationPort.ToString(), "0" }) { Tag = localPort };
                this.m_Rules.Items.Add(item);
            } else {
                item.SubItems[1].Text = destination;
                item.SubItems[2].Text = destinationPort.ToString();
            }
        }

        internal void RemoveRedirection(int localPort) {
            // An unknown port is ignored.
            ListViewItem item = this.FindRule(localPort);
            if (item != null) {
                this.m_Rules.Items.Remove(item);
            }
        }

        internal void UpdateRedirection(int oldLocalPort, int localPort, string destination, int destinationPort) {
            // The rule is found by its old port; Tag and the first column then take the new one,
            // so later messages must use the new port.
            ListViewItem item = this.FindRule(oldLocalPort);
            if (item != null) {
                item.Tag = localPort;
                item.SubItems[0].Text = localPort.ToString();
                item.SubItems[1].Text = destination;
                item.SubItems[2].Text = destinationPort.ToString();
            }
        }

        internal void UpdateNrConnections(int localPort, int nrConnections) {
            // Only the connections column changes; a port the list does not know is ignored.
            ListViewItem item = this.FindRule(localPort);
            if (item != null) {
                item.SubItems[3].Text = nrConnections.ToString();
            }
        }

        internal void Shutdown() {
            Logger.Log("Service shut down, closing the window");
            // Closing runs OnFormClosed, which sets m_Closed before Receive sees the stream end.
            this.Close();
        }
    }
}
