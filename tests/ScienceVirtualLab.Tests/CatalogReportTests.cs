/*
 * Checks the experiment catalog end to end. Every entry must load the class that Classes names,
 * and BuildTable's answers must agree with the values the loaded lab computes. FinishedRun fills
 * one lab with its own correct readings, graph points and axes, answers one question and sets four
 * page times. It then returns the definition, whose LoadExperiment gives back that same lab. Two
 * tests build the report from that definition: one scores and renders it, the other saves it to
 * the database and reads it back.
 */
using System.Text.RegularExpressions;
using TELNOTIA;

namespace ScienceVirtualLab.Tests
{
    // The experiment catalog, a scored run and its report, and the results kept in the local database.
    public class CatalogReportTests
    {
        // The class each factory makes for the number ending the title.
        static readonly Dictionary<string, string> Classes = new Dictionary<string, string>
        {
            ["SimplePendulum_1"] = "SpringPendulumLab", ["HookesLaw_2"] = "MassSpringExperiment", ["SpringOscillation_3"] = "ForcedOscillatorExperiment",
            ["CompoundPendulum_4"] = "SpringMassExperiment", ["PrincipleOfMoments_5"] = "TippingBlockExperiment", ["RelativeDensity_6"] = "TiltedSettlingPage",
            ["OilDensity_7"] = "SettlingDragPage", ["InclinedPlane_8"] = "InclinePlaneExperiment", ["Acceleration_9"] = "SlidingBlockExperiment",
            ["Friction_10"] = "InclinePlaneLab", ["MomentOfInertia_11"] = "DampedOscillatorLab", ["ConcurrentForces_12"] = "PendulumExperiment",
            ["SpecificHeatSolid_1"] = "HeatingExperiment", ["SpecificHeatLiquid_2"] = "BoilingTimeExperiment", ["BoilingPointElevation_3"] = "SaltBoilingExperiment",
            ["LensPower_1"] = "ThinLensExperiment", ["LensMagnification_2"] = "ThinLensExperiment2", ["LensDisplacement_3"] = "QuadraticLensExperiment",
            ["PlaneMirror_4"] = "MirrorReflectionExperiment", ["LensFormula_5"] = "ThinLensExperiment3", ["GlassBlockIndex_6"] = "ReflectionExperiment",
            ["GlassBlockCircle_7"] = "RefractionExperiment", ["BlockRayDiagram_8"] = "RefractionDiagram", ["PrismMinimumDeviation_9"] = "PrismRefraction",
            ["PrismRayDiagram_10"] = "PrismDiagram", ["PrismPins_11"] = "PrismExperiment",
            ["OhmsLaw_1"] = "ResistanceExperiment", ["EmfInternalResistance_2"] = "LinearScalePage", ["CurrentDivider_3"] = "CommonEmitterAmplifier",
            ["ParallelBoxes_4"] = "EmitterFollower", ["EmfRheostat_5"] = "FeedbackAmplifier", ["WireResistivity_6"] = "ResistorDividerStage",
            ["ShuntedWireCurrent_7"] = "ParallelRcModel", ["PotentialDropWire_8"] = "SeriesRcModel", ["MetreBridgeParallel_9"] = "WarburgDiffusionModel",
            ["ShuntedWireBridge_10"] = "ResistancePage", ["ResistivityRatio_11"] = "ResistivityExperiment", ["PotentialDivider_12"] = "LogScalePage",
            ["Sonometer_1"] = "PendulumExperiment2", ["ResonanceTube_2"] = "ScaleGauge",
        };

        // As the experiments screen does: the catalog in plab/experiment beside the program.
        static ExperimentCatalog Catalog() =>
            new ExperimentCatalog(Path.Combine(Folder, "plab", "experiment"), StringTable.GetString965());

        /// <summary>
        /// Flattens every topic group's list into one list of definitions, reading the catalog anew
        /// through Catalog() on each call.
        /// </summary>
        static List<ExperimentDefinition> Entries() => Catalog().TopicGroups.Values.SelectMany(list => list).ToList();

        // A run of the free sample lab: readings and graph as the correct ones, the first question right and the rest left empty.
        static ExperimentDefinition FinishedRun()
        {
            // The sample lab's title; Classes expects its factory to make a SpringPendulumLab.
            ExperimentDefinition definition = Catalog().FindExperiment("SimplePendulum_1");
            ExperimentBase lab = definition.LoadExperiment();
            // The scene is loaded before the table is cloned or written to.
            lab.LoadFile();
            // The clone holds the readings the lab computes; they are written back below as if the
            // student had entered them.
            SweepTable correct = lab.CloneTable();
            // Every variable but the first is copied row by row into the lab's own table.
            foreach (ReadingItem variable in correct.GetVariables().Skip(1))
            {
                float[] values = correct.GetValues(variable.Key);
                for (int row = 0; row < values.Length; row++) lab.GetTable().SetValue(variable.Key, row, values[row]);
            }
            Chart2 graph = lab.GetSeries();
            // Each fitted line gets the correct (x, y) pairs from its own two columns as both its
            // drawn and its secondary points, which the full Graph Points and Graph Line shares in
            // the scoring test depend on.
            foreach (LineFit line in graph.Items)
            {
                List<PointF> points = Controls.CurveGeometry.ToPoints(correct.GetValues(line.XVariable), correct.GetValues(line.YVariable));
                line.GraphPoints = points;
                line.SecondaryPoints = points;
            }
            // Both axes are built from the correct table, matching the full Graph Axis share
            // expected later.
            graph.XAxis = graph.BuildXAxis(correct);
            graph.YAxis = graph.BuildYAxis(correct);
            // Only the first question is answered, with its own correct answer; the rest stay
            // empty.
            List<Question> questions = definition.BuildTable().GetModel().Questions;
            questions[0].UserAnswer = questions[0].CorrectAnswer;
            // Four page times, 30 + 60 + 60 + 30 = 180, the TotalPageTime the scoring test reads;
            // the page given 60 takes 60 / 180 = 33.3 % of it.
            lab.GetGraph().NotCounts[StringTable.GetString438()] = 30;
            lab.GetGraph().NotCounts[StringTable.GetString439()] = 60;
            lab.GetGraph().NotCounts[StringTable.GetString440()] = 60;
            lab.GetGraph().NotCounts[StringTable.GetString441()] = 30;
            return definition;
        }

        /// <summary>
        /// The catalog must hold forty entries, and every title must be a key of Classes or the
        /// lookup throws. Assert.Same checks that a second LoadExperiment returns the same cached
        /// lab.
        /// </summary>
        [Fact]
        public void EveryCatalogEntryLoadsItsExperiment()
        {
            List<ExperimentDefinition> entries = Entries();
            Assert.Equal(40, entries.Count);
            foreach (ExperimentDefinition entry in entries)
            {
                ExperimentBase lab = entry.LoadExperiment();
                Assert.True(lab != null, entry.Title);
                Assert.Equal(Classes[entry.Title], lab.GetType().Name);
                Assert.Same(lab, entry.LoadExperiment());
            }
        }

        /// <summary>
        /// For each lab, question i's correct answer must equal the ToString of computed value i
        /// wherever one exists. Its type must be numeric exactly when that answer parses as a
        /// float. Its options must keep no answer placeholder, no bracketed earlier-answer
        /// reference and no key of the lab's variable map.
        /// </summary>
        [Fact]
        public void BuildTableGivesTheComputedAnswers()
        {
            foreach (ExperimentDefinition entry in Entries())
            {
                ExperimentBase lab = entry.LoadExperiment();
                lab.LoadFile();
                Dictionary<int, float> computed = lab.GetExtraValues();
                List<Question> questions = entry.BuildTable().GetModel().Questions;
                Assert.Equal(entry.QuestionSet.Count, questions.Count);
                for (int i = 0; i < questions.Count; i++)
                {
                    Question question = questions[i];
                    if (computed.ContainsKey(i)) Assert.Equal(computed[i].ToString(), question.CorrectAnswer);
                    float number;
                    Assert.Equal(float.TryParse(question.CorrectAnswer, out number) ? CBT.QuestionType.SubObjNum : CBT.QuestionType.SubObjText, question.Type);
                    Assert.DoesNotContain(StringTable.GetString737(), question.Options);          // the answer placeholder is filled
                    Assert.DoesNotContain("[" + StringTable.GetString739(), question.Options);   // and the earlier answers
                    foreach (string key in lab.BuildVariableMap(StringTable.GetString738()).Keys) Assert.DoesNotContain(key, question.Options);
                }
            }
        }

        [Fact]
        public void FinishedRunIsScoredAndReported()
        {
            ExperimentDefinition definition = FinishedRun();
            List<Question> questions = definition.BuildTable().GetModel().Questions;
            // Question 0's weight as a percentage of all question weight, rounded to one decimal:
            // weights 2 of 10 give 20.0.
            float ratio = (float)System.Math.Round((float)questions[0].Weight / (float)questions.Sum(q => q.Weight) * 100d, 1);

            ExperimentReport report = definition.BuildResult();
            Dictionary<string, float> shares = report.ScoreBreakdown();
            Assert.Equal(new[] { "Readings", "Graph Axis", "Graph Points", "Graph Line", "Question" }, shares.Keys.ToArray()); // the sample draws no slope
            Assert.Equal(new[] { 100f, 100f, 100f, 100f, ratio }, shares.Values.ToArray());
            // The expected score is 0.4·100 + 0.4·100 + 0.2·ratio; with a ratio of 20 that is 40 +
            // 40 + 4 = 84, compared to two decimals.
            Assert.Equal(0.4f * 100 + 0.4f * 100 + 0.2f * ratio, report.Score, 2);
            Assert.Equal(180, report.TotalPageTime);
            Assert.Equal(1800, report.TotalTime);
            // 60 of the 180 page seconds, rounded to 33.3.
            Assert.Equal(33.3f, report.PageTimeShares()[StringTable.GetString439()].Value);

            // Rendering must replace every {lower_case} placeholder. By default the show_class
            // marker appears; passing false switches it to hide_class.
            string html = report.RenderTemplate(ScienceVirtualLab.Properties.Resources.result_template);
            Assert.False(Regex.IsMatch(html, @"\{[a-z_]+\}"), "a placeholder is left");
            Assert.Contains("class=\"show_class\"", html);
            Assert.Equal(4 + questions.Count, Regex.Matches(html, "data:image/png;base64,").Count);  // 4 charts and a tinted icon a question
            Assert.Contains("class=\"hide_class\"", report.RenderTemplate(ScienceVirtualLab.Properties.Resources.result_template, false));
        }

        [Fact]
        public void SavedResultIsReadBackAndTheBestQuizScoreIsKept()
        {
            // Single below requires exactly one stored result for user 7 and this experiment.
            FreshDatabase("report");
            ExperimentReport report = FinishedRun().BuildResult();
            // Saved under user 7; user 8 must see nothing for the same experiment.
            ResultRepository.SaveExperimentResult(report, 7, "SimplePendulum_1", "mechanics");

            ExperimentResultTable saved = ResultRepository.GetExperimentResults(7, "SimplePendulum_1").Single();
            Assert.Empty(ResultRepository.GetExperimentResults(8, "SimplePendulum_1"));
            Assert.Equal(report.Score, saved.AggregateScore, 3);
            Assert.Equal(1, saved.IsTimed);
            Assert.Equal(report.AxisScore, saved.GraphAxisScore);
            // A report rebuilt from the stored row and its detail must give back the same score
            // and the same share breakdown.
            ExperimentReport reread = new ExperimentReport(ResultRepository.GetExperimentResult(saved.Id), ResultRepository.GetResultDetail(saved.Id));
            Assert.Equal(report.Score, reread.Score, 3);
            Assert.Equal(report.ScoreBreakdown(), reread.ScoreBreakdown());
            // Results by user are keyed by experiment id and point at the row just saved.
            Assert.Equal(saved.Id, ResultRepository.GetExperimentResultsByUser(7)["SimplePendulum_1"].Id);

            ExperimentReport copy = new ExperimentReport();   // a group task keeps the report as JSON
            copy.FromJson(report.ToJson());
            Assert.Equal(report.Score, copy.Score, 3);

            // The apparatus score keeps the best: 9 then 6 leaves 9, 12 replaces it, and a user
            // with no record reads 0.
            ResultRepository.RecordApparatusScore(7, "Vernier caliper", 9);
            ResultRepository.RecordApparatusScore(7, "Vernier caliper", 6);
            Assert.Equal(9, ResultRepository.GetApparatusScore(7, "Vernier caliper"));
            ResultRepository.RecordApparatusScore(7, "Vernier caliper", 12);
            Assert.Equal(12, ResultRepository.GetApparatusScore(7, "Vernier caliper"));
            Assert.Equal(0, ResultRepository.GetApparatusScore(8, "Vernier caliper"));
        }
    }
}
