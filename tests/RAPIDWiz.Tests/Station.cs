/*
 * Sets up the station the wizard runs on: registry values for an installation type and the ini
 * file beside the test binaries. It opens MainForm on the shared UI thread and exposes its
 * Presenter and Settings, plus readers for status rows, row lights and panel texts that reach
 * private fields by reflection. Dispose closes the form, waits until it is disposed and writes
 * back the ini text read when the station was made, so settings a test changed do not carry into
 * the next test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using PrinoVan;
using RAPIDWiz.Environment.RapidEnvironment;

namespace RAPIDWiz.Tests
{
    /// <summary>
    /// A station as the RAPID installer leaves it (registry values, the shipped ini file) with the
    /// wizard's main window open on it.
    /// </summary>
    internal sealed class Station : IDisposable
    {
        public static readonly string IniFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Settings 5.ini");
        /// <summary>
        /// Read in the field initializer, before the form can write the file, and written back in
        /// Dispose.
        /// </summary>
        private readonly string shippedIni = File.ReadAllText(IniFile);

        public MainForm Form { get; }
        public Presenter Presenter { get; }
        public Settings Settings { get; }

        /// <summary>
        /// The registry is written before the form is built, so MainForm starts as this type. The
        /// configure callback then edits the Presenter's own Settings.
        /// </summary>
        public Station(string type, Action<Settings> configure = null, bool minimized = false)
        {
            Register(type);
            Form = Ui.Show(() => new MainForm(minimized));
            Presenter = Ui.Field<Presenter>(Form, "presenter");
            Settings = Presenter.RpdSettings;
            configure?.Invoke(Settings);
        }

        /// <summary>
        /// A Viewer whose Connect has run against the VPN server, with the credentials given.
        /// </summary>
        public static Station ConnectedViewer(TcpListener vpnServer, Action<Settings> configure = null)
        {
            var station = new Station("Viewer", s =>
            {
                // The listener from VpnServer is bound to port 0, so the port comes from its
                // endpoint after it started.
                s.OpenVPNServerPort = ((IPEndPoint)vpnServer.LocalEndpoint).Port;
                s.TapProblemFixOption = Options.Reinstall;
                s.UserName = "engineer";
                s.Password = "secret";
                configure?.Invoke(s);
            });
            Ui.Click(station.Form, "Connect");
            station.WaitForRunEnd();
            return station;
        }

        public static void Register(string type)
        {
            // Flushed at once, so that a wizard started as a process reads the values.
            if (type == null)
            {
                // The false argument makes the delete succeed even when the key is absent.
                Registry.LocalMachine.DeleteSubKeyTree(RapidEnvironment.RegistryKey, false);
            }
            else
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RapidEnvironment.RegistryKey))
                {
                    key.SetValue("InstallationType", type);
                    key.SetValue("Version", "5");
                    key.Flush();
                }
            }
            // The environment is read again from the registry, so in-process code sees the new
            // type.
            RapidEnvironment.CreateFromRegistry();
        }

        /// <summary>
        /// ARGB values to compare with the pixel that Light returns.
        /// </summary>
        public static readonly int Green = Color.FromArgb(0, 170, 0).ToArgb();
        public static readonly int Red = Color.FromArgb(220, 0, 0).ToArgb();

        public static TcpListener VpnServer()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            return server;
        }

        /// <summary>
        /// The TeamViewer process the stand-in command library started last.
        /// </summary>
        public static Process TeamViewer()
        {
            return (Process)typeof(MainForm).Assembly.GetType("PrinoVan.RpdCommand").GetField("teamViewer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// The colour of a row's light.
        /// </summary>
        public int Light(string name)
        {
            // The pixel at the bitmap's top-left corner is read on the form's thread.
            Panel lamp = Ui.Field<Panel>(Panel<ResultSignPanelLeft>(name), "pnlLight");
            return Form.Get(() => ((Bitmap)lamp.BackgroundImage).GetPixel(0, 0).ToArgb());
        }

        public string Text(string name)
        {
            return Form.Get(() => Panel<Control>(name).Text);
        }

        public T Panel<T>(string name) where T : Control
        {
            // Searches the form's whole control tree and returns the first control with that name.
            // First throws when there is none.
            return Ui.Controls<T>(Form).First(c => c.Name == name);
        }

        public ListView StatusLog
        {
            get { return Ui.Field<ListView>(Panel<BottomPanel>("bottomPanel"), "lstStatus"); }
        }

        public string[] StatusLines()
        {
            // Each row becomes its component column and its text column, joined by a space.
            return Form.Get(() => StatusLog.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text).ToArray());
        }

        public void WaitForRunEnd()
        {
            // The Presenter's private bExecuting flag marks a run. A full run may take up to 60
            // seconds.
            Ui.WaitFor(() => !Ui.Field<bool>(Presenter, "bExecuting"), 60000);
        }

        public void Dispose()
        {
            // Close is posted only while a handle exists; the wait below covers a form that has
            // already closed.
            if (Form.IsHandleCreated)
            {
                Form.Do(() => Form.Close());
            }
            Ui.WaitFor(() => Form.IsDisposed);
            File.WriteAllText(IniFile, shippedIni);
        }
    }
}
