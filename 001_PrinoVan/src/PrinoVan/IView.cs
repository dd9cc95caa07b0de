/*
 * Handlers the view supplies in the (sender, event args) shape. They cover command status
 * messages, start and completion, VPN connection state and address changes, and a UI reset.
 */
using System;

namespace PrinoVan
{
    public interface IView
    {
        void CommandStatusMessageEvent(Object obj, StringEventArgs e);
        void CommandExecutionCompletedEvent(Object obj, EventArgs e);
        void CommandExecutionStartedEvent(Object obj, CommandStartedEventArgs e);
        /// <summary>
        /// Busy, error, warning and OK handlers all share CommandResultEventArgs and differ only by
        /// which outcome they handle.
        /// </summary>
        void CommandExecutionBusy(Object obj, CommandResultEventArgs e);
        void CommandExecutionError(Object obj, CommandResultEventArgs e);
        void CommandExecutionWarning(Object obj, CommandResultEventArgs e);
        void CommandExecutionOK(Object obj, CommandResultEventArgs e);
        void ConnectionStateVpnChanged(object obj, VpnConnectionChangedEventArgs e);
        void IPAddressVpnChanged(Object obj, StringEventArgs e);
        void ResetUIEvent(Object obj, EventArgs e);
    }
}
