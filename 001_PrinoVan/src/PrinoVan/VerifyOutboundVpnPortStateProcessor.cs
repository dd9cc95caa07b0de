/*
 * Checks the outbound VPN port taken from settings.OpenVPNServerPort, whose number appears in the
 * start and end messages.
 */
using ManagedEnums;

namespace PrinoVan
{
    internal class VerifyOutboundVpnPortStateProcessor : StateProcessorBase
    {
        public VerifyOutboundVpnPortStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            commandSet = CommandSet.Standard;
            startMessage = "Start verification of open outbound VPN port " + settings.OpenVPNServerPort.ToString();
            endMessage = "Finished verification of open outbound VPN port " + settings.OpenVPNServerPort.ToString();
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            if (result != RpdCommandResult.Success)
            {
                // A failure here calls StopExecution rather than SkipSectionExecution; the result
                // is still fired and passed to the base handler afterwards.
                Manager.StopExecution();
            }

            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
