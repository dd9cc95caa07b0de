// Stand-in for the native RAPID command library, which on Windows sets up OpenVPN, the TAP adapter,
// TeamViewer, the shares and the port forwarder. It is built into the wizard and gives each command
// type a result from the settings and this machine: the OpenVPN connect opens a TCP connection to
// the selected server and OpenVPN port, TeamViewer is the stand-in program beside the wizard, the
// port forwarder checks try the rules of the Port Forwarder's rule file, and the other steps only
// say what the real command does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ManagedEnums;

namespace PrinoVan
{
    internal class RpdCommand : IRpdCommandCSharp
    {
        private static TcpClient vpnConnection;
        private static Process teamViewer;

        private readonly Settings settings;

        public RpdCommand(RpdCommandType type, Settings settings)
        {
            Type = type;
            this.settings = settings;
        }

        public RpdCommandType Type { get; }

        public event Action<RpdCommandType, MessageType, string> CommandExecutionMessageEv;
        public event Action<RpdCommandType, RpdCommandResult> CommandExecutedEv;
        public event Action<RpdCommandType> CommandStartedEv;
        public event Action<RpdCommandType, int> CommandNewProcessToTrackEv;
        public event Action<RpdCommandType, NetworkSettings> NetworkSettingAvailableEv;

        public void Execute()
        {
            CommandStartedEv?.Invoke(Type);
            RpdCommandResult result = Run();
            CommandExecutedEv?.Invoke(Type, result);
        }

        private void Message(MessageType messageType, string message)
        {
            CommandExecutionMessageEv?.Invoke(Type, messageType, message);
        }

        private RpdCommandResult Run()
        {
            switch (Type)
            {
                case RpdCommandType.RUN_OPENVPN_BAT:
                    // The batch file starts the OpenVPN connect, which is reported as its own step.
                    CommandStartedEv?.Invoke(RpdCommandType.OPENVPN32_CONNECT);
                    return Connect();
                case RpdCommandType.OPENVPN32_CONNECT:
                    return Connect();
                case RpdCommandType.CHECK_OPENVPN:
                    return CheckConnection();
                case RpdCommandType.DISC_OPENVPN_BAT:
                case RpdCommandType.DISC_OPENVPN_EXE:
                case RpdCommandType.OPENVPN32_DISCONNECT:
                case RpdCommandType.DISC_FINISH:
                    Disconnect();
                    return RpdCommandResult.Ok;
                case RpdCommandType.GEN_TAP32:
                    return FindTapAdapter();
                case RpdCommandType.IPC_XP:
                    ListInterfaces();
                    return RpdCommandResult.Ok;
                case RpdCommandType.TEAMVIEWER_CONFIG_VIEWER:
                case RpdCommandType.TEAMVIEWER_CONFIG_SERVER:
                    return StartTeamViewer();
                case RpdCommandType.DISC_VNCVIEWER_EXE:
                case RpdCommandType.DISC_VNCSERVER_EXE:
                    StopTeamViewer();
                    return RpdCommandResult.Ok;
                case RpdCommandType.CHECK_PORT_FORWARDER:
                    return CheckRedirections(true);
                case RpdCommandType.CONFIG_PORT_FORWARDER:
                    return CheckRedirections(false);
                default:
                    Message(MessageType.Information, "Stand-in: on Windows this step " + Describe(Type));
                    return RpdCommandResult.Ok;
            }
        }

        private static string Describe(RpdCommandType type)
        {
            switch (type)
            {
                case RpdCommandType.DISC_OPENVPN_TAPMEM: return "restarts the OpenVPN network adapter";
                case RpdCommandType.IPC_VISTA7: return "puts the network adapters in the order OpenVPN needs";
                case RpdCommandType.GEN_OPENVPN_BAT: return "writes the OpenVPN configuration and batch file";
                case RpdCommandType.RAPIDSHAREINST: return "shares the RAPID folders";
                case RpdCommandType.MICROSCOPE_CONFIG_TCP: return "configures the microscope PC's network";
                case RpdCommandType.PFWDRINST: return "checks that the Port Forwarder service is installed";
                case RpdCommandType.Tap32Inst: return "reinstalls the OpenVPN network adapter";
                default: return "has nothing to do";
            }
        }

        private RpdCommandResult Connect()
        {
            Disconnect();
            string server = settings.RAPIDServerSettings.SelectedServerURL;
            Message(MessageType.OPENVPN, "OpenVPN connecting to " + server + ":" + settings.OpenVPNServerPort);
            if (settings.UserName.Length == 0 || settings.Password.Length == 0)
            {
                Message(MessageType.OPENVPN, "AUTH: No user name or password given, exiting");
                return RpdCommandResult.OPENVPNERROR;
            }
            var client = new TcpClient();
            try
            {
                client.Connect(server, settings.OpenVPNServerPort);
            }
            catch (SocketException e)
            {
                client.Close();
                Message(MessageType.OPENVPN, "TCP: connect to " + server + ":" + settings.OpenVPNServerPort + " failed: " + e.Message);
                return RpdCommandResult.OPENVPNERROR;
            }
            vpnConnection = client;
            Message(MessageType.OPENVPN, "TCP connection established with " + client.Client.RemoteEndPoint);
            Message(MessageType.OPENVPN, "Initialization Sequence Completed");
            return RpdCommandResult.Ok;
        }

        /// <summary>
        /// The connection's local address stands for the adapter's VPN address; a connection the
        /// server has closed counts as down.
        /// </summary>
        private RpdCommandResult CheckConnection()
        {
            var networkSettings = new NetworkSettings();
            bool up = vpnConnection != null && !(vpnConnection.Client.Poll(0, SelectMode.SelectRead) && vpnConnection.Available == 0);
            if (up)
            {
                string address = ((IPEndPoint)vpnConnection.Client.LocalEndPoint).Address.ToString();
                networkSettings.IpEntries.Add(new NetworkSettings.IpEntry { ipAddress = address });
                Message(MessageType.Information, "The OpenVPN adapter has IP address " + address);
            }
            else
            {
                Message(MessageType.Information, "The OpenVPN connection is down");
            }
            NetworkSettingAvailableEv?.Invoke(Type, networkSettings);
            return up ? RpdCommandResult.Ok : RpdCommandResult.OPENVPNERROR;
        }

        private void Disconnect()
        {
            if (vpnConnection != null)
            {
                vpnConnection.Close();
                vpnConnection = null;
                Message(MessageType.OPENVPN, "SIGTERM received, OpenVPN connection closed");
            }
        }

        private RpdCommandResult FindTapAdapter()
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.Name.StartsWith("tap") || n.Name.StartsWith("tun"));
            if (adapter == null)
            {
                Message(MessageType.Information, "No OpenVPN network adapter (tap/tun interface) found");
                return RpdCommandResult.OPENVPNERROR;
            }
            Message(MessageType.Information, "OpenVPN network adapter found: " + adapter.Name);
            return RpdCommandResult.Ok;
        }

        private void ListInterfaces()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                IEnumerable<string> addresses = adapter.GetIPProperties().UnicastAddresses.Select(a => a.Address.ToString());
                Message(MessageType.Information, adapter.Name + " (" + adapter.OperationalStatus + "): " + string.Join(", ", addresses));
            }
        }

        private RpdCommandResult StartTeamViewer()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TeamViewer");
            if (!File.Exists(path))
            {
                return RpdCommandResult.TeamViewerNotInstalled;
            }
            if (teamViewer == null || teamViewer.HasExited)
            {
                teamViewer = Process.Start(new ProcessStartInfo(path) { UseShellExecute = false });
                Message(MessageType.Information, "TeamViewer started, process " + teamViewer.Id);
            }
            CommandNewProcessToTrackEv?.Invoke(Type, teamViewer.Id);
            return RpdCommandResult.Ok;
        }

        private void StopTeamViewer()
        {
            if (teamViewer != null && !teamViewer.HasExited)
            {
                teamViewer.Kill();
                teamViewer.WaitForExit();
                Message(MessageType.Information, "TeamViewer ended, process " + teamViewer.Id);
            }
            teamViewer = null;
        }

        /// <summary>
        /// Tries every rule of the Port Forwarder's rule file: the local port when inbound, the
        /// destination otherwise. No rules gives Canceled, an unreachable one Warning.
        /// </summary>
        private RpdCommandResult CheckRedirections(bool inbound)
        {
            string rulesFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "PortForwarder", "PortForwarder.exe.conf");
            var rules = new List<string[]>();
            if (File.Exists(rulesFile))
            {
                foreach (string line in File.ReadAllLines(rulesFile))
                {
                    string[] items = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length == 3 && items[0].All(char.IsDigit) && items[2].All(char.IsDigit))
                    {
                        rules.Add(items);
                    }
                }
            }
            if (rules.Count == 0)
            {
                return RpdCommandResult.Canceled;
            }

            RpdCommandResult result = RpdCommandResult.Ok;
            foreach (string[] rule in rules)
            {
                string host = inbound ? "127.0.0.1" : rule[1];
                string port = inbound ? rule[0] : rule[2];
                bool reachable = CanConnect(host, int.Parse(port));
                Message(MessageType.Information, host + ":" + port + (reachable ? " can be reached" : " can NOT be reached"));
                if (!reachable)
                {
                    result = RpdCommandResult.Warning;
                }
            }
            return result;
        }

        private static bool CanConnect(string host, int port)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    return client.ConnectAsync(host, port).Wait(3000);
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }
    }
}
