/*
 * A placeholder completion row that carries an IIncompletesStorage and shows the loading
 * notification text in place of a real suggestion. Its image and overlay indices are -1, its text
 * options are the default value, and it reports itself as neither formattable nor a code item.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.ZalbeLia.MemberList
{
	internal class IncompleteItem : ICompletionItem
	{
		private readonly IIncompletesStorage incompleteInfo;

		public IncompleteItem(IIncompletesStorage incompleteInfo)
		{
			this.incompleteInfo = incompleteInfo;
		}

		public int ImageIndex { get { return -1; } }

		/// <summary>
		/// Only hands back the wrapped storage; nothing in this class reads it.
		/// </summary>
		public IIncompletesStorage IncompleteInfo { get { return incompleteInfo; } }

		public int OverlayIndex { get { return -1; } }

		public string Text { get { return ZalbeLiaSR.LoadingNotification; } }

		// The loading row has no images, is inserted by no one and is never the best match.
		public ImageResource Image { get { return ImageResource.Empty; } }
		public ImageResource Overlay { get { return ImageResource.Empty; } }
		public CompletionTextOptions Options { get { return default(CompletionTextOptions); } }
		public bool IsFormattingAllowed { get { return false; } }
		public bool CanSelectAsBestMatch { get { return false; } }
		public bool IsCodeItem { get { return false; } }
	}
}
