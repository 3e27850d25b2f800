using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>Keeps ranges of lines of an editor in place while its text is edited.</summary>
	public interface ISpanTracker
	{
		void SetTrackingSpan(Guid id, IBlockScope scope);

		void RemoveTrackingSpan(Guid id);

		IBlockScope GetTrackingSpan(Guid id);

		void UpdateSpans(int position, int removedLength, int insertedLength);
	}
}
