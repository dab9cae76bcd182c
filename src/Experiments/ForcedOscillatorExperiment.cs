/*
 * Animates a mass on a spring that oscillates over time, and builds the sweep table, chart and
 * fitted result for a study of load against period. BuildLayout must run before UpdateView or
 * UpdateSimulation, because it records the track bounds and creates Simulator. The render hooks
 * advance ElapsedTime and call UpdateSimulation, which turns the time into Displacement.
 * UpdateView then adds that swing on top of the static stretch. CloneTable works out each row's
 * period from the swept load and the current stiffness, and GetExtraValues fits a line through
 * those rows.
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
  class ForcedOscillatorExperiment : ExperimentBase {

    /// <summary>
    /// Bounds of the spring element, taken once in BuildLayout; its Y is the fixed top edge that
    /// the spring stretches down from.
    /// </summary>
    private RectangleF TrackRect;
    private RectangleF BarRect;
    /// <summary>
    /// Distance from the track's top to the bottom of the document root; ToTrackOffset uses it as
    /// the pixel length of 150 model units.
    /// </summary>
    private float TrackOffset;
    private RectangleF ForceLabelRect;
    private float TimeStep;
    /// <summary>
    /// Pixel offset of the oscillation at the current time, set by UpdateSimulation and zeroed by
    /// OnResetting; at zero, UpdateView draws no swing.
    /// </summary>
    private float Displacement;
    private ScaleBase Simulator;
    private float ElapsedTime;

    public ForcedOscillatorExperiment(string tag)
      : base(tag) {
      TimeStep = 0.01f;
      IsReady = true;
    }

    public override void BuildLayout() {
      SvgElement mass = Document.GetElementById(StringTable.GetString1175());
      SvgElement spring = Document.GetElementById(StringTable.GetString1176());
      BarRect = mass.GetBounds2();
      TrackRect = spring.GetBounds2();
      // Example: a root height of 600 and a track top at 150 give 450, so 150 units cover the 450
      // pixels below the track.
      TrackOffset = Document.GetRootElement().Attributes.Height - TrackRect.Y;
      // Cleared before the canvas is added, so repeated layout passes leave a single instrument
      // canvas in Annotations.
      Annotations.Clear();
      Simulator = ApparatusDefinition.CreateInstrument(StringTable.GetString918());
      ForceLabelRect = Document.GetElementById(StringTable.GetString918()).GetBounds2();
      Annotations.Add(Simulator.Canvas.GetRootElement());
      Simulator.RenderInBounds(ForceLabelRect, ContentAlignment.MiddleCenter);
    }

    public override void UpdateView() {
      float stiffness = Graph.GetVariable(StringTable.GetString676()).Value;
      float gravity = Graph.GetVariable(StringTable.GetString194()).Value;
      SvgElement mass = Document.GetElementById(StringTable.GetString1175());
      SvgElement spring = Document.GetElementById(StringTable.GetString1176());
      float load = Graph.GetValueAt(0);
      // The height factor of the mass drawing grows with the first variable; a normalized value of
      // 0.5 gives 0.9.
      float massScale = Graph.GetVariableAt(0).NormalizedValue() * 1f + 0.4f;
      float restLength = Graph.GetVariable(StringTable.GetString1177()).Value;
      // With no load the mass is hidden and its transform is left as it was.
      mass.SetVisibility(load > 0f);
      if (load > 0f) {
        Matrix massMatrix = new Matrix();
        // Scaling and then appending a shift of (1 - s) * Y keeps the element's top edge in place:
        // with s = 0.9 and Y = 100, y = 100 maps to 90 + 10 = 100.
        massMatrix.Scale(1f, massScale);
        massMatrix.Translate(0f, (1f - massScale) * mass.GetBounds2().Y, MatrixOrder.Append);
        mass.Attributes.Transform = massMatrix;
      }
      // Example with the defaults load 50, gravity 10 and stiffness 10: 100 * 10 * 50 / 1000 / 10
      // = 5, so length becomes 35 + 5 = 40.
      float extension = 100f * gravity * load / 1000f / stiffness;
      float length = restLength + extension;
      float bottom = ToTrackOffset(length) + TrackRect.Y;
      // Since bottom is the track top plus the mapped length, this is the mapped length over the
      // drawn spring height; the fixed-top shift keeps the spring anchored at TrackRect.Y.
      float springScale = (bottom - TrackRect.Y) / TrackRect.Height;
      Matrix springMatrix = new Matrix();
      springMatrix.Scale(1f, springScale);
      springMatrix.Translate(0f, (1f - springScale) * TrackRect.Y, MatrixOrder.Append);
      spring.Attributes.Transform = springMatrix;
      // Top of the mass after its scaling; the shift below moves that edge onto the spring's lower
      // end.
      float massTop = mass.GetTransformedPath().GetBounds().Y;
      Matrix massOffset = new Matrix();
      massOffset.Translate(0f, bottom - massTop);
      mass.Attributes.PrependTransform(massOffset);
      // The time-dependent swing is added only once UpdateSimulation has produced a nonzero
      // offset.
      if (Displacement != 0f) {
        spring.ScaleToSize(1f, Displacement, false);
        Matrix swing = new Matrix();
        swing.Translate(0f, Displacement, MatrixOrder.Append);
        mass.Attributes.PrependTransform(swing);
      }
      Simulator.RefreshDefault();
    }

    /// <summary>
    /// Maps model units to pixels so that 150 units span TrackOffset; with TrackOffset 450, 40
    /// units become 120 pixels.
    /// </summary>
    private float ToTrackOffset(float value) {
      float range = 150f;
      return value * TrackOffset / range;
    }

    public override void OnBeforeRender() {
      // Restarting the clock puts the first frame at the cosine peak.
      ElapsedTime = 0;
      UpdateSimulation();
    }

    public override void OnAfterRender() {
      // Each frame moves the clock on by the inherited Scale before the new offset is computed.
      ElapsedTime += Scale;
      UpdateSimulation();
    }

    /// <summary>
    /// Clears the clock and the offset without recomputing, so the next UpdateView draws the mass
    /// at rest.
    /// </summary>
    public override void OnResetting() {
      ElapsedTime = 0;
      Displacement = 0f;
    }

    private void UpdateSimulation() {
      // Simulator shows ElapsedTime divided by 1000, the same scaling that time gets below.
      Simulator.CurrentValue = ElapsedTime / 1000f;
      float amplitude = Graph.GetVariable(StringTable.GetString745()).Value;
      float stiffness = Graph.GetVariable(StringTable.GetString676()).Value;
      float mass = Graph.GetValueAt(0) / 1000f;
      double peak = amplitude;
      // Example: load 100 gives mass 0.1, and with stiffness 10 the period is 2π·√0.01 ≈ 0.628; at
      // time 0 the cosine is 1, so the offset equals the amplitude, 10 units.
      double period = 2 * Math.PI * Math.Sqrt(mass / stiffness);
      double time = ElapsedTime / 1000f;
      float offset = Convert.ToSingle(peak * Math.Cos(2 * Math.PI * time / period));
      Displacement = ToTrackOffset(offset);
    }

    /// <summary>
    /// One linear series of swept load against squared period, drawn as points only, with the line
    /// and intercepts turned off.
    /// </summary>
    protected override Chart2 CreateSeries() {
      List<KeyValuePair<string, string>> axes = new List<KeyValuePair<string, string>>();
      List<LineShape> shapes = new List<LineShape>();
      shapes.Add(LineShape.LINEAR);
      axes.Add(new KeyValuePair<string, string>(StringTable.GetString52(), StringTable.GetString1103()));
      Chart2 chart = new Chart2(axes, shapes);
      chart.Items[0].DrawLine = false;
      chart.Items[0].ShowIntercepts = false;
      return chart;
    }

    /// <summary>
    /// Fills the swept first column, then writes period, period times cycles and squared period for
    /// each row. Example: load 50 with stiffness 10 gives 2π·√0.005 ≈ 0.444, a total of 4.44 for 10
    /// cycles and a square near 0.197.
    /// </summary>
    public override SweepTable CloneTable() {
      SweepTable table = Table.Clone();
      table.FillFirstVariable();
      int steps = table.CountSteps();
      float stiffness = Graph.GetVariable(StringTable.GetString676()).Value;
      float cycles = Graph.GetVariable(StringTable.GetString1104()).Value;
      for (int i = 0; i < steps; i++) {
        float mass = table.GetResults()[StringTable.GetString52()][i] / 1000f;
        float period = AcousticMath.RoundSignificant(2 * Math.PI * Math.Sqrt(mass / stiffness));
        float total = period * cycles;
        // The already rounded period is squared, so its rounding carries into the plotted value.
        float periodSquared = AcousticMath.RoundSignificant((double)(period * period));
        table.GetResults()[StringTable.GetString724()][i] = total;
        table.GetResults()[StringTable.GetString1057()][i] = period;
        table.GetResults()[StringTable.GetString1103()][i] = periodSquared;
      }
      return table;
    }

    /// <summary>
    /// Four columns, the first being the swept load; the sweep is set from 50 to 300 in steps of
    /// 50.
    /// </summary>
    protected override SweepTable CreateTable() {
      SweepTable table = new SweepTable();
      table.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetString1178(), StringTable.GetString194(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString724(), StringTable.GetString1145(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString1057(), StringTable.GetString1187(), StringTable.GetString44(), 0f, ConstantGroup.None, false));
      table.AddVariable(new ReadingItem(StringTable.GetString1103(), StringTable.GetString1188(), StringTable.GetString1114(), 0f, ConstantGroup.None, false));
      table.SetMinValue(50f);
      table.SetMaxValue(300f);
      table.SetStepValue(50f);
      return table;
    }

    /// <summary>
    /// The swept load (50 to 300, step 5, default 50) comes first and is the only name added to
    /// VariableNames; the others default to rest length 35, stiffness 10, gravity 10 in the Gravity
    /// group, amplitude 10 and cycles 10.
    /// </summary>
    protected override ExperimentSession CreateGraph() {
      ExperimentSession session = new ExperimentSession();
      ReadingItem reading = new ReadingItem(StringTable.GetString52(), StringTable.GetString1178(), StringTable.GetString194(), 50f, ConstantGroup.None, false);
      reading.Max = 300f;
      reading.Min = 50f;
      reading.Step = 5f;
      session.VariableNames.Add(reading.Key);
      session.AddVariable(reading);
      ReadingItem restLength = new ReadingItem(StringTable.GetString1177(), StringTable.GetString1189(), StringTable.GetString1108(), 35f, ConstantGroup.None, true);
      ReadingItem stiffness = new ReadingItem(StringTable.GetString676(), StringTable.GetString1185(), StringTable.GetString1186(), 10f, ConstantGroup.None, false);
      ReadingItem gravity = new ReadingItem(StringTable.GetString194(), StringTable.GetString1118(), StringTable.GetString1119(), 10f, ConstantGroup.Gravity, false);
      ReadingItem amplitude = new ReadingItem(StringTable.GetString745(), StringTable.GetString1190(), StringTable.GetString1108(), 10f, ConstantGroup.None, true);
      ReadingItem cycles = new ReadingItem(StringTable.GetString1104(), StringTable.GetString1120(), StringTable.GetString0(), 10f, ConstantGroup.None, true);
      session.AddVariable(restLength);
      session.AddVariable(stiffness);
      session.AddVariable(gravity);
      session.AddVariable(amplitude);
      session.AddVariable(cycles);
      return session;
    }

    /// <summary>
    /// Fits a line to a fresh clone of the table and stores the fixed constant divided by the fit's
    /// slope, rounded, under key 0; a steeper slope gives a smaller result.
    /// </summary>
    public override Dictionary<int, float> GetExtraValues() {
      Dictionary<int, float> results = new Dictionary<int, float>();
      SweepTable table = CloneTable();
      LinearFit fit = Series.Items[0].BuildLinearFunction(table);
      results[0] = AcousticMath.RoundSignificant(0.039478417604357434 / fit.Slope());
      return results;
    }
  }
}
