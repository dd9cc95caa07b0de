/*
 * Contract for one executable command. Execute runs it, Type identifies it, and events report its
 * start, messages, result, any network settings found, and an int process to track.
 */
using System;

namespace PrinoVan
{
    public interface IRpdCommandCSharp
    {
        void Execute();

        ManagedEnums.RpdCommandType Type{ get;  }

        //events
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.MessageType, string> CommandExecutionMessageEv;
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult> CommandExecutedEv;
        event Action<ManagedEnums.RpdCommandType> CommandStartedEv;
        event Action<ManagedEnums.RpdCommandType, int> CommandNewProcessToTrackEv;

        event Action<ManagedEnums.RpdCommandType, NetworkSettings> NetworkSettingAvailableEv;
    }
}
