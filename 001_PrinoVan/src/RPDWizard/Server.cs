namespace RPDWizard
{
    /// <summary>
    /// A RAPID server from the settings. The two Valid flags are set by the server URL check.
    /// </summary>
    public class Server
    {
        public string URL { get; set; } = "";
        public string IPAddress { get; set; } = "";
        public string InternURL { get; set; } = "";
        public bool URLValid { get; set; }
        public bool InternURLValid { get; set; }
    }
}
