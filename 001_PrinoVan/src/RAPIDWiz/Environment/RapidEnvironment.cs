using System;
using ManagedEnums;
using Microsoft.Win32;

namespace RAPIDWiz.Environment.RapidEnvironment
{
    /// <summary>
    /// The RAPID installation on this PC as its installer registered it under
    /// HKLM\SOFTWARE\RENDARIO\RAPID: the station type and the RAPID version.
    /// </summary>
    public class RapidEnvironment
    {
        public const string RegistryKey = @"SOFTWARE\RENDARIO\RAPID";

        public static RapidEnvironment Instance { get; private set; } = new RapidEnvironment();

        public InstallationType Type { get; private set; } = InstallationType.Undefined;

        public string Version { get; private set; } = "";

        /// <summary>
        /// True only when both values are registered and the type is a known one.
        /// </summary>
        public bool ValidInstallation
        {
            get { return Type != InstallationType.Undefined && Version.Length > 0; }
        }

        /// <summary>
        /// Reads the registry again; a missing key or value leaves an invalid installation.
        /// </summary>
        public static void CreateFromRegistry()
        {
            var environment = new RapidEnvironment();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey))
            {
                if (key != null)
                {
                    InstallationType type;
                    if (Enum.TryParse(key.GetValue("InstallationType") as string, true, out type))
                    {
                        environment.Type = type;
                    }
                    environment.Version = (key.GetValue("Version") as string) ?? "";
                }
            }
            Instance = environment;
        }
    }
}
