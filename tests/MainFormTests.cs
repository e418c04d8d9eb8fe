/*
 * Drives the main window through its menus as a user would, then checks the model, the Application
 * state and the controls. Private fields of the form and of its dialogs are reached by name
 * through Gui.Field. Dialogs are answered by handlers set up before the click that opens them.
 * Gui.Wait lets time pass where the program acts after a delay, as it does when it takes edits
 * into the model. Each test starts its own form, and TearDown disposes it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Solrator.Windows;

namespace Solrator.Tests
{
    /// <summary>
    /// Windows Forms controls and the clipboard, which the Edit menu test uses, need a
    /// single-threaded apartment.
    /// </summary>
    [TestFixture, RequiresSTA]
    public class MainFormTests
    {
        /// <summary>
        /// This stays null until a test or helper shows a window; the helpers reuse it once it is
        /// set.
        /// </summary>
        MainForm form;

        [TearDown]
        public void DisposeForm()
        {
            // Runs even when a test fails, so the next test always starts without a window.
            if (form != null) form.Dispose();
            form = null;
        }

        /// <summary>
        /// The name must match a field exactly; it is only a string, so a renamed field fails when
        /// the test runs, not when it builds.
        /// </summary>
        T Get<T>(string name)
        {
            return Gui.Field<T>(form, name);
        }

        Application App
        {
            // The form's own Application, so the tests see the same state that the menus change.
            get { return Get<Application>("app"); }
        }

        /// <summary>
        /// A saved model with the name Plan, the description "Yearly plan", one line of code and
        /// two options; the Open and Download tests expect these values back.
        /// </summary>
        const string ModelXml = "<?xml version=\"1.0\"?><Model><Name>Plan</Name><Description>Yearly plan</Description>"
            + "<Code>A = 1, PREVIOUS + 1</Code><Option>Y1</Option><Option>Y2</Option></Model>";

        void StartWithNewModel(params string[] options)
        {
            StartWithNewModel(true, options);
        }

        /// <summary>
        /// Starts the program's window, unless it is open already, and makes a new model through File > New,
        /// then accepts or cancels Model Properties.
        /// </summary>
        void StartWithNewModel(bool acceptProperties, params string[] options)
        {
            // When a form is already open, as after OpenModelFile, New runs on that form instead
            // of starting a second window.
            if (form == null)
            {
                form = new MainForm();
                form.Show();
            }
            Gui.WhenShown("New Model", delegate(Form dialog)
            {
                Gui.Field<TextBox>(dialog, "textBoxName").Text = "Plan";
                // Each option becomes a row of the dialog's grid, in the order given.
                foreach (string option in options)
                    Gui.Field<DataGridView>(dialog, "dataGridViewMain").Rows.Add(option);
                Gui.Field<Button>(dialog, "buttonOk").PerformClick();
            });
            Gui.WhenShown("Model Properties", delegate(Form dialog)
            {
                Gui.Field<Button>(dialog, acceptProperties ? "buttonOk" : "buttonCancel").PerformClick();
            });
            // This one click runs the whole sequence: New Model is answered first, then Model
            // Properties.
            Get<ToolStripMenuItem>("menuItemNew").PerformClick();
        }

        /// <summary>
        /// Starts the program's window and opens a model file, written here, through File > Open.
        /// </summary>
        string OpenModelFile()
        {
            // The same name is used every time, and ModelXml is written over it on each call.
            string file = Path.Combine(Path.GetTempPath(), "Plan.nlp");
            File.WriteAllText(file, ModelXml);
            form = new MainForm();
            form.Show();
            // Mono's file dialog takes a typed path only while the folder it shows exists: the one
            // it remembers from an earlier run may be gone, so the program is given one first.
            App.CurrentPath = Path.GetDirectoryName(file);
            Gui.WhenFileAsked("Open Decision Model", file);
            Get<ToolStripMenuItem>("menuItemOpen").PerformClick();
            return file;
        }

        string SolveOnSolutionTab(string code)
        {
            // The code is set first, and tab 1 then shows the solution for it. The helper returns
            // the error text, which is empty when the model solved.
            Get<SyntaxSensitiveTextBox>("textBoxCode").Text = code;
            Get<TabControl>("tabControlMain").SelectedIndex = 1;
            return Get<TextBox>("textBoxErrorMessage").Text;
        }

        [Test]
        public void StartsInTheInitialState()
        {
            form = new MainForm();
            form.Show();
            Assert.AreEqual("Solrator", form.Text);
            // Only the commands that need no open model are enabled.
            foreach (string item in new[] { "menuItemNew", "menuItemOpen", "menuItemDownload", "menuItemExit" })
                Assert.IsTrue(Get<ToolStripMenuItem>(item).Enabled, item);
            foreach (string item in new[] { "menuItemClose", "menuItemSave", "menuItemUndo", "menuItemProperties" })
                Assert.IsFalse(Get<ToolStripMenuItem>(item).Enabled, item);
            Assert.IsFalse(Get<SyntaxSensitiveTextBox>("textBoxCode").Enabled);
        }

        [Test]
        public void FileNewMakesAnEmptyModelWithItsOptions()
        {
            StartWithNewModel("Y1", "Y2");
            Assert.AreEqual("Plan", App.Model.Name);
            CollectionAssert.AreEqual(new[] { "Y1", "Y2" }, App.Model.Options);
            Assert.AreEqual(ApplicationState.Editing, App.State);
            // A new model counts as unchanged until it is edited.
            Assert.IsFalse(App.Dirty);
            SyntaxSensitiveTextBox code = Get<SyntaxSensitiveTextBox>("textBoxCode");
            Assert.IsTrue(code.Enabled);
            Assert.AreEqual("", code.Text);
        }

        [Test]
        public void FileNewWithThePropertiesCancelledKeepsTheOptionsForTheTabs()
        {
            StartWithNewModel(false, "Y1", "Y2");
            CollectionAssert.AreEqual(new[] { "Y1", "Y2" }, App.Model.Options);
            // After a trip to tab 1 and back, the option box has the first option selected, at
            // index 0.
            Get<TabControl>("tabControlMain").SelectedIndex = 1;
            Get<TabControl>("tabControlMain").SelectedIndex = 0;
            Assert.AreEqual(0, Get<ComboBox>("comboBoxOption").SelectedIndex);
        }

        [Test]
        public void EditingColoursKeywordsAndBecomesAnUndoStepAfterAPause()
        {
            StartWithNewModel("Y1", "Y2");
            SyntaxSensitiveTextBox code = Get<SyntaxSensitiveTextBox>("textBoxCode");
            code.Text = "A = 1, PREVIOUS + 1\nCOMMENT grows\nCOLUMN T = SUM Y1 THROUGH Y2";
            // At 500 ms the edit is not yet in the model. By 2500 ms it is there, the model is
            // marked changed, and Undo is enabled.
            Gui.Wait(500);
            Assert.AreEqual("", App.Model.Code);
            Gui.Wait(2000);
            Assert.AreEqual(code.Text, App.Model.Code);
            Assert.IsTrue(App.Dirty);
            Assert.IsTrue(Get<ToolStripMenuItem>("menuItemUndo").Enabled);

            string first = code.Text;
            code.Text = first + "\nB = A";
            // 2500 ms covers the delay measured above, so the added line becomes an undo step of
            // its own.
            Gui.Wait(2500);
            // The program's own text changes are not taken for edits: each step keeps its place
            // after the code box reports them.
            Get<ToolStripMenuItem>("menuItemUndo").PerformClick();
            Assert.AreEqual(first, code.Text);
            Gui.Wait(2500);
            Get<ToolStripMenuItem>("menuItemRedo").PerformClick();
            Assert.AreEqual(first + "\nB = A", code.Text);
            Gui.Wait(2500);
            Get<ToolStripMenuItem>("menuItemUndo").PerformClick();
            // Undo puts the earlier text back into the model as well as into the box.
            Assert.AreEqual(first, App.Model.Code);
            Get<ToolStripMenuItem>("menuItemRedo").PerformClick();

            // The whole text is recoloured before the colours are read. The keywords PREVIOUS and
            // THROUGH turn blue, the text after COMMENT turns dark gray, and other text stays
            // black.
            code.RefreshColors();
            code.Select(code.Text.IndexOf("PREVIOUS"), 8);
            Assert.AreEqual(System.Drawing.Color.Blue, code.SelectionColor);
            code.Select(code.Text.IndexOf("grows"), 5);
            Assert.AreEqual(System.Drawing.Color.DarkGray, code.SelectionColor);
            code.Select(code.Text.IndexOf("THROUGH"), 7);
            Assert.AreEqual(System.Drawing.Color.Blue, code.SelectionColor);
            code.Select(0, 1);
            Assert.AreEqual(System.Drawing.Color.Black, code.SelectionColor);
        }

        [Test]
        public void EditMenuCutsCopiesPastesAndDeletes()
        {
            StartWithNewModel("Y1");
            SyntaxSensitiveTextBox code = Get<SyntaxSensitiveTextBox>("textBoxCode");
            code.Text = "A = 1";
            Get<ToolStripMenuItem>("menuItemSelectAll").PerformClick();
            Get<ToolStripMenuItem>("menuItemCopy").PerformClick();
            // With everything selected, Delete empties both the box and the model at once, with no
            // wait.
            Get<ToolStripMenuItem>("menuItemDelete").PerformClick();
            Assert.AreEqual("", code.Text);
            Assert.AreEqual("", App.Model.Code);
            Get<ToolStripMenuItem>("menuItemPaste").PerformClick();
            // Mono's rich text paste may end the text with a newline.
            Assert.AreEqual("A = 1", code.Text.TrimEnd());
            Assert.AreEqual(code.Text, App.Model.Code);
            // One Undo, after the code box has reported the paste, gives back the text before it.
            Gui.Wait(2500);
            Get<ToolStripMenuItem>("menuItemUndo").PerformClick();
            Assert.AreEqual("", code.Text);
            Get<ToolStripMenuItem>("menuItemRedo").PerformClick();
            code.Select(0, 4);
            // Cutting the first four characters, "A = ", leaves "1" in the model and marks the
            // model changed.
            Get<ToolStripMenuItem>("menuItemCut").PerformClick();
            Assert.AreEqual("1", App.Model.Code.TrimEnd());
            Assert.IsTrue(App.Dirty);
        }

        [Test]
        public void SolutionTabShowsTheTable()
        {
            StartWithNewModel("Y1", "Y2", "Y3");
            // SALES starts at 100 and doubles, giving 100, 200 and 400 for Y1 to Y3, so TOTAL is
            // 700.
            Assert.AreEqual("", SolveOnSolutionTab("SALES = 100, PREVIOUS * 2\nCOLUMN TOTAL = SUM Y1 THROUGH Y3"));

            ListView list = Get<ListView>("listViewSolution");
            Assert.IsTrue(list.Visible);
            string[] headers = new string[list.Columns.Count];
            for (int i = 0; i < headers.Length; i++)
                headers[i] = list.Columns[i].Text;
            // The first column names the row, then come the option columns, then TOTAL from the
            // COLUMN line.
            CollectionAssert.AreEqual(new[] { "Object", "Y1", "Y2", "Y3", "TOTAL" }, headers);
            Assert.AreEqual(1, list.Items.Count);
            Assert.AreEqual(5, list.Items[0].SubItems.Count);
            foreach (ColumnHeader column in list.Columns)
                Assert.AreEqual(list.Width / 5, column.Width);
            Assert.AreEqual("SALES", list.Items[0].SubItems[0].Text);
            // The expected value is formatted the same way as the cell, so the check holds with
            // any culture's decimal separator.
            Assert.AreEqual(String.Format("{0:0.00}", 700.0), list.Items[0].SubItems[4].Text);
            Assert.AreEqual(ApplicationState.Solution, App.State);
            Assert.IsTrue(Get<ToolStripMenuItem>("menuItemExportToExcel").Enabled);
        }

        [Test]
        public void SolutionTabShowsTheErrorInRed()
        {
            StartWithNewModel("Y1");
            Assert.AreEqual("Row name, ZZ, is not defined. Error line 3.", SolveOnSolutionTab("a = 1\n\nb = zz"));
            Assert.IsTrue(Get<TextBox>("textBoxErrorMessage").Visible);
            Assert.IsFalse(Get<ListView>("listViewSolution").Visible);
            // The reported line, counted with the blank one, is left selected in the highlight colour.
            // (Mono's RichTextBox keeps SelectionBackColor but does not draw it.)
            SyntaxSensitiveTextBox code = Get<SyntaxSensitiveTextBox>("textBoxCode");
            Assert.AreEqual("b = zz", code.SelectedText);
            Assert.AreEqual(System.Drawing.Color.Yellow, code.SelectionBackColor);
        }

        [Test]
        public void CloseAsksAboutAChangedModelThenReturnsToTheInitialState()
        {
            StartWithNewModel("Y1");
            Get<SyntaxSensitiveTextBox>("textBoxCode").Text = "A = 1";
            App.Dirty = true;
            // Yes, then cancelling Save As, keeps the model open and changed.
            Gui.WhenShown("Solrator", delegate(Form box) { box.DialogResult = DialogResult.Yes; });
            Gui.WhenShown("Save Decision Model", delegate(Form dialog)
            {
                foreach (Control control in dialog.Controls)
                    if (control is Button && control.Text == "Cancel") ((Button)control).PerformClick();
            });
            Get<ToolStripMenuItem>("menuItemClose").PerformClick();
            Assert.AreEqual(ApplicationState.Editing, App.State);
            Assert.IsTrue(App.Dirty);

            string asked = null;
            Gui.WhenShown("Solrator", delegate(Form box)
            {
                // The box's text is kept so that the question can be checked after the click
                // returns.
                asked = Gui.MessageText(box);
                box.DialogResult = DialogResult.No;
            });

            Get<ToolStripMenuItem>("menuItemClose").PerformClick();
            StringAssert.StartsWith("The model has changed", asked);
            // Answering No drops the changes: the state returns to Initial, the code box empties,
            // and Close is disabled again.
            Assert.AreEqual(ApplicationState.Initial, App.State);
            Assert.IsFalse(App.Dirty);
            Assert.AreEqual("", Get<SyntaxSensitiveTextBox>("textBoxCode").Text);
            Assert.IsFalse(Get<ToolStripMenuItem>("menuItemClose").Enabled);
        }

        [Test]
        public void OpenThenCloseAndCloseThenNewAskNothing()
        {
            OpenModelFile();
            // Each 2500 ms wait gives a delayed report of the program's own loading or clearing of
            // the text time to arrive; Dirty staying false shows it was not counted as an edit.
            Gui.Wait(2500);
            Assert.IsFalse(App.Dirty);
            Get<ToolStripMenuItem>("menuItemClose").PerformClick();
            Gui.Wait(2500);
            Assert.IsFalse(App.Dirty);
            StartWithNewModel("Y1");
            Assert.AreEqual("Plan", App.Model.Name);
            Assert.AreEqual(ApplicationState.Editing, App.State);
        }

        [Test]
        public void FileOpenReadsTheModelBack()
        {
            string file = OpenModelFile();
            Assert.AreEqual("A = 1, PREVIOUS + 1", Get<SyntaxSensitiveTextBox>("textBoxCode").Text);
            Assert.AreEqual("Yearly plan", App.Model.Description);
            CollectionAssert.AreEqual(new[] { "Y1", "Y2" }, App.Model.Options);
            // The opened file goes to the head of the recent list.
            Assert.AreEqual(file, App.GetRecentFileList()[0]);
        }

        [Test]
        public void FileDownloadReadsTheModelFromAUrlAndLeavesItUnnamed()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped at once so that
            // HttpListener can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // Serves ModelXml once, to the first request, whatever its path, and then closes the
            // response.
            server.BeginGetContext(delegate(IAsyncResult result)
            {
                HttpListenerResponse response = server.EndGetContext(result).Response;
                byte[] body = System.Text.Encoding.UTF8.GetBytes(ModelXml);
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }, null);
            form = new MainForm();
            form.Show();
            Gui.WhenShown("Download Model", delegate(Form dialog)
            {
                Gui.Field<TextBox>(dialog, "data").Text = url + "Plan.nlp";
                Gui.Field<Button>(dialog, "ok").PerformClick();
            });

            Get<ToolStripMenuItem>("menuItemDownload").PerformClick();
            server.Close();
            Assert.AreEqual("A = 1, PREVIOUS + 1", Get<SyntaxSensitiveTextBox>("textBoxCode").Text);
            Assert.AreEqual("Yearly plan", App.Model.Description);
            Assert.AreEqual("", App.CurrentFileName);
            Gui.Wait(2500);
            Assert.IsFalse(App.Dirty);
        }

        [Test]
        public void ExportToExcelWritesTheFormulasThenLooksForExcel()
        {
            StartWithNewModel("Y1", "Y2");
            // Y1 and Y2 become spreadsheet columns B and C, and row 1 holds the headers, so SALES
            // lands in row 2.
            SolveOnSolutionTab("SALES = 100, PREVIOUS * 2\nCOST = SALES / 2");
            string csv = Path.Combine(Path.GetTempPath(), "solrator-export.csv");
            File.Delete(csv);
            // This gives the file dialog a folder that exists, as in OpenModelFile.
            App.CurrentPath = Path.GetDirectoryName(csv);
            string said = null;
            Gui.WhenFileAsked("Export to Excel", csv, delegate
            {
                // The message box has the same title as the file dialog, "Export to Excel", so its
                // handler is set up only once the file has been given.
                Gui.WhenShown("Export to Excel", delegate(Form box)
                {
                    said = Gui.MessageText(box);
                    box.Close();
                });
            });

            Get<ToolStripMenuItem>("menuItemExportToExcel").PerformClick();
            // The cells are formulas rather than values. SALES is =100, then =B2*2, doubling the
            // previous column. COST halves SALES in each column, as =B2/2 and =C2/2. The header
            // row starts with an empty cell above the row names.
            CollectionAssert.AreEqual(new[] { ",\"Y1\",\"Y2\"", "\"SALES\",\"=100\",\"=B2*2\"", "\"COST\",\"=B2/2\",\"=C2/2\"" },
                File.ReadAllLines(csv));
            // The file is written before Excel is looked for, so the check on the file holds even
            // on a system without Excel.
            Assert.AreEqual("Error: Excel is not installed on this system.", said);
        }

        [Test]
        public void HelpAboutShowsTheAssemblysVersionAndDescription()
        {
            form = new MainForm();
            form.Show();
            string version = null, description = null;
            Gui.WhenShown("About Solrator", delegate(Form dialog)
            {
                version = Gui.Field<Label>(dialog, "labelVersion").Text;
                description = Gui.Field<TextBox>(dialog, "textBoxDescription").Text;
                Gui.Field<Button>(dialog, "buttonOk").PerformClick();
            });

            Get<ToolStripMenuItem>("menuItemAbout").PerformClick();
            Assembly program = typeof(MainForm).Assembly;
            // The dialog puts "Version " in front of the assembly version.
            Assert.AreEqual("Version " + program.GetName().Version, version);
            // The description shown is the assembly's AssemblyDescription attribute.
            Assert.AreEqual(((AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(program,
                typeof(AssemblyDescriptionAttribute))).Description, description);
        }

        [Test]
        public void SaveWritesTheModelAndSaysSo()
        {
            StartWithNewModel("Y1");
            string dir = Path.Combine(Path.GetTempPath(), "solrator-form-tests");
            Directory.CreateDirectory(dir);
            // The file is deleted first, so the existence check proves that this Save wrote it.
            File.Delete(Path.Combine(dir, "Plan.nlp"));
            // The program's path helpers split on backslashes, so the folder is written with them
            // even where the system uses forward slashes.
            App.CurrentFileName = dir.Replace('/', '\\') + "\\Plan.nlp";
            App.Dirty = true;

            Get<ToolStripMenuItem>("menuItemSave").PerformClick();
            Assert.IsTrue(File.Exists(Path.Combine(dir, "Plan.nlp")));
            Assert.IsFalse(App.Dirty);
            // The first item of the status bar carries the confirmation.
            Assert.AreEqual("File saved.", Get<MessageStatusBar>("messageStatusBar").Items[0].Text);
            CollectionAssert.AreEqual(new[] { App.CurrentFileName }, App.GetRecentFileList());
        }
    }
}
