using System.Drawing;

namespace Experiments
{
    partial class TippingBlockExperiment
    {
        private RectangleF fzj;

        private RectangleF fzk;

        private PointF fzn;

        private PointF fzo;

        private PointF fzp;

        private float fzq;

        private PointF fzr;

        private float fzs;
    }
}
