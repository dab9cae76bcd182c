/*
 * Runs the SimplePendulum_1 scene with its first variable at 80, through UpdateView, both render
 * hooks and a 400 by 400 draw. It then checks row 4 of the cloned table: a length of 100 and a
 * period of 2 pi times the square root of 1/10, about 1.99. Extra value 0 must be 10 to one
 * decimal place.
 */
using Experiments;

namespace ScienceVirtualLab.Tests
{
    public class SpringPendulumLabTests
    {
        [Fact]
        public void PendulumTableGivesGravityAsSet()
        {
            var lab = new SpringPendulumLab(Scene("mechanics", "SimplePendulum_1"));
            lab.LoadFile();
            lab.GetGraph().GetVariableAt(0).Value = 80f;
            lab.UpdateView();
            lab.OnBeforeRender();
            lab.OnAfterRender();
            using (Bitmap bitmap = lab.CreateBitmap(400, 400))
            {
                Assert.Equal(400, bitmap.Width);
            }
            SweepTable table = lab.CloneTable();
            float length = table.GetResults()[StringTable.GetString54()][4];
            float period = table.GetResults()[StringTable.GetString1057()][4];
            Assert.Equal(100f, length);
            Assert.Equal(2 * Math.PI * Math.Sqrt(1.0 / 10), period, 2);
            Dictionary<int, float> results = lab.GetExtraValues();
            Assert.Equal(10f, results[0], 1);
        }
    }
}
