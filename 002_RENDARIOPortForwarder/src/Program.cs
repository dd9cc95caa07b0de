using System;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using RENDARIO.PortForwarder.UI;

namespace RENDARIO.PortForwarder {
    internal static class Program {
        /// <summary>
        /// Started by the service host (mono-service, or the Windows service manager) it runs the
        /// service. Started by a user, or with the argument "/ui" (needed under Mono, where
        /// UserInteractive is always false), it opens the control window.
        /// </summary>
        [STAThread]
        private static void Main(string[] args) {
            if (Environment.UserInteractive || args.Contains("/ui", StringComparer.OrdinalIgnoreCase)) {
                Application.EnableVisualStyles();
                Application.Run(new MainForm());
            } else {
                ServiceBase.Run(new PortForwarderService());
            }
        }
    }
}
