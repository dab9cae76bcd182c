/*
 * Simulates a bar balanced on a support at the pivot position. A load and two hangers sit on the
 * bar, and the second hanger's balancing position comes from equal moments about the pivot.
 * BuildLayout must run first, because it sets barBounds, supportBounds and pixelsPerMetre, which
 * ToPixels and every drawing step rely on. Each frame, AnimateStep compares the left and right
 * torques and ramps tiltAngle towards the angle at which the heavier end meets the base.
 * UpdateView then lays the bar over the support, places the hanger marks at the rotated points and
 * rotates the bar about the pivot. CloneTable tabulates the balance for the swept first hanger,
 * and GetExtraValues recovers the second weight and the load from a linear fit.
 */
using App.Text;
using Controls;
using Acoustics.Charting;
using App.Controls;
using Experiment;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Experiments
{
    partial class TippingBlockExperiment : ExperimentBase
    {
        #region 初始化
        public TippingBlockExperiment(string pno) : base(pno)
        {
            // A scale of 1 keeps ToPixels defined until BuildLayout computes the real scale from
            // the bar width.
            pixelsPerMetre = 1;
            IsBusy = true;
        }
        #endregion
        #region 加载
        /// <summary>
        /// 绘制图形实验方案。
        /// </summary>
        public override void BuildLayout()
        {
            SvgElement bar = Document.registry.GetElement(StringTable.jnd());
            SvgElement support = Document.registry.GetElement(StringTable.joh());
            Document.registry.GetElement(StringTable.joi());
            Document.registry.GetElement(StringTable.joj());
            barBounds = bar.GetBounds2();
            supportBounds = support.GetBounds2();
            float chm = Graph.GetVariable(StringTable.GetString54()).Value;
            // The bar's drawn width stands for the whole bar length. ToPixels(cm) =
            // cm·pixelsPerMetre/100 therefore equals cm·barWidth/length, so a 400 px bar of 100 cm
            // maps 50 cm to 200 px.
            pixelsPerMetre = (barBounds.Width / chm) * 100;
            float dist = Graph.GetVariable(StringTable.jok()).Value;
            dist = ToPixels(dist) + barBounds.X;
            float y = barBounds.Height / 2 + barBounds.Y;
            float size = barBounds.Height / 4;
            // A marker for the load is added inside the bar at the load position, centred
            // vertically, with a size of a quarter of the bar height. Because it is a child of the
            // bar, it tilts with the bar.
            bar.AddChildFromXml(string.Format(StringTable.jnv(), dist, y, size), -1);
        }
        #endregion
        #region 执行

        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            // Anchors are recomputed first, because the alignments below depend on the current
            // pivot, hanger positions and tilt.
            UpdateAnchors();
            SvgElement bar = Document.registry.GetElement(StringTable.jnd());
            Document.registry.GetElement(StringTable.joh());
            SvgElement firstMark = Document.registry.GetElement(StringTable.joi());
            SvgElement secondMark = Document.registry.GetElement(StringTable.joj());
            // Each transform is cleared before aligning, so the alignment works on untransformed
            // bounds and old rotations do not accumulate.
            bar.Attributes.Transform = null;
            bar.AlignTo(barTopLeft, ContentAlignment.TopLeft, true);
            firstMark.Attributes.Transform = null;
            // The marks are only moved to the rotated hanger points and are not rotated
            // themselves. They stay upright while the bar tilts.
            firstMark.AlignTo(firstHangerPoint, ContentAlignment.TopCenter, true);
            secondMark.Attributes.Transform = null;
            secondMark.AlignTo(secondHangerPoint, ContentAlignment.TopCenter, true);
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            // A positive tiltAngle turns the bar clockwise on screen, lowering the right end. A
            // negative value lowers the left end.
            matrix.RotateAt(tiltAngle, pivotPoint);
            bar.Attributes.PrependTransform(matrix);
        }

        private void UpdateAnchors()
        {
            float shift = Graph.GetVariable(StringTable.jol()).Value;

            // The bar is shifted left so that the point at the pivot position, measured in cm from
            // the bar's left end, lies over the support's centre line. The bar keeps its original
            // top edge.
            barTopLeft = new PointF(supportBounds.X + supportBounds.Width / 2 - ToPixels(shift), barBounds.Y);

            float x = supportBounds.X + supportBounds.Width / 2;
            float y = supportBounds.Y;
            pivotPoint = new PointF(x, y);
            float first = Graph.GetValueAt(0);
            float second = Graph.GetValueAt(1);
            float firstX = barTopLeft.X + ToPixels(first);
            float secondX = barTopLeft.X + ToPixels(second);
            // The hanger points sit 2 px above the bar top, at the first and second positions
            // measured from the bar's left end.
            firstHangerPoint = new PointF(firstX, barTopLeft.Y - 2);
            secondHangerPoint = new PointF(secondX, barTopLeft.Y - 2);
            if (tiltAngle != 0)
            {
                firstHangerPoint = RotatePoint(firstHangerPoint);
                secondHangerPoint = RotatePoint(secondHangerPoint);
            }
        }
        private PointF RotatePoint(PointF del)
        {
            // Only the horizontal distance d from the pivot is used, so the rotation is taken
            // about the pivot's height and the 2 px lift is ignored. For a left point, x moves
            // right by d·(1 − cos a) and y rises by d·sin a. For a right point, x moves left by
            // the same amount and y drops. For example, with d = 100 px and a = 10°, the shift is
            // about 1.5 px across and 17.4 px vertically.
            float radians = Convert.ToSingle(3.1415926535897931 * tiltAngle / 180);
            if (del.X < pivotPoint.X)
            {
                float distance = pivotPoint.X - del.X;//该点到榫合点距离
                float dbt = Convert.ToSingle(distance * (1 - Math.Cos(radians)));
                float dbu = -Convert.ToSingle(distance * Math.Sin(radians));
                del = new PointF(del.X + dbt, del.Y + dbu);//新坐标=原始坐标+位移
            }
            else
            {
                float distance = del.X - pivotPoint.X;
                float dbt = -Convert.ToSingle(distance * (1 - Math.Cos(radians)));
                float dbu = Convert.ToSingle(distance * Math.Sin(radians));
                del = new PointF(del.X + dbt, del.Y + dbu);
            }
            return del;
        }
        private float ComputeLeftTorque()
        {
            // This sums weight × lever arm for each of the first hanger, second hanger and load
            // that lies strictly left of the pivot. An item exactly at the pivot adds nothing.
            float total = 0;
            float pivot = Graph.GetVariable(StringTable.jol()).Value;
            float first = Graph.GetValueAt(0);
            float second = Graph.GetValueAt(1);
            float load = Graph.GetVariable(StringTable.GetString52()).Value;
            float firstWeight = Graph.GetVariable(StringTable.jlh()).Value;
            float secondWeight = Graph.GetVariable(StringTable.jom()).Value;
            float loadPosition = Graph.GetVariable(StringTable.jok()).Value;
            if (first < pivot)
            {
                total += (pivot - first) * firstWeight;
            }
            if (second < pivot)
            {
                total += (pivot - second) * secondWeight;
            }
            if (loadPosition < pivot)
            {
                total += (pivot - loadPosition) * load;
            }
            return total;
        }
        private float ComputeRightTorque()
        {
            // This mirrors ComputeLeftTorque for the first hanger, second hanger and load that lie
            // strictly right of the pivot.
            float total = 0;
            float pivot = Graph.GetVariable(StringTable.jol()).Value;
            float first = Graph.GetValueAt(0);
            float second = Graph.GetValueAt(1);
            float load = Graph.GetVariable(StringTable.GetString52()).Value;
            float firstWeight = Graph.GetVariable(StringTable.jlh()).Value;
            float secondWeight = Graph.GetVariable(StringTable.jom()).Value;
            float loadPosition = Graph.GetVariable(StringTable.jok()).Value;
            if (first > pivot)
            {
                total += (-pivot + first) * firstWeight;
            }
            if (second > pivot)
            {
                total += (-pivot + second) * secondWeight;
            }
            if (loadPosition > pivot)
            {
                total += (-pivot + loadPosition) * load;
            }
            return total;
        }
        private float ToPixels(float ram)
        {
            return ram * pixelsPerMetre / 100f;
        }
        private float ComputeBalancePosition()
        {
            // The second hanger is placed so that its moment equals the signed moments of the
            // first hanger and the load. Signed arms make the formula hold on either side of the
            // pivot. With the defaults (pivot 55, first hanger 12 with weight 30, load 25 at 50,
            // second weight 40), the result is 55 + (43·30 + 5·25)/40 = 90.375.
            float pivot = Graph.GetVariable(StringTable.jol()).Value;
            float first = Graph.GetValueAt(0);
            float load = Graph.GetVariable(StringTable.GetString52()).Value;
            float firstWeight = Graph.GetVariable(StringTable.jlh()).Value;
            float secondWeight = Graph.GetVariable(StringTable.jom()).Value;
            float loadPosition = Graph.GetVariable(StringTable.jok()).Value;
            float firstArm = pivot - first;
            float loadArm = pivot - loadPosition;
            return (firstArm * firstWeight + loadArm * load) / secondWeight + pivot;
        }
        #endregion
        #region 定义表格方案
        /// <summary>
        /// 实验表格方案。
        /// </summary>
        /// <returns>实验表格方案。</returns>
        protected override Chart2 CreateSeries()
        {
            // The single linear series pairs the offset column with the arm column. GetExtraValues
            // reads both its slope and its intercept.
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            List<LineShape> list2 = new List<LineShape>();
            list2.Add(LineShape.LINEAR);

            list.Add(new KeyValuePair<string, string>(StringTable.jon(), StringTable.joo()));

            Chart2 chart = new Chart2(list, list2);
            chart.Items[0].HasSlope = true;
            chart.Items[0].HasIntercept = true;
            return chart;
        }
        #endregion
        #region 定义表格值
        /// <summary>
        /// 实验表格数据。
        /// </summary>
        /// <returns>实验表格数据。</returns>
        public override SweepTable CloneTable()
        {
            SweepTable table = Table.Clone();
            table.FillFirstVariable();
            int steps = table.CountSteps();
            // The session values are read once, because they do not change across rows. Only the
            // swept first-hanger position varies.
            float load = Graph.GetValue(StringTable.GetString52());
            float firstWeight = Graph.GetValue(StringTable.jlh());
            float secondWeight = Graph.GetValue(StringTable.jom());
            float loadPosition = Graph.GetValue(StringTable.jok());
            float pivot = Graph.GetValue(StringTable.jol());

            for (int index = 0; index < steps; index++)
            {
                float first = table.GetResults()[StringTable.jop()][index];
                float arm = pivot - first;
                // The offset is the balancing distance of the second hanger to the right of the
                // pivot, using the same equation as ComputeBalancePosition. For example, with the
                // first hanger at 12 and the defaults, the arm is 43, the offset is 35.375 and the
                // balance point is 90.375.
                float offset = (arm * firstWeight + (pivot - loadPosition) * load) / secondWeight;
                float balance = pivot + offset;

                table.GetResults()[StringTable.joo()][index] = AcousticMath.RoundSignificant(arm);
                table.GetResults()[StringTable.jon()][index] = AcousticMath.RoundSignificant(offset);
                table.GetResults()[StringTable.joq()][index] = AcousticMath.RoundSignificant(balance);
            }
            return table;
        }
        /// <summary>
        /// 定义模拟常量。
        /// </summary>
        /// <returns></returns>
        protected override SweepTable CreateTable()
        {
            SweepTable table = new SweepTable();
            // Four columns: the first-hanger position, the balance position, the first arm and the
            // second offset. CloneTable overwrites the last three for each row.
            table.AddVariable(new ReadingItem(StringTable.jop(), StringTable.jor(), StringTable.jkp(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.joq(), StringTable.jos(), StringTable.jkp(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.joo(), StringTable.jot(), StringTable.jkp(), 0, ConstantGroup.None, false));
            table.AddVariable(new ReadingItem(StringTable.jon(), StringTable.jou(), StringTable.jkp(), 0, ConstantGroup.None, false));

            // The sweep covers first-hanger positions 12, 16, 20, 24 and 28.
            table.SetMinValue(12);
            table.SetMaxValue(28);
            table.SetStepValue(4);

            return table;
        }
        /// <summary>
        /// 定义模拟变量。
        /// </summary>
        /// <returns></returns>
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession session = new ExperimentSession();
            // The two hanger positions are the only entries in VariableNames, first then second.
            // This class reads them as indices 0 and 1.
            ReadingItem q = new ReadingItem(StringTable.jop(), StringTable.jor(), StringTable.jkp(), 12, ConstantGroup.None, false);
            q.Max = 40f;
            q.Min = 10f;
            q.Step = 0.1f;
            session.AddVariable(q);
            session.VariableNames.Add(q.Key);
            ReadingItem r = new ReadingItem(StringTable.joq(), StringTable.jos(), StringTable.jkp(), 70, ConstantGroup.None, false);
            r.Max = 100f;
            r.Min = 60f;
            r.Step = 0.1f;
            session.AddVariable(r);
            session.VariableNames.Add(r.Key);

            // The defaults are a load position of 50, weights 30 and 40, a load of 25, a pivot at
            // 55, a 100 cm bar and a 0.1 cm tolerance. AnimateStep uses the tolerance to decide
            // when the second hanger counts as balanced.
            ReadingItem loadPosition = new ReadingItem(StringTable.jok(), StringTable.jov(), StringTable.jkp(), 50, ConstantGroup.None, true);
            ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.jkz(), StringTable.jla(), 10, ConstantGroup.Gravity, false);
            ReadingItem firstWeight = new ReadingItem(StringTable.jlh(), StringTable.jow(), StringTable.GetString194(), 30, ConstantGroup.None, true);
            ReadingItem secondWeight = new ReadingItem(StringTable.jom(), StringTable.jox(), StringTable.GetString194(), 40, ConstantGroup.None, false);
            ReadingItem load = new ReadingItem(StringTable.GetString52(), StringTable.joy(), StringTable.GetString194(), 25, ConstantGroup.None, false);
            ReadingItem pivot = new ReadingItem(StringTable.jol(), StringTable.joz(), StringTable.jkp(), 55, ConstantGroup.None, true);
            ReadingItem length = new ReadingItem(StringTable.GetString54(), StringTable.jpa(), StringTable.jkp(), 100, ConstantGroup.None, true);
            ReadingItem tolerance = new ReadingItem(StringTable.jpb(), StringTable.jpc(), StringTable.jkp(), 0.1f, ConstantGroup.None, false);
            session.AddVariable(length);
            session.AddVariable(load);
            session.AddVariable(firstWeight);
            session.AddVariable(secondWeight);
            session.AddVariable(loadPosition);
            session.AddVariable(gravity);
            session.AddVariable(pivot);
            session.AddVariable(tolerance);
            return session;
        }
        #endregion
        #region 实验演示
        /// <summary>
        /// 开始播放动画。
        /// </summary>
        public override void OnBeforeRender()
        {
            // Count restarts from 0, so the tilt ramps from level again.
            Count = 0;
            AnimateStep();
        }
        /// <summary>
        /// 播放动画。
        /// </summary>
        public override void OnAfterRender()
        {
            // Count grows by Scale per frame, which drives the tilt ramp in AnimateStep.
            Count += Scale;

            AnimateStep();
        }
        /// <summary>
        /// 停止播放动画。
        /// </summary>
        public override void OnResetting()
        {
            Count = 0;
            // The tilt is cleared so the next UpdateView draws the bar level.
            tiltAngle = 0;
        }
        private void AnimateStep()
        {
            float second = Graph.GetValueAt(1);
            float balance = ComputeBalancePosition();
            float tolerance = Graph.GetVariable(StringTable.jpb()).Value;
            // 结束条件
            if (System.Math.Abs(second - balance) <= tolerance)
            {
                tiltAngle = 0;
                return;
            }
            float pivot = Graph.GetVariable(StringTable.jol()).Value;
            float leftTorque = ComputeLeftTorque();
            float rightTorque = ComputeRightTorque();
            float height = supportBounds.Height;
            // leftArm and rightArm are the bar's pixel lengths on each side of the pivot.
            float leftArm = ToPixels(pivot);
            float rightArm = barBounds.Width - leftArm;
            // asin(support height / arm) is the angle at which that end has dropped by the support
            // height. For example, a 40 px support and a 220 px arm give about 10.5°.
            double leftLimit = Math.Asin(height / leftArm) * 180 / Math.PI;
            double rightLimit = Math.Asin(height / rightArm) * 180 / Math.PI;
            if (leftTorque > rightTorque)
            {
                // The tilt grows linearly with Count and reaches its limit when Count is 1000. For
                // example, at Count 500 the 10.5° limit gives a tilt of −5.2°. Equal torques fall
                // into the other branch and tilt the bar clockwise.
                tiltAngle = -Convert.ToSingle(Math.Min(leftLimit, leftLimit * Count / 1000d));
            }
            else
            {
                tiltAngle = Convert.ToSingle(Math.Min(rightLimit, rightLimit * Count / 1000d));
            }
        }
        #endregion
        #region 实验数据
        /// <summary>
        /// 获取虚拟实验的数据判定值数组和真实值数组。
        /// </summary>
        /// <returns>虚拟实验的数据判定值数组和真实值数组。</returns>
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> dictionary = new Dictionary<int, float>();
            SweepTable dataTable = CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(dataTable);
            float weight = Graph.GetValue(StringTable.jlh());
            float pivot = Graph.GetValue(StringTable.jol());
            float loadPosition = Graph.GetValue(StringTable.jok());
            float arm = pivot - loadPosition;
            float load = Graph.GetValue(StringTable.GetString52());
            dictionary[0] = AcousticMath.RoundSignificant(weight * fit.Slope());
            // The fit is arm = offset·(w2/w1) − (pivot − loadPosition)·load/w1. The slope times w1
            // therefore gives w2, and −w1·intercept/arm gives the load. With the defaults, the
            // slope of 4/3 gives 40, and the intercept of −4.167 with an arm of 5 gives 25. When
            // the load sits on the pivot, the intercept carries no load information, so the set
            // load is returned instead.
            dictionary[1] = AcousticMath.RoundSignificant(arm == 0 ? load : -weight * fit.Intercept() / arm);
            return dictionary;
        }
        #endregion
    }
}
