/*
 * Models a three-beam balance. The constructor reads each beam's bounds from the drawing and adds
 * generated tick and label XML for it. Refresh splits the current step count across the beams and
 * moves each beam's rider to match. One step is 0.1, so the reading runs to 500 + 100 + 10 = 610
 * in 6100 steps.
 */
using System;
using System.Drawing;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments {
    class BeamBalanceModel : ScaleBase {
        private const string BeamKey = "beam_";
        private const string RiderKey = "rider_";
        private const string TicksKey = "beam_ticks";
        private const string GramUnit = "g";
        private float[] beamMaxima;
        private float[] notchValues;
        private RectangleF[] beams;

        public BeamBalanceModel(SvgDocument drawing) {
            Drawing = drawing;
            Precision = 0.01f;
            StepSize = 0.1f;
            StepAngle = 1f;
            // Beam b+1 reads up to beamMaxima[b] in notches of notchValues[b]; these arrays and
            // every loop here assume exactly three beams.
            beamMaxima = new float[] { 500f, 100f, 10f };
            notchValues = new float[] { 100f, 10f, 0.1f };
            beams = new RectangleF[3];
            SvgElement group = drawing.GetElementById(TicksKey);
            for (int b = 0; b < 3; b++) {
                beams[b] = drawing.GetElementById(BeamKey + (b + 1)).GetBounds2();
                group.AddChildFromXml(BuildBeam(beams[b], beamMaxima[b], notchValues[b]), -1);
            }
            UnitLabel = GramUnit;
        }

        private string BuildBeam(RectangleF beam, float maximum, float notch) {
            string ticks = StringTable.GetString0();
            string labels = StringTable.GetString0();
            int count = Convert.ToInt32(maximum / notch);
            // Counts come to 5, 10 and 100 ticks, so only the third beam gets a label every tenth
            // tick and a middle-length tick at every fifth.
            int labelEvery = count > 10 ? 10 : 1;
            for (int i = 0; i <= count; i++) {
                float x = beam.X + beam.Width * i / count;
                float length = i % labelEvery == 0 ? beam.Height / 2 : beam.Height / 4;
                if (labelEvery > 1 && i % (labelEvery / 2) == 0 && i % labelEvery != 0) {
                    length = beam.Height / 3;
                }
                ticks += string.Format(StringTable.GetString1446(), x, beam.Y, length);
                if (i % labelEvery == 0) {
                    // Labels show i * notch: 0 to 500 by 100, 0 to 100 by 10, and 0 to 10 by 1 on
                    // the third beam.
                    labels += string.Format(StringTable.GetString1409(), i * notch, DefaultUnit, x - Theme.FontSizeSmall / 2, beam.Y - 2, Theme.FontFamilyName, Theme.FontSizeSmall);
                }
            }
            return string.Format(StringTable.GetString1393(), ticks, DefaultUnit, DefaultScale, labels);
        }

        public override int TickCount() {
            return Convert.ToInt32((beamMaxima[0] + beamMaxima[1] + beamMaxima[2]) / StepSize);
        }

        public override void Refresh(int width, int height) {
            int rest = StepIndex;
            for (int b = 0; b < 3; b++) {
                int notchSteps = Convert.ToInt32(notchValues[b] / StepSize);
                // Each beam takes as many whole notches as the remaining steps allow, capped at
                // its maximum, and passes the rest on. For StepIndex 2345, beam 1 takes 2000 steps
                // (200) leaving 345, beam 2 takes 300 (30) leaving 45, and beam 3 takes 45 (4.5).
                int steps = Math.Min(rest / notchSteps * notchSteps, Convert.ToInt32(beamMaxima[b] / StepSize));
                rest -= steps;
                // The rider sits at steps × StepSize / maximum of the beam width, e.g. 200 / 500 =
                // 0.4 along beam 1.
                float x = beams[b].X + beams[b].Width * steps * StepSize / beamMaxima[b];
                SvgElement rider = Drawing.GetElementById(RiderKey + (b + 1));
                // Cleared first so each refresh aligns the rider from its untransformed position.
                rider.Attributes.Transform = null;
                rider.AlignTo(new PointF(x, beams[b].Y), ContentAlignment.BottomCenter, false);
            }
        }
    }
}
