/*
 * Loads a catalogue of experiments from an XML file and builds each experiment, its question
 * template and its report only when first asked for. The ExperimentCatalog constructor parses the
 * file, groups the experiment elements under their parent topic, and creates one
 * ExperimentDefinition per element. FindExperiment then looks one up by title. An
 * ExperimentDefinition parses its text fields once and keeps the results of LoadExperiment,
 * BuildTable and BuildResult in fields. BuildResult calls BuildTable, and both call
 * LoadExperiment, so the first call to any of them loads the experiment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using App.Text;
using Controls;
using CBT;


namespace Acoustics.Charting
{
    /// <summary>
    /// Holds every experiment definition parsed from one XML file, keyed by the name of the topic
    /// element that contains it.
    /// </summary>
    internal class ExperimentCatalog
    {
        #region Fields

        private string basePath;
        /// <summary>
        /// Keys are topic names; each list keeps the document order of that topic's child elements.
        /// </summary>
        private Dictionary<string, List<ExperimentDefinition>> topics;

        #endregion


        #region Properties

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers that add or remove entries
        /// change what FindExperiment searches.
        /// </summary>
        public Dictionary<string, List<ExperimentDefinition>> TopicGroups
        {
            get
            {
                return topics;
            }
        }

        #endregion


        #region Constructors

        public ExperimentCatalog(string folder, string fileName)
        {
            basePath = folder;
            topics = new Dictionary<string, List<ExperimentDefinition>>();
            // Each child of the document root is one topic, and each child of a topic is one
            // experiment; no element names are checked at either level.
            foreach (XElement topicElement in XDocument.Parse(FileContentReader.ReadText(Path.Combine(folder, fileName), StringTable.GetString0(), null)).Root.Elements())
            {
                // The same attribute key gives the topic name here and the experiment code in
                // ExperimentDefinition. A topic without it throws, because Attribute returns null.
                string topic = topicElement.Attribute(StringTable.GetString148()).Value.ToString();
                List<ExperimentDefinition> experiments = new List<ExperimentDefinition>();
                foreach (XElement experimentElement in topicElement.Elements())
                {
                    experiments.Add(new ExperimentDefinition(folder, experimentElement, topic));
                }
                // The indexer assignment means a repeated topic name replaces the earlier topic's
                // list instead of throwing.
                topics[topic] = experiments;
            }
        }

        #endregion


        #region Interactions

        /// <summary>
        /// Returns the first definition whose title matches exactly under string.Equals, which is
        /// ordinal and case-sensitive. Topics are visited in dictionary enumeration order, so when
        /// two topics hold the same title it is not specified which one is returned.
        /// </summary>
        public ExperimentDefinition FindExperiment(string title)
        {
            foreach (List<ExperimentDefinition> experiments in topics.Values)
            {
                foreach (ExperimentDefinition experiment in experiments)
                {
                    if (experiment.Title.Equals(title)) return experiment;
                }
            }
            // Reached when nothing matches, including when the title is null, because Equals(null)
            // is false.
            return null;
        }

        #endregion
    }

    #region Other Classes

    /// <summary>
    /// Parses one experiment element into text fields and lists, and builds the experiment object,
    /// question template and report on demand.
    /// </summary>
    internal class ExperimentDefinition
    {
        #region Constants

        private const string ImagesFolder = "imgs";
        private const string SvgsFolder = "svgs";
        private const string NameKey = "name";
        private const string IdKey = "id";
        private const string AimKey = "aim";
        private const string TheoryKey = "theory";
        private const string TopicKey = "topic";
        private const string ApparatusKey = "apparatus";
        private const string AssessmentKey = "assessment";
        private const string ProcedureKey = "procedure";
        private const string PrecautionsKey = "precautions";
        private const string PrincipleKey = "principle";
        private const string QuestionSetKey = "qset";
        private const string QuestionKey = "q";
        private const string SolutionKey = "s";
        private const string AnswerKey = "a";
        private const string MarksKey = "m";
        private const string DiagramKey = "diagram";

        public const string Mechanics = "mechanics";
        public const string Heat = "heat";
        public const string Optics = "optics";
        public const string Electricity = "electricity";
        public const string Waves = "waves";

        #endregion


        #region Fields

        private string basePath;
        private string title;
        private string code;
        private string subject;
        private string aim;
        private List<string> apparatus;
        private List<string> precautions;
        private string theory;
        private string principle;
        private string imagePath;
        /// <summary>
        /// Each entry maps four element names to the text of those child elements of one question,
        /// in document order. BuildTable relies on this order for its 0-based indexes.
        /// </summary>
        private List<Dictionary<string, string>> questionSet;
        private string procedure;
        private List<string> assessment;
        /// <summary>
        /// When null or empty, ResolvedPath falls back to a path made from subject and code.
        /// </summary>
        private string overridePath;
        /// <summary>
        /// LoadExperiment stores its result here. ClearCaches never resets this field, so the
        /// experiment instance outlives cleared templates and reports.
        /// </summary>
        private ExperimentBase experiment;
        private TextTemplate template;
        private ExperimentReport report;

        #endregion


        #region Properties

        public string Title
        {
            get
            {
                return title;
            }
        }

        public string Code
        {
            get
            {
                return code;
            }
        }

        public string Subject
        {
            get
            {
                return subject;
            }
        }

        public string Aim2
        {
            get
            {
                return aim;
            }
        }

        public List<string> Apparatus2
        {
            get
            {
                return apparatus;
            }
        }

        public List<string> Precautions2
        {
            get
            {
                return precautions;
            }
        }

        public string Theory2
        {
            get
            {
                return theory;
            }
        }

        public string Principle2
        {
            get
            {
                return principle;
            }
        }

        public string ImagePath
        {
            get
            {
                return imagePath;
            }
        }

        public List<Dictionary<string, string>> QuestionSet
        {
            get
            {
                return questionSet;
            }
        }

        public string Procedure2
        {
            get
            {
                return procedure;
            }
        }

        public List<string> Assessment2
        {
            get
            {
                return assessment;
            }
        }

        /// <summary>
        /// Example: with no override, subject S and code C give S, then the separator text, then C.
        /// Assigning null or an empty string brings back that computed form.
        /// </summary>
        public string ResolvedPath
        {
            get
            {
                if (string.IsNullOrEmpty(overridePath))
                {
                    return subject + StringTable.GetString42() + code;
                }
                else
                {
                    return overridePath;
                }
            }
            set
            {
                overridePath = value;
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Every required attribute and child element must exist. Attribute and Element return null
        /// for a missing name, so a missing one throws a NullReferenceException on .Value. The
        /// principle is the only optional part.
        /// </summary>
        public ExperimentDefinition(string folder, XElement element, string topic)
        {
            basePath = folder;
            subject = topic;
            // The code and title are not trimmed, unlike the element texts below.
            code = element.Attribute(StringTable.GetString148()).Value;
            title = element.Attribute(StringTable.GetString130()).Value;
            aim = element.Element(StringTable.GetString718()).Value.Trim();
            theory = element.Element(StringTable.GetString719()).Value.Trim();
            // Falls back to the StringTable default when no principle element exists. If there are
            // several, only the first is used.
            principle = element.Elements(StringTable.GetString720()).Count() > 0 ? element.Element(StringTable.GetString720()).Value.Trim() : StringTable.GetString0();
            // Path.Combine drops the earlier parts if the attribute value is a rooted path.
            imagePath = Path.Combine(folder, StringTable.GetString721(), element.Attribute(StringTable.GetString722()).Value);

            XElement apparatusElement = element.Element(StringTable.GetString512());
            apparatus = new List<string>();
            // Only children with this specific name count as apparatus. The precautions and
            // assessment loops below take every child element, whatever its name.
            foreach (XElement item in apparatusElement.Elements(StringTable.GetString724()))
            {
                apparatus.Add(item.Value.Trim());
            }

            precautions = new List<string>();
            foreach (XElement item in element.Element(StringTable.GetString723()).Elements())
            {
                precautions.Add(item.Value.Trim());
            }

            questionSet = new List<Dictionary<string, string>>();
            // Each question reads four same-named child elements. Only the third value is trimmed,
            // so the others keep their surrounding whitespace.
            foreach (XElement item in element.Element(StringTable.GetString725()).Elements(StringTable.GetString726()))
            {
                Dictionary<string, string> entry = new Dictionary<string, string>();
                entry[StringTable.GetString727()] = item.Element(StringTable.GetString727()).Value;
                entry[StringTable.GetString44()] = item.Element(StringTable.GetString44()).Value;
                entry[StringTable.GetString728()] = item.Element(StringTable.GetString728()).Value.Trim();
                entry[StringTable.GetString52()] = item.Element(StringTable.GetString52()).Value;
                questionSet.Add(entry);
            }

            assessment = new List<string>();
            foreach (XElement item in element.Element(StringTable.GetString729()).Elements())
            {
                assessment.Add(item.Value.Trim());
            }

            procedure = element.Element(StringTable.GetString730()).Value.Trim();
        }

        #endregion


        #region Interactions

        /// <summary>
        /// Builds the experiment once and caches it. The title must end in an underscore followed
        /// by an integer: for example abc_12 splits into abc and 12, giving number 12. A title
        /// without an underscore converts as a whole, and a non-numeric last part throws a
        /// FormatException from Convert.ToInt32.
        /// </summary>
        public ExperimentBase LoadExperiment()
        {
            if (experiment != null) return experiment;
            string[] parts = title.Split('_');
            int number = System.Convert.ToInt32(parts[parts.Length - 1]);
            // The folder part uses the subject after the StringTable replacement and lowercasing.
            // The original subject text is kept for the kind check below.
            string file = Path.Combine(basePath, StringTable.GetString731(), subject.Replace(StringTable.GetString45(), StringTable.GetString288()).ToLower(), title + StringTable.GetString732());

            string kind = subject.ToLower();
            // The lowercased subject picks the factory by ordinal comparison; the first match
            // wins.
            if (kind == StringTable.GetString533())
            {
                experiment = PlotFactory.Create(number, file);
            }
            else if (kind == StringTable.GetString733())
            {
                experiment = BasicPlotFactory.Create(number, file);
            }
            else if (kind == StringTable.GetString734())
            {
                experiment = QuizItemFactory.CreateQuizItem(number, file);
            }
            else if (kind == StringTable.GetString735())
            {
                experiment = SeriesFactory.CreateSeries(number, file);
            }
            else if (kind == StringTable.GetString736())
            {
                experiment = LimitedQuizItemFactory.CreateLimitedQuizItem(number, file);
            }

            // If no kind matched, this returns null and nothing is cached, so the next call
            // repeats the whole lookup.
            return experiment;
        }

        /// <summary>
        /// Turns the parsed question entries into a question model, fills in placeholders, and
        /// caches the template. It is cached only at the very end, so an exception partway through
        /// leaves nothing cached.
        /// </summary>
        public TextTemplate BuildTable()
        {
            if (template != null) return template;

            TextTemplate result = new TextTemplate();
            QuestionSet questions = new QuestionSet();
            // Keys are 0-based question indexes whose correct answers come from the experiment
            // instead of the XML.
            Dictionary<int, float> presets = LoadExperiment().GetExtraValues();

            int index = 0;
            foreach (Dictionary<string, string> entry in questionSet)
            {
                Question question = new Question();
                question.Options = entry[StringTable.GetString727()];
                question.CorrectAnswer = entry[StringTable.GetString728()];
                question.Explanation = entry[StringTable.GetString44()];
                question.Weight = System.Convert.ToDouble(entry[StringTable.GetString52()]);

                // Example: presets {1: 2.5} set the second question's answer to 2.5 as formatted
                // by float.ToString.
                if (presets.ContainsKey(index))
                {
                    question.CorrectAnswer = presets[index].ToString();
                }

                // The own-answer placeholder is filled after any preset has been applied, so the
                // text shows the final answer.
                question.Options = question.Options.Replace(StringTable.GetString737(), question.CorrectAnswer);
                question.Explanation = question.Explanation.Replace(StringTable.GetString737(), question.CorrectAnswer);
                // Every question gets the same fixed threshold of 0.05.
                question.Threshold = 0.05f;

                questions.AddQuestion(question);

                float parsed;
                // References to earlier questions use 1-based numbers. For the question at index
                // 2, the loop first fills reference 2 (index 1) and then reference 1 (index 0),
                // each with that question's final answer.
                for (int previous = index - 1; previous >= 0; previous--)
                {
                    Question earlier = questions.Questions[previous];
                    question.Options = question.Options.Replace(string.Format(StringTable.GetString738(), StringTable.GetString739() + (previous + 1)), earlier.CorrectAnswer);
                    question.Explanation = question.Explanation.Replace(string.Format(StringTable.GetString738(), StringTable.GetString739() + (previous + 1)), earlier.CorrectAnswer);
                }

                // A non-numeric answer makes the question text-typed. float.TryParse also follows
                // the current culture.
                question.Type = float.TryParse(question.CorrectAnswer, out parsed) ? QuestionType.SubObjNum : QuestionType.SubObjText;
                index++;
            }

            result.SetModel(questions);
            // Applies the experiment's own variable map, using the same format string as the
            // earlier-answer references.
            result.ApplyReplacements(LoadExperiment().BuildVariableMap(StringTable.GetString738()));

            template = result; return result;
        }

        /// <summary>
        /// Builds the report once. It passes -1 as the time limit when the graph is not timed. It
        /// reuses the cached template through BuildTable.
        /// </summary>
        public ExperimentReport BuildResult()
        {
            if (report != null) return report;
            ExperimentBase loaded = LoadExperiment();
            report = new ExperimentReport(loaded.GetTable(), loaded.CloneTable(), loaded.GetSeries(), BuildTable().CreateReporter(), loaded.GetGraph().NotCounts, loaded.GetGraph().IsTimed ? loaded.GetGraph().TimeLimit : -1);
            return report;
        }

        /// <summary>
        /// Only the template and report are reset. The next BuildTable rebuilds them from the
        /// already loaded experiment, calling its GetExtraValues again.
        /// </summary>
        public void ClearCaches()
        {
            template = null;
            report = null;
        }

        #endregion
    }
    #endregion
}
