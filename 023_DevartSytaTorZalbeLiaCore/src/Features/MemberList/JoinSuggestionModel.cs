/*
 * Plain property bag for a join suggestion entry: an image, display text, filter parts and text
 * colors, with no logic or validation of its own.
 */
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;
using System.Collections.Generic;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public class JoinSuggestionModel
	{
		private ImageResource image;
		private string text;
		private string[] filterParts;
		private List<TextColor> textColors;

		public ImageResource Image
		{
			get { return image; }
			set { image = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public string[] FilterParts
		{
			get { return filterParts; }
			set { filterParts = value; }
		}

		public List<TextColor> TextColors
		{
			get { return textColors; }
			set { textColors = value; }
		}
	}
}
