/*
 * Checks the optics experiments that QuizItemFactory builds for numbers 6 to 11. Each test has the
 * factory make one from its scene file and passes it through Run. Run loads it, pushes its first
 * variable to that variable's maximum, flags it changed, draws a 500 by 400 bitmap and clones the
 * sweep table. The test then compares row 0 of chosen columns, and the extra values, against
 * figures worked out with Snell's law and prism geometry. One further test checks which experiment
 * type each number from 1 to 11 gives and what number 12 falls back to.
 */
using Experiments;

namespace ScienceVirtualLab.Tests
{
    // Optics 6-11: each made as QuizItemFactory makes it, loaded, moved, measured and drawn.
    public class OpticsExperimentTests2
    {
        // Load, move the first slider to its top, show the measuring aids and draw.
        static SweepTable Run(ExperimentBase lab)
        {
            lab.LoadFile();
            ReadingItem slider = lab.GetGraph().GetVariableByName(lab.GetGraph().VariableNames[0]);
            // Setting Value to Max puts the run at the top of the slider's range, and every
            // expected figure below is worked for that setting.
            slider.Value = slider.Max;
            // The order is value first, then the changed flag, then the drawing, and the table is
            // cloned last, after the draw.
            lab.SetIsChanged(true);
            // The bitmap is disposed at once. Only its width is checked, as proof that drawing at
            // the requested size returned without throwing.
            using (Bitmap bitmap = lab.CreateBitmap(500, 400))
            {
                Assert.Equal(500, bitmap.Width);
            }
            return lab.CloneTable();
        }

        /// <summary>
        /// Reads one value, the column named key at the given row index. Every test here reads only
        /// row 0.
        /// </summary>
        static float Cell(SweepTable table, string key, int row) => table.GetResults()[key][row];

        /// <summary>
        /// Converts degrees to radians for Math.Sin. For example, Sin(30) is 0.5 within
        /// floating-point error.
        /// </summary>
        static double Sin(double degrees) => Math.Sin(degrees * Math.PI / 180);

        [Fact]
        public void QuizItemFactoryMakesTheElevenOpticsExperimentsByNumber()
        {
            // Ordered by factory number, so index n - 1 holds the type expected for number n.
            Type[] types = { typeof(ThinLensExperiment), typeof(ThinLensExperiment2), typeof(QuadraticLensExperiment),
                typeof(MirrorReflectionExperiment), typeof(ThinLensExperiment3), typeof(ReflectionExperiment),
                typeof(RefractionExperiment), typeof(RefractionDiagram), typeof(PrismRefraction), typeof(PrismDiagram), typeof(PrismExperiment) };
            for (int n = 1; n <= 11; n++)
            {
                Assert.IsType(types[n - 1], QuizItemFactory.CreateQuizItem(n, "x.svg"));
            }
            // A number past 11 is expected to give ThinLensExperiment, the same type as number 1.
            Assert.IsType<ThinLensExperiment>(QuizItemFactory.CreateQuizItem(12, "x.svg"));
        }

        [Fact]
        public void GlassBlockSinIAgainstSinRGivesIndex()
        {
            ExperimentBase lab = QuizItemFactory.CreateQuizItem(6, Scene("optics", "GlassBlockIndex_6"));
            SweepTable table = Run(lab);
            // Expected sin r is cos 35 / 1.6, which is the same as sin 55 / 1.6. That is about
            // 0.819 / 1.6 = 0.512, checked to two decimal places.
            double sinR = Math.Cos(35 * Math.PI / 180) / 1.6;
            Assert.Equal(sinR, Cell(table, StringTable.GetString1339(), 0), 2);
            // shift along the face = thickness * tan r (6 cm block)
            Assert.Equal(6 * Math.Tan(Math.Asin(sinR)), Cell(table, StringTable.GetString247(), 0), 1);
            // The index taken from extra value 0 must match the 1.6 used in the expected figures,
            // to two decimal places.
            Assert.Equal(1.6f, lab.GetExtraValues()[0], 2);
        }

        [Fact]
        public void GlassBlockCircleConstructionGivesIndex()
        {
            ExperimentBase lab = QuizItemFactory.CreateQuizItem(7, Scene("optics", "GlassBlockCircle_7"));
            SweepTable table = Run(lab);
            // 2.4 times sin 25 is 2.4 x 0.4226, about 1.014. The next line divides it by 1.6 for
            // about 0.634, so the two columns differ by the index.
            Assert.Equal(2.4 * Sin(25), Cell(table, StringTable.GetString304(), 0), 2);
            Assert.Equal(2.4 * Sin(25) / 1.6, Cell(table, StringTable.GetString247(), 0), 2);
            Assert.Equal(1.6f, lab.GetExtraValues()[0], 2);
        }

        [Fact]
        public void BlockRayDiagramGivesIndex()
        {
            ExperimentBase lab = QuizItemFactory.CreateQuizItem(8, Scene("optics", "BlockRayDiagram_8"));
            SweepTable table = Run(lab);
            // sin 10 is 0.1736, and divided by 1.6 it is 0.1085, so r is about 0.1087 radians (6.2
            // degrees), as Math.Asin returns radians.
            double r = Math.Asin(Sin(10) / 1.6);
            // 2 x 6 x tan r is about 1.309 and 2 x 6 x sin r is about 1.302, each checked to two
            // decimal places.
            Assert.Equal(2 * 6 * Math.Tan(r), Cell(table, StringTable.iwq(), 0), 2);
            Assert.Equal(2 * 6 * Math.Sin(r), Cell(table, StringTable.jkl(), 0), 2);
            Assert.Equal(1.6f, lab.GetExtraValues()[0], 2);
        }

        [Fact]
        public void PrismMinimumDeviationGivesIndex()
        {
            ExperimentBase lab = QuizItemFactory.CreateQuizItem(9, Scene("optics", "PrismMinimumDeviation_9"));
            SweepTable table = Run(lab);
            // surface angle 15: i = 75, r = asin(sin 75 / 1.5), e = asin(1.5 sin(60 - r)), D = i + e - 60
            double r = Math.Asin(Sin(75) / 1.5) * 180 / Math.PI;
            double e = Math.Asin(1.5 * Sin(60 - r)) * 180 / Math.PI;
            Assert.Equal(e, Cell(table, StringTable.jcu(), 0), 1);
            // D = 75 + 30.7 - 60, which is about 45.7 degrees, checked to one decimal place.
            Assert.Equal(75 + e - 60, Cell(table, StringTable.iwq(), 0), 1);
            // Precision 1 means the index need only match 1.5 at one decimal place.
            Assert.Equal(1.5f, lab.GetExtraValues()[0], 1);
        }

        [Fact]
        public void PrismRayDiagramGivesApexAngle()
        {
            ExperimentBase lab = QuizItemFactory.CreateQuizItem(10, Scene("optics", "PrismRayDiagram_10"));
            SweepTable table = Run(lab);
            // Exact float equality is used because these readings are whole degrees. A deviation
            // of 110 and an angle sum of 10 are expected, with 60 in extra value 0.
            Assert.Equal(110f, Cell(table, StringTable.DeviationKey(), 0));
            Assert.Equal(10f, Cell(table, StringTable.AngleSumKey(), 0));
            Assert.Equal(60f, lab.GetExtraValues()[0], 1);
        }

        [Fact]
        public void PrismByPinsGivesInterceptOfSixty()
        {
            ExperimentBase lab = QuizItemFactory.CreateQuizItem(11, Scene("optics", "PrismPins_11"));
            SweepTable table = Run(lab);
            // These readings are compared exactly. Of the two extra values, index 0 must be
            // exactly 0 and index 1 about 60.
            Assert.Equal(70f, Cell(table, StringTable.GetDeviationColumnKey(), 0));
            Assert.Equal(25f, Cell(table, StringTable.GetAngleColumnKey(), 0));
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(0f, results[0]);
            Assert.Equal(60f, results[1], 1);
        }
    }
}
