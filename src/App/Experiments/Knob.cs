/*
 * A two-state ScaleBase with a single tick. The element found by GetString300 is visible only when
 * CurrentValue equals 1, DisplayText chooses between two strings by whether the value is nonzero,
 * and Refresh re-applies the visibility.
 */
using System.Windows.Forms;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments {
    class Knob : ScaleBase {
        private const string KNOB = "knob";

        public Knob(SvgDocument drawing) {
            this.Drawing = drawing;
            StepAngle = 1f;
            StepSize = 1f;
            InitStatus();
        }

        private void InitStatus() {
            Drawing.GetElementById(StringTable.GetString300()).SetVisibility(CurrentValue == 1f);
        }

        public override string DisplayText() {
                if (CurrentValue != 0f) {
                    return StringTable.GetString307();
                } else {
                    return StringTable.GetString308();
                }
        }

        public override int TickCount() {
                return 1;
        }

        public override void Refresh(int width, int height) {
            InitStatus();
        }
    }
}
