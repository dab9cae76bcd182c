/*
 * Gives PrismArcGauge and PrismLinearGauge the same two fields: an ArcDialScale named protractor
 * and an SvgPath for the ray.
 */
using App.Controls;
using Experiments;

namespace App.Experiments
{
    partial class PrismArcGauge
    {
        private ArcDialScale protractor;

        private SvgPath rayPath;
    }

    partial class PrismLinearGauge
    {
        private ArcDialScale protractor;

        private SvgPath rayPath;
    }
}
