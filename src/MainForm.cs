/*
 * Main window of a WinForms editor: the user types a program for a model with named options,
 * solves it into a results table, and saves, exports or prints either the program text or the
 * table. Menu items, toolbar buttons and control events forward to Action* and Cmd* methods. Each
 * edit copies the text box into app.Model.Code, pushes the model onto app's undo stack, marks app
 * dirty and calls ProcessApplicationState, which enables controls from app.State (Initial, Editing
 * or Solution). The one-shot ignoreChange flag stops the form's own text assignments from being
 * recorded as edits. Solution printing keeps a row and column cursor in fields between PrintPage
 * calls; CmdPrint must set these before printing starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Solrator
{
    public class MainForm : Form
    {
        #region constants

        private const int SPLITTER_DISTANCE = 150;
        /// <summary>
        /// Height of every printed header and data row; the grid's y position moves down by this
        /// much per row.
        /// </summary>
        private const int PRINT_CELL_HEIGHT = 20;
        /// <summary>
        /// Smallest width any printed grid column gets, however short its title.
        /// </summary>
        private const int PRINT_CELL_MIN_WIDTH = 100;
        private const int PRINT_CELL_PADDING = 5;
        /// <summary>
        /// Distance from a cell's top edge to its text baseline box, for header and data cells
        /// alike.
        /// </summary>
        private const int PRINT_CELL_TEXT_Y_OFFSET = 5;
        /// <summary>
        /// Negative because the solution document prints with OriginAtMargins, so y 0 is the top
        /// margin and the title is drawn inside the margin above it.
        /// </summary>
        private const int PRINT_HEADER_TEXT_TOP = -30;
        /// <summary>
        /// Rule under the title, also just above the margin origin.
        /// </summary>
        private const int PRINT_HEADER_LINE_TOP = -5;
        /// <summary>
        /// Added to the content height so the footer rule sits just below the printable region,
        /// inside the bottom margin.
        /// </summary>
        private const int PRINT_FOOTER_LINE_TOP = 5;
        /// <summary>
        /// Footer text offset below the content height; PrintHeader(Graphics, Font, List) also adds
        /// it to each measured column title as extra width.
        /// </summary>
        private const int PRINT_FOOTER_TEXT_TOP = 10;

        #endregion
        #region private variables

        private Solrator.Windows.MessageStatusBar messageStatusBar;
        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.Panel panelApplication;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuItemNew;
        private System.Windows.Forms.ToolStripMenuItem menuItemOpen;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem menuItemSave;
        private System.Windows.Forms.ToolStripMenuItem menuItemSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem menuItemExportToExcel;
        private System.Windows.Forms.ToolStripSeparator menuItemRecentFilesDivider;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuItemAbout;
        private System.Windows.Forms.ToolStripMenuItem menuItemExit;
        private System.Windows.Forms.ToolStripMenuItem menuItemUndo;
        private System.Windows.Forms.ToolStripMenuItem menuItemRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem menuItemCut;
        private System.Windows.Forms.ToolStripMenuItem menuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem menuItemPaste;
        private System.Windows.Forms.ToolStripMenuItem menuItemDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem menuItemSelectAll;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem menuItemProperties;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem menuItemRefresh;
        private System.Windows.Forms.ImageList imageListTreeView;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem menuItemShowTree;
        private System.Windows.Forms.ToolStripMenuItem menuItemClose;
        private System.Windows.Forms.ToolTip toolTipMain;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPageDesign;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.TabPage tabPageSolution;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ImageList imageListTabs;
        private System.Windows.Forms.TabPage tabPage;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem menuItemPrint;
        private System.Windows.Forms.Button buttonProperties;
        private System.Drawing.Printing.PrintDocument printDocumentCode;
        private System.Drawing.Printing.PrintDocument printDocumentSolution;
        private System.Windows.Forms.ToolStripMenuItem menuItemDisplayPrintArea;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.Button buttonGotoLast;
        private System.Windows.Forms.Button buttonGotoFirst;
        private System.Windows.Forms.Button buttonGotoNext;
        private System.Windows.Forms.Button buttonGotoPrevious;
        private System.Windows.Forms.ComboBox comboBoxOption;
        private System.Windows.Forms.ToolStripMenuItem menuItemDownload;
        private System.Windows.Forms.Button buttonFor;
        private System.Windows.Forms.Button buttonSum;
        private System.Windows.Forms.Button buttonColumn;
        private System.Windows.Forms.Button buttonPrevious;
        private System.Windows.Forms.Button buttonComment;
        private System.Windows.Forms.Button buttonAddColumn;
        private System.Windows.Forms.ToolStripMenuItem xXXXToolStripMenuItem;
        private Solrator.Windows.SyntaxSensitiveTextBox textBoxCode;
        private System.Windows.Forms.Button buttonThrough;
        private System.Windows.Forms.TextBox textBoxErrorMessage;
        private System.Windows.Forms.ListView listViewSolution;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Shared application object holding the model, the state, the undo and redo stacks, the
        /// dirty flag and the current file name and path.
        /// </summary>
        private Application app;
        /// <summary>
        /// Page number shown in the solution footer; set to 1 by CmdPrint and raised by
        /// PrintSolution only when another page follows.
        /// </summary>
        private int page;
        /// <summary>
        /// Usable page size inside the margins, computed by CmdPrint for the solution document;
        /// PrintHeader and PrintCells stop columns and rows at these limits.
        /// </summary>
        private int printWidth, printHeight;
        /// <summary>
        /// Next list view row and column to print; they carry over from one PrintPage call to the
        /// next so each page continues where the previous one stopped.
        /// </summary>
        private int printSolutionRow, printSolutionColumn;
        /// <summary>
        /// Character offset in textBoxCode where the next page of program text starts.
        /// </summary>
        private int checkPrint;
        /// <summary>
        /// Set before this form writes to textBoxCode itself; ActionCodeChanged clears it and
        /// ignores the change if the text equals the model's code.
        /// </summary>
        private bool ignoreChange;

        #endregion
        #region public methods

        /// <summary>
        /// InitializeComponent runs first so every control exists, and its Text is then replaced by
        /// the product name. DataChanged is hooked only after app is built and its settings are
        /// loaded, so the designer's own text assignments never reach ActionCodeChanged while app
        /// is still null. The last call sets the controls' enabled states for app's starting state.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            this.Text = System.Windows.Forms.Application.ProductName;
            app = new Solrator.Application(this.Text, System.Windows.Forms.Application.ProductVersion,
                System.Windows.Forms.Application.ExecutablePath);
            app.LoadXml();
            this.textBoxCode.DataChanged += new EventHandler(textBoxCode_DataChanged);
            this.ProcessApplicationState();
        }

        #endregion
        #region protected methods
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #endregion
        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the menu strip, a tab control with a Program page (code box below a toolbar
        /// panel) and a Solution page (a red error box and a grid list view, both docked to fill,
        /// with visibility choosing which shows), and the status bar. Most toolbar buttons and the
        /// option combo box start with Visible false.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemNew = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemExportToExcel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRecentFilesDivider = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemCut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemShowTree = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemDisplayPrintArea = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.panelApplication = new System.Windows.Forms.Panel();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageDesign = new System.Windows.Forms.TabPage();
            this.panelTop = new System.Windows.Forms.Panel();
            this.buttonThrough = new System.Windows.Forms.Button();
            this.buttonAddColumn = new System.Windows.Forms.Button();
            this.buttonFor = new System.Windows.Forms.Button();
            this.buttonGotoLast = new System.Windows.Forms.Button();
            this.buttonGotoFirst = new System.Windows.Forms.Button();
            this.buttonGotoNext = new System.Windows.Forms.Button();
            this.buttonGotoPrevious = new System.Windows.Forms.Button();
            this.comboBoxOption = new System.Windows.Forms.ComboBox();
            this.buttonProperties = new System.Windows.Forms.Button();
            this.buttonSum = new System.Windows.Forms.Button();
            this.buttonColumn = new System.Windows.Forms.Button();
            this.buttonPrevious = new System.Windows.Forms.Button();
            this.buttonComment = new System.Windows.Forms.Button();
            this.tabPageSolution = new System.Windows.Forms.TabPage();
            this.textBoxErrorMessage = new System.Windows.Forms.TextBox();
            this.listViewSolution = new System.Windows.Forms.ListView();
            this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
            this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
            this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage = new System.Windows.Forms.TabPage();
            this.printDocumentCode = new System.Drawing.Printing.PrintDocument();
            this.printDocumentSolution = new System.Drawing.Printing.PrintDocument();
            this.xXXXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textBoxCode = new Solrator.Windows.SyntaxSensitiveTextBox();
            this.messageStatusBar = new Solrator.Windows.MessageStatusBar();
            this.menuStripMain.SuspendLayout();
            this.panelApplication.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPageDesign.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.tabPageSolution.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMain
            // 
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStripMain.Location = new System.Drawing.Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Size = new System.Drawing.Size(1004, 24);
            this.menuStripMain.TabIndex = 1;
            this.menuStripMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemNew,
            this.menuItemOpen,
            this.menuItemDownload,
            this.menuItemClose,
            this.toolStripMenuItem1,
            this.menuItemSave,
            this.menuItemSaveAs,
            this.toolStripMenuItem2,
            this.menuItemExportToExcel,
            this.toolStripMenuItem7,
            this.menuItemPrint,
            this.menuItemRecentFilesDivider,
            this.menuItemExit});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // menuItemNew
            // 
            this.menuItemNew.Image = global::Solrator.Properties.Resources.filenew;
            this.menuItemNew.Name = "menuItemNew";
            this.menuItemNew.Size = new System.Drawing.Size(195, 22);
            this.menuItemNew.Text = "New";
            this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Image = global::Solrator.Properties.Resources.fileopen;
            this.menuItemOpen.Name = "menuItemOpen";
            this.menuItemOpen.Size = new System.Drawing.Size(195, 22);
            this.menuItemOpen.Text = "Open...";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemDownload
            // 
            this.menuItemDownload.Name = "menuItemDownload";
            this.menuItemDownload.Size = new System.Drawing.Size(195, 22);
            this.menuItemDownload.Text = "Download...";
            this.menuItemDownload.Click += new System.EventHandler(this.menuItemDownload_Click);
            // 
            // menuItemClose
            // 
            this.menuItemClose.Name = "menuItemClose";
            this.menuItemClose.Size = new System.Drawing.Size(195, 22);
            this.menuItemClose.Text = "Close";
            this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Image = global::Solrator.Properties.Resources.filesave;
            this.menuItemSave.Name = "menuItemSave";
            this.menuItemSave.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            this.menuItemSave.Size = new System.Drawing.Size(195, 22);
            this.menuItemSave.Text = "Save";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItemSaveAs
            // 
            this.menuItemSaveAs.Image = global::Solrator.Properties.Resources.filesaveas;
            this.menuItemSaveAs.Name = "menuItemSaveAs";
            this.menuItemSaveAs.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift
                | System.Windows.Forms.Keys.S;
            this.menuItemSaveAs.Size = new System.Drawing.Size(195, 22);
            this.menuItemSaveAs.Text = "Save As...";
            this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemExportToExcel
            // 
            this.menuItemExportToExcel.Image = global::Solrator.Properties.Resources.excel;
            this.menuItemExportToExcel.Name = "menuItemExportToExcel";
            this.menuItemExportToExcel.Size = new System.Drawing.Size(195, 22);
            this.menuItemExportToExcel.Text = "Export to Excel...";
            this.menuItemExportToExcel.Click += new System.EventHandler(this.menuItemExportToExcel_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(192, 6);
            // 
            // menuItemPrint
            // 
            this.menuItemPrint.Name = "menuItemPrint";
            this.menuItemPrint.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P;
            this.menuItemPrint.Size = new System.Drawing.Size(195, 22);
            this.menuItemPrint.Text = "&Print...";
            this.menuItemPrint.Click += new System.EventHandler(this.menuItemPrint_Click);
            // 
            // menuItemRecentFilesDivider
            // 
            this.menuItemRecentFilesDivider.Name = "menuItemRecentFilesDivider";
            this.menuItemRecentFilesDivider.Size = new System.Drawing.Size(192, 6);
            this.menuItemRecentFilesDivider.Visible = false;
            // 
            // menuItemExit
            // 
            this.menuItemExit.Name = "menuItemExit";
            this.menuItemExit.Size = new System.Drawing.Size(195, 22);
            this.menuItemExit.Text = "E&xit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemUndo,
            this.menuItemRedo,
            this.toolStripMenuItem5,
            this.menuItemCut,
            this.menuItemCopy,
            this.menuItemPaste,
            this.menuItemDelete,
            this.toolStripMenuItem6,
            this.menuItemSelectAll,
            this.toolStripMenuItem9,
            this.menuItemProperties});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y;
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "&Edit";
            // 
            // menuItemUndo
            // 
            this.menuItemUndo.Image = global::Solrator.Properties.Resources.edit_undo;
            this.menuItemUndo.Name = "menuItemUndo";
            this.menuItemUndo.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z;
            this.menuItemUndo.Size = new System.Drawing.Size(164, 22);
            this.menuItemUndo.Text = "Undo";
            this.menuItemUndo.Click += new System.EventHandler(this.menuItemUndo_Click);
            // 
            // menuItemRedo
            // 
            this.menuItemRedo.Image = global::Solrator.Properties.Resources.edit_redo;
            this.menuItemRedo.Name = "menuItemRedo";
            this.menuItemRedo.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y;
            this.menuItemRedo.Size = new System.Drawing.Size(164, 22);
            this.menuItemRedo.Text = "Redo";
            this.menuItemRedo.Click += new System.EventHandler(this.menuItemRedo_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(161, 6);
            // 
            // menuItemCut
            // 
            this.menuItemCut.Image = global::Solrator.Properties.Resources.edit_cut;
            this.menuItemCut.Name = "menuItemCut";
            this.menuItemCut.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X;
            this.menuItemCut.Size = new System.Drawing.Size(164, 22);
            this.menuItemCut.Text = "Cut";
            this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Image = global::Solrator.Properties.Resources.edit_copy;
            this.menuItemCopy.Name = "menuItemCopy";
            this.menuItemCopy.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            this.menuItemCopy.Size = new System.Drawing.Size(164, 22);
            this.menuItemCopy.Text = "Copy";
            this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
            // 
            // menuItemPaste
            // 
            this.menuItemPaste.Image = global::Solrator.Properties.Resources.edit_paste;
            this.menuItemPaste.Name = "menuItemPaste";
            this.menuItemPaste.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V;
            this.menuItemPaste.Size = new System.Drawing.Size(164, 22);
            this.menuItemPaste.Text = "Paste";
            this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Image = global::Solrator.Properties.Resources.edit_delete;
            this.menuItemDelete.Name = "menuItemDelete";
            this.menuItemDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.menuItemDelete.Size = new System.Drawing.Size(164, 22);
            this.menuItemDelete.Text = "Delete";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(161, 6);
            // 
            // menuItemSelectAll
            // 
            this.menuItemSelectAll.Name = "menuItemSelectAll";
            this.menuItemSelectAll.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A;
            this.menuItemSelectAll.Size = new System.Drawing.Size(164, 22);
            this.menuItemSelectAll.Text = "Select All";
            this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(161, 6);
            // 
            // menuItemProperties
            // 
            this.menuItemProperties.Image = global::Solrator.Properties.Resources.columns32;
            this.menuItemProperties.Name = "menuItemProperties";
            this.menuItemProperties.Size = new System.Drawing.Size(164, 22);
            this.menuItemProperties.Text = "Properties...";
            this.menuItemProperties.Click += new System.EventHandler(this.menuItemProperties_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemRefresh});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            this.viewToolStripMenuItem.Visible = false;
            // 
            // menuItemRefresh
            // 
            this.menuItemRefresh.Image = global::Solrator.Properties.Resources.gtk_refresh;
            this.menuItemRefresh.Name = "menuItemRefresh";
            this.menuItemRefresh.Size = new System.Drawing.Size(113, 22);
            this.menuItemRefresh.Text = "Refresh";
            this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemAbout});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Image = global::Solrator.Properties.Resources.help_browser;
            this.menuItemAbout.Name = "menuItemAbout";
            this.menuItemAbout.Size = new System.Drawing.Size(116, 22);
            this.menuItemAbout.Text = "&About...";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // menuItemShowTree
            // 
            this.menuItemShowTree.Name = "menuItemShowTree";
            this.menuItemShowTree.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(6, 6);
            // 
            // menuItemDisplayPrintArea
            // 
            this.menuItemDisplayPrintArea.Name = "menuItemDisplayPrintArea";
            this.menuItemDisplayPrintArea.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(6, 6);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(164, 6);
            // 
            // panelApplication
            // 
            this.panelApplication.Controls.Add(this.tabControlMain);
            this.panelApplication.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelApplication.Location = new System.Drawing.Point(0, 24);
            this.panelApplication.Name = "panelApplication";
            this.panelApplication.Size = new System.Drawing.Size(1004, 549);
            this.panelApplication.TabIndex = 2;
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageDesign);
            this.tabControlMain.Controls.Add(this.tabPageSolution);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlMain.ImageList = this.imageListTabs;
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(1004, 549);
            this.tabControlMain.TabIndex = 1;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            // 
            // tabPageDesign
            // 
            this.tabPageDesign.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDesign.Controls.Add(this.textBoxCode);
            this.tabPageDesign.Controls.Add(this.panelTop);
            this.tabPageDesign.ImageIndex = 0;
            this.tabPageDesign.Location = new System.Drawing.Point(4, 39);
            this.tabPageDesign.Name = "tabPageDesign";
            this.tabPageDesign.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDesign.Size = new System.Drawing.Size(996, 506);
            this.tabPageDesign.TabIndex = 0;
            this.tabPageDesign.Text = "Program";
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.SystemColors.Control;
            this.panelTop.Controls.Add(this.buttonThrough);
            this.panelTop.Controls.Add(this.buttonAddColumn);
            this.panelTop.Controls.Add(this.buttonFor);
            this.panelTop.Controls.Add(this.buttonGotoLast);
            this.panelTop.Controls.Add(this.buttonGotoFirst);
            this.panelTop.Controls.Add(this.buttonGotoNext);
            this.panelTop.Controls.Add(this.buttonGotoPrevious);
            this.panelTop.Controls.Add(this.comboBoxOption);
            this.panelTop.Controls.Add(this.buttonProperties);
            this.panelTop.Controls.Add(this.buttonSum);
            this.panelTop.Controls.Add(this.buttonColumn);
            this.panelTop.Controls.Add(this.buttonPrevious);
            this.panelTop.Controls.Add(this.buttonComment);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(3, 3);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(990, 41);
            this.panelTop.TabIndex = 3;
            // 
            // buttonThrough
            // 
            this.buttonThrough.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonThrough.Location = new System.Drawing.Point(328, 2);
            this.buttonThrough.Name = "buttonThrough";
            this.buttonThrough.Size = new System.Drawing.Size(91, 36);
            this.buttonThrough.TabIndex = 14;
            this.buttonThrough.Text = "THROUGH";
            this.toolTipMain.SetToolTip(this.buttonThrough, "SUM<column> THROUGH <column>");
            this.buttonThrough.UseVisualStyleBackColor = true;
            this.buttonThrough.Visible = false;
            this.buttonThrough.Click += new System.EventHandler(this.buttonThrough_Click);
            // 
            // buttonAddColumn
            // 
            this.buttonAddColumn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonAddColumn.Image = global::Solrator.Properties.Resources.AddTableHS;
            this.buttonAddColumn.Location = new System.Drawing.Point(865, 2);
            this.buttonAddColumn.Name = "buttonAddColumn";
            this.buttonAddColumn.Size = new System.Drawing.Size(36, 36);
            this.buttonAddColumn.TabIndex = 13;
            this.toolTipMain.SetToolTip(this.buttonAddColumn, "Add Column");
            this.buttonAddColumn.UseVisualStyleBackColor = true;
            this.buttonAddColumn.Visible = false;
            this.buttonAddColumn.Click += new System.EventHandler(this.buttonAddColumn_Click);
            // 
            // buttonFor
            // 
            this.buttonFor.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonFor.Location = new System.Drawing.Point(158, 2);
            this.buttonFor.Name = "buttonFor";
            this.buttonFor.Size = new System.Drawing.Size(43, 36);
            this.buttonFor.TabIndex = 12;
            this.buttonFor.Text = "FOR";
            this.toolTipMain.SetToolTip(this.buttonFor, "<expression> FOR <count>");
            this.buttonFor.UseVisualStyleBackColor = true;
            this.buttonFor.Visible = false;
            this.buttonFor.Click += new System.EventHandler(this.buttonFor_Click);
            // 
            // buttonGotoLast
            // 
            this.buttonGotoLast.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonGotoLast.Image = global::Solrator.Properties.Resources.go_last;
            this.buttonGotoLast.Location = new System.Drawing.Point(949, 3);
            this.buttonGotoLast.Name = "buttonGotoLast";
            this.buttonGotoLast.Size = new System.Drawing.Size(36, 36);
            this.buttonGotoLast.TabIndex = 11;
            this.toolTipMain.SetToolTip(this.buttonGotoLast, "Go to last column");
            this.buttonGotoLast.UseVisualStyleBackColor = true;
            this.buttonGotoLast.Visible = false;
            this.buttonGotoLast.Click += new System.EventHandler(this.buttonGotoLast_Click);
            // 
            // buttonGotoFirst
            // 
            this.buttonGotoFirst.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonGotoFirst.Image = global::Solrator.Properties.Resources.go_first;
            this.buttonGotoFirst.Location = new System.Drawing.Point(553, 3);
            this.buttonGotoFirst.Name = "buttonGotoFirst";
            this.buttonGotoFirst.Size = new System.Drawing.Size(36, 36);
            this.buttonGotoFirst.TabIndex = 10;
            this.toolTipMain.SetToolTip(this.buttonGotoFirst, "Go to first column");
            this.buttonGotoFirst.UseVisualStyleBackColor = true;
            this.buttonGotoFirst.Visible = false;
            this.buttonGotoFirst.Click += new System.EventHandler(this.buttonGotoFirst_Click);
            // 
            // buttonGotoNext
            // 
            this.buttonGotoNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonGotoNext.Image = global::Solrator.Properties.Resources.go_next;
            this.buttonGotoNext.Location = new System.Drawing.Point(907, 3);
            this.buttonGotoNext.Name = "buttonGotoNext";
            this.buttonGotoNext.Size = new System.Drawing.Size(36, 36);
            this.buttonGotoNext.TabIndex = 9;
            this.toolTipMain.SetToolTip(this.buttonGotoNext, "Go to next column");
            this.buttonGotoNext.UseVisualStyleBackColor = true;
            this.buttonGotoNext.Visible = false;
            this.buttonGotoNext.Click += new System.EventHandler(this.buttonGotoNext_Click);
            // 
            // buttonGotoPrevious
            // 
            this.buttonGotoPrevious.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonGotoPrevious.Image = global::Solrator.Properties.Resources.go_previous;
            this.buttonGotoPrevious.Location = new System.Drawing.Point(595, 2);
            this.buttonGotoPrevious.Name = "buttonGotoPrevious";
            this.buttonGotoPrevious.Size = new System.Drawing.Size(36, 36);
            this.buttonGotoPrevious.TabIndex = 8;
            this.toolTipMain.SetToolTip(this.buttonGotoPrevious, "Go to previous column");
            this.buttonGotoPrevious.UseVisualStyleBackColor = true;
            this.buttonGotoPrevious.Visible = false;
            this.buttonGotoPrevious.Click += new System.EventHandler(this.buttonGotoPrevious_Click);
            // 
            // comboBoxOption
            // 
            this.comboBoxOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxOption.FormattingEnabled = true;
            this.comboBoxOption.Location = new System.Drawing.Point(637, 7);
            this.comboBoxOption.Name = "comboBoxOption";
            this.comboBoxOption.Size = new System.Drawing.Size(222, 28);
            this.comboBoxOption.TabIndex = 7;
            this.comboBoxOption.Visible = false;
            this.comboBoxOption.SelectedIndexChanged += new System.EventHandler(this.comboBoxOption_SelectedIndexChanged);
            // 
            // buttonProperties
            // 
            this.buttonProperties.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonProperties.Image = global::Solrator.Properties.Resources.columns32;
            this.buttonProperties.Location = new System.Drawing.Point(5, 3);
            this.buttonProperties.Name = "buttonProperties";
            this.buttonProperties.Size = new System.Drawing.Size(36, 36);
            this.buttonProperties.TabIndex = 6;
            this.toolTipMain.SetToolTip(this.buttonProperties, "Model Properties");
            this.buttonProperties.UseVisualStyleBackColor = true;
            this.buttonProperties.Click += new System.EventHandler(this.buttonProperties_Click);
            // 
            // buttonSum
            // 
            this.buttonSum.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonSum.Location = new System.Drawing.Point(279, 3);
            this.buttonSum.Name = "buttonSum";
            this.buttonSum.Size = new System.Drawing.Size(43, 36);
            this.buttonSum.TabIndex = 3;
            this.buttonSum.Text = "SUM";
            this.toolTipMain.SetToolTip(this.buttonSum, "SUM<column> THROUGH <column>");
            this.buttonSum.UseVisualStyleBackColor = true;
            this.buttonSum.Visible = false;
            this.buttonSum.Click += new System.EventHandler(this.buttonSum_Click);
            // 
            // buttonColumn
            // 
            this.buttonColumn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonColumn.Location = new System.Drawing.Point(207, 3);
            this.buttonColumn.Name = "buttonColumn";
            this.buttonColumn.Size = new System.Drawing.Size(66, 36);
            this.buttonColumn.TabIndex = 2;
            this.buttonColumn.Text = "COLUMN";
            this.toolTipMain.SetToolTip(this.buttonColumn, "COLUMN <name> = <expression>");
            this.buttonColumn.UseVisualStyleBackColor = true;
            this.buttonColumn.Visible = false;
            this.buttonColumn.Click += new System.EventHandler(this.buttonColumn_Click);
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonPrevious.Location = new System.Drawing.Point(79, 2);
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size(73, 36);
            this.buttonPrevious.TabIndex = 1;
            this.buttonPrevious.Text = "PREVIOUS";
            this.toolTipMain.SetToolTip(this.buttonPrevious, "PREVIOUS <count> <expression>");
            this.buttonPrevious.UseVisualStyleBackColor = true;
            this.buttonPrevious.Visible = false;
            this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
            // 
            // buttonComment
            // 
            this.buttonComment.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonComment.Location = new System.Drawing.Point(3, 3);
            this.buttonComment.Name = "buttonComment";
            this.buttonComment.Size = new System.Drawing.Size(70, 36);
            this.buttonComment.TabIndex = 0;
            this.buttonComment.Text = "COMMENT";
            this.toolTipMain.SetToolTip(this.buttonComment, "COMMENT <text>");
            this.buttonComment.UseVisualStyleBackColor = true;
            this.buttonComment.Visible = false;
            this.buttonComment.Click += new System.EventHandler(this.buttonComment_Click);
            // 
            // tabPageSolution
            // 
            this.tabPageSolution.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageSolution.Controls.Add(this.textBoxErrorMessage);
            this.tabPageSolution.Controls.Add(this.listViewSolution);
            this.tabPageSolution.ImageIndex = 1;
            this.tabPageSolution.Location = new System.Drawing.Point(4, 39);
            this.tabPageSolution.Name = "tabPageSolution";
            this.tabPageSolution.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSolution.Size = new System.Drawing.Size(996, 506);
            this.tabPageSolution.TabIndex = 1;
            this.tabPageSolution.Text = "Solution";
            // 
            // textBoxErrorMessage
            // 
            this.textBoxErrorMessage.BackColor = System.Drawing.Color.White;
            this.textBoxErrorMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxErrorMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.textBoxErrorMessage.Location = new System.Drawing.Point(3, 3);
            this.textBoxErrorMessage.Multiline = true;
            this.textBoxErrorMessage.Name = "textBoxErrorMessage";
            this.textBoxErrorMessage.ReadOnly = true;
            this.textBoxErrorMessage.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBoxErrorMessage.Size = new System.Drawing.Size(990, 500);
            this.textBoxErrorMessage.TabIndex = 2;
            // 
            // listViewSolution
            // 
            this.listViewSolution.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewSolution.FullRowSelect = true;
            this.listViewSolution.GridLines = true;
            this.listViewSolution.Location = new System.Drawing.Point(3, 3);
            this.listViewSolution.Name = "listViewSolution";
            this.listViewSolution.Size = new System.Drawing.Size(990, 500);
            this.listViewSolution.TabIndex = 1;
            this.listViewSolution.UseCompatibleStateImageBehavior = false;
            this.listViewSolution.View = System.Windows.Forms.View.Details;
            // 
            // imageListTabs
            // 
            this.imageListTabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTabs.ImageStream")));
            this.imageListTabs.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTabs.Images.SetKeyName(0, "edit32.png");
            this.imageListTabs.Images.SetKeyName(1, "run32.png");
            // 
            // imageListTreeView
            // 
            this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
            this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTreeView.Images.SetKeyName(0, "folder.png");
            this.imageListTreeView.Images.SetKeyName(1, "constant16.png");
            this.imageListTreeView.Images.SetKeyName(2, "series16.png");
            this.imageListTreeView.Images.SetKeyName(3, "variable16.png");
            this.imageListTreeView.Images.SetKeyName(4, "self16.png");
            // 
            // tabPage2
            // 
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(996, 523);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Solution";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage
            // 
            this.tabPage.Location = new System.Drawing.Point(4, 22);
            this.tabPage.Name = "tabPage";
            this.tabPage.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage.Size = new System.Drawing.Size(996, 523);
            this.tabPage.TabIndex = 1;
            this.tabPage.Text = "Solution";
            this.tabPage.UseVisualStyleBackColor = true;
            // 
            // printDocumentCode
            // 
            this.printDocumentCode.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocumentCode_BeginPrint);
            this.printDocumentCode.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocumentCode_PrintPage);
            // 
            // printDocumentSolution
            // 
            this.printDocumentSolution.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocumentSolution_PrintPage);
            // 
            // xXXXToolStripMenuItem
            // 
            this.xXXXToolStripMenuItem.Name = "xXXXToolStripMenuItem";
            this.xXXXToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
            this.xXXXToolStripMenuItem.Text = "XXXX";
            // 
            // textBoxCode
            // 
            this.textBoxCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCode.Font = new System.Drawing.Font("Courier New", 10F);
            this.textBoxCode.ForeColor = System.Drawing.Color.Black;
            this.textBoxCode.Location = new System.Drawing.Point(3, 44);
            this.textBoxCode.Name = "textBoxCode";
            this.textBoxCode.PausePaint = false;
            this.textBoxCode.ProjectName = "";
            this.textBoxCode.Size = new System.Drawing.Size(990, 459);
            this.textBoxCode.TabIndex = 4;
            this.textBoxCode.Text = "";
            this.textBoxCode.TextWasChanged = true;
            // 
            // messageStatusBar
            // 
            this.messageStatusBar.DisplayTime = 3000;
            this.messageStatusBar.Location = new System.Drawing.Point(0, 573);
            this.messageStatusBar.Message = "";
            this.messageStatusBar.Name = "messageStatusBar";
            this.messageStatusBar.Size = new System.Drawing.Size(1004, 22);
            this.messageStatusBar.TabIndex = 0;
            this.messageStatusBar.Text = "messageStatusBar1";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1004, 595);
            this.Controls.Add(this.panelApplication);
            this.Controls.Add(this.messageStatusBar);
            this.Controls.Add(this.menuStripMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripMain;
            this.Name = "MainForm";
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.panelApplication.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageDesign.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.tabPageSolution.ResumeLayout(false);
            this.tabPageSolution.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #region private methods
        #region event handlers

        /// <summary>
        /// The handlers below only forward to Action and Cmd methods, so a menu item and a toolbar
        /// button that do the same thing share one path; menuItemProperties and buttonProperties
        /// both reach CmdProperties(true).
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.ActionFormLoad();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.ActionExiting();
        }

        private void menuItemNew_Click(object sender, EventArgs e)
        {
            this.CmdNew();
        }

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            this.CmdOpen();
        }

        private void menuItemDownload_Click(object sender, EventArgs e)
        {
            this.CmdDownload();
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            this.CmdSave();
        }
        
        private void menuItemSaveAs_Click(object sender, EventArgs e)
        {
            this.CmdSaveAs();
        }

        private void menuItemExportToExcel_Click(object sender, EventArgs e)
        {
            this.CmdExportToExcel();
        }

        private void menuItemPrint_Click(object sender, EventArgs e)
        {
            this.CmdPrint();
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {
            this.CmdExit();
        }
        
        private void menuItemUndo_Click(object sender, EventArgs e)
        {
            this.CmdUndo();
        }
        
        private void menuItemRedo_Click(object sender, EventArgs e)
        {
            this.CmdRedo();
        }
        
        private void menuItemCut_Click(object sender, EventArgs e)
        {
            this.CmdCut();
        }
        
        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            this.CmdCopy();
        }
        
        private void menuItemPaste_Click(object sender, EventArgs e)
        {
            this.CmdPaste();
        }
        
        private void menuItemDelete_Click(object sender, EventArgs e)
        {
            this.CmdDelete();
        }
        
        private void menuItemSelectAll_Click(object sender, EventArgs e)
        {
            this.CmdSelectAll();
        }
        
        private void menuItemProperties_Click(object sender, EventArgs e)
        {
            this.CmdProperties();
        }
        
        private void menuItemRefresh_Click(object sender, EventArgs e)
        {
            this.CmdRefresh();
        }
        
        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            this.CmdAbout();
        }

        private void menuItemClose_Click(object sender, EventArgs e)
        {
            this.CmdClose();
        }

        private void buttonProperties_Click(object sender, EventArgs e)
        {
            this.CmdProperties();
        }

        private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ActionTabChanged();
        }

        /// <summary>
        /// Called by the print pipeline once per page until HasMorePages is left false.
        /// </summary>
        private void printDocumentSolution_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            this.PrintSolution(e);
        }

        private void buttonComment_Click(object sender, EventArgs e)
        {
            this.CmdPasteComment();
        }

        private void buttonPrevious_Click(object sender, EventArgs e)
        {
            this.CmdPastePrevious();
        }

        private void buttonFor_Click(object sender, EventArgs e)
        {
            this.CmdPasteFor();
        }

        private void buttonColumn_Click(object sender, EventArgs e)
        {
            this.CmdPasteColumn();
        }

        private void buttonSum_Click(object sender, EventArgs e)
        {
            this.CmdPasteSum();
        }

        private void buttonThrough_Click(object sender, EventArgs e)
        {
            this.CmdPasteThrough();
        }

        private void buttonGotoFirst_Click(object sender, EventArgs e)
        {
            this.CmdGotoFirst();
        }

        private void buttonGotoPrevious_Click(object sender, EventArgs e)
        {
            this.CmdGotoPrevious();
        }

        private void comboBoxOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ActionOptionChanged();
        }

        private void buttonAddColumn_Click(object sender, EventArgs e)
        {
            this.CmdPasteColumnName();
        }

        private void buttonGotoNext_Click(object sender, EventArgs e)
        {
            this.CmdGotoNext();
        }

        private void buttonGotoLast_Click(object sender, EventArgs e)
        {
            this.CmdGotoLast();
        }

        /// <summary>
        /// Raised by the syntax text box when its data changes; ActionCodeChanged decides whether
        /// that becomes an undo entry.
        /// </summary>
        private void textBoxCode_DataChanged(object sender, EventArgs e)
        {
            this.ActionCodeChanged();
        }
        
        #endregion
        #region actions
        
        /// <summary>
        /// The flag is one-shot: it is cleared on the first change after being set. If the text
        /// then matches app.Model.Code, the change came from loading the model into the box (open,
        /// undo, redo, close), so no undo entry is pushed and Dirty stays unchanged. For example,
        /// CmdUndo sets the flag and writes the popped model's code; that text equals Model.Code,
        /// so the undo stack is not refilled. A differing text falls through and is recorded as a
        /// normal edit.
        /// </summary>
        private void ActionCodeChanged()
        {
            if (ignoreChange)
            {
                ignoreChange = false;
                if (this.textBoxCode.Text == app.Model.Code) return;
            }
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.ProcessApplicationState();
        }

        private void ActionOptionChanged()
        {
            // Storing the index in the model and refreshing the state re-evaluates the first,
            // previous, next and last buttons for the new position.
            app.Model.CurrentOption = this.comboBoxOption.SelectedIndex;
            this.ProcessApplicationState();
        }

        /// <summary>
        /// Runs on every close route. The question offers only Yes or No, so closing cannot be
        /// cancelled here, and app settings are saved whether or not the model is. CmdExit clears
        /// Dirty before closing, so its path reaches this method without a second prompt.
        /// </summary>
        private void ActionExiting()
        {
            if (app.Dirty) this.CheckForSaveOnExit();
            app.SaveXml();
        }

        private void ActionFormLoad()
        {
            // ShowDialog blocks the Load handler, so the main window appears only after the splash
            // dialog is closed.
            Solrator.Windows.SplashDialog dlg = new Solrator.Windows.SplashDialog();
            dlg.ShowDialog();
        }

        private void ActionTabChanged()
        {
            // Tab 0 is the Program page, where editing resumes and the option selection goes back
            // to the first option; setting SelectedIndex also raises ActionOptionChanged if the
            // index actually changes.
            if (this.tabControlMain.SelectedIndex == 0)
            {
                app.State = ApplicationState.Editing;
                if (app.Model.Options.Count > 0)
                {
                    app.Model.CurrentOption = 0;
                    this.comboBoxOption.SelectedIndex = 0;
                }
            }
            else if (this.tabControlMain.SelectedIndex == 1)
            {
                // Going to the Solution tab copies the current text into the model without an undo
                // entry or dirty mark, then solves it and fills the grid or the error box.
                this.textBoxCode.RefreshColors();
                app.State = ApplicationState.Solution;
                app.Model.Code = this.textBoxCode.Text;
                this.PopulateSolutionTab();
            }
            // In Solution state almost every editing control is disabled, so the user must return
            // to tab 0 to edit again.
            this.ProcessApplicationState();
        }

        #endregion
        #region command methods

        private void CmdAbout()
        {
            // descriptions[0] needs the assembly to carry an AssemblyDescriptionAttribute; without
            // one the array is empty and the index throws.
            object[] descriptions = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(
                typeof(System.Reflection.AssemblyDescriptionAttribute), false);
            new ConsoleIO().ShowAbout(this, System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductVersion,
                ((System.Reflection.AssemblyDescriptionAttribute)descriptions[0]).Description);
        }

        private void CmdClose()
        {
            // A false result from CheckForSave (Cancel, or Yes with an unsaved model) leaves
            // everything as it was.
            if (app.Dirty)
            {
                if (!this.CheckForSave()) return;
            }
            app.Dirty = false;
            app.Model.Clear();
            app.State = ApplicationState.Initial;
            app.ClearRedoStack();
            app.ClearUndoStack();
            // The flag is set before the text box is loaded with the cleared model's code, so that
            // load is not recorded as an edit; the Initial state then disables the code box.
            ignoreChange = true;
            this.textBoxCode.Text = app.Model.Code;
            this.textBoxErrorMessage.Text = "";
            this.comboBoxOption.Items.Clear();
            this.CmdRefresh();
        }
        
        private void CmdCopy()
        {
            this.textBoxCode.Copy();
        }
        
        private void CmdCut()
        {
            // Cut, paste and delete set the flag and record the undo entry and dirty mark
            // themselves, right after the text box changes.
            ignoreChange = true;
            this.textBoxCode.Cut();
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.ProcessApplicationState();
        }
        
        private void CmdDelete()
        {
            // With nothing selected, the selection is widened to the one character after the
            // caret, which acts like the Delete key: with the caret at 4 in "ABCDEF", 'E' is
            // removed, leaving "ABCDF".
            if (this.textBoxCode.SelectedText.Length == 0)
            {
                this.textBoxCode.SelectionLength = 1;
            }
            ignoreChange = true;
            this.textBoxCode.SelectedText = "";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.ProcessApplicationState();
        }

        private void CmdDownload()
        {
            if (app.Dirty)
            {
                if (!this.CheckForSave()) return;
            }
            // The path is saved because the model is opened through Open, which sets
            // CurrentFileName to the entered URL.
            string path = app.CurrentPath;
            Solrator.Windows.AcquireStringDialog dlg = new Solrator.Windows.AcquireStringDialog("Enter URL:",
                "Download Model", "http://");
            if (dlg.ShowDialog() == DialogResult.Cancel) return;
            // The URL string goes to Open as if it were a file name; a false result means the load
            // failed and the error has already been shown.
            if (!this.Open(dlg.Value, false)) return;
            ignoreChange = true;
            // With an empty file name a later Save goes through CmdSaveAs instead of writing back
            // to the URL; CurrentPath is put back to its value before the download.
            app.CurrentFileName = "";
            app.CurrentPath = path;
            this.CmdRefresh();
        }

        private void CmdExit()
        {
            if (app.Dirty)
            {
                if (!this.CheckForSave()) return;
            }
            // Dirty is cleared after the question so the FormClosing handler does not ask again
            // when Close runs.
            app.Dirty = false;
            this.Close();
            System.Windows.Forms.Application.Exit();
        }

        private void CmdExportToExcel()
        {
            // An empty string means the export succeeded; any other text is the error to show.
            string results = app.ExportToExcel();
            if (results.Length > 0)
            {
                app.DisplayErrorMessage("Export to Excel", "Error: " + results);
            }
        }

        private void CmdGotoFirst()
        {
            // Changing SelectedIndex raises SelectedIndexChanged, so ActionOptionChanged stores
            // the index in the model before the explicit state refresh repeats the update.
            if (this.comboBoxOption.Items.Count < 1) return;
            this.comboBoxOption.SelectedIndex = 0;
            this.ProcessApplicationState();
        }

        private void CmdGotoLast()
        {
            if (this.comboBoxOption.Items.Count > 0)
            {
                this.comboBoxOption.SelectedIndex = this.comboBoxOption.Items.Count - 1;
                this.ProcessApplicationState();
            }
        }

        private void CmdGotoPrevious()
        {
            // An index of -1 (no selection) or 0 has no previous option, so nothing happens.
            if (this.comboBoxOption.SelectedIndex > 0 && this.comboBoxOption.Items.Count > 0)
            {
                this.comboBoxOption.SelectedIndex--;
                this.ProcessApplicationState();
            }
        }

        private void CmdGotoNext()
        {
            // With no selection and three options, -1 < 2 moves to index 0; with no options, -1 <
            // -1 is false and nothing happens.
            if (this.comboBoxOption.SelectedIndex < this.comboBoxOption.Items.Count - 1)
            {
                this.comboBoxOption.SelectedIndex++;
                this.ProcessApplicationState();
            }
        }
        
        private void CmdNew()
        {
            if (app.Dirty)
            {
                if (!this.CheckForSave()) return;
            }
            Solrator.Windows.NewModelDialog dlg = new Solrator.Windows.NewModelDialog();
            if (dlg.ShowDialog() == DialogResult.Cancel) return;
            // The model is rebuilt, then given the dialog's name and options before the combo box
            // is refilled from it.
            app.Model.Construct();
            this.comboBoxOption.Items.Clear();
            app.Model.Name = dlg.ModelName;
            foreach (string s in dlg.Options)
            {
                app.Model.Options.Add(s);
            }
            this.PopulateOptionComboBox();
            app.ClearUndoStack();
            // Same pattern as CmdDownload: the file name is emptied so the first Save asks for
            // one, and the path is kept.
            string path = app.CurrentPath;
            app.CurrentFileName = "";
            app.CurrentPath = path;
            app.Dirty = false;
            ignoreChange = true;
            this.textBoxCode.Text = "";
            app.State = ApplicationState.Editing;
            this.ProcessApplicationState();
            // The properties dialog opens with option editing turned off, and in that mode it does
            // not mark the new model dirty.
            this.CmdProperties(false);
        }
        
        private void CmdOpen()
        {
            if (app.Dirty)
            {
                if (!this.CheckForSave()) return;
            }
            string fileName = app.AcquireOpenFileName(
                "Open Decision Model", "", "Natural Language Program (*.nlp)|*.nlp|All Files (*.*)|*.*");
            // An empty name means the open dialog was cancelled.
            if (fileName.Length == 0) return;
            if (!this.Open(fileName, false)) return;
            ignoreChange = true;
            this.textBoxCode.Text = app.Model.Code;
            this.CmdRefresh();
            // Only a file that loaded without error is added to the recent files list.
            app.PushRecentFilesStack(fileName);
        }
               
        private void CmdPaste()
        {
            ignoreChange = true;
            this.textBoxCode.Paste();
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.ProcessApplicationState();
        }
        
        private void CmdPasteComment()
        {
            // Replaces the selection with the keyword and a trailing space (or inserts it at the
            // caret), records the new text as an undo entry and marks the model dirty, then
            // returns focus to the code box so typing continues after the keyword. The other
            // CmdPaste* keyword methods below work the same way.
            this.textBoxCode.SelectedText = "COMMENT ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPasteColumn()
        {
            this.textBoxCode.SelectedText = "COLUMN ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPasteColumnName()
        {
            // Inserts the name of the option currently shown in the combo box rather than a fixed
            // keyword.
            this.textBoxCode.SelectedText = this.comboBoxOption.Text + " ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPasteFor()
        {
            this.textBoxCode.SelectedText = "FOR ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPastePrevious()
        {
            this.textBoxCode.SelectedText = "PREVIOUS ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPasteSum()
        {
            this.textBoxCode.SelectedText = "SUM ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPasteThrough()
        {
            this.textBoxCode.SelectedText = "THROUGH ";
            app.Model.Code = this.textBoxCode.Text;
            app.PushUndoStack(app.Model);
            app.Dirty = true;
            this.textBoxCode.Focus();
        }

        private void CmdPrint()
        {
            PrintDialog pd = new PrintDialog();
            pd.UseEXDialog = true;
            // Printing follows the active tab: the solution grid in Solution state, otherwise the
            // program text.
            if (app.State == ApplicationState.Solution)
            {
                pd.Document = this.printDocumentSolution;
                this.printDocumentSolution.DocumentName = app.Model.Name + " Solution";
                // OriginAtMargins puts graphics (0,0) at the top-left margin, so the grid and
                // header coordinates are relative to the margins.
                this.printDocumentSolution.OriginAtMargins = true;
                // Both cursors are reset before each print job; PrintHeader moves column 0 to 1 on
                // the first page so the Object column is not printed twice.
                this.printSolutionColumn = 0;
                this.printSolutionRow = 0;
                // Usable size is the printable area minus margins, in hundredths of an inch: a
                // printable width of 800 with left and right margins of 100 gives printWidth 600.
                // It is taken from DefaultPageSettings before the dialog is shown.
                this.printWidth = (int)this.printDocumentSolution.DefaultPageSettings.PrintableArea.Width
                    - this.printDocumentSolution.DefaultPageSettings.Margins.Left
                    - this.printDocumentSolution.DefaultPageSettings.Margins.Right;
                this.printHeight = (int)this.printDocumentSolution.DefaultPageSettings.PrintableArea.Height
                    - this.printDocumentSolution.DefaultPageSettings.Margins.Top
                    - this.printDocumentSolution.DefaultPageSettings.Margins.Bottom;
            }
            else
            {
                pd.Document = this.printDocumentCode;
                this.printDocumentCode.DocumentName = app.Model.Name + " Diagram";
            }
            if (pd.ShowDialog() == DialogResult.Cancel) return;
            if (app.State == ApplicationState.Solution)
            {
                // The page counter is set only after the dialog is confirmed, just before printing
                // starts.
                this.page = 1;
                this.printDocumentSolution.Print();
            }
            else
            {
                this.page = 1;
                this.printDocumentCode.Print();
            }
        }
        
        private void CmdProperties()
        {
            CmdProperties(true);
        }

        private void CmdProperties(bool enableChangingOptions)
        {
            // ModelDialog receives app.Model and edits it; after Cancel, nothing below runs.
            int oldOptionCount = app.Model.Options.Count;
            Solrator.Windows.ModelDialog dlg = new Solrator.Windows.ModelDialog(app.Model);
            dlg.EnableChangingOptions = enableChangingOptions;
            if (dlg.ShowDialog() == DialogResult.Cancel) return;
            this.PopulateOptionComboBox();
            // Dirty is set only when the dialog reports a change and option editing was allowed,
            // so the dialog that CmdNew opens leaves the new model clean.
            if (dlg.Changed && enableChangingOptions)
            {
                app.Dirty = true;
            }
            app.Model.Code = this.textBoxCode.Text;
            // The model is synced from the text box first, and the value pushed is Duplicate()
            // rather than the live model.
            app.PushUndoStack(app.Model.Duplicate());
            this.ProcessApplicationState();
        }
        
        private void CmdRedo()
        {
            // PopRedoStack returns null when there is nothing to redo, and the model is then left
            // alone.
            Model model = (Model)app.PopRedoStack();
            if (model != null)
            {
                app.Model = model;
                ignoreChange = true;
                this.textBoxCode.Text = app.Model.Code;
                this.CmdRefresh();
            }
        }

        private void CmdRefresh()
        {
            // Does nothing in Solution state, so the grid view's model text is not written back
            // into the disabled editor.
            if (app.State == ApplicationState.Solution) return;
            this.textBoxCode.Text = app.Model.Code;
            this.textBoxCode.RefreshColors();
            this.ProcessApplicationState();
        }

        private void CmdSave()
        {
            if (app.CurrentFileName.Length == 0)
            {
                // CmdSaveAs calls CmdSave itself once it has a name, and that nested call writes
                // the file. If Save As was cancelled the name is still empty and this call stops
                // here; otherwise it goes on to the try block with the same name.
                this.CmdSaveAs();
                if (app.CurrentFileName.Length == 0) return;
            }
            try
            {
                app.Model.SaveXml(app.CurrentFileName);
                app.PushRecentFilesStack(app.CurrentFileName);
                // Dirty is cleared only after a save that did not throw; after a failure it stays
                // true, which CheckForSave uses to report that nothing was saved.
                app.Dirty = false;
                this.messageStatusBar.Message = "File saved.";
            }
            catch (Exception ex)
            {
                app.DisplayErrorMessage("Save Error",
                    "Could not save the decision model to " + app.CurrentFileName + ".", ex);
            }
        }
        
        private void CmdSaveAs()
        {
            // Suggests the model name plus .nlp as the default file name; an empty result means
            // the dialog was cancelled.
            string fileName = app.AcquireSaveFileName("Save Decision Model",
                app.CurrentFileName, app.Model.Name + ".nlp", "Natural Language Program (*.nlp)|*.nlp|All Files (*.*)|*.*");
            if (fileName.Length > 0)
            {
                // After Save As the model is renamed to the chosen file name without its
                // extension.
                string modelName = Solrator.Application.GetFilenameWithoutExtension(fileName);
                app.Model.Name = modelName;
                app.CurrentFileName = fileName;
                this.CmdSave();
            }
        }
        
        private void CmdSelectAll()
        {
            this.textBoxCode.SelectAll();
        }
        
        private void CmdUndo()
        {
            // PopUndoStack returns null when the stack is empty; otherwise the popped model
            // replaces app.Model and its code is loaded into the box without being recorded again.
            Model model = (Model)app.PopUndoStack();
            if (model != null)
            {
                app.Model = model;
                ignoreChange = true;
                this.textBoxCode.Text = app.Model.Code;
                this.CmdRefresh();
            }
        }
        
        private void printDocumentCode_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // Each print job starts from the first character of the program text.
            checkPrint = 0;
            this.textBoxCode.PageReset();
            this.textBoxCode.ProjectName = app.Model.Name;
        }

        private void printDocumentCode_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            this.textBoxCode.CalculateNumberOfPages(e);
            // Print returns the offset just past the last character it fit on this page. For a
            // 5000-character text, a first page ending at 2100 asks for another page, and a page
            // that returns 5000 ends the job.
            checkPrint = this.textBoxCode.Print(checkPrint, this.textBoxCode.TextLength, e);
            if (checkPrint < this.textBoxCode.TextLength)
            {
                e.HasMorePages = true;
            }
            else
            {
                e.HasMorePages = false;
            }
        }

        private void PrintSolution(System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Draws this page's title, the grid strip and the footer, then asks for another page
            // while rows remain. The page number goes up only after the footer is drawn, so each
            // footer shows its own page.
            this.PrintHeader(e.Graphics, this.printDocumentSolution);
            this.PrintSolution(e.Graphics);
            this.PrintFooter(e.Graphics, this.printDocumentSolution);
            if (this.printSolutionRow < this.listViewSolution.Items.Count)
            {
                e.HasMorePages = true;
                page++;
            }
        }

        private void PrintHeader(Graphics g, System.Drawing.Printing.PrintDocument doc)
        {
            // The left margin is read only to work out the width: printable width minus both
            // margins, the same width CmdPrint stores in printWidth.
            int left = doc.DefaultPageSettings.Margins.Left;
            int width = (int)doc.DefaultPageSettings.PrintableArea.Width
                - left - doc.DefaultPageSettings.Margins.Right;
            Font font = new Font(FontFamily.GenericSansSerif, 12);
            g.DrawString(doc.DocumentName, font, Brushes.Black, 0, PRINT_HEADER_TEXT_TOP);
            g.DrawLine(Pens.Black, 0, PRINT_HEADER_LINE_TOP,
                width, PRINT_HEADER_LINE_TOP);
            font.Dispose();
        }
        
        private void PrintFooter(Graphics g, System.Drawing.Printing.PrintDocument doc)
        {
            int left = doc.DefaultPageSettings.Margins.Left;
            int width = (int)doc.DefaultPageSettings.PrintableArea.Width
                - left - doc.DefaultPageSettings.Margins.Right;
            int top = doc.DefaultPageSettings.Margins.Top;
            int height = (int)doc.DefaultPageSettings.PrintableArea.Height
                - top - doc.DefaultPageSettings.Margins.Bottom;
            Font font = new Font(FontFamily.GenericSansSerif, 12);
            // The footer sits below the content height (printable height minus top and bottom
            // margins), inside the bottom margin.
            g.DrawLine(Pens.Black, 0, (height + PRINT_FOOTER_LINE_TOP),
                width, (height + PRINT_FOOTER_LINE_TOP));
            string s = String.Format("{0:dd-MMM-yyyy hh:mm:ss tt}", DateTime.Now);
            g.DrawString(s, font, Brushes.Black, 0, (height + PRINT_FOOTER_TEXT_TOP));
            s = "Page " + page;
            SizeF size = g.MeasureString(s, font);
            // The page number is right-aligned by subtracting its measured width: with a width of
            // 600 and text 50 wide, it is drawn at x 550.
            g.DrawString(s, font,
                Brushes.Black, width - (int)size.Width, height + PRINT_FOOTER_TEXT_TOP);
            font.Dispose();
        }
        
        private void PrintSolution(Graphics g)
        {
            float fontSize = 8;
            Font font = new Font(FontFamily.GenericSansSerif, fontSize);
            // PrintHeader fills widths: entry 0 is the Object column and each later entry is one
            // data column that fit on the page, starting at printSolutionColumn.
            List<int> widths = new List<int>();
            this.PrintHeader(g, font, widths);
            int numberOfRows = this.PrintCells(g, font, widths);
            font.Dispose();
            // Pages go across before they go down. With 10 list columns (Object plus 9) and room
            // for 4 data columns: page 1 prints columns 1 to 4 and the cursor becomes 5; page 2
            // prints 5 to 8 and it becomes 9; page 3 prints column 9, 10 > 9 + 1 is false, so the
            // column resets and the row cursor moves past the rows just printed.
            if (this.listViewSolution.Columns.Count > (this.printSolutionColumn + (widths.Count - 1)))
            {
                this.printSolutionColumn += (widths.Count - 1);
            }
            else
            {
                this.printSolutionColumn = 0;
                this.printSolutionRow += numberOfRows;
            }
        }

        private int PrintCells(Graphics g, Font font, List<int> widths)
        {
            // y starts one row down, below the header row PrintHeader drew at y 0.
            int x = 0, y = PRINT_CELL_HEIGHT;
            int rows = 0;
            int maxColumn = this.printSolutionColumn + widths.Count - 1;
            string s = "";
            // A row is printed only if its bottom edge stays above printHeight: with printHeight
            // 969, rows start at y 20, 40 and so on up to 940, which gives 47 rows a page.
            while (y + PRINT_CELL_HEIGHT < this.printHeight
                && this.printSolutionRow + rows < this.listViewSolution.Items.Count)
            {
                // Each row repeats the Object name (subitem 0) on every column strip so the values
                // can still be read.
                s = this.listViewSolution.Items[this.printSolutionRow + rows].SubItems[0].Text;
                x = 0;
                this.PrintCell(g, s, font, x, y, widths[0],
                    PRINT_CELL_HEIGHT);
                x += widths[0];
                int j = 1;
                // Data subitems run from printSolutionColumn up to but not including maxColumn,
                // with j walking widths from 1 in step.
                for (int i = this.printSolutionColumn; i < maxColumn; i++)
                {
                    s = this.listViewSolution.Items[this.printSolutionRow + rows].SubItems[i].Text;
                    this.PrintCell(g, s, font, x, y, widths[j],
                        PRINT_CELL_HEIGHT);
                    x += widths[j];
                    j++;
                }
                y += PRINT_CELL_HEIGHT;
                rows++;
            }
            return rows;
        }

        private void PrintHeader(Graphics g, Font font, List<int> widths)
        {
            int x = 0;
            int w = 0;
            SizeF size = new SizeF();
            string s = "";
            s = listViewSolution.Columns[0].Text;
            size = g.MeasureString(s, font);
            // Column width is the measured title plus 10, raised to at least 100.
            w = (int)size.Width + PRINT_FOOTER_TEXT_TOP;
            if (w < PRINT_CELL_MIN_WIDTH) w = PRINT_CELL_MIN_WIDTH;
            this.PrintHeaderCell(g, s, font, x, 0, w,
                PRINT_CELL_HEIGHT);
            x += w;
            widths.Add(w);
            // The first page of each row band starts at column 0; it moves to 1 here because
            // column 0 is always printed as the Object column.
            if (printSolutionColumn == 0) printSolutionColumn++;
            int j = 0;
            while (true)
            {
                if (listViewSolution.Columns.Count <= printSolutionColumn + j) return;
                s = listViewSolution.Columns[printSolutionColumn + j].Text;
                size = g.MeasureString(s, font);
                w = (int)size.Width + PRINT_FOOTER_TEXT_TOP;
                if (w < PRINT_CELL_MIN_WIDTH) w = PRINT_CELL_MIN_WIDTH;
                // Columns are added while the right edge stays under printWidth. With an Object
                // column of 100, data columns of 100 and printWidth 600, columns start at x 100,
                // 200, 300 and 400; the next one, at 500, would end at 600, which is not less than
                // 600, so the page holds 4 data columns.
                if (x + w < this.printWidth)
                {
                    this.PrintHeaderCell(g, s, font, x, 0, w,
                        PRINT_CELL_HEIGHT);
                    x += w;
                    widths.Add(w);
                }
                else return;
                j++;
            }
        }

        private void PrintHeaderCell(Graphics g, string s, Font font, int left,
            int top, int width, int height)
        {
            g.FillRectangle(Brushes.Silver, left, top, width, height);
            g.DrawRectangle(Pens.Black, left, top, width, height);
            SizeF size = g.MeasureString(s, font);
            // Text is centred across the cell: a 40-wide title in a 100-wide cell starts 30 from
            // the cell's left edge.
            g.DrawString(s, font, Brushes.Black,
                left + (width - size.Width) / 2, top + PRINT_CELL_TEXT_Y_OFFSET);
        }
        
        private void PrintCell(Graphics g, string s, Font font, int left,
            int top, int width, int height)
        {
            // Same layout as PrintHeaderCell, without the silver fill.
            g.DrawRectangle(Pens.Black, left, top, width, height);
            SizeF size = g.MeasureString(s, font);
            g.DrawString(s, font, Brushes.Black,
                left + (width - size.Width) / 2, top + PRINT_CELL_TEXT_Y_OFFSET);
        }
        
        private void ProcessApplicationState()
        {
            switch (app.State)
            {
                // Initial (no model): only New, Open and Download among the file commands are
                // usable, and the code box is disabled.
                case ApplicationState.Initial:
                    menuItemNew.Enabled = true;
                    menuItemOpen.Enabled = true;
                    menuItemDownload.Enabled = true;
                    menuItemClose.Enabled = false;
                    menuItemSave.Enabled = false;
                    menuItemSaveAs.Enabled = false;
                    menuItemExportToExcel.Enabled = false;
                    menuItemPrint.Enabled = false;
                    menuItemUndo.Enabled = false;
                    menuItemRedo.Enabled = false;
                    menuItemCut.Enabled = false;
                    menuItemCopy.Enabled = false;
                    menuItemPaste.Enabled = false;
                    menuItemDelete.Enabled = false;
                    menuItemSelectAll.Enabled = false;
                    menuItemProperties.Enabled = false;
                    menuItemShowTree.Enabled = true;
                    menuItemDisplayPrintArea.Enabled = true;
                    menuItemRefresh.Enabled = false;
                    buttonComment.Enabled = false;
                    buttonColumn.Enabled = false;
                    buttonFor.Enabled = false;
                    buttonPrevious.Enabled = false;
                    buttonSum.Enabled = false;
                    buttonThrough.Enabled = false;
                    buttonAddColumn.Enabled = false;
                    buttonProperties.Enabled = false;
                    buttonGotoFirst.Enabled = false;
                    buttonGotoLast.Enabled = false;
                    buttonGotoNext.Enabled = false;
                    buttonGotoPrevious.Enabled = false;
                    comboBoxOption.Enabled = false;
                    textBoxCode.Enabled = false;
                    break;
                case ApplicationState.Editing:
                    menuItemNew.Enabled = true;
                    menuItemOpen.Enabled = true;
                    menuItemDownload.Enabled = true;
                    menuItemClose.Enabled = true;
                    menuItemSave.Enabled = true;
                    menuItemSaveAs.Enabled = true;
                    // Export is offered only in Solution state, where results exist.
                    menuItemExportToExcel.Enabled = false;
                    menuItemPrint.Enabled = true;
                    menuItemUndo.Enabled = (app.UndoStackCount > 0);
                    menuItemRedo.Enabled = (app.RedoStackCount > 0);
                    menuItemCut.Enabled = true;
                    menuItemCopy.Enabled = true;
                    menuItemPaste.Enabled = true;
                    menuItemDelete.Enabled = true;
                    menuItemSelectAll.Enabled = true;
                    menuItemProperties.Enabled = true;
                    menuItemShowTree.Enabled = true;
                    menuItemDisplayPrintArea.Enabled = true;
                    menuItemRefresh.Enabled = true;
                    buttonComment.Enabled = true;
                    buttonColumn.Enabled = true;
                    buttonFor.Enabled = true;
                    buttonPrevious.Enabled = true;
                    buttonSum.Enabled = true;
                    buttonThrough.Enabled = true;
                    buttonAddColumn.Enabled = true;
                    buttonProperties.Enabled = true;
                    // The navigation buttons follow the combo position: with 3 options at index 0,
                    // First and Previous are off and Next and Last are on; at index 2, Next and
                    // Last are off. With no options the index is -1, so all four are off.
                    buttonGotoFirst.Enabled = (this.comboBoxOption.SelectedIndex > 0);
                    buttonGotoLast.Enabled =
                        (this.comboBoxOption.SelectedIndex != this.comboBoxOption.Items.Count - 1);
                    buttonGotoNext.Enabled = (this.comboBoxOption.SelectedIndex
                        < this.comboBoxOption.Items.Count - 1);
                    buttonGotoPrevious.Enabled = (this.comboBoxOption.SelectedIndex > 0);
                    comboBoxOption.Enabled = (this.comboBoxOption.Items.Count > 0);
                    textBoxCode.Enabled = true;
                    break;
                case ApplicationState.Solution:
                    // Solution state allows only Save, Save As, Export and Print; New, Open and
                    // Close come back only after returning to the Program tab.
                    menuItemNew.Enabled = false;
                    menuItemOpen.Enabled = false;
                    menuItemDownload.Enabled = false;
                    menuItemClose.Enabled = false;
                    menuItemSave.Enabled = true;
                    menuItemSaveAs.Enabled = true;
                    menuItemExportToExcel.Enabled = true;
                    menuItemPrint.Enabled = true;
                    menuItemUndo.Enabled = false;
                    menuItemRedo.Enabled = false;
                    menuItemCut.Enabled = false;
                    menuItemCopy.Enabled = false;
                    menuItemPaste.Enabled = false;
                    menuItemDelete.Enabled = false;
                    menuItemSelectAll.Enabled = false;
                    menuItemProperties.Enabled = false;
                    menuItemShowTree.Enabled = false;
                    menuItemDisplayPrintArea.Enabled = false;
                    menuItemRefresh.Enabled = false;
                    buttonComment.Enabled = false;
                    buttonColumn.Enabled = false;
                    buttonFor.Enabled = false;
                    buttonPrevious.Enabled = false;
                    buttonSum.Enabled = false;
                    buttonThrough.Enabled = false;
                    buttonAddColumn.Enabled = false;
                    buttonProperties.Enabled = false;
                    buttonGotoFirst.Enabled = false;
                    buttonGotoLast.Enabled = false;
                    buttonGotoNext.Enabled = false;
                    buttonGotoPrevious.Enabled = false;
                    comboBoxOption.Enabled = false;
                    textBoxCode.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Returns false for Cancel, and for Yes when the model was not saved (Save As cancelled or
        /// the save failed). No goes on without saving.
        /// </summary>
        private bool CheckForSave()
        {
            DialogResult dr = app.DisplayYesNoCancel(this.Text, "The model has changed "
                + "from the last time it was saved.  Do you want to save the model before you perform this action?");
            if (dr == DialogResult.Cancel) return false;
            if (dr == DialogResult.Yes) this.CmdSave();
            return !app.Dirty || dr == DialogResult.No;
        }

        private void CheckForSaveOnExit()
        {
            // Only Yes or No is offered, so the close goes ahead even if the user declines or the
            // save fails.
            bool dr = app.DisplayYesNoMessage(this.Text, "The model has changed "
                + "from the last time it was saved.  Do you want to save the model before you perform this action?");
            if (dr) this.CmdSave();
        }
        
        /// <summary>
        /// With dirtyState true, the user is asked about unsaved changes first. Both callers pass
        /// false because they have already asked. Returns whether the file was loaded.
        /// </summary>
        private bool Open(string fileName, bool dirtyState)
        {
            if (dirtyState)
            {
                if (!this.CheckForSave()) return false;
            }
            try
            {
                // On an exception the error is shown, the name is taken off the recent files list,
                // control states are refreshed and false is returned.
                app.Model.LoadXml(fileName);
                app.CurrentFileName = fileName;
            }
            catch(Exception ex)
            {
                app.DisplayErrorMessage("Error Opening File",
                    "Could not open the file, " + fileName + ".  " + ex.Message);
                app.RemoveRecentFile(fileName);
                this.ProcessApplicationState();
                return false;
            }
            // After a load the undo history restarts with the loaded model as its first entry, and
            // the model counts as clean.
            app.ClearUndoStack();
            app.Dirty = false;
            app.PushUndoStack(app.Model);
            this.PopulateOptionComboBox();
            this.CmdRefresh();
            // The state is set to Editing after CmdRefresh, so the controls reflect Editing only
            // through the final ProcessApplicationState.
            app.State = ApplicationState.Editing;
            this.ProcessApplicationState();
            return true;
        }

        private void PopulateOptionComboBox()
        {
            // Clearing the items leaves the combo box with no selection (SelectedIndex -1) until
            // something selects an option.
            this.comboBoxOption.Items.Clear();
            foreach (string o in app.Model.Options)
            {
                this.comboBoxOption.Items.Add(o);
            }
        }
        
        private void PopulateSolutionTab()
        {
            this.listViewSolution.Columns.Clear();
            this.listViewSolution.Items.Clear();
            this.textBoxErrorMessage.Visible = false;
            this.listViewSolution.Visible = true;
            this.textBoxErrorMessage.Text = "";
            // Solve returns an empty string on success; any other text is an error message that
            // replaces the grid, and any reported line numbers are highlighted in the code box.
            string message = app.Model.Solve();
            if (message.Length > 0)
            {
                this.textBoxErrorMessage.Text = message;
                this.textBoxErrorMessage.Visible = true;
                this.listViewSolution.Visible = false;
                if (app.Model.ErrorLineNumbers.Count > 0)
                {
                    textBoxCode.HighLightError(app.Model.ErrorLineNumbers);
                }
                return;
            }
            ColumnHeader col = null;
            // One column for the row name, one per option and one per extra model column, all the
            // same width: a list 990 wide with 2 options and 3 columns gives 6 columns of 165.
            int numCols = app.Model.Options.Count + app.Model.Columns.Count + 1;
            int width = this.listViewSolution.Width / numCols;
            // The array is reused for every row; the ListViewItem constructor builds its subitems
            // from the strings when it is called, so later rows do not change earlier ones.
            string[] values = new string[numCols];
            col = new ColumnHeader();
            col.Text = "Object";
            col.Width = width;
            this.listViewSolution.Columns.Add(col);
            foreach (string s in app.Model.Options)
            {
                col = new ColumnHeader();
                col.Text = s;
                col.Width = width;
                this.listViewSolution.Columns.Add(col);
            }
            foreach (string s in app.Model.Columns)
            {
                col = new ColumnHeader();
                col.Text = s;
                col.Width = width;
                this.listViewSolution.Columns.Add(col);
            }
            for (int row = 0; row < app.Model.RowCount; row++)
            {
                values[0] = app.Model.Rows[row];
                for (int op = 0; op < app.Model.Options.Count; op++)
                {
                    // Results holds the option values first, then the extra columns, in one row;
                    // each value is shown with two decimals, so 3.14159 appears as 3.14.
                    values[op + 1]
                        = String.Format("{0:0.00}", app.Model.Results[row, op]);
                }
                for (int c = 0; c < app.Model.Columns.Count; c++)
                {
                    // Extra column c comes from Results column Options.Count + c and goes to list
                    // column Options.Count + c + 1; with 2 options, c = 1 reads Results column 3
                    // into list column 4.
                    values[app.Model.Options.Count + c + 1]
                        = String.Format("{0:0.00}",
                        app.Model.Results[row, app.Model.Options.Count + c]);
                }
                this.listViewSolution.Items.Add(new ListViewItem(values));
            }
            this.textBoxErrorMessage.Visible = false;
            this.listViewSolution.Visible = true;
        }

        #endregion
        #endregion
    }
}
