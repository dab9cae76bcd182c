/*
 * Models one node of a parsed SVG tree that is drawn and edited with GDI+. Initialize copies the
 * tag and attributes, registers the element by id in the shared ElementRegistry, and builds
 * children recursively through CreateElement, which maps tag names to subclasses and drops unknown
 * tags. Render computes this element's styles by merging its attributes over the parent's cached
 * computed set. It then applies clip regions and the computed transform around RenderContent and
 * restores the Graphics state afterwards. Geometry helpers work on the path from the abstract
 * BuildPath, optionally transformed, for bounds, hit tests and move, scale and rotate edits. These
 * edits change Attributes.Transform and then clear cached computed styles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml.Linq;
using App.Controls;
using App.Experiments;
using App.Text;

namespace Controls
{
  /// <summary>
  /// 基础图形
  /// </summary>
  internal abstract class SvgElement
  {
    public const string GroupTag = "g";

    public const string DefsTag = "defs";

    public const string SymbolTag = "symbol";

    public const string SvgTag = "svg";

    public const string StyleTag = "style";

    public const string UseTag = "use";

    public const string LineTag = "line";

    public const string RectTag = "rect";

    public const string CircleTag = "circle";

    public const string EllipseTag = "ellipse";

    public const string PolygonTag = "polygon";

    public const string PolylineTag = "polyline";

    public const string PathTag = "path";

    public const string TextTag = "text";

    public const string LinearGradientTag = "linearGradient";

    public const string RadialGradientTag = "radialGradient";

    public const string StopTag = "stop";

    public const string PatternTag = "pattern";

    public const string ClipPathTag = "clipPath";

    public const string TspanTag = "tspan";

    public const string FrameTag = "frame";

    /// <summary>
    /// Filled from Attributes.Id during Initialize and used as the registry key; RemoveChild,
    /// UnregisterChildren and Detach use it to take the element back out of the registry.
    /// </summary>
    public string ElementId;

    /// <summary>
    /// 元素名称
    /// </summary>
    public string TagName;

    /// <summary>
    /// Registry shared by every element built from the same tree: it maps ids to elements, records
    /// the depth-0 element as transformTarget (returned by GetRoot), and holds pendingElement.
    /// </summary>
    public ElementRegistry Document;

    /// <summary>
    /// 显示区域遮罩
    /// </summary>
    public GraphicsPath ClipPath;

    /// <summary>
    /// 属性
    /// </summary>
    public SvgProperties Attributes;

    /// <summary>
    /// 计算后 改变
    /// </summary>
    public SvgProperties ComputedAttributes;

    /// <summary>
    /// 母元素
    /// </summary>
    public SvgElement Parent;

    /// <summary>
    /// 深度
    /// </summary>
    protected int Depth;

    /// <summary>
    /// Set to true by definition-only subclasses such as SvgPaintServer; read through
    /// IsDefinitionNode.
    /// </summary>
    protected bool IsDefinition;

    /// <summary>
    /// 绘制图形
    /// </summary>
    public abstract GraphicsPath BuildPath();

    /// <summary>
    /// 是否隐藏
    /// </summary>
    public bool SkipRendering { get; set; }

    /// <summary>
    /// 是否显示
    /// </summary>
    public bool IsRenderable
    {
      // When false, Render stops right after computing styles, so neither clipping nor
      // RenderContent runs for this element.
      get { return RenderEnabled; }
    }

    public bool IsRoot
    {
      // Depth 0 marks the element that registers itself as the registry's transformTarget; Render
      // on it first clears every cached computed style in the tree.
      get { return Depth == 0; }
    }

    public int GetDepth
    {
      get { return Depth; }
    }

    public bool IsSymbolTag
    {
      get { return TagName.Equals(StringTable.GetString193()); }
    }

    public bool IsUseTag
    {
      get { return TagName.Equals(StringTable.GetString194()); }
    }

    public bool IsStyleTag
    {
      get { return TagName.Equals(StringTable.GetString195()); }
    }

    public bool IsSvgTag
    {
      get { return TagName.Equals(StringTable.GetString196()); }
    }

    public bool IsDefinitionNode
    {
      get { return IsDefinition; }
    }

    public bool IsDefsTag
    {
      get { return TagName.Equals(StringTable.GetString129()); }
    }

    public bool IsClipPathTag
    {
      get { return TagName.Equals(StringTable.GetString197()); }
    }

    public bool IsPatternTag
    {
      get { return TagName.Equals(StringTable.GetString198()); }
    }

    public bool IsFrameTag
    {
      get { return TagName.Equals(StringTable.GetString199()); }
    }

    public bool IsVisible2
    {
      // A null or empty Display counts as visible; only the hidden value that SetVisibility(false)
      // writes makes Render skip the element.
      get { return string.IsNullOrEmpty(Attributes.Display) || !Attributes.Display.Equals(StringTable.GetString128()); }
    }

    public void SetVisibility(bool visible)
    {
      if (visible)
      {
        // Showing writes a separate table value rather than clearing Display, and IsVisible2
        // becomes true because that value no longer equals the hidden one.
        Attributes.Display = StringTable.GetString0();
        return;
      }
      Attributes.Display = StringTable.GetString128();
    }

    /// <summary>
    /// 子元素
    /// </summary>
    public List<SvgElement> Children = new List<SvgElement>();

    /// <summary>
    /// 是否可见
    /// </summary>
    protected bool RenderEnabled = true;

    public SvgElement(ElementRegistry registry, XElement element, SvgElement parent, int depth)
    {
      Initialize(registry, element, parent, depth);
    }

    /// <summary>
    /// Order matters here: TagName and Depth are set before IsRoot and IsDefsTag are read, the
    /// element is registered under its id before its children are built, and class styles are
    /// applied before any child is created.
    /// </summary>
    public void Initialize(ElementRegistry registry, XElement element, SvgElement parent, int depth)
    {
      Document = registry;
      TagName = element.Name.ToString();
      Parent = parent;
      Depth = depth;
      Attributes = new SvgProperties(element);

      if (IsRoot)
      {
        registry.transformTarget = this;
      }

      if (IsDefsTag)
      {
        // Each element that passes the IsDefsTag check overwrites pendingElement, so after parsing
        // it holds the last such element built.
        registry.pendingElement = this;
      }

      ElementId = Attributes.Id;

      //放入字典
      if (HasId())
      {
        registry.SetElement(ElementId, this);
      }
      Attributes.ApplyClassStyles(registry);

      Children = new List<SvgElement>();
      // Only direct child elements are visited, and text and comment nodes are ignored; when
      // CreateElement does not recognize a child's tag, that child and its whole subtree are never
      // built.
      foreach (XElement child in element.Elements())
      {
        SvgElement created = CreateElement(registry, child, this, depth + 1);
        if (created != null)
        {
          Children.Add(created);
        }
      }
    }

    /// <summary>
    /// 是否有ID
    /// </summary>
    public bool HasId()
    {
      return Attributes != null && !string.IsNullOrEmpty(Attributes.Id);
    }

    public bool HasClipPath()
    {
      // Returns true when Attributes.Name is non-empty; it does not look at ClipPath or at
      // ComputedAttributes.
      return Attributes != null && !string.IsNullOrEmpty(Attributes.Name);
    }

    /// <summary>
    /// Draws this element under its own clip and transform and leaves the Graphics clip and
    /// transform as it found them; the drawing itself happens in RenderContent.
    /// </summary>
    public void Render(Graphics graphics)
    {
      //清空缓存.
      if (IsRoot)
      {
        // Clearing from the root makes each element rebuild its computed styles from fresh parent
        // values; without it, ComputeStyles merges against whatever the parent had cached earlier.
        ResetComputedStyles();
      }

      ComputeStyles(true);
      if (!RenderEnabled)
      {
        return;
      }
      if (!IsVisible2)
      {
        return;
      }

      // Graphics.Clip returns a copy of the current clip, which is put back at the end only if one
      // of the two clip steps below changed it.
      Region clip = graphics.Clip;

      //剪裁到指定矩形区域,自身属性优先
      if (ComputedAttributes.HasClipPath())
      {
        // The clip-path value loses its first character and the rest is looked up in the registry;
        // the element found must be a CompositePathShape or the cast throws InvalidCastException.
        Region clipRegion = ((CompositePathShape)Document.GetElement(ComputedAttributes.ClipPath.Substring(1))).ToRegion();
        graphics.SetClip(clipRegion, CombineMode.Intersect);
      }

      //剪切区域, 父级属性优先
      if (ClipPath != null)
      {
        // The ClipPath field is intersected after the referenced clip, so drawing is limited to
        // the overlap of the incoming clip and both sources.
        graphics.SetClip(ClipPath, CombineMode.Intersect);
      }

      // The computed transform replaces whatever transform the Graphics already had instead of
      // multiplying with it; the saved copy is restored after RenderContent.
      Matrix transform = graphics.Transform;
      if (ComputedAttributes.Transform != null)
      {
        graphics.Transform = ComputedAttributes.Transform;
      }


      this.RenderContent(graphics);

      graphics.Transform = transform;

      if (ComputedAttributes.HasClipPath() || ClipPath != null)
      {
        graphics.SetClip(clip, CombineMode.Replace);
      }
    }

    public virtual void RenderContent(Graphics graphics)
    {
    }

    /// <summary>
    /// 解析XElement
    /// </summary>
    public static SvgElement CreateElement(ElementRegistry registry, XElement element, SvgElement parent, int depth)
    {
      string tagName = element.Name.ToString();

      if (tagName.Equals(StringTable.GetString200()))
      {
        return new Viewport(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString129()))
        {
        return new StyleSheet(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString194()))
        {
        return new ShapeGroup(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString196()))
        {
        return new LinkedItem(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString193()))
        {
        return new App.Controls.Group(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString195()))
        {
        return new EmptyShape(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString201()))
        {
        return new LineSegmentShape(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString202()))
        {
        return new CircleShape(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString203()))
        {
        return new EllipseShape(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString204()))
        {
        return new Polyline(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString205()))
        {
        return new Polygon(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString206()))
        {
        return new RoundedRect(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString207()))
        {
        return new SvgPath(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString208()))
        {
        return new Text2(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString209()))
        {
        return new LinearGradientFill(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString210()))
        {
        return new RadialGradient(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString211()))
        {
        return new Stop(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString197()))
        {
        return new CompositePathShape(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString198()))
        {
        return new TextLabel(registry, element, parent, depth);
      }


      if (tagName.Equals(StringTable.GetString199()))
        {
        return new ContentAlignedShape(registry, element, parent, depth);
      }


        return null;
    }

    /// <summary>
    /// 计算得到/清空 当前属性
    /// </summary>
    public SvgProperties ComputeStyles(bool recompute = true)
    {
      if (ComputedAttributes != null && !recompute)
      {
        return ComputedAttributes;
      }

      if (Parent == null || this.IsStyleTag || this.IsClipPathTag)
      {
        ComputedAttributes = Attributes;
      }
      else if (Parent.ComputedAttributes == null)
      {
        ComputedAttributes = Attributes.MergeWith(Parent.ComputeStyles(recompute));
      }
      else
      {
        ComputedAttributes = Attributes.MergeWith(Parent.ComputedAttributes);
      }

      return ComputedAttributes;
    }

    /// <summary>
    /// 获取 Pen
    /// </summary>
    public Pen CreateStrokePen()
    {
      ComputeStyles(false);
      Pen pen = new Pen(StrokeBrush(), ComputedAttributes.StrokeWidth)
      {
        StartCap = ComputedAttributes.GetStrokeLineCap(),
        EndCap = ComputedAttributes.GetStrokeLineCap(),
        LineJoin = ComputedAttributes.GetStrokeLineJoin()
      };
      if (ComputedAttributes.StrokeMiterlimit > 0)
      {
        pen.MiterLimit = ComputedAttributes.StrokeMiterlimit;
      }
      if (ComputedAttributes.StrokeDasharray != null)
      {
        pen.DashPattern = ComputedAttributes.StrokeDasharray;
      }
      if (ComputedAttributes.StrokeDashoffset != null && ComputedAttributes.StrokeDashoffset.Length > 0)
      {
        pen.DashOffset = ComputedAttributes.StrokeDashoffset[0];
      }
      return pen;
    }

    /// <summary>
    /// 取得笔刷
    /// </summary>
    public static Brush ResolvePaint(string paint, Color color, SvgElement element)
    {
      if (!SvgProperties.IsValidValue(paint))
      {
        return new SolidBrush(Color.Transparent);
      }

      if (paint.StartsWith(StringTable.GetString212()))
      {
        // The id is regex group 1, trimmed, with its first character removed. The registry element
        // under that id must be an SvgPaintServer. It receives the element's untransformed bounds,
        // the root's untransformed bounds and the element's ComputedAttributes.
        string paintId = System.Text.RegularExpressions.Regex.Match(paint, StringTable.GetString213()).Groups[1].Value.Trim().Substring(1);

        return ((SvgPaintServer)element.Document.GetElement(paintId)).CreateBrush(element.GetBounds2(), element.GetRoot().GetBounds2(), element.ComputedAttributes);
      }

      return new SolidBrush(color);
    }

    /// <summary>
    /// 取得“笔刷”
    /// </summary>
    public Brush FillBrush()
    {
      // Styles are computed only when no cache exists, so after attribute edits the brush follows
      // the old computed values until something clears or recomputes them.
      ComputeStyles(false);
      return ResolvePaint(ComputedAttributes.Fill, ComputedAttributes.GetFillColor(), this);
    }

    /// <summary>
    /// 取得“笔刷”
    /// </summary>
    public Brush StrokeBrush()
    {
      ComputeStyles(false);
      return ResolvePaint(ComputedAttributes.Stroke, ComputedAttributes.GetStrokeColor(), this);
    }

    /// <summary>
    /// 是否有描边
    /// </summary>
    public bool HasStroke()
    {
      ComputeStyles(false);
      return SvgProperties.IsValidValue(ComputedAttributes.Stroke);
    }

    /// <summary>
    /// 是否有填充颜色
    /// </summary>
    public bool HasFill()
    {
      ComputeStyles(false);
      return SvgProperties.IsValidValue(ComputedAttributes.Fill);
    }

    /// <summary>
    /// 获取SVG根元素
    /// </summary>
    public SvgElement GetRoot()
    {
      // Returns the registry's transformTarget instead of walking Parent links, so the result is
      // the last depth-0 element initialized with this registry.
      return Document.transformTarget;
    }

    /// <summary>
    /// 取得边界
    /// </summary>
    public virtual RectangleF GetBounds2()
    {
      // Bounds of a freshly built, untransformed path; unlike GetTransformedPath, this ignores the
      // computed transform.
      return BuildPath().GetBounds();
    }

    /// <summary>
    /// 取得图像中心的坐标 
    /// </summary>
    public virtual PointF GetCenter()
    {
      // Example: bounds at (10, 20) sized 40 by 60 give the center (30, 50).
      RectangleF bounds = GetBounds2();

      return new PointF(bounds.X + bounds.Width / 2, bounds.Y + +bounds.Height / 2);
    }

    /// <summary>
    /// 添加“XElement”
    /// </summary>
    public SvgElement AddChildFromXml(string xml, int index = -1)
    {
      // Parses the xml text and builds its root as a child one level deeper, registering any ids
      // it holds during construction. A negative index appends, and a non-negative index inserts
      // at that position (List.Insert throws if the index exceeds Count).
      XElement element = XDocument.Parse(xml).Root;

      SvgElement child = CreateElement(this.Document, element, this, Depth + 1);
      if (index >= 0)
      {
        Children.Insert(index, child);
      }
      else
      {
        Children.Add(child);
      }
      return child;
    }

    /// <summary>
    /// 删除所有 XElement
    /// </summary>
    public void UnregisterChildren()
    {
      foreach (SvgElement child in Children)
      {
        if (child.ElementId != null)
        {
          Document.RemoveElement(child.ElementId);
        }
      }

      Children.Clear();
    }

    /// <summary>
    /// 绘制图形
    /// </summary>
    public virtual GraphicsPath GetTransformedPath()
    {
      ComputeStyles(true);

      GraphicsPath graphicsPath = BuildPath();

      //如果有转换矩阵，转换
      if (ComputedAttributes.Transform != null)
      {
        Matrix transform = ComputedAttributes.Transform;
        graphicsPath.Transform(transform);
      }

      return graphicsPath;
    }

    /// <summary>
    /// Only one extra clip source is used here: the referenced clip-path takes priority over the
    /// ClipPath field, and with neither the region is just the transformed path. Render, by
    /// contrast, intersects both.
    /// </summary>
    public Region GetClipRegion()
    {
      GraphicsPath path = GetTransformedPath();

      bool hasClipPath = ComputedAttributes.HasClipPath();

      //如果有遮罩，转换
      if (hasClipPath)
      {
        Region clipRegion = ((CompositePathShape)Document.GetElement(ComputedAttributes.ClipPath.Substring(1))).ToRegion();

        clipRegion.Intersect(path);

        return clipRegion;
      }

      //没有遮罩
      if (ClipPath != null)
      {
        Region region = new Region(ClipPath);

        region.Intersect(path);

        return region;
      }

      return new Region(path);
    }

    /// <summary>
    /// 取得直线距离
    /// </summary>
    public float GetLength()
    {
      // Uses the raw X1, Y1, X2 and Y2 attributes with no transform, and Convert.ToInt32 rounds
      // the distance to a whole number: (0,0) to (3,4) gives 5, and (0,0) to (1,1) gives 1 rather
      // than 1.414.
      return Convert.ToInt32(Math.Sqrt(Math.Pow(Attributes.X2 - Attributes.X1, 2) + Math.Pow(Attributes.Y2 - Attributes.Y1, 2)));
    }

    /// <summary>
    /// 根据样式查找“XElement”
    /// </summary>
    public List<SvgElement> FindChildrenByClass(string className)
    {
      // Looks at direct children only, not deeper descendants.
      List<SvgElement> list = new List<SvgElement>();

      foreach (SvgElement child in Children)
      {
        if (child.Attributes.GetClassNames().Contains(className))
        {
          list.Add(child);
        }
      }

      return list;
    }

    /// <summary>
    /// 根据标签名称查找“XElement”
    /// </summary>
    public List<SvgElement> FindDescendantsByTag(string tagName)
    {
      // Depth-first and pre-order: a matching child is added before its own matches, and the
      // element itself is never included.
      List<SvgElement> list = new List<SvgElement>();

      foreach (SvgElement child in Children)
      {
        if (child.TagName.Equals(tagName))
        {
          list.Add(child);
        }
        list.AddRange(child.FindDescendantsByTag(tagName));
      }

      return list;
    }

    /// <summary>
    /// 清空缓存
    /// </summary>
    public void ResetComputedStyles()
    {
      ComputedAttributes = null;

      foreach (SvgElement child in Children)
      {
        child.ResetComputedStyles();
      }
    }

    /// <summary>
    /// 是否在区域内
    /// </summary>
    public bool HitTest(float x, float y)
    {
      // The test takes in both the transform and the clip that GetClipRegion applies, so a point
      // outside the clip misses even when it lies on the shape.
      return GetClipRegion().IsVisible(x, y);
    }

    /// <summary>
    /// 是否在区域内
    /// </summary>
    public bool HitTest(PointF point)
    {
      return HitTest(point.X, point.Y);
    }

    /// <summary>
    /// 是否在区域内，
    /// 使用矩形区域来确实的，可能会有出入.
    /// </summary>
    public bool BoundsContainPoint(float x, float y)
    {
      // Cheaper than HitTest, but it uses the axis-aligned box of the transformed path, so points
      // near the corners of a circle's box count as inside.
      return GetTransformedPath().GetBounds().Contains(x, y);
    }

    /// <summary>
    /// 是否在区域内，
    /// 使用矩形区域来确实的，可能会有出入.
    /// </summary>
    public bool BoundsContainPoint(PointF point)
    {
      return BoundsContainPoint(point.X, point.Y);
    }

    /// <summary>
    /// 改变属性
    /// </summary>
    public void SetAttribute(string name, object value, bool recursive = false)
    {
      // Values are converted with the invariant culture, so 1.5f becomes "1.5" in any user locale.
      // Cached computed styles are not cleared here; they change on the next recompute, such as
      // the one in Render.
      Attributes.SetProperty(name, Convert.ToString(value, CultureInfo.InvariantCulture), true);

      if (recursive)
      {
        // With recursive set, the same value is written on every descendant, not only on direct
        // children.
        foreach (SvgElement child in Children)
        {
          child.SetAttribute(name, value, recursive);
        }
      }
    }

    /// <summary>
    /// 移除指定“XElement”
    /// </summary>
    public void RemoveChild(SvgElement child)
    {
      // A non-child is ignored; for a real child, only that child's own id is removed from the
      // registry.
      if (!Children.Contains(child))
      {
        return;
      }

      Children.Remove(child);

      if (child.ElementId != null)
      {
        Document.RemoveElement(child.ElementId);
      }
    }

    /// <summary>
    /// 移除指定“XElement”
    /// </summary>
    public void Detach()
    {
      // Children are unregistered and cleared first, then the element removes itself, along with
      // its own id, from the parent.
      UnregisterChildren();

      if (Parent != null)
      {
        Parent.RemoveChild(this);
      }
    }

    /// <summary>
    /// 移到指定位置
    /// </summary>
    public void SetPosition(PointF offset, PointF target)
    {
      // Moves the element so that the point at offset inside the untransformed bounds lands on
      // target. Example: bounds at (10, 20), offset (5, 5) and target (100, 100) give a
      // translation of (85, 75).
      RectangleF bounds = GetBounds2();

      float left = bounds.X;
      float top = bounds.Y;

      float deltaX = target.X - (left + offset.X);
      float deltaY = target.Y - (top + offset.Y);

      Matrix translation = new Matrix();
      translation.Translate(deltaX, deltaY);

      // The translation is appended to the existing matrix in place, so it acts after any
      // transform already on the element. Computed styles are then cleared so that the next
      // recompute picks up the new transform.
      Matrix matrix = Attributes.Transform;
      if (matrix == null)
      {
        matrix = translation;
      }
      else
      {
        matrix.Multiply(translation, MatrixOrder.Append);
      }
      Attributes.Transform = matrix;

      ResetComputedStyles();
    }

    /// <summary>
    /// 移到指定位置
    /// </summary>
    public void AlignTo(PointF point, ContentAlignment alignment, bool useTransformedBounds = true)
    {
      // The chosen anchor of the bounds is moved onto point; TopLeft, and any value not listed,
      // keep the top-left corner as the anchor.
      RectangleF bounds = useTransformedBounds ? GetTransformedPath().GetBounds() : GetBounds2();

      float left = bounds.X;
      float top = bounds.Y;

      float deltaX = point.X - left;
      float deltaY = point.Y - top;

      // Example for MiddleCenter: bounds at (10, 10) sized 40 by 20 and point (100, 100) give
      // deltas 90 - 20 = 70 and 90 - 10 = 80, which moves the center (30, 20) onto (100, 100).
      if (alignment == ContentAlignment.TopCenter)
      {
        deltaX -= bounds.Width / 2;
      }
      else if (alignment == ContentAlignment.TopRight)
      {
        deltaX -= bounds.Width;
      }
      else if (alignment == ContentAlignment.MiddleLeft)
      {
        deltaY -= bounds.Height / 2;
      }
      else if (alignment == ContentAlignment.MiddleCenter)
      {
        deltaX -= bounds.Width / 2;
        deltaY -= bounds.Height / 2;
      }
      else if (alignment == ContentAlignment.MiddleRight)
      {
        deltaX -= bounds.Width;
        deltaY -= bounds.Height / 2;
      }
      else if (alignment == ContentAlignment.BottomLeft)
      {
        deltaY -= bounds.Height;
      }
      else if (alignment == ContentAlignment.BottomCenter)
      {
        deltaX -= bounds.Width / 2;
        deltaY -= bounds.Height;
      }
      else if (alignment == ContentAlignment.BottomRight)
      {
        deltaX -= bounds.Width;
        deltaY -= bounds.Height;
      }

      Matrix translation = new Matrix();
      translation.Translate(deltaX, deltaY);

      Matrix matrix = Attributes.Transform;
      if (matrix == null)
      {
        matrix = translation;
      }
      else
      {
        matrix.Multiply(translation, MatrixOrder.Append);
      }
      Attributes.Transform = matrix;

      ResetComputedStyles();
    }

    /// <summary>
    /// 移到指定位置
    /// </summary>
    public void MoveCenterTo(PointF center)
    {
      // Uses the transformed bounds, so the visible center lands on the point; a center at (30,
      // 20) moved to (0, 0) gives a translation of (-30, -20).
      RectangleF bounds = GetTransformedPath().GetBounds();

      float centerX = bounds.X + bounds.Width / 2;
      float centerY = bounds.Y + bounds.Height / 2;

      float deltaX = center.X - centerX;
      float deltaY = center.Y - centerY;

      Matrix translation = new Matrix();
      translation.Translate(deltaX, deltaY);

      Matrix matrix = Attributes.Transform;
      if (matrix == null)
      {
        matrix = translation;
      }
      else
      {
        matrix.Multiply(translation, MatrixOrder.Append);
      }
      Attributes.Transform = matrix;

      ResetComputedStyles();
    }

    /// <summary>
    /// 缩放到指定大小
    /// </summary>
    public void ScaleToSize(float deltaWidth, float deltaHeight, bool anchorBottomRight = false)
    {
      RectangleF bounds = GetTransformedPath().GetBounds();

      // The deltas are added to the current transformed size, so a width of 50 with deltaWidth 25
      // gives a factor of 1.5. A zero width or height gives an infinite or NaN factor.
      float scaleX = (bounds.Width + deltaWidth) / bounds.Width;
      float scaleY = (bounds.Height + deltaHeight) / bounds.Height;

      ScaleBy(scaleX, scaleY, anchorBottomRight);
    }

    /// <summary>
    /// 缩放到指定大小
    /// </summary>
    public void ScaleBy(float scaleX, float scaleY, bool anchorBottomRight = false)
    {
      // Scales about the top-left corner of the transformed bounds, or about the bottom-right
      // corner when anchorBottomRight is set.
      RectangleF bounds = GetTransformedPath().GetBounds();

      Matrix scaling = new Matrix();
      scaling.Scale(scaleX, scaleY);
      if (!anchorBottomRight)
      {
        // The added translation keeps the left edge fixed: with X = 10 and scaleX = 2, X maps to
        // 20, and the shift (1 - 2) * 10 = -10 brings it back to 10.
        scaling.Translate((1 - scaleX) * bounds.X, (1 - scaleY) * bounds.Y, MatrixOrder.Append);
      }
      else
      {
        // The extra width and height terms keep the right and bottom edges fixed instead, because
        // scaleX * (X + W) + (1 - scaleX) * (X + W) = X + W.
        scaling.Translate((1 - scaleX) * bounds.X + bounds.Width * (1 - scaleX), (1 - scaleY) * bounds.Y + bounds.Height * (1 - scaleY), MatrixOrder.Append);
      }

      Matrix matrix = Attributes.Transform;
      if (matrix == null)
      {
        matrix = scaling;
      }
      else
      {
        matrix.Multiply(scaling, MatrixOrder.Append);
      }
      Attributes.Transform = matrix;


      ResetComputedStyles();
    }

    /// <summary>
    /// 缩放到指定大小
    /// </summary>
    public void ScaleAround(float scaleX, float scaleY, PointF origin)
    {
      GetTransformedPath().GetBounds();

      Matrix scaling = new Matrix();
      scaling.Scale(scaleX, scaleY);
      // The origin point maps to itself: with origin (50, 50) and factor 2, that point stays at
      // (50, 50), while (60, 50) moves to 60 * 2 - 50 = 70.
      scaling.Translate((1 - scaleX) * origin.X, (1 - scaleY) * origin.Y, MatrixOrder.Append);

      Matrix matrix = Attributes.Transform;

      if (matrix == null)
      {
        matrix = scaling;
      }
      else
      {
        matrix.Multiply(scaling, MatrixOrder.Append);
      }
      Attributes.Transform = matrix;

      ResetComputedStyles();
    }

    /// <summary>
    /// 设置文字大小
    /// </summary>
    public void ApplyFont(Font font)
    {
      float size = font.Size;

      // Only GraphicsUnit.Pixel selects the first unit string, and every other unit gets the
      // second. The weight test is an exact match, so Bold combined with Italic takes the non-bold
      // value.
      string unit = font.Unit == GraphicsUnit.Pixel ? StringTable.GetString179() : StringTable.GetString214();
      string weight = font.Style == FontStyle.Bold ? StringTable.GetString183() : StringTable.GetString215();
      string family = font.FontFamily.Name;

      // The three attributes are written on this element only; the size is formatted with the
      // invariant culture, and the unit is appended to it.
      SetAttribute(StringTable.GetString172(), family, false);
      SetAttribute(StringTable.GetString161(), size.ToString(CultureInfo.InvariantCulture) + unit, false);
      SetAttribute(StringTable.GetString173(), weight, false);
    }

    /// <summary>
    /// 旋转指定角度
    /// </summary>
    public void Rotate(float angle, PointF center, bool inDegrees = true)
    {
      Matrix rotation = new Matrix();
      if (!inDegrees)
      {
        // Radians are converted to degrees, so π/2 becomes 90, because Matrix.RotateAt takes
        // degrees.
        angle = Convert.ToSingle(angle * 180 / Math.PI);
      }
      rotation.RotateAt(angle, center);

      // The rotation about center goes to PrependTransform, computed styles are cleared so the
      // next recompute uses it, and the local matrix is disposed last.
      Attributes.PrependTransform(rotation);
      ResetComputedStyles();
      rotation.Dispose();
    }

    /// <summary>
    /// 缩放到指定大小
    /// </summary>
    public RectangleF FitInto(float width, float height, ContentAlignment alignment)
    {
      // Only computes a rectangle and leaves the element unchanged; the result is placed inside a
      // box at (0, 0) of the given size, not at the element's position.
      RectangleF bounds = GetTransformedPath().GetBounds();

      float boundsWidth = bounds.Width;
      float boundsHeight = bounds.Height;

      float fittedWidth = boundsWidth;
      float fittedHeight = boundsHeight;
      // A width or height of zero or less falls back to the current bounds size.
      width = width <= 0 ? fittedWidth : width;
      height = height <= 0 ? fittedHeight : height;

      if (width > 0)
      {
        float scaleX = width / boundsWidth;
        float scaleY = height / boundsHeight;

        // Taking the smaller factor keeps the aspect ratio. Example: bounds of 100 by 50 fitted
        // into 200 by 200 give factors 2 and 4, so the scale is 2 and the fitted size is 200 by
        // 100.
        float scale = (float)Math.Min(scaleX, scaleY);
        fittedWidth *= scale;
        fittedHeight *= scale;
      }

      //放置类型
      float spareWidth = width - fittedWidth;
      float spareHeight = height - fittedHeight;

      // Continuing that example, the spare space is 0 by 100, so MiddleCenter returns (0, 50, 200,
      // 100); TopLeft and unlisted values keep both offsets at zero.
      float offsetX = 0;
      float offsetY = 0;
      //放置类型判断
      if (alignment == ContentAlignment.TopCenter)
      {
        offsetX = spareWidth / 2;
      }
      else if (alignment == ContentAlignment.TopRight)
      {
        offsetX = spareWidth;
      }
      else if (alignment == ContentAlignment.MiddleLeft)
      {
        offsetY = spareHeight / 2;
      }
      else if (alignment == ContentAlignment.MiddleCenter)
      {
        offsetX = spareWidth / 2;
        offsetY = spareHeight / 2;
      }
      else if (alignment == ContentAlignment.MiddleRight)
      {
        offsetX = spareWidth;
        offsetY = spareHeight / 2;
      }
      else if (alignment == ContentAlignment.BottomLeft)
      {
        offsetY = spareHeight;
      }
      else if (alignment == ContentAlignment.BottomCenter)
      {
        offsetX = spareWidth / 2;
        offsetY = spareHeight;
      }
      else if (alignment == ContentAlignment.BottomRight)
      {
        offsetX = spareWidth;
        offsetY = spareHeight;
      }

      return new RectangleF(offsetX, offsetY, fittedWidth, fittedHeight);
    }
  }
}
