/*
 * Builds mechanics experiments 2 to 6 from their scene files and checks their result tables and
 * extra values against worked physics at the default settings. Loaded runs LoadFile, a short timed
 * run and one render, in that order, before a test reads anything. The theory compares PNG bytes
 * of a drawing made before a run with one made after ten frames, to tell a level rule from one
 * that tipped.
 */
using System.Drawing.Imaging;
using Experiments;

namespace ScienceVirtualLab.Tests
{
    // Mechanics experiments 2-6: made as PlotFactory makes them, drawn from their scenes, tables and results at the defaults.
    public class MechanicsExperimentTests1
    {
        /// <summary>
        /// LoadFile must come first; OnBeforeRender then starts a run, five OnAfterRender calls
        /// advance it, and the 400×400 render is thrown away.
        /// </summary>
        static T Loaded<T>(T lab) where T : ExperimentBase
        {
            lab.LoadFile();
            lab.OnBeforeRender();
            for (int i = 0; i < 5; i++) lab.OnAfterRender();
            lab.CreateBitmap(400, 400).Dispose();
            return lab;
        }

        /// <summary>
        /// Encoding to PNG bytes lets two drawings be compared exactly with SequenceEqual.
        /// </summary>
        static byte[] Png(ExperimentBase lab)
        {
            using (Bitmap bitmap = lab.CreateBitmap(400, 400))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// GetResults maps a column key to its list of values; row picks the entry, 0 being the
        /// first row.
        /// </summary>
        static float Column(SweepTable table, string key, int row) => table.GetResults()[key][row];

        [Fact]
        public void HookesLawGivesSpringConstant()
        {
            var lab = Loaded(new MassSpringExperiment(Scene("mechanics", "HookesLaw_2")));
            // The variable at index 0 is set to 200 and UpdateView is called before the table is
            // cloned, so the table reflects the new value.
            lab.GetGraph().GetVariableAt(0).Value = 200f;
            lab.UpdateView();
            SweepTable table = lab.CloneTable();
            Assert.Equal(5f, Column(table, StringTable.GetString905(), 0), 3);   // 50 g: 0.5 N / 10 N/m = 5 cm
            Assert.Equal(40f, Column(table, StringTable.GetString247(), 0), 3);  // pointer reading l0 + e
            // The spring constant comes back as the first extra value, 10 to two decimals.
            Assert.Equal(10f, lab.GetExtraValues()[0], 2);
        }

        [Fact]
        public void SpringOscillationGivesSpringConstant()
        {
            var lab = Loaded(new ForcedOscillatorExperiment(Scene("mechanics", "SpringOscillation_3")));
            SweepTable table = lab.CloneTable();
            // T = 2π√(m/k) with m = 0.05 and k = 10 gives about 0.444 s, compared to two decimals.
            Assert.Equal(2 * Math.PI * Math.Sqrt(0.05 / 10), Column(table, StringTable.GetString1057(), 0), 2);
            Assert.Equal(10f, lab.GetExtraValues()[0], 1);
        }

        [Fact]
        public void CompoundPendulumGivesGravity()
        {
            var lab = Loaded(new SpringMassExperiment(Scene("mechanics", "CompoundPendulum_4")));
            SweepTable table = lab.CloneTable();
            // k² = (1 + 0.15²)/12 = 1.0225/12 ≈ 0.0852, with h = 0.45.
            double h = 0.45, k2 = (1 + 0.15 * 0.15) / 12;
            Assert.Equal(45f, Column(table, StringTable.GetString122(), 0));
            // With g = 10: 0.0852/4.5 ≈ 0.0189, plus 0.045 gives 0.0639; its root is 0.2529, times
            // 2π gives about 1.59 s.
            Assert.Equal(2 * Math.PI * Math.Sqrt(k2 / (10 * h) + h / 10), Column(table, StringTable.jiq(), 0), 2);
            Assert.Equal(10f, lab.GetExtraValues()[0], 1);
        }

        [Fact]
        public void MomentsGiveUnknownMassAndRuleMass()
        {
            var lab = Loaded(new TippingBlockExperiment(Scene("mechanics", "PrincipleOfMoments_5")));
            SweepTable table = lab.CloneTable();
            Assert.Equal(90.4f, Column(table, StringTable.joq(), 0), 1);  // (43*30 + 5*25)/40 + 55
            var results = lab.GetExtraValues();
            Assert.Equal(40f, results[0], 1);
            // The second extra value, 25, is checked to zero decimals, so only its rounded whole
            // number counts.
            Assert.Equal(25f, results[1], 0);
        }

        [Fact]
        public void LeverGivesRelativeDensity()
        {
            var lab = Loaded(new TiltedSettlingPage(Scene("mechanics", "RelativeDensity_6")));
            lab.GetGraph().GetVariable(StringTable.GetString1226()).Value = 1f;
            lab.UpdateView();
            // 8050/1000 = 8.05, checked to one decimal.
            Assert.Equal(8050f / 1000f, lab.GetExtraValues()[0], 1);
        }

        // The rule stays level when the second mass hangs at the balance point and tips otherwise;
        // with the first mass in the liquid the upthrust moves the balance point.
        [Theory]
        [InlineData(5, 0f, 90.375f, true)]
        [InlineData(5, 0f, 70f, false)]
        [InlineData(6, 0f, 78.5f, true)]
        [InlineData(6, 1f, 78.5f, false)]
        public void LeverTipsUnlessBalanced(int number, float liquid, float second, bool level)
        {
            // Number 5 builds the moments experiment and any other number the relative-density
            // one.
            ExperimentBase lab = number == 5
                ? (ExperimentBase)new TippingBlockExperiment(Scene("mechanics", "PrincipleOfMoments_5"))
                : new TiltedSettlingPage(Scene("mechanics", "RelativeDensity_6"));
            lab.LoadFile();
            var graph = lab.GetGraph();
            if (number == 6) graph.GetVariable(StringTable.GetString1226()).Value = liquid;
            // Both variants get 12 on their first-mass variable; the second-mass variable then
            // takes the row's position.
            graph.GetVariable(number == 5 ? StringTable.jop() : StringTable.GetString1212()).Value = 12f;
            graph.GetVariable(number == 5 ? StringTable.joq() : StringTable.GetString1213()).Value = second;
            // The drawing is captured before the run starts, so level means ten frames left every
            // byte unchanged.
            byte[] before = Png(lab);
            lab.OnBeforeRender();
            for (int i = 0; i < 10; i++) lab.OnAfterRender();
            Assert.Equal(level, before.SequenceEqual(Png(lab)));
        }
    }
}
