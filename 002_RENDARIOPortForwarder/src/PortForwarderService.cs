using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using RENDARIO.PortForwarder.Other;

namespace RENDARIO.PortForwarder {
    /// <summary>
    /// The service: runs the forwarder and serves control windows on a loopback port. Every message
    /// the forwarder publishes goes to every connected window.
    /// </summary>
    internal class PortForwarderService : ServiceBase {
        /// <summary>
        /// Exact name the wizard and the installer look for.
        /// </summary>
        internal const string Name = "Brimerel Scientific Port Forwarder";
        /// <summary>
        /// Loopback port of the control channel, shared with the control window.
        /// </summary>
        internal const int ControlPort = 14900;

        private readonly List<TcpClient> m_Windows = new List<TcpClient>();
        private Core.PortForwarder m_PortForwarder;
        private TcpServer m_ControlServer;

        internal PortForwarderService() {
            this.ServiceName = Name;
        }

        protected override void OnStart(string[] args) {
            this.StartForwarding();
        }

        protected override void OnStop() {
            this.StopForwarding();
        }

        internal void StartForwarding() {
            Logger.Log("Service starting");
            this.m_PortForwarder = new Core.PortForwarder(this.Publish);
            this.m_ControlServer = new TcpServer(this.WindowConnected, IPAddress.Loopback, ControlPort);
            this.m_ControlServer.Start();
        }

        internal void StopForwarding() {
            Logger.Log("Service stopping");
            this.m_ControlServer.Stop();
            lock (this.m_Windows) {
                foreach (TcpClient window in this.m_Windows) {
                    try {
                        new MessageShutdown().Send(new BinaryWriter(window.GetStream()));
                    } catch (Exception) {
                        // Window already gone
                    }
                    window.Close();
                }
                this.m_Windows.Clear();
            }
            this.m_PortForwarder.Stop();
            Logger.Log("Service stopped");
        }

        /// <summary>
        /// Called by the forwarder while it holds its rule lock, so the writes to a window never
        /// interleave with the snapshot SendInitial writes.
        /// </summary>
        private void Publish(Message message) {
            lock (this.m_Windows) {
                foreach (TcpClient window in this.m_Windows.ToArray()) {
                    try {
                        message.Send(new BinaryWriter(window.GetStream()));
                    } catch (Exception) {
                        this.m_Windows.Remove(window);
                        window.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the listen thread. The window is listed before the snapshot is sent, so no
        /// change is lost in between; a change published just before the snapshot reaches the
        /// window twice, which it takes as the same state.
        /// </summary>
        private void WindowConnected(TcpClient window) {
            Logger.Log($"Window connected: {window.Client.RemoteEndPoint}");
            lock (this.m_Windows) {
                this.m_Windows.Add(window);
            }
            this.m_PortForwarder.SendInitial(window);
            new Thread(() => this.ReadWindow(window)) {
                IsBackground = true, Name = "Control window " + window.Client.RemoteEndPoint
            }.Start();
        }

        private void ReadWindow(TcpClient window) {
            try {
                BinaryReader br = new BinaryReader(window.GetStream());
                Message message;
                // An unknown message leaves the stream unreadable, so it ends the connection.
                while ((message = Message.Receive(br)) != null) {
                    Logger.Log("Received " + message);
                    message.Handle(this.m_PortForwarder);
                }
            } catch (Exception) {
                // Window closed the connection
            }
            lock (this.m_Windows) {
                this.m_Windows.Remove(window);
            }
            window.Close();
            Logger.Log("Window disconnected");
        }
    }
}
