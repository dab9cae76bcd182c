/*
 * Builds optics experiments 1 to 5 through reflection, moves their sliders to the settings given
 * and checks their result tables and fitted values. The checks cover focal length, power and
 * mirror length against hand-worked optics. Open does the steps in the needed order: construct,
 * LoadFile, set the sliders, mark the experiment changed, then render once.
 */
using Experiments;

namespace ScienceVirtualLab.Tests
{
    public class OpticsExperimentTests1
    {
        // Made as QuizItemFactory makes it, loaded (sliders at their minimum), sliders moved to a sharp image
        // (aligned pins), measuring aids on, redrawn and saved to look at.
        static T Open<T>(string title, params (string key, float value)[] sliders) where T : ExperimentBase
        {
            // CreateInstance needs a public constructor on T that takes the scene path as its only
            // argument.
            var lab = (T)System.Activator.CreateInstance(typeof(T), Scene("optics", title));
            lab.LoadFile();
            foreach (var slider in sliders)
                lab.GetGraph().GetVariable(slider.key).Value = slider.value;
            lab.SetIsChanged(true);
            // The 800×720 render is disposed at once.
            lab.CreateBitmap(800, 720).Dispose();
            return lab;
        }

        [Fact]
        public void ConvexLensSumAgainstProductGivesFocalLengthAndPower()
        {
            var lab = Open<ThinLensExperiment>("LensPower_1", (StringTable.GetString1278(), 24f), (StringTable.GetString125(), 24f));
            SweepTable table = lab.CloneTable();
            Assert.Equal(25f, table.GetResults()[StringTable.GetString1278()][0]);
            // u = 25 and v = 300/13 give 1/u + 1/v = 12/300 + 13/300 = 1/12, so f = 12 and the
            // power is 100/12 ≈ 8.33.
            Assert.Equal(300f / 13f, table.GetResults()[StringTable.GetString125()][0], 1);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(12f, results[0], 1);
            Assert.Equal(100f / 12f, results[1], 1);
        }

        [Fact]
        public void MagnificationMethodGivesFocalLengthTwice()
        {
            var lab = Open<ThinLensExperiment2>("LensMagnification_2", (StringTable.GetString125(), 30f));
            SweepTable table = lab.CloneTable();
            float objectHeight = table.GetResults()[StringTable.GetObjectHeightKey()][0];
            Assert.True(objectHeight > 0);
            // With f = 12 and u = 30, v = 20, so the magnification is 20/30 = 2/3.
            Assert.Equal(2f / 3f, table.GetResults()[StringTable.GetString52()][0], 2);
            // The image height is the table's own object height times 2/3.
            Assert.Equal(objectHeight * 2 / 3, table.GetResults()[StringTable.GetImageHeightKey()][0], 1);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(12f, results[0], 1);
            Assert.Equal(12f, results[1], 1);
        }

        [Fact]
        public void DisplacementMethodGivesFocalLength()
        {
            var lab = Open<QuadraticLensExperiment>("LensDisplacement_3", (StringTable.GetString53(), 17.93f));
            SweepTable table = lab.CloneTable();
            // D = 55: the sharp lens positions are the roots of x² − Dx + fD = 0, so D² − d² = 4fD.
            Assert.Equal(4 * 11.5f * 55f, table.GetResults()[StringTable.jsm()][0], 0);
            Assert.Equal(11.5f, lab.GetExtraValues()[0], 1);
        }

        [Fact]
        public void PlaneMirrorPinsGiveMirrorLength()
        {
            var lab = Open<MirrorReflectionExperiment>("PlaneMirror_4", (StringTable.jro(), 5.71f));
            SweepTable table = lab.CloneTable();
            // x = 1 cm, h = 20 cm: tan i = (h/2)/x = 10.
            Assert.Equal(10f, table.GetResults()[StringTable.jtb()][0], 2);
            // atan 10 ≈ 84.29°, and 84.29 + 5.71 = 90.
            Assert.Equal(84.29f, table.GetResults()[StringTable.jir()][0], 1);
            Assert.Equal(20f, lab.GetExtraValues()[0], 1);
        }

        [Fact]
        public void ReciprocalsGiveFocalLength()
        {
            var lab = Open<ThinLensExperiment3>("LensFormula_5", (StringTable.GetString125(), 41.25f));
            SweepTable table = lab.CloneTable();
            Assert.Equal(1f / 20f, table.GetResults()[StringTable.jti()][0], 3);
            // 1/11 − 1/20 = 9/220 ≈ 0.0409; adding the 1/20 column gives 1/11, hence f = 11.
            Assert.Equal(1f / 11f - 1f / 20f, table.GetResults()[StringTable.jtj()][0], 3);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(1f / 11f, results[0], 3);
            Assert.Equal(11f, results[1], 1);
        }
    }
}
