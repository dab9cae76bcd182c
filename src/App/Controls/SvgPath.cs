/*
 * Turns SVG path data into a GDI+ GraphicsPath and draws it. The constructor calls Parse, which
 * normalises the text in Attributes.PathData, splits it into command letters with their numbers,
 * and fills Paths with one entry per command and parameter group. BuildPath then walks Paths in
 * order, tracking the current point, the subpath start and the last control point, and turns each
 * entry into lines, cubic Béziers or arcs; arcs go through DrawArcHelper, ArcHelp and
 * AngleBetween. RenderContent and GetBounds2 each build a fresh path from Paths, so Parse must
 * have run before either is used.
 */
using Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D; 
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using App.Text;

namespace App.Controls
{
    partial class SvgPath : SvgElement        
    {
        /// <summary>
        /// Runs Parse with no argument, so Paths is filled from the path data already present in
        /// Attributes when this body runs, which is after the base constructor.
        /// </summary>
        public SvgPath(ElementRegistry registry, XElement xElement, SvgElement parent, int num) : base(registry, xElement, parent, num)
        {
            // Parse path data from the attributes
            Parse();
        }

        /// <summary>
        /// Rebuilds Paths from scratch on every call, so calling it again replaces earlier commands
        /// rather than adding to them. When strD is non-empty it is first stored through
        /// SetAttribute under the key from StringTable.iwq(); null or empty keeps the current path
        /// data.
        /// </summary>
        public void Parse(string strD = null)        
        {
            if (!string.IsNullOrEmpty(strD))
            {
                SetAttribute(StringTable.iwq(), strD, false);
            }

            // Standardlize path data string
            Attributes.PathData = Regex.Replace(Attributes.PathData, StringTable.jea(), (m) =>
            { return Convert.ToSingle(m.Value, CultureInfo.InvariantCulture).ToString(StringTable.jzb(), CultureInfo.InvariantCulture); });
            // Each number matched by the StringTable.jea() pattern was rewritten above by parsing
            // it as a float and reformatting it with invariant culture, so the text fed to the
            // command regex has a uniform number form whatever the machine's locale.
            Paths = new List<KeyValuePair<string, float[]>>();

            // Extract path information
            Regex rex = new Regex(StringTable.jeb(), RegexOptions.IgnoreCase);
            // The text goes through two Replace calls with strings from StringTable before
            // matching; each match gives a command letter in group 1 and its raw number text in
            // group 2.
            MatchCollection mtc = rex.Matches(Attributes.PathData.Replace(StringTable.GetString56(), StringTable.GetString57()).Replace(StringTable.GetString92(), StringTable.jec()));
            foreach (Match m in mtc)
            {
                // Letter case is kept because BuildPath treats upper case as absolute and lower
                // case as relative coordinates.
                string character = m.Groups[1].Value;
                string strNumbers = m.Groups[2].Value.Trim();
                // A command with no numbers keeps its place in Paths with an empty array; in
                // BuildPath only the close-path cases read nothing from it.
                if (strNumbers.Length == 0)
                {
                    Paths.Add(new KeyValuePair<string, float[]>(character, new float[] { }));
                    continue;
                }

                List<float> fNumbers = new List<float>();
                // Any token that fails float parsing is reported as a plain Exception with the
                // message from StringTable.jed(); the inner exception is dropped, and Paths keeps
                // the entries already added for earlier commands.
                try
                {
                    fNumbers = Convert2StringArray(strNumbers).Select(c => Convert.ToSingle(c, CultureInfo.InvariantCulture)).ToList();
                }
                catch (Exception)
                {
                    throw new Exception(StringTable.jed());
                }
                // ExtractPath may turn one match into several entries, one per full parameter
                // group.
                Paths.AddRange(ExtractPath(character, fNumbers));
            }
        }

        /// <summary>
        /// Splits the number text on commas and spaces and returns the tokens in order. A token
        /// matching the StringTable.GetString50() pattern is cut at every '.' and rebuilt into one
        /// token per piece after the first: the first two pieces are joined with GetString51(), and
        /// each later piece gets GetString51() as a prefix. A token with pieces a, b and c thus
        /// yields two tokens, a+sep+b and sep+c, where sep is that string.
        /// </summary>
        private string[] Convert2StringArray(string strNumbers)
        {
            string[] strs = strNumbers.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> results = new List<string>();
            Regex rex = new Regex(StringTable.GetString50());

            foreach (string str in strs)
            {
                if (str.Length == 0)
                {
                    continue;
                }
                else if (rex.IsMatch(str))
                {
                    string[] tmpStrs = str.Split(new char[] { '.' });
                    for (int i = 1; i < tmpStrs.Length; i++)
                    {
                        if (i == 1)
                        { results.Add(tmpStrs[0] + StringTable.GetString51() + tmpStrs[1]); }
                        else
                        { results.Add(StringTable.GetString51() + tmpStrs[i]); }
                    }
                }
                else
                    results.Add(str);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Gives how many values one group of each command takes, ignoring letter case; ExtractPath
        /// uses it to cut the number list into groups, e.g. 7 for an arc: two radii, rotation, two
        /// flags and the end point. Letters not listed give 0.
        /// </summary>
        private int GetCharNumCount(string character)
        {
            switch (character.ToLower())
            {
                case "m": return 2;
                case "z": return 0;
                case "l": return 2;
                case "h": return 1;
                case "v": return 1;
                case "q": return 4;
                case "c": return 6;
                case "s": return 4;
                case "t": return 2;
                case "a": return 7;
                default: return 0;
            }
        }

        /// <summary>
        /// Cuts fNumbers into consecutive groups of the command's size and returns one entry per
        /// group, all carrying the same letter. Integer division drops trailing values that do not
        /// fill a group: five numbers for "l" give two pairs and the fifth is discarded.
        /// </summary>
        private List<KeyValuePair<string, float[]>> ExtractPath(string character, List<float> fNumbers)
        {
            List<KeyValuePair<string, float[]>> results = new List<KeyValuePair<string, float[]>>();
            int sourceCount = GetCharNumCount(character);
            int count = fNumbers.Count;
            bool upper = !char.IsLower(character[0]);

            // Consider the situation “m x y 1 1 1 1 1 1”
            if (character.ToLower().Equals(StringTable.GetString52()) && count > sourceCount)
            {
                // When the lower-cased letter equals StringTable.GetString52() and more values
                // than one group are present, the first group keeps the original letter and the
                // rest are relabelled with GetString54() for an upper-case letter or GetString53()
                // for a lower-case one, then grouped in pairs.
                results.Add(new KeyValuePair<string, float[]>(character, fNumbers.GetRange(0, sourceCount).ToArray()));
                fNumbers = fNumbers.GetRange(sourceCount, count - sourceCount);
                character = upper ? StringTable.GetString54() : StringTable.GetString53();
                count = fNumbers.Count;
                sourceCount = 2;
            }

            for (int i = 0; i < count / sourceCount; i++)
            {
                float[] data = fNumbers.GetRange(i * sourceCount, sourceCount).ToArray();
                results.Add(new KeyValuePair<string, float[]>(character, data));
            }

            return results;
        }        

        /// <summary>
        /// Original easy to understand about svg path please refer to 
        /// https://www.w3.org/TR/SVG/images/paths/arcs02.svg
        /// </summary>
        public override GraphicsPath BuildPath()
        {
            // Replays Paths in order into one new GraphicsPath; the callers in this class dispose
            // it. lastX/lastY hold the current point, startX/startY the start of the current
            // subpath for close commands, and x2/y2 the last second control point, which S, s, T
            // and t reflect. Entries whose key matches no case add nothing and leave the current
            // point unchanged.
            GraphicsPath p = new GraphicsPath();
            // All state starts at the origin, so a leading relative or drawing command is measured
            // from (0,0).
            float lastX = 0;
            float lastY = 0;
            float startX = 0;
            float startY = 0;

            float curPointX = 0;
            float curPointY = 0;

            // Control points of the bezier curves
            float x1 = 0;
            float y1 = 0;
            float x2 = 0;
            float y2 = 0;

            float xrad = 0;
            float yrad = 0;
            float xAngle = 0;
            float largeradFlag = 0;
            float sweepFlag = 0;
            // Holds the previous entry's letter in upper case, so the smooth commands accept
            // either case of C/S or Q/T as a predecessor.
            string lastCommand = "";

            foreach (var item in Paths)
            {
                string character = item.Key;
                float[] data = item.Value;
                string prevCommand = lastCommand;
                lastCommand = character.ToUpper();
                switch (character)
                {
                    case "M":                        
                        startX = data[0];
                        startY = data[1];

                        lastX = startX;
                        lastY = startY;

                        // StartFigure makes the following segments a new figure, so they are not
                        // joined to the previous subpath when filled or stroked.
                        p.StartFigure();
                        break;
                    case "m":
                        // Moves the current point to a new point
                        startX = data[0] + lastX;
                        startY = data[1] + lastY;

                        lastX = startX;
                        lastY = startY;

                        p.StartFigure();
                        break;
                    // CloseFigure draws back to the figure start; the current point then returns
                    // to the subpath start, so a following relative command measures from there.
                    case "Z":                        
                        p.CloseFigure();
                        lastX = startX;
                        lastY = startY;
                        break;
                    case "z":
                        p.CloseFigure();
                        lastX = startX;
                        lastY = startY;
                        break;
                    case "L":
                        // Lines is builded by from lastX, lastY to curPointX, curPointY
                        curPointX = data[0];
                        curPointY = data[1];
                        p.AddLine(lastX, lastY, curPointX, curPointY);

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "l":
                        curPointX = data[0] + lastX;
                        curPointY = data[1] + lastY;
                        p.AddLine(lastX, lastY, curPointX, curPointY);

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "H":
                        // Horizontal line keeps lastY
                        curPointX = data[0];
                        p.AddLine(lastX, lastY, curPointX, lastY);
                        lastX = curPointX;
                        break;
                    case "h":
                        curPointX = data[0] + lastX;
                        p.AddLine(lastX, lastY, curPointX, lastY);
                        lastX = curPointX;
                        break;
                    case "V":
                        // Vertical line keeps lastX
                        curPointY = data[0];
                        p.AddLine(lastX, lastY, lastX, curPointY);
                        lastY = curPointY;
                        break;
                    case "v":
                        curPointY = data[0] + lastY;
                        p.AddLine(lastX, lastY, lastX, curPointY);
                        lastY = curPointY;
                        break;
                    case "Q":
                        // Control curve to a bezier used four points
                        x1 = data[0];
                        y1 = data[1];
                        // x2/y2 store the single quadratic control point so a following T or t can
                        // reflect it.
                        x2 = x1;
                        y2 = y1;
                        curPointX = data[2];
                        curPointY = data[3];

                        List<PointF> curvePF = new List<PointF>();
                        curvePF.Add(new PointF(lastX, lastY));
                        // The quadratic Bézier becomes the cubic GDI+ needs by moving two thirds
                        // of the way from each end point toward the control point. With lastX 0,
                        // x1 3 and curPointX 6, the cubic x-values are 0, 2, 4 and 6.
                        curvePF.Add(new PointF(lastX + (x1 - lastX) * 2 / 3, lastY + (y1 - lastY) * 2 / 3));
                        curvePF.Add(new PointF(curPointX + (x1 - curPointX) * 2 / 3, curPointY + (y1 - curPointY) * 2 / 3));
                        curvePF.Add(new PointF(curPointX, curPointY));

                        // AddBeziers takes a start point followed by three points per curve, so
                        // these four points add exactly one segment.
                        p.AddBeziers(curvePF.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "q":
                        // Same as above but all the coordinates are in the relative coordinates
                        x1 = data[0] + lastX;
                        y1 = data[1] + lastY;
                        x2 = x1;
                        y2 = y1;
                        curPointX = data[2] + lastX;
                        curPointY = data[3] + lastY;

                        List<PointF> curvePF1 = new List<PointF>();
                        curvePF1.Add(new PointF(lastX, lastY));
                        curvePF1.Add(new PointF(lastX + (x1 - lastX) * 2 / 3, lastY + (y1 - lastY) * 2 / 3));
                        curvePF1.Add(new PointF(curPointX + (x1 - curPointX) * 2 / 3, curPointY + (y1 - curPointY) * 2 / 3));
                        curvePF1.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF1.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "C":
                        // Control curve to a bezier used six points
                        x1 = data[0];
                        y1 = data[1];
                        x2 = data[2];
                        y2 = data[3];
                        curPointX = data[4];
                        curPointY = data[5];

                        List<PointF> curvePF2 = new List<PointF>();
                        curvePF2.Add(new PointF(lastX, lastY));
                        curvePF2.Add(new PointF(x1, y1));
                        curvePF2.Add(new PointF(x2, y2));
                        curvePF2.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF2.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "c":
                        // Same as above but all the coordinates are in the relative coordinates
                        x1 = data[0] + lastX;
                        y1 = data[1] + lastY;
                        x2 = data[2] + lastX;
                        y2 = data[3] + lastY;
                        curPointX = data[4] + lastX;
                        curPointY = data[5] + lastY;

                        List<PointF> curvePF3 = new List<PointF>();
                        curvePF3.Add(new PointF(lastX, lastY));
                        curvePF3.Add(new PointF(x1, y1));
                        curvePF3.Add(new PointF(x2, y2));
                        curvePF3.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF3.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "S":
                        // Same as above but the first control point is set to the reflection of the previous point
                        x1 = (prevCommand == "C" || prevCommand == "S") ? lastX * 2 - x2 : lastX;
                        y1 = (prevCommand == "C" || prevCommand == "S") ? lastY * 2 - y2 : lastY;

                        x2 = data[0];
                        y2 = data[1];

                        curPointX = data[2];
                        curPointY = data[3];

                        List<PointF> curvePF6 = new List<PointF>();
                        curvePF6.Add(new PointF(lastX, lastY));
                        curvePF6.Add(new PointF(x1, y1));
                        curvePF6.Add(new PointF(x2, y2));
                        curvePF6.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF6.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "s":
                        // Same as above but all the coordinates are in the relative coordinates
                        x1 = (prevCommand == "C" || prevCommand == "S") ? lastX * 2 - x2 : lastX;
                        y1 = (prevCommand == "C" || prevCommand == "S") ? lastY * 2 - y2 : lastY;

                        x2 = data[0] + lastX;
                        y2 = data[1] + lastY;

                        curPointX = data[2] + lastX;
                        curPointY = data[3] + lastY;

                        List<PointF> curvePF7 = new List<PointF>();
                        curvePF7.Add(new PointF(lastX, lastY));
                        curvePF7.Add(new PointF(x1, y1));
                        curvePF7.Add(new PointF(x2, y2));
                        curvePF7.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF7.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "T":
                        // Same as above but the “control” points of the bezier are absent and must be calculated 
                        // based on the previous coordinates, which is calculated in the following way:
                        x1 = (prevCommand == "Q" || prevCommand == "T") ? lastX * 2 - x2 : lastX;
                        y1 = (prevCommand == "Q" || prevCommand == "T") ? lastY * 2 - y2 : lastY;
                        // Storing the derived point in x2/y2 lets a chain of T commands keep
                        // reflecting the latest control point.
                        x2 = x1;
                        y2 = y1;
                        curPointX = data[0];
                        curPointY = data[1];

                        List<PointF> curvePF4 = new List<PointF>();
                        curvePF4.Add(new PointF(lastX, lastY));
                        curvePF4.Add(new PointF(lastX + (x1 - lastX) * 2 / 3, lastY + (y1 - lastY) * 2 / 3));
                        curvePF4.Add(new PointF(curPointX + (x2 - curPointX) * 2 / 3, curPointY + (y2 - curPointY) * 2 / 3));
                        curvePF4.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF4.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "t":
                        // Same as above but all the coordinates are in the relative coordinates
                        x1 = (prevCommand == "Q" || prevCommand == "T") ? lastX * 2 - x2 : lastX;
                        y1 = (prevCommand == "Q" || prevCommand == "T") ? lastY * 2 - y2 : lastY;
                        x2 = x1;
                        y2 = y1;
                        curPointX = data[0] + lastX;
                        curPointY = data[1] + lastY;

                        List<PointF> curvePF5 = new List<PointF>();
                        curvePF5.Add(new PointF(lastX, lastY));
                        curvePF5.Add(new PointF(lastX + (x1 - lastX) * 2 / 3, lastY + (y1 - lastY) * 2 / 3));
                        curvePF5.Add(new PointF(curPointX + (x2 - curPointX) * 2 / 3, curPointY + (y2 - curPointY) * 2 / 3));
                        curvePF5.Add(new PointF(curPointX, curPointY));

                        p.AddBeziers(curvePF5.ToArray());

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "A":
                        // Arcs is a curves, which are using the elliptic, circular, or more often elliptic arcs.
                        xrad = data[0];
                        yrad = data[1];
                        xAngle = data[2];
                        largeradFlag = data[3];
                        sweepFlag = data[4];
                        curPointX = data[5];
                        curPointY = data[6];

                        // The two flags are passed on as floats; ArcHelp compares them with 0 and
                        // 1 and with each other.
                        DrawArcHelper(p, lastX, lastY, curPointX, curPointY, xrad, yrad, xAngle, largeradFlag, sweepFlag);

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                    case "a":
                        // Same as above but all the coordinates are in the relative coordinates
                        xrad = data[0];
                        yrad = data[1];
                        xAngle = data[2];
                        largeradFlag = data[3];
                        sweepFlag = data[4];
                        curPointX = data[5] + lastX;
                        curPointY = data[6] + lastY;

                        // Radii and rotation stay as given for the relative form; only the end
                        // point is offset.
                        DrawArcHelper(p, lastX, lastY, curPointX, curPointY, xrad, yrad, xAngle, largeradFlag, sweepFlag);

                        lastX = curPointX;
                        lastY = curPointY;
                        break;
                }
                                
            }

            return p;
        }

        /// <summary>
        /// Adds the SVG arc from (x1,y1) to (x2,y2) to p. ArcHelp converts the end-point form into
        /// a centre, start angle and sweep in degrees plus radii that may have been enlarged; those
        /// radii replace rx and ry here so the bounding rectangle uses them.
        /// </summary>
        internal static void DrawArcHelper(GraphicsPath p, float x1, float y1, float x2, float y2, float rx, float ry, float phi, float fA, float fS)
        {
            float[] arg = ArcHelp(x1, y1, x2, y2, rx, ry, phi, fA, fS);
            float cx = arg[0];
            float cy = arg[1];
            float startAngle = arg[2];
            float sweepAngle = arg[3];
            rx = arg[4];
            ry = arg[5];

            RectangleF rect = new RectangleF(cx - rx, cy - ry, rx * 2, ry * 2);
            // With no rotation the arc goes straight into p, connected to the preceding figure as
            // AddArc does.
            if (phi == 0)
            {
                p.AddArc(rect, startAngle, sweepAngle);
                return;
            }

            // A rotated ellipse cannot be given to AddArc directly, so the arc is drawn
            // axis-aligned in a temporary path, rotated by phi degrees about the ellipse centre,
            // and appended with connect set to false.
            GraphicsPath tmpP = new GraphicsPath();
            tmpP.AddArc(rect, startAngle, sweepAngle);
            Matrix m = new Matrix();
            m.RotateAt(phi, new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
            tmpP.Transform(m);

            p.AddPath(tmpP, false);
        }

        /// <summary>
        /// Converts an end-point arc to centre form and returns six floats in this order: centre x,
        /// centre y, start angle in degrees, sweep in degrees, rx and ry.
        /// </summary>
        private static float[] ArcHelp(float x1, float y1, float x2, float y2, float rx, float ry, float phi, float fA, float fS)
        {
            // See ttp://www.w3.org/TR/SVG/implnote.html#ArcImplementationNotes
            double pi = Math.PI;
            // phi comes in degrees and is turned into radians for the trigonometry.
            double rad = pi * phi / 180;

            double dx2 = (x1 - x2) * 0.5f;
            double dy2 = (y1 - y2) * 0.5f;
            double cosphi = Math.Cos(rad);
            double sinphi = Math.Sin(rad);

            // Half the chord between the end points, rotated by minus phi into the ellipse's own
            // axes.
            double x1_ = dx2 * cosphi + dy2 * sinphi;
            double y1_ = -dx2 * sinphi + dy2 * cosphi;

            double lam = x1_ * x1_ / rx / rx + y1_ * y1_ / ry / ry;
            // lam above 1 means the radii are too small to reach both end points, so both are
            // scaled up by sqrt(lam), the smallest size that fits. With end points (0,0) and
            // (10,0) and radius 2, x1_ is -5, lam is 25/4 = 6.25 and both radii grow to 5.
            if (lam > 1)
            {
                rx = Convert.ToSingle(Math.Sqrt(lam) * rx);
                ry = Convert.ToSingle(Math.Sqrt(lam) * ry);
            }

            // After scaling the fraction is zero, and rounding can push it slightly negative;
            // Math.Max keeps the square root defined. In the example above the fraction is 0, so
            // factor becomes sqrt(1e-7), about 0.0003, and the centre lands almost on the chord
            // midpoint (5,0).
            double factor = Math.Sqrt(Math.Max(1e-7, (rx * rx * ry * ry - rx * rx * y1_ * y1_ - ry * ry * x1_ * x1_) /
                (rx * rx * y1_ * y1_ + ry * ry * x1_ * x1_)));
            double cx_ = factor * rx * y1_ / ry;
            double cy_ = -factor * ry * x1_ / rx;

            // Of the two possible centres, the sign chosen here picks the one matching the
            // large-arc and sweep flags; equal flags take the negated one.
            if (fA == fS)
            {
                cx_ = -cx_;
                cy_ = -cy_;
            }

            // The centre is rotated back by phi and moved from the chord midpoint into path
            // coordinates.
            double cx = cx_ * cosphi - cy_ * sinphi + (x1 + x2) * 0.5;
            double cy = cx_ * sinphi + cy_ * cosphi + (y1 + y2) * 0.5;

            // Angles are measured in the unit-circle space of the ellipse: theta1 from the x-axis
            // to the start point, dtheta from the start to the mirrored end point (-x1_, -y1_).
            double theta1 = AngleBetween(new double[] { 1, 0 }, new double[] { (x1_ - cx_) / rx, (y1_ - cy_) / ry });
            double dtheta = AngleBetween(new double[] { (x1_ - cx_) / rx, (y1_ - cy_) / ry },
                new double[] { (-x1_ - cx_) / rx, (-y1_ - cy_) / ry });

            double tmp = theta1;
            // Both angles are re-expressed through Atan2(ry*sin, rx*cos), turning a parametric
            // angle into the polar angle of the same point on the ellipse; dtheta becomes the
            // converted end angle minus the converted start angle.
            theta1 = Math.Atan2(ry * Math.Sin(theta1), rx * Math.Cos(theta1));
            dtheta = Math.Atan2(ry * Math.Sin(dtheta + tmp), rx * Math.Cos(dtheta + tmp)) - theta1;

            if (x1 < x2 && fS == 0)
            {
                theta1 -= pi;
            }

            // Forces the sweep direction to match the sweep flag, 0 giving a negative sweep and 1
            // a positive one, by adding or removing a full turn. Flag values other than 0 or 1
            // leave dtheta as computed.
            if (fS == 0 && dtheta > 0)
            {
                dtheta -= 2 * pi;
            }
            else if (fS == 1 && dtheta < 0)
            {
                dtheta += 2 * pi;
            }


            // Converted to degrees because GraphicsPath.AddArc takes degrees.
            return new float[] { Convert.ToSingle(cx), Convert.ToSingle(cy), Convert.ToSingle(theta1 * 180 / pi),
                Convert.ToSingle(dtheta * 180 / pi), rx, ry };
        }

        /// <summary>
        /// Returns the signed angle in radians from v1 to v2: the cosine is the dot product over
        /// the product of the lengths, clamped to [-1,1] so rounding cannot make Acos return NaN,
        /// and the sign is that of the 2D cross product. From (1,0) to (0,1) the result is +pi/2;
        /// from (0,1) to (1,0) it is -pi/2.
        /// </summary>
        private static double AngleBetween(double[] v1, double[] v2)
        {
            double dx1 = v1[0];
            double dy1 = v1[1];
            double dx2 = v2[0];
            double dy2 = v2[1];
            double ang1 = Math.Sqrt(dx1 * dx1 + dy1 * dy1);
            double ang2 = Math.Sqrt(dx2 * dx2 + dy2 * dy2);
            double x = dx1 * dx2 + dy1 * dy2;

            return Math.Sign(dx1 * dy2 - dy1 * dx2) * Math.Acos(Math.Max(-1, Math.Min(1, x / (ang1 * ang2))));
        }

        /// <summary>
        /// Builds a fresh path on every call, then fills it and strokes it, so the outline is drawn
        /// over the fill; each step runs only when HasFill or HasStroke allows.
        /// </summary>
        public override void RenderContent(Graphics g)
        {
            GraphicsPath gps = BuildPath();

            // An empty path is skipped and nothing is drawn.
            if (gps.PointCount == 0)
            {
                return;
            }

            if (HasFill())
            {
                // The brush and the pen are created per call and disposed right after use.
                Brush brush = FillBrush();
                g.FillPath(brush, gps);
                brush.Dispose();
            }

            if (HasStroke())
            {
                Pen strokePen = CreateStrokePen();
                g.DrawPath(strokePen, gps);
                strokePen.Dispose();
            }

            gps.Dispose(); 
        }

        /// <summary>
        /// Builds a throwaway path only to measure it; GetBounds without a pen gives the geometric
        /// bounds, so stroke width is not included.
        /// </summary>
        public override RectangleF GetBounds2()
        {
            GraphicsPath gps = BuildPath();
            RectangleF rf = gps.GetBounds();
            gps.Dispose();
            return rf;
        }
    }
}
