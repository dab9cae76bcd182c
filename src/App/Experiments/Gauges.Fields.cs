using App.Controls;
using Experiments;

namespace App.Experiments
{
    partial class PrismArcGauge
    {
        private ArcDialScale hkp;

        private SvgPath hkl;
    }

    partial class PrismLinearGauge
    {
        private ArcDialScale hlc;

        private SvgPath hky;
    }
}
