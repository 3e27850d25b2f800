/*
 * Queues compare requests for unit pairs and runs them one at a time on a background thread
 * through the shared data source, then delivers results on the control's thread. Requests wait in
 * delayedPairs until the 500 ms timer fires or the last EndUpdate, then move to pendingPairs.
 * StartNextCompare initializes the data source from the control and sets currentPair, which the
 * worker thread polls. The thread compares, stores the result by pair and posts OnCompareCompleted
 * or OnCompareCanceled, which start the next pending pair. isReady blocks a new start until the
 * previous run is finished or canceled, and the thread exits when idle and is restarted on demand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Devart.SytaTor.TextComparer;
using Devart.Shell.Common;
using Devart.Shell.Compare;

namespace ksqU
{
	internal class TextCompareProcessor : IDisposable
	{
		private object resultsLock = new object();

		private object currentPairLock = new object();

		private object threadLock = new object();

		/// <summary>
		/// Static, so Compare calls are serialized across all processor instances, not just this
		/// one.
		/// </summary>
		private static object compareLock = new object();

		private readonly TextCompareControl textCompareControl;

		private readonly TextCompareDataSource dataSource;

		private readonly Queue<UnitsPair> pendingPairs;

		private readonly Dictionary<UnitsPair, CompareCompletedResult> results;

		private Thread compareThread;

		private UnitsPair currentPair;

		private volatile bool isActive;

		private volatile bool isCompletionPending;

		private volatile bool isReady;

		private System.Windows.Forms.Timer delayTimer;

		private Queue<UnitsPair> delayedPairs;

		private int lockCount;

		private int suspendCount;

		public event EventHandler<CompareCompletedEventArgs> CompareComplete;

		public bool IsComparingPerformed
		{
			get
			{
				// Stays true from a request until its completion has been delivered, including the
				// gap covered by isCompletionPending.
				return isCompletionPending || currentPair != UnitsPair.Empty || delayedPairs.Count > 0 || pendingPairs.Count > 0;
			}
		}

		internal TextCompareDataSource DataSource
		{
			get
			{
				return dataSource;
			}
		}

		public TextCompareProcessor(TextCompareControl textCompareCtrl, TextCompareDataSource textCompareDataSource)
		{
			textCompareControl = textCompareCtrl;
			dataSource = textCompareDataSource;
			pendingPairs = new Queue<UnitsPair>();
			currentPair = UnitsPair.Empty;
			results = new Dictionary<UnitsPair, CompareCompletedResult>();
			isReady = true;
			isActive = true;
			delayTimer = new System.Windows.Forms.Timer();
			delayTimer.Interval = 500;
			delayTimer.Tick += OnDelayTimerTick;
			delayedPairs = new Queue<UnitsPair>();
			lockCount = 0;
			StartThread();
		}

		public bool IsLocked
		{
			get
			{
				return lockCount != 0;
			}
		}

		/// <summary>
		/// While the count is above zero, RequestCompare drops requests entirely instead of queuing
		/// them.
		/// </summary>
		public void SuspendRequests()
		{
			suspendCount++;
		}

		public void ResumeRequests()
		{
			if (suspendCount > 0)
			{
				suspendCount--;
			}
		}

		/// <summary>
		/// While locked, requests still queue but the timer is not started; the EndUpdate that
		/// brings the count to zero processes them at once.
		/// </summary>
		public void BeginUpdate()
		{
			lockCount++;
		}

		public void EndUpdate()
		{
			lockCount--;
			if (!IsLocked)
			{
				ProcessDelayedPairs();
			}
		}

		private void StartThread()
		{
			compareThread = new Thread(ThreadProc);
			// Background, so it does not keep the process alive; lowest priority and STA
			// apartment.
			compareThread.IsBackground = true;
			compareThread.Priority = ThreadPriority.Lowest;
			compareThread.Name = "CodeCompare comparison thread";
			compareThread.SetApartmentState(ApartmentState.STA);
			compareThread.Start();
		}

		public bool IsComparing(UnitsPair unitPair)
		{
			return currentPair == unitPair || pendingPairs.Contains(unitPair);
		}

		public void RequestCompare(UnitsPair unitPair)
		{
			if (suspendCount > 0)
			{
				return;
			}
			// Each request restarts the timer, so a burst is batched: three requests 100 ms apart
			// are processed 500 ms after the last one.
			if (delayTimer.Enabled)
			{
				delayTimer.Stop();
			}
			if (!delayedPairs.Contains(unitPair))
			{
				delayedPairs.Enqueue(unitPair);
			}
			// A new request for the pair now running makes that run stale, so it is canceled and
			// redone later.
			if (delayedPairs.Contains(currentPair))
			{
				CancelThread();
			}
			if (!IsLocked)
			{
				try
				{
					// If the timer cannot start, the request stays in delayedPairs until a later
					// request or EndUpdate moves it.
					delayTimer.Start();
				}
				catch (Win32Exception)
				{
				}
			}
		}

		public void CancelAll()
		{
			pendingPairs.Clear();
			delayTimer.Stop();
			delayedPairs.Clear();
			// An empty current pair makes the worker finish as canceled, or exit when next idle.
			lock (currentPairLock)
			{
				currentPair = UnitsPair.Empty;
			}
			CancelThread();
		}

		private void OnDelayTimerTick(object sender, EventArgs e)
		{
			delayTimer.Stop();
			ProcessDelayedPairs();
		}

		private void ProcessDelayedPairs()
		{
			while (delayedPairs.Count != 0)
			{
				UnitsPair unitsPair = delayedPairs.Dequeue();
				if (!pendingPairs.Contains(unitsPair))
				{
					pendingPairs.Enqueue(unitsPair);
				}
			}
			StartNextCompare();
		}

		private void ThreadProc()
		{
			// Skips the 200 ms poll delay on the first pass only.
			bool flag = true;
			while (isActive)
			{
				if (!flag)
				{
					Thread.Sleep(200);
				}
				flag = false;
				try
				{
					bool isIdle;
					lock (currentPairLock)
					{
						isIdle = currentPair == UnitsPair.Empty;
					}
					if (isIdle)
					{
						// Rechecked under threadLock: StartNextCompare sets currentPair before
						// taking this lock, so either the thread sees the new pair or
						// compareThread is already null and StartNextCompare starts a new thread.
						lock (threadLock)
						{
							if (currentPair == UnitsPair.Empty)
							{
								compareThread = null;
								isReady = true;
								break;
							}
						}
					}
					// Clears any cancel left from an earlier run before work starts.
					ThreadCanceler.ResetCancel();
					if (!isActive)
					{
						continue;
					}
					bool hasPair;
					lock (currentPairLock)
					{
						hasPair = currentPair != UnitsPair.Empty;
					}
					if (hasPair)
					{
						lock (compareLock)
						{
							dataSource.Compare();
						}
						// Compare has assigned fresh results or thrown; cancellation skips this
						// and goes to FinishCanceled.
						FinishCompleted();
					}
					else
					{
						FinishCanceled();
					}
				}
				catch (OperationCanceledException)
				{
					try
					{
						FinishCanceled();
					}
					catch (OperationCanceledException)
					{
					}
				}
				catch (Exception ex)
				{
					try
					{
						// The failure is reported on the control's thread and waited for;
						// FinishCompleted then stores the default line-count results Compare set
						// before rethrowing.
						SafeInvoker.Invoke(textCompareControl, new MethodInvoker(delegate
						{
							ReportFailure(ex);
						}));
						FinishCompleted();
					}
					catch (OperationCanceledException)
					{
					}
				}
			}
		}

		private void ReportFailure(Exception ex)
		{
			try
			{
				textCompareControl.OnOperationFailed(ex);
			}
			catch (Exception ex2)
			{
				Tracer.WriteException(ex2);
			}
		}

		private void StartNextCompare()
		{
			if (pendingPairs.Count > 0)
			{
				if (currentPair != UnitsPair.Empty)
				{
					// Only one pair runs at a time; if the running pair was requested again it is
					// canceled, and the next start comes from the cancel handler.
					if (pendingPairs.Contains(currentPair))
					{
						CancelThread();
					}
					return;
				}
				UnitsPair unitsPair = pendingPairs.Dequeue();
				// A previous run has not been finished or canceled yet, so the pair goes back
				// through the delayed queue.
				if (!isReady)
				{
					RequestCompare(unitsPair);
					return;
				}
				textCompareControl.ValidateStatus(true);
				if (textCompareControl.asfB())
				{
					// The data source is filled on this thread before currentPair is set, so the
					// worker only sees a fully initialized source.
					dataSource.Initialize<csxV>(textCompareControl.SourceText, textCompareControl.TargetText, textCompareControl.ShowDifferences);
				}
				else
				{
					dataSource.Initialize<TextLexicalParser>(textCompareControl.SourceText, textCompareControl.TargetText, textCompareControl.ShowDifferences);
				}
				isReady = false;
				lock (currentPairLock)
				{
					currentPair = unitsPair;
					lock (threadLock)
					{
						if (compareThread == null)
						{
							StartThread();
						}
					}
				}
			}
		}

		private void OnCompareCompleted(CompareCompletedEventArgs args)
		{
			try
			{
				isReady = true;
				isCompletionPending = false;
				StartNextCompare();
				// The event fires only if a result is stored for the pair, so a ClearResults
				// before this point suppresses it.
				if (GetResult(args.SourceUnit, args.TargetUnit) != null && CompareComplete != null)
				{
					CompareComplete(this, args);
				}
			}
			catch (Exception ex)
			{
				textCompareControl.OnOperationFailed(ex);
			}
		}

		private void OnCompareCanceled()
		{
			try
			{
				isReady = true;
				dataSource.Reset();
				StartNextCompare();
			}
			catch (Exception ex)
			{
				textCompareControl.OnOperationFailed(ex);
			}
		}

		private void CancelThread()
		{
			lock (threadLock)
			{
				if (compareThread != null)
				{
					ThreadCanceler.CancelThread(compareThread);
					// Blocks starting a new pair until OnCompareCanceled or OnCompareCompleted
					// sets isReady again.
					isReady = false;
				}
			}
		}

		private void FinishCanceled()
		{
			SafeInvoker.WaitHandle(textCompareControl);
			lock (currentPairLock)
			{
				currentPair = UnitsPair.Empty;
				SafeInvoker.BeginInvoke(textCompareControl, new MethodInvoker(OnCompareCanceled));
			}
		}

		private void FinishCompleted()
		{
			SafeInvoker.WaitHandle(textCompareControl);
			lock (currentPairLock)
			{
				// The pair was cleared during the comparison, as CancelAll does, so nothing is
				// stored and it counts as canceled.
				if (currentPair == UnitsPair.Empty)
				{
					SafeInvoker.BeginInvoke(textCompareControl, new MethodInvoker(OnCompareCanceled));
					return;
				}
				StoreResult();
				CompareCompletedEventArgs args = new CompareCompletedEventArgs(currentPair.FirstUnit, currentPair.SecondUnit);
				// Keeps IsComparingPerformed true until OnCompareCompleted runs on the control's
				// thread.
				isCompletionPending = true;
				currentPair = UnitsPair.Empty;
				SafeInvoker.BeginInvoke(textCompareControl, new CompareCompletedHandler(OnCompareCompleted), args);
			}
		}

		public void ClearResults()
		{
			lock (resultsLock)
			{
				results.Clear();
			}
		}

		/// <summary>
		/// Looks up by a new pair of the two units and returns null when no comparison for them has
		/// been stored.
		/// </summary>
		public CompareCompletedResult GetResult(CompareUnit sourceUnit, CompareUnit targetUnit)
		{
			UnitsPair key = new UnitsPair(sourceUnit, targetUnit);
			lock (resultsLock)
			{
				if (results.TryGetValue(key, out var value))
				{
					return value;
				}
			}
			return null;
		}

		private void StoreResult()
		{
			if (currentPair != UnitsPair.Empty)
			{
				lock (resultsLock)
				{
					results[currentPair] = dataSource.GetResult();
				}
			}
		}

		public void Dispose()
		{
			// Stops the worker loop; CancelAll then clears every queue and cancels any running
			// comparison.
			isActive = false;
			CancelAll();
			delayTimer.Tick -= OnDelayTimerTick;
			delayTimer.Dispose();
		}

		private delegate void CompareCompletedHandler(CompareCompletedEventArgs args);
	}
}
