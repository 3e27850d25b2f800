using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using TextColoring;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Describe the text colored declaration window item.
	/// </summary>
	public class ClauseCompleteItem : Declaration, ITextColorProvider
	{
		/// <summary>
		/// Held as given; callers get the same list through TextColors, null included.
		/// </summary>
		List<TextColor> colorInfo;

		/// <summary>
		/// Creates the instance of new item.
		/// </summary>
		/// <param name="clauseText">The text of the new item</param>
		/// <param name="filteringParts">The array of the filter parts of item</param>
		/// <param name="textColors">Color information of the item</param>
		/// <param name="type">The type of the item</param>
		/// <param name="imageId">The image index</param>
		public ClauseCompleteItem(string clauseText, string[] filteringParts, List<TextColor> textColors, BitSet type, int imageId)
			: base(clauseText, type, imageId, null)
		{
			// FilterParts replaces the filter parts set by the base, which gets no parts argument.
			this.FilterParts = filteringParts;
			this.colorInfo = textColors;
		}

		/// <summary>
		/// Inherited from <see cref="Declaration"/>.
		/// </summary>
		/// <value>Always return false.</value>
		public override bool CanSelectAsBestMatch
		{
			// Never picked as the best match, so it is not chosen automatically while typing.
			get { return false; }
		}

		/// <summary>
		/// Gets the full information about color of text, igone and background of the item.
		/// </summary>
		public List<TextColor> TextColors
		{
			get {return colorInfo;}
		}
	}
}
