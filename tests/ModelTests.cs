/*
 * Exercises Model from end to end. Each test fills Options with the option columns (such as Y1 to
 * Y4), assigns Code, and calls Solve. It then checks one of two outcomes: an empty result string
 * plus numbers in Results, or an exact error message plus ErrorLineNumbers. The helpers Solved and
 * Row are shared across tests. Row reads one named row across ColumnCount, which here is the
 * options followed by each declared COLUMN in the order it appears. Other tests cover circular
 * definitions, an XML save and load round trip, and the spreadsheet formulas BuildCsv emits.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Solrator.Tests
{
    [TestFixture]
    public class ModelTests
    {
        /// <summary>
        /// Builds and solves a model and fails the test unless Solve returns an empty string, which
        /// every test here treats as success; Options go in before Code and Solve, since they fix
        /// the model's columns.
        /// </summary>
        static Model Solved(string code, params string[] options)
        {
            Model model = new Model();
            model.Options.AddRange(options);
            model.Code = code;
            Assert.AreEqual("", model.Solve());
            return model;
        }

        static double[] Row(Model model, string name)
        {
            // The row index comes from the order rows appear in the code, and the same index
            // addresses Results.
            int row = model.Rows.IndexOf(name);
            double[] values = new double[model.ColumnCount];
            for (int c = 0; c < values.Length; c++)
                values[c] = Math.Round(model.Results[row, c], 6);
            return values;
        }

        [Test]
        public void SolveRunsEveryPartOfTheLanguage()
        {
            // Each row has six values: Y1 to Y4, then TOTAL and HALF. In UNITS, FOR 2 repeats 20
            // into two columns, giving 10, 20, 20, 40. MIX is -(5) * 4 / 4 - -1 = -4, so power and
            // division bind tighter than the unary minus's result subtraction. Names are
            // case-insensitive, so price becomes PRICE.
            Model model = Solved(
                "COMMENT a small plan\n" +
                "price = 2\n" +
                "UNITS = 10, 20 FOR 2, 40\n" +
                "SALES = PRICE * UNITS COMMENT per year\n" +
                "\n" +
                "GROWTH = 1, PREVIOUS + 1\n" +
                "LAG = 0, PREVIOUS SALES + 0\n" +
                "BACK = 5, 6, PREVIOUS 2 + 0\n" +
                "BACKROW = 0, 0, PREVIOUS 2 SALES\n" +
                "MIX = -(2 + 3) * 2 ^ 2 / 4 - -1\n" +
                "COLUMN TOTAL = SUM Y1 THROUGH Y4\n" +
                "COLUMN HALF = TOTAL / 2",
                "Y1", "Y2", "Y3", "Y4");

            CollectionAssert.AreEqual(new[] { "TOTAL", "HALF" }, model.Columns);
            CollectionAssert.AreEqual(new double[] { 2, 2, 2, 2, 8, 4 }, Row(model, "PRICE"));
            CollectionAssert.AreEqual(new double[] { 10, 20, 20, 40, 90, 45 }, Row(model, "UNITS"));
            CollectionAssert.AreEqual(new double[] { 20, 40, 40, 80, 180, 90 }, Row(model, "SALES"));
            // A bare PREVIOUS reads the same row one column back, so 1 then 1 + 1, 2 + 1, 3 + 1.
            CollectionAssert.AreEqual(new double[] { 1, 2, 3, 4, 10, 5 }, Row(model, "GROWTH"));
            // PREVIOUS SALES reads SALES one column back, so Y3 gets Y2's 40 and Y4 gets Y3's 40.
            CollectionAssert.AreEqual(new double[] { 0, 20, 40, 40, 100, 50 }, Row(model, "LAG"));
            // PREVIOUS 2 reaches two columns back in the same row, so Y3 repeats Y1's 5 and Y4
            // repeats Y2's 6.
            CollectionAssert.AreEqual(new double[] { 5, 6, 5, 6, 22, 11 }, Row(model, "BACK"));
            CollectionAssert.AreEqual(new double[] { 0, 0, 20, 40, 60, 30 }, Row(model, "BACKROW"));
            // TOTAL sums Y1 through Y4 for every row, and HALF reads that row's TOTAL, so -16 then
            // -8.
            CollectionAssert.AreEqual(new double[] { -4, -4, -4, -4, -16, -8 }, Row(model, "MIX"));
        }

        /// <summary>
        /// A minus right after an operator or an opening parenthesis must negate rather than
        /// subtract; the last case shows 5 - (2 - 3) still subtracts, giving 6.
        /// </summary>
        [TestCase("a = (-3) * 2", -6)]
        [TestCase("a = 2 * (-3 + 1)", -4)]
        [TestCase("a = 5 - (2 - 3)", 6)]
        public void MinusIsANegationAfterAnOperatorOrOpenParenthesis(string code, double expected)
        {
            Assert.AreEqual(expected, Solved(code, "Y1").Results[0, 0]);
        }

        /// <summary>
        /// With only Y1 and Y2 as options, the last case's third value has no column to land in.
        /// Each message is compared character for character, including its spacing.
        /// </summary>
        [TestCase("a = 1\nb = zz", "Row name, ZZ, is not defined. Error line 2.", 2)]
        [TestCase("a = 1\nCOLUMN T = SUM Y1 THROUGH Y9", "Column name, Y9, is not defined. Error line 2.", 2)]
        [TestCase("a = 1\na = 2", "The variable, A, is already defined.  Error line 2.", 2)]
        [TestCase("COLUMN Y1 = 1", "The column name, Y1, is already defined.  Error line 1.", 1)]
        [TestCase("a = 1 + * 2", "Invalid syntax in line 1.", 1)]
        [TestCase("a = 1, PREVIOUS 2", "The PREVIOUS statement is FOR <count> <expression>.  There is no expression in line 1.", 1)]
        [TestCase("a = 1 FOR", "The FOR statement is <expression> FOR <count>.  There is an error in the <count> location in line 1.", 1)]
        [TestCase("a = 1\n5", "Invalid syntax in line 2.", 2)]
        [TestCase("a = 1, 2, 3", "You are trying to access a column that is outside the model configuration in line 1.", 1)]
        public void SolveReportsTheErrorAndItsLine(string code, string message, int line)
        {
            Model model = new Model();
            model.Options.AddRange(new[] { "Y1", "Y2" });
            model.Code = code;
            Assert.AreEqual(message, model.Solve());
            CollectionAssert.AreEqual(new[] { line }, model.ErrorLineNumbers);
        }

        [Test]
        public void SolveRunsWhatARowOrColumnReadsFirst()
        {
            // LAG reads SALES before SALES is defined, and BOTH sums FIRST and LAST before they
            // are declared. Solve therefore evaluates by dependency, while the column order stays
            // as declared: Y1, Y2, BOTH, FIRST, LAST.
            Model model = Solved(
                "LAG = 0, PREVIOUS SALES + 0\n" +
                "SALES = 10, 20\n" +
                "COLUMN BOTH = SUM FIRST THROUGH LAST\n" +
                "COLUMN FIRST = Y1\n" +
                "COLUMN LAST = Y2",
                "Y1", "Y2");
            // FIRST copies Y1's 0 and LAST copies Y2's 10, so BOTH is 0 + 10 = 10.
            CollectionAssert.AreEqual(new double[] { 0, 10, 10, 0, 10 }, Row(model, "LAG"));
            CollectionAssert.AreEqual(new double[] { 10, 20, 30, 10, 20 }, Row(model, "SALES"));
        }

        [Test]
        public void NamesMayHoldKeywordsAndARowMayBeLeftEmpty()
        {
            // FORECAST, SUMMARY, PREVIOUSLY and COLUMNS contain the keywords FOR, SUM, PREVIOUS
            // and COLUMN, yet must still parse as plain names. A row with nothing after = solves
            // to zeros.
            Model model = Solved(
                "EMPTY =\n" +
                "FORECAST = 1, PREVIOUS + 1\n" +
                "SUMMARY = FORECAST * 2\n" +
                "PREVIOUSLY = FORECAST\n" +
                "NONE =\n" +
                "COLUMN COLUMNS = SUM Y1 THROUGH Y2",
                "Y1", "Y2");
            CollectionAssert.AreEqual(new double[] { 0, 0, 0 }, Row(model, "EMPTY"));
            CollectionAssert.AreEqual(new double[] { 2, 4, 6 }, Row(model, "SUMMARY"));
            CollectionAssert.AreEqual(new double[] { 1, 2, 3 }, Row(model, "PREVIOUSLY"));
            CollectionAssert.AreEqual(new double[] { 0, 0, 0 }, Row(model, "NONE"));
        }

        [Test]
        public void SolveRefusesCircularDefinitions()
        {
            // The same Model is solved twice with new Code, so a second Solve must not be blocked
            // by the first one's rows; rows cycle first, then columns.
            Model model = new Model();
            model.Options.Add("Y1");
            model.Code = "a = b + 1\nb = a + 1";
            StringAssert.StartsWith("There are circular row or column calculations", model.Solve());
            model.Code = "a = 1\nCOLUMN P = Q\nCOLUMN Q = P";
            StringAssert.StartsWith("There are circular row or column calculations", model.Solve());
        }

        [Test]
        public void SaveXmlAndLoadXmlRoundTrip()
        {
            string dir = Path.Combine(Path.GetTempPath(), "solrator-model-tests");
            Directory.CreateDirectory(dir);
            // The model's own path helpers split on backslashes; MONO_IOMAP=all maps them here.
            string file = dir.Replace('/', '\\') + "\\Plan.nlp";
            Model model = new Model();
            model.Name = "Plan";
            model.Description = "Two years";
            // SALES doubles its previous value, so after reloading, Y2 must be 100 * 2 = 200. This
            // proves Code and Options survived the file.
            model.Code = "SALES = 100, PREVIOUS * 2";
            model.Options.AddRange(new[] { "Y1", "Y2" });
            model.SaveXml(file);

            Model loaded = new Model();
            loaded.LoadXml(file);
            Assert.AreEqual("Plan", loaded.Name);
            Assert.AreEqual("Two years", loaded.Description);
            Assert.AreEqual(model.Code, loaded.Code);
            CollectionAssert.AreEqual(model.Options, loaded.Options);
            Assert.AreEqual("", loaded.Solve());
            Assert.AreEqual(200, loaded.Results[0, 1]);
        }

        [Test]
        public void BuildCsvWritesSpreadsheetFormulas()
        {
            // The CSV starts rows at 2 and columns at B for Y1. PREVIOUS becomes the cell to the
            // left, and PREVIOUS SALES or PREVIOUS 2 SALES point into SALES's row 2. A SUM column
            // becomes a range, and H refers to T's cell E. Lines are joined by Environment.NewLine
            // with no trailing break.
            Model model = Solved(
                "SALES = 1, PREVIOUS + 1\n" +
                "COST = SALES * 2\n" +
                "LAG = 0, PREVIOUS SALES + 0\n" +
                "BACK = 0, 0, PREVIOUS 2 SALES\n" +
                "COLUMN T = SUM Y1 THROUGH Y3\n" +
                "COLUMN H = T / 2",
                "Y1", "Y2", "Y3");
            Assert.AreEqual(string.Join(Environment.NewLine, new[] {
                "\"SALES\",\"=1\",\"=B2+1\",\"=C2+1\",\"=SUM(B2:D2)\",\"=E2/2\"",
                "\"COST\",\"=B2*2\",\"=C2*2\",\"=D2*2\",\"=SUM(B3:D3)\",\"=E3/2\"",
                "\"LAG\",\"=0\",\"=B2+0\",\"=C2+0\",\"=SUM(B4:D4)\",\"=E4/2\"",
                "\"BACK\",\"=0\",\"=0\",\"=B2\",\"=SUM(B5:D5)\",\"=E5/2\"" }),
                model.BuildCsv());
        }
    }
}
