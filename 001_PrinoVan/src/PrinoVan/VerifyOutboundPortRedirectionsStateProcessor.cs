/*
 * Verifies outbound port forwarder redirections with the VerifyOutboundRedirections command set
 * and maps each result to its own log line. Every result except Success skips the rest of the
 * section. The original result is always fired to listeners before the base handler runs.
 */
using ManagedEnums;

namespace PrinoVan
{
    internal class VerifyOutboundPortRedirectionsStateProcessor : StateProcessorBase
    {
        public VerifyOutboundPortRedirectionsStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            commandSet = CommandSet.VerifyOutboundRedirections;
            startMessage = "Start verification of outbound port forwarder redirections";
            endMessage = "Finished verification of outbound port forwarder redirections";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            switch (result)
            {
                // Warning is reported as unreachable redirection destinations, a separate message
                // from the general port failure below.
                case RpdCommandResult.Warning:
                    Manager.SkipSectionExecution();
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: At least one of redirection destinations can not be reached");
                    break;
                // Canceled is reported as no redirections being available, the same wording as the
                // inbound check.
                case RpdCommandResult.Canceled:
                    Manager.SkipSectionExecution();
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: No redirections are available");
                    break;
                // Reached by Success and by every result other than Warning and Canceled; only
                // Success avoids the skip.
                default:
                    if (result == RpdCommandResult.Success)
                    {
                        HandleCommandExecutionMessage(type, MessageType.FormattedTrailingOneBlankLine, "SUCCESS: All outbound redirection ports can be reached");
                    }
                    else
                    {
                        Manager.SkipSectionExecution();
                        HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: At least one of outbound redirection ports can not be reached");
                    }
                    break;
            }

            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
