using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace RENDARIO.PortForwarder {
    /// <summary>
    /// Appends timestamped lines to one log file shared by the service and the control window.
    /// </summary>
    internal static class Logger {
        /// <summary>
        /// Log file sits next to the executable, named after it with ".log" appended.
        /// </summary>
        private static readonly string m_LogFileName = Assembly.GetExecutingAssembly().Location + ".log";
        private static readonly object m_Lock = new object();

        internal static void Log(string message) {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Thread.CurrentThread.ManagedThreadId}] {message}{Environment.NewLine}";
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            lock (m_Lock) {
                try {
                    // FileShare.ReadWrite lets the service and a window append to the same file.
                    using (FileStream fs = new FileStream(m_LogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) {
                        fs.Write(bytes, 0, bytes.Length);
                    }
                } catch (Exception) {
                    // A failed log line must not stop the program
                }
            }
        }

        internal static void LogException(string message, Exception exp) {
            Log($"{message}: {exp}");
        }
    }
}
