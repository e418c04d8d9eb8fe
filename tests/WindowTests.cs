/*
 * Drives the Windows dialogs and controls headlessly. Gui.WhenShown queues a callback for a window
 * with a given title, and Gui.Field reaches a control by its field name. Each callback is queued
 * before the modal ShowDialog or call that blocks, then fills fields and clicks buttons to close
 * the window. The fixture needs a single threaded apartment for the Windows Forms controls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Solrator.Windows;

namespace Solrator.Tests
{
    [TestFixture, RequiresSTA]
    public class WindowTests
    {
        /// <summary>
        /// Types the model name and adds one grid row per option, which is how both model dialogs
        /// collect their columns.
        /// </summary>
        static void Fill(ModelDialog dialog, string name, params string[] options)
        {
            Gui.Field<TextBox>(dialog, "textBoxName").Text = name;
            DataGridView grid = Gui.Field<DataGridView>(dialog, "dataGridViewMain");
            foreach (string option in options)
                grid.Rows.Add(option);
        }

        [TestCase("", "Y1", "The model must have a name.")]
        [TestCase("Plan", " ", "One of the columns is empty.  You cannot have an empty column.")]
        public void ModelDialogRefusesAnEmptyNameOrOption(string name, string option, string message)
        {
            Model model = new Model();
            model.Name = "Old";
            string shown = null;
            bool stayedOpen = false;
            ModelDialog dialog = new ModelDialog(model);
            // The error box is itself modal, so its handler is queued inside this callback before
            // OK is clicked. Visible is read afterwards to prove the refusal left the dialog open.
            Gui.WhenShown("Model Properties", delegate(Form f)
            {
                Fill(dialog, name, option);
                Gui.WhenShown("Data Entry Error", delegate(Form box)
                {
                    shown = Gui.MessageText(box);
                    box.Close();
                });
                Gui.Field<Button>(dialog, "buttonOk").PerformClick();
                stayedOpen = dialog.Visible;
                Gui.Field<Button>(dialog, "buttonCancel").PerformClick();
            });

            // Cancel is the only way out, and the model keeps its old name and empty options, so a
            // refused OK writes nothing back.
            Assert.AreEqual(DialogResult.Cancel, dialog.ShowDialog());
            Assert.AreEqual(message, shown);
            Assert.IsTrue(stayedOpen);
            Assert.AreEqual("Old", model.Name);
            Assert.AreEqual(0, model.Options.Count);
        }

        [Test]
        public void NewModelDialogHandsOnTheNameAndOptions()
        {
            NewModelDialog dialog = new NewModelDialog();
            // After OK, the entered name and options are read back from ModelName and Options.
            Gui.WhenShown("New Model", delegate(Form f)
            {
                Fill(dialog, "Plan", "Y1", "Y2");
                Gui.Field<Button>(dialog, "buttonOk").PerformClick();
            });

            Assert.AreEqual(DialogResult.OK, dialog.ShowDialog());
            Assert.AreEqual("Plan", dialog.ModelName);
            CollectionAssert.AreEqual(new[] { "Y1", "Y2" }, dialog.Options);
        }

        [Test]
        public void MessageStatusBarClearsTheMessageAfterItsDisplayTime()
        {
            Form form = new Form();
            MessageStatusBar bar = new MessageStatusBar();
            form.Controls.Add(bar);
            form.Show();
            // DisplayTime is in milliseconds. The message is still shown at 100 ms and gone by
            // about 600 ms, past the 300 ms limit.
            bar.DisplayTime = 300;
            bar.Message = "File saved.";
            Gui.Wait(100);
            Assert.AreEqual("File saved.", bar.Items[0].Text);
            Gui.Wait(500);
            Assert.AreEqual("", bar.Items[0].Text);
            form.Dispose();
        }

        [Test]
        public void CodeBoxOpensAFileColouredAndUnchanged()
        {
            string text = "A = 1\nCOLUMN T = SUM Y1 THROUGH Y1";
            string file = Path.Combine(Path.GetTempPath(), "solrator-code-box.txt");
            File.WriteAllText(file, text);
            Form form = new Form();
            SyntaxSensitiveTextBox box = new SyntaxSensitiveTextBox();
            form.Controls.Add(box);
            form.Show();
            bool reported = false;
            box.DataChanged += delegate { reported = true; };

            // The pause gives colouring time to finish. Loading a file must leave the text intact,
            // TextWasChanged false and DataChanged unraised, while keywords such as SUM turn blue.
            box.Open(file);
            Gui.Wait(2500);
            Assert.AreEqual(text, box.Text);
            Assert.IsFalse(box.TextWasChanged);
            Assert.IsFalse(reported);
            box.Select(text.IndexOf("SUM"), 3);
            Assert.AreEqual(System.Drawing.Color.Blue, box.SelectionColor);
            form.Dispose();
        }

        [Test]
        public void SplashClosesByItself()
        {
            // No handler closes the splash, so it must shut itself within five seconds or
            // ShowDialog would block the test.
            Stopwatch shown = Stopwatch.StartNew();
            new SplashDialog().ShowDialog();
            Assert.Less(shown.ElapsedMilliseconds, 5000);
        }

        [Test]
        public void ConsoleIOShowsTheLogMessage()
        {
            string shown = null;
            Gui.WhenShown("Log", delegate(Form dialog)
            {
                shown = Gui.Field<TextBox>(dialog, "textBoxMessage").Text;
                Gui.Field<Button>(dialog, "buttonOk").PerformClick();
            });
            new ConsoleIO().LogMessage("Model solved.");
            Assert.AreEqual("Model solved.", shown);
        }

        [Test]
        public void ConsoleIOShowsTheAboutBoxItIsGiven()
        {
            string version = null, author = null, description = null;
            Gui.WhenShown("About Solrator", delegate(Form dialog)
            {
                version = Gui.Field<Label>(dialog, "labelVersion").Text;
                author = Gui.Field<Label>(dialog, "labelAuthor").Text;
                description = Gui.Field<TextBox>(dialog, "textBoxDescription").Text;
                Gui.Field<Button>(dialog, "buttonOk").PerformClick();
            });
            // The version is shown prefixed with "Version ", while the author and description are
            // shown as given.
            new ConsoleIO().ShowAbout(null, "Solrator", "The author", "2.1", "Solves models.");
            Assert.AreEqual("Version 2.1", version);
            Assert.AreEqual("The author", author);
            Assert.AreEqual("Solves models.", description);
        }
    }
}
