/*
 * Simulates a thin lens with the source element fixed. The lens and object elements move by the
 * object and image distances, and an inverted image shows clearly only near the lens-formula
 * prediction. BuildLayout records the fixed positions and the gap between lens and source, which
 * ToPixels treats as 100 units. UpdateView calls UpdatePositions to derive placement, intensity
 * and scale, then redraws. CloneTable computes the image distance and reciprocals for each swept
 * object distance, and GetExtraValues turns a line fit into a focal estimate.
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

internal partial class ThinLensExperiment3 : ExperimentBase {

public ThinLensExperiment3(string name) : base(name) {
scaleFactor = 1F;
IsHighlighted = false;
}

#region private methods

public override void BuildLayout() {
SvgElement lensElement = Document.GetElementById(StringTable.jqz());
SvgElement objectElement = Document.GetElementById(StringTable.jrb());
SvgElement sourceElement = Document.GetElementById(StringTable.jrp());
SvgElement imageElement = Document.GetElementById(StringTable.jth());
SvgElement clipElement = Document.GetElementById(StringTable.jrc());
RectangleF sourceBounds = sourceElement.GetBounds2();
objectBounds = objectElement.GetBounds2();
sourceLocation = sourceBounds.Location;
lensBounds = lensElement.GetBounds2();
// gapWidth spans from the lens's right edge to the source's left edge.
gapWidth = sourceBounds.X - lensBounds.Right;
leftLocation = lensBounds.Location;
rightLocation = objectBounds.Location;
labelPoint = clipElement.GetCenter();
System.Drawing.Drawing2D.GraphicsPath clipPath = new System.Drawing.Drawing2D.GraphicsPath();
clipPath.AddRectangle(clipElement.GetBounds2());
imageElement.ClipPath = clipPath;
}
#endregion

#region private methods
private float ToPixels(float value) {
return value * gapWidth / 100F;
}
#endregion

/// <summary>
/// UpdatePositions must set locations, intensity and scale before the elements are re-placed; each
/// transform is cleared first so updates do not stack.
/// </summary>
public override void UpdateView() {
UpdatePositions();
Document.GetRootElement().ResetComputedStyles();
SvgElement lensElement = Document.GetElementById(StringTable.jqz());
SvgElement sourceElement = Document.GetElementById(StringTable.jrp());
SvgElement objectElement = Document.GetElementById(StringTable.jrb());
SvgElement imageElement = Document.GetElementById(StringTable.jth());
lensElement.Attributes.Transform = null;
lensElement.AlignTo(leftLocation, ContentAlignment.TopRight, false);
objectElement.Attributes.Transform = null;
objectElement.AlignTo(rightLocation, ContentAlignment.TopRight, false);
imageElement.SetAttribute(StringTable.GetString146(), intensity, true);
imageElement.SetAttribute(StringTable.GetString155(), intensity, true);
imageElement.Attributes.Transform = null;
imageElement.ScaleBy(scaleFactor, scaleFactor, false);
imageElement.AlignTo(labelPoint, ContentAlignment.MiddleCenter, true);
imageElement.Rotate(180F, labelPoint, true);
}

private void UpdatePositions() {
float objectDistance = Graph.GetValueByName(StringTable.jrd());
float imageDistance = Graph.GetValueByName(StringTable.GetString125());
float focalLength = Graph.GetValue(StringTable.jre());
float objectOffset = ToPixels(objectDistance);
float imageOffset = ToPixels(imageDistance);
// UpdateView aligns each element's top-right corner here. The lens's right edge then sits the
// object distance left of the source, and the object element's right edge sits the image distance
// right of it.
leftLocation = new PointF(sourceLocation.X - objectOffset, lensBounds.Y);
rightLocation = new PointF(sourceLocation.X + imageOffset, objectBounds.Y);
float epsilon = 1E-05F;
// Lens formula q = f p / (p - f); the epsilon keeps the denominator non-zero when p equals f. f 11
// and p 20 give 24.44.
float expected = focalLength * objectDistance / (objectDistance - focalLength + epsilon);
// A negative prediction, as when p is below f, shows no image; otherwise intensity fades linearly
// to 0 at 2 units off.
if (expected < 0) {
intensity = 0;
} else {
intensity = 1 - Math.Min(1, Math.Abs(expected - imageDistance) / 2F);
}
// Scale is the ratio of image distance to object distance.
scaleFactor = imageDistance / objectDistance;
}

#region protected methods
protected override Chart2 CreateSeries() {
List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
List<LineShape> shapes = new List<LineShape>();
shapes.Add(LineShape.LINEAR);
axes.Add(new KeyValuePair<string, string>(StringTable.jti(), StringTable.jtj()));
return new Chart2(axes, shapes);
}

public override SweepTable CloneTable() {
SweepTable table = Table.Clone();
// Thin lens formula 1/f = 1/p + 1/q computation for every data sample
table.FillFirstVariable();
int steps = table.CountSteps();
float focalLength = Graph.GetValue(StringTable.jre());
for (int index = 0; index < steps; index++) {
float objectDistance = table.GetResults()[StringTable.jrd()][index];
// f 11 and p 20 give q = 24.44, 1/p = 0.05 and 1/q = 0.0409.
float imageDistance = 1 / (1 / focalLength - 1 / objectDistance);
float objectInverse = 1 / objectDistance;
float imageInverse = 1 / imageDistance;
table.GetResults()[StringTable.GetString125()][index] = AcousticMath.RoundSignificant(imageDistance);
table.GetResults()[StringTable.jti()][index] = AcousticMath.RoundSignificant(objectInverse);
table.GetResults()[StringTable.jtj()][index] = AcousticMath.RoundSignificant(imageInverse);
}
return table;
}

/// <summary>
/// Four columns, each starting at zero, swept from 20 to 40 in steps of 5.
/// </summary>
protected override SweepTable CreateTable() {
SweepTable template = new SweepTable();
template.AddVariable(new ReadingItem(StringTable.jrd(), StringTable.jrh(), StringTable.jkp(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.GetString125(), StringTable.jri(), StringTable.jkp(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jti(), StringTable.jtk(), StringTable.jtf(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jtj(), StringTable.jtl(), StringTable.jtf(), 0F, ConstantGroup.None, false));
template.SetMinValue(20);
template.SetMaxValue(40);
template.SetStepValue(5);
return template;
}

/// <summary>
/// Object and image distances are listed with their ranges; focal length, default 11, is added but
/// not listed.
/// </summary>
protected override ExperimentSession CreateGraph() {
ExperimentSession session = new ExperimentSession();
ReadingItem objectDistance = new ReadingItem(StringTable.jrd(), StringTable.jrh(), StringTable.jkp(), 20F, ConstantGroup.None, false);
objectDistance.Max = 80;
objectDistance.Min = 15;
objectDistance.Step = 0.1F;
session.AddVariable(objectDistance);
session.VariableNames.Add(objectDistance.Key);
ReadingItem imageDistance = new ReadingItem(StringTable.GetString125(), StringTable.jri(), StringTable.jkp(), 10F, ConstantGroup.None, false);
imageDistance.Max = 80;
imageDistance.Min = 12;
imageDistance.Step = 0.1F;
session.AddVariable(imageDistance);
session.VariableNames.Add(imageDistance.Key);
ReadingItem focalLength = new ReadingItem(StringTable.jre(), StringTable.jrl(), StringTable.jkp(), 11F, ConstantGroup.None, false);
session.AddVariable(focalLength);
return session;
}
#endregion

#region output
/// <summary>
/// If the fit runs over CloneTable's reciprocal columns, the points lie on 1/q = 1/f - 1/p, whose
/// x- and y-intercepts both equal 1/f. Their average is reported first and its reciprocal second,
/// so f 11 gives about 0.0909 and 11.
/// </summary>
public override Dictionary<int, float> GetExtraValues() {
Dictionary<int, float> results = new Dictionary<int, float>();
SweepTable table = CloneTable();
LinearFit fit = Series.Items[0].BuildLinearFunction(table);
float average = (fit.XIntercept() + fit.Intercept()) / 2;
results[0] = AcousticMath.RoundSignificant(average);
results[1] = AcousticMath.RoundSignificant(1 / average);
return results;
}
#endregion
}

}
