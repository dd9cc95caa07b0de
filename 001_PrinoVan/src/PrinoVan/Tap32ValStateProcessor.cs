/*
 * Validates the OpenVPN network adapter under the elevated command set. On a failed check, the
 * TapProblemFixOption setting decides whether to queue a Tap32Inst reinstall step, ask the user,
 * or skip the rest of the section. A failure that leads to a reinstall is reported upward as
 * Success, so the sequence continues into the inserted installer command. The log line and the
 * base call always use the original result.
 */
using System.Windows.Forms;
using ManagedEnums;

namespace PrinoVan
{
    internal class Tap32ValStateProcessor : StateProcessorBase
    {
        public Tap32ValStateProcessor(ICommandManager manager, Settings settings) : base(manager, settings)
        {
            commandSet = CommandSet.Elevated;
            startMessage = "Start validation of the OpenVPN network adapter";
            endMessage = "Finished validation of the OpenVPN network adapter";
        }

        public override void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            if (result != RpdCommandResult.Success)
            {               
                // With Reinstall, Success is fired before Tap32InstStateProcessor is inserted, so
                // this step counts as passed while the installer runs next.
                if (Settings.TapProblemFixOption == Options.Reinstall)
                {
                    FireResultEvent(type, RpdCommandResult.Success);
                    Manager.InsertCommand(RpdCommandType.Tap32Inst, new Tap32InstStateProcessor(Manager, Settings));
                }
                else
                {
                    if (Settings.TapProblemFixOption == Options.Ask)
                    {
                        // If the run is already canceled, no dialog is shown and no result event
                        // is fired here; only the log message and base call below run.
                        if (!Manager.Canceled)
                        {
                            if (MessageBoxEx.Show(
                                     "A OpenVPN network adapter problem was detected.\nDo you want to reinstall the OpenVPN network adapter?",
                                     "Reinstall OpenVPN network adapter?",
                                     true, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                Manager.SkipSectionExecution();
                                FireResultEvent(type, result);
                            }
                            else
                            {
                                FireResultEvent(type, RpdCommandResult.Success);
                                Manager.InsertCommand(RpdCommandType.Tap32Inst, new Tap32InstStateProcessor(Manager, Settings));
                            }
                        }
                    }
                    else
                    {
                        // Any option other than Reinstall or Ask keeps the failure and skips the
                        // section.
                        Manager.SkipSectionExecution();
                        FireResultEvent(type, result);
                    }
                }
            }
            else
            {
                FireResultEvent(type, result);
            }

            // These use the original result, so a failed check followed by a reinstall still logs
            // FAILURE.
            MessageType messageType = result == RpdCommandResult.Success ? MessageType.FormattedTrailingOneBlankLine : MessageType.Error;
            string message = result == RpdCommandResult.Success ? "SUCCESS: Validation of the OpenVPN network adapter was successful" : "FAILURE: Validation of the OpenVPN network adapter was not successful";
            HandleCommandExecutionMessage(type, messageType, message);

            base.HandleCommandFinished(type, result);
        }
    }
}
