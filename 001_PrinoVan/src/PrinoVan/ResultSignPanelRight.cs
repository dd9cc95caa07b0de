/*
 * Drives the action slot at the right of one status row from command events. The row only reacts
 * to command types added to its list. The start of one of them marks the row as run and shows the
 * animation, and its result hides the animation again. When the whole run stops, the retry button
 * appears only if one of the row's commands started since the last reset. Retry resets this row,
 * and its light through ResetEv, before asking the presenter to run the row's command set again.
 */
using RAPIDWiz.Properties;
using RAPIDWiz.Utils;
using ManagedEnums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrinoVan
{
    /// <summary>
    /// Action control at the right of a status row: a busy animation while one of its commands
    /// runs, and a retry button once a run that included them has stopped. Retry resets the row
    /// and asks the presenter to run the row's command set again.
    /// </summary>
    public class ResultSignPanelRight : UserControl
    {
        /// <summary>
        /// Raised when the user retries, so the light of the same row can reset too.
        /// </summary>
        public event EventHandler ResetEv;

        /// <summary>
        /// AddCommandType keeps this list free of duplicates; the capacity is only an initial size.
        /// </summary>
        private List<RpdCommandType> commandList = new List<RpdCommandType>(20);
        /// <summary>
        /// This is true once one of the row's commands has started since the last Reset, and it
        /// decides whether the retry button appears at stop.
        /// </summary>
        private bool bCommandRan;
        private int animationFrame;
        private Presenter presenter;
        private System.ComponentModel.IContainer components;
        private Panel pnlAction;
        private Button btnRetry;
        private Timer animationTimer;

        public ResultSignPanelRight()
        {
            this.InitializeComponent();
            // The control starts with no animation and no retry button until a run reaches one of
            // the row's commands.
            this.Reset();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public Presenter Presenter
        {
            set { presenter = value; }
        }

        /// <summary>
        /// The command set a retry runs.
        /// </summary>
        public CommandSet CommandExecutionSetID { get; set; }

        public void AddCommandType(RpdCommandType type)
        {
            if (!commandList.Contains(type))
            {
                commandList.Add(type);
            }
        }

        public void ClearCommandTypes()
        {
            commandList.Clear();
        }

        public void Reset()
        {
            bCommandRan = false;
            this.InvokeIfRequired(c =>
            {
                SetBusy(false);
                btnRetry.Visible = false;
            });
        }

        /// <summary>
        /// The animation runs from the start of one of the row's commands until its result.
        /// </summary>
        public void HandleCommandBusy(RpdCommandType type)
        {
            if (commandList.Contains(type))
            {
                bCommandRan = true;
                this.InvokeIfRequired(c =>
                {
                    btnRetry.Visible = false;
                    SetBusy(true);
                });
            }
        }

        public void HandleCommandResult(RpdCommandType type, RpdCommandResult result, ResultType resultType)
        {
            if (commandList.Contains(type))
            {
                // The result and its type are not used; only the animation stops, and bCommandRan
                // stays set for the later stop.
                this.InvokeIfRequired(c => SetBusy(false));
            }
        }

        public void HandleCommandExecutionStop()
        {
            this.InvokeIfRequired(c =>
            {
                SetBusy(false);
                // This runs for every row, whether or not its commands ran; rows that no command
                // reached keep the button hidden.
                btnRetry.Visible = bCommandRan;
            });
        }

        private void SetBusy(bool busy)
        {
            pnlAction.Visible = busy;
            animationTimer.Enabled = busy;
        }

        private void AnimationTimerTick(object sender, EventArgs e)
        {
            // The frame cycles from 1 to 30, because frame 30 gives (30 % 30) + 1 = 1. At the 150
            // ms interval a full cycle takes 4.5 s.
            animationFrame = (animationFrame % 30) + 1;
            // The frame number is formatted with two digits, so frame 7 loads the image whose name
            // ends in 07.
            pnlAction.BackgroundImage = (Image)Resources.ResourceManager.GetObject(
                string.Format("Waiting_ThermoFisher2_{0:00}", animationFrame), Resources.Culture);
        }

        private void BtnRetryClick(object sender, EventArgs e)
        {
            // The light and this control are reset before the rerun is requested. With no
            // presenter set, the click only resets.
            ResetEv?.Invoke(this, EventArgs.Empty);
            this.Reset();
            presenter?.TestCommandSubSet(CommandExecutionSetID);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlAction = new Panel();
            this.btnRetry = new Button();
            this.animationTimer = new Timer(this.components);
            this.SuspendLayout();
            // 
            // pnlAction
            // 
            this.pnlAction.BackgroundImage = Resources.Waiting_ThermoFisher2_01;
            this.pnlAction.BackgroundImageLayout = ImageLayout.Center;
            this.pnlAction.Location = new Point(2, 14);
            this.pnlAction.Name = "pnlAction";
            this.pnlAction.Size = new Size(40, 49);
            this.pnlAction.TabIndex = 0;
            // 
            // btnRetry
            // 
            this.btnRetry.FlatAppearance.BorderSize = 0;
            this.btnRetry.FlatStyle = FlatStyle.Flat;
            this.btnRetry.Image = Resources.Retry;
            this.btnRetry.Location = new Point(2, 19);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new Size(40, 40);
            this.btnRetry.TabIndex = 1;
            this.btnRetry.UseVisualStyleBackColor = true;
            this.btnRetry.Click += new EventHandler(this.BtnRetryClick);
            // 
            // animationTimer
            // 
            this.animationTimer.Interval = 150;
            this.animationTimer.Tick += new EventHandler(this.AnimationTimerTick);
            // 
            // ResultSignPanelRight
            // 
            this.BackColor = Color.FromArgb(237, 237, 237);
            this.Controls.Add(this.pnlAction);
            this.Controls.Add(this.btnRetry);
            this.Font = new Font("Microsoft Sans Serif", 13, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.ForeColor = Color.FromArgb(85, 87, 89);
            this.Name = "ResultSignPanelRight";
            this.Size = new Size(44, 77);
            this.ResumeLayout(false);
        }
    }
}
