/*
 * Wraps a drop-down-list ComboBox, which accepts only listed items, in the shared framed input
 * layout, and InnerComboBox casts the stored inner control back to ComboBox.
 */
using System.Windows.Forms;
using Controls;

namespace App.Controls{
    internal class ComboBoxField : BaseInputControl{
        public ComboBoxField()
        {
            var comboBox1 = new ComboBox();
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            inputControl = comboBox1;
            InitializeFrame();
        }

       public ComboBox InnerComboBox()
       {
           return (ComboBox) inputControl;
       }
    }
}
