/*
 * Tracks running processes by id, each tagged with a command type and result, and reports each
 * one's exit through ProcessExitEv. A single shared instance keeps the list. AddProcess looks up
 * the process, adds it if it is new and still running, and subscribes to its Exited event.
 * HandleProcessExit then removes that entry and raises ProcessExitEv with the stored type, result
 * and exit code. The list is locked whenever it is read or changed during add, exit handling and
 * clear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PrinoVan
{
    class ProcessTracker : IDisposable
    {
        /// <summary>
        /// The constructor is private, so this is the only instance.
        /// </summary>
        public static ProcessTracker Instance { get; } = new ProcessTracker();
        /// <summary>
        /// The arguments are the command type and result stored by AddProcess, then the process
        /// exit code.
        /// </summary>
        public event System.Action<ManagedEnums.RpdCommandType, ManagedEnums.RpdCommandResult, int> ProcessExitEv;
        struct ProcessTrackInfo
        {
            public Process process;
            public ManagedEnums.RpdCommandType commandType;
            public ManagedEnums.RpdCommandResult commandResult;
        }

        /// <summary>
        /// Locked on itself by Clear, AddProcess and HandleProcessExit.
        /// </summary>
        readonly LinkedList<ProcessTrackInfo> m_ProcessList = new LinkedList<ProcessTrackInfo>();

        private ProcessTracker() { }

        public void Dispose()
        { }

        public void Clear()
        {
            lock (m_ProcessList)
            {
                foreach (var process in m_ProcessList)
                {
                    // Unsubscribing first means cleared processes no longer trigger ProcessExitEv
                    // when they exit.
                    process.process.Exited -= HandleProcessExit;
                }
                m_ProcessList.Clear();
            }
        }

        public bool AddProcess(int processId, ManagedEnums.RpdCommandType type, ManagedEnums.RpdCommandResult result)
        {
            bool isUnique = true;
            Process p = null;
            try
            {
                p = Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                // The process has already exited and is gone.
            }
            lock (m_ProcessList)
            {
                if (p != null)
                {
                    foreach (ProcessTrackInfo processInfo in m_ProcessList)
                    {
                        if (processInfo.process.Id == processId)
                        {
                            isUnique = false;
                            break;
                        }
                    }
                }
                else
                {
                    isUnique = false;
                }
                if (isUnique && !p.HasExited)
                {
                    // Without this, Process never raises Exited.
                    p.EnableRaisingEvents = true;
                    ProcessTrackInfo pti = new ProcessTrackInfo { process = p, commandType = type, commandResult = result };
                    // The entry is stored before subscribing, so the handler can find it when the
                    // exit is reported.
                    m_ProcessList.AddLast(pti);
                    p.Exited += HandleProcessExit;
                }
            }
            // False for a process id already in the list or a process that is gone. True can
            // still mean nothing was added, when the process has exited but is not gone yet.
            return isUnique;
        }

        public bool IsBusyTracking() { return m_ProcessList.Count > 0; }

        private void HandleProcessExit(object sender, EventArgs e)
        {
            // These defaults are reported when no tracked entry matches the process: type 0,
            // RpdProcessExited and exit code 0.
            ManagedEnums.RpdCommandType type = 0;
            ManagedEnums.RpdCommandResult result = ManagedEnums.RpdCommandResult.RpdProcessExited;
            int exitCode = 0;
            Process p = (Process)sender;
            // Unsubscribing here keeps one process from being reported twice.
            p.Exited -= HandleProcessExit;
            lock (m_ProcessList)
            {
                foreach (ProcessTrackInfo processInfo in m_ProcessList)
                {
                    if (processInfo.process.Equals(p))
                    {
                        type = processInfo.commandType;
                        result = processInfo.commandResult;
                        exitCode = p.ExitCode;
                        m_ProcessList.Remove(processInfo);
                        break;
                    }
                }
            }

            // Raised after leaving the lock, so handlers run without holding the list.
            ProcessExitEv?.Invoke(type, result, exitCode);
        }
    }
}
