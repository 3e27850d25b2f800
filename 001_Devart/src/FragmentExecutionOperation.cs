/*
 * Runs a SQL operation one text fragment at a time and reports whole-number percent progress.
 * ProcessBuffer checks for cancellation, raises progress when the rounded percent changes, then
 * hands the fragment's text and position to the SQL operation and invokes it. A database error
 * aborts the run only if the connection is closed or broken. Progress handlers are added and
 * removed without locks.
 */
using Devart.SytaTor;
using Devart.Shell;
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Threading;

internal class FragmentExecutionOperation : BufferAsyncOperation<TextFragment>
{
    private IAsyncSqlOperation sqlOperation;

    private IDbConnection connection;

    private long totalLength;

    private long processedLength;

    private int lastPercent;

    private TextFragment lastBuffer;

    private EventHandler<ProgressEventArgs> progressHandler;

    public void AddProgressHandler(EventHandler<ProgressEventArgs> A_0)
    {
        EventHandler<ProgressEventArgs> current = this.progressHandler;
        EventHandler<ProgressEventArgs> previous;
        // Retries if another thread replaced the handler field between the read and the
        // compare-exchange.
        do
        {
            previous = current;
            EventHandler<ProgressEventArgs> combined = (EventHandler<ProgressEventArgs>)Delegate.Combine(previous, A_0);
            current = Interlocked.CompareExchange(ref this.progressHandler, combined, previous);
        }
        while (current != previous);
    }

    public void RemoveProgressHandler(EventHandler<ProgressEventArgs> A_0)
    {
        EventHandler<ProgressEventArgs> current = this.progressHandler;
        EventHandler<ProgressEventArgs> previous;
        do
        {
            previous = current;
            EventHandler<ProgressEventArgs> reduced = (EventHandler<ProgressEventArgs>)Delegate.Remove(previous, A_0);
            current = Interlocked.CompareExchange(ref this.progressHandler, reduced, previous);
        }
        while (current != previous);
    }

    public FragmentExecutionOperation(IAsyncSqlOperation A_0, long A_1)
    {
        // Starting at -1 means the first fragment always raises progress, since the first computed
        // percent is 0.
        this.lastPercent = -1;
        this.sqlOperation = A_0;
        this.sqlOperation.IsFragmentaryExecute = true;
        this.totalLength = A_1;
    }

    internal bool IsConnectionAlive()
    {
        if (this.connection == null)
            this.connection = ((AsyncSqlCommand)this.sqlOperation).z();
        return this.connection.State != ConnectionState.Closed && this.connection.State != ConnectionState.Broken;
    }

    protected void OnProgress(ProgressEventArgs A_0)
    {
        // Reads the field into a local so a concurrent removal cannot null it between the check
        // and the call.
        EventHandler<ProgressEventArgs> handler = this.progressHandler;
        if (handler != null)
            handler(this, A_0);
    }

    protected override void ProcessBuffer(TextFragment A_0)
    {
        if (this.CancelRequested)
            throw new OperationAbortedException();
        // Percent is computed before this fragment's length is added, so it covers only fragments
        // already finished.
        if (this.UpdatePercent())
            this.OnProgress(new ProgressEventArgs(this.lastPercent));
        this.lastBuffer = A_0;
        this.ExecuteFragment(A_0);
        this.processedLength += A_0.c().Length;
    }

    private bool UpdatePercent()
    {
        // For example, 250 of 1000 processed gives 25.
        int num = Convert.ToInt32((float)this.processedLength / (float)this.totalLength * 100f);
        if (num == this.lastPercent)
            return false;
        this.lastPercent = num;
        return true;
    }

    private void ExecuteFragment(TextFragment A_0)
    {
        this.sqlOperation.FragmentText = A_0.c();
        // b() and a() become the rectangle's X and Y, and its size is zero.
        this.sqlOperation.FragmentRange = new Rectangle(A_0.b(), A_0.a(), 0, 0);
        try
        {
            ((IAsyncOperation)this.sqlOperation).Invoke();
        }
        catch (DbException)
        {
            // When the connection is still usable, the error is swallowed and the next fragment
            // still runs.
            if (!this.IsConnectionAlive())
                throw new OperationAbortedException();
        }
    }
}
