/*
 * Runs an interactive experiment in which three elements and a 0–100 ruler follow a value along a
 * vertical axis. A sound starts or stops as that value enters or leaves a window around certain
 * multiples of a derived spacing. BuildLayout measures four elements and adds the ruler beside the
 * chart. Each UpdateView calls UpdatePositions for new anchor points and phase flags, realigns the
 * elements and acts on the flags. CreateTable, CloneTable and GetExtraValues build the results
 * table, fill its derived columns and fit a line whose slope yields one extra value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using App.Text;
using Controls;
using Experiment;

namespace Experiments
{
    partial class ScaleGauge : ExperimentBase
    {
        public ScaleGauge(string name) : base(name)
        {
            enableScale = true;
            enableLabels = true;
        }

        public override void BuildLayout()
        {
            SvgElement vl = Document.GetElementById(StringTable.jui());
            SvgElement vo = Document.GetElementById(StringTable.juh());
            SvgElement vj = Document.GetElementById(StringTable.jux());
            SvgElement vk = Document.GetElementById(StringTable.juy());
            SvgElement vp = Document.GetElementById(StringTable.juz());
            SvgElement bo = Document.GetRootElement();

            yAxisBounds = vp.GetBounds2();
            chartBounds = vk.GetBounds2();
            leftBounds = vj.GetBounds2();
            rightBounds = vl.GetBounds2();

            // The ruler is 85% of the chart height and one sixth of that wide, starting at the
            // chart's right edge; a chart 400 high gives a strip of 340 by about 56.7.
            plotHeight = chartBounds.Height * 0.85f;
            var screenH = plotHeight;
            var screenSpace = screenH / 6;
            labelRect = new RectangleF(chartBounds.Right, 0, screenSpace, screenH);
            // labelBox keeps the added ruler element so UpdateView can move it and show or hide
            // it.
            labelBox = bo.AddChildFromXml(GridAxis.BuildGridPath(labelRect, StringTable.GetString0(), false, 5, 100), -1);

            vo.SetVisibility(false);
        }

        /// <summary>
        /// Maps 0–100 onto 0–plotHeight, the same span as the ruler's 100 divisions; 25 with
        /// plotHeight 340 gives 85.
        /// </summary>
        float ToPlotOffset(float hc)
        {
            return hc * plotHeight / 100;
        }

        public override void UpdateView()
        {
            // Must run first, since it sets tickPointA, tickPointB, tickPointC and the
            // startedPhase and endedPhase flags read below.
            UpdatePositions();
            Document.GetRootElement().ResetComputedStyles();

            SvgElement vl = Document.GetElementById(StringTable.jui());
            var hammer = Document.GetElementById(StringTable.juh());
            var vj = Document.GetElementById(StringTable.jux());
            labelBox.AlignTo(tickPointB, ContentAlignment.TopLeft, true);
            vj.AlignTo(tickPointA, ContentAlignment.TopLeft, true);
            vl.AlignTo(tickPointC, ContentAlignment.BottomLeft, true);
            labelBox.SetVisibility(IsChanged);
            // The two flags are set so that both cannot be true, so each update starts or stops
            // the sound at most once.
            if (startedPhase)
            {
                ExperimentBase.PlaySound(StringTable.jva(), true);
            }
            else if (endedPhase)
            {
                ExperimentBase.StopSound();
            }
        }

        void UpdatePositions()
        {
            float sep = Graph.GetValue(StringTable.GetString54());
            float sepPer = Graph.GetValue(StringTable.jre());
            float sep_cm = AcousticMath.SpeedOfSound(Graph.GetValue(StringTable.jjm()));
            float screenSize_d = Graph.GetValue(StringTable.jcu());
            // Values below 0.5 are raised to 0.5, so the match window is never narrower than 0.5%
            // of the spacing.
            screenSize_d = Math.Max(0.5f, screenSize_d);

            // The spacing is the SpeedOfSound result divided by the jre value and by 4, times 100.
            // The window sepSep is screenSize_d percent of it; a spacing of 16.6 with screenSize_d
            // 4 gives about 0.66.
            float groupSep_cm = sep_cm / sepPer / 4 * 100;

            float sepSep = screenSize_d * groupSep_cm / 100f;
            // minSep is the distance past the last multiple of the spacing, and diff is the
            // distance to the next one. Near the next multiple, min is raised to that multiple's
            // index; near the previous one, min stays. With spacing 16.6, sep 50 gives min 3 and a
            // near match, while sep 33 gives min 2.
            float minSep = sep % groupSep_cm;
            float diff = Math.Abs(groupSep_cm - minSep);
            float min = Convert.ToInt32(Math.Floor(sep / groupSep_cm));
            bool isZeroStatus = false;
            if (diff <= sepSep)
            {
                min++;
                isZeroStatus = true;
            }
            else if (minSep <= sepSep)
            {
                isZeroStatus = true;
            }

            // Requires an odd index and a near match. Comparing with wasOdd from the previous call
            // turns this into one-shot start and end flags, so calling this more than once per
            // update would clear a transition before UpdateView reads it.
            bool isNihao = min % 2 == 1 && isZeroStatus;
            endedPhase = wasOdd && !isNihao;
            startedPhase = !wasOdd && isNihao;
            wasOdd = isNihao;

            // A sits above yAxisBounds.Y by the scaled sep. B shares A's height at the ruler's
            // left edge, and C is 4 units higher at the right element's X.
            var kmj = ToPlotOffset(sep);
            tickPointA = new PointF(leftBounds.X, yAxisBounds.Y - kmj);
            tickPointB = new PointF(labelRect.X, tickPointA.Y);
            tickPointC = new PointF(rightBounds.X, tickPointA.Y - 4);
        }

        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> vc = new List<KeyValuePair<string, string>>();
            List<LineShape> lw = new List<LineShape>();
            lw.Add(LineShape.LINEAR);
            vc.Add(new KeyValuePair<string, string>(StringTable.iwq(), StringTable.jre()));
            return new Chart2(vc, lw);
        }

        public override SweepTable CloneTable()
        {
            SweepTable vk = Table.Clone();
            vk.FillFirstVariable();
            int lx = vk.CountSteps();
            float sep_cm = AcousticMath.SpeedOfSound(Graph.GetValue(StringTable.jjm()));
            // For each row, temp is the SpeedOfSound result divided by the row's jre value, times
            // 100. jvb gets temp/4, jvc gets 3·temp/4, GetString54 gets their difference temp/2
            // and iwq gets its reciprocal, each through RoundSignificant. For example, temp 68
            // gives 17, 51, 34 and about 0.0294.
            for (int i = 0; i < lx; i++)
            {
                float sg = vk.GetResults()[StringTable.jre()][i];
                float temp = sep_cm / sg * 100;
                float min = temp / 4;
                float max = 3f * temp / 4;
                float t = max - min;
                float ip = 1 / t;
                vk.GetResults()[StringTable.jvb()][i] = AcousticMath.RoundSignificant(min);
                vk.GetResults()[StringTable.jvc()][i] = AcousticMath.RoundSignificant(max);
                vk.GetResults()[StringTable.GetString54()][i] = AcousticMath.RoundSignificant(t);
                vk.GetResults()[StringTable.iwq()][i] = AcousticMath.RoundSignificant(ip);
            }
            return vk;
        }

        protected override SweepTable CreateTable()
        {
            SweepTable vk = new SweepTable();
            vk.AddVariable(new ReadingItem(StringTable.jre(), StringTable.juo(), StringTable.jup(), 0, ConstantGroup.None, false));
            vk.AddVariable(new ReadingItem(StringTable.jvb(), StringTable.jvd(), StringTable.jkp(), 0, ConstantGroup.None, false));
            vk.AddVariable(new ReadingItem(StringTable.jvc(), StringTable.jve(), StringTable.jkp(), 0, ConstantGroup.None, false));
            vk.AddVariable(new ReadingItem(StringTable.GetString54(), StringTable.jvf(), StringTable.jkp(), 0, ConstantGroup.None, false));
            vk.AddVariable(new ReadingItem(StringTable.iwq(), StringTable.jvg(), StringTable.jtf(), 0, ConstantGroup.None, false));
            // The jre sweep runs from 384 to 640 in steps of 64, which is four steps.
            vk.SetMinValue(384);
            vk.SetMaxValue(640);
            vk.SetStepValue(64);
            return vk;
        }

        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession bl = new ExperimentSession();
            // jre defaults to 512 within 300 to 1000 in steps of 1, and GetString54 defaults to 20
            // within 5 to 100 in steps of 0.5. Only these two go into VariableNames; jjm (default
            // 25) and jcu (default 4) are added without it.
            ReadingItem vl = new ReadingItem(StringTable.jre(), StringTable.juo(), StringTable.jup(), 512, ConstantGroup.None, false);
            vl.Max = 1000;
            vl.Min = 300;
            vl.Step = 1;
            bl.AddVariable(vl);
            bl.VariableNames.Add(vl.Key);

            ReadingItem vj = new ReadingItem(StringTable.GetString54(), StringTable.jvh(), StringTable.jkp(), 20, ConstantGroup.None, false);
            vj.Max = 100;
            vj.Min = 5;
            vj.Step = 0.5f;
            bl.AddVariable(vj);
            bl.VariableNames.Add(vj.Key);

            ReadingItem vo = new ReadingItem(StringTable.jjm(), StringTable.jvi(), StringTable.jiv(), 25, ConstantGroup.None, false);
            ReadingItem vp = new ReadingItem(StringTable.jcu(), StringTable.juv(), StringTable.GetString180(), 4, ConstantGroup.None, false);

            bl.AddVariable(vo);
            bl.AddVariable(vp);
            return bl;
        }

        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> fu = new Dictionary<int, float>();
            SweepTable value = CloneTable();
            // Fits a line to the table from CloneTable using the first series, the iwq and jre
            // pair set up in CreateSeries. Twice its slope divided by 100 is returned under key 0.
            LinearFit ap = Series.Items[0].BuildLinearFunction(value);
            float fo = 2 * ap.Slope() / 100;
            fu[0] = AcousticMath.RoundSignificant(fo);
            return fu;
        }
    }
}
