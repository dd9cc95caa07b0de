/*
 * Forwards one listening port to one destination host and port. The constructor starts a TcpServer
 * whose accept loop calls ClientConnected. That method opens the outgoing connection, records a
 * Connection and starts two background threads that copy bytes in each direction. When either copy
 * ends, Connection.Close closes both sockets and calls ConnectionClosed, so the list and the
 * published count shrink again. Each list change reports the new count to the PortForwarder while
 * the list lock is still held.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RENDARIO.PortForwarder.Other;

namespace RENDARIO.PortForwarder.Core {
    internal class Redirection {
        private readonly PortForwarder m_PortForwarder;
        private readonly TcpServer m_Server;
        private readonly string m_LogString;
        /// <summary>
        /// Live connections. They are guarded by locking the list itself, which ClientConnected,
        /// ConnectionClosed and CloseAllConnections all do.
        /// </summary>
        private readonly List<Connection> m_Connections = new List<Connection>();

        internal int LocalPort { get; }
        internal string Destination { get; }
        internal int DestinationPort { get; }

        internal Redirection(int localPort, string destination, int destinationPort, PortForwarder portForwarder) {
            this.LocalPort = localPort;
            this.Destination = destination;
            this.DestinationPort = destinationPort;
            this.m_PortForwarder = portForwarder;
            StringBuilder sb = new StringBuilder();
            sb.Append("Redirection ");
            sb.Append(this.LocalPort);
            sb.Append(" to ");
            sb.Append(this.Destination);
            sb.Append(":");
            sb.Append(this.DestinationPort);
            this.m_LogString = sb.ToString();
            Logger.Log("Created " + this.m_LogString);
            this.m_Server = new TcpServer(ClientConnected, IPAddress.Any, localPort);
            this.m_Server.Start();
        }

        /// <summary>
        /// Closes a copy of the list outside the lock. Each Close calls back into ConnectionClosed,
        /// which removes from the list, so iterating the original would change it mid-enumeration.
        /// </summary>
        internal void CloseAllConnections() {
            List<Connection> connectionsClone = new List<Connection>();
            lock (this.m_Connections) {
                Logger.Log("Closing all connections for " + this.m_LogString);
                connectionsClone.AddRange(this.m_Connections);
            }
            connectionsClone.ForEach(c => c.Close());
        }

        /// <summary>
        /// Only the listener stops; accepted connections keep forwarding until their sockets close.
        /// </summary>
        internal void Stop() {
            Logger.Log("Stop listening: " + this.m_LogString);
            this.m_Server.Stop();
        }

        /// <summary>
        /// Runs on the listener thread. A failed Connect closes both clients and throws back into
        /// TcpServer, which restarts the listener.
        /// </summary>
        private void ClientConnected(TcpClient incoming) {
            // The connect is synchronous on the listener thread, so no further client is accepted
            // until it returns.
            TcpClient outgoing = new TcpClient();
            try {
                outgoing.Connect(this.Destination, this.DestinationPort);
            } catch (Exception) {
                incoming.Close();
                outgoing.Close();
                throw;
            }
            outgoing.NoDelay = true;
            Logger.Log($"Client connected: {incoming.Client.RemoteEndPoint}");
            Connection conn = new Connection(incoming, outgoing, this);
            // Adding and publishing under one lock keeps published counts in the order the list
            // changed; e.g. two quick connects report 1 and then 2.
            lock (this.m_Connections) {
                this.m_Connections.Add(conn);
                this.m_PortForwarder.UpdateNrConnections(this.LocalPort, this.m_Connections.Count);
            }

            // One thread per direction. Both share conn, so whichever ends first closes the pair,
            // and the other's blocked Read then fails or returns 0 and ends too.
            Thread t = new Thread(() => Forward(incoming, outgoing, conn)) {
                IsBackground = true,
                Name = $"Forward incoming {this.LocalPort} to {this.Destination}:{this.DestinationPort}, client: {incoming.Client.RemoteEndPoint}"
            };
            t.Start();

            t = new Thread(() => Forward(outgoing, incoming, conn)) {
                IsBackground = true,
                Name = $"Forward reply from {this.Destination}:{this.DestinationPort} to {this.LocalPort}, client: {incoming.Client.RemoteEndPoint}"
            };
            t.Start();
        }

        /// <summary>
        /// Copies up to 64 KiB per Read and writes exactly the bytes read. A Read of 0 means the
        /// sender closed its side and ends the loop. Any exception also ends it, and finally closes
        /// the Connection, which ignores repeat calls through its closed flag.
        /// </summary>
        private void Forward(TcpClient from, TcpClient to, Connection c) {
            Logger.Log("Start");
            try {
                NetworkStream inStream = from.GetStream();
                NetworkStream outStream = to.GetStream();
                byte[] inBuffer = new byte[65536];
                int read;
                do {
                    read = inStream.Read(inBuffer, 0, 65536);
                    if (read > 0) {
                        outStream.Write(inBuffer, 0, read);
                    }
                } while (read > 0);
            } catch (Exception) {
                // Don't care
            } finally {
                c.Close();
            }
        }

        /// <summary>
        /// Reached from Connection.Close once per Connection. The count sent is the list size after
        /// the removal.
        /// </summary>
        internal void ConnectionClosed(Connection con) {
            lock(this.m_Connections) {
                this.m_Connections.Remove(con);
                this.m_PortForwarder.UpdateNrConnections(this.LocalPort, this.m_Connections.Count);
            }
        }

        public override string ToString() {
            return this.m_LogString;
        }
    }
}
