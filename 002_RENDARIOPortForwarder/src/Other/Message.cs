/*
 * Defines the messages exchanged between the forwarding service and the window. Each is written as
 * a one-byte type tag followed by its fields through BinaryWriter. Receive reads the tag and
 * passes the reader to the matching Create, whose reads must mirror that class's Send. Each
 * message has a Handle for a PortForwarder receiver and one for a MainForm receiver; for three of
 * the types, one of these only logs an error. PortForwarder publishes AddRedirect, RemoveRedirect
 * and UpdateNrConnections when its state changes.
 */
using System.IO;
using RENDARIO.PortForwarder.Core;
using RENDARIO.PortForwarder.UI;

namespace RENDARIO.PortForwarder.Other {
    internal abstract class Message {
        /// <summary>
        /// These byte values are what goes on the wire, so both ends must agree on them. No message
        /// uses 0, so a zero byte falls to the default branch.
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
        /// ReadByte blocks until a tag arrives and throws EndOfStreamException when the stream
        /// ends. An unknown tag, e.g. 7, is logged and null is returned without reading a body, so
        /// callers must handle null.
        /// </summary>
        internal static Message Receive(BinaryReader br) {
            Message message = null;
            // The cast accepts any byte; only the switch checks it.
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
        /// Implementations write the type tag first, then the fields in the order their Create
        /// reads them.
        /// </summary>
        internal abstract void Send(BinaryWriter bw);
        /// <summary>
        /// The PortForwarder overload runs on the service side, and the MainForm overload runs on
        /// the window side.
        /// </summary>
        internal abstract void Handle(Core.PortForwarder portForwarder);
        internal abstract void Handle(MainForm mainForm);
    }

    internal class MessageAddRedirect: Message {
        private readonly int m_LocalPort;
        private readonly string m_Destination;
        private readonly int m_DestinationPort;

        internal MessageAddRedirect(int localPort, string destination, int destinationPort) {
            this.m_LocalPort = localPort;
            this.m_Destination = destination;
            this.m_DestinationPort = destinationPort;
        }

        /// <summary>
        /// Reads local port, destination and destination port in the same order Send writes them.
        /// The string uses BinaryWriter's length-prefixed encoding.
        /// </summary>
        internal static MessageAddRedirect Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            string destination = br.ReadString();
            int destinationPort = br.ReadInt32();
            return new MessageAddRedirect(localPort, destination, destinationPort);
        }

        internal override void Send(BinaryWriter bw) {
            // Layout is tag, int32, string and int32; e.g. 8080 to "host":80 takes 1 + 4 + 5 + 4 =
            // 14 bytes.
            bw.Write((byte)MessageType.AddRedirect);
            bw.Write(this.m_LocalPort);
            bw.Write(this.m_Destination);
            bw.Write(this.m_DestinationPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // On the service this adds and saves the redirection, and PortForwarder then publishes
            // a new MessageAddRedirect through its callback.
            portForwarder.AddRedirection(this.m_LocalPort, this.m_Destination, this.m_DestinationPort, true);
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.AddRedirection(this.m_LocalPort, this.m_Destination, this.m_DestinationPort);
        }

        public override string ToString() {
            return $"MessageAddRedirect [{this.m_LocalPort} {this.m_Destination} {this.m_DestinationPort}]";
        }
    }

    internal class MessageRemoveRedirect : Message {
        private readonly int m_LocalPort;

        internal MessageRemoveRedirect(int localPort) {
            this.m_LocalPort = localPort;
        }

        internal static MessageRemoveRedirect Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            return new MessageRemoveRedirect(localPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.RemoveRedirect);
            bw.Write(this.m_LocalPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // The file is saved even for an unknown port, since RemoveRedirection saves
            // regardless.
            portForwarder.RemoveRedirection(this.m_LocalPort, true);
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.RemoveRedirection(this.m_LocalPort);
        }

        public override string ToString() {
            return $"MessageRemoveRedirect [{this.m_LocalPort}]";
        }
    }

    /// <summary>
    /// Carries the old port so the receiver can find the entry being replaced even when the local
    /// port itself changes.
    /// </summary>
    internal class MessageUpdateRedirect: Message {
        private readonly int m_OldLocalPort;
        private readonly int m_LocalPort;
        private readonly string m_Destination;
        private readonly int m_DestinationPort;

        internal MessageUpdateRedirect(int oldLocalPort, int localPort, string destination, int destinationPort) {
            this.m_OldLocalPort = oldLocalPort;
            this.m_LocalPort = localPort;
            this.m_Destination = destination;
            this.m_DestinationPort = destinationPort;
        }

        internal static MessageUpdateRedirect Create(BinaryReader br) {
            // The old port is read before the new one, matching Send.
            int oldLocalPort = br.ReadInt32();
            int localPort = br.ReadInt32();
            string destination = br.ReadString();
            int destinationPort = br.ReadInt32();
            return new MessageUpdateRedirect(oldLocalPort, localPort, destination, destinationPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.UpdateRedirect);
            bw.Write(this.m_OldLocalPort);
            bw.Write(this.m_LocalPort);
            bw.Write(this.m_Destination);
            bw.Write(this.m_DestinationPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // On the service this becomes a remove followed by an add-and-save. Subscribers
            // therefore see a MessageRemoveRedirect and then a MessageAddRedirect, not an update
            // message.
            portForwarder.UpdateRedirection(this.m_OldLocalPort, this.m_LocalPort, this.m_Destination, this.m_DestinationPort);
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.UpdateRedirection(this.m_OldLocalPort, this.m_LocalPort, this.m_Destination, this.m_DestinationPort);
        }

        public override string ToString() {
            return $"MessageUpdateRedirect [{this.m_OldLocalPort}, {this.m_LocalPort} {this.m_Destination} {this.m_DestinationPort}]";
        }
    }

    internal class MessageUpdateNrConnections: Message {
        private readonly int m_LocalPort;
        private readonly int m_NrConnections;

        internal MessageUpdateNrConnections(int localPort, int nrConnections) {
            this.m_LocalPort = localPort;
            this.m_NrConnections = nrConnections;
        }

        internal static MessageUpdateNrConnections Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            int nrConnections = br.ReadInt32();
            return new MessageUpdateNrConnections(localPort, nrConnections);
        }

        /// <summary>
        /// Layout is tag 4 followed by two int32 values, nine bytes in all.
        /// </summary>
        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.UpdateNrConnections);
            bw.Write(this.m_LocalPort);
            bw.Write(this.m_NrConnections);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // Counts only flow out of the service, so this side only logs.
            Logger.Log("Error: server should not receive MessageUpdateNrConnections");
        }

        internal override void Handle(MainForm mainForm) {
            mainForm.UpdateNrConnections(this.m_LocalPort, this.m_NrConnections);
        }

        public override string ToString() {
            return $"MessageUpdateNrConnections [{this.m_LocalPort} {this.m_NrConnections}]";
        }
    }

    internal class MessageCloseAllConnections: Message {
        private readonly int m_LocalPort;

        internal MessageCloseAllConnections(int localPort) {
            this.m_LocalPort = localPort;
        }

        internal static MessageCloseAllConnections Create(BinaryReader br) {
            int localPort = br.ReadInt32();
            return new MessageCloseAllConnections(localPort);
        }

        internal override void Send(BinaryWriter bw) {
            bw.Write((byte)MessageType.CloseAllConnections);
            bw.Write(this.m_LocalPort);
        }

        internal override void Handle(Core.PortForwarder portForwarder) {
            // The redirection keeps listening; its count drops as each Connection reports its
            // closure.
            portForwarder.CloseAllConnections(this.m_LocalPort);
        }

        internal override void Handle(MainForm mainForm) {
            Logger.Log("Error: client should not receive MessageCloseAllConnections");
        }

        public override string ToString() {
            return $"MessageCloseAllConnections [{this.m_LocalPort}]";
        }
    }

    /// <summary>
    /// Has no fields: the tag byte alone is the whole message, and Create reads nothing further.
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
            // Only the window side acts on a shutdown.
            mainForm.Shutdown();
        }

        public override string ToString() {
            return "MessageShutdown";
        }
    }
}
