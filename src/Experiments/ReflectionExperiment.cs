/*
 * Builds and animates an SVG diagram of a ray meeting a rectangular bench, and tabulates values
 * derived from the same angles for charting. BuildLayout caches the bounds of four document
 * elements, fixes a hinge point on the bench's top edge and creates every line, label and
 * measuring tape. UpdateView then calls calculate_positions and moves those same elements to the
 * points it has stored in fields. CreateTable defines the sweep, CloneTable fills its derived
 * columns, and GetExtraValues fits a line through the series from CreateSeries. BuildLayout must
 * run before UpdateView or OnChangedFlagSet, because both use the elements and bounds it stores.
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
    internal partial class ReflectionExperiment : ExperimentBase
    {
        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="mainform">Mainform</param>
        public ReflectionExperiment(string mainform) : base(mainform)
        {
            // Each ratio below is a fraction of the bench rectangle's width. BuildLayout uses lb_i
            // and lb_r to place the hinge point and to set how far the vertical line overhangs the
            // bench. calculate_positions uses the others as distances along the drawn rays.
            this.scale = 1.0f;
            this.prism_corner_angle_ratio_lb_i = 0.25f; this.prism_corner_angle_ratio_lb_r = 0.2f;
            this.prism_corner_angle_ratio_lc_i = 0.1f; this.prism_corner_angle_ratio_lc_r = 0.2f;
            this.prism_corner_angle_ratio_lb_e = 0.15f; this.prism_corner_angle_ratio_lb_t = 0.25f;
            this.angle_ratio_theta_1 = 0.5f; this.angle_ratio_theta_2 = 0.5f;
            IsHighlighted = true;
        }

        public override void BuildLayout()
        {
            SvgElement panel_table = Document.GetElementById(StringTable.GetString1287());
            SvgElement panel_bench = Document.GetElementById(StringTable.GetString1265());
            SvgElement panel_Image = Document.GetElementById(StringTable.GetString1288());
            SvgElement panel_scale = Document.GetElementById(StringTable.GetString1289());

            panel_bench.SetAttribute(StringTable.GetString146(), 0.5f, true);

            // These rectangles are cached in fields and reused by calculate_positions and
            // UpdateView; image_scale also becomes the clip region of the three boxes created
            // further down.
            image_table = panel_table.GetBounds2();
            image_bench = panel_bench.GetBounds2();
            image_scale = panel_Image.GetBounds2();
            image_measuring_tape_of_nails = panel_scale.GetBounds2();

            float s = Graph.GetValue(StringTable.GetString1067());
            // Gives drawing units per 100 units of the value keyed 1067. A bench 300 high with a
            // value of 6 gives 5000, so disconvert(6) returns the bench height of 300 again.
            this.scale = 100 * image_bench.Height / s;  

            SvgElement g = Document.GetRootElement();
            PointF p0 = image_bench.Location;
            PointF p1 = new PointF(image_bench.Right, image_bench.Y);
            PointF p2 = new PointF(image_bench.Right, image_bench.Bottom);
            PointF p3 = new PointF(image_bench.X, image_bench.Bottom);

            // The hinge sits on the top edge, a quarter of the width in from the left. For a bench
            // at X 100, Y 50, 400 wide and 300 high, the hinge is (200, 50) and the point below it
            // is (200, 350); the point above is (200, -30) and pLC_queue is (200, 430).
            this.AB_para_p_lb_point = new PointF(image_bench.X + this.prism_corner_angle_ratio_lb_i * image_bench.Width, image_bench.Y);
            this.AB_para_p_lb_queue_point = new PointF(this.AB_para_p_lb_point.X, image_bench.Bottom);
            this.AB_para_p_lc_point = new PointF(this.AB_para_p_lb_point.X, this.AB_para_p_lb_point.Y - image_bench.Width * this.prism_corner_angle_ratio_lb_r);
            PointF pLC_queue = new PointF(this.AB_para_p_lb_queue_point.X, this.AB_para_p_lb_queue_point.Y + this.prism_corner_angle_ratio_lb_r * image_bench.Width);

            AddRectangleBox(panel_table, image_bench);
            // The vertical line through the hinge runs past both the top and bottom edges by lb_r
            // times the width.
            SetLineEndpoints(AddOptionalBold(panel_table, false, StringTable.GetString780()),
                this.AB_para_p_lc_point, pLC_queue);

            // The three ray segments are only created here; UpdateView sets their endpoints on
            // every call.
            image_prism_shadow = AddOptionalBold(panel_table, false, StringTable.GetString1291());
            image_prism_shadow_refractionlight = AddOptionalBold(panel_table, false, StringTable.GetString1291());
            image_prism_shadow_i_r_queue_light = AddOptionalBold(panel_table, false, StringTable.GetString1291());
            // Each corner label gets the alignment of the opposite corner, for example BottomRight
            // at the top-left corner.
            AddBoldLabel(panel_table, StringTable.GetString369(), p0, ContentAlignment.BottomRight);
            AddBoldLabel(panel_table, StringTable.GetString370(), p1, ContentAlignment.BottomLeft);
            AddBoldLabel(panel_table, StringTable.GetString550(), p2, ContentAlignment.TopLeft);
            AddBoldLabel(panel_table, StringTable.GetString1313(), p3, ContentAlignment.TopRight);
            AddBoldLabel(panel_table, StringTable.GetString54(), this.AB_para_p_lc_point, ContentAlignment.BottomCenter);
            AddBoldLabel(panel_table, StringTable.GetString1134(), this.AB_para_p_lb_point, ContentAlignment.BottomLeft);
            AddBoldLabel(panel_table, StringTable.GetString127(), this.AB_para_p_lb_queue_point,ContentAlignment.TopRight);
            // The anchors of the labels kept in fields are only initial; UpdateView realigns each
            // one to a computed point.
            i_dashline = AddBoldLabel(panel_table, StringTable.GetString1128(), this.AB_para_p_lb_queue_point, ContentAlignment.TopRight);
            
            r_dashline = AddBoldLabel(panel_table, StringTable.GetString281(), this.AB_para_p_lb_queue_point, ContentAlignment.TopRight);
            r_dashline1 = AddBoldLabel(panel_table, StringTable.GetString1292(), this.AB_para_p_lb_point, ContentAlignment.TopRight);
            r_dashline12 = AddBoldLabel(panel_table, StringTable.GetString1293(), this.AB_para_p_lb_point, ContentAlignment.TopRight);

            r_dashline2 = AddBoldLabel(panel_table, StringTable.GetString1294(), this.AB_para_p_lb_queue_point, ContentAlignment.TopRight);
            r_dashline21 = AddBoldLabel(panel_table, StringTable.GetString1295(), this.AB_para_p_lb_queue_point, ContentAlignment.TopRight);

            // These four texts are also moved in UpdateView, to anchor points along the incoming
            // and exit rays.
            prism_angle_of_incidence_point = AddPositionedText(panel_table, StringTable.GetString1296(), this.AB_para_p_lb_point, 6f);
            angle_of_incidence_point = AddPositionedText(panel_table, StringTable.GetString1297(), this.AB_para_p_lb_point, 6f);
            prism_angle_of_reflection_point = AddPositionedText(panel_table, StringTable.GetString1298(), this.AB_para_p_lb_point, 6f);
            angle_of_reflection_point = AddPositionedText(panel_table, StringTable.GetString1299(), this.AB_para_p_lb_point, 6f);


            // These three elements hang from the root rather than the table panel. They are
            // clipped to the bounds of the image panel, so anything UpdateView moves past that
            // rectangle is cut off.
            this.shadow_box = AddOptionalBold(g, false, StringTable.GetString1291());
            this.light_path_box = AddTextLabel(g, StringTable.GetString1297());
            this.angle_box = AddTextLabel(g, StringTable.GetString1296());

            System.Drawing.Drawing2D.GraphicsPath gph1 = new System.Drawing.Drawing2D.GraphicsPath();
            gph1.AddRectangle(image_scale);
            this.shadow_box.ClipPath = gph1;
            this.angle_box.ClipPath = gph1;
            this.light_path_box.ClipPath = gph1;

            // This is the bottom-centre of the image panel; calculate_positions measures
            // point_of_theta1, point_of_theta2 and point_of_cross_2 upward from it.
            this.point_of_blade = new PointF(image_scale.X + image_scale.Width / 2, image_scale.Bottom);
            // This local scale hides the field for the rest of the method. It is one fortieth of
            // the field value and sets the thin side of each tape, so tape 1 is tall and narrow
            // and tape 2 is wide and flat.
            float scale = this.scale / 40;
            RectangleF image1_o = new RectangleF(0, 0, scale, this.scale);
            RectangleF image2_o = new RectangleF(0, 0, this.scale, scale);
            this.image_tape1_o = g.AddChildFromXml(GridAxis.BuildGridPath(image1_o, StringTable.GetString0(), true, 10, 100), -1);
            this.image_tape2_o = g.AddChildFromXml(GridAxis.BuildGridPath(image2_o, StringTable.GetString0(), true, 10, 100), -1);
            System.Drawing.Drawing2D.GraphicsPath gph = new System.Drawing.Drawing2D.GraphicsPath();
            gph.AddRectangle(image_table);
            // The tapes are clipped to the table panel's bounds, not to the image panel's.
            this.image_tape1_o.ClipPath = gph;
            this.image_tape2_o.ClipPath = gph;

            // Tape 1 hangs from the hinge point and tape 2 starts at the point below it; both stay
            // hidden until OnChangedFlagSet shows them.
            this.image_tape1_o.AlignTo(this.AB_para_p_lb_point, ContentAlignment.TopRight, true);
            this.image_tape2_o.AlignTo(this.AB_para_p_lb_queue_point, ContentAlignment.TopLeft, true);
            this.image_tape1_o.SetVisibility(false);
            this.image_tape2_o.SetVisibility(false);

        }
        /// <summary>
        /// 将实际距离按一定比例转化下图中的尺寸
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private float disconvert(float d)
        {
            // With scale 5000 from BuildLayout, 6 becomes 300 and 1 becomes 50.
            return d * this.scale / 100;
        }

        /// <summary>
        /// Redraws the diagram for the current graph values. calculate_positions runs first because
        /// every point used below comes from the fields it sets.
        /// </summary>
        public override void UpdateView()
        {
            Document.GetRootElement().ResetComputedStyles();
            this.calculate_positions();
            Document.GetElementById(StringTable.GetString1287());
            SvgElement panel_scale = Document.GetElementById(StringTable.GetString1289());
            // The incident segment ends at the hinge, the second runs from the hinge to the
            // bottom-edge point, and the third leaves that point in the exit direction.
            SetLineEndpoints(this.image_prism_shadow, this.point_of_i, this.AB_para_p_lb_point);
            SetLineEndpoints(this.image_prism_shadow_refractionlight, this.AB_para_p_lb_point, this.point_of_t);
            SetLineEndpoints(this.image_prism_shadow_i_r_queue_light, this.point_of_t, this.point_of_t2);
            SetLineEndpoints(this.shadow_box, this.point_of_blade, this.point_of_theta1);
            // This value is read here only to rotate panel_scale at the end of the method.
            float angle_of_incidence = Graph.GetValueByName(StringTable.GetString1079());
            this.prism_angle_of_incidence_point.AlignTo(this.point_of_i2, ContentAlignment.MiddleCenter, true);
            this.angle_of_incidence_point.AlignTo(this.point_of_i1, ContentAlignment.MiddleCenter, true);
            this.prism_angle_of_reflection_point.AlignTo(this.point_of_t0, ContentAlignment.MiddleCenter, true);
            this.angle_of_reflection_point.AlignTo(this.point_of_t1, ContentAlignment.MiddleCenter, true);
            // Clearing the transform first makes each update start from the untransformed element
            // before it is halved and aligned.
            this.angle_box.Attributes.Transform = null;
            this.light_path_box.Attributes.Transform = null;
            this.angle_box.ScaleBy(0.5f, 0.5f, false);
            this.light_path_box.ScaleBy(0.5f, 0.5f, false);
            this.angle_box.AlignTo(this.point_of_cross_2, ContentAlignment.BottomCenter, true);
            this.light_path_box.AlignTo(this.point_of_theta2, ContentAlignment.BottomCenter, true);
            this.i_dashline.AlignTo(this.point_of_i, ContentAlignment.MiddleRight, true);
            // The -6 and +6 shift places these labels six units left of and below their anchor
            // points.
            this.r_dashline1.AlignTo(new PointF(this.point_of_i2.X - 6, this.point_of_i2.Y + 6), ContentAlignment.TopRight, true);
            this.r_dashline12.AlignTo(new PointF(this.point_of_i1.X - 6, this.point_of_i1.Y + 6), ContentAlignment.TopRight, true);
            this.r_dashline.AlignTo(this.point_of_t, ContentAlignment.TopRight, true);
            this.r_dashline2.AlignTo(new PointF(this.point_of_t0.X - 6, this.point_of_t0.Y + 6), ContentAlignment.TopRight, true);
            this.r_dashline21.AlignTo(new PointF(this.point_of_t1.X - 6, this.point_of_t1.Y + 6), ContentAlignment.TopRight, true);
            // panel_scale is reset, centred on the end of the exit segment and turned by the first
            // angle about that point.
            panel_scale.Attributes.Transform = null;
            panel_scale.AlignTo(this.point_of_t2, ContentAlignment.MiddleCenter, true);
            panel_scale.Rotate(angle_of_incidence, this.point_of_t2, true);
            float anlge_of_GBCA = Graph.GetValueByName(StringTable.GetString1289());
            // Tape 1 is reset, re-hung from the hinge and turned about it by minus the second
            // angle.
            this.image_tape1_o.Attributes.Transform = null;
            this.image_tape1_o.AlignTo(this.AB_para_p_lb_point, ContentAlignment.TopRight, true);
            this.image_tape1_o.Rotate(-anlge_of_GBCA, this.AB_para_p_lb_point, true);
        }

        /// <summary>
        /// Derives every drawing point from two angles in degrees, the value keyed 1104 used as a
        /// divisor, and the cached bench and image rectangles. It writes fields only and draws
        /// nothing.
        /// </summary>
        private void calculate_positions()
        {
            float angle_of_incidence = Graph.GetValueByName(StringTable.GetString1079());
            float anlge_of_GBCA = Graph.GetValueByName(StringTable.GetString1289());
            float optRI = Graph.GetValue(StringTable.GetString1104());
            float bench_height = image_bench.Height;
            // angle2 and angle3 are the cosine and sine of the first angle, so ray directions are
            // measured from the horizontal; angle4 is the tangent of the second angle.
            float angle2 = (float)Math.Cos(angle_of_incidence * Math.PI / 180);
            float angle3 = (float)Math.Sin(angle_of_incidence * Math.PI / 180);
            float angle4 = (float)Math.Tan(anlge_of_GBCA * Math.PI / 180);
            float bench_width = image_bench.Width;

            // point_of_i lies half the bench width back along the incoming ray from the hinge, up
            // and to the left because screen Y grows downward. point_of_i2 and point_of_i1 sit on
            // the same ray at 0.1 and 0.2 of the width.
            this.point_of_i = new PointF(this.AB_para_p_lb_point.X - this.angle_ratio_theta_1 * bench_width * angle2, this.AB_para_p_lb_point.Y - this.angle_ratio_theta_1 * bench_width * angle3); 
            this.point_of_i2 = new PointF(this.AB_para_p_lb_point.X - this.prism_corner_angle_ratio_lc_i * bench_width * angle2, this.AB_para_p_lb_point.Y - this.prism_corner_angle_ratio_lc_i * bench_width * angle3); 
            this.point_of_i1 = new PointF(this.AB_para_p_lb_point.X - this.prism_corner_angle_ratio_lc_r * bench_width * angle2, this.AB_para_p_lb_point.Y - this.prism_corner_angle_ratio_lc_r * bench_width * angle3);
            // The bottom-edge point is shifted right of the point below the hinge by tan(second
            // angle) times the bench height; 20 degrees and a height of 300 give about 109.
            this.point_of_t = new PointF(this.AB_para_p_lb_queue_point.X + angle4 * bench_height, this.AB_para_p_lb_queue_point.Y);
            // t0, t1 and t2 step 0.15, 0.25 and 0.5 of the width from point_of_t along the same
            // (cos, sin) direction as the incoming ray, so the exit segment is parallel to it.
            this.point_of_t0 = new PointF(this.point_of_t.X + this.prism_corner_angle_ratio_lb_e * bench_width * angle2, this.point_of_t.Y + this.prism_corner_angle_ratio_lb_e * bench_width * angle3);
            this.point_of_t1 = new PointF(this.point_of_t.X + this.prism_corner_angle_ratio_lb_t * bench_width * angle2, this.point_of_t.Y + this.prism_corner_angle_ratio_lb_t * bench_width * angle3);
            this.point_of_t2 = new PointF(this.point_of_t.X + this.angle_ratio_theta_2 * bench_width * angle2, this.point_of_t.Y + this.angle_ratio_theta_2 * bench_width * angle3);

            // The first angle is taken from the horizontal, so its complement is the angle to the
            // vertical.
            this.angle_of_AD_normal = 90 - angle_of_incidence;

            float sin_r = (float)Math.Sin(this.angle_of_AD_normal * Math.PI / 180);
            // This is the Snell's-law form. With a first angle of 35 and a ratio of 1.6, sin 55°
            // is 0.819; divided by 1.6 that gives 0.512, and Asin gives about 30.8 degrees. A
            // quotient above 1 would make Math.Asin return NaN, which then flows into the points
            // below.
            this.angle_of_incidence_prism = (float)(Math.Asin(sin_r / optRI) * 180 / Math.PI);

            // angle6 is the difference from the second angle in radians, and angle7 is its size as
            // a fraction of pi. For example, 30.8 minus 20 is 10.8 degrees, which is 0.188
            // radians, so angle7 is about 0.06.
            double angle6 = (this.angle_of_incidence_prism - anlge_of_GBCA) * Math.PI / 180;
            float angle7 = (float)(Math.Abs(angle6) / Math.PI);

            float half_bench_height = bench_height / 2;
            float angle_other = (float)Math.Tan(angle6);

            // All three points lie on one line through point_of_blade whose sideways-to-upward
            // ratio is tan(angle6), leaning left for a positive difference and right for a
            // negative one. point_of_theta2 is angle7 of half the bench height up,
            // point_of_cross_2 a fifth of that, and point_of_theta1 a quarter of the full height.
            this.point_of_theta2 = new PointF(this.point_of_blade.X - angle7 * half_bench_height * angle_other, this.point_of_blade.Y - angle7 * half_bench_height);
            this.point_of_cross_2 = new PointF(this.point_of_blade.X - 0.2f * angle7 * half_bench_height * angle_other, this.point_of_blade.Y - 0.2f * angle7 * half_bench_height);
            this.point_of_theta1 = new PointF(this.point_of_blade.X - 0.5f * (half_bench_height) * angle_other, this.point_of_blade.Y - 0.5f * (half_bench_height));

        }

        
        /// <summary>
        /// Builds one series pairing the columns keyed 1339 and 1340, with a single linear line
        /// shape.
        /// </summary>
        protected override Chart2 CreateSeries()
        {
            List<KeyValuePair<string, string>> obj_list = new List<KeyValuePair<string, string>>();
            List<LineShape> curve_shape_list = new List<LineShape>();
            curve_shape_list.Add(LineShape.LINEAR);

            obj_list.Add(new KeyValuePair<string, string>(StringTable.GetString1339(),StringTable.GetString1340()));

            Chart2 drawable_objects = new Chart2(obj_list, curve_shape_list);
            return drawable_objects;
        }

        /// <summary>
        /// Returns a clone of the sweep table with its derived columns computed for each step from
        /// the first column, the divisor keyed 1104 and the length keyed 1067.
        /// </summary>
        public override SweepTable CloneTable()
        {
            SweepTable calc_datatable = Table.Clone();
            calc_datatable.FillFirstVariable();
            int cols = calc_datatable.CountSteps();
            float ri = Graph.GetValue(StringTable.GetString1104());
            float bench_width = Graph.GetValue(StringTable.GetString1067());
            for (int i = 0; i < cols; i++)
            {
                // With 35 degrees, a ratio of 1.6 and a length of 6: cos is 0.819 and sin_theta3 =
                // sin 55° / 1.6 = 0.512. Asin gives 30.8 degrees, whose tangent times 6 is 3.58,
                // and x = 3.58 / 0.512 = 6.99.
                float theta1 = calc_datatable.GetResults()[StringTable.GetString1079()][i];
                float cos = (float)Math.Cos(theta1 * Math.PI / 180);
                // Because sin(90 - θ) equals cos θ, this column is the cos column divided by ri
                // before rounding, so the two charted columns are proportional with a factor of
                // ri.
                float sin_theta3 = (float)Math.Sin((90 - theta1) * Math.PI / 180) / ri;
                float theta2 = (float)Math.Tan((float)Math.Asin(sin_theta3)) * bench_width;
                float x = theta2 / sin_theta3;
                calc_datatable.GetResults()[StringTable.GetString247()][i] = AcousticMath.RoundSignificant((double)theta2);
                calc_datatable.GetResults()[StringTable.GetString304()][i] = AcousticMath.RoundSignificant((double)x);
                calc_datatable.GetResults()[StringTable.GetString1339()][i] = AcousticMath.RoundSignificant((double)sin_theta3);
                calc_datatable.GetResults()[StringTable.GetString1340()][i] = AcousticMath.RoundSignificant((double)cos);
            }
            return calc_datatable;
        }
    

        /// <summary>
        /// CloneTable reads the first variable and writes the other four, which all start at 0.
        /// </summary>
        protected override SweepTable CreateTable()
        {
            SweepTable drawable_data = new SweepTable();
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString1079(), StringTable.GetString1341(), StringTable.GetString1117(), 0, ConstantGroup.None, false));
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString247(), StringTable.GetString1342(), StringTable.GetString1108(), 0, ConstantGroup.None, false));
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString304(), StringTable.GetString1343(), StringTable.GetString1108(), 0, ConstantGroup.None, false));
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString1340(), StringTable.GetString1340(), StringTable.GetString0(), 0, ConstantGroup.None, false));
            drawable_data.AddVariable(new ReadingItem(StringTable.GetString1339(), StringTable.GetString1344(), StringTable.GetString0(), 0, ConstantGroup.None, false));
            // The sweep bounds of 35 and 75 lie inside the 30 to 80 range that CreateGraph allows
            // for the same key.
            drawable_data.SetMinValue(35);
            drawable_data.SetMaxValue(75);
            drawable_data.SetStepValue(10);
            return drawable_data;
        }
        /// <summary>
        /// Builds the live value set. The two angle variables get ranges and steps and are listed
        /// in VariableNames; the length and the ratio are only added.
        /// </summary>
        protected override ExperimentSession CreateGraph()
        {
            ExperimentSession drawable_data = new ExperimentSession();
            ReadingItem item = new ReadingItem(StringTable.GetString1079(), StringTable.GetString1341(), StringTable.GetString1117(), 35f, ConstantGroup.None, false);
            item.Max = 80;
            item.Min = 30;
            item.Step = 0.1f;
            drawable_data.AddVariable(item);
            drawable_data.VariableNames.Add(item.Key);
            // This is the second angle: default 20, range 5 to 50, step 0.1. Its key is the same
            // string used as the element id of panel_scale.
            item = new ReadingItem(StringTable.GetString1289(), StringTable.GetString1303(), StringTable.GetString1117(), 20, ConstantGroup.None, false);
            item.Max = 50;
            item.Min = 5;
            item.Step = 0.1f;
            drawable_data.AddVariable(item);
            drawable_data.VariableNames.Add(item.Key);
            ReadingItem item1 = new ReadingItem(StringTable.GetString1067(), StringTable.GetString1345(), StringTable.GetString1108(), 6, ConstantGroup.None, true);
            // With ri at its default of 1.6, sin(90 - θ)/ri never exceeds 0.625, so the Asin calls
            // stay defined.
            ReadingItem item2 = new ReadingItem(StringTable.GetString1104(), StringTable.GetString1305(), StringTable.GetString0(), 1.6f, ConstantGroup.RefractiveIndex, false);
            drawable_data.AddVariable(item1);
            drawable_data.AddVariable(item2);
            return drawable_data;
        }

        /// <summary>
        /// 设置测量角度的物体是否显示
        /// </summary>
        public override void OnChangedFlagSet()
        {
            // The tapes are shown exactly when IsChanged is true, and the bench element, which has
            // the same id as panel_bench, is shown exactly when it is false.
            this.image_tape1_o.SetVisibility(IsChanged);
            this.image_tape2_o.SetVisibility(IsChanged);
            Document.GetElementById(StringTable.GetString1265()).SetVisibility(!IsChanged);
        }
        /// <summary>
        /// 设置系统参数
        /// </summary>
        public override Dictionary<int, float> GetExtraValues()
        {
            // Recomputes the table through CloneTable rather than reading Table, fits a line to
            // the first series, and stores its rounded slope as the only entry, under key 0.
            Dictionary<int, float> constant = new Dictionary<int, float>();
            SweepTable data = this.CloneTable();
            LinearFit fit = Series.Items[0].BuildLinearFunction(data);
            constant[0] = AcousticMath.RoundSignificant((double)fit.Slope());
            return constant;
        }


    }
}
