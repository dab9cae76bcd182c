/*
 * Snapshots a QuestionSet into five parallel lists with one entry per question, all in question
 * order. The lists hold the user's answer, the answer key, the graded result, the attempt count
 * and the weight. The aggregate methods read the lists by a shared index, and ToJson and LoadJson
 * round-trip them as a JSON object with one array per list. Count comes from the user-answers
 * list, so every list must keep the same length for the index loops to stay in range.
 */
using System.Collections.Generic;
using App.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Acoustics.Charting
{
    internal class ResponseLog {
        private const string USER_ANSWERS = "uans";
        private const string CORRECT_ANSWERS = "cans";
        private const string CORRECT_STATE = "cstate";
        private const string TIME = "time";
        private const string MARK = "mark";

        private List<string> userAnswers = new List<string>();
        private List<string> correctAnswers = new List<string>();
        /// <summary>
        /// These flags hold the grading result computed when the snapshot was taken, so later
        /// changes to a Question do not alter them.
        /// </summary>
        private List<bool> stateFlags = new List<bool>();
        private List<int> times = new List<int>();
        private List<float> marks = new List<float>();

        public List<string> UserAnswers {
            get { return userAnswers; }
        }

        public List<string> CorrectAnswers {
            get { return correctAnswers; }
        }

        public List<bool> StateFlags {
            get { return stateFlags; }
        }

        public List<int> Times {
            get { return times; }
        }

        public List<float> Marks {
            get { return marks; }
        }

        public int Count {
            get { return userAnswers.Count; }
        }

        /**
         * Constructor, sets everything in default
         * */
        public ResponseLog() {
        }

        /**
         * Records the answers of every question in the set
         * */
        public ResponseLog(QuestionSet questionSet) {
            int count = questionSet.QuestionCount();
            for (int i = 0; i < count; i++) {
                Question question = questionSet.Questions[i];
                userAnswers.Add(question.UserAnswer);
                correctAnswers.Add(question.CorrectAnswer);
                // IsCorrect is evaluated once here. The stored flag is what CountCorrect and
                // ScoreEarned use afterwards.
                stateFlags.Add(question.IsCorrect());
                times.Add(question.Attempts);
                // Weight is a double and is narrowed to float for storage.
                marks.Add((float)question.Weight);
            }
        }

        /**
         * Returns count on correct answers
         * */
        public int CountCorrect() {
            int correct = 0;
            foreach (bool state in stateFlags) {
                correct += state ? 1 : 0;
            }

            return correct;
        }

        /**
         * Returns the marks of the correct answers
         * */
        public float ScoreEarned() {
            int count = Count;
            float score = 0;
            for (int i = 0; i < count; i++) {
                // Only entries flagged correct add their mark. For example, marks 1, 2, 3 with
                // flags true, false, true give 4.
                score += stateFlags[i] ? marks[i] : 0;
            }

            return score;
        }

        /**
         * Returns the marks of all questions
         * */
        public float TotalMarks() {
            int count = Count;
            float total = 0;
            for (int i = 0; i < count; i++) {
                total += marks[i];
            }

            return total;
        }

        /**
         * Returns the sum of the recorded times
         * */
        public float TotalTime() {
            int count = Count;
            // The sum is accumulated as an int and converted to float on return.
            int total = 0;
            for (int i = 0; i < count; i++) {
                total += times[i];
            }

            return total;
        }

        /**
         * Returns the log in Json format
         * */
        public string ToJson() {
            // Each list is stored under a key from StringTable and serialized by Json.NET as a
            // JSON array.
            var data = new Dictionary<string, object>();
            data[StringTable.UserAnswersKey()] = userAnswers;
            data[StringTable.CorrectAnswersKey()] = correctAnswers;
            data[StringTable.StateKey()] = stateFlags;
            data[StringTable.TimeKey()] = times;
            data[StringTable.MarkKey()] = marks;
            return JsonConvert.SerializeObject(data);
        }

        /**
         * Sets values from the Json formatted log
         * */
        public void LoadJson(string json) {
            // Deserializing into Dictionary<string, object> makes Json.NET return each array as a
            // JArray, which is why each value is cast and then converted with ToObject. A missing
            // key throws KeyNotFoundException. Each list is replaced rather than appended to.
            var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            userAnswers = ((JArray)data[StringTable.UserAnswersKey()]).ToObject<List<string>>();
            correctAnswers = ((JArray)data[StringTable.CorrectAnswersKey()]).ToObject<List<string>>();
            stateFlags = ((JArray)data[StringTable.StateKey()]).ToObject<List<bool>>();
            times = ((JArray)data[StringTable.TimeKey()]).ToObject<List<int>>();
            marks = ((JArray)data[StringTable.MarkKey()]).ToObject<List<float>>();
        }
    }
}
