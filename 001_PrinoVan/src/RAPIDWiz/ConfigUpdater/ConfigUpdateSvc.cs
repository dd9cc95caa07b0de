namespace RAPIDWiz.ConfigUpdater
{
    /// <summary>
    /// The one configuration update service of the wizard. A disconnect resets it, so the next
    /// connection starts without the state of an earlier update check; this build runs no update
    /// check, so there is no state to forget.
    /// </summary>
    public class ConfigUpdateSvc
    {
        private static readonly ConfigUpdateSvc instance = new ConfigUpdateSvc();

        private ConfigUpdateSvc()
        {
        }

        public static ConfigUpdateSvc Instance()
        {
            return instance;
        }

        public void Reset()
        {
        }
    }
}
