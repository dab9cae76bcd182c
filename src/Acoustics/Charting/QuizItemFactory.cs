/*
 * Turns a numeric quiz type code into a new experiment object, passing str to its constructor
 * unchanged. Codes 1 to 11 each select a different experiment class, and every call builds a new
 * instance with nothing cached.
 */
using System.Windows.Forms;

namespace Acoustics.Charting
{
    class QuizItemFactory
    {
        public static ExperimentBase CreateQuizItem(int type, string str)
        {
            ExperimentBase experiment = null;
            switch (type)
            {
                case 1:  
                    experiment = new Experiments.ThinLensExperiment(str);
                    break;
                case 2:  
                    experiment = new Experiments.ThinLensExperiment2(str);
                    break;
                case 3:  
                    experiment = new Experiments.QuadraticLensExperiment(str);
                    break;
                case 4:  
                    experiment = new Experiments.MirrorReflectionExperiment(str);
                    break;
                case 5:  
                    experiment = new Experiments.ThinLensExperiment3(str);
                    break;
                case 6:  
                    experiment = new Experiments.ReflectionExperiment(str);
                    break;
                case 7:  
                    experiment = new Experiments.RefractionExperiment(str);
                    break;
                case 8:  
                    experiment = new Experiments.RefractionDiagram(str);
                    break;
                case 9:  
                    experiment = new Experiments.PrismRefraction(str);
                    break;
                case 10:  
                    experiment = new Experiments.PrismDiagram(str);
                    break;
                case 11: 
                    experiment = new Experiments.PrismExperiment(str);
                    break;
                // Unknown codes, such as 0, 12 or a negative value, fall back to
                // ThinLensExperiment, the same class as code 1. So this factory never returns
                // null, unlike the limited quiz factory.
                default: 
                    experiment = new Experiments.ThinLensExperiment(str);
                    break;
            }
            return experiment;
        }
    }
}
