/*
 * A BackgroundWorker whose running work can be forcibly stopped. Abort raises a thread abort on
 * the thread running the DoWork handlers, and OnDoWork turns that abort into a cancellation and
 * resets it so it does not propagate.
 */
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading;

namespace Norvetor.PBox.LoggerSpace
{
    //http://stackoverflow.com/questions/1823259/is-forcing-a-background-worker-to-cancel-a-bad-idea
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        private Thread workerThread;

        protected override void OnDoWork(DoWorkEventArgs e)
        {            
            // This is captured before the handlers run so Abort can target the thread; it stays
            // null until work starts, and then Abort does nothing.
            workerThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true; //We must set Cancel property to true!
                Thread.ResetAbort(); //Prevents ThreadAbortException propagation
            }
        }

        public void Abort()
        {
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread = null;
            }
        }
    }
}
