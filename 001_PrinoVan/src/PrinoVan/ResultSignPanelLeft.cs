using RAPIDWiz.Properties;
using ManagedEnums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrinoVan
{
    /// <summary>
    /// Traffic light for one group of commands. It is dim after a reset, red on the first error,
    /// yellow on the first warning if there is no error, and green when the last added command
    /// finishes with neither.
    /// </summary>
    public class ResultSignPanelLeft : UserControl
    {
        private List<RpdCommandType> commandList = new List<RpdCommandType>(20);
        private bool bErrorDetected;
        private bool bWarningDetected;
        private RpdCommandResult detectedFinalResult = RpdCommandResult.Ok;
        private Presenter presenter;
        private System.ComponentModel.IContainer components;
        private Panel pnlLight;

        /// <summary>
        /// Constructor
        /// </summary>
        public ResultSignPanelLeft()
        {
            this.InitializeComponent();
            // Subscribes to the singleton tracker, so the handler can be called from a non-UI
            // thread. It is unsubscribed in Dispose so the tracker does not keep a disposed
            // control alive.
            ProcessTracker.Instance.ProcessExitEv += HandleProcessExit;
            this.Reset();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if unmanaged resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            ProcessTracker.Instance.ProcessExitEv -= HandleProcessExit;
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Region Properties

        /// <summary>
        /// Gets or sets the main presenter.
        /// </summary>
        /// <value>A reference to the main instance of <see cref="Presenter"/>.</value>
        public Presenter Presenter
        {
            set {
                presenter = value;
            }
        }

        #endregion

        /// <summary>
        /// Add a command item which is executed and view the corresponding action and result icons.
        /// </summary>
        /// <param name="type">The <see cref="RpdCommandType"/> to be executed.</param>
        public void AddCommandType(RpdCommandType type)
        {
            // Duplicates are ignored, so the last entry, which the green check depends on, does
            // not change when a type is added again.
            if (!commandList.Contains(type))
            {
                commandList.Add(type);
            }
        }

        /// <summary>
        /// Clears all command item previously added.
        /// </summary>
        public void ClearCommandTypes()
        {
            commandList.Clear();
        }

        /// <summary>
        /// Reset the panel.
        /// </summary>
        public void Reset()
        {
            // Flags are cleared before the image changes, so a result that arrives straight after
            // a reset is judged against a clean state.
            bErrorDetected = false;
            bWarningDetected = false;

            if (this.InvokeRequired)
            {
                this.Invoke(new System.Action<System.Windows.Forms.Panel, System.Drawing.Image>(this.SetBackImage), pnlLight, Resources.Traffic_light_dim);
            }
            else
            {
                this.SetBackImage(pnlLight,Resources.Traffic_light_dim);
            }
        }

        /// <summary>
        /// Handles the event to reset all UI elements.
        /// </summary>
        /// <param name="obj">The object launching the event.</param>
        /// <param name="e">The event parameters.</param>
        public void HandleResetEvent(object obj, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Action(this.Reset));
            }
            else
            {
                this.Reset();
            }
        }

        public void HandleCommandResult(RpdCommandType type, RpdCommandResult result, ResultType resultType)
        {
            if (commandList.Contains(type))
            {
                switch (resultType)
                {
                    case ResultType.Error:
                        // The first error wins and keeps its result code. Later errors or warnings
                        // never repaint the light until Reset.
                        if (!bErrorDetected)
                        {
                            bErrorDetected = true;
                            detectedFinalResult = result;
                            // Uses Invoke without an InvokeRequired check, so the control's handle
                            // must already exist when results arrive.
                            this.Invoke(new System.Action<Panel, Image>(this.SetBackImage), pnlLight, Resources.Traffic_light_red);
                        }
                        break;
                    case ResultType.Warning:
                        if (!bErrorDetected && !bWarningDetected)
                        {
                            bWarningDetected = true;
                            detectedFinalResult = result;
                            this.Invoke(new System.Action<Panel, Image>(this.SetBackImage), pnlLight, Resources.Traffic_light_yellow);
                        }
                        break;
                    case ResultType.None:
                    default:
                        break;
                }

                //Support sucess indication for single command
                if (commandList.Count > 0 && commandList[commandList.Count - 1] == type && !bWarningDetected && !bErrorDetected)
                {
                    this.Invoke(new System.Action<Panel, Image>(this.SetBackImage), pnlLight, Resources.Traffic_light_green);
                }
            }
        }

        public void HandleCommandBusy(RpdCommandType type)
        {
        }

        /// <summary>
        /// Handles the event when the command execution has stopped.
        /// </summary>
        public void HandleCommandExecutionStop()
        {
        }

        /// <summary>
        /// Sets the background image of a panel.
        /// </summary>
        /// <remarks>To change the controls of the UI, it must be run in UI context.</remarks>
        /// <param name="panel">The panel to change.</param>
        /// <param name="image">The image to set.</param>
        private void SetBackImage(Panel panel, Image image)
        {
            panel.BackgroundImage = image;
        }

        /// <summary>
        /// Changes the visibility of a control.
        /// </summary>
        /// <remarks>Changing the controls of UI must be run in UI context.</remarks>
        private void SetVisible(Control ctl, bool bVisible)
        {
            ctl.Visible = bVisible;
        }

        /// <summary>
        /// Changes the enabled status of a control.
        /// </summary>
        /// <remarks>Changing the controls of UI must be run in UI context.</remarks>
        private void SetEnabled(Control ctl, bool bEnabled)
        {
            ctl.Enabled = bEnabled;
        }

        private void HandleProcessExit(RpdCommandType type, RpdCommandResult result, int exitCode)
        {
            if (commandList.Contains(type))
            {
                // A result code with no mapping, or with no presenter or settings present, counts
                // as an error. The first matching map entry wins.
                var resultType = ResultType.Error;
                if (presenter != null && presenter.RpdSettings != null)
                {
                    foreach (ResultMap map in presenter.RpdSettings.ResultMapping)
                    {
                        if (map.ResultCode == result)
                        {
                            resultType = map.Type;
                            break;
                        }
                    }
                }
                HandleCommandResult(type, result, resultType);
            }
        }

        private void InitializeComponent()
        {
            this.pnlLight = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlLight
            // 
            this.pnlLight.BackgroundImage = Resources.Traffic_light_dim;
            this.pnlLight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlLight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLight.Location = new System.Drawing.Point(0, 0);
            this.pnlLight.Margin = new Padding(4);
            this.pnlLight.Name = "pnlLight";
            this.pnlLight.Size = new System.Drawing.Size(32, 77);
            this.pnlLight.TabIndex = 3;
            // 
            // ResultSignPanelLeft
            // 
            this.BackColor = Color.FromArgb(237, 237, 237);
            this.Controls.Add(this.pnlLight);
            this.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ForeColor = Color.FromArgb(85, 87, 89);
            this.Margin = new Padding(4);
            this.Name = "ResultSignPanelLeft";
            this.Size = new System.Drawing.Size(32, 77);
            this.ResumeLayout(false);
        }
    }
}
