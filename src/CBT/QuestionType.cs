namespace CBT
{
    /**
     * Kind of question: option number, number within a threshold, or text with alternatives
     * */
    public enum QuestionType {
        /// <summary>
        /// The members take the values 0, 1 and 2 in this order; reordering them renumbers them.
        /// </summary>
        Obj,
        SubObjNum,
        SubObjText
    }
}
