using System.Drawing;
using App.Controls;

namespace Experiments
{
    partial class SpringMassExperiment
    {
        private RectangleF fyo;

        private RectangleF fyp;

        private RectangleF fyq;

        private RectangleF fyr;

        private int fys;

        private int fyt;

        private int fyu;

        private int fyv;

        private float fyw;

        private ScaleBase fyx;
    }
}
