/*
 * Forwards a document's connection and database change notifications to the base handler as one
 * ConnectionChanged tab event. It subscribes in the constructor and unsubscribes in Dispose.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Integration;

namespace DocumentHandling
{
    internal sealed class DocumentConnectionHandler : DocumentHandlerBase
    {
        private AddInDocument document;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentConnectionHandler(AddInDocument document, TabManager tabManager) : base(tabManager)
        {
            this.document = document;
            document.ConnectionChanged += new EventHandler(OnConnectionChanged);
            // A database switch is reported with the same event kind as a connection change, so
            // receivers cannot tell the two apart.
            document.DatabaseChanged += new EventHandler(OnConnectionChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // Removing a newly created delegate works because delegates to the same instance
            // method on the same target compare equal. Until Dispose runs, the document's events
            // keep this handler reachable.
            document.ConnectionChanged -= new EventHandler(OnConnectionChanged);
            document.DatabaseChanged -= new EventHandler(OnConnectionChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConnectionChanged(object sender, EventArgs e)
        {
            IplcboaCgg(TabEventKind.ConnectionChanged, document);
        }
    }
}
