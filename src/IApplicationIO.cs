using System.Windows.Forms;

namespace Solrator {
    /// <summary>
    /// This interface presents a separation between the business logic and system infrastructure. 
    /// </summary>
    public interface IApplicationIO {
        /// <summary>
        /// This method checks to see if the file specified exists.
        /// </summary>
        bool FileExists(string fileName);

        /// <summary>
        /// This method brings up a dialog and asks for the name of a file to save to.
        /// </summary>
        string SaveFileAsDlg(string directory, string name, string[] filters, bool overwritePrompt);

        /// <summary>
        /// This method brings up a dialog and asks for the name of a file to open from.
        /// </summary>
        string GetFileFromDlg(string directory, string[] filters, bool fileMustExist);

        /// <summary>
        /// This method brings up a dialog and asks for the names of the files to open from. 
        /// </summary>
        string[] GetFilesFromDlg(string directory, string extension, string filter, bool multiSelect);

        /// <summary>
        /// This method checks to see if the extension is of the give type.
        /// </summary>
        bool IsExtension(string fileType, string extension);

        /// <summary>
        /// This method displays a log prompt.
        /// </summary>
        void LogMessage(string message);

        /// <summary>
        /// This method displays the about box.
        /// </summary>
        void ShowAbout(Form parent, string product, string author, string version, string description);
    }
}
