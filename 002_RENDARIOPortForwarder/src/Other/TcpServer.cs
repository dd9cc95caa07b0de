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
        private bool m_MStopRequested;
        private readonly ManualResetEvent m_MWaitForStopped = new ManualResetEvent(false);
        private TcpListener m_MListener;
        private readonly Action<TcpClient> m_MClientConnected;
        private readonly IPAddress m_MIpAddress;
        private readonly int m_MPort;

        internal TcpServer(Action<TcpClient> clientConnected, IPAddress ip, int port) {
            this.m_MClientConnected = clientConnected;
            this.m_MIpAddress = ip;
            this.m_MPort = port;
        }

        internal void Start() {
            // Background thread so a listener still running does not keep the process alive.
            Thread listenThread = new Thread(this.Listen) {
                IsBackground = true, Name = "Listening on " + this.m_MPort
            };
            listenThread.Start();
        }

        /// <summary>
        /// Blocks until the listen loop exits. Needs Start to have created the listener first:
        /// m_MListener is assigned on the listen thread, so calling Stop right after Start can find
        /// it null.
        /// </summary>
        internal void Stop() {
            this.m_MStopRequested = true;
            // Stopping the listener makes the blocked AcceptTcpClient throw, which is how the loop
            // notices the stop flag.
            this.m_MListener.Stop();
            this.m_MWaitForStopped.WaitOne();
        }

        private void Listen() {
            this.m_MWaitForStopped.Reset();
            DateTime lastExceptionTime = DateTime.MinValue;
            string lastExceptionMessage = "";
            Logger.Log("Start listening");
            // The outer loop recreates the listener after any failure, e.g. the port already in
            // use, retrying every 500 ms until stopped.
            while (!this.m_MStopRequested) {
                try {
                    this.m_MListener = new TcpListener(this.m_MIpAddress, this.m_MPort);
                    this.m_MListener.Start();
                    while (!this.m_MStopRequested) {
                        TcpClient client = this.m_MListener.AcceptTcpClient();
                        client.NoDelay = true;
                        // The callback runs on this thread, so the next accept waits until it
                        // returns; an exception from it restarts the listener.
                        this.m_MClientConnected(client);
                    }
                } catch (Exception exp) {
                    if (!this.m_MStopRequested) {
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
                    this.m_MListener?.Stop();
                }
            }
            // Released only after the finally stopped the last listener, so Stop returns with the
            // port freed.
            this.m_MWaitForStopped.Set();
        }
    }
}
