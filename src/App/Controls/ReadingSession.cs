/*
 * Runs a fixed series of practice readings on one ScaleBase. Each step picks a random target at a
 * difficulty equal to its group number. Renders show the scale at that target, and
 * IsWithinTolerance checks a typed answer by relative error against a tolerance that starts at the
 * scale's Resolution.
 */
using System;
using System.Drawing;

namespace App.Controls {
    class ReadingSession {
        public static int MaxDigits = 15;

        private ScaleBase scale;
        private int totalSteps;
        private int step;
        private float currentReading;
        private int groupCount = 3;
        private int stepsPerGroup = 5;
        private float tolerance = 0.02f;

        public int StepIndex {
            get { return step; }
        }

        public float CurrentReading {
            get { return currentReading; }
        }

        public float Tolerance {
            get { return tolerance; }
        }

        public void SetTolerance(float value) {
            tolerance = value;
        }

        public ReadingSession(ScaleBase scale, int groupCount = 3, int stepsPerGroup = 5) {
            this.scale = scale;
            this.groupCount = groupCount;
            this.stepsPerGroup = stepsPerGroup;
            // The defaults give 15 steps, indexed 0 to 14.
            totalSteps = stepsPerGroup * groupCount;
            SetTolerance(scale.Resolution);
            step = 0;
            PickReading();
        }

        public int GroupNumber() {
            // Integer division: steps 0 to 4 are group 1, 5 to 9 are group 2.
            return step / stepsPerGroup + 1;
        }

        public Image RenderImage(int width = 0, int height = 0) {
            float previous = scale.CurrentValue;
            // The target applies only to this render; the previous value is put back afterwards.
            scale.CurrentValue = currentReading;
            Bitmap image = scale.RenderImage(0, 0);
            scale.CurrentValue = previous;
            return image;
        }

        public Bitmap RenderBitmap(int x, int y, int width, int height, float scaleX, float scaleY, Color background, ContentAlignment alignment) {
            float previous = scale.CurrentValue;
            scale.CurrentValue = currentReading;
            Bitmap image = scale.RenderBitmap(x, y, width, height, scaleX, scaleY, background, alignment);
            scale.CurrentValue = previous;
            return image;
        }

        private void PickReading() {
            currentReading = scale.PickRandomReading(GroupNumber(), 3);
        }

        public void NextStep() {
            // At the last step nothing happens and the target stays.
            if (step == totalSteps - 1) {
                return;
            }
            step++;
            PickReading();
        }

        public bool IsWithinTolerance(string text) {
            float value;
            if (!float.TryParse(text, out value)) {
                return false;
            }
            // An exact match is tested first, so a target of zero accepts an answer of zero.
            if (value == currentReading) {
                return true;
            }
            float reference = Math.Abs(currentReading);
            if (reference == 0f) {
                reference = Math.Abs(value);
            }
            // Target 2.5 and answer 2.55 give 0.05 / 2.5 = 0.02, which is accepted at tolerance
            // 0.02; a zero target measures against the answer itself, giving an error of 1.
            return Math.Abs(currentReading - value) / reference <= Tolerance;
        }

        public bool IsLastStep() {
            return step == totalSteps - 1;
        }
    }
}
