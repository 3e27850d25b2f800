/*
 * Accepts the text spans to mark as differences.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	public interface IDiffTagsSupport
	{
		void SetDiffTags(ICollection <TextSpan> spans);
	}
}
