/*
 * Application entry point that runs a chain of start-up checks, each gated by the execute flag,
 * and opens MainForm only if all of them pass. The checks cover a single instance (via a named
 * mutex), administrator rights, a valid installation according to RapidEnvironment, the
 * version-specific ini file, the port forwarder service on supervisor stations, screen resolution
 * and the command line. A failed check shows a message box and skips every later one. The released
 * flag records whether this process got the mutex, so only the instance that took it releases it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using log4net;
using ManagedEnums;
using RAPIDWiz.Environment.RapidEnvironment;

namespace PrinoVan
{
  static class Program
  {
    /// <summary>
    /// Compared exactly with ServiceName in GetPortForwarderService.
    /// </summary>
    private const string PortForwarderServiceName = "Brimerel Scientific Port Forwarder";
    
    internal static readonly ILog StatusLogger = LogManager.GetLogger("StatusLogger");
    internal static readonly ILog OpenVpnLogger = LogManager.GetLogger("OpenVpnLogger");
    
    /// <summary>
    /// Created when Program is first used, with initial ownership requested; the WaitOne in Main
    /// decides whether this process is the running instance.
    /// </summary>
    private static readonly Mutex SingleInstanceMutex = new Mutex(true, "{712B147F-2FA9-4ecd-A221-6B8CB4ECDC24}");
    
    [STAThread]
    static void Main(string[] args)
    {
      // initialize environment
      RapidEnvironment.CreateFromRegistry();
      
      var minimized = false;
      // Stays true unless another instance holds the mutex; in that case it must not be released,
      // since ReleaseMutex throws when the thread does not own it.
      var released = true;

      // prevent multiple instances of the RAPIDWizard
      var execute = SingleInstanceMutex.WaitOne(TimeSpan.Zero, true);
      // A second instance does not start: it broadcasts WM_SHOW_APPLICATION to other applications
      // and every later check is skipped.
      if( !execute ) 
      {
        // BSM_APPLICATIONS
        var recipients = 8;
        // BSF_IGNORECURRENTTASK | BSF_POSTMESSAGE | BSF_ALLOWSFW
        Native.BroadcastSystemMessage(
          0x92, 
          ref recipients, 
          Native.WM_SHOW_APPLICATION, 
          0, 
          0);

        released = false;
      }

      // RAPIDWiz requires administrator rights
      if (execute)
      {
        // IsAdministrator returns false on any exception, so an error reading the identity is
        // handled like missing rights.
        execute = IsAdministrator();
        if (!execute)
        {
          MessageBox.Show(
            "Administrator rights are required to run this application!\nThe application will exit now.",
            "No Administrator rights",
            MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
      }
      
      // RAPIDWiz requires valid RAPID installation
      if (execute)
      {
        execute = RapidEnvironment.Instance.ValidInstallation;
        if (!execute)
        {
          MessageBox.Show(
            "No valid RAPID installation has been detected on this system.\nThe application will exit now.",
            "RAPID not installed",
            MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
      }
      
      // check for the ini file
      if (execute)
      {
        var execPath = Application.ExecutablePath;
        var iniPath = Path.GetDirectoryName(execPath);
        // For Version v the expected file is Config\Settings v.ini beside the executable; note the
        // space before the version.
        iniPath = Path.Combine(iniPath, "Config", "Settings " + RapidEnvironment.Instance.Version + ".ini");
        if (!File.Exists(iniPath))
        {
          MessageBox.Show(
            "The required ini file\n" + iniPath + "\nwas not detected. The application will exit now.",
            "Ini file not present",
            MessageBoxButtons.OK,
            MessageBoxIcon.Stop);

          execute = false;
        }
      }

      // check if Port Forwarder service is installed on supervisor PC only
      if (execute && RapidEnvironment.Instance.Type == InstallationType.Supervisor)
      {
        // Installs and starts the service only when it is absent, and start-up ends if either step
        // fails. A service that is already installed is not started here.
        if (GetPortForwarderService() == null)
        {
          execute = InstallAndStartPortForwarderService();
        }
        else
        {
          StatusLogger.Info("Skipping Port Forwarder service installation as it is already installed");
        }
      }
      
      // if the screen resolution is lower than 1024x768 warn the user
      if (execute)
      {
        // With prompt set, a low resolution asks Yes/No and No ends start-up; an adequate
        // resolution passes without a message.
        execute = CheckMainScreenResolution(null, true);
      }
      
      if (execute)
      {
        Application.SetCompatibleTextRenderingDefault(false);

        // parse the command line arguments
        for (var i=0; i<args.Length; i++)
        {
          // Arguments are matched exactly and case-sensitively, and unknown ones are ignored. A
          // help switch shows the options and ends the application without opening the form.
          if (args[i].Equals("/minimized"))
          {
            minimized = true;
          }
          else if (args[i].Equals("/?") || args[i].Equals("/h") || args[i].Equals("/help"))
          {
            MessageBox.Show(
                    "Command line options:\r\n/minimized : Starts the application in the system tray (minimized)\r\n/?,/h,/help : Shows this message box.",
                    "Command line options",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);

            execute = false;
            break;
          }
        }
      }
      
      if (execute)
      {
        try
        {
          // Application.Run blocks until the main form closes; the mutex is released after that,
          // and also when the run ends with ObjectDisposedException.
          Application.Run(new MainForm(minimized));
          SingleInstanceMutex.ReleaseMutex ();
        }
        catch (ObjectDisposedException)
        {
          SingleInstanceMutex.ReleaseMutex ();
        }
      }
      else if (released)
      {
        SingleInstanceMutex.ReleaseMutex ();
      }

      // kill the whole application...
      Application.Exit ();
    }

    /// <summary>
    /// Any exception while querying the current Windows identity counts as not being an
    /// administrator.
    /// </summary>
    private static bool IsAdministrator() {
      try {
        return new WindowsPrincipal( WindowsIdentity.GetCurrent() ).IsInRole( WindowsBuiltInRole.Administrator );
      } catch( UnauthorizedAccessException ) {
        return false;
      } catch( Exception ) {
        return false;
      }
    }

    /// <summary>
    /// Returns false only when prompt is true and the user answers No. Without prompt the message
    /// offers only OK and the result is always true.
    /// </summary>
    private static bool CheckMainScreenResolution(Control owner = null, bool prompt = false)
    {
      Screen screen;
      try
      {
        // Uses the owner's screen, or else the screen of the process main window; if that lookup
        // throws, the primary screen is used.
        screen = (owner != null) 
          ? Screen.FromControl(owner) 
          : Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
      }
      catch (Exception e)
      {
        Console.WriteLine(e);
        screen = Screen.PrimaryScreen;
      }
      var resolution = screen.Bounds;
      // A screen fails if either dimension is below the minimum: 1280x720 fails on height, while
      // 1024x768 passes.
      if (resolution.Width < 1024 || resolution.Height < 768)
      {
        string message = 
          "The minimum supported screen resolution for this application is 1024x768\nThe current resolution is {0}x{1}.\nThe application can therefore not show itself correctly.";
        // The size shown in the message is the primary screen's, which may differ from the screen
        // that was checked.
        resolution = Screen.PrimaryScreen.Bounds;
        message = string.Format(message, resolution.Width, resolution.Height);
        if (prompt)
        {
          message += "\n\nDo you still want to continue?";
        }
        
        var buttons = prompt ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
        var result = MessageBoxEx.Show(
          owner, message, "Screen resolution too low", buttons, MessageBoxIcon.Stop);
        if (prompt)
        {
          return (result == DialogResult.Yes);
        }
      }
      return true;
    }
    
    private static ServiceController GetPortForwarderService()
    {
      var services = ServiceController.GetServices();
      return services.FirstOrDefault(s => s.ServiceName == PortForwarderServiceName);
    }

    private static bool InstallAndStartPortForwarderService()
    {
      StatusLogger.Info("Could not detect Port Forwarder service. Installing...");

      try
      {
        // The executable is looked for in a PortForwarder folder one level above the application's
        // base directory.
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "PortForwarder", "PortForwarder.exe");
        // Installs the assembly's service installer in the same way installutil does; any failure
        // shows a message and returns false, which ends start-up in Main.
        System.Configuration.Install.ManagedInstallerClass.InstallHelper(new string[] {path});
        StatusLogger.Info("Successfully installed Port Forwarder service");
      }
      catch (Exception e)
      {
        StatusLogger.Error("Unexpected exception occurred while installing Port Forwarder service", e);
        MessageBox.Show(
          "Unexpected exception occurred while installing Port Forwarder service. Check the logs for details.", 
          "Port Forwarder service not installed",
          MessageBoxButtons.OK, MessageBoxIcon.Stop);
        return false;
      }

      // The start is only attempted after a successful install.
      return StartPortForwarderService();
    }
    
    private static bool StartPortForwarderService()
    {
      StatusLogger.Info("Starting Port Forwarder service");
      
      // Looks the service up again, since it should now exist after the install.
      var service = GetPortForwarderService();
      if (service == null)
      {
        StatusLogger.Error("Failed to start Port Forwarder service as it could not be found");
        MessageBox.Show(
          "Failed to start Port Forwarder service as it could not be found", 
          "Port Forwarder service not started",
          MessageBoxButtons.OK, MessageBoxIcon.Stop);
        return false;
      }
      
      // Running, StartPending and ContinuePending all count as already running, so Start is not
      // called a second time.
      if (new List<ServiceControllerStatus>
      {
        ServiceControllerStatus.Running,
        ServiceControllerStatus.StartPending,
        ServiceControllerStatus.ContinuePending
      }.Contains(service.Status))
      {
        StatusLogger.Info("Port Forwarder service is already running");
      }
      else
      {
        try
        {
          // Start only requests the start and does not wait for Running, so a start that fails
          // later is not seen here.
          service.Start();
          StatusLogger.Info("Successfully started Port Forwarder service");
        }
        catch (Exception e)
        {
          StatusLogger.Error("Unexpected exception occurred while starting Port Forwarder service", e);
          MessageBox.Show(
            "Unexpected exception occurred while starting Port Forwarder service. Check the logs for details.", 
            "Port Forwarder service not started",
            MessageBoxButtons.OK, MessageBoxIcon.Stop);
          return false;
        }
      }

      return true;
    }
  }
}
