/*
 * Turns the presenter's list of command steps into a queued run on the command manager. Each step
 * gets a new state processor chosen by its type, and every processor shares the one Settings
 * object. Every local network check is followed by a section end before the next step is queued.
 * Execution starts only after the whole list is queued; stop and disconnect-on-exit are passed
 * straight on to the manager.
 */
using System.Collections.Generic;
using ManagedEnums;
using RAPIDWiz.Environment.RapidEnvironment;

namespace PrinoVan
{
    /// <summary>
    /// Queues the presenter's command lists on the command manager, each command with the state
    /// processor of its type, and closes a section after each local network check.
    /// </summary>
    public class Model : IModel
    {
        public Model(Settings settings)
        {
            // The manager and every processor created later all receive this same Settings
            // instance.
            RpdSettings = settings;
            CommandManager = new CommandManager(settings);
        }

        public Settings RpdSettings { get; }

        /// <summary>
        /// The main window joins the manager's events to the presenter.
        /// </summary>
        public ICommandManager CommandManager { get; }

        public void StartCommandManagerExecution(List<RpdCommandType> commandList)
        {
            // A type listed twice is queued twice, each time with its own processor. Example:
            // [IPC_XP, GEN_TAP32] queues the network check, closes its section, then queues
            // GEN_TAP32 with a Tap32ValStateProcessor.
            foreach (RpdCommandType type in commandList)
            {
                CommandManager.AddCommand(type, CreateStateProcessor(type));
                // Aliases such as CommandTypePingExternal or CommandTypeIDSID have IPC_XP's value,
                // so they also close a section here.
                if (type == RpdCommandType.IPC_XP)
                {
                    CommandManager.AddCommandSectionEnd();
                }
            }
            // This is called after the loop, so the manager holds the full list, section ends
            // included, before it starts.
            CommandManager.StartExecution();
        }

        public void StopCommandManagerExecution()
        {
            CommandManager.StopExecution();
        }

        public void DisconnectOnExit()
        {
            CommandManager.DisconnectOnExit();
        }

        public InstallationType GetInstallationType()
        {
            // The value is read from the environment singleton on each call; the model keeps no
            // copy of it.
            return RapidEnvironment.Instance.Type;
        }

        private ICommandStateProcessor CreateStateProcessor(RpdCommandType type)
        {
            ICommandManager manager = CommandManager;
            // The switch works on the enum value, so an alias picks the same processor as the name
            // it equals. For example, VpnConnect gets OpenVpnConnectStateProcessor.
            switch (type)
            {
                case RpdCommandType.GEN_TAP32: return new Tap32ValStateProcessor(manager, RpdSettings);
                case RpdCommandType.Tap32Inst: return new Tap32InstStateProcessor(manager, RpdSettings);
                case RpdCommandType.CONFIG_OPENVPN: return new VerifyServerUrlStateProcessor(manager, RpdSettings);
                case RpdCommandType.CHECK_OPENVPN: return new VerifyOutboundVpnPortStateProcessor(manager, RpdSettings);
                case RpdCommandType.RUN_OPENVPN_BAT: return new OpenVpnConnectStateProcessor(manager, RpdSettings);
                case RpdCommandType.TEAMVIEWER_CONFIG_VIEWER: return new StartUltraVncViewerStateProcessor(manager, RpdSettings);
                case RpdCommandType.TEAMVIEWER_CONFIG_SERVER: return new VerifyInboundVncPortStateProcessor(manager, RpdSettings);
                case RpdCommandType.CHECK_PORT_FORWARDER: return new VerifyInboundPortRedirectionsStateProcessor(manager, RpdSettings);
                case RpdCommandType.CONFIG_PORT_FORWARDER: return new VerifyOutboundPortRedirectionsStateProcessor(manager, RpdSettings);
                case RpdCommandType.DISC_VNCVIEWER_EXE: return new StopUltraVncViewerStateProcessor(manager, RpdSettings);
                case RpdCommandType.DISC_VNCSERVER_EXE: return new StopTeamViewerCommandStateProcessor(manager, RpdSettings);
                // The generic processor takes the component, which names the step in the status
                // log and picks its retry set, plus the text that names the step.
                case RpdCommandType.IPC_XP: return new CommandStateProcessor(manager, RpdSettings, CommandSet.Network, "check of the local network");
                case RpdCommandType.RAPIDSHAREINST: return new CommandStateProcessor(manager, RpdSettings, CommandSet.UltraVncServer, "installation of the RAPID share");
                case RpdCommandType.MICROSCOPE_CONFIG_TCP: return new CommandStateProcessor(manager, RpdSettings, CommandSet.UltraVncServerMicr, "configuration of the microscope PC");
                case RpdCommandType.PFWDRINST: return new CommandStateProcessor(manager, RpdSettings, CommandSet.PortForwarder, "installation of the Port Forwarder");
                case RpdCommandType.DISC_OPENVPN_TAPMEM: return new CommandStateProcessor(manager, RpdSettings, CommandSet.OpenVpn, "restart of the OpenVPN network adapter");
                case RpdCommandType.IPC_VISTA7: return new CommandStateProcessor(manager, RpdSettings, CommandSet.OpenVpn, "fix of the network adapter order");
                case RpdCommandType.GEN_OPENVPN_BAT: return new CommandStateProcessor(manager, RpdSettings, CommandSet.OpenVpn, "generation of the OpenVPN configuration");
                // Every other value falls here and is logged under OpenVpn with the disconnect
                // text. That includes DISC_OPENVPN_EXE, DISC_FINISH, OPENVPN32_CONNECT and
                // OPENVPN32_DISCONNECT.
                default: return new CommandStateProcessor(manager, RpdSettings, CommandSet.OpenVpn, "disconnect of OpenVPN");
            }
        }
    }
}
