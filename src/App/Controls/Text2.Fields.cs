/*
 * Stores the string behind Text, which reads and writes myText with no checks.
 */
namespace App.Controls
{
    partial class Text2
    {
        private string myText;

        public string Text
        {
            get { return myText; }
            set { myText = value; }
        }
    }
}
