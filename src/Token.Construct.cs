/*
 * Defines integer token-type and precedence codes, and the Construct overloads that set every
 * field of a Token. The line-and-text overload classifies the text itself: operators get a type
 * and a precedence, keywords get a type only, and anything else is tried as a number. The copy
 * overload rebuilds the child list, while the remaining overloads take type and precedence from
 * the caller.
 */
using System;
using System.Collections.Generic;

namespace Solrator
{
    /// <summary>
    /// Represents an element of an expression.
    /// </summary>
    public partial class Token
    {
        #region Members
        #region Precidence Enumerables
        /// <summary>
        /// Addition and subtraction share level 3 and multiplication and division share 4, so each
        /// pair ranks equal; parentheses sit far above at 10, and keywords keep PRECIDENCE_NONE.
        /// </summary>
        public const int PRECIDENCE_NONE = 0;
        public const int PRECIDENCE_ASSIGN = 1;
        public const int PRECIDENCE_COMMA = 2;
        public const int PRECIDENCE_ADDITION = 3;
        public const int PRECIDENCE_SUBTRACTION = 3;
        public const int PRECIDENCE_MULTIPLICATION = 4;
        public const int PRECIDENCE_DIVISION = 4;
        public const int PRECIDENCE_POWER = 5;
        public const int PRECIDENCE_NEGATION = 6;
        public const int PRECIDENCE_PARENTHESIS = 10;
        #endregion

        #region Token Type Enumerables
        /// <summary>
        /// Codes run 0 through 21 without gaps; TOKEN_UNDEFINED is what Construct(line, text)
        /// leaves when the text matches no operator or keyword and does not parse as a number.
        /// </summary>
        public const int TOKEN_UNDEFINED = 0;
        public const int TOKEN_COMMAND = 1;
        public const int TOKEN_VALUE = 2;
        public const int TOKEN_VARIABLE = 3;
        public const int TOKEN_COMMA = 4;
        public const int TOKEN_ADDITION = 5;
        public const int TOKEN_SUBTRACTION = 6;
        public const int TOKEN_MULTIPLICATION = 7;
        public const int TOKEN_DIVISION = 8;
        public const int TOKEN_POWER = 9;
        public const int TOKEN_NEGATION = 10;
        public const int TOKEN_PARENTHESIS_OPEN = 11;
        public const int TOKEN_PARENTHESIS_CLOSE = 12;
        public const int TOKEN_COMMENT = 13;
        public const int TOKEN_PREVIOUS = 14;
        public const int TOKEN_FOR = 15;
        public const int TOKEN_THROUGH = 16;
        public const int TOKEN_COLUMN = 17;
        public const int TOKEN_SUM = 18;
        public const int TOKEN_ASSIGN = 19;
        public const int TOKEN_OPTION = 20;
        public const int TOKEN_SEPARATOR = 21;
        #endregion

        #endregion

        #region Construction
        #region Constructors
        public Token() { Construct(); }
        public Token(Int32 line, Char text, Int32 type, Int32 precidence) { Construct(line, text, type, precidence); }
        public Token(Int32 line, String text, Int32 type, Int32 precidence) { Construct(line, text, type, precidence); }
        #endregion

        #region Construct
        /// <summary>
        /// Default Constructor
        /// </summary>
        public void Construct()
        {
            this.text = "";
            this.type = TOKEN_UNDEFINED;
            this.precidence = PRECIDENCE_NONE;
            this.value = 0.0;
            this.line = 0;
            // Each Construct overload allocates a new child list, so tokens is non-null once any
            // of them has run.
            this.tokens = new List<Token>();
        }

        /// <summary>
        /// Duplicates a token.
        /// </summary>
        public void Construct(Token o)
        {
            this.text = o.text;
            this.type = o.type;
            this.precidence = o.precidence;
            this.value = o.value;
            this.line = o.line;
            // Each child is passed to new Token(token) rather than added as is, so the copy's list
            // holds different objects from the original's.
            this.tokens = new List<Token>();
            foreach (var token in o.tokens)
                this.tokens.Add(new Token(token));
        }

        public void Construct(Int32 line, String text)
        {
            // All fields are reset before matching, so text that matches nothing and fails to
            // parse yields TOKEN_UNDEFINED, PRECIDENCE_NONE and value 0.0, with the text kept.
            this.line = line; this.text = text; this.type = TOKEN_UNDEFINED; this.precidence = PRECIDENCE_NONE; this.value = 0.0;
            this.tokens = new List<Token>();
            // Matching is exact and case-sensitive, so "sum" falls through to the numeric parse;
            // only the PREVIOUS test accepts a prefix, so "PREVIOUS3" becomes TOKEN_PREVIOUS with
            // its full text kept.
            if (text == "-") { this.type = TOKEN_SUBTRACTION; this.precidence = PRECIDENCE_SUBTRACTION; } else
            if (text == "+") { this.type = TOKEN_ADDITION; this.precidence = PRECIDENCE_ADDITION; } else
            if (text == "*") { this.type = TOKEN_MULTIPLICATION; this.precidence = PRECIDENCE_MULTIPLICATION; } else
            if (text == "/") { this.type = TOKEN_DIVISION; this.precidence = PRECIDENCE_DIVISION; } else
            if (text == ",") { this.type = TOKEN_COMMA; this.precidence = PRECIDENCE_COMMA; } else
            if (text == "^") { this.type = TOKEN_POWER; this.precidence = PRECIDENCE_POWER; } else
            if (text == "=") { this.type = TOKEN_ASSIGN; this.precidence = PRECIDENCE_ASSIGN; } else
            if (text == "(") { this.type = TOKEN_PARENTHESIS_OPEN; this.precidence = PRECIDENCE_PARENTHESIS; } else
            if (text == ")") { this.type = TOKEN_PARENTHESIS_CLOSE; this.precidence = PRECIDENCE_PARENTHESIS; } else
            if (text == "COLUMN") { this.type = TOKEN_COLUMN; } else
            if (text == "FOR") { this.type = TOKEN_FOR; } else
            if (text.StartsWith("PREVIOUS")) { this.type = TOKEN_PREVIOUS; } else
            if (text == "SUM") { this.type = TOKEN_SUM; } else
            if (text == "THROUGH") { this.type = TOKEN_THROUGH; } else
            {
                // Double.Parse follows the current culture; with a dot as decimal separator, "2.5"
                // gives value 2.5 and TOKEN_VALUE, while "x" throws, the exception is swallowed
                // and the token stays undefined.
                try { this.value = Double.Parse(text); this.type = TOKEN_VALUE; }
                catch { }
            }
        }

        /// <summary>
        /// These overloads trust the given type and precedence and never parse, so value stays 0.0
        /// even for a TOKEN_VALUE token.
        /// </summary>
        public void Construct(Int32 line, Char text, Int32 type, Int32 precidence) { this.line = line; this.text = text.ToString(); this.type = type; this.precidence = precidence; this.value = 0.0; this.tokens = new List<Token>(); }
        public void Construct(Int32 line, String text, Int32 type, Int32 precidence) { this.line = line; this.text = text; this.type = type; this.precidence = precidence; this.value = 0.0; this.tokens = new List<Token>(); }
        #endregion

        #endregion

        #region Accessors
        public Int32 Line { get { return this.line; } set { this.line = value; } }
        #endregion
    }
}
