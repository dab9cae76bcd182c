/*
 * Tests the experiment model without any window: least-squares line and quadratic fits, marking of
 * numeric and text answers with a question set's score, agreement of a user's readings with a
 * correct table, the scoring of a drawn line against the fitted one, and JSON round trips of a
 * sweep table and a chart. Each test builds its own data. Table() supplies a shared fixed sweep
 * that several tests use as the correct readings.
 */
using Experiment;

namespace ScienceVirtualLab.Tests
{
    public class ExperimentModelTests
    {
        // x = 1..4, y = 2x + 1 (the correct readings)
        static SweepTable Table()
        {
            SweepTable table = new SweepTable();
            table.AddVariable(new ReadingItem("x", "Length", "m"));
            table.AddVariable(new ReadingItem("y", "Time", "s", 0, ConstantGroup.Gravity));
            // A range of 1 to 4 in steps of 1 gives four steps, x = 1, 2, 3 and 4.
            table.SetMinValue(1); table.SetMaxValue(4); table.SetStepValue(1);
            table.InitializeResults();
            // Rows are written only after InitializeResults; row i holds x = i + 1, so y is 3, 5,
            // 7 and 9.
            for (int i = 0; i < 4; i++) table.SetValue("y", i, 2 * (i + 1) + 1);
            return table;
        }

        [Fact]
        public void FitsRecoverKnownLines()
        {
            // a missing reading (float.MaxValue) is left out of the fit
            LinearFit line = new LinearFit(new[] { 0f, 1, 2, 3, 4 }, new[] { 1f, 3, 5, float.MaxValue, 9 });
            // The kept points (0,1), (1,3), (2,5) and (4,9) lie exactly on y = 2x + 1, so the
            // slope is 2, the intercept is 1 and the x-intercept is −1/2 = −0.5.
            Assert.Equal(2f, line.Slope(), 3);
            Assert.Equal(1f, line.Intercept(), 3);
            Assert.Equal(-0.5f, line.XIntercept(), 3);
            Assert.Equal(4f, line.MaxX);

            QuadraticFit quad = new QuadraticFit(new[] { 0f, 1, 2, 3, 4 }, new[] { 3f, 0, -1, 0, 3 }); // x² − 4x + 3
            // Coefficients come highest power first; rounding to three places absorbs float error
            // from the fit.
            Assert.Equal(new[] { 1f, -4f, 3f }, System.Array.ConvertAll(quad.Coefficients(), c => (float)System.Math.Round(c, 3)));
            // For (x − 1)(x − 3), Root1 is the larger root, 3; the vertex is at −b/2a = 4/2 = 2,
            // where the value is 4 − 8 + 3 = −1.
            Assert.Equal(3f, quad.Root1(), 3);
            Assert.Equal(1f, quad.Root2(), 3);
            Assert.Equal(2f, quad.VertexPosition(), 3);
            Assert.Equal(-1f, quad.ValueAtVertex(), 3);
        }

        [Fact]
        public void QuestionsMarkNumbersWithinThresholdAndTextAlternatives()
        {
            Question number = new Question { Type = CBT.QuestionType.SubObjNum, CorrectAnswer = "9.8", Threshold = 0.05f };
            number.UserAnswer = "9.5";
            // These asserts hold only if Threshold is a fraction of 9.8: 9.5 is about 3.1 % off
            // and passes, while 9.0 is about 8.2 % off and fails.
            Assert.True(number.IsCorrect());
            number.UserAnswer = "9.0";
            Assert.False(number.IsCorrect());
            number.UserAnswer = "";
            // An empty answer and a non-numeric answer are both marked wrong rather than throwing.
            Assert.False(number.IsCorrect());
            number.UserAnswer = "nine";
            Assert.False(number.IsCorrect());

            Question text = new Question { Type = CBT.QuestionType.SubObjText, CorrectAnswer = "Convex  converging" };
            text.UserAnswer = " converging.";
            // The test expects one word of the double-spaced answer, after trimming space and the
            // full stop, to be enough.
            Assert.True(text.IsCorrect());
            text.UserAnswer = "concave";
            Assert.False(text.IsCorrect());

            QuestionSet set = new QuestionSet();
            set.AddQuestion(number);
            set.AddQuestion(text);
            number.UserAnswer = "9.7";
            ResponseLog log = new ResponseLog(set);
            // 9.7 is about 1 % off and passes, while the text answer is still "concave"; this
            // gives one mark of two.
            Assert.Equal(1f, log.ScoreEarned());
            Assert.Equal(2f, log.TotalMarks());
        }

        [Fact]
        public void ReadingsAgreeWithinFivePercent()
        {
            SweepTable correct = Table();
            // The clone starts equal to the correct table, so row 3 keeps y = 9 and agrees.
            SweepTable user = correct.Clone();
            user.SetValueText("y", 0, "3.1");   // 3.3 % off: agrees
            user.SetValueText("y", 1, "6");     // 20 % off
            user.SetValueText("y", 2, "abc");   // not a number: cell emptied
            // Rows 0 and 3 agree and rows 1 and 2 do not, so two of four gives 0.5. Passing true
            // raises the result to 0.75.
            Assert.Equal(0.5f, user.ComputeAgreement(correct), 3);
            Assert.Equal(0.75f, user.ComputeAgreement(correct, true), 3);
        }

        [Fact]
        public void DrawnLineScoresAgainstTheFittedOne()
        {
            SweepTable table = Table();
            LineFit drawn = new LineFit("x", "y", LineShape.LINEAR);
            // With no drawn points the score is 0.
            Assert.Equal(0f, drawn.ComputeResidualError(table));   // nothing drawn
            drawn.SecondaryPoints = new List<PointF> { new PointF(0, 1), new PointF(5, 11) };
            // The points (0,1) and (5,11) give slope 2 and intercept 1, the fitted line itself, so
            // the score is full.
            Assert.Equal(1f, drawn.ComputeResidualError(table), 3);
            drawn.SecondaryPoints = new List<PointF> { new PointF(0, 1), new PointF(5, 12) };  // slope 2.2
            float off = drawn.ComputeResidualError(table);
            // A slope of 2.2 against 2 earns a partial score, above 0.5 but below full.
            Assert.InRange(off, 0.5f, 0.99f);
            drawn.SecondaryPoints = new List<PointF> { new PointF(0, 0), new PointF(5, 0) };
            // A flat line along zero scores nothing.
            Assert.Equal(0f, drawn.ComputeResidualError(table));
        }

        [Fact]
        public void TableAndGraphRoundTripThroughJson()
        {
            SweepTable table = new SweepTable();
            table.FromJson(Table().ToJson());
            // The value comes back as text, "9", and the variable keeps its constant group through
            // JSON.
            Assert.Equal("9", table.GetValueText("y", 3));
            Assert.Equal(ConstantGroup.Gravity, table.FindVariable("y").Group);

            Chart2 chart = new Chart2(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("x", "y") }, new List<LineShape> { LineShape.QUADRATIC });
            chart.Items[0].GraphPoints = new List<PointF> { new PointF(1, 3), new PointF(2, 5) };
            chart.Items[0].HasSlope = true;
            Chart2 copy = new Chart2();
            copy.LoadFromJson(chart.ToJson());
            LineFit line = copy.Items[0];
            // Only the flags that were set survive the round trip: HasSlope is true and
            // HasIntercept stays false.
            Assert.True(line.IsQuadratic() && line.HasSlope && !line.HasIntercept);
            Assert.Equal(new PointF(2, 5), line.GraphPoints[1]);
            Assert.Empty(line.SlopePoints);
            // The label puts the y variable's quantity against the x variable's quantity.
            Assert.Equal("Time against Length", chart.FormatRangeLabel(Table()));
        }
    }
}
