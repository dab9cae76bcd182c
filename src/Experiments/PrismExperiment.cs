/*
 * Simulates tracing a ray through an equilateral prism with pins, and records a linear deviation
 * series. BuildLayout must run first: it measures the drawing, places the triangle, fixes the
 * vertices and entry point, and creates every line, label and dial element once. Each UpdateView
 * then calls ComputeRayGeometry, which reads the incidence angle, observer angle and refractive
 * index from Graph and turns them into points. UpdateView moves the stored elements onto those
 * points. The table, series and fit members work from the swept incidence angle alone and do not
 * use the drawn geometry.
 */
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Experiments
{
	class PrismExperiment : ExperimentBase
	{
		/// <summary>
		/// Set in BuildLayout to 100 times the prism's pixel width divided by the side-length
		/// reading. For example, a 300-pixel prism with side 15 gives 2000.
		/// </summary>
		float unitScale;
		/// <summary>
		/// Each ratio is a fraction of the prism width. It sets the normal's half-length, or how
		/// far a pin, the ray start or the observer sits from its entry or exit point along the
		/// ray.
		/// </summary>
		float normalRatio;
		float pin1Ratio;
		float pin2Ratio;
		float pin3Ratio;
		float pin4Ratio;
		float rayStartRatio;
		float observerRatio;

		/// <summary>
		/// Measured once in BuildLayout from the SVG document and not refreshed afterwards.
		/// </summary>
		RectangleF groupBounds;
		RectangleF viewBounds;
		RectangleF observerBounds;
		RectangleF prismBounds;
		float normalLength;

		/// <summary>
		/// The three vertices and entryPoint are fixed in BuildLayout. Every point from rayStart
		/// onward is recomputed on each ComputeRayGeometry call.
		/// </summary>
		PointF apex;
		PointF bottomRight;
		PointF bottomLeft;
		PointF entryPoint;
		PointF rayStart;
		PointF pin1;
		PointF pin2;
		PointF pin3;
		PointF pin4;
		PointF innerPoint;
		PointF exitPoint;
		PointF exitNormalStart;
		PointF exitNormalEnd;
		PointF observerPoint;
		PointF imagePoint;
		PointF extensionEnd;
		PointF viewerLabel1Point;
		PointF viewerLabel2Point;
		PointF viewerRayEnd;
		PointF viewerPoint;

		/// <summary>
		/// Created once in BuildLayout. UpdateView only moves their endpoints or positions them, so
		/// these fields must be set before any update.
		/// </summary>
		SvgElement incidentRay;
		SvgElement refractedRay;
		SvgElement reflectedRay;
		SvgElement emergentRay;
		SvgElement exitNormal;
		SvgElement emergentExtension;
		SvgElement incidentExtension;
		SvgElement sourceLabel;
		SvgElement exitLabel;
		SvgElement pin1Label;
		SvgElement pin2Label;
		SvgElement pin3Label;
		SvgElement pin4Label;
		SvgElement imageLabel;
		SvgElement pin1Marker;
		SvgElement pin2Marker;
		SvgElement pin3Marker;
		SvgElement pin4Marker;
		SvgElement viewerRay;
		SvgElement viewerLabel1;
		SvgElement viewerLabel2;

		/// <summary>
		/// Computed as asin(1/n) in degrees from the refractive index read during BuildLayout.
		/// </summary>
		float criticalAngle;
		ArcDialScale dial1;
		ArcDialScale dial2;

		/// <summary>
		/// All in degrees, written by ComputeRayGeometry on every update.
		/// </summary>
		float incidenceAngle;
		float refractionAngle;
		float innerAngle;
		float baseAngle;
		float emergenceAngle;
		bool totalReflection;
		float lineAngle;

		public PrismExperiment(string name) : base(name)
		{
			unitScale = 1;
			normalRatio = 0.2f;
			pin1Ratio = 0.2f;
			pin2Ratio = 0.4f;
			pin3Ratio = 0.2f;
			pin4Ratio = 0.4f;
			rayStartRatio = 0.6f;
			observerRatio = 0.5f;
			IsHighlighted = true;
		}

		/// <summary>
		/// Reads the prism group, shape, view area, observer and apex marker elements by id, then
		/// draws the triangle inside the group. It derives the prism geometry from the triangle's
		/// measured bounds, so the order of the following steps matters.
		/// </summary>
		public override void BuildLayout()
		{
			SvgElement prismGroup = Document.GetElementById(StringTable.GetPrismGroupId());
			SvgElement sign = Document.GetElementById(StringTable.GetPrismShapeId());
			SvgElement viewArea = Document.GetElementById(StringTable.GetViewAreaId());
			SvgElement observer = Document.GetElementById(StringTable.GetObserverAngleKey());
			SvgElement label1 = Document.GetElementById(StringTable.GetApexMarkerId());
			groupBounds = prismGroup.GetBounds2();
			viewBounds = viewArea.GetBounds2();
			observerBounds = observer.GetBounds2();
			RectangleF labelBounds = label1.GetBounds2();
			float axlen = groupBounds.Width / 2;
			// The triangle's side is half the group width. It is centred horizontally and shifted
			// down by half of the group's leftover vertical space. For example, a 400x300 group
			// gives side 200, left edge X+100 and top Y+50.
			sign.AddChildFromXml(ExperimentBase.BuildTrianglePoints(axlen, new PointF(groupBounds.X + groupBounds.Width / 2 - axlen / 2, groupBounds.Y + (groupBounds.Height / 2 - axlen / 2) / 2)), -1);


			sign.SetAttribute(StringTable.GetString146(), 0.5f, true);
			// Measured after the triangle is added, because all later vertices come from these
			// bounds rather than from axlen.
			prismBounds = sign.GetBounds2();


			float sideLength = Graph.GetValue(StringTable.GetString53());
			unitScale = 100 * prismBounds.Width / sideLength;
			
			SvgElement root = Document.GetRootElement();
			float cos60 = (float)Math.Cos(Math.PI / 3);
			float sin60 = (float)Math.Sin(Math.PI / 3);

			// Half the base equals half a side, so R along the left face lands entryPoint at that
			// face's midpoint.
			float R = prismBounds.Width * 0.5f;
			normalLength = normalRatio * prismBounds.Width;

			// The top vertex sits half a side right of the bounds' left edge, since cos60 is 0.5.
			apex = new PointF(prismBounds.X + axlen * cos60, prismBounds.Y);
			bottomRight = new PointF(prismBounds.Right, prismBounds.Bottom);
			bottomLeft = new PointF(prismBounds.X, prismBounds.Bottom);
			entryPoint = new PointF(prismBounds.X + cos60 * R, prismBounds.Bottom - sin60 * R);
			// The entry normal runs along (sin60, cos60), which is perpendicular to the left face.
			// That face climbs along (cos60, -sin60) in screen coordinates. The normal spans
			// normalLength on each side of the entry point.
			PointF entryNormalStart = new PointF(entryPoint.X - normalLength * sin60, entryPoint.Y - normalLength * cos60);
			PointF entryNormalEnd = new PointF(entryPoint.X + normalLength * sin60, entryPoint.Y + normalLength * cos60);
			
			// The marker is stretched to the side length, pinned at the apex, then turned 60
			// degrees so it lies along a face.
			label1.ScaleBy(axlen / labelBounds.Width, 1, false);
			label1.AlignTo(apex, ContentAlignment.BottomLeft, true);
			label1.Rotate(60, apex, true);

			ExperimentBase.AddBackgroundRectangle(prismGroup, prismBounds);
			
			ExperimentBase.SetLineEndpoints(ExperimentBase.AddOptionalBold(prismGroup, false, StringTable.GetNormalLineStyle()), entryNormalStart, entryNormalEnd);

			incidentRay = ExperimentBase.AddOptionalBold(prismGroup, false, StringTable.GetRayLineStyle());
			refractedRay = ExperimentBase.AddOptionalBold(prismGroup, false, StringTable.GetRayLineStyle());
			reflectedRay = ExperimentBase.AddOptionalBold(prismGroup, false, StringTable.GetRayLineStyle());
			emergentRay = ExperimentBase.AddOptionalBold(prismGroup, false, StringTable.GetRayLineStyle());
			exitNormal = ExperimentBase.AddOptionalBold(prismGroup, false, StringTable.GetNormalLineStyle());
			emergentExtension = ExperimentBase.AddOptionalBold(prismGroup, true, StringTable.GetRayLineStyle());
			incidentExtension = ExperimentBase.AddOptionalBold(prismGroup, true, StringTable.GetRayLineStyle());
			ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetString369(), new PointF(apex.X, apex.Y - 6), ContentAlignment.BottomCenter);
			ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetBaseRightLabel(), new PointF(bottomRight.X + 6, bottomRight.Y), ContentAlignment.MiddleLeft);
			ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetBaseLeftLabel(), new PointF(bottomLeft.X - 6, bottomLeft.Y), ContentAlignment.MiddleRight);
			ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetEntryPointLabel(), entryPoint, ContentAlignment.TopCenter);
			// These labels and markers start at entryPoint as a placeholder. UpdateView aligns
			// them to the real points each time.
			sourceLabel = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetSourceLabel(), entryPoint, ContentAlignment.TopRight);
			exitLabel = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetString281(), entryPoint, ContentAlignment.TopRight);
			pin1Label = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetPin1Label(), entryPoint, ContentAlignment.TopRight);
			pin2Label = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetPin2Label(), entryPoint, ContentAlignment.TopRight);
			pin3Label = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetPin3Label(), entryPoint, ContentAlignment.TopRight);
			pin4Label = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetPin4Label(), entryPoint, ContentAlignment.TopRight);
			imageLabel = ExperimentBase.AddBoldLabel(prismGroup, StringTable.GetString120(), entryPoint, ContentAlignment.TopRight);
			pin1Marker = ExperimentBase.AddPositionedText(prismGroup, StringTable.GetPin1Symbol(), entryPoint, 6);
			pin2Marker = ExperimentBase.AddPositionedText(prismGroup, StringTable.GetPin2Symbol(), entryPoint, 6);
			pin3Marker = ExperimentBase.AddPositionedText(prismGroup, StringTable.GetPin3Symbol(), entryPoint, 6);
			pin4Marker = ExperimentBase.AddPositionedText(prismGroup, StringTable.GetPin4Symbol(), entryPoint, 6);
			// The viewer ray and its two labels go on the document root, not the prism group. They
			// share one clip rectangle so only the part inside the view area shows.
			viewerRay = ExperimentBase.AddOptionalBold(root, false, StringTable.GetRayLineStyle());
			viewerLabel2 = ExperimentBase.AddTextLabel(root, StringTable.GetPin2Symbol());
			viewerLabel1 = ExperimentBase.AddTextLabel(root, StringTable.GetPin1Symbol());
			GraphicsPath viewClip = new GraphicsPath();
			viewClip.AddRectangle(viewBounds);
			viewerRay.ClipPath = viewClip;
			viewerLabel1.ClipPath = viewClip;
			viewerLabel2.ClipPath = viewClip;
			// The viewer's eye is the bottom-centre of the view area, and ComputeRayGeometry
			// measures the viewer ray up from here.
			viewerPoint = new PointF(viewBounds.X + viewBounds.Width / 2, viewBounds.Bottom);
			float refractiveIndex = Graph.GetValue(StringTable.GetRefractiveIndexKey());
			// With n = 1.5 this is asin(0.667), about 41.8 degrees.
			criticalAngle = ExperimentBase.ToDegrees((float)Math.Asin(1 / refractiveIndex));
			dial1 = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.GetProtractorName());
			dial2 = (ArcDialScale)ApparatusDefinition.CreateInstrument(StringTable.GetProtractorName());
			// Both protractors start hidden, and OnChangedFlagSet toggles them. They are added to
			// Annotations with different label scales.
			dial1.Canvas.GetRootElement().SetVisibility(false);
			dial2.Canvas.GetRootElement().SetVisibility(false);
			dial1.SetLabelsScale(0.8f);
			dial2.SetLabelsScale(0.2f);
			Annotations.Add(dial2.Canvas.GetRootElement());
			Annotations.Add(dial1.Canvas.GetRootElement());
		}

		/// <summary>
		/// Computed styles are reset before any geometry runs. ComputeRayGeometry must then finish
		/// before any endpoint is set, because every point used below is only refreshed there.
		/// </summary>
		public override void UpdateView()
		{	
			Document.GetRootElement().ResetComputedStyles();
			ComputeRayGeometry();
			
			SvgElement observer = Document.GetElementById(StringTable.GetObserverAngleKey());
			ExperimentBase.SetLineEndpoints(incidentRay, rayStart, entryPoint);
			ExperimentBase.SetLineEndpoints(refractedRay, entryPoint, innerPoint);
			ExperimentBase.SetLineEndpoints(emergentRay, exitPoint, observerPoint);
			ExperimentBase.SetLineEndpoints(exitNormal, exitNormalStart, exitNormalEnd);
			ExperimentBase.SetLineEndpoints(incidentExtension, entryPoint, extensionEnd);
			ExperimentBase.SetLineEndpoints(emergentExtension, exitPoint, imagePoint);
			// The internal segment from innerPoint to exitPoint is shown only when totalReflection
			// is set. Otherwise it is hidden rather than removed, so it can reappear on a later
			// update.
			if (totalReflection)
			{
				reflectedRay.SetVisibility(true);
				ExperimentBase.SetLineEndpoints(reflectedRay, innerPoint, exitPoint);
			}
			else
			{
				reflectedRay.SetVisibility(false);
			}
			ExperimentBase.SetLineEndpoints(viewerRay, viewerPoint, viewerRayEnd);
			// The four pin markers and their labels follow the pins on every update. Labels 1 and
			// 2 sit up-left of their pins and labels 3 and 4 up-right, each offset by 6 pixels.
			pin1Marker.AlignTo(pin1, ContentAlignment.MiddleCenter, true);
			pin2Marker.AlignTo(pin2, ContentAlignment.MiddleCenter, true);
			pin3Marker.AlignTo(pin3, ContentAlignment.MiddleCenter, true);
			pin4Marker.AlignTo(pin4, ContentAlignment.MiddleCenter, true);
			// Transforms are cleared before scaling by 0.5, so repeated updates do not compound
			// the scale.
			viewerLabel1.Attributes.Transform = null;
			viewerLabel2.Attributes.Transform = null;
			viewerLabel1.ScaleBy(0.5f, 0.5f, false);
			viewerLabel2.ScaleBy(0.5f, 0.5f, false);
			viewerLabel1.AlignTo(viewerLabel1Point, ContentAlignment.BottomCenter, true);
			viewerLabel2.AlignTo(viewerLabel2Point, ContentAlignment.BottomCenter, true);
			sourceLabel.AlignTo(rayStart, ContentAlignment.MiddleRight, true);
			pin1Label.AlignTo(new PointF(pin1.X - 6, pin1.Y - 6), ContentAlignment.BottomRight, true);
			pin2Label.AlignTo(new PointF(pin2.X - 6, pin2.Y - 6), ContentAlignment.BottomRight, true);
			pin3Label.AlignTo(new PointF(pin3.X + 6, pin3.Y - 6), ContentAlignment.BottomLeft, true);
			pin4Label.AlignTo(new PointF(pin4.X + 6, pin4.Y - 6), ContentAlignment.BottomLeft, true);
			exitLabel.AlignTo(exitPoint, ContentAlignment.TopRight, true);
			imageLabel.AlignTo(imagePoint, ContentAlignment.BottomCenter, true);
			
			// complement is 90 minus the incidence reading, matching its use in
			// ComputeRayGeometry.
			float complement = 90 - Graph.GetValueByName(StringTable.GetIncidenceAngleKey());
			observer.Attributes.Transform = null;
			observer.AlignTo(observerPoint, ContentAlignment.MiddleCenter, true);
			// The pin3–pin4 slope is folded into 0–180 degrees before the observer figure is
			// rotated to match it. For example, -30 becomes 150.
			float pinLineAngle = ExperimentBase.GetSlopeAngle(new PointF[] { pin3, pin4 });
			if (pinLineAngle < 0) pinLineAngle += 180;
			observer.Rotate(pinLineAngle, observerPoint, true);
			// dial1 is centred on the image point and turned by 120 plus complement. For example,
			// incidence 40 gives 170. dial2 is centred on the exit point at a fixed 270 or 150
			// depending on totalReflection.
			dial1.RotateDial(imagePoint, 0.2f, -60 + complement + 180);
			dial2.RotateDial(exitPoint, 0.2f, totalReflection ? 270 : 150);
		}

		/// <summary>
		/// Turns the current readings into every ray point. The incident side is done first, then
		/// the refracted path to the right face, then the exit and observer side. The image,
		/// extension and viewer-ray points come last. Example with incidence 40 and n = 1.5:
		/// refraction is asin(0.643/1.5), about 25.4 degrees; innerAngle is about 34.6; baseAngle
		/// equals the refraction angle.
		/// </summary>
		private void ComputeRayGeometry()
		{
			float complement = 90 - Graph.GetValueByName(StringTable.GetIncidenceAngleKey());
			float observerAngle = Graph.GetValueByName(StringTable.GetObserverAngleKey());
			float refractiveIndex = Graph.GetValue(StringTable.GetRefractiveIndexKey());
			// 60 - complement equals incidence minus 30, the incident ray's tilt from horizontal.
			// For 40 degrees incidence the ray comes from the lower left at 10 degrees.
			float cosIn = (float)Math.Cos(ExperimentBase.ToRadians(60 - complement));
			float sinIn = (float)Math.Sin(ExperimentBase.ToRadians(60 - complement));
			float width = prismBounds.Width;
			rayStart = new PointF(entryPoint.X - rayStartRatio * width * cosIn, entryPoint.Y + rayStartRatio * width * sinIn);
			pin1 = new PointF(entryPoint.X - pin1Ratio * width * cosIn, entryPoint.Y + pin1Ratio * width * sinIn);
			pin2 = new PointF(entryPoint.X - pin2Ratio * width * cosIn, entryPoint.Y + pin2Ratio * width * sinIn);
			// incidenceAngle equals the raw incidence reading, since complement was 90 minus that
			// reading.
			incidenceAngle = 90 - complement;
			float sinIncidence = (float)Math.Sin(ExperimentBase.ToRadians(incidenceAngle));
			refractionAngle = ExperimentBase.ToDegrees((float)Math.Asin(sinIncidence / refractiveIndex));
			innerAngle = 60 - refractionAngle;
			baseAngle = 60 - innerAngle;
			totalReflection = true;
			if (!totalReflection)
			{
				// The emergence angle is clamped with Min(1, ...) so Asin never receives a value
				// above 1.
				emergenceAngle = ExperimentBase.ToDegrees((float)Math.Asin(Math.Min(1d, Math.Sin(ExperimentBase.ToRadians(innerAngle)) * refractiveIndex)));
			}
			else
			{
				// With totalReflection set just above, this branch runs. In the example, sin(25.4)
				// × 1.5 is about 0.643, so emergence is about 40 degrees.
				emergenceAngle = ExperimentBase.ToDegrees((float)Math.Asin(Math.Min(1d, Math.Sin(ExperimentBase.ToRadians(baseAngle)) * refractiveIndex)));
			}
			float cosObserver = (float)Math.Cos(ExperimentBase.ToRadians(observerAngle));
			float sinObserver = (float)Math.Sin(ExperimentBase.ToRadians(observerAngle));
			float cosObserverRest = (float)Math.Cos(ExperimentBase.ToRadians(60 - observerAngle));
			float sinObserverRest = (float)Math.Sin(ExperimentBase.ToRadians(60 - observerAngle));
			// Law of sines in the triangle formed by entryPoint, the top vertex and innerPoint.
			// Half a side is opposite the 30+r angle and the path length is opposite 60. For r =
			// 25.4 this is about 0.526 of the prism width.
			float distance = (float)(width / 2 * Math.Sin(ExperimentBase.ToRadians(60)) / Math.Sin(ExperimentBase.ToRadians(30 + refractionAngle)));
			float direction = 30 - refractionAngle;
			// The refracted ray leaves at 30 - r degrees below horizontal, because screen Y grows
			// downward. That is about 4.6 degrees in the example.
			innerPoint = new PointF(entryPoint.X + distance * (float)Math.Cos(ExperimentBase.ToRadians(direction)), entryPoint.Y + distance * (float)Math.Sin(ExperimentBase.ToRadians(direction)));
			if (!totalReflection)
			{
				exitPoint = innerPoint;
				exitNormalStart = new PointF(exitPoint.X + normalLength * (float)Math.Cos(ExperimentBase.ToRadians(30)), exitPoint.Y - normalLength * (float)Math.Sin(ExperimentBase.ToRadians(30)));
				exitNormalEnd = new PointF(exitPoint.X - normalLength * (float)Math.Cos(ExperimentBase.ToRadians(30)), exitPoint.Y + normalLength * (float)Math.Sin(ExperimentBase.ToRadians(30)));
				pin3 = new PointF(exitPoint.X + pin3Ratio * width * cosObserverRest, exitPoint.Y + pin3Ratio * width * sinObserverRest);
				pin4 = new PointF(exitPoint.X + pin4Ratio * width * cosObserverRest, exitPoint.Y + pin4Ratio * width * sinObserverRest);
				observerPoint = new PointF(exitPoint.X + observerRatio * width * cosObserverRest, exitPoint.Y + observerRatio * width * sinObserverRest);
			}
			else
			{
				// The internally reflected ray travels down-left at 30 + innerAngle from
				// horizontal. exitPoint is where it meets the base, at the bottom vertices' Y. The
				// exit normal is then vertical, and the pins and observer go down-left at
				// observerAngle.
				float reflectedAngle = 30 + innerAngle;
				float drop = bottomRight.Y - innerPoint.Y;
				exitPoint = new PointF(innerPoint.X - drop * (float)Math.Tan(ExperimentBase.ToRadians(90 - reflectedAngle)), innerPoint.Y + drop);
				exitNormalStart = new PointF(exitPoint.X, exitPoint.Y - normalLength);
				exitNormalEnd = new PointF(exitPoint.X, exitPoint.Y + normalLength);
				pin3 = new PointF(exitPoint.X - pin3Ratio * width * cosObserver, exitPoint.Y + pin3Ratio * width * sinObserver);
				pin4 = new PointF(exitPoint.X - pin4Ratio * width * cosObserver, exitPoint.Y + pin4Ratio * width * sinObserver);
				observerPoint = new PointF(exitPoint.X - observerRatio * width * cosObserver, exitPoint.Y + observerRatio * width * sinObserver);
			}
			// The image is where the line through pins 1–2 crosses the line through pins 3–4,
			// which is the two sight lines extended.
			imagePoint = ExperimentBase.IntersectLines(new PointF[] { pin1, pin2 }, new PointF[] { pin3, pin4 });
			extensionEnd = ExperimentBase.IntersectLines(new PointF[] { pin1, pin2 }, new PointF[] { apex, bottomRight });
			// When the image falls outside the entry-to-exit span, the dashed incident extension
			// stops at the image point instead of the right face.
			if (imagePoint.X < entryPoint.X || imagePoint.X > exitPoint.X)
			{
				extensionEnd = imagePoint;
			}
			lineAngle = ExperimentBase.GetAngleBetweenLines(new PointF[] { pin1, pin2 }, new PointF[] { apex, bottomRight }, true);
			// The viewer ray's tilt is 90 - emergence - observer degrees. Its label distance
			// scales with the tilt's fraction of pi. For example, emergence 40 and observer 20
			// give 30 degrees: fraction 0.167, slope 0.577, label 2 at 0.167 of normalLength up
			// the ray, label 1 at a fifth of that, and the ray end at half of normalLength.
			double viewAngle = (90 - emergenceAngle - observerAngle) * Math.PI / 180;
			float fraction = (float)(Math.Abs(viewAngle) / Math.PI);
			float length = normalLength;
			float slope = (float)Math.Tan(viewAngle);
			viewerLabel2Point = new PointF(viewerPoint.X - fraction * length * slope, viewerPoint.Y - fraction * length);
			viewerLabel1Point = new PointF(viewerPoint.X - 0.2f * fraction * length * slope, viewerPoint.Y - 0.2f * fraction * length);
			viewerRayEnd = new PointF(viewerPoint.X - 0.5f * length * slope, viewerPoint.Y - 0.5f * length);
		}

		/// <summary>
		/// One linear series pairs the deviation column with the angle column. Slope and intercept
		/// are both fitted, and GetExtraValues reads the intercept.
		/// </summary>
		protected override Chart2 CreateSeries()
		{
			List<KeyValuePair<string, string>> kv = new List<KeyValuePair<string, string>>();
			List<Experiment.LineShape> lines = new List<Experiment.LineShape>();

			lines.Add(Experiment.LineShape.LINEAR);

			kv.Add(new KeyValuePair<string, string>(StringTable.GetDeviationColumnKey(), StringTable.GetAngleColumnKey()));
			Chart2 Lines = new Chart2(kv, lines);
			Lines.Items[0].HasSlope = true;
			Lines.Items[0].HasIntercept = true;
			return Lines;
		}

		/// <summary>
		/// Copies the recorded table, fills the incidence column from the sweep, then derives each
		/// row from incidence alone. The angle column gets the incidence value itself, and
		/// deviation is 2 × (60 - a). For example, a = 30 gives 60 and a = 45 gives 30.
		/// </summary>
		public override SweepTable CloneTable()
		{
			SweepTable Data = Table.Clone();
			Data.FillFirstVariable();
			int dataLength = Data.CountSteps();
			for (int i = 0; i < dataLength; i++)
			{
				float a = Data.GetResults()[StringTable.GetIncidenceAngleKey()][i];
				float sin = a;
				float deviation = 2 * (60 - a);

				Data.GetResults()[StringTable.GetAngleColumnKey()][i] = AcousticMath.RoundSignificant(sin);
				Data.GetResults()[StringTable.GetDeviationColumnKey()][i] = AcousticMath.RoundSignificant(deviation);

			}
			return Data;
		}

		/// <summary>
		/// Sweep from 25 to 45 degrees of incidence in steps of 5.
		/// </summary>
		protected override SweepTable CreateTable()
		{
			SweepTable Data = new SweepTable();
			Data.AddVariable(new ReadingItem(StringTable.GetIncidenceAngleKey(), StringTable.GetIncidenceAngleLabel(), StringTable.GetDegreeUnit(), 0, Experiment.ConstantGroup.None, false));
			Data.AddVariable(new ReadingItem(StringTable.GetDeviationColumnKey(), StringTable.GetDeviationColumnLabel(), StringTable.GetDegreeUnit(), 0, Experiment.ConstantGroup.None, false));
			Data.AddVariable(new ReadingItem(StringTable.GetAngleColumnKey(), StringTable.GetAngleColumnLabel(), StringTable.GetDegreeUnit(), 0, Experiment.ConstantGroup.None, false));
			Data.SetMinValue(25);
			Data.SetMaxValue(45);
			Data.SetStepValue(5);
			return Data;
		}

		/// <summary>
		/// Incidence is limited to 20–60 degrees and the observer angle to 2–82, both in 0.1 steps,
		/// and both are listed in VariableNames. Side length and refractive index are added as
		/// further variables, with refractive index in its own constant group.
		/// </summary>
		protected override ExperimentSession CreateGraph()
		{
			ExperimentSession Man = new ExperimentSession();
			
			ReadingItem incidence = new ReadingItem(StringTable.GetIncidenceAngleKey(), StringTable.GetIncidenceAngleLabel(), StringTable.GetDegreeUnit(), 5, Experiment.ConstantGroup.None, false);
			incidence.Max = 60;
			incidence.Min = 20;
			incidence.Step = 0.1f;
			Man.AddVariable(incidence);
			Man.VariableNames.Add(incidence.Key);
			ReadingItem observerAngle = new ReadingItem(StringTable.GetObserverAngleKey(), StringTable.GetObserverAngleLabel(), StringTable.GetDegreeUnit(), 20, Experiment.ConstantGroup.None, false);
			observerAngle.Max = 82;
			observerAngle.Min = 2;
			observerAngle.Step = 0.1f;
			Man.AddVariable(observerAngle);
			
			Man.VariableNames.Add(observerAngle.Key);
			ReadingItem sideLength = new ReadingItem(StringTable.GetString53(), StringTable.GetSideLengthLabel(), StringTable.GetCentimeterUnit(), 15, Experiment.ConstantGroup.None, true);
			ReadingItem refractiveIndex = new ReadingItem(StringTable.GetRefractiveIndexKey(), StringTable.GetRefractiveIndexLabel(), StringTable.GetString0(), 1.5f, Experiment.ConstantGroup.RefractiveIndex, false);
			Man.AddVariable(sideLength);
			Man.AddVariable(refractiveIndex);
			
			
			return Man;
		}

        /// <summary>
        /// While the changed flag is set, both protractors show and the prism shape hides; clearing
        /// the flag reverses this.
        /// </summary>
        public override void OnChangedFlagSet()
        {
            dial1.Canvas.GetRootElement().SetVisibility(IsChanged);
            dial2.Canvas.GetRootElement().SetVisibility(IsChanged);
            Document.GetElementById(StringTable.GetPrismShapeId()).SetVisibility(!IsChanged);
        }

        /// <summary>
        /// Fits the linear series to a freshly derived table. Key 0 gets a rounded zero and key 1
        /// the fitted intercept.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues()
		{
			Dictionary<int, float> params2sol = new Dictionary<int, float>();
			SweepTable Data = CloneTable();
			LinearFit q = Series.Items[0].BuildLinearFunction(Data);
			
			params2sol[0] = AcousticMath.RoundSignificant(0);
			params2sol[1] = AcousticMath.RoundSignificant(q.Intercept());
			return params2sol;
		}
	}
}
