/*
 * Holds a chart made of fitted lines, an X and a Y axis scale and a title, and derives figures
 * from those lines against a SweepTable of measurements. Each aggregate method walks the line list
 * in order, asks every LineFit for an error value or an extreme point, and combines the results by
 * averaging them or by taking per-coordinate minima and maxima. BuildXAxis and BuildYAxis turn the
 * data extremes into fresh scales, which ComputeAxisMismatch scores against the stored axes.
 * ToJson and LoadFromJson round-trip the axes, title and lines, with each axis and line written by
 * its own ToJson and restored through its FromJson.
 */
using App.Text;
using Experiment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Acoustics.Charting
{

    /// <summary>
    /// 图表数据结构类
    /// </summary>
    internal class Chart2
    {
        #region 序列化键名
        /// <summary>
        /// 横坐标轴键名
        /// </summary>
        private const string XAXIS_KEY = "xaxis";

        /// <summary>
        /// 纵坐标轴键名
        /// </summary>
        private const string YAXIS_KEY = "yaxis";

        /// <summary>
        /// 标题键名
        /// </summary>
        private const string TITLE_KEY = "title";

        /// <summary>
        /// 拟合线条集合键名
        /// </summary>
        private const string ITEMS_KEY = "items";
        #endregion

        #region 横坐标轴
        /// <summary>
        /// 横坐标轴
        /// </summary>
        private AxisScale x_axis;
        #endregion

        #region 纵坐标轴
        /// <summary>
        /// 纵坐标轴
        /// </summary>
        private AxisScale y_axis;
        #endregion

        #region 图表标题
        /// <summary>
        /// 图表标题
        /// </summary>
        private string title = StringTable.GetString0();
        #endregion

        #region 拟合线条集合
        /// <summary>
        /// 拟合线条集合
        /// </summary>
        private List<LineFit> items = new List<LineFit>();
        #endregion

        #region 横坐标轴读写属性
        /// <summary>
        /// 横坐标轴读写属性
        /// </summary>
        public AxisScale XAxis
        {
            get
            {
                return this.x_axis;
            }
            set
            {
                this.x_axis = value;
            }
        }
        #endregion

        #region 纵坐标轴读写属性
        /// <summary>
        /// 纵坐标轴读写属性
        /// </summary>
        public AxisScale YAxis
        {
            get
            {
                return this.y_axis;
            }
            set
            {
                this.y_axis = value;
            }
        }
        #endregion

        #region 图表标题读写属性
        /// <summary>
        /// 图表标题读写属性
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
        #endregion

        #region 拟合线条集合读写属性
        /// <summary>
        /// 拟合线条集合读写属性
        /// </summary>
        public List<LineFit> Items
        {
            get
            {
                // Returns the live list rather than a copy, so adding or removing lines through it
                // changes this chart directly.
                return this.items;
            }
            set
            {
                // The chart keeps the given list itself, so the caller and the chart see each
                // other's later changes.
                this.items = value;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造空图表
        /// </summary>
        public Chart2()
        {
            // Both constructors start from an empty line list and identical default axes running
            // from -2 to 8 in steps of 1.
            this.items = new List<LineFit>();
            this.x_axis = new AxisScale(StringTable.GetString0(), -2f, 8f, 1f);
            this.y_axis = new AxisScale(StringTable.GetString0(), -2f, 8f, 1f);
        }

        /// <summary>
        /// 按变量对和线条样式构造图表
        /// </summary>
        /// <param name="variables">横纵坐标变量名对集合</param>
        /// <param name="shapes">线条样式集合</param>
        public Chart2(List<KeyValuePair<string, string>> variables, List<LineShape> shapes)
        {
            this.items = new List<LineFit>();
            // The i-th variable pair is joined with the i-th shape, so shapes needs at least
            // variables.Count entries or its indexer throws ArgumentOutOfRangeException; extra
            // shapes are ignored, so two pairs and three shapes give two lines.
            for (int count = variables.Count, i = 0; i < count; i++)
            {
                KeyValuePair<string, string> pair = variables[i];
                // The pair's Key and Value go to the LineFit constructor in that order, together
                // with the matching shape.
                LineFit item = new LineFit(pair.Key, pair.Value, shapes[i]);
                this.items.Add(item);
            }
            this.x_axis = new AxisScale(StringTable.GetString0(), -2f, 8f, 1f);
            this.y_axis = new AxisScale(StringTable.GetString0(), -2f, 8f, 1f);
        }
        #endregion

        #region 添加拟合线条
        /// <summary>
        /// 添加拟合线条
        /// </summary>
        /// <param name="item">拟合线条</param>
        public void AddItem(LineFit item)
        {
            this.items.Add(item);
        }
        #endregion

        #region 拟合线条数量
        /// <summary>
        /// 拟合线条数量
        /// </summary>
        /// <returns>数量</returns>
        public int ItemCount()
        {
            // Equals Items.Count, and is zero for a chart with no lines.
            return this.items.Count();
        }
        #endregion

        #region 线条标记判断
        /// <summary>
        /// 是否有线条显示斜率或截距
        /// </summary>
        public bool HasCustomMarkers()
        {
            // Returns at the first line that has a slope or an intercept; an empty chart gives
            // false.
            foreach (LineFit item in this.items)
            {
                if (item.HasSlope || item.HasIntercept)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否有需要绘制的直线
        /// </summary>
        public bool HasLinearItemFlag()
        {
            foreach (LineFit item in this.items)
            {
                // A linear line counts only when its DrawLine flag is also set.
                if (item.Shape == LineShape.LINEAR && item.DrawLine)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否有需要显示截距的二次曲线
        /// </summary>
        public bool HasQuadraticItemFlag()
        {
            foreach (LineFit item in this.items)
            {
                // A quadratic line counts only when it also shows intercepts.
                if (item.Shape == LineShape.QUADRATIC && item.ShowIntercepts)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 复制当前图表
        /// <summary>
        /// 复制当前图表
        /// </summary>
        /// <returns>复制后的图表</returns>
        public Chart2 Clone()
        {
            // Starts from the default constructor, then overwrites its axes, title and line list,
            // so none of the defaults survive.
            Chart2 chart = new Chart2();
            // The copy holds the objects returned by each axis's and line's Clone rather than this
            // chart's own instances; the title string is immutable and shared as is.
            chart.XAxis = this.x_axis.Clone();
            chart.YAxis = this.y_axis.Clone();
            chart.Title = this.title;
            List<LineFit> list = new List<LineFit>();
            foreach (LineFit item in this.items)
            {
                list.Add(item.Clone());
            }
            chart.Items = list;
            return chart;
        }
        #endregion

        #region 误差平均值
        /// <summary>
        /// 各线条平均残差的平均值
        /// </summary>
        public float AverageLowerBound(SweepTable table)
        {
            // Sums one value per line and divides by the line count, so each line weighs the same:
            // lines scoring 0.2 and 0.4 give 0.3. With no lines the division is 0/0 and yields
            // NaN.
            float sum = 0f;
            foreach (LineFit item in this.items)
            {
                sum += item.ComputeMeanResidual(table);
            }
            return sum / this.items.Count;
        }

        /// <summary>
        /// 各线条残差误差的平均值
        /// </summary>
        public float AverageUpperBound(SweepTable table)
        {
            float sum = 0f;
            foreach (LineFit item in this.items)
            {
                // Same equal-weight averaging as AverageLowerBound, here over each line's residual
                // error.
                sum += item.ComputeResidualError(table);
            }
            return sum / this.items.Count;
        }

        /// <summary>
        /// 各线条综合误差的平均值
        /// </summary>
        public float AverageMidpoint(SweepTable table)
        {
            float sum = 0f;
            foreach (LineFit item in this.items)
            {
                // Same equal-weight averaging, over each line's combined error.
                sum += item.ComputeCombinedError(table);
            }
            return sum / this.items.Count;
        }

        /// <summary>
        /// 各线条斜率误差的平均值
        /// </summary>
        public float AverageSpread(SweepTable table)
        {
            float sum = 0f;
            foreach (LineFit item in this.items)
            {
                // Same equal-weight averaging, over each line's slope error.
                sum += item.ComputeSlopeError(table);
            }
            return sum / this.items.Count;
        }

        /// <summary>
        /// 各线条截距误差的平均值
        /// </summary>
        public float AverageWeight(SweepTable table)
        {
            float sum = 0f;
            foreach (LineFit item in this.items)
            {
                // Same equal-weight averaging, over each line's intercept error.
                sum += item.ComputeInterceptError(table);
            }
            return sum / this.items.Count;
        }
        #endregion

        #region 坐标轴偏差评分
        /// <summary>
        /// 计算当前坐标轴与数据坐标轴的接近程度
        /// </summary>
        public float ComputeAxisMismatch(SweepTable table)
        {
            // The reference scales come from the data through BuildXAxis and BuildYAxis, which
            // throw when the chart has no lines.
            AxisScale x_scale = BuildXAxis(table);
            AxisScale y_scale = BuildYAxis(table);
            double tolerance = 0.2;
            // Each data-derived minimum, maximum and step is scored against the stored axis value
            // with the same tolerance of 0.2.
            float x_min = AcousticMath.ApproximationScore((double)x_scale.Min, (double)this.x_axis.Min, tolerance);
            float x_max = AcousticMath.ApproximationScore((double)x_scale.Max, (double)this.x_axis.Max, tolerance);
            float x_step = AcousticMath.ApproximationScore((double)x_scale.Step, (double)this.x_axis.Step, tolerance);
            float y_min = AcousticMath.ApproximationScore((double)y_scale.Min, (double)this.y_axis.Min, tolerance);
            float y_max = AcousticMath.ApproximationScore((double)y_scale.Max, (double)this.y_axis.Max, tolerance);
            float y_step = AcousticMath.ApproximationScore((double)y_scale.Step, (double)this.y_axis.Step, tolerance);
            // A plain mean of the six scores, so each bound and step on either axis carries one
            // sixth of the result.
            return (x_min + x_max + x_step + y_min + y_max + y_step) / 6f;
        }
        #endregion

        #region 极值点
        /// <summary>
        /// 所有线条的最小点
        /// </summary>
        public PointF MinimumLowerPoint(SweepTable table, bool flag = true)
        {
            // Starting at float.MaxValue lets any finite value from the first line replace it;
            // with no lines the result stays (MaxValue, MaxValue).
            float x = float.MaxValue;
            float y = float.MaxValue;
            foreach (LineFit item in this.items)
            {
                PointF point = item.GetMinimumPoint(table, flag);
                // X and Y are minimized separately, so the result need not lie on any one line:
                // minimum points (1, 5) and (3, 2) give (1, 2).
                x = Math.Min(point.X, x);
                y = Math.Min(point.Y, y);
            }
            return new PointF(x, y);
        }

        /// <summary>
        /// 所有线条的最大点
        /// </summary>
        public PointF MaximumUpperPoint(SweepTable table, bool flag = true)
        {
            // Mirrors MinimumLowerPoint with float.MinValue as the start; an empty chart returns
            // (MinValue, MinValue).
            float x = float.MinValue;
            float y = float.MinValue;
            foreach (LineFit item in this.items)
            {
                PointF point = item.GetMaximumPoint(table, flag);
                // Taken separately as well: maximum points (1, 5) and (3, 2) give (3, 5).
                x = Math.Max(point.X, x);
                y = Math.Max(point.Y, y);
            }
            return new PointF(x, y);
        }
        #endregion

        #region 构造坐标轴
        /// <summary>
        /// 按数据构造横坐标轴
        /// </summary>
        public AxisScale BuildXAxis(SweepTable table)
        {
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (LineFit item in this.items)
            {
                // Extremes are requested with the flag set to true whatever a caller of
                // MinimumLowerPoint would pass.
                PointF lower = item.GetMinimumPoint(table, true);
                PointF upper = item.GetMaximumPoint(table, true);
                // Only X coordinates count here: the smallest X among all minimum points and the
                // largest X among all maximum points bound the axis.
                min = Math.Min(min, lower.X);
                max = Math.Max(max, upper.X);
            }
            AxisScale scale = AxisScale.CreateScale(min, max, 10, true);
            // The label comes from the first line's X variable alone, so other lines' variables
            // never affect it; with no lines items[0] throws ArgumentOutOfRangeException.
            scale.Label = table.FindVariable(this.items[0].XVariable).FormatKey(StringTable.GetString0());
            return scale;
        }

        /// <summary>
        /// 按数据构造纵坐标轴
        /// </summary>
        public AxisScale BuildYAxis(SweepTable table)
        {
            float min = float.MaxValue;
            float max = float.MinValue;
            foreach (LineFit item in this.items)
            {
                PointF lower = item.GetMinimumPoint(table, true);
                PointF upper = item.GetMaximumPoint(table, true);
                // Same scheme as BuildXAxis, but over the Y coordinates of each line's extreme
                // points.
                min = Math.Min(min, lower.Y);
                max = Math.Max(max, upper.Y);
            }
            AxisScale scale = AxisScale.CreateScale(min, max, 10, true);
            // Labelled from the first line's Y variable only, and likewise throws when there are
            // no lines.
            scale.Label = table.FindVariable(this.items[0].YVariable).FormatKey(StringTable.GetString0());
            return scale;
        }
        #endregion

        #region 坐标变量说明文字
        /// <summary>
        /// 生成坐标变量说明文字
        /// </summary>
        public string FormatRangeLabel(SweepTable table)
        {
            // Both variable names are looked up from the first line only.
            ReadingItem x_item = table.FindVariable(this.items[0].XVariable);
            ReadingItem y_item = table.FindVariable(this.items[0].YVariable);
            // The Y variable's name is passed as the first format argument and the X variable's as
            // the second.
            return string.Format(StringTable.iwl(), y_item.Name, x_item.Name);
        }
        #endregion

        #region JSON序列化
        /// <summary>
        /// 转换为JSON文本
        /// </summary>
        public string ToJson()
        {
            // Each axis and line is written by its own ToJson and stored as a dictionary value;
            // the lines become an array in list order.
            return JsonConvert.SerializeObject(new Dictionary<string, object>()
            {
                [StringTable.iwm()] = this.x_axis.ToJson(),
                [StringTable.iwn()] = this.y_axis.ToJson(),
                [StringTable.GetString22()] = this.title,
                [StringTable.iwo()] = this.items.Select(item => item.ToJson()).ToArray()
            });
        }

        /// <summary>
        /// 从JSON文本加载
        /// </summary>
        public void LoadFromJson(string json)
        {
            // Every key is read with the indexer, so a missing one throws KeyNotFoundException,
            // and because fields are assigned one after another, a failure partway leaves the
            // earlier fields already replaced.
            Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            // A fresh default axis receives the stored values through FromJson, so the previous
            // axis object is left untouched.
            this.x_axis = new AxisScale(StringTable.GetString0(), -2f, 8f, 1f);
            this.x_axis.FromJson(values[StringTable.iwm()].ToString());
            this.y_axis = new AxisScale(StringTable.GetString0(), -2f, 8f, 1f);
            this.y_axis.FromJson(values[StringTable.iwn()].ToString());
            this.title = values[StringTable.GetString22()].ToString();
            this.items = new List<LineFit>();
            // The lines entry is cast to a JArray and its elements are converted to strings, each
            // restored into a new LineFit in the stored order.
            foreach (string text in ((JArray)values[StringTable.iwo()]).ToObject<List<string>>())
            {
                LineFit item = new LineFit();
                item.FromJson(text);
                this.items.Add(item);
            }
        }
        #endregion
    }
}
