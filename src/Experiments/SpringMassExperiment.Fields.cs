/*
 * Layout state for this partial class. It holds four rectangles, four integer measurements, a
 * float height, and a ScaleBase from App.Controls named stopwatch, which is null until assigned.
 */
using System.Drawing;
using App.Controls;

namespace Experiments
{
    partial class SpringMassExperiment
    {
        private RectangleF pointerBounds;

        private RectangleF ruleBounds;

        private RectangleF gridBounds;

        private RectangleF stopwatchBounds;

        private int swingAngle;

        private int halfRodLength;

        private int rodLengthCm;

        private int rodWidthCm;

        private float ruleHeight;

        private ScaleBase stopwatch;
    }
}
