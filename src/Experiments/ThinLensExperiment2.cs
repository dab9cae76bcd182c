/*
 * Simulates a converging lens between an object and a screen. Each reading is a percentage of the
 * pixel gap between them, and the image is blurred, scaled and inverted according to the readings.
 * BuildLayout measures the elements, centres the lens in the gap and makes two hidden rulers. Each
 * UpdateView calls ComputeLensPositions and then redraws. The sweep table, series and fit derive
 * magnification and its reciprocal from the focal-length reading, not from the drawing.
 */
using Acoustics.Charting;
using App.Controls;
using App.Experiments;
using App.Text;
using Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Experiments
{
	class ThinLensExperiment2 : ExperimentBase
	{
		/// <summary>
		/// Ratio of image distance to object distance, set by ComputeLensPositions and applied as
		/// the image's scale.
		/// </summary>
		float imageScale;
		RectangleF objectBounds;
		RectangleF screenBounds;
		/// <summary>
		/// Pixel gap between the object's right edge and the screen's left edge, treated as 100
		/// distance units.
		/// </summary>
		float span;
		PointF lensPosition;
		PointF objectPosition;
		PointF screenPosition;
		PointF imageCenter;
		float objectHeight;
		/// <summary>
		/// Between 0 and 1, and 1 only when the screen distance matches the lens equation's image
		/// distance.
		/// </summary>
		float sharpness;
		SvgElement objectRuler;
		SvgElement imageRuler;

		public ThinLensExperiment2(string name) : base(name)
		{
			imageScale = 1;
			IsHighlighted = true;
		}

		/// <summary>
		/// Positions the lens at the middle of the gap, bottom-aligned to its own frame. It records
		/// the starting object and screen locations and the image centre. It also stores the image
		/// height in gap units.
		/// </summary>
		public override void BuildLayout()
		{
			SvgElement mirrorL = Document.GetElementById(StringTable.GetObjectElementId());
			SvgElement lens = Document.GetElementById(StringTable.GetLensElementId());
			SvgElement mirrorR = Document.GetElementById(StringTable.GetScreenElementId());
			SvgElement image = Document.GetElementById(StringTable.GetString49());
			SvgElement imageClip = Document.GetElementById(StringTable.GetImageClipId());
			SvgElement img1 = Document.GetElementById(StringTable.GetObjectAreaId());
			SvgElement img2 = Document.GetElementById(StringTable.GetImageAreaId());
			RectangleF framethr = lens.GetBounds2();

			objectBounds = mirrorL.GetBounds2();
			screenBounds = mirrorR.GetBounds2();
			span = screenBounds.X - objectBounds.Right;
			lensPosition = new PointF(objectBounds.Right + span / 2, framethr.Bottom);
			lens.AlignTo(lensPosition, ContentAlignment.BottomCenter, false);
			objectPosition = objectBounds.Location;
			screenPosition = screenBounds.Location;
			imageCenter = img2.GetCenter();
			// Image height as a percentage of the gap. For example, 60 pixels over a 400-pixel gap
			// gives 15.
			objectHeight = image.GetTransformedPath().GetBounds().Height / span * 100;
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(imageClip.GetBounds2());
			image.ClipPath = path;
			
			RectangleF img1area = img1.GetBounds2();
			RectangleF img2area = img2.GetBounds2();
			SvgElement autobd = Document.GetRootElement();
			// Each ruler is a twentieth of the gap wide and a full gap tall. The object ruler is
			// clipped to the object area and the image ruler reuses the image's clip path.
			RectangleF img1r = new RectangleF(img1area.X + img1area.Width / 2, img1area.Y, span / 20, span);
			RectangleF img2r = new RectangleF(imageCenter.X, img2area.Y, span / 20, span);
			objectRuler = autobd.AddChildFromXml(GridAxis.BuildGridPath(img1r, StringTable.GetString0(), false, 5, 100), -1);
			imageRuler = autobd.AddChildFromXml(GridAxis.BuildGridPath(img2r, StringTable.GetString0(), false, 5, 100), -1);
			objectRuler.SetVisibility(false);
			imageRuler.SetVisibility(false);
			
			GraphicsPath gpnode = new GraphicsPath();
			gpnode.AddRectangle(img1area);
			objectRuler.ClipPath = gpnode;
			imageRuler.ClipPath = path;
		}

		/// <summary>
		/// Converts a reading to pixels with span as 100. For example, 30 with a 400-pixel gap
		/// gives 120.
		/// </summary>
		float PercentToLength(float k)
		{
			return k * span / 100;
		}

		public override void UpdateView()
		{
			ComputeLensPositions();
			Document.GetRootElement().ResetComputedStyles();
			SvgElement mirrorL = Document.GetElementById(StringTable.GetObjectElementId());
			SvgElement incline = Document.GetElementById(StringTable.GetScreenElementId());
			SvgElement framethr = Document.GetElementById(StringTable.GetString49());
			// Transforms are cleared before aligning, so positions are absolute and do not build
			// up across updates.
			mirrorL.Attributes.Transform = null;
			mirrorL.AlignTo(objectPosition, ContentAlignment.TopRight, false);
			incline.Attributes.Transform = null;
			incline.AlignTo(screenPosition, ContentAlignment.TopLeft, false);

			// Both image attributes take the same sharpness value, so a mismatched screen distance
			// fades the image as a whole.
			framethr.SetAttribute(StringTable.GetString146(), this.sharpness, true);
			framethr.SetAttribute(StringTable.GetString155(), this.sharpness, true);

			framethr.Attributes.Transform = null;
			framethr.ScaleBy(imageScale, imageScale, false);
			// The image is scaled first, then turned 180 degrees about imageCenter to show
			// inversion, then re-centred there.
			framethr.Rotate(180, imageCenter, true);
			framethr.AlignTo(imageCenter, ContentAlignment.MiddleCenter, true);
		}

		/// <summary>
		/// The object sits the object-distance reading to the left of the lens and the screen sits
		/// the image-distance reading to the right, both in gap percentages. With u = 50 and f = 12
		/// the expected image distance is 600/38, about 15.8. A screen at 15 is off by 0.79, giving
		/// sharpness of about 0.47, and any miss of 1.5 or more gives 0.
		/// </summary>
		void ComputeLensPositions()
		{
			float k1 = Graph.GetValueByName(StringTable.GetObjectDistanceKey());
			float k2 = Graph.GetValueByName(StringTable.GetString125());
			float k3 = Graph.GetValue(StringTable.GetFocalLengthKey());
			float k23 = PercentToLength(k1);
			float f = PercentToLength(k2);
			objectPosition = new PointF(lensPosition.X - k23, objectBounds.Y);
			screenPosition = new PointF(lensPosition.X + f, screenBounds.Y);
			// epsilon keeps the division finite when the object distance equals the focal length.
			float epsilon = (float)1e-5;
			float new_k2 = k3 * k1 / (k1 - k3 + epsilon);

			// A negative image distance means the object is inside the focal length, and the image
			// is then fully faded.
			if (new_k2 < 0) sharpness = 0;
			else sharpness = 1 - (float)Math.Min(1, Math.Abs(new_k2 - k2) / (float)1.5);
			
			imageScale = k2 / k1;
		}

		protected override Chart2 CreateSeries()
		{
			List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
			List<Experiment.LineShape> lines = new List<Experiment.LineShape>();

			lines.Add(Experiment.LineShape.LINEAR);

			kv.Add(new KeyValuePair<string, string>(StringTable.GetObjectDistanceKey(), StringTable.GetReciprocalKey()));
			Chart2 Lines = new Chart2(kv, lines);
			Lines.Items[0].HasSlope = true;
			Lines.Items[0].HasIntercept = true;
			return Lines;
		}

		/// <summary>
		/// For each swept object distance u, v here is (1/(1/f - 1/u))/u, the image distance
		/// divided by u. The image height is v times the object height, and the last column is 1/v.
		/// For example, f = 12 and u = 30 give an image distance of 20, so v is about 0.667 and 1/v
		/// is 1.5.
		/// </summary>
		public override SweepTable CloneTable()
		{
			SweepTable Data = Table.Clone();
			Data.FillFirstVariable();
			int dataLength = Data.CountSteps();
			float img1hight = objectHeight;
			float k3 = Graph.GetValue(StringTable.GetFocalLengthKey());
			for (int i = 0; i < dataLength; i++)
			{
				float u = Data.GetResults()[StringTable.GetObjectDistanceKey()][i];
				float v = 1 / (1 / k3 - 1 / u) / u;
				float height = v * img1hight;
				float d = 1 / v;

				Data.GetResults()[StringTable.GetObjectHeightKey()][i] = AcousticMath.RoundSignificant(img1hight);
				Data.GetResults()[StringTable.GetImageHeightKey()][i] = AcousticMath.RoundSignificant(height);
				Data.GetResults()[StringTable.GetString52()][i] = AcousticMath.RoundSignificant(v);
				Data.GetResults()[StringTable.GetReciprocalKey()][i] = AcousticMath.RoundSignificant(d);
			}
			return Data;
		}

		/// <summary>
		/// Sweep of object distance from 30 to 50 in steps of 5.
		/// </summary>
		protected override SweepTable CreateTable()
		{
			SweepTable Data = new SweepTable();
			Data.AddVariable(new ReadingItem(StringTable.GetObjectDistanceKey(), StringTable.GetObjectDistanceLabel(), StringTable.GetCentimeterUnit(), 0, Experiment.ConstantGroup.None, false));
			Data.AddVariable(new ReadingItem(StringTable.GetObjectHeightKey(), StringTable.GetObjectHeightLabel(), StringTable.GetCentimeterUnit(), 0, Experiment.ConstantGroup.None, false));
			Data.AddVariable(new ReadingItem(StringTable.GetImageHeightKey(), StringTable.GetImageHeightLabel(), StringTable.GetCentimeterUnit(), 0, Experiment.ConstantGroup.None, false));
			Data.AddVariable(new ReadingItem(StringTable.GetString52(), StringTable.GetMagnificationLabel(), StringTable.GetString0(), 0, Experiment.ConstantGroup.None, false));
			Data.AddVariable(new ReadingItem(StringTable.GetReciprocalKey(), StringTable.GetReciprocalKey(), StringTable.GetString0(), 0, Experiment.ConstantGroup.None, false));
			Data.SetMinValue(30);
			Data.SetMaxValue(50);
			Data.SetStepValue(5);
			return Data;
		}

		/// <summary>
		/// Object distance is limited to 20–50 and image distance to 15–60, both in 0.1 steps.
		/// Focal length is added as a variable without limits set here.
		/// </summary>
		protected override ExperimentSession CreateGraph()
		{
			ExperimentSession Man = new ExperimentSession();
			
			ReadingItem k1 = new ReadingItem(StringTable.GetObjectDistanceKey(), StringTable.GetObjectDistanceLabel(), StringTable.GetCentimeterUnit(), 50, Experiment.ConstantGroup.None, false);
			k1.Max = 50;
			k1.Min = 20;
			k1.Step = 0.1f;
			Man.AddVariable(k1);
			Man.VariableNames.Add(k1.Key);
			ReadingItem k2 = new ReadingItem(StringTable.GetString125(), StringTable.GetImageDistanceLabel(), StringTable.GetCentimeterUnit(), 50, Experiment.ConstantGroup.None, false);
			k2.Max = 60;
			k2.Min = 15;
			k2.Step = 0.1f;
			Man.AddVariable(k2);
			
			Man.VariableNames.Add(k2.Key);
			ReadingItem k3 = new ReadingItem(StringTable.GetFocalLengthKey(), StringTable.GetFocalLengthLabel(), StringTable.GetCentimeterUnit(), 12, Experiment.ConstantGroup.None, false);
			Man.AddVariable(k3);
			return Man;
		}
		/// <summary>
		/// Both rulers show only while the changed flag is set.
		/// </summary>
		public override void OnChangedFlagSet()
		{
			objectRuler.SetVisibility(IsChanged);
			imageRuler.SetVisibility(IsChanged);
		}
		/// <summary>
		/// Fits the object-distance-versus-reciprocal series. Key 0 holds the inverse of the fitted
		/// slope and key 1 the fitted line's X-axis intercept.
		/// </summary>
		public override Dictionary<int, float> GetExtraValues()
		{
			Dictionary<int, float> params2sol = new Dictionary<int, float>();
			
			SweepTable Data = CloneTable();
			LinearFit q = Series.Items[0].BuildLinearFunction(Data);
			params2sol[0] = AcousticMath.RoundSignificant((float)1 / q.Slope());
			params2sol[1] = AcousticMath.RoundSignificant(q.XIntercept());
			return params2sol;
		}
	}
}
