/*
 * Runs the port-forwarding service and its control window end to end. Each test writes a rules
 * file, starts a PortForwarderService and talks to it through real sockets: a plain client on the
 * control port, or the window on its own UI thread. The control port streams Message objects: an
 * add and a zero count for each loaded rule, then a new count on every connect and disconnect. The
 * service works on other threads, so the tests wait with Until for listeners, rows, the saved file
 * and the log. Each test stops the service in finally, because the tests share the files and the
 * control port.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using RENDARIO.PortForwarder.Other;
using Xunit;
using static RENDARIO.PortForwarder.Tests.Net;

namespace RENDARIO.PortForwarder.Tests {
    /// <summary>
    /// The jobs of the service and the window, through the classes as the program joins them.
    /// </summary>
    public class JobTests {
        [Fact]
        public void Service_ForwardsByTheRulesFile_AndLogsIt() {
            // The log file outlives each test, so its length is taken first and LogSince later
            // reads only what this test wrote.
            long logStart = LogLength();
            // Two valid rules and one whose local port "x" is not a number. Only 15002 has an echo
            // server, so the rule for 15003 points at a port where nothing listens.
            using (new RulesFile("15001 127.0.0.1 15002", "15003 localhost 15004", "x 127.0.0.1 15006"))
            using (new EchoServer(15002)) {
                PortForwarderService service = new PortForwarderService();
                service.StartForwarding();
                try {
                    using (TcpClient window = Connect(PortForwarderService.ControlPort)) {
                        BinaryReader br = new BinaryReader(window.GetStream());
                        // Exactly an add and a zero count for each valid rule, in file order; the
                        // "x" line adds nothing between them.
                        Assert.Equal(new[] {
                            "MessageAddRedirect [15001 127.0.0.1 15002]", "MessageUpdateNrConnections [15001 0]",
                            "MessageAddRedirect [15003 localhost 15004]", "MessageUpdateNrConnections [15003 0]"
                        }, Enumerable.Range(0, 4).Select(i => Message.Receive(br).ToString()));
                        Until(() => Listening(15003), "listener on 15003");
                        using (TcpClient refused = Connect(15003)) {
                            // Nothing listens at 15004: the client is closed, not left waiting.
                            Assert.Equal(0, refused.GetStream().Read(new byte[16], 0, 16));
                        }
                        // Ask returns only after the echo server answered, so the connection is
                        // known to be forwarded before its count is read.
                        using (TcpClient client = Connect(15001)) {
                            Assert.Equal("reply to ping", Ask(client, "ping"));
                            // No rule came from the bad line: the next message is the new count.
                            Assert.Equal("MessageUpdateNrConnections [15001 1]", Message.Receive(br).ToString());
                        }
                        // Disposing the client sends the count back to 0 as the next control
                        // message.
                        Assert.Equal("MessageUpdateNrConnections [15001 0]", Message.Receive(br).ToString());
                    }
                } finally {
                    // In finally, so the listeners and the control port are freed even when an
                    // assertion fails.
                    service.StopForwarding();
                }
            }
            string log = LogSince(logStart);
            Assert.Contains("Created Redirection 15001 to 127.0.0.1:15002", log);
            Assert.Contains("Created Redirection 15003 to localhost:15004", log);
            // The client line goes on with its source port, which varies, so only the prefix is
            // checked.
            Assert.Contains("Client connected: 127.0.0.1:", log);
        }

        [Fact]
        public void Window_ShowsAndChangesTheRulesOfTheRunningService() {
            using (new RulesFile("15011 127.0.0.1 15012", "15013 localhost 15014"))
            using (new EchoServer(15012)) {
                PortForwarderService service = new PortForwarderService();
                service.StartForwarding();
                // The window connects to the control port as it opens. Without a listener it shows
                // the "does not answer" box, as the last test shows.
                Until(() => Listening(PortForwarderService.ControlPort), "control port");
                Window form = Window.Open();
                try {
                    // Rows read "local destination port count", and both rules start at 0
                    // connections.
                    Until(() => form.Rows().SequenceEqual(new[] { "15011 127.0.0.1 15012 0", "15013 localhost 15014 0" }), "both rules listed");
                    using (TcpClient client = Connect(15011)) {
                        Ask(client, "hello");
                        Until(() => form.Rows()[0] == "15011 127.0.0.1 15012 1", "count 1");
                    }
                    Until(() => form.Rows()[0] == "15011 127.0.0.1 15012 0", "count back to 0");

                    // With no row selected, "add" takes the three fields as a new rule, pointing
                    // at the echo server's port.
                    form.Press("add", null, "15015", "127.0.0.1", "15012");
                    Until(() => form.Rows().Contains("15015 127.0.0.1 15012 0"), "added rule listed");
                    Until(() => Listening(15015), "listener on the added port");
                    // The service saves the file after it announces the change.
                    Until(() => RulesFile.Lines.Contains("15015 127.0.0.1 15012"), "added rule saved");

                    // "update" selects the row of 15015 and replaces its local port and
                    // destination. The row count must stay 3, so the rule was changed rather than
                    // added.
                    form.Press("update", "15015", "15016", "localhost", "15012");
                    Until(() => form.Rows().Contains("15016 localhost 15012 0") && form.Rows().Length == 3, "edited rule listed");
                    Assert.False(Listening(15015));
                    Until(() => Listening(15016), "listener on the edited port");
                    // The saved file keeps the first two rules in order, with the edited rule
                    // last.
                    Until(() => RulesFile.Lines.SequenceEqual(new[] { "15011 127.0.0.1 15012", "15013 localhost 15014", "15016 localhost 15012" }), "edited rule saved");

                    form.Press("remove", "15016");
                    Until(() => form.Rows().Length == 2, "removed rule gone");
                    Assert.False(Listening(15016));
                    Until(() => RulesFile.Lines.SequenceEqual(new[] { "15011 127.0.0.1 15012", "15013 localhost 15014" }), "removed rule saved");

                    using (TcpClient client = Connect(15011)) {
                        Ask(client, "hello");
                        Until(() => form.Rows()[0] == "15011 127.0.0.1 15012 1", "count 1");
                        // Closing connections on 15011 ends the forwarded client: its read returns
                        // 0 at end of stream instead of failing after the 10 s ReceiveTimeout. The
                        // listener itself stays.
                        form.Press("closeConnections", "15011");
                        Assert.Equal(0, client.GetStream().Read(new byte[16], 0, 16));
                        Until(() => form.Rows()[0] == "15011 127.0.0.1 15012 0", "count 0 after closing");
                        Assert.True(Listening(15011));
                    }

                    // A fresh start point, so the "Received " lines counted below come only from
                    // the bad add and the next click.
                    long logStart = LogLength();
                    // "abc" as local port makes the window show a box saying the ports must be
                    // numbers; Message presses its OK and returns the text.
                    form.Press("add", null, "abc", "127.0.0.1", "15012");
                    Assert.Contains("must be numbers", Window.Message());
                    // Only the next click reaches the service.
                    form.Press("closeConnections", "15011");
                    Until(() => LogSince(logStart).Contains("Received MessageCloseAllConnections [15011]"), "close message");
                    // One "Received " line only, the close message, so the bad add never reached
                    // the service.
                    Assert.Single(LogSince(logStart).Split('\n'), l => l.Contains("Received "));
                    Assert.Equal(2, form.Rows().Length);
                } finally {
                    // CloseNow waits for the UI thread to end, so the next window starts its own
                    // message loop.
                    form.CloseNow();
                    service.StopForwarding();
                }
            }
        }

        [Fact]
        public void Window_SaysWhenTheServiceIsNotRunning_AndClosesWhenItStops() {
            // With no service running, the window shows a box; once it is answered the window
            // closes by itself.
            Window form = Window.Open();
            Assert.Contains("does not answer", Window.Message());
            Until(() => form.Gone, "window closed");

            using (new RulesFile("15021 127.0.0.1 15022")) {
                PortForwarderService service = new PortForwarderService();
                service.StartForwarding();
                Until(() => Listening(PortForwarderService.ControlPort), "control port");
                form = Window.Open();
                Until(() => form.Rows().Length == 1, "rule listed");
                // Stopping the service drops the control connection, and the window must then
                // close without a box.
                service.StopForwarding();
                // A message box would keep the window open.
                Until(() => form.Gone, "window closed by the service");
            }
        }
    }
}
