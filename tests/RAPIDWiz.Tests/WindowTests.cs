/*
 * Drives the wizard's main window in xUnit tests. Each test builds a Station around a window, acts
 * on it through clicks, dialog answers or direct calls, and checks what the window shows or does.
 * Window state is read through Form.Get and changed through Form.Do rather than touched directly.
 * Tests that need a VPN endpoint start a listener with Station.VpnServer before the station and
 * stop it only after the station is disposed, so the listener outlives the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using ManagedEnums;
using PrinoVan;
using Xunit;

namespace RAPIDWiz.Tests
{
    /// <summary>
    /// The main window's own behaviours: countdown, result dialog, wait form, tray, logs toggle
    /// and closing.
    /// </summary>
    public class WindowTests
    {
        /// <summary>
        /// There are three cases: a disabled timeout hides the timer panel, a zero-minute timeout
        /// disconnects and stops TeamViewer, and a one-minute timeout shows a countdown that
        /// changes colour and is reset by clicking it.
        /// </summary>
        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 60)]
        [InlineData(true, 0)]
        public void TheCountdownFollowsTheVpnConnection(bool timeoutEnabled, int minutes)
        {
            TcpListener vpn = Station.VpnServer();
            using (Station station = Station.ConnectedViewer(vpn, s =>
            {
                s.VpnConnectionTimeoutEnabled = timeoutEnabled;
                s.VpnConnectionTimeout = minutes;
            }))
            {
                var timerPanel = station.Panel<TimerPanel>("timerPanel");
                if (!timeoutEnabled)
                {
                    Assert.False(station.Form.Get(() => timerPanel.Visible));
                }
                else if (minutes == 0)
                {
                    // A zero timeout ends the connection at once. The pause gives the status log
                    // time to settle, so Assert.Single can check that the stop line was written
                    // exactly once and not repeated.
                    Ui.WaitFor(() => station.Text("lblVpnState") == "Disconnected");
                    station.WaitForRunEnd();
                    System.Threading.Thread.Sleep(1500);
                    Assert.Single(station.StatusLines(), l => l == "TeamViewer Stopping TeamViewer");
                    Assert.False(station.Form.Get(() => timerPanel.Visible));
                }
                else
                {
                    Assert.True(station.Form.Get(() => timerPanel.Visible));
                    // Reaching 00:00:58 within the one-minute limit shows that the countdown is
                    // ticking down.
                    Ui.WaitFor(() => station.Text("timerPanel") == "00:00:58");
                    // While the countdown runs, the panel must take this ARGB colour.
                    Ui.WaitFor(() => station.Form.Get(() => timerPanel.BackColor) == Color.FromArgb(255, 229, 126, 0));
                    station.Form.Do(() => timerPanel.PerformClick());
                    // Clicking resets the countdown. The pattern accepts 00:00:59 because a tick
                    // may land between the click and the read.
                    Assert.Matches("^00:(00:59|01:00)$", station.Text("timerPanel"));

                    // Ends the flashing before the window closes.
                    Ui.Click(station.Form, "Disconnect");
                    station.WaitForRunEnd();
                    System.Threading.Thread.Sleep(1000);
                }
            }
            // Stopping the listener only after disposal leaves the window's disconnect on close
            // with a live peer.
            vpn.Stop();
        }

        /// <summary>
        /// Server and Microscope stations show the Result dialog after an error-free connect. A
        /// Viewer station shows none, and so does the case where withError turns on
        /// OpenVPNConnectEnabled.
        /// </summary>
        [Theory]
        [InlineData("Server", false, true)]
        [InlineData("Microscope", false, true)]
        [InlineData("Server", true, false)]
        [InlineData("Viewer", false, false)]
        public void AConnectWithoutErrorOnAStationReachedByTeamViewerShowsTheResult(string type, bool withError, bool result)
        {
            using (var station = new Station(type, s =>
            {
                s.OpenVPNConnectEnabled = withError;
                s.TapProblemFixOption = Options.Reinstall;
                s.UserName = "engineer";
                s.Password = "secret";
                s.OpenVPNServerPort = 1;
            }))
            {
                Ui.Click(station.Form, "Connect");
                station.WaitForRunEnd();
                if (result)
                {
                    Form dialog = Ui.WaitForForm("Result");
                    Assert.Contains("A TeamViewer connection to this computer can now be established.", dialog.Get(() => Ui.Controls<TextBox>(dialog)[0].Text));
                    Ui.Answer("Result", "OK");
                }
                else
                {
                    // The pause gives a dialog time to appear before the test asserts that none
                    // did.
                    System.Threading.Thread.Sleep(1000);
                    Assert.Null(Ui.FindForm("Result"));
                }
            }
        }

        [Fact]
        public void TheWaitFormIsShownOverTheWindowWhileARunThatAsksForItRuns()
        {
            using (var station = new Station("Viewer"))
            {
                // The command runs with the flag that asks for the wait form. It then stops at the
                // authentication prompt, which keeps the wait form up long enough to measure.
                station.Presenter.ExecuteCommands(new List<RpdCommandType> { RpdCommandType.RUN_OPENVPN_BAT }, true);
                Ui.WaitForForm("OpenVPN Authentication");
                Form waitForm = Ui.WaitForForm("WaitForm");
                Point centre = waitForm.Get(() => new Point(waitForm.Left + waitForm.Width / 2, waitForm.Top + waitForm.Height / 2));
                Point windowCentre = station.Form.Get(() => new Point(station.Form.Left + station.Form.Width / 2, station.Form.Top + station.Form.Height / 2));
                // The two centres must match within 20 px across and 40 px down. For example, a
                // 400x300 window at (100,100) has its centre at (300,250).
                Assert.InRange(centre.X - windowCentre.X, -20, 20);
                Assert.InRange(centre.Y - windowCentre.Y, -40, 40);

                // Cancelling the prompt lets the run end, after which the wait form must close.
                Ui.Answer("OpenVPN Authentication", "Cancel");
                station.WaitForRunEnd();
                Ui.WaitFor(() => Ui.FindForm("WaitForm") == null);
            }
        }

        [Fact]
        public void MinimizedTheWindowWaitsInTheTrayUntilTheTrayIconOrAShowMessageBringsItBack()
        {
            using (var station = new Station("Viewer", minimized: true))
            {
                Ui.WaitFor(() => !station.Form.Visible);
                NotifyIcon trayIcon = Ui.Field<NotifyIcon>(station.Form, "notifyIcon");
                Assert.True(trayIcon.Visible);
                // Calls the icon's click handler directly, and that alone must make the window
                // visible again.
                station.Form.Do(() => Ui.Call(trayIcon, "OnClick", EventArgs.Empty));
                Assert.True(station.Form.Visible);

                station.Form.Do(() => station.Form.Hide());
                // Delivers WM_SHOW_APPLICATION straight to WndProc. The hidden window must come
                // back visible and in the Normal state.
                station.Form.Do(() => Ui.Call(station.Form, "WndProc", Message.Create(station.Form.Handle, Native.WM_SHOW_APPLICATION, IntPtr.Zero, IntPtr.Zero)));
                Assert.True(station.Form.Visible);
                Assert.Equal(FormWindowState.Normal, station.Form.Get(() => station.Form.WindowState));
            }
        }

        [Fact]
        public void TheLogsToggleHidesAndShowsTheLogsAndResizesTheWindow()
        {
            using (var station = new Station("Viewer"))
            {
                var logs = station.Panel<BottomPanel>("bottomPanel");
                int height = station.Form.Get(() => station.Form.Height);
                Ui.Click(station.Form, "Hide logs");
                Assert.False(station.Form.Get(() => logs.Visible));
                // Hiding the logs shrinks the window by exactly the panel's height, so a 600 px
                // window with a 200 px panel becomes 400 px. Showing them must restore the
                // original height.
                Assert.Equal(height - logs.Height, station.Form.Get(() => station.Form.Height));
                Ui.Click(station.Form, "Show logs");
                Assert.True(station.Form.Get(() => logs.Visible));
                Assert.Equal(height, station.Form.Get(() => station.Form.Height));
            }
        }

        [Fact]
        public void ClosingTheWindowDisconnectsWhatTheWizardOpened()
        {
            TcpListener vpn = Station.VpnServer();
            Process teamViewer;
            using (Station station = Station.ConnectedViewer(vpn))
            {
                // The TeamViewer process is looked up while the station is still alive, so it can
                // still be watched after the window closes.
                teamViewer = Station.TeamViewer();
                Assert.False(teamViewer.HasExited);
            }
            // Closing the window must end TeamViewer within five seconds.
            Assert.True(teamViewer.WaitForExit(5000));
            // The first connection accepted from the listener must already be closed, because Read
            // returning 0 means the peer ended the stream.
            Assert.Equal(0, vpn.AcceptTcpClient().GetStream().Read(new byte[1], 0, 1));
            vpn.Stop();
        }
    }
}
