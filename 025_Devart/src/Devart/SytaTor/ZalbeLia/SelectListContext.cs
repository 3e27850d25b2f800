using Antlr3.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	internal class SelectListContext : SelectColumnContext
	{
		#region Constructors

		public SelectListContext(string name) 
			: base(name)
		{
			// The star smart tag applies in a select list.
			this.SetProperty("AllowedSmartTag", SmartTagType.Star);
			this.SetProperty("AllowCheckColumns", true);
		}

		#endregion
	}
}
