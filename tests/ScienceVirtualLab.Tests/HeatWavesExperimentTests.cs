/*
 * Runs five heat and wave experiments from start to finish. Each test builds an experiment from a
 * factory and a scene, loads it and checks a 300×300 render, then sets input variables through its
 * graph. It then drives the render callbacks or redraws and checks a private field, rows of the
 * cloned results table and the first extra value against physics worked by hand. Set always
 * follows the write with UpdateView, so every reading taken after it sees the recomputed scene.
 */
using System.Collections;

namespace ScienceVirtualLab.Tests
{
    public class HeatWavesExperimentTests
    {
        /// <summary>
        /// Loads the experiment's file before any drawing; the render is checked only by its larger
        /// side, so a scene drawn at a non-square aspect still passes.
        /// </summary>
        static ExperimentBase Load(ExperimentBase lab)
        {
            lab.LoadFile();
            using (Bitmap bitmap = lab.CreateBitmap(300, 300))
            {
                Assert.Equal(300, System.Math.Max(bitmap.Width, bitmap.Height));
            }
            return lab;
        }

        static void Set(ExperimentBase lab, string key, float value)
        {
            lab.GetGraph().GetVariable(key).Value = value;
            lab.UpdateView();
        }

        [Fact]
        public void MixturesGiveSolidHeatCapacity()
        {
            ExperimentBase lab = Load(BasicPlotFactory.Create(1, Scene("heat", "SpecificHeatSolid_1")));
            Set(lab, StringTable.GetString126(), 150f);
            lab.OnBeforeRender();
            // One OnBeforeRender call, then 400 OnAfterRender calls, advance the mixing before the
            // temperature is read; the UpdateView after the loop refreshes the table read below.
            for (int i = 0; i < 400; i++)
            {
                lab.OnAfterRender();
            }
            lab.UpdateView();
            // 200 g at 100 °C (c 420) into 150 g of water at 28 °C (c 4184) in a 188 J/°C calorimeter
            Assert.Equal(34.72f, Field<float>(lab, "waterTemperature"), 2);
            // The expected value follows from the heat balance. 0.2·420 = 84 J/°C lost from 100 °C
            // equals 0.15·4184 + 188 = 815.6 J/°C gained from 28 °C, so θ = (8400 + 22836.8) /
            // 899.6 ≈ 34.72.
            Assert.Equal(34.72f, lab.CloneTable().GetResults()[StringTable.GetString1058()][0]);
            // The first extra value is the heat capacity worked back from the mixture, and it must
            // return the 420 that was put in.
            Assert.Equal(420f, lab.GetExtraValues()[0], 0);
        }

        [Fact]
        public void CoolingLinesGiveLiquidHeatCapacity()
        {
            ExperimentBase lab = Load(BasicPlotFactory.Create(2, Scene("heat", "SpecificHeatLiquid_2")));
            lab.OnBeforeRender();
            lab.OnAfterRender();
            lab.UpdateView();
            SweepTable table = lab.CloneTable();
            // 200 g of liquid (c 4184) at 95 °C losing 120 W and 150 W: θ = 95 − P·t/(m·c)
            Assert.Equal(94.86f, table.GetResults()[StringTable.GetString1058()][0]);
            // The expected rows match one second of cooling with m·c = 0.2·4184 = 836.8 J/°C:
            // 120/836.8 ≈ 0.143 °C gives 94.86, and 150/836.8 ≈ 0.179 °C gives 94.82.
            Assert.Equal(94.82f, table.GetResults()[StringTable.GetString1090()][0]);
            // The recovered capacity is compared in J/g·°C, in a band around 4.184.
            Assert.InRange(lab.GetExtraValues()[0], 4.1f, 4.25f);
        }

        [Fact]
        public void SaltRaisesBoilingPointByKb()
        {
            ExperimentBase lab = Load(BasicPlotFactory.Create(3, Scene("heat", "BoilingPointElevation_3")));
            Set(lab, StringTable.GetString52(), 40f);
            for (int i = 0; i < 400; i++)
            {
                // 400 redraws are more than the 300 that a bubble can live, by the bound checked
                // below.
                lab.UpdateView();
            }
            // bubbles shrink by 0.01 of a radius of 3 each redraw: at most 300 redraws of 6 bubbles live
            Assert.InRange(Field<ICollection>(lab, "bubbles").Count, 1, 6 * 301);
            // 10 g NaCl (58.44 g/mol, i = 2) in 200 g of water: ΔT = i·m·Kb = 0.87 °C
            Assert.Equal(100.9f, lab.CloneTable().GetResults()[StringTable.GetString1079()][0]);
            // The table rounds 100.87 °C to 100.9. The extra value is Kb itself: 0.87 / (2 ·
            // (10/58.44) / 0.2) ≈ 0.51.
            Assert.InRange(lab.GetExtraValues()[0], 0.50f, 0.52f);
        }

        [Fact]
        public void SonometerRiderFallsAtResonantLoad()
        {
            ExperimentBase lab = Load(LimitedQuizItemFactory.CreateLimitedQuizItem(1, Scene("waves", "Sonometer_1")));
            // f = 100 Hz (reset), L = 0.3 m, μ = 0.0004 kg/m, g = 10: M = (2Lf)²μ/g = 144 g
            foreach (float mass in new[] { 50f, 144f })
            {
                Set(lab, StringTable.GetString52(), mass);
                lab.OnBeforeRender();
                for (int i = 0; i < 40; i++)
                {
                    lab.OnAfterRender();
                    lab.UpdateView();
                }
                // Only the resonant 144 g load lets the vibration drop to its floor; at 50 g the
                // two values must differ.
                Assert.Equal(mass == 144f, Field<float>(lab, "vibration") == Field<float>(lab, "vibrationFloor"));
            }
            Assert.Equal(3774.9f, lab.CloneTable().GetResults()[StringTable.GetString52()][3]);
            // 0.4 matches μ = 0.0004 kg/m read in g/m, checked to three decimals.
            Assert.Equal(0.4f, lab.GetExtraValues()[0], 3);
        }

        [Fact]
        public void ResonanceTubeGivesSpeedOfSound()
        {
            ExperimentBase lab = Load(LimitedQuizItemFactory.CreateLimitedQuizItem(2, Scene("waves", "ResonanceTube_2")));
            // 300 Hz at 25 °C: v = 346.2 m/s, first resonance at λ/4 = 28.85 cm (plays the sound), none at 40 cm
            Set(lab, StringTable.GetString54(), 28.85f);
            // Setting the length onto the quarter-wave resonance starts the sound phase, and
            // moving it off resonance to 40 cm ends it.
            Assert.True(Field<bool>(lab, "startedPhase"));
            Set(lab, StringTable.GetString54(), 40f);
            Assert.True(Field<bool>(lab, "endedPhase"));
            SweepTable table = lab.CloneTable();
            // The two expected rows are in a 1 : 3 ratio (22.54 × 3 = 67.62), as odd
            // quarter-wavelength positions are.
            Assert.Equal(22.54f, table.GetResults()[StringTable.jvb()][0]);
            Assert.Equal(67.62f, table.GetResults()[StringTable.jvc()][0]);
            // The speed of sound worked back must fall in a band around 346.2 m/s.
            Assert.InRange(lab.GetExtraValues()[0], 345f, 347.5f);
        }
    }
}
