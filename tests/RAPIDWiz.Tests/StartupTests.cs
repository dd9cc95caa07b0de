using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RAPIDWiz.Tests
{
    /// <summary>
    /// Starts RAPIDWiz.exe as its own process on the test display and reads its windows by their
    /// X window names with xdotool.
    /// </summary>
    public class StartupTests
    {
        private static string Xdotool(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        private static string WaitForWindow(string name)
        {
            string window = "";
            Ui.WaitFor(() => (window = Xdotool("search --onlyvisible --name \"^" + name + "$\"")).Length > 0);
            return window.Split('\n')[0];
        }

        private static Process StartWizard(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RAPIDWiz.exe");
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false });
        }

        [Theory]
        [InlineData(null, "", "RAPID not installed")]
        [InlineData("Viewer", "missing ini", "Ini file not present")]
        [InlineData("Viewer", "/help", "Command line options")]
        public void StartupRefusesAndExits(string type, string arguments, string caption)
        {
            Station.Register(type);
            string moved = Station.IniFile + ".moved";
            if (arguments == "missing ini")
            {
                File.Move(Station.IniFile, moved);
            }
            using (Process wizard = StartWizard(arguments))
            {
                try
                {
                    WaitForWindow(caption);
                    Xdotool("mousemove --window " + WaitForWindow("OK") + " 5 5 click 1");
                    Assert.True(wizard.WaitForExit(10000));
                }
                finally
                {
                    if (!wizard.HasExited)
                    {
                        wizard.Kill();
                    }
                    if (File.Exists(moved))
                    {
                        File.Move(moved, Station.IniFile);
                    }
                }
            }
        }

        [Theory]
        [InlineData("Viewer", true)]
        [InlineData("Server", false)]
        public void StartupOpensTheStationsPanel(string type, bool engineerPanel)
        {
            Station.Register(type);
            using (Process wizard = StartWizard(""))
            {
                try
                {
                    WaitForWindow("RAPID Connection Wizard");
                    WaitForWindow("     TeamViewer");
                    if (engineerPanel)
                    {
                        WaitForWindow("     OpenVPN to RAPID server");
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                        Assert.Empty(Xdotool("search --onlyvisible --name \"OpenVPN to RAPID server\""));
                    }
                }
                finally
                {
                    wizard.Kill();
                }
            }
        }
    }
}
