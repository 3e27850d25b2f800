/*
 * Code context that starts with no declaration types and takes them from the keyword list expected
 * at the current position. Large expected sets of functions or data types add built-in functions
 * or system data types, each with its own keyword filter. An expected identifier marks a
 * declaration as expected.
 */
using System;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Internal
{
	internal class KeywordDependentContext : CodeContext
	{
		public KeywordDependentContext() : base(0, (BitSet)0UL, null, null)
		{
		}

		protected override void SetKeywords(IKeywordList keywordList)
		{
			// Both thresholds are strict: 21 or more expected functions, or 16 or more expected
			// data types, are needed to add the types.
			if (keywordList.ExpectedFunctionsNumber > 20)
			{
				base.AddType(Devart.SytaTor.DeclarationRepository.DeclarationType.BuiltInFunction, new Predicate<KeywordItem>(KeywordFilter.ExcludeFunction));
			}
			if (keywordList.ExpectedDataTypesNumber > 15)
			{
				base.AddType(Devart.SytaTor.DeclarationRepository.DeclarationType.SystemDataTypes, new Predicate<KeywordItem>(KeywordFilter.ExcludeDataType));
			}
			base.SetKeywords(keywordList);
			bool isIdentifierExpected = keywordList.IsIdentifierExpected;
			if (isIdentifierExpected)
			{
				base.SetProperty("DeclarationExpected", true);
			}
		}
	}
}
