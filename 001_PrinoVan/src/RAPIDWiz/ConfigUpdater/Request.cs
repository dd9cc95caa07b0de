namespace RAPIDWiz.ConfigUpdater
{
    /// <summary>
    /// A question to an update source for a newer configuration.
    /// </summary>
    public class Request
    {
    }
}
