/*
 * Holds one student attempt: the entered and correct readings, the drawn graph, the question
 * responses and the time per page. From these it works out percentage scores and a weighted
 * overall score, then renders HTML tables and base64 PNG charts into a report template. Every
 * constructor that takes data, and FromJson, sets all inputs first and calls Recalculate last, so
 * the score fields always match the loaded data. The weight setters do not recalculate, so a
 * changed weight only reaches Score after the next Recalculate call. RenderTemplate is the single
 * entry point that calls every table and image builder.
 */
namespace Acoustics.Charting
{
    using TELNOTIA;

    using App.Text;

    using Controls;

    using Experiments;

    using Newtonsoft.Json;

    using ScienceVirtualLab;
    using ScienceVirtualLab.Properties;

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    /// <summary>
    /// Stores all the details of experiments attempts made by the student
    /// </summary>
    internal class ExperimentReport
    {
        #region Constants

        /// <summary>HTML placeholder for user readings table</summary>
        public const string UserReadingsPlaceholder = "{user_readings_table}";

        /// <summary>HTML placeholder for correct readings table</summary>
        public const string CorrectReadingsPlaceholder = "{correct_readings_table}";

        /// <summary>HTML placeholder for correct summary graph</summary>
        public const string SummaryPlaceholder = "{summary_src}";

        /// <summary>HTML placeholder for correct readings graph</summary>
        public const string CorrectGraphPlaceholder = "{correct_graph_src}";

        /// <summary>HTML placeholder for user readings graph</summary>
        public const string UserGraphPlaceholder = "{user_graph_src}";

        /// <summary>HTML placeholder for GraphData</summary>
        public const string GraphTablePlaceholder = "{graph_table}";

        /// <summary>HTML placeholder for QuestionData</summary>
        public const string QuestionTablePlaceholder = "{question_table}";

        /// <summary>HTML placeholder for Time per page</summary>
        public const string TimePlaceholder = "{time_src}";

        /// <summary>HTML placeholder for empty data</summary>
        public const string EmptyText = "";

        /// <summary>CSS class for wrong question</summary>
        public const string WrongColorClass = "wrong_color";

        /// <summary>HTML placeholder for showing correction button</summary>
        public const string ShowCorrectionPlaceholder = "{show_correction}";

        /// <summary>CSS class for showing element</summary>
        public const string ShowClass = "show_class";

        /// <summary>CSS class for hiding element</summary>
        public const string HideClass = "hide_class";

        /// <summary>Label Group for Readings</summary>
        public const string ReadingsLabel = "Readings";

        /// <summary>Label Group for Graph Points</summary>
        public const string GraphPointsLabel = "Graph Points";

        /// <summary>Label Group for Graph Line</summary>
        public const string GraphLineLabel = "Graph Line";

        /// <summary>Label Group for Slope of Graph Line</summary>
        public const string GraphSlopeLabel = "Graph Slope";

        /// <summary>Label Group for Intercept of Graph Line</summary>
        public const string GraphInterceptLabel = "Graph Intercept";

        /// <summary>Label Group for Turning Point of Graph</summary>
        public const string GraphTurningPointLabel = "Graph Turning Point";

        /// <summary>Label Group for Graph Axes</summary>
        public const string GraphAxisLabel = "Graph Axis";

        /// <summary>Label Group for Question</summary>
        public const string QuestionLabel = "Question";

        /// <summary>Constant for Graph Control Width</summary>
        public const int ChartWidth = 600;

        /// <summary>Constant for Graph Control Height</summary>
        public const int ChartHeight = 400;

        #endregion Constants

        #region Properties

        /// <summary>
        /// The readings entered by the student.
        /// </summary>
        private SweepTable userReadings;

        /// <summary>
        /// The correct readings of the experiment.
        /// </summary>
        private SweepTable correctReadings;

        /// <summary>
        /// The graph drawn by the student.
        /// </summary>
        private Chart2 graph;

        /// <summary>
        /// The answers given by the student.
        /// </summary>
        private ResponseLog question;

        /// <summary>
        /// Gets or sets the total time taken for the experiment.
        /// </summary>
        private int totalTime;

        /// <summary>
        /// Sum of the time spent on the pages.
        /// </summary>
        private int totalPageTime;

        public SweepTable UserReadings => userReadings;

        public SweepTable CorrectReadings => correctReadings;

        public Chart2 Graph => graph;

        public ResponseLog Question => question;

        public Dictionary<string, int> TimePerPage => timePerPage;

        public int TotalTime => totalTime;

        public int TotalPageTime => totalPageTime;

        /// <summary>
        /// True only for a positive total time; TimeChartImage checks this before dividing by
        /// TotalTime, so a zero or negative total never reaches the division.
        /// </summary>
        public bool HasTotalTime => totalTime > 0;

        /// <summary>
        /// Setting any weight leaves Score unchanged until Recalculate runs again.
        /// </summary>
        public float ReadingsWeight { get => readingsWeight; set => readingsWeight = value; }

        public float GraphWeight { get => graphWeight; set => graphWeight = value; }

        public float QuestionWeight { get => questionWeight; set => questionWeight = value; }

        /// <summary>
        /// Weighted sum computed in Recalculate: readingsScore times readingsWeight, plus the graph
        /// average times graphWeight, plus questionScore times questionWeight.
        /// </summary>
        public float Score => score;

        public float ReadingsScore => readingsScore;

        public float PointScore => pointScore;

        public float LineScore => lineScore;

        /// <summary>
        /// Slope, intercept and turning point scores hold -1 when the graph lacks the matching
        /// flag, and ScoreBreakdown then leaves them out.
        /// </summary>
        public float SlopeScore => slopeScore;

        public float InterceptScore => interceptScore;

        public float TurningPointScore => turningPointScore;

        public float AxisScore => axisScore;

        public float QuestionScore => questionScore;

        public float AverageScore => averageScore;

        #endregion Properties

        /// <summary>
        /// Overall weighted score
        /// </summary>
        private float score;

        /// <summary>
        /// Each section score is a ratio turned into a percentage and rounded to one decimal by
        /// ToPercent.
        /// </summary>
        private float readingsScore;
        private float pointScore;
        private float lineScore;
        private float axisScore;
        private float questionScore;
        /// <summary>
        /// Mean of the graph sub-scores that apply (three to six of them); this mean, not the sum,
        /// is what graphWeight multiplies.
        /// </summary>
        private float averageScore;

        /// <summary>
        /// Dictionary of page and its time
        /// </summary>
        private Dictionary<string, int> timePerPage = new Dictionary<string, int>();

        /// <summary>
        /// Weights of the sections
        /// </summary>
        private float readingsWeight = 0.4f, graphWeight = 0.4f, questionWeight = 0.2f;

        #region CorrectData properties

        /// <summary>
        /// Percentage Correct of Gradient
        /// </summary>
        private float slopeScore = -1;

        /// <summary>
        /// Percentage correct of the intercept
        /// </summary>
        private float interceptScore = -1;

        /// <summary>
        /// Percentage correct of the turning point
        /// </summary>
        private float turningPointScore = -1;

        #endregion CorrectData properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentReport"/> class.
        /// </summary>
        public ExperimentReport()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentReport"/> class.
        /// </summary>
        /// <param name="userReadings">User's readings</param>
        /// <param name="correctReadings">Correct readings</param>
        /// <param name="graph">The graph.</param>
        /// <param name="question">Question answers</param>
        /// <param name="timePerPage">Time taken per page</param>
        /// <param name="totalTime">Total time taken</param>
        public ExperimentReport(SweepTable userReadings, SweepTable correctReadings, Chart2 graph, ResponseLog question, Dictionary<string, int> timePerPage, int totalTime)
        {
            // All six inputs must be set before Recalculate, because it reads every one of them;
            // timePerPage must not be null, or the sum loop throws.
            this.userReadings = userReadings;
            this.correctReadings = correctReadings;
            this.graph = graph;
            this.question = question;
            this.timePerPage = timePerPage;
            this.totalTime = totalTime;
            Recalculate();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentReport"/> class.
        /// </summary>
        /// <param name="result">The stored result.</param>
        /// <param name="detail">The stored result details.</param>
        public ExperimentReport(ExperimentResultTable result, ResultDetail detail)
        {
            // Each part is rebuilt from its own JSON text in the stored detail, using the same
            // loaders that FromJson uses.
            userReadings = new SweepTable();
            userReadings.FromJson(detail.UserReadingsData);
            correctReadings = new SweepTable();
            correctReadings.FromJson(detail.CorrectReadingsData);
            graph = new Chart2();
            graph.LoadFromJson(detail.GraphData);
            question = new ResponseLog();
            question.LoadJson(detail.QuestionData);
            // TimePerPageData must hold a JSON object of page names to whole seconds; a JSON null
            // would leave timePerPage null and make Recalculate throw.
            timePerPage = JsonConvert.DeserializeObject<Dictionary<string, int>>(result.TimePerPageData);
            totalTime = result.TotalTime;
            // The stored weights replace the defaults of 0.4, 0.4 and 0.2, so Score is rebuilt
            // with the weights that were saved with the result.
            readingsWeight = result.ReadingsWeight;
            graphWeight = result.GraphWeight;
            questionWeight = result.QuestionWeight;
            Recalculate();
        }

        #endregion Constructors

        /// <summary>
        /// Scales a ratio to a percentage with one decimal place, for example 0.8734 becomes 87.34
        /// and rounds to 87.3.
        /// </summary>
        private float ToPercent(double ratio) => (float)Math.Round(ratio * 100, 1);

        /// <summary>
        /// Lists section labels against their scores for the score bar chart. It uses the same
        /// three graph flags as Recalculate, so the optional scores that hold -1 are never shown.
        /// </summary>
        public Dictionary<string, float> ScoreBreakdown()
        {
            Dictionary<string, float> breakdown = new Dictionary<string, float>();
            breakdown[StringTable.GetString439()] = readingsScore;
            breakdown[StringTable.GetString797()] = axisScore;
            breakdown[StringTable.GetString798()] = pointScore;
            breakdown[StringTable.GetString799()] = lineScore;
            if (graph.HasLinearItemFlag())
            {
                breakdown[StringTable.GetString800()] = slopeScore;
            }

            if (graph.HasCustomMarkers())
            {
                breakdown[StringTable.GetString801()] = interceptScore;
            }

            if (graph.HasQuadraticItemFlag())
            {
                breakdown[StringTable.GetString802()] = turningPointScore;
            }

            breakdown[StringTable.GetString803()] = questionScore;
            return breakdown;
        }

        /// <summary>
        /// Updates the readings.
        /// </summary>
        public void Recalculate()
        {
            // Reset before summing because Recalculate can run more than once on the same
            // instance; page times of 30, 45, 0 and 15 give 90.
            totalPageTime = 0;
            foreach (var pageTime in timePerPage.Values)
            {
                totalPageTime += pageTime;
            }

            // Every sub-score comes from a comparison method on the readings or the graph; the
            // result is cast to double and then scaled by ToPercent.
            readingsScore = ToPercent((double)userReadings.ComputeAgreement(correctReadings, false));
            pointScore = ToPercent((double)graph.AverageLowerBound(userReadings));
            lineScore = ToPercent((double)graph.AverageUpperBound(userReadings));
            // The -1 sentinel marks a sub-score that does not apply to this graph; it must stay in
            // step with the flag checks further down, or a -1 would enter the average.
            slopeScore = graph.HasLinearItemFlag() ? ToPercent((double)graph.AverageMidpoint(correctReadings)) : -1;
            interceptScore = graph.HasCustomMarkers() ? ToPercent((double)graph.AverageSpread(correctReadings)) : -1;
            turningPointScore = graph.HasQuadraticItemFlag() ? ToPercent((double)graph.AverageWeight(correctReadings)) : -1;
            axisScore = ToPercent((double)graph.ComputeAxisMismatch(correctReadings));
            questionScore = ToPercent((double)(question.ScoreEarned() / question.TotalMarks()));
            float readingsPart = readingsScore * readingsWeight;
            float graphValue = axisScore + pointScore + lineScore;
            // Axis, point and line scores always count, so graphCount starts at 3 and the division
            // below can never be by zero.
            int graphCount = 3;
            if (graph.HasLinearItemFlag())
            {
                graphValue += slopeScore;
                graphCount++;
            }

            if (graph.HasCustomMarkers())
            {
                graphValue += interceptScore;
                graphCount++;
            }

            if (graph.HasQuadraticItemFlag())
            {
                graphValue += turningPointScore;
                graphCount++;
            }

            averageScore = graphValue / graphCount;
            // graphValue is reused here to hold the weighted graph part, not the raw sum.
            graphValue = graphWeight * averageScore;
            var questionPart = questionScore * questionWeight;
            score = readingsPart + graphValue + questionPart;
        }

        /// <summary>
        /// Constructs the table.
        /// </summary>
        public string ReadingsTable()
        {
            // The step count comes from the user table only. Both tables must therefore hold at
            // least that many values for each user variable, or the indexed reads below go out of
            // range.
            int stepCount = userReadings.CountSteps();
            string table = StringTable.GetString0();
            string header = StringTable.GetString804();
            foreach (ReadingItem variable in userReadings.GetVariables())
            {
                header += string.Format(StringTable.GetString805(), variable.FormatKey(StringTable.GetString0()));
            }

            // The header row replaces the initial value of table; it is wrapped with the same
            // fragment that later wraps each data row.
            table = string.Format(StringTable.GetString806(), header);
            for (int step = 0; step < stepCount; step++)
            {
                // Row labels count from 1, while step indexes count from 0.
                string row = string.Format(StringTable.GetString807(), step + 1);
                int column = 0;
                foreach (ReadingItem variable in userReadings.GetVariables())
                {
                    string userValue = userReadings.GetValueText(variable.Key, step);
                    // A blank user entry is shown as placeholder text rather than as an empty
                    // cell.
                    userValue = userValue.Trim().Length == 0 ? StringTable.GetString808() : userValue;
                    string correctValue = correctReadings.GetValueText(variable.Key, step);
                    correctValue = correctValue.Trim().Length == 0 ? StringTable.GetString56() : correctValue;
                    // The first variable column shows only the user's value. Every other column
                    // puts the correct value between two string-table fragments.
                    correctValue = column == 0 ? StringTable.GetString0() : StringTable.GetString809() + correctValue + StringTable.GetString81();
                    // Values are read by step index from the float arrays, not from the text
                    // above, so the colour check compares numbers even when the text is blank.
                    float expected = correctReadings.GetValues(variable.Key, float.MaxValue)[step];
                    float actual = userReadings.GetValues(variable.Key, float.MaxValue)[step];
                    // A cell gets the highlight class only when AcousticMath.IsApproximatelyEqual,
                    // with a tolerance of 0.05, rejects the pair.
                    string cssClass = AcousticMath.IsApproximatelyEqual(expected, actual, 0.05) ? StringTable.GetString0() : StringTable.GetString810();
                    row += string.Format(StringTable.GetString811(), userValue, correctValue, cssClass);
                    column++;
                }

                table += string.Format(StringTable.GetString806(), row);
            }

            return table;
        }

        /// <summary>
        /// Constructs the table.
        /// </summary>
        public string GraphTable()
        {
            // Builds rows comparing the student's axis minimum, maximum and step with axes built
            // from the correct readings, then lists each line's values against the correct ones.
            // All numbers pass through AcousticMath.RoundSignificant.
            string table = StringTable.GetString0();
            AxisScale xAxis = graph.BuildXAxis(correctReadings);
            AxisScale yAxis = graph.BuildYAxis(correctReadings);
            table += string.Format(StringTable.GetString812());
            table += string.Format(StringTable.GetString813(), StringTable.GetString814(), AcousticMath.RoundSignificant(graph.XAxis.Min), AcousticMath.RoundSignificant(xAxis.Min));
            table += string.Format(StringTable.GetString813(), StringTable.GetString815(), AcousticMath.RoundSignificant(graph.XAxis.Max), AcousticMath.RoundSignificant(xAxis.Max));
            table += string.Format(StringTable.GetString813(), StringTable.GetString816(), AcousticMath.RoundSignificant(graph.XAxis.Step), AcousticMath.RoundSignificant(xAxis.Step));
            table += string.Format(StringTable.GetString813(), StringTable.GetString817(), AcousticMath.RoundSignificant(graph.YAxis.Min), AcousticMath.RoundSignificant(yAxis.Min));
            table += string.Format(StringTable.GetString813(), StringTable.GetString818(), AcousticMath.RoundSignificant(graph.YAxis.Max), AcousticMath.RoundSignificant(yAxis.Max));
            table += string.Format(StringTable.GetString813(), StringTable.GetString819(), AcousticMath.RoundSignificant(graph.YAxis.Step), AcousticMath.RoundSignificant(yAxis.Step));
            // Each item in the graph is treated as a LineFit; its heading row names its y and x
            // variables.
            foreach (LineFit line in graph.Items)
            {
                string rows = string.Format(StringTable.GetString820(), line.YVariable, line.XVariable);
                Dictionary<string, string> userValues = line.GetTextValues();
                // The correct values are formatted against the x axis built from the correct
                // readings, not the student's axis.
                Dictionary<string, string> correctValues = line.GetFormattedValues(correctReadings, xAxis);
                foreach (string key in userValues.Keys)
                {
                    string userValue = userValues[key];
                    // Keys come from the user dictionary, so the correct dictionary must hold
                    // every one of them, or the lookup throws.
                    string correctValue = correctValues[key];
                    // Only the user value gets the blank placeholder; the correct value is
                    // inserted as it is.
                    rows += string.Format(StringTable.GetString813(), key, userValue.Length > 0 ? userValue : StringTable.GetString808(), correctValue);
                }

                table += rows;
            }

            return table;
        }

        /// <summary>
        /// Constructs the question HTML table
        /// </summary>
        /// <param name="correctIcon">The icon of a correct answer.</param>
        /// <param name="wrongIcon">The icon of a wrong answer.</param>
        public string QuestionTable(string correctIcon, string wrongIcon)
        {
            // The count is read once before the loop, so UserAnswers, StateFlags, Times and
            // CorrectAnswers must each hold at least question.Count entries.
            string table = string.Format(StringTable.GetString821());
            for (int count = question.Count, index = 0; index < count; index++)
            {
                string answer = question.UserAnswers[index];
                answer = answer.Trim().Length == 0 ? StringTable.GetString808() : answer;
                // The icon follows the stored state flag for that question, not a fresh comparison
                // of the two answer texts.
                string icon = question.StateFlags[index] ? correctIcon : wrongIcon;
                // Times are turned into text first, because ToShortDurationText takes a string.
                string time = TimeExtensions.ToShortDurationText(question.Times[index].ToString());
                table += string.Format(StringTable.GetString822(), index + 1, answer, question.CorrectAnswers[index], time, icon);
            }

            return table;
        }

        /// <summary>
        /// Constructs the time data.
        /// </summary>
        public Dictionary<string, System.Collections.Generic.KeyValuePair<string, float>> PageTimeShares()
        {
            // Maps each page to its duration text and its share of totalPageTime as a percentage;
            // 30 seconds out of 120 gives 0.25, which becomes 25.0.
            Dictionary<string, System.Collections.Generic.KeyValuePair<string, float>> shares = new Dictionary<string, System.Collections.Generic.KeyValuePair<string, float>>();
            foreach (string page in timePerPage.Keys)
            {
                int seconds = timePerPage[page];
                // The float cast keeps the division fractional; if every page time is zero, 0
                // divided by 0f gives NaN, and ToPercent passes NaN through.
                shares[page] = new System.Collections.Generic.KeyValuePair<string, float>(TimeExtensions.ToShortDurationText(seconds.ToString()), ToPercent((seconds / (float)totalPageTime)));
            }

            return shares;
        }

        /// <summary>
        /// Constructs the percentage record image.
        /// </summary>
        public string ScoreChartImage()
        {
            // The overall Score goes in next to the per-section breakdown. The image is disposed
            // once it is encoded, so only the base64 string leaves this method.
            Image chartImage = ChartRenderer.DrawBarChart(ScoreBreakdown(), Score, 32, 600, 10, StringTable.GetString823());
            string encoded = ImageExtensions.ToBase64Png(chartImage);
            chartImage.Dispose();
            return encoded;
        }

        /// <summary>
        /// Constructs the time record image
        /// </summary>
        public string TimeChartImage()
        {
            Dictionary<string, System.Collections.Generic.KeyValuePair<string, float>> shares = PageTimeShares();
            // Without a positive total time the chart gets -1 and an empty label, and the division
            // below is skipped.
            float percentage = -1;
            string label = StringTable.GetString0();
            if (HasTotalTime)
            {
                // The product 100 times TotalPageTime is an integer before the float division; 900
                // seconds of page time out of 1800 gives 50.0.
                percentage = (float)Math.Round((100 * TotalPageTime / (float)TotalTime), 1);
                label = TimeExtensions.ToClockText(TotalPageTime.ToString() ?? StringTable.GetString0());
            }

            Image chartImage = ChartRenderer.DrawBarChart(shares, percentage, label, 32, 600, 10, StringTable.GetString823());
            string encoded = ImageExtensions.ToBase64Png(chartImage);
            chartImage.Dispose();
            return encoded;
        }

        /// <summary>
        /// Constructs the correct graphical shapes.
        /// </summary>
        public string GraphImage()
        {
            // Draws the reference chart entirely from the correct readings: points, fitted curves
            // and, where asked, the slope elbow. The axes are also built from the correct
            // readings.
            ZoomPanControl chart = ControlFactory.CreateChart(0, 0, 600, 400);
            AxisScale xAxis = Graph.BuildXAxis(CorrectReadings);
            AxisScale yAxis = Graph.BuildYAxis(CorrectReadings);
            PointF lowerPoint = Graph.MinimumLowerPoint(CorrectReadings, true);
            PointF upperPoint = Graph.MaximumUpperPoint(CorrectReadings, true);
            // The margin is one twelfth of the x span of the data; with points from 0 to 12, the
            // linear fit runs from -1 to 13, clamped to the axis limits.
            float margin = (upperPoint.X - lowerPoint.X) / 12;
            int index = 0;
            foreach (LineFit line in Graph.Items)
            {
                float[] xValues = CorrectReadings.GetValues(line.XVariable, float.MaxValue);
                float[] yValues = CorrectReadings.GetValues(line.YVariable, float.MaxValue);
                // The same index is passed for points, fit line and slope, so every series of one
                // line shares that index's style.
                PointSeries points = GraphToolbar.BuildStyle(GraphPlotType.POINT, index);
                points.AddPoints(Controls.CurveGeometry.ToPoints(xValues, yValues));
                chart.GetElements().Add(points);
                PointSeries fitLine = GraphToolbar.BuildStyle(GraphPlotType.LINE, index);
                chart.GetElements().Add(fitLine);
                // Any shape other than LINEAR is fitted as a quadratic across the whole x axis
                // with 200 generated points.
                if (line.Shape.Equals(Experiment.LineShape.LINEAR))
                {
                    App.Controls.LinearFit linearFit = new App.Controls.LinearFit(xValues, yValues);
                    fitLine.AddPoints(linearFit.GeneratePoints(Math.Max(xAxis.Min, lowerPoint.X - margin), Math.Min(xAxis.Max, upperPoint.X + margin), 4));
                    if (line.DrawLine)
                    {
                        PointSeries slope = GraphToolbar.BuildStyle(GraphPlotType.SLOPE, index);
                        // The slope elbow is built from segment points that the line derives from
                        // the correct readings and the x axis step.
                        System.Collections.Generic.List<PointF> slopePoints = GraphToolbar.BuildElbowPoints(line.GetSegmentPoints(CorrectReadings, xAxis.Step));
                        slope.AddPoints(slopePoints);
                        chart.GetElements().Add(slope);
                    }
                }
                else
                {
                    App.Controls.QuadraticFit quadraticFit = new App.Controls.QuadraticFit(xValues, yValues);
                    fitLine.AddPoints(quadraticFit.GeneratePoints(xAxis.Min, xAxis.Max, 200));
                }

                index++;
            }

            // The axes are scaled after all series are added, and before the image is captured.
            chart.GetHorizontalAxis().ApplyScale(xAxis);
            chart.GetVerticalAxis().ApplyScale(yAxis);
            chart.SetTitle(Graph.FormatRangeLabel(CorrectReadings));
            Image chartImage = chart.CaptureImage();
            string encoded = ImageExtensions.ToBase64Png(chartImage);
            chartImage.Dispose();
            return encoded;
        }

        /// <summary>
        /// Constructs the user graphical shapes.
        /// </summary>
        public string RawGraphImage()
        {
            // Draws the student's own chart: plotted points from GraphPoints, the fit from
            // SecondaryPoints, and the axes and title from the student's graph, with no correct
            // readings involved.
            ZoomPanControl chart = ControlFactory.CreateChart(0, 0, 600, 400);
            int index = 0;
            foreach (LineFit line in Graph.Items)
            {
                PointSeries points = GraphToolbar.BuildStyle(GraphPlotType.POINT, index);
                points.AddPoints(line.GraphPoints);
                chart.GetElements().Add(points);
                PointSeries fitLine = GraphToolbar.BuildStyle(GraphPlotType.LINE, index);
                chart.GetElements().Add(fitLine);
                float[] xValues = new float[0];
                float[] yValues = new float[0];
                // Coordinate arrays are filled only when there are at least two secondary points;
                // otherwise they stay empty and the quadratic branch draws no fit.
                if (line.SecondaryPoints.Count > 1)
                {
                    float[][] coordinates = Controls.CurveGeometry.ToCoordinateArrays(line.SecondaryPoints);
                    xValues = coordinates[0];
                    yValues = coordinates[1];
                }

                if (line.Shape.Equals(Experiment.LineShape.LINEAR))
                {
                    fitLine.AddPoints(line.SecondaryPoints);
                    // A slope elbow is drawn only when exactly two slope points exist.
                    if (line.DrawLine && line.SlopePoints.Count == 2)
                    {
                        PointSeries slope = GraphToolbar.BuildStyle(GraphPlotType.SLOPE, index);
                        System.Collections.Generic.List<PointF> slopePoints = GraphToolbar.BuildElbowPoints(line.SlopePoints);
                        slope.AddPoints(slopePoints);
                        chart.GetElements().Add(slope);
                    }
                }
                else
                {
                    // A quadratic needs at least three points, so fewer x values leave the fit
                    // line empty; the curve spans the student's own x range, not the axis.
                    if (xValues.Length > 2)
                    {
                        App.Controls.QuadraticFit quadraticFit = new App.Controls.QuadraticFit(xValues, yValues);
                        fitLine.AddPoints(quadraticFit.GeneratePoints(xValues.Min(), xValues.Max(), 200));
                    }
                }

                index++;
            }

            chart.GetHorizontalAxis().ApplyScale(Graph.XAxis);
            chart.GetVerticalAxis().ApplyScale(Graph.YAxis);
            chart.SetTitle(Graph.Title);
            Image chartImage = chart.CaptureImage();
            string encoded = ImageExtensions.ToBase64Png(chartImage);
            chartImage.Dispose();
            return encoded;
        }

        /// <summary>
        /// Converts the string with the tags to readable format.
        /// </summary>
        /// <param name="template">The string containing tags.</param>
        /// <param name="showCorrection">if set to <c>true</c> [show correct].</param>
        /// <returns>
        /// Readable format string
        /// </returns>
        public string RenderTemplate(string template, bool showCorrection = true)
        {
            // Both icons are built on every call, even when showCorrection is false and the
            // question table is not rendered.
            string correctIcon = ImageExtensions.ToBase64Png(ImageExtensions.ApplyColorTint(Resources.correct, Theme.RoseColor));
            string wrongIcon = ImageExtensions.ToBase64Png(ImageExtensions.ApplyColorTint(Resources.wrong, Theme.CoralColor));
            // Each placeholder is swapped for generated content. With showCorrection false the
            // correction sections become empty text and their builders are not called; the score
            // and time charts are always built.
            template = template.Replace(StringTable.GetString824(), showCorrection ? ReadingsTable() : StringTable.GetString0());
            template = template.Replace(StringTable.GetString825(), ScoreChartImage());
            template = template.Replace(StringTable.GetString826(), TimeChartImage());
            template = template.Replace(StringTable.GetString827(), showCorrection ? GraphImage() : StringTable.GetString0());
            template = template.Replace(StringTable.GetString828(), showCorrection ? RawGraphImage() : StringTable.GetString0());
            template = template.Replace(StringTable.GetString829(), showCorrection ? GraphTable() : StringTable.GetString0());
            template = template.Replace(StringTable.GetString830(), showCorrection ? QuestionTable(correctIcon, wrongIcon) : StringTable.GetString0());
            // The last replacement picks one of two string-table entries, depending on
            // showCorrection.
            template = template.Replace(StringTable.GetString831(), showCorrection ? StringTable.GetString833() : StringTable.GetString832());
            return template;
        }

        /// <summary>
        /// Serializes the model properties to JSON.
        /// </summary>
        /// <returns>
        /// The json string.
        /// </returns>
        public string ToJson() => JsonConvert.SerializeObject(new Dictionary<string, object>()
        {
            [StringTable.GetString834()] = userReadings.ToJson(),
            [StringTable.GetString835()] = correctReadings.ToJson(),
            [StringTable.GetString836()] = graph.ToJson(),
            [StringTable.GetString837()] = question.ToJson(),
            [StringTable.GetString838()] = totalTime,
            [StringTable.GetString839()] = totalPageTime,
            [StringTable.GetString840()] = timePerPage,
            [StringTable.GetString841()] = readingsWeight,
            [StringTable.GetString842()] = graphWeight,
            [StringTable.GetString843()] = questionWeight,
        });

        /// <summary>
        /// Converts the json string to values
        /// </summary>
        public void FromJson(string json)
        {
            // The keys match those written by ToJson. Nested parts were stored as JSON strings, so
            // ToString hands each loader its own JSON text.
            Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            userReadings = new SweepTable();
            userReadings.FromJson(values[StringTable.GetString834()].ToString());
            correctReadings = new SweepTable();
            correctReadings.FromJson(values[StringTable.GetString835()].ToString());
            graph = new Chart2();
            graph.LoadFromJson(values[StringTable.GetString836()].ToString());
            question = new ResponseLog();
            question.LoadJson(values[StringTable.GetString837()].ToString());
            totalTime = Convert.ToInt32(values[StringTable.GetString838()]);
            // This stored sum is overwritten when Recalculate adds up the page times again.
            totalPageTime = Convert.ToInt32(values[StringTable.GetString839()]);
            // Newtonsoft.Json gives nested objects in an object-typed dictionary as JObject, so
            // the value must be a JSON object here.
            timePerPage = ((Newtonsoft.Json.Linq.JObject)values[StringTable.GetString840()]).ToObject<Dictionary<string, int>>();
            readingsWeight = Convert.ToSingle(values[StringTable.GetString841()]);
            graphWeight = Convert.ToSingle(values[StringTable.GetString842()]);
            questionWeight = Convert.ToSingle(values[StringTable.GetString843()]);
            // Called last so every score is rebuilt from the data and weights just loaded.
            Recalculate();
        }
    }
}
