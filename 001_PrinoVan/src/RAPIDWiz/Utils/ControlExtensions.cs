/*
 * Extension helpers that move a control up or down, or change its height, by a pixel amount. Each
 * one reads Location or Size, changes one coordinate and assigns the value back. A further helper
 * runs an action on the control's own UI thread.
 */
using System;
using System.Windows.Forms;

namespace RAPIDWiz.Utils
{
    public static class ControlExtensions
    {
        public static void MoveUpBy(this Control control, int value)
        {
            System.Drawing.Point p = control.Location;
            // Point is a struct, so the change takes effect only through the assignment back to
            // Location.
            p.Y -= value;
            control.Location = p;
        }
        
        public static void MoveDownBy(this Control control, int value)
        {
            System.Drawing.Point p = control.Location;
            p.Y += value;
            control.Location = p;
        }

        public static void ReduceHeightBy(this Control form, int value)
        {
            System.Drawing.Size s = form.Size;
            s.Height -= value;
            form.Size = s;
        }
        
        public static void IncreaseHeightBy(this Control form, int value) 
        {
            System.Drawing.Size s = form.Size;
            s.Height += value; 
            form.Size = s;
        }

        /// <summary>
        /// On the owning thread the action runs directly; from any other thread it goes through a
        /// blocking Invoke, so the caller waits until the action finishes.
        /// </summary>
        public static void InvokeIfRequired<T>(this T c, Action<T> action) where T : Control
        {
            if (c.InvokeRequired)
            {
                c.Invoke(new Action(() => action(c)));
                return;
            }
            
            action(c);
        }
    }
}
