/*
 * Builds the first six electricity labs directly by class on their scenes and runs each one
 * through Run. Run loads the scene, sets one parameter by key and redraws, expecting every named
 * meter at zero. It then locks and redraws, expecting each closed reading to within 0.05. Each
 * test then checks the lab's computed results, from GetExtraValues or from the cloned table's
 * results, against values worked out from the circuit.
 */
using App.Experiments;

namespace ScienceVirtualLab.Tests
{
    // Electricity 1-6: each made as SeriesFactory makes it, its switch open then closed, its table and results at the defaults.
    public class ElectricityExperimentTests1
    {
        // Loads the scene, sets the student's parameter and redraws; the meters read zero with the switch open,
        // and what the circuit gives once it is closed.
        static void Run(ExperimentBase lab, string key, float value, params (string meter, float closed)[] meters)
        {
            lab.LoadFile();
            lab.GetGraph().GetVariable(key).Value = value;
            lab.UpdateView();
            foreach (var m in meters) Assert.Equal(0f, Meter(lab, m.meter));
            lab.SetIsLocked(true);
            lab.UpdateView();
            foreach (var m in meters) Near(m.closed, Meter(lab, m.meter), 0.05);
        }

        /// <summary>
        /// Closeness check with a default tolerance of 0.02 either side; Run's meter checks widen
        /// it to 0.05.
        /// </summary>
        static void Near(double expected, float actual, double tolerance = 0.02)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        [Fact]
        public void OhmsLawGivesTheResistance()
        {
            var lab = new ResistanceExperiment(Scene("electricity", "OhmsLaw_1"));
            // The ammeter reads 3 / 2.5 = 1.2 and the voltmeter twice that, 2.4, whose ratio is
            // the 2 the lab reports as its first result.
            Run(lab, StringTable.GetString1346(), 3f, ("ammeter", 3f / 2.5f), ("voltmeter", 3f / 2.5f * 2f));
            SweepTable table = lab.CloneTable();
            // The first table result is 1.5 / 2.5 = 0.6, checked to within 0.001.
            Near(1.5 / 2.5, table.GetResults()[StringTable.GetString1624()][0], 0.001);
            Near(2.0, lab.GetExtraValues()[0]);
        }

        [Fact]
        public void CellWithBoxAndFixedResistorGivesEmfAndInternalResistance()
        {
            var lab = new LinearScalePage(Scene("electricity", "EmfInternalResistance_2"));
            // With the parameter at 10 the voltmeter reads 6 · 2 / 12.5 = 0.96; the lab's results
            // are 6 and 0.5, the second to within 0.05.
            Run(lab, StringTable.jlj(), 10f, ("voltageMeter", 6f * 2f / 12.5f));
            Dictionary<int, float> results = lab.GetExtraValues();
            Near(6.0, results[0]);
            Near(0.5, results[1], 0.05);
        }

        [Fact]
        public void CurrentDividerGivesTheFixedResistance()
        {
            var lab = new CommonEmitterAmplifier(Scene("electricity", "CurrentDivider_3"));
            // R = 2 ∥ R0 = 2: 1 Ω, I = 6 / 1.5 = 4 A, half of it through the box
            Run(lab, StringTable.GetString1128(), 2f, ("mainAmmeter", 4f), ("branchAmmeter", 2f));
            Near(2.0, lab.GetExtraValues()[0]);
        }

        [Fact]
        public void ParallelBoxesGiveTheFixedResistance()
        {
            var lab = new EmitterFollower(Scene("electricity", "ParallelBoxes_4"));
            // two 4 Ω boxes in parallel: V = 3 · 2 / (0.5 + 2 + 2)
            Run(lab, StringTable.GetString1128(), 4f, ("voltmeter", 6f / 4.5f));
            Near(2.0, lab.GetExtraValues()[0]);
        }

        [Fact]
        public void RheostatGivesTheInternalResistance()
        {
            var lab = new FeedbackAmplifier(Scene("electricity", "EmfRheostat_5"));
            // Wire resistance is resistivity times length over the cross-section of a 0.4 wire.
            // The ammeter takes 3 / (0.5 + 2 + wire) and the voltmeter the drop across the wire.
            double wire = 4.9e-7 * 0.5 / AcousticMath.CrossSectionArea(0.4f); // 50 cm of wire in the circuit
            double current = 3 / (0.5 + 2 + wire);
            Run(lab, StringTable.GetString247(), 50f, ("ammeter", (float)current), ("voltmeter", (float)(current * wire)));
            Dictionary<int, float> results = lab.GetExtraValues();
            Near(0.5, results[0]);
            Near(3 / 2.5, results[1]);
        }

        [Fact]
        public void WireWithSeriesBoxGivesItsResistivity()
        {
            var lab = new ResistorDividerStage(Scene("electricity", "WireResistivity_6"));
            // 64 cm of the same wire in series with the box at 10; the result must be 0.49 to
            // within 0.005.
            double wire = 4.9e-7 * 0.64 / AcousticMath.CrossSectionArea(0.4f);
            double current = 6 / (0.5 + 10 + wire);
            Run(lab, StringTable.GetString1128(), 10f, ("ammeter", (float)current), ("voltmeter", (float)(current * wire)));
            Near(0.49, lab.GetExtraValues()[0], 0.005);
        }
    }
}
