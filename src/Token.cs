/*
 * Holds one lexical unit of the grid language: its text, source line, type code, numeric value and
 * operator precedence, plus child tokens for keyword arguments. The text constructor upper-cases
 * the fragment and classifies it; the copy constructor also copies the child tokens. Model then
 * retypes tokens as names resolve, adds paren depth to precedence, moves arguments into Tokens and
 * writes intermediate results into Value during execution.
 */
using System;
using System.Collections.Generic;

namespace Solrator {
    /// <summary>
    /// summary description for Token
    /// </summary>
    public partial class Token {
        // constants
        public const int STRING = 0;
        public const int NUMBER = 2;
        public const int DOCUMENT_NAME = 1;
        /// <summary>
        /// DOCUMENT_NAME, VARIABLE and VARIABLE_DEFINITION each have their own value, so type
        /// checks tell them apart.
        /// </summary>
        public const int VARIABLE = 3;
        public const int VARIABLE_DEFINITION = 21;
        /// <summary>
        /// Type codes compared by Model; several, such as NEGATIVE, VARIABLE and COLUMN_NAME, are
        /// only ever set by Model after IdentifyToken has run.
        /// </summary>
        public const int COMMA = 4; 
        public const int PLUS = 5;
        public const int MINUS = 6;
        public const int MULTIPLY = 7;
        public const int DIVIDE = 8;
        public const int POW = 9; 
        public const int NEGATIVE = 10; 
        public const int OPEN_PAREN = 11;
        public const int CLOSE_PAREN = 12; 
        public const int PREVIOUS = 14; 
        public const int FOR = 15; 
        public const int THROUGH = 16; 
        public const int COLUMN = 17; 
        public const int SUM = 18; 
        public const int ASSIGNMENT = 19; 
        public const int COLUMN_NAME = 20;

        // Members
        int line;
        int type;
        string text;
        double value;
        /// <summary>
        /// Binding strength read by Model.CreateExecutionStack; higher values are applied first.
        /// </summary>
        int precidence;
        int user;
        /// <summary>
        /// Arguments moved in by Model: the FOR count, the PREVIOUS offset and row name, and the
        /// SUM bounds.
        /// </summary>
        List<Token> tokens;

        // Accessors
        public int Type {
            get { return type; }
            set { type = value; }
        }
        public string Text {
            get { return text; }
            set { text = value; }
        }

        public double Value {
            get { return value; }
            set { this.value = value; }
        }

        public int Precidence {
            get { return precidence; }
            set { precidence = value; }
        }

        public int User {
            get { return user; }
            set { user = value; }
        }

        public List<Token> Tokens {
            get { return tokens; }
            set { tokens = value; }
        }

        /// <summary>
        /// Constructor method
        /// </summary>
        public Token(int l, string t) {
            line = l;
            text = t;
            tokens = new List<Token>();
            IdentifyToken();
        }

        /// <summary>
        /// Constructor method
        /// </summary>
        public Token(Token o) {
            // Child tokens are copied recursively, so the copy's arguments can change Value
            // without touching the original's.
            line = o.line;
            type = o.type;
            text = o.text;
            value = o.value;
            precidence = o.precidence;
            user = o.user;
            tokens = new List<Token>();
            foreach (Token token in o.tokens) {
                this.tokens.Add(new Token(token));
            }
        }

        /// <summary>
        /// This method identifies the type of token this is
        /// </summary>
        private void IdentifyToken() {
            // Upper-casing makes names and keywords case-insensitive, and row and column names are
            // stored in this form.
            text = text.ToUpper();
            type = STRING;
            precidence = 5;
            value = 0;

            try {
                // Numbers are tried first, so a fragment such as 1E3 becomes the number 1000
                // rather than a name; double.Parse follows the current culture's number format.
                value = double.Parse(text);
                type = NUMBER;
                return;
            } catch {
            }

            // A match at the start, not Equals, because the PREVIOUS token also carries its offset
            // and row name until Model splits them off; a name such as PREVIOUSLY is no keyword.
            if (System.Text.RegularExpressions.Regex.IsMatch(text, "^" + Model.KEYWORD_PREVIOUS + "(?![A-Z_])")) {
                type = PREVIOUS;
            } else if (text.Equals(Model.KEYWORD_FOR)) {
                type = FOR;
            } else if (text.Equals(Model.KEYWORD_THROUGH)) {
                type = THROUGH;
            } else if (text.Equals(Model.KEYWORD_COLUMN)) {
                type = COLUMN;
            } else if (text.Equals(Model.KEYWORD_SUM)) {
                type = SUM;
            } else if (text.Equals(",")) {
                type = COMMA;
            } else if (text.Equals("=")) {
                type = ASSIGNMENT;
            } else if (text.Equals("+")) {
                type = PLUS;
                // Precedence grows from 5 for plus and minus to 6 for multiply and divide and 7
                // for power; every other token keeps the default 5.
                precidence = 5;
            } else if (text.Equals("-")) {
                type = MINUS;
                precidence = 5;
            } else if (text.Equals("*")) {
                type = MULTIPLY;
                precidence = 6;
            } else if (text.Equals("/")) {
                type = DIVIDE;
                precidence = 6;
            } else if (text.Equals("^")) {
                type = POW;
                precidence = 7;
            } else if (text.Equals("(")) {
                type = OPEN_PAREN;
                // Paren precedence 11 is also the amount Model adds or removes from the running
                // depth for each paren.
                precidence = 11;
            } else if (text.Equals(")")) {
                type = CLOSE_PAREN;
                precidence = 11;
            }
        }
    }
}
