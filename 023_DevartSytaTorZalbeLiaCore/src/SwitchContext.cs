/*
 * A code context built with no contexts and an empty bit set, which adjusts keyword suggestions
 * using the counts and flags gathered by a keyword list.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core
{
    internal class SwitchContext : CodeContext
    {
        public SwitchContext() : base(CodeContexts.None, (BitSet)0ul, null, null)
        {
        }

        protected override void SetKeywords(IKeywordList keywordList)
        {
            // Built-in functions are added only above 20 expected functions, and system data types
            // only above 15 expected data types, both before the base keywords are set;
            // DeclarationExpected is set afterwards.
            if (keywordList.ExpectedFunctionsNumber > 20)
            {
                AddType(DeclarationRepository.DeclarationType.BuiltInFunction, KeywordFilter.ExcludeFunction);
            }

            if (keywordList.ExpectedDataTypesNumber > 15)
            {
                AddType(DeclarationRepository.DeclarationType.SystemDataTypes, KeywordFilter.ExcludeDataType);
            }

            base.SetKeywords(keywordList);

            if (keywordList.IsIdentifierExpected)
            {
                SetProperty(nameof(IScriptContext.DeclarationExpected), true);
            }
        }
    }
}
