/*
 * State processor for the OpenVpn command set. Apart from its start and end messages, it writes no
 * status message of its own on completion.
 */
using ManagedEnums;

namespace PrinoVan
{
  class Tap32InstStateProcessor : StateProcessorBase
  {
    // ================================================================================================================
    public Tap32InstStateProcessor( ICommandManager manager, Settings settings ) : base( manager, settings )
    {
      this.commandSet   = CommandSet.OpenVpn;
      this.startMessage = "Start reinstallation of the OpenVPN network adapter";
      this.endMessage   = "Finished reinstallation of the OpenVPN network adapter";
    }

    public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
    {
      // A result other than Ok calls SkipSectionExecution; the result event and the base handling
      // run either way.
      if (result != RpdCommandResult.Ok)
      {
        Manager.SkipSectionExecution();
      }

      FireResultEvent(type, result);

      base.HandleCommandFinished(type, result);
    }
  }
}
