/*
 * Reports the outcome of a stop command as messages tagged with the TeamViewer command set. It
 * always raises Success, both to listeners and to the base class, whatever the actual result was.
 */
using ManagedEnums;

namespace PrinoVan
{
    class StopTeamViewerCommandStateProcessor : StateProcessorBase
    {
        public StopTeamViewerCommandStateProcessor(ICommandManager man, Settings set) : base(man, set)
        {
            this.commandSet = CommandSet.TeamviewerAction;

            this.startMessage = "Stopping TeamViewer";
            this.endMessage = "Finished stopping TeamViewer";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            // A missing service produces a warning, an already-stopped service produces a debug
            // note, and any other result produces the stopped message.
            switch (result)
            {
                case RpdCommandResult.ServiceNotFound:
                    HandleCommandExecutionMessage(type, MessageType.Warning, "WRN: TeamViewer service not found. Please check if it was correctly installed.");
                    break;
                case RpdCommandResult.SuccessStateAlreadyLoaded:
                    HandleCommandExecutionMessage(type, MessageType.Debug, "INF: TeamViewer service already stopped.");
                    break;
                default:
                    HandleCommandExecutionMessage(type, MessageType.Debug, "RESULT: Stopped TeamViewer");
                    break;
            }

            // Success replaces the actual result here, so result listeners never see
            // ServiceNotFound. No section skip is requested.
            FireResultEvent(type, RpdCommandResult.Success);
            base.HandleCommandFinished(type, RpdCommandResult.Success);
        }
    }
}
