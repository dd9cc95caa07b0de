/*
 * Checks that inbound TeamViewer port 5938 on this PC can be reached, using the VerifyInboundVnc
 * command set. A failure skips the rest of the section and logs an error, and a success logs a
 * formatted line. The unchanged result is then fired before the base handler runs.
 */
using ManagedEnums;

namespace PrinoVan
{
    internal class VerifyInboundVncPortStateProcessor : StateProcessorBase
    {
        public VerifyInboundVncPortStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            commandSet = CommandSet.VerifyInboundVnc;
            startMessage = "Start verification of inbound TeamViewer port 5938";
            endMessage = "Finished verification of inbound TeamViewer port 5938";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            if (result != RpdCommandResult.Success)
            {
                // The skip is requested before the message is written and before the result event
                // fires.
                Manager.SkipSectionExecution();
                HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: Inbound port 5938 for TeamViewer on this PC can NOT be reached");
            }
            else
            {
                HandleCommandExecutionMessage(type, MessageType.FormattedTrailingOneBlankLine, "SUCCESS: Inbound port 5938 for TeamViewer on this PC can be reached");
            }

            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
