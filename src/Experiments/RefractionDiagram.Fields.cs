/*
 * Drawing state for this partial class, visible to every part of it. There are no using
 * directives, so each type is written in full as System.Drawing, Controls or ArcDialScale. The
 * state is rectangles, points, SvgElement references, float ratios and two ArcDialScale instances.
 * Four pins each have a matching point, ratio, label and marker, plus separate view pins.
 */
namespace Experiments {
    
    
    internal partial class RefractionDiagram {
        
        /// <summary>
        /// RectangleF and PointF fields are structs and start as all-zero values.
        /// </summary>
        private System.Drawing.RectangleF gqa;
        
        private System.Drawing.RectangleF gqb;
        
        private System.Drawing.RectangleF paperBounds;
        
        private System.Drawing.RectangleF markerBounds;
        
        private System.Drawing.RectangleF sourceBounds;
        
        /// <summary>
        /// The four pin points have matching fields further down: pin1Ratio to pin4Ratio, pin1Label
        /// to pin4Label, and pin1Marker to pin4Marker.
        /// </summary>
        private System.Drawing.PointF pin1;
        
        private System.Drawing.PointF pin2;
        
        private System.Drawing.PointF pin3;
        
        private System.Drawing.PointF pin4;
        
        private System.Drawing.PointF incidentStart;
        
        private System.Drawing.PointF gqk;
        
        private System.Drawing.PointF gql;
        
        private System.Drawing.PointF gqm;
        
        private System.Drawing.PointF reflectionNormalEnd;
        
        private System.Drawing.PointF gqo;
        
        private System.Drawing.PointF exitNormalTop;
        
        private System.Drawing.PointF gqq;
        
        private System.Drawing.PointF viewPin1;
        
        private System.Drawing.PointF viewPin2;
        
        private System.Drawing.PointF viewLineEnd;
        
        private System.Drawing.PointF gqu;
        
        /// <summary>
        /// Every SvgElement field, including grn, gro, grp, gsc and gsd, starts as null until
        /// assigned.
        /// </summary>
        private Controls.SvgElement incidentLabel;
        
        private Controls.SvgElement pin1Label;
        
        private Controls.SvgElement pin2Label;
        
        private Controls.SvgElement pin3Label;
        
        private Controls.SvgElement pin4Label;
        
        private Controls.SvgElement exitLabel;
        
        private Controls.SvgElement exitNormalLabel;
        
        private Controls.SvgElement reflectionLabel;
        
        private Controls.SvgElement incidentRay;
        
        private Controls.SvgElement innerRay;
        
        private Controls.SvgElement reflectedRay;
        
        private Controls.SvgElement emergentRay;
        
        private Controls.SvgElement exitNormal;
        
        private Controls.SvgElement reflectionNormal;
        
        private Controls.SvgElement pin1Marker;
        
        private Controls.SvgElement pin2Marker;
        
        private Controls.SvgElement pin3Marker;
        
        private Controls.SvgElement pin4Marker;
        
        private Controls.SvgElement grn;
        
        private Controls.SvgElement gro;
        
        private Controls.SvgElement grp;
        
        /// <summary>
        /// Every float here, including blockHeight, starts at 0, since none has an initialiser.
        /// </summary>
        private float grq;
        
        private float entryRatio;
        
        private float grs;
        
        private float pin1Ratio;
        
        private float pin2Ratio;
        
        private float pin3Ratio;
        
        private float pin4Ratio;
        
        private float incidentRatio;
        
        private float gry;
        
        private float grz;
        
        private float gsa;
        
        private float blockHeight;
        
        private Controls.SvgElement gsc;
        
        private Controls.SvgElement gsd;
        
        /// <summary>
        /// gse and gsf start as null.
        /// </summary>
        private ArcDialScale gse;
        
        private ArcDialScale gsf;
    }
}
