/*
 * Draws and tabulates a ray diagram for a rectangular block: a ray enters at a point on the bottom
 * edge, crosses the block at a chosen angle, reflects off the top edge and leaves through the
 * bottom edge, with pins marking the rays outside. A separate view line tilts with the gap between
 * that chosen angle and the Snell angle asin(sin i / n). BuildLayout must run first, because it
 * reads the SVG bounds, sets the scale grq and creates every line, label, grid and dial that
 * UpdateView later moves. UpdateView calls ComputeGeometry to turn the current readings into
 * points, then places the elements on those points. CloneTable derives result columns from the
 * angle column, and GetExtraValues fits a line through those results.
 */
namespace Experiments {
    using System.Collections.Generic;
    
    
    internal partial class RefractionDiagram : Acoustics.Charting.ExperimentBase {
        
        /// <summary>
        /// The ratios set here are fractions of the block width that BuildLayout and
        /// ComputeGeometry multiply by that width, so changing one moves the matching point; grq
        /// keeps its value of 1 only until BuildLayout replaces it with the drawing scale.
        /// </summary>
        public RefractionDiagram(string name) : 
                base(name) {
            this.grq = 1F;
            this.entryRatio = 0.25F;
            this.grs = 0.1F;
            this.pin1Ratio = 0.3F;
            this.pin2Ratio = 0.4F;
            this.pin3Ratio = 0.2F;
            this.pin4Ratio = 0.3F;
            this.incidentRatio = 0.55F;
            this.gry = 0.55F;
            this.IsHighlighted = true;
        }
        
        /// <summary>
        /// Caches the bounds of the named SVG elements and creates every drawing element once,
        /// mostly at placeholder positions; UpdateView then repositions them, so it depends on the
        /// fields assigned here.
        /// </summary>
        public override void BuildLayout() {
            Controls.SvgElement r = this.Document.GetElementById(App.Text.StringTable.jrm());
            Controls.SvgElement op = this.Document.GetElementById(App.Text.StringTable.jqq());
            Controls.SvgElement r0 = this.Document.GetElementById(App.Text.StringTable.jrn());
            Controls.SvgElement marker = this.Document.GetElementById(App.Text.StringTable.jro());
            Controls.SvgElement source = this.Document.GetElementById(App.Text.StringTable.jrp());
            Controls.SvgElement op0 = this.Document.GetRootElement();
            op.SetAttribute(App.Text.StringTable.GetString146(), 0.5F, true);
            this.paperBounds = r.GetBounds2();
            this.gqa = op.GetBounds2();
            this.gqb = r0.GetBounds2();
            this.markerBounds = marker.GetBounds2();
            this.sourceBounds = source.GetBounds2();
            // grq is the drawing length for a reading of 100, chosen so the jja reading spans the
            // block height: with a height of 240 and a reading of 6, grq = 100·240/6 = 4000.
            float nn = this.Graph.GetValue(App.Text.StringTable.jja());
            this.grq = ((100F * this.gqa.Height) 
                        / nn);
            // The four block corners anchor the corner labels, each aligned to sit outside its
            // corner.
            System.Drawing.PointF pt = this.gqa.Location;
            System.Drawing.PointF pt0 = new System.Drawing.PointF(this.gqa.Right, this.gqa.Y);
            System.Drawing.PointF pt1 = new System.Drawing.PointF(this.gqa.Right, this.gqa.Bottom);
            System.Drawing.PointF pt2 = new System.Drawing.PointF(this.gqa.X, this.gqa.Bottom);
            this.blockHeight = this.gqa.Height;
            // Entry point on the bottom edge at entryRatio of the width from the left: a block 200
            // wide at x = 10 puts it at x = 60.
            this.gqk = new System.Drawing.PointF((this.gqa.X + (this.entryRatio * this.gqa.Width)), this.gqa.Bottom);
            this.gql = new System.Drawing.PointF(this.gqk.X, (this.gqk.Y - (this.grs * this.gqa.Width)));
            Acoustics.Charting.ExperimentBase.AddRectangleBox(r, this.gqa);
            // The entry normal runs grs·width above and below gqk, so 20 on each side for a width
            // of 200; gql is its upper end and also anchors a label.
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.ixz()), this.gql, new System.Drawing.PointF(this.gqk.X, (this.gqk.Y + (this.grs * this.gqa.Width))));
            // Ray and normal lines are created without endpoints; UpdateView sets them on each
            // call from ComputeGeometry's points.
            this.incidentRay = Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.jrq());
            this.innerRay = Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.jrq());
            this.reflectedRay = Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.jrq());
            this.exitNormal = Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.ixz());
            this.emergentRay = Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.jrq());
            this.reflectionNormal = Acoustics.Charting.ExperimentBase.AddOptionalBold(r, false, App.Text.StringTable.ixz());
            Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.GetString369(), pt, System.Drawing.ContentAlignment.BottomRight);
            Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.iif(), pt0, System.Drawing.ContentAlignment.BottomLeft);
            Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.ipd(), pt1, System.Drawing.ContentAlignment.TopLeft);
            Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jsm(), pt2, System.Drawing.ContentAlignment.TopRight);
            Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jtw(), this.gqk, System.Drawing.ContentAlignment.TopLeft);
            Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jtx(), this.gql, System.Drawing.ContentAlignment.BottomCenter);
            // These labels and pin markers all start at gqk only as placeholders; UpdateView
            // aligns each one to its computed point.
            this.incidentLabel = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jlj(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.reflectionLabel = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jta(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.pin1Label = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jrr(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.pin2Label = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jrs(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.pin3Label = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jrt(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.pin4Label = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jru(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.exitNormalLabel = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jty(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.exitLabel = Acoustics.Charting.ExperimentBase.AddBoldLabel(r, App.Text.StringTable.jtz(), this.gqk, System.Drawing.ContentAlignment.TopRight);
            this.pin1Marker = Acoustics.Charting.ExperimentBase.AddPositionedText(r, App.Text.StringTable.jrv(), this.gqk, 6F);
            this.pin2Marker = Acoustics.Charting.ExperimentBase.AddPositionedText(r, App.Text.StringTable.jrw(), this.gqk, 6F);
            this.pin3Marker = Acoustics.Charting.ExperimentBase.AddPositionedText(r, App.Text.StringTable.jrx(), this.gqk, 6F);
            this.pin4Marker = Acoustics.Charting.ExperimentBase.AddPositionedText(r, App.Text.StringTable.jry(), this.gqk, 6F);
            // The view line and its two pin labels hang off the root and all share one
            // GraphicsPath clip set to the gqb box, so disposing that path through one element
            // would also affect the other two.
            this.grp = Acoustics.Charting.ExperimentBase.AddOptionalBold(op0, false, App.Text.StringTable.jrq());
            this.gro = Acoustics.Charting.ExperimentBase.AddTextLabel(op0, App.Text.StringTable.jrw());
            this.grn = Acoustics.Charting.ExperimentBase.AddTextLabel(op0, App.Text.StringTable.jrv());
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddRectangle(this.gqb);
            this.grp.ClipPath = gp;
            this.grn.ClipPath = gp;
            this.gro.ClipPath = gp;
            // gqu, the bottom centre of the gqb box, is the fixed base of the view line and the
            // pins that ComputeGeometry places above it.
            this.gqu = new System.Drawing.PointF((this.gqb.X + (this.gqb.Width / 2F)), this.gqb.Bottom);
            // Both grids are grq long and grq/25 thick: rt is a vertical strip and rt0 a
            // horizontal one; with grq = 4000 the thickness is 160.
            float da = (this.grq / 25F);
            System.Drawing.RectangleF rt = new System.Drawing.RectangleF(0F, 0F, da, this.grq);
            System.Drawing.RectangleF rt0 = new System.Drawing.RectangleF(0F, 0F, this.grq, da);
            this.gsd = op0.AddChildFromXml(App.Experiments.GridAxis.BuildGridPath(rt0, App.Text.StringTable.GetString0(), true, 5, 100), -1);
			this.gsc = op0.AddChildFromXml(App.Experiments.GridAxis.BuildGridPath(rt, App.Text.StringTable.GetString0(), true, 5, 100), -1);
			System.Drawing.Drawing2D.GraphicsPath gp0 = new System.Drawing.Drawing2D.GraphicsPath();
            gp0.AddRectangle(this.paperBounds);
            // Only the vertical grid is clipped here, to the paper bounds; UpdateView gives the
            // horizontal grid its own clip on each call.
            this.gsc.ClipPath = gp0;
            this.gsc.SetVisibility(false);
            this.gsd.SetVisibility(false);
            // The vertical grid hangs to the left of the block's top-left corner, and the
            // horizontal grid starts at the entry point and extends to the right.
            this.gsc.AlignTo(this.gqa.Location, System.Drawing.ContentAlignment.TopRight, true);
            this.gsd.AlignTo(this.gqk, System.Drawing.ContentAlignment.TopLeft, true);
            // Two dial instruments start hidden; adding their roots to Annotations shows them with
            // the diagram, and OnChangedFlagSet toggles their visibility.
            this.gse = ((ArcDialScale)(App.Controls.ApparatusDefinition.CreateInstrument(App.Text.StringTable.jdf())));
            this.gsf = ((ArcDialScale)(App.Controls.ApparatusDefinition.CreateInstrument(App.Text.StringTable.jdf())));
            this.gse.Canvas.GetRootElement().SetVisibility(false);
            this.gsf.Canvas.GetRootElement().SetVisibility(false);
            this.Annotations.Add(this.gse.Canvas.GetRootElement());
            this.Annotations.Add(this.gsf.Canvas.GetRootElement());
        }
        
        /// <summary>
        /// Converts a reading to drawing length with the scale from BuildLayout: with grq = 4000, a
        /// reading of 3 gives 120.
        /// </summary>
        private float PercentToLength(float percent) {
            return ((percent * this.grq) 
                        / 100F);
        }
        
        /// <summary>
        /// Styles are reset and the geometry recomputed before any element moves, so every
        /// placement below uses points from the current readings.
        /// </summary>
        public override void UpdateView() {
            this.Document.GetRootElement().ResetComputedStyles();
            this.ComputeGeometry();
            this.Document.GetElementById(App.Text.StringTable.jrm());
            Controls.SvgElement r0 = this.Document.GetElementById(App.Text.StringTable.jro());
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.incidentRay, this.incidentStart, this.gqk);
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.innerRay, this.gqk, this.gqm);
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.reflectedRay, this.gqm, this.gqo);
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.reflectionNormal, this.gqm, this.reflectionNormalEnd);
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.emergentRay, this.gqo, this.gqq);
            // The exit normal mirrors the entry normal: it runs grs·width above and below the exit
            // point gqo.
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.exitNormal, this.exitNormalTop, new System.Drawing.PointF(this.gqo.X, (this.gqo.Y + (this.grs * this.gqa.Width))));
            Acoustics.Charting.ExperimentBase.SetLineEndpoints(this.grp, this.gqu, this.viewLineEnd);
            this.pin1Marker.AlignTo(this.pin1, System.Drawing.ContentAlignment.MiddleCenter, true);
            this.pin2Marker.AlignTo(this.pin2, System.Drawing.ContentAlignment.MiddleCenter, true);
            this.pin3Marker.AlignTo(this.pin3, System.Drawing.ContentAlignment.MiddleCenter, true);
            this.pin4Marker.AlignTo(this.pin4, System.Drawing.ContentAlignment.MiddleCenter, true);
            // Clearing the transform before scaling keeps each call at exactly half size; without
            // it the labels would halve again on every update.
            this.grn.Attributes.Transform = null;
            this.gro.Attributes.Transform = null;
            this.grn.ScaleBy(0.5F, 0.5F, false);
            this.gro.ScaleBy(0.5F, 0.5F, false);
            this.grn.AlignTo(this.viewPin1, System.Drawing.ContentAlignment.BottomCenter, true);
            this.gro.AlignTo(this.viewPin2, System.Drawing.ContentAlignment.BottomCenter, true);
            this.incidentLabel.AlignTo(this.incidentStart, System.Drawing.ContentAlignment.TopRight, true);
            // A 6 unit offset keeps the pin labels off their markers; pins before the entry sit
            // down and right of their label anchor, and pins after the exit sit down and left.
            this.pin1Label.AlignTo(new System.Drawing.PointF((this.pin1.X + 6F), (this.pin1.Y + 6F)), System.Drawing.ContentAlignment.TopLeft, true);
            this.pin2Label.AlignTo(new System.Drawing.PointF((this.pin2.X + 6F), (this.pin2.Y + 6F)), System.Drawing.ContentAlignment.TopLeft, true);
            // This label sits above the reflection point by the height of the source element.
            this.reflectionLabel.AlignTo(new System.Drawing.PointF(this.gqm.X, (this.gqm.Y - this.sourceBounds.Height)), System.Drawing.ContentAlignment.BottomCenter, true);
            this.exitLabel.AlignTo(this.gqo, System.Drawing.ContentAlignment.TopRight, true);
            this.pin3Label.AlignTo(new System.Drawing.PointF((this.pin3.X - 6F), (this.pin3.Y + 6F)), System.Drawing.ContentAlignment.TopRight, true);
            this.pin4Label.AlignTo(new System.Drawing.PointF((this.pin4.X - 6F), (this.pin4.Y + 6F)), System.Drawing.ContentAlignment.TopRight, true);
            this.exitNormalLabel.AlignTo(this.exitNormalTop, System.Drawing.ContentAlignment.BottomCenter, true);
            // The marker's transform is reset, then it is centred on the emergent ray's end and
            // turned by 90 − grz around that point, so an angle of 30 gives 60.
            r0.Attributes.Transform = null;
            r0.AlignTo(this.gqq, System.Drawing.ContentAlignment.MiddleCenter, true);
            r0.Rotate((90F 
                        - this.grz), this.gqq, true);
            float nn = this.Graph.GetValueByName(App.Text.StringTable.jro());
            // The first dial sits at the reflection point and is turned by 90 plus the jro angle;
            // the second sits at the exit point with a fixed 90.
            this.gse.RotateDial(this.gqm, 0.25F, (90F + nn));
            this.gsf.RotateDial(this.gqo, 0.3F, 90F);
            // Each call builds a new clip that shows the horizontal grid only left of the exit
            // point, up to grq high, and it disposes the previous path first because the grid owns
            // it.
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            gp.AddRectangle(new System.Drawing.RectangleF(0F, 0F, this.gqo.X, this.grq));
            if ((this.gsd.ClipPath != null)) {
                this.gsd.ClipPath.Dispose();
            }
            this.gsd.ClipPath = gp;
        }
        
        /// <summary>
        /// Turns the jjl angle, the jro angle and the jkl index into every point that UpdateView
        /// uses, with y growing downward so "below" means a larger Y.
        /// </summary>
        private void ComputeGeometry() {
            this.grz = this.Graph.GetValueByName(App.Text.StringTable.jjl());
            float nn = this.Graph.GetValueByName(App.Text.StringTable.jro());
            float nn0 = this.Graph.GetValue(App.Text.StringTable.jkl());
            float nn1 = this.gqa.Height;
            // The incidence angle is converted to radians for the sin and cos used by the outside
            // points; incidenceTan is computed but not used.
            float nn2 = ((this.grz * 3.1415927F) / 180F);
            float incidenceTan = ((float)(System.Math.Tan(nn2)));
            float nn4 = ((float)(System.Math.Cos(nn2)));
            float nn5 = ((float)(System.Math.Sin(nn2)));
            float nn6 = ((float)(System.Math.Tan(((nn * 3.141592653589793D) / 180))));
            float nn7 = this.gqa.Width;
            // Points before the entry lie along the direction (−sin, +cos) scaled by a fraction of
            // the width. For grz = 30 and width 200, incidentStart lies 110 away: 55 to the left
            // and about 95 below gqk.
            this.incidentStart = new System.Drawing.PointF((this.gqk.X - ((this.incidentRatio * nn7) 
                                * nn5)), (this.gqk.Y + ((this.incidentRatio * nn7) 
                                * nn4)));
            this.pin1 = new System.Drawing.PointF((this.gqk.X - ((this.pin1Ratio * nn7) 
                                * nn5)), (this.gqk.Y + ((this.pin1Ratio * nn7) 
                                * nn4)));
            this.pin2 = new System.Drawing.PointF((this.gqk.X - ((this.pin2Ratio * nn7) 
                                * nn5)), (this.gqk.Y + ((this.pin2Ratio * nn7) 
                                * nn4)));
            // The inner ray rises at the jro angle from vertical to the top edge and comes back
            // down symmetrically: with height 100 and an angle of 20, tan is 0.364, so gqm and gqo
            // each lie about 36 further right.
            this.gqm = new System.Drawing.PointF((this.gqk.X + (nn6 * nn1)), this.gqa.Y);
            this.gqo = new System.Drawing.PointF((this.gqm.X + (nn6 * nn1)), this.gqa.Bottom);
            this.exitNormalTop = new System.Drawing.PointF(this.gqo.X, (this.gqo.Y - (this.grs * nn7)));
            // Points after the exit follow (+sin, +cos), so the emergent ray leaves down and to
            // the right at the same angle as the incident ray.
            this.pin3 = new System.Drawing.PointF((this.gqo.X + ((this.pin3Ratio * nn7) 
                                * nn5)), (this.gqo.Y + ((this.pin3Ratio * nn7) 
                                * nn4)));
            this.pin4 = new System.Drawing.PointF((this.gqo.X + ((this.pin4Ratio * nn7) 
                                * nn5)), (this.gqo.Y + ((this.pin4Ratio * nn7) 
                                * nn4)));
            this.gqq = new System.Drawing.PointF((this.gqo.X + ((this.gry * nn7) 
                                * nn5)), (this.gqo.Y + ((this.gry * nn7) 
                                * nn4)));
            this.reflectionNormalEnd = new System.Drawing.PointF(this.gqm.X, (this.gqm.Y + nn1));
            // Snell angle in degrees: grz = 30 and index 1.6 give asin(0.5/1.6), about 18.2. If
            // the index is below sin(grz), the ratio exceeds 1 and Asin returns NaN.
            this.gsa = ((float)(((System.Math.Asin(((double)(nn5 / nn0))) 
                        * 180 / System.Math.PI))));
            // Gap between the Snell angle and the chosen angle, in radians; it is zero when the
            // slider matches the Snell value.
            double nn10 = ((((this.gsa - nn) 
                        * System.Math.PI) 
                        / 180));
            // nn8 is the gap as a fraction of π and sets how far the view pins sit from gqu, so
            // when the gap is zero both pins collapse onto gqu and the view line stands vertical.
            float nn8 = ((float)(((System.Math.Abs(nn10) / System.Math.PI))));
            float nn9 = (nn1 / 2);
            float nn11 = ((float)(System.Math.Tan(nn10)));
            // Each view point is gqu moved up by a fraction of half the height and sideways by
            // that rise times tan(gap). For height 100 and a gap of −1.8°, nn8 is 0.01, so
            // viewPin2 is 0.5 up and about 0.016 to the right.
            this.viewPin2 = new System.Drawing.PointF((this.gqu.X - (((nn8 * nn9) 
                                * nn11) 
                                * 1F)), (this.gqu.Y - (nn8 * nn9)));
            this.viewPin1 = new System.Drawing.PointF((this.gqu.X 
                                - (((0.2F * nn8) 
                                    * nn9) 
                                    * nn11)), (this.gqu.Y - ((0.2F * nn8) * nn9)));
            // The view line always rises a quarter of the block height, and only its tilt follows
            // the gap.
            this.viewLineEnd = new System.Drawing.PointF((this.gqu.X - ((0.5F * nn9) * nn11)), (this.gqu.Y - (0.5F * nn9)));
        }
        
        /// <summary>
        /// Declares a single linear series on the pair jkl and GetString52; GetExtraValues reads
        /// this first item.
        /// </summary>
        protected override Acoustics.Charting.Chart2 CreateSeries() {
            List<System.Collections.Generic.KeyValuePair<string, string>> dtrs = new List<System.Collections.Generic.KeyValuePair<string, string>>();
            List<Experiment.LineShape> chs = new List<Experiment.LineShape>();
            chs.Add(Experiment.LineShape.LINEAR);
            dtrs.Add(new System.Collections.Generic.KeyValuePair<string, string>(App.Text.StringTable.jkl(), App.Text.StringTable.GetString52()));
            return new Acoustics.Charting.Chart2(dtrs, chs);
        }
        
        /// <summary>
        /// Derives each row's results from its angle column, using the current index and jja
        /// readings as fixed values; FillFirstVariable is called first so that the loop reads
        /// filled angle values.
        /// </summary>
        public override Acoustics.Charting.SweepTable CloneTable() {
            Acoustics.Charting.SweepTable dtrs = this.Table.Clone();
            dtrs.FillFirstVariable();
            int len = dtrs.CountSteps();
            float nn = this.Graph.GetValue(App.Text.StringTable.jkl());
            float nn0 = this.Graph.GetValue(App.Text.StringTable.jja());
            for (int i = 0; (i < len); i = (i + 1)) {
                float nn1 = dtrs.GetResults()[App.Text.StringTable.jjl()][i];
                float nn2 = ((float)(System.Math.Sin(((nn1 * 3.141592653589793D) / 180))));
                // nn3 is the Snell angle in radians; NaN follows for any row whose sine exceeds
                // the index.
                float nn3 = ((float)(System.Math.Asin(((double)(nn2 / nn)))));
                float nn4 = ((float)(System.Math.Cos(((double)(nn3)))));
                // For angle 30, index 1.6 and jja 6: sin 0.5, nn3 about 0.318 rad, tan about
                // 0.329, so nn5 is about 1.97, nn7 about 3.95, nn6 about 36.4 degrees and nn9 =
                // nn7·cos about 3.75.
                float nn5 = (((float)(System.Math.Tan(((double)(nn3))))) 
                            * nn0);
                float nn6 = (((float)((nn3 * 180F) 
                                / System.Math.PI)) 
                                * 2F);
                float nn7 = (2F * nn5);
                float nn8 = nn2;
                float nn9 = (nn7 * nn4);
                // Each result is rounded through RoundSignificant. The jkl column receives nn9,
                // which equals 2·jja·sin(angle)/index and is therefore proportional to the sine
                // stored under GetString52.
                dtrs.GetResults()[App.Text.StringTable.iwq()][i] = Acoustics.Charting.AcousticMath.RoundSignificant(((double)(nn7)));
                dtrs.GetResults()[App.Text.StringTable.GetString52()][i] = Acoustics.Charting.AcousticMath.RoundSignificant(((double)(nn8)));
                dtrs.GetResults()[App.Text.StringTable.jjm()][i] = Acoustics.Charting.AcousticMath.RoundSignificant(((double)(nn6)));
                dtrs.GetResults()[App.Text.StringTable.jcu()][i] = Acoustics.Charting.AcousticMath.RoundSignificant(((double)(nn1)));
                dtrs.GetResults()[App.Text.StringTable.jkl()][i] = Acoustics.Charting.AcousticMath.RoundSignificant(((double)(nn9)));
            }
            return dtrs;
        }
        
        /// <summary>
        /// Six columns share the same ReadingItem layout of key, label, unit, zero start value and
        /// no constant group.
        /// </summary>
        protected override Acoustics.Charting.SweepTable CreateTable() {
            Acoustics.Charting.SweepTable gp = new Acoustics.Charting.SweepTable();
            gp.AddVariable(new Acoustics.Charting.ReadingItem(App.Text.StringTable.jjl(), App.Text.StringTable.jrz(), App.Text.StringTable.jky(), 0F, Experiment.ConstantGroup.None, false));
            gp.AddVariable(new Acoustics.Charting.ReadingItem(App.Text.StringTable.iwq(), App.Text.StringTable.jua(), App.Text.StringTable.jkp(), 0F, Experiment.ConstantGroup.None, false));
            gp.AddVariable(new Acoustics.Charting.ReadingItem(App.Text.StringTable.jjm(), App.Text.StringTable.jub(), App.Text.StringTable.jky(), 0F, Experiment.ConstantGroup.None, false));
            gp.AddVariable(new Acoustics.Charting.ReadingItem(App.Text.StringTable.jcu(), App.Text.StringTable.jsb(), App.Text.StringTable.jky(), 0F, Experiment.ConstantGroup.None, false));
            gp.AddVariable(new Acoustics.Charting.ReadingItem(App.Text.StringTable.GetString52(), App.Text.StringTable.juc(), App.Text.StringTable.GetString0(), 0F, Experiment.ConstantGroup.None, false));
            gp.AddVariable(new Acoustics.Charting.ReadingItem(App.Text.StringTable.jkl(), App.Text.StringTable.jud(), App.Text.StringTable.GetString0(), 0F, Experiment.ConstantGroup.None, false));
            // The sweep runs from 10 to 50 in steps of 10.
            gp.SetMinValue(10F);
            gp.SetMaxValue(50F);
            gp.SetStepValue(10F);
            return gp;
        }
        
        /// <summary>
        /// Only the two angles get limits and a 0.1 step and are listed in VariableNames; the jja
        /// reading (6) and the jkl index (1.6, in the RefractiveIndex group) are added without
        /// them.
        /// </summary>
        protected override Acoustics.Charting.ExperimentSession CreateGraph() {
            Acoustics.Charting.ExperimentSession dtrs = new Acoustics.Charting.ExperimentSession();
            Acoustics.Charting.ReadingItem gp = new Acoustics.Charting.ReadingItem(App.Text.StringTable.jjl(), App.Text.StringTable.jrz(), App.Text.StringTable.jky(), 10F, Experiment.ConstantGroup.None, false);
            gp.Max = 80F;
            gp.Min = 5F;
            gp.Step = 0.1F;
            dtrs.AddVariable(gp);
            dtrs.VariableNames.Add(gp.Key);
            Acoustics.Charting.ReadingItem gp0 = new Acoustics.Charting.ReadingItem(App.Text.StringTable.jro(), App.Text.StringTable.jsc(), App.Text.StringTable.jky(), 20F, Experiment.ConstantGroup.None, false);
            gp0.Max = 40F;
            gp0.Min = 5F;
            gp0.Step = 0.1F;
            dtrs.AddVariable(gp0);
            dtrs.VariableNames.Add(gp0.Key);
            Acoustics.Charting.ReadingItem gp1 = new Acoustics.Charting.ReadingItem(App.Text.StringTable.jja(), App.Text.StringTable.jts(), App.Text.StringTable.jkp(), 6F, Experiment.ConstantGroup.None, true);
            Acoustics.Charting.ReadingItem gp2 = new Acoustics.Charting.ReadingItem(App.Text.StringTable.jkl(), App.Text.StringTable.jse(), App.Text.StringTable.GetString0(), 1.6F, Experiment.ConstantGroup.RefractiveIndex, false);
            dtrs.AddVariable(gp1);
            dtrs.AddVariable(gp2);
            return dtrs;
        }
        
        /// <summary>
        /// IsChanged shows both grids and both dials and hides the jqq element, and clearing it
        /// reverses all five.
        /// </summary>
        public override void OnChangedFlagSet() {
            this.gsc.SetVisibility(this.IsChanged);
            this.gsd.SetVisibility(this.IsChanged);
            this.gse.Canvas.GetRootElement().SetVisibility(this.IsChanged);
            this.gsf.Canvas.GetRootElement().SetVisibility(this.IsChanged);
            this.Document.GetElementById(App.Text.StringTable.jqq()).SetVisibility((this.IsChanged == false));
        }
        
        /// <summary>
        /// Fits a line through the recomputed table with the first series item and stores, under
        /// key 0, the fitted slope multiplied by twice the jja reading.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues() {
            Dictionary<int, float> dtrs = new Dictionary<int, float>();
            Acoustics.Charting.SweepTable np = this.CloneTable();
            var nn = this.Series.Items;
            // This indexing needs at least one series item, and CreateSeries supplies exactly one.
            var nn0 = nn[0];
            App.Controls.LinearFit nn1 = nn0.BuildLinearFunction(np);
            float nn2 = this.Graph.GetValue(App.Text.StringTable.jja());
            dtrs[0] = Acoustics.Charting.AcousticMath.RoundSignificant(((double)(((2F * nn2) 
                        * nn1.Slope()))));
            return dtrs;
        }
    }
}
