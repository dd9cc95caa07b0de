/*
 * Shows a borderless wait dialog whose small panel cycles through thirty waiting images, and
 * centres the dialog over the process's main window. The constructor loads the frames into a
 * linked list and points the cursor at the first one. The designer's 150 ms timer then moves that
 * cursor on each tick while the form is visible, and wraps back to the start after the last frame.
 * Each time the form becomes visible, SetLocation places it over the main window, clamped to the
 * screen's working area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using RAPIDWiz.Utils;
using RAPIDWiz.Properties;

namespace PrinoVan
{
    public partial class WaitForm : Form
    {
        /// <summary>
        /// Frames in playback order, filled once in the constructor, so the tick handler always
        /// finds at least one node to wrap back to.
        /// </summary>
        private System.Collections.Generic.LinkedList<Image> progressImageList;
        /// <summary>
        /// Frame now on screen. It starts at First because the designer already shows image 01, so
        /// the first tick moves straight to image 02.
        /// </summary>
        private System.Collections.Generic.LinkedListNode<Image> current;
        public WaitForm()
        {
            InitializeComponent();
            //To Animate WaitForm Panel
            {
                // Frames 01 to 30 are appended in order; the order of these calls is the playback
                // order.
                progressImageList = new System.Collections.Generic.LinkedList<System.Drawing.Image>();
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_01);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_02);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_03);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_04);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_05);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_06);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_07);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_08);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_09);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_10);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_11);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_12);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_13);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_14);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_15);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_16);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_17);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_18);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_19);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_20);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_21);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_22);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_23);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_24);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_25);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_26);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_27);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_28);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_29);
                progressImageList.AddLast(Resources.Waiting_ThermoFisher2_30);
                current = progressImageList.First;
            }
        }
        /// <summary>
        /// Runs every 150 ms from the designer's timer. While the form is hidden the cursor does
        /// not move, so showing the form again resumes from the last frame shown instead of
        /// restarting.
        /// </summary>
        private void AnimationTimerTick(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                current = current.Next;
                // Past the last node, Next is null; falling back to First makes the thirty frames
                // loop endlessly.
                if (current == null)
                    current = progressImageList.First;
                // Off the UI thread, the background swap is marshalled through a blocking Invoke,
                // and the return skips the direct call below.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<Panel, Image>(SetBackImage), pnlAction, current.Value);
                    return;
                }
                SetBackImage(pnlAction, current.Value);
            }
        }
        private void SetBackImage(Panel panel, Image image)
        {
            panel.BackgroundImage = image;
        }
        /// <summary>
        /// Fires on both show and hide; SetLocation returns at once when hidden, so the form is
        /// repositioned only when it is shown.
        /// </summary>
        private void WaitFormVisibleChanged(object sender, EventArgs e)
        {
            SetLocation();
        }
        /// <summary>
        /// Centres the form over the process main window and clamps it into the screen's
        /// working area.
        /// </summary>
        public void SetLocation()
        {
            if (!this.Visible) return;
            // This local is the process and, inside this method, hides the animation-frame field
            // of the same name.
            Process current = Process.GetCurrentProcess();
            var screen = Screen.FromHandle(current.MainWindowHandle);
            // The fallback parent is the working area too, so with no main window the form
            // centres on that area.
            var area = screen.WorkingArea;
            var parentBound = screen.WorkingArea;
            //Determining form location
            if (Native.GetWindowRect(current.MainWindowHandle, out var pRect))
            {
                // On success, the main window's rectangle replaces the fallback; Right minus Left
                // and Bottom minus Top give its width and height.
                parentBound.Location = new Point(pRect.Left, pRect.Top);
                parentBound.Width = (pRect.Right - pRect.Left);
                parentBound.Height = (pRect.Bottom - pRect.Top);
            }
            // Centre of the parent minus half the form's size, using integer division. Example:
            // parent at (100,100), 800x600, form 316x131 gives centre (500,400) and form origin
            // (342,335).
            Point point = new Point(parentBound.Left, parentBound.Top);
            point.X += parentBound.Width / 2;
            point.Y += parentBound.Height / 2;
            point.X = point.X - this.Size.Width / 2;
            point.Y = (point.Y - this.Size.Height / 2);
            // Right and bottom are clamped first, then left and top, so a form larger than the
            // working area ends up pinned to the area's top-left corner.
            point.X = (point.X + this.Size.Width > area.Right ? area.Right - this.Size.Width : point.X);
            point.Y = (point.Y + this.Size.Height > area.Bottom ? area.Bottom - this.Size.Height : point.Y);
            point.X = (point.X < area.Left ? area.Left : point.X);
            point.Y = (point.Y < area.Top ? area.Top : point.Y);
            this.Location = point;
        }
    }

}
