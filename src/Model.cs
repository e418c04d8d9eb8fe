/*
 * Compiles and evaluates a small grid language. Each row line names a row and lists
 * comma-separated expressions for the option columns, and COLUMN lines define extra columns
 * computed across every row. Solve runs Parse, Compile and Execute in that order, and each returns
 * an empty string on success or an error message, with the failing source lines gathered in
 * errorLineNumbers. Parse builds token lists and name tables; Compile checks syntax, orders rows
 * and columns by dependency and builds one postfix stack and one spreadsheet formula per cell;
 * Execute fills results. BuildCsv writes the formulas out, and the model's definition round-trips
 * through XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Solrator {
    /// <summary>
    /// Summary description for Model.
    /// </summary>
    public class Model : IApplicationData {
        // Constants
        public const string CLASS_NAME = "Model";

        /// <summary>
        /// Element names used both when CreateXml writes a model and when Construct(XmlElement)
        /// reads one back, so changing a value here changes the file format in both directions.
        /// </summary>
        public const string PROPERTY_NAME = "Name";
        public const string PROPERTY_DESCRIPTION = "Description";
        public const string PROPERTY_CODE = "Code";
        public const string PROPERTY_OPTION = "Option";

        private const int MAX_NUM_PUSH_FACTOR = 10;

        /// <summary>
        /// Keyword spellings shared by the tokenizing steps in Parse, by TrimLine,
        /// Token.IdentifyToken and BuildCsvRow. COMMENT cuts off the rest of a line, PREVIOUS reads
        /// earlier columns, FOR repeats an expression across columns, and COLUMN with SUM and
        /// THROUGH defines computed columns.
        /// </summary>
        public const string KEYWORD_COMMENT = "COMMENT";
        public const string KEYWORD_PREVIOUS = "PREVIOUS";
        public const string KEYWORD_FOR = "FOR";
        public const string KEYWORD_THROUGH = "THROUGH";
        public const string KEYWORD_COLUMN = "COLUMN";
        public const string KEYWORD_SUM = "SUM";

        /// <summary>
        /// Delimiters sit in a capture group, so Regex.Split keeps each delimiter as its own
        /// element: A=B+1 splits into A, =, B, + and 1. Spaces are not delimiters, so a row name
        /// may contain spaces and PREVIOUS keeps its offset and row name in one fragment for
        /// Parse(int, string) to take apart.
        /// </summary>
        private const string REGEX_PATTERN = @"([,+\-*/\^\(\)=\t])";
        private const int CALL_COUNT = 30;
        /// <summary>
        /// Placeholder for the spreadsheet row number inside cell formulas; CreateExcelStack writes
        /// it after column letters and BuildCsvRow replaces it with the number of the row being
        /// written.
        /// </summary>
        private const string ROW_TOKEN = "__#ROW#__";

        // Members
        private string name;
        private string description;
        /// <summary>
        /// Option names; each one is a result column, in this order, ahead of every COLUMN-defined
        /// column.
        /// </summary>
        private List<string> options;
        private int currentOption;
        private int maxExecutionOrder;

        private string code;
        /// <summary>
        /// One token list per row line after Parse, in source order; index 0 is the row name and
        /// index 1 the "=". Positions here match variableList and variableTable, so a position in
        /// this list is also a row of results and codeStacks.
        /// </summary>
        private List<List<Token>> tokens;
        /// <summary>
        /// COLUMN lines in the same order as columnList; index 0 is COLUMN, index 1 the column name
        /// and index 2 the "=".
        /// </summary>
        private List<List<Token>> tokensColumn;
        /// <summary>
        /// Row name to its index in variableList, which is also its first index in results,
        /// codeStacks and excelStacks.
        /// </summary>
        private Dictionary<string, int> variableTable;
        private List<string> variableList;
        /// <summary>
        /// COLUMN-defined name to its index in columnList; its result column is that index plus
        /// options.Count, as ResolveColumnPos computes.
        /// </summary>
        private Dictionary<string, int> columnTable;
        private List<string> columnList;
        /// <summary>
        /// Postfix token list per [row, column] cell, built by CreateCodeStacks and consumed by
        /// ExecuteRegular and ExecuteColumn.
        /// </summary>
        private List<Token>[,] codeStacks;
        /// <summary>
        /// Spreadsheet formula text per cell, still holding the row placeholder, row names and
        /// PREVIOUS forms that BuildCsvRow turns into cell references.
        /// </summary>
        private string[,] excelStacks;
        /// <summary>
        /// Computed values indexed [row, column]: columns 0 to options.Count - 1 are the options,
        /// the rest are the COLUMN-defined columns in columnList order.
        /// </summary>
        private double[,] results;
        /// <summary>
        /// Row indices arranged so each row comes after every row it reads; execOrderColumns holds
        /// columnList indices ordered the same way for the COLUMN lines.
        /// </summary>
        private List<int> execOrder;
        private List<int> execOrderColumns;
        private int rowCount;
        private int columnCount;
        /// <summary>
        /// Source line numbers of the errors reported by the latest run; blank and comment lines
        /// are counted too, so the numbers match the source text.
        /// </summary>
        private List<int> errorLineNumbers;
        /// <summary>
        /// Row name to spreadsheet row number, starting at 2 for the first row in definition order,
        /// matching the row + 2 numbering used in BuildCsvRow.
        /// </summary>
        private Dictionary<string, int> excelVariableTable;

        // Accessors
        public int CurrentOption {
            get { return currentOption; }
            set { currentOption = value; }
        }
        public String Description {
            get { return description; }
            set { description = value; }
        }
        public String Name {
            get { return name; }
            set { name = value; }
        }
        public List<string> Options {
            get { return options; }
            set { options = value; }
        }
        /// <summary>
        /// Row names in definition order, which is also the order of the first index of Results.
        /// </summary>
        public List<string> Rows {
            get { return variableList; }
        }
        public List<string> Columns {
            get { return columnList; }
        }
        public string Code {
            get { return code; }
            set { code = value; }
        }
        /// <summary>
        /// Null on a new model; Compile allocates it with RowCount rows and ColumnCount columns.
        /// </summary>
        public double[,] Results {
            get { return results; }
        }

        /// <summary>
        /// Set by Compile; both counts stay 0 on a new model.
        /// </summary>
        public int RowCount {
            get { return rowCount; }
        }
        public int ColumnCount {
            get { return columnCount; }
        }

        protected List<List<Token>> Tokens {
            get { return tokens; }
        }
        protected List<List<Token>> TokensColumn {
            get { return tokensColumn; }
        }
        protected Dictionary<string, int> VariableTable {
            get { return variableTable; }
        }
        protected Dictionary<string, int> ColumnTable {
            get { return columnTable; }
        }

        protected List<Token>[,] CodeStacks {
            get { return codeStacks; }
        }

        protected List<int> ExecOrder {
            get { return execOrder; }
        }

        public List<int> ErrorLineNumbers {
            get { return errorLineNumbers; }
        }

        public static readonly string NL = Environment.NewLine;

        #region Construction
        /// <summary>
        /// Constructor method - calls the construct method
        /// </summary>
        public Model() {
            Construct();
        }

        /// <summary>
        /// Constructor method - calls the construct method
        /// </summary>
        public Model(Model o) {
            Construct(o);
        }

        /// <summary>
        /// Constructor method - calls the construct method
        /// </summary>
        public Model(XmlElement element) {
            Construct(element);
        }

        /// <summary>
        /// This method constructors the object.
        /// </summary>
        public void Construct() {
            Name = "";
            Description = "";
            Options = new List<string>();
            currentOption = 0;
            code = "";
            maxExecutionOrder = 0;

            tokens = new List<List<Token>>();
            tokensColumn = new List<List<Token>>();
            variableList = new List<string>();
            variableTable = new Dictionary<string, int>();
            columnList = new List<string>();
            columnTable = new Dictionary<string, int>();
            rowCount = 0;
            columnCount = 0;
            execOrder = new List<int>();
            execOrderColumns = new List<int>();
            errorLineNumbers = new List<int>();
            excelVariableTable = new Dictionary<string, int>();
        }

        /// <summary>
        /// This method constructs a model from a model.
        /// </summary>
        public void Construct(Model o) {
            // Resetting first gives the copy its own empty lists and tables; only the definition
            // is copied below, so compiled tokens and results are not shared and the copy has no
            // Results until it is solved.
            Construct();
            Name = o.Name;
            Description = o.Description;
            // Options go into the new list one by one rather than sharing o's list, so later edits
            // to either model's options leave the other untouched.
            foreach (string s in o.Options) {
                Options.Add(s);
            }
            currentOption = o.currentOption;
            maxExecutionOrder = o.maxExecutionOrder;
            code = o.code;
        }

        /// <summary>
        /// This method constructs a model from the XML element passed in.
        /// </summary>
        public void Construct(XmlElement element) {
            // Starting from the empty state means properties missing from the element keep their
            // defaults; child elements with other names are passed over.
            Construct();
            foreach (XmlElement child in element.ChildNodes) {
                switch (child.Name) {
                    case Model.PROPERTY_NAME:
                        this.Name = child.InnerText;
                        break;
                    case Model.PROPERTY_DESCRIPTION:
                        this.Description = child.InnerText;
                        break;
                    case Model.PROPERTY_CODE:
                        this.Code = child.InnerText;
                        break;
                    case Model.PROPERTY_OPTION:
                        // Each Option element appends, so the options come back in the document
                        // order CreateXml wrote them.
                        options.Add(child.InnerText);
                        break;
                }
            }
        }
        #endregion

        #region Methods - IO XML
        /// <summary>
        /// This method creates an XML node that contains all of the necessary data to rebuild the state of the system.
        /// </summary>
        public void CreateXml(XmlDocument doc, XmlNode node) {
            node.AppendChild(CreateXml(doc));
        }

        /// <summary>
        /// This method creates an Xml element that contains the data for this object.
        /// </summary>
        public XmlElement CreateXml(XmlDocument doc) {
            // Writes Name, Description and Code once and one Option element per option, which is
            // the layout Construct(XmlElement) reads.
            XmlElement result = doc.CreateElement(Model.CLASS_NAME);
            XmlElement element = null;

            element = doc.CreateElement(PROPERTY_NAME);
            element.InnerText = Name;
            result.AppendChild(element);

            element = doc.CreateElement(PROPERTY_DESCRIPTION);
            element.InnerText = Description;
            result.AppendChild(element);

            element = doc.CreateElement(PROPERTY_CODE);
            element.InnerText = Code;
            result.AppendChild(element);

            foreach (string args in options) {
                element = doc.CreateElement(PROPERTY_OPTION);
                element.InnerText = args;
                result.AppendChild(element);
            }

            return result;
        }

        /// <summary>
        /// This method saves itself as XML
        /// </summary>
        public void SaveXml(string fileName) {
            // The declaration is appended first, so the Model element becomes the document's last
            // child, which LoadXml relies on.
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "", ""));
            doc.AppendChild(CreateXml(doc));
            string extension = Application.GetExtension(fileName);
            // The file is written under Name with the extension of fileName, built through the
            // Application helpers, rather than under fileName itself.
            string newName = Application.ChangeFileName(fileName, Name + "." + extension);
            doc.Save(newName);
        }

        /// <summary>
        /// This method loads the object from Xml
        /// </summary>
        public void LoadXml(string fileName) {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            // LastChild is taken as the Model element, matching the layout SaveXml writes: the
            // declaration followed by one element.
            Construct((XmlElement)doc.LastChild);
            // Name is then taken from the file name, replacing any Name read from the file.
            Name = Application.GetFilenameWithoutExtension(fileName);
        }
        #endregion

        #region Methods - Map Manipulation

        /// <summary>
        /// This method clears all of the data in the model.
        /// </summary>
        public void Clear() {
            // Resets the definition and the compiled state alike, including options and code.
            Construct();
        }

        /// <summary>
        /// This method evaluates the code.
        /// </summary>
        public string Solve() {
            string rc = "";

            // Cleared before parsing so line numbers from an earlier run are not reported again.
            errorLineNumbers = new List<int>();

            // Each stage works on what the previous one built, so the order is fixed and the first
            // non-empty message ends the run; Results only reflect the current code when the whole
            // chain returns an empty string.
            rc = Parse();
            if (rc.Length > 0) {
                return rc;
            }
            rc = Compile();
            if (rc.Length > 0) {
                return rc;
            }
            rc = Execute();
            return rc;
        }


        #endregion

        #region IApplicationData implementation
        /// <summary>
        /// This method is used to duplicate a model object.
        /// </summary>
        public IApplicationData Duplicate() {
            return new Model(this);
        }
        #endregion

        /// <summary>
        /// This method parses the code one line at a time.
        /// </summary>
        public string Parse() {
            string rc = Code;
            
            // Platform line breaks become single newline characters so the split below gives one
            // element per source line.
            rc = rc.Replace(Environment.NewLine, "\n");
            // Keywords are surrounded by tabs, which the tokenizer regex splits on, so they become
            // separate tokens even if typed next to an operator. The match is case-sensitive and
            // takes whole words, so only upper-case keywords are separated and a name such as
            // FORECAST stays whole.
            rc = Regex.Replace(rc, @"\b" + Model.KEYWORD_COLUMN + @"\b", "\tCOLUMN\t");
            rc = Regex.Replace(rc, @"\b" + Model.KEYWORD_SUM + @"\b", "\tSUM\t");
            rc = Regex.Replace(rc, @"\b" + Model.KEYWORD_THROUGH + @"\b", "\tTHROUGH\t");
            rc = Regex.Replace(rc, @"\b" + Model.KEYWORD_FOR + @"\b", "\tFOR\t");
            // PREVIOUS gets only a leading tab and no closing word boundary, so whatever follows
            // it up to the next delimiter, such as an offset and a row name, stays in the same
            // fragment; Token.IdentifyToken decides whether that fragment is the keyword.
            rc = Regex.Replace(rc, @"\b" + Model.KEYWORD_PREVIOUS, "\tPREVIOUS");

            // Blank lines stay in the array, so the line numbers counted in Parse(string[]) match
            // the source.
            string[] lines = rc.Split('\n');
            return Parse(lines);
        }

        /// <summary>
        /// This method parses an array of lines into tokens used for later compilation.
        /// </summary>
        private string Parse(string[] lines) {
            string rc = "";
            List<int> columnLines = new List<int>();
            // Option names as a set for the column-name checks; Dictionary.Add throws on a
            // duplicate option name.
            Dictionary<string, string> optionsTable = new Dictionary<string, string>();

            // Every token list and name table is rebuilt here, so each parse starts from nothing
            // and names from an earlier run cannot leak in.
            tokens = new List<List<Token>>();
            tokensColumn = new List<List<Token>>();

            variableList = new List<string>();
            variableTable = new Dictionary<string, int>();
            columnList = new List<string>();
            columnTable = new Dictionary<string, int>();
            excelVariableTable = new Dictionary<string, int>();
            errorLineNumbers = new List<int>();

            foreach (string s in options) {
                optionsTable.Add(s, s);
            }

            int lineNumber = 0;
            string text = "";
            // Each line, after comment removal, is appended to tokens as one token list; blank
            // results are skipped and a non-empty message from the line parser ends parsing.
            foreach (string line in lines) {
                lineNumber++;
                text = TrimLine(line);

                if (text.Length == 0) {
                    continue;
                }

                rc = Parse(lineNumber, text);
                if (rc.Length > 0) {
                    return rc;
                }
            }

            // Pass 0 registers every defined row and column before pass 1 resolves references, so
            // an expression may read a row defined further down the code.
            bool columnExpression = false;
            //0 variable definitions
            for (int row = 0; row < tokens.Count; row++) {
                columnExpression = false;
                for (int column = 0; column < tokens[row].Count; column++) {
                    // A COLUMN line has the shape COLUMN name = expression, so COLUMN must be at
                    // index 0 and the "=" at index 2.
                    if (tokens[row][column].Type == Token.COLUMN) {
                        if (column != 0) {
                            errorLineNumbers.Add(tokens[row][column].Line);
                            return "The COLUMN keyword must be the first word on a line.  Error line " + tokens[row][column].Line.ToString() + ".";
                        } else {
                            columnLines.Add(row);
                            columnExpression = true;
                        }
                    } else if (tokens[row][column].Type == Token.ASSIGNMENT) {
                        if (columnExpression) {
                            if (column != 2) {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "The assignment operator, \"=\", is in an incorrect position.  The usage is: COLUMN <column name> = <expression>.  Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                            if (tokens[row][1].Type != Token.STRING) {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "The column name, " + tokens[row][1].Text + ", is invalid in line " + tokens[row][column].Line.ToString() + ".  The usage is: COLUMN <column name> = <expression>.  Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                            // A new column name may not reuse a column or an option, since both
                            // share the names that ResolveColumnPos and NameToColumn look up.
                            if (columnTable.ContainsKey(tokens[row][1].Text) || optionsTable.ContainsKey(tokens[row][1].Text)) {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "The column name, " + tokens[row][1].Text + ", is already defined.  Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                            // The name's index is its position in columnList, which is also its
                            // place among the computed columns after the options.
                            columnTable.Add(tokens[row][1].Text, columnList.Count);
                            columnList.Add(tokens[row][1].Text);
                            tokens[row][1].Type = Token.COLUMN_NAME;
                        } else {
                            // Row lines have the shape name = expression, with the "=" at index 1;
                            // a second "=" on the same line fails this check.
                            if (column != 1) {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "The assignment operator, \"=\", is in an incorrect position.  The usage is: <row name> = <expression>.  Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                            if (tokens[row][0].Type != Token.STRING) {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "The row name, " + tokens[row][0].Text + ", is invalid in line " + tokens[row][column].Line.ToString() + ".  The usage is: <row name> = <expression>.  Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                            if (variableTable.ContainsKey(tokens[row][1].Text)) {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "The row name, " + tokens[row][1].Text + ", is already defined.  Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                            if (variableTable.ContainsKey(tokens[row][0].Text)) {
                                errorLineNumbers.Add(tokens[row][0].Line);
                                return "The variable, " + tokens[row][0].Text + ", is already defined.  Error line " + tokens[row][0].Line.ToString() + ".";
                            }
                            // Example: lines SALES = 1 and COST = 2 give SALES index 0 and
                            // spreadsheet row 2, and COST index 1 and spreadsheet row 3.
                            variableTable.Add(tokens[row][0].Text, variableList.Count);
                            excelVariableTable.Add(tokens[row][0].Text, excelVariableTable.Count + 2);
                            variableList.Add(tokens[row][0].Text);
                            // The defining name is marked apart from the VARIABLE tokens that
                            // read the row.
                            tokens[row][0].Type = Token.VARIABLE_DEFINITION;
                        }
                    }
                }
                // A row line without "=" defines no row, so it cannot be given a place in the grid.
                if (!columnExpression && tokens[row][0].Type != Token.VARIABLE_DEFINITION) {
                    errorLineNumbers.Add(tokens[row][0].Line);
                    return "Invalid syntax in line " + tokens[row][0].Line.ToString() + ".";
                }
            }

            //1 variables check (turn <options> and <columns> into <columns>
            for (int row = 0; row < tokens.Count; row++) {
                columnExpression = false;
                for (int column = 0; column < tokens[row].Count; column++) {
                    if (tokens[row][column].Type == Token.COLUMN) {
                        columnExpression = true;
                    } else if (tokens[row][column].Type == Token.STRING) {
                        if (columnExpression) {
                            if (optionsTable.ContainsKey(tokens[row][column].Text) || columnTable.ContainsKey(tokens[row][column].Text)) {
                                tokens[row][column].Type = Token.COLUMN_NAME;
                            } else {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "Column name, " + tokens[row][column].Text + ", is not defined. Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                        } else {
                            if (variableTable.ContainsKey(tokens[row][column].Text) == true) {
                                tokens[row][column].Type = Token.VARIABLE;
                            } else {
                                errorLineNumbers.Add(tokens[row][column].Line);
                                return "Row name, " + tokens[row][column].Text + ", is not defined. Error line " + tokens[row][column].Line.ToString() + ".";
                            }
                        }
                    }
                }
            }

            //remove the column lines from the code
            foreach (int i in columnLines) {
                tokensColumn.Add(tokens[i]);
            }
            // Removal runs from the last index back so the indices still waiting to be removed
            // stay valid; afterwards tokens holds only row lines, lined up with variableList.
            for (int i = columnLines.Count - 1; i >= 0; i--) {
                tokens.RemoveAt(columnLines[i]);
            }

            return "";
        }



        /// <summary>
        /// This method parses a single line of code.
        /// </summary>
        private string Parse(int lineNumber, string line) {
            string rc = "";
            Regex regex = new Regex(REGEX_PATTERN);
            string[] tokenized = regex.Split(line);
            List<Token> list = new List<Token>();
            Token token = null;
            // Paren depth is expressed as precedence: each open paren adds 11, each close paren
            // takes it back, and every other token gets the running amount added, so grouping
            // reaches CreateExecutionStack without any paren matching.
            int precidence = 0;

            tokens.Add(list);

            string text = "";
            foreach (string s in tokenized) {
                text = s.Trim();
                if (text.Length == 0) {
                    continue;
                }

                // Token upper-cases and classifies the fragment, so row and column names compare
                // case-insensitively from here on.
                token = new Token(lineNumber, text);

                // Example: in 2 * (3 + 4) the "+" gets 5 + 11 = 16 and outranks the "*" at 6, so 3
                // + 4 is evaluated first.
                if (token.Type == Token.CLOSE_PAREN) {
                    precidence -= token.Precidence;
                    list.Add(token);
                } else if (token.Type == Token.OPEN_PAREN) {
                    precidence += token.Precidence;
                    list.Add(token);
                } else {
                    token.Precidence += precidence;
                    list.Add(token);

                    if (token.Type == Token.MINUS) {
                        // A minus at the start of a line, or after an operator, "(", comma or "=",
                        // is unary; it gets 3 extra precedence so it binds tighter than "^" at the
                        // same paren level.
                        if (list.Count == 1) {
                            token.Type = Token.NEGATIVE;
                            token.Precidence += 3;
                        } else {
                            // pos is the token just before the minus, which was added last; this
                            // runs before pass 1, so row names are still typed STRING here.
                            int pos = list.Count - 2;
                            if (!(list[pos].Type == Token.NUMBER ||
                                list[pos].Type == Token.STRING ||
                                list[pos].Type == Token.COLUMN_NAME ||
                                list[pos].Type == Token.VARIABLE ||
                                list[pos].Type == Token.PREVIOUS ||
                                list[pos].Type == Token.CLOSE_PAREN)) {
                                token.Type = Token.NEGATIVE;
                                token.Precidence += 3;
                            }
                        }
                    } else if (token.Type == Token.PREVIOUS) {
                        // A fragment such as PREVIOUS 2 SALES keeps the bare keyword as its text
                        // and gets its arguments appended as separate tokens: a leading number
                        // becomes a NUMBER token and the rest a VARIABLE token holding the row
                        // name.
                        string buffer = token.Text;
                        token.Text = Model.KEYWORD_PREVIOUS;
                        buffer = buffer.Replace(Model.KEYWORD_PREVIOUS, "").Trim();

                        if (buffer.Length > 0) {
                            string[] args = buffer.Split(' ');
                            double d = 0;
                            int i = 0;
                            Token next = null;
                            // If the first argument is not a number, double.Parse throws, i stays
                            // 0 and every argument is treated as part of the row name.
                            try {
                                d = double.Parse(args[0]);
                                i = 1;
                                next = new Token(token);
                                next.Text = args[0];
                                next.Value = d;
                                next.Type = Token.NUMBER;
                                // These argument tokens sit after PREVIOUS in the line until
                                // CompileSyntaxCheckTokens moves them into the PREVIOUS token's
                                // Tokens list.
                                next.Precidence = precidence;
                                list.Add(next);
                            } catch {
                            }
                            buffer = "";
                            // The remaining arguments are joined with single spaces, which
                            // rebuilds a row name that contains spaces.
                            for (int j = i; j < args.Length; j++) {
                                if (j > i) {
                                    buffer += " ";
                                }
                                buffer += args[j];
                            }
                            if (buffer.Length > 0) {
                                next = new Token(token);
                                next.Text = buffer;
                                // Typed VARIABLE directly, so pass 1 in Parse(string[]), which
                                // only resolves STRING tokens, does not look this name up.
                                next.Type = Token.VARIABLE;
                                next.Precidence = precidence;
                                list.Add(next);
                            }
                        }
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Drops everything from the first COMMENT onward and trims the rest. The search is
        /// case-sensitive and matches inside words, so SALES = 10 COMMENT base becomes SALES = 10,
        /// and a line starting with COMMENT becomes empty and is skipped.
        /// </summary>
        private string TrimLine(string text) {
            int pos = text.IndexOf(Model.KEYWORD_COMMENT);
            if (pos < 0) {
                return text.Trim();
            }
            if (pos == 0) {
                return "";
            }
            return text.Substring(0, pos).Trim();
        }

        /// <summary>
        /// This method compiles the tokens into code that can be executed.
        /// </summary>
        public string Compile() {
            string rc = "";

            // Both syntax checks also rewrite the token lists, moving FOR counts, PREVIOUS
            // arguments and SUM bounds into their keyword tokens, which dependency ordering and
            // CreateCodeStacks expect.
            rc = CompileSyntaxCheckTokens();
            if (rc.Length > 0) {
                return rc;
            }
            rc = CompileSyntaxCheckColumns();
            if (rc.Length > 0) {
                return rc;
            }

            // Every option and every COLUMN-defined column is a result column. Example: options
            // Y1, Y2, Y3 and one column TOTAL give 4 columns, with TOTAL at index 3.
            columnCount = options.Count + columnList.Count;
            rowCount = variableList.Count;
            results = new double[rowCount, columnCount];
            codeStacks = new List<Token>[rowCount, columnCount];
            excelStacks = new string[rowCount, columnCount];

            // Every cell starts at value 0 with an empty stack and an empty formula, so a cell no
            // expression reaches stays 0 and the executors skip it.
            for (int r = 0; r < rowCount; r++) {
                for (int c = 0; c < columnCount; c++) {
                    results[r, c] = 0;
                    codeStacks[r, c] = new List<Token>();
                    excelStacks[r, c] = "";
                }
            }

            // usedTokens maps each row name to the row names it reads; entries are added in row
            // order, so the positions DetermineExecutionOrder writes to execOrder are row indices.
            DictionaryList<string, DictionaryList<string, string>> usedTokens = new DictionaryList<string, DictionaryList<string, string>>();
            DictionaryList<string, string> usedVariables = null;

            for (int i = 0; i < tokens.Count; i++) {
                usedVariables = new DictionaryList<string, string>();
                // Index 2 skips the row name and "="; only VARIABLE references become
                // dependencies, with the row that a PREVIOUS names, other than this one.
                for (int j = 2; j < tokens[i].Count; j++) {
                    if (tokens[i][j].Type == Token.VARIABLE) {
                        if (!usedVariables.ContainsKey(tokens[i][j].Text)) {
                            usedVariables.Add(tokens[i][j].Text, tokens[i][j].Text);
                        }
                    }
                    foreach (Token named in tokens[i][j].Tokens) {
                        if (named.Type == Token.VARIABLE && variableTable.ContainsKey(named.Text) && named.Text != tokens[i][0].Text && !usedVariables.ContainsKey(named.Text)) {
                            usedVariables.Add(named.Text, named.Text);
                        }
                    }
                }
                usedTokens.Add(tokens[i][0].Text, usedVariables);
            }

            // A row that reads itself without PREVIOUS, such as A = A + 1, lists itself as a
            // dependency, never resolves and is reported as circular.
            rc = DetermineExecutionOrder(execOrder, usedTokens);
            if (rc.Length > 0) {
                return rc;
            }


            // Column ordering runs only when COLUMN lines exist.
            if (tokensColumn.Count > 0) {
                usedTokens = new DictionaryList<string, DictionaryList<string, string>>();
                usedVariables = null;
                Dictionary<string, string> optionsTable = new Dictionary<string, string>();

                foreach (string s in options) {
                    optionsTable.Add(s, s);
                }

                for (int i = 0; i < tokensColumn.Count; i++) {
                    usedVariables = new DictionaryList<string, string>();
                    // Index 3 skips COLUMN, the name and "=". Options are left out because their
                    // values come from row evaluation and never depend on another column. A SUM
                    // reads every other COLUMN-defined column between its bounds.
                    for (int j = 3; j < tokensColumn[i].Count; j++) {
                        if (tokensColumn[i][j].Type == Token.COLUMN_NAME) {
                            if (!usedVariables.ContainsKey(tokensColumn[i][j].Text) && !optionsTable.ContainsKey(tokensColumn[i][j].Text)) {
                                usedVariables.Add(tokensColumn[i][j].Text, tokensColumn[i][j].Text);
                            }
                        } else if (tokensColumn[i][j].Type == Token.SUM) {
                            // SUM bounds hold absolute result positions, so subtracting
                            // options.Count gives columnList indices and Math.Max skips options at
                            // the low end. Example: options Y1, Y2, Y3 and columns TOTAL, AVG; SUM
                            // Y1 THROUGH AVG has bounds 0 and 4, so k runs from 0 to 1 and adds
                            // TOTAL and AVG, less the column being defined.
                            for (int k = Math.Max((int)tokensColumn[i][j].Tokens[0].Value - options.Count, 0); k <= (int)tokensColumn[i][j].Tokens[1].Value - options.Count; k++) {
                                if (columnList[k] != tokensColumn[i][1].Text && !usedVariables.ContainsKey(columnList[k])) {
                                    usedVariables.Add(columnList[k], columnList[k]);
                                }
                            }
                        }
                    }
                    usedTokens.Add(tokensColumn[i][1].Text, usedVariables);
                }

                // Column order is kept apart from row order because ExecuteColumn runs only after
                // every row has been computed.
                rc = DetermineExecutionOrder(execOrderColumns, usedTokens);
                if (rc.Length > 0) {
                    return rc;
                }
            }


            rc = CreateCodeStacks();
            if (rc.Length > 0) {
                return rc;
            }

            return rc;
        }

        /// <summary>
        /// This method checks the tokens for errors
        /// </summary>
        private string CompileSyntaxCheckTokens() {
            // Walks each row expression from index 2, checking each token against what the last
            // token allows; two operands in a row, an operator without an operand before it or an
            // unknown token type returns an error with the line.
            bool forPrev = false;
            int offset = 2;
            Token token = null;
            // True when the last token completed an operand (value or ")"), so an operator or comma
            // may follow.
            bool operandPrev = false;
            bool commaPrev = false;


            for (int i = 0; i < tokens.Count; i++) {
                // offset marks the first token after "=" that is not an opening paren, which must
                // start the expression; each leading "(" moves it on by one.
                offset = 2;
                for (int j = offset; j < tokens[i].Count; j++) {
                    token = tokens[i][j];

                    if (token.Type == Token.OPEN_PAREN) {
                        if (j == offset) {
                            offset++;
                        }
                    } else if (token.Type == Token.CLOSE_PAREN) {
                        operandPrev = true;
                    } else {
                        if (j == offset) { // the first token after a line normally should be an operand
                            // Only a number, a row name or a unary minus may start a line's
                            // expression, and the flags are reset here, so state from the previous
                            // line never carries over.
                            if (token.Type != Token.NUMBER && token.Type != Token.VARIABLE && token.Type != Token.NEGATIVE) {
                                errorLineNumbers.Add(token.Line);
                                return "Invalid syntax in line " + token.Line.ToString() + ".";
                            }
                            operandPrev = false;
                            commaPrev = false;
                            forPrev = false;
                        }
                        if (token.Type == Token.COMMA) {
                            // After FOR n the comma needs no operand before it, since the count
                            // has already been taken out of the line.
                            if (forPrev == true) {
                                operandPrev = false;
                                commaPrev = true;
                                forPrev = false;
                            } else {
                                if (!operandPrev) {
                                    errorLineNumbers.Add(token.Line);
                                    return "Invalid syntax in line " + token.Line.ToString() + ".";
                                }
                                operandPrev = false;
                                commaPrev = true;
                                forPrev = false;
                            }
                        } else if (token.Type == Token.FOR) {
                            if (!operandPrev) {
                                errorLineNumbers.Add(token.Line);
                                return "The FOR statement is <expression> FOR <count>.  There is an error in the <expression> location in line " + token.Line.ToString() + ".";
                            }
                            // The count must be a NUMBER right after FOR; it moves into the FOR
                            // token and is removed, so the loop's next token is the one after the
                            // count. Example: 5 FOR 3 leaves 5 FOR, with FOR.Tokens holding 3.
                            int forPos = j + 1;
                            if (forPos >= tokens[i].Count) {
                                errorLineNumbers.Add(token.Line);
                                return "The FOR statement is <expression> FOR <count>.  There is an error in the <count> location in line " + token.Line.ToString() + ".";
                            }
                            if (tokens[i][forPos].Type != Token.NUMBER) {
                                errorLineNumbers.Add(token.Line);
                                return "The FOR statement is <expression> FOR <count>.  There is an error in the <count> location in line " + token.Line.ToString() + ".";
                            }
                            token.Tokens.Add(tokens[i][forPos]);
                            tokens[i].RemoveAt(forPos);
                            operandPrev = false;
                            commaPrev = false;
                            forPrev = true;
                        } else if (token.Type == Token.PREVIOUS) {
                            // PREVIOUS must open a comma-separated expression, so it never sits in
                            // the first column, which has no column before it.
                            if (!commaPrev) {
                                errorLineNumbers.Add(token.Line);
                                return "Syntax error in line " + token.Line.ToString() + ".  A comma must always preceed PREVIOUS.";
                            }
                            int prevPos = j + 1;
                            if (prevPos >= tokens[i].Count) {
                                errorLineNumbers.Add(token.Line);
                                return "The PREVIOUS statement is FOR <count> <expression>.  There is nothing after the PREVIOUS in line " + token.Line.ToString() + ".";
                            }
                            // Accepted shapes after PREVIOUS: an operator, as in PREVIOUS * 1.1; a
                            // number then a row name, as in PREVIOUS 2 SALES; or a number or a row
                            // name followed by an operator, as in PREVIOUS 2 + 1 or PREVIOUS SALES
                            // * 2. The arguments move into the PREVIOUS token, and continue skips
                            // the general checks with operandPrev set so the following operator
                            // passes.
                            bool numberOnly = false;
                            if (tokens[i][prevPos].Type == Token.NUMBER || tokens[i][prevPos].Type == Token.VARIABLE) {
                                numberOnly = (tokens[i][prevPos].Type == Token.NUMBER);
                                token.Tokens.Add(tokens[i][prevPos]);
                                tokens[i].RemoveAt(prevPos);
                                if (prevPos >= tokens[i].Count) {
                                    errorLineNumbers.Add(token.Line);
                                    return "The PREVIOUS statement is FOR <count> <expression>.  There is no expression in line " + token.Line.ToString() + ".";
                                }
                                // A row name may follow only a number offset, so two row names in
                                // a row are refused.
                                if (tokens[i][prevPos].Type == Token.VARIABLE) {
                                    if (!numberOnly) {
                                        errorLineNumbers.Add(token.Line);
                                        return "The PREVIOUS statement is FOR <count> <expression>.  There are two variables in sequence which is not allowed in line " + token.Line.ToString() + ".";
                                    }
                                    token.Tokens.Add(tokens[i][prevPos]);
                                    tokens[i].RemoveAt(prevPos);
                                    operandPrev = true;
                                    commaPrev = false;
                                    forPrev = false;
                                    continue;
                                } else if (tokens[i][prevPos].Type == Token.PLUS ||
                                    tokens[i][prevPos].Type == Token.MINUS ||
                                    tokens[i][prevPos].Type == Token.MULTIPLY ||
                                    tokens[i][prevPos].Type == Token.DIVIDE ||
                                    tokens[i][prevPos].Type == Token.POW) {
                                    operandPrev = true;
                                    commaPrev = false;
                                    forPrev = false;
                                    continue;
                                } else {
                                    errorLineNumbers.Add(token.Line);
                                    return "The PREVIOUS statement is FOR <count> <expression>.  There is syntax error in the PREVIOUS statement in line " + token.Line.ToString() + ".";
                                }
                            } else if (tokens[i][prevPos].Type == Token.PLUS ||
                                    tokens[i][prevPos].Type == Token.MINUS ||
                                    tokens[i][prevPos].Type == Token.MULTIPLY ||
                                    tokens[i][prevPos].Type == Token.DIVIDE ||
                                    tokens[i][prevPos].Type == Token.POW) {
                                operandPrev = true;
                                commaPrev = false;
                                forPrev = false;
                                continue;
                            } else {
                                errorLineNumbers.Add(token.Line);
                                return "The PREVIOUS statement is FOR <count> <expression>.  There is syntax error in the PREVIOUS statement in line " + token.Line.ToString() + ".";
                            }
                        } else if (token.Type == Token.NUMBER || token.Type == Token.VARIABLE || token.Type == Token.NEGATIVE) {
                            if (operandPrev) {
                                errorLineNumbers.Add(token.Line);
                                return "Invalid syntax in line " + token.Line.ToString() + ".";
                            }
                            // A unary minus leaves operandPrev false, so a value must still follow
                            // it.
                            operandPrev = (token.Type != Token.NEGATIVE);
                            commaPrev = false;
                            forPrev = false;
                        } else if (token.Type == Token.PLUS ||
                                    token.Type == Token.MINUS ||
                                    token.Type == Token.MULTIPLY ||
                                    token.Type == Token.DIVIDE ||
                                    token.Type == Token.POW) {
                            if (!operandPrev) {
                                errorLineNumbers.Add(token.Line);
                                return "Invalid syntax in line " + token.Line.ToString() + ".";
                            }
                            operandPrev = false;
                            commaPrev = false;
                            forPrev = false;
                        } else {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                    }
                }
            }

            return "";
        }
        /// <summary>
        /// This method checks the columns for syntax errors
        /// </summary>
        private string CompileSyntaxCheckColumns() {
            // Column expressions allow only numbers, column names, SUM ranges and the five binary
            // operators; parentheses and a unary minus reach the final else and are rejected.
            // offset stays 3 on every line, skipping COLUMN, the name and "=".
            int offset = 3;
            Token token = null;
            bool operandPrev = false;

            for (int i = 0; i < tokensColumn.Count; i++) {
                for (int j = offset; j < tokensColumn[i].Count; j++) {
                    token = tokensColumn[i][j];

                    if (j == offset) { // the first token after a line normally should be an operand
                        if (token.Type != Token.NUMBER && token.Type != Token.COLUMN_NAME && token.Type != Token.SUM) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        operandPrev = false;
                    }

                    // SUM must be followed by name THROUGH name. Both names get their absolute
                    // result position as Value and move into the SUM token, and THROUGH is
                    // dropped, so with options Y1, Y2, Y3, SUM Y1 THROUGH Y3 becomes one SUM token
                    // whose Tokens hold positions 0 and 2.
                    if (token.Type == Token.SUM) {
                        int k = j + 1;
                        if (k >= tokensColumn[i].Count) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        if (tokensColumn[i][k].Type != Token.COLUMN_NAME) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }

                        tokensColumn[i][k].Value = ResolveColumnPos(tokensColumn[i][k].Text);
                        token.Tokens.Add(tokensColumn[i][k]);
                        tokensColumn[i].RemoveAt(k);

                        if (k >= tokensColumn[i].Count) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        if (tokensColumn[i][k].Type != Token.THROUGH) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        tokensColumn[i].RemoveAt(k);

                        if (k >= tokensColumn[i].Count) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        if (tokensColumn[i][k].Type != Token.COLUMN_NAME) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        tokensColumn[i][k].Value = ResolveColumnPos(tokensColumn[i][k].Text);
                        token.Tokens.Add(tokensColumn[i][k]);
                        tokensColumn[i].RemoveAt(k);
                        operandPrev = true;
                    } else if (token.Type == Token.NUMBER || token.Type == Token.COLUMN_NAME) {
                        if (operandPrev) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        operandPrev = true;
                    } else if (token.Type == Token.PLUS ||
                                token.Type == Token.MINUS ||
                                token.Type == Token.MULTIPLY ||
                                token.Type == Token.DIVIDE ||
                                token.Type == Token.POW) {
                        if (!operandPrev) {
                            errorLineNumbers.Add(token.Line);
                            return "Invalid syntax in line " + token.Line.ToString() + ".";
                        }
                        operandPrev = false;
                    } else {
                        errorLineNumbers.Add(token.Line);
                        return "Invalid syntax in line " + token.Line.ToString() + ".";
                    }
                }
            }

            return "";
        }
        /// <summary>
        /// This method creates a code stack
        /// </summary>
        private string CreateCodeStacks() {
            // Splits each row expression into per-column pieces and gives each COLUMN expression
            // one piece for every row, turning each piece into a postfix stack for execution and a
            // formula string for the spreadsheet. Rows are numbered by their position in tokens,
            // which matches variableTable.
            List<Token> stack = null;
            List<Token> execStack = null;
            List<string> excelStack = null;
            Token token = null;
            int column = 0;
            int row = 0;
            // prevStack is set after a FOR group, which has already filled its columns, so the
            // comma that follows it must not emit another cell.
            bool prevStack = false;

            foreach (List<Token> list in tokens) {
                stack = new List<Token>();
                column = 0;
                execStack = null;
                for (int i = 2; i < list.Count; i++) {
                    token = list[i];
                    // A comma closes the current piece, which goes into the next free column
                    // before column advances.
                    if (token.Type == Token.COMMA) {
                        if (prevStack) {
                            prevStack = false;
                        } else {
                            if (column >= columnCount) {
                                errorLineNumbers.Add(token.Line);
                                return "You are trying to access a column that is outside the model configuration in line " + token.Line.ToString() + ".";
                            }
                            execStack = CreateExecutionStack(stack);
                            excelStack = CreateExcelStack(stack);
                            codeStacks[row, column] = execStack;
                            excelStacks[row, column] = ConvertStackToString(excelStack);
                            column++;
                            stack = new List<Token>();
                        }
                    } else if (token.Type == Token.FOR) {
                        // Example with 5 options: SALES = 100, PREVIOUS * 1.1 FOR 3 puts 100 in
                        // column 0 and PREVIOUS * 1.1 in columns 1, 2 and 3; the fill after the
                        // loop then copies it into column 4.
                        int count = (int)token.Tokens[0].Value;
                        int f = 0;
                        execStack = CreateExecutionStack(stack);
                        excelStack = CreateExcelStack(stack);
                        while (f < count && column < ColumnCount) {
                            if (column >= columnCount) {
                                errorLineNumbers.Add(token.Line);
                                return "You are trying to access a column that is outside the model configuration in line " + token.Line.ToString() + ".";
                            }
                            // Each cell gets its own Token copies because execution writes
                            // intermediate values into the tokens themselves; sharing one list
                            // would let one cell's arithmetic change the numbers another cell
                            // reads.
                            codeStacks[row, column] = CopyExecutionStack(execStack);
                            excelStacks[row, column] = ConvertStackToString(CopyExcelStack(excelStack));
                            f++;
                            column++;
                        }
                        stack = new List<Token>();
                        prevStack = true;
                    } else {
                        stack.Add(token);
                        prevStack = false;
                    }
                }
                // A trailing piece with no comma or FOR after it takes the next column.
                if (stack.Count > 0) {
                    execStack = CreateExecutionStack(stack);
                    excelStack = CreateExcelStack(stack);
                    if (column >= columnCount) {
                        errorLineNumbers.Add(token.Line);
                        return "You are trying to access a column that is outside the model configuration in line " + token.Line.ToString() + ".";
                    }
                    codeStacks[row, column] = execStack;
                    excelStacks[row, column] = ConvertStackToString(excelStack);
                    column++;
                }
                // Leftover option columns repeat the row's last expression. If the line had no
                // expression, execStack is null and the cells stay empty, which execution skips.
                while (column < Options.Count && execStack != null) {
                    if (column >= columnCount) {
                        errorLineNumbers.Add(token.Line);
                        return "You are trying to access a column that is outside the model configuration in line " + token.Line.ToString() + ".";
                    }
                    codeStacks[row, column] = CopyExecutionStack(execStack);
                    excelStacks[row, column] = ConvertStackToString(CopyExcelStack(excelStack));
                    column++;
                }
                row++;
            }

            // COLUMN-defined columns start right after the options; each line is compiled once and
            // copied into every row, as a column formula is the same in every row.
            column = options.Count;
            foreach (List<Token> list in tokensColumn) {
                stack = new List<Token>();
                for (int i = 3; i < list.Count; i++) {
                    stack.Add(list[i]);
                }

                execStack = CreateExecutionStack(stack);
                excelStack = CreateExcelStack(stack);
                row = 0;
                while (row < rowCount) {
                    if (column >= columnCount) {
                        errorLineNumbers.Add(token.Line);
                        return "You are trying to access a column that is outside the model configuration in line " + token.Line.ToString() + ".";
                    }
                    codeStacks[row, column] = CopyExecutionStack(execStack);
                    excelStacks[row, column] = ConvertStackToString(CopyExcelStack(excelStack));
                    row++;
                }
                column++;
            }

            return "";
        }

        /// <summary>
        /// This method creates an execution stack which is the tokens in postfix order.
        /// </summary>
        private List<Token> CreateExecutionStack(List<Token> list) {
            // Converts infix to postfix by precedence alone, since Parse folded paren depth into
            // each token's precedence. An operator first pops every waiting operator of equal or
            // higher precedence, so equal levels group to the left: 10 - 3 - 2 gives 10 3 - 2 - =
            // 5, and 2 ^ 3 ^ 2 gives (2 ^ 3) ^ 2 = 64. Paren tokens pass through as operators, and
            // the executors have no case for them.
            List<Token> operators = new List<Token>();
            List<Token> postFix = new List<Token>();

            foreach (Token token in list) {
                if (token.Type == Token.VARIABLE || token.Type == Token.NUMBER || token.Type == Token.PREVIOUS || token.Type == Token.COLUMN_NAME || token.Type == Token.SUM) {
                    postFix.Add(token);
                } else {
                    while (operators.Count > 0 && operators[operators.Count - 1].Precidence >= token.Precidence) {
                        postFix.Add(operators[operators.Count - 1]);
                        operators.RemoveAt(operators.Count - 1);
                    }
                    operators.Add(token);
                }
            }
            while (operators.Count > 0) {
                postFix.Add(operators[operators.Count - 1]);
                operators.RemoveAt(operators.Count - 1);
            }
            return postFix;
        }
        /// <summary>
        /// This method converts a list of tokens into the parts of a spreadsheet formula.
        /// </summary>
        private List<string> CreateExcelStack(List<Token> list) {
            // Keeps infix order, parentheses included, so the formula reads like the source.
            // Example with options Y1 to Y3: SUM Y1 THROUGH Y3 becomes SUM(B:D) with the row
            // placeholder after each letter, and PREVIOUS 2 SALES becomes PREVIOUS2SALES for
            // BuildCsvRow to rewrite; row names are kept as text for the same reason.
            List<string> excelStack = new List<string>();

            foreach (Token token in list) {
                if (token.Type == Token.SUM) {
                    excelStack.Add(token.Text + "(" + NameToColumn(token.Tokens[0].Text) + Model.ROW_TOKEN + ":" + NameToColumn(token.Tokens[1].Text) + Model.ROW_TOKEN + ")");
                } else if (token.Type == Token.PREVIOUS) {
                    if (token.Tokens.Count == 0) {
                        excelStack.Add(token.Text);
                    } else {
                        excelStack.Add(token.Text + token.Tokens[0].Text + (token.Tokens.Count > 1 ? token.Tokens[1].Text : ""));
                    }
                } else if (token.Type == Token.COLUMN_NAME) {
                    excelStack.Add(NameToColumn(token.Text) + Model.ROW_TOKEN);
                } else {
                    excelStack.Add(token.Text);
                }
            }

            return excelStack;
        }
        /// <summary>
        /// This method converts a list of strings into a formula for a spreadsheet.
        /// </summary>
        private string ConvertStackToString(List<string> list) {
            // Example: the pieces 100, * and 1.1 give the formula =100*1.1.
            string rc = "=";
            foreach (string s in list) {
                rc += s;
            }
            return rc;
        }

        /// <summary>
        /// This method copies an execution stack.
        /// </summary>
        private List<Token> CopyExecutionStack(List<Token> executionStack) {
            // Null passes through as null; otherwise each Token is copied with its nested Tokens,
            // so SUM bounds and PREVIOUS arguments are not shared either.
            if (executionStack == null) {
                return null;
            }

            List<Token> rc = new List<Token>();
            foreach (Token token in executionStack) {
                rc.Add(new Token(token));
            }
            return rc;
        }

        /// <summary>
        /// This method copy an excel iteration stack
        /// </summary>
        private List<string> CopyExcelStack(List<string> excelStack) {
            if (excelStack == null) {
                return null;
            }

            List<string> rc = new List<string>();
            foreach (string s in excelStack) {
                rc.Add(s);
            }
            return rc;
        }

        /// <summary>
        /// This method determines the execution order of the program.
        /// </summary>
        private string DetermineExecutionOrder(List<int> order, DictionaryList<string, DictionaryList<string, string>> o) {
            // Each pass takes every entry whose dependencies are all resolved; up to 5 passes per
            // entry, and one more that finds nothing left, are allowed before reporting a cycle.
            int iterations = o.Count * 5 + 1;
            bool finished = false;

            // order is refilled from scratch; o is consumed as it goes, with resolved entries set
            // to null and their names removed from the others.
            order.Clear();

            for (int i = 0; i < iterations; i++) {
                finished = true;
                for (int j = 0; j < o.Count; j++) {
                    if (o[j] == null) {
                        continue;
                    }  
                    // An entry with no unresolved dependencies is scheduled, and removing its name
                    // at once lets later entries resolve in the same pass. Example: A = B + 1 and
                    // B = 1; the first pass skips A, schedules B and clears it from A, and the
                    // second pass schedules A, giving order 1, 0.
                    if (o[j].Count == 0) {
                        order.Add(j);
                        ClearVariables(o.KeyList[j], o);
                        o[j] = null;
                    }
                    // Any entry still present in a pass, even one scheduled just now, keeps
                    // finished false, so success is returned only by a pass that finds every entry
                    // gone.
                    finished = false;
                }
                if (finished) {
                    return "";
                }
            }
            // A cycle such as A = B and B = A never empties either dependency list, so the passes
            // run out and this message is returned.
            return "There are circular row or column calculations in your code.  Please revise your code to remove circular row or column assignments.";
        }


        /// <summary>
        /// This method removes all traces of the key in all of the list.
        /// </summary>
        private void ClearVariables(string name, DictionaryList<string, DictionaryList<string, string>> o) {
            // Only unresolved entries are touched; a resolved entry is null and skipped.
            for (int i = 0; i < o.Count; i++) {
                if (o[i] == null) {
                    continue;
                }

                if (o[i].ContainsKey(name)) {
                    o[i].RemoveByKey(name);
                }
            }
        }

        /// <summary>
        /// This method retusn the position of the column within the natural, underlying order.
        /// </summary>
        private int ResolveColumnPos(string option) {
            // COLUMN-defined names come after the options, options map to their own index, and an
            // unknown name falls back to 0. Example: options Y1, Y2 and column TOTAL give 1 for Y2
            // and 2 for TOTAL.
            int rc = 0;
            if (columnTable.ContainsKey(option)) {
                rc = columnTable[option] + options.Count;
            } else {
                rc = 0;
                for (int i = 0; i < options.Count; i++) {
                    if (option == options[i]) {
                        rc = i;
                        break;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// This method executes the program.
        /// </summary>
        private string Execute() {
            // Rows run first because COLUMN expressions read the option values the rows produce;
            // the first error message ends the run.
            string rc = ExecuteRegular();
            if (rc.Length > 0) {
                return rc;
            }
            return ExecuteColumn();
        }

        private string ExecuteRegular() {
            List<Token> stack = new List<Token>();
            List<Token> effectiveStack = new List<Token>();
            int v = 0;
            // This local columnCount limits row execution to the option columns; COLUMN-defined
            // columns are left to ExecuteColumn.
            int columnCount = options.Count;

            // Rows follow dependency order and each row's columns run left to right, so every row
            // a cell reads, and every earlier column PREVIOUS reads, already holds its result.
            foreach (int row in execOrder) {
                for (int column = 0; column < columnCount; column++) {
                    effectiveStack = codeStacks[row, column];
                    if (effectiveStack == null || effectiveStack.Count == 0) {
                        continue;
                    }
                    stack = new List<Token>();
                    try {
                        foreach (Token token in effectiveStack) {
                            switch (token.Type) {
                                case Token.NUMBER:
                                    stack.Add(token);
                                    break;
                                // A row reference reads the same column of the named row.
                                case Token.VARIABLE:
                                    v = variableTable[token.Text];
                                    token.Value = results[v, column];
                                    stack.Add(token);
                                    break;
                                // Binary operators write the result into the left operand's token
                                // and pop the right one, so a finished cell leaves one token
                                // holding its value. Example: postfix 2 3 4 + * leaves 2 and 7,
                                // then 14.
                                case Token.PLUS:
                                    stack[stack.Count - 2].Value += stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.MINUS:
                                    stack[stack.Count - 2].Value -= stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.MULTIPLY:
                                    stack[stack.Count - 2].Value *= stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                // Division by zero on doubles yields infinity or NaN rather than
                                // throwing, so such a value is stored in results, not reported.
                                case Token.DIVIDE:
                                    stack[stack.Count - 2].Value /= stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.POW:
                                    stack[stack.Count - 2].Value = Math.Pow(stack[stack.Count - 2].Value, stack[stack.Count - 1].Value);
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                // A unary minus flips the sign of the operand on top of the stack
                                // in place.
                                case Token.NEGATIVE:
                                    stack[stack.Count - 1].Value *= -1;
                                    break;
                                // PREVIOUS forms: bare PREVIOUS reads this row one column back,
                                // PREVIOUS n reads this row n columns back, PREVIOUS row reads
                                // that row one column back and PREVIOUS n row reads that row n
                                // columns back. Example: in column 3, PREVIOUS 2 reads column 1.
                                case Token.PREVIOUS:
                                    if (token.Tokens.Count == 1) {
                                        if (token.Tokens[0].Type == Token.VARIABLE) {
                                            v = variableTable[token.Tokens[0].Text];
                                            token.Value = results[v, column - 1];
                                            stack.Add(token);
                                        } else {
                                            // An offset larger than the column index gives a
                                            // negative index; the IndexOutOfRangeException is
                                            // caught below and returned as a program exception.
                                            token.Value = results[row, column - (int)token.Tokens[0].Value];
                                            stack.Add(token);
                                        }
                                    } else if (token.Tokens.Count == 2) {
                                        v = variableTable[token.Tokens[1].Text];
                                        token.Value = results[v, column - (int)token.Tokens[0].Value];
                                        stack.Add(token);
                                    } else {
                                        token.Value = results[row, column - 1];
                                        stack.Add(token);
                                    }
                                    break;
                            }
                        }
                        // The last token left on the stack holds the cell's value.
                        results[row, column] = stack[stack.Count - 1].Value;
                    } catch (Exception e) {
                        // Any exception, such as a row name in a PREVIOUS that is not in
                        // variableTable, stops execution and is returned as text; cells computed
                        // before it keep their values.
                        return "There was a program exception and the code could not be calculated.  The exception is: " + e.Message + NL;
                    }
                }
            }

            return "";
        }

        private string ExecuteColumn() {
            List<Token> stack = new List<Token>();
            List<Token> effectiveStack = new List<Token>();
            int v = 0;
            int from = 0;
            int to = 0;


            // Runs row by row and, within each row, the COLUMN-defined columns in dependency
            // order; column here is a columnList index, so options.Count is added to reach the
            // result column.
            for (int row = 0; row < rowCount; row++) {
                foreach (int column in execOrderColumns) {
                    effectiveStack = codeStacks[row, column + options.Count];
                    if (effectiveStack == null || effectiveStack.Count == 0) {
                        continue;
                    }
                    stack = new List<Token>();
                    try {
                        foreach (Token token in effectiveStack) {
                            switch (token.Type) {
                                case Token.NUMBER:
                                    stack.Add(token);
                                    break;
                                // A column name reads the value already stored in this row at its
                                // absolute position, whether that is an option or a computed
                                // column.
                                case Token.COLUMN_NAME:
                                    v = ResolveColumnPos(token.Text);
                                    token.Value = results[row, v];
                                    stack.Add(token);
                                    break;
                                case Token.PLUS:
                                    stack[stack.Count - 2].Value += stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.MINUS:
                                    stack[stack.Count - 2].Value -= stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.MULTIPLY:
                                    stack[stack.Count - 2].Value *= stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.DIVIDE:
                                    stack[stack.Count - 2].Value /= stack[stack.Count - 1].Value;
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.POW:
                                    stack[stack.Count - 2].Value = Math.Pow(stack[stack.Count - 2].Value, stack[stack.Count - 1].Value);
                                    stack.RemoveAt(stack.Count - 1);
                                    break;
                                case Token.NEGATIVE:
                                    stack[stack.Count - 1].Value *= -1;
                                    break;
                                // SUM adds this row's results between its two absolute positions,
                                // both ends included. Example: bounds 0 and 2 add the first three
                                // option columns. A range covering the column being computed reads
                                // that cell's present value, which is 0 after Compile.
                                case Token.SUM:
                                    from = (int)token.Tokens[0].Value;
                                    to = (int)token.Tokens[1].Value;
                                    token.Value = 0;
                                    for (v = from; v <= to; v++) {
                                        token.Value += results[row, v];
                                    }
                                    stack.Add(token);
                                    break;
                                // These token types contribute nothing to a column expression and
                                // are passed over.
                                case Token.VARIABLE:
                                    break;
                                case Token.COMMA:
                                    break;
                                case Token.ASSIGNMENT:
                                    break;
                            }
                        }
                        // The result goes into this row's cell for the column, after the options.
                        results[row, column + options.Count] = stack[stack.Count - 1].Value;
                    } catch (Exception e) {
                        return "There was a program exception and the code could not be calculated.  The exception is: " + e.Message + NL;
                    }
                }
            }

            return "";
        }

        public string BuildCsv() {
            string rc = "";
            // Row names are copied and bubble-sorted longest first, so BuildCsvRow replaces a long
            // name before any shorter name inside it: SALESTAX becomes a cell reference before
            // SALES is tried.
            string[] sortedList = new string[variableList.Count];
                
            int n;
            int i = 0;
            for (; i< variableList.Count; i++) {
                sortedList[i] = variableList[i];
            }

            for (i = 0; i < variableList.Count; i++) {
                n = variableList.Count - i - 1;
                for (int j = 0; j < n; j++) {
                    int k = j + 1;
                    if (sortedList[k].Length > sortedList[j].Length) { // sort based on descending length
                        // rc serves as the swap variable here and is reset before the rows are
                        // built.
                        rc = sortedList[k];
                        sortedList[k] = sortedList[j];
                        sortedList[j] = rc;
                    }
                }
            }

            rc = "";
            // Rows are written in definition order, one line per row, joined with the platform
            // newline.
            for (i = 0; i < variableList.Count; i++) {
                if (rc.Length > 0) {
                    rc += Environment.NewLine;
                }
                rc += BuildCsvRow(sortedList, i);
            }

            return rc;

        }

        public string BuildCsvRow(string[] sortedList, int row) {
            // Writes the row name, then one quoted formula per result column. Row i sits on
            // spreadsheet row i + 2, and result column j on letter j + 1, as column A holds the
            // names.
            string rc = ConvertForCsv(variableList[row]);
            string op = "";
            string r = (row + 2).ToString();

            for (int j = 0; j < columnCount; j++) {
                op = excelStacks[row, j];
                for (int k = 0; k < sortedList.Length; k++) {
                    // Named PREVIOUS forms are replaced before the bare name, so the name inside
                    // PREVIOUS2SALES is not turned into a cell reference first. Example: SALES on
                    // spreadsheet row 2 at result column 3: PREVIOUS2SALES becomes C2,
                    // PREVIOUSSALES becomes D2 and SALES becomes E2.
                    if (op.IndexOf(sortedList[k]) >= 0) {
                        // PREVIOUS n row and PREVIOUS row read that row n columns back, or one.
                        for (int n = 1; n <= 9; n++) {
                            op = op.Replace(Model.KEYWORD_PREVIOUS + n + sortedList[k], IndexToColumn(j + 1 - n) + excelVariableTable[sortedList[k]].ToString());
                        }
                        op = op.Replace(Model.KEYWORD_PREVIOUS + sortedList[k], IndexToColumn(j) + excelVariableTable[sortedList[k]].ToString());
                        op = op.Replace(sortedList[k], IndexToColumn(j+1) + excelVariableTable[sortedList[k]].ToString());
                    }
                }
                // The remaining PREVIOUS forms refer to this row: PREVIOUSn points n columns left
                // of the cell, and bare PREVIOUS, replaced only after the numbered forms, points
                // one column left.
                op = op.Replace("PREVIOUS1", IndexToColumn(j) + r);
                op = op.Replace("PREVIOUS2", IndexToColumn(j - 1) + r);
                op = op.Replace("PREVIOUS3", IndexToColumn(j - 2) + r);
                op = op.Replace("PREVIOUS4", IndexToColumn(j - 3) + r);
                op = op.Replace("PREVIOUS5", IndexToColumn(j - 4) + r);
                op = op.Replace("PREVIOUS6", IndexToColumn(j - 5) + r);
                op = op.Replace("PREVIOUS7", IndexToColumn(j - 6) + r);
                op = op.Replace("PREVIOUS8", IndexToColumn(j - 7) + r);
                op = op.Replace("PREVIOUS9", IndexToColumn(j - 8) + r);
                op = op.Replace(Model.KEYWORD_PREVIOUS, IndexToColumn(j) + r);
                // The row placeholder left by column references and SUM ranges becomes this row's
                // number, so a column formula points at cells in its own row.
                op = op.Replace(Model.ROW_TOKEN, r);
                rc = rc + "," + ConvertForCsv(op);
            }

            return rc;
        }

        static private string ConvertForCsv(string s) {
            // Wraps the field in quotes and doubles any inner quote, so A"B becomes "A""B" and a
            // comma inside a formula stays in one field.
            return "\"" + s.Replace("\"", "\"\"") + "\"";
        }

        private string IndexToColumn(int number) {
            // Maps 0 to A, 1 to B and so on as one letter, so it covers indexes 0 to 25.
            char c = (char)(65 + number);
            return c.ToString();
        }

        private string NameToColumn(string option) {
            for (int i = 0; i < options.Count; i++) {
                if (options[i] == option) {
                    // Option i maps to column letter B + i, as column A holds row names. A
                    // COLUMN-defined column follows the options; other names map to "A".
                    char c = (char)(66 + i);
                    return c.ToString();
                }
            }
            // Example: options Y1, Y2, Y3 and column TOTAL; TOTAL resolves to position 3 and so to
            // letter E.
            if (columnTable.ContainsKey(option)) {
                return IndexToColumn(ResolveColumnPos(option) + 1);
            }
            return "A";
        }
    }
}
