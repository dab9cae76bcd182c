namespace Experiments {
    
    
    internal partial class RefractionDiagram {
        
        private System.Drawing.RectangleF gqa;
        
        private System.Drawing.RectangleF gqb;
        
        private System.Drawing.RectangleF gqc;
        
        private System.Drawing.RectangleF gqd;
        
        private System.Drawing.RectangleF gqe;
        
        private System.Drawing.PointF gqf;
        
        private System.Drawing.PointF gqg;
        
        private System.Drawing.PointF gqh;
        
        private System.Drawing.PointF gqi;
        
        private System.Drawing.PointF gqj;
        
        private System.Drawing.PointF gqk;
        
        private System.Drawing.PointF gql;
        
        private System.Drawing.PointF gqm;
        
        private System.Drawing.PointF gqn;
        
        private System.Drawing.PointF gqo;
        
        private System.Drawing.PointF gqp;
        
        private System.Drawing.PointF gqq;
        
        private System.Drawing.PointF gqr;
        
        private System.Drawing.PointF gqs;
        
        private System.Drawing.PointF gqt;
        
        private System.Drawing.PointF gqu;
        
        private Controls.SvgElement gqv;
        
        private Controls.SvgElement gqw;
        
        private Controls.SvgElement gqx;
        
        private Controls.SvgElement gqy;
        
        private Controls.SvgElement gqz;
        
        private Controls.SvgElement gra;
        
        private Controls.SvgElement grb;
        
        private Controls.SvgElement grc;
        
        private Controls.SvgElement grd;
        
        private Controls.SvgElement gre;
        
        private Controls.SvgElement grf;
        
        private Controls.SvgElement grg;
        
        private Controls.SvgElement grh;
        
        private Controls.SvgElement gri;
        
        private Controls.SvgElement grj;
        
        private Controls.SvgElement grk;
        
        private Controls.SvgElement grl;
        
        private Controls.SvgElement grm;
        
        private Controls.SvgElement grn;
        
        private Controls.SvgElement gro;
        
        private Controls.SvgElement grp;
        
        private float grq;
        
        private float grr;
        
        private float grs;
        
        private float grt;
        
        private float gru;
        
        private float grv;
        
        private float grw;
        
        private float grx;
        
        private float gry;
        
        private float grz;
        
        private float gsa;
        
        private float gsb;
        
        private Controls.SvgElement gsc;
        
        private Controls.SvgElement gsd;
        
        private ArcDialScale gse;
        
        private ArcDialScale gsf;
    }
}
