/*
 * A WinForms panel that shows two timestamped log lists, one for component status messages and one
 * for VPN output, and lets the user clear, save, copy or mail them. The presenter pushes messages
 * through CommandStatusMessageEvent, and the process tracker reports exits through
 * HandleProcessExit. Both marshal onto the UI thread before AddTextToStatusView or
 * AddTextToVPNStatusView appends a row and writes it to a log4net logger. Each row keeps its
 * DateTime in Tag, and AddContent reads that Tag back when it writes both lists through a LogSaver
 * to a file, the clipboard or a temporary mail attachment.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace PrinoVan
{
	/// <summary>
	/// Implements IView so a Presenter can register it and call its command and status methods.
	/// </summary>
	public class BottomPanel : UserControl, IView
	{
		/// <summary>
		/// Set only through the Presenter property, which keeps the presenter's registration in
		/// step with this field.
		/// </summary>
		private Presenter presenter;
		/// <summary>
		/// Every status row added is also written here, as Error for STATUSERROR and as Info for
		/// the other status types.
		/// </summary>
		private static readonly log4net.ILog StatusLogger = Program.StatusLogger;
		private static readonly log4net.ILog OpenVpnLogger = Program.OpenVpnLogger;
		/// <summary>
		/// The control that was active before the pointer entered a log list; ListMouseLeave gives
		/// focus back to it. It stays null until the pointer first enters a list while the form has
		/// focus.
		/// </summary>
		private Control prevSelectedControl;

		private System.ComponentModel.IContainer components;
		private Button btnClearLogs;
		private Button btnSaveLogs;
		private TabControl ctlStatus;
		private TabPage tabPage1;
		private ListView lstStatus;
		private ColumnHeader timeheader;
		private ColumnHeader messageHeader;
		private TabPage tabPage2;
		private ListView lstOpenVPNLog;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private SaveFileDialog saveLogFileDialog;
		private Button btnCopyLogs;
		private ToolTip toolTip;
		private ColumnHeader componentHeader;

		//log saving options
		private enum savelocation{clipboard = 0, file = 1}

		/// <summary>
		/// Copies back color, location and name from the template control, so this panel can take
		/// the template's place on the form.
		/// </summary>
		public BottomPanel(UserControl template)
		{
			InitializeComponent();
			this.BackColor = template.BackColor;
			this.Location = template.Location;
			this.Name = template.Name;
			saveLogFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

			// Subscribed for the panel's lifetime; Dispose removes the handler again.
			ProcessTracker.Instance.ProcessExitEv += HandleProcessExit;
		}

		protected override void Dispose(bool disposing)
		{
			ProcessTracker.Instance.ProcessExitEv -= HandleProcessExit;
			// Deletes the temporary attachment that MailEventHandler may have written, using the
			// same temp-folder path.
			File.Delete(Path.GetTempPath() + "log.txt");
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		public void MailEventHandler(string shownUrl)
		{
			StringBuilder mailBody = new StringBuilder();
			mailBody.Append("Dear RAPID support,");
			mailBody.Append("\r\n");
			mailBody.Append("\r\n");
			mailBody.Append("I would like to request support for the following problem: \"");
			// Only the bare page name goes into the body; for example, a shown URL ending in
			// "help/no-connection.html" becomes "no-connection".
			shownUrl = Path.GetFileNameWithoutExtension(shownUrl);
			mailBody.Append(shownUrl);
			mailBody.Append("\"");
			mailBody.Append("\r\n");
			mailBody.Append("\r\n");
			mailBody.Append("\r\n");

			MailSender mailSender = new MailSender();
			string filename = Path.GetTempPath() + "log.txt";
			LogSaver saver = new LogSaver();
			// The result decides the body. On false the logs are written inline as text; on true
			// they are written to this file, which is then attached.
			bool opened = saver.OpenFile(filename, false);

			//if the file cannot be opened: use the regular list data, otherwise write the temporary file
			if (!opened)
			{
				mailBody.Append("RAPID Connection Wizard status log:\r\n");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");

				// Inline status rows use five spaces between the time, the component and the
				// message.
				if (lstStatus.Items.Count > 0)
				{
					for (int idx = 0; idx < lstStatus.Items.Count; idx++)
					{
						ListViewItem item = lstStatus.Items[idx];
						// Status rows have three columns: the time, the component and the message.
						mailBody.Append(string.Format("{0}     {1}     {2}", item.SubItems[0].Text, item.SubItems[1].Text, item.SubItems[2].Text));
						mailBody.Append("\r\n");
					}
				}
				else
				{
					mailBody.Append("No Connection Wizard status log messages are present.\r\n");
				}

				mailBody.Append("\r\n");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");

				mailBody.Append("OpenVPN status log:\r\n");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");

				if (lstOpenVPNLog.Items.Count > 0)
				{
					for (int idx = 0; idx < lstOpenVPNLog.Items.Count; idx++)
					{
						ListViewItem item = lstOpenVPNLog.Items[idx];
						// VPN rows have only two columns, the time and the message.
						mailBody.Append(string.Format("{0}     {1}", item.SubItems[0].Text, item.SubItems[1].Text));
						mailBody.Append("\r\n");
					}
				}
				else
				{
					mailBody.Append("No OpenVPN log messages are present.\r\n");
				}
			}
			else
			{
				mailBody.Append("The generated status log messages can be found in the attached file.");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");
				mailBody.Append("Please respond as soon as possible.");
				mailBody.Append("\r\n");
				mailBody.Append("\r\n");

				// The file must be filled and closed before it is attached.
				AddContent(saver);
				saver.CloseFile();

				mailSender.AddAttachment(filename);
			}

			mailSender.AddRecipientTo("rapidsupport@helpdesk.example");

			mailSender.SendMailPopup("RAPID support request", mailBody.ToString());
		}

		#region Design and setup

		public Presenter Presenter
		{
			get => presenter;
			set
			{
				// The old presenter is unregistered first so it stops calling this view. Setting
				// null only detaches.
				if (presenter != null)
				{
					presenter.UnregisterView(this);
				}

				presenter = value;

				if (presenter != null)
				{
					presenter.RegisterView(this);
				}
			}
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			btnClearLogs = new Button();
			btnSaveLogs = new Button();
			ctlStatus = new TabControl();
			tabPage1 = new TabPage();
			lstStatus = new ListView();
			timeheader = new ColumnHeader();
			componentHeader = new ColumnHeader();
			messageHeader = new ColumnHeader();
			tabPage2 = new TabPage();
			lstOpenVPNLog = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			saveLogFileDialog = new SaveFileDialog();
			btnCopyLogs = new Button();
			toolTip = new ToolTip(components);
			ctlStatus.SuspendLayout();
			tabPage1.SuspendLayout();
			tabPage2.SuspendLayout();
			SuspendLayout();
			// 
			// btnClearLogs
			// 
			btnClearLogs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnClearLogs.BackgroundImageLayout = ImageLayout.None;
			btnClearLogs.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
			btnClearLogs.FlatStyle = FlatStyle.Flat;
			btnClearLogs.ForeColor = Color.Black;
			btnClearLogs.Location = new Point(15, 298);
			btnClearLogs.Name = "btnClearLogs";
			btnClearLogs.Size = new Size(128, 31);
			btnClearLogs.TabIndex = 33;
			btnClearLogs.Text = "Clear logs";
			btnClearLogs.UseVisualStyleBackColor = true;
			btnClearLogs.Click += BtnClearLogsClick;
			// 
			// btnSaveLogs
			// 
			btnSaveLogs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnSaveLogs.BackgroundImageLayout = ImageLayout.None;
			btnSaveLogs.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
			btnSaveLogs.FlatStyle = FlatStyle.Flat;
			btnSaveLogs.ForeColor = Color.Black;
			btnSaveLogs.Location = new Point(850, 298);
			btnSaveLogs.Name = "btnSaveLogs";
			btnSaveLogs.Size = new Size(128, 31);
			btnSaveLogs.TabIndex = 32;
			btnSaveLogs.Text = "Save logs";
			toolTip.SetToolTip(btnSaveLogs, "Save Status and VPN log messages to a text file");
			btnSaveLogs.UseVisualStyleBackColor = true;
			btnSaveLogs.Click += BtnSaveLogClick;
			// 
			// ctlStatus
			// 
			ctlStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ctlStatus.Controls.Add(tabPage1);
			ctlStatus.Controls.Add(tabPage2);
			ctlStatus.Location = new Point(16, 3);
			ctlStatus.Name = "ctlStatus";
			ctlStatus.Padding = new Point(16, 5);
			ctlStatus.SelectedIndex = 0;
			ctlStatus.Size = new Size(965, 289);
			ctlStatus.TabIndex = 31;
			// 
			// tabPage1
			// 
			tabPage1.Controls.Add(lstStatus);
			tabPage1.Location = new Point(4, 29);
			tabPage1.Name = "tabPage1";
			tabPage1.Padding = new Padding(3);
			tabPage1.Size = new Size(957, 256);
			tabPage1.TabIndex = 0;
			tabPage1.Text = "Status Log";
			tabPage1.UseVisualStyleBackColor = true;
			// 
			// lstStatus
			// 
			lstStatus.BackColor = SystemColors.Window;
			lstStatus.BorderStyle = BorderStyle.None;
			lstStatus.Columns.AddRange(new ColumnHeader[] { timeheader, componentHeader, messageHeader });
			lstStatus.Dock = DockStyle.Fill;
			lstStatus.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			lstStatus.ForeColor = Color.Black;
			lstStatus.FullRowSelect = true;
			lstStatus.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lstStatus.Location = new Point(3, 3);
			lstStatus.Margin = new Padding(4);
			lstStatus.MultiSelect = false;
			lstStatus.Name = "lstStatus";
			lstStatus.RightToLeft = RightToLeft.No;
			lstStatus.ShowGroups = false;
			lstStatus.Size = new Size(951, 250);
			lstStatus.TabIndex = 4;
			lstStatus.UseCompatibleStateImageBehavior = false;
			lstStatus.View = View.Details;
			lstStatus.MouseEnter += ListMouseEnter;
			lstStatus.MouseLeave += ListMouseLeave;
			// 
			// timeheader
			// 
			timeheader.Text = "Time";
			timeheader.Width = 178;
			// 
			// componentHeader
			// 
			componentHeader.Text = "Component";
			componentHeader.Width = 140;
			// 
			// messageHeader
			// 
			messageHeader.Text = "Message";
			messageHeader.Width = 630;
			// 
			// tabPage2
			// 
			tabPage2.Controls.Add(lstOpenVPNLog);
			tabPage2.Location = new Point(4, 29);
			tabPage2.Name = "tabPage2";
			tabPage2.Padding = new Padding(3);
			tabPage2.Size = new Size(957, 256);
			tabPage2.TabIndex = 1;
			tabPage2.Text = "OpenVPN Log";
			tabPage2.UseVisualStyleBackColor = true;
			// 
			// lstOpenVPNLog
			// 
			lstOpenVPNLog.BackColor = SystemColors.Window;
			lstOpenVPNLog.BorderStyle = BorderStyle.None;
			lstOpenVPNLog.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			lstOpenVPNLog.Dock = DockStyle.Fill;
			lstOpenVPNLog.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			lstOpenVPNLog.ForeColor = Color.FromArgb(85, 87, 89);
			lstOpenVPNLog.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lstOpenVPNLog.Location = new Point(3, 3);
			lstOpenVPNLog.Margin = new Padding(4);
			lstOpenVPNLog.Name = "lstOpenVPNLog";
			lstOpenVPNLog.ShowGroups = false;
			lstOpenVPNLog.Size = new Size(951, 250);
			lstOpenVPNLog.TabIndex = 6;
			lstOpenVPNLog.UseCompatibleStateImageBehavior = false;
			lstOpenVPNLog.View = View.Details;
			lstOpenVPNLog.MouseEnter += ListMouseEnter;
			lstOpenVPNLog.MouseLeave += ListMouseLeave;
			// 
			// columnHeader1
			// 
			columnHeader1.Text = "Time";
			columnHeader1.Width = 178;
			// 
			// columnHeader2
			// 
			columnHeader2.Text = "Message";
			columnHeader2.Width = 770;
			// 
			// saveLogFileDialog
			// 
			saveLogFileDialog.DefaultExt = "txt";
			saveLogFileDialog.Filter = "Text files|*.txt";
			saveLogFileDialog.OverwritePrompt = false;
			saveLogFileDialog.SupportMultiDottedExtensions = true;
			saveLogFileDialog.Title = "Save status and OpenVPN log messages";
			// 
			// btnCopyLogs
			// 
			btnCopyLogs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCopyLogs.BackgroundImageLayout = ImageLayout.None;
			btnCopyLogs.FlatAppearance.BorderColor = Color.FromArgb(153, 153, 153);
			btnCopyLogs.FlatStyle = FlatStyle.Flat;
			btnCopyLogs.ForeColor = Color.Black;
			btnCopyLogs.Location = new Point(716, 298);
			btnCopyLogs.Name = "btnCopyLogs";
			btnCopyLogs.Size = new Size(128, 31);
			btnCopyLogs.TabIndex = 34;
			btnCopyLogs.Text = "Copy logs";
			toolTip.SetToolTip(btnCopyLogs, "Copy Status and VPN log messages to the clipboard");
			btnCopyLogs.UseVisualStyleBackColor = true;
			btnCopyLogs.Click += BtnCopyLogsClick;
			// 
			// BottomPanel
			// 
			BackColor = Color.FromArgb(237, 237, 237);
			Controls.Add(btnCopyLogs);
			Controls.Add(btnClearLogs);
			Controls.Add(btnSaveLogs);
			Controls.Add(ctlStatus);
			Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
			ForeColor = Color.FromArgb(85, 87, 89);
			Margin = new Padding(4);
			Name = "BottomPanel";
			Size = new Size(994, 337);
			ctlStatus.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			tabPage2.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		#region RPD command result methods

		public void CommandStatusMessageEvent(object obj, StringEventArgs e)
		{
			// Only VPN messages go to the VPN list, and only the four status types go to the
			// status list. Every other type is dropped. Invoke is used when the event arrives off
			// the UI thread.
			switch (e.MessageType)
			{
				case ManagedEnums.MessageType.OPENVPN:
					if (lstOpenVPNLog.InvokeRequired)
					{
						lstOpenVPNLog.Invoke(new Action<string>(AddTextToVPNStatusView), e.Message);
					}
					else
					{
						AddTextToVPNStatusView(e.Message);
					}

					break;
				case ManagedEnums.MessageType.STATUSINFO:
				case ManagedEnums.MessageType.STATUSERROR:
				case ManagedEnums.MessageType.SERIAL:
				case ManagedEnums.MessageType.CONFIGREAD:
					if (lstStatus.InvokeRequired)
					{
						lstStatus.Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), e.MessageType, e.Component, e.Message);
					}
					else
					{
						AddTextToStatusView(e.MessageType, e.Component, e.Message);
					}

					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Disables the copy, save and clear buttons and shows the app-starting cursor while a
		/// command runs. CommandExecutionCompletedEvent undoes both.
		/// </summary>
		public void CommandExecutionStartedEvent(object obj, CommandStartedEventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<bool>(EnableButtons), false);
				Invoke(new Action<Cursor>(SetCursor), Cursors.AppStarting);
			}
			else
			{
				EnableButtons(false);
				SetCursor(Cursors.AppStarting);
			}
		}

		public void CommandExecutionCompletedEvent(object obj, EventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new Action<bool>(EnableButtons), true);
				Invoke(new Action<Cursor>(SetCursor), Cursors.Default);
			}
			else
			{
				EnableButtons(true);
				SetCursor(Cursors.Default);
			}
		}

		public void ConnectionStateVpnChanged(object obj, VpnConnectionChangedEventArgs e)
		{
			//not used;
		}

		public void IPAddressVpnChanged(object obj, StringEventArgs e)
		{
			//not used
		}

		public void CommandExecutionBusy(object obj, CommandResultEventArgs e)
		{
			//not used
		}

		public void CommandExecutionError(object obj, CommandResultEventArgs e)
		{
			//not used
		}

		public void CommandExecutionWarning(object obj, CommandResultEventArgs e)
		{
			//not used
		}

		public void CommandExecutionOK(object obj, CommandResultEventArgs e)
		{
			//not used
		}

		public void ResetUIEvent(object obj, EventArgs e)
		{
			//not used
		}

		/// <summary>
		/// Clears both lists. Rows already written to the loggers remain there.
		/// </summary>
		public void ClearLogsEvent(object obj, EventArgs e)
		{
			lstStatus.Items.Clear();
			lstOpenVPNLog.Items.Clear();
		}

		private void HandleProcessExit(ManagedEnums.RpdCommandType type, ManagedEnums.RpdCommandResult result, int exitCode)
		{
			// The separator starts with "=", so AddTextToStatusView shows it as a separator row
			// rather than a timed message.
			string lineSeperator = "===========================================================================";

			switch (result)
			{
				// Each monitored exit adds three rows: a separator, an error row with the exit
				// code, and another separator. Results other than these two add nothing.
				case ManagedEnums.RpdCommandResult.TEAMVIEWERERROR:
					{
						string statusMessage = string.Format("A monitored TeamViewer process has exited with exit code {0}", exitCode);

						//View code can only invoke directly on main thread, otherwise exception is thrown.
						Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), ManagedEnums.MessageType.STATUSINFO, "TeamViewer", lineSeperator);
						Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), ManagedEnums.MessageType.STATUSERROR, "TeamViewer", statusMessage);
						Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), ManagedEnums.MessageType.STATUSINFO, "TeamViewer", lineSeperator);
						break;
					}
				case ManagedEnums.RpdCommandResult.OPENVPNERROR:
					{
						string statusMessage = string.Format("The monitored OpenVPN process has exited with exit code {0}", exitCode);

						//View code can only invoke directly on main thread, otherwise exception is thrown.
						Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), ManagedEnums.MessageType.STATUSINFO, "OpenVPN", lineSeperator);
						Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), ManagedEnums.MessageType.STATUSERROR, "OpenVPN", statusMessage);
						Invoke(new Action<ManagedEnums.MessageType, string, string>(AddTextToStatusView), ManagedEnums.MessageType.STATUSINFO, "OpenVPN", lineSeperator);

						break;
					}
				default:
					break;
			}
		}

		private void AddTextToStatusView(ManagedEnums.MessageType type, string component, string data)
		{
			try
			{
				// Logging happens before the row is built, so a message reaches the log even if
				// adding the row then fails.
				if (type == ManagedEnums.MessageType.STATUSERROR)
					StatusLogger.Error(component + " " + data);
				else
					StatusLogger.Info(component + " " + data);

				lstStatus.BeginUpdate();

				ListViewItem text = new ListViewItem();

				DateTime now = DateTime.Now;
				// Tag keeps the exact time. AddContent casts it back to DateTime for status rows.
				text.Tag = now;

				//hides "================"
				if (data.StartsWith("="))
				{
					text.Text = "=======================";
					component = "=================";
				}
				else
				{
					// The visible time uses the current culture's default DateTime format.
					text.Text = now.ToString();
				}

				if (type == ManagedEnums.MessageType.STATUSERROR)
				{
					// Error rows are shown in red; all other rows keep the list's black text.
					text.ForeColor = Color.FromArgb(255, 51, 51);
				}

				ListViewItem.ListViewSubItem subitemComponent = new ListViewItem.ListViewSubItem();
				subitemComponent.Text = component;

				ListViewItem.ListViewSubItem subitem = new ListViewItem.ListViewSubItem();
				subitem.Text = data;

				text.SubItems.Add(subitemComponent);
				text.SubItems.Add(subitem);

				bool autoScroll = true;
				// Auto-scroll follows the tail only when the last row is still on screen. For
				// example, if the user has scrolled up so the last row is out of view, the new row
				// is added without scrolling.
				if (lstStatus.Items.Count > 0)
				{
					Rectangle itemRect = lstStatus.GetItemRect(lstStatus.Items.Count - 1, ItemBoundsPortion.Entire);
					if (!lstStatus.ClientRectangle.IntersectsWith(itemRect))
					{
						autoScroll = false;
					}
				}

				// Added after the visibility check, so the check looks at the previous last row,
				// not the new one.
				ListViewItem added = lstStatus.Items.Add(text);

				if (autoScroll)
				{
					lstStatus.EnsureVisible(added.Index);
				}

				lstStatus.EndUpdate();
			}
			catch (Exception e)
			{
				MessageBoxEx.Show(this, "Error: " + e.Message);
			}
		}

		private void AddTextToVPNStatusView(string data)
		{
			try
			{
				OpenVpnLogger.Info(data);

				lstOpenVPNLog.BeginUpdate();

				ListViewItem text = new ListViewItem();

				DateTime now = DateTime.Now;
				// Like the status list, each VPN row stores its time in Tag, which AddContent
				// later casts back to DateTime.
				text.Tag = now;

				//hides "================"
				if (data.StartsWith("="))
				{
					// Separator rows only replace the time cell here, because this list has no
					// component column.
					text.Text = "=======================";
				}
				else
				{
					text.Text = now.ToString();
				}

				ListViewItem.ListViewSubItem subitem = new ListViewItem.ListViewSubItem();
				subitem.Text = data;

				text.SubItems.Add(subitem);

				bool autoScroll = true;
				if (lstOpenVPNLog.Items.Count > 0)
				{
					Rectangle itemRect = lstOpenVPNLog.GetItemRect(lstOpenVPNLog.Items.Count - 1, ItemBoundsPortion.Entire);
					if (!lstOpenVPNLog.ClientRectangle.IntersectsWith(itemRect))
					{
						autoScroll = false;
					}
				}

				ListViewItem added = lstOpenVPNLog.Items.Add(text);

				if (autoScroll)
				{
					lstOpenVPNLog.EnsureVisible(added.Index);
				}

				lstOpenVPNLog.EndUpdate();
			}
			catch (Exception e)
			{
				MessageBoxEx.Show(this, "Error: " + e.Message);
			}
		}

		private void EnableButtons(bool bEnable)
		{
			btnCopyLogs.Enabled = bEnable;
			btnSaveLogs.Enabled = bEnable;
			btnClearLogs.Enabled = bEnable;
		}

		private void SetCursor(Cursor cursor)
		{
			Cursor = cursor;
		}
		#endregion

		#region View event handlers (callbacks)
		private void BtnClearLogsClick(object sender, EventArgs e)
		{
			lstOpenVPNLog.Items.Clear();
			lstStatus.Items.Clear();
		}

		private void BtnSaveLogClick(object sender, EventArgs e)
		{
			SaveLogs(savelocation.file);
		}

		private void BtnCopyLogsClick(object sender, EventArgs e)
		{
			SaveLogs(savelocation.clipboard);
		}
		#endregion

		#region listview selection corrector

		private void ListMouseEnter(object sender, EventArgs e)
		{
			// Focus is moved only while the form already has focus, so the panel does not take
			// focus from another window.
			if (ParentForm.ContainsFocus)
			{
				prevSelectedControl = ParentForm.ActiveControl;
				ListView source = (ListView)sender;
				source.Focus();
				source.Select();
			}
		}

		private void ListMouseLeave(object sender, EventArgs e)
		{
			if (ParentForm.ContainsFocus && prevSelectedControl != null)
			{
				prevSelectedControl.Focus();
				prevSelectedControl.Select();
			}
		}

		#endregion

		#region Save logs

		private void SaveLogs(savelocation location)
		{
			string message;

			// The save or copy stops only when both lists are empty. If one list has rows, both
			// sections are written.
			if (lstStatus.Items.Count == 0 && lstOpenVPNLog.Items.Count == 0)
			{
				message = "The log lists are empty. There is nothing to be saved!";

				if (location == savelocation.clipboard)
				{
					message = "The log lists are empty. There is nothing than can be copied to the clipboard!";
				}

				MessageBoxEx.Show(this, message, "Empty lists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			bool success = true;

			LogSaver saver = new LogSaver();

			if (location == savelocation.file)
			{
				//default result value is cancel (for when the dialog is somehow canceled by e.g. keyboard)
				DialogResult result = saveLogFileDialog.ShowDialog(this);

				//when not canceled, determine whether the user wants to overwrite or append
				if (result != DialogResult.Cancel)
				{
					result = DialogResult.Yes;
					// OverwritePrompt is off, so existing files are handled here: Yes overwrites,
					// No appends, Cancel aborts. When no file exists, the result stays Yes and the
					// file is overwritten.
					if (File.Exists(saveLogFileDialog.FileName))
					{
						result = MessageBoxEx.Show(this, "The specified file already exists.\nDo you want to overwrite this file?\nChoose no in order to append the log messages to the file instead.", "Existing file", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					}

					//and only open the savelogger when the use didnt cancel and the filename is not empty
					if (result != DialogResult.Cancel && saveLogFileDialog.FileName.Length > 0)
					{
						bool append = result != DialogResult.Yes; //yes overwrites, no appends
						success = saver.OpenFile(saveLogFileDialog.FileName, append);
					}
				}
			}
			else
			{
				saver.OpenClipBoard();
			}

			if (success)
			{
				// The wait cursor covers writing and closing, and the sleep keeps it visible for
				// at least 250 ms.
				Cursor = Cursors.WaitCursor;

				AddContent(saver);

				if (location == savelocation.file)
				{
					saver.CloseFile();
				}
				else
				{
					saver.CloseClipBoard();
				}

				Thread.Sleep(250);

				Cursor = Cursors.Arrow;
			}

			// The saver is disposed on every path that gets past the empty-list check.
			saver.Dispose();
		}

		private void AddContent(LogSaver saver)
		{
			//Connection wizard part
			saver.AddMainSectionHeader();

			for (int idx = 0; idx < lstStatus.Items.Count; idx++)
			{
				ListViewItem item = lstStatus.Items[idx];

				// The component is padded to 20 characters before the message is appended. For
				// example, "Serial" plus 14 spaces, then "Port opened".
				string type = item.SubItems[1].Text;

				type = type.PadRight(20);
				type += item.SubItems[2].Text;

				// The cast assumes a DateTime Tag, which AddTextToStatusView sets on every row it
				// adds.
				saver.AddLine((DateTime)item.Tag, type);
			}

			saver.AddSubSectionEnd();

			//OpenVPN part
			if (lstOpenVPNLog.Items.Count > 0)
			{
				for (int idx = 0; idx < lstOpenVPNLog.Items.Count; idx++)
				{
					ListViewItem item = lstOpenVPNLog.Items[idx];
					try
					{
						// If the Tag cannot be cast to DateTime, the catch below writes the
						// message without a time.
						DateTime tag = (DateTime)item.Tag;

						saver.AddLine(tag, item.SubItems[1].Text);
					}
					catch
					{
						saver.AddLine(item.SubItems[1].Text);
					}
				}
			}
			else
			{
				// An empty VPN list still gets its section, with this placeholder line.
				saver.AddLine("No OpenVPN log messages are present.");
			}

			saver.AddSubSectionEnd();
		}

		#endregion
	}
}
