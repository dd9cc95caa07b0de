/*
 * Turns the result of a finished start command into messages tagged with the UltraVnc command set.
 * On any of four failure results it first asks the command manager to skip the rest of the current
 * section, then sends the error text. It then raises the result event with the result unchanged,
 * and finally lets the base class send the end message and the closing separator.
 */
using System.ServiceProcess;
using System.Windows.Forms;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ManagedEnums;

namespace PrinoVan
{
    class StartUltraVncViewerStateProcessor : StateProcessorBase
    {
        public StartUltraVncViewerStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            // Every message sent through HandleCommandExecutionMessage carries this command set.
            this.commandSet = CommandSet.UltraVnc;
            this.startMessage = "Start TeamViewer";
            this.endMessage = "Finished starting TeamViewer";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            switch (result)
            {
                case RpdCommandResult.TeamViewerStartFailure:
                    // In each failure case, the skip is requested before the error text is sent.
                    this.Manager.SkipSectionExecution();
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The TeamViewer application was started, but a failure was detected while trying to log on");
                    break;

                case RpdCommandResult.TeamViewerNotInstalled:
                    this.Manager.SkipSectionExecution();
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The TeamViewer application could not be started");
                    break;

                case RpdCommandResult.TeamViewerStartEmptyPassword:
                    this.Manager.SkipSectionExecution();
                    // The text is sent as two calls, so listeners receive two separate Error
                    // messages.
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The TeamViewer application did not log on successfully,");
                    HandleCommandExecutionMessage(type, MessageType.Error, "because an empty password was supplied while a password is configured in the server");
                    break;

                case RpdCommandResult.TeamViewerAutomationLibraryImportFailure:
                    this.Manager.SkipSectionExecution();
                    HandleCommandExecutionMessage(type, MessageType.Error, "FAILURE: The TeamViewer application could not be started, because the executable can not be found");
                    break;

                // Any result not listed above is reported as success, including results this
                // switch does not name.
                default:
                    HandleCommandExecutionMessage(type, MessageType.Info, "SUCCESS: The TeamViewer application started successfully");
                    break;
            }

            // The result event fires before the base class sends its closing messages.
            FireResultEvent(type, result);
            base.HandleCommandFinished(type, result);
        }
    }
}
