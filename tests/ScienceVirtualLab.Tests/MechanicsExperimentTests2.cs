/*
 * Builds mechanics experiments 7 to 12 from their scenes and checks three things against worked
 * physics. Moving a parameter or playing a run changes the drawing, the tables hold the expected
 * values and the extra values give the fitted result. Open loads each experiment through a
 * constructor delegate. Moves and Runs render 300×300 bitmaps before and after and compare them
 * with Same. Travel reads the private displacement field after a set number of frames. The last
 * test checks that PlotFactory maps numbers 1 to 12 onto the twelve classes.
 */
using Experiments;

namespace ScienceVirtualLab.Tests
{
    // Mechanics experiments 7-12, made as PlotFactory makes them, on their scenes beside the program.
    public class MechanicsExperimentTests2
    {
        /// <summary>
        /// The delegate lets each test name the constructor it needs; LoadFile runs before the
        /// experiment is returned.
        /// </summary>
        static T Open<T>(Func<string, T> make, string title) where T : ExperimentBase
        {
            T e = make(Scene("mechanics", title));
            e.LoadFile();
            return e;
        }

        static Bitmap Draw(ExperimentBase e) => e.CreateBitmap(300, 300);

        /// <summary>
        /// Only every second pixel in each direction is compared, a quarter of the image. Both
        /// bitmaps come from Draw, so they share the 300×300 size.
        /// </summary>
        static bool Same(Bitmap a, Bitmap b)
        {
            for (int x = 0; x < a.Width; x += 2)
                for (int y = 0; y < a.Height; y += 2)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        // Draws, changes a parameter, and tells whether the drawing changed.
        static bool Moves(ExperimentBase e, string key, float value)
        {
            using (Bitmap before = Draw(e))
            {
                e.GetGraph().GetVariable(key).Value = value;
                // No UpdateView is called here; the new variable value must show in the next
                // drawing on its own.
                using (Bitmap after = Draw(e)) return !Same(before, after);
            }
        }

        // Plays a timed run for a second and tells whether the drawing changed.
        static bool Runs(ExperimentBase e)
        {
            using (Bitmap before = Draw(e))
            {
                e.OnBeforeRender();
                for (int i = 0; i < 10; i++) e.OnAfterRender();
                using (Bitmap after = Draw(e)) return !Same(before, after);
            }
        }

        // Plays the given number of frames of a timed run and tells how far the block has gone.
        static float Travel(ExperimentBase e, int frames)
        {
            // The frames count includes OnBeforeRender, so Travel(e, 4) makes three OnAfterRender
            // calls and Travel(e, 2) makes one.
            e.OnBeforeRender();
            for (int i = 1; i < frames; i++) e.OnAfterRender();
            // The displacement field is read by reflection through the Field helper.
            return Field<float>(e, "displacement");
        }

        static float Cell(ExperimentBase e, string key, int row) => e.CloneTable().GetResults()[key][row];

        [Fact]
        public void UpthrustInWaterAndOilGivesTheRelativeDensityOfOil()
        {
            var e = Open(p => new SettlingDragPage(p), "OilDensity_7");
            Assert.True(Moves(e, StringTable.GetString52(), 120f));
            Assert.True(Moves(e, StringTable.GetString1226(), 1f));
            // 20 × 1000 / 8050 ≈ 2.48, to two decimals.
            Assert.Equal(20f * 1000f / 8050f, Cell(e, StringTable.GetString1240(), 0), 2);
            Assert.Equal(0.81f, e.GetExtraValues()[0], 2);
        }

        [Fact]
        public void BlockOnInclineSlidesDownAndItsMassIsTheSlope()
        {
            var e = Open(p => new InclinePlaneExperiment(p), "InclinedPlane_8");
            Assert.True(Moves(e, StringTable.GetString1079(), 45f));
            Assert.True(Runs(e));
            Assert.Equal(4f, Travel(e, 4) / Travel(e, 2), 3);   // uniformly accelerated: twice the time, four times the way
            // 320 × (sin 15° − 0.01 cos 15°) = 320 × (0.2588 − 0.0097) ≈ 79.7, to one decimal.
            Assert.Equal(320f * (Math.Sin(Math.PI / 12) - 0.01 * Math.Cos(Math.PI / 12)), Cell(e, StringTable.GetString1126(), 0), 1);
            // The fitted value only has to fall within 318 to 324 of the 320 used above.
            Assert.InRange(e.GetExtraValues()[0], 318f, 324f);
        }

        [Fact]
        public void RollingBallSpeedAgainstTimeGivesFiveSeventhsGSinTheta()
        {
            var e = Open(p => new SlidingBlockExperiment(p), "Acceleration_9");
            Assert.True(Moves(e, StringTable.GetString745(), 300f));
            Assert.True(Runs(e));
            // a = 1000 × sin 20° × 5/7 ≈ 244.3, and √(2 × 60 / a) ≈ 0.70 s is the expected time.
            float a = (float)(1000 * Math.Sin(Math.PI / 9) * 5 / 7);
            Assert.Equal(Math.Sqrt(2 * 60 / a), Cell(e, StringTable.GetString724(), 0), 2);
            Assert.InRange(e.GetExtraValues()[0], a - 1f, a + 1f);
        }

        [Fact]
        public void BlockOnTrackSlidesOnlyWhenThePullBeatsStaticFriction()
        {
            var e = Open(p => new InclinePlaneLab(p), "Friction_10");
            e.GetGraph().GetVariable(StringTable.GetString1127()).Value = 0.4f;
            // At a value of 0.4 on this variable, ten frames leave the drawing unchanged.
            Assert.False(Runs(e));
            Assert.True(Moves(e, StringTable.GetString1126(), 500f));
            e.GetGraph().GetVariable(StringTable.GetString1127()).Value = 5f;
            // Raising that variable to 5 makes the run change the drawing.
            Assert.True(Runs(e));
            // The first table row holds 0.35 × 1.2 = 0.42 for this key, separate from the slider
            // value just set.
            Assert.Equal(0.35f * 1.2f, Cell(e, StringTable.GetString1127(), 0), 3);
            Assert.Equal(0.35f, e.GetExtraValues()[0], 3);
        }

        [Fact]
        public void FallingMassTurnsTheFlywheelAndGivesItsMomentOfInertia()
        {
            var e = Open(p => new DampedOscillatorLab(p), "MomentOfInertia_11");
            Assert.True(Moves(e, StringTable.GetString52(), 300f));
            Assert.True(Runs(e));
            // 10 × 0.1 / 2.1 ≈ 0.476, to three decimals.
            Assert.Equal(10f * 0.1f / 2.1f, Cell(e, StringTable.GetString728(), 0), 3);
            // ½ × 2 × 0.1² = 0.01, checked to four decimals.
            Assert.Equal(0.5f * 2f * 0.1f * 0.1f, e.GetExtraValues()[0], 4);
        }

        [Fact]
        public void MassBetweenTwoPulleysSagsAndGivesTheCounterweight()
        {
            var e = Open(p => new PendulumExperiment(p), "ConcurrentForces_12");
            Assert.True(Moves(e, StringTable.GetString52(), 150f));
            using (Bitmap before = Draw(e))
            {
                // Marking the experiment changed makes the next drawing differ from the one just
                // made.
                e.SetIsChanged(true);
                using (Bitmap after = Draw(e)) Assert.False(Same(before, after));
            }
            // 50/95 ≈ 0.526, to three decimals.
            Assert.Equal(50f / 95f, Cell(e, StringTable.GetString1128(), 0), 3);
            Assert.Equal(95f, e.GetExtraValues()[0], 0);
        }

        [Fact]
        public void PlotFactoryMakesTheTwelveMechanicsExperimentsByNumber()
        {
            Type[] types = { typeof(SpringPendulumLab), typeof(MassSpringExperiment), typeof(ForcedOscillatorExperiment),
                typeof(SpringMassExperiment), typeof(TippingBlockExperiment), typeof(TiltedSettlingPage), typeof(SettlingDragPage),
                typeof(InclinePlaneExperiment), typeof(SlidingBlockExperiment), typeof(InclinePlaneLab), typeof(DampedOscillatorLab),
                typeof(PendulumExperiment) };
            for (int n = 1; n <= 12; n++)
                Assert.IsType(types[n - 1], PlotFactory.Create(n, "x.svg"));
            // Number 13 gives the same type as number 1.
            Assert.IsType<SpringPendulumLab>(PlotFactory.Create(13, "x.svg"));
        }
    }
}
