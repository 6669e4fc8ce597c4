/*
 * Runs queued tasks on thread-pool workers while capping how many run at once. QueueTask appends
 * to the shared linked list and starts a worker only while runningWorkers is below the cap. Each
 * worker takes tasks from the front of the list in order and stops when it finds the list empty.
 * The list is also the lock for itself and for the counter, so a task queued just as a worker
 * stops is either taken by that worker or gets a new worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DrariBex.Core.GardaVia
{
    /// <summary>
    /// 限制同时运行任务数的任务调度器（头像下载用）
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        private readonly LinkedList<Task> tasks = new LinkedList<Task>();
        private readonly int maxDegreeOfParallelism;
        private int runningWorkers;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            // A cap below one is rejected because no worker would ever start under it.
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            }
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public override int MaximumConcurrencyLevel
        {
            get { return maxDegreeOfParallelism; }
        }

        protected override void QueueTask(Task task)
        {
            lock (tasks)
            {
                tasks.AddLast(task);
                // With a cap of 2 and three tasks queued back to back, the first two calls each
                // start a worker and the third call only appends its task. One of the running
                // workers picks that task up later.
                if (runningWorkers < maxDegreeOfParallelism)
                {
                    runningWorkers++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunTasks(), null);
                }
            }
        }

        private void RunTasks()
        {
            while (true)
            {
                Task item;
                lock (tasks)
                {
                    if (tasks.Count == 0)
                    {
                        // The counter is decremented inside the same lock as the empty check,
                        // which keeps it equal to the number of workers still looping.
                        runningWorkers--;
                        return;
                    }
                    item = tasks.First.Value;
                    tasks.RemoveFirst();
                }
                // The task runs outside the lock, so other callers can queue or dequeue while it
                // executes.
                TryExecuteTask(item);
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Inline execution is always refused, so every task goes through a worker and the cap
            // holds.
            return false;
        }

        protected override bool TryDequeue(Task task)
        {
            lock (tasks)
            {
                return tasks.Remove(task);
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (tasks)
            {
                // Returns a snapshot array, so callers never enumerate the live list.
                return tasks.ToArray();
            }
        }
    }
}
