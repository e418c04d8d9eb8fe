/*
 * Checks Application on its own, without a window: the undo and redo stacks of Model snapshots,
 * the capped recent-files list, settings saved as XML beside the executable and read back, and the
 * static helpers that split backslash paths. Each test builds a fresh Application, so no state is
 * shared between them.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Solrator.Tests
{
    [TestFixture]
    public class ApplicationTests
    {
        /// <summary>
        /// Builds a Model holding only the given code, for use as an undo entry.
        /// </summary>
        static Model WithCode(string code)
        {
            Model model = new Model();
            model.Code = code;
            return model;
        }

        [Test]
        public void UndoAndRedoWalkThroughThePushedSnapshots()
        {
            Application app = new Application();
            Model model = WithCode("a = 1");
            app.PushUndoStack(model);
            model.Code = "a = 2";
            app.PushUndoStack(model);
            model.Code = "a = 3";
            app.PushUndoStack(model);
            // The pushed snapshots are copies: later edits do not reach them.
            model.Code = "a = 4";

            // Three pushes count as two undo steps, because the newest push is the current state:
            // the pops give a = 2, then a = 1, then null.
            Assert.AreEqual(2, app.UndoStackCount);
            Assert.AreEqual("a = 2", ((Model)app.PopUndoStack()).Code);
            Assert.AreEqual("a = 1", ((Model)app.PopUndoStack()).Code);
            Assert.IsNull(app.PopUndoStack());
            // After the undo pops, the redo count is 3, and redo pops return the snapshots from
            // the oldest on.
            Assert.AreEqual(3, app.RedoStackCount);
            Assert.AreEqual("a = 1", ((Model)app.PopRedoStack()).Code);
            Assert.AreEqual("a = 2", ((Model)app.PopRedoStack()).Code);

            // A new edit drops what could have been redone.
            app.PushUndoStack(WithCode("b = 1"));
            Assert.AreEqual(0, app.RedoStackCount);
            Assert.IsNull(app.PopRedoStack());
        }

        [Test]
        public void UndoStackKeepsTheTenNewestEntries()
        {
            Application app = new Application();
            for (int i = 0; i < 12; i++)
                app.PushUndoStack(WithCode("a = " + i));
            // Twelve pushes, a = 0 to a = 11, keep the ten newest, a = 2 to a = 11. With a = 11 as
            // the current state, that leaves nine undo steps, a = 10 down to a = 2.
            Assert.AreEqual(9, app.UndoStackCount);
            for (int i = 10; i >= 2; i--)
                Assert.AreEqual("a = " + i, ((Model)app.PopUndoStack()).Code);
            Assert.IsNull(app.PopUndoStack());
        }

        [Test]
        public void RecentFilesAreListedNewestFirstWithoutRepeats()
        {
            Application app = new Application();
            // An empty list is reported as null, not as an empty array.
            Assert.IsNull(app.GetRecentFileList());
            app.PushRecentFilesStack("a.nlp");
            app.PushRecentFilesStack("b.nlp");
            // Pushing a.nlp again moves it to the front instead of adding a second entry.
            app.PushRecentFilesStack("a.nlp");
            app.PushRecentFilesStack("c.nlp");
            CollectionAssert.AreEqual(new[] { "c.nlp", "b.nlp", "a.nlp" }, app.GetRecentFileList());

            app.RemoveRecentFile("b.nlp");
            CollectionAssert.AreEqual(new[] { "c.nlp", "a.nlp" }, app.GetRecentFileList());
            app.RemoveRecentFile("c.nlp");
            // Removing a name that is not in the list changes nothing.
            app.RemoveRecentFile("x.nlp");
            CollectionAssert.AreEqual(new[] { "a.nlp" }, app.GetRecentFileList());
        }

        [Test]
        public void RecentFilesDropTheOldestWhenFull()
        {
            Application app = new Application();
            for (int i = 0; i < 11; i++)
                app.PushRecentFilesStack(i + ".nlp");
            string[] list = app.GetRecentFileList();
            // Eleven pushes keep ten entries: 10.nlp comes first, 1.nlp comes last, and 0.nlp, the
            // oldest, is dropped.
            Assert.AreEqual(10, list.Length);
            Assert.AreEqual("10.nlp", list[0]);
            Assert.AreEqual("1.nlp", list[9]);
        }

        [Test]
        public void SettingsSurviveRestartsBesideTheExe()
        {
            string dir = Path.Combine(Path.GetTempPath(), "solrator-settings-tests");
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "Solrator.exe");
            // The settings file takes the executable's name with .xml and sits in the same folder.
            string settings = Path.Combine(dir, "Solrator.xml");
            // The file is deleted first, so the File.Exists check below proves that SaveXml wrote
            // it.
            File.Delete(settings);

            Application app = new Application("Solrator", "1.0", exe);
            app.CurrentFileName = "C:\\models\\a.nlp";
            app.PushRecentFilesStack("C:\\models\\a.nlp");
            app.PushRecentFilesStack("C:\\models\\b.nlp");
            app.SaveXml();
            Assert.IsTrue(File.Exists(settings));

            // Two restarts each load what the previous instance saved and then save again, so a
            // file rewritten by a loaded instance must still read back the same.
            for (int start = 2; start <= 3; start++)
            {
                app = new Application("Solrator", "1.0", exe);
                Assert.AreEqual("Solrator", app.ApplicationName);
                // CurrentPath is the folder of CurrentFileName, without a trailing backslash.
                Assert.AreEqual("C:\\models", app.CurrentPath);
                CollectionAssert.AreEqual(new[] { "C:\\models\\b.nlp", "C:\\models\\a.nlp" }, app.GetRecentFileList());
                app.SaveXml();
            }
        }

        [Test]
        public void PathHelpersSplitBackslashPaths()
        {
            Assert.AreEqual("C:\\a", Application.GetPath("C:\\a\\b.nlp"));
            Assert.AreEqual("", Application.GetPath("b.nlp"));
            Assert.AreEqual("b.nlp", Application.GetFilename("C:\\a\\b.nlp"));
            // File names also split on forward slashes, so a URL gives its last segment.
            Assert.AreEqual("m.nlp", Application.GetFilename("http://host/models/m.nlp"));
            // Only the last extension is removed, and GetExtension returns it without the dot.
            Assert.AreEqual("a.b", Application.GetFilenameWithoutExtension("C:\\x\\a.b.nlp"));
            Assert.AreEqual("nlp", Application.GetExtension("C:\\a\\b.nlp"));
            Assert.AreEqual("C:\\a\\c.csv", Application.ChangeFileName("C:\\a\\b.nlp", "c.csv"));
            Assert.AreEqual("C:\\a\\b.csv", Application.ChangeExtension("C:\\a\\b.nlp", "csv"));
            // ChangePath takes the new folder with its trailing backslash; a bare name simply gets
            // that folder put in front of it.
            Assert.AreEqual("D:\\x\\b.nlp", Application.ChangePath("C:\\a\\b.nlp", "D:\\x\\"));
            Assert.AreEqual("D:\\x\\b.nlp", Application.ChangePath("b.nlp", "D:\\x\\"));

            Application app = new Application();
            app.CurrentFileName = "C:\\models\\plan.nlp";
            Assert.AreEqual("C:\\models", app.CurrentPath);
            // The setter drops the trailing backslash, as the read-back shows.
            app.CurrentPath = "D:\\other\\";
            Assert.AreEqual("D:\\other", app.CurrentPath);
        }
    }
}
