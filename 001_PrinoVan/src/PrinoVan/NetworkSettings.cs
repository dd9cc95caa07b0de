using System.Collections.Generic;

namespace PrinoVan
{
    /// <summary>
    /// The addresses a command found for an adapter.
    /// </summary>
    public class NetworkSettings
    {
        public class IpEntry
        {
            public string ipAddress = "";
        }

        public List<IpEntry> IpEntries { get; } = new List<IpEntry>();
    }
}
