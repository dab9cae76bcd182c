/*
 * Runs one experiment: the constructor stores a file path and calls three abstract factories for
 * the session, sweep table and chart. LoadFile parses that file into an SVG document, clears the
 * annotations, lets the subclass draw its static layout and then resets the experiment state. Each
 * bitmap method refreshes the view before rendering the document together with the annotation
 * list. Static helpers build SVG children from format strings, do line geometry and colour
 * mapping, and drive one sound player that every experiment shares. BuildVariableMap turns session
 * variables and fitted line parameters into a placeholder map, the same dictionary shape that
 * TextTemplate.ApplyReplacements takes.
 */
using System;
using System.Collections.Generic;
using App.Controls;
using System.IO;
using App.Text;
using System.Drawing;
using Controls;
using System.Media;
using System.Resources;

namespace Acoustics.Charting
{
    // 实验逻辑类，保存每个实验的逻辑，并与界面交互
    abstract class ExperimentBase
    {

        /// <summary>
        /// PlaySound and PreloadSound fetch audio streams by name from this resource manager.
        /// </summary>
        protected static ResourceManager Resources = ScienceVirtualLab.Properties.Resources.ResourceManager;
        /// <summary>
        /// One player is shared by every experiment. PlaySound or PreloadSound creates it on first
        /// use, so it stays null until a sound is requested.
        /// </summary>
        protected static SoundPlayer Player = null;

        protected const string GreyColor = "grey"; // 背景灰色
        protected const string AmberColor = "#FFC107";
        protected const string BlueColor = "blue"; // 加粗蓝色
        protected const string GreenColor = "green"; // 加粗绿色
        protected const string PurpleColor = "purple"; // 加粗紫色
        protected const string ClearBlueColor = "blue"; // 蓝色
        protected const string RedColor = "red"; // 红色
        protected const string TealColor = "#1377A8"; // 蓝底白字
        protected const string YellowColor = "#F3F743"; // 黄底白字
        protected const string PeachColor = "#ffe8d0"; // 浅棕色
        protected const string LightGreyColor = "#EFF3F4";


        protected const int DefaultPadding = 6; // 世界坐标系默认单个点大小
        protected const int DefaultWidth = 60; // 界面层颜色渐变次数

        // 伪随机数生成器
        protected static Random Generator = new Random();

        /// <summary>
        /// Graph, Table and Series are filled once by the abstract factories in the constructor and
        /// are never reassigned in this class.
        /// </summary>
        protected ExperimentSession Graph;
        protected SweepTable Table;
        protected Chart2 Series;

        protected String FilePath;

        /// <summary>
        /// Stays null until LoadFile runs, and the three bitmap methods dereference it, so LoadFile
        /// must be called before any rendering.
        /// </summary>
        protected SvgDocument Document;

        protected int Scale = 100;

        protected bool IsReady;
        protected bool IsBusy;

        protected int Count;
        protected bool IsHighlighted;

        protected bool IsChanged = false;
        protected bool IsHidden = false;

        protected bool IsLocked = false;


        /// <summary>
        /// These extra SVG elements are passed to every bitmap render alongside the document.
        /// LoadFile empties the list so that a reload starts without old annotations.
        /// </summary>
        protected List<SvgElement> Annotations = new List<SvgElement>();

        /// <summary>
        /// The base constructor calls these factories once each, in the order session, table,
        /// chart.
        /// </summary>
        abstract protected ExperimentSession CreateGraph();

        abstract protected SweepTable CreateTable();

        abstract protected Chart2 CreateSeries();

        /// <summary>
        /// LoadFile calls this after parsing the document, to draw the static layer.
        /// </summary>
        abstract public void BuildLayout();

        /// <summary>
        /// ResetState calls this at its end, and every bitmap method calls it before rendering, so
        /// it runs many times and must tolerate repeated calls.
        /// </summary>
        abstract public void UpdateView();

        public ExperimentSession GetGraph()
        {
            return this.Graph;
        }

        public SweepTable GetTable()
        {
            return this.Table;
        }

        public Chart2 GetSeries()
        {
            return this.Series;
        }

        public bool GetIsReady()
        {
            return this.IsReady;
        }

        public bool GetIsBusy()
        {
            return this.IsBusy;
        }

        public int GetScale()
        {
            return this.Scale;
        }

        public void SetScale(int scale)
        {
            this.Scale = scale;
        }

        public int GetCount()
        {
            return this.Count;
        }

        public bool GetIsHighlighted()
        {
            return this.IsHighlighted;
        }

        public bool GetIsChanged()
        {
            return this.IsChanged;
        }

        /// <summary>
        /// Setting the flag always fires OnChangedFlagSet, even when the value does not change.
        /// ResetState writes the field directly and so does not fire this hook.
        /// </summary>
        public void SetIsChanged(bool changed)
        {
            this.IsChanged = changed;
            this.OnChangedFlagSet();
        }

        public bool GetIsHidden()
        {
            return this.IsHidden;
        }

        public bool GetIsLocked()
        {
            return this.IsLocked;
        }

        /// <summary>
        /// Always fires OnLockedFlagSet. ResetState clears the field without going through this
        /// setter.
        /// </summary>
        public void SetIsLocked(bool locked)
        {
            this.IsLocked = locked;
            this.OnLockedFlagSet();
        }

        /// <summary>
        /// The virtual factories run here, before the body of any subclass constructor. Overrides
        /// can therefore rely only on subclass field initialisers, not on values assigned in the
        /// subclass constructor.
        /// </summary>
        public ExperimentBase(String filePath)
        {
            this.FilePath = filePath;
            this.Graph = this.CreateGraph();
            this.Table = this.CreateTable();
            this.Series = this.CreateSeries();
        }

        public void LoadFile()
        {
            // Exceptions from File.ReadAllText, such as a missing file, reach the caller before
            // any state has changed.
            String text = File.ReadAllText(FilePath);
            this.Document = new SvgDocument(text);
            this.Annotations.Clear();
            // 绘制界面层静态图形
            this.BuildLayout();
            // 初始化实验
            this.ResetState();
        }

        /// <summary>
        /// Clears both flags without firing their hooks, then calls OnResetting while the old
        /// session and table data are still in place. InitializeResults then refills the input
        /// column and empties every other column before the view is refreshed.
        /// </summary>
        public virtual void ResetState()
        {
            this.IsChanged = false;
            this.IsLocked = false;
            this.OnResetting();
            this.Graph.Reset();
            this.Table.InitializeResults();
            this.UpdateView();
        }

        /// <summary>
        /// No method in this class calls OnBeforeRender or OnAfterRender; they are empty hooks for
        /// subclasses.
        /// </summary>
        public virtual void OnBeforeRender()
        { }

        public virtual void OnAfterRender()
        { }

        public virtual void OnResetting()
        { }

        /// <summary>
        /// Always aligns top-left and renders through the document's aligned-bitmap method.
        /// </summary>
        public Bitmap CreateBitmap(int width, int height)
        {
            // 刷新世界层
            this.UpdateView();
            // 返回图像
            return this.Document.CreateAlignedBitmap(width, height, ContentAlignment.TopLeft, Annotations, false);
        }

        /// <summary>
        /// Lets the caller choose the alignment and renders through the document's sized-bitmap
        /// method.
        /// </summary>
        public Bitmap CreateAlignedBitmap(int width, int height, ContentAlignment alignment)
        {
            // 刷新世界层
            this.UpdateView();
            // 返回图像
            return this.Document.CreateSizedBitmap(width, height, alignment, Annotations, false);
        }

        /// <summary>
        /// Passes the shadow offset, blur, opacity and colour straight to the document's shadow
        /// renderer, along with the annotations.
        /// </summary>
        public Bitmap CreateStyledBitmap(int width, int height, int offsetX, int offsetY, float blur, float opacity, Color shadowColor, ContentAlignment alignment)
        {
            // 刷新世界层
            this.UpdateView();
            // 返回图像
            return this.Document.CreateShadowBitmap(width, height, offsetX, offsetY, blur, opacity, shadowColor, alignment, this.Annotations, false);
        }

        public virtual void OnChangedFlagSet()
        {
        }

        public virtual void OnLockedFlagSet()
        {
        }

        /// <summary>
        /// By default a new empty map is returned on each call; a subclass can override this to
        /// supply values keyed by integer.
        /// </summary>
        public virtual Dictionary<int, Single> GetExtraValues()
        {
            return new Dictionary<int, Single>();
        }

        public virtual SweepTable CloneTable()
        {
            // Works on a clone so the live table is left untouched. FillFirstVariable rebuilds the
            // input column from min, max and step, which overwrites any stored input values in
            // those rows.
            SweepTable table = this.Table.Clone();
            table.FillFirstVariable();
            return table;
        }

        // 返回UI元素
        protected static SvgElement AddFrameRectangle(SvgElement parent, RectangleF bounds)
        {
            // The frame starts 20 units left of the bounds and is 40 units wider and taller, so
            // the margin is 20 units on each side and 40 below. For example, bounds (100, 50, 200,
            // 80) become (80, 50, 240, 120).
            string xml = string.Format(StringTable.GetFrameRectangleFormat(), bounds.X - 20f, bounds.Y, bounds.Width + 40, bounds.Height + 40);
            return parent.AddChildFromXml(xml, -1);
        }

        // 文本框
        protected static SvgElement AddTextLabel(SvgElement parent, String text)
        {
            string xml = string.Format(StringTable.GetTextLabelFormat(), text);
            return parent.AddChildFromXml(xml, -1);
        }

        // 文本
        protected static SvgElement AddPositionedText(SvgElement parent, String text, PointF position, float size = 6f)
        {
            return parent.AddChildFromXml(string.Format(StringTable.GetPositionedTextFormat(), position.X, position.Y, size, text), -1);
        }

        // 文本列表
        protected static SvgElement AddBoldLabel(SvgElement parent, String text, PointF position, ContentAlignment alignment)
        {
            // The bold pixel-sized font is applied before AlignTo positions the label at the point
            // using the given alignment.
            Font font = new Font(Theme.FontFamilyName, Theme.FontSizeNormal, FontStyle.Bold, GraphicsUnit.Pixel);
            SvgElement label = parent.AddChildFromXml(string.Format(StringTable.GetBoldLabelFormat(), text), -1);
            label.ApplyFont(font);
            label.AlignTo(position, alignment, false);
            return label;
        }

        protected static SvgElement AddOptionalBold(SvgElement parent, bool bold = false, String color = "black")
        {
            // The colour string (black by default) is formatted into the group's XML. The extra
            // bold attribute is added only when bold is true.
            SvgElement group = parent.AddChildFromXml(string.Format(StringTable.GetOptionalBoldFormat(), color), -1);
            if (bold)
            {
                group.SetAttribute(StringTable.GetString171(), StringTable.GetBoldValue(), false);
            }
            return group;
        }

        protected static SvgElement AddPointMarker(SvgElement parent, PointF center, float radius)
        {
            return parent.AddChildFromXml(string.Format(StringTable.GetPointMarkerFormat(), center.X, center.Y, radius), -1);
        }

        // 底图（材料）
        protected static SvgElement AddRectangleBox(SvgElement parent, RectangleF bounds)
        {
            return parent.AddChildFromXml(string.Format(StringTable.GetRectangleBoxFormat(), bounds.X, bounds.Y, bounds.Width, bounds.Height), -1);
        }

        // 直线
        protected static void SetLineEndpoints(SvgElement line, PointF start, PointF end)
        {
            // Writes both endpoints directly onto an existing line element; no new element is
            // created.
            line.Attributes.X1 = start.X;
            line.Attributes.Y1 = start.Y;
            line.Attributes.X2 = end.X;
            line.Attributes.Y2 = end.Y;
        }

        // 返回正三角形的元素代码
        protected static string BuildTrianglePoints(float side, PointF origin)
        {
            // 1.0471976 is pi/3 radians (60 degrees), so ysin is the height of an equilateral
            // triangle with the given side. With side 10 at origin (0, 0), the points are (0,
            // 8.66), (5, 0) and (10, 8.66), so the apex sits at origin.Y and the base lies below
            // it in y-down SVG coordinates.
            var dropline = 1.0471976f;
            var ysin = side * (float)Math.Sin(dropline); //正弦值
            var x1 = origin.X;
            var y1 = origin.Y + ysin;
            var x2 = origin.X + side / 2;
            var y2 = origin.Y;
            var x3 = origin.X + side;
            var y3 = origin.Y + ysin;

            return string.Format(StringTable.GetTrianglePointsFormat(), x1, y1, x2, y2, x3, y3);
        }

        protected static SvgElement AddBackgroundRectangle(SvgElement parent, RectangleF bounds)
        {
            // Builds an equilateral triangle whose side equals the bounds width, taking the left x
            // and the apex y from the bounds location. The bounds height is not used. Three
            // attributes are then set, the last to the integer 2.
            var outline = parent.AddChildFromXml(ExperimentBase.BuildTrianglePoints(bounds.Width, bounds.Location), -1);
            outline.SetAttribute(StringTable.GetString117(), StringTable.GetString128(), false);
            outline.SetAttribute(StringTable.GetString118(), StringTable.GetBackgroundFillValue(), false);
            outline.SetAttribute(StringTable.GetString154(), 2, false);
            return outline;
        }

        protected static ContentAlignedShape AddAnnotation(SvgElement parent, RectangleF bounds, SvgElement content)
        {
            // The cast requires the formatted XML to produce a ContentAlignedShape; any other
            // element type throws InvalidCastException.
            var shape = (ContentAlignedShape)parent.AddChildFromXml(string.Format(StringTable.GetAnnotationFormat(), bounds.X, bounds.Y, bounds.Width, bounds.Height), -1);
            shape.Content = content;
            return shape;
        }

        // 随机亮点
        protected static SvgElement AddRandomPoint(SvgElement parent, RectangleF bounds, float radius)
        {
            // Subtracting 2 * radius from the width keeps x at least radius inside each side, in
            // [X + radius, X + Width - radius). y falls in the top three quarters of the bounds
            // with no margin. For example, bounds (0, 0, 100, 40) with radius 5 give x in [5, 95)
            // and y in [0, 30).
            var range = bounds.Width - 2 * radius;
            //产生随机坐标，半径
            float x = (float)(ExperimentBase.Generator.NextDouble() * range + radius + bounds.X);
            float y = (float)(bounds.Y + Convert.ToSingle(ExperimentBase.Generator.NextDouble() * bounds.Height * 3 / 4));
            return parent.AddChildFromXml(string.Format(StringTable.GetRandomPointFormat(), x, y, radius), 0);
        }

        // 角度转换成弧度
        protected static float ToRadians(float degrees)
        {
            return (float)(Math.PI * degrees / 180.0);
        }

        // 弧度转换成角度
        protected static float ToDegrees(float radians)
        {
            return (float)(180.0f * radians / Math.PI);
        }

        // 两条直线的交点坐标
        // 第一条直线过两点{first[0],first[1]}
        // 第二条直线过两点{second[0],second[1]}
        // 当两条直线平行时返回{-1,-1}
        protected static PointF IntersectLines(PointF[] first, PointF[] second)
        {
            // 第一条直线斜率
            float slope1 = (first[1].Y - first[0].Y) / (first[1].X - first[0].X);
            // 第二条直线斜率
            float slope2 = (second[1].Y - second[0].Y) / (second[1].X - second[0].X);
            // 极小角
            float epsilon = 0.000001f;
            // Slopes closer than epsilon are treated as parallel, and the documented (-1, -1) is
            // returned.
            if (Math.Abs(slope1 - slope2) < epsilon)
            {
                return new PointF(-1, -1);
            }
            // Writes each line as y = m*x + b and solves x = (b2 - b1) / (m1 - m2). For example, y
            // = x through (0,0) and (1,1) against y = -x + 2 through (0,2) and (1,1) gives x = (2
            // - 0) / (1 + 1) = 1, then y = 1.
            float intercept = first[0].Y - first[0].X * slope1;
            float x = (second[0].Y - second[0].X * slope2 - intercept) / (slope1 - slope2);
            float y = x * slope1 + intercept;
            return new PointF(x, y);
        }

        // 两条直线所成的（锐）角度
        protected static float GetAngleBetweenLines(PointF[] first, PointF[] second, bool acute = true)
        {
            // 第一条直线斜率
            float slope1 = (first[1].Y - first[0].Y) / (first[1].X - first[0].X);
            // 第二条直线斜率
            float slope2 = (second[1].Y - second[0].Y) / (second[1].X - second[0].X);
            // 极小角
            float epsilon = 0.000001f;
            // Parallel or nearly parallel lines report 0 degrees.
            if (Math.Abs(slope1 - slope2) < epsilon)
            {
                return 0;
            }
            // Each arctangent lies in (-90, 90) degrees, so the absolute difference lies in [0,
            // 180). For example, slopes 0 and 3 give about 71.57, which stays when acute is true
            // and becomes 108.43 when it is false. Slopes 1 and -1 give exactly 90, which is left
            // unchanged either way.
            double angle = ExperimentBase.ToDegrees((float)Math.Abs(Math.Atan(slope1) - Math.Atan(slope2)));
            // Because && binds tighter than ||, this reads as (acute && angle > 90) || (!acute &&
            // angle < 90).
            if (acute && angle > 90 || !acute && angle < 90)
            {
                angle = 180 - angle;
            }
            return (float)angle;
        }

        // 一条直线与x轴正向所成的（锐）角度
        protected static float GetSlopeAngle(PointF[] line)
        {
            // The result is the signed arctangent in degrees, in (-90, 90). A slope of -1 gives
            // -45.
            return ExperimentBase.ToDegrees((float)Math.Atan((line[1].Y - line[0].Y) / (line[1].X - line[0].X)));
        }

        protected static string GetColorForValue(float value)
        {
            // Values below 0.001, negatives included, get the fixed zero colour. Otherwise the hue
            // grows linearly from 96 at value 0 to 240 at value 1; value 0.5 gives (0.3 + 0.4) *
            // 240 = 168.
            if (value < 0.001)
            {
                return StringTable.GetZeroColor();
            }
            // Only the hue is replaced, so the other HSL components come from the base colour.
            HslColor color = (HslColor)(ColorTranslator.FromHtml(StringTable.GetBaseColor()));
            color.Hue = ((0.6) * value + 0.4) * 240;
            return (String)(ColorTranslator.ToHtml((Color)color));
        }

        public static void PlaySound(string name, bool loop = false)
        {
            if (ExperimentBase.Player == null)
            {
                ExperimentBase.Player = new SoundPlayer();
            }
            // Stopping before the stream is swapped ends any previous sound. A looping sound keeps
            // playing until StopSound or the next PlaySound.
            ExperimentBase.Player.Stop();
            ExperimentBase.Player.Stream = ExperimentBase.Resources.GetStream(name);
            if (loop)
            {
                ExperimentBase.Player.PlayLooping();
                return;
            }
            ExperimentBase.Player.Play();
        }

        public static void PreloadSound(string name)
        {
            if (ExperimentBase.Player == null)
            {
                ExperimentBase.Player = new SoundPlayer();
            }
            // The stream is replaced without stopping playback, and SoundPlayer.LoadAsync starts
            // loading it in the background.
            ExperimentBase.Player.Stream = ExperimentBase.Resources.GetStream(name);
            ExperimentBase.Player.LoadAsync();
        }

        public static void StopSound()
        {
            if (ExperimentBase.Player != null)
            {
                ExperimentBase.Player.Stop();
            }
        }

        public Dictionary<string, string> BuildVariableMap(string format = "[{0}]")
        {
            // Each key is the format applied to a name, so the default format yields keys like
            // [name]. Session variables whose key appears in VariableNames are left out, and the
            // rest are written rounded by RoundSignificant.
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (ReadingItem value in Graph.Variables.Values)
            {
                if (!Graph.VariableNames.Contains(value.Key))
                {
                    map[string.Format(format, value.Key)] = AcousticMath.RoundSignificant(value.Value).ToString();
                }
            }
            // The fits are built from a cloned table whose input column has been regenerated, so
            // the live table is not modified.
            SweepTable table = this.CloneTable();
            int index = 0;
            foreach (LineFit item in Series.Items)
            {
                // The index counts every item, whatever its shape, so suffixes follow position in
                // Series.Items. For example, a quadratic first and a linear second give slope keys
                // ending in 2. In that case no unnumbered slope, x-intercept or intercept keys are
                // written, because those come only from item 1.
                index++;
                if (item.Shape.Equals(Experiment.LineShape.LINEAR))
                {
                    LinearFit linear = item.BuildLinearFunction(table);
                    map[string.Format(format, StringTable.GetSlopeKeyPrefix() + index)] = AcousticMath.RoundSignificant(linear.Slope()).ToString();
                    map[string.Format(format, StringTable.GetXInterceptKeyPrefix() + index)] = AcousticMath.RoundSignificant(linear.XIntercept()).ToString();
                    map[string.Format(format, StringTable.GetInterceptKeyPrefix() + index)] = AcousticMath.RoundSignificant(linear.Intercept()).ToString();
                    if (index == 1)
                    {
                        map[string.Format(format, StringTable.GetSlopeKey())] = AcousticMath.RoundSignificant(linear.Slope()).ToString();
                        map[string.Format(format, StringTable.GetXInterceptKey())] = AcousticMath.RoundSignificant(linear.XIntercept()).ToString();
                        map[string.Format(format, StringTable.GetInterceptKey())] = AcousticMath.RoundSignificant(linear.Intercept()).ToString();
                    }
                }
                if (item.Shape.Equals(Experiment.LineShape.QUADRATIC))
                {
                    QuadraticFit quadratic = item.BuildQuadraticFunction(table);
                    map[string.Format(format, StringTable.GetVertexPositionKeyPrefix() + index)] = AcousticMath.RoundSignificant(quadratic.VertexPosition()).ToString();
                    map[string.Format(format, StringTable.GetVertexValueKeyPrefix() + index)] = AcousticMath.RoundSignificant(quadratic.ValueAtVertex()).ToString();
                    if (index == 1)
                    {
                        map[string.Format(format, StringTable.GetVertexPositionKey())] = AcousticMath.RoundSignificant(quadratic.VertexPosition()).ToString();
                        map[string.Format(format, StringTable.GetVertexValueKey())] = AcousticMath.RoundSignificant(quadratic.ValueAtVertex()).ToString();
                    }
                }
            }
            return map;
        }
    }
}
