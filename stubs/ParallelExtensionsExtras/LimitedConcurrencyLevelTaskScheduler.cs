// Stand-in for LimitedConcurrencyLevelTaskScheduler of the Parallel Extensions Extras samples
// (System.Threading.Tasks.Schedulers), which no package registry serves.
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
  /// <summary>
  /// Runs the queued tasks on the thread pool, at most a given number at a time, in the order queued.
  /// </summary>
  public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
  {
    private readonly LinkedList<Task> queue = new LinkedList<Task>();
    private readonly int maxDegreeOfParallelism;
    private int running;

    public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
    {
      if (maxDegreeOfParallelism < 1)
        throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
      this.maxDegreeOfParallelism = maxDegreeOfParallelism;
    }

    public override int MaximumConcurrencyLevel { get { return maxDegreeOfParallelism; } }

    protected override void QueueTask(Task task)
    {
      lock (queue)
      {
        queue.AddLast(task);
        if (running >= maxDegreeOfParallelism)
          return;
        running++;
      }
      ThreadPool.UnsafeQueueUserWorkItem(_ => RunQueued(), null);
    }

    private void RunQueued()
    {
      while (true)
      {
        Task task;
        lock (queue)
        {
          if (queue.Count == 0)
          {
            running--;
            return;
          }
          task = queue.First.Value;
          queue.RemoveFirst();
        }
        TryExecuteTask(task);
      }
    }

    // A task is never run inline: that would break the order and the limit.
    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
    {
      return false;
    }

    protected override bool TryDequeue(Task task)
    {
      lock (queue)
        return queue.Remove(task);
    }

    protected override IEnumerable<Task> GetScheduledTasks()
    {
      lock (queue)
        return queue.ToArray();
    }
  }
}
