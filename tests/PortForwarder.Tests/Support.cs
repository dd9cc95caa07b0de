using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RENDARIO.PortForwarder.UI;
using Xunit;

// The tests share the rules file, the log file and the control port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENDARIO.PortForwarder.Tests {
    /// <summary>
    /// Writes the rules file beside the program under test and puts the old one back.
    /// </summary>
    internal sealed class RulesFile : IDisposable {
        internal static readonly string FileName = typeof(Core.PortForwarder).Assembly.Location + ".conf";
        private readonly string m_Old;

        internal RulesFile(params string[] lines) {
            this.m_Old = File.Exists(FileName) ? File.ReadAllText(FileName) : null;
            File.WriteAllLines(FileName, lines);
        }

        /// <summary>
        /// Empty while the service has the file open for saving.
        /// </summary>
        internal static string[] Lines {
            get {
                try {
                    return File.ReadAllLines(FileName);
                } catch (IOException) {
                    return new string[0];
                }
            }
        }

        public void Dispose() {
            if (this.m_Old == null) {
                File.Delete(FileName);
            } else {
                File.WriteAllText(FileName, this.m_Old);
            }
        }
    }

    /// <summary>
    /// Loopback listener that answers every read with "reply to " and the bytes read.
    /// </summary>
    internal sealed class EchoServer : IDisposable {
        private readonly TcpListener m_Listener;

        internal EchoServer(int port) {
            this.m_Listener = new TcpListener(IPAddress.Loopback, port);
            this.m_Listener.Start();
            new Thread(() => {
                try {
                    while (true) {
                        TcpClient client = this.m_Listener.AcceptTcpClient();
                        new Thread(() => Echo(client)) { IsBackground = true }.Start();
                    }
                } catch (Exception) {
                    // Stopped
                }
            }) { IsBackground = true }.Start();
        }

        private static void Echo(TcpClient client) {
            try {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[1024];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0) {
                    byte[] reply = Encoding.ASCII.GetBytes("reply to " + Encoding.ASCII.GetString(buffer, 0, read));
                    stream.Write(reply, 0, reply.Length);
                }
            } catch (Exception) {
                // Closed
            }
            client.Close();
        }

        public void Dispose() {
            this.m_Listener.Stop();
        }
    }

    internal static class Net {
        internal static void Until(Func<bool> condition, string what) {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition()) {
                Assert.True(DateTime.Now < end, "Timed out waiting for: " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// True when something listens on the port: binding it fails.
        /// </summary>
        internal static bool Listening(int port) {
            try {
                TcpListener probe = new TcpListener(IPAddress.Loopback, port);
                probe.Start();
                probe.Stop();
                return false;
            } catch (SocketException) {
                return true;
            }
        }

        internal static TcpClient Connect(int port) {
            Until(() => Listening(port), "listener on " + port);
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            client.ReceiveTimeout = 10000;
            return client;
        }

        /// <summary>
        /// Sends text and returns the answer, so the connection is known to be forwarded.
        /// </summary>
        internal static string Ask(TcpClient client, string text) {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            client.GetStream().Write(bytes, 0, bytes.Length);
            byte[] buffer = new byte[1024];
            return Encoding.ASCII.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length));
        }

        internal static long LogLength() {
            FileInfo log = new FileInfo(typeof(Core.PortForwarder).Assembly.Location + ".log");
            return log.Exists ? log.Length : 0;
        }

        internal static string LogSince(long start) {
            using (FileStream fs = new FileStream(typeof(Core.PortForwarder).Assembly.Location + ".log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                fs.Position = start;
                return new StreamReader(fs).ReadToEnd();
            }
        }
    }

    /// <summary>
    /// The real window on its own UI thread; its message boxes are read and answered as a user
    /// would.
    /// </summary>
    internal sealed class Window {
        private MainForm m_Form;
        private Thread m_UiThread;

        internal static Window Open() {
            Window window = new Window();
            ManualResetEvent shown = new ManualResetEvent(false);
            window.m_UiThread = new Thread(() => {
                window.m_Form = new MainForm();
                window.m_Form.Shown += (s, e) => shown.Set();
                Application.Run(window.m_Form);
            }) { IsBackground = true };
            window.m_UiThread.SetApartmentState(ApartmentState.STA);
            window.m_UiThread.Start();
            Assert.True(shown.WaitOne(10000), "window shown");
            return window;
        }

        internal bool Gone => !this.m_UiThread.IsAlive;

        internal T Ui<T>(Func<T> f) {
            return (T)this.m_Form.Invoke(f);
        }

        /// <summary>
        /// Waits for a message box, presses its OK and returns its text.
        /// </summary>
        internal static string Message() {
            Form box = null;
            Net.Until(() => {
                try {
                    box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                } catch (InvalidOperationException) {
                    // A form opened or closed meanwhile
                }
                return box != null;
            }, "message box");
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke(new Action(() => box.Controls.OfType<Button>().First().PerformClick()));
            return text;
        }

        /// <summary>
        /// Each rule as "localPort destination destinationPort connections".
        /// </summary>
        internal string[] Rows() {
            return this.Ui(() => ((ListView)this.m_Form.Controls["rules"]).Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
        }

        /// <summary>
        /// Selects the rule of the given local port (if any), fills the three fields (if given)
        /// and presses the button, as a user would; a message box it shows stays open.
        /// </summary>
        internal void Press(string button, string select, params string[] fields) {
            this.m_Form.BeginInvoke(new Action(() => {
                foreach (ListViewItem item in ((ListView)this.m_Form.Controls["rules"]).Items) {
                    item.Selected = item.Text == select;
                }
                string[] names = { "localPort", "destination", "destinationPort" };
                for (int i = 0; i < fields.Length; i++) {
                    this.m_Form.Controls[names[i]].Text = fields[i];
                }
                ((Button)this.m_Form.Controls[button]).PerformClick();
            }));
        }

        internal void CloseNow() {
            if (!this.Gone) {
                this.Ui(() => { this.m_Form.Close(); return 0; });
            }
            // The next window's thread starts only after this one has ended its message loop.
            Net.Until(() => this.Gone, "window closed");
        }
    }
}
