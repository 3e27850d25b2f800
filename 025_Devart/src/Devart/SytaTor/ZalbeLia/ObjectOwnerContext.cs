/*
 * Context whose offered types come from the caller's typesPriority set and that marks a
 * declaration as expected.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public class ObjectOwnerContext: CodeContext
	{
		#region Constructors

		public ObjectOwnerContext(string name, BitSet typesPriority)
			: base(name, typesPriority)
		{
			this.SetProperty("DeclarationExpected", true);
		}

		#endregion
	}
}
