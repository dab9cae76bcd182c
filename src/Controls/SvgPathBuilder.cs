/*
 * Assembles an SVG path data string. It starts from a segment formatted from the start point, and
 * each call appends one more formatted segment. All format patterns and command strings come from
 * StringTable. SpacePairParser splits a space-separated value into a first token and an optional
 * second one.
 */
using System;
using System.Drawing;
using App.Text;

namespace Controls
{
    /// <summary>
    /// SVG 路径字符串构建
    /// </summary>
    class SvgPathBuilder
    {
        private String svgHtml = StringTable.GetString0();
        public SvgPathBuilder(PointF start)
        {
            svgHtml = String.Format(StringTable.GetString119(), start.X, start.Y);
        }

        public void ClosePath()
        {
            svgHtml += StringTable.GetString120();
        }

        public void LineTo(PointF point, bool @default = true)
        {
            // The flag picks one of two command strings for the same segment format; HorizontalTo,
            // VerticalTo and CurveTo do the same with their own pairs.
            string lineAction = @default ? StringTable.GetString54() : StringTable.GetString53();
            svgHtml += String.Format(StringTable.GetString121(), lineAction, point.X, point.Y);
        }

        public void HorizontalTo(float v, bool v1 = true)
        {
            string _lineWidth = v1 ? StringTable.GetString123() : StringTable.GetString122();
            // HorizontalTo and VerticalTo share one single-value format and differ only in the
            // command string they insert.
            svgHtml += String.Format(StringTable.GetString124(), _lineWidth, v);
        }
        public void VerticalTo(float v, bool v1 = true)
        {
            string _lineColor = v1 ? StringTable.GetString126() : StringTable.GetString125();
            svgHtml += String.Format(StringTable.GetString124(), _lineColor, v);
        }
        public void CurveTo(PointF point, bool @default = true)
        {
            string _from = @default ? StringTable.GetString127() : StringTable.GetString52();
            svgHtml += String.Format(StringTable.GetString121(), _from, point.X, point.Y);
        }

        public override string ToString()
        {
            // This returns the accumulated string; further calls keep appending to it.
            return svgHtml;
        }
    }


    /// <summary>
    /// 按空格拆分的两段值
    /// </summary>
    class SpacePairParser
    {
        private string fillStyle;
        private string fillOpacity;
        public SpacePairParser(string v)
        {
            // Null, empty, or a value whose lowercase form equals a StringTable entry leaves both
            // fields null.
            if (string.IsNullOrEmpty(v) || v.ToLower().Equals(StringTable.GetString128()))
                return;
            // Empty entries are dropped, so "a  b" still yields "a" and "b"; any tokens after the
            // second are ignored.
            string[] strArr = v.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            fillStyle = strArr[0];
            if (strArr.Length > 1)
            {
                fillOpacity = strArr[1];
            }
        }
    }
}
