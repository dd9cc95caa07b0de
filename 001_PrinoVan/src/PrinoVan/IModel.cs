/*
 * Exposes the model operations the application drives: running a list of command types, stopping
 * or disconnecting, and reading installation type and settings.
 */
using System.Collections.Generic;
using log4net.Config;
using log4net;
using log4net.Core;

namespace PrinoVan
{
    public interface IModel
    {
        #region model main functions
        void StartCommandManagerExecution(List<ManagedEnums.RpdCommandType> commandList);
        void StopCommandManagerExecution();
        void DisconnectOnExit();
        #endregion

        ManagedEnums.InstallationType GetInstallationType();

        Settings RpdSettings { get; }

    }
}
