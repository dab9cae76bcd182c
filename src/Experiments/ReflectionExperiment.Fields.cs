/*
 * Drawing state for this partial class. It holds a scale, paired angle ratios, four rectangles,
 * points for the light path, and SvgElement references for shadows, dashed lines, angle markers,
 * boxes and tapes. Several fields are declared on one line, and each of them has the type named at
 * the start of that line.
 */
using System.Drawing;
using Controls;

namespace Experiments
{
    partial class ReflectionExperiment
    {
        private float scale;
        /// <summary>
        /// Each float on these lines starts at 0, since none has an initialiser.
        /// </summary>
        private float prism_corner_angle_ratio_lb_i, prism_corner_angle_ratio_lb_r;
        private float prism_corner_angle_ratio_lc_i, prism_corner_angle_ratio_lc_r;
        private float prism_corner_angle_ratio_lb_e, prism_corner_angle_ratio_lb_t;
        private float angle_ratio_theta_1, angle_ratio_theta_2;
        private float angle_of_AD_normal, angle_of_incidence_prism;

        private RectangleF image_table, image_bench, image_scale, image_measuring_tape_of_nails;

        private PointF AB_para_p_lb_point, AB_para_p_lb_queue_point, AB_para_p_lc_point;
        private PointF point_of_blade, point_of_i, point_of_i1, point_of_i2;
        private PointF point_of_t, point_of_t0, point_of_t1, point_of_t2;
        private PointF point_of_theta1, point_of_theta2, point_of_cross_2;

        /// <summary>
        /// Each SvgElement on these lines starts as null until assigned elsewhere in the class.
        /// </summary>
        private SvgElement image_prism_shadow, image_prism_shadow_refractionlight, image_prism_shadow_i_r_queue_light;
        private SvgElement i_dashline, r_dashline, r_dashline1, r_dashline12, r_dashline2, r_dashline21;
        private SvgElement prism_angle_of_incidence_point, angle_of_incidence_point;
        private SvgElement prism_angle_of_reflection_point, angle_of_reflection_point;
        private SvgElement shadow_box, light_path_box, angle_box;
        private SvgElement image_tape1_o, image_tape2_o;
    }
}
