using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;

namespace Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo
{
	/// <summary>
	/// What 022's quick info window needs to build its model again once what the search found
	/// incomplete is loaded: the data provider and either the declaration path or the syntax and
	/// code contexts, at the requested position.
	/// </summary>
	public class QuickInfoUpdateInfo
	{
		public IIncompletesStorage IncompleteInfo { get; set; }

		public bool IsUpdateRequired
		{
			get { return IncompleteInfo != null && IncompleteInfo.IsIncomplete; }
		}

		public IQuickInfoDataProvider DataProvider { get; set; }

		public DeclarationPath DeclarationPath { get; set; }

		public IQuickInfoContext SyntaxContext { get; set; }

		public ICodeContext CodeContext { get; set; }

		public Point RequestedPosition { get; set; }
	}
}
