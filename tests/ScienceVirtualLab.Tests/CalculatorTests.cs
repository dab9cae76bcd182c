// The calculator (CalculatorForm), made through ExpressionWrapper from plab/apparatus/calculator.svg as the lab window
// makes it; its keys pressed by their ids through the window's own click (the pointer on the key, then a click), the
// value read from the text on its screen. Keys btn_RC, R the row, C the column: 1 SHIFT DEG RAD DEL C, 2 x² sin cos
// tan ÷, 3 1/x √ xʸ x! ×, 4 ln π ( ) Ans, 5 log 7 8 9 -, 6 MR 4 5 6 +, 7 M+ 1 2 3, 8 MC 0 . % and = (btn_85).
namespace ScienceVirtualLab.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test. Every test therefore gets a fresh calculator, and
    /// Dispose closes it.
    /// </summary>
    public class CalculatorTests : IDisposable
    {
        private readonly CalculatorForm calculator;

        public CalculatorTests()
        {
            ExpressionWrapper wrapper = new ExpressionWrapper(File.ReadAllText(
                Path.Combine(ResourcePaths.GetVirtualDeviceDirectory(), StringTable.GetString454())));
            wrapper.Parse();
            calculator = wrapper.Inner;
            // Keys are found on the shown picture, so pressing waits until the window is visible.
            Until(() => calculator.Window2.Visible, "the calculator shown");
        }

        public void Dispose()
        {
            calculator.DisposeWindow();
        }

        // Clicks the keys (ids without btn_) in the middle of each and gives the text on the screen. The key's bounds are
        // taken in the svg's units (the styles the last drawing cached, with its scale, cleared first), the pointer placed
        // from the picture's PointToClient, which the click reads (Mono's PointToScreen of this borderless window is off).
        private string Press(params string[] keys)
        {
            SvgDocument scene = calculator.Scene2;
            PictureBox picture = calculator.Window2.Controls.OfType<PictureBox>().Single();
            // PointToClient of the screen origin is minus the picture's screen position.
            // Subtracting it turns client points into screen points. At screen (100, 50), origin
            // is (-100, -50).
            Point origin = picture.PointToClient(Point.Empty);
            foreach (string key in keys)
            {
                scene.GetRootElement().ResetComputedStyles();
                RectangleF body = scene.GetElementById("btn_" + key).FindDescendantsByTag("g")[0].GetTransformedPath().GetBounds();
                // Svg units are scaled to the picture by client size over svg size.
                Cursor.Position = new Point(
                    (int)((body.X + body.Width / 2) * picture.ClientSize.Width / scene.GetWidth()) - origin.X,
                    (int)((body.Y + body.Height / 2) * picture.ClientSize.Height / scene.GetHeight()) - origin.Y);
                Click(picture);
            }
            // The screen is read once, after the last key.
            return ((Text2)scene.GetElementById(StringTable.GetScreenTextId())).Text;
        }

        [Fact]
        public void KeysEnterTheExpressionOnTheScreenAndEqualsShowsItsValue()
        {
            // These keys enter 1 2 . 5 × 2 + 1 0 0. The screen shows × for times.
            Assert.Equal("12.5×2+100", Press("72", "73", "83", "63", "35", "73", "65", "72", "82", "82"));
            Assert.Equal("125", Press("85"));
            // Key 33 is xʸ, which the screen shows as ^.
            Assert.Equal("2^10", Press("73", "33", "72", "82"));
            Assert.Equal("1024", Press("85"));
            Assert.Equal("3", Press("32", "54", "85"));                 // √9
            // DEG (key 12) puts angles in degrees, so sin30 gives 0.5.
            Assert.Equal("0.5", Press("12", "22", "74", "82", "85"));   // DEG sin30
            Assert.Equal("120", Press("63", "34", "85"));               // 5!
        }

        [Fact]
        public void MalformedExpressionsDivisionByZeroAndValuesOutOfTheDomainShowAnErrorAndTheNextKeyStartsAfresh()
        {
            Assert.Equal(StringTable.GetSyntaxErrorText(), Press("72", "65", "35", "73", "85"));    // 1+×2
            Assert.Equal(StringTable.GetSyntaxErrorText(), Press("43", "72", "85"));                // (1
            Assert.Equal(StringTable.GetMathErrorText(), Press("72", "25", "82", "85"));            // 1÷0
            Assert.Equal(StringTable.GetMathErrorText(), Press("32", "55", "63", "85"));            // √-5
            Assert.Equal(StringTable.GetMathErrorText(), Press("11", "22", "73", "85"));            // SHIFT sin⁻¹2
            // Key 52 is 7. After an error it starts a new expression rather than appending.
            Assert.Equal("7", Press("52"));
        }
    }
}
