using System;
using System.Threading;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    /// <summary>
    /// Represents the dummy algorithm items. 
    /// </summary>
    /// <seealso cref="Devart.SytaTor.SourceControl.AlgorithmItem" />
    [Serializable]
    internal class DummyAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DummyAlgorithmItem"/> class.
        /// </summary>
        /// <param name="sourceControlModel">The source control model.</param>
        /// <param name="properties">The source control properties.</param>
        public DummyAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
        }

        /// <summary>
        /// Executes the algorithm item in a dummy mode.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            // This step does no work; it only honours a cancellation that was already requested,
            // so it can sit in a sequence as a placeholder.
            cancellationToken.ThrowIfCancellationRequested();
        }
    }
}
