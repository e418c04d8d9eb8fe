/*
 * Colours formula text in a rich text box as it is typed, and prints that text through the native
 * formatting message. Each text change restarts two timers. When the editing timer fires,
 * ActionProcessText finds the caret's line and ProcessSelection recolours it with painting
 * suppressed. The two-second reporting timer fires once after edits pause and raises DataChanged.
 * PausePaint gates both WM_PAINT handling and OnTextChanged, so colouring done in code does not
 * restart the timers. Printing uses PageReset, then CalculateNumberOfPages, then one Print call
 * per page, and those calls share the page counters.
 */
#region Using directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace Solrator.Windows
{
	/// <summary>
	/// Rich text box that colours formula keywords, columns and comments.
	/// </summary>
	public class SyntaxSensitiveTextBox : RichTextBox
	{
        // Public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public SyntaxSensitiveTextBox()
        {
            // Setup timers
            InitializeComponent();

            // Defaults
            pausePaint = false;
            // Bold Courier New is the base font; ProcessSingleLine builds its bold and regular
            // fonts from it on every call.
            this.Font = new Font("Courier New", 10, FontStyle.Bold);
            textChanged = false;
            this.ForeColor = Color.Black;
            keywordColor = Color.Blue;
            columnColor = Color.Blue;
            commentColor = Color.DarkGray;
            // Used only as a background colour by HighLightError; RefreshColors resets the
            // background to white.
            errorColor = Color.Yellow;
            projectName = "";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposing the container also disposes both timers it owns, which ends their ticks.
            if( disposing )
            {
                if( components != null ) components.Dispose();
            }
            base.Dispose( disposing );
        }

        // Public Accessors

        /// <summary>
        /// Accessor method for 'ProjectName' property
        /// </summary>
        public string ProjectName
        {
            // Shown in square brackets, centred in each printed page header; it starts empty.
            get { return projectName; }
            set { projectName = value; }
        }

        // Event handlers

        /// <summary>
        /// Edit timer event handler
        /// </summary>
        private void editingTimer_Tick(object sender, EventArgs e)
        {
            // OnTextChanged restarts this timer on every edit and ActionProcessText stops it, so a
            // burst of typing recolours the current line once after the typing pauses.
            ActionProcessText();
        }

        /// <summary>
        /// Reporting of changes timer event handler
        /// </summary>
        private void reportChange_Tick(object sender, EventArgs e)
        {
            // Stop the timer
            reportChangeTimer.Stop();

            // Report a change event
            SendDataChangedEvent();
        }

        // Private methods

        /// <summary>
        /// Process a change in the text
        /// </summary>
        private void ActionProcessText ()
        {
            // Stop the timer
            editingTimer.Stop();

            // Finds the caret's line. start walks back from the character before the caret to just
            // past the previous newline; finish walks forward to the next newline or the end.
            // Example: text "ab\ncd" with SelectionStart 4 gives start 3 and finish 5, so "cd" is
            // recoloured.
            int start = 0;
            int finish = 0;

            // Get beginning of line
            if (this.SelectionStart == 0)
            {
                start = 0;
            }
            else
            {
                start = this.SelectionStart - 1;
                // Reaching 0 means no earlier newline was found, so the line begins at the start
                // of the text.
                while (start > 0)
                {
                    if (this.Text[start] == '\n')
                    {
                        // Steps past the newline so it is not treated as part of the line.
                        start++;
                        break;
                    }

                    start--;
                }
            }

            // Get end of line
            finish = this.SelectionStart;
            // finish is exclusive: it stops on the newline or at Text.Length, so finish - start is
            // the line length passed to Substring.
            while (finish < this.Text.Length)
            {
                if (this.Text[finish] == '\n')
                    break;
                finish++;
            }

            // Process line
            ProcessSelection(start, this.Text.Substring(start, finish - start));
        }

        #region Windows Designer Generated Code

        // Window Designer fields

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// No Interval is set, so this timer runs at the Timer default and drives the per-line
        /// recolouring.
        /// </summary>
        private System.Windows.Forms.Timer editingTimer;
        /// <summary>
        /// Two-second one-shot: reportChange_Tick stops it before raising DataChanged.
        /// </summary>
        private System.Windows.Forms.Timer reportChangeTimer;

        // Window Designer methods

        /// <summary>
        /// Initialize the form
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.editingTimer = new System.Windows.Forms.Timer(this.components);
            this.reportChangeTimer = new System.Windows.Forms.Timer(this.components);

            this.SuspendLayout();

            this.editingTimer.Enabled = true;
            this.editingTimer.Tick += new System.EventHandler(this.editingTimer_Tick);

            // Setup the timers
            this.reportChangeTimer.Interval = 2000;
            this.reportChangeTimer.Tick += new System.EventHandler(this.reportChange_Tick);

            this.ResumeLayout(false);
        }
        #endregion

        // Private fields

        private Color columnColor;
        private Color keywordColor;
        private Color commentColor;
        private Color errorColor;
        private string projectName;

        #region Interop Members
#region Private

        private const short WM_PAINT = 0x0F;
        /// <summary>
        /// Converts PrintPageEventArgs bounds, which are in hundredths of an inch, to the twips
        /// EM_FORMATRANGE expects (1440 twips per inch divided by 100).
        /// </summary>
        private const double anInch = 14.4;
        private const int WM_USER = 0x400;
        private const int EM_FORMATRANGE = WM_USER + 57;

        /// <summary>
        /// These layouts mirror the native RECT, CHARRANGE and FORMATRANGE structures sent with
        /// EM_FORMATRANGE. They are marshalled in declaration order, so field order must not
        /// change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        /// <summary>
        /// Used only by Print, to send EM_FORMATRANGE to this control's window.
        /// </summary>
        [DllImport("USER32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

#endregion  
        #endregion // Interop

        // Private fields

        private bool pausePaint;
        /// <summary>
        /// Set on every unpaused text change and cleared by Open after a load. The public setter
        /// lets outside code reset it.
        /// </summary>
        private bool textChanged;
        /// <summary>
        /// page holds the number of the last page handled: Print increments it before rendering,
        /// and CalculateNumberOfPages resets it to 0 after counting.
        /// </summary>
        private int page;
        /// <summary>
        /// numPages is -1 after PageReset, meaning not yet counted. It starts at 0, so
        /// CalculateNumberOfPages counts nothing until PageReset has been called.
        /// </summary>
        private int numPages;
        /// <summary>
        /// True while pages are being counted; it makes Print measure only and skip the header and
        /// footer.
        /// </summary>
        private bool calculatingPages;

		#region Properties & Accessors

        /// <summary>
        /// Set the 'PausePaint' property
        /// </summary>
        public bool PausePaint
        {
            // While true, WM_PAINT is swallowed and OnTextChanged returns early, so colouring done
            // in code neither flickers nor counts as an edit.
            get { return pausePaint; }
            set { pausePaint = value; }
        }

        /// <summary>
        /// Set the 'TextWasChanged' property
        /// </summary>
        public bool TextWasChanged
        {
            get { return textChanged; }
            set { textChanged = value; }
        }
		#endregion // Properties & Accessors

		#region Overriden Methods

        /// <summary>
        /// Stop redraws while painting is paused
        /// </summary>
        protected override void WndProc(ref Message m) 
		{
            // Trap the WM_PAINT message and ignore it
			if (m.Msg == WM_PAINT) 
			{
                // Skipping base handling leaves the window unpainted until the flag is cleared and
                // Refresh is called.
                if (!PausePaint)
                {
                    base.WndProc(ref m);
                }
                else
                {
                    m.Result = IntPtr.Zero;
                }
			}
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Restart the edit and reporting timers when the text changes
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            // Changes made while painting is paused (loading and recolouring) are not treated as
            // user edits: the flag is not set, the timers are not restarted and TextChanged is not
            // raised.
            if (PausePaint == true)
            {
                return;
            }

            TextWasChanged = true;

            // Start the edit timer
            editingTimer.Stop();
            // Stopping and then starting restarts the countdown, so the tick comes only after a
            // full interval with no further changes.
            editingTimer.Start();

            // Start the reporting changes timer
            reportChangeTimer.Stop();
            // Because the countdown restarts, DataChanged is raised once, two seconds after the
            // last edit.
            reportChangeTimer.Start();

            // Do the default text changed processing
            base.OnTextChanged(e);
        }

        #endregion // Overriden Methods

		#region Private Methods

        /// <summary>
        /// Process a given section of text
        /// </summary>
        private void ProcessSelection(int start, string text)
        {
            // Pause painting
            PausePaint = true;

            // Save existing selection
            int selectStart = 0;
            int selectLength = 0;
            // Colouring works by moving the selection, so the user's caret and selection are saved
            // here and restored afterwards.
            selectStart = this.SelectionStart;
            selectLength = this.SelectionLength;

            // Strip off the whitespace
            string s = text.Trim();

            // Check for a multi-line string
            if (s.IndexOf("\n") >= 0)
            {
                // Only interior newlines count, because the trimmed copy is tested; the untrimmed
                // text is passed on so that character offsets stay aligned with start.
                ProcessMultiLine(start, text);
            }
            else
            {
                ProcessSingleLine(start, text);
            }

            // Restore selection
            this.SelectionStart = (selectStart > 0 ? selectStart : 0);
            this.SelectionLength = (selectLength > 0 ? selectLength : 0);
            // Painting resumes only after the selection is restored, so Refresh shows all the
            // colour changes in one paint.
            PausePaint = false;

            // Redraw the text
            this.Refresh();
        }

        /// <summary>
        /// Process a single line of text
        /// </summary>
        private void ProcessSingleLine (int start, string text)
        {
            string[] split = null;
            System.Text.RegularExpressions.Regex regex = null;
            int position = 0;

            // Default fonts
            Font boldFont = new Font(Font, FontStyle.Bold);
            Font normalFont = new Font(Font, FontStyle.Regular);

            // Strip off the whitespace
            string s = text.Trim();

            // Check for comment starter

            if (s.IndexOf("COMMENT") >= 0)
            {
                // IndexOf on the untrimmed text gives the offset from start. Example: start 10 and
                // text "x COMMENT note" put COMMENT at 12 for 7 characters; the five characters
                // from 19 then become regular, comment-coloured text.
                SelectionStart = start + text.IndexOf("COMMENT") ;
                SelectionLength = "COMMENT".Length;
                SelectionFont = boldFont;
                SelectionColor = keywordColor;

                // If the COMMENT is first in the string, then it
                // needs to remain blue
                SelectionStart += SelectionLength;
                // Runs to the end of the line, so everything after COMMENT is comment text. Text
                // before COMMENT is not recoloured in this branch.
                SelectionLength = start + text.Length - SelectionStart;

                SelectionFont = normalFont;
                SelectionColor = commentColor;
            }
            else
            {
                // The whole line is first reset to the default colour in bold, so a token that is
                // no longer a keyword loses its old colour.
                SelectionStart = start;
                SelectionLength = text.Length;
                SelectionColor = this.ForeColor;
                SelectionFont = boldFont;

                // The capturing group makes Split keep each delimiter as its own element, so
                // summing element lengths tracks exact offsets. Example: "SUM(A)" splits into
                // "SUM", "(", "A", ")" and a trailing empty string, which is skipped.
                regex = new System.Text.RegularExpressions.Regex(@"([ \n\t\+\-\*\/\^\(\)=,\[\]])");
                split = regex.Split(text);

                position = start;
                foreach (string str in split)
                {
                    if (str.Length <= 0)
                        continue;

                    // Tokens are matched by prefix and only the keyword's own length is coloured,
                    // leaving any suffix in the default colour. The checks run in this order and
                    // the first match wins.
                    if (str.StartsWith("SUM"))
                    {
                        SelectionStart = position;
                        SelectionLength = "SUM".Length;
                        SelectionColor = keywordColor;
                        SelectionFont = boldFont;
                    }
                    else if (str.StartsWith("FOR"))
                    {
                        SelectionStart = position;
                        SelectionLength = "FOR".Length;
                        SelectionColor = keywordColor;
                        SelectionFont = boldFont;
                    }
                    else if (str.StartsWith("PREVIOUS"))
                    {
                        SelectionStart = position;
                        SelectionLength = "PREVIOUS".Length;
                        SelectionColor = keywordColor;
                        SelectionFont = boldFont;
                    }
                    else if (str.StartsWith("THROUGH"))
                    {
                        SelectionStart = position;
                        SelectionLength = "THROUGH".Length;
                        SelectionColor = keywordColor;
                        SelectionFont = boldFont;
                    }
                    else if (str.StartsWith("COLUMN"))
                    {
                        // Example: the token COLUMN12 gets its first six characters in
                        // columnColor, and 12 stays in the default colour.
                        SelectionStart = position;
                        SelectionLength = "COLUMN".Length;
                        SelectionColor = columnColor;
                        SelectionFont = boldFont;
                    }
                    else if (str.StartsWith("COMMENT"))
                    {
                        SelectionStart = position;
                        SelectionLength = "COMMENT".Length;
                        SelectionColor = commentColor;
                        SelectionFont = boldFont;
                    }

                    // Advances for every non-empty element, including delimiters and uncoloured
                    // tokens, so position always equals start plus the characters already passed.
                    position += str.Length;
                }
            }
        }

        /// <summary>
        /// Process a multiline value
        /// </summary>
        private void ProcessMultiLine(int start, string text)
        {
            string[] split = null;
            System.Text.RegularExpressions.Regex regex = null;
            int position = 0;

            // Splitting on a captured newline keeps each '\n' as an element, so each line is
            // coloured at its true offset. Example: start 0 and "ab\ncd" colour "ab" at 0 and "cd"
            // at 3.
            regex = new System.Text.RegularExpressions.Regex(@"([\n])");
            split = regex.Split(text);

            position = start;
            foreach (string str in split)
            {
                if (str.Length <= 0)
                    continue;

                // Newline elements only move the offset forward; nothing is coloured.
                if (str == "\n")
                {
                    position += str.Length;

                    continue;
                }

                ProcessSingleLine(position, str);

                position += str.Length;
            }
        }

        #endregion // Private Methods

		#region Custom Methods

        /// <summary>
        /// Highlight syntatically incorrect lines        
        /// </summary>
        public void HighLightError (List<int> errorLines)
        {
            int curLine = 0;

            // Pause painting
            PausePaint = true;

            string[] split = null;
            System.Text.RegularExpressions.Regex regex = null;
            int position = 0;

            regex = new System.Text.RegularExpressions.Regex(@"([\n])");
            // Recolours the whole text line by line from offset 0, then paints listed lines with
            // errorColor. Backgrounds from an earlier call are not cleared here; RefreshColors
            // resets them to white.
            split = regex.Split(this.Text);

            position = 0;
            foreach (string str in split)
            {
                // Empty elements come from adjacent newlines or the ends of the text. Skipping
                // them loses no line count, because curLine advances on the newline elements
                // themselves.
                if (str.Length <= 0)
                    continue;

                if (str == "\n")
                {
                    position += str.Length;
                    curLine++;

                    continue;
                }

                // Process line
                ProcessSingleLine(position, str);

                // Hightlight error lines
                for (int i = 0; i < errorLines.Count; i++)
                {
                    // errorLines is 1-based. curLine advances at every newline, so blank lines
                    // count too: for "a\n\nb" the line "b" matches error number 3.
                    if (curLine == (errorLines[i] - 1))
                    {
                        SelectionStart = position;
                        SelectionLength = str.Length;
                        SelectionBackColor = errorColor;
                    }
                }
                position += str.Length;
            }

            // No more painting
            PausePaint = false;

            // Redraw the text
            this.Refresh();
        }

        /// <summary>
        /// Print the document
        /// </summary>
        public int Print (int charFrom, int charTo, PrintPageEventArgs e)
        {
            // The counter advances on every call, including measuring calls during page counting,
            // which is why CalculateNumberOfPages resets it afterwards.
            page++;

            RECT rectToPrint;
            // Example: a top margin of 100 hundredths of an inch becomes 1440 twips.
            rectToPrint.Top = (int)(e.MarginBounds.Top * anInch);
            rectToPrint.Bottom = (int)(e.MarginBounds.Bottom * anInch);
            rectToPrint.Left = (int)(e.MarginBounds.Left * anInch);
            rectToPrint.Right = (int)(e.MarginBounds.Right * anInch);

            RECT rectPage;
            rectPage.Top = (int)(e.PageBounds.Top * anInch);
            rectPage.Bottom = (int)(e.PageBounds.Bottom * anInch);
            rectPage.Left = (int)(e.PageBounds.Left * anInch);
            rectPage.Right = (int)(e.PageBounds.Right * anInch);

            // The device context locks the Graphics object, so it is released below before the
            // header and footer are drawn with DrawString.
            IntPtr hdc = e.Graphics.GetHdc();

            FORMATRANGE fmtRange;
            fmtRange.chrg.cpMax = charTo;
            fmtRange.chrg.cpMin = charFrom;
            fmtRange.hdc = hdc;
            // The same device is used both to render and to measure the text.
            fmtRange.hdcTarget = hdc;
            fmtRange.rc = rectToPrint;
            fmtRange.rcPage = rectPage;

            IntPtr res = IntPtr.Zero;
            IntPtr wparam = IntPtr.Zero;

            // A non-zero wParam renders the range; zero only measures it, as the page count does.
            wparam = new IntPtr(calculatingPages ? 0 : 1);

            IntPtr lparam = IntPtr.Zero;
            // The message takes a pointer, so the structure is copied into unmanaged memory. It is
            // freed as soon as the synchronous SendMessage returns.
            lparam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmtRange));
            Marshal.StructureToPtr(fmtRange, lparam, false);

            res = SendMessage(this.Handle, EM_FORMATRANGE, wparam, lparam);

            Marshal.FreeCoTaskMem(lparam);
            e.Graphics.ReleaseHdc(hdc);

            if (!calculatingPages)
            {
                Brush br = new SolidBrush(this.ForeColor);
                // The header is centred horizontally between the margins and drawn two font
                // heights above the top margin.
                string header = "[ " + ProjectName + " ]";
                SizeF size = e.Graphics.MeasureString(header, this.Font);
                e.Graphics.DrawString(header, this.Font, br,
                    e.MarginBounds.Left
                        + ((e.MarginBounds.Right - e.MarginBounds.Left - size.Width) / 2),
                    e.MarginBounds.Top
                        - (2 * this.Font.Height));

                // The page total comes from numPages, so it is correct only after
                // CalculateNumberOfPages has run.
                e.Graphics.DrawString("Page: " + page + " of " + numPages, this.Font, br,
                    e.MarginBounds.Left, e.MarginBounds.Bottom + (2 * this.Font.Height));

                // The current date and time are drawn right-aligned on the footer line, two font
                // heights below the bottom margin.
                header = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                size = e.Graphics.MeasureString(header, this.Font);
                e.Graphics.DrawString(header, this.Font, br, e.MarginBounds.Right - size.Width,
                    e.MarginBounds.Bottom + (2 * this.Font.Height));
                br.Dispose();
            }

            // The result is the index of the first character that did not fit, so the caller
            // passes it back as charFrom for the next page.
            return res.ToInt32();
        }

        /// <summary>
        /// Reset the page count
        /// </summary>
        public void PageReset()
        {
            // -1 marks the count as stale; CalculateNumberOfPages recounts only from this state.
            this.numPages = -1;
        }

        /// <summary>
        /// Calculate the number of pages in the text editor
        /// </summary>
        public void CalculateNumberOfPages(PrintPageEventArgs e)
        {
            int pos;

            // Counts only once after each PageReset; calls made later for each printed page do
            // nothing.
            if (numPages == -1)
            {
                pos = 0;
                numPages = 0;
                calculatingPages = true;

                do
                {
                    // Each measuring call fits one page starting at pos and returns where the next
                    // page begins. Example: text needing two and a half pages yields three calls
                    // and numPages 3. Empty text still runs once, giving 1.
                    pos = this.Print(pos, TextLength, e);
                    numPages++;
                } while (pos < TextLength);

                // Measuring advanced page during counting, so it is reset for the real printing
                // pass.
                page = 0;
                calculatingPages = false;
            }
        }

        /// <summary>
        /// Open a file                                               
        /// </summary>
        public void Open (string filename)
        {
            // Pause painting
            PausePaint = true;
            this.Cursor = Cursors.WaitCursor;

            // Open stream
            StreamReader sr = null;

            // Read stream
            try
            {
                // The file is decoded as ASCII and appended to the existing text rather than
                // replacing it; bytes above 127 decode to '?'.
                sr = new StreamReader(filename, Encoding.ASCII);
                this.Text += sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                // If the reader cannot be created, sr stays null, so finally skips recolouring and
                // TextWasChanged keeps its previous value.
                MessageBox.Show("Error: Could not open the file: " + filename + Environment.NewLine + ex.Message,
                    "Application Error");
            }
            finally
            {
                // Force-close the stream
                if (sr != null)
                {
                    sr.Close();

                    // The whole text is recoloured while painting is still paused. The flag is
                    // then cleared because a load is not an edit.
                    ProcessSelection(0, this.Text);
                    TextWasChanged = false;
                }
            }

            // No more painting
            PausePaint = false;

            // Redraw the text
            this.Refresh();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Do a full refresh of the colors
        /// </summary>
        public void RefreshColors ()
        {
            // Selecting all text and setting a white background clears any error highlights from
            // HighLightError before the full recolour.
            this.SelectionStart = 0;
            this.SelectionLength = this.Text.Length;
            this.SelectionBackColor = Color.White;

            // Colorize the entire document
            ProcessSelection(0, this.Text);
        }
        #endregion // Custom Methods

		#region Events Methods

        /// <summary>
        /// Send a change event
        /// </summary>
        public void SendDataChangedEvent ()
        {
            Delegate[] list;

            // Each subscriber is called in turn with this control as sender and fresh EventArgs;
            // with no subscribers nothing happens.
            if (DataChanged != null)
            {
                list = DataChanged.GetInvocationList();
                foreach (EventHandler handler in list)
                {
                    handler(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Event for indicating a model has changed
        /// </summary>
        public event EventHandler DataChanged;
        #endregion // Events Methods
    }
}
