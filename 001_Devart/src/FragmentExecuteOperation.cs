/*
 * Runs a SQL script one fragment at a time through a shared SQL operation, reporting whole-number
 * progress and turning a database error into an abort only when the connection is no longer
 * usable. Progress is reported before each fragment executes, so the percentage counts only
 * fragments already finished.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.SytaTor;
using Devart.Shell;

internal class FragmentExecuteOperation : BufferAsyncOperation<SqlFragment>
{
	private readonly IAsyncSqlOperation sqlOperation;
	private readonly long totalLength;
	private IDbConnection connection;
	private long processedLength;
	private int lastPercent;
	private SqlFragment currentFragment;
	private EventHandler<ProgressEventArgs> progress;

	public void AddProgress(EventHandler<ProgressEventArgs> value)
	{
		progress += value;
	}

	public void RemoveProgress(EventHandler<ProgressEventArgs> value)
	{
		progress -= value;
	}

	public FragmentExecuteOperation(IAsyncSqlOperation sqlOperation, long totalLength)
	{
		// Starting at -1 means the first check always reports a change, so the first fragment
		// raises progress 0.
		lastPercent = -1;
		this.sqlOperation = sqlOperation;
		this.sqlOperation.IsFragmentaryExecute = true;
		this.totalLength = totalLength;
	}

	internal bool IsConnectionOpen()
	{
		if (connection == null)
			connection = ((ConnectionHolder)sqlOperation).p();
		return connection.State != ConnectionState.Closed && connection.State != ConnectionState.Broken;
	}

	protected void OnProgress(ProgressEventArgs e)
	{
		if (progress != null)
			progress(this, e);
	}

	protected override void ProcessFragment(SqlFragment fragment)
	{
		if (a0())
			throw new OperationAbortedException();
		if (UpdatePercent())
			OnProgress(new ProgressEventArgs((long)lastPercent));
		currentFragment = fragment;
		ExecuteFragment(fragment);
		processedLength += fragment.b().Length;
	}

	private bool UpdatePercent()
	{
		// Example: 250 of 1000 characters done gives 25; Convert.ToInt32 rounds to nearest even,
		// so 24.5 becomes 24.
		int percent = Convert.ToInt32((float)processedLength / (float)totalLength * 100f);
		if (percent != lastPercent)
		{
			lastPercent = percent;
			return true;
		}
		return false;
	}

	private void ExecuteFragment(SqlFragment fragment)
	{
		sqlOperation.FragmentText = fragment.b();
		sqlOperation.FragmentRange = new Rectangle(fragment.c(), fragment.a(), 0, 0);
		try
		{
			((IAsyncOperation)sqlOperation).Invoke();
		}
		catch (DbException)
		{
			// A DbException from one fragment is swallowed so later fragments still run, unless
			// the connection is now Closed or Broken.
			if (!IsConnectionOpen())
				throw new OperationAbortedException();
		}
	}
}
