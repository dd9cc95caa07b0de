/*
 * Pairs the accepted client socket with the socket opened to the destination, and tears both down
 * once, whichever forwarding thread in Redirection ends first. Close locks on the instance and
 * checks the closed flag, so later calls do nothing. After closing both clients it tells the
 * owning Redirection, which removes it from its list and reports the new count.
 */
using System;
using System.Net.Sockets;

namespace RENDARIO.PortForwarder.Core {
    internal class Connection {
        private readonly Redirection m_Redirection;
        private bool m_Closed;
        private readonly string m_LogString;
        internal TcpClient Incoming { get; }

        internal TcpClient Outgoing { get; }

        internal Connection(TcpClient incoming, TcpClient outgoing, Redirection redirection) {
            this.Incoming = incoming;
            this.Outgoing = outgoing;
            this.m_Redirection = redirection;
            this.m_LogString = $"Connection from {incoming.Client.RemoteEndPoint}";
        }

        internal void Close() {
            lock (this) {
                if (!this.m_Closed) {
                    Logger.Log(this.m_LogString + " closed");
                    this.m_Closed = true;
                    // Don't close-with-timeout, else you can run into a limit where no new connections can be made until the timeouts expire
                    Close(this.Incoming);
                    Close(this.Outgoing);
                    this.m_Redirection.ConnectionClosed(this);
                }
            }
        }

        /// <summary>
        /// Stream and client are closed in separate try blocks, so an error on the first still lets
        /// the second run; every error is discarded.
        /// </summary>
        private static void Close(TcpClient client) {
            try {
                client.GetStream().Close();
            } catch (Exception) {
                // Ignore
            }
            try {
                client.Close();
            } catch (Exception) {
                // Ignore
            }
        }
    }
}
