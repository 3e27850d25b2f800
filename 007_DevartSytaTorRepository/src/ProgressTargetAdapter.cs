/*
 * Feeds staged progress into an IProgress target. The base class combines three stages weighted
 * 0.8, 0.1 and 0.1. Each time the computed value changes, the base range and the new value are
 * copied to the target. Cancellation, messages, start and finish go straight to the target.
 */
using System;

namespace Devart.SytaTor.Repository
{
    internal class ProgressTargetAdapter : Devart.SytaTor.Repository.StagedProgress
    {
        private static readonly double[] stageWeights = new double[] { 0.8, 0.1, 0.1 };

        private Devart.SytaTor.Repository.IProgress progressTarget;

        public ProgressTargetAdapter(Devart.SytaTor.Repository.IProgress target)
            : base(stageWeights, 1000000)
        {
            progressTarget = Devart.Guard.ArgumentNotNull(target, "progressTarget");
        }

        protected override void OnCurrentValueChanged(int value)
        {
            // The base handler runs first, so the StartValue and MaxValue read next reflect this
            // change.
            base.OnCurrentValueChanged(value);
            progressTarget.StartValue = base.StartValue;
            progressTarget.MaxValue = base.MaxValue;
            progressTarget.CurrentValue = value;
        }

        public override System.Threading.CancellationToken CancellationToken => progressTarget.CancellationToken;

        public override void FinishProgress()
        {
            progressTarget.FinishProgress();
        }

        public override void SetMessage(string message)
        {
            progressTarget.SetMessage(message);
        }

        public override void SetMessage(Exception exception)
        {
            progressTarget.SetMessage(exception);
        }

        public override void StartProgress(string message)
        {
            progressTarget.StartProgress(message);
        }
    }
}
