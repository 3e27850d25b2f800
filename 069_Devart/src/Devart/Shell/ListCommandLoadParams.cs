using System.Collections;
using System.Threading;
using static Devart.Shell.Command;

namespace Devart.Shell
{
    /// <summary>
    /// Carries a load request for list command items: the cancellation token, plus the items and
    /// highlighted item set by the loader.
    /// </summary>
    internal sealed class ListCommandLoadParams : IListCommandLoadParams
    {
        private readonly CancellationToken token;

        public ListCommandLoadParams(CancellationToken token)
        {
            this.token = token;
        }

        /// <summary>
        /// Cancellation token that is used for command items background loading.
        /// </summary>
        public CancellationToken CancellationToken
        {
            // The token is fixed when created, so one instance belongs to one load.
            get { return token; }
        }

        /// <summary>
        /// Command items.
        /// </summary>
        public IEnumerable Items { get; set; }

        /// <summary>
        /// Item that should be highlited.
        /// </summary>
        public object SelectedItem { get; set; }
    }
}
