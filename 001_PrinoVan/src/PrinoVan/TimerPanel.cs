using System;
using System.Drawing;
using System.Windows.Forms;
using RAPIDWiz.Environment.RapidEnvironment;


namespace PrinoVan
{

	/// <summary>
	/// User control that displays the time remaining to disconnect the VPN connection.
	/// </summary>
	public class TimerPanel : Button, IView
	{
		public event EventHandler<TimerChangedEventArgs> TimerChangedEv;

		/// <summary>
		/// Timer entity
		/// </summary>
		private Timer timer;

		/// <summary>
		/// Keeps track of the time when the countdown starts.
		/// </summary>
		private DateTime startTime;

		/// <summary>
		/// Keeps track of the last value shown.
		/// </summary>
		private TimeSpan lastTimeLeft;

		/// <summary>
		/// Total amount of time that the timer ticks.
		/// </summary>
		private TimeSpan totalTimerTime;

		/// <summary>
		/// Threshold warning when time is about to run out.
		/// </summary>
		private readonly TimeSpan warningThreshold = TimeSpan.FromMinutes(5);

		/// <summary>
		/// Flash color near end of count down time.
		/// </summary>
		private readonly Color flashColor = Color.FromArgb(255, 229, 126, 00);

		private Settings settings;

		private System.ComponentModel.IContainer components;

		public Presenter Presenter
		{
			get { return presenter; }
			set
			{
				// Unregisters from the old presenter before registering with the new one, so the
				// view is never registered twice.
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

		/// <summary>
		/// Presenter object
		/// </summary>
		private Presenter presenter;

		public TimerPanel()
		{
			InitializeComponent();
			// Stays hidden and disabled until a VPN connection starts the countdown.
			DisableControl();
		}

		public void InitializeComponent(Presenter presenter,
			Settings settings)
		{
			timer = new Timer { Interval = 1000 };
			timer.Tick += Timer_Tick;

			this.Click += resetButton_Click;
			this.Presenter = presenter;
			if (settings != null) { this.settings = settings; }

			ProcessTracker.Instance.ProcessExitEv += HandleProcessExit;
		}

		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Enables ("shows") the user control timer.
		/// </summary>
		private void EnableControl()
		{
			Visible = true;
			Enabled = true;
		}

		/// <summary>
		/// Disables ("hides") the user control timer.
		/// </summary>
		private void DisableControl()
		{
			Visible = false;
			Enabled = false;
		}

		public void ConnectionStateVpnChanged(object obj, VpnConnectionChangedEventArgs e)
		{
			// These installation types never show the countdown.
			if (RapidEnvironment.Instance.Type == ManagedEnums.InstallationType.Rdp ||
				RapidEnvironment.Instance.Type == ManagedEnums.InstallationType.Unknown)
			{
				return;
			}

			if (e.VpnConnectionState == ManagedEnums.VpnConnectionState.Connected)
			{
				// With the timeout turned off, a connect never shows or starts the countdown, but
				// a disconnect still hides the control.
				if (!settings.VpnConnectionTimeoutEnabled) { return; }

				Action invokeStart = delegate
				{
					StartTimer();
				};
				// VPN state changes may arrive off the UI thread, while the timer and control
				// visibility must be touched on it.
				Invoke(invokeStart);
			}
			else if (e.VpnConnectionState == ManagedEnums.VpnConnectionState.Disconnected)
			{
				Action invokeStop = delegate
				{
					StopTimer();
				};
				Invoke(invokeStop);
			}
		}


		/// <summary>
		/// Displays and enables the user control to count down.
		/// </summary>
		private void StartTimer()
		{
			// A repeated Connected notice does not restart a countdown that is already running;
			// only a click restarts it.
			if (!timer.Enabled)
			{
				ResetTime();
				EnableControl();
				timer.Start();
			}
		}

		/// <summary>
		/// Stops and disables the timer from counting down and hides
		/// the user control from view. All the cleanup
		/// code is executed *except* for disconnecting VPN.
		/// </summary>
		private void StopTimer()
		{
			DisableControl();
			timer.Stop();
			// Sends an empty string so listeners can clear the time they were showing.
			TimerChangedEv?.Invoke(this, new TimerChangedEventArgs(string.Empty));
		}

		/// <summary>
		/// Resets the time to the initial value.
		/// </summary>
		private void ResetTime()
		{
			totalTimerTime = TimeSpan.FromMinutes(settings.VpnConnectionTimeout);
			startTime = DateTime.Now;
			UpdateTime();
		}

		/// <summary>
		/// Updates the time based on what the value of the initial time,
		/// current time, and the various arithmetic operations.
		/// </summary>
		/// <returns>True if the values changed and resulted in the UI being refreshed, otherwise false.</returns>
		private bool UpdateTime()
		{
			var updateTime = totalTimerTime - (DateTime.Now - startTime);
			// Drops the sub-second part so the value only changes once per whole second; the
			// comparison below then sees a change at most once a second. For example, 4:59.7 left
			// becomes 00:04:59.
			updateTime = new TimeSpan(updateTime.Days, updateTime.Hours, updateTime.Minutes, updateTime.Seconds);

			if (updateTime != lastTimeLeft)
			{
				lastTimeLeft = updateTime;

				// Hours come from TotalHours so a timeout of a day or more still shows the full
				// count; for example, 1500 minutes shows as 25:00:00.
				TimerChangedEv?.Invoke(
					this, new TimerChangedEventArgs(
						string.Format("{0:D2}:{1:D2}:{2:D2}", (int)updateTime.TotalHours, updateTime.Minutes, updateTime.Seconds)));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Method invoked when timer tick event occurs. This updates the
		/// time left before a VPN disconnection gets issued.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Timer_Tick(object sender, EventArgs e)
		{
			// Check for warning flash if something changed on the UI
			if (UpdateTime() && lastTimeLeft < warningThreshold)
			{
				// The flash sleeps between color changes, so it runs on a background thread to
				// keep the UI thread free; each step is marshalled back with Invoke. It starts
				// only on a tick where the shown value changed and is under five minutes, so at
				// most one flash starts per second.
				var flashThread = new System.Threading.Thread(() => FlashButton(BackColor, BackgroundImage))
				{
					IsBackground = true
				};
				flashThread.Start();
			}

			// A countdown that has run out stops the timer before disconnecting, so a later tick
			// cannot issue a second disconnect.
			if (lastTimeLeft <= TimeSpan.Zero)
			{
				StopTimer();
				presenter.Disconnect();
			}
		}

		/// <summary>
		/// Handles when the user as clicked the reset button, and set everything back to the
		/// initial values.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void resetButton_Click(object sender, EventArgs e)
		{
			ResetTime();
		}

		/// <summary>
		/// Flash the button by calling the UI thread.
		/// </summary>
		private void FlashButton(Color originalBackColor, Image originalBackgroundImage)
		{
			Action invokeFlash = delegate
			{
				BackgroundImage = null;
				BackColor = flashColor;
			};

			Action invokeOriginal = delegate
			{
				BackgroundImage = originalBackgroundImage;
				BackColor = originalBackColor;
			};

			// Three flashes of 125 ms on and 125 ms off take 750 ms, which ends before the next
			// one-second tick can start another flash.
			int numFlashes = 3;
			for (int i = 0; i < numFlashes; i++)
			{
				Invoke(invokeFlash);
				System.Threading.Thread.Sleep(125);
				Invoke(invokeOriginal);
				System.Threading.Thread.Sleep(125);
			}
		}

		private void HandleProcessExit(ManagedEnums.RpdCommandType type,
								   ManagedEnums.RpdCommandResult result,
								   Int32 exitCode)
		{
			if (result == ManagedEnums.RpdCommandResult.User_Cancel)
			{
				// A user cancel is treated like a VPN disconnect, so the countdown stops without a
				// disconnect being issued.
				ConnectionStateVpnChanged(this, new VpnConnectionChangedEventArgs(ManagedEnums.VpnConnectionState.Disconnected));
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes from the process tracker singleton, which would otherwise keep this
			// control reachable after disposal.
			ProcessTracker.Instance.ProcessExitEv -= HandleProcessExit;

			if (timer != null)
			{
				timer.Tick -= Timer_Tick;
				timer.Dispose();
				timer = null;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Unused IView methods

		public void CommandStatusMessageEvent(object obj, StringEventArgs e) { }
		public void CommandExecutionCompletedEvent(object obj, EventArgs e) { }
		public void CommandExecutionStartedEvent(object obj, CommandStartedEventArgs e) { }
		public void CommandExecutionBusy(object obj, CommandResultEventArgs e) { }
		public void CommandExecutionError(object obj, CommandResultEventArgs e) { }
		public void CommandExecutionWarning(object obj, CommandResultEventArgs e) { }
		public void CommandExecutionOK(object obj, CommandResultEventArgs e) { }
		public void IPAddressVpnChanged(object obj, StringEventArgs e) { }
		public void ResetUIEvent(object obj, EventArgs e) { }
		#endregion
	}
}
