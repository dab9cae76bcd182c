using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Outlined input holding a DateTimePicker; by default it edits a time of day "HH:mm:ss" with up/down buttons
    /// </summary>
    internal class TimePicker : BaseInputControl
    {
        private const string ClockFormat = "HH:mm:ss";

        public TimePicker()
        {
            var picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = ClockFormat;
            picker.ShowUpDown = true;
            // Today has a zero time part, so the picker starts at 00:00:00.
            picker.Value = System.DateTime.Today;
            inputControl = picker;
            InitializeFrame();
        }

        public DateTimePicker GetPicker()
        {
            // The cast holds because the constructor stores a DateTimePicker. It throws if
            // inputControl is replaced with another control.
            return (DateTimePicker) inputControl;
        }
    }
}
