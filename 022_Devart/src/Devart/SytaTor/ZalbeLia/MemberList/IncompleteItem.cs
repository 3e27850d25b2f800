using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	/// <summary>
	/// Placeholder row shown while the completion list is still loading. It has no image or
	/// overlay, which is why both indices are -1.
	/// </summary>
	internal class IncompleteItem : ICompletionItem
	{
		private readonly IIncompletesStorage incompleteInfo;

		public IncompleteItem(IIncompletesStorage incompleteInfo)
		{
			this.incompleteInfo = incompleteInfo;
		}

		public int ImageIndex { get { return -1; } }

		public IIncompletesStorage IncompleteInfo { get { return incompleteInfo; } }

		public int OverlayIndex { get { return -1; } }

		public string Text { get { return ZalbeLiaSR.LoadingNotification; } }
	}
}
