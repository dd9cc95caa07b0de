using ManagedEnums;

namespace PrinoVan
{
    /// <summary>
    /// State processor of the steps that need no handling of their own: the result is reported as
    /// it came, and a result other than Ok skips the rest of the section.
    /// </summary>
    internal class CommandStateProcessor : StateProcessorBase
    {
        private readonly string description;

        public CommandStateProcessor(ICommandManager manager, Settings settings, CommandSet set, string description) : base(manager, settings)
        {
            this.commandSet = set;
            this.description = description;
            this.startMessage = "Start " + description;
            this.endMessage = "Finished " + description;
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            if (result != RpdCommandResult.Ok)
            {
                Manager.SkipSectionExecution();
                HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The " + description + " was not successful");
            }

            FireResultEvent(type, result);

            base.HandleCommandFinished(type, result);
        }
    }
}
