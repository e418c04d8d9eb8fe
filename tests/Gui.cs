using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace Solrator.Tests
{
    [SetUpFixture]
    public class GuiSetUp
    {
        [SetUp]
        public void ThrowFromEventHandlers()
        {
            // An exception in an event handler fails the test instead of opening a dialog.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
        }
    }

    /// <summary>
    /// Drives the program's windows from a test: reaches their designer fields and answers the
    /// modal dialogs they open.
    /// </summary>
    static class Gui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Runs answer on the next modal window titled caption; the caller then opens it. After ten
        /// seconds without it, the modal windows are closed so that the test ends and fails.
        /// </summary>
        public static void WhenShown(string caption, Action<Form> answer)
        {
            Timer timer = new Timer();
            Stopwatch waited = Stopwatch.StartNew();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (form.Modal && form.Visible && form.Text == caption)
                    {
                        timer.Stop();
                        answer(form);
                        return;
                    }
                }
                if (waited.ElapsedMilliseconds > 10000)
                {
                    timer.Stop();
                    foreach (Form form in System.Windows.Forms.Application.OpenForms)
                        if (form.Modal) form.Close();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Types path into the file dialog titled caption and presses its Open or Save button. Mono's
        /// dialog is a form holding an editable file name box beside the file type list. Then, if
        /// given, runs next: it can wait for a window that has the same caption.
        /// </summary>
        public static void WhenFileAsked(string caption, string path, Action next = null)
        {
            WhenShown(caption, delegate(Form dialog)
            {
                if (next != null) next();
                foreach (Control control in dialog.Controls)
                {
                    ComboBox box = control as ComboBox;
                    if (box != null && box.DropDownStyle != ComboBoxStyle.DropDownList) box.Text = path;
                }
                foreach (Control control in dialog.Controls)
                    if (control is Button && (control.Text == "Open" || control.Text == "Save"))
                        ((Button)control).PerformClick();
            });
        }

        /// <summary>
        /// The text of a message box, which Mono keeps in a private field.
        /// </summary>
        public static string MessageText(Form box)
        {
            return Field<string>(box, "msgbox_text");
        }

        /// <summary>
        /// Keeps the message loop running for the given time, so the program's timers tick.
        /// </summary>
        public static void Wait(int milliseconds)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (waited.ElapsedMilliseconds < milliseconds)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
