/*
 * Drives the wizard's main window through a Station on the shared UI thread. Status messages are
 * fed straight into the Presenter, and the tests then check what the window's buttons, help links
 * and retry buttons do with them. Each test clicks buttons and answers dialogs through Ui by their
 * captions. Instead of fixed delays, it waits on files, windows or the Presenter's executing flag.
 * This matters because a click that opens a dialog returns before the dialog is answered.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ManagedEnums;
using PrinoVan;
using Xunit;

namespace RAPIDWiz.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StatusLinesShowTimeComponentAndTextWithErrorsInRed()
        {
            using (var station = new Station("Viewer"))
            {
                station.Presenter.NewStatusMessage(RpdCommandType.IPC_XP, MessageType.Info, CommandSet.Network, "all fine");
                station.Presenter.NewStatusMessage(RpdCommandType.IPC_XP, MessageType.Error, CommandSet.Network, "FAILURE: broken");
                // This third message is of the VPN message type, so it goes to the second log
                // only. StatusLines therefore holds two rows, while the copied text still contains
                // the VPN line.
                station.Presenter.NewStatusMessage(RpdCommandType.RUN_OPENVPN_BAT, MessageType.OPENVPN, CommandSet.OpenVpn, "vpn line");

                // List items are UI objects, so they are read on the form's thread through Get.
                // Column 0 holds the time, and columns 1 and 2 hold the component and text that
                // StatusLines joins with a space.
                ListViewItem[] rows = station.Form.Get(() => station.StatusLog.Items.Cast<ListViewItem>().ToArray());
                Assert.Equal(new[] { "Local network all fine", "Local network FAILURE: broken" }, station.StatusLines());
                Assert.True(DateTime.TryParse(rows[0].Text, out _));
                // Colours are compared as ARGB integers because Color equality also compares how
                // the colour was made, such as by name or by value.
                Assert.Equal(Color.FromArgb(255, 51, 51).ToArgb(), rows[1].ForeColor.ToArgb());
                Assert.NotEqual(rows[1].ForeColor.ToArgb(), rows[0].ForeColor.ToArgb());

                Ui.Click(station.Form, "Copy logs");
                string copied = station.Form.Get(() => Clipboard.GetText());
                Assert.Contains("Status log and OpenVPN log messages.", copied);
                // In the copied text, the component name is padded to 20 characters before the
                // message text.
                Assert.Contains("Local network".PadRight(20) + "FAILURE: broken", copied);
                Assert.Contains("vpn line", copied);

                Ui.Click(station.Form, "Clear logs");
                Assert.Empty(station.StatusLines());
                // With both lists empty, Copy logs opens a message box instead of copying. The
                // click is therefore not awaited, and the box is answered by its caption.
                Ui.Click(station.Form, "Copy logs", true);
                Assert.Contains("The log lists are empty", Ui.Answer("Empty lists", "OK"));
            }
        }

        [Fact]
        public void SaveLogsWritesANewFileAndOverwritesOrAppends()
        {
            // The fixed file is deleted first, so the first save creates it and no "Existing file"
            // prompt appears.
            string file = Path.Combine(Path.GetTempPath(), "rapid-saved-log.txt");
            File.Delete(file);
            using (var station = new Station("Viewer"))
            {
                station.Presenter.NewStatusMessage(RpdCommandType.IPC_XP, MessageType.Info, CommandSet.Network, "saved line");
                // Rounds: null means the file is new and there is no prompt; "Yes" overwrites,
                // leaving one header; "No" appends, so the file then holds two headers.
                foreach (string answer in new[] { null, "Yes", "No" })
                {
                    Ui.Click(station.Form, "Save logs", true);
                    Form dialog = Ui.WaitForForm("Save status and OpenVPN log messages");
                    // The target name is typed into the first enabled combo box that accepts free
                    // text.
                    dialog.Do(() => Ui.Controls<ComboBox>(dialog).First(c => c.Enabled && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file);
                    Ui.Click(dialog, "Save", true);
                    if (answer != null)
                    {
                        Ui.Answer("Existing file", answer);
                    }
                    int headers = answer == "No" ? 2 : 1;
                    // Each saved block holds the no-VPN-messages line once, so a complete file
                    // splits into headers + 1 parts. Waiting for that count keeps the test from
                    // reading a half-written file.
                    Ui.WaitFor(() => File.Exists(file) && File.ReadAllText(file).Split(new[] { "No OpenVPN log messages are present." }, StringSplitOptions.None).Length == headers + 1);
                    string saved = File.ReadAllText(file);
                    Assert.Contains("Local network".PadRight(20) + "saved line", saved);
                    // The number of headers is the number of split parts minus one.
                    Assert.Equal(headers, saved.Split(new[] { "RAPID Connection wizard" }, StringSplitOptions.None).Length - 1);
                }
            }
        }

        /// <summary>
        /// Shows a dialog of the main window and clicks one of its links.
        /// </summary>
        private static Form Open(Station station, Func<Form> create, string linkHandler)
        {
            // The dialog is created and shown on the UI thread that owns the main window.
            Form form = station.Form.Get(() => { Form f = create(); f.Show(); return f; });
            Ui.WaitFor(() => form.IsHandleCreated);
            // BeginInvoke needs the handle awaited above. It also returns at once, so the test
            // thread is not blocked by the help window or message box that the private link
            // handler opens. The handler gets null sender and arguments.
            form.BeginInvoke(new Action(() => Ui.Call(form, linkHandler, null, null)));
            return form;
        }

        [Fact]
        public void HelpLinksOpenTheConfiguredPageAndRequestSupportByMail()
        {
            string outbox = Path.Combine(Path.GetTempPath(), "rapid-test-outbox");
            // Sending a support request leaves its files in the directory this variable names. It
            // is emptied first, so the count of two files belongs to this run only.
            System.Environment.SetEnvironmentVariable("MAPI_OUTBOX", outbox);
            if (Directory.Exists(outbox))
            {
                Directory.Delete(outbox, true);
            }
            using (var station = new Station("Viewer"))
            {
                // Each case gives the form to open, the non-public link handler to call, and the
                // page name. The page name ends the help window's caption and names the text file
                // under the config Help directory.
                var cases = new[]
                {
                    Tuple.Create<Func<Form>, string, string>(() => new AuthenticationForm(station.Settings, true), "LnkHelpUserLinkClicked", "NewUser"),
                    Tuple.Create<Func<Form>, string, string>(() => new AuthenticationForm(station.Settings, true), "LnkHelpPasswordLinkClicked", "ForgotPassword"),
                    Tuple.Create<Func<Form>, string, string>(() => new ResultFormTestOK(station.Settings), "LinkLblHelpLinkClicked", "ConnectionTestSuccess")
                };
                foreach (var helpCase in cases)
                {
                    Form form = Open(station, helpCase.Item1, helpCase.Item2);
                    Form page = Ui.WaitForForm("RAPID help - " + helpCase.Item3);
                    string text = page.Get(() => Ui.Controls<TextBox>(page)[0].Text);
                    // The text box shows the file's bare "\n" line ends as "\r\n", so the expected
                    // text is converted before comparing.
                    Assert.Equal(File.ReadAllText(Path.Combine(Settings.ConfigDirPath, "Help", helpCase.Item3 + ".txt")).Replace("\n", "\r\n"), text);
                    if (helpCase.Item3 == "NewUser")
                    {
                        Ui.Click(page, "Request support");
                        // There are two files: the mail itself and its attachment, whose name ends
                        // in "-log.txt".
                        Ui.WaitFor(() => Directory.Exists(outbox) && Directory.GetFiles(outbox).Length == 2);
                        string mail = File.ReadAllText(Directory.GetFiles(outbox).Single(f => !f.EndsWith("-log.txt")));
                        Assert.Contains("To: rapidsupport@helpdesk.example", mail);
                        Assert.Contains("Subject: RAPID support request", mail);
                        Assert.Contains("Attachment: log.txt", mail);
                        Assert.Contains("problem: \"NewUser\"", mail);
                        Assert.Contains("RAPID Connection wizard", File.ReadAllText(Directory.GetFiles(outbox, "*log.txt")[0]));
                    }
                    page.Do(() => page.Close());
                    form.Do(() => form.Close());
                }

                // With the user help page set to empty, the same link shows an error box instead
                // of a help window.
                station.Settings.EngineerPCApplicationHelp.AuthenticationUserHelpPage = "";
                Form unconfigured = Open(station, () => new AuthenticationForm(station.Settings, true), "LnkHelpUserLinkClicked");
                Assert.Contains("No help page is defined", Ui.Answer("Error", "OK"));
                unconfigured.Do(() => unconfigured.Close());
            }
        }

        [Fact]
        public void RetryResetsTheRowsLightAndRunsOnlyItsSet()
        {
            using (var station = new Station("Viewer"))
            {
                // Only the remote-viewer command set runs, so the row's light is expected to turn
                // green.
                station.Presenter.TestCommandSubSet(CommandSet.UltraVncViewer);
                station.WaitForRunEnd();
                var retry = station.Panel<ResultSignPanelRight>("pnlResultActionUVncEngineerPC");
                // The lamp is the private pnlLight panel inside the row's light panel. Its
                // background bitmap carries the light's colour.
                Panel lamp = Ui.Field<Panel>(station.Panel<ResultSignPanelTeamViewer>("pnlResultLightUVncEngineerPC"), "pnlLight");
                Assert.Equal(Station.Green, station.Light("pnlResultLightUVncEngineerPC"));
                // The logs are cleared through the bottom panel's private handler, so every later
                // status line comes from the retry alone.
                station.Form.Do(() => Ui.Call(station.Form.Controls["bottomPanel"], "BtnClearLogsClick", null, null));

                // The click and the pixel read happen in one UI-thread call, so no other window
                // message is handled between them.
                int dim = station.Form.Get(() =>
                {
                    Ui.Controls<Button>(retry).Single().PerformClick();
                    return ((Bitmap)lamp.BackgroundImage).GetPixel(0, 0).ToArgb();
                });
                station.WaitForRunEnd();

                // Right after the click, the retry has reset the light to its grey.
                Assert.Equal(Color.FromArgb(110, 110, 110).ToArgb(), dim);
                string[] lines = station.StatusLines();
                Assert.Contains("TeamViewer Start TeamViewer", lines);
                Assert.Contains("Local network Start check of the local network", lines);
                // Only the row's own set is rerun, so no line starts with the VPN component's
                // name.
                Assert.DoesNotContain(lines, l => l.StartsWith("OpenVPN"));
            }
        }
    }
}
