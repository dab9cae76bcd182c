/*
 * Holds a question set and edits its text: ApplyReplacements replaces each key of the map in every
 * question's options and explanation, and CreateReporter builds a response log over that same
 * model.
 */
using System.Collections.Generic;

namespace Acoustics.Charting
{
    // 实验题目管理类，提供题目文本替换功能
    class TextTemplate
    {

        private QuestionSet model;

        public QuestionSet GetModel()
        {
            return this.model;
        }

        public void SetModel(QuestionSet model)
        {
            this.model = model;
        }

        public TextTemplate()
        {
            this.model = new QuestionSet();
        }

        public void ApplyReplacements(Dictionary<string, string> replacements)
        {
            foreach (Question question in model.Questions)
            {
                foreach (string key in replacements.Keys)
                {
                    string value = replacements[key];
                    // Keys are applied one after another, so if a value contains a later key, that
                    // later key is replaced too.
                    question.Options = question.Options.Replace(key, value);
                    question.Explanation = question.Explanation.Replace(key, value);
                }
            }
        }

        public ResponseLog CreateReporter()
        {
            return new ResponseLog(model);
        }
    }
}
