using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RAPIDWiz.Tests
{
    /// <summary>
    /// Runs the windows of the wizard on one STA thread, as the program's main thread, and finds
    /// and answers its windows.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// A control of the one thread that runs the message loop of every window the tests open.
        /// Mono's message pump on any thread also handles X events for the windows of the other
        /// threads, so a second loop of the tests' own would race with it.
        /// </summary>
        private static Control uiThread;

        static Ui()
        {
            // Mono's X input method support crashes now and then in XCreateIC; a test types no text.
            System.Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
            // The thread reads no field of this class, which is not initialized until it has started.
            Control control = null;
            var started = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                control = new Control();
                _ = control.Handle;
                started.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.WaitOne();
            uiThread = control;
        }

        /// <summary>
        /// Shows the form that create makes on the UI thread and returns it once it is shown.
        /// </summary>
        public static T Show<T>(Func<T> create) where T : Form
        {
            var shown = new ManualResetEvent(false);
            T form = uiThread.Get(() =>
            {
                T created = create();
                created.Shown += (sender, e) => shown.Set();
                created.Show();
                return created;
            });
            Assert.True(shown.WaitOne(20000), "Window not shown");
            return form;
        }

        /// <summary>
        /// Clicks the button as a user would and waits until the click is handled, unless the
        /// click opens a dialog.
        /// </summary>
        public static void Click(Control parent, string text, bool opensDialog = false)
        {
            Button button = Controls<Button>(parent).First(b => b.Text == text);
            var handled = new ManualResetEvent(false);
            button.BeginInvoke(new Action(() =>
            {
                button.PerformClick();
                handled.Set();
            }));
            Assert.True(opensDialog || handled.WaitOne(20000), "Click not handled: " + text);
        }

        /// <summary>
        /// Runs the action on the control's thread while the UI thread waits, so that the tests
        /// act on one thread at a time. Mono draws the one text caret of the process from
        /// whichever thread paints, and a dialog of the command thread frees it when the text of
        /// its text box changes or the box loses the focus.
        /// </summary>
        public static void Do(this Control control, Action action)
        {
            uiThread.Invoke(new Action(() => control.Invoke(action)));
        }

        public static T Get<T>(this Control control, Func<T> func)
        {
            return (T)uiThread.Invoke(new Func<object>(() => control.Invoke(func)));
        }

        public static void WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting");
                Thread.Sleep(50);
            }
        }

        public static Form[] OpenForms()
        {
            try
            {
                // Without a handle a form's Invoke would run on the calling thread.
                return Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated).ToArray();
            }
            catch (InvalidOperationException)
            {
                // A window opened or closed meanwhile
                return new Form[0];
            }
        }

        public static Form FindForm(string caption)
        {
            return OpenForms().FirstOrDefault(f => f.Text == caption);
        }

        public static Form WaitForForm(string caption)
        {
            Form form = null;
            try
            {
                WaitFor(() => (form = FindForm(caption)) != null);
            }
            catch (Exception)
            {
                throw new TimeoutException("No window " + caption + ", open: " + string.Join(", ", OpenForms().Select(f => f.Text)));
            }
            return form;
        }

        /// <summary>
        /// Clicks the button of the window with the caption, as a user does, and returns the
        /// window's message.
        /// </summary>
        public static string Answer(string caption, string button)
        {
            Form form = WaitForForm(caption);
            string message = form.Get(() => (Field<string>(form, "msgbox_text") ?? form.Text));
            form.Do(() =>
            {
                Button answer = Controls<Button>(form).First(b => b.Text == button);
                answer.Focus();
                answer.PerformClick();
            });
            return message;
        }

        public static T[] Controls<T>(Control parent) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(c => Controls<T>(c).Concat(c is T t ? new[] { t } : new T[0])).ToArray();
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            return default(T);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }
    }
}
