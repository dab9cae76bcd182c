namespace Acoustics.Charting
{
    /// <summary>
    /// Creates the experiment for a given identifier
    /// </summary>
    internal class BasicPlotFactory
    {
        /// <summary>
        /// Creates the specified experiment.
        /// </summary>
        /// <param name="id">The identifier of the experiment.</param>
        /// <param name="name">The name of the tab.</param>
        public static ExperimentBase Create(int id, string name)
        {
            ExperimentBase experiment = null;
            // Only ids 1 to 3 are mapped; any other id leaves the result null, so callers must
            // check it before use.
            switch (id)
            {
                case 1:
                    experiment = new Experiments.HeatingExperiment(name);
                    break;

                case 2:
                    experiment = new Experiments.BoilingTimeExperiment(name);
                    break;

                case 3:
                    experiment = new Experiments.SaltBoilingExperiment(name);
                    break;
            }

            return experiment;
        }
    }
}
