/*
 * Maps a numeric identifier to a new experiment instance, passing the name on to its constructor.
 * Identifiers 1 to 12 each select one class, and any other value falls back to the same class as
 * identifier 1.
 */
namespace Acoustics.Charting
{
    /// <summary>
    /// Creates the type of test model based on the category
    /// </summary>
    internal static class PlotFactory
    {
        /// <summary>
        /// Creates the specified Category and tests manager.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name of the category.</param>
        public static ExperimentBase Create(int id, string name)
        {
            // The initial null is always replaced, because the default branch covers every
            // identifier outside 1 to 12.
            ExperimentBase experiment = null;
            switch (id)
            {
                case 1:
                    experiment = new Experiments.SpringPendulumLab(name);
                    break;

                case 2:
                    experiment = new Experiments.MassSpringExperiment(name);
                    break;

                case 3:
                    experiment = new Experiments.ForcedOscillatorExperiment(name);
                    break;

                case 4:
                    experiment = new Experiments.SpringMassExperiment(name);
                    break;

                case 5:
                    experiment = new Experiments.TippingBlockExperiment(name);
                    break;

                case 6:
                    experiment = new Experiments.TiltedSettlingPage(name);
                    break;

                case 7:
                    experiment = new Experiments.SettlingDragPage(name);
                    break;

                case 8:
                    experiment = new Experiments.InclinePlaneExperiment(name);
                    break;

                case 9:
                    experiment = new Experiments.SlidingBlockExperiment(name);
                    break;

                case 10:
                    experiment = new Experiments.InclinePlaneLab(name);
                    break;

                case 11:
                    experiment = new Experiments.DampedOscillatorLab(name);
                    break;

                case 12:
                    experiment = new Experiments.PendulumExperiment(name);
                    break;

                // Zero, negative and out-of-range identifiers silently get the identifier 1
                // experiment instead of an error or null.
                default:
                    experiment = new Experiments.SpringPendulumLab(name);
                    break;
            }

            return experiment;
        }
    }
}
