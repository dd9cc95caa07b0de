using ManagedEnums;

namespace PrinoVan
{
    /// <summary>
    /// One line of the settings' result mapping: how a command result shows on the status lights.
    /// </summary>
    public class ResultMap
    {
        public RpdCommandResult ResultCode { get; set; }
        public ResultType Type { get; set; }
    }
}
