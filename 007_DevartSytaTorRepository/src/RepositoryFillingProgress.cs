/*
 * Adapts a caller's progress to three stages weighted .8, .1 and .1, passing these weights and
 * 1000000 to StagedProgress. Each value change forwards start, max and current to the caller's
 * progress. Cancellation, messages, start and finish pass straight through.
 */
using Devart.Shell;
using System;
using System.Threading;

namespace Devart.SytaTor.Repository
{
	class RepositoryFillingProgress :StagedProgress
	{
		private static readonly double[] steps = new double[] {.8, .1 ,.1};
		private IProgress commonProgress;
		public RepositoryFillingProgress(IProgress progressTarget):base(steps, 1000000)
		{
			// Guard.ArgumentNotNull rejects a null target.
			commonProgress = Guard.ArgumentNotNull(progressTarget, "progressTarget");
		}

		protected override void OnCurrentValueChanged(int value)
		{
				base.OnCurrentValueChanged(value);
				commonProgress.StartValue = StartValue;
				commonProgress.MaxValue = MaxValue;
				commonProgress.CurrentValue = value;
		}

		public override CancellationToken CancellationToken
		{
			get
			{ 
				return commonProgress.CancellationToken;
			}
			set
			{
				commonProgress.CancellationToken = value;
			}
		}

		public override void FinishProgress()
		{
			commonProgress.FinishProgress();
		}

		public override void SetMessage(string message)
		{
			commonProgress.SetMessage(message);
		}

		public override void SetMessage(Exception e)
		{
			commonProgress.SetMessage(e);
		}

		public override void StartProgress(string message)
		{
			commonProgress.StartProgress(message);
		}
	}
}
