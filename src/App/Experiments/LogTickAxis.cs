/*
 * Shows a whole-number reading by hiding the elements that make up its breakdown into 1, 2 and 5
 * times a power of ten. Refresh calls UpdateVisibleLabels, which re-shows the elements it hid last
 * time, kept in previousLabels. It then hides the new set that GetHiddenLabels builds from the
 * SplitIntoSteps breakdown.
 */
using System;
using System.Collections.Generic;
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Experiments
{
    partial class LogTickAxis : ScaleBase
    {
        /// <summary>
        /// maxSteps is set to 1000 and then to fp, so TickCount returns fp. Every descendant with
        /// the GetString208 tag gets its GetString172 attribute set to the theme font family.
        /// </summary>
        public LogTickAxis(SvgDocument vz, int fp = 1000)
        {
            maxSteps = 1000;
            Drawing = vz;
            maxSteps = fp;
            StepAngle = 1;
            StepSize = 1;
            foreach (SvgElement vl in vz.GetRootElement().FindDescendantsByTag(StringTable.GetString208()))
            {
                vl.SetAttribute(StringTable.GetString172(), Theme.FontFamilyName, false);
            }
            UnitLabel = StringTable.jvq();
        }

        void UpdateVisibleLabels()
        {
            // Restoring before hiding leaves only the current reading's elements hidden; on the
            // first call previousLabels is null and nothing is restored.
            if (previousLabels != null)
            {
                foreach (string vc in previousLabels)
                {
                    Drawing.GetElementById(vc).SetVisibility(true);
                }
            }
            List<string> bpx = GetHiddenLabels();
            foreach (string vc in bpx)
            {
                Drawing.GetElementById(vc).SetVisibility(false);
            }
            previousLabels = bpx;
        }

        List<string> GetHiddenLabels()
        {
            List<string> bpz = new List<string>();
            int qa = Convert.ToInt32(this.CurrentValue);
            List<int> bqb = SplitIntoSteps(qa, new List<int>());
            // Each value is taken from the front; if the same value is still in the remaining
            // list, its id gets the jvs suffix, so repeated steps map to different elements. 90
            // splits into 50, 20, 20, giving ids jvr+50, jvr+20+jvs and jvr+20.
            for (int qd = bqb.Count, qe = 0; qe < qd; qe++)
            {
                int qf = bqb[0];
                bqb.RemoveAt(0);
                if (bqb.Contains(qf))
                {
                    bpz.Add(StringTable.jvr() + qf + StringTable.jvs());
                }
                else
                {
                    bpz.Add(StringTable.jvr() + qf);
                }
            }
            return bpz;
        }

        /// <summary>
        /// Greedy recursion: qj is the highest power of ten in qh, and qk is its leading digit.
        /// Values of 1000 and up take 500 per step. Otherwise qk ≥ 5 takes 5·qj, but only if that
        /// value is not yet in the list; qk ≥ 2 takes 2·qj, and anything else takes qj. For
        /// example, 90 gives 50, then 40 gives 20, then 20 gives 20.
        /// </summary>
        List<int> SplitIntoSteps(int qh, List<int> qi)
        {
            if (qh == 0) return qi;
            int qj = Convert.ToInt32(Math.Pow(10, Math.Floor(Math.Log10(qh))));
            int qk = (int)((qh % (qj * 10) - (qh % qj)) / qj);

            #region 1000的特殊情况单独赋值
            if (qh >= 1000)
            {
                qi.Add(500);
                return SplitIntoSteps(qh - 500, qi);
            }
            #endregion

            #region 分割
            if (qk >= 5 && !qi.Contains(5 * qj))
            {
                qi.Add(5 * qj);
                return SplitIntoSteps(qh - 5 * qj, qi);
            }
            else if (qk >= 2)
            {
                qi.Add(2 * qj);
                return SplitIntoSteps(qh - 2 * qj, qi);
            }
            else
            {
                qi.Add(qj);
                return SplitIntoSteps(qh - qj, qi);
            }
            #endregion
        }

        public override int TickCount()
        {
            return maxSteps;
        }

        public override void Refresh(int fy, int fz)
        {
            UpdateVisibleLabels();
        }
    }
}
