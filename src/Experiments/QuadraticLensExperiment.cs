/*
 * Simulates finding the two lens positions that form a sharp image between two ends a set distance
 * apart, and tabulates values whose fit yields the focal length. BuildLayout measures the gap
 * between the left and right elements once; ToPixels treats that gap as 100 units. UpdateView
 * calls UpdatePositions, which moves the right end and the arrow. It then compares the current
 * split with the nearer of the two solutions from SolveImageDistances and sets image intensity and
 * magnification before the image is redrawn.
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

internal partial class QuadraticLensExperiment : ExperimentBase {

public QuadraticLensExperiment(string name) : base(name) {
magnification = 1F;
IsHighlighted = false;
}

public override void BuildLayout() {
SvgElement leftElement = Document.GetElementById(StringTable.jqz());
SvgElement arrowElement = Document.GetElementById(StringTable.jra());
SvgElement rightElement = Document.GetElementById(StringTable.jrb());
SvgElement imageElement = Document.GetElementById(StringTable.GetString49());
SvgElement clipElement = Document.GetElementById(StringTable.jrc());
Document.GetElementById(StringTable.jsf());
SvgElement labelElement = Document.GetElementById(StringTable.jsg());
RectangleF arrowBounds = arrowElement.GetBounds2();
leftBounds = leftElement.GetBounds2();
rightBounds = rightElement.GetBounds2();
// gapWidth is the pixel span that ToPixels treats as 100 units, so with a gap of 400 a value of 50
// becomes 200.
gapWidth = rightBounds.X - leftBounds.Right;
// The arrow starts mid-gap on its own bottom line; UpdatePositions later changes only its X.
arrowPoint = new PointF(leftBounds.Right + gapWidth / 2F, arrowBounds.Bottom);
arrowElement.AlignTo(arrowPoint, ContentAlignment.BottomCenter, false);
leftLocation = leftBounds.Location;
rightLocation = rightBounds.Location;
labelPoint = labelElement.GetCenter();
System.Drawing.Drawing2D.GraphicsPath clipPath = new System.Drawing.Drawing2D.GraphicsPath();
clipPath.AddRectangle(clipElement.GetBounds2());
imageElement.ClipPath = clipPath;
}

#region private methods
private float ToPixels(float value) {
return value * gapWidth / 100F;
}
#endregion

public override void UpdateView() {
UpdatePositions();
Document.GetRootElement().ResetComputedStyles();
Document.GetElementById(StringTable.jqz());
SvgElement arrowElement = Document.GetElementById(StringTable.jra());
SvgElement rightElement = Document.GetElementById(StringTable.jrb());
SvgElement imageElement = Document.GetElementById(StringTable.GetString49());
// Transforms are cleared before each alignment and scale so that placements do not build up across
// updates.
arrowElement.Attributes.Transform = null;
arrowElement.AlignTo(arrowPoint, ContentAlignment.BottomCenter, false);
rightElement.Attributes.Transform = null;
rightElement.AlignTo(rightLocation, ContentAlignment.TopLeft, false);
imageElement.SetAttribute(StringTable.GetString146(), intensity, true);
imageElement.SetAttribute(StringTable.GetString155(), intensity, true);
imageElement.Attributes.Transform = null;
// The image is scaled by magnification, turned 180 degrees about the label point to appear
// inverted, then centered there.
imageElement.ScaleBy(magnification, magnification, false);
imageElement.Rotate(180F, labelPoint, true);
imageElement.AlignTo(labelPoint, ContentAlignment.MiddleCenter, true);
}

private void UpdatePositions() {

float distance = Graph.GetValueByName(StringTable.iwq());
float position = Graph.GetValueByName(StringTable.GetString53());
float focalLength = Graph.GetValue(StringTable.jre());
float[] solutions = SolveImageDistances();
float distanceOffset = ToPixels(distance);
float positionOffset = ToPixels(position);
rightLocation = new PointF(leftBounds.Right + distanceOffset, rightBounds.Y);
arrowPoint = new PointF(leftBounds.Right + positionOffset, arrowPoint.Y);
// The arrow splits the distance into an object part (position) and an image part (the rest).
float imageDistance = distance - position;
float objectDistance = position;
float expected = 0;
// The solution whose object distance is nearer the current position supplies the expected image
// distance.
if (Math.Abs(position - solutions[0]) < Math.Abs(position - solutions[2])) {
expected = solutions[1];
} else {
expected = solutions[3];
}
if (expected < 0 && imageDistance <= 0.0F) {
intensity = 0;
} else {
// Intensity is 1 at an exact match and falls linearly to 0 once the image distance is 1.5 units
// off.
intensity = 1 - Math.Min(1, Math.Abs(expected - imageDistance) / 1.5F);
}
magnification = imageDistance / objectDistance;
}

/// <summary>
/// Solves p^2 - D p + f D = 0, giving the object distances p for which p and D - p satisfy 1/p +
/// 1/(D - p) = 1/f. D 100 and f 11.5 give p of 13.26 and 86.74, with images 86.74 and 13.26. When D
/// is below 4f, Math.Sqrt returns NaN.
/// </summary>
private float[] SolveImageDistances() {
float distance = Graph.GetValueByName(StringTable.iwq());
float focalLength = Graph.GetValue(StringTable.jre());
float nearObject = Convert.ToSingle(distance - Math.Sqrt(distance * distance - 4 * focalLength * distance)) / 2F;
float farObject = Convert.ToSingle(distance + Math.Sqrt(distance * distance - 4 * focalLength * distance)) / 2F;
float nearImage = distance - nearObject;
float farImage = distance - farObject;
return new float[] {
nearObject,
nearImage,
farObject,
farImage
};
}

protected override Chart2 CreateSeries() {
List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
List<LineShape> shapes = new List<LineShape>();
shapes.Add(LineShape.LINEAR);
axes.Add(new KeyValuePair<string, string>(StringTable.iwq(), StringTable.jsm()));
return new Chart2(axes, shapes);
}

/// <summary>
/// For each swept distance D both roots are taken again. Their separation squared is D^2 - 4fD, so
/// the last column, D^2 minus that, is 4fD: linear in D with slope 4f. D 100 and f 11.5 give
/// separation 73.48, squared 5400, and 4600.
/// </summary>
public override SweepTable CloneTable() {
SweepTable table = Table.Clone();
table.FillFirstVariable();

int steps = table.CountSteps();
float focalLength = Graph.GetValue(StringTable.jre());
for (int index = 0; index < steps; index++) {
float find = table.GetResults()[StringTable.iwq()][index];
float find2 = find * find;
float dputx = (find + Convert.ToSingle(Math.Sqrt(find * find - 4 * focalLength * find))) / 2;
float doutx = (find - Convert.ToSingle(Math.Sqrt(find * find - 4 * focalLength * find))) / 2;
float sep = Math.Abs(dputx - doutx);
float sep2 = sep * sep;
float eff = find2 - sep2;
table.GetResults()[StringTable.jsn()][index] = AcousticMath.RoundSignificant(find2);
table.GetResults()[StringTable.jso()][index] = AcousticMath.RoundSignificant(dputx);
table.GetResults()[StringTable.jsp()][index] = AcousticMath.RoundSignificant(doutx);
table.GetResults()[StringTable.GetString54()][index] = AcousticMath.RoundSignificant(sep);
table.GetResults()[StringTable.jsq()][index] = AcousticMath.RoundSignificant(sep2);
table.GetResults()[StringTable.jsm()][index] = AcousticMath.RoundSignificant(eff);
}

return table;
}

/// <summary>
/// Seven columns, each starting at zero, swept from 55 to 100 in steps of 10.
/// </summary>
protected override SweepTable CreateTable() {
SweepTable template = new SweepTable();
template.AddVariable(new ReadingItem(StringTable.iwq(), StringTable.jsr(), StringTable.jkp(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jsn(), StringTable.jss(), StringTable.joa(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jso(), StringTable.jst(), StringTable.jkp(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jsp(), StringTable.jsu(), StringTable.jkp(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.GetString54(), StringTable.jsv(), StringTable.jkp(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jsq(), StringTable.jsw(), StringTable.joa(), 0F, ConstantGroup.None, false));
template.AddVariable(new ReadingItem(StringTable.jsm(), StringTable.jsx(), StringTable.joa(), 0F, ConstantGroup.None, false));
template.SetMinValue(55);
template.SetMaxValue(100);
template.SetStepValue(10);
return template;
}

/// <summary>
/// Distance and position are listed in VariableNames with their ranges; focal length, default 11.5,
/// is added but not listed.
/// </summary>
protected override ExperimentSession CreateGraph() {
ExperimentSession session = new ExperimentSession();
ReadingItem distance = new ReadingItem(StringTable.iwq(), StringTable.jsr(), StringTable.jkp(), 100F, ConstantGroup.None, false);
distance.Max = 100;
distance.Min = 50;
distance.Step = 0.1F;
session.AddVariable(distance);
session.VariableNames.Add(distance.Key);
ReadingItem position = new ReadingItem(StringTable.GetString53(), StringTable.jsy(), StringTable.jkp(), 50F, ConstantGroup.None, false);
position.Max = 90;
position.Min = 10;
position.Step = 0.1F;
session.AddVariable(position);
session.VariableNames.Add(position.Key);
ReadingItem focalLength = new ReadingItem(StringTable.jre(), StringTable.jrl(), StringTable.jkp(), 11.5F, ConstantGroup.None, false);
session.AddVariable(focalLength);
return session;
}

/// <summary>
/// If the fit runs over the (distance, last column) pairs, dividing the slope by 4 recovers f: 4600
/// / 100 = 46, and 46 / 4 = 11.5.
/// </summary>
public override Dictionary<int, float> GetExtraValues() {
Dictionary<int, float> results = new Dictionary<int, float>();
SweepTable table = CloneTable();
LinearFit fit = Series.Items[0].BuildLinearFunction(table);
results[0] = AcousticMath.RoundSignificant(fit.Slope() / 4);
return results;
}
}

}
