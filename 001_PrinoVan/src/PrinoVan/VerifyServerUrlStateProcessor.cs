/*
 * Verifies the server URL with the standard command set and passes the result through unchanged.
 * No message, skip or stop is issued here, so any result goes straight to listeners and the base
 * handler.
 */
using ManagedEnums;

namespace PrinoVan
{
    internal class VerifyServerUrlStateProcessor : StateProcessorBase
    {
        public VerifyServerUrlStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            commandSet = CommandSet.Standard;
            startMessage = "Start verification of the server URL";
            endMessage = "Finished verification of the server URL";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
