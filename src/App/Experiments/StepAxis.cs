using System;
using System.Drawing;
using App.Controls;
using Acoustics.Charting;
using App.Text;
using Controls;

namespace App.Experiments
{
    partial class StepAxis : ScaleBase
    {
        public StepAxis(SvgDocument vz)
        {
            divisions = 12;
            maxHeight = 600;
            labelStep = 50;
            Precision = 0.01f;
            Drawing = vz;
            SvgElement by = vz.registry.GetElement(StringTable.jwk());
            SvgElement ofk = vz.registry.GetElement(StringTable.jwl());
            by.SetVisibility(false);
            ofk.SetVisibility(false);
            labelWidths = new float[2] {
                by.GetBounds2().Width,
                ofk.GetBounds2().Width
            };
            labelOrigin = vz.registry.GetElement(StringTable.jwm()).GetBounds2();
            RectangleF clc = vz.registry.transformTarget.GetBounds2();
            plotArea = clc;
            StepSize = 1;
            int ro = Convert.ToInt32(divisions) + 1;
            StepAngle = plotArea.Height / maxHeight;
            vz.registry.transformTarget.AddChildFromXml(BuildFrame(clc.X, clc.Y, clc.Width, clc.Height), -1);
            vz.registry.transformTarget.AddChildFromXml(BuildTicks(ro, labelStep), -1);
            UnitLabel = StringTable.jwn();
        }

        string BuildFrame(float ip, float iq, float ir, float iu)
        {
            return
                string.Format(StringTable.jwo(),
                ip, iq, ir, iu);
        }

        string BuildTicks(int iw, int ol)
        {
            float ix = labelOrigin.X;
            float iy = 0;
            float bqv = plotArea.Height / (iw - 1);
            string bqw = StringTable.GetString0();
            string bqx = StringTable.GetString0();
            Font bqy = new Font(Theme.FontFamilyName, Theme.FontSizeBody, FontStyle.Regular);
            Bitmap vk = new Bitmap(2, 2);
            Graphics qn = Graphics.FromImage(vk);
            for (int i = 2, j = iw - 2; i < j; i++)
            {
                float k = (iw - i - 1) * ol;
                float bqz = i * bqv + iy;
                float rp = labelWidths[0];
                if (i % 2 == 0)
                {
                    rp = labelWidths[1];
                    float rr = ix + rp;
                    string ru = i == 0 ? StringTable.jwp() : StringTable.GetString0();
                    PointF rv = ScaleBase.GetMiddleLeftAnchor(k.ToString() ?? StringTable.GetString0(), rr, bqz, bqy, qn);

                    bqx += string.Format(StringTable.jwq(), k.ToString() + ru, ScaleBase.DefaultUnit, rv.X, rv.Y, Theme.FontFamilyName, Theme.FontSizeBody);
                }
                else
                {
                    rp = labelWidths[0];
                }

                bqw += string.Format(StringTable.jwr(), ix, bqz, rp);
            }

            qn.Dispose();
            vk.Dispose();

            string roRotateTranslate = string.Format(StringTable.jws(), labelOrigin.X, bqv * 2, labelOrigin.X, plotArea.Height - bqv * 2);

            return string.Format(StringTable.jwt(), bqw, ScaleBase.DefaultUnit, ScaleBase.DefaultScale, bqx, roRotateTranslate);
        }

        public override int TickCount()
        {
            return Convert.ToInt32(maxHeight);
        }
        public override void Refresh(int fy, int fz)
        {
            float zc = plotArea.Height - StepIndex * StepAngle;
            float zd = plotArea.Height - zc + 1;
            Drawing.registry.GetElement(StringTable.juz()).Attributes.SetProperty(StringTable.GetString162(), StringTable.jwu(), true);
            SvgElement bl = Drawing.registry.GetElement(StringTable.GetString303());
            bl.Attributes.SetProperty(StringTable.GetString150(), zd.ToString() ?? StringTable.GetString0(), true);
            bl.Attributes.SetProperty(StringTable.GetString304(), zc.ToString() ?? StringTable.GetString0(), true);
        }


        public void SetTitle(string t)
        {
            Drawing.registry.GetElement(StringTable.juz()).SetAttribute(StringTable.GetString117(), t, false);
        }


        public void SetValue(float ia)
        {
            Drawing.registry.GetElement(StringTable.juz()).SetAttribute(StringTable.GetString146(), ia, false);
        }


        public RectangleF GetLabelBounds()
        {
            float zc = plotArea.Height - StepIndex * StepAngle;
            float zd = plotArea.Height - zc + 1;
            RectangleF ado = Drawing.registry.GetElement(StringTable.juz()).GetTransformedPath().GetBounds();

            return new RectangleF(ado.X, zc, ado.Width, zd);
        }

        public override float PickRandomReading(int fq = 1, int dg = 3)
        {
            int ce = ScaleBase.random.Next(0, TickCount());
            float cu = StepSize * TickCount() + StartValue;
            float ci = StepSize * ce + StartValue;
            if (fq == 1)
            {
                ci = (int)Math.Floor(ci / 50) * 50;
            }
            else if (fq == 2)
            {
                ci = (int)Math.Floor(ci / 10) * 10;
                if (ci % 50 == 0)
                {
                    ci += 10;
                }
            }
            else if (fq == 3)
            {
                ci = (int)Math.Floor(ci / 5) * 5;
                if (ci % 10 == 0)
                {
                    ci += 5;
                }
            }
            ci = Math.Min(ci, cu);
            return ci;
        }
    }
}
