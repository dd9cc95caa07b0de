namespace RAPIDWiz.ConfigUpdater
{
    /// <summary>
    /// An update source's answer to a <see cref="Request"/>.
    /// </summary>
    public class Response
    {
    }
}
