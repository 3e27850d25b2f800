using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Devart.Shell
{
    /// <summary>
    /// Waits for a task on the UI thread while its messages are still handled, so that a task that
    /// posts back to that thread can finish (022's controllers wait for their lookups so).
    /// </summary>
    public static class TaskPumpingExtensions
    {
        public static void WaitWithPumping(this Task task)
        {
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            task.Wait();
        }
    }
}
