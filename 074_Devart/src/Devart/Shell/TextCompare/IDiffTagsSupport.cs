/*
 * Receives the collection of text spans to tag as differences.
 */
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	public interface IDiffTagsSupport
    {
        void SetDiffTags(ICollection<TextSpan> spans);
	}
}
