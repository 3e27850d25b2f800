/*
 * Select column context for grouping. It can add extra declaration types passed in by a caller or
 * derived class, and it turns on column checks.
 */
using Antlr3.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
	public class GroupByContext : SelectColumnContext
	{
		#region Constructors

		public GroupByContext(string name, BitSet additionslType = null)
			: base(name)
		{
			if (additionslType != null)
				this.AddType(additionslType);

			this.SetProperty("AllowCheckColumns", true);
		}
		#endregion
	}
}
