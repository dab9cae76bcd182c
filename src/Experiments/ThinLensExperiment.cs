/*
 * Simulates a thin lens forming an inverted image of an object on a screen, and fills a sweep
 * table from the lens equation. BuildLayout centres the lens between object and screen, fixes the
 * pixel scale from their gap and clips the image to its display area. UpdateView calls
 * ComputePositions, which places object and screen from the distance settings and derives image
 * sharpness and magnification, then redraws. CloneTable computes image distance, product and sum
 * for each object distance, and GetExtraValues fits a line through them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Acoustics.Charting;
using Experiment;
using App.Text;
using Controls;
using App.Controls;

namespace Experiments {
    class ThinLensExperiment : ExperimentBase {
        private RectangleF objectBounds;
        private RectangleF screenBounds;
        /// <summary>
        /// Initial pixel gap between the object's right edge and the screen's left edge; ToPixels
        /// maps 100 distance units onto it.
        /// </summary>
        private float objectToScreen;
        private PointF lensPosition;
        private PointF objectPosition;
        private PointF screenPosition;
        private PointF imageCenter;
        /// <summary>
        /// 1 when the screen is exactly at the sharp-image distance, falling linearly to 0 at 20%
        /// of the focal length away.
        /// </summary>
        private float sharpness;
        private float magnification;

        public ThinLensExperiment(string name)
                : base(name) {
            // Starts at 1 so the image is unscaled until ComputePositions runs.
            this.magnification = 1;
            this.IsHighlighted = false;
        }

        public override void BuildLayout() {
            SvgElement objectElement=this.Document.GetElementById(StringTable.GetString1274());
            SvgElement lens=this.Document.GetElementById(StringTable.GetString1275());
            SvgElement screen=this.Document.GetElementById(StringTable.GetString1276());
            SvgElement image=this.Document.GetElementById(StringTable.GetString49());
            SvgElement imageArea=this.Document.GetElementById(StringTable.GetString1277());

            RectangleF lensBounds=lens.GetBounds2();

            this.objectBounds=objectElement.GetBounds2();
            this.screenBounds=screen.GetBounds2();
            this.objectToScreen=this.screenBounds.X - this.objectBounds.Right;
            // Midway across the object-to-screen gap, at the lens's own bottom edge.
            this.lensPosition=new PointF(this.objectBounds.Right + this.objectToScreen / 2, lensBounds.Bottom);
            lens.AlignTo(this.lensPosition, ContentAlignment.BottomCenter, false);
            this.objectPosition=this.objectBounds.Location;
            this.screenPosition=this.screenBounds.Location;
            this.imageCenter=imageArea.GetCenter();
            // Clipping to the image area keeps the scaled image inside its frame.
            System.Drawing.Drawing2D.GraphicsPath clip=new System.Drawing.Drawing2D.GraphicsPath();
            clip.AddRectangle(imageArea.GetBounds2());
            image.ClipPath = clip;
        }

        private float ToPixels(float value) {
            return value * this.objectToScreen / 100;
        }

        public override void UpdateView() {
            this.ComputePositions();
            // Positions are computed before styles are reset and elements are moved.
            this.Document.GetRootElement().ResetComputedStyles();
            SvgElement objectElement=this.Document.GetElementById(StringTable.GetString1274());
            this.Document.GetElementById(StringTable.GetString1275());
            SvgElement screen=this.Document.GetElementById(StringTable.GetString1276());
            SvgElement image=this.Document.GetElementById(StringTable.GetString49());
            objectElement.Attributes.Transform = null;
            objectElement.AlignTo(this.objectPosition, ContentAlignment.TopRight, false);
            screen.Attributes.Transform = null;
            screen.AlignTo(this.screenPosition, ContentAlignment.TopLeft, false);
            // Both attributes take the sharpness value.
            image.SetAttribute(StringTable.GetString146(), this.sharpness, true);
            image.SetAttribute(StringTable.GetString155(), this.sharpness, true);
            // Transform cleared first so scaling and rotation don't stack across frames.
            image.Attributes.Transform = null;
            image.ScaleBy(this.magnification, this.magnification, false);
            image.AlignTo(this.imageCenter, ContentAlignment.MiddleCenter, true);
            // Rotating 180° about the centre draws the image inverted.
            image.Rotate(180, this.imageCenter, true);
        }

        /// <summary>
        /// Places object and screen from their distances to the lens and derives sharpness and
        /// magnification from the lens equation.
        /// </summary>
        private void ComputePositions() {
            float objectDistance=this.Graph.GetValueByName(StringTable.GetString1278());
            float imageDistance=this.Graph.GetValueByName(StringTable.GetString125());
            float focalLength=this.Graph.GetValue(StringTable.GetString1279());
            float objectOffset=this.ToPixels(objectDistance);
            float imageOffset=this.ToPixels(imageDistance);
            this.objectPosition=new PointF(this.lensPosition.X - objectOffset, this.objectBounds.Y);
            this.screenPosition=new PointF(this.lensPosition.X + imageOffset, this.screenBounds.Y);
            float epsilon=0.00001f;
            // v = f·u/(u − f); the small epsilon keeps the divisor nonzero when u equals f.
            // Example: f 12, u 30 gives v 20.
            float sharpImageDistance=focalLength * objectDistance / (objectDistance - focalLength + epsilon);
            // A negative sharp distance (object inside the focal length) gives no sharp image at
            // all.
            if (sharpImageDistance < 0)
            {
                this.sharpness=0;
            }
            else
            {
                // Example: v 20 and f 12 give a tolerance of 2.4; a screen at 22 gives 1 − 2/2.4 ≈
                // 0.17, and 23 or beyond gives 0.
                this.sharpness=1 - Math.Min(1, Math.Abs(sharpImageDistance - imageDistance) / (0.2f * focalLength));
            }
            // Image scale follows the set distances, not the sharp-image distance.
            this.magnification=imageDistance / objectDistance;
        }

        protected override Chart2 CreateSeries() {
            List<KeyValuePair<string, string>> axes=new List<KeyValuePair<string, string>>();
            List<LineShape> shapes=new List<LineShape>();
            shapes.Add(LineShape.LINEAR);
            axes.Add(new KeyValuePair<string, string>(StringTable.GetString1280(), StringTable.GetString1281()));
            return new Chart2(axes, shapes);
        }

        /// <summary>
        /// For each swept object distance, stores the sharp image distance and the product and sum
        /// of both distances.
        /// </summary>
        public override SweepTable CloneTable() {
            SweepTable table=this.Table.Clone();
            table.FillFirstVariable();
            int steps= table.CountSteps();

            float focalLength=this.Graph.GetValue(StringTable.GetString1279());
            for (int i=0; i < steps; i++)
            {
                float objectDistance=table.GetResults()[StringTable.GetString1278()][i];
                // From 1/u + 1/v = 1/f. Example: f 12, u 25 gives v ≈ 23.08.
                float imageDistance=1f / (1f / focalLength - 1f / objectDistance);
                float sum=objectDistance + imageDistance;
                // For every row, product = f·sum (576.9 = 12·48.08 in the example), so the two
                // charted columns lie on a straight line through the origin.
                float product=objectDistance * imageDistance;
                table.GetResults()[StringTable.GetString125()][i]=AcousticMath.RoundSignificant(imageDistance);
                table.GetResults()[StringTable.GetString1280()][i]=AcousticMath.RoundSignificant(product);
                table.GetResults()[StringTable.GetString1281()][i]=AcousticMath.RoundSignificant(sum);
            }
            return table;
        }

        protected override SweepTable CreateTable() {
            SweepTable table=new SweepTable();
            table.AddVariable(new ReadingItem(StringTable.GetString1278(), StringTable.GetString1282(), StringTable.GetString1108(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString125(), StringTable.GetString1283(), StringTable.GetString1108(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1280(), StringTable.GetString1284(), StringTable.GetString1197(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString1281(), StringTable.GetString1285(), StringTable.GetString1108(), 0, ConstantGroup.None, false));

            // Sweep settings for the object-distance column: 25 to 50 in steps of 5.
            table.SetMinValue(25);
            table.SetMaxValue(50);
            table.SetStepValue(5);
            return table;
        }

        protected override ExperimentSession CreateGraph() {
            ExperimentSession session=new ExperimentSession();

            ReadingItem objectDistance=new ReadingItem(StringTable.GetString1278(), StringTable.GetString1282(), StringTable.GetString1108(), 50, ConstantGroup.None, false);
            objectDistance.Max = 50;
            objectDistance.Min = 15;
            objectDistance.Step = 0.1f;
            session.AddVariable(objectDistance);
            session.VariableNames.Add(objectDistance.Key);

            ReadingItem imageDistance=new ReadingItem(StringTable.GetString125(), StringTable.GetString1283(), StringTable.GetString1108(), 50, ConstantGroup.None, false);
            imageDistance.Max = 50;
            imageDistance.Min = 15;
            imageDistance.Step = 0.1f;
            session.AddVariable(imageDistance);
            session.VariableNames.Add(imageDistance.Key);

            // Focal length default 12, below the 15 minimum of both distance sliders, so
            // ComputePositions gets positive sharp distances across their range.
            ReadingItem focalLength=new ReadingItem(StringTable.GetString1279(), StringTable.GetString1286(), StringTable.GetString1108(), 12, ConstantGroup.None, false);
            session.AddVariable(focalLength);
            return session;
        }

        public override Dictionary<int, float> GetExtraValues() {
            Dictionary<int, float> results=new Dictionary<int, float>();
            SweepTable table=this.CloneTable();
            LinearFit fit=this.Series.Items[0].BuildLinearFunction(table);
            // Key 0 holds the inverse of the fitted slope and key 1 holds the slope times 100,
            // both rounded.
            results[0]=AcousticMath.RoundSignificant(1f / fit.Slope());
            results[1]=AcousticMath.RoundSignificant(100f * fit.Slope());
            return results;
        }
    }
}
