/*
 * Builds each instrument the keys name and sets its reading through CurrentStep or CurrentValue.
 * It then checks that the instrument draws at a third of its scale and at full scale, that it
 * shows its reading with its unit, that values snap to whole steps, and that random readings stay
 * inside its range. One test reaches into an instrument's SVG drawing to check where a caption
 * sits.
 */
namespace ScienceVirtualLab.Tests
{
    public class InstrumentTests
    {
        /// <summary>
        /// Instrument keys passed to ApparatusDefinition.CreateInstrument; both loop tests walk
        /// this whole list.
        /// </summary>
        static readonly string[] Keys = {
            StringTable.GetString534(), StringTable.GetString916(), StringTable.GetString917(), StringTable.GetString918(),
            StringTable.GetString919(), StringTable.GetString920(), StringTable.GetString921(), StringTable.GetString922(),
            StringTable.GetString923(), StringTable.GetString924(), StringTable.GetString925(), StringTable.GetString926(),
            StringTable.GetString927(), StringTable.GetString928(), StringTable.GetString929(), StringTable.GetString930(),
            StringTable.GetString931(), StringTable.GetString932(), StringTable.GetString933(), StringTable.GetString934(),
            StringTable.GetString935(), StringTable.GetString936() };

        [Fact]
        public void EveryInstrumentDrawsAndShowsItsValueWithUnit()
        {
            foreach (string key in Keys)
            {
                ScaleBase scale = ApparatusDefinition.CreateInstrument(key);
                Assert.NotNull(scale);
                // Integer division, so with 30 ticks this is step 10, a third of the way along the
                // scale.
                scale.CurrentStep = scale.TickCount() / 3;
                float value = scale.CurrentValue;
                using (Bitmap bitmap = scale.RenderBitmap(300, 300))
                {
                    Assert.True(bitmap.Width > 0, key);
                }
                string text = scale.DisplayText();
                // An instrument with at most one tick shows a fixed text in place of a number and
                // unit.
                if (scale.TickCount() > 1)
                {
                    Assert.Contains(ScaleBase.RoundForDisplay(value, 1).ToString(), text);
                    Assert.EndsWith(scale.Unit, text);
                }
                else
                {
                    Assert.Equal(StringTable.GetString308(), text);
                }
                scale.CurrentStep = scale.TickCount();   // and at its full reading
                using (Bitmap bitmap = scale.RenderBitmap(300, 300))
                {
                    Assert.True(bitmap.Width > 0, key);
                }
            }
        }

        [Fact]
        public void ThePipettesUnitCaptionStandsAQuarterOfTheFrameRightOfItsScale()
        {
            ScaleBase pipette = ApparatusDefinition.CreateInstrument(StringTable.GetString919());
            SvgDocument drawing = Field<SvgDocument>(pipette, "Drawing");
            // The caption is reached by a fixed child path under that element, so the test depends
            // on how the drawing nests.
            SvgElement caption = drawing.registry.GetElement(StringTable.GetString1480()).Children[0].Children[1].Children[0];
            // The expected X is the left edge of the scale element plus a quarter of the root's
            // width; the comparison keeps three decimals.
            float expected = drawing.registry.GetElement(StringTable.GetString1417()).GetBounds2().X + drawing.GetRootElement().GetBounds2().Width / 4;
            Assert.Equal(expected, caption.Attributes.X, 3);
        }

        [Fact]
        public void ReadingsSnapToTheStepAndRandomReadingsStayInRange()
        {
            foreach (string key in Keys)
            {
                ScaleBase scale = ApparatusDefinition.CreateInstrument(key);
                scale.CurrentStep = 0;
                float start = scale.CurrentValue;
                scale.CurrentStep = 1;
                // One step's worth of value, taken from the readings at steps 0 and 1.
                float step = scale.CurrentValue - start;
                // A value 2.4 steps above the start must land back on step 2.
                scale.CurrentValue = start + step * 2.4f;
                Assert.Equal(2, scale.CurrentStep);
                float max = start + step * scale.TickCount();
                Assert.True(scale.Resolution > 0 && scale.Resolution <= 0.05f, key);
                for (int level = 1; level <= 3; level++)
                {
                    float reading = scale.PickRandomReading(level, 3);
                    // The lower bound lets a scale with a positive start read down to zero, and
                    // the upper bound allows a small float margin above the top reading.
                    Assert.InRange(reading, System.Math.Min(start, 0f), max + 0.001f);
                }
            }
        }
    }
}
