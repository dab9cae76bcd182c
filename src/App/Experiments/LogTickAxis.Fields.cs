/*
 * Keeps the axis's maximum step count and a list of previous labels.
 */
using System.Collections.Generic;

namespace App.Experiments
{
    partial class LogTickAxis
    {
        private int maxSteps;

        private List<string> previousLabels;
    }
}
