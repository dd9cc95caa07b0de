/*
 * Drives the wizard's main window through connect, disconnect and cancel, and checks what the
 * status lines, lights, labels and events report. Each test builds a Station of one type with
 * settings changed by a lambda and clicks a button. It then answers the dialogs the run opens, by
 * their titles, waits for the run to end, and reads the results on the UI thread through Get. A
 * loopback listener from Station.VpnServer serves as the VPN server; it is stopped at once when
 * the server must be unreachable. The supervisor test also starts the port forwarder as a separate
 * service process and kills it at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ManagedEnums;
using PrinoVan;
using Xunit;

namespace RAPIDWiz.Tests
{
    /// <summary>
    /// Connect, Disconnect, Cancel and the TeamViewer and port forwarder steps, clicked in the main
    /// window, run by the command manager with the stand-in command library.
    /// </summary>
    public class ConnectTests
    {
        [Theory]
        [InlineData(true, "OK")]
        [InlineData(false, "OK")]
        [InlineData(true, "Cancel")]
        public void ConnectOnAViewerAsksForTheCredentialsAndConnectsToTheVpnServer(bool listening, string answer)
        {
            // The listener's port goes into the settings; stopping it when listening is false
            // makes that same port refuse connections.
            TcpListener vpn = Station.VpnServer();
            int port = ((IPEndPoint)vpn.LocalEndpoint).Port;
            if (!listening)
            {
                vpn.Stop();
            }
            using (var station = new Station("Viewer", s => { s.OpenVPNServerPort = port; s.TapProblemFixOption = Options.Reinstall; }))
            {
                var states = new List<VpnConnectionState>();
                station.Presenter.VpnConnectionStateChangedEv += (sender, e) => states.Add(e.VpnConnectionState);
                // With no credentials set, Connect opens an authentication dialog whose OK stays
                // disabled until both name and password are filled.
                Ui.Click(station.Form, "Connect");

                Form dialog = Ui.WaitForForm("OpenVPN Authentication");
                Button ok = Ui.Controls<Button>(dialog).First(b => b.Text == "OK");
                Assert.False(dialog.Get(() => ok.Enabled));
                dialog.Do(() =>
                {
                    Ui.Field<TextBox>(dialog, "edtUserName").Text = "engineer";
                    Ui.Field<TextBox>(dialog, "edtPassword").Text = "secret";
                });
                Assert.True(dialog.Get(() => ok.Enabled));
                // Answering "Cancel" must stop the run before the VPN connects or the outbound
                // port is checked.
                Ui.Answer("OpenVPN Authentication", answer);
                station.WaitForRunEnd();

                string[] lines = station.StatusLines();
                // Each VPN log row keeps its text in the second column.
                string[] openVpnLog = station.Form.Get(() => Ui.Field<ListView>(station.Panel<BottomPanel>("bottomPanel"), "lstOpenVPNLog").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
                if (answer == "Cancel")
                {
                    Assert.DoesNotContain(openVpnLog, l => l.StartsWith("OpenVPN connecting"));
                    Assert.DoesNotContain("OpenVPN Start verification of open outbound VPN port " + port, lines);
                }
                else if (listening)
                {
                    Assert.Contains("OpenVPN Start verification of the server URL", lines);
                    Assert.Contains("OpenVPN Resolving extern URL localhost:", lines);
                    Assert.Contains("OpenVPN Finished connecting to the RAPID server with OpenVPN", lines);
                    Assert.Contains("Initialization Sequence Completed", openVpnLog);
                    // Connecting must come before Connected. The lower bound 0 also fails when
                    // Connecting never appeared, because IndexOf then gives -1.
                    Assert.InRange(states.IndexOf(VpnConnectionState.Connecting), 0, states.IndexOf(VpnConnectionState.Connected));
                    Assert.Equal("Connected", station.Text("lblVpnState"));
                    Assert.Equal("127.0.0.1", station.Text("lblIPAddress"));
                    Assert.All(new[] { "pnlResultLightNetwork", "pnlResultLightOpenVpn", "pnlResultLightUVncEngineerPC" }, l => Assert.Equal(Station.Green, station.Light(l)));
                    // The timer panel must read between 00:59:50 and 00:59:59.
                    Assert.Matches(@"^00:59:5\d$", station.Text("timerPanel"));
                }
                else
                {
                    // The server is unreachable: the VPN light is red, the state is disconnected,
                    // and the run stops before the helper program starts.
                    Assert.Equal(Station.Red, station.Light("pnlResultLightOpenVpn"));
                    Assert.Contains("OpenVPN FAILURE: The OpenVPN connection could not be established", lines);
                    Assert.Equal("Disconnected", station.Text("lblVpnState"));
                    Assert.Contains("OpenVPN Finished verification of open outbound VPN port " + port, lines);
                    Assert.DoesNotContain("TeamViewer Start TeamViewer", lines);
                }
            }
            vpn.Stop();
        }

        [Theory]
        [InlineData("Server")]
        [InlineData("Microscope")]
        public void ConnectOnAServerOrMicroscopeStartsAndTracksTeamViewer(string type)
        {
            // With VPN connect turned off, Connect runs only the helper steps, and a Result box
            // appears after the run.
            using (var station = new Station(type, s => s.OpenVPNConnectEnabled = false))
            {
                Ui.Click(station.Form, "Connect");
                station.WaitForRunEnd();
                Ui.Answer("Result", "OK");
                Process teamViewer = Station.TeamViewer();
                Assert.False(teamViewer.HasExited);
                Assert.True(ProcessTracker.Instance.IsBusyTracking());

                // The tracker must notice the killed helper: a status line with its exit code, and
                // the light turning red.
                teamViewer.Kill();
                Ui.WaitFor(() => station.StatusLines().Any(l => l.StartsWith("TeamViewer A monitored TeamViewer process has exited with exit code")));
                Ui.WaitFor(() => station.Light("pnlResultLightUVnc") == Station.Red);
                // A helper that has exited and is gone is not tracked.
                teamViewer.WaitForExit();
                // AddProcess refuses a process that has already exited and gone.
                Assert.False(ProcessTracker.Instance.AddProcess(teamViewer.Id, RpdCommandType.TEAMVIEWER_CONFIG_SERVER, RpdCommandResult.TEAMVIEWERERROR));
            }
        }

        [Theory]
        [InlineData(Options.Ask, "No", false)]
        [InlineData(Options.Ask, "Yes", true)]
        [InlineData(Options.Reinstall, null, true)]
        [InlineData(Options.Skip, null, false)]
        public void ATapAdapterProblemIsFixedAsTheSettingsSay(Options option, string answer, bool reinstalled)
        {
            // The credentials are set so no authentication dialog interrupts the run. Only Ask
            // shows the reinstall question; Yes or Reinstall lead to reinstalling the adapter and
            // generating the configuration again.
            using (var station = new Station("Viewer", s =>
            {
                s.TapProblemFixOption = option;
                s.UserName = "engineer";
                s.Password = "secret";
                s.OpenVPNServerPort = 1;
            }))
            {
                Ui.Click(station.Form, "Connect");
                if (answer != null)
                {
                    Ui.Answer("Reinstall OpenVPN network adapter?", answer);
                }
                station.WaitForRunEnd();
                // For every option, no question box is left open once the run ends.
                Assert.Null(Ui.FindForm("Reinstall OpenVPN network adapter?"));

                string[] lines = station.StatusLines();
                Assert.Contains("OpenVPN FAILURE: Validation of the OpenVPN network adapter was not successful", lines);
                Assert.Equal(reinstalled, lines.Contains("OpenVPN Start reinstallation of the OpenVPN network adapter"));
                Assert.Equal(reinstalled, lines.Contains("OpenVPN Start generation of the OpenVPN configuration"));
                // Connecting is tried whether or not the adapter was reinstalled.
                Assert.Contains("OpenVPN Start connecting to the RAPID server with OpenVPN", lines);
            }
        }

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, "secret")]
        public void DisconnectClosesTheVpnAndTeamViewerAndForgetsAPasswordNotStored(bool store, string password)
        {
            TcpListener vpn = Station.VpnServer();
            // ConnectedViewer has already connected the station to vpn when the body runs.
            using (Station station = Station.ConnectedViewer(vpn, s => s.StoreSessionPassword = store))
            {
                Process teamViewer = Station.TeamViewer();
                Assert.Equal("127.0.0.1", station.Text("lblIPAddress"));

                // The password is set just before Disconnect, so afterwards the setting shows the
                // rule: kept when StoreSessionPassword is true, emptied otherwise.
                station.Settings.Password = "secret";
                Ui.Click(station.Form, "Disconnect");
                station.WaitForRunEnd();

                Assert.Equal("Disconnected", station.Text("lblVpnState"));
                Assert.Equal("", station.Text("lblIPAddress"));
                Assert.False(station.Form.Get(() => station.Panel<TimerPanel>("timerPanel").Visible));
                Assert.True(teamViewer.HasExited);
                Assert.Equal(password, station.Settings.Password);
                // The wizard's connection waits in vpn's backlog. Accepting it and reading 0 bytes
                // shows the wizard closed its side.
                TcpClient wizardSide = vpn.AcceptTcpClient();
                Assert.Equal(0, wizardSide.GetStream().Read(new byte[1], 0, 1));
            }
            vpn.Stop();
        }

        [Fact]
        public void CancelReportsTheRestCanceledAndGivesTheButtonsBack()
        {
            using (var station = new Station("Viewer", s => s.OpenVPNConnectEnabled = false))
            {
                // Collects each command type reported as canceled once Cancel is pressed.
                var canceled = new List<RpdCommandType>();
                ((Model)Ui.Field<IModel>(station.Presenter, "model")).CommandManager.CommandCanceledEv += canceled.Add;
                // The handler removes itself before clicking Cancel, so only the first busy
                // command leads to a cancel.
                EventHandler<CommandResultEventArgs> cancelOnce = null;
                cancelOnce = (sender, e) =>
                {
                    station.Presenter.CommandBusyEv -= cancelOnce;
                    Ui.Click(station.Form, "Cancel", true);
                };
                station.Presenter.CommandBusyEv += cancelOnce;

                Ui.Click(station.Form, "Connect");
                station.WaitForRunEnd();

                // Three commands are reported canceled, and the IPC command appears twice.
                Assert.Equal(new[] { RpdCommandType.IPC_XP, RpdCommandType.TEAMVIEWER_CONFIG_VIEWER, RpdCommandType.IPC_XP }, canceled.ToArray());
                Assert.DoesNotContain(station.StatusLines(), l => l.StartsWith("Local network"));
                // After the cancel, Connect is enabled again and Cancel is disabled.
                Assert.True(station.Form.Get(() => station.Panel<Button>("btnConnect").Enabled && !station.Panel<Button>("btnCancel").Enabled));
            }
        }

        [Fact]
        public void ASupervisorsSequenceChecksTheRulesOfTheRunningPortForwarder()
        {
            // The port forwarder runs from a PortForwarder folder beside the test output. Its
            // program and the libraries copied with it go there, with a rules file forwarding
            // 15061 to 15062.
            string folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "PortForwarder"));
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "PortForwarder.exe", "System.Resources.Extensions.dll", "System.Memory.dll", "System.Buffers.dll", "System.Runtime.CompilerServices.Unsafe.dll", "System.Numerics.Vectors.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file), true);
            }
            File.WriteAllLines(Path.Combine(folder, "PortForwarder.exe.conf"), new[] { "15061 127.0.0.1 15062" });
            // A listener on 15062, so the destination of the rule can be reached.
            var destination = new TcpListener(IPAddress.Loopback, 15062);
            destination.Start();
            string lockFile = Path.Combine(folder, "service.lock");
            // Deleting the lock file first means the file read in finally holds the process id of
            // this run's service.
            File.Delete(lockFile);
            // The service ends with this process, also when a crashed run would leave it running.
            Process.Start("setpriv", "--pdeathsig KILL mono-service --no-daemon -l:\"" + lockFile + "\" \"" + Path.Combine(folder, "PortForwarder.exe") + "\"");
            try
            {
                // Waits until the service accepts on 15061, that is, until it has loaded its rule.
                Ui.WaitFor(() => { try { new TcpClient("127.0.0.1", 15061).Close(); return true; } catch (SocketException) { return false; } });
                using (var station = new Station("Supervisor", s => s.OpenVPNConnectEnabled = false))
                {
                    Ui.Click(station.Form, "Connect");
                    station.WaitForRunEnd();
                    Ui.Answer("Result", "OK");
                    string[] lines = station.StatusLines();
                    Assert.Contains("TeamViewer (Sup. PC) Start verification of inbound TeamViewer port 5938", lines);
                    Assert.Contains("TeamViewer (Micr. PC) Start configuration of the microscope PC", lines);
                    // Both the local port of the rule and its destination must be reported
                    // reachable.
                    Assert.Contains("Port Forwarder 127.0.0.1:15061 can be reached", lines);
                    Assert.Contains("Port Forwarder SUCCESS: All inbound redirection ports can be reached", lines);
                    Assert.Contains("Port Forwarder 127.0.0.1:15062 can be reached", lines);
                    Assert.Contains("Port Forwarder SUCCESS: All outbound redirection ports can be reached", lines);
                }
            }
            finally
            {
                // The lock file holds the service's process id, and killing that process ends the
                // service.
                Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim())).Kill();
                destination.Stop();
            }
        }
    }
}
