/*
 * Shows a level rising from the bottom of a vertical scale from 0 to 100 in an SVG document. Two
 * markers flag a nonzero value and a level past the top of the scale. The constructor measures the
 * scale, appends a frame sized to the bounds of transformTarget and hides both markers. Refresh
 * then recomputes the level position and the visibility of each marker from StepIndex and
 * CurrentValue.
 */
using App.Controls;
using App.Text;
using Controls;
using System;
using System.Windows.Forms;

namespace App.Experiments
{
    class ProgressAxis : ScaleBase
    {
        private System.Drawing.RectangleF scaleRect;

        private System.Drawing.RectangleF areaRect;

        private float maxValue;

        private SvgElement levelMarker;

        private SvgElement overflowMarker;

        public ProgressAxis(
            SvgDocument __xamlTable) : base()
        {
            this.maxValue = 100;
            this.Precision = 0.05F;
            this.Drawing = __xamlTable;
            this.scaleRect = __xamlTable.registry.GetElement(StringTable.GetString1417()).GetBounds2();
            this.StepSize = 1.0F;
            // Each step is one unit, so a scaleRect height of 200 gives 2 per step.
            this.StepAngle = this.scaleRect.Height / this.maxValue;

            var theRect = __xamlTable.registry.transformTarget.GetBounds2();
            this.areaRect = theRect;
            __xamlTable.registry.transformTarget.AddChildFromXml(this.BuildFrame(theRect.X, theRect.Y, theRect.Width, theRect.Height), -1);
            this.levelMarker = __xamlTable.registry.GetElement(StringTable.GetString1477());
            this.overflowMarker = __xamlTable.registry.GetElement(StringTable.GetString1478());
            this.levelMarker.SetVisibility(false);
            this.overflowMarker.SetVisibility(false);

            UnitLabel = StringTable.GetString1479();
        }

        private string BuildFrame(float x, float y, float width, float height)
        {
            return string.Format(
                StringTable.GetString1419(),
                new object[]
                {
                    x,
                    y,
                    width,
                    height,
                });
        }

        public override void Refresh(int width, int height)
        {
            // tX is measured up from the bottom of the scale: Y 10, height 200 and StepIndex 102
            // give 210 - 204 = 6, which is above the top, so overflowMarker is shown.
            var tX = scaleRect.Y + scaleRect.Height - StepIndex * this.StepAngle;
            var fillHeight = this.areaRect.Height - tX;

            this.Drawing.registry.GetElement(StringTable.GetString1477()).Attributes.SetProperty(
                StringTable.GetString162(), StringTable.GetString1425(), true);


            var info = this.Drawing.registry.GetElement(StringTable.GetString303());
            info.Attributes.SetProperty(StringTable.GetString150(), fillHeight.ToString() ?? StringTable.GetString0(), true);
            info.Attributes.SetProperty(StringTable.GetString304(), tX.ToString() ?? StringTable.GetString0(), true);
            
            this.overflowMarker.SetVisibility(tX < this.scaleRect.Y);
            this.levelMarker.SetVisibility(this.CurrentValue != 0);
        }

        public override int TickCount()
        {
            // Four steps beyond maxValue are allowed, so the level can go past the top of the
            // scale.
            return System.Convert.ToInt32(this.maxValue) + 4;
        }

        public override float PickRandomReading(int type = 1, int length = 3)
        {
            // 做一个计算的值，以该值为最终值
            var n = ScaleBase.random.Next(0, this.TickCount());

            // 以档位中的哪一个做最后求出的n
            var xu = this.StepSize * n + this.StartValue;

            // Rounds down to a multiple of 50; with StartValue 0 the only results are 0, 50, or
            // 100 (the last when n is 100 to 103).
            return (int)Math.Floor(xu / 50.0F) * 50;
        }
    }
}
