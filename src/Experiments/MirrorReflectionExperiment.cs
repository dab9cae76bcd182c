/*
 * Draws a mirror-reflection setup on an SVG document and tabulates angle and ratio readings across
 * a swept parameter. BuildLayout runs once. It measures fixed elements, adds lines, labels and two
 * hidden dial instruments, and stores the center, aperture and anchor points that later calls
 * reuse. UpdateView must come after it: it calls ComputeGeometry to turn the current graph values
 * into ray ends, arc points and marks, then moves each stored element onto them. CloneTable fills
 * derived columns for each sweep row, and GetExtraValues fits a line through them and reports a
 * scaled slope.
 */
using Acoustics.Charting;
using System;
using System.Collections.Generic;
using System.Drawing;
using Controls;
using App.Controls;
using App.Text;
using System.Linq;
using System.Windows.Forms;
using Experiment;

namespace Experiments {

internal partial class MirrorReflectionExperiment : ExperimentBase {

/// <summary>
/// The three ratios are fractions of half the aperture width, which ComputeGeometry uses as the
/// inner, middle and outer radii.
/// </summary>
public MirrorReflectionExperiment(string name) : base(name) {
innerRatio = 0.5F;
middleRatio = 0.3F;
outerRatio = 0.9F;
IsHighlighted = true;
}

public override void BuildLayout() {
SvgElement source = Document.GetElementById(StringTable.jrm());
SvgElement aperture = Document.GetElementById(StringTable.jrp());
Document.GetElementById(StringTable.jro());
SvgElement pointer = Document.GetElementById(StringTable.jsz());
// sourceBounds supplies the center point and the vertical extent that the aperture rectangle takes
// over; the aperture keeps only its own width, centered horizontally on the source.
sourceBounds = source.GetBounds2();
RectangleF apertureRect = aperture.GetBounds2();
center = new PointF(sourceBounds.X + sourceBounds.Width / 2F, sourceBounds.Y + sourceBounds.Height / 2F);
apertureBounds = new RectangleF(center.X - apertureRect.Width / 2F, sourceBounds.Y, apertureRect.Width, sourceBounds.Height);
leftPoint = new PointF(apertureBounds.X, center.Y);
rightPoint = new PointF(apertureBounds.Right, center.Y);
// The bottom point's Y is 0.95 times the aperture's bottom coordinate, so a bottom at 200 gives
// 190.
bottomPoint = new PointF(center.X, apertureBounds.Bottom * 0.95F);
SvgElement root = Document.GetRootElement();
aperture.AlignTo(center, ContentAlignment.BottomCenter, true);
// Both of these lines are set once here; only elements kept in fields are moved again by
// UpdateView.
SetLineEndpoints(AddOptionalBold(source, false, StringTable.ixz()), center, bottomPoint);
SetLineEndpoints(AddOptionalBold(source, false, StringTable.ixz()), apertureBounds.Location, new PointF(leftPoint.X, apertureBounds.Bottom));
AddBoldLabel(source, StringTable.GetString369(), leftPoint, ContentAlignment.MiddleRight);
AddBoldLabel(source, StringTable.iif(), rightPoint, ContentAlignment.MiddleLeft);
AddBoldLabel(source, StringTable.jsh(), bottomPoint, ContentAlignment.TopCenter);
AddBoldLabel(source, StringTable.jta(), new PointF(center.X, center.Y - apertureRect.Height), ContentAlignment.BottomCenter);
// These lines and labels start at placeholder spots and get their real positions on each
// UpdateView.
ray1Label = AddOptionalBold(source, false, StringTable.jrq());
ray2Label = AddOptionalBold(source, false, StringTable.jrq());
incidentLabel = AddBoldLabel(source, StringTable.ipd(), leftPoint, ContentAlignment.BottomCenter);
reflectedLabel = AddBoldLabel(source, StringTable.jsm(), leftPoint, ContentAlignment.BottomCenter);
leftArcLabel = AddBoldLabel(source, StringTable.jrr(), leftPoint, ContentAlignment.BottomCenter);
rightArcLabel = AddBoldLabel(source, StringTable.jrs(), leftPoint, ContentAlignment.BottomCenter);
leftEdgeLabel = AddBoldLabel(source, StringTable.jrt(), leftPoint, ContentAlignment.BottomCenter);
rightEdgeLabel = AddBoldLabel(source, StringTable.jru(), leftPoint, ContentAlignment.BottomCenter);
centerLabelA = AddPositionedText(source, StringTable.jrv(), center, 6F);
centerLabelB = AddPositionedText(source, StringTable.jrw(), center, 6F);
centerLabelC = AddPositionedText(source, StringTable.jrx(), center, 6F);
centerLabelD = AddPositionedText(source, StringTable.jry(), center, 6F);
RectangleF pointerBounds = pointer.GetBounds2();
// The pointer tip is taken from the bounds before alignment, 6 units above the pointer's bottom,
// on the center line.
anchor = new PointF(center.X, pointerBounds.Y);
PointF pointerTip = new PointF(anchor.X, pointerBounds.Bottom - 6F);
pointer.AlignTo(anchor, ContentAlignment.TopCenter, false);
// From here on anchor is the tip: ComputeGeometry measures the arc marks from it and UpdateView
// starts the title line there.
anchor = pointerTip;
pointerBounds = pointer.GetTransformedPath().GetBounds();
// The clip rectangle is inset 4 units on each side and covers the lower three quarters less 4, so
// pointer bounds (0, 0, 40, 80) give (4, 20, 32, 56).
RectangleF clipBounds = new RectangleF(pointerBounds.X + 4F, pointerBounds.Y + pointerBounds.Height * 1F / 4F, pointerBounds.Width - 8F, pointerBounds.Height * 3F / 4F - 4F);
clipItem = AddFrameRectangle(root, clipBounds);
System.Drawing.Drawing2D.GraphicsPath clipPath = new System.Drawing.Drawing2D.GraphicsPath();
clipPath.AddRectangle(clipBounds);
clipItem.ClipPath = clipPath;
titleLabel = AddOptionalBold(root, false, StringTable.jrq());
upperItem = AddTextLabel(root, StringTable.jrv());
lowerItem = AddTextLabel(root, StringTable.jrw());
upperSize = upperItem.GetBounds2().Size;
lowerItem.AlignTo(anchor, ContentAlignment.BottomCenter, true);
// Two dial instruments come from the same definition and start hidden; OnChangedFlagSet shows them
// and UpdateView rotates them at the ray ends.
leftGraphic = (ArcDialScale)(object)ApparatusDefinition.CreateInstrument(StringTable.jdf());
rightGraphic = (ArcDialScale)(object)ApparatusDefinition.CreateInstrument(StringTable.jdf());
leftGraphic.Canvas.GetRootElement().SetVisibility(false);
rightGraphic.Canvas.GetRootElement().SetVisibility(false);
Annotations.Add(rightGraphic.Canvas.GetRootElement());
Annotations.Add(leftGraphic.Canvas.GetRootElement());
leftGraphic.SetLabelsScale(0.15F);
rightGraphic.SetLabelsScale(0.15F);
}

public override void UpdateView() {
// ComputeGeometry must run before any placement below, because it sets every point these calls
// read.
Document.GetRootElement().ResetComputedStyles();
SvgElement mirror = Document.GetElementById(StringTable.jro());
ComputeGeometry();
SetLineEndpoints(ray1Label, incidentEnd, center);
SetLineEndpoints(ray2Label, reflectedEnd, normalEnd);
// Clearing the transform makes the next alignment absolute instead of stacking on the previous
// position.
incidentLabel.Attributes.Transform = null;
incidentLabel.AlignTo(new PointF(incidentEnd.X - 10F, incidentEnd.Y), ContentAlignment.MiddleRight, true);
reflectedLabel.AlignTo(new PointF(reflectedEnd.X - 10F, reflectedEnd.Y), ContentAlignment.MiddleRight, true);
leftArcLabel.AlignTo(new PointF(arcPointA.X + 6F, arcPointA.Y + 6F), ContentAlignment.TopLeft, true);
rightArcLabel.AlignTo(new PointF(arcPointB.X + 6F, arcPointB.Y + 6F), ContentAlignment.TopLeft, true);
leftEdgeLabel.AlignTo(new PointF(arcPointC.X - 6F, arcPointC.Y + 6F), ContentAlignment.TopRight, true);
rightEdgeLabel.AlignTo(new PointF(arcPointD.X - 6F, arcPointD.Y + 6F), ContentAlignment.TopRight, true);
centerLabelA.AlignTo(arcPointA, ContentAlignment.MiddleCenter, true);
centerLabelB.AlignTo(arcPointB, ContentAlignment.MiddleCenter, true);
centerLabelC.AlignTo(arcPointC, ContentAlignment.MiddleCenter, true);
centerLabelD.AlignTo(arcPointD, ContentAlignment.MiddleCenter, true);
float mirrorAngle = Graph.GetValueByName(StringTable.jro());
// The mirror is re-placed from scratch: centered on the normal end, then rotated by the same
// degree value that ComputeGeometry converts to radians for that end.
mirror.Attributes.Transform = null;
mirror.AlignTo(normalEnd, ContentAlignment.MiddleCenter, true);
mirror.Rotate(mirrorAngle, normalEnd, true);
lowerItem.Attributes.Transform = null;
SetLineEndpoints(titleLabel, anchor, arcMarkC);
upperItem.AlignTo(arcMarkA, ContentAlignment.BottomCenter, true);
lowerItem.AlignTo(arcMarkB, ContentAlignment.BottomCenter, true);
leftGraphic.RotateDial(incidentEnd, 0.3F, 90F);
rightGraphic.RotateDial(reflectedEnd, 0.3F, 90F);
}

#region private methods
/// <summary>
/// Turns the current graph values into the points UpdateView places elements on, in SVG coordinates
/// where y grows downward.
/// </summary>
private void ComputeGeometry() {
float height = Graph.GetValue(StringTable.GetString53());
float focal = Graph.GetValueByName(StringTable.GetString247());
// The incident end lies below the left point by the focal value scaled to the aperture width.
float offset = ScaleToWidth(focal);
incidentEnd = new PointF(leftPoint.X, leftPoint.Y + offset);
// Ray angle in degrees: height 20 and focal 10 give atan2(10, 10) = 45.
float angle = (float)(Math.Atan2(height / 2, focal) * 180 / Math.PI);
angleDegrees = angle;
float innerRadius = innerRatio * apertureBounds.Width / 2;
float middleRadius = middleRatio * apertureBounds.Width / 2;
float complement = 90 - angle;
// Arc points A and B sit left of center at the inner and middle radii, dropped by tan(90 - angle)
// times the radius; at 45 degrees the drop equals the radius.
arcPointA = new PointF(center.X - innerRadius, center.Y + (float)Math.Tan(complement * Math.PI / 180) * innerRadius);
arcPointB = new PointF(center.X - middleRadius, center.Y + (float)Math.Tan(complement * Math.PI / 180) * middleRadius);
// The graph value is in degrees (5 to 30 per CreateGraph) and is turned into radians for the
// trigonometry.
float normalAngle = Graph.GetValueByName(StringTable.jro()) * 3.1415927F / 180F;
float outerRadius = outerRatio * apertureBounds.Width / 2;
normalEnd = new PointF(center.X + outerRadius * (float)Math.Cos(normalAngle), center.Y + outerRadius * (float)Math.Sin(normalAngle));
arcPointC = new PointF(center.X + 0.3F * outerRadius * (float)Math.Cos(normalAngle), center.Y + 0.3F * outerRadius * (float)Math.Sin((normalAngle)));
arcPointD = new PointF(center.X + 0.6F * outerRadius * (float)Math.Cos(normalAngle), center.Y + 0.6F * outerRadius * (float)Math.Sin(normalAngle));
// The reflected end shares the incident end's X and rises above the left point by half the
// aperture width times tan(normal angle).
reflectedEnd = new PointF(incidentEnd.X, leftPoint.Y - apertureBounds.Width * 0.5F * (float)Math.Tan(normalAngle));
complementAngle = 90 - angle;
// Deviation is the normal angle minus (90 - ray angle), in radians. A deviation of pi/4 gives
// deviationScale 1. Zero deviation collapses marks A and B onto the anchor and puts C straight
// above it.
double deviation = normalAngle - complementAngle * Math.PI / 180;
float deviationScale = (float)(Math.Abs(deviation) * 4 / Math.PI);
float quarterWidth = apertureBounds.Width / 4;
float slope = (float)Math.Tan(deviation);
// Marks rise from the anchor by fractions of the quarter width and shift sideways by slope times
// that rise. A 45 degree ray angle with a 30 degree normal gives deviation -15 degrees, scale
// 0.333 and slope -0.268.
arcMarkA = new PointF(anchor.X - 0.7F * deviationScale * quarterWidth * slope, anchor.Y - 0.7F * deviationScale * quarterWidth);
arcMarkB = new PointF(anchor.X - 0.2F * deviationScale * quarterWidth * slope, anchor.Y - 0.2F * deviationScale * quarterWidth);
arcMarkC = new PointF(anchor.X - 0.5F * quarterWidth * slope, anchor.Y - 0.5F * quarterWidth);
}
#endregion

#region protected methods
/// <summary>
/// One linear series over the column pair keyed by jcb and jtb, which CloneTable fills.
/// </summary>
protected override Chart2 CreateSeries() {
List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
List<LineShape> shapes = new List<LineShape>();
shapes.Add(LineShape.LINEAR);
axes.Add(new KeyValuePair<string, string>(StringTable.jcb(), StringTable.jtb()));
return new Chart2(axes, shapes);
}

/// <summary>
/// Works on Table.Clone() after FillFirstVariable, then derives power, angle and ratio from each
/// row's focal value.
/// </summary>
public override SweepTable CloneTable() {
SweepTable table = Table.Clone();
table.FillFirstVariable();
int steps = table.CountSteps();
float halfHeight = Graph.GetValue(StringTable.GetString53()) / 2; // h/2
for (int count = 0; count < steps; count++) {
float focal = table.GetResults()[StringTable.GetString247()][count];
// ratio equals halfHeight times power, so the (power, ratio) pairs lie on a line of slope
// halfHeight. halfHeight 10 and focal 2 give power 0.5, ratio 5 and angle atan(5) = 78.69 degrees.
float power = 1 / focal;
float ratio = halfHeight / focal;
float angle = (float)(Math.Atan2(halfHeight, focal) * 180 / Math.PI);
table.GetResults()[StringTable.jcb()][count] = AcousticMath.RoundSignificant(power);
// The same rounded angle goes into three columns.
table.GetResults()[StringTable.jir()][count] = AcousticMath.RoundSignificant(angle);
table.GetResults()[StringTable.jjx()][count] = AcousticMath.RoundSignificant(angle);
table.GetResults()[StringTable.jjm()][count] = AcousticMath.RoundSignificant(angle);
table.GetResults()[StringTable.jtb()][count] = AcousticMath.RoundSignificant(ratio);
}
return table;
}

/// <summary>
/// Six columns, each starting at zero, with sweep bounds 1 to 5 in steps of 1.
/// </summary>
protected override SweepTable CreateTable() {
SweepTable template = new SweepTable();
template.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.jnc(), StringTable.jkp(), 0.0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jir(), StringTable.jtc(), StringTable.jky(), 0.0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jjx(), StringTable.jtd(), StringTable.jky(), 0.0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jjm(), StringTable.jte(), StringTable.jky(), 0.0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jcb(), StringTable.jcb(), StringTable.jtf(), 0.0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jtb(), StringTable.jtb(), StringTable.GetString0(), 0.0F, ConstantGroup.None, false));
template.SetMinValue(1);
template.SetMaxValue(5);
template.SetStepValue(1);
return template;
}

/// <summary>
/// The focal and angle variables are listed in VariableNames with their ranges; the height
/// variable, default 20, is added to the session but not listed.
/// </summary>
protected override ExperimentSession CreateGraph() {
ExperimentSession session = new ExperimentSession();
ReadingItem focal = new ReadingItem(StringTable.GetString247(), StringTable.jnc(), StringTable.jkp(), 1, ConstantGroup.None, false);
focal.Max = 6;
focal.Min = 1;
focal.Step = 0.1F;
session.AddVariable(focal);
session.VariableNames.Add(focal.Key);
ReadingItem angle = new ReadingItem(StringTable.jro(), StringTable.jsc(), StringTable.jky(), 10F, ConstantGroup.None, false);
angle.Max = 30;
angle.Min = 5;
angle.Step = 0.1F;
session.AddVariable(angle);
session.VariableNames.Add(angle.Key);
ReadingItem height = new ReadingItem(StringTable.GetString53(), StringTable.jtg(), StringTable.jkp(), 20, ConstantGroup.None, true);
session.AddVariable(height);
return session;
}
#endregion

#region private methods
/// <summary>
/// Divides by the height graph value and multiplies by the aperture width, so value 5, height 20
/// and width 200 give 50.
/// </summary>
private float ScaleToWidth(float value) {
float height = Graph.GetValue(StringTable.GetString53());
// proportion of length and height in experiment screen
return value / height * apertureBounds.Width;
}
#endregion

/// <summary>
/// The dials follow IsChanged: shown when it is true, hidden when it is false.
/// </summary>
public override void OnChangedFlagSet() {
leftGraphic.Canvas.GetRootElement().SetVisibility(IsChanged);
rightGraphic.Canvas.GetRootElement().SetVisibility(IsChanged);
}

#region output
/// <summary>
/// Doubles the fitted slope of the first series over CloneTable's rows. If the fit runs over the
/// (power, ratio) pairs, the slope is halfHeight, so height 20 gives 10 times 2 = 20.
/// </summary>
public override Dictionary<int, float> GetExtraValues() {
Dictionary<int, float> results = new Dictionary<int, float>();
SweepTable table = CloneTable();
LinearFit fit = Series.Items[0].BuildLinearFunction(table);
results[0] = AcousticMath.RoundSignificant(fit.Slope() * 2);
return results;
}
#endregion
}

}
