/*
 * Holds the wizard's settings and keeps them in an ini file in the Config folder, whose name
 * carries the installed RAPID version. The constructor reads the file line by line, tracks the
 * current section and hands each key and value to Read. Read matches the pair as section/key and
 * otherwise falls back to the result mapping or the help page sections. SaveSettingsToFile
 * rewrites the whole file in the layout the reader expects and then raises ChangedEv. Server and
 * result mapping lines add to lists, while every other key sets a single value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ManagedEnums;
using RAPIDWiz.Environment.RapidEnvironment;

namespace PrinoVan
{
    /// <summary>
    /// The help pages of one station type, relative to the Config folder.
    /// </summary>
    public class ApplicationHelp
    {
        public string AuthenticationUserHelpPage { get; set; } = "";
        public string AuthenticationPasswordHelpPage { get; set; } = "";
        public string ConnectionTestSuccessHelpPage { get; set; } = "";
    }

    public class RapidServerSettings
    {
        /// <summary>
        /// There is one entry per Server line, in file order. The selected URL is stored on its own
        /// and is not checked against this list.
        /// </summary>
        public List<RPDWizard.Server> RapidServers { get; } = new List<RPDWizard.Server>();
        public string SelectedServerURL { get; set; } = "";
    }

    /// <summary>
    /// The wizard's settings from Config\Settings &lt;Version&gt;.ini beside the executable. The file
    /// is a plain ini file; a server line holds URL, IP address and intern URL separated by commas,
    /// and a result mapping line maps a result code to a result type.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Raised after the settings were saved.
        /// </summary>
        public event Action ChangedEv;

        /// <summary>
        /// The defaults below hold when the file lacks a key: port 1194, a 60-minute timeout and
        /// Ask for the adapter problem.
        /// </summary>
        public bool OpenVPNConnectEnabled { get; set; }
        public int OpenVPNServerPort { get; set; } = 1194;
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
        public bool StoreSessionPassword { get; set; }
        public Options TapProblemFixOption { get; set; } = Options.Ask;
        public bool VpnConnectionTimeoutEnabled { get; set; }
        public int VpnConnectionTimeout { get; set; } = 60;

        public RapidServerSettings RAPIDServerSettings { get; } = new RapidServerSettings();
        public ApplicationHelp EngineerPCApplicationHelp { get; } = new ApplicationHelp();
        public ApplicationHelp SupportPCApplicationHelp { get; } = new ApplicationHelp();
        public ApplicationHelp InstrumentPCApplicationHelp { get; } = new ApplicationHelp();
        public List<ResultMap> ResultMapping { get; } = new List<ResultMap>();

        /// <summary>
        /// The Config folder beside the executable, with a trailing separator so that a help page
        /// can be appended to it.
        /// </summary>
        public static string ConfigDirPath
        {
            // Path.Combine avoids a doubled separator if BaseDirectory already ends with one.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config") + Path.DirectorySeparatorChar; }
        }

        public static string FilePath
        {
            // This is evaluated on each access, so the version is read from the environment every
            // time the file is opened or saved.
            get { return ConfigDirPath + "Settings " + RapidEnvironment.Instance.Version + ".ini"; }
        }

        /// <summary>
        /// Loads the file of the installed RAPID version; missing entries keep their defaults.
        /// </summary>
        public Settings()
        {
            string section = "";
            // File.ReadAllLines throws if the file is missing, so no Settings object can be
            // created without it.
            foreach (string rawLine in File.ReadAllLines(FilePath))
            {
                string line = rawLine.Trim();
                // Lines are trimmed first, so indented comments and headers are recognised too.
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A header such as [OpenVPN] sets the section to OpenVPN for every following
                    // line until the next header.
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }
                int separator = line.IndexOf('=');
                // Only the first '=' splits the line, so a value may itself contain '='. A line
                // with no '=', or one that starts with '=', is skipped.
                if (separator > 0)
                {
                    Read(section, line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
                }
            }
        }

        private void Read(string section, string key, string value)
        {
            // Matching is case-sensitive. Keys before any header have an empty section, so they
            // reach ReadHelpPage and are dropped. If a single-value key repeats, its last value
            // wins.
            switch (section + "/" + key)
            {
                // Only the exact text 1 means true; 0, true or any other text gives false.
                case "OpenVPN/ConnectEnabled": OpenVPNConnectEnabled = value == "1"; break;
                // int.Parse throws FormatException on a non-number, and that ends the constructor.
                case "OpenVPN/ServerPort": OpenVPNServerPort = int.Parse(value); break;
                case "OpenVPN/UserName": UserName = value; break;
                case "OpenVPN/Password": Password = value; break;
                case "OpenVPN/StorePassword": StoreSessionPassword = value == "1"; break;
                // Enum.Parse is case-sensitive and throws ArgumentException on an unknown name; a
                // numeric string is accepted as well.
                case "OpenVPN/TapProblemFixOption": TapProblemFixOption = (Options)Enum.Parse(typeof(Options), value); break;
                case "OpenVPN/TimeoutEnabled": VpnConnectionTimeoutEnabled = value == "1"; break;
                case "OpenVPN/TimeoutMinutes": VpnConnectionTimeout = int.Parse(value); break;
                case "RAPIDServers/SelectedServerURL": RAPIDServerSettings.SelectedServerURL = value; break;
                case "RAPIDServers/Server":
                    // Two commas are appended so that there are always at least three parts. For
                    // example, "u,i" becomes [u, i, "", ""], which leaves the intern URL empty;
                    // any parts past the third are ignored.
                    string[] parts = (value + ",,").Split(',');
                    RAPIDServerSettings.RapidServers.Add(new RPDWizard.Server { URL = parts[0].Trim(), IPAddress = parts[1].Trim(), InternURL = parts[2].Trim() });
                    break;
                default:
                    // In [ResultMapping] the key is the result code and the value is the result
                    // type, as in Warning=Warning. Both must be enum names, and each line adds an
                    // entry, so duplicates are kept.
                    if (section == "ResultMapping")
                    {
                        ResultMapping.Add(new ResultMap
                        {
                            ResultCode = (RpdCommandResult)Enum.Parse(typeof(RpdCommandResult), key),
                            Type = (ResultType)Enum.Parse(typeof(ResultType), value)
                        });
                    }
                    else
                    {
                        ReadHelpPage(section, key, value);
                    }
                    break;
            }
        }

        private void ReadHelpPage(string section, string key, string value)
        {
            // Any section other than the three help sections gives null, and its keys are dropped.
            ApplicationHelp help = section == "EngineerPCApplicationHelp" ? EngineerPCApplicationHelp
                : section == "SupportPCApplicationHelp" ? SupportPCApplicationHelp
                : section == "InstrumentPCApplicationHelp" ? InstrumentPCApplicationHelp : null;
            if (help == null) return;
            // Unknown keys inside a help section are ignored as well.
            switch (key)
            {
                case "AuthenticationUserHelpPage": help.AuthenticationUserHelpPage = value; break;
                case "AuthenticationPasswordHelpPage": help.AuthenticationPasswordHelpPage = value; break;
                case "ConnectionTestSuccessHelpPage": help.ConnectionTestSuccessHelpPage = value; break;
            }
        }

        /// <summary>
        /// Writes the settings back to their file and raises ChangedEv. The password is written only
        /// when it is to be stored.
        /// </summary>
        public static void SaveSettingsToFile(Settings settings)
        {
            // Passing false overwrites the file, so comments, unknown keys and the old line order
            // are not kept.
            using (var writer = new StreamWriter(FilePath, false))
            {
                writer.WriteLine("[OpenVPN]");
                writer.WriteLine("ConnectEnabled=" + (settings.OpenVPNConnectEnabled ? "1" : "0"));
                writer.WriteLine("ServerPort=" + settings.OpenVPNServerPort);
                writer.WriteLine("UserName=" + settings.UserName);
                writer.WriteLine("Password=" + (settings.StoreSessionPassword ? settings.Password : ""));
                writer.WriteLine("StorePassword=" + (settings.StoreSessionPassword ? "1" : "0"));
                // Enums are written by name, which the Enum.Parse calls in Read accept again.
                writer.WriteLine("TapProblemFixOption=" + settings.TapProblemFixOption);
                writer.WriteLine("TimeoutEnabled=" + (settings.VpnConnectionTimeoutEnabled ? "1" : "0"));
                writer.WriteLine("TimeoutMinutes=" + settings.VpnConnectionTimeout);
                writer.WriteLine();
                writer.WriteLine("[RAPIDServers]");
                writer.WriteLine("SelectedServerURL=" + settings.RAPIDServerSettings.SelectedServerURL);
                foreach (RPDWizard.Server server in settings.RAPIDServerSettings.RapidServers)
                {
                    // The fields are joined with commas in the same order that Read splits them.
                    writer.WriteLine("Server=" + server.URL + "," + server.IPAddress + "," + server.InternURL);
                }
                WriteHelpPages(writer, "EngineerPCApplicationHelp", settings.EngineerPCApplicationHelp);
                WriteHelpPages(writer, "SupportPCApplicationHelp", settings.SupportPCApplicationHelp);
                WriteHelpPages(writer, "InstrumentPCApplicationHelp", settings.InstrumentPCApplicationHelp);
                writer.WriteLine();
                writer.WriteLine("[ResultMapping]");
                foreach (ResultMap map in settings.ResultMapping)
                {
                    // A value that has alias names may be written under any of them; reading it
                    // back gives the same value.
                    writer.WriteLine(map.ResultCode + "=" + map.Type);
                }
            }
            // The event is raised after the writer is disposed, so the file is complete when
            // subscribers run. If writing throws, the event is not raised.
            settings.ChangedEv?.Invoke();
        }

        private static void WriteHelpPages(StreamWriter writer, string section, ApplicationHelp help)
        {
            writer.WriteLine();
            writer.WriteLine("[" + section + "]");
            writer.WriteLine("AuthenticationUserHelpPage=" + help.AuthenticationUserHelpPage);
            writer.WriteLine("AuthenticationPasswordHelpPage=" + help.AuthenticationPasswordHelpPage);
            writer.WriteLine("ConnectionTestSuccessHelpPage=" + help.ConnectionTestSuccessHelpPage);
        }
    }
}
