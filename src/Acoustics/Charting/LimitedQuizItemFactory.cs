/*
 * Maps a limited-quiz type code to a new experiment built from str: 1 gives PendulumExperiment2
 * and 2 gives ScaleGauge. Any other code returns null, so callers must check the result.
 */
using System.Windows.Forms;

namespace Acoustics.Charting
{
    class LimitedQuizItemFactory
    {
        public static ExperimentBase CreateLimitedQuizItem(int type, string str)
        {
            ExperimentBase experiment = null;
            switch (type)
            {
                case 1:   
                    experiment = new Experiments.PendulumExperiment2(str);
                    break;
                case 2:   
                    experiment = new Experiments.ScaleGauge(str);
                    break;
            }
            return experiment;
        }
    }
}
