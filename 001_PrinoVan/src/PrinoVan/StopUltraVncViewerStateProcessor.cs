/*
 * Handles completion for the UltraVncViewer command set: it reports success or failure as a status
 * message, raises the result event and then hands over to the base handling.
 */
using ManagedEnums;

namespace PrinoVan
{
  class StopUltraVncViewerStateProcessor : StateProcessorBase
  {
    // ================================================================================================================
    public StopUltraVncViewerStateProcessor( ICommandManager manager, Settings settings ) : base( manager, settings )
    {
      this.commandSet   = CommandSet.UltraVncViewer;
      this.startMessage = "Stopping TeamViewer";
      this.endMessage   = "Finished stopping TeamViewer";
    }

    public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
    {
      // Any result other than Ok calls SkipSectionExecution on the manager before the failure
      // message is logged.
      if (result != RpdCommandResult.Ok)
      {
        Manager.SkipSectionExecution();
        HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The TeamViewer application couldn't be stopped");
      }
      else
      {
        HandleCommandExecutionMessage(type, MessageType.Ok, "SUCCESS: The TeamViewer application stopped successfully");
      }

      FireResultEvent(type, result);

      base.HandleCommandFinished(type, result);
    }
  }
}
