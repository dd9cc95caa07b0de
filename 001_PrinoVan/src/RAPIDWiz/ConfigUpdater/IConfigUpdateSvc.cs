/*
 * Contracts for configuration updates. IConfigUpdateSvc checks for an update with a request and
 * settings, reads availability and version from the response, and verifies and fetches the file.
 * The internal adapter covers only checking and fetching.
 */
using log4net;
using RAPIDWiz.AutoUpdater.Error;
using log4net.Config;
using PrinoVan;

namespace RAPIDWiz.ConfigUpdater
{
    internal interface IUpdateSourceAdapter
    {
        Response CheckForUpdate(Request request, Settings settings);
        void FetchUpdate(Response response, string toPath);
    }

    public interface IConfigUpdateSvc
    {
        Response CheckForUpdate(Request request, Settings settings);

        bool IsUpdateAvailable(Response response);

        string NewConfigVersion(Response response);

        /// <summary>
        /// Checks the file at filePath against the given response.
        /// </summary>
        bool VerifyIntegrity(Response response, string filePath);

        void FetchUpdate(Response response, string toPath);
    }
}
