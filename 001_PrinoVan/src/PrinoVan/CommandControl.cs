/*
 * Declares the contracts for running a queue of commands. ICommandManager keeps an indexed list of
 * command types, each paired with an ICommandStateProcessor. It can start, stop or cancel
 * execution of that list and reports each command's start, messages and result through events. An
 * ICommandStateProcessor receives start, finish and message calls for a command type and passes
 * them on through its own events.
 */
using Microsoft.Win32;
using System;

namespace PrinoVan
{
    public delegate bool EnumWindowsProc(int hWnd, int lParam);

    public interface ICommandManager : IDisposable
    {
        /// <summary>
        /// Each added command type carries the processor that will be told of its start, finish and
        /// messages.
        /// </summary>
        void AddCommand(ManagedEnums.RpdCommandType type, ICommandStateProcessor stateProcessor);
        void AddCommandSectionEnd();
        /// <summary>
        /// Indexes are unsigned, and the bool result lets callers see whether a removal took place.
        /// </summary>
        bool RemoveCommand(uint nIndex);
        bool RemoveNextCommand();

        void InsertCommand(ManagedEnums.RpdCommandType type, ICommandStateProcessor stateProcessor);

        ManagedEnums.RpdCommandType GetCommandType(uint nIndex);
        ManagedEnums.RpdCommandType GetNextCommandType();
        int GetCommandCount();
        void ClearCommands();

        bool StartExecution();
        void StopExecution();

        bool Canceled { get; }

        void SkipSectionExecution();

        void DisconnectOnExit();

        // events
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.MessageType, ManagedEnums.CommandSet, string> CommandExecutionMessageEv;
        /// <summary>
        /// Error and warning results come through separate events and carry the result code, while
        /// OK, start and cancel carry only the command type.
        /// </summary>
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult> CommandResultErrorEv;
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult> CommandResultWarningEv;
        event Action<ManagedEnums.RpdCommandType> CommandResultOkEv;
        event Action<ManagedEnums.RpdCommandType> CommandStartedEv;
        event Action<ManagedEnums.RpdCommandType> CommandCanceledEv;

        event Action<ManagedEnums.RpdCommandType, NetworkSettings> NetworkSettingAvailableEv;
    }

    public interface ICommandStateProcessor
    {
        void HandleCommandExecutionStarted(ManagedEnums.RpdCommandType type);
        void HandleCommandFinished(ManagedEnums.RpdCommandType type, ManagedEnums.RpdCommandResult result);
        void HandleCommandExecutionMessage(ManagedEnums.RpdCommandType type, ManagedEnums.MessageType messageType, string message);

        // events
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.MessageType, ManagedEnums.CommandSet, string> CommandMessageEv;
        event Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult> CommandResultEv;
    }
}
