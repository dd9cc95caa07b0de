/*
 * Checks the rules that lie below the window: settings loaded from and saved to the station's ini
 * file, how CommandManager turns results into events and orders, skips and cancels its queue, and
 * how each state processor reports a finished command. It also checks that times are printed with
 * their UTC offset and that LogSaver writes the same text to a file and to the clipboard. Tests
 * that build Settings call Station.Register first, so the registered Viewer's configuration is
 * read. The test that saves settings writes the shipped ini text back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ManagedEnums;
using PrinoVan;
using Xunit;

namespace RAPIDWiz.Tests
{
    /// <summary>
    /// The rules the wizard's jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// When the password is stored, it comes back as "secret" after a reload. When it is not,
        /// it comes back empty.
        /// </summary>
        [Theory]
        [InlineData(true, "secret")]
        [InlineData(false, "")]
        public void SettingsLoadAndSaveKeepingThePasswordOnlyWhenStored(bool store, string passwordAfterReload)
        {
            Station.Register("Viewer");
            // The shipped text is kept so the finally block can restore it, even if an assertion
            // fails midway.
            string shipped = File.ReadAllText(Station.IniFile);
            try
            {
                // A fresh Settings reads the shipped ini, so these asserts pin its default values.
                var settings = new Settings();
                Assert.True(settings.OpenVPNConnectEnabled);
                Assert.Equal(1194, settings.OpenVPNServerPort);
                Assert.Equal(Options.Ask, settings.TapProblemFixOption);
                Assert.Equal(60, settings.VpnConnectionTimeout);
                Assert.Equal("localhost", settings.RAPIDServerSettings.SelectedServerURL);
                Assert.Equal("127.0.0.1", settings.RAPIDServerSettings.RapidServers.Single().IPAddress);
                Assert.Equal("Help/NewUser.txt", settings.EngineerPCApplicationHelp.AuthenticationUserHelpPage);
                Assert.Equal(ResultType.Warning, settings.ResultMapping.Single(m => m.ResultCode == RpdCommandResult.Warning).Type);

                int changed = 0;
                settings.ChangedEv += () => changed++;
                settings.UserName = "engineer";
                settings.Password = "secret";
                settings.StoreSessionPassword = store;
                settings.TapProblemFixOption = Options.Skip;
                Settings.SaveSettingsToFile(settings);

                var reloaded = new Settings();
                // Across the four property sets and the save, ChangedEv was raised exactly once.
                Assert.Equal(1, changed);
                Assert.Equal("engineer", reloaded.UserName);
                // The password reaches the file only when StoreSessionPassword was true.
                Assert.Equal(passwordAfterReload, reloaded.Password);
                Assert.Equal(store, reloaded.StoreSessionPassword);
                Assert.Equal(Options.Skip, reloaded.TapProblemFixOption);
                Assert.Equal("Help/ConnectionTestSuccess.txt", reloaded.InstrumentPCApplicationHelp.ConnectionTestSuccessHelpPage);
                Assert.Equal(settings.ResultMapping.Count, reloaded.ResultMapping.Count);
            }
            finally
            {
                File.WriteAllText(Station.IniFile, shipped);
            }
        }

        /// <summary>
        /// Registers a Viewer and builds a manager on fresh settings. Each outcome event is
        /// recorded as a word followed by the command type or the result, so tests can compare
        /// ordered strings.
        /// </summary>
        private static CommandManager NewManager(List<string> events)
        {
            Station.Register("Viewer");
            var manager = new CommandManager(new Settings());
            manager.CommandResultOkEv += t => events.Add("ok " + t);
            manager.CommandResultWarningEv += (t, r) => events.Add("warning " + r);
            manager.CommandResultErrorEv += (t, r) => events.Add("error " + r);
            manager.CommandCanceledEv += t => events.Add("canceled " + t);
            return manager;
        }

        /// <summary>
        /// Warning and SuccessStateAlreadyLoaded show as the settings' mapping says. The VPN error
        /// code has no mapping and must therefore show as an error.
        /// </summary>
        [Theory]
        [InlineData(RpdCommandResult.Ok, "ok")]
        [InlineData(RpdCommandResult.Warning, "warning")]
        [InlineData(RpdCommandResult.SuccessStateAlreadyLoaded, "ok")]
        [InlineData(RpdCommandResult.OPENVPNERROR, "error")]
        public void ResultsShowAsTheSettingsMapThemAndUnmappedOnesAsErrors(RpdCommandResult result, string shown)
        {
            var events = new List<string>();
            CommandManager manager = NewManager(events);
            // HandleResult is not public, so it is invoked by reflection. It must raise exactly
            // one event.
            Ui.Call(manager, "HandleResult", RpdCommandType.IPC_XP, result);
            Assert.StartsWith(shown + " ", events.Single());
        }

        [Fact]
        public void TheQueueSkipsToTheSectionEndInsertsAtTheFrontAndCancelsTheRestAfterAStop()
        {
            var events = new List<string>();
            CommandManager manager = NewManager(events);
            // Every queued step is a plain CommandStateProcessor for the given set.
            Func<CommandSet, ICommandStateProcessor> step = set => new CommandStateProcessor(manager, new Settings(), set, "step");
            manager.AddCommand(RpdCommandType.IPC_VISTA7, step(CommandSet.OpenVpn));
            manager.AddCommand(RpdCommandType.GEN_OPENVPN_BAT, step(CommandSet.OpenVpn));
            manager.AddCommandSectionEnd();
            manager.AddCommand(RpdCommandType.RAPIDSHAREINST, step(CommandSet.UltraVncServer));
            // InsertCommand puts Tap32Inst in front of IPC_VISTA7. That makes four commands; the
            // section-end marker is not counted.
            manager.InsertCommand(RpdCommandType.Tap32Inst, step(CommandSet.OpenVpn));
            Assert.Equal(RpdCommandType.Tap32Inst, manager.GetNextCommandType());
            Assert.Equal(4, manager.GetCommandCount());

            // Skipping drops everything up to and including the first section end, which leaves
            // only RAPIDSHAREINST.
            manager.SkipSectionExecution();
            Assert.Equal(RpdCommandType.RAPIDSHAREINST, manager.GetNextCommandType());
            Assert.Equal(1, manager.GetCommandCount());

            manager.AddCommand(RpdCommandType.MICROSCOPE_CONFIG_TCP, step(CommandSet.UltraVncServerMicr));
            manager.AddCommandSectionEnd();
            manager.AddCommand(RpdCommandType.PFWDRINST, step(CommandSet.PortForwarder));
            // Every started command triggers a stop request, so the run halts after its first
            // command.
            manager.CommandStartedEv += t => manager.StopExecution();
            Assert.True(manager.StartExecution());
            Assert.True(manager.Canceled);
            // The command that was already running still finishes as ok. Both commands still
            // queued are reported as canceled, and the queue ends empty.
            Assert.Equal(new[] { "ok " + RpdCommandType.RAPIDSHAREINST, "canceled " + RpdCommandType.MICROSCOPE_CONFIG_TCP, "canceled " + RpdCommandType.PFWDRINST }, events);
            Assert.Equal(0, manager.GetCommandCount());
        }

        /// <summary>
        /// Columns: the processor, the result it receives, the result it must report, whether it
        /// skips the rest of the current section, whether it stops the run, and a fragment of its
        /// message. For example, stopping the remote-control service reports Ok for every one of
        /// its three inputs.
        /// </summary>
        [Theory]
        [InlineData(typeof(StopTeamViewerCommandStateProcessor), RpdCommandResult.ServiceNotFound, RpdCommandResult.Ok, false, false, "WRN: TeamViewer service not found")]
        [InlineData(typeof(StopTeamViewerCommandStateProcessor), RpdCommandResult.SuccessStateAlreadyLoaded, RpdCommandResult.Ok, false, false, "INF: TeamViewer service already stopped.")]
        [InlineData(typeof(StopTeamViewerCommandStateProcessor), RpdCommandResult.TEAMVIEWERERROR, RpdCommandResult.Ok, false, false, "RESULT: Stopped TeamViewer")]
        [InlineData(typeof(VerifyOutboundPortRedirectionsStateProcessor), RpdCommandResult.Warning, RpdCommandResult.Warning, true, false, "FAILURE: At least one of redirection destinations")]
        [InlineData(typeof(VerifyOutboundPortRedirectionsStateProcessor), RpdCommandResult.Canceled, RpdCommandResult.Canceled, true, false, "FAILURE: No redirections are available")]
        [InlineData(typeof(VerifyOutboundPortRedirectionsStateProcessor), RpdCommandResult.OPENVPNERROR, RpdCommandResult.OPENVPNERROR, true, false, "FAILURE: At least one of outbound redirection ports")]
        [InlineData(typeof(VerifyOutboundPortRedirectionsStateProcessor), RpdCommandResult.Ok, RpdCommandResult.Ok, false, false, "SUCCESS: All outbound redirection ports")]
        [InlineData(typeof(VerifyOutboundVpnPortStateProcessor), RpdCommandResult.OPENVPNERROR, RpdCommandResult.OPENVPNERROR, false, true, "Finished verification of open outbound VPN port")]
        [InlineData(typeof(VerifyOutboundVpnPortStateProcessor), RpdCommandResult.Ok, RpdCommandResult.Ok, false, false, "Finished verification of open outbound VPN port")]
        [InlineData(typeof(StartUltraVncViewerStateProcessor), RpdCommandResult.TeamViewerStartFailure, RpdCommandResult.TeamViewerStartFailure, true, false, "FAILURE: The TeamViewer application was started")]
        [InlineData(typeof(StartUltraVncViewerStateProcessor), RpdCommandResult.TeamViewerNotInstalled, RpdCommandResult.TeamViewerNotInstalled, true, false, "FAILURE: The TeamViewer application could not be started")]
        [InlineData(typeof(StartUltraVncViewerStateProcessor), RpdCommandResult.TeamViewerStartEmptyPassword, RpdCommandResult.TeamViewerStartEmptyPassword, true, false, "because an empty password was supplied")]
        [InlineData(typeof(StartUltraVncViewerStateProcessor), RpdCommandResult.TeamViewerAutomationLibraryImportFailure, RpdCommandResult.TeamViewerAutomationLibraryImportFailure, true, false, "because the executable can not be found")]
        [InlineData(typeof(StartUltraVncViewerStateProcessor), RpdCommandResult.Ok, RpdCommandResult.Ok, false, false, "SUCCESS: The TeamViewer application started successfully")]
        public void StateProcessorsReportSkipAndStopAsTheirRulesSay(Type processorType, RpdCommandResult result, RpdCommandResult reported, bool skipsSection, bool stopsRun, string message)
        {
            CommandManager manager = NewManager(new List<string>());
            var settings = new Settings();
            // Two commands separated by a section end. A skip drops the first and leaves a count
            // of 1; otherwise the count stays 2.
            manager.AddCommand(RpdCommandType.IPC_VISTA7, new CommandStateProcessor(manager, settings, CommandSet.OpenVpn, "step"));
            manager.AddCommandSectionEnd();
            manager.AddCommand(RpdCommandType.PFWDRINST, new CommandStateProcessor(manager, settings, CommandSet.PortForwarder, "step"));
            // Each processor type is created through its constructor taking the manager and the
            // settings.
            var processor = (StateProcessorBase)Activator.CreateInstance(processorType, manager, settings);
            var messages = new List<string>();
            var results = new List<RpdCommandResult>();
            processor.CommandMessageEv += (t, messageType, set, text) => messages.Add(text);
            processor.CommandResultEv += (t, r) => results.Add(r);

            processor.HandleCommandFinished(RpdCommandType.CONFIG_PORT_FORWARDER, result);

            // Exactly one result is reported.
            Assert.Equal(new[] { (int)reported }, results.Select(r => (int)r));
            Assert.Equal(skipsSection ? 1 : 2, manager.GetCommandCount());
            Assert.Equal(stopsRun, manager.Canceled);
            Assert.Contains(messages, m => m.Contains(message));
        }

        [Theory]
        [InlineData("Asia/Kolkata", "(UTC +5:30)")]
        [InlineData("America/St_Johns", "(UTC -3:30)")]
        [InlineData("Etc/UTC", "(UTC 0:00)")]
        public void TimesShowTheirOffsetFromUtc(string zone, string offset)
        {
            string old = System.Environment.GetEnvironmentVariable("TZ");
            // TZ sets the zone, and ClearCachedData makes TimeZoneInfo.Local read it again.
            // Without that call, the zone of an earlier test would stay cached.
            System.Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            try
            {
                var time = new DateTime(2026, 1, 15, 10, 0, 0, DateTimeKind.Local);
                // Expected form: the time's default string, two spaces, then the offset in
                // parentheses as signed hours:minutes. The half-hour zones check the minutes
                // (+5:30, -3:30), and a zero offset carries no sign.
                Assert.Equal(time + "  " + offset, new MyDateTime(time).ToString());
            }
            finally
            {
                // The old zone is restored and the cache cleared again, so later tests see the
                // usual local time.
                System.Environment.SetEnvironmentVariable("TZ", old);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void LogSaverWritesTheSameTextToAFileAndTheClipboard()
        {
            // Both savers get the same call sequence: header, timed line, section end, untimed
            // line.
            Action<LogSaver> write = saver =>
            {
                saver.AddMainSectionHeader();
                saver.AddLine(new DateTime(2026, 1, 15, 10, 0, 0), "OpenVPN".PadRight(20) + "line");
                saver.AddSubSectionEnd();
                saver.AddLine("no time");
            };
            string file = Path.GetTempFileName();
            var fileSaver = new LogSaver();
            Assert.True(fileSaver.OpenFile(file, false));
            write(fileSaver);
            fileSaver.CloseFile();

            // Clipboard access needs an STA thread with a message loop. A plain form gives the
            // test a control on Ui's thread to run the clipboard session there.
            Form uiThread = Ui.Show(() => new Form());
            string copied = uiThread.Get(() =>
            {
                var clipboardSaver = new LogSaver();
                // A session without lines only clears the clipboard.
                clipboardSaver.OpenClipBoard();
                clipboardSaver.CloseClipBoard();
                clipboardSaver.OpenClipBoard();
                write(clipboardSaver);
                clipboardSaver.CloseClipBoard();
                return Clipboard.GetText();
            });
            uiThread.Do(() => uiThread.Close());

            // The header's time is the time of writing, so the texts are compared from its next line.
            string saved = File.ReadAllText(file).Replace("\r\n", "\n");
            // Text is compared from the first "RENDARIO RAPID" on, skipping the header's time of
            // writing.
            Func<string, string> afterTime = text => text.Substring(text.IndexOf("RENDARIO RAPID"));
            Assert.Equal(afterTime(saved), afterTime(copied.Replace("\r\n", "\n")));
            string stamp = new MyDateTime(new DateTime(2026, 1, 15, 10, 0, 0)).ToString().PadRight(40);
            // A timed line is its stamp padded to 40 characters, then the component padded to 20,
            // then the text. A section end is a row of equals signs between blank lines, and an
            // untimed line is written as given.
            Assert.Contains("\n" + stamp + "OpenVPN             line\n\n==================================================\n\nno time\n", saved);
            // The header ends with the version of the assembly that contains LogSaver.
            Assert.Contains("RENDARIO RAPID Connection wizard " + typeof(LogSaver).Assembly.GetName().Version, saved);
        }
    }
}
