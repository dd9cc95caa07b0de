/*
 * Turns user requests into ordered lists of RpdCommandType values, hands each list to the model to
 * run on a background thread, and relays progress back to views through events. FullExecute,
 * Disconnect and the subset Execute methods all build a list and pass it to ExecuteCommands.
 * ExecuteCommands refuses a second run while bExecuting is set, and the asynchronous completion
 * callback clears that flag. The public callbacks CommandStarted, CommandResultOk,
 * CommandResultError, CommandResultWarning, CommandCanceled, NetworkSettingsAvailable and
 * NewStatusMessage turn command types into VPN state changes, per-command result events and status
 * lines. A view receives none of this until RegisterView has wired its handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using ManagedEnums;
using RAPIDWiz.ConfigUpdater;
using RAPIDWiz.Environment.RapidEnvironment;

namespace PrinoVan
{
  /// <summary>
  /// Keeps no reference to any view; views are reached only through the events below, so any number
  /// of views, or none, can be attached.
  /// </summary>
  public class Presenter
  {
    public event EventHandler<StringEventArgs> StatusMessageEv;
    public event EventHandler<CommandStartedEventArgs> CommandExecutionSequenceStartedEv;
    /// <summary>
    /// Raised from CommandManagerExecutionCompleted, which runs as the BeginInvoke callback on a
    /// thread pool thread, so handlers are not called on the UI thread.
    /// </summary>
    public event EventHandler CommandExecutionSequenceCompletedEv;
    public event EventHandler<CommandResultEventArgs> CommandBusyEv;
    public event EventHandler<CommandResultEventArgs> CommandErrorEv;
    public event EventHandler<CommandResultEventArgs> CommandWarningEv;
    public event EventHandler<CommandResultEventArgs> CommandOkEv;
    public event EventHandler<VpnConnectionChangedEventArgs> VpnConnectionStateChangedEv;
    public event EventHandler<StringEventArgs> VpnIPAddressChangedEv;
    public event EventHandler ResetUIEv;
    
    /// <summary>
    /// Re-entry guard: set in ExecuteCommands before the model starts and cleared only at the end
    /// of CommandManagerExecutionCompleted, so at most one command list runs at a time through this
    /// presenter.
    /// </summary>
    bool bExecuting;
    readonly IModel model;

    public Presenter( IModel model )
    {
      this.model = model;
    }

    // ================================================================================================================
    public void RegisterView(IView view)
    {
      // Each call adds one more subscription per event, so registering the same view twice makes
      // each handler run twice, and UnregisterView must then be called twice to detach it fully.
      StatusMessageEv += view.CommandStatusMessageEvent;
      CommandExecutionSequenceCompletedEv += view.CommandExecutionCompletedEvent;
      CommandExecutionSequenceStartedEv += view.CommandExecutionStartedEvent;

      VpnConnectionStateChangedEv += view.ConnectionStateVpnChanged;
      VpnIPAddressChangedEv       += view.IPAddressVpnChanged;

      CommandBusyEv    += view.CommandExecutionBusy;
      CommandErrorEv   += view.CommandExecutionError;
      CommandWarningEv += view.CommandExecutionWarning;
      CommandOkEv      += view.CommandExecutionOK;
      
      ResetUIEv += view.ResetUIEvent;
    }

    public void UnregisterView(IView view)
    {
      // Must mirror RegisterView exactly; an event added there but not removed here keeps the view
      // reachable from the presenter.
      StatusMessageEv -= view.CommandStatusMessageEvent;
      CommandExecutionSequenceCompletedEv -= view.CommandExecutionCompletedEvent;
      CommandExecutionSequenceStartedEv -= view.CommandExecutionStartedEvent;

      VpnConnectionStateChangedEv -= view.ConnectionStateVpnChanged;
      VpnIPAddressChangedEv       -= view.IPAddressVpnChanged;

      CommandBusyEv    -= view.CommandExecutionBusy;
      CommandErrorEv   -= view.CommandExecutionError;
      CommandWarningEv -= view.CommandExecutionWarning;
      CommandOkEv      -= view.CommandExecutionOK;
      
      ResetUIEv -= view.ResetUIEvent;
    }

    // ================================================================================================================
    public void DisconnectOnExit()
    {
      // Forwards straight to the model without checking bExecuting, so it can be called while a
      // command list is still running.
      model.DisconnectOnExit();
    }

    // ================================================================================================================
    public Settings RpdSettings => model.RpdSettings;

    // ================================================================================================================
    public void FullExecute()
    {
      //First Clear process tracker
      ProcessTracker.Instance.Clear();
      
      // Invoke  
      ResetUIEv?.Invoke(this, new EventArgs());
      
      // Commands run in list order. In each VPN block the DISC_ commands come first and
      // CHECK_OPENVPN follows RUN_OPENVPN_BAT, and CHECK_OPENVPN is the only type for which
      // NetworkSettingsAvailable publishes an address.
      var cmdList = new List<RpdCommandType>();

      switch(RapidEnvironment.Instance.Type)
      {
        case InstallationType.Viewer:
        {
          // With VPN enabled a viewer gets 11 commands, otherwise 4; TEAMVIEWER_CONFIG_VIEWER
          // followed by IPC_XP ends both branches.
          if (RpdSettings.OpenVPNConnectEnabled)
          {
            cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.DISC_OPENVPN_TAPMEM);
            cmdList.Add(RpdCommandType.GEN_TAP32);
            cmdList.Add(RpdCommandType.IPC_VISTA7);
            cmdList.Add(RpdCommandType.GEN_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.CONFIG_OPENVPN);
            cmdList.Add(RpdCommandType.IPC_XP);
            cmdList.Add(RpdCommandType.RUN_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.CHECK_OPENVPN); 
            cmdList.Add(RpdCommandType.TEAMVIEWER_CONFIG_VIEWER);
            cmdList.Add(RpdCommandType.IPC_XP);
          }
          else
          {
            cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.IPC_XP);
            cmdList.Add(RpdCommandType.TEAMVIEWER_CONFIG_VIEWER);
            cmdList.Add(RpdCommandType.IPC_XP);
          }
        }
        break;  

        case InstallationType.Server:
        {
          // The VPN part (10 commands, or 2 without VPN) is followed by the same three server
          // commands in both cases, giving 13 or 5 in total.
          if (RpdSettings.OpenVPNConnectEnabled)
          {
            cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.DISC_OPENVPN_TAPMEM);
            cmdList.Add(RpdCommandType.GEN_TAP32);
            cmdList.Add(RpdCommandType.IPC_VISTA7);
            cmdList.Add(RpdCommandType.GEN_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.CONFIG_OPENVPN);
            cmdList.Add(RpdCommandType.IPC_XP);
            cmdList.Add(RpdCommandType.RUN_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.CHECK_OPENVPN);
            cmdList.Add(RpdCommandType.IPC_XP);
          }
          else
          {
            cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.IPC_XP);
          }
          cmdList.Add(RpdCommandType.TEAMVIEWER_CONFIG_SERVER);
          cmdList.Add(RpdCommandType.RAPIDSHAREINST);
          cmdList.Add(RpdCommandType.IPC_XP);
        }
        break;      

        // Ignores OpenVPNConnectEnabled: a microscope always gets this 5-command list, which is
        // the same list a server gets with VPN disabled.
        case InstallationType.Microscope:
        {
          cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
          cmdList.Add(RpdCommandType.IPC_XP);
          cmdList.Add(RpdCommandType.TEAMVIEWER_CONFIG_SERVER);
          cmdList.Add(RpdCommandType.RAPIDSHAREINST);
          cmdList.Add(RpdCommandType.IPC_XP);
        }
        break;

        // Builds on the server sequence and adds MICROSCOPE_CONFIG_TCP and the three port
        // forwarder commands, giving 19 commands with VPN and 11 without.
        case InstallationType.Supervisor:
        {
          if (RpdSettings.OpenVPNConnectEnabled )
          {
            cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.DISC_OPENVPN_TAPMEM);
            cmdList.Add(RpdCommandType.GEN_TAP32);
            cmdList.Add(RpdCommandType.IPC_VISTA7);
            cmdList.Add(RpdCommandType.GEN_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.CONFIG_OPENVPN);
            cmdList.Add(RpdCommandType.IPC_XP);
            cmdList.Add(RpdCommandType.RUN_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.CHECK_OPENVPN);
            cmdList.Add(RpdCommandType.IPC_XP);
          }
          else
          {
            cmdList.Add(RpdCommandType.DISC_OPENVPN_BAT);
            cmdList.Add(RpdCommandType.IPC_XP);
          }
          cmdList.Add(RpdCommandType.TEAMVIEWER_CONFIG_SERVER);
          cmdList.Add(RpdCommandType.RAPIDSHAREINST);
          cmdList.Add(RpdCommandType.IPC_XP);
          cmdList.Add(RpdCommandType.MICROSCOPE_CONFIG_TCP);
          cmdList.Add(RpdCommandType.IPC_XP);
          cmdList.Add(RpdCommandType.PFWDRINST);
          cmdList.Add(RpdCommandType.CHECK_PORT_FORWARDER);
          cmdList.Add(RpdCommandType.CONFIG_PORT_FORWARDER);
          cmdList.Add(RpdCommandType.IPC_XP);
        }
        break;

        // Undefined leaves the list empty, but it is still passed on, so the start event fires and
        // the model is called with no commands.
        case InstallationType.Undefined:
        break;
      }

      ExecuteCommands( cmdList, false );
    }
    
    // ================================================================================================================
    public void Disconnect()
    {
      //First Clear process tracker
      ProcessTracker.Instance.Clear();
      
      //Reset ConfigUpdateSerivce
      RAPIDWiz.ConfigUpdater.ConfigUpdateSvc.Instance().Reset();

      // Invoke  
      ResetUIEv?.Invoke(this, new EventArgs());
      
      var cmdList = new List<RpdCommandType>();

      // DISC_FINISH is always first; with an Undefined installation it is the only command.
      // CommandResultError maps its failure to VPN Connected and CommandResultOk maps its success
      // to Disconnected.
      cmdList.Add(RpdCommandType.DISC_FINISH);

      // The viewer stops its viewer, every other defined station its server.
      switch( RapidEnvironment.Instance.Type )
      {
        case InstallationType.Viewer:
          cmdList.Add(RpdCommandType.DISC_VNCVIEWER_EXE);
          
          break;

        case InstallationType.Undefined:
          break;

        default:
          cmdList.Add(RpdCommandType.DISC_VNCSERVER_EXE);
          
          break;
      }

      ExecuteCommands( cmdList, false );
    }

    // ================================================================================================================
    public bool TestCommandSubSet(CommandSet commandSet)
    {
      // Returns false only for sets with no subset routine, such as Script or ScriptPreAndPost.
      // True means a run was requested, not that it started, since ExecuteCommands refuses
      // requests while busy.
      bool bRetVal = true;

      switch( commandSet )
      {
        // Network runs the whole FullExecute sequence, not a network-only list.
        case CommandSet.Network:             ExecuteSetNetwork();            break;
        case CommandSet.OpenVpn:             ExecuteSetOpenVPN();            break;
        case CommandSet.UltraVncServer:      ExecuteSetUltraVNCServer();     break;
        case CommandSet.UltraVncServerMicr:  ExecuteSetUltraVNCServerMicroscope();     break;
        case CommandSet.UltraVncViewer:      ExecuteSetUltraVNCViewer();     break;
        case CommandSet.PortForwarder:       ExecuteSetPortForwarder();      break;
          
        default:
          bRetVal = false;
          break;
      }

      return bRetVal;
    }

    // ================================================================================================================
    void ExecuteSetOpenVPN()
    {
      //First Clear process tracker
      ProcessTracker.Instance.Clear();
      
      // Like FullExecute, and unlike the other subsets, this clears the tracker, but it raises no
      // ResetUIEv. It only runs and checks the VPN, adding the viewer configuration on viewer
      // stations.
      var cmdList = new List<RpdCommandType>();

      cmdList.Add(RpdCommandType.RUN_OPENVPN_BAT);
      cmdList.Add(RpdCommandType.CHECK_OPENVPN);

      if (RapidEnvironment.Instance.Type == InstallationType.Viewer)
      {
        cmdList.Add( RpdCommandType.TEAMVIEWER_CONFIG_VIEWER );
        cmdList.Add( RpdCommandType.IPC_XP );
      }

      ExecuteCommands(cmdList, false);
    }

    // ================================================================================================================
    void ExecuteSetNetwork()
    {
      FullExecute();
    }

    // ================================================================================================================
    void ExecuteSetUltraVNCServerMicroscope()
    {
      // Neither clears the tracker nor resets the UI; these two commands match the microscope part
      // of the supervisor sequence in FullExecute.
      var cmdList = new List<RpdCommandType>();

      cmdList.Add(RpdCommandType.MICROSCOPE_CONFIG_TCP);
      cmdList.Add(RpdCommandType.IPC_XP);
      
      ExecuteCommands(cmdList, false);
    }

    // ================================================================================================================
    void ExecuteSetUltraVNCServer()
    {
      // Same three commands that end the server sequence in FullExecute.
      var cmdList = new List<RpdCommandType>();

      cmdList.Add( RpdCommandType.TEAMVIEWER_CONFIG_SERVER);
      cmdList.Add( RpdCommandType.RAPIDSHAREINST);
      cmdList.Add( RpdCommandType.IPC_XP );
      
      ExecuteCommands(cmdList, false);
    }
	
    // ================================================================================================================
    void ExecuteSetPortForwarder()
    {
      // Same four commands that end the supervisor sequence in FullExecute.
      var cmdList = new List<RpdCommandType>();

      cmdList.Add(RpdCommandType.PFWDRINST);
      cmdList.Add(RpdCommandType.CHECK_PORT_FORWARDER );
      cmdList.Add(RpdCommandType.CONFIG_PORT_FORWARDER );
      cmdList.Add(RpdCommandType.IPC_XP );
      
      ExecuteCommands(cmdList, false);
    }


    // ================================================================================================================
    void ExecuteSetUltraVNCViewer()
    {
      // Same two commands that follow the VPN part of the viewer sequence in FullExecute.
      var cmdList = new List<RpdCommandType>();

      cmdList.Add(RpdCommandType.TEAMVIEWER_CONFIG_VIEWER);
      cmdList.Add(RpdCommandType.IPC_XP);
      
      ExecuteCommands(cmdList, false);
    }

    // ================================================================================================================
    public void ExecuteCommands( List<RpdCommandType> commandList, bool bShowWaitForm )
    {
      // A request made while a list is running is dropped, not queued: a modal message box is
      // shown and the caller is not told.
      if( bExecuting == false )
      {
        // Fires before bExecuting is set and before the model starts, so views hear of the run
        // before any command callback. bShowWaitForm is only passed on in the event args, and
        // every caller in this class passes false.
        if( CommandExecutionSequenceStartedEv != null )
          CommandExecutionSequenceStartedEv(this, new CommandStartedEventArgs( bShowWaitForm ));

        bExecuting = true;

        // BeginInvoke runs StartCommandManagerExecution on a thread pool thread and returns at
        // once. The delegate itself is passed as the async state so the callback can call
        // EndInvoke on the same instance.
        Action<List<RpdCommandType>> cmdExecution = model.StartCommandManagerExecution;
        cmdExecution.BeginInvoke(commandList, CommandManagerExecutionCompleted, cmdExecution);
      }
      else
      {
        MessageBoxEx.Show( "Command execution is already busy!", " Error", true, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    // ================================================================================================================
    public void CancelCommandExecution()
    {
      // Only asks the model to stop; bExecuting stays set until the running list's completion
      // callback clears it.
      model.StopCommandManagerExecution();
    }
    
    // ================================================================================================================
    void CommandManagerExecutionCompleted( IAsyncResult ar )
    {
      // Runs on the thread pool thread once the model's method has returned or thrown.
      if( ar == null ) throw new ArgumentNullException("ar");

      var cmdExecution = ar.AsyncState as Action<List<RpdCommandType>>;
      Trace.Assert(cmdExecution != null, "Invalid object type");

      // Announced before EndInvoke, so views see completion even when the run failed, and any
      // failure text follows as a status message. bExecuting is still true while these handlers
      // run, so ExecuteCommands called from them is refused.
      if( CommandExecutionSequenceCompletedEv != null )
        CommandExecutionSequenceCompletedEv(this, new EventArgs());

      // Reset the password if not set to be stored
      if( RpdSettings.StoreSessionPassword == false )
      {
        // Runs after every list, failed or not, so a password not marked for storage lasts for one
        // execution only.
        RpdSettings.Password = "";
      }

      // EndInvoke rethrows any exception from the model here. It is shown as a failure in the
      // status log, and bExecuting is cleared all the same so that later runs are accepted.
      try
      {
        cmdExecution.EndInvoke(ar);
      }
      catch( Exception ex )
      {
        // ScriptPreAndPost maps to an empty component name in NewStatusMessage, and
        // default(RpdCommandType) is the enum's zero value.
        NewStatusMessage(default(RpdCommandType), MessageType.Error, CommandSet.ScriptPreAndPost, "FAILURE: " + ex.Message);
      }

      bExecuting = false;
    }

    // ================================================================================================================
    public void NewStatusMessage(RpdCommandType type, MessageType messageType, CommandSet commandSet, string message)
    {
      // With no subscribers nothing is formatted and the message is dropped; this check also
      // covers the string overload, which raises the event without one.
      if (StatusMessageEv != null)
      {
        var strComponent = "";

        // Maps the command set to a component name for display. For UltraVncServer the label
        // depends on the station type and carries a suffix on a supervisor; ScriptPreAndPost and
        // any unlisted set keep the empty string.
        switch( commandSet )
        {
          case CommandSet.Network:
            strComponent = "Local network";
            break;

          case CommandSet.OpenVpn:
            strComponent = "OpenVPN";
            break;

          case CommandSet.PortForwarder:
            strComponent = "Port Forwarder";
            break;

          case CommandSet.UltraVncServer:
            strComponent = RapidEnvironment.Instance.Type == InstallationType.Supervisor ? "TeamViewer (Sup. PC)" : "TeamViewer";
            break;

          case CommandSet.UltraVncServerMicr:
            strComponent = "TeamViewer (Micr. PC)";
            break;

          case CommandSet.UltraVncViewer:
            strComponent = "TeamViewer";
            break;

          case CommandSet.Script:
            strComponent = "TeamViewer";
            break;

          case CommandSet.ScriptPreAndPost:
            break;
        }

        NewStatusMessage(type, messageType, strComponent, message);
      }
    }

    // ================================================================================================================
    public void NewStatusMessage(RpdCommandType type, MessageType messageType, 
      string component, string message)
    {
      // Raises the event with no null check, so calling this overload directly while nothing is
      // subscribed throws NullReferenceException.
      StatusMessageEv(this, new StringEventArgs(type, messageType, component, message));
    }

    // ================================================================================================================
    public void CommandStarted(RpdCommandType type)
    {
      // Maps the three VPN command types to the transitional states Connecting, Restarting and
      // Disconnecting. Every command type, VPN or not, then produces a busy event with an
      // Undefined result.
      if( type == RpdCommandType.OPENVPN32_CONNECT )
      {
        if (VpnConnectionStateChangedEv != null)
          VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Connecting));
      }
      else if( type == RpdCommandType.DISC_OPENVPN_TAPMEM )
      {
        if (VpnConnectionStateChangedEv != null)
          VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Restarting));
      }
      else if( type == RpdCommandType.OPENVPN32_DISCONNECT )
      {
        if (VpnConnectionStateChangedEv != null)
          VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Disconnecting));
      }

      if (CommandBusyEv != null)
      {
        CommandBusyEv(this, new CommandResultEventArgs(type, RpdCommandResult.Undefined));
      }
    }

    // ================================================================================================================
    public void CommandCanceled(RpdCommandType type)
    {
      // Only a canceled OPENVPN32_CONNECT has an effect: the VPN state goes back to Undefined. No
      // result event is raised for any canceled command.
      if (type == RpdCommandType.OPENVPN32_CONNECT)
      {
        if (VpnConnectionStateChangedEv != null)
          VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Undefined));
      }
    }

    // ================================================================================================================
    public void CommandResultError(RpdCommandType type, RpdCommandResult result)
    {
      // Failures of RUN_OPENVPN_BAT, OPENVPN32_CONNECT, DISC_OPENVPN_TAPMEM and
      // OPENVPN32_DISCONNECT set the VPN state to Disconnected; failures of DISC_OPENVPN_EXE and
      // DISC_FINISH set it to Connected. Other types leave the state alone, and the error event
      // fires for every type.
      switch( type )
      {
        case RpdCommandType.RUN_OPENVPN_BAT:
        case RpdCommandType.OPENVPN32_CONNECT:
        case RpdCommandType.DISC_OPENVPN_TAPMEM:
        case RpdCommandType.OPENVPN32_DISCONNECT:
        {
          if (VpnConnectionStateChangedEv != null)
            VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Disconnected));
        }
        break;

        case RpdCommandType.DISC_OPENVPN_EXE:
        case RpdCommandType.DISC_FINISH:
        {
          if (VpnConnectionStateChangedEv != null)
            VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Connected));
        }
        break;
      }

      if (CommandErrorEv != null)
      {
        CommandErrorEv(this, new CommandResultEventArgs(type, result));
      }
    }

    // ================================================================================================================
    public void CommandResultWarning(RpdCommandType type, RpdCommandResult result)
    {
      // Warnings never change the VPN state; they only forward the type and result.
      if (CommandWarningEv != null)
      {
        CommandWarningEv(this, new CommandResultEventArgs(type, result));
      }
    }

    // ================================================================================================================
    public void CommandResultOk(RpdCommandType type)
    {
      // Success of RUN_OPENVPN_BAT or OPENVPN32_CONNECT means Connected, and success of
      // DISC_OPENVPN_EXE, DISC_FINISH or OPENVPN32_DISCONNECT means Disconnected. The ok event
      // always carries RpdCommandResult.Ok.
      switch( type )
      {
        case RpdCommandType.RUN_OPENVPN_BAT:
        case RpdCommandType.OPENVPN32_CONNECT:
        {
          if (VpnConnectionStateChangedEv != null)
            VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Connected));
        }
        break;

        case RpdCommandType.DISC_OPENVPN_EXE:
        case RpdCommandType.DISC_FINISH:
        case RpdCommandType.OPENVPN32_DISCONNECT:
        {
          if (VpnConnectionStateChangedEv != null)
            VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Disconnected));
        }
        break;
      }

      if (CommandOkEv != null)
      {
        CommandOkEv(this, new CommandResultEventArgs(type, RpdCommandResult.Ok));
      }
    }
    
    // ================================================================================================================
    public void NetworkSettingsAvailable( RpdCommandType type, NetworkSettings settings )
    {
      // Only CHECK_OPENVPN results are used, and only while the address event has a listener;
      // without such a listener the VPN state is not updated either.
      if( type == RpdCommandType.CHECK_OPENVPN )
      {
        if( VpnIPAddressChangedEv != null )
        {
          // Exactly one IP entry counts as connected: that address is published under the VPN
          // component name and the state becomes Connected.
          if (settings != null && settings.IpEntries.Count == 1)
          {
            VpnIPAddressChangedEv(
              this, new StringEventArgs(type, MessageType.Info, "OpenVPN", settings.IpEntries[0].ipAddress));
          
            if (VpnConnectionStateChangedEv != null)
              VpnConnectionStateChangedEv(this, new VpnConnectionChangedEventArgs(VpnConnectionState.Connected));
          }
          else
          {
            // Every other case clears the shown address. Only an empty entry list also sets
            // Disconnected; null settings, or two entries, leave the VPN state as it was.
            VpnIPAddressChangedEv(this, new StringEventArgs(type, MessageType.Info, "", ""));

            if (settings != null && settings.IpEntries.Count == 0)
            {
              if (VpnConnectionStateChangedEv != null)
                VpnConnectionStateChangedEv(
                  this, new VpnConnectionChangedEventArgs(VpnConnectionState.Disconnected));
            }
          }
        }
      }
    }
  }
}
