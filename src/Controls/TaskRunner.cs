using System;
using System.ComponentModel;

namespace Controls
{
    static class TaskRunner
    {
        // runs the work in the background, then the continuation on the thread that started it (the UI thread)
        public static void dvs(Action work, Action then) {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => work();
            worker.RunWorkerCompleted += (sender, e) => {
                // Disposing first is fine because the completed event has already been raised.
                // then() runs even when work threw, since e.Error is never read.
                worker.Dispose();
                then();
            };
            worker.RunWorkerAsync();
        }
    }
}
