/*
 * Drives a ControlMover from a WinForms timer. Start snaps the control to the start point, works
 * out the step count from DurationMs and the fixed 20 ms interval, passes both to the mover and
 * enables the timer. Each tick advances the mover one step until that count is reached. Complete
 * then snaps the control to the end point, disposes the timer, resets the mover and raises the
 * callback. ControlMover holds the per-run counters that subclasses read when computing positions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    public class ControlAnimator
    {
        private Control m_control;
        private EventHandler m_callback;
        private ControlMover m_curve;
        private Point m_start;
        private Point m_end;
        private Timer m_timer;
        private const int INTERVAL = 20;
        /// <summary>
        /// This is the delay in milliseconds before the first tick only; that tick switches the
        /// timer back to the 20 ms interval and clears it.
        /// </summary>
        public int PendingInterval;
        private int m_stepIndex;
        private int m_lastStepIndex;
        private bool _m_isFinish;

        public bool IsFinished
        {
            get => _m_isFinish;
        }

        public int DurationMs = 300;

        /// <summary>
        /// 控件移动动画
        /// </summary>
        /// <param name="control">控件</param>
        /// <param name="start">开始位置</param>
        /// <param name="end">结束位置</param>
        /// <param name="curve">曲线函数</param>
        /// <param name="callback">移动完毕事件</param>
        public ControlAnimator(Control control, Point start, Point end, ControlMover curve, EventHandler callback = null)
        {
            m_control = control;
            m_callback = callback;
            m_curve = curve;
            m_start = start;
            m_end = end;
            m_timer = new Timer();
            m_timer.Tick += m_timer_Tick;
        }

        private void m_timer_Tick(object sender, EventArgs e)
        {
            if (PendingInterval > 0)
            {
                m_timer.Interval = INTERVAL;
                PendingInterval = 0;
            }

            m_stepIndex++;
            m_timer.Enabled = false;
            m_curve.Advance();
            m_timer.Enabled = true;
            // Completion is checked after Advance, so the last step still moves the control before
            // Complete snaps it exactly onto the end point.
            if (m_stepIndex >= m_lastStepIndex)
                Complete();
        }

        public void Start()
        {
            m_timer.Interval = PendingInterval > 0 ? PendingInterval : INTERVAL;
            m_control.Left = m_start.X;
            m_control.Top = m_start.Y;
            // A zero-length move skips the timer and goes straight to Complete, which also keeps
            // LinearMover from dividing by a zero distance.
            if (ControlMover.Distance(m_start, m_end) == 0f)
            {
                Complete();
                return;
            }

            // This is integer division: the default 300 ms gives 15 steps. A DurationMs below 20
            // gives 0, so the mover is done at once and the first tick completes.
            m_lastStepIndex = DurationMs / INTERVAL;
            m_curve.Start(m_control, m_start, m_end, m_lastStepIndex, INTERVAL, DurationMs);
            m_timer.Enabled = true;
        }

        public void Complete()
        {
            m_control.Left = m_end.X;
            m_control.Top = m_end.Y;
            m_timer.Enabled = false;
            m_timer.Dispose();
            // Once the timer is disposed and nulled, Pause and Resume return without doing
            // anything.
            m_timer = null;
            m_stepIndex = 0;
            m_curve.Reset();
            if (m_callback != null)
                m_callback.Invoke(m_control, null);
            // Complete runs whether it is reached from Start or from a tick, so the callback fires
            // in both cases.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            _m_isFinish = true;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            if (m_timer == null)
                return;
            m_timer.Enabled = false;
        }

        /// <summary>
        /// 继续
        /// </summary>
        public void Resume()
        {
            if (m_timer == null)
                return;
            m_timer.Enabled = true;
        }
    }

    public class ControlMover
    {
        protected Control control;
        protected int totalSteps;
        protected int stepIndex;
        protected int stepSize;
        /// <summary>
        /// This holds elapsed milliseconds, not a step count: each Advance adds the interval, so
        /// five steps at 20 ms give 100.
        /// </summary>
        protected int progress;
        protected int duration;
        protected double distance;
        protected double startValue;
        protected double endValue;
        protected Point startPoint;
        protected Point endPoint;
        protected Point currentPoint;

        public ControlMover()
        {
        }

        /// <summary>
        /// 开始移动
        /// </summary>
        /// <param name="control"></param>
        /// <param name="_start"></param>
        /// <param name="_end"></param>
        /// <param name="_lastStepIndex"></param>
        /// <param name="_interval"></param>
        /// <param name="_duration"></param>
        public virtual void Start(Control control, Point _start, Point _end, int _lastStepIndex, int _interval,
            int _duration)
        {
            this.control = control;
            startPoint = _start;
            endPoint = _end;
            totalSteps = _lastStepIndex;
            stepIndex = 0;
            stepSize = _interval;
            duration = _duration;
            distance = Distance(_start, _end);
            currentPoint = _start;
            control.Left = _start.X;
            control.Top = _start.Y;
            this.progress = 0;
        }

        public static float Distance(Point a, Point b)
        {
            return (float) Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
        }

        public virtual void Advance()
        {
            // Counting stops once stepIndex reaches totalSteps, so extra calls leave progress
            // unchanged.
            if (IsDone())
                return;
            stepIndex++;
            progress += stepSize;
        }

        /// <summary>
        /// 停止，归零，清空所有变量
        /// </summary>
        public void Reset()
        {
            // The points, control and distance are kept. With totalSteps at zero, IsDone reports
            // true until Start runs again.
            stepIndex = 0;
            totalSteps = 0;
            progress = 0;
            startValue = 0;
            endValue = 0;
        }

        /// <summary>
        /// 检查是否结束
        /// </summary>
        /// <returns></returns>
        public bool IsDone()
        {
            return stepIndex >= totalSteps;
        }
    }
}
