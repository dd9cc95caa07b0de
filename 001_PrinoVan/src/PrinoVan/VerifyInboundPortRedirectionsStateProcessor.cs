/*
 * Verifies inbound port forwarder redirections with the client access command set. It logs a
 * success or failure line, skips the rest of the section on any non-success result, and then
 * passes the result on.
 */
using ManagedEnums;

namespace PrinoVan
{
    internal class VerifyInboundPortRedirectionsStateProcessor : StateProcessorBase
    {
        public VerifyInboundPortRedirectionsStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            commandSet = CommandSet.ClientAccess;
            startMessage = "Start verification of inbound port forwarder redirections";
            endMessage = "Finished verification of inbound port forwarder redirections";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            if (result != RpdCommandResult.Success)
            {
                Manager.SkipSectionExecution();
                // Canceled is reported as no redirections being available; every other non-success
                // result means at least one port was unreachable.
                if (result == RpdCommandResult.Canceled)
                {
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: No redirections are available");
                }
                else
                {
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: At least one of inbound redirection ports can not be reached");
                }
            }
            else
            {
                HandleCommandExecutionMessage(type, MessageType.FormattedTrailingOneBlankLine, "SUCCESS: All inbound redirection ports can be reached");
            }

            // Fired for every outcome, after the message is written, so listeners see the original
            // result.
            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
