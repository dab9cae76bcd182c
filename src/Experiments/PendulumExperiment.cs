/*
 * Places a hanger element at the sagging midpoint of two lines strung from two pivots, plus a bob
 * element on its own line, with the sag and angle worked out from the load reading, the arm
 * reading and the span reading. BuildLayout records the pivot geometry and creates the lines, two
 * ruler grids and the labels. UpdateView then recomputes positions through UpdatePositions and the
 * angle helpers and moves each element. ToPixels ties model lengths to pixels through the span
 * reading and PivotSpan, so layout must run before any view update. CloneTable computes two values
 * and their ratio for each sweep row, and GetExtraValues fits a line through them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Experiment;
using Controls;
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using App.Text;

namespace Experiments {
  class PendulumExperiment : ExperimentBase {

    /// <summary>
    /// Bounds of the bob and hanger elements at layout time.
    /// </summary>
    private RectangleF LeftMount;
    private RectangleF RightMount;
    /// <summary>
    /// Top centre of each pivot element, 2 pixels below its top edge.
    /// </summary>
    private PointF LeftPivot;
    private PointF RightPivot;
    /// <summary>
    /// Midpoint between the pivots at the left pivot's height; the sag is measured from here.
    /// </summary>
    private PointF CentrePivot;
    private PointF BobAnchor;
    /// <summary>
    /// Recomputed by UpdatePositions on every view update.
    /// </summary>
    private PointF BobPosition;
    private PointF SwingCentre;
    private SvgElement LeftRope;
    private SvgElement RightRope;
    /// <summary>
    /// Top-right corner of the grid placed left of the left pivot, which coincides with LeftPivot;
    /// RightRope rotates about it.
    /// </summary>
    private PointF RightRopeEnd;
    private SvgElement AngleArc;
    private SvgElement PeriodLabel;
    /// <summary>
    /// Horizontal pixel distance between the pivots; ToPixels maps the span reading onto it.
    /// </summary>
    private float PivotSpan;
    private float PivotSpanDouble;

    public PendulumExperiment(string tag)
      : base(tag) {
      IsHighlighted = true;
    }

    public override void BuildLayout() {
      SvgElement bob = Document.GetElementById(StringTable.GetString1154());
      SvgElement hanger = Document.GetElementById(StringTable.GetString1155());
      SvgElement leftPivot = Document.GetElementById(StringTable.GetString1156());
      SvgElement rightPivot = Document.GetElementById(StringTable.GetString1157());
      SvgElement frame = Document.GetElementById(StringTable.GetString1158());
      SvgElement overlay = Document.GetRootElement();
      LeftMount = bob.GetBounds2();
      RightMount = hanger.GetBounds2();
      RectangleF leftBounds = leftPivot.GetBounds2();
      RectangleF rightBounds = rightPivot.GetBounds2();
      LeftPivot = new PointF(leftBounds.X + leftBounds.Width / 2f, leftBounds.Y + 2f);
      RightPivot = new PointF(rightBounds.X + rightBounds.Width / 2f, rightBounds.Y + 2f);
      CentrePivot = new PointF(0.5f * RightPivot.X + 0.5f * LeftPivot.X, LeftPivot.Y);
      PivotSpan = RightPivot.X - LeftPivot.X;
      PivotSpanDouble = PivotSpan * 2f;
      // Right edge of the right pivot less 2 pixels, at its vertical centre; the bob line starts
      // here.
      BobAnchor = new PointF(rightBounds.Right - 2f, rightBounds.Y + rightBounds.Height / 2f);
      // UpdateView looks these ids up again to set the two rope lines and the bob line.
      AddChild(frame, StringTable.GetString1159());
      AddChild(frame, StringTable.GetString1160());
      AddChild(frame, StringTable.GetString1161());
      // Example: a span reading of 50 gives 100 / 50 * PivotSpan, twice the pivot distance, and
      // the width is one twentieth of that.
      float ruleLength = ToPixels(100f);
      float ruleWidth = ruleLength / 20f;
      SizeF ruleSize = new SizeF(ruleWidth, ruleLength);
      RectangleF centreRule = new RectangleF(CentrePivot, ruleSize);
      // Placed so its right edge falls exactly on LeftPivot.X.
      RectangleF leftRule = new RectangleF(new PointF(LeftPivot.X - ruleWidth, LeftPivot.Y), ruleSize);
      LeftRope = overlay.AddChildFromXml(GridAxis.BuildGridPath(centreRule, StringTable.GetString0(), false, 5, 100), -1);
      RightRope = overlay.AddChildFromXml(GridAxis.BuildGridPath(leftRule, StringTable.GetString0(), false, 5, 100), -1);
      RightRopeEnd = new PointF(leftRule.Right, leftRule.Y);
      // Both grids stay hidden until OnChangedFlagSet shows them.
      LeftRope.SetVisibility(false);
      RightRope.SetVisibility(false);
      AddLine(frame, LeftPivot, RightPivot, StringTable.GetString1162());
      // Vertical line at CentrePivot.X ending at y = PivotSpan.
      AngleArc = AddLine(frame, CentrePivot, new PointF(CentrePivot.X, PivotSpan), StringTable.GetString1163());
      int labelGap = 4;
      AddLabel(overlay, StringTable.GetString369(), new PointF(LeftPivot.X, leftBounds.Y - labelGap));
      AddLabel(overlay, StringTable.GetString550(), new PointF(RightPivot.X, rightBounds.Y - labelGap));
      AddLabel(overlay, StringTable.GetString370(), new PointF(CentrePivot.X, CentrePivot.Y - labelGap));
      // Created at the same anchor as the label above; UpdateView moves it beside the swing
      // centre.
      PeriodLabel = AddLabel(overlay, StringTable.GetString281(), new PointF(CentrePivot.X, CentrePivot.Y - labelGap));
    }

    /// <summary>
    /// Creates the child from the id template, sets three presentation attributes, then its
    /// endpoints.
    /// </summary>
    private SvgElement AddLine(SvgElement parent, PointF start, PointF end, string id) {
      SvgElement line = AddChild(parent, id);
      line.SetAttribute(StringTable.GetString154(), 2, false);
      line.SetAttribute(StringTable.GetString171(), StringTable.GetString1164(), false);
      line.SetAttribute(StringTable.GetString165(), 0.6f, false);
      SetLineEndpoints(line, start, end);
      return line;
    }

    /// <summary>
    /// The formatted template must produce a Text2 element, or the cast throws
    /// InvalidCastException; the label uses the theme font in bold, with its bottom centre on the
    /// anchor.
    /// </summary>
    private static SvgElement AddLabel(SvgElement parent, string text, PointF anchor) {
      Font font = new Font(Theme.FontFamilyName, (float)Theme.FontSizeNormal, FontStyle.Bold);
      Text2 label = (Text2)parent.AddChildFromXml(string.Format(StringTable.GetString1165(), text), -1);
      label.ApplyFont(font);
      label.AlignTo(anchor, ContentAlignment.BottomCenter, false);
      return label;
    }

    private static SvgElement AddChild(SvgElement parent, string id) {
      return parent.AddChildFromXml(string.Format(StringTable.GetString1166(), id), -1);
    }

    /// <summary>
    /// The span reading maps to PivotSpan pixels: with span 50 and PivotSpan 200, 25 units become
    /// 100 pixels.
    /// </summary>
    private float ToPixels(float value) {
      float span = Graph.GetValue(StringTable.GetString54());
      return value / span * PivotSpan;
    }

    private void SetLineEndpoints(SvgElement line, PointF start, PointF end) {
      line.Attributes.X1 = start.X;
      line.Attributes.Y1 = start.Y;
      line.Attributes.X2 = end.X;
      line.Attributes.Y2 = end.Y;
    }

    public override void UpdateView() {
      // Must run first, since SwingCentre and BobPosition used below come from it.
      UpdatePositions();
      SvgElement bob = Document.GetElementById(StringTable.GetString1154());
      SvgElement hanger = Document.GetElementById(StringTable.GetString1155());
      SvgElement leftLine = Document.GetElementById(StringTable.GetString1159());
      SvgElement rightLine = Document.GetElementById(StringTable.GetString1160());
      SvgElement bobLine = Document.GetElementById(StringTable.GetString1161());
      SetLineEndpoints(leftLine, LeftPivot, SwingCentre);
      SetLineEndpoints(rightLine, RightPivot, SwingCentre);
      SetLineEndpoints(bobLine, BobAnchor, BobPosition);
      // Clearing the transform keeps the previous frame's placement from carrying into the new
      // alignment.
      bob.Attributes.Transform = null;
      bob.AlignTo(BobPosition, ContentAlignment.TopCenter, true);
      hanger.Attributes.Transform = null;
      // Stretch of the hanger from the load reading; a normalized value of 0.5 gives 1.05.
      float hangerScale = Graph.GetVariableByName(StringTable.GetString52()).NormalizedValue() * 0.5f + 0.8f;
      hanger.ScaleBy(1f, hangerScale, false);
      // One pixel above the swing centre, so the hanger overlaps the rope joint.
      hanger.AlignTo(new PointF(SwingCentre.X, SwingCentre.Y - 1f), ContentAlignment.TopCenter, true);
      // Keeps only the area left of the right pivot and above the swing centre; the two grids and
      // the angle line share it.
      GraphicsPath clip = new GraphicsPath();
      clip.AddRectangle(new RectangleF(0f, 0f, RightPivot.X, SwingCentre.Y));
      float angle = ComputeBaseAngle();
      RightRope.Attributes.Transform = null;
      // Rotates about RightRopeEnd by the base angle minus 90, so a base angle of 15.5 gives -74.5
      // degrees.
      RightRope.Rotate(-90f + angle, RightRopeEnd, true);
      // Only the path held by RightRope is disposed before the new one replaces it; the same new
      // instance then goes to LeftRope and AngleArc.
      if (RightRope.ClipPath != null) {
        RightRope.ClipPath.Dispose();
      }
      RightRope.ClipPath = clip;
      LeftRope.ClipPath = clip;
      AngleArc.ClipPath = clip;
      PeriodLabel.Attributes.Transform = null;
      PeriodLabel.AlignTo(new PointF(SwingCentre.X, SwingCentre.Y - 10f), ContentAlignment.BottomRight, false);
    }

    private void UpdatePositions() {
      // With the defaults, the sag of about 6.93 units and the rope of about 25.94 units are
      // converted to pixels here.
      float sag = ToPixels(ComputeSag());
      SwingCentre = new PointF(CentrePivot.X, CentrePivot.Y + sag);
      float ropeLength = ToPixels(ComputeRopeLength());
      // Bob height is PivotSpanDouble less twice the rope in pixels, so a longer rope gives a
      // smaller Y.
      BobPosition = new PointF(BobAnchor.X, PivotSpanDouble - 2f * ropeLength);
    }

    /// <summary>
    /// Computes acos(c² / (2a²) - 1) for load c and arm a, cut to whole degrees. Example: 50 and 95
    /// give 2500 / 18050 - 1 ≈ -0.8615 and acos ≈ 149.5, which Convert.ToInt32 turns into 149.
    /// </summary>
    private float ComputeApexAngle() {
      float reading = Graph.GetValueByName(StringTable.GetString52());
      float arm = Graph.GetValue(StringTable.GetString1129());
      return Convert.ToInt32(Math.Acos(reading * reading / (2f * arm * arm) - 1f) * 180d / Math.PI);
    }

    /// <summary>
    /// Half of what remains of 180 degrees: (180 - 149) / 2 = 15.5.
    /// </summary>
    private float ComputeBaseAngle() {
      float apex = ComputeApexAngle();
      return (180f - apex) / 2f;
    }

    /// <summary>
    /// Half the span times the tangent of the base angle: 25 * tan 15.5° ≈ 6.93.
    /// </summary>
    private float ComputeSag() {
      float angle = ComputeBaseAngle();
      return Convert.ToSingle(Graph.GetValue(StringTable.GetString54()) / 2f * Math.Tan(angle * Math.PI / 180d));
    }

    /// <summary>
    /// Half the span over the cosine of the base angle: 25 / 0.9636 ≈ 25.94.
    /// </summary>
    private float ComputeRopeLength() {
      float angle = ComputeBaseAngle();
      return Convert.ToSingle(Graph.GetValue(StringTable.GetString54()) / 2f / Math.Cos(angle * Math.PI / 180d));
    }

    /// <summary>
    /// Load reading paired with the ratio column, drawn as points only.
    /// </summary>
    protected override Chart2 CreateSeries() {
      List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
      List<LineShape> shapes = new List<LineShape>();
      shapes.Add(LineShape.LINEAR);
      axes.Add(new KeyValuePair<string, string>(StringTable.GetString52(), StringTable.GetString1128()));
      Chart2 chart = new Chart2(axes, shapes);
      chart.Items[0].DrawLine = false;
      chart.Items[0].ShowIntercepts = false;
      return chart;
    }

    /// <summary>
    /// Both values scale load and arm by the same factor, so the ratio is load over arm whatever
    /// the span. Example with 50, 95 and span 50: height ≈ 0.0917, first ≈ 6.82, second ≈ 12.96,
    /// ratio ≈ 0.526.
    /// </summary>
    public override SweepTable CloneTable() {
      SweepTable table = Table.Clone();
      table.FillFirstVariable();
      int steps = table.CountSteps();
      float arm = Graph.GetValue(StringTable.GetString1129()) / 1000f;
      float span = Graph.GetValue(StringTable.GetString54());
      for (int i = 0; i < steps; i++) {
        float reading = table.GetResults()[StringTable.GetString52()][i] / 1000f;
        // The root stays real only while half the reading is below the arm; a sweep up to 130 with
        // the default arm of 95 stays inside.
        float height = (float)Math.Sqrt(arm * arm - Math.Pow(reading / 2f, 2d));
        float first = 0.5f * reading / height * span / 2f;
        float second = 0.5f * arm / height * span / 2f;
        // The ratio comes from the unrounded values, not from the rounded ones stored next.
        float ratio = first / second;
        table.GetResults()[StringTable.GetString1167()][i] = AcousticMath.RoundSignificant((double)first);
        table.GetResults()[StringTable.GetString1168()][i] = AcousticMath.RoundSignificant((double)second);
        table.GetResults()[StringTable.GetString1128()][i] = AcousticMath.RoundSignificant((double)ratio);
      }
      return table;
    }

    /// <summary>
    /// Four columns, the first being the swept reading; the sweep is set from 50 to 130 in steps of
    /// 20.
    /// </summary>
    protected override SweepTable CreateTable() {
      SweepTable table = new SweepTable();
      table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1131(), StringTable.GetString194(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString1167(), StringTable.GetString1169(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString1168(), StringTable.GetString1170(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString1128(), StringTable.GetString1171(), StringTable.GetString0(), 0f, ConstantGroup.None, false));
      table.SetMinValue(50f);
      table.SetMaxValue(130f);
      table.SetStepValue(20f);
      return table;
    }

    /// <summary>
    /// The reading runs from 50 to 150 in steps of 1, default 50; the others default to arm 95,
    /// gravity 10 in the Gravity group and span 50.
    /// </summary>
    protected override ExperimentSession CreateGraph() {
      ExperimentSession session = new ExperimentSession();
      ReadingItem reading = new ReadingItem(StringTable.GetString52(), StringTable.GetString1136(), StringTable.GetString194(), 50f, ConstantGroup.None, false);
      reading.Max = 150f;
      reading.Min = 50f;
      reading.Step = 1f;
      session.AddVariable(reading);
      session.VariableNames.Add(reading.Key);
      ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, ConstantGroup.Gravity, false);
      ReadingItem arm = new ReadingItem(StringTable.GetString1129(), StringTable.GetString1172(), StringTable.GetString194(), 95f, ConstantGroup.None, false);
      ReadingItem span = new ReadingItem(StringTable.GetString54(), StringTable.GetString1173(), StringTable.GetString1108(), 50f, ConstantGroup.None, true);
      session.AddVariable(arm);
      session.AddVariable(gravity);
      session.AddVariable(span);
      return session;
    }

    /// <summary>
    /// The grids are visible only while IsChanged is set.
    /// </summary>
    public override void OnChangedFlagSet() {
      RightRope.SetVisibility(IsChanged);
      LeftRope.SetVisibility(IsChanged);
    }

    /// <summary>
    /// Stores the reciprocal of the fitted slope, rounded, under key 0; a slope of 0.0105 gives
    /// about 95.2.
    /// </summary>
    public override Dictionary<int, float> GetExtraValues() {
      Dictionary<int, float> results = new Dictionary<int, float>();
      SweepTable table = CloneTable();
      LinearFit fit = Series.Items[0].BuildLinearFunction(table);
      results[0] = AcousticMath.RoundSignificant((double)(1f / fit.Slope()));
      return results;
    }
  }
}
