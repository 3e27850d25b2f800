/*
 * Span tracker that the enclosing editor hands out: it stores no spans, so setting, removing and
 * updating do nothing and every lookup returns null.
 */
using System;

using Devart.Shell;

namespace Devart.SytaTor.TextComparer {
    public partial class StubTextEditorBase {
        internal class TrackerStub : ISpanTracker {
            public void SetTrackingSpan(Guid kind, object spanCollection) {}

            public void RemoveTrackingSpan(System.Guid kind) {}

            public object GetTrackingSpan(System.Guid kind) {
                return null;
            }

            public void UpdateSpans(int startLine, int linesNumber, int delta) {}
        }
    }
}
