/*
 * Draws a spring stretched by a hanging load against a ruler, and builds the sweep table, chart
 * and fitted result for a study of load against extension. BuildLayout replaces the ruler
 * element's children with a generated grid and records the bounds that UpdateView scales from, so
 * it must run first. UpdateView and CloneTable use the same extension formula, so the drawing and
 * the table agree for any load. GetExtraValues fits a line through the cloned rows.
 */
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
  class MassSpringExperiment : ExperimentBase {

    private float TopHeight;
    /// <summary>
    /// Bounds of the ruler element; UpdateView lays 100 length units over its height.
    /// </summary>
    private RectangleF ScaleRect;
    /// <summary>
    /// Bounds of the element fetched as the spring; its top edge stays fixed while it is stretched.
    /// </summary>
    private RectangleF WeightRect;
    /// <summary>
    /// Bounds of the marker element, used to centre the marker on the spring's lower end.
    /// </summary>
    private RectangleF SpringRect;

    public MassSpringExperiment(string tag)
      : base(tag) {
      IsReady = false;
    }

    public override void BuildLayout() {
      SvgElement ruler = Document.GetElementById(StringTable.GetString1174());
      ScaleRect = ruler.GetBounds2();
      string gridPath = GridAxis.BuildGridPath(ScaleRect, StringTable.GetString0(), false, 5, 100);
      // Removing the existing children makes the generated grid the only content, so repeated
      // layout passes do not stack grids.
      ruler.Children.Clear();
      ruler.AddChildFromXml(gridPath, -1);
      SvgElement mass = Document.GetElementById(StringTable.GetString1175());
      SvgElement spring = Document.GetElementById(StringTable.GetString1176());
      SvgElement marker = Document.GetElementById(StringTable.GetString253());
      TopHeight = mass.GetBounds2().Height;
      WeightRect = spring.GetBounds2();
      SpringRect = marker.GetBounds2();
    }

    public override void UpdateView() {
      float stiffness = Graph.GetVariable(StringTable.GetString676()).Value;
      float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
      SvgElement mass = Document.GetElementById(StringTable.GetString1175());
      SvgElement spring = Document.GetElementById(StringTable.GetString1176());
      SvgElement marker = Document.GetElementById(StringTable.GetString253());
      float load = Graph.GetValueAt(0);
      // A wider range than in the forced oscillator: a normalized value of 0.5 gives 1.0.
      float massScale = Graph.GetVariableAt(0).NormalizedValue() * 1.2f + 0.4f;
      float restLength = Graph.GetVariable(StringTable.GetString1177()).Value;
      // At zero load the mass is hidden and keeps its previous transform.
      mass.SetVisibility(load > 0f);
      if (load > 0f) {
        Matrix massMatrix = new Matrix();
        // The appended shift of (1 - s) * Y keeps the top edge fixed: with s = 1.3 and Y = 50, y =
        // 50 maps to 65 - 15 = 50.
        massMatrix.Scale(1f, massScale);
        massMatrix.Translate(0f, (1f - massScale) * mass.GetBounds2().Y, MatrixOrder.Append);
        mass.Attributes.Transform = massMatrix;
      }
      // Example: load 100, gravity 10 and stiffness 10 give an extension of 10; with rest length
      // 35, bottom sits 45% of the way down the ruler.
      float extension = 100f * gravity * load / 1000f / stiffness;
      float bottom = (restLength + extension) * ScaleRect.Height / 100f + ScaleRect.Y;
      // Scaling against the spring's drawn height brings its lower end to bottom, while the shift
      // holds its top at WeightRect.Y.
      float springScale = (bottom - WeightRect.Y) / WeightRect.Height;
      Matrix springMatrix = new Matrix();
      springMatrix.Scale(1f, springScale);
      springMatrix.Translate(0f, (1f - springScale) * WeightRect.Y, MatrixOrder.Append);
      spring.Attributes.Transform = springMatrix;
      // Top of the mass after scaling, so the shift lands that edge on bottom.
      float massTop = mass.GetTransformedPath().GetBounds().Y;
      Matrix massOffset = new Matrix();
      massOffset.Translate(0f, bottom - massTop);
      mass.Attributes.PrependTransform(massOffset);
      Matrix markerOffset = new Matrix();
      // Puts the marker's vertical centre on bottom; the transform is replaced, not combined, so
      // repeated updates do not drift.
      markerOffset.Translate(0f, bottom - (SpringRect.Y + SpringRect.Height / 2f));
      marker.Attributes.Transform = markerOffset;
    }

    protected override Chart2 CreateSeries() {
      List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
      List<LineShape> shapes = new List<LineShape>();
      shapes.Add(LineShape.LINEAR);
      // Extension paired with load, drawn as points only.
      axes.Add(new KeyValuePair<string, string>(StringTable.GetString905(), StringTable.GetString52()));
      Chart2 chart = new Chart2(axes, shapes);
      chart.Items[0].DrawLine = false;
      chart.Items[0].ShowIntercepts = false;
      return chart;
    }

    /// <summary>
    /// For each row, writes the rest length, the same total length into three columns, and the
    /// extension. The formula matches UpdateView's: load 100 gives 100 / 1000 * 10 / 10 * 100 = 10,
    /// and a length of 45 with rest length 35.
    /// </summary>
    public override SweepTable CloneTable() {
      SweepTable table = Table.Clone();
      table.FillFirstVariable();
      int steps = table.CountSteps();
      float restLength = Graph.GetVariable(StringTable.GetString1177()).Value;
      float stiffness = Graph.GetVariable(StringTable.GetString676()).Value;
      float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
      for (int i = 0; i < steps; i++) {
        float extension = table.GetResults()[StringTable.GetString52()][i] / 1000f * gravity / stiffness * 100f;
        float length = restLength + extension;
        table.GetResults()[StringTable.GetString1177()][i] = restLength;
        table.GetResults()[StringTable.GetString135()][i] = length;
        table.GetResults()[StringTable.GetString136()][i] = length;
        table.GetResults()[StringTable.GetString247()][i] = length;
        table.GetResults()[StringTable.GetString905()][i] = extension;
      }
      return table;
    }

    /// <summary>
    /// Six columns, the first being the swept load; the sweep is set from 50 to 300 in steps of 50.
    /// </summary>
    protected override SweepTable CreateTable() {
      SweepTable table = new SweepTable();
      table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1178(), StringTable.GetString194(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString1177(), StringTable.GetString1179(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString135(), StringTable.GetString1180(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString136(), StringTable.GetString1181(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.GetString1182(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString905(), StringTable.GetString1183(), StringTable.GetString1108(), 0f, ConstantGroup.None, false));
      table.SetMinValue(50f);
      table.SetMaxValue(300f);
      table.SetStepValue(50f);
      return table;
    }

    /// <summary>
    /// The interactive load runs from 0 to 400 in steps of 5 from 50, wider than the table sweep,
    /// and zero hides the mass in UpdateView; the others default to rest length 35, stiffness 10
    /// and gravity 10.
    /// </summary>
    protected override ExperimentSession CreateGraph() {
      ExperimentSession session = new ExperimentSession();
      ReadingItem reading = new ReadingItem(StringTable.GetString52(), StringTable.GetString1178(), StringTable.GetString194(), 50f, ConstantGroup.None, false);
      reading.Max = 400f;
      reading.Min = 0f;
      reading.Step = 5f;
      session.VariableNames.Add(reading.Key);
      session.AddVariable(reading);
      ReadingItem restLength = new ReadingItem(StringTable.GetString1177(), StringTable.GetString1184(), StringTable.GetString1108(), 35f, ConstantGroup.None, true);
      ReadingItem stiffness = new ReadingItem(StringTable.GetString676(), StringTable.GetString1185(), StringTable.GetString1186(), 10f, ConstantGroup.None, false);
      ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, ConstantGroup.Gravity, false);
      session.AddVariable(restLength);
      session.AddVariable(stiffness);
      session.AddVariable(gravity);
      return session;
    }

    /// <summary>
    /// Stores gravity times the fitted slope over 10, rounded, under key 0; a slope of 10 with
    /// gravity 10 gives 10.
    /// </summary>
    public override Dictionary<int, float> GetExtraValues() {
      Dictionary<int, float> results = new Dictionary<int, float>();
      SweepTable table = CloneTable();
      LinearFit fit = Series.Items[0].BuildLinearFunction(table);
      float gravity = Graph.GetValue(StringTable.GetString194());
      results[0] = AcousticMath.RoundSignificant((double)(gravity * fit.Slope() / 10f));
      return results;
    }
  }
}
