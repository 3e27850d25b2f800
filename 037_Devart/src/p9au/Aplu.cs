/*
 * Runs queued query jobs one at a time on a background async operation. Callers hand jobs to VplJ,
 * which queues them under a lock, marks them Queued and starts the operation if it is idle. DoWork
 * then drains the queue through TryDequeue, and OnDone starts the work again when a job arrived at
 * the very end. For each job that is a pp8M, ExecuteQuery opens the connection, runs the job's
 * command text and hands every row back to the job. cpl3 is raised after every dequeued job,
 * whether it ran, failed or was skipped.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.Shell;

namespace p9au
{
    /// <summary>
    /// The queue is shared between the caller's thread in VplJ and the worker in DoWork, so every
    /// access to it goes through lock (queue).
    /// </summary>
    internal class Aplu : Devart.Shell.Common.AsyncOperation.AsyncOperation
    {
        // events
        public event EventHandler<Devart.Shell.EventArgs<lp8a>> cpl3;

        // fields
        private Queue<lp8a> queue = new Queue<lp8a>();

        public Aplu()
        : base(null, true)
        {
        }

        protected override void DoWork()
        {
            lp8a job;
            // The cancel flag is checked before each dequeue, so a cancel leaves the remaining
            // jobs in the queue rather than taking them out.
            while (!(base.CancelRequested) && TryDequeue(out job))
            {
                try
                {
                    // A skipped job keeps its own state, because continue jumps past the Completed
                    // update; the finally block still raises cpl3 for it.
                    if (job.State != sp8L.Queued)
                    {
                        continue;
                    }

                    // A job whose parent reports rpqO as true is skipped the same way.
                    if (job.TpqN() != null && job.TpqN().rpqO())
                    {
                        continue;
                    }

                    pp8M queryJob = job as pp8M;
                    if (queryJob != null)
                    {
                        ExecuteQuery(queryJob);
                    }

                    // A job can be both a query job and an Ip8K; then the query runs first and
                    // jpq5 runs afterwards.
                    Ip8K completionJob = job as Ip8K;
                    if (completionJob != null)
                    {
                        completionJob.jpq5();
                    }

                    job.fpqS(sp8L.Completed);
                }
                catch (Exception ex)
                {
                    // An exception from the query or from jpq5 marks the job Failed, passes true
                    // to the parent's epqe and is reported through OnFailed instead of ending the
                    // loop, so later jobs still run.
                    job.fpqS(sp8L.Failed);
                    if (job.TpqN() != null)
                    {
                        job.TpqN().epqe(true);
                    }

                    OnFailed(new Devart.Shell.AsyncExceptionEventArgs(this, ex));
                }
                finally
                {
                    // Raised synchronously on the worker thread, once for each dequeued job.
                    Devart.Shell.EventArgs<lp8a> e = new Devart.Shell.EventArgs<lp8a>(job);
                    Devart.SytaTor.EventUtils.FireSync(cpl3, this, e);
                }
            }

        }

        private bool TryDequeue(out lp8a job)
        {
            bool hasJob = false;
            job = null;
            lock (queue)
            {
                // hasJob records whether anything was queued, and the dequeue happens under the
                // same lock, so a VplJ running at the same time cannot slip between the count
                // check and the dequeue.
                if (hasJob = queue.Count > 0)
                {
                    job = queue.Dequeue();
                }
            }

            return hasJob;
        }

        private void ExecuteQuery(pp8M job)
        {
            IDataConnectionSupport connectionSupport = job.ConnectionSupport;
            // Open and the lock happen outside the try, so the finally only unlocks a connection
            // that was actually locked.
            connectionSupport.Open();
            IDbConnectionExtension connection = connectionSupport.LockIDbConnection(null);
            try
            {
                IServerInformation serverInformation = connectionSupport.ServerInformation;
                IDbCommandExtension command = connectionSupport.CreateCommand(string.Empty);
                command.Connection = connection;
                // The command text comes from the job and may differ with the server's version.
                command.CommandText = job.vpqL(serverInformation);
                command.ParameterCheck = true;
                IDataReader reader = null;
                try
                {
                    reader = command.ExecuteReader();
                    // Read is called before the cancel check, so on cancel one more row may be
                    // fetched, but it is not handed to the job.
                    while (reader.Read() && !(base.CancelRequested))
                    {
                        job.Ipqa(reader, serverInformation);
                    }
                }
                finally
                {
                    // The reader is closed before the command is disposed, and both happen before
                    // the outer finally unlocks the connection.
                    if (reader != null)
                    {
                        reader.Close();
                    }

                    command.Dispose();
                }
            }
            finally
            {
                connectionSupport.UnlockIDbConnection(connection, true, false);
            }
        }

        public void VplJ(lp8a job)
        {
            Devart.Guard.ArgumentNotNull(job, "job");
            lock (queue)
            {
                queue.Enqueue(job);
                job.fpqS(sp8L.Queued);

                // The operation is restarted only when it has finished. A running worker picks the
                // new job up from the queue, and one that has just found it empty starts again in
                // OnDone.
                if (base.IsDone)
                {
                    base.Start(false);
                }
            }
        }

        protected override void OnDone(Devart.Shell.AsyncOperationEventArgs e)
        {
            base.OnDone(e);
            // A job added after the worker found the queue empty, but before the operation was
            // marked done, runs on a new start; the start is decided under the queue's lock, so it
            // happens once.
            lock (queue)
            {
                // CancelRequested prevents a restart after a cancel, so jobs queued at that point
                // stay in the queue.
                if (base.IsDone && !base.CancelRequested && queue.Count > 0)
                {
                    base.Start(false);
                }
            }
        }
    }
}
