/*
 * Base for processors that turn command lifecycle callbacks into messages and result events.
 * Subclasses set startMessage, endMessage and commandSet in their constructors. Start sends a
 * separator and then the start text, and finish sends the end text and then a separator. Every
 * message passes through HandleCommandExecutionMessage and is raised on CmdMessageEv. The
 * CommandMessageEv accessors forward to that same delegate, so a handler subscribed through either
 * event receives every message. A helper also shows a modal authentication dialog above all other
 * windows.
 */
using System;
using System.Windows.Forms;
using ManagedEnums;

namespace PrinoVan
{
    public abstract class StateProcessorBase : ICommandStateProcessor
    {
        /// <summary>
        /// An empty string means no start or end text is sent. A null value would throw on the
        /// Length checks.
        /// </summary>
        protected string startMessage = "";
        protected string endMessage = "";
        protected CommandSet commandSet = CommandSet.NoneAction;

        public event Action<RpdCommandType, MessageType, CommandSet, string> CmdMessageEv = null;
        public event Action<RpdCommandType, RpdCommandResult> CmdResultEv = null;

        protected StateProcessorBase(ICommandManager man, Settings set)
        {
            this.Manager = man;
            this.Settings = set;
        }

        public virtual void HandleCommandExecutionStarted(RpdCommandType type)
        {
            string s = "===========================================================================";
            HandleCommandExecutionMessage(type, MessageType.Debug, s);
            if (this.startMessage.Length > 0)
            {
                HandleCommandExecutionMessage(type, MessageType.Debug, this.startMessage);
            }
        }

        public virtual void HandleCommandFinished(RpdCommandType type, RpdCommandResult result)
        {
            //end_message
            if (this.endMessage.Length > 0)
            {
                HandleCommandExecutionMessage(type, MessageType.Debug, this.endMessage);
            }
            string s = "===========================================================================";
            HandleCommandExecutionMessage(type, MessageType.Debug, s);
        }

        public virtual void HandleCommandExecutionMessage(RpdCommandType type, MessageType messageType, string message)
        {
            // Empty messages are dropped. A null message throws here.
            if (message.Length == 0) return;
            if (null != CmdMessageEv) this.CmdMessageEv(type, messageType, this.commandSet, message);
        }
        
        /// <summary>
        /// This event has no storage of its own, and subscriptions land on CmdMessageEv.
        /// </summary>
        public event Action<RpdCommandType, MessageType, CommandSet, string> CommandMessageEv
        {
            add { this.CmdMessageEv += value; }
            remove { this.CmdMessageEv -= value; }
        }

        /// <summary>
        /// This event shares its backing delegate with CmdResultEv in the same way.
        /// </summary>
        public event Action<RpdCommandType, RpdCommandResult> CommandResultEv
        {
            add { this.CmdResultEv += value; }
            remove { this.CmdResultEv -= value; }
        }

        protected ICommandManager Manager { get; }
        protected Settings Settings { get; }

        protected void FireResultEvent(RpdCommandType type, RpdCommandResult result)
        {
            this.CmdResultEv?.Invoke(type, result);
        }

        /// <summary>
        /// The dialog is owned by a topmost mask form so it appears in front of all windows. The
        /// dialog and the mask are disposed once the dialog returns, whatever the result.
        /// </summary>
        protected DialogResult RequestUserAuthorizationDialog(bool bUseSettingsPassword)
        {
            using (AuthenticationForm authForm = new AuthenticationForm(this.Settings, bUseSettingsPassword))
            using (Form maskForm = CreateAndShowTopMostForm())
            {
                return authForm.ShowDialog(maskForm);
            }
        }

        protected Form CreateAndShowTopMostForm()
        {
            // The 1x1 form is placed off-screen and used only as a topmost owner. The caller must
            // dispose it.
            Form maskForm = new Form();
            maskForm.Size = new System.Drawing.Size(1, 1);
            maskForm.StartPosition = FormStartPosition.Manual;
            Screen[] screens = Screen.AllScreens;
            // The rectangle starts at 0,0, so the loop yields the minimum of 0 and every screen's
            // left and top edges. For example, screens at left -1920 and 0 give X = -1920.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            for (int i = 0; i < screens.Length; ++i)
            {
                rect.X = (rect.X < screens[i].Bounds.Left) ? rect.X : screens[i].Bounds.Left;
                rect.Y = (rect.Y < screens[i].Bounds.Top) ? rect.Y : screens[i].Bounds.Top;
            }
            // Continuing the example, the form sits at (-1970, -50), 50 pixels beyond the top-left
            // corner of the combined screen area.
            maskForm.Location = new System.Drawing.Point(rect.X - 50, rect.Y - 50);
            maskForm.ShowInTaskbar = false;
            maskForm.TopMost = true;
            // The form is shown before it is returned, so it is already on screen when passed as
            // the dialog owner.
            maskForm.Show();
            maskForm.BringToFront();
            return maskForm;
        }
    }
}
