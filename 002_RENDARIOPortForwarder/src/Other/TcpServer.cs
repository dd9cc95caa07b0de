using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RENDARIO.PortForwarder.Other {
    /// <summary>
    /// Accepts connections on one address and port on a background thread and hands each accepted
    /// client to the callback.
    /// </summary>
    internal class TcpServer {
        private bool m_StopRequested;
        private readonly ManualResetEvent m_WaitForStopped = new ManualResetEvent(false);
        private TcpListener m_Listener;
        private readonly Action<TcpClient> m_ClientConnected;
        private readonly IPAddress m_IpAddress;
        private readonly int m_Port;

        internal TcpServer(Action<TcpClient> clientConnected, IPAddress ip, int port) {
            this.m_ClientConnected = clientConnected;
            this.m_IpAddress = ip;
            this.m_Port = port;
        }

        internal void Start() {
            // Background thread so a listener still running does not keep the process alive.
            Thread listenThread = new Thread(this.Listen) {
                IsBackground = true, Name = "Listening on " + this.m_Port
            };
            listenThread.Start();
        }

        /// <summary>
        /// Blocks until the listen loop exits. Needs Start to have created the listener first:
        /// m_Listener is assigned on the listen thread, so calling Stop right after Start can find
        /// it null.
        /// </summary>
        internal void Stop() {
            this.m_StopRequested = true;
            // Stopping the listener makes the blocked AcceptTcpClient throw, which is how the loop
            // notices the stop flag.
            this.m_Listener.Stop();
            this.m_WaitForStopped.WaitOne();
        }

        private void Listen() {
            this.m_WaitForStopped.Reset();
            DateTime lastExceptionTime = DateTime.MinValue;
            string lastExceptionMessage = "";
            Logger.Log("Start listening");
            // The outer loop recreates the listener after any failure, e.g. the port already in
            // use, retrying every 500 ms until stopped.
            while (!this.m_StopRequested) {
                try {
                    this.m_Listener = new TcpListener(this.m_IpAddress, this.m_Port);
                    this.m_Listener.Start();
                    while (!this.m_StopRequested) {
                        TcpClient client = this.m_Listener.AcceptTcpClient();
                        client.NoDelay = true;
                        // The callback runs on this thread, so the next accept waits until it
                        // returns; an exception from it restarts the listener.
                        this.m_ClientConnected(client);
                    }
                } catch (Exception exp) {
                    if (!this.m_StopRequested) {
                        // Sometimes the application throws the same exception very fast and in very high volumes, filling the shared drive with log messages.
                        // Prevent this by lowering the frequency of these logged messages.
                        DateTime now = DateTime.Now;
                        // Logs unless the same message was logged less than 60 seconds ago; e.g. a
                        // repeated bind error at 500 ms intervals is logged once per minute, not
                        // 120 times.
                        if (!(((now - lastExceptionTime).TotalSeconds < 60) && (lastExceptionMessage == exp.Message))) {
                            Logger.LogException("Error", exp);
                            lastExceptionTime = now;
                            lastExceptionMessage = exp.Message;
                        }
                        // End of throttled logging code
                        Thread.Sleep(500);
                    }
                }
                finally {
                    this.m_Listener?.Stop();
                }
            }
            // Released only after the finally stopped the last listener, so Stop returns with the
            // port freed.
            this.m_WaitForStopped.Set();
        }
    }
}
