using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Solrator {
	/// <summary>
	/// Core class for every application instance.
	/// </summary>
	public class Application :
		IApplication
	{
		#region Constants
		// D Constants
		private const string CLASS_NAME					= "Application";
		private const string PROPERTY_CURRENTFILENAME	= "CurrentFileName";
		private const string PROPERTY_CURRENTPATH		= "CurrentPath";
		private const string PROPERTY_RECENTFILENAME	= "RecentFileName";

		// Stack Sizes
		const int REDO_STACK_SIZE						= 10;
		/// <summary>
		/// Each stack holds at most 10 entries. When one is full, pushing shifts every entry down
		/// one slot and drops the oldest at index 0.
		/// </summary>
		const int RECENT_FILES_STACK_SIZE				= 10;
		const int UNDO_STACK_SIZE						= 10;

		// System Constants
		public const string FILE_FILTER					= "Natural Language Program (*.nlp)|*.nlp|All Files (*.*)|*.*";
		public const string FILE_FILTER_EXCEL			= "Comma Separated Value (*.csv)|*.csv|All Files (*.*)|*.*";
		public const string FILE_FILTER_IMAGE			= "Bitmap (*.bmp)|*.bmp";	
		#endregion


		#region Instance Variables
		// Attributes
		private string						applicationConfigFileName;
		private string						applicationName;
		private string						applicationPath;
		private string						applicationRevision;
		private	string						currentFileName, currentPath;
		private bool						dirty;
		private ApplicationState			state;
		private Model						model;
		private string[]					recentFileStack;
		/// <summary>
		/// Each *Tos field is the index of the top entry, with -1 meaning empty. Only slots 0..Tos
		/// are valid.
		/// </summary>
		private int							recentFilesTos;
		private IApplicationData[]			undoStack;
		private int							undoTos;
		private IApplicationData[]			redoStack;
		private int							redoTos;
		#endregion


		#region Constructors
		public Application() {
			Construct();
		}
		public Application(string applicationName, string applicationRevision, string applicationExecutionPath) {
			Construct(applicationName, applicationRevision, applicationExecutionPath);
		}
		/// <summary>
		/// General construct method called from the other constructors
		/// to perform instance initialization.
		/// </summary>
		public virtual void Construct() {
			applicationConfigFileName	= "";
			applicationName				= "";
			applicationPath				= "";
			applicationRevision			= "";
			currentFileName				= "";
			currentPath					= "";
			dirty						= false;
			model						= new Model();
			recentFileStack				= new string[RECENT_FILES_STACK_SIZE];
			recentFilesTos				= -1;
			undoStack					= new IApplicationData[UNDO_STACK_SIZE];
			undoTos						= -1;
			redoStack					= new IApplicationData[REDO_STACK_SIZE];
			redoTos						= -1;
			state						= ApplicationState.Initial;
		}

		/// <summary>
		/// Builds the instance using the parameters from the
		/// command line.
		/// </summary>
		/// <param name="applicationName"></param>
		/// <param name="applicationRevision"></param>
		/// <param name="applicationExecutionPath"></param>
		public virtual void Construct(string applicationName, string applicationRevision, string applicationExecutionPath) {
			Construct();
			this.applicationName		= applicationName;
			this.applicationRevision	= applicationRevision;
			this.applicationPath		= GetPath(applicationExecutionPath);
			this.applicationConfigFileName	= ChangeExtension(applicationExecutionPath, "xml");
			LoadXml(applicationConfigFileName);
		}

		/// <summary>
		/// From the serialized version of the Application
		/// </summary>
		/// <param name="element"></param>
		public virtual void Construct(System.Xml.XmlElement element) {
			// Fields not read back from the elements below keep their values, so the application's
			// name, path and settings file name survive a load.
			
			foreach (XmlNode node in element.ChildNodes) {
				// Element names not listed here are ignored, and so are comments.
				switch (node.Name) {
					case PROPERTY_CURRENTPATH:
						CurrentPath = node.InnerText;
						break;
					case PROPERTY_CURRENTFILENAME:
						CurrentFileName = node.InnerText;
						break;
					case PROPERTY_RECENTFILENAME:
						// PushRecentFilesStack drops names that are already on the stack.
						PushRecentFilesStack(node.InnerText);
						break;
				}
			}
		}
		#endregion


		#region Properties
		/// <summary>
		/// The name of this application program
		/// <para>Set during construction.</para>
		/// </summary>
		public string ApplicationName {
			get {
				return applicationName;
			}
			set {
				applicationName = value;
			}
		}

		/// <summary>
		/// The application's path.
		/// <para>Set during construction.</para>
		/// </summary>
		public string ApplicationPath {
			get {
				return applicationPath;
			}
			set {
				applicationPath = value;
			}
		}

		/// <summary>
		/// The application's revision number.
		/// <para>Set during construction.</para>
		/// </summary>
		public string ApplicationRevision {
			get {
				return applicationRevision;
			}
			set {
				applicationRevision = value;
			}
		}

		/// <summary>
		/// The Fully qualified name of the current installation.
		/// </summary>
		public string CurrentFileName {
			get {
				return currentFileName;
			}
			set {
				currentFileName = value;
				// The path is derived from the new name, e.g. "C:\a\b.nlp" gives "C:\a". A name
				// with no backslash gives "".
				CurrentPath = GetPath(value);
			}
		}

		/// <summary>
		/// The current d coding path.
		/// <para>It is automatically created during construction
		/// but can be changed later.</para>
		/// </summary>
		public string CurrentPath {
			get {
				return currentPath;
			}
			set {
				// The trailing backslash is stripped so callers can append "\\" + name without
				// doubling it, e.g. "C:\a\" becomes "C:\a". A null value throws.
				if (value.EndsWith("\\")) {
					currentPath = value.Substring(0, value.Length - 1);
				}
				else {
					currentPath = value;
				}
			}
		}

		/// <summary>
		/// Whether the current model is dirty or not.
		/// </summary>
		public bool Dirty {
			get {
				return dirty;
			}
			set {
				dirty = value;
			}
		}

		/// <summary>
		/// The underlying  model that represents the current data.
		/// </summary>
		public Model Model {
			get {
				return model;
			}
			set {
				model = value;
			}
		}

		/// <summary>
		/// The array of filenames representing the recent file stack.  The index represents
		/// the actual index into the stack.  Must use RecentFilesCount to find out how many
		/// elements are valid.
		/// </summary>
		public string[] RecentFileStack {
			get {
				return recentFileStack;
			}
		}

		/// <summary>
		/// The number of items on the recent files stack
		/// </summary>
		public int RecentFilesStackCount {
			get {
				// Count is the top index plus one, so an empty stack gives 0.
				return recentFilesTos + 1;
			}
		}

		/// <summary>
		/// The top of the redo stack
		/// </summary>
		public int RedoStackCount {
			get {
				return redoTos + 1;
			}
		}

		/// <summary>
		/// What state the application is in.
		/// <listheader>Values are:</listheader>
		/// <item>Initial</item>
		/// <item>Processing</item>
		/// <item>Ready</item>
		/// <item>Error</item>
		/// </summary>
		public ApplicationState State {
			set {
				state = value;
			}
			get {
				return state;
			}
		}

		/// <summary>
		/// The top of the undo stack
		/// </summary>
		public int UndoStackCount {
			get {
				// Returns the top index rather than the entry count. PopUndoStack never hands back
				// the bottom entry, so this equals the number of undo steps that return data.
				return undoTos;
			}
		}
		#endregion

	
		#region Methods: serialization
		/// <summary>
		/// Adds all of the attributes using the same pattern.
		/// You can override the process by overriding this
		/// method.  Make certain to call the base version
		/// afterward.
		/// </summary>
		/// <param name="doc">Current serialization document</param>
		/// <param name="node">Attributes are attached to this node</param>
		public virtual void AddPropertiesXml(XmlDocument doc, XmlNode node) {
			XmlElement	subNode		= null;

			// Add the current path
			subNode					= doc.CreateElement(PROPERTY_CURRENTPATH);
			subNode.InnerText		= this.CurrentPath;
			node.AppendChild(subNode);

			// Written oldest first, from index 0 up to the top of the stack, the order in which
			// loading pushes them back.
			for (int i = 0; i <= recentFilesTos; ++i) {
				subNode = doc.CreateElement(PROPERTY_RECENTFILENAME);
				subNode.InnerText = recentFileStack[i];
				node.AppendChild(subNode);
			}
		}

		/// <summary>
		/// Similar to the CreateXml(XmlDocument) except the result is attached to the given node.
		/// </summary>
		/// <param name="doc">Current serialization document</param>
		/// <param name="node">Node where the resulting serialization is attached</param>
		public void CreateXml(XmlDocument doc, XmlNode node) {
			node.AppendChild(CreateXml(doc));
		}

		/// <summary>
		/// Creates the XML representing the model to be serialized.
		/// </summary>
		/// <param name="doc">Current serialization document</param>
		/// <returns>Root node of the serialized data</returns>
		public XmlElement CreateXml(XmlDocument doc) {
			XmlElement	node	= doc.CreateElement(CLASS_NAME);
			AddPropertiesXml(doc, node);
			return node;
		}

		/// <summary>
		/// Saves the model to the current configuration file.
		/// </summary>
		public void SaveXml() {
			SaveXml(applicationConfigFileName);
		}

		/// <summary>
		/// Saves the model to the corresponding XML file.
		/// </summary>
		/// <param name="fileName">Filename where to save the data</param>
		public void SaveXml(string fileName) {
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "", ""));
			CreateXml(doc, doc);
			doc.Save(fileName);
		}

		/// <summary>
		/// Loads and initializes the model with the currently configuration file.
		/// </summary>
		public void LoadXml() {
			LoadXml(applicationConfigFileName);
		}

		/// <summary>
		/// Reads the XML data from the filename and parses it to create the instance 
		/// of the model.
		/// </summary>
		/// <param name="fileName">Filename to be loaded.</param>
		public void LoadXml(string fileName) {
		    var doc = new XmlDocument();
		    // With no resolver, the document cannot pull in external DTDs or entities while
		    // loading.
		    doc.XmlResolver = null;
		    // A missing or unreadable file is ignored and leaves the fields as they were.
		    try {
			doc.Load(fileName);
			// The root element is taken, whatever declaration or comments stand around it.
			Construct(doc.DocumentElement);
		    }
		    catch {
		    }
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// An empty caption or filter keeps the dialog default or the all-files filter. Returns ""
		/// on Cancel. Null arguments throw.
		/// </summary>
		public string AcquireOpenFileName(string caption, string initialFileName, string fileFilter) {
			OpenFileDialog	d	= new OpenFileDialog();

			if (caption.Length > 0) {
				d.Title				= caption;
			}
			if (initialFileName.Length > 0) {
				d.FileName			= initialFileName;
			}
			else {
				d.FileName			= currentPath;
			}
			if (fileFilter.Length > 0) {
				d.Filter			= fileFilter;
			}
			else {
				d.Filter			= "All Files (*.*)|*.*";
			}
			if (d.ShowDialog() == DialogResult.Cancel) {
				return "";
			}
			
			// A successful pick also moves CurrentPath to the chosen file's folder. The caller names
			// the current document once the file has loaded.
			CurrentPath = GetPath(d.FileName);
			return d.FileName;
		}

		public string AcquireSaveFileName(string caption, string initialFileName, string defaultFileName, string fileFilter) {
			SaveFileDialog	d	= new SaveFileDialog();

			if (caption.Length > 0) {
				d.Title				= caption;
			}
			if (initialFileName.Length > 0) {
				d.FileName			= initialFileName;
			}
			else {
				d.InitialDirectory	= CurrentPath;
				// Proposes the default name inside the current folder, e.g. "C:\a" with "m.csv"
				// gives "C:\a\m.csv", or the bare name while there is no current folder. This
				// relies on CurrentPath never ending in a backslash.
				d.FileName			= (CurrentPath.Length > 0 ? CurrentPath + "\\" : "") + defaultFileName;
			}
			if (fileFilter.Length > 0) {
				d.Filter			= fileFilter;
			}
			else {
				d.Filter			= "All Files (*.*)|*.*";
			}
			if (d.ShowDialog() == DialogResult.Cancel) {
				return "";
			}
			
			CurrentFileName = d.FileName;
			return d.FileName;
		}

		/// <summary>
		/// Same as AcquireSaveFileName, except only CurrentPath follows the chosen file.
		/// CurrentFileName keeps naming the open document.
		/// </summary>
		public string AcquireSaveFileNameNoUpdateFileName(string caption, string initialFileName, string defaultFileName, string fileFilter) {
			SaveFileDialog	d	= new SaveFileDialog();

			if (caption.Length > 0) {
				d.Title				= caption;
			}
			if (initialFileName.Length > 0) {
				d.FileName			= initialFileName;
			}
			else {
				d.InitialDirectory	= CurrentPath;
				d.FileName			= (CurrentPath.Length > 0 ? CurrentPath + "\\" : "") + defaultFileName;
			}
			if (fileFilter.Length > 0) {
				d.Filter			= fileFilter;
			}
			else {
				d.Filter			= "All Files (*.*)|*.*";
			}
			if (d.ShowDialog() == DialogResult.Cancel) {
				return "";
			}
			
			CurrentPath = GetPath(d.FileName);
			return d.FileName;
		}

		/// <summary>
		/// Opens a dialog to inform the user that a problem has occurred.
		/// </summary>
		/// <param name="caption">The window caption</param>
		/// <param name="message">Message to be displayed.</param>
		public void DisplayErrorMessage(string caption, string message) {
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Opens a dialog to inform the user that a problem has occurred.
		/// </summary>
		/// <param name="caption">The window caption</param>
		/// <param name="message">Message to be displayed.</param>
		/// <param name="ex">Exception that caused the error</param>
		public void DisplayErrorMessage(string caption, string message, Exception ex) {
			MessageBox.Show(message + Environment.NewLine + "Error Msessage: " + ex.Message
							, caption
							, MessageBoxButtons.OK
							, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Opens a dialog to display a message to the user.
		/// </summary>
		/// <param name="caption">The window caption</param>
		/// <param name="message">Message to be displayed.</param>
		public void DisplayMessage(string caption, string message) {
			MessageBox.Show(message, caption);
		}

		/// <summary>
		/// Opens a dialog to get a yes or no response from the user.
		/// </summary>
		/// <param name="caption">The window caption</param>
		/// <param name="message">Message to be displayed.</param>
		public bool DisplayYesNoMessage(string caption, string message) {
			return MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		/// <summary>
		/// Opens a dialog to get a Yes, No, or Cancel response from the user.
		/// </summary>
		/// <param name="caption">caption The window caption</param>
		/// <param name="message">Message to be displayed.</param>
		public DialogResult DisplayYesNoCancel(string caption, string message) {
			// Returns the raw result so callers can tell Cancel apart from No.
			return MessageBox.Show(message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
		}

		/// <summary>
		/// Slots are nulled, not just the index reset, so the stack releases its references to old
		/// entries.
		/// </summary>
		public void ClearRedoStack() {
			redoTos = -1;
			for (int i = 0; i < REDO_STACK_SIZE; ++i)
				redoStack[i] = null;
		}

		public void ClearUndoStack() {
			// Redo is always cleared with undo, so redo entries never outlive the history they
			// came from.
			ClearRedoStack();
			undoTos = -1;

			for (int i = 0; i < UNDO_STACK_SIZE; ++i)
				undoStack[i] = null;
		}

		public IApplicationData PopRedoStack() {
			if (redoTos < 0)
				return null;

			// PushUndoStack2 is used because PushUndoStack would wipe the redo stack that is being
			// popped.
			PushUndoStack2(redoStack[redoTos]);
			// The caller gets a Duplicate, so edits to it do not alter anything stored on either
			// stack.
			return redoStack[redoTos--].Duplicate();
		}

		/// <summary>
		/// Pops off the last item of the stack
		/// </summary>
		/// <returns>Item at the top of the stack</returns>
		public IApplicationData PopUndoStack() {
			// The top entry is the current state. It moves to redo, and the caller gets a copy of
			// the entry beneath it. For example, undo [A,B,C] returns a copy of B, leaves undoTos
			// at 1, and pushes C onto redo. Popping the last remaining entry still moves it to
			// redo but returns null.
			if (undoTos < 0) {
				return null;
			}

			IApplicationData value = undoStack[undoTos--];
			if (value == null) {
				return null;
			}

			PushRedoStack(value);

			// If this is the last item then initial was set and
			// we are processing it like it was another old entry
			if (undoTos < 0) {
				return null;
			}
			return undoStack[undoTos].Duplicate();
		}

		/// <summary>
		/// Pushes the item onto the top of the stack making it the current item.
		/// </summary>
		/// <param name="value">Item that should be put on the stack</param>
		public void PushRedoStack(IApplicationData value) {
			// When full, entries shift down so the oldest at index 0 is dropped, and redoTos stays
			// at 9. Every stored item is a Duplicate of the value passed in.
			if (redoTos == REDO_STACK_SIZE - 1) {
				for (int i = 1; i <= redoTos; ++i)
					redoStack[i - 1] = redoStack[i];
				redoStack[redoTos] = value.Duplicate();
			}
			else {
				redoStack[++redoTos] = value.Duplicate();
			}
		}

		/// <summary>
		/// Pushes the item onto the top of the stack making it the current item.
		/// </summary>
		/// <param name="value">Item that should be put on the stack</param>
		public void PushUndoStack(IApplicationData value) {
			// A new edit discards everything that could have been redone.
			ClearRedoStack();
			PushUndoStack2(value);
		}

		/// <summary>
		/// Pushes the item onto the top of the stack making it the current item.
		/// </summary>
		/// <param name="value">Item that should be put on the stack</param>
		private void PushUndoStack2(IApplicationData value) {
			// When full, the oldest entry at index 0 is dropped and undoTos stays at 9. Values are
			// stored as Duplicates.
			if (undoTos == UNDO_STACK_SIZE - 1) {
				for (int i = 1; i <= undoTos; ++i)
					undoStack[i - 1] = undoStack[i];
				undoStack[undoTos] = value.Duplicate();
			}
			else {
				undoStack[++undoTos] = value.Duplicate();
			}
		}

		/// <summary>
		/// Adds the value to the recent files stack.  If the value is already
		/// in there nothing changes.  When the stack is full the oldest item
		/// is removed from the list.
		/// </summary>
		/// <param name="value">Item being added to the stack</param>
		public void PushRecentFilesStack(string value) {
			int pos = 0;

			// If it is already on the list there is nothing to do.
			while (pos <= recentFilesTos) {
				// Comparison is exact and case-sensitive, so "C:\A.nlp" and "c:\a.nlp" are kept as
				// two entries. An existing entry is not moved to the top.
				if (recentFileStack[pos] == value) {
					return;
				}
				pos++;
			}

			if (recentFilesTos == RECENT_FILES_STACK_SIZE - 1) {
				// If we are out of room then remove the oldest entry from the stack
				for (int i = 1; i <= recentFilesTos; ++i)
					recentFileStack[i - 1] = recentFileStack[i];
				recentFileStack[recentFilesTos] = value;
			}
			else {
				// Else just push the item on the stack
				recentFilesTos++;
				recentFileStack[recentFilesTos] = value;
			}
		}

		/// <summary>
		/// Removes the file from the last used stack if it is there.
		/// </summary>
		/// <param name="fileName">File to be removed.</param>
		public void RemoveRecentFile(string fileName) {
			bool found;
			int i;
			
			// If the file stack is empty no reason to loop the
			// over it.
			if (recentFilesTos < 0) {
				return;
			}
			
			// Check the top of the stack since this is the most
			// likely place where it will be on the stack.
			if (recentFileStack[recentFilesTos] == fileName) {
				recentFilesTos--;
				return;
			}

			// Else move all of the items above it on the stack
			// down one array entry.
			found = false;
			// The top entry was checked above, so the loop stops one short of it. Every entry
			// after the match moves down one slot. For example, [a,b,c] with a removed becomes
			// [b,c,c], and the decrement leaves [b,c]. Only the first match is removed.
			for (i = 0; i < recentFilesTos; ++i) {
				if (found) {
					recentFileStack[i] = recentFileStack[i + 1];
				}
				else if (recentFileStack[i] == fileName) {
					found = true;
					recentFileStack[i] = recentFileStack[i + 1];
				}
			}

			// If found then it's at the top of the stack and take it off
			// the list
			if (found) {
				recentFilesTos--;
			}
		}

		/// <summary>
		/// Returns an array of all the recently used files.  This is
		/// not the underlying array, it is created by this method.
		/// </summary>
		/// <returns>Array with recently used files or if there are
		/// none the value is null.</returns>
		public string[] GetRecentFileList() {
			string[]	items;
			int			i, j;

			// Check the top of the stack.  There are either 0 items
			// on the stack in which case it returns null.
			if (recentFilesTos < 0) {
				return null;
			}

			// Create a small array containing only the new data in
			// reverse order since that is how the recently used data
			// format works.
			items = new string[recentFilesTos + 1];
			// Index 0 of the result is the newest file, e.g. stack [a,b,c] gives [c,b,a].
			for (i = 0, j = recentFilesTos; j >= 0; ++i, --j) {
				items[i] = recentFileStack[j];
			}

			return items;
		}

		/// <summary>
		/// Returns the path.
		/// </summary>
		/// <param name="file">Fully qualified path/filename</param>
		/// <returns>The path part.  If there is none then the return
		/// value is zero length - "".</returns>
		public static string GetPath(string file) {
			// Only backslashes separate segments, and the last segment is dropped. For example,
			// "C:\a\b.nlp" gives "C:\a" and "b.nlp" gives "".
			string[] items	= file.Split('\\');
			string	path	= "";
			for (int i = 0; i < items.Length - 1; ++i) {
				if (i > 0) {
					path += "\\";
				}
				path += items[i];
			}

			return path;
		}

		/// <summary>
		/// Returns the filename.
		/// </summary>
		/// <param name="file">Fully qualified path/filename</param>
		/// <returns>The filename part.  If there is none then the return
		/// value is zero length - "".</returns>
		public static string GetFilename(string file) {
			string[] items;

			if (file.StartsWith("http://")) {
				items = file.Split('/');
				if (items.Length > 0)
					return items[items.Length - 1];
				return "";
			}
			items = file.Split('\\');
			if (items.Length > 0)
				return items[items.Length - 1];
			return "";
		}

		/// <summary>
		/// Returns the filename.
		/// </summary>
		/// <param name="file">Fully qualified path/filename</param>
		/// <returns>The filename part.  If there is none then the return
		/// value is zero length - "".</returns>
		public static string GetFilenameWithoutExtension(string file) {
			// Keeps everything before the last dot, e.g. "C:\x\a.b.nlp" gives "a.b". A name with
			// no dot gives "".
			string[] items	= GetFilename(file).Split('.');
			string	name	= "";
			if (items.Length > 0) {
				for (int i = 0; i < items.Length - 1; ++i) {
					if (i > 0) {
						name += ".";
					}
					name += items[i];
				}
				return name;
			}
			return "";
		}

		/// <summary>
		/// Returns the extension.
		/// </summary>
		/// <param name="file">Fully qualified path/filename</param>
		/// <returns>The extension part.  If there is none then the return
		/// value is zero length - "".</returns>
		public static string GetExtension(string file) {
			// Returns the text after the last dot in the whole string, without the dot. With no
			// dot, the whole input comes back.
			string[] items	= file.Split('.');
			if (items.Length > 0)
				return items[items.Length - 1];
			return "";
		}

		/// <summary>
		/// Changes filename part
		/// </summary>
		/// <param name="file">Fully qualified path/filename</param>
		/// <returns>Brings back the path and extension with the
		/// the new filename.  If none is given the value is
		/// unchanged.</returns>
		public static string ChangeFileName(string file, string newFileName) {
			// The whole last segment, extension included, is replaced. For example, "C:\a\b.nlp"
			// with "c.csv" gives "C:\a\c.csv".
			string[] items	= file.Split('\\');
			string	path	= "";
			if (items.Length > 0) {
				items[items.Length - 1] = newFileName;
				for (int i = 0; i < items.Length; ++i) {
					if (i > 0) {
						path += "\\";
					}
					path += items[i];
				}
				return path;
			}
			return file;
		}

		/// <summary>
		/// Changes filename part.  If there is no extension then nothing happens.
		/// </summary>
		/// <param name="file">Fully qualified path/filename</param>
		/// <param name="newExtension">The new extension to give the file</param>
		/// <returns>Brings back the path and extension with the
		/// the extension given.  If none is given the value is
		/// unchanged.</returns>
		public static string ChangeExtension(string file, string newExtension) {
			// Only the text after the last dot is replaced, e.g. "C:\a\b.nlp" with "csv" gives
			// "C:\a\b.csv". With no dot, the result is just newExtension.
			string[]	items	= file.Split('.');
			string path		= "";
			if (items.Length > 0) {
				items[items.Length - 1] = newExtension;
				for (int i = 0; i < items.Length; ++i) {
					if (i > 0) {
						path += ".";
					}
					path += items[i];
				}
				return path;
			}
			return file;
		}

		/// <summary>
		/// Changes the path for the given file.
		/// </summary>
		/// <param name="file">File with or without the path</param>
		/// <param name="newPath">Path to be added if it already contains a path
		/// then that part is removed and the given path is used instead.</param>
		/// <returns></returns>
		public static string ChangePath(string file, string newPath) {
			// A trailing backslash on newPath is dropped before the swap. For example,
			// "C:\a\b.nlp" with "D:\x\" gives "D:\x\b.nlp". Every occurrence of the old path text
			// is replaced; a file with no path is put under the new one.
			string path		= (newPath.EndsWith("\\") ? newPath.Substring(0, newPath.Length - 1) : newPath);

			return (GetPath(file).Length > 0 ? file.Replace(GetPath(file), path) : path + "\\" + file);
		}

        /// <summary>
        /// Returns "" on success or when the save dialog is cancelled. Otherwise it returns a
        /// message for the user.
        /// </summary>
        public string ExportToExcel()
        {
            // The NoUpdateFileName variant keeps the CSV from becoming the current document.
            string csvFileName = AcquireSaveFileNameNoUpdateFileName("Export to Excel", "", Model.Name + ".csv", FILE_FILTER_EXCEL);
            if (csvFileName.Length == 0)
                return "";

            System.IO.StreamWriter outputFile = null;
            string message = "";
            try
            {
                // Any existing file is overwritten. With ASCII encoding, characters outside ASCII
                // are written as '?'.
                outputFile = new System.IO.StreamWriter(csvFileName, false, System.Text.Encoding.ASCII);
                
                // Writer headers
                foreach (var s in model.Options)
                {
                    // A comma precedes every header, so the first header cell is always empty.
                    outputFile.Write(",");
                    outputFile.Write(ConvertForCsv(s));
                }
                outputFile.WriteLine();

                outputFile.Write(model.BuildCsv());
                outputFile.Flush();
            }
            catch (Exception ex)
            {
                message = "Could not export the data to the file, " + csvFileName + ". " + ex.Message;
                // The finally block still closes the writer after this return.
                return message;
            }
            finally
            {
                if (outputFile != null)
                {
                    outputFile.Close();
                }
            }

            
            
            string excelExecutable = "";
            
            string rootKeyName = "";
            bool executable = false;
            //HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\excel.exe
            rootKeyName = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\excel.exe";
            // The App Paths entry is tried first. Its Path value must end in a backslash for the
            // concatenation to form a file path.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKeyName, false);
            if (key != null)
            {
                string value = (string)key.GetValue("Path");
                excelExecutable = value + "excel.exe";
                executable = true;
            }
            if (! executable)
            {
                // The fallback probes Office InstallRoot keys from 30.0 down to 8.0, so the newest
                // installed version wins.
                for (int i = 30; i >= 8; --i)
                {
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\11.0\Common\InstallRoot
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\10.0\Common\InstallRoot
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\9.0\Common\InstallRoot
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\8.0\Common\InstallRoot
                    rootKeyName = "SOFTWARE\\Microsoft\\Office\\" + i + ".0\\Common\\InstallRoot";
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKeyName, false);
                    if (key == null)
                        continue;
                    string value = (string)key.GetValue("Path");
                    excelExecutable = value + "excel.exe";
                    executable = true;
                    break;
                }
            }
            if (! executable)
            {
                // Same probe under Wow6432Node, where 32-bit Office registers on 64-bit Windows.
                for (int i = 30; i >= 8; --i)
                {
                    // For 64-bit machines
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Office\11.0\Common\InstallRoot
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Office\10.0\Common\InstallRoot
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Office\9.0\Common\InstallRoot
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Office\8.0\Common\InstallRoot
                    rootKeyName = "SOFTWARE\\Wow6432Node\\Microsoft\\Office\\" + i + ".0\\Common\\InstallRoot";
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKeyName, false);
                    if (key == null)
                        continue;
                    string value = (string)key.GetValue("Path");
                    excelExecutable = value + "excel.exe";
                    break;
                }
            }
            // Tested by length rather than the flag, since the last probe does not set the flag.
            if (excelExecutable.Length == 0)
            {
                message = "Excel is not installed on this system.";
                return message;
            }

            try
            {
                // Short 8.3 names contain no spaces, so the CSV path passed as the argument string
                // stays a single argument.
                string excelExecute = ToShortPathName(excelExecutable);
                string fileName = ToShortPathName(csvFileName);
                var startInfo = new System.Diagnostics.ProcessStartInfo(
                        excelExecute,
                        fileName);
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception)
            {
                message = "Microsoft Excel could not be launched.  Please verify that it was configured.";
                return message;
            }
            return "";
        }

        /// <summary>
        /// Doubles embedded quotes and wraps the value in quotes. For example, He said "hi" becomes
        /// "He said ""hi""".
        /// </summary>
        static string ConvertForCsv(string s)
        {
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }
		#endregion

		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		private static extern int GetShortPathName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string path, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] System.Text.StringBuilder shortPath, int shortPathLength);
		/// <summary>
		/// GetShortPathName only yields a short form for a path that exists. The result is whatever
		/// it wrote into the 256-character buffer.
		/// </summary>
		private static string ToShortPathName(string longName) {
			var shortNameBuffer	= new System.Text.StringBuilder(256);
			GetShortPathName(longName, shortNameBuffer, shortNameBuffer.Capacity);

			return shortNameBuffer.ToString();
		}
	}
}
