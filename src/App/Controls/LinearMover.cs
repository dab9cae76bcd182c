/*
 * Moves a control along a straight line. Start stores two coefficients derived from the distance
 * and duration, plus the unit direction of the line. Each Advance turns the elapsed time into
 * distance travelled and projects it onto X and Y.
 */
using System.Drawing;
using System.Windows.Forms;
using Controls;

namespace App.Controls
{
    /// <summary>
    /// 沿直线移动对象
    /// </summary>
    public class LinearMover : ControlMover
    {
        private double sinY;
        private double cosX;

        public LinearMover()
        {
        }

        public override void Start(Control control, Point _start, Point _end, int _lastStepIndex, int _interval,
            int _duration)
        {
            base.Start(control, _start, _end, _lastStepIndex, _interval, _duration);
            distance = Distance(_start, _end);
            startValue = TransitionBase.ComputeAcceleration(distance, _duration, true);
            endValue = TransitionBase.ComputeVelocity(distance, _duration, true);
            double dx = _end.X - _start.X;
            double dy = _end.Y - _start.Y;
            // These are the unit direction components: for start (0,0) and end (30,40) the
            // distance is 50, so cosX is 0.6 and sinY is 0.8.
            sinY = dy / distance;
            cosX = dx / distance;
        }

        public override void Advance()
        {
            base.Advance();
            double s = TransitionBase.ComputeDisplacement(endValue, startValue, progress, true);
            // With those numbers, s = 25 lands at (15, 20), and the int casts below truncate
            // toward zero.
            double x = startPoint.X + s * cosX;
            double y = startPoint.Y + s * sinY;
            control.Left = (int) x;
            control.Top = (int) y;
        }
    }
}
