/*
 * Keeps the set of port redirections keyed by local port, stores them in a text file next to the
 * executing assembly, and announces additions, removals and count changes through the publish
 * callback. The constructor loads the file, which re-creates each Redirection and so starts its
 * listener, without writing the file back. Every method that reads or changes the dictionary locks
 * it, so Redirection threads reporting counts and message handlers changing the set run one at a
 * time. SendInitial replays the current state to one newly connected client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using RENDARIO.PortForwarder.Other;

namespace RENDARIO.PortForwarder.Core {
    internal class PortForwarder {
        private readonly Action<Message> m_Publish;
        /// <summary>
        /// The file name is the assembly path with ".conf" appended, e.g. pf.exe becomes
        /// pf.exe.conf.
        /// </summary>
        private readonly string m_RedirectionFileName = Assembly.GetExecutingAssembly().Location + ".conf";
        /// <summary>
        /// Pairs a running Redirection with the last connection count it reported, so SendInitial
        /// can send counts without asking the Redirection.
        /// </summary>
        private class RedirectionAdmin {
            internal Redirection Redirection { get; }
            internal int NrConnections { get; set; }
            internal RedirectionAdmin(Redirection r) {
                this.Redirection = r;
                this.NrConnections = 0;
            }
        }

        private readonly Dictionary<int, RedirectionAdmin> m_Redirections = new Dictionary<int, RedirectionAdmin>();

        internal PortForwarder(Action<Message> publish) {
            this.m_Publish = publish;
            this.LoadRedirections();
        }

        private void LoadRedirections() {
            Logger.Log("Loading redirections");
            try {
                // OpenOrCreate creates a missing file empty instead of failing, so a first run
                // loads nothing.
                using (FileStream fs = new FileStream(this.m_RedirectionFileName, FileMode.OpenOrCreate, FileAccess.Read)) {
                    if (fs.CanRead) {
                        using (StreamReader sr = new StreamReader(fs)) {
                            while (!sr.EndOfStream) {
                                // Each line is "localPort destination destinationPort", split on
                                // any run of spaces; e.g. "8080 host 80" gives three items. A line
                                // with a different item count or a non-numeric port is skipped
                                // without a log entry.
                                string[] items = sr.ReadLine()?.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                if ((items != null) && (items.Length == 3)) {
                                    int localPort;
                                    bool bOk = int.TryParse(items[0], out localPort);
                                    string destination = items[1];
                                    int destinationPort;
                                    bOk &= int.TryParse(items[2], out destinationPort);
                                    if (bOk) {
                                        // saveAfterAdd is false because the file is being read; a
                                        // duplicate port in the file is logged and dropped by
                                        // AddRedirection.
                                        this.AddRedirection(localPort, destination, destinationPort, false);
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception exp) {
                Logger.LogException("Error loading redirections", exp);
            }
            Logger.Log("Loading finished");
        }

        private void SaveRedirections() {
            Logger.Log("Saving redirections");
            try {
                // FileMode.Create truncates, so the file is rewritten in full from the dictionary,
                // one line per redirection in the format LoadRedirections parses.
                using (FileStream fs = new FileStream(this.m_RedirectionFileName, FileMode.Create, FileAccess.ReadWrite)) {
                    if (fs.CanWrite) {
                        using (StreamWriter sw = new StreamWriter(fs)) {
                            foreach (RedirectionAdmin redirAdmin in this.m_Redirections.Values) {
                                Redirection r = redirAdmin.Redirection;
                                sw.WriteLine($"{r.LocalPort} {r.Destination} {r.DestinationPort}");
                            }
                        }
                    }
                }
            } catch (Exception exp) {
                Logger.LogException("Error saving redirections", exp);
            }
            Logger.Log("Saving finished");
        }

        /// <summary>
        /// Writes under the dictionary lock, so no redirection can be added or removed through this
        /// class between the replayed messages. Each redirection yields an add message followed by
        /// its count. The writer is not disposed, which leaves the client's stream open.
        /// </summary>
        internal void SendInitial(TcpClient client) {
            BinaryWriter bw = new BinaryWriter(client.GetStream());
            
            lock(this.m_Redirections) {
                foreach (RedirectionAdmin redirAdmin in this.m_Redirections.Values) {
                    Redirection r = redirAdmin.Redirection;
                    new MessageAddRedirect(r.LocalPort, r.Destination, r.DestinationPort).Send(bw);
                    new MessageUpdateNrConnections(r.LocalPort, redirAdmin.NrConnections).Send(bw);
                }
            }
        }

        /// <summary>
        /// Stops each listener and empties the dictionary, but nothing is published or saved and
        /// accepted connections are not closed here. The file therefore still holds the set for the
        /// next start.
        /// </summary>
        internal void Stop() {
            lock (this.m_Redirections) {
                foreach (RedirectionAdmin redirAdmin in this.m_Redirections.Values) {
                    redirAdmin.Redirection.Stop();
                }
                this.m_Redirections.Clear();
            }
        }

        internal void AddRedirection(int localPort, string destination, int destinationPort, bool saveAfterAdd) {
            lock (this.m_Redirections) {
                // The local port is the key, so a second redirection on the same port is refused
                // with a log line, and nothing is published or saved.
                if (!this.m_Redirections.ContainsKey(localPort)) {
                    // Constructing the Redirection starts its listener straight away.
                    Redirection redirection = new Redirection(localPort, destination, destinationPort, this);
                    this.m_Redirections.Add(localPort, new RedirectionAdmin(redirection));
                    this.m_Publish(new MessageAddRedirect(localPort, destination, destinationPort));
                    if (saveAfterAdd) {
                        this.SaveRedirections();
                    }
                } else {
                    Logger.Log("Failed to add redirection, port already in use: " + localPort);
                }
            }
        }

        internal void RemoveRedirection(int localPort, bool saveAfterRemoval) {
            lock (this.m_Redirections) {
                if (this.m_Redirections.ContainsKey(localPort)) {
                    this.m_Redirections[localPort].Redirection.Stop();
                    this.m_Redirections.Remove(localPort);
                    this.m_Publish(new MessageRemoveRedirect(localPort));
                }
                // The file is saved even when the port was not present.
                if (saveAfterRemoval) {
                    this.SaveRedirections();
                }
            }
        }

        /// <summary>
        /// Remove runs first and does not save. This lets the same local port be reused: updating
        /// 8080 to a:80 into 8080 to b:80 stops the old listener on 8080 before the new one binds
        /// it, and the add's single save writes the final set.
        /// </summary>
        internal void UpdateRedirection(int oldLocalPort, int localPort, string destination, int destinationPort) {
            this.RemoveRedirection(oldLocalPort, false);
            this.AddRedirection(localPort, destination, destinationPort, true);
        }

        /// <summary>
        /// Redirection calls this with its list size. Counts for ports no longer present are
        /// ignored, e.g. connections that close after their redirection was removed.
        /// </summary>
        internal void UpdateNrConnections(int localPort, int amount) {
            lock (this.m_Redirections) {
                if (this.m_Redirections.ContainsKey(localPort)) {
                    this.m_Redirections[localPort].NrConnections = amount;
                    this.m_Publish(new MessageUpdateNrConnections(localPort, amount));
                }
            }
        }

        /// <summary>
        /// The Redirection closes its connections on this thread while the lock is held. Their
        /// count reports re-enter this same lock on the same thread, which Monitor allows.
        /// </summary>
        internal void CloseAllConnections(int localPort) {
            lock (this.m_Redirections) {
                if (this.m_Redirections.ContainsKey(localPort)) {
                    this.m_Redirections[localPort].Redirection.CloseAllConnections();
                }
            }
        }
    }
}
