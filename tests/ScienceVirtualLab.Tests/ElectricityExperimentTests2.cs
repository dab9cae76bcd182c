using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using App.Text;
using Xunit;

namespace ScienceVirtualLab.Tests
{
    // Electricity experiments 7-12: made as SeriesFactory makes them, scene loaded, switch closed, physics checked.
    public class ElectricityExperimentTests2
    {
        static string Scene(string title)
        {
            string folder = Path.GetDirectoryName(typeof(ElectricityExperimentTests2).Assembly.Location);
            return Path.Combine(folder, "plab", "experiment", "svgs", "electricity", title + ".svg");
        }

        // The meter the experiment draws (a private field), read as the student sees it.
        static float Meter(ExperimentBase lab, string field)
        {
            object meter = lab.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lab);
            return ((ScaleBase)meter).CurrentValue;
        }

        // Opens the scene, moves the first slider, and checks the meter: zero with the switch open, the circuit's value closed.
        static void Run(ExperimentBase lab, string title, string meter, float slider, float closedReading, float tolerance)
        {
            lab.LoadFile();
            lab.GetGraph().GetVariableAt(0).Value = slider;
            lab.UpdateView();
            Assert.Equal(0f, Meter(lab, meter));
            lab.SetIsLocked(true);
            lab.UpdateView();
            Assert.Equal(closedReading, Meter(lab, meter), tolerance);
            using (Bitmap bitmap = lab.CreateBitmap(700, 420))
            {
                bitmap.Save(Path.Combine(Path.GetTempPath(), title + ".png"));
            }
        }

        static float Area(float diameterMm) => (float)(Math.PI * diameterMm * diameterMm / 4 / 1e6);

        [Fact]
        public void ShuntedWireCurrentGivesTheEmf()
        {
            var lab = new ParallelRcModel(Scene("ShuntedWireCurrent_7"));
            float wire = 4.9e-7f * 40 * 0.01f / Area(0.4f);
            Run(lab, "ShuntedWireCurrent_7", "meter", 40f, 3f / (0.1f + 2f * wire / (2f + wire)), 0.1f);
            SweepTable table = lab.CloneTable();
            Assert.Equal(1f / 25, table.GetResults()[StringTable.GetString886()][0], 3);
            Assert.Equal(3f, lab.GetExtraValues()[0], 0);
        }
    }
}
