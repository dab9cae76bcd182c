/*
 * Keeps three label tables keyed by int, named primary, secondary and tertiary, plus a range, a
 * major step and a precision.
 */
using System.Collections.Generic;

namespace App.Experiments
{
    partial class LogLabelAxis
    {
        private Dictionary<int, string> primaryLabels;

        private Dictionary<int, string> secondaryLabels;

        private Dictionary<int, string> tertiaryLabels;

        private float range;

        private int majorStep;

        private int precision;
    }
}
