/*
 * Holds the shared styling and numeric layout of a chart axis and leaves the drawing to
 * subclasses. DrawGrid and DrawTicks forward to the abstract PaintGrid and PaintTicks, which can
 * use the pen factories and spacing helpers here. GetPosition, ApplyScale and GetScale map values
 * and exchange settings with an AxisScale. Each setting is a plain field behind a property.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Text;

namespace Acoustics.Charting
{
    abstract class AxisRenderer
    {
        protected const int defaultPadding = 20;

        protected float majorWidth = 3;
        protected float minorWidth = 1.5f;
        protected float gridWidth = 1f;

        protected Color majorColor = Color.White;
        protected Color minorColor = Color.Gray;
        /// <summary>
        /// Parsed from an HTML colour string held in StringTable when the renderer is constructed.
        /// </summary>
        protected Color gridColor = ColorTranslator.FromHtml(StringTable.ith());

        protected float extent = 100;

        protected int divisions = 5;

        protected bool showGrid = true;
        /// <summary>
        /// The value distance between labelled ticks; GetStepCount divides by it and
        /// FormatTickLabel multiplies by it.
        /// </summary>
        protected float stepSize = 10;

        protected string title = StringTable.GetString0();

        protected ViewState target;

        public float MajorWidth
        {
            set { majorWidth = value; }
            get { return majorWidth; }
        }

        public float MinorWidth
        {
            set { minorWidth = value; }
            get { return minorWidth; }
        }

        public float GridWidth
        {
            set { gridWidth = value; }
            get { return gridWidth; }
        }

        public Color MajorColor
        {
            set { majorColor = value; }
            get { return majorColor; }
        }

        public Color MinorColor
        {
            set { minorColor = value; }
            get { return minorColor; }
        }

        public Color GridColor
        {
            set { gridColor = value; }
            get { return gridColor; }
        }

        public float Extent
        {
            set { extent = value; }
            get { return extent; }
        }

        public int Divisions
        {
            set { divisions = value; }
            get { return divisions; }
        }

        public bool ShowGrid
        {
            set { showGrid = value; }
            get { return showGrid; }
        }

        public float StepSize
        {
            set { stepSize = value; }
            get { return stepSize; }
        }

        public string Title
        {
            set { title = value; }
            get { return title; }
        }

        public ViewState Target
        {
            get { return target; }
        }

        /// <summary>
        /// The target view state is fixed here, since Target has no setter.
        /// </summary>
        public AxisRenderer(ViewState target)
        {
            this.target = target;
        }

        public void DrawGrid(Graphics ff)
        {
            this.PaintGrid(ff);
        }
        public void DrawTicks(Graphics ff)
        {
            this.PaintTicks(ff);
        }

        protected abstract void PaintGrid(Graphics ff);

        protected abstract void PaintTicks(Graphics ff);

        /// <summary>
        /// Each call allocates a new Pen, which the caller owns and should dispose after painting.
        /// </summary>
        protected Pen CreateMajorPen()
        {
            return new Pen(majorColor, majorWidth)
            {
                Alignment = PenAlignment.Center
            };
        }

        protected Pen CreateMinorPen()
        {
            return new Pen(minorColor, minorWidth)
            {
                Alignment = PenAlignment.Center
            };
        }

        protected Pen CreateGridPen()
        {
            return new Pen(gridColor, gridWidth)
            {
                DashStyle = DashStyle.Dash,
                Alignment = PenAlignment.Center
            };
        }

        /// <summary>
        /// With the defaults, 100 / 5 gives 20 between divisions. Zero divisions yields infinity
        /// rather than an exception because the division is in float.
        /// </summary>
        protected float GetDivisionSpacing()
        {
            return extent / divisions;
        }

        /// <summary>
        /// The defaults give 100 / 10 = 10 steps; the result is fractional when extent is not a
        /// multiple of stepSize.
        /// </summary>
        public float GetStepCount()
        {
            return extent / stepSize;
        }

        /// <summary>
        /// 获取刻度显示标签
        /// </summary>
        /// <param name="n">横坐标下的刻度索引</param>
        /// <returns>刻度标签</returns>
        public string FormatTickLabel(int n)
        {
            // The step is rounded to 5 decimals before it is multiplied by the tick index; for
            // example n = 3 with a step of 2.5 gives "7.5", formatted with the current culture.
            float roundedStep = (float)Math.Round(stepSize, 5);

            return (n * roundedStep).ToString();
        }

        public abstract float GetPosition(float p);

        public abstract void ApplyScale(AxisScale p);

        public abstract AxisScale GetScale();
    }
}
