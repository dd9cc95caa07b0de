using System.IO;
using RENDARIO.PortForwarder.Core;
using RENDARIO.PortForwarder.UI;

namespace RENDARIO.PortForwarder.Other {
    /// <summary>
    /// Base of the control protocol: each message on the stream is one type byte followed by fields
    /// written with BinaryWriter. Send and Create of a subclass must write and read the same fields
    /// in the same order, or every following message on the stream is misparsed.
    /// </summary>
    internal abstract class Message {
        /// <summary>
        /// These byte values are the wire format shared by the service and the window; renumbering
        /// one breaks interoperation with a peer built from older code.
        /// </summary>
        protected enum MessageType : byte {
            AddRedirect = 1,
            RemoveRedirect = 2,
            UpdateRedirect = 3,
            UpdateNrConnections = 4,
            CloseAllConnections = 5,
            Shutdown = 6
        }

        /// <summary>
        /// Reads exactly one message. An unknown type byte returns null after logging, with no
        /// bytes skipped, so the caller must handle null and the stream position is then undefined.
        /// </summary>
        internal static Message Receive(BinaryReader br) {
            Message message = null;
            // ReadByte throws EndOfStreamException when the peer closes the stream, so end of
            // stream surfaces as an exception, not as null.
            MessageType messageType = (MessageType) br.ReadByte();
            switch (messageType) {
                case MessageType.AddRedirect: {
                        message = MessageAddRedirect.Create(br);
                        break;
                    }
                case MessageType.RemoveRedirect: {
                        message = MessageRemoveRedirect.Create(br);
                        break;
                    }
                case MessageType.UpdateRedirect: {
                        message = MessageUpdateRedirect.Create(br);
                        break;
                    }
                case MessageType.UpdateNrConnections: {
                        message = MessageUpdateNrConnections.Create(br);
                        break;
                    }
                case MessageType.CloseAllConnections: {
                        message = MessageCloseAllConnections.Create(br);
                        break;
                    }
                case MessageType.Shutdown: {
                        message = MessageShutdown.Create(br);
                        break;
                    }
                default: {
                        Logger.Log($"Unknown Message received: {messageType}");
                        break;
                    }
            }
            return message;
        }

        /// <summary>
        /// Writes the type byte and then the fields; flushing is left to the caller.
        /// </summary>
        internal abstract void Send(BinaryWriter bw);
        /// <summary>
        /// Runs inside the service; messages meant only for the window log an error here instead.
        /// </summary>
        internal abstract void Handle(Core.PortForwarder portForwarder);
        /// <summary>
        /// Runs inside the control window; messages meant only for the service log an error here
        /// instead.
        /// </summary>
        internal abstract void Handle(MainForm mainForm);
    }

    internal class MessageAddRedirect: Message {
        private readonly int m_MLocalPort;
        private readonly string m_MDestination;
        private readonly int m_MDestinationPort;

        internal MessageAddRedirect(int localPort, string destination, int destinationPort) {
            this.m_MLocalPort = localPort;
            this.m_MDestination = destination;
            this.m_MDestinationPort = destinationPort;
        }

        /// <summary>
        /// Field order must match Send: local port, destination as a length-prefixed string,
        /// destination port.
        /// </summary>
        internal static MessageAddRedirect Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            string destination = br.ReadString();
            int destinationPort = br.ReadInt32();
            return new MessageAddRedirect(localPort, destination, destinationPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.AddRedirect);
            bw.Write(this.m_MLocalPort);
            bw.Write(this.m_MDestination);
            bw.Write(this.m_MDestinationPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // Passes true so the service saves the rule file after a rule added from the window; a
            // duplicate port is rejected inside AddRedirection.
            portForwarder.AddRedirection(this.m_MLocalPort, this.m_MDestination, this.m_MDestinationPort, true);
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.AddRedirection(this.m_MLocalPort, this.m_MDestination, this.m_MDestinationPort);
        }

        public override string ToString() {
            return $"MessageAddRedirect [{this.m_MLocalPort} {this.m_MDestination} {this.m_MDestinationPort}]";
        }
    }

    internal class MessageRemoveRedirect : Message {
        private readonly int m_MLocalPort;

        internal MessageRemoveRedirect(int localPort) {
            this.m_MLocalPort = localPort;
        }

        internal static MessageRemoveRedirect Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            return new MessageRemoveRedirect(localPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.RemoveRedirect);
            bw.Write(this.m_MLocalPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // Saving happens even when the port had no rule, because RemoveRedirection saves
            // regardless.
            portForwarder.RemoveRedirection(this.m_MLocalPort, true);
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.RemoveRedirection(this.m_MLocalPort);
        }

        public override string ToString() {
            return $"MessageRemoveRedirect [{this.m_MLocalPort}]";
        }
    }

    internal class MessageUpdateRedirect: Message {
        private readonly int m_MOldLocalPort;
        private readonly int m_MLocalPort;
        private readonly string m_MDestination;
        private readonly int m_MDestinationPort;

        internal MessageUpdateRedirect(int oldLocalPort, int localPort, string destination, int destinationPort) {
            this.m_MOldLocalPort = oldLocalPort;
            this.m_MLocalPort = localPort;
            this.m_MDestination = destination;
            this.m_MDestinationPort = destinationPort;
        }

        /// <summary>
        /// Old port comes before new port, matching Send; swapping them would turn an edit into
        /// removal of the wrong rule.
        /// </summary>
        internal static MessageUpdateRedirect Create(BinaryReader br) {
            int oldLocalPort = br.ReadInt32();
            int localPort = br.ReadInt32();
            string destination = br.ReadString();
            int destinationPort = br.ReadInt32();
            return new MessageUpdateRedirect(oldLocalPort, localPort, destination, destinationPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.UpdateRedirect);
            bw.Write(this.m_MOldLocalPort);
            bw.Write(this.m_MLocalPort);
            bw.Write(this.m_MDestination);
            bw.Write(this.m_MDestinationPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // Handled as a remove of the old port plus an add of the new one, so live connections
            // on the old port end and the listener restarts even if only the destination changed.
            portForwarder.UpdateRedirection(this.m_MOldLocalPort, this.m_MLocalPort, this.m_MDestination, this.m_MDestinationPort);
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.UpdateRedirection(this.m_MOldLocalPort, this.m_MLocalPort, this.m_MDestination, this.m_MDestinationPort);
        }

        public override string ToString() {
            return $"MessageUpdateRedirect [{this.m_MOldLocalPort}, {this.m_MLocalPort} {this.m_MDestination} {this.m_MDestinationPort}]";
        }
    }

    /// <summary>
    /// Sent only from the service to the window whenever a port's live connection count changes.
    /// </summary>
    internal class MessageUpdateNrConnections: Message {
        private readonly int m_MLocalPort;
        private readonly int m_MNrConnections;

        internal MessageUpdateNrConnections(int localPort, int nrConnections) {
            this.m_MLocalPort = localPort;
            this.m_MNrConnections = nrConnections;
        }

        internal static MessageUpdateNrConnections Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            int nrConnections = br.ReadInt32();
            return new MessageUpdateNrConnections(localPort, nrConnections);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.UpdateNrConnections);
            bw.Write(this.m_MLocalPort);
            bw.Write(this.m_MNrConnections);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            Logger.Log("Error: server should not receive MessageUpdateNrConnections");
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.UpdateNrConnections(this.m_MLocalPort, this.m_MNrConnections);
        }

        public override string ToString() {
            return $"MessageUpdateNrConnections [{this.m_MLocalPort} {this.m_MNrConnections}]";
        }
    }

    /// <summary>
    /// Sent only from the window to the service; it closes connections but keeps the rule and its
    /// listener.
    /// </summary>
    internal class MessageCloseAllConnections: Message {
        private readonly int m_MLocalPort;

        internal MessageCloseAllConnections(int localPort) {
            this.m_MLocalPort = localPort;
        }

        internal static MessageCloseAllConnections Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            return new MessageCloseAllConnections(localPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.CloseAllConnections);
            bw.Write(this.m_MLocalPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            portForwarder.CloseAllConnections(this.m_MLocalPort);
        }

        internal override void Handle(MainForm mainForm) {
            Logger.Log("Error: client should not receive MessageCloseAllConnections");
        }

        public override string ToString() {
            return $"MessageCloseAllConnections [{this.m_MLocalPort}]";
        }
    }

    /// <summary>
    /// Carries no fields; only the type byte goes on the wire.
    /// </summary>
    internal class MessageShutdown : Message {
        internal static MessageShutdown Create(BinaryReader br) {
            return new MessageShutdown();
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.Shutdown);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            Logger.Log("Error: service should not receive MessageShutdown");
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.Shutdown();
        }

        public override string ToString() {
            return "MessageShutdown";
        }
    }
}
