/*
 * Starts the wizard executable under mono as a separate process and checks, through xdotool window
 * searches, which windows it opens for a given registry setup and command line. Window ids that
 * already existed before the start are excluded, so only windows of the new process count. Each
 * test either waits for the process to exit or kills it, and puts back an ini file it moved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            // Output is read to the end before WaitForExit, so a full output pipe cannot stall
            // xdotool.
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                // The Trim also drops the final newline, so Windows gets no empty last entry.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        private static string[] Windows(string name)
        {
            // xdotool prints one window id per line. The name is a regular expression, so callers
            // anchor it with ^ and $.
            return Xdotool("search --onlyvisible --name \"" + name + "\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Waits for a window of that name that was not there before; windows of the tests' own
        /// wizard windows may still be about.
        /// </summary>
        private static string WaitForNewWindow(string name, string[] before)
        {
            string window = null;
            Ui.WaitFor(() => (window = Windows(name).Except(before).FirstOrDefault()) != null);
            return window;
        }

        private static Process StartWizard(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RAPIDWiz.exe");
            // The path is quoted, so a base directory containing spaces stays one argument to
            // mono.
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false });
        }

        /// <summary>
        /// Cases: no registry key gives "not installed"; a moved ini gives "not present"; /help
        /// shows the command line options. Each refusal waits for OK.
        /// </summary>
        [Theory]
        [InlineData(null, "", "RAPID not installed")]
        [InlineData("Viewer", "missing ini", "Ini file not present")]
        [InlineData("Viewer", "/help", "Command line options")]
        public void StartupRefusesAndExits(string type, string arguments, string caption)
        {
            // A null type deletes the registry key, so the wizard finds no installation.
            Station.Register(type);
            string moved = Station.IniFile + ".moved";
            // Left behind by a crashed run
            File.Delete(moved);
            if (arguments == "missing ini")
            {
                File.Move(Station.IniFile, moved);
            }
            // OK buttons already on screen are recorded, so the click goes to the new process's
            // button.
            string[] okButtons = Windows("^OK$");
            using (Process wizard = StartWizard(arguments))
            {
                try
                {
                    WaitForNewWindow("^" + caption + "$", new string[0]);
                    // The click lands 5 pixels into the new OK window, and the wizard then has 10
                    // seconds to exit.
                    Xdotool("mousemove --window " + WaitForNewWindow("^OK$", okButtons) + " 5 5 click 1");
                    Assert.True(wizard.WaitForExit(10000));
                }
                finally
                {
                    if (!wizard.HasExited)
                    {
                        wizard.Kill();
                    }
                    // The moved ini is put back even when an assertion failed.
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
            // Matching windows are recorded before the start, so only those of the new process
            // count.
            string[] windows = Windows("^RAPID Connection Wizard$");
            string[] rows = Windows("TeamViewer$");
            string[] openVpnRows = Windows("OpenVPN to RAPID server$");
            using (Process wizard = StartWizard(""))
            {
                try
                {
                    WaitForNewWindow("^RAPID Connection Wizard$", windows);
                    WaitForNewWindow("TeamViewer$", rows);
                    if (engineerPanel)
                    {
                        WaitForNewWindow("OpenVPN to RAPID server$", openVpnRows);
                    }
                    else
                    {
                        // The absence of a window can only be checked after a pause. This one
                        // second gives a Server station time to show the engineer's VPN row, if it
                        // ever would.
                        System.Threading.Thread.Sleep(1000);
                        Assert.Empty(Windows("OpenVPN to RAPID server$").Except(openVpnRows));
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
