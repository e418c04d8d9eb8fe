/*
 * Implements IApplicationIO with fixed answers for every file query and file dialog: FileExists
 * reports false, IsExtension reports true, the single-file dialogs return an empty string and the
 * multi-file dialog returns null. Only LogMessage and ShowAbout open windows, through
 * LogMessageDlg and AboutBoxDlg.
 */
using System;

namespace Solrator {
    public class ConsoleIO : IApplicationIO {
        public bool FileExists(string fileName) {
            return false;
        }

        public string GetFileFromDlg(string directory, string[] filters, bool fileMustExist) {
            return "";
        }

        public string[] GetFilesFromDlg(string directory, string extension, string filter, bool multiSelect) {
            return null;
        }

        public bool IsExtension(string fileType, string extension) {
            return true;
        }

        public void LogMessage(string message) {
            // Any exception raised while creating or showing the dialog is swallowed, so logging a
            // message never throws to the caller.
            try {
                LogMessageDlg dlg = new LogMessageDlg();
                dlg.Message = message;
                dlg.ShowDialog();
            } catch {
            }
        }

        public string SaveFileAsDlg(string directory, string name, string[] filters, bool overwritePrompt) {
            return "";
        }

        public void ShowAbout(System.Windows.Forms.Form parent, string product, string author, string version, string description) {
            AboutBoxDlg dlg = new AboutBoxDlg();
            // Without a parent form the dialog gets no icon; its title is built as About followed
            // by the product name.
            if (parent != null) {
                dlg.Icon = parent.Icon;
            } else {
                dlg.Icon = null;
            }
            dlg.Text = "About " + product;
            dlg.Author = author;
            dlg.Description = description;
            dlg.Version = version;
            dlg.ShowDialog();
        }
    }
}
