/*
 * Fields of the axis: division count, height limit, label step and widths, and two layout
 * rectangles.
 */
using System.Drawing;

namespace App.Experiments
{
    partial class StepAxis
    {
        private int divisions;

        private float maxHeight;

        private int labelStep;

        private float[] labelWidths;

        private RectangleF labelOrigin;

        private RectangleF plotArea;
    }
}
