/*
 * Renders SVG through SvgDocument and checks the results by pixel colour, bounds and hit tests.
 * Some tests draw once, change elements found by id, then draw again to see the edits take effect.
 * Others check how transforms, clips, alignment and frame fitting move bounds, how short path
 * syntax is read, and how a checked icon button colours its selected elements.
 */
namespace ScienceVirtualLab.Tests
{
    public class SvgEngineTests
    {
        // Scene 200x100 drawn at twice its size: every element kind, gradients, a clip, a <style> class, <use>.
        private const string Scene =
@"<?xml version=""1.0""?>
<svg xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" viewBox=""0 0 200 100"">
  <style>.blue { fill: #0000FF; }</style>
  <defs>
    <linearGradient id=""lg""><stop offset=""0"" stop-color=""#FF0000""/><stop offset=""1"" stop-color=""#0000FF""/></linearGradient>
    <radialGradient id=""rg"" cx=""15"" cy=""10""><stop offset=""0"" stop-color=""#FFFFFF""/><stop offset=""1"" stop-color=""#000000""/></radialGradient>
    <clipPath id=""cp""><rect x=""150"" y=""0"" width=""25"" height=""50""/></clipPath>
    <circle id=""dot"" cx=""0"" cy=""0"" r=""5"" fill=""#00FF00""/>
  </defs>
  <rect id=""box"" x=""0"" y=""0"" width=""40"" height=""40"" class=""blue""/>
  <circle id=""ball"" cx=""60"" cy=""20"" r=""15"" fill=""#FF0000""/>
  <ellipse id=""egg"" cx=""100"" cy=""20"" rx=""15"" ry=""10"" fill=""url(#rg)""/>
  <circle cx=""162"" cy=""25"" r=""25"" fill=""#FFFF00"" clip-path=""url(#cp)""/>
  <rect x=""0"" y=""60"" width=""100"" height=""20"" fill=""url(#lg)""/>
  <line id=""rod"" x1=""110"" y1=""70"" x2=""190"" y2=""70"" stroke=""#000000"" stroke-width=""4""/>
  <polyline points=""110,95 150,85 190,95"" stroke=""#00FFFF"" stroke-width=""2"" fill=""none""/>
  <polygon points=""40,45 50,45 45,55"" fill=""#FF00FF""/>
  <path d=""M120 40 A10 10 0 0 1 140 40 Z"" fill=""#008000""/>
  <g id=""grp"" transform=""translate(0,0)"" fill=""#804000"">
    <text id=""label"" font-family=""DejaVu Sans"" font-size=""8""><tspan x=""60"" y=""55"">Hi</tspan></text>
  </g>
  <use xlink:href=""#dot"" transform=""translate(190,10)""/>
</svg>";

        /// <summary>
        /// The scene is drawn at 400x200 from a 200x100 view box, so each unit is two pixels; the
        /// cast truncates, so (20.7, 20) reads pixel (41, 40).
        /// </summary>
        private static Color At(Bitmap bmp, float x, float y)
        {
            return bmp.GetPixel((int)(x * 2), (int)(y * 2));
        }

        /// <summary>
        /// A difference of up to 39 per channel lets antialiasing and gradient blending pass, and
        /// alpha must be above 200 so that a mostly transparent pixel fails.
        /// </summary>
        private static void AssertColour(string hex, Color actual)
        {
            Color expected = ColorTranslator.FromHtml(hex);
            Assert.True(System.Math.Abs(expected.R - actual.R) < 40 && System.Math.Abs(expected.G - actual.G) < 40
                && System.Math.Abs(expected.B - actual.B) < 40 && actual.A > 200, hex + " expected, got " + actual);
        }

        [Fact]
        public void SceneDrawsEveryElementKindInItsColours()
        {
            SvgDocument doc = new SvgDocument(Scene);
            Bitmap bmp = doc.CreateBitmap(400, 200);
            Assert.Equal(new Size(400, 200), bmp.Size);

            AssertColour("#0000FF", At(bmp, 20, 20));   // rect, colour from the <style> class
            AssertColour("#FF0000", At(bmp, 60, 20));   // circle
            AssertColour("#FFFF00", At(bmp, 160, 25));  // circle inside its clip
            // At x 140 the circle (137 to 187) still covers the point, so only the clip rectangle
            // (150 to 175) can leave it empty.
            Assert.Equal(0, At(bmp, 140, 25).A);         // ... and cut off outside it
            AssertColour("#FF0000", At(bmp, 2, 70));    // linear gradient, left end
            AssertColour("#0000FF", At(bmp, 98, 70));   // ... right end
            AssertColour("#000000", At(bmp, 150, 70));  // line
            AssertColour("#00FFFF", At(bmp, 150, 85));  // polyline
            AssertColour("#FF00FF", At(bmp, 45, 48));   // polygon
            // The arc runs from (120,40) to (140,40) with radius 10, a half circle above the chord
            // that Z closes, so (130,35) is inside and (130,45) is not.
            AssertColour("#008000", At(bmp, 130, 35));  // path: arc over the top
            Assert.Equal(0, At(bmp, 130, 45).A);         // ... nothing below its chord
            AssertColour("#00FF00", At(bmp, 190, 10));  // <use> of a circle in <defs>
            // The ellipse's centre (100,20) takes the white first stop; x 113 is two units inside
            // its right edge at 115, near the black last stop.
            AssertColour("#FFFFFF", At(bmp, 100, 20));  // radial gradient: first stop in the centre
            Assert.True(At(bmp, 113, 20).R < 100);       // ... last stop at the edge
            Assert.True(doc.GetElementById("label").GetBounds2().Width > 0); // text from its tspan
        }

        [Fact]
        public void ElementsFoundByIdChangeInTheNextDrawing()
        {
            SvgDocument doc = new SvgDocument(Scene);
            // Drawing before the edits checks that changes to a document that has already been
            // drawn show up in the next bitmap.
            doc.CreateBitmap(400, 200);

            // Centred on (100,50), the 40x40 box covers 80 to 120 by 30 to 70, which leaves its
            // old spot at (10,10) empty.
            doc.GetElementById("box").AlignTo(new PointF(100, 50), ContentAlignment.MiddleCenter);
            doc.GetElementById("egg").SetVisibility(false);
            SvgElement rod = doc.GetElementById("rod");
            // Turning the 80-long rod about (150,70) makes it upright at x 150, from y 30 to 110.
            rod.Rotate(90, rod.GetCenter());
            // The ball's box (45,5)-(75,35) halves to (45,5)-(60,20) with its top-left corner kept
            // in place, so (52,12) stays red and (70,30) is empty.
            doc.GetElementById("ball").ScaleBy(0.5f, 0.5f);
            // The added rect has no fill of its own, so its colour has to come from the group; it
            // also becomes the group's second child and can be found by id.
            doc.GetElementById("grp").AddChildFromXml("<rect id=\"added\" x=\"170\" y=\"80\" width=\"20\" height=\"10\"/>");
            Bitmap bmp = doc.CreateBitmap(400, 200);

            AssertColour("#0000FF", At(bmp, 100, 50));  // box centred on (100,50)
            Assert.Equal(0, At(bmp, 10, 10).A);          // ... and gone from its old place
            Assert.Equal(0, At(bmp, 100, 20).A);         // hidden ellipse
            AssertColour("#FF0000", At(bmp, 52, 12));   // circle halved towards its top left corner
            Assert.Equal(0, At(bmp, 70, 30).A);
            AssertColour("#000000", At(bmp, 150, 35));  // rod turned upright about its centre
            Assert.Equal(0, At(bmp, 115, 70).A);
            AssertColour("#804000", At(bmp, 180, 85));  // new child, fill from its group
            Assert.Same(doc.GetElementById("added"), doc.GetElementById("grp").Children[1]);
        }

        [Fact]
        public void BoundsAlignmentAndClipFollowTheTransforms()
        {
            SvgDocument doc = new SvgDocument(
                "<svg width=\"100\" height=\"100\"><defs><clipPath id=\"c\"><rect x=\"0\" y=\"0\" width=\"50\" height=\"100\"/></clipPath></defs>" +
                "<g transform=\"translate(10,20)\"><rect id=\"r\" x=\"0\" y=\"0\" width=\"10\" height=\"5\" transform=\"scale(2)\"/></g>" +
                "<rect id=\"k\" x=\"40\" y=\"0\" width=\"20\" height=\"20\" clip-path=\"url(#c)\"/></svg>");
            SvgElement r = doc.GetElementById("r");

            Assert.Equal(new RectangleF(0, 0, 10, 5), r.GetBounds2());                    // own coordinates
            // GetBounds2 ignores transforms, while this path applies scale(2) to get 20x10 and
            // then the group's translate(10,20).
            Assert.Equal(new RectangleF(10, 20, 20, 10), r.GetTransformedPath().GetBounds()); // scaled, then moved by the group

            // Bottom-right at (50,50) puts the transformed 20x10 box at (30,40).
            r.AlignTo(new PointF(50, 50), ContentAlignment.BottomRight);
            Assert.Equal(new RectangleF(30, 40, 20, 10), r.GetTransformedPath().GetBounds());
            r.AlignTo(new PointF(0, 0), ContentAlignment.TopLeft);
            Assert.Equal(new RectangleF(0, 0, 20, 10), r.GetTransformedPath().GetBounds());

            SvgElement k = doc.GetElementById("k");
            // k spans x 40 to 60, but the clip keeps only x below 50; HitTest honours the clip and
            // BoundsContainPoint does not.
            Assert.True(k.HitTest(45, 10));
            Assert.False(k.HitTest(55, 10));   // outside the clip path
            Assert.True(k.BoundsContainPoint(55, 10));
        }

        [Fact]
        public void FrameFitsItsContentAndPathDataIsReadInShortForms()
        {
            // L10-5 needs no separator before the minus, .5.5 is two numbers, and the relative l
            // and h move to (10.5,-4.5) and (20.5,-4.5), giving x 0 to 20.5 and y -5 to 0.
            SvgDocument doc = new SvgDocument("<svg width=\"100\" height=\"100\"><path id=\"p\" d=\"M0,0L10-5l.5.5h1e1\"/></svg>");
            Assert.Equal(new RectangleF(0, -5, 20.5f, 5), doc.GetElementById("p").GetBounds2());
            // With no curve before it, t uses the current point as its control, so it draws a
            // straight line to (10,0); the radius-5 arc to (20,0) then rises to y -5, and rounding
            // absorbs small float error.
            RectangleF icon = ImageExtensions.ParseSvgPath("M0 0t10 0a5 5 0 0 1 10 0").GetBounds();   // the chart's own path reader
            Assert.Equal(new[] { 0f, -5f, 20f, 5f }, new[] { icon.X, icon.Y, icon.Width, icon.Height }.Select(v => (float)System.Math.Round(v, 2)));
            SvgDocument plain = new SvgDocument("<svg width=\"100\" height=\"100\"><text id=\"t\" x=\"10\" y=\"50\">Hi</text></svg>");
            Assert.True(plain.GetElementById("t").GetBounds2().Height > 0);   // no font-size anywhere: the initial one

            SvgDocument inner = new SvgDocument("<svg width=\"20\" height=\"10\"><rect width=\"20\" height=\"10\" fill=\"#FF0000\"/></svg>");
            // The scale is the smaller of 40/20 and 40/10, which is 2, and the 40x20 result is
            // centred 10 below the frame's top, giving (60,70) to (100,90).
            ContentAlignedShape frame = (ContentAlignedShape)doc.GetRootElement().AddChildFromXml("<frame x=\"60\" y=\"60\" width=\"40\" height=\"40\"/>");
            frame.Content = inner.GetRootElement();
            PointF[] corners = { new PointF(0, 0), new PointF(20, 10) };
            frame.ComputeFitMatrix().TransformPoints(corners);
            Assert.Equal(new[] { new PointF(60, 70), new PointF(100, 90) }, corners); // scaled by 2, centred

            // At double size, pixel (160,160) is (80,80) inside the content, and (160,130) is
            // (80,65) in the empty band above it.
            Bitmap bmp = doc.CreateBitmap(200, 200);
            AssertColour("#FF0000", bmp.GetPixel(160, 160));
            Assert.Equal(0, bmp.GetPixel(160, 130).A);
        }

        [Fact]
        public void IconButtonPaintsItsSelectedElementsInTheCheckedColour()
        {
            // The rect has class icon and no fill, so checking the button has to paint it in
            // CheckedColor through the FillSelector match.
            SvgButton button = new SvgButton { Size = new Size(40, 40), IsCheckable = true, FillSelector = "icon", CheckedColor = Color.Red };
            button.SvgSource = "<svg width=\"40\" height=\"40\"><rect class=\"icon\" width=\"40\" height=\"40\"/></svg>";
            button.IsChecked = true;
            Bitmap bmp = new Bitmap(40, 40);
            button.DrawToBitmap(bmp, new Rectangle(0, 0, 40, 40));
            AssertColour("#FF0000", bmp.GetPixel(20, 20));
        }
    }
}
