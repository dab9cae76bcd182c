/*
 * Holds an ordered list of questions with a cursor to the current one, and aggregates over the
 * list. TotalTime sums each question's Attempts, and CorrectCount counts the questions whose
 * IsCorrect returns true.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using App.Text;

namespace Acoustics.Charting
{
internal class QuestionSet {
    private string title = StringTable.GetString0();

    /// <summary>
    /// This is the cursor into questionList, and nothing here bounds it. CurrentQuestion throws
    /// ArgumentOutOfRangeException when the cursor is outside 0..Count-1, which includes any value
    /// on an empty set.
    /// </summary>
    private int currentQstn = 0;
    private List<Question> questionList = new List<Question>();

    public string Title {
        get { return title; }
        set { title = value; }
    }

    public List<Question> Questions {
        get { return questionList; }
        set { questionList = value; }
    }

    public int CurrentIndex {
        get { return currentQstn; }
        set { currentQstn = value; }
    }

    /**
     * Constructor, sets everything in default
     * */
    public QuestionSet() {
    }

    public QuestionSet(XElement node) {
    }

    public QuestionSet(Dictionary<string, object> json) {
        
    }

    /**
     * Returns the current question
     * */
    public Question CurrentQuestion() {
        return questionList[currentQstn];
    }

    /**
     * Add a question
     * */
    public void AddQuestion(Question question) {
        questionList.Add(question);
    }

    /**
     * Returns the number of questions
     * */
    public int QuestionCount() {
        return questionList.Count;
    }

    /**
     * Returns the sum of attempts on all questions
     * */
    public int TotalTime() {
        // The result is a count of attempts, not a duration.
        int total = 0;

        foreach (var question in questionList) {
            total += question.Attempts;
        }

        return total;
    }

    /**
     * Returns count on correct question
     * */
    public int CorrectCount() {
        int correct = 0;

        foreach (var cbt in questionList) {
            // Grading runs afresh on every call, so the result follows the questions' current
            // answers.
            correct += cbt.IsCorrect() ? 1 : 0;
        }

        return correct;
    }
}
}
