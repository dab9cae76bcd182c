/*
 * Wraps a borderless, centered TextBox in the shared framed layout by adding it through
 * InitializeFrame, and InnerTextBox hands back that same box cast to its concrete type.
 */
using System.Windows.Forms;
using Controls;

namespace App.Controls
{
    internal class TextField : BaseInputControl
    {
        public TextField()
        {
            var textBox = new TextBox();
            textBox.BorderStyle = BorderStyle.None;
            textBox.TextAlign = HorizontalAlignment.Center;
            inputControl = textBox;
            InitializeFrame();
        }

        public TextBox InnerTextBox()
        {
            return (TextBox) inputControl;
        }
    }
}
