/*
 * Makes electricity labs seven to twelve through SeriesFactory, checking the class each number
 * yields, and runs each through Run. Run loads the scene, sets the sliders by position and
 * redraws, expecting zero with the switch open. It then locks and redraws, expecting the closed
 * reading, and finally draws a 700x420 bitmap. Expected readings come from the wire's resistance,
 * 4.9e-7 times 0.01 over Area(0.4), about 0.039 per cm. For the bridges they come from Bridge.
 */
using App.Experiments;

namespace ScienceVirtualLab.Tests
{
    // Electricity experiments 7-12: made as SeriesFactory makes them, scene loaded, switch closed, physics checked.
    public class ElectricityExperimentTests2
    {
        // Opens the scene, moves the sliders, and checks the meter: zero with the switch open, the circuit's value closed.
        static void Run(ExperimentBase lab, string title, string meter, float closedReading, float tolerance, params float[] sliders)
        {
            lab.LoadFile();
            for (int i = 0; i < sliders.Length; i++)
            {
                // Sliders are set by position, so the values passed must follow the order of the
                // variables in the lab's graph.
                lab.GetGraph().GetVariableAt(i).Value = sliders[i];
            }
            lab.UpdateView();
            Assert.Equal(0f, Meter(lab, meter));
            lab.SetIsLocked(true);
            lab.UpdateView();
            Assert.Equal(closedReading, Meter(lab, meter), tolerance);
            // Drawing at report size checks only that rendering completes; the bitmap is disposed
            // at once.
            lab.CreateBitmap(700, 420).Dispose();
        }

        // Made as the catalog makes it: SeriesFactory by the number after the title's last '_'.
        static ExperimentBase Make<T>(int number, string title)
        {
            // SeriesFactory picks the class from the number alone, and Assert.IsType demands
            // exactly T, not a subclass of it.
            ExperimentBase lab = SeriesFactory.CreateSeries(number, Scene("electricity", title));
            Assert.IsType<T>(lab);
            return lab;
        }

        [Fact]
        public void SeriesFactoryKnowsTwelveExperiments()
        {
            // Number 1 gives ResistanceExperiment even with scene 7, while 13 is past the last
            // number and gives null.
            Assert.IsType<ResistanceExperiment>(SeriesFactory.CreateSeries(1, Scene("electricity", "ShuntedWireCurrent_7")));
            Assert.Null(SeriesFactory.CreateSeries(13, Scene("electricity", "ShuntedWireCurrent_7")));
        }

        /// <summary>
        /// Cross-section in m² of a wire whose diameter is given in mm: π d² / 4, divided by 1e6,
        /// so 0.4 gives about 1.257e-7.
        /// </summary>
        static float Area(float diameterMm) => (float)(Math.PI * diameterMm * diameterMm / 4 / 1e6);

        // Galvanometer of a bridge (mA through its resistance): gaps g1, g2 against the wire parts w1, w2.
        static float Bridge(float emf, float r, float g1, float g2, float w1, float w2, float rg)
        {
            // The bridge load: the gap arm (g1 + g2) in parallel with the wire (w1 + w2).
            float both = (g1 + g2) * (w1 + w2) / (g1 + g2 + w1 + w2);
            // The terminal voltage left after the drop across the cell's internal resistance r.
            float v = emf * both / (r + both);
            // The difference between the potential at the wire point and at the gap junction, in
            // mA through rg; it is zero when g1/(g1+g2) equals w1/(w1+w2).
            return (v * w1 / (w1 + w2) - v * g1 / (g1 + g2)) * 1000f / rg;
        }

        [Fact]
        public void ShuntedWireCurrentGivesTheEmf()
        {
            var lab = Make<ParallelRcModel>(7, "ShuntedWireCurrent_7");
            // 40 cm of wire, about 1.56 Ω, shunted by 2 gives about 0.876, so the meter should
            // read 3 / (0.1 + 0.876) ≈ 3.07, to within 0.1.
            float wire = 4.9e-7f * 40 * 0.01f / Area(0.4f);
            Run(lab, "ShuntedWireCurrent_7", "meter", 3f / (0.1f + 2f * wire / (2f + wire)), 0.1f, 40f);
            SweepTable table = lab.CloneTable();
            Assert.Equal(1f / 25, table.GetResults()[StringTable.GetString886()][0], 3);
            Assert.Equal(3f, lab.GetExtraValues()[0], 1);
        }
        [Fact]
        public void PotentialDropGivesParallelResistanceAndResistivity()
        {
            var lab = Make<SeriesRcModel>(8, "PotentialDropWire_8");
            float perCm = 4.9e-7f * 0.01f / Area(0.4f);
            // 100 cm of wire (≈ 3.9) and 10/7 in series with 0.5 give about 6 / 5.83 ≈ 1.03; the
            // meter reads the drop over 50 cm, and the table row the drop over 20 cm.
            float current = 6f / (0.5f + 100 * perCm + 10f / 7);
            Run(lab, "PotentialDropWire_8", "meter", current * perCm * 50, 0.05f, 50f);
            SweepTable table = lab.CloneTable();
            Assert.Equal(current * perCm * 20, table.GetResults()[StringTable.GetString126()][0], 3);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(10f / 7, results[0], 2);
            Assert.Equal(0.49f, results[1], 2);
        }
        [Fact]
        public void MetreBridgeGivesBothResistors()
        {
            var lab = Make<WarburgDiffusionModel>(9, "MetreBridgeParallel_9");
            float perCm = 4.9e-7f * 0.01f / Area(0.4f);
            // Sliders 3 and 30; gaps 2 and 1.5 against 30 and 70 cm of wire. The table value is
            // 200 / 2.75 ≈ 72.7 to one decimal, and the two results are 2 and 3.
            Run(lab, "MetreBridgeParallel_9", "meter", Bridge(3f, 0.5f, 2f, 1.5f, 30 * perCm, 70 * perCm, 2.5f), 1f, 3f, 30f);
            SweepTable table = lab.CloneTable();
            Assert.Equal(100f * 2f / (2f + 0.75f), table.GetResults()[StringTable.GetString247()][0], 1);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(2f, results[0], 1);
            Assert.Equal(3f, results[1], 1);
        }
        [Fact]
        public void ShuntedWireBridgeGivesOhmsPerCmAndShunt()
        {
            var lab = Make<ResistancePage>(10, "ShuntedWireBridge_10");
            float perCm = 4.9e-7f * 0.01f / Area(0.4f);
            // 25 cm of wire (≈ 0.975) shunted by 3 is about 0.736, used as the second gap; the
            // sliders are 25 and 40.
            float shunted = 25 * perCm * 3f / (25 * perCm + 3f);
            Run(lab, "ShuntedWireBridge_10", "meter", Bridge(3f, 0.5f, 2f, shunted, 40 * perCm, 60 * perCm, 2.5f), 1f, 25f, 40f);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(perCm, results[0], 3);
            Assert.Equal(3f, results[1], 1);
        }
        [Fact]
        public void PotentialDividerGivesTheLoad()
        {
            var lab = Make<LogScalePage>(12, "PotentialDivider_12");
            float perCm = 4.9e-7f * 0.01f / Area(0.4f);
            // The 4 load in parallel with 40 cm of wire, fed through 0.5 and the remaining 60 cm.
            // The current meter must read the voltage over 4 to one decimal, and the lab reports
            // the 4 load.
            float divided = 4f * 40 * perCm / (4f + 40 * perCm);
            Run(lab, "PotentialDivider_12", "voltageMeter", 6f * divided / (0.5f + 60 * perCm + divided), 0.1f, 40f);
            Assert.Equal(0f, Meter(lab, "currentMeter") - Meter(lab, "voltageMeter") / 4f, 1);
            Assert.Equal(4f, lab.GetExtraValues()[0], 2);
        }

        [Fact]
        public void TwoWireBridgeGivesTheirResistanceRatio()
        {
            var lab = Make<ResistivityExperiment>(11, "ResistivityRatio_11");
            float perCm = 4.9e-7f * 0.01f / Area(0.4f);
            // 80 cm of 0.2 mm wire, about 12.5, with sliders 0, 80 and 30; the table value is
            // wireA · 60 / 80 ≈ 9.36.
            float wireA = 4.9e-7f * 0.8f / Area(0.2f);
            Run(lab, "ResistivityRatio_11", "galvanometer", Bridge(3f, 0.5f, 2f, wireA, 30 * perCm, 70 * perCm, 2.5f), 1f, 0f, 80f, 30f);
            SweepTable table = lab.CloneTable();
            Assert.Equal(wireA * 60 / 80, table.GetResults()[StringTable.GetString1644()][0], 2);
            // The result is √(1.1e-6 · 0.2² / (4.9e-7 · 0.3²)) ≈ 0.999, checked to three decimals.
            Assert.Equal(Math.Sqrt(1.1e-6 * 0.2 * 0.2 / (4.9e-7 * 0.3 * 0.3)), lab.GetExtraValues()[0], 3);
        }
    }
}
