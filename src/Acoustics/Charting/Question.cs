/*
 * Models one quiz question with its answer key, the user's answer and counters for attempts and
 * hints, and grades the answer. IsCorrect picks the rule by question type. Objective questions
 * compare option numbers, and numeric ones compare RelativeError against Threshold. Text ones
 * compare the normalized answer against a list of accepted answers. Answers are stored as strings
 * and converted on demand, and IsCorrect and RelativeError both treat an empty user answer as
 * unanswered before any conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using App.Text;

namespace Acoustics.Charting
{
internal class Question {
    private CBT.QuestionType type;
    private string text = StringTable.GetString0();
    private string label = StringTable.GetString0();
    private string options = StringTable.GetString0();
    private string correctAns = StringTable.GetString0();
    private string explanation = StringTable.GetString0();
    private List<string> tags = new List<string>();
    public string source = StringTable.GetString0();
    /// <summary>
    /// The question's weight is 1 by default, and ResponseLog records it as a float mark.
    /// </summary>
    private double marks = 1;
    /// <summary>
    /// This is the largest relative error still graded correct for numeric questions. With 0, only
    /// an answer whose RelativeError is exactly 0 passes.
    /// </summary>
    private float threshold = 0.0f;
    private string givenAns = StringTable.GetString0();
    /// <summary>
    /// QuestionSet.TotalTime sums this counter, and ResponseLog records it as the time entry.
    /// </summary>
    private int attempts = 0;
    private int hintsUsed = 0;

    public string Text {
        get { return text; }
        set { text = value; }
    }

    public string Label {
        get { return label; }
        set { label = value; }
    }

    public CBT.QuestionType Type {
        get { return type; }
        set { type = value; }
    }

    public string Options {
        get { return options; }
        set { options = value; }
    }

    public string CorrectAnswer {
        get { return correctAns; }
        set { correctAns = value; }
    }

    public string Explanation {
        get { return explanation; }
        set { explanation = value; }
    }

    public List<string> Tags {
        get { return tags; }
        set { tags = value; }
    }

    public string Source {
        get { return source; }
        set { source = value; }
    }

    public double Weight {
        get { return marks; }
        set { marks = value; }
    }

    public float Threshold {
        get { return threshold; }
        set { threshold = value; }
    }

    public string UserAnswer {
        get { return givenAns; }
        set { givenAns = value; }
    }

    public int Attempts {
        get { return attempts; }
        set { attempts = value; }
    }

    public int HintsUsed {
        get { return hintsUsed; }
        set { hintsUsed = value; }
    }

    /**
     * Constructor, sets everything in default
     * */
    public Question() {
    }

    public Question(XElement node) {
    }

    public Question(Dictionary<string, object> json) {
    }

    /**
     * Returns correct option number
     * */
    public int AnswerAsInt() {
        // Convert.ToInt32 throws a FormatException when the answer key is not an integer string.
        // IsCorrect reaches this only for Obj questions.
        return Convert.ToInt32(correctAns);
    }

    /**
     * Returns the correct answer as a number
     * */
    public double AnswerAsDouble() {
        return Convert.ToDouble(correctAns);
    }

    /**
     * Returns the option number given by the user
     * */
    public int UserAnswerAsInt() {
        // An empty answer maps to 0 instead of reaching Convert, which would throw.
        if (string.IsNullOrEmpty(givenAns)) {
            return 0;
        }

        return Convert.ToInt32(givenAns);
    }

    /**
     * Returns the user's answer as a number
     * */
    public double UserAnswerAsDouble() {
        if (string.IsNullOrEmpty(givenAns)) {
            return Double.NaN;
        }

        double value;
        // Unparseable text gives NaN. NaN then flows through RelativeError, and any comparison
        // with NaN is false, so the threshold test fails for such an answer.
        return double.TryParse(givenAns, out value) ? value : Double.NaN;
    }

    /**
     * Returns the result
     * */
    public bool IsCorrect() {
        // An unanswered question is graded wrong for every type, before any conversion runs.
        if (string.IsNullOrEmpty(givenAns)) {
            return false;
        }

        switch (type) {
            case CBT.QuestionType.Obj: return AnswerAsInt() == UserAnswerAsInt();
            // For example, with threshold 0.05, key 340 and answer 350, the error is 10/340 ≈
            // 0.029, so the answer counts as correct.
            case CBT.QuestionType.SubObjNum: return RelativeError() <= threshold;
            case CBT.QuestionType.SubObjText: return isTextCorrect();
            default: return false;
        }
    }

    /**
     * Returns the percentage of error in answer
     * */
    public double RelativeError() {
        if (string.IsNullOrEmpty(givenAns)) {
            return Double.MaxValue;
        }

        double userAnsVal = UserAnswerAsDouble();
        double correctAnsVal = AnswerAsDouble();

        // Exact equality returns early. This also covers both values being zero, which would
        // otherwise divide 0 by 0.
        if (userAnsVal == correctAnsVal) {
            return 0;
        }

        double denom = Math.Abs(correctAnsVal);
        // When the key is zero, the error is measured against the user's value instead. Any
        // nonzero answer then scores 1: key 0 and answer 5 give 5/5.
        if (denom == 0) {
            denom = Math.Abs(userAnsVal);
        }

        return Math.Abs(correctAnsVal - userAnsVal) / denom;
    }

    /**
     * Increments the count of attempts
     * */
    public void IncrementAttempts() {
        attempts++;
    }

    /**
     * Increments the count of hints used
     * */
    public void IncrementHints() {
        hintsUsed++;
    }

    /**
     * Return true if replied
     * */
    public bool HasUserAnswer() {
        return !string.IsNullOrEmpty(givenAns);
    }

    /**
     * Returns correctness of a given answer
     * */
    private bool isTextCorrect() {
        // The key may hold several accepted answers joined by a StringTable separator, and empty
        // pieces are dropped. The key and the user's answer go through the same normalization
        // before the membership test.
        string[] options = getProcessedInput(CorrectAnswer).Split(new string[] { StringTable.GetString71() }, StringSplitOptions.RemoveEmptyEntries);
        string testString = getProcessedInput(givenAns);

        return options.Contains(testString);
    }

    /**
     * Processes the given input and removed unwanted parts
     * */
    private static string getProcessedInput(string input) {
        // The input is lowercased, matches of the StringTable pattern are replaced, and trailing
        // periods are stripped, so a final period never affects the comparison.
        input = Regex.Replace(input.ToLower(), StringTable.WhiteSpaceBetweenMultiCharOpts(), StringTable.GetString0(), RegexOptions.IgnoreCase);
        input = input.TrimEnd('.');

        return input;
    }
}
}
