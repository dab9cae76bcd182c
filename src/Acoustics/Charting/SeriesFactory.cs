/*
 * Builds one experiment page from a numeric id and passes the preview string to the chosen class's
 * constructor.
 */
using App.Text;
using Controls;
using App.Controls;
using Experiments;
using App.Experiments;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Acoustics.Charting
{
    internal class SeriesFactory
    {
        public static ExperimentBase CreateSeries(int flatId, string preview)
        {
            ExperimentBase control = null;
            // Ids 1 to 12 each map to one class; any other id matches no case, so null is returned
            // and callers must handle null.
            switch (flatId)
            {
                case 1: control = new ResistanceExperiment(preview); break;
                case 2: control = new LinearScalePage(preview); break;
                case 3: control = new CommonEmitterAmplifier(preview); break;
                case 4: control = new EmitterFollower(preview); break;
                case 5: control = new FeedbackAmplifier(preview); break;
                case 6: control = new ResistorDividerStage(preview); break;
                case 7: control = new ParallelRcModel(preview); break;
                case 8: control = new SeriesRcModel(preview); break;
                case 9: control = new WarburgDiffusionModel(preview); break;
                case 10: control = new ResistancePage(preview); break;
                case 11: control = new ResistivityExperiment(preview); break;
                case 12: control = new LogScalePage(preview); break;
            }
            // A new page is created on every call; nothing is cached.
            return control;
        }
    }
}
