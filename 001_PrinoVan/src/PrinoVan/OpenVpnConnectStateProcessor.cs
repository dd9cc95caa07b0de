using System.Windows.Forms;
using ManagedEnums;

namespace PrinoVan
{
    /// <summary>
    /// State processor of the OpenVPN connect. Without a password it asks for the credentials
    /// first; Cancel stops the run before the connect is tried. A failed connect does not skip the
    /// section, so the VPN check that follows still runs and stops the run.
    /// </summary>
    internal class OpenVpnConnectStateProcessor : StateProcessorBase
    {
        public OpenVpnConnectStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            this.commandSet = CommandSet.OpenVpn;
            this.startMessage = "Start connecting to the RAPID server with OpenVPN";
            this.endMessage = "Finished connecting to the RAPID server with OpenVPN";
        }

        public override void HandleCommandExecutionStarted(RpdCommandType type)
        {
            base.HandleCommandExecutionStarted(type);

            if (Settings.Password.Length == 0 && RequestUserAuthorizationDialog(true) != DialogResult.OK)
            {
                HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: No OpenVPN credentials were entered");
                Manager.StopExecution();
            }
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            if (result == RpdCommandResult.Ok)
            {
                HandleCommandExecutionMessage(type, MessageType.FormattedTrailingOneBlankLine, "SUCCESS: The OpenVPN connection was established");
            }
            else
            {
                HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The OpenVPN connection could not be established");
            }

            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
