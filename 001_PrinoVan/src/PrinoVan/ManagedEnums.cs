namespace ManagedEnums
{
    /// <summary>
    /// The station role of this PC, as the RAPID installation registers it. Engineer and Unknown are
    /// the names some files use for Viewer and Undefined.
    /// </summary>
    public enum InstallationType
    {
        Undefined,
        Viewer,
        Server,
        Microscope,
        Supervisor,
        Supporter,
        AMP,
        Rdp,
        Engineer = Viewer,
        Unknown = Undefined
    }

    /// <summary>
    /// The wizard's command steps. The values start at 1, so the 0 a process tracker reports for an
    /// unknown process is no command. The names after Tap32Inst are the ones the status panels use
    /// for the same steps.
    /// </summary>
    public enum RpdCommandType
    {
        DISC_OPENVPN_BAT = 1,
        DISC_OPENVPN_TAPMEM,
        DISC_OPENVPN_EXE,
        GEN_TAP32,
        IPC_VISTA7,
        GEN_OPENVPN_BAT,
        CONFIG_OPENVPN,
        IPC_XP,
        RUN_OPENVPN_BAT,
        CHECK_OPENVPN,
        TEAMVIEWER_CONFIG_VIEWER,
        TEAMVIEWER_CONFIG_SERVER,
        RAPIDSHAREINST,
        MICROSCOPE_CONFIG_TCP,
        PFWDRINST,
        CHECK_PORT_FORWARDER,
        CONFIG_PORT_FORWARDER,
        DISC_FINISH,
        DISC_VNCVIEWER_EXE,
        DISC_VNCSERVER_EXE,
        OPENVPN32_CONNECT,
        OPENVPN32_DISCONNECT,
        Tap32Inst,

        VerifyServiceRegistration = CONFIG_OPENVPN,
        VpnConnect = RUN_OPENVPN_BAT,
        VpnDisconnect = DISC_OPENVPN_BAT,
        EnabeWinLogin = TEAMVIEWER_CONFIG_SERVER,
        DisableWinLogin = DISC_VNCSERVER_EXE,
        CommandTypeOpenVpnKill = DISC_OPENVPN_BAT,
        CommandTypeOpenVpnInstall = GEN_TAP32,
        CommandTypeOpenVpnCopy = GEN_OPENVPN_BAT,
        CommandTypeOpenVpnConnect = RUN_OPENVPN_BAT,
        CommandTypeOpenVpnGetAdapterIP = CHECK_OPENVPN,
        CommandTypeFixNicOrder = IPC_VISTA7,
        CommandTypeTeamViewerGetIDPassword = TEAMVIEWER_CONFIG_VIEWER,
        CommandTypePingExternal = IPC_XP,
        CommandTypePingInternal = IPC_XP,
        CommandTypeProxyConfig = IPC_XP,
        CommandTypeVPNInternalServer = IPC_XP,
        CommandTypeIDSID = IPC_XP
    }

    public enum RpdCommandResult
    {
        Undefined,
        Ok,
        Warning,
        Canceled,
        ServiceNotFound,
        SuccessStateAlreadyLoaded,
        TeamViewerStartFailure,
        TeamViewerNotInstalled,
        TeamViewerStartEmptyPassword,
        TeamViewerAutomationLibraryImportFailure,
        RpdProcessExited,
        TEAMVIEWERERROR,
        OPENVPNERROR,
        User_Cancel,
        Success = Ok,
        CommandEnumOK = Ok
    }

    /// <summary>
    /// Where a message goes: the status log (errors in red), the OpenVPN log, or nowhere shown. The
    /// state processors' names all reach the status log.
    /// </summary>
    public enum MessageType
    {
        STATUSINFO,
        STATUSERROR,
        OPENVPN,
        SERIAL,
        CONFIGREAD,
        Error = STATUSERROR,
        Information = STATUSINFO,
        Info = STATUSINFO,
        Debug = STATUSINFO,
        Ok = STATUSINFO,
        Warning = STATUSINFO,
        FormattedTrailingOneBlankLine = STATUSINFO
    }

    /// <summary>
    /// The component a step belongs to, which names it in the status log and picks the set a
    /// retry runs.
    /// </summary>
    public enum CommandSet
    {
        NoneAction,
        Network,
        OpenVpn,
        PortForwarder,
        UltraVncServer,
        UltraVncServerMicr,
        UltraVncViewer,
        Script,
        ScriptPreAndPost,
        CommandSetNetwork = Network,
        NetworkActions = Network,
        CommandSetOpenVpn = OpenVpn,
        CommandSetUVnc = UltraVncViewer,
        UltraVnc = UltraVncViewer,
        UVncSettings = UltraVncServer,
        TeamviewerAction = UltraVncServer,
        VerifyInboundVnc = UltraVncServer,
        Elevated = OpenVpn,
        Standard = OpenVpn,
        ClientAccess = PortForwarder,
        VerifyOutboundRedirections = PortForwarder
    }

    public enum VpnConnectionState
    {
        Undefined,
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        Restarting
    }

    /// <summary>
    /// How a result shows on a status light.
    /// </summary>
    public enum ResultType
    {
        None,
        Warning,
        Error,
        ResultOK = None,
        ResultWarning = Warning,
        ResultFail = Error
    }
}
