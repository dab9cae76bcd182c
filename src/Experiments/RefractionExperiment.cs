/*
 * Builds and animates an SVG diagram of a ray entering the top of a rectangular bench, bending at
 * a fixed hinge point and leaving from the bottom edge, and tabulates two lengths per swept angle
 * for charting. BuildLayout caches element bounds, fixes the hinge and a measuring length, and
 * creates every line, label and tape. UpdateView calls calculate_positions and moves those
 * elements to the points it stores in fields. Angles are measured from the vertical line through
 * the hinge, and two horizontal segments drop from equal-length points on the incoming and bent
 * rays to that line. CreateTable, CloneTable, CreateSeries and GetExtraValues produce the sweep
 * data and a fitted slope.
 */
using System;
using System.Linq;
using App.Experiments;
using Acoustics.Charting;
using Controls;
using App.Controls;
using App.Text;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Experiment;


namespace Experiments
{
    internal partial class RefractionExperiment : ExperimentBase
    {
        /// <summary>
        /// Most ratios below scale a distance by the bench width. The exception is lb_i, which
        /// BuildLayout multiplies by the bench height and CloneTable by the length keyed 1067; the
        /// others place the hinge, the overhang and the points along each ray.
        /// </summary>
        public RefractionExperiment(string mainform) : base(mainform)
        {
            /*本实验的初始化在这里定义*/
            this.scale = 1.0f;
            this.prism_corner_angle_ratio_lb_i = 0.4f;
            this.prism_corner_angle_ratio_lb_r = 0.25f;
            this.prism_corner_angle_ratio_lc_i = 0.3f;
            this.prism_corner_angle_ratio_lc_r = 0.3f;
            this.prism_corner_angle_ratio_lb_e = 0.4f;
            this.prism_corner_angle_ratio_lb_t = 0.2f;
            this.angle_ratio_theta_1 = 0.3f; this.angle_ratio_theta_2 = 0.5f; this.angle_ratio_theta_3 = 0.5f;
            IsHighlighted = true;
        }

        public override void BuildLayout()
        {
            SvgElement panel_table = Document.GetElementById(StringTable.GetString1287());
            SvgElement panel_bench = Document.GetElementById(StringTable.GetString1265());
            SvgElement panel_Image = Document.GetElementById(StringTable.GetString1288());
            SvgElement panel_scale = Document.GetElementById(StringTable.GetString1289());

            panel_bench.SetAttribute(StringTable.GetString146(), 0.6f, true);

            image_table = panel_table.GetBounds2();
            image_bench = panel_bench.GetBounds2();
            image_scale = panel_Image.GetBounds2();
            image_measuring_tape_of_nails = panel_scale.GetBounds2();


            float s = Graph.GetValue(StringTable.GetString1067());
            // Gives drawing units per 100 units of the length keyed 1067. A bench 300 high with a
            // length of 6 gives 5000, and disconvert(6) returns 300.
            this.scale = 100 * image_bench.Height / s;
            // This is the measuring length along each ray: 0.4 of the bench height, or 120 for a
            // bench 300 high. CloneTable applies the same 0.4 to the length value, so disconvert
            // maps its 2.4 back to these 120 drawing units.
            this.line_segment = this.prism_corner_angle_ratio_lb_i * image_bench.Height;

            SvgElement g = Document.GetRootElement();
            PointF p0 = image_bench.Location;
            PointF p1 = new PointF(image_bench.Right, image_bench.Y);
            PointF p2 = new PointF(image_bench.Right, image_bench.Bottom);
            PointF p3 = new PointF(image_bench.X, image_bench.Bottom);

            // The hinge is a quarter of the width in from the left on the top edge. The lower end
            // of the vertical line sits a quarter of the width below it and the upper end 0.3 of
            // the width above it. With X 100, Y 50 and width 400, these points are (200, 50),
            // (200, 150) and (200, -70).
            this.AB_para_p_lb_point = new PointF(image_bench.X + this.prism_corner_angle_ratio_lb_r * image_bench.Width, image_bench.Y);
            PointF light_source_point = new PointF(this.AB_para_p_lb_point.X, image_bench.Y + this.prism_corner_angle_ratio_lb_r * image_bench.Width);
            this.AB_para_p_lc_point = new PointF(this.AB_para_p_lb_point.X, this.AB_para_p_lb_point.Y - image_bench.Width * this.prism_corner_angle_ratio_lc_i);

            // Draws a marker sized by line_segment at the hinge, then the bench outline and the
            // vertical line from above the bench down to light_source_point.
            AddPointMarker(panel_table, this.AB_para_p_lb_point, this.line_segment).SetAttribute(StringTable.GetString118(), StringTable.GetString1297(), false);
            AddRectangleBox(panel_table, image_bench);
            SetLineEndpoints(AddOptionalBold(panel_table, false, StringTable.GetString780()), this.AB_para_p_lc_point, light_source_point);

            // The ray segments get their endpoints only in UpdateView.
            image_prism_shadow = AddOptionalBold(panel_table, false, StringTable.GetString1291());
            image_prism_shadow_refractionlight = AddOptionalBold(panel_table, false, StringTable.GetString1291());
            image_prism_shadow_i_r_queue_light = AddOptionalBold(panel_table, false, StringTable.GetString1291());

            // These two lines become the horizontal drops from each ray to the vertical line, and
            // both receive the same two attribute values.
            image_prism_shadow_i_line_first = AddOptionalBold(panel_table, false, StringTable.GetString780());
            image_prism_shadow_i_line_second = AddOptionalBold(panel_table, false, StringTable.GetString780());
           
            image_prism_shadow_i_line_first.SetAttribute(StringTable.GetString118(), StringTable.GetString1297(), false);
            image_prism_shadow_i_line_second.SetAttribute(StringTable.GetString118(), StringTable.GetString1297(), false);
            image_prism_shadow_i_line_first.SetAttribute(StringTable.GetString171(), StringTable.GetString363(), false);
            image_prism_shadow_i_line_second.SetAttribute(StringTable.GetString171(), StringTable.GetString363(), false);


            // Each corner label gets the alignment of the opposite corner, for example BottomRight
            // at the top-left corner.
            AddBoldLabel(panel_table, StringTable.GetString369(), p0, ContentAlignment.BottomRight);
            AddBoldLabel(panel_table, StringTable.GetString370(), p1, ContentAlignment.BottomLeft);
            AddBoldLabel(panel_table, StringTable.GetString550(), p2, ContentAlignment.TopLeft);
            AddBoldLabel(panel_table, StringTable.GetString1313(), p3, ContentAlignment.TopRight);
            AddBoldLabel(panel_table, StringTable.GetString54(), this.AB_para_p_lc_point, ContentAlignment.BottomCenter);
            AddBoldLabel(panel_table, StringTable.GetString281(), this.AB_para_p_lb_point, ContentAlignment.BottomLeft);
            // Every label kept in a field is first anchored at the hinge and later realigned by
            // UpdateView.
            i_Mirror_symmetry_dashline = AddBoldLabel(panel_table, StringTable.GetString1327(), this.AB_para_p_lb_point, ContentAlignment.TopRight);

            r_dashline = AddBoldLabel(panel_table, StringTable.GetString1292(), this.AB_para_p_lb_point, ContentAlignment.TopRight);
            r_dashline_1 = AddBoldLabel(panel_table, StringTable.GetString1293(), this.AB_para_p_lb_point, ContentAlignment.TopRight);

            r_dashline_2 = AddBoldLabel(panel_table, StringTable.GetString1294(), this.AB_para_p_lb_point, ContentAlignment.TopRight);
            r_dashline_21 = AddBoldLabel(panel_table, StringTable.GetString1295(), this.AB_para_p_lb_point, ContentAlignment.TopRight);

            t_dashline = AddBoldLabel(panel_table, StringTable.GetString1346(), this.AB_para_p_lb_point, ContentAlignment.TopRight);
            light_source_dashline = AddBoldLabel(panel_table, StringTable.GetString1127(), this.AB_para_p_lb_point, ContentAlignment.TopRight);
            prism_angle_of_incidence_AD_point = AddBoldLabel(panel_table, StringTable.GetString1207(), this.AB_para_p_lb_point, ContentAlignment.TopRight);
            angle_of_incidence_prism_AD_point = AddBoldLabel(panel_table, StringTable.GetString123(), this.AB_para_p_lb_point, ContentAlignment.TopRight);

            // These texts are moved in UpdateView to anchor points on the incoming and exit rays.
            prism_angle_of_incidence_point = AddPositionedText(panel_table, StringTable.GetString1296(), this.AB_para_p_lb_point, 6f);
            angle_of_incidence_point = AddPositionedText(panel_table, StringTable.GetString1297(), this.AB_para_p_lb_point, 6f);
            prism_angle_of_reflection_point = AddPositionedText(panel_table, StringTable.GetString1298(), this.AB_para_p_lb_point, 6f);
            angle_of_reflection_point = AddPositionedText(panel_table, StringTable.GetString1299(), this.AB_para_p_lb_point, 6f);



            // These elements hang from the root and are clipped to the image panel's bounds, so
            // whatever UpdateView moves beyond that rectangle is cut off.
            this.shadow_box = AddOptionalBold(g, false, StringTable.GetString1291());
            this.light_path_box = AddTextLabel(g, StringTable.GetString1297());
            this.angle_box = AddTextLabel(g, StringTable.GetString1296());

            System.Drawing.Drawing2D.GraphicsPath gph1 = new System.Drawing.Drawing2D.GraphicsPath();
            gph1.AddRectangle(image_scale);
            this.shadow_box.ClipPath = gph1;
            this.angle_box.ClipPath = gph1;
            this.light_path_box.ClipPath = gph1;

            // This is the bottom-centre of the image panel, the origin for point_of_theta1,
            // point_of_theta2 and point_of_cross_2.
            this.point_of_blade = new PointF(image_scale.X + image_scale.Width / 2, image_scale.Bottom);
            // This local scale hides the field. Both tapes use the same wide, flat rectangle,
            // scale wide and scale/40 high, so each can lie horizontally along a drop segment.
            float scale = this.scale / 40;
            RectangleF image1_o = new RectangleF(0, 0, this.scale, scale);
            this.image_tape1_o = g.AddChildFromXml(GridAxis.BuildGridPath(image1_o, StringTable.GetString0(),true,10,100), -1);
            this.image_tape2_o = g.AddChildFromXml(GridAxis.BuildGridPath(image1_o, StringTable.GetString0(),true,10,100), -1);

            
            System.Drawing.Drawing2D.GraphicsPath gph = new System.Drawing.Drawing2D.GraphicsPath();
            gph.AddRectangle(image_table);
            // The tapes are clipped to the table panel and stay hidden until OnChangedFlagSet
            // shows them.
            this.image_tape1_o.ClipPath = gph;
            this.image_tape2_o.ClipPath = gph;

            this.image_tape1_o.SetVisibility(false);
            this.image_tape2_o.SetVisibility(false);
        }
        private float disconvert(float d)
        {
            // Maps a length in the units of the value keyed 1067 to drawing units; with scale
            // 5000, 2.4 becomes 120.
            return d * this.scale / 100;
        }
        /// <summary>
        /// Redraws the diagram for the current values. calculate_positions must run first, since
        /// every point below is read from fields it sets.
        /// </summary>
        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            this.calculate_positions();
            Document.GetElementById(StringTable.GetString1287());
            SvgElement panel_scale = Document.GetElementById(StringTable.GetString1289());
            SetLineEndpoints(this.image_prism_shadow, this.point_of_i, this.AB_para_p_lb_point);
            SetLineEndpoints(this.image_prism_shadow_refractionlight, this.AB_para_p_lb_point, this.point_of_t);
            SetLineEndpoints(this.image_prism_shadow_i_r_queue_light, this.point_of_t, this.point_of_t2);
            // The two horizontal drops join each ray point at distance line_segment from the hinge
            // to the vertical line.
            SetLineEndpoints(this.image_prism_shadow_i_line_first, this.point_of_i_line_start, this.point_of_i_line_end);
            SetLineEndpoints(this.image_prism_shadow_i_line_second, this.point_of_t_line_start, this.point_of_t_line_end);
            SetLineEndpoints(this.shadow_box, this.point_of_blade, this.point_of_theta1);
            this.prism_angle_of_incidence_point.AlignTo(this.point_of_i_r, ContentAlignment.MiddleCenter, true);
            this.angle_of_incidence_point.AlignTo(this.point_of_i2, ContentAlignment.MiddleCenter, true);
            this.prism_angle_of_reflection_point.AlignTo(this.point_of_t0, ContentAlignment.MiddleCenter, true);
            this.angle_of_reflection_point.AlignTo(this.point_of_t1, ContentAlignment.MiddleCenter, true);
            // Clearing the transform first makes each update halve and align the element from an
            // untransformed state.
            this.angle_box.Attributes.Transform = null;
            this.light_path_box.Attributes.Transform = null;
            this.angle_box.ScaleBy(0.5f, 0.5f, false);
            this.light_path_box.ScaleBy(0.5f, 0.5f, false);
            this.angle_box.AlignTo(this.point_of_cross_2, ContentAlignment.BottomCenter, true);
            this.light_path_box.AlignTo(this.point_of_theta2, ContentAlignment.BottomCenter, true);
            // The -6 and +6 shift places these labels six units left of and below their anchors.
            this.r_dashline.AlignTo(new PointF(this.point_of_i_r.X - 6, this.point_of_i_r.Y + 6), ContentAlignment.TopRight, true);
            this.r_dashline_1.AlignTo(new PointF(this.point_of_i2.X - 6, this.point_of_i2.Y + 6), ContentAlignment.TopRight, true);
            this.i_Mirror_symmetry_dashline.AlignTo(this.point_of_t, ContentAlignment.TopRight, true);
            this.r_dashline_2.AlignTo(new PointF(this.point_of_t0.X - 6, this.point_of_t0.Y + 6), ContentAlignment.TopRight, true);
            this.r_dashline_21.AlignTo(new PointF(this.point_of_t1.X - 6, this.point_of_t1.Y + 6), ContentAlignment.TopRight, true);
            // These four labels mark the two ends of each drop segment.
            this.t_dashline.AlignTo(this.point_of_i_line_start, ContentAlignment.BottomCenter, true);
            this.light_source_dashline.AlignTo(this.point_of_i_line_end, ContentAlignment.BottomLeft, true);
            this.prism_angle_of_incidence_AD_point.AlignTo(this.point_of_t_line_start, ContentAlignment.MiddleRight, true);
            this.angle_of_incidence_prism_AD_point.AlignTo(this.point_of_t_line_end, ContentAlignment.BottomLeft, true);
            // panel_scale is reset, centred on the end of the exit segment and turned about it by
            // 90 minus the first angle.
            panel_scale.Attributes.Transform = null;
            panel_scale.AlignTo(this.point_of_t2, ContentAlignment.MiddleCenter, true);
            panel_scale.Rotate(90 - this.angle_of_incidence_AD, this.point_of_t2, true);
            // Each tape starts at the outer end of a drop segment, so it lies along the measured
            // horizontal offset.
            this.image_tape1_o.AlignTo(this.point_of_i_line_start, ContentAlignment.BottomLeft, true);
            this.image_tape2_o.AlignTo(this.point_of_t_line_start, ContentAlignment.TopLeft, true);
        }

        /// <summary>
        /// Derives every drawing point from the two angles in degrees, the divisor keyed 1104 and
        /// the cached rectangles, writing fields only. Directions use (sin, cos), so both angles
        /// are measured from the vertical line through the hinge.
        /// </summary>
        private void calculate_positions()
        {
            float angle_of_incidence = Graph.GetValueByName(StringTable.GetString1079());
            float anlge_of_GBCA = Graph.GetValueByName(StringTable.GetString1289());
            float optRI = Graph.GetValue(StringTable.GetString1104());
            float bench_height = image_bench.Height;
            float angle2 = (float)Math.Cos(angle_of_incidence * Math.PI / 180);
            float angle3 = (float)Math.Sin(angle_of_incidence * Math.PI / 180);
            float angle4 = (float)Math.Tan(anlge_of_GBCA * Math.PI / 180);
            float bench_width = image_bench.Width;

            // point_of_i is half the width back up the incoming ray from the hinge; point_of_i_r
            // and point_of_i2 lie on the same ray at 0.3 and 0.4 of the width.
            this.point_of_i = new PointF(this.AB_para_p_lb_point.X - this.angle_ratio_theta_2 * bench_width * angle3, this.AB_para_p_lb_point.Y - this.angle_ratio_theta_2 * bench_width * angle2); 
            this.point_of_i_r = new PointF(this.AB_para_p_lb_point.X - this.prism_corner_angle_ratio_lc_r * bench_width * angle3, this.AB_para_p_lb_point.Y - this.prism_corner_angle_ratio_lc_r * bench_width * angle2); 
            this.point_of_i2 = new PointF(this.AB_para_p_lb_point.X - this.prism_corner_angle_ratio_lb_e * bench_width * angle3, this.AB_para_p_lb_point.Y - this.prism_corner_angle_ratio_lb_e * bench_width * angle2);
            // The bottom-edge point sits tan(second angle) times the height to the right of the
            // hinge, so the hinge-to-bottom segment makes the second angle with the vertical; 20
            // degrees and a height of 300 give about 109.
            this.point_of_t = new PointF(this.AB_para_p_lb_point.X + angle4 * bench_height, image_bench.Bottom);
            // t0, t1 and t2 step 0.2, 0.3 and 0.5 of the width from point_of_t along the incoming
            // direction, so the exit segment is parallel to the incoming ray.
            this.point_of_t0 = new PointF(this.point_of_t.X + this.prism_corner_angle_ratio_lb_t * bench_width * angle3, this.point_of_t.Y + this.prism_corner_angle_ratio_lb_t * bench_width * angle2);
            this.point_of_t1 = new PointF(this.point_of_t.X + this.angle_ratio_theta_1 * bench_width * angle3, this.point_of_t.Y + this.angle_ratio_theta_1 * bench_width * angle2);
            this.point_of_t2 = new PointF(this.point_of_t.X + this.angle_ratio_theta_3 * bench_width * angle3, this.point_of_t.Y + this.angle_ratio_theta_3 * bench_width * angle2);

            this.angle_of_incidence_AD = angle_of_incidence;

            float sin_r = (float)Math.Sin(this.angle_of_incidence_AD * Math.PI / 180);
            // With 25 degrees and a ratio of 1.6, sin 25° is 0.423; divided by 1.6 that gives
            // 0.264, and Asin gives about 15.3 degrees. A quotient above 1 would make Math.Asin
            // return NaN.
            this.angle_of_incidence_prism = (float)(Math.Asin(sin_r / optRI) * 180 / Math.PI);
            // Splits line_segment into horizontal and vertical parts along the incoming ray; with
            // 120 and 25 degrees, i_offset is about 50.7 and i_length about 108.8.
            float i_offset = this.line_segment * angle3;
            float i_length = this.line_segment * angle2;
            float t_offset = this.line_segment * (float)Math.Sin(anlge_of_GBCA * Math.PI / 180);
            float t_length = this.line_segment * (float)Math.Cos(anlge_of_GBCA * Math.PI / 180);
            // point_of_i_line_start is line_segment back along the incoming ray, and
            // point_of_i_line_end is level with it on the vertical line, so the drop between them
            // is i_offset long. The t_line pair does the same on the bent ray below the hinge,
            // using the second angle.
            this.point_of_i_line_start = new PointF(this.AB_para_p_lb_point.X - i_offset, this.AB_para_p_lb_point.Y - i_length);
            this.point_of_i_line_end = new PointF(this.AB_para_p_lb_point.X, this.AB_para_p_lb_point.Y - i_length);
            this.point_of_t_line_start = new PointF(this.AB_para_p_lb_point.X, this.AB_para_p_lb_point.Y + t_length);
            this.point_of_t_line_end = new PointF(this.AB_para_p_lb_point.X + t_offset, this.AB_para_p_lb_point.Y + t_length);
            // With 15.3 and 20 degrees the difference is -4.7 degrees, about -0.082 radians, so
            // angle7 is about 0.026 and the negative tangent moves the points below to the right
            // of point_of_blade.
            double angle6 = (this.angle_of_incidence_prism - anlge_of_GBCA) * Math.PI / 180;
            float angle7 = (float)(Math.Abs(angle6) / Math.PI);

            float half_bench_height = bench_height / 2;
            float angle_other = (float)Math.Tan(angle6);

            // These three points lie on one line through point_of_blade with a sideways-to-upward
            // ratio of tan(angle6), at angle7 of half the height, a fifth of that, and a quarter
            // of the full height.
            this.point_of_theta2 = new PointF(this.point_of_blade.X - angle7 * half_bench_height * angle_other, this.point_of_blade.Y - angle7 * half_bench_height);
            this.point_of_cross_2 = new PointF(this.point_of_blade.X - 0.2f * angle7 * half_bench_height * angle_other, this.point_of_blade.Y - 0.2f * angle7 * half_bench_height);
            this.point_of_theta1 = new PointF(this.point_of_blade.X - 0.5f * (half_bench_height) * angle_other, this.point_of_blade.Y - 0.5f * (half_bench_height));
        }
        
        /// <summary>
        /// Builds one series pairing the columns keyed 247 and 304, with a single linear line
        /// shape.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> obj_list = new List<KeyValuePair<string, string>>();
            List<LineShape> curve_shape_list = new List<LineShape>();
            curve_shape_list.Add(LineShape.LINEAR);

            obj_list.Add(new KeyValuePair<string, string>(StringTable.GetString247(), StringTable.GetString304()));

            Chart2 drawable_objects = new Chart2(obj_list, curve_shape_list);
            return drawable_objects;
        }


        /// <summary>
        /// Returns a clone of the sweep table with two lengths filled in for each step, from the
        /// first column, the divisor keyed 1104 and the length keyed 1067.
        /// </summary>
        public override SweepTable CloneTable()
        {
            SweepTable calc_datatable = Table.Clone();
            calc_datatable.FillFirstVariable();
            int cols = calc_datatable.CountSteps();
            float ri = Graph.GetValue(StringTable.GetString1104());
            float bench_width = Graph.GetValue(StringTable.GetString1067());
            // Uses the same 0.4 ratio as line_segment in BuildLayout, applied to the length value
            // instead of the drawn height.
            float line_segment_ = this.prism_corner_angle_ratio_lb_i * bench_width;
            for (int i = 0; i < cols; i++)
            {
                // With 25 degrees, a ratio of 1.6 and a length of 6, line_segment_ is 2.4. offset
                // is 0.423 × 2.4 = 1.01 and l_ is 0.264 × 2.4 = 0.634, so offset is ri times l_ up
                // to float rounding.
                float theta1 = calc_datatable.GetResults()[StringTable.GetString1079()][i];
                float sin_theta1 = (float)Math.Sin(theta1 * Math.PI / 180);
                float sin_theta3 = sin_theta1 / ri;
                float offset = sin_theta1 * line_segment_;
                float l_ = sin_theta3 * line_segment_;
                calc_datatable.GetResults()[StringTable.GetString247()][i] = AcousticMath.RoundSignificant((double)l_);
                calc_datatable.GetResults()[StringTable.GetString304()][i] = AcousticMath.RoundSignificant((double)offset);
            }
            return calc_datatable;
        }

        /// <summary>
        /// CloneTable reads the first variable and writes the other two. The sweep bounds of 25 and
        /// 65 lie inside the 20 to 70 range that CreateGraph allows for the same key.
        /// </summary>
        protected override SweepTable CreateTable()
        {
            SweepTable drawable_data = new SweepTable();
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString1079(), StringTable.GetString1300(), StringTable.GetString1117(), 0, ConstantGroup.None, false));
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.GetString1347(), StringTable.GetString1108(), 0, ConstantGroup.None, false));
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString304(), StringTable.GetString1348(), StringTable.GetString1108(), 0, ConstantGroup.None, false));
            drawable_data.SetMinValue(25);
            drawable_data.SetMaxValue(65);
            drawable_data.SetStepValue(10);
            return drawable_data;
        }
        /// <summary>
        /// Builds the live value set. Only the two angle variables get ranges and steps and are
        /// listed in VariableNames; the length and the ratio are only added.
        /// </summary>
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession drawable_data = new ExperimentSession();
            ReadingItem item = new ReadingItem(StringTable.GetString1079(), StringTable.GetString1300(), StringTable.GetString1117(), 25f, ConstantGroup.None, false);
            item.Max = 70;
            item.Min = 20;
            item.Step = 0.1f;
            drawable_data.AddVariable(item);
            drawable_data.VariableNames.Add(item.Key);
            // This is the second angle: default 20, range 5 to 50, step 0.1. Its key is also the
            // element id of panel_scale.
            item = new ReadingItem(StringTable.GetString1289(), StringTable.GetString1303(), StringTable.GetString1117(), 20, ConstantGroup.None, false);
            item.Max = 50;
            item.Min = 5;
            item.Step = 0.1f;
            drawable_data.AddVariable(item);
            drawable_data.VariableNames.Add(item.Key);
            ReadingItem item1 = new ReadingItem(StringTable.GetString1067(), StringTable.GetString1345(), StringTable.GetString1108(), 6, ConstantGroup.None, true);
            // With ri at its default of 1.6, sin θ / ri never exceeds 0.625, so every Asin stays
            // defined.
            ReadingItem item2 = new ReadingItem(StringTable.GetString1104(), StringTable.GetString1305(), StringTable.GetString0(), 1.6f, ConstantGroup.RefractiveIndex, false);
            drawable_data.AddVariable(item1);
            drawable_data.AddVariable(item2);
            return drawable_data;
        }


        /// <summary>
        /// The tapes are shown exactly when IsChanged is true, and the bench element, which has the
        /// same id as panel_bench, is shown exactly when it is false.
        /// </summary>
        public override void OnChangedFlagSet()
        {
            this.image_tape1_o.SetVisibility(IsChanged);
            this.image_tape2_o.SetVisibility(IsChanged);
            Document.GetElementById(StringTable.GetString1265()).SetVisibility(!IsChanged);
        }

        /// <summary>
        /// Recomputes the table through CloneTable and fits the first series. Because the two
        /// charted columns are proportional by a factor of ri, the slope depends on ri; it is
        /// rounded and stored under key 0 as the only entry.
        /// </summary>
        public override Dictionary<int, float> GetExtraValues()
        {
            Dictionary<int, float> constant = new Dictionary<int, float>();
            SweepTable data = this.CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(data);
            constant[0] = AcousticMath.RoundSignificant((double)fit.Slope());
            return constant;
        }


    }
}
