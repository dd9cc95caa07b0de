using System;
using System.Collections.Generic;
using ManagedEnums;
using RAPIDWiz.Environment.RapidEnvironment;

namespace PrinoVan
{
    /// <summary>
    /// Runs a queue of commands, each with the state processor that judges its result. A section
    /// end in the queue is where SkipSectionExecution continues. The events carry what the
    /// processors report, with a result other than Ok shown by the settings' result mapping.
    /// </summary>
    public class CommandManager : ICommandManager
    {
        /// <summary>
        /// A queue entry; an entry without a state processor is a section end.
        /// </summary>
        private class QueueEntry
        {
            public RpdCommandType Type;
            public ICommandStateProcessor StateProcessor;
        }

        private readonly List<QueueEntry> queue = new List<QueueEntry>();
        private readonly Settings settings;
        private volatile bool bStopRequested;

        public event Action<RpdCommandType, MessageType, CommandSet, string> CommandExecutionMessageEv;
        public event Action<RpdCommandType, RpdCommandResult> CommandResultErrorEv;
        public event Action<RpdCommandType, RpdCommandResult> CommandResultWarningEv;
        public event Action<RpdCommandType> CommandResultOkEv;
        public event Action<RpdCommandType> CommandStartedEv;
        public event Action<RpdCommandType> CommandCanceledEv;
        public event Action<RpdCommandType, NetworkSettings> NetworkSettingAvailableEv;

        public CommandManager(Settings settings)
        {
            this.settings = settings;
        }

        public void Dispose()
        {
            ClearCommands();
        }

        public void AddCommand(RpdCommandType type, ICommandStateProcessor stateProcessor)
        {
            lock (queue)
            {
                queue.Add(new QueueEntry { Type = type, StateProcessor = stateProcessor });
            }
        }

        public void AddCommandSectionEnd()
        {
            lock (queue)
            {
                queue.Add(new QueueEntry());
            }
        }

        public void InsertCommand(RpdCommandType type, ICommandStateProcessor stateProcessor)
        {
            lock (queue)
            {
                queue.Insert(0, new QueueEntry { Type = type, StateProcessor = stateProcessor });
            }
        }

        /// <summary>
        /// The index counts commands only, not section ends.
        /// </summary>
        public bool RemoveCommand(uint nIndex)
        {
            lock (queue)
            {
                int position = FindCommand(nIndex);
                if (position < 0)
                {
                    return false;
                }
                queue.RemoveAt(position);
                return true;
            }
        }

        public bool RemoveNextCommand()
        {
            return RemoveCommand(0);
        }

        public RpdCommandType GetCommandType(uint nIndex)
        {
            lock (queue)
            {
                int position = FindCommand(nIndex);
                if (position < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(nIndex));
                }
                return queue[position].Type;
            }
        }

        public RpdCommandType GetNextCommandType()
        {
            return GetCommandType(0);
        }

        public int GetCommandCount()
        {
            lock (queue)
            {
                return queue.FindAll(entry => entry.StateProcessor != null).Count;
            }
        }

        public void ClearCommands()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        private int FindCommand(uint nIndex)
        {
            for (int position = 0; position < queue.Count; position++)
            {
                if (queue[position].StateProcessor != null && nIndex-- == 0)
                {
                    return position;
                }
            }
            return -1;
        }

        /// <summary>
        /// Runs the queue until it is empty. After StopExecution every command still queued is
        /// reported canceled instead of run.
        /// </summary>
        public bool StartExecution()
        {
            bStopRequested = false;
            if (GetCommandCount() == 0)
            {
                return false;
            }

            QueueEntry entry;
            while ((entry = TakeNextEntry()) != null)
            {
                if (entry.StateProcessor == null)
                {
                    continue;
                }
                if (bStopRequested)
                {
                    CommandCanceledEv?.Invoke(entry.Type);
                    continue;
                }
                Execute(entry.Type, entry.StateProcessor);
            }
            return true;
        }

        private QueueEntry TakeNextEntry()
        {
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    return null;
                }
                QueueEntry entry = queue[0];
                queue.RemoveAt(0);
                return entry;
            }
        }

        /// <summary>
        /// The state processor hears of the start before the command runs, so it can still stop the
        /// run; the command is then reported canceled and not run.
        /// </summary>
        private void Execute(RpdCommandType type, ICommandStateProcessor stateProcessor)
        {
            IRpdCommandCSharp command = CreateCommand(type);

            stateProcessor.CommandMessageEv += (t, messageType, commandSet, message) => CommandExecutionMessageEv?.Invoke(t, messageType, commandSet, message);
            stateProcessor.CommandResultEv += HandleResult;
            command.CommandStartedEv += t => CommandStartedEv?.Invoke(t);
            command.CommandExecutionMessageEv += stateProcessor.HandleCommandExecutionMessage;
            command.CommandExecutedEv += stateProcessor.HandleCommandFinished;
            command.CommandNewProcessToTrackEv += TrackProcess;
            command.NetworkSettingAvailableEv += (t, networkSettings) => NetworkSettingAvailableEv?.Invoke(t, networkSettings);

            stateProcessor.HandleCommandExecutionStarted(type);
            if (bStopRequested)
            {
                CommandCanceledEv?.Invoke(type);
                return;
            }
            command.Execute();
        }

        private IRpdCommandCSharp CreateCommand(RpdCommandType type)
        {
            if (type == RpdCommandType.VerifyServiceRegistration)
            {
                return new VerifyServerUrlCommand(settings);
            }
            return new RpdCommand(type, settings);
        }

        /// <summary>
        /// Ok is always Ok; any other result is shown as its mapping says, and an unmapped result
        /// is an error.
        /// </summary>
        private void HandleResult(RpdCommandType type, RpdCommandResult result)
        {
            ResultType resultType = ResultType.Error;
            if (result == RpdCommandResult.Ok)
            {
                resultType = ResultType.None;
            }
            else
            {
                ResultMap map = settings.ResultMapping.Find(m => m.ResultCode == result);
                if (map != null)
                {
                    resultType = map.Type;
                }
            }

            switch (resultType)
            {
                case ResultType.None:
                    CommandResultOkEv?.Invoke(type);
                    break;
                case ResultType.Warning:
                    CommandResultWarningEv?.Invoke(type, result);
                    break;
                default:
                    CommandResultErrorEv?.Invoke(type, result);
                    break;
            }
        }

        /// <summary>
        /// A process a TeamViewer command started reports TEAMVIEWERERROR when it exits, any other
        /// one OPENVPNERROR.
        /// </summary>
        private static void TrackProcess(RpdCommandType type, int processId)
        {
            bool teamViewer = type == RpdCommandType.TEAMVIEWER_CONFIG_VIEWER || type == RpdCommandType.TEAMVIEWER_CONFIG_SERVER;
            ProcessTracker.Instance.AddProcess(processId, type, teamViewer ? RpdCommandResult.TEAMVIEWERERROR : RpdCommandResult.OPENVPNERROR);
        }

        public void StopExecution()
        {
            bStopRequested = true;
        }

        public bool Canceled
        {
            get { return bStopRequested; }
        }

        /// <summary>
        /// Drops the queued commands up to and including the next section end.
        /// </summary>
        public void SkipSectionExecution()
        {
            lock (queue)
            {
                int end = queue.FindIndex(entry => entry.StateProcessor == null);
                queue.RemoveRange(0, end < 0 ? queue.Count : end + 1);
            }
        }

        /// <summary>
        /// Stops a run and closes what the wizard opened: the OpenVPN connection and the
        /// TeamViewer application of this station.
        /// </summary>
        public void DisconnectOnExit()
        {
            StopExecution();
            ClearCommands();
            ProcessTracker.Instance.Clear();
            CreateCommand(RpdCommandType.DISC_FINISH).Execute();
            CreateCommand(RapidEnvironment.Instance.Type == InstallationType.Viewer
                ? RpdCommandType.DISC_VNCVIEWER_EXE
                : RpdCommandType.DISC_VNCSERVER_EXE).Execute();
        }
    }
}
