using System;
using System.Collections.Generic;
using App.Controls;
using App.Text;
using Controls;

namespace App.Experiments
{
    partial class LogLabelAxis : ScaleBase
    {
        public LogLabelAxis(SvgDocument vz, float fg = 10000)
        {
            primaryLabels = new Dictionary<int, string>();
            secondaryLabels = new Dictionary<int, string>();
            tertiaryLabels = new Dictionary<int, string>();

            range = 1000;
            majorStep = 200;
            precision = 3;
            Drawing = vz;
            StepSize = 0.1f;
            range = fg;
            StepAngle = 1;
            primaryLabels[0] = StringTable.ixz();
            primaryLabels[1] = StringTable.jvt();
            primaryLabels[2] = StringTable.jrq();
            primaryLabels[3] = StringTable.jvu();
            primaryLabels[4] = StringTable.jvv();
            primaryLabels[5] = StringTable.jrx();
            primaryLabels[6] = StringTable.jrw();
            primaryLabels[7] = StringTable.jvw();
            primaryLabels[8] = StringTable.jvx();
            primaryLabels[9] = StringTable.izq();

            secondaryLabels[-2] = StringTable.jvy();
            secondaryLabels[-1] = StringTable.jvz();
            secondaryLabels[0] = StringTable.ixz();
            secondaryLabels[1] = StringTable.jvt();
            secondaryLabels[2] = StringTable.jrq();
            secondaryLabels[3] = StringTable.jvu();
            secondaryLabels[4] = StringTable.jvv();
            secondaryLabels[5] = StringTable.jrx();
            secondaryLabels[6] = StringTable.jrw();
            secondaryLabels[7] = StringTable.jvw();

            tertiaryLabels[5] = StringTable.jvx();
            tertiaryLabels[10] = StringTable.jvw();
            tertiaryLabels[25] = StringTable.jrw();
            tertiaryLabels[50] = StringTable.jrx();
            tertiaryLabels[200] = StringTable.jrq();
            tertiaryLabels[500] = StringTable.jvz();
            tertiaryLabels[1000] = StringTable.jvy();
            UnitLabel = StringTable.jvq();
        }

        void UpdateLabels()
        {
            double qb = RoundSignificant(CurrentValue, precision);
            int qm = qb == 0 ? 0 : Convert.ToInt32(Math.Floor(Math.Log10(qb)));
            string qd = Convert.ToInt32(qb.ToString().Replace(StringTable.GetString51(), StringTable.GetString0())).ToString().PadLeft(precision, '0').Substring(0, precision);//先取整数，再左对齐的方法来进行裁剪操作
            int qe = Convert.ToInt32(qd);
            int qs = qe == 0 ? 0 : Convert.ToInt32(Math.Floor(Math.Log10(qe)));
            int qv = qm - qs;
            if (qv < -2)
            {
                qd = Convert.ToInt32(Math.Round(qe * Math.Pow(10, qv + 2))).ToString().PadLeft(precision, '0');
                qv = -2;
            }
            for (int qf = 0; qf < 3; qf++)
            {
                int qx = Convert.ToInt32(((char)qd[qf]).ToString());
                string qy = primaryLabels[qx];
                Drawing.GetElementById(StringTable.jwa() + (qf + 1)).SetAttribute(StringTable.GetString117(), qy, true);
            }

            string br = secondaryLabels[qv];
            Drawing.GetElementById(StringTable.jwb()).SetAttribute(StringTable.GetString117(), br, true);
            string bs = tertiaryLabels[majorStep];
            Drawing.GetElementById(StringTable.jwc()).SetAttribute(StringTable.GetString117(), bs, true);
        }

        static double RoundSignificant(double df, int fa)
        {
            if (df == 0)
            {
                return 0;
            }
            double dx = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(df))) + 1);//保留几位有效数字
            return dx * Math.Round(df / dx, fa);
        }

        public override int TickCount()
        {
            return Convert.ToInt32(range / StepSize);
        }

        public override void Refresh(int fy, int fz)
        {
            UpdateLabels();
        }

        public override float PickRandomReading(int fq = 1, int dg = 3)
        {
            int ce = ScaleBase.random.Next(0, TickCount());
            float cu = StepSize * TickCount() + StartValue;
            float ci = StepSize * ce + StartValue;
            if (fq == 1)
            {
                ci = ScaleBase.random.Next(0, 1000);
            }
            else if (fq == 2)
            {
                ci = ScaleBase.random.Next(1, 1000) * 0.001f;
            }
            else if (fq == 3)
            {
                ci = ScaleBase.random.Next(1, 1000) * 1000;
            }

            ci = Math.Min(ci, cu);
            return ci;
        }
    }
}
