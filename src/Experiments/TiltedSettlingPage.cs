/*
 * Simulates a lever balanced on a pivot, with a first weight on one side that can be immersed in a
 * liquid and a second weight on the other. BuildLayout reads element bounds, derives the scale m_k
 * used by ToPixels, draws a marker at the board centre and creates the spring instrument; it must
 * run before UpdateView. On each render, UpdateConstantStructtValue compares the second weight's
 * position with the balance position from GetBalanceForce. If they differ by more than the
 * tolerance, it sets m_equipmentAngle from the left and right moment sums, ramped by Count.
 * UpdateView then recomputes anchor points in ProductSprintPoint, realigns the elements and
 * rotates the board by that angle, while CloneTable and GetExtraValues apply the same balance
 * physics to the step table.
 */
using Experiment;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Text;
using App.Controls;
using App.Experiments;
using Acoustics.Charting;
using Controls;

namespace Experiments
{
    class TiltedSettlingPage : ExperimentBase
    {
        /// <summary>
        /// Bounds of the board element as first laid out; its width is the board's pixel length and
        /// its height sizes the marker.
        /// </summary>
        private RectangleF m_labBaseBounds;
        /// <summary>
        /// Bounds of the support; its horizontal centre and top give the rotation point, and its
        /// height limits the tilt.
        /// </summary>
        private RectangleF m_shelfPascRec;
        /// <summary>
        /// Bounds of the hidden spring box element, into which the spring instrument is fitted.
        /// </summary>
        private RectangleF m_massPasRec;
        /// <summary>
        /// Top-left anchor for the board, recomputed by ProductSprintPoint before each UpdateView
        /// alignment.
        /// </summary>
        private PointF m_labBasePoint;
        /// <summary>
        /// Where the first hanging element is aligned; its x also positions the spring box.
        /// </summary>
        private PointF m_shelfLinkPoint;
        private PointF m_handlePoint;
        private PointF m_springBoxPoint;
        /// <summary>
        /// Pivot in page coordinates: the centre of the support's top edge.
        /// </summary>
        private PointF m_rotatePoint;
        /// <summary>
        /// Tilt in degrees, negative when the left moments are larger; set by
        /// UpdateConstantStructtValue and cleared by OnResetting.
        /// </summary>
        private float m_equipmentAngle;
        private StepAxis m_spring;
        /// <summary>
        /// Pixels per 100 units of board length; it starts at 1 and is set in BuildLayout.
        /// </summary>
        private float m_k;

        public TiltedSettlingPage(string xpId) : base(xpId)
        {
            // Until BuildLayout sets the real scale, ToPixels simply divides by 100.
            m_k = 1f;
            IsBusy = true;
        }

        public override void BuildLayout()
        {
            var labBase = Document.registry.GetElement(StringTable.GetString1174());
            var shelf = Document.registry.GetElement(StringTable.GetString1204());
            Document.registry.GetElement(StringTable.GetString1205());
            Document.registry.GetElement(StringTable.GetString1206());
            var springBox = Document.registry.GetElement(StringTable.GetString932());
            // The spring box is hidden; the created instrument is drawn in its place and follows
            // its transform in UpdateView.
            springBox.SetVisibility(false);

            m_labBaseBounds = labBase.GetBounds2();
            m_shelfPascRec = shelf.GetBounds2();

            Annotations = new List<SvgElement>();
            m_spring = (StepAxis)ApparatusDefinition.CreateInstrument(StringTable.GetString932());
            // The instrument is given fixed values here and refreshed once; UpdateView only moves
            // it and shows or hides it.
            m_spring.CurrentValue = 500f;
            m_spring.SetValue(0.3f);
            m_spring.RefreshDefault();
            Annotations.Add(m_spring.Canvas.GetRootElement());

            m_massPasRec = springBox.GetBounds2();
            float boardLength = Graph.GetVariable(StringTable.GetString54()).Value;
            // m_k makes ToPixels map board units to pixels: a 500-pixel board of length 100 gives
            // m_k = 500, so ToPixels(12) = 12 × 500 / 100 = 60.
            m_k = m_labBaseBounds.Width / boardLength * 100f;
            float guideX = Graph.GetVariable(StringTable.GetString1207()).Value;
            // The marker sits at the board-centre position along the board, halfway down its
            // height, with a size of a quarter of that height.
            guideX = ToPixels(guideX) + m_labBaseBounds.X;
            float guideY = m_labBaseBounds.Height / 2f + m_labBaseBounds.Y;
            float guideSize = m_labBaseBounds.Height / 4f;
            // The marker markup is a format string filled with x, y and size, then appended to the
            // board element.
            string guideMarkup = string.Format(StringTable.GetString1192(), guideX, guideY, guideSize);
            labBase.AddChildFromXml(guideMarkup, -1);
        }

        public override void UpdateView()
        {
            // Styles are reset and anchor points recomputed before any element is moved, because
            // the alignments below depend on them.
            Document.GetRootElement().ResetComputedStyles();
            ProductSprintPoint();

            var labBase = Document.registry.GetElement(StringTable.GetString1174());
            Document.registry.GetElement(StringTable.GetString1204());
            var shelfLink = Document.registry.GetElement(StringTable.GetString1205());
            var handle = Document.registry.GetElement(StringTable.GetString1206());
            var springBox = Document.registry.GetElement(StringTable.GetString932());

            // Each transform is cleared before aligning, so repeated updates place elements from
            // scratch instead of stacking offsets.
            labBase.Attributes.Transform = null;
            labBase.AlignTo(m_labBasePoint, ContentAlignment.TopLeft, true);
            shelfLink.Attributes.Transform = null;
            shelfLink.AlignTo(m_shelfLinkPoint, ContentAlignment.TopCenter, true);
            handle.Attributes.Transform = null;
            handle.AlignTo(m_handlePoint, ContentAlignment.TopCenter, true);

            Matrix eMatrix = new Matrix();
            // Only the board is rotated about the support's top centre; the two hanging elements
            // stay upright and were instead moved to their rotated anchor points by
            // ProductSprintPoint.
            eMatrix.RotateAt(m_equipmentAngle, m_rotatePoint);
            labBase.Attributes.PrependTransform(eMatrix);

            springBox.AlignTo(m_springBoxPoint, ContentAlignment.TopCenter, true);
            var springRoot = m_spring.Canvas.GetRootElement();
            m_spring.Canvas.RenderFitted(m_massPasRec.Width, m_massPasRec.Height, ContentAlignment.MiddleCenter);
            Matrix sMatrix = new Matrix();
            sMatrix.Translate(m_massPasRec.X, m_massPasRec.Y);
            springRoot.Attributes.PrependTransform(sMatrix);
            // The spring instrument is fitted to the spring box bounds and moved there, then given
            // the spring box's own transform so it follows the box after AlignTo.
            springRoot.Attributes.PrependTransform(springBox.Attributes.Transform);

            // The instrument is shown only when the liquid variable is above 0.
            int icLock = Convert.ToInt32(Graph.GetValueByName(StringTable.GetString1226()));
            springRoot.SetVisibility(icLock > 0);
        }

        private void ProductSprintPoint()
        {
            float pivot = Graph.GetVariable(StringTable.GetString1208()).Value;
            // The board is shifted so that the pivot position on it sits under the support's
            // centre: with a support centre of 250 and ToPixels(50) = 250, the board's left edge
            // is at x = 0.
            m_labBasePoint = new PointF(m_shelfPascRec.X + m_shelfPascRec.Width / 2f - ToPixels(pivot), m_labBaseBounds.Y);

            float rotateX = m_shelfPascRec.X + m_shelfPascRec.Width / 2f;
            float rotateY = m_shelfPascRec.Y;
            m_rotatePoint = new PointF(rotateX, rotateY);

            float firstPos = Graph.GetValueByName(StringTable.GetString1212());
            float secondPos = Graph.GetValueByName(StringTable.GetString1213());
            float firstX = m_labBasePoint.X + ToPixels(firstPos);
            float secondX = m_labBasePoint.X + ToPixels(secondPos);
            // Both hanging points sit 2 pixels above the board's top edge, at their positions
            // along the board.
            m_shelfLinkPoint = new PointF(firstX, m_labBasePoint.Y - 2f);
            m_handlePoint = new PointF(secondX, m_labBasePoint.Y - 2f);
            // A level board needs no correction; otherwise both points are moved to where the
            // rotation puts them.
            if (m_equipmentAngle != 0f)
            {
                m_shelfLinkPoint = GetRotatePasPoint(m_shelfLinkPoint);
                m_handlePoint = GetRotatePasPoint(m_handlePoint);
            }
            // The spring box hangs at the first hanging point's x, one seventh of its own height
            // above its laid-out top.
            m_springBoxPoint = new PointF(m_shelfLinkPoint.X, m_massPasRec.Y - m_massPasRec.Height / 7f);
        }

        /// <summary>
        /// 计算杠杆旋转后板上点的位置
        /// </summary>
        private PointF GetRotatePasPoint(PointF point)
        {
            // Only the horizontal distance from the pivot is used, so the point is treated as
            // lying level with the pivot.
            float radian = Convert.ToSingle(Math.PI * m_equipmentAngle / 180d);
            if (point.X < m_rotatePoint.X)
            {
                float len = m_rotatePoint.X - point.X;
                float dx = Convert.ToSingle(len * (1d - Math.Cos(radian)));
                float dy = -Convert.ToSingle(len * Math.Sin(radian));
                point = new PointF(point.X + dx, point.Y + dy);
            }
            else
            {
                // Right of the pivot the signs flip, so the same angle moves the point toward the
                // pivot and downward, matching the clockwise turn RotateAt gives on a y-down page.
                float len = point.X - m_rotatePoint.X;
                float dx = -Convert.ToSingle(len * (1d - Math.Cos(radian)));
                float dy = Convert.ToSingle(len * Math.Sin(radian));
                point = new PointF(point.X + dx, point.Y + dy);
            }
            return point;
        }

        /// <summary>
        /// 支点左侧的力矩之和
        /// </summary>
        private float CalcAngle()
        {
            float dis = 0;
            float pivot = Graph.GetVariable(StringTable.GetString1208()).Value;
            float firstPos = Graph.GetValueByName(StringTable.GetString1212());
            float secondPos = Graph.GetValueByName(StringTable.GetString1213());
            float boardMass = Graph.GetVariable(StringTable.GetString52()).Value;
            float firstMass = Graph.GetVariable(StringTable.GetString1126()).Value;
            float secondMass = Graph.GetVariable(StringTable.GetString1209()).Value;
            float boardCenter = Graph.GetVariable(StringTable.GetString1207()).Value;
            float buoyancy = GetBuoyancy();

            // The first weight, second weight and board centre each add arm × mass only if they
            // lie left of the pivot; anything exactly on the pivot adds nothing to either side.
            if (firstPos < pivot)
            {
                // The first weight's mass is reduced by the buoyancy, which is 0 when no liquid is
                // selected; with the defaults (pivot 50, first weight 30 at 12) this term is 38 ×
                // 30 = 1140.
                dis += (pivot - firstPos) * (firstMass - buoyancy);
            }

            if (secondPos < pivot)
            {
                dis += (pivot - secondPos) * secondMass;
            }

            if (boardCenter < pivot)
            {
                dis += (pivot - boardCenter) * boardMass;
            }
            return dis;
        }

        /// <summary>
        /// 支点右侧的力矩之和
        /// </summary>
        private float CalcAngleInverse()
        {
            float totalForce = 0;
            float pivot = Graph.GetVariable(StringTable.GetString1208()).Value;
            float firstPos = Graph.GetValueByName(StringTable.GetString1212());
            float secondPos = Graph.GetValueByName(StringTable.GetString1213());
            float boardMass = Graph.GetVariable(StringTable.GetString52()).Value;
            float firstMass = Graph.GetVariable(StringTable.GetString1126()).Value;
            float secondMass = Graph.GetVariable(StringTable.GetString1209()).Value;
            float boardCenter = Graph.GetVariable(StringTable.GetString1207()).Value;
            float buoyancy = GetBuoyancy();

            // Mirrors CalcAngle for positions right of the pivot; with the defaults only the
            // second weight counts, 20 × 40 = 800.
            if (firstPos > pivot)
            {
                totalForce += (-pivot + firstPos) * (firstMass - buoyancy);
            }

            if (secondPos > pivot)
            {
                totalForce += (-pivot + secondPos) * secondMass;
            }

            if (boardCenter > pivot)
            {
                totalForce += (-pivot + boardCenter) * boardMass;
            }

            return totalForce;
        }

        /// <summary>
        /// 实际长度转换为画面长度
        /// </summary>
        private float ToPixels(float val)
        {
            return val * m_k / 100f;
        }

        /// <summary>
        ///  获取浮力
        /// </summary>
        /// <returns></returns>
        private float GetBuoyancy()
        {
            // Liquid category 0 means the first weight is not immersed, so there is no buoyancy.
            if (Graph.GetValueByName(StringTable.GetString1226()) == 0f)
            {
                return 0f;
            }
            float firstMass = Graph.GetValueByName(StringTable.GetString1126());
            float solidDensity = Graph.GetVariable(StringTable.GetString1227()).Value;
            // Buoyancy is the first weight scaled by liquid over solid density: 30 × 1000 / 8050 ≈
            // 3.727 with the defaults.
            return Graph.GetVariable(StringTable.GetString1052()).Value / solidDensity * firstMass;
        }

        /// <summary>
        /// 返回杠杆平衡时右侧物体的位置
        /// </summary>
        /// <returns></returns>
        private float GetBalanceForce()
        {
            float pivot = Graph.GetVariable(StringTable.GetString1208()).Value;
            float firstPos = Graph.GetValueByName(StringTable.GetString1212());
            float boardMass = Graph.GetVariable(StringTable.GetString52()).Value;
            float firstMass = Graph.GetVariable(StringTable.GetString1126()).Value;
            float secondMass = Graph.GetVariable(StringTable.GetString1209()).Value;
            float boardCenter = Graph.GetVariable(StringTable.GetString1207()).Value;
            float firstArm = pivot - firstPos;
            float boardArm = pivot - boardCenter;
            float buoyancy = GetBuoyancy();
            // Solves the moment balance for the second weight's position; with the board centre on
            // the pivot there is no board term, giving 38 × 30 / 40 + 50 = 78.5 without liquid and
            // 38 × (30 − 3.727) / 40 + 50 ≈ 74.96 with it.
            return (firstArm * (firstMass - buoyancy) + boardArm * boardMass) / secondMass + pivot;
        }

        protected override Chart2 CreateSeries()
        {
            var map = new List<KeyValuePair<string, string>>();
            var lines = new List<Experiment.LineShape>();
            lines.Add(Experiment.LineShape.LINEAR);
            // One linear series pairs the shift column with the balance-arm column, drawn as
            // points only.
            map.Add(new KeyValuePair<string, string>(StringTable.GetString745(), StringTable.GetString1210()));
            var temStructt = new Chart2(map, lines);
            temStructt.Items[0].DrawLine = false;
            temStructt.Items[0].ShowIntercepts = false;
            return temStructt;
        }

        public override SweepTable CloneTable()
        {
            SweepTable structt = Table.Clone();
            // The first column, the first weight's position, is filled before the loop; the other
            // five columns are overwritten for each row.
            structt.FillFirstVariable();
            var sheetCount = structt.CountSteps();
            float boardMass = Graph.GetValue(StringTable.GetString52());
            float firstMass = Graph.GetValue(StringTable.GetString1126());
            float secondMass = Graph.GetValue(StringTable.GetString1209());
            float boardCenter = Graph.GetValue(StringTable.GetString1207());
            float pivot = Graph.GetValue(StringTable.GetString1208());
            // Ratio of solid to liquid density, 8050 / 1000 = 8.05 with the defaults; weighting
            // the immersed mass by 1 − 1/ratio gives the same buoyancy as GetBuoyancy.
            float densityRatio = Graph.GetValue(StringTable.GetString1227()) / Graph.GetValue(StringTable.GetString1052());
            for (int i = 0; i < sheetCount; ++i)
            {
                float firstPos = structt.GetResults()[StringTable.GetString1212()][i];
                float firstArm = pivot - firstPos;
                // Balance arm without liquid: for a first position of 12, (38 × 30 + 0) / 40 =
                // 28.5, so the balance position is 78.5.
                float balanceArm = (firstArm * firstMass + (pivot - boardCenter) * boardMass) / secondMass;
                float balancePos = pivot + balanceArm;
                // Balance arm with the first weight immersed: 28.5 × (1 − 1/8.05) ≈ 24.96, which
                // leaves a shift of about 3.54.
                float immersedArm = (firstArm * (1f - 1f / densityRatio) * firstMass + (pivot - boardCenter) * boardMass) / secondMass;
                float shift = balanceArm - immersedArm;
                // Results are rounded only when stored, so the shift is computed from the
                // unrounded arms.
                structt.GetResults()[StringTable.GetString1211()][i] = AcousticMath.RoundSignificant(firstArm);
                structt.GetResults()[StringTable.GetString1210()][i] = AcousticMath.RoundSignificant(balanceArm);
                structt.GetResults()[StringTable.GetString1213()][i] = AcousticMath.RoundSignificant(balancePos);
                structt.GetResults()[StringTable.GetString1228()][i] = AcousticMath.RoundSignificant(immersedArm);
                structt.GetResults()[StringTable.GetString745()][i] = AcousticMath.RoundSignificant(shift);
            }
            return structt;
        }

        protected override SweepTable CreateTable()
        {
            // 添加表格
            SweepTable structt = new SweepTable();

            structt.AddVariable(new ReadingItem(StringTable.GetString1212(), StringTable.GetString1214(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1213(), StringTable.GetString1215(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1211(), StringTable.GetString1229(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1210(), StringTable.GetString1230(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString1228(), StringTable.GetString1231(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));
            structt.AddVariable(new ReadingItem(StringTable.GetString745(), StringTable.GetString1232(), StringTable.GetString1108(), 0f, Experiment.ConstantGroup.None, false));

            // The first weight's position steps from 12 to 32 in increments of 4, and the loop
            // below writes each step into the first column.
            structt.SetMinValue(12f);
            structt.SetMaxValue(32f);
            structt.SetStepValue(4f);

            int num = structt.CountSteps();

            List<float> steps = structt.GetSteps();
            for (int i = 0; i < num; ++i)
            {
                structt.SetValue(StringTable.GetString1212(), i, steps[i]);
            }

            return structt;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession sr = new ExperimentSession();

            // The liquid choice is categorical with values 0 and 1; 0 disables buoyancy and hides
            // the spring instrument.
            var liquid = new ReadingItem(StringTable.GetString1226(), StringTable.GetString1226(), StringTable.GetString0(), 0f, Experiment.ConstantGroup.None, false);
            liquid.Max = 1f;
            liquid.Min = 0f;
            liquid.Step = 1f;
            liquid.IsCategorical = true;
            liquid.Categories = new List<string>() { StringTable.GetString1233(), StringTable.GetString1226() };
            sr.AddVariable(liquid);
            sr.VariableNames.Add(liquid.Key);

            // With the default pivot of 50, the first weight's range of 2 to 35 keeps it left of
            // the pivot and the second weight's range of 52 to 100 keeps it right.
            var firstPos = new ReadingItem(StringTable.GetString1212(), StringTable.GetString1214(), StringTable.GetString1108(), 12f, Experiment.ConstantGroup.None, false);
            firstPos.Max = 35f;
            firstPos.Min = 2f;
            firstPos.Step = 0.1f;
            sr.AddVariable(firstPos);
            sr.VariableNames.Add(firstPos.Key);

            var secondPos = new ReadingItem(StringTable.GetString1213(), StringTable.GetString1215(), StringTable.GetString1108(), 70f, Experiment.ConstantGroup.None, false);
            secondPos.Max = 100f;
            secondPos.Min = 52f;
            secondPos.Step = 0.1f;
            sr.AddVariable(secondPos);
            sr.VariableNames.Add(secondPos.Key);

            // Defaults are board centre 50, gravity 10, first weight 30, second weight 40, board
            // mass 25, pivot 50, board length 100, liquid density 1000, solid density 8050 and
            // tolerance 0.1; only the liquid choice and the two positions go into VariableNames.
            var boardCenter = new ReadingItem(StringTable.GetString1207(), StringTable.GetString1218(), StringTable.GetString1108(), 50f, Experiment.ConstantGroup.None, true);
            var gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, Experiment.ConstantGroup.Gravity, false);
            var firstMass = new ReadingItem(StringTable.GetString1126(), StringTable.GetString1219(), StringTable.GetString194(), 30f, Experiment.ConstantGroup.None, true);
            var secondMass = new ReadingItem(StringTable.GetString1209(), StringTable.GetString1220(), StringTable.GetString194(), 40f, Experiment.ConstantGroup.None, true);
            var boardMass = new ReadingItem(StringTable.GetString52(), StringTable.GetString1221(), StringTable.GetString194(), 25f, Experiment.ConstantGroup.None, false);
            var pivot = new ReadingItem(StringTable.GetString1208(), StringTable.GetString1222(), StringTable.GetString1108(), 50f, Experiment.ConstantGroup.None, true);
            var boardLength = new ReadingItem(StringTable.GetString54(), StringTable.GetString1223(), StringTable.GetString1108(), 100f, Experiment.ConstantGroup.None, true);
            var liquidDensity = new ReadingItem(StringTable.GetString1052(), StringTable.GetString1073(), StringTable.GetString1234(), 1000f, Experiment.ConstantGroup.LiquidDensity, false);
            var solidDensity = new ReadingItem(StringTable.GetString1227(), StringTable.GetString1235(), StringTable.GetString1234(), 8050f, Experiment.ConstantGroup.SolidDensity, false);
            var tolerance = new ReadingItem(StringTable.GetString1224(), StringTable.GetString1225(), StringTable.GetString1108(), 0.1f, Experiment.ConstantGroup.None, false);

            sr.AddVariable(boardLength);
            sr.AddVariable(boardMass);
            sr.AddVariable(firstMass);
            sr.AddVariable(secondMass);
            sr.AddVariable(boardCenter);
            sr.AddVariable(gravity);
            sr.AddVariable(pivot);
            sr.AddVariable(liquidDensity);
            sr.AddVariable(solidDensity);
            sr.AddVariable(tolerance);

            return sr;
        }

        public override void OnBeforeRender()
        {
            // Count restarts at 0, so the tilt computed here starts from level.
            Count = 0;
            UpdateConstantStructtValue();
        }

        public override void OnAfterRender()
        {
            // Count grows by Scale each frame, and UpdateConstantStructtValue scales the tilt by
            // Count / 1000, reaching the full angle once Count reaches 1000.
            Count += Scale;
            UpdateConstantStructtValue();
        }

        public override void OnResetting()
        {
            // Resetting clears both the ramp counter and the tilt, so the board is drawn level.
            Count = 0;
            m_equipmentAngle = 0f;
        }

        private void UpdateConstantStructtValue()
        {
            float secondPos = Graph.GetValueByName(StringTable.GetString1213());
            float balancePos = GetBalanceForce();
            float err = Graph.GetVariable(StringTable.GetString1224()).Value;
            // Within the tolerance (default 0.1) the lever counts as balanced and is drawn level.
            if (Math.Abs(secondPos - balancePos) <= err)
            {
                m_equipmentAngle = 0f;
                return;
            }
            float pivot = Graph.GetVariable(StringTable.GetString1208()).Value;
            float distance = CalcAngle();
            float inverse = CalcAngleInverse();
            float height = m_shelfPascRec.Height;
            float lastElementWidth = ToPixels(pivot);
            float equipmentWidth = m_labBaseBounds.Width - lastElementWidth;
            // The limits are the angles at which a board end drops by the support height, e.g.
            // asin(40 / 250) ≈ 9.2° for a height of 40 and a left length of 250 pixels; the left
            // limit uses the length up to the pivot and the right limit uses the rest of the
            // board.
            double positiveMaxAngle = Math.Asin(height / lastElementWidth) * 180d / Math.PI;
            double negativeMaxAngle = Math.Asin(height / equipmentWidth) * 180d / Math.PI;
            // Larger left moments give a negative angle, which lowers the left end; with the
            // defaults 1140 > 800, so the board tilts left.
            if (distance > inverse)
            {
                // The tilt ramps as limit × Count / 1000 and is capped at the limit, so a Count of
                // 500 gives half the limit.
                m_equipmentAngle = -Convert.ToSingle(Math.Min(positiveMaxAngle, positiveMaxAngle * Count / 1000d));
                return;
            }
            m_equipmentAngle = Convert.ToSingle(Math.Min(negativeMaxAngle, negativeMaxAngle * Count / 1000d));
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            var result = new Dictionary<int, float>();
            SweepTable structt = CloneTable();
            // With the default board centre on the pivot, the shift equals balanceArm / 8.05 in
            // every row, so with the balance arm as the x axis the fitted slope is about 0.124.
            LinearFit fit = Series.Items[0].BuildLinearFunction(structt);
            result[0] = AcousticMath.RoundSignificant(fit.Slope());
            return result;
        }
    }
}
