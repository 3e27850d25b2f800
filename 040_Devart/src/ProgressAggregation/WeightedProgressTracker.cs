/*
 * Combines several weighted sub-tasks into one progress value. CreateChild hands out children that
 * each own a fraction of the whole. Each child forwards its start, value, message and finish calls
 * back to this tracker, which offsets the child's value by the weights of the children created
 * before it and raises its own events. Children are expected to run in creation order, because a
 * child's offset depends only on its place in the list. Finishing the last-created child finishes
 * the whole tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.Repository;


namespace ProgressAggregation
{
	internal class WeightedProgressTracker: IProgress
	{
		public WeightedProgressTracker()
		{
			CancellationToken = new CancellationToken();
			CurrentValue    = 0;
		}
		private ChildProgress _stage;
		private List<ChildProgress> _stages = new List<ChildProgress>();
		
		public event EventHandler<ProgressEventArgs> ProgressChanged;		
		private void OnProgress()
		{
			// The message sent is the current stage's latest stored message, or null before any
			// stage has started or reported.
			if (ProgressChanged != null)
				ProgressChanged (this, new ProgressEventArgs (CurrentValue, _stage != null ? _stage.GetMessage() : null));
		}

		private double _stageCompleted;

		private void DistribureStage(ChildProgress target)
		{
			// The offset is the summed weight of every stage before the target in creation order.
			// Weights 0.2, 0.3 and 0.5 give the third stage 0.5, and a target missing from the
			// list gets the sum of all weights.
			_stageCompleted = _stages.TakeWhile (candidate => candidate != target).Sum (stage => stage.GetWeight());
		}

		public IProgress CreateChild(double comprehensiveness, string description)
		{
			// The total weight may not exceed 1.0, so adding 0.5 after 0.6 throws.
			if (_stages.Sum (stage => stage.GetWeight()) + comprehensiveness > 1.0)
			{
				throw new ArgumentOutOfRangeException("factor");
			}
			// The child copies the current max and start values, and later changes reach it
			// through the setters of MaxValue and StartValue.
			var progress = new ChildProgress(this, comprehensiveness, description, MaxValue, StartValue);
			_stages.Add(progress);
			return progress;
		}

		public CancellationToken CancellationToken { get; set; }

		public int CurrentValue
		{
			get { return _currentValue; }
			set
			{
				_currentValue = value;
				OnProgress ();
			}
		}

		private int _currentValue;

		private int _maxValue = 100;

		private int _startValue;

		public int MaxValue
		{
			get { return _maxValue;}
			set
			{
				_maxValue = value;
				_stages.ForEach(SetStageMaxValue);
			}
		}

		public int StartValue
		{
			get { return _startValue; }
			set
			{
				_startValue = value;
				_stages.ForEach(SetStageStartValue);
			}
		}

		public void FinishProgress()
		{
			if (ProgressFinished != null)
				ProgressFinished (this, EventArgs.Empty);
		}

		private void SetStageMaxValue(ChildProgress stage)
		{
			stage.SetMaxValue(_maxValue);
		}

		private void SetStageStartValue(ChildProgress stage)
		{
			stage.SetStartValue(_startValue);
		}
		

		public event EventHandler<Devart.Shell.EventArgs<string>> StartCompareProgress;
		public event EventHandler<Devart.Shell.EventArgs<string>> MessageChanged;

		public void SetMessage(string message)
		{
			if (MessageChanged != null)
			{
				MessageChanged(this, new Devart.Shell.EventArgs<string>(message));
			}
		}

		public void SetMessage(Exception exception)
		{
			if (MessageChanged != null)
			{
				MessageChanged(this, new Devart.Shell.EventArgs<string>(exception.Message));
			}
		}

		internal void ReportChildProgress (IProgress progress, int progressValue)
		{
			var distributedProgress = (WeightedProgressTracker.ChildProgress)progress;
			// The offset is recomputed only when a different stage reports. Repeated reports from
			// the same stage reuse the cached sum.
			if (_stage == null || _stage != distributedProgress)
			{
				DistribureStage(distributedProgress);
				_stage = distributedProgress;
			}
			// The child's raw value is scaled by its weight, not by its own MaxValue. With
			// MaxValue 100, earlier weights of 0.3 and a child of weight 0.4 at 50, the result is
			// 0 + (30 + 20) = 50.
			CurrentValue = StartValue + (int)((MaxValue * _stageCompleted) + (progressValue * distributedProgress.GetWeight()));
		}
		internal void CompleteChild(IProgress progress)
		{
			var distributedProgress = (WeightedProgressTracker.ChildProgress)progress;
			DistribureStage(distributedProgress);
			// Completion moves progress to the end of this stage's span, whatever value the stage
			// last reported.
			_stageCompleted += distributedProgress.GetWeight();
			CurrentValue = StartValue + (int)(MaxValue * _stageCompleted);
			// Only the last-created child raises ProgressFinished, even if other children complete
			// after it.
			if (_stages.Count > 0 && _stages[_stages.Count - 1] == distributedProgress)
				FinishProgress();
		}
		internal void StartChild(IProgress progress, string message)
		{
			ChildProgress distributedProgress = (WeightedProgressTracker.ChildProgress)progress;
			DistribureStage(distributedProgress);
			// The first child to start raises StartCompareProgress, and later children only raise
			// MessageChanged.
			if (_stage == null)
				StartProgress (message);
			else
				SetMessage(message);
			_stage = distributedProgress;
		}
		public event EventHandler ProgressFinished;


		public void StartProgress(string message)
		{
			if (StartCompareProgress != null)
				StartCompareProgress(this, new Devart.Shell.EventArgs<string>(message));
		}

		private class ChildProgress: IProgress
		{
			private WeightedProgressTracker _owner;
			private int _currentValue;
			private int _maxValue;
			private int _startValue;
			private double _weight;
			private string _message;

			public ChildProgress(WeightedProgressTracker owner, double weight, string message, int maxValue, int startValue)
			{
				_owner = owner;
				SetWeight(weight);
				StoreMessage(message);
				_currentValue = 0;
				_maxValue = maxValue;
				_startValue = startValue;
			}

			internal double GetWeight()
			{
				return _weight;
			}

			private void SetWeight(double weight)
			{
				_weight = weight;
			}

			internal string GetMessage()
			{
				return _message;
			}

			private void StoreMessage(string message)
			{
				_message = message;
			}

			public CancellationToken CancellationToken
			{
				get { return _owner.CancellationToken; }
				// The parent owns the token, the max value and the start value, so setting them on
				// a child throws.
				set { throw new InvalidOperationException(); }
			}

			public int CurrentValue
			{
				get { return _currentValue; }
				set
				{
					_currentValue = value;
					_owner.ReportChildProgress(this, _currentValue);
				}
			}

			public int MaxValue
			{
				get { return _maxValue; }
				set { throw new InvalidOperationException(); }
			}

			public int StartValue
			{
				get { return _startValue; }
				set { throw new InvalidOperationException(); }
			}

			public void FinishProgress()
			{
				_owner.CompleteChild(this);
			}

			public void SetMessage(string message)
			{
				StoreMessage(message);
				_owner.SetMessage(message);
			}

			public void SetMessage(Exception exception)
			{
				StoreMessage(exception.Message);
				_owner.SetMessage(exception.Message);
			}

			public void StartProgress(string message)
			{
				// An empty message falls back to the description given to CreateChild or the last
				// message stored.
				if (string.IsNullOrEmpty(message))
					message = GetMessage();
				_owner.StartChild(this, message);
			}

			internal void SetMaxValue(int maxValue)
			{
				_maxValue = maxValue;
			}

			internal void SetStartValue(int startValue)
			{
				_startValue = startValue;
			}
		}
	}
}
