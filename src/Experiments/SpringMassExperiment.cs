/*
 * Simulates a rectangular rod swinging about a point above its centre and tabulates its period
 * with T = 2π·√((L² + w²)/(12·g·h) + h/g), where h is half the rod length minus the swept offset,
 * converted from centimetres to metres. BuildLayout must run first, because it sets ruleHeight,
 * pointerBounds, halfRodLength and the stopwatch that later calls use. AnimateStep turns the
 * elapsed Count into swingAngle. UpdateView then hangs the rod on the pointer centre and rotates
 * it by that angle. CloneTable fills one row per sweep step, and GetExtraValues fits those rows to
 * recover g.
 */
using App.Text;
using Controls;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using Experiment;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Experiments
{
    partial class SpringMassExperiment : ExperimentBase
    {
        #region 初始化
        /// <summary>
        /// These defaults describe a 100 cm by 5 cm rod. BuildLayout replaces them with the
        /// session's length and width values.
        /// </summary>
        public SpringMassExperiment(string pno) : base(pno)
        {
            halfRodLength = 50;
            rodLengthCm = 100;
            rodWidthCm = 5;
            IsReady = true;
        }
        #endregion
        #region 图形实验方案
        //图形实验方案
        public override void BuildLayout()
        {
            // The rule element is the drawn rod. The pointer's centre is the fixed pivot that
            // UpdateView hangs the rod from and rotates it about.
            SvgElement rule = Document.registry.GetElement(StringTable.jnd());
            SvgElement pointer = Document.registry.GetElement(StringTable.GetString253());
            pointerBounds = pointer.GetBounds2();
            ruleBounds = rule.GetBounds2();

            // Length and width are whole centimetres. halfRodLength is where the rod's centre
            // sits, measured from its end, so offsets are measured from the centre.
            rodLengthCm = Convert.ToInt32(Graph.GetValue(StringTable.GetString54()));
            rodWidthCm = Convert.ToInt32(Graph.GetValue(StringTable.iif()));
            halfRodLength = rodLengthCm / 2;
            ruleHeight = ruleBounds.Height;
            // The grid is centred horizontally on the rule and is as wide and tall as the rod.
            // ToPixels treats the rule's full height as 100 cm, so a 100 cm rod fills the rule and
            // a 50 cm rod fills half of it.
            gridBounds = new RectangleF(ruleBounds.X + (ruleBounds.Width - ToPixels(rodWidthCm)) / 2, ruleBounds.Y, ToPixels(rodWidthCm), ToPixels(rodLengthCm));
            string path = GridAxis.BuildGridPath(gridBounds, StringTable.GetString0(), false, 5, rodLengthCm);
            rule.Children.Clear();
            rule.AddChildFromXml(path, -1);
            float x = gridBounds.X + gridBounds.Width / 2;
            float y = gridBounds.Y + gridBounds.Height / 2;
            float radius = 4;
            // Two markers of radius 4 are drawn. The root gets one at the pointer centre, and the
            // rod gets one at the grid centre, so the rod's marker moves with its transform.
            Document.GetRootElement().AddChildFromXml(string.Format(StringTable.jnu(), pointerBounds.X + pointerBounds.Width / 2, pointerBounds.Y + pointerBounds.Height / 2, radius), -1);
            rule.AddChildFromXml(string.Format(StringTable.jnv(), x, y, radius), -1);

            // The stopwatch is drawn on its own canvas. That canvas is added as the only
            // annotation and fitted into the placeholder element's bounds.
            stopwatch = ApparatusDefinition.CreateInstrument(StringTable.jdh());
            stopwatchBounds = Document.registry.GetElement(StringTable.jdh()).GetBounds2();
            Annotations.Clear();
            Annotations.Add(stopwatch.Canvas.GetRootElement());
            stopwatch.RenderInBounds(stopwatchBounds, ContentAlignment.MiddleCenter);
        }
        #endregion
        #region 图形实验数据              
        //执行逻辑
        public override void UpdateView()
        {
            // Computed styles are reset on both canvases before anything moves, so each frame
            // starts from fresh styles.
            Document.GetRootElement().ResetComputedStyles();
            stopwatch.Canvas.GetRootElement().ResetComputedStyles();

            SvgElement dAN = Document.registry.GetElement(StringTable.jnd());
            float offset = Graph.GetValueAt(0);
            // The rod centre must sit h = halfRodLength − offset centimetres below the pivot. With
            // a 50 cm half length and an offset of 5, that is 45 cm, or 45% of ruleHeight below
            // the pointer centre.
            float length = halfRodLength - offset;
            float y = ToPixels(length) + pointerBounds.Y + pointerBounds.Height / 2;
            float x = pointerBounds.X + pointerBounds.Width / 2;
            // The transform is cleared before the move, so MoveCenterTo works on untransformed
            // bounds and rotations from earlier frames do not stack up.
            dAN.Attributes.Transform = null;
            dAN.MoveCenterTo(new PointF(x, y));
            if (swingAngle != 0)
            {
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                matrix.RotateAt(Convert.ToSingle(swingAngle), new PointF(pointerBounds.X + pointerBounds.Width / 2, pointerBounds.Y + pointerBounds.Height / 2));
                dAN.Attributes.PrependTransform(matrix);
            }
            stopwatch.RefreshDefault();
        }
        /// <summary>
        /// The value converts centimetres to pixels with the rule height standing for 100 cm. For
        /// example, a 400 px rule maps 45 cm to 180 px.
        /// </summary>
        private float ToPixels(float ram)
        {
            return ruleHeight * ram / 100f;
        }
        #endregion
        #region 定义表格方案
        //定义表格方案      
        protected override Chart2 CreateSeries()
        {
            // The chart has one linear series over the pair of columns filled with h² and T²·h.
            // Its slope and intercept are both enabled, and GetExtraValues reads the slope.
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            List<LineShape> list2 = new List<LineShape>();
            list2.Add(LineShape.LINEAR);

            list.Add(new KeyValuePair<string, string>(StringTable.jnw(), StringTable.jnx()));

            Chart2 chart = new Chart2(list, list2);
            chart.Items[0].HasSlope = true;
            chart.Items[0].HasIntercept = true;
            return chart;
        }
        #endregion
        #region 定义表格数据
        //定义表格数据
        public override SweepTable CloneTable()
        {
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            // Length and width are divided by 100 to give metres, matching the length·0.01 used
            // inside the period formula.
            float rodLength = Graph.GetVariable(StringTable.GetString54()).Value / 100f;
            float rodWidth = Graph.GetVariable(StringTable.iif()).Value / 100f;
            float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
            float factor = Graph.GetVariable(StringTable.jkl()).Value;

            for (int index = 0; index < steps; index++)
            {
                float offset = table.GetResults()[StringTable.iwq()][index];
                // Here h stays in centimetres, and the formula converts it to metres. For example,
                // with L = 1 m, w = 0.15 m, g = 10 and offset 5, h is 45 cm. The period is then
                // 2π·√(1.0225/54 + 0.045), which is about 1.589 s. The row stores T² ≈ 2.52, T²·h
                // ≈ 113.6 and h² = 2025.
                float length = halfRodLength - offset;

                // 周期
                float period = AcousticMath.RoundSignificant(6.283185307179586 * Math.Sqrt((Math.Pow(rodLength, 2) + Math.Pow(rodWidth, 2)) / (12f * gravity * length * 0.01) + length * 0.01 / gravity));
                // The same scaled period, the period times the session factor, goes into three
                // columns.
                float scaled = period * factor;
                float periodSquared = AcousticMath.RoundSignificant(period * period);
                float product = AcousticMath.RoundSignificant(periodSquared * length);

                //填写值
                table.GetResults()[StringTable.GetString122()][index] = length;
                // The h² and T²·h columns are the pair that the chart series fits.
                table.GetResults()[StringTable.jnw()][index] = AcousticMath.RoundSignificant(length * length);
                table.GetResults()[StringTable.jkm()][index] = scaled;
                table.GetResults()[StringTable.jkn()][index] = scaled;
                table.GetResults()[StringTable.ivv()][index] = scaled;
                table.GetResults()[StringTable.jiq()][index] = period;
                table.GetResults()[StringTable.jkk()][index] = periodSquared;
                table.GetResults()[StringTable.jnx()][index] = product;
            }
            return table;
        }
        //定义模拟常量
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            // The nine columns are initialised at zero. CloneTable overwrites every column except
            // the swept offset for each row.
            table.AddVariable(new ReadingItem(StringTable.iwq(), StringTable.jny(), StringTable.jkp(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.GetString122(), StringTable.jnz(), StringTable.jkp(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jnw(), StringTable.jnw(), StringTable.joa(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jkm(), StringTable.jkq(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jkn(), StringTable.jkr(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.ivv(), StringTable.jks(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jiq(), StringTable.jkt(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jkk(), StringTable.job(), StringTable.jkv(), 0f, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jnx(), StringTable.jnx(), StringTable.joc(), 0f, ConstantGroup.None, false));

            // The sweep runs from an offset of 5 to 30 in steps of 5. With the default 100 cm rod,
            // h ranges from 45 cm down to 20 cm.
            table.SetMinValue(5);
            table.SetMaxValue(30);
            table.SetStepValue(5);

            return table;
        }
        //定义模拟变量
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // The swept offset defaults to 5 and can move from 5 to 30 in steps of 1. It is the
            // only entry added to VariableNames, and the index-0 reads elsewhere in this class use
            // it.
            ReadingItem q = new ReadingItem(StringTable.iwq(), StringTable.jod(), StringTable.jkp(), 5, ConstantGroup.None, false);
            q.Max = 30f;
            q.Min = 5f;
            q.Step = 1f;
            session.AddVariable(q);
            session.VariableNames.Add(q.Key);
            // This value is the release angle in degrees (default 30) that AnimateStep uses. The
            // others are gravity (default 10, in the Gravity group), the period factor (default
            // 10) and the rod length and width in centimetres (100 and 15).
            ReadingItem r = new ReadingItem(StringTable.ivz(), StringTable.jkx(), StringTable.joe(), 30, ConstantGroup.None, true);
            ReadingItem s = new ReadingItem(StringTable.GetString194(), StringTable.jkz(), StringTable.jla(), 10, ConstantGroup.Gravity, false);
            ReadingItem t = new ReadingItem(StringTable.jkl(), StringTable.jlb(), StringTable.GetString0(), 10, ConstantGroup.None, true);
            ReadingItem s2 = new ReadingItem(StringTable.GetString54(), StringTable.jof(), StringTable.jkp(), 100, ConstantGroup.None, true);
            ReadingItem s3 = new ReadingItem(StringTable.iif(), StringTable.jog(), StringTable.jkp(), 15, ConstantGroup.None, true);
            session.AddVariable(r);
            session.AddVariable(s);
            session.AddVariable(t);
            session.AddVariable(s2);
            session.AddVariable(s3);
            return session;
        }
        #endregion
        #region 实验演示
        //开始演示
        public override void OnBeforeRender()
        {
            // Count is restarted before the first frame, so the swing starts at the full release
            // angle.
            Count = 0;
            AnimateStep();
        }
        public override void OnAfterRender()
        {
            // Each frame advances Count by Scale. AnimateStep treats Count as milliseconds.
            Count += Scale;
            AnimateStep();
        }
        //结束演示
        public override void OnResetting()
        {
            Count = 0;
            swingAngle = 0;
        }
        private void AnimateStep()
        {
            // The stopwatch reads Count in seconds, the same time base as the swing.
            stopwatch.CurrentValue = Count / 1000f;

            float angle = Graph.GetVariable(StringTable.ivz()).Value;
            float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
            float complement = 90 - angle;
            float offset = Graph.GetValueAt(0);
            float length = halfRodLength - offset;
            // The cosine of (90° − release angle) is the sine of the release angle. The amplitude
            // is therefore h·sin(angle), the horizontal reach of the pivot-to-centre line at
            // release.
            double amplitude = length * Math.Cos(complement / 180f * Math.PI);
            double period = 2 * Math.PI * Math.Sqrt((Math.Pow(rodLengthCm * 0.01, 2) + Math.Pow(rodWidthCm * 0.01, 2)) / (12f * gravity * length * 0.01) + length * 0.01 / gravity);
            double time = Count / 1000f;
            double position = amplitude * Math.Cos(2 * Math.PI * time / period);
            // At t = 0 the position equals h·sin(30°), so acos gives 60° and the swing is −30°. A
            // quarter period later the position is 0, acos gives 90° and the swing is 0°.
            // Convert.ToInt32 rounds the result to whole degrees.
            swingAngle = Convert.ToInt32(Math.Acos(position / length) * 180 / Math.PI - 90);
        }
        #endregion
        #region 实验数据
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> dictionary2 = new Dictionary<int, float>();
            SweepTable model = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(model);
            // T²·h (with h in cm) against h² has a slope of 4π²/(100·g), and 4π² ≈ 39.478. So g =
            // 4π²/slope/100. For example, a slope of 0.039478 gives g = 10.
            dictionary2[0] = AcousticMath.RoundSignificant(39.47841760435743 / fit.Slope() / 100d);
            return dictionary2;
        }
        #endregion
    }
}
