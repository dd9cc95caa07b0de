/*
 * Defines the event-argument types that carry data to event handlers: a message tied to a command
 * type and component, a VPN connection state, a command's result, a wait-form flag and a
 * remaining-time string. Each class only holds values. Its constructor fills every field, and its
 * public setters let a handler change those values afterwards. The classes share no state and do
 * not depend on one another.
 */
using ManagedEnums;
using System;
using System.Xml.Serialization;

namespace PrinoVan
{
    public class StringEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor overwrites all four fields, so these initial defaults never last, and a
        /// null passed for a string stays null.
        /// </summary>
        private RpdCommandType commandType;
        private MessageType messageType = MessageType.Information;
        private string message = "";
        private string component = "";

        public StringEventArgs(RpdCommandType type, MessageType mType, string comp, string mes)
        {
            component = comp;
            commandType = type;
            messageType = mType;
            message = mes;
        }

        public string Message
        {
            set { message = value; }
            get { return message; }
        }

        public string Component
        {
            set { component = value; }
            get { return component;}
        }

        public MessageType MessageType
        {
            set { messageType = value; }
            get { return messageType; }
        }

        public RpdCommandType CommandType
        {
            set { commandType = value;}
            get { return commandType;}
        }
    }

    public class VpnConnectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The Disconnected default is always replaced by the constructor argument.
        /// </summary>
        private VpnConnectionState state = VpnConnectionState.Disconnected;

        public VpnConnectionChangedEventArgs(VpnConnectionState s)
        {
            state = s;
        }
        public VpnConnectionState VpnConnectionState
        {
            set { state = value; }
            get { return state; }
        }
    }

    public class CommandResultEventArgs : EventArgs
    {
        private RpdCommandType type;
        private RpdCommandResult result;

        public CommandResultEventArgs(RpdCommandType t, RpdCommandResult r)
        {
            type = t;
            result = r;
        }

        public RpdCommandType CommandType { set { type = value; } get { return type; } }
        public RpdCommandResult CommandResult { set { result = value; } get { return result; } }
    }

    public class CommandStartedEventArgs : EventArgs
    {
        bool bShowWaitForm;

        public CommandStartedEventArgs(bool showWaitForm)
        {
            bShowWaitForm = showWaitForm;
        }

        public bool ShowWaitForm { set { bShowWaitForm = value; } get { return bShowWaitForm; } }
    }

    public class TimerChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The remaining time is stored as the text it was given; this class never parses or checks
        /// it.
        /// </summary>
        public string TimeLeft { get; set;}

        public TimerChangedEventArgs(string timeLeft)
        {
            TimeLeft = timeLeft;
        }

    }
}
