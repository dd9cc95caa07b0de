/*
 * Tests the pieces the jobs rest on: the Message wire format, the loading and saving of the rules
 * file in Core.PortForwarder, and its per-port connection counts. Core.PortForwarder is built with
 * a callback that receives each Message it publishes. The tests record the ToString form of each
 * one, compare the lists, and stop the forwarder in finally so its listeners free their ports.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using RENDARIO.PortForwarder.Other;
using Xunit;
using static RENDARIO.PortForwarder.Tests.Net;

namespace RENDARIO.PortForwarder.Tests {
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests {
        [Fact]
        public void EveryMessageType_SurvivesSendAndReceive() {
            // Every field has its own value, so a swapped or dropped field shows.
            Message[] sent = {
                new MessageAddRedirect(1, "host", 2), new MessageRemoveRedirect(3), new MessageUpdateRedirect(4, 5, "other", 6),
                new MessageUpdateNrConnections(7, 8), new MessageCloseAllConnections(9), new MessageShutdown()
            };
            // All six messages are written back to back into one stream and read back in order, so
            // each Receive must use exactly its own bytes.
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            foreach (Message message in sent) {
                message.Send(bw);
            }
            // Rewind, so reading starts at the first message.
            stream.Position = 0;
            BinaryReader br = new BinaryReader(stream);
            foreach (Message message in sent) {
                Message received = Message.Receive(br);
                // Same type and same text, so Receive chose the right subclass and filled every
                // field.
                Assert.IsType(message.GetType(), received);
                Assert.Equal(message.ToString(), received.ToString());
            }
            // Nothing is left unread, so no message wrote bytes that its Receive skipped.
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void RulesFile_LoadsSkippingBadLines_SavesChanges_AndRefusesAUsedPort() {
            // Only the first and last lines are valid. The others have a non-number port, too few
            // or too many fields, nothing at all, or a non-number destination port. The last
            // line's double spaces still parse, and it is saved with single spaces.
            using (new RulesFile("15031 127.0.0.1 15032", "x 127.0.0.1 15006", "15033 localhost", "15034 localhost 15035 more", "", "15036 localhost y", "15037  localhost  15038")) {
                List<string> published = new List<string>();
                // The constructor loads the file and publishes before it returns, since published
                // is checked at once without waiting.
                Core.PortForwarder portForwarder = new Core.PortForwarder(m => published.Add(m.ToString()));
                try {
                    Assert.Equal(new[] { "MessageAddRedirect [15031 127.0.0.1 15032]", "MessageAddRedirect [15037 localhost 15038]" }, published);
                    // The true argument saves: the new rule is appended and the bad lines are no
                    // longer in the file.
                    portForwarder.AddRedirection(15039, "localhost", 15040, true);
                    Assert.Equal(new[] { "15031 127.0.0.1 15032", "15037 localhost 15038", "15039 localhost 15040" }, RulesFile.Lines);
                    // 15031 is already used, so this add publishes nothing and saves no line, and
                    // both counts stay 3.
                    portForwarder.AddRedirection(15031, "localhost", 15099, true);
                    Assert.Equal(3, published.Count);
                    Assert.Equal(3, RulesFile.Lines.Length);
                    Until(() => new[] { 15031, 15037, 15039 }.All(Listening), "listeners");
                    // Removing with saving leaves the other two rules, in order.
                    portForwarder.RemoveRedirection(15037, true);
                    Assert.Equal(new[] { "15031 127.0.0.1 15032", "15039 localhost 15040" }, RulesFile.Lines);
                } finally {
                    portForwarder.Stop();
                }
            }
        }

        [Fact]
        public void Counts_FollowConnections() {
            using (new RulesFile("15041 127.0.0.1 15042"))
            using (new EchoServer(15042)) {
                List<string> counts = new List<string>();
                // The callback runs on the forwarder's threads, so counts is locked both when
                // adding and when reading the last entry.
                Core.PortForwarder portForwarder = new Core.PortForwarder(m => {
                    lock (counts) {
                        counts.Add(m.ToString());
                    }
                });
                System.Func<string> last = () => {
                    lock (counts) {
                        return counts.Last();
                    }
                };
                try {
                    using (TcpClient first = Connect(15041)) {
                        Ask(first, "a");
                        using (TcpClient second = Connect(15041)) {
                            Ask(second, "b");
                            // Ask makes sure each connection reached the echo server. With both
                            // open the last count is 2, and it falls by one as each client is
                            // disposed: 1, then 0.
                            Until(() => last() == "MessageUpdateNrConnections [15041 2]", "two connections");
                        }
                        Until(() => last() == "MessageUpdateNrConnections [15041 1]", "one connection");
                    }
                    Until(() => last() == "MessageUpdateNrConnections [15041 0]", "no connection");
                } finally {
                    portForwarder.Stop();
                }
            }
        }
    }
}
