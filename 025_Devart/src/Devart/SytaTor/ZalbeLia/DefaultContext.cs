/*
 * Defines the Default code context, built with an empty bit set and null for the other two base
 * arguments. Before the base handles the keyword list, it adds built-in functions and system data
 * types when many are expected. Afterwards it sets DeclarationExpected if an identifier is
 * expected.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ZalbeLia
{
	using Devart.SytaTor;

	internal class DefaultContext: CodeContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DefaultContext(): base(CodeContexts.Default, (BitSet)0ul, null, null)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetKeywords(IKeywordList keywords)
		{
			// The comparison is strict: 21 expected functions add them, but 20 do not.
			if (keywords.ExpectedFunctionsNumber > 20) {
				AddType(DeclarationType.BuiltInFunction, KeywordFilter.ExcludeFunction);
			}
			if (keywords.ExpectedDataTypesNumber > 15) {
				AddType(DeclarationType.SystemDataTypes, KeywordFilter.ExcludeDataType);
			}
			// The base call runs after both AddType calls.
			base.SetKeywords(keywords);
			if (keywords.IsIdentifierExpected) {
				SetProperty("DeclarationExpected", true);
			}
		}
	}
}
